using System.Linq;
using System.Net.Http;
using SELSALIO.Common;
using SELSALIO.Modules.Modal;
using SELSALIO.Modules.Session;
using UnityEngine;
using Xunit;

// The bank, the balance, the help and notice screens, the exit modal and log out, from the lobby of a new
// user against the server stand-in.
[Collection("LGEventManager")]
public class EconomyHelpTests
{
	static EVRONIAModalManager modals() { return TestApp.app().modalmanager(); }

	static T find<T>() where T : Component { return TestApp.scene().GetComponentInChildren<T>(true); }

	static T[] cells<T>() where T : EVRONIABankCell { return TestApp.scene().GetComponentsInChildren<T>(true); }

	// The stand-in's operator console, on the HTTPS host the locator named (its certificate is self-made).
	static string operatorPush(string action, int user)
	{
		var handler = new HttpClientHandler { ServerCertificateCustomValidationCallback = HttpClientHandler.DangerousAcceptAnyServerCertificateValidator };
		using (var http = new HttpClient(handler))
			return http.PostAsync("https://" + LGSession.getUrlCgi() + "/operator/" + action + "?user=" + user, null).Result.Content.ReadAsStringAsync().Result;
	}

	// The low-balance notice's top-up opens LGSBank with the store's items; a paid item answers unpaid (the fail notice,
	// the balance kept), the free points are granted and the navbar follows the balance_update push; a store reload
	// destroys the cells it replaces; pressing the claimed free item again sends nothing.
	[Fact]
	public void BankListsTheStoreAPurchaseStaysUnpaidAndFreePointsArrive()
	{
		TestApp.open();
		try
		{
			TestApp.logon();
			long start = TestApp.session().balance();
			TestApp.navigator().gotoScene("LGSBalance");
			Assert.True(TestApp.run(() => TestApp.scene() is LGSBalance));
			((LGSBalance)TestApp.scene()).onTopUpButtonPress();
			Assert.True(TestApp.run(() => TestApp.scene() is LGSBank && cells<EVRONIABankCell>().Length == 4), "the bank did not list the store");
			EVRONIABankExternalCell paid = cells<EVRONIABankExternalCell>().First(c => c.model().m_productId == "points.100");
			Assert.Equal(99.0, paid.model().m_price);
			Assert.Single(cells<EVRONIABankExternalStatusCell>());

			paid.onButtonPress();
			Assert.True(TestApp.run(() => modals().isModal(typeof(EVRONIAModalYesNo))), "no purchase result");
			Assert.Equal(start, TestApp.session().balance());
			((EVRONIAModalYesNo)modals().modalGet(typeof(EVRONIAModalYesNo))).onNoPress();

			Assert.True(TestApp.run(() => cells<EVRONIABankFreeCell>().Length == 1 && cells<EVRONIABankFreeCell>()[0].model().m_available));
			cells<EVRONIABankFreeCell>()[0].onButtonPress();
			EVRONIANavBarLobby navbar = (EVRONIANavBarLobby)((EVRONIALayoutNavbar)TestApp.scene().m_layout).navBar;
			Assert.True(TestApp.run(() => TestApp.session().balance() == start + 50000 && navbar.cashText.text == LGCommon.moneyFormatted3(start + 50000)),
				"the balance_update push did not reach the navbar");

			Assert.True(TestApp.run(() => cells<EVRONIABankFreeCell>().Length == 1 && !cells<EVRONIABankFreeCell>()[0].model().m_available));
			Assert.True(paid == null, "the store reload left the old cells alive");
			cells<EVRONIABankFreeCell>()[0].onButtonPress();
			TestApp.run(() => false, 2);
			Assert.Equal(start + 50000, TestApp.session().balance());
			Assert.False(modals().isModalWaitShow());

			TestApp.scene().backButtonPress();
			Assert.True(TestApp.run(() => TestApp.scene() is LGSLobby), "back from the bank did not skip the notice");
		}
		finally { TestApp.close(); }
	}

	// The stand-in's operator bans the user (the /lobby/user_ban push opens LGSBan), then kills the session
	// (LGSKill, whose close returns to the sign-in menu); an unknown user is refused.
	[Fact]
	public void BanAndKillPushesOpenTheirNotices()
	{
		TestApp.open();
		try
		{
			TestApp.logon();
			Assert.Contains("<error", operatorPush("ban", 1));
			Assert.Contains("<ok", operatorPush("ban", TestApp.session().id()));
			Assert.True(TestApp.run(() => TestApp.scene() is LGSBan), "LGSBan did not open");

			Assert.Contains("<ok", operatorPush("kill", TestApp.session().id()));
			Assert.True(TestApp.run(() => TestApp.scene() is LGSKill && !TestApp.session().isLogon() && TestApp.navigator().noAnimPlaying), "LGSKill did not open");
			((LGSKill)TestApp.scene()).onCloseTouch();
			Assert.True(TestApp.run(() => TestApp.scene() is LGSEnter), "closing LGSKill did not return to the sign-in menu");
		}
		finally { TestApp.close(); }
	}

	// The lobby's info button opens the topic list, a topic opens LGSHelp with that topic's header.
	[Fact]
	public void HelpTopicShows()
	{
		TestApp.open();
		try
		{
			TestApp.logon();
			TestApp.scene().infoButtonPress();
			Assert.True(TestApp.run(() => TestApp.scene() is LGSHelpTopic));
			((LGSHelpTopic)TestApp.scene()).showHelp(4);
			Assert.True(TestApp.run(() => TestApp.scene() is LGSHelp), "LGSHelp did not open");
			Assert.Equal(LGLocalizator.text("help.titleRules", "Help"), ((LGSHelp)TestApp.scene()).HeaderLabel.text);
		}
		finally { TestApp.close(); }
	}

	// The lobby's bug report tile: an empty report cannot be sent; a written one uploads the log and the problem.
	[Fact]
	public void BugReportIsSent()
	{
		TestApp.open();
		try
		{
			TestApp.logon();
			EVRONIABugReport.g_description = "";
			TestApp.navigator().gotoScene("LGSCommunication", "bugreport");
			Assert.True(TestApp.run(() => TestApp.scene() is LGSCommunication && find<EVRONIABugReport>() != null));
			EVRONIABugReport report = find<EVRONIABugReport>();
			Assert.False(report.m_send.interactable);

			report.m_email.text = "player@example.org";
			report.m_description.text = "The cards are dealt twice";
			report.onEdit(report.m_description.text);
			Assert.True(report.m_send.interactable);
			report.send();
			Assert.True(TestApp.run(() => report.m_after.activeSelf && EVRONIABugReport.g_description == ""), "the report was not sent");
			Assert.IsType<LGSCommunication>(TestApp.scene());
		}
		finally { TestApp.close(); }
	}

	// The exit modal: No keeps the session, Yes ends it and the sign-in menu comes back.
	[Fact]
	public void ExitModalNoStaysYesReturnsToSignIn()
	{
		TestApp.open();
		try
		{
			TestApp.logon();
			TestApp.scene().onHardBackButtonPress();
			Assert.True(modals().isModal(typeof(EVRONIAModalExit)));
			((EVRONIAModalExit)modals().modalGet(typeof(EVRONIAModalExit))).onNoPress();
			Assert.True(TestApp.run(() => !modals().isModal(typeof(EVRONIAModalExit))));
			Assert.True(TestApp.session().isValid());

			TestApp.scene().onHardBackButtonPress();
			((EVRONIAModalExit)modals().modalGet(typeof(EVRONIAModalExit))).onYesPress();
			Assert.True(TestApp.run(() => TestApp.scene() is LGSEnter && !TestApp.session().isLogon()), "the sign-in menu did not come back");
		}
		finally { TestApp.close(); }
	}

	// Log out: the lobby's back button ends the session and returns to LGSEnter.
	[Fact]
	public void LogOutReturnsToLGSEnter()
	{
		TestApp.open();
		try
		{
			TestApp.logon();
			TestApp.scene().backButtonPress();
			Assert.True(TestApp.run(() => TestApp.scene() is LGSEnter && !TestApp.session().isLogon()), "log out did not return to LGSEnter");
		}
		finally { TestApp.close(); }
	}

	// The lobby toolbar's status button opens LGSBalanceStatus, whose top-up opens the bank and leaves the notice behind.
	[Fact]
	public void ToolbarStatusOpensBalanceStatusThenBank()
	{
		TestApp.open();
		try
		{
			TestApp.logon();
			EVRONIAToolBarLobby toolbar = (EVRONIAToolBarLobby)((EVRONIALayoutNavbarToolbar)TestApp.scene().m_layout).toolBar;
			Assert.True(TestApp.run(() => TestApp.navigator().noAnimPlaying));
			toolbar.onStatusButtonPress();
			Assert.True(TestApp.run(() => TestApp.scene() is LGSBalanceStatus && TestApp.navigator().noAnimPlaying), "LGSBalanceStatus did not open");
			((LGSBalanceStatus)TestApp.scene()).onTopUpButtonPress();
			Assert.True(TestApp.run(() => TestApp.scene() is LGSBank && TestApp.navigator().noAnimPlaying), "the bank did not open");
			TestApp.scene().backButtonPress();
			Assert.True(TestApp.run(() => TestApp.scene() is LGSLobby), "back from the bank did not skip the notice");
		}
		finally { TestApp.close(); }
	}

	// The user search's gender picker: a wheel index out of range is ignored, a picked item sets the label; close hides it.
	[Fact]
	public void UserFindGenderPickerSetsTheLabel()
	{
		TestApp.open();
		try
		{
			TestApp.logon();
			TestApp.navigator().gotoScene("LGSUserFind");
			Assert.True(TestApp.run(() => TestApp.scene() is LGSUserFind && find<EVRONIAUserFind>() != null));
			find<EVRONIAUserFind>().onGenderTouch();
			Assert.True(TestApp.run(() => modals().isModal(typeof(EVRONIASinglePicker))), "the picker did not open");
			EVRONIASinglePicker picker = (EVRONIASinglePicker)modals().modalGet(typeof(EVRONIASinglePicker));
			UnityEngine.UI.Text label = TestApp.scene().GetComponentsInChildren<UnityEngine.UI.Text>(true).First(t => t.name == "genderLabel");
			picker.onPickerItemChanged(9);
			Assert.NotEqual("Female", label.text);
			picker.onPickerItemChanged(2);
			Assert.Equal("Female", label.text);
			picker.onClosePress();
			Assert.True(TestApp.run(() => !modals().isModal(typeof(EVRONIASinglePicker))), "the picker did not close");
		}
		finally { TestApp.close(); }
	}

	// LGSFatal as the web lobby opens it (code 13001): its close returns to the lobby; a forced-logout key shows its panel.
	[Fact]
	public void FatalShowsTheErrorAndCloses()
	{
		TestApp.open();
		try
		{
			TestApp.logon();
			TestApp.navigator().gotoScene("LGSFatal", 13001L);
			Assert.True(TestApp.run(() => TestApp.scene() is LGSFatal && TestApp.navigator().noAnimPlaying));
			UnityEngine.UI.Text error = TestApp.scene().GetComponentsInChildren<UnityEngine.UI.Text>(true).First(t => t.name == "errorText");
			Assert.Equal(LGLocalizator.text("errors.error13001", "13001"), error.text);
			((LGSFatal)TestApp.scene()).onCloseTouch();
			Assert.True(TestApp.run(() => TestApp.scene() is LGSLobby && TestApp.navigator().noAnimPlaying), "closing LGSFatal did not return to the lobby");

			TestApp.navigator().gotoScene("LGSFatal", "errors.errorBan");
			Assert.True(TestApp.run(() => TestApp.scene() is LGSFatal));
			Assert.Contains(TestApp.scene().GetComponentsInChildren<Transform>(true), t => t.name == "Ban" && t.gameObject.activeSelf);
		}
		finally { TestApp.close(); }
	}
}
