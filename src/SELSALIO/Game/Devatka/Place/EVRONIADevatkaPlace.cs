/*
 * Unity view for another player's seat at a Devatka table. onStart casts the model to
 * VELDETODevatkaPlace and builds a fanned hand view from its hand. That view is moved to the first
 * sibling slot so it draws beneath the rest of the place, and it must exist before onGameEnd
 * cleans it. Leaving as waiter, player or watcher calls onDestroy, which runs only the base
 * cleanup, and entering any role does nothing.
 */
using System;
using SELSALIO.Game.Common;
using SELSALIO.Game.Common.Place;
using SELSALIO.Game.Common.Card;
using UnityEngine;
using SELSALIO.Common;

namespace SELSALIO.Game.Devatka.Place {
    public class EVRONIADevatkaPlace : EVRONIAGamePlace {
        [NonSerialized] public EVRONIACardHandFan m_hand;
        [NonSerialized] public VELDETODevatkaPlace m_devatka;

        protected override void onSetModel(VELDETOGamePlace model) {
            base.onSetModel(model);
        }

        protected override void onStart() {
            base.onStart();
            m_devatka = m_model as VELDETODevatkaPlace;
            m_hand = EVRONIACardHandFan.handFan(m_devatka.m_hand, m_game as EVRONIAGame, this);
            m_hand.transform.SetAsFirstSibling();
        }

        protected sealed override void onEnterAsCreator() {
        }

        protected sealed override void onLeaveAsCreator() {
        }

        protected sealed override void onEnterAsWaiter() {
        }

        protected sealed override void onLeaveAsWaiter() {
            onDestroy();
        }

        protected sealed override void onEnterAsPlayer() {
        }

        protected sealed override void onLeaveAsPlayer() {
            onDestroy();
        }

        protected sealed override void onEnterAsWatcher() {
           
        }

        protected sealed override void onLeaveAsWatcher() {
            onDestroy();
        }


        protected sealed override void onDestroy() {
            base.onDestroy();
        }


        protected sealed override void onGameEnd() {
            m_hand.clean();
        }

        protected sealed override void onRoundEnd() {
        }
    }
}
