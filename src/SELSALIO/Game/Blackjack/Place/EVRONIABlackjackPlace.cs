/*
 * Binds a table seat's card views to its blackjack place model and keeps their dimming in step
 * with the round. When the seat starts, initPlace creates the main and split hand lines and moves
 * any cards already recorded in the model from the deck into them. It then subscribes to state and
 * win events, which onDestroy removes. During the finish, showWin and showWinSplit broadcast the
 * seat id after a delay, and every seat's handlers light only the matching hand and dim the rest.
 * Entering the bet state empties both hand lines.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Game.Common.Card;
using SELSALIO.Game.Blackjack.Convention;

namespace SELSALIO.Game.Blackjack.Place
{
    public class EVRONIABlackjackPlace : SELSALIO.Game.Common.Place.EVRONIAGamePlace
    {
        /// <summary>
        /// Cached from m_model by initPlace; null when the model is not a blackjack place, in which
        /// case no events are signed.
        /// </summary>
        [HideInInspector] public VELDETOBlackjackPlace m_blackjackPlace = null;
        [HideInInspector] public VELDETOBlackjack m_blackjack = null;
        
        [HideInInspector] public EVRONIACardHandLine m_hand = null;
        [HideInInspector] public EVRONIACardHandLine m_handSplit = null;
        [HideInInspector] public EVRONIACardTrick m_trick = null;
        
        protected override void onStart()
        {
            base.onStart();

            initPlace();
        }
        
        /// <summary>
        /// Runs from onStart. A hand is created only while its field is null, and its recorded
        /// cards are moved in only at that moment.
        /// </summary>
        private void initPlace()
        {
            m_blackjackPlace = m_model as VELDETOBlackjackPlace;
            m_blackjack = m_model.m_game as VELDETOBlackjack;

            if(m_blackjackPlace == null)
            {
                logWrn("initPlace m_blackjackPlace undefined", "orange");
                return;
            }
            
            // One options dictionary, with m_straight set to 1, configures both hand lines.
            Dictionary<string, int> optionsCardsLineType = new Dictionary<string, int>();
            optionsCardsLineType.Add("m_straight", 1);

            if(m_hand == null)
            {
                m_hand = EVRONIABlackjackHandLine.handBlackjack(m_blackjackPlace.m_hand, m_game as SELSALIO.Game.Common.EVRONIAGame, this, m_blackjackPlace.m_id, optionsCardsLineType);
                
                if(m_blackjackPlace.m_cards.Length > 0)
                {
                    // m_cards is a comma-separated list of numbers passed to cardUse; for example,
                    // "3,17" moves card 3 and then card 17 from the deck into the model's main
                    // hand.
                    string[] aux = m_blackjackPlace.m_cards.Split(new char[]{','});
                    
                    foreach(string str in aux)
                    {
                        m_blackjack.m_deck.cardUse(LGCommon.stringToInt(str)).move(m_blackjack.m_deck, m_blackjackPlace.m_hand);
                    }
                }
            }
            
            if(m_handSplit == null)
            {
                m_handSplit = EVRONIABlackjackHandLine.handSplitBlackjack(m_blackjackPlace.m_handSplit, m_game as SELSALIO.Game.Common.EVRONIAGame, this, m_blackjackPlace.m_id, optionsCardsLineType);
                
                // The split hand is filled the same way, from m_cardsSplit into m_handSplit.
                if(m_blackjackPlace.m_cardsSplit.Length > 0)
                {
                    string[] aux = m_blackjackPlace.m_cardsSplit.Split(new char[]{','});
                    
                    foreach(string str in aux)
                    {
                        m_blackjack.m_deck.cardUse(LGCommon.stringToInt(str)).move(m_blackjack.m_deck, m_blackjackPlace.m_handSplit);
                    }
                }
            }
            
            handShadow();
            
            eventSign("/event/Blackjack/change/state", onChangeState);
            eventSign("/event/Blackjack/show/win/place", onShowWinForPlace);
            eventSign("/event/Blackjack/show/win/place/split", onShowWinForPlaceSplit);
            eventSign("/event/Blackjack/show/win/end", onShowWinEnd);
        }
        
        protected sealed override void onDestroy()
        {
            eventUnsign("/event/Blackjack/change/state", onChangeState);
            eventUnsign("/event/Blackjack/show/win/place", onShowWinForPlace);
            eventUnsign("/event/Blackjack/show/win/place/split", onShowWinForPlaceSplit);
            eventUnsign("/event/Blackjack/show/win/end", onShowWinEnd);
            
            base.onDestroy();
        }
        
        protected override void onPlayerEnter()
        {
        }
        
        /// <summary>
        /// Moves the cards listed in m_cards from the deck into the main hand. It does nothing
        /// without a place model, an occupied seat or at least one listed card, and it does not
        /// read the split list.
        /// </summary>
        public void getCardsFromDeck()
        {
            if(m_blackjackPlace == null)
            {
                return;
            }
            
            if(!m_blackjackPlace.isOccupy())
            {
                return;
            }

            if(m_blackjackPlace.m_cards.Length == 0)
            {
                return;
            }
            
            string[] aux = m_blackjackPlace.m_cards.Split(new char[]{','});
            
            foreach(string str in aux)
            {
                m_blackjack.m_deck.cardUse(LGCommon.stringToInt(str)).move(m_blackjack.m_deck, m_blackjackPlace.m_hand);
            }
        }
        
        /// <summary>
        /// Main-hand cards are dimmed unless this seat is in turn and not split; split cards are
        /// dimmed unless the seat is in turn and split, so at most one of the two is lit.
        /// </summary>
        public void handShadow()
        {
            if(m_hand != null)
            {
                m_hand.cardsPropertyShadowed(null, !m_blackjackPlace.m_isTurnGame || m_blackjackPlace.m_split);
            }

            if(m_handSplit != null)
            {
                m_handSplit.cardsPropertyShadowed(null, !m_blackjackPlace.m_isTurnGame || !m_blackjackPlace.m_split);
            }
        }
        
        /// <summary>
        /// Invoke finds showWin by its name string. showWin rechecks the state when it fires, so a
        /// delay that runs past the finish sends nothing.
        /// </summary>
        public void showWinAfterDelay(float delay)
        {
            Invoke("showWin", delay);
        }
        
        public void showWin()
        {
            if(m_blackjack.m_state == VELDETOBlackjack.LGBlackjackState.LGBlackjackStateFinish)
            {
                eventSend("/event/Blackjack/show/win/place", m_model.m_id);
            }
        }
        
        public void showWinSplitAfterDelay(float delay)
        {
            Invoke("showWinSplit", delay);
        }
        
        public void showWinSplit()
        {
            if(m_blackjack.m_state == VELDETOBlackjack.LGBlackjackState.LGBlackjackStateFinish)
            {
                eventSend("/event/Blackjack/show/win/place/split", m_model.m_id);
            }
        }
        
        protected void onChangeState(LGEvent e)
        {
            // Entering the bet state empties both hand lines at once, ready for the next deal.
            if(m_blackjack.m_state == VELDETOBlackjack.LGBlackjackState.LGBlackjackStateBet)
            {
                m_hand.cleanImmediate();
                m_handSplit.cleanImmediate();
            }
        }
        
        protected void onShowWinForPlace(LGEvent e)
        {
            if(m_blackjack.m_state != VELDETOBlackjack.LGBlackjackState.LGBlackjackStateFinish)
            {
                return;
            }
            
            int placeId = (int)e.m_data;
            
            if(m_model.m_id == placeId)
            {
                m_hand.cardsPropertyShadowed(null, false);
            }
            else
            {
                m_hand.cardsPropertyShadowed(null, true);
            }
            
            // Split hands of every seat are dimmed while a main-hand result is shown.
            m_handSplit.cardsPropertyShadowed(null, true);
        }

        protected void onShowWinForPlaceSplit(LGEvent e)
        {
            // Unlike onShowWinForPlace, this handler has no finish-state check; showWinSplit sends
            // the event only in the finish state.
            int placeId = (int)e.m_data;
            
            if(m_model.m_id == placeId)
            {
                m_handSplit.cardsPropertyShadowed(null, false);
            }
            else
            {
                m_handSplit.cardsPropertyShadowed(null, true);
            }
            
            // Main hands of every seat are dimmed while a split-hand result is shown.
            m_hand.cardsPropertyShadowed(null, true);
        }
        
        protected void onShowWinEnd(LGEvent e)
        {
            // All hands return to dimmed when the win display ends.
            m_hand.cardsPropertyShadowed(null, true);
            m_handSplit.cardsPropertyShadowed(null, true);
        }

        // --------------- EVRONIAGamePlace Events

        protected sealed override void onEnterAsCreator()
        {
        }
        
        protected sealed override void onLeaveAsCreator()
        {
        }
        
        protected sealed override void onEnterAsWaiter()
        {
        }
        
        protected sealed override void onLeaveAsWaiter()
        {
        }
        
        protected sealed override void onEnterAsPlayer()
        {
        }
        
        protected sealed override void onLeaveAsPlayer()
        {
            clearBlackjackPlace();
        }
        
        protected sealed override void onEnterAsWatcher()
        {
        }
        
        protected sealed override void onLeaveAsWatcher()
        {
        }
        
        
        protected override void onPlayerLeave()
        {
            clearBlackjackPlace();
        }
        
        // --------------- Méthodes récurrentes
        
        protected void clearBlackjackPlace()
        {
        }
    }
}
