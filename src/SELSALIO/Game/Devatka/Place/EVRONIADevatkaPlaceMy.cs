/*
 * Unity view for the local player's seat at a Devatka table, wrapping VELDETODevatkaPlaceMy.
 * onStart builds an interactive hand aimed at "Player 0 Field" and turns swiping on. It uses the
 * click-driven variant on web, Windows and Mac and the default variant elsewhere. A card set
 * parked in the model's m_tmpset before the view started is applied once. onDestroy is empty here,
 * so leaving a role does no cleanup in this class.
 */
using System;
using SELSALIO.Game.Common;
using SELSALIO.Game.Common.Card;
using SELSALIO.Game.Common.Place;
using UnityEngine;
using SELSALIO.Common;

namespace SELSALIO.Game.Devatka.Place {
    public class EVRONIADevatkaPlaceMy : EVRONIAGamePlaceMy {
        public Transform m_nick;
        [NonSerialized] public EVRONIACardHandActive m_hand;
        [NonSerialized] public VELDETODevatkaPlaceMy m_devatka;

        protected override void onSetModel(VELDETOGamePlace model) {
            base.onSetModel(model);
        }

        protected override void onCreate() {
            base.onCreate();
        }

        protected override void onStart() {
            base.onStart();
            m_devatka = m_model as VELDETODevatkaPlaceMy;
            if (LGApplication.app().isWeb() || LGApplication.app().platformIsWindows() || LGApplication.app().platformIsMac())
                m_hand = EVRONIACardHandActiveClick.handActive(m_devatka.m_hand, m_game as EVRONIAGame, this, "Player 0 Field");
            else
                m_hand = EVRONIACardHandActive.handActive(m_devatka.m_hand, m_game as EVRONIAGame, this, "Player 0 Field");
            m_hand.m_swiping = true;
            // The parked set is marked active and not shadowed. m_tmpset is then set to null so a
            // later start won't apply it again.
            if (m_devatka.m_tmpset != null) {
                VELDETOCardSet cs = m_devatka.m_tmpset;
                m_hand.cardsPropertyActive(cs, true, true);
                m_hand.cardsPropertyShadowed(cs, false, true);
                m_devatka.m_tmpset = null;
            }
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

        protected sealed override void onEnterAsPlayer()
        {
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
        }

        /// <summary>
        /// m_hand is assigned in onStart, so this call relies on the view having started first.
        /// </summary>
        protected sealed override void onGameEnd() {
            m_hand.clean();
        }

        protected sealed override void onRoundEnd() {
        }

        protected override void onUserUpdate() {
        }
    }
}
