/*
 * Holds the state of a poker seat taken by another user, not the local player, and keeps that
 * state in step with the server and the seat's view. updatePlaceModelByXmlData reads the "game"
 * and "cards" nodes into the bet, balance, win, combination and card fields, then derives the
 * seat's display state. onTimerUpdate recomputes that state and the light from the seat's and the
 * game's states. The poker lifecycle hooks and onClear reset the per-hand fields between hands.
 * The EVRONIAPokerPlaceOther view attached in onSetView shows chips and the wait timer, which
 * reduceCurrentWaitTimer counts down.
 */
using UnityEngine;
using SELSALIO;
using SELSALIO.Common;
using SELSALIO.Game.Common.Place;
using SELSALIO.Game.Common.Card;
using SELSALIO.Models;

namespace SELSALIO.Game.Poker.Place
{
	/// <summary>
	/// Seat object for someone else's place: isMy always returns false, and most methods simply
	/// return or set the public fields below.
	/// </summary>
	public class VELDETOPokerPlaceOther: VELDETOGamePlace, ILGMPokerPlace
	{
		/// <summary>
		/// View cast from _m_view in onSetView; it stays null when there is no view or the view has
		/// another type, and onDestroy drops it.
		/// </summary>
		public EVRONIAPokerPlaceOther m_placePoker;
		public VELDETOPoker m_poker;
		public VELDETOCardHand m_hand;
		public VELDETOCardHand m_handOpen;
		public VELDETOCardTrick m_trick;
		/// <summary>
		/// Seat-level poker state: None, NoGame and OutGame make the seat Miss, and every other
		/// value gives Light or Active depending on m_place.m_running.
		/// </summary>
		public VELDETOPoker.LGPokerPlaceState m_placeState;
		/// <summary>
		/// True only while the last server update carried a "current" attribute.
		/// </summary>
		public bool m_button;
		public VELDETOPoker.LGPokerActions m_action;
		/// <summary>
		/// Set from the presence of "turn" in each update, so a missing attribute turns it back to
		/// false.
		/// </summary>
		public bool m_myTurn;
		public long m_gameBalance;
		public long m_bet;
		/// <summary>
		/// Holds the bet before the latest rise: bets of 20 then 50 leave 20 here, and a later 50
		/// or 0 keeps it at 20.
		/// </summary>
		public long m_betPrev;
		public long m_win;
		public long m_betAll;
		public VELDETOPoker.LGPokerCombinations m_combination;
		/// <summary>
		/// Either the server's "bc" string or, as a fallback, the id of the highest card found in
		/// "b5".
		/// </summary>
		public string m_bc;
		public string m_cards;
		public int m_priority;
		/// <summary>
		/// Remaining wait in milliseconds, set from the "time" seconds of an outgame update and
		/// counted down by reduceCurrentWaitTimer.
		/// </summary>
		public int m_currentWaitTime;

		public VELDETOPokerPlaceOther()
		{
			
		}

		public VELDETOPokerPlaceOther(int id, VELDETOPlace place, VELDETOUser user): base(id, place, user)
		{
			
		}

		public int id()
		{
			return this.m_id;
		}

		public VELDETOPlace place()
		{
			return this.m_place;
		}

		public VELDETOGameUser user()
		{
			return this.m_user;
		}

		public bool isMy()
		{
			return false;
		}

		public bool hasButton()
		{
			return this.m_button;
		}

		public ILGVPokerPlace placePoker()
		{
			return this.m_placePoker;
		}

		public VELDETOPoker poker()
		{
			return this.m_poker;
		}

		public VELDETOCardHand hand()
		{
			return this.m_hand;
		}

		public VELDETOCardHand handOpen()
		{
			return this.m_handOpen;
		}

		public VELDETOCardTrick trick()
		{
			return this.m_trick;
		}

		public VELDETOPoker.LGPokerActions action()
		{
			return this.m_action;
		}

		public void actionSet(VELDETOPoker.LGPokerActions action)
		{
			this.m_action = action;
		}

		public long gameBalance()
		{
			return this.m_gameBalance;
		}

		public long bet()
		{
			return this.m_bet;
		}

		public long betPrev()
		{
			return this.m_betPrev;
		}

		public long win()
		{
			return this.m_win;
		}

		public long betAll()
		{
			return this.m_betAll;
		}

		public VELDETOPoker.LGPokerCombinations combination()
		{
			return this.m_combination;
		}

		public string bc()
		{
			return this.m_bc;
		}

		public string cards()
		{
			return this.m_cards;
		}

		public void placeStateSet(VELDETOPoker.LGPokerPlaceState placeState)
		{
			this.m_placeState = placeState;
		}

		public VELDETOPoker.LGPokerPlaceState placeState()
		{
			return this.m_placeState;
		}

		public void prioritySet(int priority)
		{
			this.m_priority = priority;
		}

		public int priority()
		{
			return this.m_priority;
		}

		/// <summary>
		/// The cast reads _m_view only after the base call; the view is told to update its state
		/// and balance only when it is an EVRONIAPokerPlaceOther.
		/// </summary>
		protected sealed override void onSetView(ILGVGamePlace view)
		{
			base.onSetView(view);
			this.m_placePoker = this._m_view as EVRONIAPokerPlaceOther;
			if (this.m_placePoker != null)
			{
				this.m_placePoker.updateState();
				this.m_placePoker.balanceSet();
			}
		}

		/// <summary>
		/// Builds the empty hands and trick and zeroes every seat field; m_poker is m_game cast to
		/// VELDETOPoker, and the method always reports success.
		/// </summary>
		protected sealed override bool onCreate()
		{
			this.m_poker = this.m_game as VELDETOPoker;
			this.m_hand = VELDETOCardHand.hand();
			this.m_trick = new VELDETOCardTrick();
			this.m_handOpen = VELDETOCardHand.hand();
			// These set global card ordering on VELDETOCard, so the setting touches every card user,
			// not only this seat.
			VELDETOCard.setSuitsOrder("1,2,3,4");
			VELDETOCard.setValuesOrder("2,3,4,5,6,7,8,9,10,J,Q,K,A");
			this.m_placeState = VELDETOPoker.LGPokerPlaceState.LGPokerPlaceStateNone;
			this.m_light = VELDETOGamePlace.VELDETOGamePlaceLight.VELDETOGamePlaceLightWhite;
			this.m_button = false;
			this.m_action = VELDETOPoker.LGPokerActions.LGPokerActionNone;
			this.m_myTurn = false;
			this.m_gameBalance = 0L;
			this.m_bet = 0L;
			this.m_betPrev = 0L;
			this.m_betAll = 0L;
			this.m_win = 0L;
			this.m_combination = VELDETOPoker.LGPokerCombinations.LGPokerCombinationNone;
			this.m_bc = "";
			this.m_priority = 0;
			this.m_cards = "";
			return true;
		}

		/// <summary>
		/// The hands and chips are cleaned while their references are still held, and only then are
		/// the references dropped.
		/// </summary>
		protected sealed override void onDestroy()
		{
			if (this.m_hand != null)
			{
				this.m_hand.clean();
			}
			if (this.m_handOpen != null)
			{
				this.m_handOpen.clean();
			}
			if (this.m_placePoker != null)
			{
				this.m_placePoker.cleanChips();
			}
			this.m_hand = null;
			this.m_handOpen = null;
			this.m_poker = null;
			this.m_placePoker = null;
			this.m_placeState = VELDETOPoker.LGPokerPlaceState.LGPokerPlaceStateNone;
			this.m_button = false;
			this.m_action = VELDETOPoker.LGPokerActions.LGPokerActionNone;
			this.m_myTurn = false;
			this.m_gameBalance = 0L;
			this.m_bet = 0L;
			this.m_betAll = 0L;
			this.m_win = 0L;
			this.m_combination = VELDETOPoker.LGPokerCombinations.LGPokerCombinationNone;
			this.m_bc = "";
			this.m_priority = 0;
			this.m_cards = "";
			this.m_currentWaitTime = 0;
		}

		/// <summary>
		/// While a poker game runs this returns at once, so cards and bets survive a mid-hand
		/// clear; m_gameBalance and m_currentWaitTime are never touched here.
		/// </summary>
		protected sealed override void onClear()
		{
			if (this.m_poker.isPokerGameRun())
			{
				return;
			}
			if (this.m_hand != null)
			{
				this.m_hand.clean();
			}
			if (this.m_handOpen != null)
			{
				this.m_handOpen.clean();
			}
			this.m_placeState = VELDETOPoker.LGPokerPlaceState.LGPokerPlaceStateNone;
			this.m_button = false;
			this.m_action = VELDETOPoker.LGPokerActions.LGPokerActionNone;
			this.m_myTurn = false;
			this.m_bet = 0L;
			this.m_betPrev = 0L;
			this.m_betAll = 0L;
			this.m_win = 0L;
			this.m_combination = VELDETOPoker.LGPokerCombinations.LGPokerCombinationNone;
			this.m_bc = "";
			this.m_priority = 0;
			this.m_cards = "";
		}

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
			
		}

		protected sealed override void onEnterAsWatcher()
		{
			
		}

		protected sealed override void onLeaveAsWatcher()
		{
			
		}

		/// <summary>
		/// onClear keeps the balance, so it is zeroed here; the new occupant shows as Miss until
		/// the server reports a seat state.
		/// </summary>
		protected sealed override void onPlayerEnter(VELDETOGameUser user)
		{
			this.m_gameBalance = 0L;
			this.clear();
			this.m_state = VELDETOGamePlace.VELDETOGamePlaceState.VELDETOGamePlaceStateMiss;
		}

		/// <summary>
		/// Resets the seat whether or not a game runs, unlike onClear, and cleans the hands
		/// directly, so onCreate must have run first.
		/// </summary>
		protected sealed override void onPlayerLeave(VELDETOGameUser user)
		{
			this.m_hand.clean();
			this.m_handOpen.clean();
			this.m_placeState = VELDETOPoker.LGPokerPlaceState.LGPokerPlaceStateNone;
			this.m_action = VELDETOPoker.LGPokerActions.LGPokerActionNone;
			this.m_myTurn = false;
			this.m_gameBalance = 0L;
			this.m_combination = VELDETOPoker.LGPokerCombinations.LGPokerCombinationNone;
			this.m_bc = "";
			this.m_priority = 0;
			this.m_cards = "";
			this.clear();
			if (this.m_placePoker != null)
			{
				this.m_placePoker.clear();
			}
		}

		protected sealed override void onTimerUpdate()
		{
			// Same mapping as the end of updatePlaceModelByXmlData: a folded seat has m_running
			// false and so shows as Light, not Active.
			if (this.m_placeState == VELDETOPoker.LGPokerPlaceState.LGPokerPlaceStateNone || this.m_placeState == VELDETOPoker.LGPokerPlaceState.LGPokerPlaceStateNoGame || this.m_placeState == VELDETOPoker.LGPokerPlaceState.LGPokerPlaceStateOutGame)
			{
				this.m_state = VELDETOGamePlace.VELDETOGamePlaceState.VELDETOGamePlaceStateMiss;
			}
			else
			{
				this.m_state = ((!this.m_place.m_running) ? VELDETOGamePlace.VELDETOGamePlaceState.VELDETOGamePlaceStateLight : VELDETOGamePlace.VELDETOGamePlaceState.VELDETOGamePlaceStateActive);
			}
			// The light is off while the game has no hand or is finishing; otherwise it is green
			// for a running place and white for a stopped one.
			if (this.m_poker.m_state == VELDETOPoker.LGPokerState.LGPokerStateNone || this.m_poker.m_state == VELDETOPoker.LGPokerState.LGPokerStateNoGame || this.m_poker.m_state == VELDETOPoker.LGPokerState.LGPokerStateFinish)
			{
				this.m_light = VELDETOGamePlace.VELDETOGamePlaceLight.VELDETOGamePlaceLightNone;
			}
			else
			{
				this.m_light = ((!this.m_place.m_running) ? VELDETOGamePlace.VELDETOGamePlaceLight.VELDETOGamePlaceLightWhite : VELDETOGamePlace.VELDETOGamePlaceLight.VELDETOGamePlaceLightGreen);
			}
		}

		protected sealed override void onTurnOffer()
		{
			
		}

		protected sealed override void onTurnOffer(VELDETOGamePlace place)
		{
			
		}

		protected sealed override void onTurnMake(bool make)
		{
			
		}

		protected sealed override void onTurnMake(bool make, VELDETOGamePlace place)
		{
			
		}

		public void updatePlaceModelByXmlData(LGData data)
		{
			// Updates are ignored for an empty seat or when no game runs, so fields keep their
			// last values.
			if (!this.isOccupy())
			{
				return;
			}
			if (!this.m_poker.isGameRun())
			{
				return;
			}
			// The "game" node is read without a check, so callers must pass data that contains it.
			LGData lgdata = data.node("game");
			if (lgdata.isAttr("stat"))
			{
				string a = lgdata.attrStr("stat");
				if (a == "nogame")
				{
					this.m_placeState = VELDETOPoker.LGPokerPlaceState.LGPokerPlaceStateNoGame;
				}
				else if (a == "outgame")
				{
					this.m_placeState = VELDETOPoker.LGPokerPlaceState.LGPokerPlaceStateOutGame;
					if (lgdata.isAttr("time"))
					{
						// Seconds become milliseconds: a "time" of 15 gives 15000.
						this.m_currentWaitTime = lgdata.attrInt("time") * 1000;
					}
				}
				else if (a == "game")
				{
					this.m_placeState = VELDETOPoker.LGPokerPlaceState.LGPokerPlaceStateGame;
				}
				else if (a == "fold")
				{
					this.m_placeState = VELDETOPoker.LGPokerPlaceState.LGPokerPlaceStateFold;
					// Marking the place as not running makes the final mapping below show a folded
					// seat as Light.
					this.place().m_running = false;
				}
				else if (a == "allin")
				{
					this.m_placeState = VELDETOPoker.LGPokerPlaceState.LGPokerPlaceStateAllIn;
				}
			}
			if (lgdata.isAttr("balance"))
			{
				// Each numeric attribute overwrites its field only when present; a missing one
				// keeps the previous value.
				this.m_gameBalance = lgdata.attrInt("balance");
			}
			if (lgdata.isAttr("bet"))
			{
				int bet = lgdata.attrInt("bet");
				if (bet > this.m_bet)
				{
					this.m_betPrev = this.m_bet;
				}
				this.m_bet = bet;
			}
			if (lgdata.isAttr("win"))
			{
				this.m_win = lgdata.attrInt("win");
			}
			if (lgdata.isAttr("allbet"))
			{
				this.m_betAll = lgdata.attrInt("allbet");
			}
			this.m_button = lgdata.isAttr("current");
			this.m_myTurn = lgdata.isAttr("turn");
			// Cards are read only in the Shop, Replace and Finish game states; each cards field is
			// reset first, so an attribute missing from the node clears the old value.
			if (this.m_poker.m_state == VELDETOPoker.LGPokerState.LGPokerStateShop || this.m_poker.m_state == VELDETOPoker.LGPokerState.LGPokerStateReplace || this.m_poker.m_state == VELDETOPoker.LGPokerState.LGPokerStateFinish)
			{
				if (data.isNode("cards"))
				{
					LGData lgdata2 = data.node("cards");
					this.m_cards = "";
					if (lgdata2.isAttr("deal"))
					{
						this.m_cards = lgdata2.attrStr("deal");
					}
					this.m_combination = VELDETOPoker.LGPokerCombinations.LGPokerCombinationNone;
					if (lgdata2.isAttr("combs"))
					{
						this.m_combination = (VELDETOPoker.LGPokerCombinations)lgdata2.attrInt("combs");
					}
					this.m_priority = 0;
					if (lgdata2.isAttr("priority"))
					{
						this.m_priority = lgdata2.attrInt("priority");
					}
					string b5 = "";
					int highCardId = 0;
					if (lgdata2.isAttr("b5"))
					{
						b5 = lgdata2.attrStr("b5");
						// A Win state here can only come from an earlier update, because promotion
						// to Win happens after this block.
						if ((this.m_placeState == VELDETOPoker.LGPokerPlaceState.LGPokerPlaceStateGame || this.m_placeState == VELDETOPoker.LGPokerPlaceState.LGPokerPlaceStateAllIn || this.m_placeState == VELDETOPoker.LGPokerPlaceState.LGPokerPlaceStateWin) && this.m_combination == VELDETOPoker.LGPokerCombinations.LGPokerCombinationNone)
						{
							VELDETOCardSet lgmcardSet = VELDETOCardSet.set(b5);
							int highCardValue = 0;
							foreach (VELDETOCard lgmcard in lgmcardSet.cards())
							{
								// The comparison is strict, so among equal top values the first
								// card in the set wins.
								if ((int)lgmcard.m_value > highCardValue)
								{
									highCardValue = (int)lgmcard.m_value;
									highCardId = lgmcard.m_id;
								}
							}
							// Without a server combination, the highest card value plus 7 becomes
							// the combination code, so the enum must keep that offset. The card id
							// of that highest card is kept in highCardId for bc.
							this.m_combination = (VELDETOPoker.LGPokerCombinations)(highCardValue + 7);
						}
					}
					this.m_bc = "";
					if (lgdata2.isAttr("bc"))
					{
						this.m_bc = lgdata2.attrStr("bc");
					}
					else if (this.m_combination > VELDETOPoker.LGPokerCombinations.LGPokerCombinationOnePair && highCardId > 0)
					{
						this.m_bc = highCardId.ToString();
					}
				}
			}
			// Promotion to Win needs the Finish state, a seat still in the hand, and a positive
			// win.
			if (this.m_poker.m_state == VELDETOPoker.LGPokerState.LGPokerStateFinish && (this.m_placeState == VELDETOPoker.LGPokerPlaceState.LGPokerPlaceStateGame || this.m_placeState == VELDETOPoker.LGPokerPlaceState.LGPokerPlaceStateAllIn) && this.m_win > 0L)
			{
				this.m_placeState = VELDETOPoker.LGPokerPlaceState.LGPokerPlaceStateWin;
			}
			// The state is recomputed right away so the view need not wait for the next
			// onTimerUpdate.
			if (this.m_placeState == VELDETOPoker.LGPokerPlaceState.LGPokerPlaceStateNone || this.m_placeState == VELDETOPoker.LGPokerPlaceState.LGPokerPlaceStateNoGame || this.m_placeState == VELDETOPoker.LGPokerPlaceState.LGPokerPlaceStateOutGame)
			{
				this.m_state = VELDETOGamePlace.VELDETOGamePlaceState.VELDETOGamePlaceStateMiss;
			}
			else
			{
				this.m_state = ((!this.m_place.m_running) ? VELDETOGamePlace.VELDETOGamePlaceState.VELDETOGamePlaceStateLight : VELDETOGamePlace.VELDETOGamePlaceState.VELDETOGamePlaceStateActive);
			}
		}

		/// <summary>
		/// Subtracts the elapsed time and clamps at zero, so 15000 with a delta of 16000 gives 0.
		/// The view's wait timer is then set, which needs m_placePoker to be non-null.
		/// </summary>
		public void reduceCurrentWaitTimer(int delta)
		{
			this.m_currentWaitTime -= delta;
			if (this.m_currentWaitTime < 0)
			{
				this.m_currentWaitTime = 0;
			}
			this.m_placePoker.timerWait().setCurrentTime(this.m_currentWaitTime);
		}

		public void onPokerGameNoGame()
		{
			this.clear(10f);
		}

		public void onPokerGameBegin()
		{
			this.clear();
		}

		/// <summary>
		/// Only the first shop round resets the seat; later rounds keep their bets, and m_betPrev,
		/// m_placeState and m_gameBalance are kept even in round 1.
		/// </summary>
		public void onPokerGameShop()
		{
			if (this.m_poker.m_round == 1)
			{
				this.m_hand.clean();
				this.m_handOpen.clean();
				this.m_placePoker.cleanChips();
				this.m_button = false;
				this.m_action = VELDETOPoker.LGPokerActions.LGPokerActionNone;
				this.m_myTurn = false;
				this.m_bet = 0L;
				this.m_betAll = 0L;
				this.m_win = 0L;
				this.m_combination = VELDETOPoker.LGPokerCombinations.LGPokerCombinationNone;
				this.m_bc = "";
				this.m_priority = 0;
				this.m_cards = "";
			}
		}

		public void onPokerGameFinish()
		{
			
		}

		/// <summary>
		/// Gives None unless the seat is occupied and marked Win; the game then decides between an
		/// all-fold win and a normal one.
		/// </summary>
		public VELDETOPoker.LGPokerFinish winReason()
		{
			if (!this.isOccupy())
			{
				return VELDETOPoker.LGPokerFinish.LGPokerFinishNone;
			}
			if (this.m_placeState != VELDETOPoker.LGPokerPlaceState.LGPokerPlaceStateWin)
			{
				return VELDETOPoker.LGPokerFinish.LGPokerFinishNone;
			}
			if (this.m_poker.winBecauseAllFold())
			{
				return VELDETOPoker.LGPokerFinish.LGPokerFinishAllFold;
			}
			return VELDETOPoker.LGPokerFinish.LGPokerFinishNormal;
		}
	}
}
