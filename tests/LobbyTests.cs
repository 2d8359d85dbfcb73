using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.WebSockets;
using System.Threading;
using System.Xml.Linq;
using SELSALIO.Common;
using SELSALIO.Game.Common;
using SELSALIO.Game.Durak;
using SELSALIO.Models;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static StandInServer.X;

// The lobby, a room and its tables, from the program's start against the server stand-in; a second
// player on its own socket opens the tables the program finds.
[Collection("LGEventManager")]
public class LobbyTests
{
	const string Handle = "durak2_podkidnoy";

	static bool run(Func<bool> until) { return TestApp.run(until, 20); }

	// The room of that handle, opened by a tap on its lobby tile, once its entry reply came (the
	// competition tab shows the room's competition) and it lists those tables.
	static LGSRoomQuick enterRoom(string handle, params int[] tables)
	{
		TestApp.scene().GetComponentsInChildren<EVRONIACategoryCollectionRoomCell>().First(c => c.m_room.m_handle == handle).onButtonPress();
		Assert.True(run(() => TestApp.scene() is LGSRoomQuick r && r.GetComponentInChildren<EVRONIACompetition>(true)?.m_competition != null
			&& tables.All(r.m_room.m_tables.ContainsKey)), "the room did not list its tables");
		return (LGSRoomQuick)TestApp.scene();
	}

	// A tap on the table's cell in the room's list.
	static void choose(LGSRoomQuick room, int table)
	{
		room.GetComponentsInChildren<EVRONIAQuickTableCell>().First(c => (c.getItem() as VELDETOTable)?.m_id == table).onCellTouch();
	}

	// The navbar's back at the table: the game drops it, table_leave frees the place and the room shows
	// the table with its other player only.
	static void leave(LGSRoomQuick room)
	{
		int t = ((VELDETOTable)TestApp.scene().context()).m_id;
		TestApp.scene().backButtonPress();
		Assert.True(run(() => TestApp.scene() == room && room.m_room.m_tables.TryGetValue(t, out VELDETOTable left) && left.m_players.Count == 1), "leaving did not free the place");
	}

	// The game view LGSGame holds once the table's adapter has created it.
	static EVRONIAGame game() { return TestApp.scene() is LGSGame ? TestApp.scene().GetComponentInChildren<EVRONIAGame>(true) : null; }

	static int players() { return game()?.m_model?.playerCount() ?? 0; }

	// The lobby of durak lists the target's five rooms, each tile named by the language table; the one where the other
	// player waits counts one.
	[Fact]
	public void LobbyShowsTheTargetsRoomsWithCounts()
	{
		TestApp.open("durak");
		using Other other = new Other();
		try
		{
			other.table("durak2_perevodnoy", At("gametype", 2));
			TestApp.logon();
			var cells = TestApp.scene().GetComponentsInChildren<EVRONIACategoryCollectionRoomCell>();
			Assert.Equal(new[] { "durak2_podkidnoy", "durak2_perevodnoy", "durak2_dozavala", "durak2_teams", "durak2_teams_p" }, cells.Select(c => c.m_room.m_handle));
			Assert.Equal("Durak Perevodnoy", TestApp.get<Text>(cells[1], "CaptionText").text);
			Text count(string handle) => cells.First(c => c.m_room.m_handle == handle).GetComponentsInChildren<Text>(true).First(t => t.name == "count");
			Assert.True(run(() => count("durak2_perevodnoy").text == "1"), "the room's count did not come from point_info");
		}
		finally { TestApp.close(); }
	}

	// A room lists the tables it has and takes a new one from room_update.
	[Fact]
	public void RoomListsItsTables()
	{
		TestApp.open("durak");
		using Other other = new Other();
		try
		{
			int first = other.table(Handle);
			TestApp.logon();
			LGSRoomQuick room = enterRoom(Handle, first);
			using Other third = new Other();
			int second = third.table(Handle);
			Assert.True(run(() => room.m_room.m_tables.ContainsKey(second)), "room_update did not add the new table");
		}
		finally { TestApp.close(); }
	}

	// Create in a room opens LGSGame: the table's Durak adapter, model and view; the creator applies
	// the convention, and the second player's seat reaches the model through the server's push.
	[Fact]
	public void CreateTableOpensTheGame()
	{
		TestApp.open("durak");
		using Other other = new Other();
		try
		{
			TestApp.logon();
			LGSRoomQuick room = enterRoom(Handle);
			room.onCreateTouch();
			Assert.True(run(() => game() is EVRONIADurak), "LGSGame did not load the game view");
			Assert.IsType<LGADurak>(game().m_adapterHelper);
			Assert.IsType<VELDETODurak>(game().m_model);
			Button create = null;
			Assert.True(run(() => (create = TestApp.scene().GetComponentsInChildren<Button>(true).FirstOrDefault(b => b.name == "m_createButton")) != null), "no convention form");
			TestApp.run(() => false, 0.5);   // the form wires its button when it starts
			create.onClick.Invoke();
			Assert.True(run(() => players() == 1), "the creator was not seated");
			other.sit(Handle, ((VELDETOTable)TestApp.scene().context()).m_id, 2);
			Assert.True(run(() => players() == 2), "the other player's seat did not reach the model");
			leave(room);
		}
		finally { TestApp.close(); }
	}

	// Join a table from the room (Join with nothing chosen does nothing), sit beside its player, then leave:
	// back in the room the table has one player again.
	[Fact]
	public void JoinAndLeaveATable()
	{
		TestApp.open("durak");
		using Other other = new Other();
		try
		{
			int t = other.table(Handle, At("gametype", 1));
			TestApp.logon();
			LGSRoomQuick room = enterRoom(Handle, t);
			room.onJoin();
			Assert.Same(room, TestApp.scene());
			choose(room, t);
			room.onJoin();
			Assert.True(run(() => players() == 2), "the joined table did not seat both players");
			Assert.Equal(t, ((VELDETOTable)TestApp.scene().context()).m_id);
			leave(room);
		}
		finally { TestApp.close(); }
	}

	// A table that allows no watchers still takes a player: Join seats the program beside its player.
	[Fact]
	public void JoinATableThatAllowsNoWatchers()
	{
		TestApp.open("durak");
		using Other other = new Other();
		try
		{
			int t = other.table(Handle, At("gametype", 1), At("observe", 0));
			TestApp.logon();
			LGSRoomQuick room = enterRoom(Handle, t);
			Assert.False(room.m_room.m_tables[t].m_observe);
			choose(room, t);
			room.onJoin();
			Assert.True(run(() => players() == 2), "Join did not seat the player at a table that allows no watchers");
			leave(room);
		}
		finally { TestApp.close(); }
	}

	// Quick play takes the free place at the waiting table.
	[Fact]
	public void QuickPlayFindsTheFreePlace()
	{
		TestApp.open("durak");
		using Other other = new Other();
		try
		{
			int t = other.table("durak2_dozavala", At("gametype", 3));
			TestApp.logon();
			LGSRoomQuick room = enterRoom("durak2_dozavala", t);
			room.onQuickPlay();
			Assert.True(run(() => players() == 2), "quick play did not seat the player");
			Assert.Equal(t, ((VELDETOTable)TestApp.scene().context()).m_id);
			leave(room);
		}
		finally { TestApp.close(); }
	}

	// A private table asks for its password; a wrong one is refused with error 20002.
	[Fact]
	public void WrongTablePasswordIsRefused()
	{
		TestApp.open("durak");
		using Other other = new Other();
		try
		{
			int t = other.table(Handle, At("gametype", 1), At("key", "right"));
			TestApp.logon();
			LGSRoomQuick room = enterRoom(Handle, t);
			Assert.True(room.m_room.m_tables[t].m_private);
			choose(room, t);
			room.onJoin();
			EVRONIAModalTablePassword modal = EVRONIARoot.current.GetComponentInChildren<EVRONIAModalTablePassword>();
			InputField field = modal.GetComponentsInChildren<InputField>(true).First(f => f.name == "PasswordInputField");
			field.text = "wrong";
			modal.onPasswordEditEnd();
			modal.onJoinPress();
			Assert.True(run(() => TestApp.scene() is LGSError), "the wrong password was not refused");
			Assert.Equal(20002L, TestApp.scene().context());
		}
		finally { TestApp.close(); }
	}

	// A player who spent all but 1000 points signs on here for the first time: the lobby greets it with LGSHello.
	static void poorLogon(string target)
	{
		TestApp.open(target);
		string login;
		using (Other poor = new Other())
		{
			poor.spend();
			login = poor.m_login;
		}
		Assert.True(run(() => TestApp.session().logonGalvira(login, "secret")), "logon was not taken");
		Assert.True(run(() => TestApp.scene() is LGSHello), "the first launch with a low balance did not open LGSHello");
	}

	// The greeting's top-up opens the bank; back from the bank skips the greeting.
	[Fact]
	public void FirstLaunchWithLowBalanceGreets()
	{
		try
		{
			poorLogon("durak");
			Assert.Equal(1000L, TestApp.session().balance());
			LGSHello hello = (LGSHello)TestApp.scene();
			Assert.NotEmpty(hello.TopUpButtonLabel.text);
			hello.onTopUpButtonPress();
			Assert.True(run(() => TestApp.scene() is LGSBank), "top-up did not open the bank");
			TestApp.scene().backButtonPress();
			Assert.True(run(() => TestApp.scene() is LGSLobby), "back from the bank did not skip the greeting");
		}
		finally { TestApp.close(); }
	}

	// With less than 2500 points a slot's lobby tile opens LGSBalance instead of the game.
	[Fact]
	public void LowBalanceTileOpensTheBalanceNotice()
	{
		try
		{
			poorLogon("slots");
			TestApp.scene().backButtonPress();
			Assert.True(run(() => TestApp.scene() is LGSLobby), "back from the greeting did not show the lobby");
			EVRONIACategoryCollectionRoomCell tile = TestApp.scene().GetComponentsInChildren<EVRONIACategoryCollectionRoomCell>().First(c => c.m_room.m_type == "tunnel_room");
			tile.onButtonPress();
			Assert.True(run(() => TestApp.scene() is LGSBalance), "the tile did not open LGSBalance");
		}
		finally { TestApp.close(); }
	}

	// Orders in a room is not offered yet: LGSNotAvailable says so, and back returns to the room.
	[Fact]
	public void OrdersAreNotAvailable()
	{
		TestApp.open("durak");
		try
		{
			TestApp.logon();
			LGSRoomQuick room = enterRoom(Handle);
			room.onOrdersTouch();
			Assert.True(run(() => TestApp.scene() is LGSNotAvailable), "no LGSNotAvailable");
			Assert.NotEmpty(((LGSNotAvailable)TestApp.scene()).errorText.text);
			TestApp.scene().backButtonPress();
			Assert.True(run(() => TestApp.scene() == room), "back did not return to the room");
		}
		finally { TestApp.close(); }
	}

	// The bet filter lists the tables of its range only; a long press drops it.
	[Fact]
	public void BetFilterNarrowsTheTables()
	{
		TestApp.open("durak");
		using Other other = new Other();
		try
		{
			int cheap = other.table(Handle, At("gametype", 1), At("bet", 100));
			using Other third = new Other();
			int dear = third.table(Handle, At("gametype", 1), At("bet", 50000));
			TestApp.logon();
			LGSRoomQuick room = enterRoom(Handle, cheap, dear);
			int[] listed() => room.m_proom.m_presentationTables.m_presentedTables.Values.Where(t => t != null).Select(t => t.m_id).OrderBy(t => t).ToArray();
			Assert.True(run(() => listed().Length == 2), "the room did not list both tables");
			room.onBlindsTouch();
			Assert.Equal(new[] { cheap }, listed());
			Assert.Equal("0-200", room.GetComponentsInChildren<Text>(true).First(t => t.name == "Filter3ButtonLabel").text);
			room.onBlindsTouch();
			Assert.Equal(new[] { dear }, listed());
			room.onBlindsLongTouch();
			Assert.Equal(new[] { cheap, dear }, listed());
		}
		finally { TestApp.close(); }
	}

	// A chosen table's rules come from table_info2 into the room's panel; its info scene shows the table's
	// players and rules the same way, and Join there seats the player at the table. Once the table is gone
	// (its last player left) the info drops it and Join does nothing.
	[Fact]
	public void TableInfoShowsTheTableAndJoins()
	{
		TestApp.open("durak");
		using Other other = new Other();
		try
		{
			int t = other.table(Handle, At("gametype", 1), At("bet", 100));
			TestApp.logon();
			LGSRoomQuick room = enterRoom(Handle, t);
			choose(room, t);
			Assert.True(run(() => room.GetComponentInChildren<EVRONIATableInfo>(true).GetComponentsInChildren<EVRONIATableInfoCell>(true).Length > 0),
				"table_info2 did not fill the room's table panel");
			room.onTableInfo();
			Assert.True(run(() => TestApp.scene() is LGSTableInfo), "no LGSTableInfo");
			LGSTableInfo info = (LGSTableInfo)TestApp.scene();
			string caption() => info.GetComponentsInChildren<Text>(true).First(x => x.name == "CaptionAdd").text;
			Assert.True(run(() => caption().EndsWith(" " + t) && info.GetComponentsInChildren<EVRONIATableInfoCell>(true).Length > 0), "table_info2 did not fill LGSTableInfo");
			Assert.Single(info.GetComponentsInChildren<EVRONIATableInfoSectionCell>(true).First(c => c.name == "playersCell").CellPlace.GetComponentsInChildren<EVRONIAUser>(true));
			info.onJoin();
			Assert.True(run(() => players() == 2), "join from the table info did not seat the player");
			Assert.Equal(t, ((VELDETOTable)TestApp.scene().context()).m_id);
			TestApp.scene().backButtonPress();
			Assert.True(run(() => TestApp.scene() == info && caption() == ""), "leaving the table did not reopen its info");
			Assert.True(run(() => caption().EndsWith(" " + t)), "the reopened info got no table_info2");
			other.Dispose();
			Assert.True(run(() => info.m_table == null), "table_del did not clear the info");
			info.onJoin();
			TestApp.run(() => false, 1);
			Assert.Same(info, TestApp.scene());
		}
		finally { TestApp.close(); }
	}
}
