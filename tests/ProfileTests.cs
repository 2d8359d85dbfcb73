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
using static TestApp;

// The profile and social screens against the server stand-in, reached as the program reaches them.
[Collection("LGEventManager")]
public class ProfileTests
{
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
		using Other peer = new Other();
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
		using Other peer = new Other();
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

	// A friend opened in LGSCommunication: the line the program sends goes into the talk's history as it was typed.
	[Fact]
	public void ContactMessageShowsAsTyped()
	{
		TestApp.open();
		using Other peer = new Other();
		try
		{
			TestApp.logon();
			VELDETOUser user = VELDETOUser.lgUser(peer.m_id);
			TestApp.navigator().gotoScene("LGSUserInfo", user);
			EVRONIAMiniProfileUser info = null;
			Assert.True(TestApp.run(() => TestApp.scene() is LGSUserInfo && (info = get<EVRONIABaseProfile>(TestApp.scene(), "m_content") as EVRONIAMiniProfileUser) != null
				&& TestApp.app().contact().isOnline()));
			info.onAddFriendTouch();
			Assert.True(TestApp.run(() => user.isFriend()), "the friend was not added");
			TestApp.navigator().gotoScene("LGSCommunication", user);
			EVRONIAContacts contacts = null;
			Assert.True(TestApp.run(() => TestApp.scene() is LGSCommunication && (contacts = get<EVRONIAContacts>(TestApp.scene(), "m_contactView")) != null
				&& get<VELDETOUser>(contacts, "m_userCurrent")?.m_id == peer.m_id), "the contact was not opened");
			get<InputField>(contacts, "m_input").text = "hello there";
			contacts.onTextEditEnd();
			Assert.True(TestApp.run(() => TestApp.app().contact().m_historyUser.TryGetValue(peer.m_id, out var talk) && talk.Any(m => m.m_text == "hello there")),
				"the sent line is not in the talk as typed");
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

	// Password, language and country edits save at once (an emptied password is not sent), and the
	// profile opened again reads them back from the stand-in.
	[Fact]
	public void PasswordLanguageCountrySaveAndReadBack()
	{
		TestApp.open();
		try
		{
			TestApp.logon();
			EVRONIAMiniProfile p = openMyProfile();
			InputField password = get<InputField>(p, "passwordInput");
			password.text = "";
			p.onPasswordEnd(password.text);
			p.onLanguageChange(1);
			TestApp.run(() => false, 1);
			Assert.Equal("secret", VELDETOUser.lgMe().m_password);
			Assert.NotEqual(1, VELDETOUser.lgMe().m_language);

			password.text = "changed";
			p.onPasswordEnd(password.text);
			p.onCountryChange(3);
			Assert.True(TestApp.run(() => VELDETOUser.lgMe().m_password == "changed" && VELDETOUser.lgMe().m_language == 1
				&& VELDETOUser.lgMe().m_country == 3), "the profile was not saved");

			TestApp.scene().backButtonPress();
			Assert.True(TestApp.run(() => TestApp.scene() is LGSLobby));
			VELDETOUser.lgMe().m_password = "";   // forgotten here, so what shows next comes from the stand-in
			VELDETOUser.lgMe().m_language = VELDETOUser.lgMe().m_country = 0;
			p = openMyProfile();
			Assert.Equal("changed", get<InputField>(p, "passwordInput").text);
			Assert.Equal(1, get<Dropdown>(p, "languageDropdown").value);
			Assert.Equal(3, get<Dropdown>(p, "countryDropdown").value);
		}
		finally { TestApp.close(); }
	}

	// The profile's sound switch is kept in a local file: the application opened again has it off.
	[Fact]
	public void SoundSwitchKeptAfterReopen()
	{
		TestApp.open();
		try
		{
			TestApp.logon();
			Assert.True(TestApp.app().sounds().isOn());
			openMyProfile().onSoundSwitch();
			Assert.False(TestApp.app().sounds().isOn());
			TestApp.close();
			TestApp.open();
			Assert.False(TestApp.app().sounds().isOn());
		}
		finally
		{
			TestApp.app()?.sounds()?.soundSwitch(true);
			TestApp.close();
		}
	}

	// Delete account asks first: No keeps the account; Yes GETs the auth host's /delete/ (pointed at the
	// stand-in by UNITY_STANDIN_HOSTS), the stand-in drops the user and the program starts over, after which
	// the login is free to register again.
	[Fact]
	public void DeleteAccountDropsTheUser()
	{
		TestApp.open();
		try
		{
			string login = TestApp.logon();
			Environment.SetEnvironmentVariable("UNITY_STANDIN_HOSTS", "auth.accounts.example=" + SELSALIO.Modules.Session.LGSession.getUrlAuth());
			EVRONIAMiniProfile p = openMyProfile();
			EVRONIAModalYesNo ask = null;
			p.deleteAccount();
			Assert.True(TestApp.run(() => (ask = UnityEngine.Object.FindObjectOfType<EVRONIAModalYesNo>()) != null));
			ask.onNoPress();
			TestApp.run(() => false, 1);
			Assert.True(TestApp.scene() is LGSProfile && TestApp.session().isValid());

			LGApplication before = TestApp.app();
			p.deleteAccount();
			Assert.True(TestApp.run(() => (ask = UnityEngine.Object.FindObjectOfType<EVRONIAModalYesNo>()) != null));
			ask.onYesPress();
			Assert.True(TestApp.run(() => TestApp.app() != null && TestApp.app() != before && TestApp.app().isOpen()), "the program did not start over");
			Assert.True(TestApp.run(() => TestApp.session().registrationGalvira(login, "secret", null)), "register was not taken");
			Assert.True(TestApp.run(() => TestApp.session().isValid() && TestApp.scene() is LGSLobby), "the deleted login did not register again");
		}
		finally
		{
			Environment.SetEnvironmentVariable("UNITY_STANDIN_HOSTS", null);
			TestApp.close();
		}
	}

	// The profile's photo tab: /user/photo/list answers none (0/0); a picked image posts to tools/adduserpic.php and
	// shows 1/1; the profile opened again reads it back through /user/photo/info (the cell shows its title); deleting
	// it leaves 0/0 (a second delete does nothing), and a cancelled file dialog adds nothing.
	[Fact]
	public void PhotoAddedReadBackAndDeleted()
	{
		TestApp.open();
		string file = Path.Combine(Path.GetTempPath(), "standin-photo-" + Guid.NewGuid().ToString("N") + ".png");
		try
		{
			TestApp.logon();
			File.WriteAllBytes(file, new Texture2D(16, 16).EncodeToPNG());
			SELSALIO.Common.Photo.EVRONIAUserPhoto album = openAlbum();
			Text counter = get<Text>(album, "m_counter");
			Assert.True(TestApp.run(() => VELDETOUser.lgMe().isValid(VELDETOUser.dataPhotoList)), "the photo list was not answered");   // before an add it would replace
			Assert.EndsWith("0/0", counter.text);
			SFB.StandaloneFileBrowser.Picked = new[] { file };
			album.add();
			Assert.True(TestApp.run(() => VELDETOUser.lgMe().m_photoList.Count == 1 && counter.text.EndsWith("1/1")), "the photo was not added");
			SFB.StandaloneFileBrowser.Picked = new string[0];

			TestApp.scene().backButtonPress();
			Assert.True(TestApp.run(() => TestApp.scene() is LGSLobby));
			album = openAlbum();
			counter = get<Text>(album, "m_counter");
			SELSALIO.Common.Photo.EVRONIAUserPhotoCell cell = null;
			Assert.True(TestApp.run(() => counter.text.EndsWith("1/1") && (cell = album.GetComponentInChildren<SELSALIO.Common.Photo.EVRONIAUserPhotoCell>()) != null
				&& get<Text>(cell, "Label").text.StartsWith("Photo ") && get<Image>(cell, "m_mainImage").overrideSprite != null), "the photo was not read back");

			album.del();
			Assert.True(TestApp.run(() => VELDETOUser.lgMe().m_photoList.Count == 0 && counter.text.EndsWith("0/0")), "the photo was not deleted");
			album.del();   // again, with no photo left
			Assert.EndsWith("0/0", counter.text);
			album.add();
			TestApp.run(() => false, 1);
			Assert.Empty(VELDETOUser.lgMe().m_photoList);
		}
		finally
		{
			SFB.StandaloneFileBrowser.Picked = new string[0];
			File.Delete(file);
			TestApp.close();
		}
	}

	// In the contacts, a long press on another user opens EVRONIAModalUserInfo: its stat tab fills a cell per game of
	// the target from /user/info/stat and /user/info/game/stat (a new user has no game on record at the stand-in: 0 won,
	// 0 lost), its history tab is answered by /user/info/game; a long press on oneself opens EVRONIAModalProfile.
	[Fact]
	public void UserInfoModalStatsAndHistory()
	{
		TestApp.open();
		using Other peer = new Other();
		try
		{
			TestApp.logon();
			TestApp.navigator().gotoScene("LGSCommunication", VELDETOUser.lgUser(peer.m_id));
			EVRONIAContacts contacts = null;
			Assert.True(TestApp.run(() => TestApp.scene() is LGSCommunication && (contacts = get<EVRONIAContacts>(TestApp.scene(), "m_contactView")) != null));
			contacts.onUserLongPress(VELDETOUser.lgUser(peer.m_id));
			EVRONIAModalUserInfo info = null;
			EVRONIAMiniProfileUser content = null;
			Assert.True(TestApp.run(() => (info = UnityEngine.Object.FindObjectOfType<EVRONIAModalUserInfo>()) != null
				&& (content = get<EVRONIABaseProfile>(info, "m_content") as EVRONIAMiniProfileUser) != null && get<InputField>(content, "nickInput").text == peer.m_nick),
				"the user info did not show the user");
			info.statTabPress();
			List<EVRONIAStatCell> cells = get<List<EVRONIAStatCell>>(content, "m_statCell");
			Assert.True(TestApp.run(() => cells.Count > 0), "no stat cells");
			Assert.All(cells, c => Assert.Equal(("0", "0"), (get<Text>(c, "m_win").text, get<Text>(c, "m_lose").text)));
			info.historyTabPress();
			Assert.True(TestApp.run(() => get<bool>(content, "m_isHistory")), "the history was not answered");

			info.onClosePress();
			contacts.onUserLongPress(VELDETOUser.lgMe());
			EVRONIAModalProfile mine = null;
			Assert.True(TestApp.run(() => (mine = UnityEngine.Object.FindObjectOfType<EVRONIAModalProfile>()) != null
				&& get<EVRONIABaseProfile>(mine, "m_content") is EVRONIAMiniProfile p && get<bool>(p, "m_canSave")), "my profile modal did not load");
		}
		finally { TestApp.close(); }
	}

	// Storage sends what a tick queued: the locations of two users asked in one tick each come back (user_find answers
	// for one user), and so do the present lists asked for two users in one tick.
	[Fact]
	public void StorageAnswersEachUserAskedInOneTick()
	{
		TestApp.open();
		using Other first = new Other();
		using Other second = new Other();
		try
		{
			TestApp.logon();
			int t1 = first.table("durak2_perevodnoy"), t2 = second.table("durak2_perevodnoy");
			VELDETOUser one = VELDETOUser.lgUser(first.m_id), two = VELDETOUser.lgUser(second.m_id);
			one.queryLocation();
			two.queryLocation();
			Assert.True(TestApp.run(() => one.m_location == "durak2_perevodnoy.1." + t1 && two.m_location == "durak2_perevodnoy.1." + t2), "a location was not answered");
			TestApp.app().storage().presentList(one.m_id);
			TestApp.app().storage().presentList(two.m_id);
			Assert.True(TestApp.run(() => one.m_presentList != null && two.m_presentList != null), "a present list was not answered");
		}
		finally { TestApp.close(); }
	}

	// The profile's upload button: a cancelled file dialog posts nothing; a picked image posts to tools/avatarset.php,
	// the stand-in keeps it as the own avatar and the profile takes it as its image with the rotate button shown.
	[Fact]
	public void AvatarUploaded()
	{
		TestApp.open();
		string file = Path.Combine(Path.GetTempPath(), "standin-avatar-" + Guid.NewGuid().ToString("N") + ".png");
		try
		{
			TestApp.logon();
			File.WriteAllBytes(file, new Texture2D(16, 16).EncodeToPNG());
			EVRONIAMiniProfile p = openMyProfile();
			Button rotate = get<Button>(p, "rotateButton");
			p.upload();
			TestApp.run(() => false, 1);
			Assert.False(rotate.gameObject.activeSelf);
			Assert.Null(VELDETOUser.lgMe().m_avatarImage);

			SFB.StandaloneFileBrowser.Picked = new[] { file };
			p.upload();
			Assert.True(TestApp.run(() => VELDETOUser.lgMe().m_avatarImage?.image()?.width == 16 && rotate.gameObject.activeSelf
				&& UnityEngine.Object.FindObjectOfType<EVRONIAModalWait>() == null), "the avatar was not uploaded");
		}
		finally
		{
			SFB.StandaloneFileBrowser.Picked = new string[0];
			File.Delete(file);
			TestApp.close();
		}
	}

	static SELSALIO.Common.Photo.EVRONIAUserPhoto openAlbum()
	{
		openMyProfile();
		LGSProfile profile = (LGSProfile)TestApp.scene();
		profile.photoTabPress();
		return profile.GetComponentInChildren<SELSALIO.Common.Photo.EVRONIAUserPhoto>(true);
	}
}
