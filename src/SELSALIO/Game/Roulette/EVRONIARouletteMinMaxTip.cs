/*
 * A modal tip for stake limits and an insufficient balance. Each setter replaces m_message's whole
 * text, so only the last call shows; EVRONIARouletteButtons.repeatBets creates it and calls
 * setTextNoMoney.
 */
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Game.Common.Modal;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SELSALIO.Game.Roulette
{
    public class EVRONIARouletteMinMaxTip : EVRONIAGameModal
    {
        // =================================================================================================================
        // =================================================================================================================
        // ================    Atributes        ============================================================================
        // =================================================================================================================
        // =================================================================================================================
        public Text m_message;

        // =================================================================================================================
        // =================================================================================================================
        // ================    Methods          ============================================================================
        // =================================================================================================================
        // =================================================================================================================


        public void setTextMin(int valueInCents)
        {
            // Cents become whole units by integer division before formatting, so 1999 shows as 19
            // and anything under 100 shows as 0.
            m_message.text = localizable("roulette.game.limit_min") + " " +
                             LGCommon.moneyFormattedPokerShort(valueInCents / 100);
        }

        public void setTextMax(int valueInCents)
        {
            // Same conversion as setTextMin, with the maximum-limit label.
            m_message.text = localizable("roulette.game.limit_max") + " " +
                             LGCommon.moneyFormattedPokerShort(valueInCents / 100);
        }

        public void setTextNoMoney()
        {
            m_message.text = localizable("roulette.game.nomoney");
        }
    }
}
