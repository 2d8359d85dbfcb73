/*
 * Builds a Blackjack position from an LGData record. It keeps the record itself and copies its
 * code, id, pay, min and max, plus a list built from the cells attribute.
 */
using System.Collections.Generic;
using SELSALIO.Common;

namespace SELSALIO.Game.Blackjack
{
    public class VELDETOBlackjackPosition:UnityEngine.Object
    {
        public LGData m_data;
        public string m_code;
        public int m_id;
        public List<int> m_cells;
        public int m_pay;
        public int m_min;
        public int m_max;

        public VELDETOBlackjackPosition(LGData data)
        {
            m_data = data;
            m_code = m_data.attrStr("code");
            m_id = m_data.attrInt("id");
            // The cells text is comma-separated; for example, "1,2,3" splits into three parts for
            // arrayToListInt.
            string cells = m_data.attrStr("cells");
            m_cells = LGCommon.arrayToListInt(cells.Split(','));
            m_pay = m_data.attrInt("pay");
            m_min = m_data.attrInt("min");
            m_max = m_data.attrInt("max");
        }
    }
}
