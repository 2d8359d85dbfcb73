/*
 * Shows the current session balance in a UI text field, re-reading it each time the balance event
 * is received between creation and retirement.
 */
using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Common;
using SELSALIO.Common.Events;

namespace SELSALIO.Game.Blackjack
{
    public class EVRONIABlackjackBalance : EVRONIAObject
    {
        public Text m_txtBalance;

        protected override void onCreate()
        {
            base.onCreate();
            eventSign("LG_EVENT_BALANCE_GAME", onBalanceGame);
        }

        protected override void onRetire()
        {
            // Unsubscribes the same handler registered at creation, before base teardown.
            eventUnsign("LG_EVENT_BALANCE_GAME", onBalanceGame);
            base.onRetire();
        }

        protected void onBalanceGame(LGEvent e)
        {
            long balance = SELSALIO.Common.LGApplication.app().session().balance();
            // A negative balance clears the text instead of formatting it.
            if (balance < 0L)
            {
                m_txtBalance.text = "";
                return;
            }
            m_txtBalance.text = SELSALIO.Common.LGCommon.moneyFormatted3(balance);
        }
    }
}
