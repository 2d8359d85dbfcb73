using System;
using System.Collections.Generic;
using System.Reflection;
using SELSALIO.Common;
using SELSALIO.Game;
using SELSALIO.Game.Common;
using SELSALIO.Game.Common.Bone;
using SELSALIO.Game.Domino;
using SELSALIO.Game.Domino.Place;
using SELSALIO.Game.Nardi;
using SELSALIO.Game.Nardi.Place;
using SELSALIO.Game.Shahmati;
using SELSALIO.Game.Shashki;
using SELSALIO.Models;
using UnityEngine;
using UnityStandIn;
using Xunit;

// The application owns the LGEventManager singleton, so this shares the collection of the tests that build one.
[Collection("LGEventManager")]
public class BoardGameTests
{
	// A seat's view: answers every call with a default ("" for text, such as the seat's corner).
	public class PlaceView : DispatchProxy
	{
		protected override object Invoke(MethodInfo method, object[] args)
		{
			if (method.ReturnType == typeof(string)) return "";
			return method.ReturnType.IsValueType && method.ReturnType != typeof(void) ? Activator.CreateInstance(method.ReturnType) : null;
		}
	}

	static LGData node(LGData parent, string name, params string[] attrs)
	{
		LGData n = parent.nodeAdd(name);
		for (int i = 0; i + 1 < attrs.Length; i += 2)
			n.attrAdd(attrs[i], attrs[i + 1]);
		return n;
	}

	// Opens a two-seat table of the game as the start does (me at place 1): the adapter loads the
	// game's view, here the blank prefab the player's scene makes for it, and the seats get views.
	static VELDETOGame enter(LGAGame adapter, Type view, string handle, out VELDETOTable table)
	{
		TestApp.open("durak");

		table = new VELDETOTable(handle, 1, 1);
		table.m_places.Add(new VELDETOPlace(1, VELDETOUser.lgMe()));
		table.m_places.Add(new VELDETOPlace(2, VELDETOUser.lgUser(7002)));

		EVRONIAGameWindow window = new GameObject("Window").AddComponent<EVRONIAGameWindow>();
		typeof(EVRONIAGameWindow).GetField("m_backload", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(window, new GameObject("Backload"));
		MethodInfo prefab = typeof(PlayerScene).GetMethod("prefab", BindingFlags.Static | BindingFlags.NonPublic);
		EVRONIAObject blank = (EVRONIAObject)prefab.Invoke(null, new object[] { view.Name, view, 0 });
		// The join grid and the window's game place, which the common game view expects of every layout.
		blank.gameObject.AddComponent<EVRONIAGrid>();
		typeof(EVRONIAGameWindow).GetField("m_gamePlace", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(window, new GameObject("GamePlace", typeof(RectTransform)).GetComponent<RectTransform>());
		window.setGameView(blank);

		LGData tableData = new LGData("table_data");
		node(tableData, "convention", "places", "2", "color", "1");
		node(tableData, "data.users");
		node(tableData, "data.game");
		adapter.rootView(window);
		adapter.rootCreate(null);
		StandInPlayer.Frame();   // the view starts before the server's enter reply comes
		adapter.rootPlayerEnter(null, table, table.m_places[0], tableData);
		VELDETOGame model = (VELDETOGame)typeof(LGAGame).GetField("m_model", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(adapter);
		Assert.IsType(view, model.m_view);
		foreach (SELSALIO.Game.Common.Place.VELDETOGamePlace place in model.m_places)
			place.m_view = DispatchProxy.Create<ILGVDominoPlaceMy, PlaceView>();
		return model;
	}

	// The server's game_end: each player's result; the table is cleared a moment after it.
	static void gameEnd(LGAGame adapter, VELDETOTable table)
	{
		LGData end = new LGData("table");
		foreach (VELDETOPlace place in table.m_places)
			node(end, "user", "id", place.m_user.m_id.ToString(), "result.cash", "0", "result.result", "draw");
		adapter.rootGameEnd(end);
		StandInPlayer.Run(2, () => false);
	}

	static int colorAt(VELDETOShashkiBoard board, int cell) => board.cell(cell).shashka() == null ? 0 : board.cell(cell).shashka().m_color;

	// I play white at place 1. The round deals white on 42 and 44, black on 35 and 17; the server
	// offers me only the capture 42x35→28. A piece or a cell it did not offer is refused; the
	// offered path is played when the server echoes my turn, and the opponent's turn 17→24 after it.
	[Fact]
	public void ShashkiOfferedCaptureIsPlayedAndOthersRefused()
	{
		LGAShashki adapter = new LGAShashki();
		VELDETOShashki model = (VELDETOShashki)enter(adapter, typeof(EVRONIAShashki), "shashki", out VELDETOTable table);
		try
		{
			VELDETOUser me = table.m_places[0].m_user, other = table.m_places[1].m_user;
			VELDETOShashkiBoard board = model.m_board;
			adapter.rootGameBegin(null, null);

			LGData round = new LGData("round_begin");
			LGData users = round.nodeAdd("users");
			node(users, "user", "id", me.m_id.ToString(), "game.color", "1");
			node(users, "user", "id", other.m_id.ToString(), "game.color", "2");
			node(round, "game.board.chip", "set", "42,44", "color", "1");
			node(round, "game.board.chip", "set", "35,17", "color", "2");
			adapter.rootRoundBegin(null, round);
			Assert.Equal(new[] { 1, 1, 2, 2 }, new[] { colorAt(board, 42), colorAt(board, 44), colorAt(board, 35), colorAt(board, 17) });

			LGData offer = new LGData("turn_offer");
			node(offer, "user.step", "begin", "42", "end", "28", "del", "35");
			adapter.rootTurnOffer(offer, table.m_places[0]);
			Assert.Equal(new List<int> { 28 }, board.m_paths["42"]);
			Assert.True(board.cell(42).shashka().m_active);
			Assert.False(board.cell(44).shashka().m_active);

			// Refused: a piece with no offered path, then a cell the offer does not reach.
			Assert.False(board.stepNextShashka(44));
			Assert.Empty(board.m_path);
			Assert.True(board.stepNextShashka(42));
			Assert.False(board.stepNextCell(37));
			Assert.Equal(new List<int> { 42 }, board.m_path);

			Assert.True(board.stepNextCell(28));
			board.stepEnd();
			Assert.Empty(board.m_paths);

			LGData made = new LGData("turn_make");
			node(made, "user", "id", me.m_id.ToString(), "turn.set", "42,28", "turn.beat", "35");
			node(made, "user", "id", other.m_id.ToString());
			adapter.rootTurnMake(null, made, table.m_places[0]);
			Assert.Equal(new[] { 1, 0, 0 }, new[] { colorAt(board, 28), colorAt(board, 42), colorAt(board, 35) });

			LGData answer = new LGData("turn_make");
			node(answer, "user", "id", me.m_id.ToString());
			node(answer, "user", "id", other.m_id.ToString(), "turn.set", "17,24");
			adapter.rootTurnMake(null, answer, table.m_places[1]);
			Assert.Equal(new[] { 2, 0 }, new[] { colorAt(board, 24), colorAt(board, 17) });
			Assert.Empty(board.m_steps);

			gameEnd(adapter, table);
			Assert.Equal(0, colorAt(board, 28));
		}
		finally
		{
			TestApp.close();
		}
	}

	// I hold 0:6, 1:6 and 2:5 and the server offers 0:6 on end 1: only that bone is marked and
	// active; the others are inactive, so touching one does nothing. Playing 0:6 lays it first; the
	// opponent's 2:0 on end 1 comes out of its hidden hand and is turned to join the 0.
	[Fact]
	public void DominoOfferedBoneIsLaidAndOthersRefused()
	{
		LGADomino adapter = new LGADomino();
		VELDETODomino model = (VELDETODomino)enter(adapter, typeof(EVRONIADomino), "domino", out VELDETOTable table);
		try
		{
			VELDETOUser me = table.m_places[0].m_user, other = table.m_places[1].m_user;
			VELDETODominoPlaceMy my = (VELDETODominoPlaceMy)model.placeMy();
			VELDETODominoPlace his = (VELDETODominoPlace)model.placeById(2);
			adapter.rootGameBegin(null, null);

			LGData round = new LGData("round_begin");
			LGData users = round.nodeAdd("users");
			node(users, "user", "id", me.m_id.ToString(), "cards.deal", "06,16,25");
			node(users, "user", "id", other.m_id.ToString(), "cards.deal", "20,33,44");
			adapter.rootRoundBegin(null, round);
			Assert.Equal(new[] { 17, 27, 36 }, my.m_hand.bones().ConvertAll(b => b.m_id));
			Assert.Equal(new[] { 0, 0, 0 }, his.m_hand.bones().ConvertAll(b => b.m_id));
			Assert.Equal(22, model.m_stock.boneCount());

			// My hand on screen: a view for each bone, as the hand view makes them on the game layer.
			EVRONIAGame view = (EVRONIAGame)model.m_view;
			view.m_gameLayer = view.GetComponent<RectTransform>();
			EVRONIABoneHand hand = new GameObject("Hand", typeof(RectTransform)).AddComponent<EVRONIABoneHand>();
			hand.m_model = my.m_hand;
			hand.m_owner = view;
			my.m_hand.m_view = hand;
			foreach (VELDETOBone bone in my.m_hand.bones())
				EVRONIABone.bone(null, view, bone);
			hand.placeBone(null, 0);

			LGData offer = new LGData("turn_offer");
			node(offer, "user", "id", me.m_id.ToString(), "turn.set1", "06");
			adapter.rootTurnOffer(offer, table.m_places[0]);
			Assert.Equal(new[] { 2, 0, 0 }, my.m_hand.bones().ConvertAll(b => b.m_possibleMoves));
			Assert.Equal(new[] { true, false, false }, my.m_hand.bones().ConvertAll(b => ((EVRONIABone)b.m_view).m_active));

			// Refused: a touch on a bone the server did not offer does not reach the game.
			((EVRONIABone)my.m_hand.boneAt(1).m_view).touchesBegan(Vector2.zero);
			Assert.Equal(3, my.m_hand.boneCount());
			Assert.Equal(0, model.m_field.boneCount());

			VELDETOBone played = my.m_hand.boneAt(0);
			model.myTurnWithBone(played, 0);
			Assert.Equal(new[] { 27, 36 }, my.m_hand.bones().ConvertAll(b => b.m_id));
			Assert.Same(played, model.m_field.boneAt(0));

			LGData made = new LGData("turn_make");
			node(made, "user", "id", me.m_id.ToString());
			node(made, "user", "id", other.m_id.ToString(), "turn.end1", "20");
			adapter.rootTurnMake(null, made, table.m_places[1]);
			Assert.Equal(2, his.m_hand.boneCount());
			Assert.Equal(new[] { 17, 13, 1, 1, 1 }, model.m_field.bones().ConvertAll(b => b.m_id));

			gameEnd(adapter, table);
			Assert.Equal(0, model.m_field.boneCount());
		}
		finally
		{
			TestApp.close();
		}
	}

	// Short nardi, I play white: a roll of 6 and 4, then the server offers 13→12 (hitting the black
	// blot) and 24→20. A black checker or a point not offered for 13 is refused; my move is played
	// on the server's echo, the blot going to the black bar, and the opponent's 1→5 after it.
	[Fact]
	public void NardiOfferedStepIsPlayedAndOthersRefused()
	{
		LGANardi adapter = new LGANardi();
		VELDETONardi model = (VELDETONardi)enter(adapter, typeof(EVRONIANardi), "nardid", out VELDETOTable table);
		try
		{
			string me = table.m_places[0].m_user.m_id.ToString(), other = table.m_places[1].m_user.m_id.ToString();
			VELDETONardiBoard board = model.m_board;
			VELDETONardiPlaceMy my = (VELDETONardiPlaceMy)model.placeMy();
			adapter.rootGameBegin(null, null);

			LGData round = new LGData("round_begin");
			LGData users = round.nodeAdd("users");
			node(users, "user", "id", me, "game.color", "1");
			node(users, "user", "id", other, "game.color", "2");
			node(round, "game.board", "stake", "1", "white", "24:2,13:1", "black", "1:2,12:1");
			adapter.rootRoundBegin(null, round);
			Assert.Equal(1, board.m_color);
			Assert.Equal(new[] { 2, 1, 2, 1 }, new[] { board.cell(24).m_shashkas.Count, board.cell(13).m_shashkas.Count, board.cell(1).m_shashkas.Count, board.cell(12).m_shashkas.Count });

			LGData dice = new LGData("turn_offer");
			node(dice, "user", "id", me, "game.scoreraund", "0", "turn.brick", "1");
			adapter.rootTurnOffer(dice, table.m_places[0]);
			Assert.Equal(VELDETONardi.LGNardiState.LGNardiStateDice, model.m_state);
			LGData rolled = new LGData("turn_make");
			node(rolled, "user", "id", me, "game.scoreraund", "0", "turn.brick", "64");
			adapter.rootTurnMake(null, rolled, table.m_places[0]);
			Assert.Equal(new[] { 6, 4 }, new[] { my.m_dice1, my.m_dice2 });
			Assert.True(StandInPlayer.Run(5, () => model.m_animate == 0), "the dice kept rolling");

			LGData offer = new LGData("turn_offer");
			node(offer, "user", "id", me, "game.scoreraund", "0", "turn.step", "13,12:1;24,20:0");
			adapter.rootTurnOffer(offer, table.m_places[0]);
			Assert.Equal(new List<int> { 12 }, board.m_paths["13"]);
			Assert.Equal(new List<int> { 20 }, board.m_paths["24"]);
			Assert.Equal(new[] { true, true, false, false }, new[] { board.cell(13).shashka().m_active, board.cell(24).shashka().m_active, board.cell(12).shashka().m_active, board.cell(1).shashka().m_active });

			Assert.False(board.stepNextShashka(1));
			Assert.True(board.stepNextShashka(13));
			Assert.False(board.stepNextCell(20));
			Assert.True(board.stepNextCell(12));
			board.stepEnd();
			Assert.Empty(board.m_paths);

			LGData made = new LGData("turn_make");
			node(made, "user", "id", me, "game.scoreraund", "0", "turn.step", "13,12");
			adapter.rootTurnMake(null, made, table.m_places[0]);
			Assert.Equal(new[] { 0, 1, 1 }, new[] { board.cell(13).m_shashkas.Count, board.cell(12).shashka().m_color, board.cell(12).m_shashkas.Count });
			Assert.Equal(2, board.blackBarCell().shashka().m_color);

			LGData answer = new LGData("turn_make");
			node(answer, "user", "id", me, "game.scoreraund", "0");
			node(answer, "user", "id", other, "game.scoreraund", "0", "turn.set", "1,5");
			adapter.rootTurnMake(null, answer, table.m_places[1]);
			Assert.Equal(new[] { 1, 1 }, new[] { board.cell(1).m_shashkas.Count, board.cell(5).m_shashkas.Count });
			Assert.Equal(0, model.m_animate);

			gameEnd(adapter, table);
			Assert.Empty(board.cell(12).m_shashkas);
		}
		finally
		{
			TestApp.close();
		}
	}

	// Chess, I play white: the server offers the pawn 52→44/36 and the king 60→59/61. A black piece
	// or a cell not offered is refused; 52→36 is played on the server's echo, then black's 12→28.
	[Fact]
	public void ShahmatiOfferedMoveIsPlayedAndOthersRefused()
	{
		LGAShahmati adapter = new LGAShahmati();
		VELDETOShahmati model = (VELDETOShahmati)enter(adapter, typeof(EVRONIAShahmati), "shahmati", out VELDETOTable table);
		try
		{
			string me = table.m_places[0].m_user.m_id.ToString(), other = table.m_places[1].m_user.m_id.ToString();
			VELDETOShahmatiBoard board = model.m_board;
			adapter.rootGameBegin(null, null);

			LGData round = new LGData("round_begin");
			LGData users = round.nodeAdd("users");
			node(users, "user", "id", me, "game.color", "1");
			node(users, "user", "id", other, "game.color", "2");
			node(round, "game.board", "set", "52,11;60,16;12,21;4,26");
			adapter.rootRoundBegin(null, round);
			Assert.Equal(new[] { 1, 6, 1, 6 }, new[] { board.cell(52).shashka().m_id, board.cell(60).shashka().m_id, board.cell(12).shashka().m_id, board.cell(4).shashka().m_id });
			Assert.Equal(new[] { 1, 2 }, new[] { board.cell(52).shashka().m_color, board.cell(12).shashka().m_color });

			LGData offer = new LGData("turn_offer");
			LGData user = node(offer, "user", "id", me);
			node(user, "turn", "id", "52,0,7", "end", "44,0;36,0");
			node(user, "turn", "id", "60,0,8", "end", "59,0;61,0");
			adapter.rootTurnOffer(offer, table.m_places[0]);
			Assert.Equal(new List<int> { 44, 36 }, board.m_paths["52"]);
			Assert.Equal(7, board.m_pathIds["52>36"]);
			Assert.Equal(new[] { true, true, false }, new[] { board.cell(52).shashka().m_active, board.cell(60).shashka().m_active, board.cell(12).shashka().m_active });

			Assert.False(board.stepNextShashka(12));
			Assert.True(board.stepNextShashka(52));
			Assert.False(board.stepNextCell(43));
			Assert.True(board.stepNextCell(36));
			board.stepEnd();
			Assert.Empty(board.m_paths);

			LGData made = new LGData("turn_make");
			node(made, "user", "id", me, "turn.id", "52,0,7", "turn.end", "36,0");
			node(made, "user", "id", other);
			adapter.rootTurnMake(null, made, table.m_places[0]);
			Assert.Null(board.cell(52).shashka());
			Assert.Equal(1, board.cell(36).shashka().m_color);

			LGData answer = new LGData("turn_make");
			node(answer, "user", "id", me);
			node(answer, "user", "id", other, "turn.id", "12,0,12", "turn.end", "28,0");
			adapter.rootTurnMake(null, answer, table.m_places[1]);
			Assert.Null(board.cell(12).shashka());
			Assert.Equal(2, board.cell(28).shashka().m_color);
			Assert.Empty(board.m_steps);

			gameEnd(adapter, table);
			Assert.Null(board.cell(36).shashka());
		}
		finally
		{
			TestApp.close();
		}
	}
}
