/*
 * Models the local player's own seat at a poker table. It keeps the seat's per-hand figures (table
 * stack, current and previous bet, total bet, win, combination, cards) in step with server
 * updates. It turns the server's bitmask of offered actions into enabled buttons on its view, and
 * it sends the player's moves back as "turn" messages through the game's LGAPoker adapter. Server
 * data arrives through updatePlaceModelByXmlData, and the game's onPokerGame* hooks reset state at
 * each stage of a hand. onCreate builds the hand, trick and autoturner, and onSetView, called
 * later, links the autoturner and the view to each other. An offer can also be answered with no
 * player input: by the autoturner, by the auto-rebuy and max-limit toggles, or by asking for a new
 * game once both the active offer and the finish animation have been seen.
 */
using System.Collections.Generic;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Models;
using SELSALIO.Game.Common.Card;
using SELSALIO.Game.Common.Place;
using SELSALIO.Game.Poker.Convention;
using UnityEngine;

namespace SELSALIO.Game.Poker.Place
{
    /// <summary>
    /// isMy always answers true, which sets this seat apart from the other players' seats that
    /// share the ILGMPokerPlace interface.
    /// </summary>
    public class VELDETOPokerPlaceMy : VELDETOGamePlaceMy, ILGMPokerPlace
    {
        /// <summary>
        /// Created in onCreate and handed to the view in onSetView, so onSetView depends on
        /// onCreate having run first; offerActions asks it whether to deselect or play a queued
        /// automatic move.
        /// </summary>
        public VELDETOPokerAutoturner m_autoturner;
        /// <summary>
        /// Cached typed view, filled lazily by placePoker() and again in onSetView; it stays null
        /// when the attached view is not an EVRONIAPokerPlaceMy.
        /// </summary>
        public EVRONIAPokerPlaceMy m_placePoker;
        bool m_wasContinueOffer = false;
        /// <summary>
        /// These two latches work as a pair: onActiveOffer and onAnimFinish each set their own
        /// flag, and whichever arrives second sends the new-game turn.
        /// </summary>
        bool m_wasActiveOffer = false;
        bool m_wasAnimFinish = false;
        public VELDETOPoker m_poker;
        public VELDETOCardHand m_hand;
        public VELDETOCardTrick m_trick;
        /// <summary>
        /// Seat state from the server's "stat" attribute, plus Win, which is set locally at the
        /// finish when a seat still in the hand has a positive win.
        /// </summary>
        public VELDETOPoker.LGPokerPlaceState m_placeState;
        /// <summary>
        /// True only while the server's game node carries a "current" attribute; any update without
        /// that attribute clears it.
        /// </summary>
        public bool m_button;
        public VELDETOPoker.LGPokerActions m_action;
        /// <summary>
        /// Text form of the last offered bitmask, built in flag order; for example, fold plus check
        /// gives "__fold__check".
        /// </summary>
        public string m_actionsStr;
        public bool m_myTurn;
        /// <summary>
        /// Chips this seat holds at the table. It is kept apart from the session balance, and
        /// allMoneyInGame and turnSetCoins compare the two.
        /// </summary>
        public long m_gameBalance;
        public long m_bet;
        /// <summary>
        /// Bet held before the latest increase. It changes only when a larger bet arrives, so when
        /// a bet drops to 0 the old value stays.
        /// </summary>
        public long m_betPrev;
        public long m_win;
        public long m_betAll;
        public VELDETOPoker.LGPokerCombinations m_combination;
        /// <summary>
        /// Best-card string, either taken from the server's "bc" attribute or built from the top
        /// card's id in the high-card fallback of updatePlaceModelByXmlData.
        /// </summary>
        protected string m_bc;
        public string m_cards;
        /// <summary>
        /// Last non-empty deal seen while the seat was in the Game state; unlike m_cards, an empty
        /// or missing deal never overwrites it.
        /// </summary>
        public string m_cardsDeal;
        public int m_priority;
        /// <summary>
        /// Wait countdown. It is set from the server's "time" times 1000, reduced by
        /// reduceCurrentWaitTimer, and never goes below 0.
        /// </summary>
        public int m_currentWaitTime = 0;

        public VELDETOPokerPlaceMy()
        {
            
        }

        public VELDETOPokerPlaceMy(int id, VELDETOPlace place, VELDETOUser user) : base(id, place, user)
        {
        }

        public int id()
        {
            return m_id;
        }

        public VELDETOPlace place() 
        {
            return m_place;
        }

        public VELDETOGameUser user()
        { 
            return m_user;
        }

        public bool isMy()
        {
            return true;
        }

        public bool hasButton()
        {
            return m_button;
        }

        /// <summary>
        /// Resolves the view on first use by casting _m_view; returns null while no poker view is
        /// attached, which is why many methods test it before touching buttons.
        /// </summary>
        public ILGVPokerPlace placePoker()
        {
            if (m_placePoker == null)
            {
                m_placePoker = _m_view as EVRONIAPokerPlaceMy;
            }

            return m_placePoker;
        }

        public VELDETOPoker poker()
        {
            return m_poker;
        }

        public VELDETOCardHand hand()
        {
            return m_hand;
        }

        /// <summary>
        /// Returns the same hand as hand(): for the local seat the open hand and the held hand are
        /// one object.
        /// </summary>
        public VELDETOCardHand handOpen()
        {
            return m_hand;
        }

        public VELDETOCardTrick trick()
        {
            return m_trick;
        }

        public VELDETOPoker.LGPokerActions action()
        {
            return m_action;
        }

        public void actionSet(VELDETOPoker.LGPokerActions action)
        {
            m_action = action;
        }

        public long gameBalance()
        {
            return m_gameBalance;
        }

        public long bet()
        {
            return m_bet;
        }

        public long betPrev()
        {
            return m_betPrev;
        }

        public long win()
        {
            return m_win;
        }

        public long betAll()
        {
            return m_betAll;
        }

        public VELDETOPoker.LGPokerCombinations combination()
        {
            return m_combination;
        }

        public string bc()
        {
            return m_bc;
        }

        public string cards()
        {
            return m_cards;
        }

        public string cardsDeal()
        {
            return m_cardsDeal;
        }

        public void placeStateSet(VELDETOPoker.LGPokerPlaceState placeState)
        {
            m_placeState = placeState;
        }

        public VELDETOPoker.LGPokerPlaceState placeState()
        {
            return m_placeState;
        }

        public void prioritySet(int priority)
        {
            m_priority = priority;
        }

        public int priority()
        {
            return m_priority;
        }

       
        /// <summary>
        /// Sealed hook run when a view is attached. After the base call it caches the typed view,
        /// links the autoturner to it in both directions, and refreshes the shown state and
        /// balance; if the view is of another type, nothing is linked.
        /// </summary>
        protected sealed override void onSetView(ILGVGamePlace view)
        {
            base.onSetView(view);

            m_placePoker = _m_view as EVRONIAPokerPlaceMy;
            if(m_placePoker != null)
            {
                m_autoturner.m_view = m_placePoker;
                m_placePoker.autoturnerSet(m_autoturner);
                m_placePoker.updateState();
                m_placePoker.balanceSet();

            }
            

        }

        /// <summary>
        /// Sealed creation hook. It fetches the poker game, builds a fresh hand and trick, fixes
        /// the global card orders, zeroes every per-seat figure and creates the autoturner;
        /// returning true reports success.
        /// </summary>
        protected sealed override bool onCreate()
        {
            // A seat starts lit, and onTimerUpdate recomputes this on every tick afterwards.
            m_state = VELDETOGamePlaceState.VELDETOGamePlaceStateLight;
            
            m_poker = m_game as VELDETOPoker;

            m_hand = VELDETOCardHand.hand();
            m_hand.m_nullify = false;
            // The hand id comes from the place id, so place 3 gets hand id 31.
            m_hand.m_id = m_id * 10 + 1;

            m_trick = new VELDETOCardTrick();

            // Suit and value orders must be set before any VELDETOCardSet is parsed, because the
            // high-card math relies on the value order.
            VELDETOCard.setSuitsOrder("1,2,3,4");
            VELDETOCard.setValuesOrder("2,3,4,5,6,7,8,9,10,J,Q,K,A");

            m_placeState = VELDETOPoker.LGPokerPlaceState.LGPokerPlaceStateNone;
            m_light = VELDETOGamePlaceLight.VELDETOGamePlaceLightWhite;
            m_button = false;
            m_action = VELDETOPoker.LGPokerActions.LGPokerActionNone;
            m_myTurn = false;
            m_gameBalance = 0;
            m_bet = 0;
            m_betPrev = 0;
            m_betAll = 0;
            m_win = 0;
            m_combination = VELDETOPoker.LGPokerCombinations.LGPokerCombinationNone;
            m_bc = "";
            m_priority = 0;
            m_cards = "";
			m_currentWaitTime = 0;

			// Made last, after every field is set, since the autoturner receives this seat.
			m_autoturner = VELDETOPokerAutoturner.autoturnerSet(this);

            return true;
        }

        /// <summary>
        /// Sealed teardown hook. It frees the hand and view chips, drops the game, view and
        /// autoturner references, and zeroes the figures; the chips are cleared before m_placePoker
        /// is set to null because placePoker() needs the view to reach them.
        /// </summary>
        protected sealed override void onDestroy()
        {
            if (m_hand != null)
            {
                m_hand.clean();
                m_hand = null;
            }

            // Calling placePoker() here fills m_placePoker even when it was not cached yet, so the
            // next line can use the field.
            if (placePoker() != null)
            {
                m_placePoker.cleanChips();
            }

            m_poker = null;
            m_placePoker = null;

            m_placeState = VELDETOPoker.LGPokerPlaceState.LGPokerPlaceStateNone;
            m_button = false;
            m_action = VELDETOPoker.LGPokerActions.LGPokerActionNone;
            m_myTurn = false;
            m_gameBalance = 0;
            m_bet = 0;
            m_betPrev = 0;
            m_betAll = 0;
            m_win = 0;
            m_combination = VELDETOPoker.LGPokerCombinations.LGPokerCombinationNone;
            m_bc = "";
            m_priority = 0;
            m_cards = "";

            m_autoturner = null;
        }

        /// <summary>
        /// Sealed reset between hands. It does nothing while the poker game runs. Otherwise it
        /// empties the hand, clears per-hand figures and chips, and redraws the view. m_gameBalance
        /// is left alone, and OutGame is kept so a seat sitting out stays out after a clear.
        /// </summary>
        protected sealed override void onClear()
        {
            if (m_poker.isPokerGameRun())
            {
                return;
            }

            if(m_hand != null)
            {
                m_hand.clean();
            }

            // Only OutGame survives the reset; Fold, AllIn, Win and the rest go back to None.
            if (m_placeState != VELDETOPoker.LGPokerPlaceState.LGPokerPlaceStateOutGame)
            {
                m_placeState = VELDETOPoker.LGPokerPlaceState.LGPokerPlaceStateNone;
            }

            m_button = false;
            m_action = VELDETOPoker.LGPokerActions.LGPokerActionNone;
            m_myTurn = false;
            m_bet = 0;
            m_betPrev = 0;
            m_betAll = 0;
            m_win = 0;
            m_combination = VELDETOPoker.LGPokerCombinations.LGPokerCombinationNone;
            m_bc = "";
            m_priority = 0;
            m_cards = "";
            if (placePoker() != null)
            {
                placePoker().cleanChips();
                placePoker().updateState();
            }
        }

        /// <summary>
        /// onClear never touches m_gameBalance, so a new occupant's table stack is zeroed here
        /// before clearing.
        /// </summary>
        protected sealed override void onPlayerEnter(VELDETOGameUser user)
        {
            m_gameBalance = 0;

            clear();
        }

        /// <summary>
        /// Leaving zeroes the table stack the same way; the clear is given a 0.1 argument here,
        /// while onPokerGameNoGame passes 10.
        /// </summary>
        protected sealed override void onPlayerLeave(VELDETOGameUser user)
        {
            m_gameBalance = 0;

            clear(0.1f);
        }

        /// <summary>
        /// Recomputes seat state and light on each timer tick. A seat that is not in the hand is
        /// Miss when the game has more than one place and Light otherwise. A seat in the hand is
        /// Active while its place is running, else Light. The light is None outside a live hand,
        /// otherwise Red for the running place and White for the rest.
        /// </summary>
        protected sealed override void onTimerUpdate()
        {
            if(
                (m_placeState == VELDETOPoker.LGPokerPlaceState.LGPokerPlaceStateNone) ||
                (m_placeState == VELDETOPoker.LGPokerPlaceState.LGPokerPlaceStateNoGame) ||
                (m_placeState == VELDETOPoker.LGPokerPlaceState.LGPokerPlaceStateOutGame)
            )
            {
                if(m_poker.m_places.Count > 1)
                {
                    m_state = VELDETOGamePlaceState.VELDETOGamePlaceStateMiss;
                }
                else
                {
                    m_state = VELDETOGamePlaceState.VELDETOGamePlaceStateLight;
                }
            }
            else
            {
                m_state = m_place.m_running ? VELDETOGamePlaceState.VELDETOGamePlaceStateActive : VELDETOGamePlaceState.VELDETOGamePlaceStateLight;
            }

            if(
                (m_poker.m_state == VELDETOPoker.LGPokerState.LGPokerStateNone) ||
                (m_poker.m_state == VELDETOPoker.LGPokerState.LGPokerStateNoGame) ||
                (m_poker.m_state == VELDETOPoker.LGPokerState.LGPokerStateFinish)
            )
            {
                m_light = VELDETOGamePlaceLight.VELDETOGamePlaceLightNone;
            }
            else
            {
                m_light = m_place.m_running ? VELDETOGamePlaceLight.VELDETOGamePlaceLightRed : VELDETOGamePlaceLight.VELDETOGamePlaceLightWhite;

            }
        }

        /// <summary>
        /// Applies one server update for this seat. It is ignored unless the game runs. Seat state,
        /// balance, bets, win, button and turn come from the "game" node. The cards block under the
        /// "cards" node is read only in the Shop, Replace and Finish stages. Afterwards it sets Win
        /// at the finish and recomputes m_state with the same rule as onTimerUpdate, so the view
        /// sees the new state without waiting for a tick.
        /// </summary>
        public void updatePlaceModelByXmlData(LGData data)
        {
            if(!m_poker.isGameRun()) return;
            
            LGData data2 = data.node("game");

            if (data2.isAttr("stat"))
            {
                string stat = data2.attrStr("stat");

                if (stat == "nogame")
                {
                    m_placeState = VELDETOPoker.LGPokerPlaceState.LGPokerPlaceStateNoGame;
                }
                else if (stat == "outgame")
                {
                    m_placeState = VELDETOPoker.LGPokerPlaceState.LGPokerPlaceStateOutGame;

                    if (data2.isAttr("time"))
                    {
						// The server time is multiplied by 1000 to get the unit that
						// reduceCurrentWaitTimer counts down.
						m_currentWaitTime = data2.attrInt("time") * 1000;
                    }
                }
                else if (stat == "game")
                {
                    m_placeState = VELDETOPoker.LGPokerPlaceState.LGPokerPlaceStateGame;
                }
                else if (stat == "fold")
                {
                    m_placeState = VELDETOPoker.LGPokerPlaceState.LGPokerPlaceStateFold;
                    // A folded seat stops being the running place at once, so the state recomputed
                    // at the end of this method comes out Light, not Active.
                    place().m_running = false;
                }
                else if (stat == "allin")
                {
                    m_placeState = VELDETOPoker.LGPokerPlaceState.LGPokerPlaceStateAllIn;
                }
            }

            if (data2.isAttr("balance"))
            {
                m_gameBalance = data2.attrInt("balance");
            }

            if(data2.isAttr("bet")) 
            {
                int bet = data2.attrInt("bet");

                // The previous bet moves forward only on an increase; for example, going from 20
                // to 50 sets m_betPrev to 20, while a later drop to 0 leaves it at 20.
                if(bet > m_bet)
                {
                    m_betPrev = m_bet;
                }

                m_bet = bet;
            }

            if(data2.isAttr("win"))
            {
                m_win = data2.attrInt("win");
            }

            if (data2.isAttr("allbet"))
            {
                m_betAll = data2.attrInt("allbet");
            }

            // Both flags depend only on whether the attribute is present; its value is not read,
            // and an update without it clears the flag.
            m_button = data2.isAttr("current");

            m_myTurn = data2.isAttr("turn");

            if(
                m_poker.m_state == VELDETOPoker.LGPokerState.LGPokerStateShop ||
                m_poker.m_state == VELDETOPoker.LGPokerState.LGPokerStateReplace ||
                m_poker.m_state == VELDETOPoker.LGPokerState.LGPokerStateFinish
            ) {
                if (data.isNode("cards"))
                {
                    LGData data3 = data.node("cards");

                    // m_cards is reset on every cards node, so a missing deal attribute leaves it
                    // empty rather than stale.
                    m_cards = "";

                    if (data3.isAttr("deal"))
                    {
                        m_cards = data3.attrStr("deal");
                    }

                    if (m_placeState == VELDETOPoker.LGPokerPlaceState.LGPokerPlaceStateGame)
                    {
                        if (data3.isAttr("deal"))
                        {
                            if(data3.attrStr("deal") != "")
                            {
                                m_cardsDeal = data3.attrStr("deal");
                            }
                        }
                    }

                    // Combination and priority are also reset each time, so a cards node without
                    // "combs" or "priority" clears the old values.
                    m_combination = VELDETOPoker.LGPokerCombinations.LGPokerCombinationNone;

                    if (data3.isAttr("combs"))
                    {
                        m_combination = (VELDETOPoker.LGPokerCombinations)data3.attrInt("combs");
                    }

                    m_priority = 0;

                    if (data3.isAttr("priority"))
                    {
                        m_priority = data3.attrInt("priority");
                    }

                    string b5 = "";
                    int cardId = 0;

                    if (data3.isAttr("b5"))
                    {
                        b5 = data3.attrStr("b5");

                        if (m_placeState == VELDETOPoker.LGPokerPlaceState.LGPokerPlaceStateGame ||
                            m_placeState == VELDETOPoker.LGPokerPlaceState.LGPokerPlaceStateAllIn ||
                            m_placeState == VELDETOPoker.LGPokerPlaceState.LGPokerPlaceStateWin
                        )
                        {
                            // When the server gives no combination but a seat still in play has
                            // board cards, the highest card by value makes a high-card
                            // combination. The rank is placed relative to OnePair: a top card
                            // whose value casts to 5 gives OnePair + 3, and a value of 2 gives
                            // OnePair itself.
                            if(m_combination == VELDETOPoker.LGPokerCombinations.LGPokerCombinationNone)
                            {
                                VELDETOCardSet b5CardSet = VELDETOCardSet.set(b5);

                                VELDETOCard maxCard = null;
                                int maxId = 0;

                                foreach (VELDETOCard card in b5CardSet.cards())
                                {
                                    // The comparison uses the numeric value of m_value, so it
                                    // depends on the value order set in onCreate; on a tie the
                                    // first card found is kept.
                                    int id = (int)card.m_value;

                                    if (id > maxId)
                                    {
                                        maxId = id;
                                        maxCard = card;
                                    }
                                }

                                m_combination = (VELDETOPoker.LGPokerCombinations)(maxId + (int)VELDETOPoker.LGPokerCombinations.LGPokerCombinationOnePair - 2);

                                // The top card's id is kept so it can become the best-card string
                                // when the server sends no "bc".
                                cardId = maxCard.m_id;
                            }
                        }
                    }

                    m_bc = "";

                    if (data3.isAttr("bc"))
                    {
                        m_bc = data3.attrStr("bc");
                    }
                    else if (m_combination > VELDETOPoker.LGPokerCombinations.LGPokerCombinationOnePair && cardId > 0)
                    {
                        m_bc = cardId.ToString();
                    }
                }
            }

            // Win is derived locally: at the finish, a seat still in Game or AllIn with a positive
            // win is marked Win, which winReason then reads.
            if(m_poker.m_state == VELDETOPoker.LGPokerState.LGPokerStateFinish)
            {
                if(m_placeState == VELDETOPoker.LGPokerPlaceState.LGPokerPlaceStateGame ||
                   m_placeState == VELDETOPoker.LGPokerPlaceState.LGPokerPlaceStateAllIn
                )
                {
                    if(m_win > 0)
                    {
                        m_placeState = VELDETOPoker.LGPokerPlaceState.LGPokerPlaceStateWin;
                    }
                }
            }

            // Same state mapping as onTimerUpdate, run here right after the data changes.
            if (
                (m_placeState == VELDETOPoker.LGPokerPlaceState.LGPokerPlaceStateNone) ||
                (m_placeState == VELDETOPoker.LGPokerPlaceState.LGPokerPlaceStateNoGame) ||
                (m_placeState == VELDETOPoker.LGPokerPlaceState.LGPokerPlaceStateOutGame)
            )
            {
                if (m_poker.m_places.Count > 1)
                {
                    m_state = VELDETOGamePlaceState.VELDETOGamePlaceStateMiss;
                }
                else
                {
                    m_state = VELDETOGamePlaceState.VELDETOGamePlaceStateLight;
                }
            }
            else
            {
                m_state = m_place.m_running ? VELDETOGamePlaceState.VELDETOGamePlaceStateActive : VELDETOGamePlaceState.VELDETOGamePlaceStateLight;
            }
        }


        /// <summary>
        /// Counts the wait timer down by delta and clamps it at zero, so 500 minus 700 gives 0,
        /// then pushes the value to the view's wait timer, which requires a view to be attached.
        /// </summary>
        public void reduceCurrentWaitTimer(int delta)
        {
            m_currentWaitTime -= delta;

            if(m_currentWaitTime < 0)
            {
                m_currentWaitTime = 0;
            }

            placePoker().timerWait().setCurrentTime(m_currentWaitTime);
        }

        public void myCardsDisclosed()
        {
            
        }

        /// <summary>
        /// A hand that could not start clears the seat with an argument of 10.
        /// </summary>
        public void onPokerGameNoGame()
        {
            clear(10f);
        }

        /// <summary>
        /// At the start of a hand, both new-game handlers are unsubscribed before clearing, so a
        /// leftover offer or animation event cannot start another game.
        /// </summary>
        public void onPokerGameBegin()
        {
            eventUnsign(LGAPoker.eventAnimFinish, onAnimFinish);
            eventUnsign(LGAPoker.eventActiveOffer, onActiveOffer);

            clear();
        }

        /// <summary>
        /// Per-hand figures reset only in the first shop round; later rounds keep bets and cards.
        /// The table stack is not touched.
        /// </summary>
        public void onPokerGameShop()
        {       
            if (m_poker.m_round == 1)
            {
                m_hand.clean();

                if (placePoker() != null)
                {
                    placePoker().cleanChips();
                }

                m_button = false;
                m_action = VELDETOPoker.LGPokerActions.LGPokerActionNone;
                m_myTurn = false;
                m_bet = 0;
                m_betPrev = 0;
                m_betAll = 0;
                m_win = 0;
                m_combination = VELDETOPoker.LGPokerCombinations.LGPokerCombinationNone;
                m_bc = "";
                m_priority = 0;
                m_cards = "";
            }
        }

        /// <summary>
        /// After unsubscribing, the latches are left with the animation marked finished and no
        /// active offer, so a later onActiveOffer alone is enough to send the new-game turn.
        /// </summary>
        public void onPokerGameFinish()
        {
            eventUnsign(LGAPoker.eventAnimFinish, onAnimFinish);
            eventUnsign(LGAPoker.eventActiveOffer, onActiveOffer);

            m_wasAnimFinish = false;
            m_wasAnimFinish = true;
            m_wasContinueOffer = false;
            m_wasActiveOffer = false;
        }

        /// <summary>
        /// One-shot handler: it unsubscribes itself by the event's name, records the offer and asks
        /// for a new game only if the finish animation has already arrived.
        /// </summary>
        void onActiveOffer(LGEvent e)
        {
            if(e.m_name != null)
            {
                eventUnsign(e.m_name, onActiveOffer);

            }

            m_wasActiveOffer = true;

            if(m_wasAnimFinish)
            {
                turnNewGame();
            }
        }

        /// <summary>
        /// Mirror of onActiveOffer: it unsubscribes itself, records the animation's end and asks
        /// for a new game only if the active offer has already arrived.
        /// </summary>
        void onAnimFinish(LGEvent e)
        {
            if(e.m_name != null)
            {
                eventUnsign(e.m_name, onAnimFinish);

            }

            m_wasAnimFinish = true;

            if (m_wasActiveOffer)
            {
                turnNewGame();
            }
        }

        /// <summary>
        /// Returns None for an empty seat or one not marked Win, AllFold when the game reports that
        /// everyone else folded, and Normal otherwise.
        /// </summary>
        public VELDETOPoker.LGPokerFinish winReason()
        {
            if( ! isOccupy())
            {
                return VELDETOPoker.LGPokerFinish.LGPokerFinishNone;
            }

            if(m_placeState != VELDETOPoker.LGPokerPlaceState.LGPokerPlaceStateWin)
            {
                return VELDETOPoker.LGPokerFinish.LGPokerFinishNone;
            }

            if(m_poker.winBecauseAllFold())
            {
                return VELDETOPoker.LGPokerFinish.LGPokerFinishAllFold;
            }

            return VELDETOPoker.LGPokerFinish.LGPokerFinishNormal;
        }

        /// <summary>
        /// True when the session balance is below the game's minimum bet for starting; offerActions
        /// uses this to show a no-money notice.
        /// </summary>
        public bool thereIsNoMoneyForNewGame()
        {
            return LGApplication.app().session().balance() < m_poker.minimumBetForGameStarting();
        }

        /// <summary>
        /// Compares the session balance with the table stack; when they are equal, nothing is left
        /// to add, so the add-coins button is not enabled.
        /// </summary>
        bool allMoneyInGame()
        {
            return LGApplication.app().session().balance() == m_gameBalance;
        }

        /// <summary>
        /// Handles one offer bitmask from the server. It returns false when the offer is handled
        /// without the player (new game, continue after add or reset coins, an automatic move,
        /// auto-rebuy or auto-reset) or when no view is attached. It returns true after enabling
        /// the matching buttons, and the wrapper methods add amount-specific buttons only in that
        /// case.
        /// </summary>
        public bool offerActions(int actions)
        {
            m_actionsStr = "";

            if ((actions & (int)VELDETOPoker.LGPokerActions.LGPokerActionActive) > 0) m_actionsStr = m_actionsStr + "active";
            if ((actions & (int)VELDETOPoker.LGPokerActions.LGPokerActionSmallBlind) > 0) m_actionsStr = m_actionsStr + "__small_blind";
            if ((actions & (int)VELDETOPoker.LGPokerActions.LGPokerActionBigBlind) > 0) m_actionsStr = m_actionsStr + "__big_blind";
            if ((actions & (int)VELDETOPoker.LGPokerActions.LGPokerActionFold) > 0) m_actionsStr = m_actionsStr + "__fold";
            if ((actions & (int)VELDETOPoker.LGPokerActions.LGPokerActionCheck) > 0) m_actionsStr = m_actionsStr + "__check";
            if ((actions & (int)VELDETOPoker.LGPokerActions.LGPokerActionBet) > 0) m_actionsStr = m_actionsStr + "__bet";
            if ((actions & (int)VELDETOPoker.LGPokerActions.LGPokerActionCall) > 0) m_actionsStr = m_actionsStr + "__call";
            if ((actions & (int)VELDETOPoker.LGPokerActions.LGPokerActionRaise) > 0) m_actionsStr = m_actionsStr + "__raise";
            if ((actions & (int)VELDETOPoker.LGPokerActions.LGPokerActionAllIn) > 0) m_actionsStr = m_actionsStr + "__allin";
            if ((actions & (int)VELDETOPoker.LGPokerActions.LGPokerActionReplace) > 0) m_actionsStr = m_actionsStr + "__replace";
            if ((actions & (int)VELDETOPoker.LGPokerActions.LGPokerActionNoReplace) > 0) m_actionsStr = m_actionsStr + "__no_relace";
            if ((actions & (int)VELDETOPoker.LGPokerActions.LGPokerActionSetCoins) > 0) m_actionsStr = m_actionsStr + "__add_coins";
            if ((actions & (int)VELDETOPoker.LGPokerActions.LGPokerActionResetCoins) > 0) m_actionsStr = m_actionsStr + "__reset_coins";
            if ((actions & (int)VELDETOPoker.LGPokerActions.LGPokerActionActive) > 0) m_actionsStr = m_actionsStr + "__active";
            if ((actions & (int)VELDETOPoker.LGPokerActions.LGPokerActionContinue) > 0) m_actionsStr = m_actionsStr + "__continue";
            if ((actions & (int)VELDETOPoker.LGPokerActions.LGPokerActionInWait) > 0) m_actionsStr = m_actionsStr + "__in_wait";
            if ((actions & (int)VELDETOPoker.LGPokerActions.LGPokerActionOutWait) > 0) m_actionsStr = m_actionsStr + "__out_wait";
            if ((actions & (int)VELDETOPoker.LGPokerActions.LGPokerActionError) > 0) m_actionsStr = m_actionsStr + "__error";

            
            // An Active offer is answered at once with a new-game turn, and no button is shown.
            if ((actions & (int)VELDETOPoker.LGPokerActions.LGPokerActionActive) > 0)
            {
                turnNewGame();

                return false;
            }

            // Continue is sent automatically only when the last chosen action was add or reset
            // coins; otherwise control falls through to the buttons and the autoturner is not
            // consulted.
            if ((actions & (int)VELDETOPoker.LGPokerActions.LGPokerActionContinue) > 0)
            {
                if (m_action == VELDETOPoker.LGPokerActions.LGPokerActionSetCoins)
                {
                    turnContinue();
                    
                    return false;
                }
                else if (m_action == VELDETOPoker.LGPokerActions.LGPokerActionResetCoins)
                {
                    turnContinue();

                    return false;
                }
            }
            else if((actions & (int)VELDETOPoker.LGPokerActions.LGPokerActionCheck) == 0 && m_autoturner.m_autoTurn == VELDETOPokerAutoturner.LGPokerAutoTurn.AUTO_CHECK)
            {
                m_autoturner.autoDeselect();
            }
            else if(m_autoturner.m_autoTurnSelected)
            {
                m_autoturner.autoTurnMake();

                return false;
            }

            if (placePoker() == null)
            {
                return false;               
            }
            
            // Add-coins order: auto-rebuy queues the add-coins turn and stops; otherwise a stack
            // below the minimum queues the rebuy dialog, a short session balance shows a notice,
            // and the add-coins button is enabled only when some money is still outside the game.
            if ((actions & (int)VELDETOPoker.LGPokerActions.LGPokerActionSetCoins) > 0)
            {
                if (EVRONIAPoker.toggleAutoRebuy().isOn == true)
                {
                    EVRONIAPoker.animHandler.add(turnSetCoins);

                    return false;
                }

                if (m_gameBalance < m_poker.minimumBetForGameStarting())
                {
                    EVRONIAPoker.animHandler.add(EVRONIAPoker.showModalRebuy);
                }
                else if (thereIsNoMoneyForNewGame())
                {
                    m_placePoker.thereIsNoMoneyForNewGame();
                }
                else if (!allMoneyInGame())
                {
                    m_placePoker.enableSetCoinsButton();
                }
            }
            
            // Reset-coins is never handled during the shop stage. With the max-limit toggle on,
            // the reset turn is queued and the animation queue is paused with an argument of 1000.
            if((actions & (int)VELDETOPoker.LGPokerActions.LGPokerActionResetCoins) > 0 && m_poker.m_state != VELDETOPoker.LGPokerState.LGPokerStateShop)
            {
                if (EVRONIAPoker.toggleMaxLimit().isOn == true)
                {
                    EVRONIAPoker.animHandler.add(turnResetCoins);
                    
                    EVRONIAPoker.animHandler.pause(1000);

                    return false;
                }
            }
            
            // The wait-in button is not offered to a seat that is all in.
            if((actions & (int)VELDETOPoker.LGPokerActions.LGPokerActionInWait) > 0 && m_placeState != VELDETOPoker.LGPokerPlaceState.LGPokerPlaceStateAllIn)
            {
                m_placePoker.enableInWaitButton();
            }

            if((actions & (int)VELDETOPoker.LGPokerActions.LGPokerActionOutWait) > 0)
            {
                m_placePoker.enableOutWaitButton();
            }

            // The fold button comes in two forms: one when call, raise or check is also offered,
            // and the second when fold stands without them. The all-in button below follows the
            // same split.
            if((actions & (int)VELDETOPoker.LGPokerActions.LGPokerActionFold) > 0)
            {
                bool callRaiseOrCheck =
                    (actions & (int)VELDETOPoker.LGPokerActions.LGPokerActionCall) > 0 ||
                    (actions & (int)VELDETOPoker.LGPokerActions.LGPokerActionRaise) > 0 ||
                    (actions & (int)VELDETOPoker.LGPokerActions.LGPokerActionCheck) > 0
                ;

                if (callRaiseOrCheck)
                {
                    m_placePoker.enableFoldButton();
                }
                else
                {
                    m_placePoker.enableFoldButton2();
                }
            }

            if ((actions & (int)VELDETOPoker.LGPokerActions.LGPokerActionCheck) > 0)
            {
                m_placePoker.enableCheckButton();
            }
            
            if((actions & (int)VELDETOPoker.LGPokerActions.LGPokerActionAllIn) > 0)
            {
                bool callRaiseOrCheck =
                    (actions & (int)VELDETOPoker.LGPokerActions.LGPokerActionCall) > 0 ||
                    (actions & (int)VELDETOPoker.LGPokerActions.LGPokerActionRaise) > 0 ||
                    (actions & (int)VELDETOPoker.LGPokerActions.LGPokerActionCheck) > 0
                ;

                if (callRaiseOrCheck)
                {
                    m_placePoker.enableAllInButton();
                }
                else
                {
                    m_placePoker.enableAllInButton2();
                }
            }

            return true;
        }

        /// <summary>
        /// Adds the call button with its amount, but only when offerActions returned true and call
        /// is among the offered actions.
        /// </summary>
        public bool offerActionsWithCall(int actions, int call)
        {
            bool needCallChange = offerActions(actions);

            if (placePoker() == null)
            {
                return needCallChange;
            }

            if (needCallChange && ((actions & (int)VELDETOPoker.LGPokerActions.LGPokerActionCall) > 0))
            {
                m_placePoker.enableCallButtonWithCall(call);
            }

            return needCallChange;
        }

        /// <summary>
        /// The smallest raise is the call plus two chip prices; for example, a call of 40 with a
        /// chip price of 10 gives a minimum raise of 60.
        /// </summary>
        public void offerActionsWithCallWithMaxRaise(int actions, int call, int maxRaise)
        {
            bool needAmountChange = offerActionsWithCall(actions, call);

            if (placePoker() == null)
            {
                return;
            }

            if(needAmountChange && ((actions & (int)VELDETOPoker.LGPokerActions.LGPokerActionRaise) > 0))
            {
                VELDETOPokerConvention convention = (VELDETOPokerConvention)m_poker.m_convention;

                int minRaise = call + 2 * convention.m_chipPrice;

                m_placePoker.enableRaiseButtonWithMinRaiseWithMaxRaise(minRaise, maxRaise);
            }
        }

        /// <summary>
        /// Raise button variant that takes its amount from the last entry of raises, so the list is
        /// expected to hold at least one entry.
        /// </summary>
        public void offerActionsWithCallWithRaisesWithMaxRaise(int actions, int call, List<int> raises, int MaxRaise)
        {
            bool needAmountChange = offerActionsWithCall(actions, call);

            if (placePoker() == null)
            {
                return;
            }

            if(needAmountChange && ((actions & (int)VELDETOPoker.LGPokerActions.LGPokerActionRaise) > 0))
            {
                m_placePoker.enableRaiseButtonWithRaise(raises[raises.Count - 1]);
            }
        }

        /// <summary>
        /// Bet variant built straight on offerActions, with no call button, that enables the bet
        /// button with its bounds only when bet is offered.
        /// </summary>
        public void offerActionsWithMinBetWithMaxBet(int actions, int minBet, int maxBet)
        {
            bool needAmountChange = offerActions(actions);

            if (placePoker() == null)
            {
                return;
            }

            if (needAmountChange && ((actions & (int)VELDETOPoker.LGPokerActions.LGPokerActionBet) > 0))
            {
                m_placePoker.enableBetButtonWithMinBetWithMaxBet(minBet, maxBet);
            }
        }

        /// <summary>
        /// Like the min/max bet variant, but shows the last entry of bets, which is expected to be
        /// non-empty.
        /// </summary>
        public void offerActionsWithBetsWithMinBetWithMaxBet(int actions, List<int> bets, int minBet, int maxBet)
        {
            bool needAmountChange = offerActions(actions);

            if (placePoker() == null)
            {
                return;
            }

            if(needAmountChange && ((actions & (int)VELDETOPoker.LGPokerActions.LGPokerActionBet) > 0))
            {
                m_placePoker.enableBetButtonWithBet(bets[bets.Count - 1]);
            }
        }


        /// <summary>
        /// Asks the server for a new game for this place; the seat state is not checked.
        /// </summary>
        void turnNewGame()
        {
            LGData data = new LGData("turn");

            data.attrAdd("action", "game_new");
            data.attrAddInt("place", m_id);

            ((m_game.m_adapterHelper as LGAPoker)).gameTurnMake(data);
        }

        /// <summary>
        /// Sent automatically from offerActions after add or reset coins, and also callable
        /// directly; no seat-state guard.
        /// </summary>
        public void turnContinue()
        {
            LGData data = new LGData("turn");

            data.attrAdd("action", "continue");
            data.attrAddInt("place", m_id);

            ((m_game.m_adapterHelper as LGAPoker)).gameTurnMake(data);
        }

        /// <summary>
        /// This and the other betting moves below are sent only while the seat is in the Game
        /// state, so clicks after a fold, all-in or win are dropped.
        /// </summary>
        public void turnFold()
        {
            if (m_placeState != VELDETOPoker.LGPokerPlaceState.LGPokerPlaceStateGame)
            {
                return;                
            }
            
            LGData data = new LGData("turn");

            data.attrAdd("action", "fold");
            data.attrAddInt("place", m_id);

            (m_game.m_adapterHelper as LGAPoker).gameTurnMake(data);
        }

        public void turnCheck()
        {
            if (m_placeState != VELDETOPoker.LGPokerPlaceState.LGPokerPlaceStateGame)
            {
                return;
            }

            LGData data = new LGData("turn");

            data.attrAdd("action", "check");
            data.attrAddInt("place", m_id);

            (m_game.m_adapterHelper as LGAPoker).gameTurnMake(data);
        }

        /// <summary>
        /// Sends the amount as "coins"; this method does not check it against the offered bounds.
        /// </summary>
        public void turnBet(long bet)
        {
            if (m_placeState != VELDETOPoker.LGPokerPlaceState.LGPokerPlaceStateGame)
            {
                return;
            }

            LGData data = new LGData("turn");

            data.attrAdd("action", "bet");
            data.attrAddInt("place", m_id);
            data.attrAddLong("coins", bet);

            (m_game.m_adapterHelper as LGAPoker).gameTurnMake(data);
        }

        public void turnCall()
        {
            if (m_placeState != VELDETOPoker.LGPokerPlaceState.LGPokerPlaceStateGame)
            {
                return;
            }

            LGData data = new LGData("turn");
            data.attrAdd("action", "call");
            data.attrAddInt("place", m_id);

            (m_game.m_adapterHelper as LGAPoker).gameTurnMake(data);
        }

        public void turnRaise(long bet)
        {
            if (m_placeState != VELDETOPoker.LGPokerPlaceState.LGPokerPlaceStateGame)
            {
                return;
            }

            LGData data = new LGData("turn");
            data.attrAdd("action", "raise");
            data.attrAddInt("place", m_id);
            data.attrAddLong("coins", bet);

            (m_game.m_adapterHelper as LGAPoker).gameTurnMake(data);
        }

        public void turnAllIn()
        {
            if (m_placeState != VELDETOPoker.LGPokerPlaceState.LGPokerPlaceStateGame)
            {
                return;
            }

            LGData data = new LGData("turn");
            data.attrAdd("action", "all_in");
            data.attrAddInt("place", m_id);

            (m_game.m_adapterHelper as LGAPoker).gameTurnMake(data);
        }

        /// <summary>
        /// Add-coins request. When both the session balance and the table stack are below one chip
        /// price, it goes to the bank instead and sends nothing. When both are below the convention
        /// bet, the larger of the two is sent as coins; for example, stack 30 and session 80
        /// against a bet of 100 sends 80. Otherwise no amount is sent.
        /// </summary>
        public void turnSetCoins()
        {
            LGData data = new LGData("turn");
            data.attrAdd("action", "add_coins");
            data.attrAddInt("place", m_id);
            
            VELDETOPokerConvention convention = (VELDETOPokerConvention)m_poker.m_convention;
            
            int betAtMaxLimitPokerGame = convention.m_bet;

            long userBalance = LGApplication.app().session().balance();
            
            if (userBalance < convention.m_chipPrice && m_gameBalance < convention.m_chipPrice)
            {
                m_game.m_adapterHelper.window.goToBank();

                return;
            }
            
            if (m_gameBalance < betAtMaxLimitPokerGame && userBalance < betAtMaxLimitPokerGame)
            {
                data.attrAddLong("coins", m_gameBalance > userBalance ? m_gameBalance : userBalance);
            }

            (m_game.m_adapterHelper as LGAPoker).gameTurnMake(data);
        }

        /// <summary>
        /// Reset-coins request with a fixed percent argument of 300; the percent is not changed
        /// anywhere here.
        /// </summary>
        public void turnResetCoins()
        {
            LGData data = new LGData("turn");
            data.attrAdd("action", "reset_coins");
            data.attrAddInt("place", m_id);
            data.attrAddInt("percent", 300);

            (m_game.m_adapterHelper as LGAPoker).gameTurnMake(data);
        }

        /// <summary>
        /// The wait-in and wait-out requests have no seat-state guard, unlike the betting moves.
        /// </summary>
        public void turnInWait()
        {
            LGData data = new LGData("turn");
            data.attrAdd("action", "in_wait");
            data.attrAddInt("place", m_id);

            (m_game.m_adapterHelper as LGAPoker).gameTurnMake(data);
        }

        public void turnOutWait()
        {
            LGData data = new LGData("turn");
            data.attrAdd("action", "out_wait");
            data.attrAddInt("place", m_id);

            ((LGAPoker)m_game.m_adapterHelper).gameTurnMake(data);
        }

        /// <summary>
        /// Delegates to the poker game, so it reflects the table's limit type rather than anything
        /// stored on the seat.
        /// </summary>
        public bool isLimitPoker()
        {
            return m_poker.isLimitPoker();
        }
    }
}
