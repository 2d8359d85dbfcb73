/*
 * Game-side model of another player's seat in Devatka, holding that player's hand. The hand is
 * created with m_nullify on, unlike the local player's. If a game ends with an empty hand, the
 * seat switches to the Shine state. Game ends and round ends both clear the place.
 */
#define COMPLEX_MODELS
using SELSALIO.Game.Common.Card;
using SELSALIO.Game.Common.Place;

using SELSALIO.Common;
using SELSALIO.Common.Events;

namespace SELSALIO.Game.Devatka.Place {
    public class VELDETODevatkaPlace : VELDETOGamePlace {
        public System.Collections.Generic.List<object> m_used = new System.Collections.Generic.List<object>();
        public VELDETOCardHand m_hand;

        public VELDETODevatkaPlace() {
        }

        public VELDETODevatkaPlace(int id, SELSALIO.Models.VELDETOPlace place, SELSALIO.Models.VELDETOUser user)
            : base(id, place, user) {
        }


        protected sealed override void onSetView(ILGVGamePlace view) {
            base.onSetView(view);
        }

        protected sealed override bool onCreate() {
            this.m_hand = VELDETOCardHand.hand();
            this.m_hand.m_nullify = true;
            return true;
        }

        protected sealed override void onGameBegin(bool begin) {
            this.m_hand.clean();
        }

        protected sealed override void onRoundBegin(bool begin) {
        }

        protected sealed override void onGameEnd() {
            if (this.m_hand.cardCount() == 0)
                m_state = VELDETOGamePlaceState.VELDETOGamePlaceStateShine;
            this.clear(1);
        }

        protected sealed override void onRoundEnd() {
            this.clear(1);
        }

        protected override void onClear() {
            // Outside a running round the hand is emptied first, so the round score, which is the
            // number of cards left, becomes 0.
            if (!m_game.isRoundRun())
                this.m_hand.clean();
            this.m_scoreRound = m_hand.cardCount();
        }
    }
}
