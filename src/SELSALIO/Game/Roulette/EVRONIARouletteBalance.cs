using BestHTTP.SocketIO;
using SELSALIO.Common;
using SELSALIO.Common.Analytics;
using SELSALIO.Common.Boxes;
using SELSALIO.Common.Detail;
using SELSALIO.Common.Events;
using SELSALIO.Common.File;
using SELSALIO.Common.Gapi;
using SELSALIO.Common.GeoApi;
using SELSALIO.Common.Modals;
using SELSALIO.Common.Models;
using SELSALIO.Common.Netservice;
using SELSALIO.Common.Notification;
using SELSALIO.Common.Sound;
using SELSALIO.Common.User;
using SELSALIO.Game.Common;
using SELSALIO.Game.Common.HistoryPanel;
using SELSALIO.Game.Roulette.Common;
using SELSALIO.Game.Roulette.Content;
using SELSALIO.Trailer;
using SimpleJSON;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace SELSALIO.Game.Roulette
{
    /// <summary>
    /// Shows the session balance whenever LG_EVENT_BALANCE_GAME fires. The text stays untouched
    /// until the first event arrives.
    /// </summary>
    public class EVRONIARouletteBalance : EVRONIAObject
    {
        // =================================================================================================================
        // =================================================================================================================
        // ================    Atributes        ============================================================================
        // =================================================================================================================
        // =================================================================================================================

        public Text m_txtBalance = null;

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

            // Subscribed in onCreate and removed in onRetire. The two must stay paired so a
            // retired view gets no further updates.
            eventSign("LG_EVENT_BALANCE_GAME", onBalanceGame);
        }


        protected sealed override void onRetire()
        {
            eventUnsign("LG_EVENT_BALANCE_GAME", onBalanceGame);

            base.onRetire();
        }

        // =================================================================================================================
        // =================================================================================================================
        // ================    Event handlers   ============================================================================
        // =================================================================================================================
        // =================================================================================================================

        // =================================================================================================================

        protected void onBalanceGame(LGEvent e)
        {
            long userCash = LGApplication.app().session().balance();
            // A negative balance blanks the text instead of showing a value; zero is still shown.
            if (userCash >= 0)
            {
                m_txtBalance.text = LGCommon.moneyFormatted3(userCash);
            }
            else
            {
                m_txtBalance.text = "";
            }
        }
    }
}
