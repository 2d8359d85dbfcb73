using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.WebSockets;
using System.Reflection;
using System.Threading;
using System.Xml.Linq;
using SELSALIO.Common;
using SELSALIO.Models;
using SELSALIO.Game.Common;
using SELSALIO.Modules.Chat;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static TestApp;
using static StandInServer.X;

// Gifts, awards, finding users, contacts, chat and competitions against the server stand-in, reached as the program reaches them.
[Collection("LGEventManager")]
public class SocialTests
{
	static bool run(Func<bool> until) { return TestApp.run(until, 20); }

	static T shown<T>() where T : Component { return TestApp.scene().GetComponentInChildren<T>(); }

	// A navbar button, pressed once the scene has finished sliding in (the navigator takes none before).
	static EVRONIANavBarLobby navbar()
	{
		Assert.True(run(() => TestApp.navigator().noAnimPlaying));
		return EVRONIARoot.current.GetComponentInChildren<EVRONIANavBarLobby>();
	}

	// The gift cells the list shows, once each has its info.
	static EVRONIAUserGiftCell[] giftCells() { return TestApp.scene().GetComponentsInChildren<EVRONIAUserGiftCell>().Where(c => c.gift() != null).ToArray(); }

	// The lobby navbar's Gifts opens LGSUserGift with the gift another user gave; its delete asks yes/no and
	// Yes drops it at the stand-in, and the list shows none.
	[Fact]
	public void ReceivedGiftShowsAndIsDropped()
	{
		TestApp.open();
		using Other other = new Other();
		try
		{
			TestApp.logon();
			other.send("/gift/buy", E("gift", At("gift", 2), At("period", 86400), At("user_to", VELDETOUser.lgMe().m_id), At("info", "for%20you")));
			navbar().onGiftsButtonPress();
			Assert.True(run(() => TestApp.scene() is LGSUserGift && giftCells().Length == 1 && get<Text>(giftCells()[0], "textLabel").text == "for you"),
				"the received gift did not show");
			EVRONIAUserGiftCell cell = giftCells()[0];
			Assert.Equal(other.m_id, cell.gift().m_userFrom.m_id);
			cell.giftDelete();
			((EVRONIAModalYesNo)TestApp.app().modalmanager().modalGet(typeof(EVRONIAModalYesNo))).onYesPress();
			Assert.True(run(() => giftCells().Length == 0), "the dropped gift still shows");
			Assert.Empty(other.send("/user/gift/list", E("users", At("about", VELDETOUser.lgMe().m_id))).Element("users").Element("user").Element("gifts").Elements());
		}
		finally { TestApp.close(); }
	}

	// LGSUserInfo's Gift opens LGSUserPresent on that user: a cell per /gift/list item, priced from /gift/info; a gift dearer
	// than the balance can't be bought, a cheaper one bought with /user/gift/buy comes off the balance and is in the receiver's list.
	[Fact]
	public void PresentIsBoughtForAnotherUser()
	{
		TestApp.open();
		using Other other = new Other();
		try
		{
			TestApp.logon();
			TestApp.navigator().gotoScene("LGSUserInfo", VELDETOUser.lgUser(other.m_id));
			EVRONIAMiniProfileUser info = null;
			Assert.True(run(() => TestApp.scene() is LGSUserInfo && (info = get<EVRONIABaseProfile>(TestApp.scene(), "m_content") as EVRONIAMiniProfileUser) != null));
			info.onGiftTouch();
			EVRONIAPresentCell[] cells = null;
			Assert.True(run(() => TestApp.scene() is LGSUserPresent && (cells = TestApp.scene().GetComponentsInChildren<EVRONIAPresentCell>()).Length == 4
				&& cells.All(c => get<Text>(c, "giftPrice").text != "")), "the presents did not show");
			EVRONIAPresentCell cell(int id) => cells.First(c => get<VELDETOGift>(c, "m_gift").m_id == id);
			Assert.Equal("50", get<Text>(cell(2), "giftPrice").text);
			EVRONIAUserPresentList list = shown<EVRONIAUserPresentList>();
			cell(4).onTouch();
			Assert.False(get<Button>(list, "buyButton").interactable);
			list.onCancelTouch();
			cell(2).onTouch();
			Assert.True(get<Button>(list, "buyButton").interactable);
			long balance = TestApp.session().balance();
			get<InputField>(list, "presentText").text = "thanks";
			list.onBuyTouch();
			Assert.True(run(() => TestApp.session().balance() == balance - 5000), "the price did not come off the balance");
			Assert.NotNull(other.push("/contact/message_gift"));
			XElement gift = other.send("/user/gift/list", E("users", At("about", other.m_id))).Descendants("gift").Single();
			Assert.Equal((2, VELDETOUser.lgMe().m_id, "thanks"), (gift.I("gift"), gift.I("user_from"), gift.U("info")));
		}
		finally { TestApp.close(); }
	}

	// The lobby navbar's Awards opens LGSUserAward with the award another user gave, its text from /user/award/info;
	// its delete asks yes/no and Yes drops it with /user/award/drop.
	[Fact]
	public void ReceivedAwardShowsAndIsDropped()
	{
		TestApp.open();
		using Other other = new Other();
		try
		{
			TestApp.logon();
			other.send("/award/buy", E("award", At("award", 1), At("period", 86400), At("user_to", VELDETOUser.lgMe().m_id), At("info", "well%20done")));
			navbar().onAwardsButtonPress();
			EVRONIAUserAwardCell[] cells() => TestApp.scene().GetComponentsInChildren<EVRONIAUserAwardCell>();
			Assert.True(run(() => TestApp.scene() is LGSUserAward && cells().Length == 1 && get<Text>(cells()[0], "awardTextLabel").text == "well done"),
				"the received award did not show");
			cells()[0].awardDelete();
			((EVRONIAModalYesNo)TestApp.app().modalmanager().modalGet(typeof(EVRONIAModalYesNo))).onYesPress();
			Assert.True(run(() => cells().Length == 0), "the dropped award still shows");
			Assert.Empty(other.send("/user/award/list", E("users", At("about", VELDETOUser.lgMe().m_id))).Descendants("award"));
		}
		finally { TestApp.close(); }
	}

	// The lobby's user-find tile opens LGSCommunication on its find tab: /user/find with a part of a registered
	// user's nick lists that user.
	[Fact]
	public void FindListsAUserByNick()
	{
		TestApp.open();
		using Other other = new Other();
		try
		{
			TestApp.logon();
			TestApp.navigator().gotoScene("LGSCommunication", "find");
			EVRONIAUserFind find = null;
			Assert.True(run(() => TestApp.scene() is LGSCommunication && (find = shown<EVRONIAUserFind>()) != null));
			get<InputField>(find, "Nick").text = other.m_nick.Substring(2);
			find.onFindTouch();
			Assert.True(run(() => find.GetComponentsInChildren<EVRONIAUserCell>().Any(c => get<VELDETOUser>(c.UserView, "m_user")?.m_id == other.m_id && c.UserView.nick.text == other.m_nick)),
				"the user was not found");
		}
		finally { TestApp.close(); }
	}

	// The user info's Friend adds the user with /contact/add, its Enemy changes the relation with /contact/change,
	// LGSCommunication's contact list shows the user, and its delete (Yes) takes the user off with /contact/del.
	[Fact]
	public void ContactIsAddedChangedAndDeleted()
	{
		TestApp.open();
		using Other other = new Other();
		try
		{
			TestApp.logon();
			VELDETOUser user = VELDETOUser.lgUser(other.m_id);
			TestApp.navigator().gotoScene("LGSUserInfo", user);
			EVRONIAMiniProfileUser info = null;
			Assert.True(run(() => TestApp.scene() is LGSUserInfo && (info = get<EVRONIABaseProfile>(TestApp.scene(), "m_content") as EVRONIAMiniProfileUser) != null
				&& TestApp.app().contact().isOnline()));
			info.onAddFriendTouch();
			Assert.True(run(() => user.isFriend()), "the friend was not added");
			info.onAddEnemyTouch();
			Assert.True(run(() => user.m_relation == LGContact.relationEnemy), "the relation did not change");

			TestApp.navigator().gotoScene("LGSCommunication", user);
			EVRONIAContacts contacts = null;
			Assert.True(run(() => TestApp.scene() is LGSCommunication && (contacts = shown<EVRONIAContacts>()) != null
				&& get<Dictionary<VELDETOUser, EVRONIAContactsUserCellHolder>>(contacts, "m_users")?.ContainsKey(user) == true), "the contact list does not show the user");
			contacts.onDeleteContactPress();
			((EVRONIAModalYesNo)TestApp.app().modalmanager().modalGet(typeof(EVRONIAModalYesNo))).onYesPress();
			Assert.True(run(() => user.isNobody() && !TestApp.app().contact().m_usersContact.ContainsKey(user.m_id)), "the contact was not deleted");
			Assert.False(get<Dictionary<VELDETOUser, EVRONIAContactsUserCellHolder>>(contacts, "m_users").ContainsKey(user));
		}
		finally { TestApp.close(); }
	}

	// At a table the window's Messages opens EVRONIAGameChatModal on the table's LGChat room: a blank line is not sent, a line
	// sent with /chat/room_message reaches the other player's socket, and both players' lines show in the chat.
	[Fact]
	public void TableChatCarriesMessagesBothWays()
	{
		TestApp.open("durak");
		using Other other = new Other();
		try
		{
			int t = other.table("durak2_podkidnoy", At("gametype", 1));
			TestApp.logon();
			TestApp.scene().GetComponentsInChildren<EVRONIACategoryCollectionRoomCell>().First(c => c.m_room.m_handle == "durak2_podkidnoy").onButtonPress();
			Assert.True(run(() => TestApp.scene() is LGSRoomQuick r && r.m_room.m_tables.ContainsKey(t)), "the room did not list the table");
			TestApp.scene().GetComponentsInChildren<EVRONIAQuickTableCell>().First(c => (c.getItem() as VELDETOTable)?.m_id == t).onCellTouch();
			((LGSRoomQuick)TestApp.scene()).onJoin();
			EVRONIAChat chat = null;
			Assert.True(run(() => TestApp.scene() is LGSGame && TestApp.scene().GetComponentInChildren<EVRONIAGameWindow>(true) != null
				&& TestApp.scene().GetComponentInChildren<SELSALIO.Game.Common.EVRONIAGame>(true)?.m_model?.playerCount() == 2), "the table did not open");
			other.send("/chat/user_add", E("room", At("id", t), At("user_id", other.m_id)));
			TestApp.scene().GetComponentInChildren<EVRONIAGameWindow>(true).goToMessages();
			Assert.True(run(() => (chat = TestApp.app().modalmanager().modalGet(typeof(SELSALIO.Game.Common.Modal.EVRONIAGameChatModal))?.GetComponentInChildren<EVRONIAChat>()) != null
				&& get<InputField>(chat, "m_input").interactable), "the table chat did not open");

			get<InputField>(chat, "m_input").text = "  ";
			get<Button>(chat, "m_sendButton").onClick.Invoke();   // a blank line is not sent
			get<InputField>(chat, "m_input").text = "good game";
			get<Button>(chat, "m_sendButton").onClick.Invoke();
			XElement said = other.push("/chat/room_message");   // the first that came
			Assert.NotNull(said);
			Assert.Equal("good game", WebUtility.UrlDecode(said.A("message.text")).Split('_', 3)[2]);
			other.send("/chat/room_message", E("message", At("room_id", t), At("user_from_id", other.m_id), At("personal", 0), At("text", "_lang=en_well%20played")));
			bool shows(string line) => chat.GetComponentsInChildren<EVRONIAContactsMessage>().Any(m => m.GetComponentsInChildren<Text>(true).Any(x => x.text == line));
			Assert.True(run(() => shows("well played") && shows("good game")), "the lines did not show");
			TestApp.scene().backButtonPress();   // leaving frees the place, so the next test's room starts empty
			Assert.True(run(() => TestApp.scene() is LGSRoomQuick r && r.m_room.m_tables.TryGetValue(t, out VELDETOTable left) && left.m_players.Count == 1));
		}
		finally { TestApp.close(); }
	}

	// The navbar's Top opens LGSTop; its competition tab shows the game's "win" competition from /gamer/competition_info (the contest's
	// progress in the timer field, the player in the list), and another player who looks at it joins the list through competition_update.
	[Fact]
	public void CompetitionTabShowsAndUpdates()
	{
		TestApp.open();
		using Other other = new Other();
		try
		{
			TestApp.logon();
			navbar().onRatingButtonPress();
			Assert.True(run(() => TestApp.scene() is LGSTop && TestApp.navigator().noAnimPlaying));
			((LGSTop)TestApp.scene()).absoluteTabPress();
			EVRONIACompetition tab = null;
			bool listed(int id) => tab.m_competition.m_topListWin.Any(u => u.m_user.m_id == id);
			Assert.True(run(() => (tab = shown<EVRONIACompetition>())?.m_competition?.m_idWin > 0 && listed(VELDETOUser.lgMe().m_id)), "the competition did not show");
			Assert.Equal("0/10", get<Text>(tab, "topTabTimer").text);
			Assert.NotEmpty(get<RectTransform>(tab, "topUserPlace").GetComponentsInChildren<EVRONIACompetitionUserCell>());
			other.send("/gamer/competition_info", E("competition", At("game", tab.m_competition.m_gameId), At("name", "win"), At("chart_size", 15)));
			Assert.True(run(() => listed(other.m_id)), "the newcomer did not reach the list");
		}
		finally { TestApp.close(); }
	}
}
