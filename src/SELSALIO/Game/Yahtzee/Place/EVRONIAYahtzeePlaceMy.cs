/*
 * Shows the local seat, paired with its VELDETOYahtzeePlaceMy model through m_yahtzee, which is
 * set in onStart. Leaving as waiter, player or watcher calls onDestroy, so those exits leave this
 * view in place. Entering a role, game end and round end do nothing extra.
 */
using System;
using SELSALIO.Game.Common.Place;
using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Common.Events;

namespace SELSALIO.Game.Yahtzee.Place
{
    /// <summary>
    /// View for the local seat. Unlike EVRONIAYahtzeePlace, its onDestroy is empty and does not call
    /// base.
    /// </summary>
    public class EVRONIAYahtzeePlaceMy : EVRONIAGamePlaceMy
    {
        [NonSerialized] public VELDETOYahtzeePlaceMy m_yahtzee;

        protected override void onSetModel(VELDETOGamePlace model)
        {
            base.onSetModel(model);
        }

        protected override void onCreate()
        {
            base.onCreate();
        }
        protected override void onStart()
        {
            base.onStart();

            m_yahtzee = m_model as VELDETOYahtzeePlaceMy;
        }

        protected override sealed void onEnterAsCreator()
        {
        }

        protected override sealed void onLeaveAsCreator()
        {

        }

        protected override sealed void onEnterAsWaiter()
        {
        }

        protected override sealed void onLeaveAsWaiter()
        {
            onDestroy();
        }

        protected override sealed void onEnterAsPlayer()
        {
        }

        protected override sealed void onLeaveAsPlayer()
        {
            onDestroy();
        }

        protected override sealed void onEnterAsWatcher()
        {
        }

        protected override sealed void onLeaveAsWatcher()
        {
            onDestroy();
        }

        protected override sealed void onDestroy()
        {
        }

        protected override sealed void onGameEnd()
        {

        }

        protected override sealed void onRoundEnd()
        {

        }

        /// <summary>
        /// This override is empty, so whatever the base class does on a user update is skipped for
        /// the local seat.
        /// </summary>
        protected override void onUserUpdate()
        {
        }
    }
}
