/*
 * Game-side model for one seat that is not the local player's. On create it makes this seat's
 * hand, trick pile and trump card sets, each with its own id, and clears them. onClear resets
 * round data only while no round is running, and the game score only while no game is running.
 * Game events call clear with a delay. onTimerUpdate picks the seat's light from the game phase,
 * and the card methods move cards between the game's deck, the shared field and this seat's trick
 * pile.
 */
using UnityEngine;

using SELSALIO.Common;
using SELSALIO.Models;

using SELSALIO.Game.Common.Card;
using SELSALIO.Game.Common.Place;

namespace SELSALIO.Game.Joker.Place
{
    public class VELDETOJokerPlace : VELDETOGamePlace, ILGMJokerPlace
    {
        #region constructors

        public VELDETOJokerPlace()
        {
        }

        public VELDETOJokerPlace(int id, VELDETOPlace place, VELDETOUser user) : base(id, place, user)
        {
        }

        #endregion

        public VELDETOJoker m_gameJoker;
        public ILGVJokerPlace m_placeJoker;

        private VELDETOCardHand m_hand = null;
        private VELDETOCardTrick m_trick = null;
        private VELDETOCardTrump m_trump = null;

        public VELDETOCardHand hand()
        {
            return m_hand;
        }

        public VELDETOCardTrick trick()
        {
            return m_trick;
        }

        public VELDETOCardTrump trump()
        {
            return m_trump;
        }

        /// <summary>
        /// Set by winTrick and cleared by loseTrick; during play, it keeps the seat light blue
        /// while it is true.
        /// </summary>
        public bool m_lastVzatka { get; set; }

        #region VELDETOModel: private methods

        /// <summary>
        /// The view is cast to ILGVJokerPlace; when it is one, its score labels are refreshed at
        /// once.
        /// </summary>
        protected sealed override void onSetView(ILGVGamePlace view)
        {
            base.onSetView(view);

            m_placeJoker = m_view as ILGVJokerPlace;
            if (m_placeJoker != null) 
            {
                m_placeJoker.updateJoker();
            }
        }

        protected override bool onCreate()
        {
            // m_gameJoker stays null if the game is not a VELDETOJoker, and the state checks in
            // every card method read it.
            m_gameJoker = m_game as VELDETOJoker;

            m_hand = VELDETOCardHand.hand();
            m_hand.m_nullify = false;
            // Card set ids come from the seat id: seat 3 gives hand 3001 and trick 3002. The trump
            // set always uses id 0.
            m_hand.m_id = m_id * 1000 + 1;
            m_trick = VELDETOCardTrick.trick();
            m_trick.m_id = m_id * 1000 + 2;
            m_trump = VELDETOCardTrump.trump();
            m_trump.m_id = 0;

            // clear() is called last, after all three sets exist, because onClear calls clean on
            // each of them.
            clear();
            return true;
        }

        protected override void onDestroy()
        {
            clear();
        }

        protected override void onClear()
        {
            // Hand, trick, trump and the round and order scores are kept while a round runs, so a
            // clear during play does not wipe the current deal.
            if (!m_game.isRoundRun()) 
            {
                m_hand.clean();
                m_hand.setTrump(LGCardSuit.LGCardSuitNone);
                m_trick.clean();
                m_trump.clean();
                m_scoreRound = 0;
                m_scoreOrder = 0;
            }

            // The game score survives round-end clears and is reset only when no game is running.
            if (!m_game.isGameRun()) 
            {
                m_scoreGame = 0;
            }
        }

        #endregion
    
        #region VELDETOPlace: member methods

        protected override void onEnterAsCreator()
        {
        }

        protected override void onLeaveAsCreator()
        {
        }

        protected override void onEnterAsWaiter()
        {
        }

        protected override void onLeaveAsWaiter()
        {
        }

        protected override void onEnterAsPlayer()
        {
        }

        protected override void onLeaveAsPlayer()
        {
        }

        protected override void onEnterAsWatcher()
        {
        }

        protected override void onLeaveAsWatcher()
        {
        }

        protected override void onPlayerEnter(VELDETOGameUser user)
        {
            // Clears use different delays: none when a player enters, 0.1 when one leaves, and 1.5
            // at the end of a round or a game.
            clear(0f);
        }

        protected override void onPlayerLeave(VELDETOGameUser user)
        {
            clear(0.1f);
        }

        protected override void onGameBeginOffer()
        {
        }

        protected override void onGameBeginVote(bool vote)
        {
        }

        protected override void onGameBegin(bool begin)
        {
        }

        protected override void onGameEnd()
        {
            clear(1.5f);
        }

        protected override void onRoundBeginOffer()
        {
        }

        protected override void onRoundBeginVote(bool vote)
        {
        }

        protected override void onRoundBegin(bool begin)
        {
        }

        protected override void onRoundEnd()
        {
            clear(1.5f);
        }

        protected override void onSurrenderOffer()
        {
        }

        protected override void onSurrenderVote(bool vote)
        {
        }

        protected override void onSurrender(bool surrender)
        {
        }

        protected override void onDrawOffer()
        {
        }

        protected override void onDrawVote(bool vote)
        {
        }

        protected override void onDraw(bool draw)
        {
        }

        protected override void onTimerUpdate()
        {
            base.onTimerUpdate();

            // In the trump or bid phase, the light is white while this seat's place is running,
            // otherwise blue. During play, a seat that took the last trick stays blue. In any
            // other phase, the light is left as it was.
            if (m_gameJoker.m_state == VELDETOJoker.stateTrump || m_gameJoker.m_state == VELDETOJoker.stateBid)
            {
                m_light = m_place.m_running ?
                          VELDETOGamePlaceLight.VELDETOGamePlaceLightWhite :
                          VELDETOGamePlaceLight.VELDETOGamePlaceLightBlue;
            }
            else if (m_gameJoker.m_state == VELDETOJoker.stateGame)
            {
                if (m_lastVzatka)
                {
                    m_light = VELDETOGamePlaceLight.VELDETOGamePlaceLightBlue;
                }
                else
                {
                    m_light = m_place.m_running ?
                              VELDETOGamePlaceLight.VELDETOGamePlaceLightWhite :
                              VELDETOGamePlaceLight.VELDETOGamePlaceLightBlue;
                }
            }

            if (m_placeJoker != null) 
            {
                m_placeJoker.updateJoker();
            }
        }

        protected override void onTurnOffer()
        {
        }

        protected override void onTurnOffer(VELDETOGamePlace place)
        {
        }

        protected override void onTurnMake(bool make)
        {
        }

        protected override void onTurnMake(bool make, VELDETOGamePlace place)
        {
        }
    
        #endregion

        public void getCards(float delay, VELDETOCardSet cards)
        {
            // The cards go from the game deck into this hand, and then every card in the hand view
            // is marked inactive, passing null instead of a set.
            cards.move(m_gameJoker.m_deck, m_hand, delay);
            if (m_hand.m_view != null) 
            {
                m_hand.m_view.cardsPropertyActive(null, false, false);
            }
        }

        public void turnCard(float delay, VELDETOCard card)
        {
            // Outside the playing phase, no card is moved.
            if (m_gameJoker.m_state != VELDETOJoker.stateGame) 
            {
                return;
            }

            // Each seat puts its card at field slot m_id - 1, so seat 1 plays into slot 0.
            card.move(m_gameJoker.m_field, m_id - 1, delay);
            LGApplication.app().sounds().playCardPut(delay);
        }

        public void winTrick(float delay, VELDETOCardSet cards)
        {
            if (m_gameJoker.m_state != VELDETOJoker.stateGame) 
            {
                return;
            }

            // The flag and the blue light are set before the cards move, so the next onTimerUpdate
            // keeps the blue light.
            m_lastVzatka = true;
            m_light = VELDETOGamePlaceLight.VELDETOGamePlaceLightBlue;

            cards.move(m_trick, delay);
            LGApplication.app().sounds().playCardTrick(delay);
        }

        public void loseTrick()
        {
            if (m_gameJoker.m_state != VELDETOJoker.stateGame) 
            {
                return;
            }

            // The flag is cleared and the light set to white, so onTimerUpdate goes back to
            // lighting by the place's running state.
            m_lastVzatka = false;
            m_light = VELDETOGamePlaceLight.VELDETOGamePlaceLightWhite;
        }
    }
}
