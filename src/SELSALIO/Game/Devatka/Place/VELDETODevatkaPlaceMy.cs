/*
 * Game-side model of the local player's seat in Devatka. It holds the hand and m_tmpset, a card
 * set the view applies once when it starts. The hand is created with m_nullify off. Ending a game
 * with no cards left sets the Shine state and blue light, and game ends and round ends both clear
 * the place.
 */
#define COMPLEX_MODELS
using SELSALIO.Game.Common.Card;
using SELSALIO.Game.Common.Place;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Models;
using UnityEngine;

namespace SELSALIO.Game.Devatka.Place {
    public class VELDETODevatkaPlaceMy : VELDETOGamePlaceMy {
        public VELDETOCardHand m_hand;
        public VELDETOCardSet m_tmpset;
        public System.Collections.Generic.List<object> m_used = new System.Collections.Generic.List<object>();

        public VELDETODevatkaPlaceMy() {
        }

        public VELDETODevatkaPlaceMy(int id, SELSALIO.Models.VELDETOPlace place, SELSALIO.Models.VELDETOUser user)
            : base(id, place, user) {
        }


        protected sealed override void onSetView(ILGVGamePlace view) {
            base.onSetView(view);
        }

        protected sealed override bool onCreate() {
            m_hand = VELDETOCardHand.hand();
            m_hand.m_nullify = false;
            return true;
        }

        protected sealed override void onGameBegin(bool begin) {
            this.m_hand.clean();
        }

        protected sealed override void onRoundBegin(bool begin) {
        }

        protected sealed override void onGameEnd() {
            if (this.m_hand.cardCount() == 0) {
                m_state = VELDETOGamePlaceState.VELDETOGamePlaceStateShine;
                m_light = VELDETOGamePlaceLight.VELDETOGamePlaceLightBlue;
            }
            this.clear(1);
        }

        protected sealed override void onRoundEnd() {
            this.clear(1);
        }

        protected override void onClear() {
            // The round score is the number of cards still in hand. It is 0 whenever no round is
            // running, because the hand is emptied first.
            if (!m_game.isRoundRun())
                this.m_hand.clean();
            this.m_scoreRound = m_hand.cardCount();
        }
    }
}
