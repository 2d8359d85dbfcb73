/*
 * Runs the client side of a poker table. VELDETOPoker keeps the hand's phase, round, bank and pot,
 * while the view behind m_poker draws cards, chips and labels. onCreate builds the field, a
 * 52-card deck and the trash. onContext then reads a context snapshot: it sets the phase, updates
 * each place from its user data, refills the deck, lays out table cards and chips, and marks the
 * player whose turn it is. The onPokerGame handlers act only when m_state already matches their
 * phase, so onContext must have set it first. PriorityComparer orders winners, and
 * VELDETOPokerActions holds a table of named action flags.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using SELSALIO;
using SELSALIO.Common;
using SELSALIO.Game.Common;
using SELSALIO.Game.Common.Card;
using SELSALIO.Game.Common.Context;
using SELSALIO.Game.Common.Place;
using SELSALIO.Game.Poker.Place;
using SELSALIO.Game.Poker.Convention;
using SELSALIO.Models;
using SELSALIO.Modules;

namespace SELSALIO.Game.Poker
{
	public class VELDETOPoker : VELDETOGame
	{
		/// <summary>
		/// Phases parsed from the "state" attribute in onContext. None covers both "no context yet"
		/// and an unrecognized string.
		/// </summary>
		public enum LGPokerState
		{
			LGPokerStateNone = 0,
			LGPokerStateNoGame,
			LGPokerStateBegin,
			LGPokerStateShop,
			LGPokerStateReplace,
			LGPokerStateFinish,
		}
		/// <summary>
		/// Made hands run from royal flush (1) down to one pair (9), then high-card hands ascend
		/// from three-high to ace-high.
		/// </summary>
		public enum LGPokerCombinations 
		{
			LGPokerCombinationNone = 0,
			LGPokerCombinationRoyalFlush,
			LGPokerCombinationStraightFlush,
			LGPokerCombinationFourOfAKind,
			LGPokerCombinationFullHouse,
			LGPokerCombinationFlush,
			LGPokerCombinationStraight,
			LGPokerCombinationThreeOfAKind,
			LGPokerCombinationTwoPairs,
			LGPokerCombinationOnePair,
			LGPokerCombinationThreeHigh,
			LGPokerCombinationFourHigh,
			LGPokerCombinationFiveHigh,
			LGPokerCombinationSixHigh,
			LGPokerCombinationSevenHigh,
			LGPokerCombinationEightHigh,
			LGPokerCombinationNineHigh,
			LGPokerCombinationTenHigh,
			LGPokerCombinationJackHigh,
			LGPokerCombinationQueenHigh,
			LGPokerCombinationKingHigh,
			LGPokerCombinationAceHigh,
		}
		/// <summary>
		/// Each value is a separate single bit, so several actions can be combined into one mask
		/// with bitwise OR and tested with AND.
		/// </summary>
		public enum LGPokerActions 
		{
			LGPokerActionNone = 0,
			LGPokerActionSmallBlind = 0b_0000_0000_0001,
			LGPokerActionBigBlind = 0b_0000_0000_0010,
			LGPokerActionFold = 0b_0000_0000_0100,
			LGPokerActionCheck = 0b_0000_0000_1000,
			LGPokerActionBet = 0b_0000_0001_0000,
			LGPokerActionCall = 0b_0000_0010_0000,
			LGPokerActionRaise = 0b_0000_0100_0000,
			LGPokerActionAllIn = 0b_0000_1000_0000,
			LGPokerActionReplace = 0b_0001_0000_0000,
			LGPokerActionNoReplace = 0b_0010_0000_0000,
			LGPokerActionSetCoins = 0b_0100_0000_0000,
			LGPokerActionResetCoins = 0b_1000_0000_0000,
			LGPokerActionActive = 0b_1_0000_0000_0000,
			LGPokerActionContinue = 0b_10_0000_0000_0000,
			LGPokerActionInWait = 0b_100_0000_0000_0000,
			LGPokerActionOutWait = 0b_1000_0000_0000_0000,
			LGPokerActionError = 0b_1_0000_0000_0000_0000,
		}
		public enum LGPokerPlaceState 
		{
			LGPokerPlaceStateNone = 0,
			LGPokerPlaceStateNoGame,
			LGPokerPlaceStateOutGame,
			LGPokerPlaceStateGame,
			LGPokerPlaceStateFold,
			LGPokerPlaceStateAllIn,
			LGPokerPlaceStateWin,
		}
		public enum LGPokerFinish 
		{
			LGPokerFinishNone = 0,
			LGPokerFinishAllFold,
			LGPokerFinishNormal,
		}

		public ILGVPoker m_poker;
		public LGAPoker m_lgaPoker;

		public VELDETOCardField m_field;
		public VELDETOCardDeck m_deck;
		public VELDETOCardTrash m_trash;

		public VELDETOPoker.LGPokerState m_state;
		public int m_timerBegin;
		public int m_timerFinish;
		public int m_round;
		public long m_bank;
		public long m_pot;
		public string m_tableCards;

		protected sealed override bool onCreate()
		{
			m_poker = (m_view as ILGVPoker);
			// Registers the rank order, from 2 lowest up to A highest, on VELDETOCard before any
			// deck is built.
			VELDETOCard.setValuesOrder("2,3,4,5,6,7,8,9,10,J,Q,K,A");
			m_field = VELDETOCardField.field();
			m_field.m_id = 4;
			m_field.m_rows = 1;
			m_deck = VELDETOCardDeck.deck(52);
			m_deck.m_id = 2;
			m_deck.m_nullify = true;
			m_trash = VELDETOCardTrash.trash();

			m_state = LGPokerState.LGPokerStateNone;
			m_timerBegin = 0;
			m_timerFinish = 0;
			m_round = 0;
			m_bank = 0L;
			m_pot = 0L;

			return true;
		}
		/// <summary>
		/// Empties the card containers and chips before dropping the references. After this,
		/// m_poker, m_field, m_deck and m_trash are all null.
		/// </summary>
		protected sealed override void onDestroy()
		{
			m_state = LGPokerState.LGPokerStateNone;
			if (m_field != null)
			{
				m_field.clean();
			}
			if (m_deck != null)
			{
				m_deck.clean();
			}
			if (m_trash != null)
			{
				m_trash.clean();
			}
			if (m_poker != null)
			{
				m_poker.cleanChips();
			}
			m_timerBegin = 0;
			m_timerFinish = 0;
			m_round = 0;
			m_bank = 0L;
			m_pot = 0L;

			m_poker = null;
			m_field = null;
			m_deck = null;
			m_trash = null;
		}
		/// <summary>
		/// While a hand is in Shop or Replace, only the timers are zeroed and the table is left as
		/// it is. Otherwise cards, chips, labels and highlights are removed, and the state, round,
		/// bank and pot are reset. The Begin and Finish countdowns survive a clear made in their
		/// own phase. For example, a clear during Begin keeps m_timerBegin but zeroes
		/// m_timerFinish.
		/// </summary>
		protected sealed override void onClear()
		{
			//	Даём серверу время написать об окончании игры
			if (isPokerGameRun())
			{
				m_timerBegin = 0;
				m_timerFinish = 0;
				return;
			}
			m_field.clean();
			m_deck.clean();
			m_trash.clean();
			if (m_state != LGPokerState.LGPokerStateBegin)
			{
				m_timerBegin = 0;
			}
			if (m_state != LGPokerState.LGPokerStateFinish)
			{
				m_timerFinish = 0;
			}
			m_state = LGPokerState.LGPokerStateNone;
			m_round = 0;
			m_poker.cleanChipsAnimated();
			m_bank = 0L;
			m_pot = 0L;
			m_poker.cleanTableLabels();
			m_poker.cleanTableHighlights();
		}
		/// <summary>
		/// Ignored unless the base game reports it is running. The context is expected to be a
		/// VELDETOPokerContext carrying both the poker attributes and a per-place user map.
		/// </summary>
		protected sealed override void onContext(VELDETOGameContext context)
		{
			logWrn($"!!!!!! VELDETOPoker.onContext isGameRun={isGameRun()} ");
			if (isGameRun() == false)
				return;
			var lgContext = context as VELDETOPokerContext;
			var dataGame = lgContext.m_dataPoker;
			var line = dataGame.attrStr("state");
			// Reset first, so an unrecognized state string leaves LGPokerStateNone, which
			// isPokerGameRun treats as not running.
			m_state = LGPokerState.LGPokerStateNone;
			if (line == "nogame")
			{
				m_state = LGPokerState.LGPokerStateNoGame;
			}
			else if (line == "begin")
			{
				m_state = LGPokerState.LGPokerStateBegin;
			}
			else if (line == "shop")
			{
				m_state = LGPokerState.LGPokerStateShop;
			}
			else if (line == "replace")
			{
				m_state = LGPokerState.LGPokerStateReplace;
			}
			else if (line == "finish")
			{
				m_state = LGPokerState.LGPokerStateFinish;
			}
			// Each timer keeps its previous value when its attribute is missing from the snapshot.
			if (dataGame.isAttr("timerbegin"))
				m_timerBegin = dataGame.attrInt("timerbegin");
			if (dataGame.isAttr("timerfinish"))
				m_timerFinish = dataGame.attrInt("timerfinish");
			// NoGame and Begin carry no round, bank or pot. Finish updates bank and pot but keeps
			// the previous round.
			if ((m_state == LGPokerState.LGPokerStateNoGame) || (m_state == LGPokerState.LGPokerStateBegin))
			{
			}
			else if (m_state == LGPokerState.LGPokerStateShop)
			{
				m_round = dataGame.attrInt("round");
				m_bank = dataGame.attrInt("bank");
				m_pot = dataGame.attrInt("pot");
			}
			else if (m_state == LGPokerState.LGPokerStateReplace)
			{
				m_round = dataGame.attrInt("round");
				m_bank = dataGame.attrInt("bank");
				m_pot = dataGame.attrInt("pot");
			}
			else if (m_state == LGPokerState.LGPokerStateFinish)
			{
				m_bank = dataGame.attrInt("bank");
				m_pot = dataGame.attrInt("pot");
				// Places are told the hand is over, and the finish animation event is sent, before
				// the per-user data below is applied.
				foreach (ILGMPokerPlace place in m_places)
				{
					place.onPokerGameFinish();
				}
				eventSend(LGAPoker.eventAnimFinish);
			}
			// Only places whose id is a key in m_dataUsers are updated; the rest keep their
			// current model.
			foreach (ILGMPokerPlace place in m_places)
			{
				if (lgContext.m_dataUsers.ContainsKey(place.id()))
				{
					var data = lgContext.m_dataUsers[place.id()];
                    place.updatePlaceModelByXmlData(data);
				}
			}
			if ((m_state == LGPokerState.LGPokerStateNoGame) || (m_state == LGPokerState.LGPokerStateBegin))
			{
				// Outside a hand, the deck is refilled to the full 52 cards.
				m_deck.fill(52);
			}
			if ((m_state == LGPokerState.LGPokerStateShop) ||
				(m_state == LGPokerState.LGPokerStateReplace) ||
				(m_state == LGPokerState.LGPokerStateFinish))
			{
				// During a hand the deck is filled to count_cards instead of 52.
				var countCards = dataGame.attrInt("count_cards");
				m_deck.fill(countCards);
				//Карты для демонстрации на столе
				List<VELDETOCard> tableCards = new List<VELDETOCard>();
				// table_cards is a comma-separated list of integer card codes. Each code becomes a
				// card moved onto the field with a null source. A missing attribute gives an empty
				// list and no cards.
				var veldetoCards = ((dataGame.isAttr("table_cards")) ? dataGame.attrStr("table_cards").Split(',') : new string[] { });
				foreach (string card in veldetoCards)
				{
					VELDETOCard crd = VELDETOCard.card(LGCommon.stringToInt(card));
					tableCards.Add(crd);
				}
				foreach (VELDETOCard crd in tableCards)
				{
					crd.move(null, m_field);
				}

				// Only in round 1 of Shop: cardsUse gets a three-entry list, and the cards it
				// returns move from the deck to the field.
				if ((m_state == LGPokerState.LGPokerStateShop) && (m_round == 1))
				{
					//Сдача карт на столе
					string tableCounter = "0,0,0";
					m_deck.cardsUse(tableCounter).move(m_deck, m_field);
				}
				// Only the first place reporting isTurn is marked running.
				ILGMPokerPlace turnPlace = getTurnPlace();
				if (turnPlace != null)
				{
					turnPlace.place().m_running = true;
				}
				// The bank is drawn as chips on the field with a 0.0 delay.
				m_poker.placeChipsOnFieldWithDelay(m_bank, 0.0f);
			}
			// These two view calls run for every state, including an unrecognized one, after the
			// deck and field are set up.
			m_poker.getCardsFromDeckToField();
			m_poker.getCardsFromDeckToPlaces();
		}
		/// <summary>
		/// Reads the count from the adapter's root, giving 0 when there is no root. placeFreeCount
		/// below uses the same lookup.
		/// </summary>
		public int placeOccupiedCount()
		{
			var adapter = (m_adapterHelper as LGGameCentralizedCasino);
			var root = adapter.root;
			if (root != null)
			{
				return root.placeOccupiedCount();
			}
			return 0;
		}
		public int placeFreeCount()
		{
			var adapter = (m_adapterHelper as LGGameCentralizedCasino);
			var root = adapter.root;
			if (root != null)
			{
				return root.placeFreeCount();
			}
			return 0;
		}
		/// <summary>
		/// Returns the first place in m_places whose isTurn is true, or null if there is none.
		/// </summary>
		private ILGMPokerPlace getTurnPlace()
		{
			foreach (ILGMPokerPlace place in m_places)
			{
				if (place.isTurn())
				{
					return place;
				}
			}
			return null;
		}
		/// <summary>
		/// A null place still gets a VELDETOPokerPlaceOther, with id 0 and no user. The local
		/// player's seat gets VELDETOPokerPlaceMy and every other seat gets VELDETOPokerPlaceOther.
		/// m_game is set on the result in all three cases.
		/// </summary>
		public sealed override VELDETOGamePlace placeNew(VELDETOPlace place)
		{
			VELDETOGamePlace result = null;
			if (place == null)
			{
				result = new VELDETOPokerPlaceOther(0, place, null);
			}
			else if (place.isMyPlace())
			{
				result = new VELDETOPokerPlaceMy(place.m_id, place, place.m_user);
			}
			else
			{
				result = new VELDETOPokerPlaceOther(place.m_id, place, place.m_user);
			}
			result.m_game = this;
			return result;
		}
		/// <summary>
		/// When exactly one occupied place remains after someone leaves, the table is cleared by
		/// calling clear with 0.5.
		/// </summary>
		protected override void onPlayerLeave(VELDETOGameUser user, VELDETOGamePlace place)
		{
			if (this.placeOccupiedCount() == 1)
			{
				clear(0.5f);
			}
		}
		public void onOptions()
		{
		}
		/// <summary>
		/// Acts only in NoGame, where it calls clear with 10.0 instead of the argument-free clear()
		/// used by onPokerGameBegin.
		/// </summary>
		public void onPokerGameNoGame()
		{
			if (m_state != LGPokerState.LGPokerStateNoGame)
				return;
			clear(10.0f);
		}
		/**
		 * Начало партии. 
		 */
		public void onPokerGameBegin()
		{
            if (m_state != LGPokerState.LGPokerStateBegin)
				return;
			clear();
		}
		/**
		 * Ставки и первые карты
		 */
		public void onPokerGameShop()
		{
			if (m_state != LGPokerState.LGPokerStateShop)
				return;
			// In round 1 the previous hand's cards, chips, timers and labels are wiped. Unlike
			// onClear, this keeps m_state, m_round, m_bank and m_pot, which onContext has just
			// set. Later Shop rounds leave the table untouched.
			if (m_round == 1)
			{
				m_field.clean();
				m_deck.clean();
				m_trash.clean();
				m_poker.cleanChipsAnimated();
				m_timerBegin = 0;
				m_timerFinish = 0;
				m_poker.cleanTableLabels();
			}
		}
		/**
		 * Финишь. 
		 */
		public void onPokerGameFinish()
		{
			if (m_state != LGPokerState.LGPokerStateFinish)
				return;
		}
		/// <summary>
		/// Largest bet among non-null places. Returns 0 when there are no places or no bet is above
		/// 0.
		/// </summary>
		public long betMax()
		{
			long result = 0;
			foreach (ILGMPokerPlace place in m_places)
			{
				if ((place != null) && (place.bet() > result))
				{
					result = place.bet();
				}
			}
			return result;
		}
		/// <summary>
		/// Ante plus one, times the chip price. For example, ante 2 and chip price 10 give (2 + 1)
		/// * 10 = 30.
		/// </summary>
		public int minimumBetForGameStarting()
		{
			var poker = m_convention as VELDETOPokerConvention;
			return (poker.m_ante + 1) * poker.m_chipPrice;
		}
		/// <summary>
		/// Index in m_places of the first place holding the button, or -1 if none holds it.
		/// getButtonPlace returns that place itself, or null.
		/// </summary>
		public int getIndexButtonPlace()
		{
			for (var i = 0; i < m_places.Count; i++)
			{
				if ((m_places[i] as ILGMPokerPlace).hasButton())
				{
					return i;
				}
			}
			return -1;
		}
		public ILGMPokerPlace getButtonPlace()
		{
			foreach (ILGMPokerPlace place in m_places)
			{
				if (place.hasButton())
				{
					return place;
				}
			}
			return null;
		}
		/// <summary>
		/// True only in Shop and Replace. None, NoGame, Begin and Finish all count as not running,
		/// which is what onClear checks.
		/// </summary>
		public bool isPokerGameRun()
		{
			if ((m_state == LGPokerState.LGPokerStateNone) ||
				(m_state == LGPokerState.LGPokerStateNoGame) ||
				(m_state == LGPokerState.LGPokerStateBegin) ||
				(m_state == LGPokerState.LGPokerStateFinish))
				return false;
			return true;
		}
		/// <summary>
		/// Collects the places in the Win state and their highest priority, then gives every place
		/// with priority 0, winner or not, the value max + 1. Unranked winners therefore sort after
		/// ranked ones: winners with priorities 1, 2 and 0 become 1, 2 and 3. Priorities are
		/// written back to the places, and the list is sorted ascending.
		/// </summary>
		public List<ILGMPokerPlace> winnersByPriority()
		{
			var list = new List<ILGMPokerPlace>();
			int maxPriority = 0;
			//Формирую список победивших
			foreach (ILGMPokerPlace place in m_places)
			{
				if (place.placeState() == LGPokerPlaceState.LGPokerPlaceStateWin)
				{
					list.Add(place);
					if (place.priority() > maxPriority)
					{ maxPriority = place.priority(); }
				}
			}
			foreach (ILGMPokerPlace place in m_places)
			{
				if (place.priority() == 0)
				{
					place.prioritySet(maxPriority + 1);
				}
			}
			var priorityComparer = new PriorityComparer();
			list.Sort(priorityComparer);
			return list;
		}
		/// <summary>
		/// Counts the places not in None, NoGame, OutGame or Fold; true when exactly one remains.
		/// For example, four places with three folded leave 1, so the result is true. AllIn and Win
		/// places still count.
		/// </summary>
		public bool winBecauseAllFold()
		{
			int count = m_places.Count;
			foreach (ILGMPokerPlace place in m_places)
			{
				if ((place.placeState() == LGPokerPlaceState.LGPokerPlaceStateNone) ||
					(place.placeState() == LGPokerPlaceState.LGPokerPlaceStateNoGame) ||
					(place.placeState() == LGPokerPlaceState.LGPokerPlaceStateOutGame) ||
					(place.placeState() == LGPokerPlaceState.LGPokerPlaceStateFold))
				{
					count--;
				}
			}
			return (count == 1);
		}
		/// <summary>
		/// m_typeBet 3 is no-limit, 2 is pot-limit and 1 is limit, per these three checks. A null
		/// convention makes all three return false. The cast is explicit, so m_convention must be a
		/// VELDETOPokerConvention or null.
		/// </summary>
		public bool isNoLimitPoker()
		{
			var convention = (VELDETOPokerConvention)m_convention;
			if (convention == null)
				return false;
			return convention.m_typeBet == 3;
		}
		public bool isPotLimitPoker()
		{
			var convention = (VELDETOPokerConvention)m_convention;
			if (convention == null)
				return false;
			return convention.m_typeBet == 2;
		}
		public bool isLimitPoker()
		{
			var convention = (VELDETOPokerConvention)m_convention;
			if (convention == null)
				return false;
			return convention.m_typeBet == 1;
		}
		/// <summary>
		/// Recomputes m_pot on every call as the bank plus each place's current bet: bank 100 with
		/// bets 20 and 30 gives 150. Outside Shop, Replace and Finish the field is set to 0 and 0
		/// is returned, replacing any value stored by onContext.
		/// </summary>
		public long pot()
		{
			m_pot = m_bank;
			foreach (ILGMPokerPlace place in m_places)
			{
				m_pot += place.bet();
			}
			if ((m_state == LGPokerState.LGPokerStateShop) ||
				(m_state == LGPokerState.LGPokerStateFinish) ||
				(m_state == LGPokerState.LGPokerStateReplace))
				return m_pot;
			m_pot = 0L;
			return m_pot;
		}
		public override string ToString()
		{
			return $"VELDETOPoker bank={m_bank}";
		}
	}
	/// <summary>
	/// Orders places by ascending priority(), with equal priorities comparing as 0. List.Sort is
	/// unstable, so places with equal priority can come out in any order.
	/// </summary>
	internal class PriorityComparer : System.Collections.Generic.IComparer<ILGMPokerPlace>
	{
		public PriorityComparer()
		{
		}
		public int Compare(ILGMPokerPlace a, ILGMPokerPlace b)
		{
			if (a.priority() < b.priority())
				return -1;
			else if (a.priority() == b.priority())
				return 0;
			return 1;
		}
	}
}//SELSALIO.Game.Poker

namespace SELSALIO.Game.Poker
{
	public class VELDETOPokerActions : VELDETOActiveObject
	{
		/// <summary>
		/// Flags keyed by action name, all starting false. actionsReset sets the same fifteen keys
		/// back to false.
		/// </summary>
		private Dictionary<string, bool> m_actions;
		public VELDETOPokerActions()
		{
			m_actions = new Dictionary<string, bool>()
			{
				{ "fold", false },
				{ "check", false },
				{ "bet", false },
				{ "all_in", false },
				{ "call", false },
				{ "raise", false },
				{ "game_new", false },
				{ "replace_card", false },
				{ "replace_card_all", false },
				{ "noreplace_card", false },
				{ "add_coins", false },
				{ "continue", false },
				{ "in_wait", false },
				{ "out_wait", false },
				{ "reset_coins", false },
			};
		}

		/// <summary>
		/// Unsigns all events first, then runs onCreate, and always returns true.
		/// </summary>
		public override bool create()
		{
			eventUnsignAll();
			onCreate();
			return true;
		}

		public void actionsReset()
		{
			m_actions["fold"] = false;
			m_actions["check"] = false;
			m_actions["bet"] = false;
			m_actions["all_in"] = false;
			m_actions["call"] = false;
			m_actions["raise"] = false;
			m_actions["game_new"] = false;
			m_actions["replace_card"] = false;
			m_actions["replace_card_all"] = false;
			m_actions["noreplace_card"] = false;
			m_actions["add_coins"] = false;
			m_actions["continue"] = false;
			m_actions["in_wait"] = false;
			m_actions["out_wait"] = false;
			m_actions["reset_coins"] = false;
		}
	}
}
