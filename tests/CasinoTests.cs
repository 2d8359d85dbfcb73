using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using SELSALIO.Common;
using SELSALIO.Game.Billiards;
using SELSALIO.Game.Billiards.Place;
using SELSALIO.Game.Blackjack;
using SELSALIO.Game.Common;
using SELSALIO.Game.Poker;
using SELSALIO.Game.Poker.Modal;
using SELSALIO.Game.Poker.Place;
using SELSALIO.Game.Roulette;
using SELSALIO.Game.Roulette.Content;
using SELSALIO.Game.Yahtzee;
using SELSALIO.Game.Yahtzee.Place;
using SELSALIO.Models;
using SELSALIO.Modules.Navigator;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using static StandInServer.X;

// The casino tables played from the program's start: the lobby tile, the room's create, the table's own view and its
// controls; the other seats are other users on their own sockets.
[Collection("LGEventManager")]
public class CasinoTests
{
	static bool run(Func<bool> until, double seconds = 30) { return TestApp.run(until, seconds); }

	static T view<T>() where T : EVRONIAGame { return TestApp.scene() is LGSGame ? TestApp.scene().GetComponentInChildren<T>(true) : null; }

	// Spends all but left points (hundredths) on a gift to itself.
	static void spend(Other o, long left)
	{
		o.send("/gift/buy", E("gift", At("gift", 1), At("period", 86400L * (StandInServer.World.startBalance - left) / 1000), At("user_from", o.m_id),
			At("user_to", o.m_id), At("info", "")));
	}

	// A player who spent all but left points (30.00 at most tables) signs on, leaves the greeting for the lobby, opens
	// the room by its tile and creates a table with the form's defaults, where it sits; the table's id.
	static int poorCreates(string target, string handle, long left = 3000)
	{
		TestApp.open(target);
		string login;
		using (Other poor = new Other())
		{
			spend(poor, left);
			login = poor.m_login;
		}
		Assert.True(run(() => TestApp.session().logonGalvira(login, "secret")), "logon was not taken");
		if (left < 10000)
		{
			Assert.True(run(() => TestApp.scene() is LGSHello), "no greeting");   // a first launch with little money is greeted
			TestApp.scene().backButtonPress();
		}
		Assert.True(run(() => TestApp.scene() is LGSLobby), "no lobby: " + TestApp.scene()?.GetType().Name);
		TestApp.createFromTile(handle);
		Assert.True(run(() => view<EVRONIAGame>()?.m_model?.placeMy() != null), "the creator was not seated");
		return ((VELDETOTable)TestApp.scene().context()).m_id;
	}

	// Roulette: the table shows my balance (30.00 left, a chip costs 5.00). I tap number 17 with the 10-chip coin the
	// table opens with: it refuses it with its no-money tip and sends nothing. With the 1-chip coin chosen the stake is
	// taken, the table shows the balance, and the stake is paid. The other seat bets a red it cannot pay (refused by the
	// server with 9001005), then red and black, and both ask to spin: the wheel turns to the server's number, the other
	// leaves and is paid its win at once, a tap once the ball rolls stakes nothing, the board shows the number, and a
	// win on 17 comes back to my balance and the table's.
	[Fact]
	public void RouletteRoundFromTheLobby()
	{
		const string handle = "roulette_europe";
		try
		{
			int t = poorCreates("club", handle);
			EVRONIARoulette roulette = view<EVRONIARoulette>();
			VELDETORoulette model = (VELDETORoulette)roulette.m_model;
			Text balance = roulette.GetComponentInChildren<EVRONIARouletteBalance>().m_txtBalance;
			Assert.True(run(() => balance.text == LGCommon.moneyFormatted3(3000)), "the table did not show the balance");
			using Other other = new Other();
			spend(other, 3000);
			other.sit(handle, t, 2);
			string path = "/" + handle + "/1/" + t + "/";
			other.send(path + "game_ready");
			Assert.True(run(() => model.m_state == VELDETORoulette.LGRouletteState.LGRouletteStateBetStart && model.isActionAdd(true)), "no bets offered");

			EVRONIARouletteCoin[] coins = roulette.GetComponentsInChildren<EVRONIARouletteCoin>();
			EVRONIARouletteBetSpace seventeen = roulette.GetComponentsInChildren<EVRONIARouletteBetSpace>().First(s => s.m_id == 18);
			seventeen.OnMouseDown();
			Assert.NotNull(UnityEngine.Object.FindObjectOfType<EVRONIARouletteMinMaxTip>());
			Assert.True(model.isActionAdd(true), "the refused stake was sent");
			coins.First(x => x.m_id == 1).GetComponent<Toggle>().isOn = true;   // the coin's toggle chooses it
			seventeen.OnMouseDown();
			Assert.True(run(() => model.stakesMy(18) == 1 && TestApp.session().balance() == 2500 && balance.text == LGCommon.moneyFormatted3(2500)), "the stake was not taken");

			Assert.Equal(9001005, other.send(path + "turn_make", E("turn", At("place", 2), At("action", "add"), At("stakes", "38:7"))).I("error"));
			Assert.Equal(0, other.send(path + "turn_make", E("turn", At("place", 2), At("action", "add"), At("stakes", "38:1,39:1"))).I("error"));
			Assert.True(run(() => model.stakesOther(38) == 1), "the other stake was not shown");
			other.send(path + "turn_make", E("turn", At("place", 2), At("action", "spin")));
			roulette.GetComponentInChildren<EVRONIARouletteButtons>().Spin();

			Assert.True(run(() => model.m_state == VELDETORoulette.LGRouletteState.LGRouletteStateBetStop), "no spin");
			int number = model.m_numberLastOnRoulette;
			other.send("/lobby/table_leave", E("table", At("id", t)));   // 20.00 left, 10.00 more on any number but zero
			Assert.Equal(number == 0 ? "2000" : "3000", XorDecode3(other.send("/bankerfun/balance_get").A("user.balance"), other.m_key));
			Assert.False(model.isActionAdd(true));
			seventeen.OnMouseDown();   // no stake once the ball rolls
			Assert.True(run(() => EVRONIARoulettePrefabs.resultText.text == number.ToString()), "the wheel did not show the number");
			Assert.True(run(() => model.m_state == VELDETORoulette.LGRouletteState.LGRouletteStateSpinStop), "no payout");
			Assert.Equal(number == 17 ? 36 : 0, model.lastWin());
			Assert.Equal(1, model.stakesMy(18));
			Assert.True(run(() => TestApp.session().balance() == 2500 + model.lastWin() * 500L && balance.text == LGCommon.moneyFormatted3(2500 + model.lastWin() * 500L)),
				"the win did not reach the balance");
		}
		finally { TestApp.close(); }
	}

	// Blackjack: I (30.00 left, a chip costs 10.00) choose the 1-chip coin instead of the 100-chip one the table opens
	// with and bet it on my box; a further bet of the 5-chip coin is refused by the server (9001005) and the table says
	// so. The other seat cannot move while bets are taken (20003), bets and asks for the deal with me; my box plays
	// first: I stand, then the other stands; the dealer draws to 17 and my box's win comes back to my balance, a
	// blackjack's 3:2 to the hundredth (25.00 for the chip), and the table shows it before the next bets open.
	[Fact]
	public void BlackjackRoundFromTheLobby()
	{
		const string handle = "blackjack_sixdeck";
		try
		{
			int t = poorCreates("club", handle);
			EVRONIABlackjack blackjack = view<EVRONIABlackjack>();
			VELDETOBlackjack model = (VELDETOBlackjack)blackjack.m_model;
			VELDETOBlackjackPlace mine = (VELDETOBlackjackPlace)model.placeMy();
			using Other other = new Other();
			other.sit(handle, t, 2);
			string path = "/" + handle + "/1/" + t + "/";
			other.send(path + "game_ready");
			Assert.True(run(() => model.m_state == VELDETOBlackjack.LGBlackjackState.LGBlackjackStateBet && mine.isActionBetAdd()), "no bets offered");

			EVRONIABlackjackPlaceButton box = blackjack.GetComponentsInChildren<EVRONIABlackjackPlaceButton>().First(b => b.m_id == mine.m_id);
			void coin(int id) => blackjack.GetComponentsInChildren<EVRONIABlackjackCoin>().First(c => c.m_id == id).GetComponent<Toggle>().isOn = true;
			coin(1);
			box.click();
			Assert.True(run(() => mine.m_allBet == 1 && TestApp.session().balance() == 2000), "the bet was not taken");
			coin(2);
			Assert.True(run(() => mine.isActionBetAdd()), "no offer after the bet");
			box.click();
			Assert.True(run(() => UnityEngine.Object.FindObjectOfType<EVRONIABlackjackMessage>() != null), "the refused bet was not told");
			Assert.Equal(1, mine.m_allBet);
			Assert.Equal(2000, TestApp.session().balance());

			Assert.Equal(20003, other.send(path + "turn_make", E("turn", At("place", 2), At("action", "hit"))).I("error"));
			other.send(path + "turn_make", E("turn", At("place", 2), At("action", "bet_add"), At("coins", 5)));
			other.send(path + "turn_make", E("turn", At("place", 2), At("action", "deal")));
			Assert.True(run(() => mine.isActionDeal()), "no deal offered");
			blackjack.GetComponentInChildren<EVRONIABlackjackButtons>().deal();
			Assert.True(run(() => model.m_state != VELDETOBlackjack.LGBlackjackState.LGBlackjackStateBet), "no deal");
			Assert.True(run(() => mine.m_hand.cardCount() == 2 && model.m_handDealer.cardCount() == 2), "the cards were not dealt: " + mine.m_hand.cardCount() + " " + model.m_handDealer.cardCount() + " " + mine.m_cards + " " + model.m_dealerCards);
			// a box dealt 21 gets no turn
			bool finished() => model.m_state == VELDETOBlackjack.LGBlackjackState.LGBlackjackStateFinish;
			bool otherTurn() => other.got(m => m.A("path") == path + "turn_offer" && m.A("users.user.place.id") == "2" && m.A("users.user.place.turn.actions") == "hit,stand") != null;
			Assert.True(run(() => model.isActionStand() || otherTurn() || finished()), "no box got the turn");
			if (model.isActionStand())
				blackjack.GetComponentInChildren<EVRONIABlackjackButtons>().stand();
			Assert.True(run(() => otherTurn() || finished()), "the other box got no turn");
			if (otherTurn())
				Assert.Equal(0, other.send(path + "turn_make", E("turn", At("place", 2), At("action", "stand"))).I("error"));

			Assert.True(run(() => model.m_state == VELDETOBlackjack.LGBlackjackState.LGBlackjackStateFinish), "no payout");
			Assert.True(run(() => model.m_handDealer.cardCount() >= 2 && model.m_dealerWeights.Length > 0), "the dealer's hand was not shown");
			Assert.True(run(() => TestApp.session().balance() == 2000 + (mine.m_weightBlackjack > 0 && model.m_weightBlackjack == 0 ? 2500 : mine.m_win * 1000L)),
				"the win did not reach the balance");
			Text text = blackjack.GetComponentInChildren<EVRONIABlackjackBalance>(true).m_txtBalance;
			Assert.True(run(() => model.m_state == VELDETOBlackjack.LGBlackjackState.LGBlackjackStateBet), "no next bets");
			Assert.Equal(LGCommon.moneyFormatted3(TestApp.session().balance()), text.text);
		}
		finally { TestApp.close(); }
	}

	// Poker, heads up: I (120.00 left) buy in for the table's 100.00 (blinds 2.00 and 4.00) from the rebuy dialog; the other seat buys in 200.00 and may not
	// call before its turn (20003). I post the small blind and call, the other checks and cannot raise more chips than
	// it has (9001005); every later street is checked by both, my bet button showing its least bet; at the showdown the
	// pot goes to the best hand, whose chips fly to its seat before the next hand, and each seat's combination is among its
	// cards and the table's. In the next hand the other raises so that my call leaves me 1.00, bets on the flop and I fold:
	// short of the big blind I am offered the buy-in again, the rest of my balance buys in and the next hand is dealt;
	// when I leave the table my chips come back to my balance.
	[Fact]
	public void PokerHandFromTheLobby()
	{
		const string handle = "pokers_texas";
		try
		{
			int t = poorCreates("poker", handle, 12000);
			EVRONIAPoker poker = view<EVRONIAPoker>();
			VELDETOPoker model = (VELDETOPoker)poker.m_model;
			VELDETOPokerPlaceMy mine = (VELDETOPokerPlaceMy)model.placeMy();
			EVRONIAPokerRebuy rebuy = null;
			Assert.True(run(() => (rebuy = UnityEngine.Object.FindObjectOfType<EVRONIAPokerRebuy>()) != null), "no buy-in offered");
			rebuy.onRebuy();
			Assert.True(run(() => mine.gameBalance() == 10000 && TestApp.session().balance() == 2000), "the buy-in did not move the chips");

			using Other other = new Other();
			other.sit(handle, t, 2);
			string path = "/" + handle + "/1/" + t + "/";
			other.send(path + "game_ready");
			XElement turn(string action, long coins = 0) => other.send(path + "turn_make", E("turn", At("place", 2), At("action", action), coins > 0 ? At("coins", coins) : null));
			int seen = 0;
			bool otherTurn() => other.got(m => false) == null && other.m_got.Count(m => m.A("path") == path + "turn_offer" && m.A("users.user.place.id") == "2" && m.A("users.user.place.turn.actions").StartsWith("fold")) > seen;
			Assert.Equal(0, turn("add_coins", 20000).I("error"));
			Assert.True(run(() => model.m_state == VELDETOPoker.LGPokerState.LGPokerStateShop), "no hand");
			Assert.Equal(20003, turn("call").I("error"));

			// mine the button and the small blind, acting first before the flop; the other first after it
			void press(string button)
			{
				Button b = null;
				Assert.True(run(() => (b = poker.GetComponentsInChildren<Button>().FirstOrDefault(x => x.name == button)) != null), "no " + button + " offered");
				b.onClick.Invoke();
			}
			void otherMoves(string action, long coins = 0)
			{
				Assert.True(run(() => otherTurn()), "the other seat got no turn");
				seen++;
				Assert.Equal(0, turn(action, coins).I("error"));
			}
			press("m_button3");   // call
			Assert.True(run(() => otherTurn()), "the other seat got no turn");
			Assert.Equal(9001005, turn("bet", 1000000).I("error"));
			seen++;
			Assert.Equal(0, turn("check").I("error"));
			for (int street = 2; street <= 4; street++)
			{
				Assert.True(run(() => model.m_round == street), "no street " + street);
				otherMoves("check");
				Assert.True(run(() => poker.GetComponentsInChildren<Button>().FirstOrDefault(x => x.name == "m_button4")?.GetComponentInChildren<Text>().text == "BET (4)"), "no bet offered");
				press("m_button2");   // check
			}
			Assert.True(run(() => model.m_state == VELDETOPoker.LGPokerState.LGPokerStateFinish), "no showdown");
			VELDETOPokerPlaceOther his = (VELDETOPokerPlaceOther)model.placeById(2);
			Text myLabel = poker.GetComponentInChildren<EVRONIAPokerPlaceMy>().m_gameBalance;
			Text hisLabel = poker.GetComponentsInChildren<EVRONIAPokerPlaceOther>().First(p => p.m_model == his).m_gameBalance;
			Assert.True(run(() => model.m_state != VELDETOPoker.LGPokerState.LGPokerStateFinish || (myLabel.isActiveAndEnabled && hisLabel.isActiveAndEnabled
				&& myLabel.text == LGCommon.moneyFormatted3(mine.gameBalance()) && hisLabel.text == LGCommon.moneyFormatted3(his.gameBalance()))), "no seat's label");
			Assert.Equal(VELDETOPoker.LGPokerState.LGPokerStateFinish, model.m_state);   // the win's chips flew before the next hand
			Assert.Equal(5, model.m_tableCards.Split(',').Length);
			Assert.Equal(800, model.m_bank);
			long chips = mine.gameBalance();
			Assert.Equal(9600 + mine.win(), chips);
			Assert.Contains(chips, new long[] { 9600, 10000, 10400 });
			foreach ((string bc, string cards) in new[] { (mine.bc(), mine.cards()), (his.bc(), his.cards()) })
				Assert.True(bc.Length > 0 && bc.Split(',').All((cards + "," + model.m_tableCards).Split(',').Contains), "no combination's cards: " + bc);

			otherMoves("raise", chips - 300);   // the next hand: the other on the button raises to all my chips but 1.00, I call
			press("m_button3");
			press("m_button2");   // check on the flop
			otherMoves("bet", 400);
			press("m_button1");   // fold
			rebuy = null;
			Assert.True(run(() => (rebuy = UnityEngine.Object.FindObjectOfType<EVRONIAPokerRebuy>()) != null), "no buy-in offered after the hand");
			rebuy.onRebuy();
			Assert.True(run(() => model.m_state == VELDETOPoker.LGPokerState.LGPokerStateShop && mine.gameBalance() == 1900 && TestApp.session().balance() == 0),
				"no hand after the buy-in");   // 1.00 and 20.00 less my small blind
			TestApp.scene().backButtonPress();
			SELSALIO.Game.Common.Modal.EVRONIAGameVoteExit leave = null;
			Assert.True(run(() => (leave = UnityEngine.Object.FindObjectOfType<SELSALIO.Game.Common.Modal.EVRONIAGameVoteExit>()) != null), "no leave question");
			leave.onButtonOkTouch();
			Assert.True(run(() => TestApp.session().balance() == 1900), "the chips did not come back to the balance");
		}
		finally { TestApp.close(); }
	}

	// The other user's seat on the real-time server of the external games, on its own socket: it starts with its
	// session, joins the round the lobby announced and plays its turns.
	sealed class NodeSeat : StandInSocket
	{
		public NodeSeat(Other other, string handle, string path) : base("/node/" + handle)
		{
			send(path + "start", E("data", At("user_id", other.m_id), At("session_key", other.m_key)));
		}
	}

	// The other user sits at place 2 of my table and is ready; I accept the begin vote once it shows, then the other does.
	static void begin(Other other, string handle, int t)
	{
		string path = "/" + handle + "/1/" + t + "/";
		other.sit(handle, t, 2);
		other.send(path + "game_ready");
		SELSALIO.Game.Common.Modal.EVRONIAGameVoteBegin vote = null;
		Assert.True(run(() => (vote = UnityEngine.Object.FindObjectOfType<SELSALIO.Game.Common.Modal.EVRONIAGameVoteBegin>()) != null && vote.isShowModal()), "no begin vote");
		vote.onButtonOk();
		other.send(path + "game_accept");
	}

	// I sign in and open a table from the billiards tile, the other user sits and both accept: my table view, the table's
	// path and my balance before it; my cue is offered.
	static (EVRONIABilliards, string, long) billiardsBegin(string handle, Other other)
	{
		TestApp.logon();
		long start = TestApp.session().balance();
		TestApp.createFromTile(handle);
		Assert.True(run(() => view<EVRONIABilliards>()?.m_model?.placeMy() != null), "the creator was not seated");
		int t = ((VELDETOTable)TestApp.scene().context()).m_id;
		begin(other, handle, t);
		EVRONIABilliards billiards = view<EVRONIABilliards>();
		Assert.True(run(() => billiards.GetComponentInChildren<EVRONIAKiy>(true).m_isSight), "no cue offered");
		return (billiards, "/" + handle + "/1/" + t + "/", start);
	}

	// Yahtzee for two: I open a table from the lobby tile, the other user sits and both accept the game; the lobby
	// announces the round, the other joins it on the real-time server. Turn by turn I throw (my box's button) and take
	// the first free category (its row's button), the other does the same on its socket, and may not throw in my turn
	// (20003). After the thirteenth category the lobby ends the game: the better total takes the other's stake.
	[Fact]
	public void YahtzeeGameFromTheLobby()
	{
		const string handle = "yahtzee";
		try
		{
			TestApp.open(handle);
			TestApp.logon();
			long start = TestApp.session().balance();
			TestApp.createFromTile(handle);
			Assert.True(run(() => view<EVRONIAYahtzee>()?.m_model?.placeMy() != null), "the creator was not seated");
			int t = ((VELDETOTable)TestApp.scene().context()).m_id;
			EVRONIAYahtzee yahtzee = view<EVRONIAYahtzee>();
			VELDETOYahtzeePlaceMy mine = (VELDETOYahtzeePlaceMy)yahtzee.m_model.placeMy();
			long stake = yahtzee.m_model.m_convention.m_bet;

			using Other other = new Other();
			string path = "/" + handle + "/1/" + t + "/";
			begin(other, handle, t);
			XElement round = other.push(path + "round_begin");
			Assert.NotNull(round);
			using NodeSeat seat = new NodeSeat(other, handle, path);
			Assert.Equal(0, seat.send(path + "game_join", E("game", At("log_id", round.A("game.external.log_id")), At("place_id", 2))).I("error"));

			EVRONIAYahtzeeBoxMy box = yahtzee.GetComponentInChildren<EVRONIAYahtzeeBoxMy>();
			EVRONIAYahtzeeCombination[] rows = yahtzee.GetComponentsInChildren<EVRONIAYahtzeeCombination>();
			VELDETOYahtzeePlace his = (VELDETOYahtzeePlace)yahtzee.m_model.placeById(2);
			int offers = 0;
			bool hisTurn() => seat.got(m => false) == null && seat.m_got.Count(m => m.A("path") == path + "turn_offer" && m.A("places.place.id") == "2" && m.A("places.place.turn.actions") == "throw") > offers;
			for (int turn = 1; turn <= 13; turn++)
			{
				Assert.True(run(() => mine.m_actions == "throw"), "no throw offered in turn " + turn);
				if (turn == 1)
					Assert.Equal(20003, seat.send(path + "turn_make", E("turn", At("action", "throw"), At("dices", "0,1,2,3,4"))).I("error"));
				box.sendTurnThrow();
				Assert.True(run(() => mine.m_actions == "throw,category"), "the throw was not answered");
				rows.First(r => !mine.m_movingState[r.m_category]).onClick();
				Assert.True(run(() => hisTurn()), "the other got no turn");
				offers++;
				Assert.Equal(0, seat.send(path + "turn_make", E("turn", At("action", "throw"), At("dices", "0,1,2,3,4"))).I("error"));
				Assert.Equal(0, seat.send(path + "turn_make", E("turn", At("action", "category"), At("category", VELDETOYahtzee.COMBINATIONS[turn - 1]))).I("error"));
			}
			Assert.True(run(() => TestApp.session().balance() != start || mine.m_scoreGame == his.m_scoreGame), "the game did not end with the stakes moved");
			Assert.Equal(start + Math.Sign(mine.m_scoreGame - his.m_scoreGame) * stake, TestApp.session().balance());
			Assert.True(run(() => UnityEngine.Object.FindObjectOfType<SELSALIO.Game.Common.Modal.EVRONIAGameResult>() != null), "no result dialog");
			Text[] totals = TestApp.get<Text[]>(yahtzee.GetComponentInChildren<EVRONIAYahtzeeScoreTable>(), "m_textScoreTotal");
			Assert.Equal(new[] { mine.m_scoreGame.ToString(), his.m_scoreGame.ToString() }, new[] { totals[0].text, totals[1].text });
		}
		finally { TestApp.close(); }
	}

	// Eight-ball for two: I open a table from the pool_8 tile, the other user sits and both accept. The other may not
	// shoot in my turn (9002025). I aim the cue at the rack's apex by a tap on the table where ball 1 shows and strike
	// softly with the strength bar: my cue ball rolls short of the rack, my seat tells the foul (no ball hit) and the turn
	// passes. The other breaks hard: my view draws its balls to where the server's paths stop them, and the turn goes
	// to the other when it pocketed a ball, else to me. The other then surrenders (or lost by the 8): its stake is mine.
	[Fact]
	public void BilliardsGameFromTheLobby()
	{
		try
		{
			TestApp.open("pool");
			using Other other = new Other();
			var (billiards, path, start) = billiardsBegin("pool_8", other);
			long stake = billiards.m_model.m_convention.m_bet;
			EVRONIAKiy kiy = billiards.GetComponentInChildren<EVRONIAKiy>(true);
			EVRONIABallMovement moves = billiards.GetComponentInChildren<EVRONIABallMovement>();
			XElement shot(int speed) => other.send(path + "turn_make", E("turn", At("id", 16), At("velocity", speed), At("angle", "180")));
			Assert.Equal(9002025, shot(100).I("error"));

			EVRONIABall cue = moves.m_balls[15];
			float from = cue.x;
			Vector2 apex = moves.m_camera.WorldToScreenPoint(moves.m_balls[0].transform.position);
			var pointer = new PointerEventData(EventSystem.current) { position = apex, pointerCurrentRaycast = new RaycastResult { screenPosition = apex } };
			EVRONIAAngleTable table = billiards.GetComponentInChildren<EVRONIAAngleTable>();
			table.OnPointerDown(pointer);
			table.OnPointerUp(pointer);
			Assert.Equal(180, kiy.m_angle * Mathf.Rad2Deg, 1);
			EVRONIAStrengthHit bar = billiards.GetComponentInChildren<EVRONIAStrengthHit>();
			bar.OnBeginDrag(pointer);
			pointer.delta = new Vector2(0, -2);   // the least strength but one: the cue ball rolls 23 cm
			bar.OnDrag(pointer);
			bar.OnEndDrag(pointer);
			Assert.True(run(() => moves.m_isDrawHitAnKiy), "my shot was not drawn");
			Assert.True(run(() => !moves.m_isDrawHitAnKiy), "my shot's drawing did not end");
			Assert.InRange(from - cue.x, 20, 25);
			EVRONIABilliardsPlace mine = billiards.GetComponentsInChildren<EVRONIABilliardsPlace>().First(p => p.m_model == billiards.m_model.placeMy());
			Assert.True(run(() => mine.m_message.text.Contains("fault_turn_no_collision")), "my seat did not tell the foul");
			Assert.NotNull(other.wait(m => m.A("path") == path + "turn_offer" && m.I("user.id") == other.m_id));

			int offers = other.m_got.Count(m => m.A("path") == path + "turn_offer");
			Assert.Equal(0, shot(500).I("error"));
			XElement made = other.wait(m => m.A("path") == path + "turn_make" && m.Elements("user").Any(u => u.I("id") == other.m_id && u.Element("turn") != null));
			string[] paths = made.Elements("user").First(u => u.Element("turn") != null).Element("turn").Element("collision").Attribute("data0").Value.Split(';');
			Assert.True(run(() => moves.m_isDrawHitAnKiy), "the other's shot was not drawn");
			Assert.True(run(() => !moves.m_isDrawHitAnKiy), "the other's shot's drawing did not end");
			var stops = new Dictionary<int, (float, float)>();
			var pocketed = new List<int>();
			foreach (string[] w in paths.Select(p => p.Split('=')[1].Split(',')))
				for (int i = 0; i < w.Length; i++)
					if (w[i] == "a")
						stops[int.Parse(w[i + 1])] = (float.Parse(w[i + 2], CultureInfo.InvariantCulture), float.Parse(w[i + 3], CultureInfo.InvariantCulture));
					else if (w[i] == "p")
						pocketed.Add(int.Parse(w[i + 1]));
			foreach (var (id, at) in stops.Where(s => !pocketed.Contains(s.Key)))
				Assert.Equal(at, (moves.m_balls[id - 1].x, moves.m_balls[id - 1].y));
			Assert.All(pocketed.Where(id => id != 16), id => Assert.False(moves.m_balls[id - 1].m_isGame));   // the cue ball goes back on its spot
			if (!pocketed.Contains(8))
			{
				Assert.True(run(() => other.got(m => false) == null && other.m_got.Count(m => m.A("path") == path + "turn_offer") > offers), "no seat got the turn");
				XElement next = other.m_got.Last(m => m.A("path") == path + "turn_offer");
				Assert.Equal(pocketed.Count > 0 && !pocketed.Contains(16) ? other.m_id : billiards.m_model.placeMy().m_user.m_id, next.I("user.id"));
				other.send(path + "surrender_request2");
			}
			Assert.True(run(() => TestApp.session().balance() == start + stake), "the stake did not come to my balance");
		}
		finally { TestApp.close(); }
	}

	// Nine-ball (the pool_9 tile of the pool target) and the American pyramid (piramida_amer, the pyramid target) for two:
	// each table draws the server's rack, the diamond of 1-9 or the pyramid's 15 on snooker's table, and its cue ball 16.
	// In nine-ball my cue aims past the 1 at the diamond's outer ball, the sight shows that ball, and striking it first
	// is a foul that passes the turn. In the pyramid I break: my seat scores the balls it pocketed by a legal shot, which
	// keeps the turn. The other may surrender: the result dialog shows and its stake comes to me. Both play again, and in
	// the next game I surrender from the game menu: the result dialog shows again and my stake goes to the other.
	[Fact]
	public void NineBallAndPyramidFromTheLobby()
	{
		foreach (var (target, handle) in new[] { ("pool", "pool_9"), ("pyramid", "piramida_amer") })
			try
			{
				TestApp.open(target);
				using Other other = new Other();
				var (billiards, path, start) = billiardsBegin(handle, other);
				long stake = billiards.m_model.m_convention.m_bet;
				EVRONIAKiy kiy = billiards.GetComponentInChildren<EVRONIAKiy>(true);
				EVRONIABallMovement moves = billiards.GetComponentInChildren<EVRONIABallMovement>();
				var rack = other.push(path + "round_begin").A("game.board.data").Split(';').Select(b => b.Split(','))
					.ToDictionary(b => int.Parse(b[0]), b => (float.Parse(b[1], CultureInfo.InvariantCulture), float.Parse(b[2], CultureInfo.InvariantCulture)));
				Assert.Equal(handle == "pool_9" ? 10 : 16, rack.Count);
				Assert.Equal(rack.OrderBy(b => b.Key), moves.m_balls.Where(b => b.m_isGame).Select(b => KeyValuePair.Create(b.id, (b.x, b.y))));

				// a tap on the table beside that ball (cm across the table, away from the cue ball's line), then the strength bar
				EVRONIAStrengthHit bar = billiards.GetComponentInChildren<EVRONIAStrengthHit>();
				EVRONIABall cue = moves.m_balls[15];
				Vector2 screen(EVRONIABall b) => moves.m_camera.WorldToScreenPoint(b.transform.position);
				int offers = 0;
				XElement strike(EVRONIABall ball, float beside, float strength)
				{
					Vector2 at = screen(ball) + new Vector2(0, beside * Math.Sign(screen(ball).y - screen(cue).y) * (screen(ball) - screen(cue)).magnitude
						/ new Vector2(ball.x - cue.x, ball.y - cue.y).magnitude);
					var pointer = new PointerEventData(EventSystem.current) { position = at, pointerCurrentRaycast = new RaycastResult { screenPosition = at } };
					EVRONIAAngleTable table = billiards.GetComponentInChildren<EVRONIAAngleTable>();
					table.OnPointerDown(pointer);
					table.OnPointerUp(pointer);
					Assert.Equal(ball, moves.ballDirection(kiy.m_angle, 16));   // the sight shows the ball the cue ball strikes first
					offers = other.m_got.Count(m => m.A("path") == path + "turn_offer");
					bar.OnBeginDrag(pointer);
					pointer.delta = new Vector2(0, -strength);
					bar.OnDrag(pointer);
					bar.OnEndDrag(pointer);
					Assert.True(run(() => moves.m_isDrawHitAnKiy), "my shot was not drawn");
					Assert.True(run(() => !moves.m_isDrawHitAnKiy), "my shot's drawing did not end");
					Assert.True(run(() => other.got(m => false) == null && other.m_got.Count(m => m.A("path") == path + "turn_offer") > offers), "no seat got the turn");
					return other.m_got.Last(m => m.A("path") == path + "turn_make").Elements("user").Single(u => u.Element("turn") != null).Element("turn");
				}
				EVRONIABilliardsPlace mine = billiards.GetComponentsInChildren<EVRONIABilliardsPlace>().First(p => p.m_model == billiards.m_model.placeMy());
				int next() => other.m_got.Last(m => m.A("path") == path + "turn_offer").I("user.id");
				if (handle == "pool_9")
				{
					EVRONIABall outer = moves.m_balls.Where(b => b.m_isGame && b.id != 16).OrderBy(b => b.y).First();   // a ball of the diamond's widest row
					Assert.NotEqual(1, outer.id);
					strike(outer, 6, 40);
					Assert.True(run(() => mine.m_message.text.Contains("fault_wrong_ball_opponent")), "my seat did not tell the foul");
					Assert.Equal(other.m_id, next());
				}
				else
				{
					XElement made = strike(moves.m_balls[0], 0, 200);
					int pots = made.Element("collision").Element("fault") != null ? 0 : made.Element("collision").A("data0").Split(';', '=', ',').Count(w => w == "p");
					Assert.True(run(() => ((VELDETOBilliardsPlace)billiards.m_model.placeMy()).m_scoreGame == pots), "my seat did not score my pots");
					Assert.Equal(pots > 0 ? billiards.m_model.placeMy().m_user.m_id : other.m_id, next());
				}

				T shown<T>() where T : SELSALIO.Game.Common.Modal.EVRONIAGameModal
				{
					T m = null;
					Assert.True(run(() => (m = UnityEngine.Object.FindObjectOfType<T>()) != null && m.isShowModal()), "no " + typeof(T).Name);
					return m;
				}
				Assert.Equal(0, other.send(path + "surrender_request2").I("error"));
				shown<SELSALIO.Game.Common.Modal.EVRONIAGameResult>().onButtonPlayAgainTouch();
				Assert.True(run(() => TestApp.session().balance() == start + stake), "the other's stake did not come to my balance");

				// the game ended with round_end just before game_end; both play again and I surrender the next game from the menu
				Assert.Equal(0, other.send(path + "game_accept").I("error"));
				Assert.True(run(() => billiards.m_model.isGameRun()), "the next game did not begin");
				billiards.openGameMenu();
				shown<SELSALIO.Game.Common.Modal.EVRONIAGameMenu>().onButtonSurrenderTouch();
				shown<SELSALIO.Game.Common.Modal.EVRONIAGameVoteSurrender>().onButtonOkTouch();
				shown<SELSALIO.Game.Common.Modal.EVRONIAGameResult>();
				Assert.True(run(() => TestApp.session().balance() == start), "my stake did not go to the other");
			}
			finally { TestApp.close(); }
	}
}
