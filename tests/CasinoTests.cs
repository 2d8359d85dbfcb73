using System.Collections.Generic;
using System.Reflection;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Game.Billiards;
using SELSALIO.Game.Billiards.Place;
using SELSALIO.Game.Blackjack;
using SELSALIO.Game.Common;
using SELSALIO.Game.Roulette;
using SELSALIO.Game.Yahtzee;
using SELSALIO.Game.Yahtzee.Place;
using SELSALIO.Models;
using UnityEngine;
using UnityStandIn;
using Xunit;

// The application owns the LGEventManager singleton, so this shares the collection of the tests that build one.
[Collection("LGEventManager")]
public class CasinoTests
{
	// A game view without its table prefab: EVRONIAGame itself, with no place prefabs.
	public class BlankView : EVRONIAGame
	{
		protected override void onAwake()
		{
			placeWPrefabs = new EVRONIAObject[0];
			placePPrefabs = new EVRONIAObject[0];
			placeViewPrefabs = new EVRONIAObject[0];
			base.onAwake();
		}
	}

	public class RouletteView : BlankView, ILGVRoulette
	{
		public static RouletteView s_last;

		protected override void onAwake() { s_last = this; base.onAwake(); }
	}

	public class BlackjackView : BlankView, ILGVBlackjack
	{
		public static BlackjackView s_last;

		protected override void onAwake() { s_last = this; base.onAwake(); }
	}

	public class BilliardsView : BlankView
	{
		public static BilliardsView s_last;

		protected override void onAwake() { s_last = this; base.onAwake(); }
	}

	// Stands in for the lobby adapter's table state: a game is running at the table.
	class RunningRoulette : LGARoulette
	{
		protected override bool onIsGameRun() { return true; }
	}

	class RunningBlackjack : LGABlackjack
	{
		protected override bool onIsGameRun() { return true; }
	}

	class RunningBilliards : LGABilliards
	{
		protected override bool onIsGameRun() { return true; }
	}

	// The game window with a blank view of type T on a prefab, as the table scene holds it.
	static EVRONIAGameWindow window<T>(string name) where T : EVRONIAGame
	{
		GameObject prefab = new GameObject(name);
		StandInPlayer.MarkAsset(prefab);
		prefab.AddComponent<RectTransform>();
		EVRONIAGameWindow window = new GameObject("Window").AddComponent<EVRONIAGameWindow>();
		typeof(EVRONIAGameWindow).GetField("m_backload", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(window, new GameObject("Backload"));
		window.setGameView(prefab.AddComponent<T>());
		return window;
	}

	static VELDETOTable table(string handle, int places, params VELDETOUser[] users)
	{
		VELDETOTable t = new VELDETOTable(handle, 1, 1);
		for (int i = 1; i <= places; i++)
			t.m_places.Add(i <= users.Length ? new VELDETOPlace(i, users[i - 1]) : new VELDETOPlace(i));
		return t;
	}

	static void openApp()
	{
		StandInPlayer.Reset();
		PlayerScene.build("poker");
		Assert.True(StandInPlayer.Run(30, () => LGApplication.app() != null && LGApplication.app().isOpen()), "the application did not open");
	}

	static LGData node(LGData parent, string name, params string[] attrs)
	{
		LGData n = parent.nodeAdd(name);
		for (int i = 0; i + 1 < attrs.Length; i += 2)
			n.attrAdd(attrs[i], attrs[i + 1]);
		return n;
	}

	// A user holding one seat, as the server lists it.
	static LGData seat(LGData users, int uid, int pid, params string[] attrs)
	{
		LGData place = node(node(users, "user", "id", uid.ToString()), "place", attrs);
		place.attrAdd("id", pid.ToString());
		return place;
	}

	static LGData changeState(string state, string number, int me, string bet, string win)
	{
		LGData cmd = new LGData("cmd_stc");
		cmd.attrAdd("path", "/roulette_europe/1/1/change_state");
		node(cmd, "game.roulette", "state", state, "number", number, "history", number + ",5,37");
		seat(cmd.nodeAdd("users"), me, 1, "game.bet", bet, "game.win", win, "game.stakes", "18:5");
		return cmd;
	}

	// I sit at place 1 and another player at place 2. Betting opens, I am offered my actions, I stake
	// 5 chips on 17 and the other player 25; at bet_stop the ball's number is known, my stakes are
	// kept for "repeat" and a further stake is refused; at spin_stop my win is in.
	[Fact]
	public void RouletteRoundBetsSpinAndRefuse()
	{
		StandInPlayer.Reset();
		PlayerScene.build("poker");
		try
		{
			Assert.True(StandInPlayer.Run(30, () => LGApplication.app() != null && LGApplication.app().isOpen()), "the application did not open");
			int me = VELDETOUser.lgMe().m_id;
			VELDETOTable table = new VELDETOTable("roulette_europe", 1, 1);
			table.m_places.Add(new VELDETOPlace(1, VELDETOUser.lgMe()));
			table.m_places.Add(new VELDETOPlace(2, VELDETOUser.lgUser(7002)));
			table.m_places.Add(new VELDETOPlace(3));
			table.m_places.Add(new VELDETOPlace(4));

			EVRONIAGameWindow window = window<RouletteView>("Roulette");

			LGData data = new LGData("table_data");
			node(data, "convention", "places", "4", "chpr", "500", "timebet", "30");
			LGData game = node(data, "data.game.roulette", "state", "bet_start", "history", "5,37");
			node(game, "coin", "id", "1", "price", "1");
			node(game, "coin", "id", "2", "price", "5");
			node(game, "position", "id", "18", "cells", "17", "min", "1", "max", "100");
			LGData users = data.node("data").nodeAdd("users");
			seat(users, me, 1, "game.bet", "0");
			seat(users, 7002, 2, "game.bet", "0");

			RunningRoulette adapter = new RunningRoulette();
			adapter.rootView(window);
			adapter.rootCreate(null);
			adapter.rootPlayerEnter(null, table, table.m_places[0], data);
			VELDETORoulette model = RouletteView.s_last.m_model as VELDETORoulette;
			Assert.Equal(VELDETORoulette.LGRouletteState.LGRouletteStateBetStart, model.m_state);
			Assert.Equal(18, model.m_desc.positionIdForNumber(17));

			LGData offer = new LGData("cmd_stc");
			seat(offer.nodeAdd("users"), me, 1, "turn.actions", "add,del,del_all,spin");
			adapter.rootTurnOffers(offer, new List<VELDETOPlace> { table.m_places[0] });
			model.coinIdSet(2);
			Assert.True(model.isActionAdd(true));
			Assert.Equal(5, model.coinCurrent().m_price);

			LGData mine = new LGData("data");
			seat(mine, me, 1, "game.bet", "5", "game.stakes", "18:5", "turn.action", "add", "turn.stakes", "18:5");
			adapter.rootTurnMake(null, mine, table.m_places[0]);
			LGData other = new LGData("data");
			seat(other, 7002, 2, "game.bet", "25", "game.stakes", "18:25", "turn.action", "add", "turn.stakes", "18:25");
			adapter.rootTurnMake(null, other, table.m_places[1]);
			Assert.Equal(5, model.stakesMy(18));
			Assert.Equal(25, model.stakesOther(18));
			Assert.Equal(new List<int> { 5, 25, 0, 0 }, model.stakes(18));
			Assert.Equal(5, (model.placeMy() as VELDETORoulettePlace).m_bet);

			adapter.rootTurnMake(changeState("bet_stop", "17", me, "5", "0"));
			Assert.Equal(VELDETORoulette.LGRouletteState.LGRouletteStateBetStop, model.m_state);
			Assert.Equal(17, model.m_numberLastOnRoulette);
			Assert.Equal(17, model.m_history[0]);
			Assert.Equal("18:5", model.m_lastStakes);
			Assert.False(model.isActionAdd(true));

			adapter.rootTurnMake(changeState("spin_stop", "17", me, "5", "180"));
			Assert.Equal(180, model.lastWin());
			Assert.Equal(5, (model.placeMy() as VELDETORoulettePlace).m_lastBet);
		}
		finally
		{
			if (EVRONIARoot.current != null)
				EVRONIARoot.current.onDestroyTouch();
		}
	}

	static LGData blackjackState(string state, string deck, string dealer, params LGData[] places)
	{
		LGData cmd = new LGData("cmd_stc");
		cmd.attrAdd("path", "/blackjack_sixdeck/1/1/change_state");
		node(cmd, "game.blackjack", "state", state, "deck", deck, "dealer.deal", dealer);
		LGData users = cmd.nodeAdd("users");
		foreach (LGData p in places)
			node(users, "user").nodeAdd(p);
		return cmd;
	}

	static LGData place(int pid, params string[] attrs)
	{
		LGData p = new LGData("place");
		p.attrAdd("id", pid.ToString());
		for (int i = 0; i + 1 < attrs.Length; i += 2)
			p.attrAdd(attrs[i], attrs[i + 1]);
		return p;
	}

	// I sit at seat 1 and another player at seat 2. Betting opens and I am offered bets and the deal;
	// I stake 5 chips. At the deal the shoe is down to 308, my bet is kept for "repeat", I am offered
	// hit and stand only, so a further bet is refused; my hit is dealt from the shoe, and at the
	// round's end my win is in.
	[Fact]
	public void BlackjackRoundBetsDealAndRefuse()
	{
		openApp();
		try
		{
			int me = VELDETOUser.lgMe().m_id;
			VELDETOTable t = table("blackjack_sixdeck", 3, VELDETOUser.lgMe(), VELDETOUser.lgUser(7002));
			EVRONIAGameWindow w = window<BlackjackView>("Blackjack");

			LGData data = new LGData("table_data");
			node(data, "convention", "places", "3", "chpr", "10", "timebet", "30");
			LGData game = node(data, "data.game.blackjack", "state", "bet", "deck", "312");
			node(game, "coin", "id", "2", "price", "5");
			node(game, "coin", "id", "1", "price", "1");
			node(game, "coin", "id", "3", "price", "100");
			LGData users = data.node("data").nodeAdd("users");
			seat(users, me, 1, "game.bet", "0");
			seat(users, 7002, 2, "game.bet", "0");

			RunningBlackjack adapter = new RunningBlackjack();
			adapter.rootView(w);
			adapter.rootCreate(null);
			adapter.rootPlayerEnter(null, t, t.m_places[0], data);
			VELDETOBlackjack model = BlackjackView.s_last.m_model as VELDETOBlackjack;
			VELDETOBlackjackPlace mine = model.placeById(1) as VELDETOBlackjackPlace;
			Assert.Equal(VELDETOBlackjack.LGBlackjackState.LGBlackjackStateBet, model.m_state);
			Assert.Equal(new List<int> { 1, 5, 100 }, model.m_coins);

			LGData offer = new LGData("turn_offer");
			node(offer.nodeAdd("users"), "user").nodeAdd(place(1, "turn.actions", "bet_add,bet_del,clear_bet,deal"));
			adapter.rootTurnOffers(offer, new List<VELDETOPlace> { t.m_places[0] });
			Assert.True(mine.isActionBetAdd() && model.isActionDeal() && !model.isActionHit());

			model.coinIdSet(2);
			Assert.Equal(5, model.coinsCurrent());
			LGData bet = new LGData("data");
			node(bet, "user").nodeAdd(place(1, "game.bet", "5", "game.all_bet", "5", "turn.action", "bet_add"));
			adapter.rootTurnMake(null, bet, t.m_places[0]);
			LGData other = new LGData("data");
			node(other, "user").nodeAdd(place(2, "game.bet", "25", "game.all_bet", "25", "turn.action", "bet_add"));
			adapter.rootTurnMake(null, other, t.m_places[1]);
			Assert.Equal(5, model.allBet());

			adapter.rootTurnMake(blackjackState("game", "308", "0,10", place(1, "game.bet", "5", "game.all_bet", "5", "cards.deal", "22,35", "cards.weights", "7,17")));
			Assert.Equal(VELDETOBlackjack.LGBlackjackState.LGBlackjackStateGame, model.m_state);
			Assert.Equal(308, model.m_deckCurrent);
			Assert.Equal(5, model.m_prevAllBets);
			Assert.Equal(5, model.m_prevBets[0]);
			Assert.Equal("7/17", mine.weight());

			LGData play = new LGData("turn_offer");
			node(play.nodeAdd("users"), "user").nodeAdd(place(1, "turn.actions", "hit,stand"));
			adapter.rootTurnOffers(play, new List<VELDETOPlace> { t.m_places[0] });
			Assert.Equal(1, model.placeTurnGameId());
			Assert.True(model.isActionHit() && model.isActionStand());
			Assert.False(mine.isActionBetAdd());
			Assert.False(model.isActionDeal());

			LGData hit = new LGData("data");
			node(hit, "user").nodeAdd(place(1, "cards.deal", "22,35,4", "cards.weights", "21", "turn.action", "hit"));
			adapter.rootTurnMake(null, hit, t.m_places[0]);
			Assert.Equal(3, mine.m_hand.cardCount());
			Assert.Equal("21", mine.weight());

			adapter.rootTurnMake(blackjackState("finish", "305", "30,10,8", place(1, "game.win", "10", "game.all_bet", "5", "win.bet", "10")));
			Assert.Equal(VELDETOBlackjack.LGBlackjackState.LGBlackjackStateFinish, model.m_state);
			Assert.Equal(10, model.allWin());
			Assert.Equal(10, mine.m_winBet);
			Assert.Equal(0, model.placeTurnGameId());
		}
		finally
		{
			if (EVRONIARoot.current != null)
				EVRONIARoot.current.onDestroyTouch();
		}
	}

	// Pool: I break at seat 1. The round starts at 0:0; my offer puts the cue ball in my hand; my
	// shot pockets a solid with a foul on the cue ball, and the other player's turn clears it.
	[Fact]
	public void BilliardsRoundTurnsAndFoul()
	{
		openApp();
		try
		{
			int me = VELDETOUser.lgMe().m_id;
			VELDETOTable t = table("pool_8", 2, VELDETOUser.lgMe(), VELDETOUser.lgUser(7002));
			EVRONIAGameWindow w = window<BilliardsView>("Pool8");
			LGData data = new LGData("table_data");
			node(data, "convention", "places", "2", "chpr", "10");
			node(data, "data.users");

			RunningBilliards adapter = new RunningBilliards();
			adapter.rootView(w);
			adapter.rootCreate(null);
			adapter.rootPlayerEnter(null, t, t.m_places[0], data);
			VELDETOBilliards model = BilliardsView.s_last.m_model as VELDETOBilliards;
			VELDETOBilliardsPlace mine = model.placeById(1) as VELDETOBilliardsPlace, his = model.placeById(2) as VELDETOBilliardsPlace;

			LGData round = new LGData("round_begin");
			node(round.nodeAdd("users"), "user", "id", me.ToString(), "info.score", "0");
			node(round.node("users"), "user", "id", "7002", "info.score", "0");
			adapter.rootRoundBegin(null, round);
			Assert.Equal(147, model.m_maxBreak);

			List<LGData> offers = new List<LGData>();
			LGObject view = new LGObject();
			view.eventSign(SELSALIO.Game.Billiards.LGEB.eTurnOfferMy, e => offers.Add(e.m_data as LGData));
			LGData offer = new LGData("turn_offer");
			node(offer, "user", "id", me.ToString(), "turn.cue_ball_in_hand", "1");
			adapter.rootTurnOffer(offer, t.m_places[0]);
			Assert.Equal(1, Assert.Single(offers).attrInt("cue_ball_in_hand"));

			LGData shot = new LGData("data");
			LGData u = node(shot, "user", "id", me.ToString(), "info.score", "1", "info.solids", "1,2,3,4,5,6,7", "break.count", "1");
			node(u, "turn.collision.fault", "reason", "2", "place", "6");
			node(shot, "user", "id", "7002");
			adapter.rootTurnMake(null, shot, t.m_places[0]);
			Assert.Equal(1, mine.m_scoreGame);
			Assert.True(mine.m_isFault);
			Assert.Equal(2, mine.m_faultReason);
			Assert.Equal(1, model.m_maxBreak);
			Assert.True(mine.isSolids() && his.isStripes());

			LGData answer = new LGData("data");
			node(answer, "user", "id", me.ToString());
			node(node(answer, "user", "id", "7002", "info.score", "1"), "turn");
			adapter.rootTurnMake(null, answer, t.m_places[1]);
			Assert.False(mine.m_isFault || his.m_isFault);
			Assert.Equal(1, his.m_scoreGame);
		}
		finally
		{
			if (EVRONIARoot.current != null)
				EVRONIARoot.current.onDestroyTouch();
		}
	}

	// Yahtzee runs its game over the external socket: I quick-play a one-place table and accept; the
	// real-time stand-in begins the round, offers me a throw, answers my throw with five dice and two
	// throws left, and my category "chance" with its points, then offers the next turn without it.
	[Fact]
	public void YahtzeeTurnsOverTheExternalSocket()
	{
		TestApp.open("yahtzee");
		try
		{
			TestApp.logon();
			VELDETOTable table = new VELDETOTable("yahtzee", 1, 0);
			LGData convention = new LGData("convention");
			convention.attrAddInt("places", 1);
			convention.attrAddInt("double", 1);
			table.m_convention.m_xml = convention;
			table.m_wantToQuickPlay = true;
			TestApp.navigator().gotoScene("LGSGame", table);
			EVRONIAYahtzee view = null;
			VELDETOYahtzeePlaceMy my = null;
			Assert.True(TestApp.run(() => (view = Object.FindObjectOfType<EVRONIAYahtzee>()) != null && view.m_model != null
				&& (my = view.m_model.placeMy() as VELDETOYahtzeePlaceMy) != null && my.m_state == SELSALIO.Game.Common.Place.VELDETOGamePlace.VELDETOGamePlaceState.VELDETOGamePlaceStateOccupyVote), "no game offer");
			view.gameAccept();
			Assert.True(TestApp.run(() => my.m_actions == "throw"), "no turn offer over the external socket");
			Assert.Equal(3, my.m_throws);
			Assert.Equal(13, my.m_categories.Count);

			LGObject box = new LGObject();
			box.eventSend(LGEY.eTurnSendThrow, new List<int> { 0, 1, 2, 3, 4 });
			Assert.True(TestApp.run(() => my.m_throws == 2), "the throw was not answered");
			Assert.Equal(5, my.m_dices.Count);
			Assert.All(my.m_dices, d => Assert.InRange(d, 1, 6));
			Assert.True(TestApp.run(() => my.m_actions == "throw,category"), "no second offer");

			box.eventSend(LGEY.eTurnSendCategory, "chance");
			Assert.True(TestApp.run(() => my.m_categoryLast == "chance"), "the category was not answered");
			int sum = 0;
			my.m_dices.ForEach(d => sum += d);
			Assert.Equal(sum, my.m_scoreGame);
			Assert.True(my.m_movingState["chance"]);
			Assert.True(TestApp.run(() => my.m_actions == "throw" && my.m_categories.Count == 12), "no next turn");
			Assert.DoesNotContain("chance", my.m_categories);
		}
		finally
		{
			TestApp.close();
		}
	}
}
