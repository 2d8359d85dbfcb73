/*
 * Modal that shows the table's bet limits, taken from the first and last entries of the model's
 * coin list, multiplied by the chip price and shown in whole money units.
 */
using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Common.Events;
using SELSALIO.Game.Common.Modal;
using SELSALIO.Common;
using TMPro;

namespace SELSALIO.Game.Blackjack
{
    public class EVRONIABlackjackMinMax : EVRONIAGameModal
    {

        public Text m_min;
        public Text m_max;

        protected VELDETOBlackjack m_model;      // наша модель.

        protected override void onCreate()
        {
            base.onCreate();

            m_model = m_context as VELDETOBlackjack;
            int chipPrice = m_model.m_convention.m_chipPrice;

            // The first coin is treated as the minimum and the last as the maximum, so the list
            // must be non-empty and in ascending order.
            int min = m_model.m_coins[0];
            int max = m_model.m_coins[m_model.m_coins.Count - 1];

            // The expression is evaluated left to right in integers: a price of 50 and a minimum
            // of 5 give 250 / 100 = 2.
            m_min.text = LGCommon.moneyFormattedPokerShort(chipPrice * min/100);
            m_max.text = LGCommon.moneyFormattedPokerShort(chipPrice * max/100);
        }
    }
}
