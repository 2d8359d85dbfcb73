using System.Collections.Generic;
using System.Reflection;
using SELSALIO.Common;
using SELSALIO.Game.Common;
using SELSALIO.Game.Roulette;
using SELSALIO.Models;
using UnityEngine;
using UnityStandIn;
using Xunit;

// The application owns the LGEventManager singleton, so this shares the collection of the tests that build one.
[Collection("LGEventManager")]
public class CasinoTests
{
	// The roulette view without its table prefab: EVRONIAGame itself.
	public class RouletteView : EVRONIAGame, ILGVRoulette
	{
		public static RouletteView s_last;

		protected override void onAwake()
		{
			placeWPrefabs = new EVRONIAObject[0];
			placePPrefabs = new EVRONIAObject[0];
			placeViewPrefabs = new EVRONIAObject[0];
			s_last = this;
			base.onAwake();
		}
	}

	// Stands in for the lobby adapter's table state: a game is running at the table.
	class RunningRoulette : LGARoulette
	{
		protected override bool onIsGameRun() { return true; }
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

			GameObject prefab = new GameObject("Roulette");
			StandInPlayer.MarkAsset(prefab);
			prefab.AddComponent<RectTransform>();
			EVRONIAGameWindow window = new GameObject("Window").AddComponent<EVRONIAGameWindow>();
			typeof(EVRONIAGameWindow).GetField("m_backload", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(window, new GameObject("Backload"));
			window.setGameView(prefab.AddComponent<RouletteView>());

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
}
