/*
 * Shows a seat other than the local one: once onStart runs, it keeps its model cast to
 * VELDETOYahtzeePlace in m_yahtzee. Leaving the seat as waiter, player or watcher tears the view
 * down through onDestroy. Entering any role, leaving as creator, and game or round end need no
 * extra work here.
 */
using System;
using SELSALIO.Game.Common.Place;
using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Common.Events;

namespace SELSALIO.Game.Yahtzee.Place
{
    public class EVRONIAYahtzeePlace : EVRONIAGamePlace
    {
        [NonSerialized] public VELDETOYahtzeePlace m_yahtzee;

        protected override void onSetModel(VELDETOGamePlace model)
        {
            base.onSetModel(model);
        }

        protected override void onStart()
        {
            base.onStart();

            // m_yahtzee stays null before onStart, and also when the model is not a
            // VELDETOYahtzeePlace.
            m_yahtzee = m_model as VELDETOYahtzeePlace;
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
            base.onDestroy();
        }

        protected override sealed void onGameEnd()
        {

        }

        protected override sealed void onRoundEnd()
        {

        }
    }
}
