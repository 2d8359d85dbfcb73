/*
 * Modal that shows a single localized message: either the maximum bet limit with its amount, or a
 * not-enough-money notice.
 */
using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Common.Events;
using SELSALIO.Game.Common.Modal;
using SELSALIO.Common;
using TMPro;

namespace SELSALIO.Game.Blackjack
{
    public class EVRONIABlackjackMessage : EVRONIAGameModal
    {

        public Text m_mesage;

        /// <summary>
        /// Integer division drops the cents, so 12345 cents is shown as 123.
        /// </summary>
        public void setTextMax(int valueInCents)
        {
            m_mesage.text = localizable("blackjack.game.limit_max") + " " +
                            LGCommon.moneyFormattedPokerShort(valueInCents / 100);
        }

        public void setTextNoMoney()
        {
            m_mesage.text = localizable("blackjack.game.nomoney");
        }
    }
}
