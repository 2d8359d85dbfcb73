/*
 * Per-seat blackjack state: bets, insurance, winnings, dealt cards and hand weights for the main
 * and split hands, plus the actions the server offers. onCreate links the seat to its game and
 * view and creates both card hands. updatePlaceModelByXmlData merges server data into these fields
 * according to the game's state. The isAction methods test the stored actions string.
 */
using SELSALIO.Common;
using SELSALIO.Models;
using SELSALIO.Game;
using SELSALIO.Game.Common;
using SELSALIO.Game.Common.Place;
using SELSALIO.Game.Blackjack;
using SELSALIO.Game.Blackjack.Place;
using SELSALIO.Game.Common.Card;

public class VELDETOBlackjackPlace : VELDETOGamePlace
{
	public VELDETOBlackjack m_blackjack;

	protected EVRONIABlackjackPlace m_placeBlackjack;

	public int m_allBet;

	public int m_bet;

	public int m_betSplit;

	public int m_insurance;

	public int m_insuranceSplit;

	public int m_win;

	public int m_winBet;

	public int m_winBetSplit;
	
	public int m_winInsurance;
	
	public int m_winInsuranceSplit;

	/// <summary>
	/// The isAction checks use substring IndexOf on this string, so any action text containing the
	/// queried name counts.
	/// </summary>
	public string m_actions = "";

	public string m_weights = "";

	public string m_weightsSplit = "";

	public string m_cards = "";

	public string m_cardsSplit = "";

	public bool m_isTurnGame;

	public int m_weightBlackjack;

	public bool m_split;

	public VELDETOCardHand m_hand;

	public VELDETOCardHand m_handSplit;

	public VELDETOCardTrick m_trick;

	/// <summary>
	/// String.Split on an empty m_cards still returns one element, so this gives 1 before any deal.
	/// </summary>
	public int cardCount()
	{
		return m_cards.Split(',').Length;
	}

	/// <summary>
	/// The weights are already slash-separated by the update code, for example "7/17".
	/// </summary>
	public string weight()
	{
		if (m_weightBlackjack == 1)
		{
			return "BLACKJACK";
		}
		return m_weights;
	}

	public VELDETOBlackjackPlace() : base()
	{
	}

	public VELDETOBlackjackPlace(int id, VELDETOPlace place, VELDETOUser user) : base(id, place, user)
	{
	}

	protected sealed override bool onCreate()
	{
		m_blackjack = m_game as VELDETOBlackjack;
		m_placeBlackjack = m_view as EVRONIABlackjackPlace;
		
		//m_hand
		m_hand = VELDETOCardHand.hand();
		m_hand.m_nullify = false;
		// Hand ids derive from the seat id; for example, seat 3 gets 31 for the main hand and 32
		// for the split hand.
		m_hand.m_id = m_id * 10 + 1;
		m_hand.m_sort = VELDETOCardHand.CardSort.CardSortNone;
		//m_handSplit
		m_handSplit = VELDETOCardHand.hand();
		m_handSplit.m_nullify = false;
		m_handSplit.m_id = m_id * 10 + 2;
		m_handSplit.m_sort = VELDETOCardHand.CardSort.CardSortNone;
		m_trick = new VELDETOCardTrick();
		// Suit and value order are set through static VELDETOCard calls each time a place is
		// created.
		VELDETOCard.setSuitsOrder("1,2,3,4");
		VELDETOCard.setValuesOrder("2,3,4,5,6,7,8,9,10,J,Q,K,A");
		return true;
	}

	public void updatePlaceModelByXmlData(LGData data, bool fromContext = false)
	{
		// Data is ignored for empty seats and while no game is running.
		if (isOccupy() == false)
		{
			return;
		}
	
		if (m_blackjack.isGameRun() == false)
		{
			return;
		}

		if (data.isNode("game"))
		{
			LGData game = data.node ("game");
			if (game.isAttr ("win"))
			{
				m_win = game.attrInt ("win");
			}

			if (game.isAttr("all_bet"))
			{
				m_allBet = game.attrInt("all_bet");
			}

			// Bet and insurance fields freeze once the game reaches Finish. Before that, a missing
			// bet keeps its old value, while missing split and insurance attributes reset to 0.
			if (m_blackjack.m_state != VELDETOBlackjack.LGBlackjackState.LGBlackjackStateFinish)
			{
				if (game.isAttr("bet"))
				{
					m_bet = game.attrInt("bet");
				}
				// The bet is capped at the total bet; for example, bet 150 with all_bet 100
				// becomes 100.
				if (m_bet > m_allBet)
				{
					m_bet = m_allBet;
				}

				if (game.isAttr("bet_split"))
				{
					m_betSplit = game.attrInt("bet_split");
				}
				else
				{
					m_betSplit = 0;
				}

				if (game.isAttr("insurance"))
				{
					m_insurance = game.attrInt("insurance");
				}
				else
				{
					m_insurance = 0;
				}

				if (game.isAttr("insurance_split"))
				{
					m_insuranceSplit = game.attrInt("insurance_split");
				}
				else
				{
					m_insuranceSplit = 0;
				}
			}
		}

		if (data.isNode("win"))
		{
			LGData win = data.node("win");
			// The win node's attributes are read without presence checks.
			m_winBet = win.attrInt("bet");
			m_winBetSplit = win.attrInt("bet_split");

			m_winInsurance = win.attrInt("insurance");
			m_winInsuranceSplit = win.attrInt("insurance_split");
		}

		if (m_blackjack.m_state == VELDETOBlackjack.LGBlackjackState.LGBlackjackStateGame)
		{
			if (fromContext)
			{//Determined once when entering the game
				var conv = m_blackjack.m_convention as SELSALIO.Game.Blackjack.Convention.VELDETOBlackjackConvention;
				// The turn flag is true when the round timer value is below the convention's
				// configured round time.
				if (data.attrInt("timer.roundtime") < conv.m_timeGame) 
				    { m_isTurnGame = true; }
				else
				    { m_isTurnGame = false; }
			}

			LGData cards = data.node ("cards");
			if (cards != null)
			{
				// Commas become slashes for display; for example, "7,17" becomes "7/17".
				m_weights = cards.attrStr("weights").Replace(',', '/');
				m_cards = cards.attrStr("deal");

				if (cards.isAttr("blackjack"))
				{
					m_weightBlackjack = cards.attrInt("blackjack");
				}
				else
				{
					m_weightBlackjack = 0;
				}

				if (cards.isAttr("deal_split"))
				{
					m_cardsSplit = cards.attrStr("deal_split");
				}
				else
				{
					m_cardsSplit = "";
				}

				if (cards.isAttr("weights_split"))
				{
					m_weightsSplit = cards.attrStr("weights_split").Replace(',', '/');
				}
				else
				{
					m_weightsSplit = "";
				}
			}
		}
		else if (m_blackjack.m_state == VELDETOBlackjack.LGBlackjackState.LGBlackjackStateBet)
		{
			// Entering the bet phase clears the main hand's data and empties both hands.
			m_weights = "";
			m_weightsSplit = "";
			m_weightBlackjack = 0;
			m_cards = "";
			m_hand.clean();
			m_handSplit.clean();
		}
		else if (m_blackjack.m_state == VELDETOBlackjack.LGBlackjackState.LGBlackjackStateFinish)
		{
			m_isTurnGame = false;
		}

		if (data.isNode("turn"))
		{
			// The turn event is sent only when the server includes an actions attribute.
			if (data.isAttr("turn.actions"))
			{
				m_actions = data.attrStr("turn.actions");
				eventSend("/event/Blackjack/turn/offer/my", this);
			}

			// m_split changes only when a turn node arrives; a missing split_hit attribute means
			// false.
			if (data.isAttr("turn.split_hit"))
			{
				m_split = data.attrInt("turn.split_hit") == 1;
			}
			else 
			{
				m_split = false;
			}
		}
	}

	protected sealed override void onTurnOffer(VELDETOGamePlace place)
	{
		if (place.m_id == m_id)
		{
			// During play every seat's flag is cleared first so that only the offered seat holds
			// the turn; in other states the other seats keep their flags.
			if (m_blackjack.m_state == VELDETOBlackjack.LGBlackjackState.LGBlackjackStateGame)
			{
				foreach (VELDETOBlackjackPlace one in m_blackjack.m_places)
				{
					one.m_isTurnGame = false;
				}
			}
			m_isTurnGame = true;
		}
	}

	protected sealed override void onClear()
	{
		// The hands are released here and created again only by onCreate.
		if (m_hand != null)
		{
			m_hand.clean();
			m_hand = null;
		}

		if (m_handSplit != null)
		{
			m_handSplit.clean();
			m_handSplit = null;
		}

		m_weights = "";
		m_weightsSplit = "";
		m_cards = "";
		m_cardsSplit = "";

		if (m_placeBlackjack != null)
		{
			m_placeBlackjack.clear();
		}
	}

	public bool isActionBetAdd()
	{
		return m_actions.IndexOf("bet_add") >= 0;
	}

	public bool isActionBetDel()
	{
		return m_actions.IndexOf("bet_del") >= 0;
	}

	public bool isActionClearBet()
	{
		return m_actions.IndexOf("clear_bet") >= 0;
	}

	public bool isActionDeal()
	{
		return m_actions.IndexOf("deal") >= 0;
	}

	public bool isActionHit()
	{
		return m_actions.IndexOf("hit") >= 0;
	}

	public bool isActionStand()
	{
		return m_actions.IndexOf("stand") >= 0;
	}

	public bool isActionDouble()
	{
		return m_actions.IndexOf("double_down") >= 0;
	}

	public bool isActionInsurance()
	{
		return m_actions.IndexOf("insurance") >= 0;
	}

	public bool isActionSplit()
	{
		return m_actions.IndexOf("split") >= 0;
	}

	public bool isActionNewGame()
	{
		return m_actions.IndexOf("new_game") >= 0;
	}
}
