/*
 * Game-side model for the local player's seat. It has the same card sets, clearing rules, light
 * logic and trick handling as the other seats, and it also sets the card sort orders on create. It
 * opens the bet and trump dialogs and marks which hand cards may be played. It sends the player's
 * bet, trump and card choices as "turn" data through the game's LGAJoker adapter. When the hand
 * has no view yet, an offered card set waits in m_cardsOffered until EVRONIAJokerPlaceMy starts.
 */
using UnityEngine;

using SELSALIO.Common;
using SELSALIO.Models;

using SELSALIO.Game.Common;
using SELSALIO.Game.Common.Card;
using SELSALIO.Game.Common.Place;

namespace SELSALIO.Game.Joker.Place
{
    public class VELDETOJokerPlaceMy : VELDETOGamePlaceMy, ILGMJokerPlace
    {
        #region constructors

        public VELDETOJokerPlaceMy()
        {
        }

        public VELDETOJokerPlaceMy(int id, VELDETOPlace place, VELDETOUser user) : base(id, place, user)
        {
        }

        #endregion

        public VELDETOJoker m_gameJoker;
        public ILGVJokerPlace m_placeJoker;

        private VELDETOCardHand m_hand = null;
        private VELDETOCardTrick m_trick = null;
        private VELDETOCardTrump m_trump = null;
        /// <summary>
        /// Holds an offer that arrived while the hand had no view. EVRONIAJokerPlaceMy.onStart
        /// applies it and sets this back to null.
        /// </summary>
        public VELDETOCardSet m_cardsOffered = null;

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

        public bool m_lastVzatka { get; set; }

        #region VELDETOModel: private methods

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
            // The seat is marked as occupied when it is created.
            m_state = VELDETOGamePlaceState.VELDETOGamePlaceStateOccupy;
            m_gameJoker = m_game as VELDETOJoker;

            m_hand = VELDETOCardHand.hand();
            m_hand.m_nullify = false;
            m_hand.m_id = m_id * 1000 + 1;

            // These orders are set on the VELDETOCard type itself, not on this hand, and they are
            // set before the trick and trump sets are made.
            VELDETOCard.setSuitsOrder("1,2,3,4");
            VELDETOCard.setValuesOrder("6,7,8,9,10,J,Q,K,A");

            m_trick = VELDETOCardTrick.trick();
            m_trick.m_id = m_id * 1000 + 2;
            m_trump = VELDETOCardTrump.trump();
            m_trump.m_id = 0;

            // clear() runs after all card sets exist, because onClear cleans each of them.
            clear();
            return true;
        }

        protected override void onDestroy()
        {
            clear();
        }

        protected override void onClear()
        {
            // Round data is reset only while no round is running, and the game score only while no
            // game is running, so a mid-round clear keeps the deal.
            if (!m_game.isRoundRun()) 
            {
                m_hand.clean();
                m_hand.setTrump(LGCardSuit.LGCardSuitNone);
                m_trick.clean();
                m_trump.clean();
                m_scoreRound = 0;
                m_scoreOrder = 0;
            }

            if (!m_game.isGameRun()) 
            {
                m_scoreGame = 0;
            }
        }

        #endregion
    
        #region VELDETOGamePlace: private methods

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

            // The light follows the same rules as the other seats: white while running in the
            // trump or bid phase, and during play blue after taking the last trick.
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
            cards.move(m_gameJoker.m_deck, m_hand, delay);
            if (m_hand.m_view != null) 
            {
                // After a deal, every card in the hand view is marked inactive until offerCards
                // marks the playable ones.
                m_hand.m_view.cardsPropertyActive(null, false, false);
            }
        }

        public void turnCard(float delay, VELDETOCard card)
        {
            if (m_gameJoker.m_state != VELDETOJoker.stateGame) 
            {
                return;
            }

            // A null card is allowed; then nothing moves, but the hand view is still deactivated
            // and unshadowed, which ends this seat's chance to choose a card.
            if (card != null) 
            {
                card.move(m_gameJoker.m_field, m_id - 1, delay);
            }

            if (m_hand.m_view != null) 
            {
                m_hand.m_view.cardsPropertyActive(null, false, true);
                m_hand.m_view.cardsPropertyShadowed(null, false, true);
            }
        }

        public void winTrick(float delay, VELDETOCardSet cards)
        {
            if (m_gameJoker.m_state != VELDETOJoker.stateGame)
            {
                return;
            }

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

            m_lastVzatka = false;
            m_light = VELDETOGamePlaceLight.VELDETOGamePlaceLightWhite;
        }

        /// <summary>
        /// The bet goes to the adapter as a "turn" with the current game state and the bid; the
        /// delay argument does not change what is sent.
        /// </summary>
        public void bet(float delay, int bet)
        {
            LGData data = LGData.lgData("turn");
            data.attrAddInt("state", m_gameJoker.m_state);
            data.attrAddInt("bid", bet);
            (m_game.m_adapterHelper as LGAJoker).gameTurnMake(data);
        }

        /// <summary>
        /// The trump choice is sent the same way, with the suit code from the trump dialog, where 0
        /// means pass.
        /// </summary>
        public void trump(float delay, int trump)
        {
            LGData data = LGData.lgData("turn");
            data.attrAddInt("state", m_gameJoker.m_state);
            data.attrAddInt("suit", trump);
            (m_game.m_adapterHelper as LGAJoker).gameTurnMake(data);
        }

        public void turnWithCard(VELDETOCard card)
        {
            // The card is placed on the field first, because the joker branch counts field cards
            // and turnWithJoker later reads this seat's slot back.
            turnCard(0f, card);
            LGApplication.app().sounds().playCardPut(0f);

            // Cards with ids 5 and 18 are not sent right away; a joker dialog opens, and its
            // choice is sent later through turnWithJoker.
            if (card.m_id == 5 ||
                card.m_id == 18) 
            {
                // A count of 1 means only the card just placed is on the field, so this seat is
                // leading the trick, and showJoker opens instead of showJokerAdd.
                if (m_gameJoker.m_field.cardCountNoGap() == 1) 
                {
                    m_gameJoker.m_joker.showJoker(this);
                }
                else 
                {
                    m_gameJoker.m_joker.showJokerAdd(this);
                }
            }
            else 
            {
                LGData data = LGData.lgData("turn");
                data.attrAddInt("state", m_gameJoker.m_state);
                // Other cards are sent at once, with their id converted by cardStandardToLocal.
                data.attrAddInt("card", m_gameJoker.cardStandardToLocal(card.m_id));
                (m_game.m_adapterHelper as LGAJoker).gameTurnMake(data);
            }
        }

        /// <summary>
        /// Reads back the card that turnWithCard placed in slot m_id - 1, so it must run after that
        /// call. The dialog's choice is sent as bid, next to the card.
        /// </summary>
        public void turnWithJoker(int joker)
        {
            LGData data = LGData.lgData("turn");
            data.attrAddInt("state", m_gameJoker.m_state);
            data.attrAddInt("card", m_gameJoker.cardStandardToLocal(m_gameJoker.m_field.cardAt(m_id - 1).m_id));
            data.attrAddInt("bid", joker);
            (m_game.m_adapterHelper as LGAJoker).gameTurnMake(data);
        }

        public void offerBet(float delay, int min, int max, int forbidden)
        {
            // An offer that arrives after the bid phase has ended is ignored, and no dialog opens.
            if (m_gameJoker.m_state != VELDETOJoker.stateBid) 
            {
                return;
            }
            // The dialog opens only when the game has a view, and it gets min, max and forbidden
            // to limit the choices.
            if (m_gameJoker.m_view != null)
            {
                (m_gameJoker.m_view as EVRONIAJoker).showBetMake(this, min, max, forbidden);
            }
        }

        public void offerTrump(float delay)
        {
            // Outside the trump phase, the trump dialog is not opened.
            if (m_gameJoker.m_state != VELDETOJoker.stateTrump) 
            {
                return;
            }

            if (m_gameJoker.m_view != null)
            {
                (m_gameJoker.m_view as EVRONIAJoker).showTrump(this);
            }
        }

        public void offerCards(float delay, VELDETOCardSet cards)
        {
            if (m_gameJoker.m_state != VELDETOJoker.stateGame) 
            {
                return;
            }

            // The offer is looked up in the hand by its string form. When it matches, those cards
            // are marked playable and unshadowed, or kept for the view to apply later if the hand
            // has no view yet.
            if (m_hand.cardsFind(cards.toString()) != null) 
            {
                if (m_hand.m_view != null) 
                {
                    m_hand.m_view.cardsPropertyActive(cards, true, true);
                    m_hand.m_view.cardsPropertyShadowed(cards, false, true);
                }
                else 
                {
                    m_cardsOffered = cards;
                }
            }
            else 
            {
                // When the offer does not match the hand, the hand view is reset to inactive and
                // unshadowed, and nothing is stored.
                if (m_hand.m_view != null) 
                {
                    m_hand.m_view.cardsPropertyActive(null, false, false);
                    m_hand.m_view.cardsPropertyShadowed(null, false, false);
                }
            }
        }
    }
}
