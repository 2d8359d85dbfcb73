/*
 * Shows the table's minimum and maximum stake and toggles the detailed limits table. onCreate
 * derives both values from the convention bet: the minimum is the bet itself and the maximum is
 * 100 times it, so a bet of 5 shows 5 and 500 through moneyFormatted3. onClick flips the linked
 * table between shown and hidden and does nothing when no table is linked.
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
    public class EVRONIARouletteMinMax : EVRONIAObject
    {
        // =================================================================================================================
        // =================================================================================================================
        // ================    Atributes        ============================================================================
        // =================================================================================================================
        // =================================================================================================================

        public Text m_min;
        public Text m_max;
        /// <summary>
        /// Linked in the scene. When it is the same object EVRONIARoulette hides at entry, the
        /// first click shows it.
        /// </summary>
        public EVRONIARouletteMinMaxTable m_minMaxTable = null;

        protected VELDETORoulette m_model = null;
        protected VELDETORouletteDescription m_desc = null;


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

            // The context must be an VELDETORoulette, or the m_desc read throws.
            m_model = m_context as VELDETORoulette;
            m_desc = m_model.m_desc;

            int bet = m_model.m_convention.m_bet;
            m_min.text = LGCommon.moneyFormatted3(bet);
            m_max.text = LGCommon.moneyFormatted3(100 * bet);
        }

        public void onClick()
        {
            if (m_minMaxTable == null)
            {
                return;
            }

            if (m_minMaxTable.isShow())
            {
                m_minMaxTable.hide();
            }
            else
            {
                m_minMaxTable.show();
            }
        }
    }
}
