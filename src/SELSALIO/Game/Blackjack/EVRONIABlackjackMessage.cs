using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Common.Events;
using SELSALIO.Game.Common.Modal;
using SELSALIO.Common.RemoteConfig;
using SELSALIO.Common.Analytics;
using SELSALIO.Common.Lang;
using SELSALIO.Common;
using TMPro;
using SELSALIO.Game.Common.Menu;
using MonadicBinding;
using SELSALIO.Common.Prefab;

namespace SELSALIO.Game.Blackjack
{
    /// <summary>
    /// Short modal for bet messages.
    /// </summary>
    public class EVRONIABlackjackMessage : EVRONIAGameModal
    {

        public Text m_mesage;

        public void setTextMax(int valueInCents)
        {
            // The value comes in cents and is cut down to whole units before formatting: 2599
            // shows as 25.
            m_mesage.text = localizable("blackjack.game.limit_max") + " " +
                            LGCommon.moneyFormattedPokerShort(valueInCents / 100);
        }

        public void setTextNoMoney()
        {
            m_mesage.text = localizable("blackjack.game.nomoney");
        }
    }
}
