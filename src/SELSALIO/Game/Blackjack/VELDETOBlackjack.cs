using System.Collections.Generic;

using SELSALIO.Common;
using SELSALIO.Models;
using SELSALIO.Game.Common;
using SELSALIO.Game.Common.Card;
using SELSALIO.Game.Common.Context;
using SELSALIO.Game.Common.Place;

namespace SELSALIO.Game.Blackjack
{
	/// <summary>
	/// Client-side model of a blackjack table: the round's stage, the shoe, the dealer's hand, the
	/// table's chips and the chip chosen for betting. The server decides everything; this keeps its
	/// pushes and tells the views through "/event/Blackjack/..." events.
	/// </summary>
	public class VELDETOBlackjack : VELDETOGame
	{
		public enum LGBlackjackState
		{
			LGBlackjackStateNone = 0,
			LGBlackjackStateBet,
			LGBlackjackStateGame,
			LGBlackjackStateFinish,
		}

		public LGBlackjackState m_state;

		public VELDETOCardDeck m_deck;
		public VELDETOCardTrash m_trash;
		public VELDETOCardHand m_handDealer;

		/// <summary>
		/// The shoe: m_deckLength cards when full (six decks), m_deckCurrent left in it now.
		/// </summary>
		public int m_deckLength = 6 * 52;
		public int m_deckCurrent;

		// Dealer cards as the server lists them; while the round runs the hole card comes first as 0.
		public string m_dealerCards = "";
		public string m_dealerWeights = "";
		public int m_weightBlackjack;

		// Seconds left to bet.
		public int m_timerSpin;

		/// <summary>
		/// Chip values in chips, in chip id order; the first and last are the table's limits.
		/// </summary>
		public List<int> m_coins = new List<int>();
		protected int m_coinId = 1;
		public bool m_isDelPosition;

		/// <summary>
		/// My bets of the last dealt round by seat (index = seat id - 1) and their sum, for "repeat".
		/// </summary>
		public int[] m_prevBets = new int[0];
		public int m_prevAllBets;

		protected sealed override bool onCreate()
		{
			m_deck = VELDETOCardDeck.deck(52);
			m_deck.m_id = 2;
			m_deck.m_nullify = true;
			m_trash = VELDETOCardTrash.trash();
			m_handDealer = VELDETOCardHand.hand();
			m_handDealer.m_nullify = false;
			m_handDealer.m_id = 1;
			m_handDealer.m_sort = VELDETOCardHand.CardSort.CardSortNone;
			m_state = LGBlackjackState.LGBlackjackStateNone;
			return true;
		}

		public sealed override VELDETOGamePlace placeNew(VELDETOPlace place)
		{
			VELDETOGamePlace result = (place == null) ? new VELDETOBlackjackPlace(0, null, null) : new VELDETOBlackjackPlace(place.m_id, place, place.m_user);
			result.m_game = this;
			return result;
		}

		/// <summary>
		/// A table joined mid-round: seats are refreshed as on entry, their cards are dealt by the
		/// seat views from the filled shoe.
		/// </summary>
		protected sealed override void onContext(VELDETOGameContext context)
		{
			m_prevBets = new int[m_places.Count];
			VELDETOBlackjackContext c = context as VELDETOBlackjackContext;
			if (c == null || c.m_dataBlackjack == null)
				return;
			gameLoad(c.m_dataBlackjack, false);
			foreach (VELDETOBlackjackPlace place in m_places)
			{
				if (c.m_dataUsers.ContainsKey(place.m_id))
					place.updatePlaceModelByXmlData(c.m_dataUsers[place.m_id], true);
			}
			deckFill();
		}

		/// <summary>
		/// "game.blackjack" of a change_state push: stage, dealer, shoe and timer, then every seat.
		/// When betting closes the seats' bets are kept first for "repeat".
		/// </summary>
		public void onChangeState(LGData data)
		{
			LGData game = data.node("game.blackjack");
			if (game == null)
				return;
			if (m_state == LGBlackjackState.LGBlackjackStateBet && stateParse(game.attrStr("state")) == LGBlackjackState.LGBlackjackStateGame)
				prevBetsKeep();
			bool shuffle = gameLoad(game, true);
			// Only play has a seat on turn.
			foreach (VELDETOBlackjackPlace place in m_places)
				place.m_isTurnGame = place.m_isTurnGame && m_state == LGBlackjackState.LGBlackjackStateGame;

			LGData users = data.node("users");
			for (int i = 0; users != null && i < users.nodeCount(); i++)
			{
				LGData place = users.node(i).node("place");
				VELDETOBlackjackPlace p = (place == null) ? null : placeById(place.attrInt("id")) as VELDETOBlackjackPlace;
				if (p != null)
					p.updatePlaceModelByXmlData(place);
			}

			if (shuffle)
				eventSend("/event/Blackjack/deck/shuffle");
			else
				deckFill();
			eventSend("/event/Blackjack/change/state");
		}

		/// <summary>
		/// turn_offer: the offered seats get their actions; in play the offered seat takes the turn.
		/// </summary>
		public void onTurnOffer(LGData data)
		{
			LGData users = data.node("users");
			for (int i = 0; users != null && i < users.nodeCount(); i++)
			{
				LGData place = users.node(i).node("place");
				VELDETOBlackjackPlace p = (place == null) ? null : placeById(place.attrInt("id")) as VELDETOBlackjackPlace;
				if (p == null)
					continue;
				p.updatePlaceModelByXmlData(place);
				if (m_state == LGBlackjackState.LGBlackjackStateGame)
				{
					p.turnOffer(p);
					eventSend("/event/Blackjack/turn/offer/game", p.m_id);
				}
				else if (m_state == LGBlackjackState.LGBlackjackStateBet)
				{
					eventSend("/event/Blackjack/turn/offer/bet", p.m_id);
				}
			}
		}

		/// <summary>
		/// A seat's turn, its data already applied to the seat. Cards the server dealt for hit,
		/// double and split are moved from the shoe; a split moves the second card to the split hand.
		/// </summary>
		public void onTurnMake(LGData place)
		{
			VELDETOBlackjackPlace p = placeById(place.attrInt("id")) as VELDETOBlackjackPlace;
			if (p == null)
				return;
			string action = place.attrStr("turn.action");
			if (action == "split" && p.m_hand.cardCount() > 1 && p.m_handSplit.cardCount() == 0)
			{
				p.m_hand.cardAt(1).move(p.m_hand, p.m_handSplit);
			}
			if (action == "hit" || action == "double_down" || action == "split")
			{
				handDeal(p.m_hand, p.m_cards);
				handDeal(p.m_handSplit, p.m_cardsSplit);
			}

			string e = null;
			if (action == "bet_add") e = "/event/Blackjack/bet/add";
			else if (action == "bet_del") e = "/event/Blackjack/bet/del";
			else if (action == "clear_bet") e = "/event/Blackjack/bet/clear";
			else if (action == "hit") e = "/event/Blackjack/hit";
			else if (action == "stand") e = "/event/Blackjack/stand";
			else if (action == "double_down") e = "/event/Blackjack/double_down";
			else if (action == "insurance") e = "/event/Blackjack/insurance";
			else if (action == "split") e = "/event/Blackjack/split";
			if (e != null)
				eventSend(e, p.m_id);
		}

		protected LGBlackjackState stateParse(string state)
		{
			if (state == "bet") return LGBlackjackState.LGBlackjackStateBet;
			if (state == "game") return LGBlackjackState.LGBlackjackStateGame;
			if (state == "finish") return LGBlackjackState.LGBlackjackStateFinish;
			return LGBlackjackState.LGBlackjackStateNone;
		}

		/// <summary>
		/// Returns true when a live push shows a refilled shoe: the count is then left for the
		/// shuffle animation to raise to the full length.
		/// </summary>
		protected bool gameLoad(LGData game, bool live)
		{
			m_state = stateParse(game.attrStr("state"));
			m_dealerCards = game.attrStr("dealer.deal");
			m_dealerWeights = game.attrStr("dealer.weights").Replace(',', '/');
			m_weightBlackjack = game.attrInt("dealer.blackjack");
			if (game.isAttr("timerbet"))
				m_timerSpin = game.attrInt("timerbet");
			if (game.isAttr("deck_length"))
				m_deckLength = game.attrInt("deck_length");

			List<VELDETOBlackjackCoin> coins = new List<VELDETOBlackjackCoin>();
			for (int i = 0; i < game.nodeCount(); i++)
			{
				if (game.node(i).isName("coin"))
					coins.Add(new VELDETOBlackjackCoin(game.node(i)));
			}
			if (coins.Count > 0)
			{
				coins.Sort((a, b) => a.m_id.CompareTo(b.m_id));
				m_coins = coins.ConvertAll(c => c.m_price);
			}

			if (!game.isAttr("deck"))
				return false;
			int deck = game.attrInt("deck");
			bool shuffle = live && deck > m_deckCurrent;
			if (!shuffle)
				m_deckCurrent = deck;
			return shuffle;
		}

		protected void prevBetsKeep()
		{
			m_prevAllBets = 0;
			m_prevBets = new int[m_places.Count];
			foreach (VELDETOBlackjackPlace place in m_places)
			{
				if (place.m_id < 1 || !place.isMyPlace())
					continue;
				m_prevBets[place.m_id - 1] = place.m_allBet;
				m_prevAllBets += place.m_allBet;
			}
		}

		// Deals from the shoe each card of the server's list that the hand does not hold yet.
		protected void handDeal(VELDETOCardHand hand, string cards)
		{
			if (cards.Length == 0)
				return;
			string[] ids = cards.Split(',');
			for (int i = hand.cardCount(); i < ids.Length; i++)
			{
				m_deck.cardUse(LGCommon.stringToInt(ids[i])).move(m_deck, hand);
			}
		}

		/// <summary>
		/// Brings the shoe model to m_deckCurrent cards; the deck view shows as many backs as fit.
		/// </summary>
		public void deckFill()
		{
			m_deck.fill(m_deckCurrent);
		}

		public int coinsCurrent()
		{
			return m_coins[m_coinId - 1];
		}

		/// <summary>
		/// Choosing a chip leaves the "remove" mode the clear toggle sets.
		/// </summary>
		public void coinIdSet(int id)
		{
			m_coinId = id;
			m_isDelPosition = false;
		}

		// My total bet and win over all my seats, in chips.
		public int allBet()
		{
			int sum = 0;
			foreach (VELDETOBlackjackPlace place in m_places)
			{
				if (place.isMyPlace())
					sum += place.m_allBet;
			}
			return sum;
		}

		public int allWin()
		{
			int sum = 0;
			foreach (VELDETOBlackjackPlace place in m_places)
			{
				if (place.isMyPlace())
					sum += place.m_win;
			}
			return sum;
		}

		/// <summary>
		/// Id of the seat playing now, 0 when none.
		/// </summary>
		public int placeTurnGameId()
		{
			foreach (VELDETOBlackjackPlace place in m_places)
			{
				if (place.m_isTurnGame)
					return place.m_id;
			}
			return 0;
		}

		// An action is open when any of my seats is offered it.
		protected bool isActionMy(System.Func<VELDETOBlackjackPlace, bool> action)
		{
			foreach (VELDETOBlackjackPlace place in m_places)
			{
				if (place.isMyPlace() && action(place))
					return true;
			}
			return false;
		}

		public bool isActionClearBet() { return isActionMy(p => p.isActionClearBet()); }
		public bool isActionDeal() { return isActionMy(p => p.isActionDeal()); }
		public bool isActionHit() { return isActionMy(p => p.isActionHit()); }
		public bool isActionStand() { return isActionMy(p => p.isActionStand()); }
		public bool isActionDouble() { return isActionMy(p => p.isActionDouble()); }
		public bool isActionInsurance() { return isActionMy(p => p.isActionInsurance()); }
		public bool isActionSplit() { return isActionMy(p => p.isActionSplit()); }
		public bool isActionNewGame() { return isActionMy(p => p.isActionNewGame()); }
	}
}
