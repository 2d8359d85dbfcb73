using System.Linq;
using System.Net.Http;
using SELSALIO.Common;
using SELSALIO.Modules.Modal;
using SELSALIO.Modules.Session;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The rules, help and notice screens, the wait spinner and the pickers, reached where the program reaches them.
[Collection("LGEventManager")]
public class StatusTests
{
	static EVRONIAModalManager modals() { return TestApp.app().modalmanager(); }

	static Text text(string name) { return TestApp.scene().GetComponentsInChildren<Text>(true).First(t => t.name == name); }

	static T screen<T>(System.Action press) where T : SELSALIO.Modules.Navigator.EVRONIASceneBase
	{
		press();
		Assert.True(TestApp.run(() => TestApp.scene() is T && TestApp.navigator().noAnimPlaying), typeof(T).Name + " did not open");
		return (T)TestApp.scene();
	}

	// The sign-in menu, once its last-account query is answered (this device's account is left for another one).
	static LGSEnter menu()
	{
		Assert.True(TestApp.run(() => (TestApp.scene() is LGSEnter e && !e.m_layout.isWait()) || TestApp.scene() is LGSLogonLast));
		if (TestApp.scene() is LGSLogonLast last)
			last.onLeaveButtonPress();
		Assert.True(TestApp.run(() => TestApp.scene() is LGSEnter e && !e.m_layout.isWait() && TestApp.navigator().noAnimPlaying));
		return (LGSEnter)TestApp.scene();
	}

	// The stand-in's operator console (see EconomyHelpTests), here with the notice's error code.
	static string operatorPush(string action, int user, int error = 0) { return operatorPost(action + "?user=" + user + "&error=" + error); }

	static string operatorPost(string command)
	{
		var handler = new HttpClientHandler { ServerCertificateCustomValidationCallback = HttpClientHandler.DangerousAcceptAnyServerCertificateValidator };
		using (var http = new HttpClient(handler))
			return http.PostAsync("https://" + LGSession.getUrlCgi() + "/operator/" + command, null).Result.Content.ReadAsStringAsync().Result;
	}

	// When the locator names a newer release, the lobby asks to update; Yes opens the release's page and quits.
	[Fact]
	public void NewerReleaseAsksToUpdate()
	{
		TestApp.open();
		try
		{
			Assert.Contains("<ok", operatorPost("release?version=9.9&url=" + System.Uri.EscapeDataString("https://" + LGSession.getUrlCgi() + "/release")));
			TestApp.close();
			TestApp.open();   // the locator is asked at the start
			TestApp.logon();
			Assert.True(TestApp.run(() => modals().isModal(typeof(EVRONIAModalYesNo))), "the lobby did not ask to update");
			Assert.False(TestApp.session().versionUpToDate());
			((EVRONIAModalYesNo)modals().modalGet(typeof(EVRONIAModalYesNo))).onYesPress();
			Assert.True(TestApp.run(() => UnityStandIn.StandInPlayer.IsQuitting, 5), "the program did not quit for the update");
		}
		finally
		{
			operatorPost("release");
			TestApp.close();
		}
	}

	// LGSRegister's rules button opens LGSRules (the terms); its info button opens LGSHelp on the register's topic.
	[Fact]
	public void RegisterOpensRulesAndHelp()
	{
		TestApp.open();
		try
		{
			LGSRegister register = screen<LGSRegister>(menu().onRegisterButtonPress);
			LGSRules rules = screen<LGSRules>(register.onRulesButtonPress);
			Assert.Equal(LGLocalizator.text("help.textRules", ""), rules.WebViewLabel.text);
			rules.backButtonPress();
			Assert.True(TestApp.run(() => TestApp.scene() is LGSRegister && TestApp.navigator().noAnimPlaying), "back from the rules");
			LGSHelp help = screen<LGSHelp>(register.onInfoButtonPress);
			Assert.Equal(LGLocalizator.text("help.title" + register.m_help, "Help"), help.HeaderLabel.text);
		}
		finally { TestApp.close(); }
	}

	// In a game room the info button's topic list offers the game's topic (hidden in the lobby), which opens
	// LGSHelp with help.text_<target>.
	[Fact]
	public void GameRoomHelpShowsTheGamesText()
	{
		TestApp.open("durak");
		try
		{
			TestApp.logon();
			TestApp.scene().GetComponentsInChildren<EVRONIACategoryCollectionRoomCell>().First(c => c.m_room.m_handle == "durak2_podkidnoy").onButtonPress();
			Assert.True(TestApp.run(() => TestApp.scene() is LGSRoomQuick && TestApp.navigator().noAnimPlaying), "the room did not open");
			LGSHelpTopic topics = screen<LGSHelpTopic>(TestApp.scene().infoButtonPress);
			Assert.True(topics.Game.activeSelf);
			LGSHelp help = screen<LGSHelp>(() => topics.showHelp(6));
			Assert.Equal(LGLocalizator.text("help.titleGame", "Help"), help.HeaderLabel.text);
			Assert.Equal(LGLocalizator.text("help.text_durak", ""), help.WebViewLabel.text);
		}
		finally { TestApp.close(); }
	}

	// The operator's block and timeout pushes close the session and open LGSBlock and LGSTimeout over the
	// sign-in menu; their close button (shown, as there is a scene to go back to) returns to it.
	[Fact]
	public void BlockAndTimeoutPushesOpenTheirNotices()
	{
		TestApp.open();
		try
		{
			TestApp.logon();
			Assert.Contains("<ok", operatorPush("block", TestApp.session().id()));
			LGSBlock block = screen<LGSBlock>(() => { });
			Assert.False(TestApp.session().isLogon());
			Assert.Equal(LGLocalizator.text("enter.titleBlock", "Fatal Error"), text("errorText").text);
			Assert.True(text("closeButtonLabel").gameObject.activeSelf);
			block.onCloseTouch();
			Assert.True(TestApp.run(() => TestApp.scene() is LGSEnter), "closing LGSBlock did not return to the sign-in menu");

			TestApp.logon();
			Assert.Contains("<ok", operatorPush("timeout", TestApp.session().id()));
			LGSTimeout timeout = screen<LGSTimeout>(() => { });
			Assert.Equal(LGLocalizator.text("enter.titleTimeout", "Fatal Error"), text("errorText").text);
			timeout.onCloseTouch();
			Assert.True(TestApp.run(() => TestApp.scene() is LGSEnter && !TestApp.session().isLogon()), "closing LGSTimeout did not return to the sign-in menu");
		}
		finally { TestApp.close(); }
	}

	// A notice the server sends as failed loses the session: LGSError shows the lost session's code 10006.
	[Fact]
	public void FailedNoticeLosesTheSessionToLGSError()
	{
		TestApp.open();
		try
		{
			TestApp.logon();
			Assert.Contains("<ok", operatorPush("block", TestApp.session().id(), 1));
			LGSError error = screen<LGSError>(() => { });
			Assert.Equal(10006L, error.context());
			Assert.Equal(LGLocalizator.text("errors.error10006", LGLocalizator.text("errors.error", "errors.error") + " error '10006'"), error.errorText.text);
			Assert.True(TestApp.run(() => !TestApp.session().isLogon()), "the lost session did not close");
		}
		finally { TestApp.close(); }
	}

	// The password reminder: a malformed address keeps the button off; a sent reminder shows the spinner until
	// the stand-in's answer hides it.
	[Fact]
	public void RemindShowsTheSpinnerUntilAnswered()
	{
		TestApp.open();
		try
		{
			LGSRemind remind = screen<LGSRemind>(screen<LGSLogon>(menu().onLoginButtonPress).onRemindButtonPress);
			remind.emailText.text = "player@";
			remind.onEmailValueChange(remind.emailText.text);
			Assert.False(remind.remindButton.interactable);
			remind.emailText.text = "player@example.org";
			remind.onEmailValueChange(remind.emailText.text);
			Assert.True(remind.remindButton.interactable);

			remind.onRemindPress();
			Assert.True(modals().isModalWaitShow());
			Assert.NotNull(EVRONIARoot.current.GetComponentInChildren<EVRONIAModalWait>());
			Assert.True(TestApp.run(() => !modals().isModalWaitShow()), "the answer did not hide the spinner");
			Assert.Equal(remind.localizable("enter.RemindResult", "Your password was sent to e-mail"), remind.resultText.text);
		}
		finally { TestApp.close(); }
	}
}
