/*
 * Shows a maximum break value in two text fields, filled either from a model change or from board
 * data. When the model has no positive break, or the board data has no break attribute, both texts
 * are cleared so the title and value disappear together.
 */
using SELSALIO.Common;
using SELSALIO.Common.Events;
using UnityEngine.UI;
using SELSALIO.Game.Billiards.Place;
using UnityEngine;

namespace SELSALIO.Game.Billiards
{
    public class EVRONIAMax : EVRONIAObject
    {
        [SerializeField]
        protected Text m_title;

        [SerializeField]
        protected Text m_text;

        protected override void onCreate()
        {
            base.onCreate();

            eventSign("/event/billiards/model/change", onModelChange);
            eventSign("/event/billiards/board/data", onBoardData);
        }

        protected void onModelChange(LGEvent e)
        {
            // If the data is not an VELDETOBilliards this leaves billiards null, and the next line
            // throws.
            VELDETOBilliards billiards = e.m_data as VELDETOBilliards;

            int max = billiards.m_maxBreak;

            if (max > 0)
            {
                // Only positive values are shown; zero or negative clears the pair.
                m_text.text = max.ToString();
                m_title.text = "max";
            }
            else
            {
                m_text.text = "";
                m_title.text = "";
            }
        }

        protected void onBoardData(LGEvent e)
        {
            // A null or non-LGData payload leaves data null, and isAttr then throws.
            LGData data = e.m_data as LGData;

            if (data.isAttr("break"))
            {
                // The attribute string is shown as given, without parsing it as a number.
                m_text.text = data.attrStr("break");
                m_title.text = "max";
            }
            else
            {
                m_text.text = "";
                m_title.text = "";
            }
        }
    }
}
