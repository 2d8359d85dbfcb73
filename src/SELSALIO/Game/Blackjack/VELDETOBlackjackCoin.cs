/*
 * Builds a coin entry from an LGData record by reading its code, id, price and count attributes.
 */
using SELSALIO.Common;
using UnityEngine;

namespace SELSALIO.Game.Blackjack
{
    /// <summary>
    /// Object resolves to UnityEngine.Object here.
    /// </summary>
    public class VELDETOBlackjackCoin : Object
    {
        public int m_id;
        public string m_code;
        public int m_price;
        public int m_count;

        public VELDETOBlackjackCoin(LGData data)
        {
            m_code = data.attrStr("code");
            m_id = data.attrInt("id");
            m_price = data.attrInt("price");
            m_count = data.attrInt("count");
        }
    }
}
