/*
 * Fills the two columns of the limits table. Each row's minimum and maximum is a fixed multiplier
 * times the convention bet, formatted with moneyFormatted3 and joined with newlines. Each column
 * therefore has one line per array entry.
 */
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Game.Common;
using SELSALIO.Game.Roulette.Common;
using SELSALIO.Game.Roulette.Content;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SELSALIO.Game.Roulette
{
    public class EVRONIARouletteMinMaxTable : EVRONIAObject
    {
        // =================================================================================================================
        // =================================================================================================================
        // ================    Atributes        ============================================================================
        // =================================================================================================================
        // =================================================================================================================

        public Text m_min;
        public Text m_max;

        protected VELDETORoulette m_model = null;
        protected VELDETORouletteDescription m_desc = null;

        /// <summary>
        /// Nine rows each, and entry i of m_paysMin pairs with entry i of m_paysMax, so both arrays
        /// must keep the same length and order. With a bet of 10 the columns read
        /// 10,10,10,10,10,50,50,100,100 and 200,200,200,200,200,1000,1000,1000,1000 before
        /// formatting.
        /// </summary>
        protected int[] m_paysMin = new int[] { 1, 1, 1, 1, 1, 5, 5, 10, 10 };
        protected int[] m_paysMax = new int[] { 20, 20, 20, 20, 20, 100, 100, 100, 100 };


        // =================================================================================================================
        // =================================================================================================================
        // ================    Methods          ============================================================================
        // =================================================================================================================
        // =================================================================================================================

        // =================================================================================================================
        // =================================================================================================================
        // ================    EVRONIADialog methods    ========================================================================
        // =================================================================================================================

        // =================================================================================================================

        protected sealed override void onCreate()
        {
            base.onCreate();

            m_model = m_context as VELDETORoulette;
            m_desc = m_model.m_desc;


            int bet = m_model.m_convention.m_bet;
            // One counter is shared by both loops, and each loop resets it to 0.
            int cnt = 0;

            string minText = "";
            for (cnt = 0; cnt < m_paysMin.Length; cnt++)
            {
                // A newline goes only between rows, so the last line has no trailing break.
                if (cnt > 0)
                {
                    minText += "\n";
                }

                minText += LGCommon.moneyFormatted3(m_paysMin[cnt] * bet);
            }

            m_min.text = minText;

            string maxText = "";
            for (cnt = 0; cnt < m_paysMax.Length; cnt++)
            {
                if (cnt > 0)
                {
                    maxText += "\n";
                }

                maxText += LGCommon.moneyFormatted3(m_paysMax[cnt] * bet);
            }

            m_max.text = maxText;
        }
    }
}
