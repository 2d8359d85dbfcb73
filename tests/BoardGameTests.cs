using System;
using System.Collections.Generic;
using System.Reflection;
using SELSALIO.Common;
using SELSALIO.Game.Common;
using SELSALIO.Game.Shashki;
using SELSALIO.Models;
using UnityEngine;
using UnityStandIn;
using Xunit;

// The application owns the LGEventManager singleton, so this shares the collection of the tests that build one.
[Collection("LGEventManager")]
public class BoardGameTests
{
	// The draughts view without its table prefab: EVRONIAGame itself.
	public class ShashkiView : EVRONIAGame, ILGVShashki
	{
		public static ShashkiView s_last;

		protected override void onAwake()
		{
			placeWPrefabs = new EVRONIAObject[0];
			placePPrefabs = new EVRONIAObject[0];
			placeViewPrefabs = new EVRONIAObject[0];
			s_last = this;
			base.onAwake();
		}
	}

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

	static int colorAt(VELDETOShashkiBoard board, int cell) => board.cell(cell).shashka() == null ? 0 : board.cell(cell).shashka().m_color;

	// I play white at place 1. The round deals white on 42 and 44, black on 35 and 17; the server
	// offers me only the capture 42x35→28. A piece or a cell it did not offer is refused; the
	// offered path is played when the server echoes my turn, and the opponent's turn 17→24 after it.
	[Fact]
	public void ShashkiOfferedCaptureIsPlayedAndOthersRefused()
	{
		StandInPlayer.Reset();
		PlayerScene.build("durak");
		try
		{
			Assert.True(StandInPlayer.Run(30, () => LGApplication.app() != null && LGApplication.app().isOpen()), "the application did not open");

			VELDETOUser me = VELDETOUser.lgMe(), other = VELDETOUser.lgUser(7002);
			VELDETOTable table = new VELDETOTable("shashki", 1, 1);
			table.m_places.Add(new VELDETOPlace(1, me));
			table.m_places.Add(new VELDETOPlace(2, other));

			GameObject prefab = new GameObject("Shashki");
			StandInPlayer.MarkAsset(prefab);
			prefab.AddComponent<RectTransform>();
			EVRONIAGameWindow window = new GameObject("Window").AddComponent<EVRONIAGameWindow>();
			typeof(EVRONIAGameWindow).GetField("m_backload", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(window, new GameObject("Backload"));
			window.setGameView(prefab.AddComponent<ShashkiView>());

			LGData tableData = new LGData("table_data");
			node(tableData, "convention", "places", "2", "color", "1");
			node(tableData, "data.users");
			node(tableData, "data.game");

			LGAShashki adapter = new LGAShashki();
			adapter.rootView(window);
			adapter.rootCreate(null);
			adapter.rootPlayerEnter(null, table, table.m_places[0], tableData);
			VELDETOShashki model = ShashkiView.s_last.m_model as VELDETOShashki;
			VELDETOShashkiBoard board = model.m_board;
			foreach (SELSALIO.Game.Common.Place.VELDETOGamePlace place in model.m_places)
				place.m_view = DispatchProxy.Create<ILGVGamePlaceMy, PlaceView>();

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
		}
		finally
		{
			if (EVRONIARoot.current != null)
				EVRONIARoot.current.onDestroyTouch();
		}
	}
}
