using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.WebSockets;
using System.Reflection;
using System.Threading;
using System.Xml.Linq;
using SELSALIO.Common;
using SELSALIO.Models;
using StandInServer;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The profile and social screens against the server stand-in, reached as the program reaches them.
[Collection("LGEventManager")]
public class ProfileTests
{
	// A second user on its own socket, speaking the stand-in's pack protocol: registers and collects its pushes.
	class Peer : IDisposable
	{
		readonly ClientWebSocket m_ws = new ClientWebSocket();
		readonly List<byte> m_buf = new List<byte>();
		public readonly List<XElement> m_got = new List<XElement>();
		public int m_id;
		public string m_nick = "Peer" + Guid.NewGuid().ToString("N").Substring(0, 6);

		public Peer()
		{
			// app.global.config names the stand-in's /global; its socket is /sock on the same host
			string global = Uri.UnescapeDataString(XElement.Parse(File.ReadAllText(Path.Combine(Application.persistentDataPath, "app.global.config")))
				.Descendants("g").First().Attribute("u").Value);
			m_ws.ConnectAsync(new Uri("ws" + global.Substring(4).Replace("/global", "/sock")), CancellationToken.None).Wait();
			send("/session/user/register", new XElement("user", new XAttribute("login", m_nick + "@example.org"), new XAttribute("password", "secret"),
				new XAttribute("nick", m_nick)));
			m_id = int.Parse(wait(m => m.Name == "msg_stc").Element("user").Attribute("id").Value);
		}

		public void send(string path, XElement data)
		{
			byte[] pack = X.Pack(new[] { new XElement("cmd_cts", new XAttribute("id", 1), new XAttribute("path", path), data) }, 1, null, null, null);
			m_ws.SendAsync(pack, WebSocketMessageType.Binary, true, CancellationToken.None).Wait();
		}

		public XElement wait(Func<XElement, bool> which)
		{
			byte[] chunk = new byte[16384];
			for (DateTime end = DateTime.UtcNow.AddSeconds(20); DateTime.UtcNow < end;)
			{
				XElement m = m_got.FirstOrDefault(which);
				if (m != null) return m;
				var r = m_ws.ReceiveAsync(chunk, CancellationToken.None);
				if (!r.Wait(TimeSpan.FromSeconds(20))) break;
				m_buf.AddRange(new ArraySegment<byte>(chunk, 0, r.Result.Count));
				m_got.AddRange(X.Unpack(m_buf).SelectMany(p => p.Elements()));
			}
			return null;
		}

		public void Dispose() { m_ws.Abort(); }
	}

	static T get<T>(object o, string field)
	{
		for (Type t = o.GetType(); t != null; t = t.BaseType)
		{
			FieldInfo f = t.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
			if (f != null) return (T)f.GetValue(o);
		}
		throw new MissingFieldException(o.GetType().Name, field);
	}

	static EVRONIAMiniProfile openMyProfile()
	{
		TestApp.scene().profileButtonPress();
		EVRONIAMiniProfile p = null;
		Assert.True(TestApp.run(() => TestApp.scene() is LGSProfile && (p = get<EVRONIABaseProfile>(TestApp.scene(), "m_content") as EVRONIAMiniProfile) != null
			&& get<bool>(p, "m_canSave")), "the profile did not load");
		return p;
	}

	// The navbar's Profile opens LGSProfile; nick and gender edits save at once (an empty nick is not sent),
	// and the profile opened again reads them back from the stand-in.
	[Fact]
	public void ProfileSavesAndReadsBack()
	{
		TestApp.open();
		try
		{
			string login = TestApp.logon();
			EVRONIAMiniProfile p = openMyProfile();
			Assert.Equal(login, get<Text>(p, "loginLabel").text);
			InputField nick = get<InputField>(p, "nickInput");
			nick.text = "Renamed";
			p.onNickEnd(nick.text);
			p.onGenderChange(2);
			Assert.True(TestApp.run(() => VELDETOUser.lgMe().m_nick == "Renamed" && VELDETOUser.lgMe().m_gender == 2), "the profile was not saved");
			nick.text = "";
			p.onNickEnd(nick.text);

			TestApp.scene().backButtonPress();
			Assert.True(TestApp.run(() => TestApp.scene() is LGSLobby));
			VELDETOUser.lgMe().m_gender = 0;   // forgotten here, so what shows next comes from the stand-in
			VELDETOUser.lgMe().m_nick = "";
			p = openMyProfile();
			Assert.Equal("Renamed", get<InputField>(p, "nickInput").text);
			Assert.Equal(2, VELDETOUser.lgMe().m_gender);
		}
		finally { TestApp.close(); }
	}

	// The navbar's Top opens LGSTop with /top/userrate's list; a user's row opens LGSUserInfo with that user's nick.
	[Fact]
	public void TopListShowsAndOpensUserInfo()
	{
		TestApp.open();
		using Peer peer = new Peer();
		try
		{
			TestApp.logon();
			TestApp.scene().topButtonPress();
			EVRONIATopUsers top = null;
			Assert.True(TestApp.run(() => TestApp.scene() is LGSTop && (top = get<EVRONIATopUsers>(TestApp.scene(), "m_topView")) != null
				&& get<List<VELDETOTopUser>>(top, "m_users")?.Count > 0), "the top list did not show");
			VELDETOTopUser row = get<List<VELDETOTopUser>>(top, "m_users").First(u => u.m_user.m_id == peer.m_id);

			top.onUserShortPress(row.m_user);
			Assert.True(TestApp.run(() => TestApp.scene() is LGSUserInfo && get<EVRONIABaseProfile>(TestApp.scene(), "m_content") is EVRONIAMiniProfileUser u
				&& get<InputField>(u, "nickInput").text == peer.m_nick), "the user info did not show the user");
		}
		finally { TestApp.close(); }
	}

	// LGSCommunication opened on a user (as the user info's Message button does): an empty line is not sent,
	// a typed one reaches the other user's socket.
	[Fact]
	public void ContactMessageReachesTheOtherUser()
	{
		TestApp.open();
		using Peer peer = new Peer();
		try
		{
			TestApp.logon();
			TestApp.navigator().gotoScene("LGSCommunication", VELDETOUser.lgUser(peer.m_id));
			EVRONIAContacts contacts = null;
			Assert.True(TestApp.run(() => TestApp.scene() is LGSCommunication && (contacts = get<EVRONIAContacts>(TestApp.scene(), "m_contactView")) != null
				&& get<VELDETOUser>(contacts, "m_userCurrent")?.m_id == peer.m_id && TestApp.app().contact().isOnline()), "the contact was not opened");
			InputField input = get<InputField>(contacts, "m_input");
			input.text = "";
			contacts.onTextEditEnd();
			input.text = "hello there";
			contacts.onTextEditEnd();
			TestApp.run(() => false, 1);
			XElement m = peer.wait(x => x.Attribute("path")?.Value == "/contact/message");
			Assert.NotNull(m);
			Assert.Equal("hello there", Uri.UnescapeDataString(m.Element("contact").Attribute("message").Value));
			Assert.Single(peer.m_got, x => x.Attribute("path")?.Value == "/contact/message");
		}
		finally { TestApp.close(); }
	}

	// LGNews loads the stand-in's news list and each item's text; the news panel shows a cell per item and
	// a pressed cell opens EVRONIAModalNews with that text.
	[Fact]
	public void NewsShows()
	{
		TestApp.open();
		try
		{
			TestApp.logon();
			Assert.True(TestApp.run(() => TestApp.app().news().news().Any(n => !string.IsNullOrEmpty(n.m_content))), "no news loaded");

			// the panel as a lobby prefab holds it: a title, a place and a cell prefab
			GameObject cell = new GameObject("NewsCell");
			UnityStandIn.StandInPlayer.MarkAsset(cell);
			EVRONIANewsCell cellView = cell.AddComponent<EVRONIANewsCell>();
			foreach (string f in new[] { "m_name", "m_content", "m_time" })
				typeof(EVRONIANewsCell).GetField(f, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(cellView, new GameObject(f).AddComponent<Text>());
			GameObject panel = new GameObject("News");
			panel.SetActive(false);
			EVRONIANews news = panel.AddComponent<EVRONIANews>();
			RectTransform place = new GameObject("place").AddComponent<RectTransform>();
			typeof(EVRONIANews).GetField("m_title", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(news, new GameObject("title").AddComponent<Text>());
			typeof(EVRONIANews).GetField("m_newsPlace", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(news, place);
			typeof(EVRONIANews).GetField("m_newsPrefab", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(news, cellView);
			panel.transform.SetParent(TestApp.scene().transform, false);
			panel.SetActive(true);
			Assert.True(TestApp.run(() => place.childCount > 0), "the news panel shows no cell");

			EVRONIANewsCell shown = place.GetChild(0).GetComponent<EVRONIANewsCell>();
			Assert.Equal("Stand-in server", get<Text>(shown, "m_name").text);
			shown.onPress();
			EVRONIAModalNews modal = null;
			Assert.True(TestApp.run(() => (modal = UnityEngine.Object.FindObjectOfType<EVRONIAModalNews>()) != null));
			Assert.Contains("local stand-in", get<Text>(modal, "descrLabel").text);
		}
		finally { TestApp.close(); }
	}
}
