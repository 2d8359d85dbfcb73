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
using SELSALIO.Modules.Chat;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static StandInServer.X;

// Gifts, awards, finding users, contacts, chat and competitions against the server stand-in, reached as the program reaches them.
[Collection("LGEventManager")]
public class SocialTests
{
	// Another user on its own socket: it registers with a nick, sends commands and keeps what the stand-in pushes.
	sealed class Other : IDisposable
	{
		readonly ClientWebSocket m_ws = new ClientWebSocket();
		readonly List<byte> m_in = new List<byte>();
		readonly List<XElement> m_got = new List<XElement>();
		int m_seq;
		public readonly int m_id;
		public readonly string m_nick = "Other" + Guid.NewGuid().ToString("N").Substring(0, 8);

		public Other()
		{
			m_ws.ConnectAsync(new Uri("ws" + WebUtility.UrlDecode((string)XElement.Parse(File.ReadAllText(Path.Combine(Application.persistentDataPath, "app.global.config")))
				.Element("gs").Element("g").Attribute("u")).Substring(4).Replace("/global", "/sock")), CancellationToken.None).Wait();
			m_id = send("/session/user/register", E("user", At("login", m_nick + "@example.org"), At("password", "secret"), At("nick", m_nick))).I("user.id");
		}

		public XElement send(string path, params XElement[] data)
		{
			int id = ++m_seq;
			m_ws.SendAsync(Pack(new[] { E("cmd_cts", At("id", id), At("path", path), data) }, id, null, null, null), WebSocketMessageType.Binary, true, CancellationToken.None).Wait();
			return wait(m => m.Name.LocalName == "msg_stc" && m.I("id") == id);
		}

		// The first message that fits, waiting for it up to 20 seconds.
		public XElement wait(Func<XElement, bool> which)
		{
			byte[] chunk = new byte[65536];
			for (DateTime end = DateTime.UtcNow.AddSeconds(20); DateTime.UtcNow < end;)
			{
				XElement m = m_got.FirstOrDefault(which);
				if (m != null)
					return m;
				var r = m_ws.ReceiveAsync(chunk, CancellationToken.None);
				if (!r.Wait(TimeSpan.FromSeconds(20)))
					break;
				m_in.AddRange(chunk.Take(r.Result.Count));
				m_got.AddRange(Unpack(m_in).SelectMany(p => p.Elements()));
			}
			return null;
		}

		public XElement push(string path) { return wait(m => m.A("path") == path); }

		public void Dispose() { m_ws.Abort(); }
	}

	static T get<T>(object o, string field)
	{
		for (Type t = o.GetType(); t != null; t = t.BaseType)
		{
			FieldInfo f = t.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
			if (f != null)
				return (T)f.GetValue(o);
		}
		throw new MissingFieldException(o.GetType().Name, field);
	}

	static bool run(Func<bool> until) { bool ok = TestApp.run(until, 20); if (!ok) dump(EVRONIARoot.current.transform, ""); return ok; }
	static void dump(Transform t, string ind) { Console.WriteLine("DUMP " + ind + t.name + (t.gameObject.activeSelf ? "" : " (off)") + " [" + string.Join(",", t.GetComponents<Component>().Select(c => c.GetType().Name + (c is Text x ? "='" + x.text + "'" : ""))) + "]"); for (int i = 0; i < t.childCount; i++) dump(t.GetChild(i), ind + "  "); }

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
			foreach (EVRONIAPresentCell c in cells)
				get<VELDETOGift>(c, "m_gift").m_name = "Gift";   // the title a language table gives; the project has none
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
}
