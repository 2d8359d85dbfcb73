using System;
using System.Collections.Generic;
using System.IO;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Modules.Navigator;
using SELSALIO.Modules.Session;
using StandInServer;
using UnityStandIn;
using Xunit;

// The sign-in screens against the server stand-in, driven through their own handlers as their buttons call them.
// The application owns the LGEventManager singleton, so this shares the collection of the tests that build one.
[Collection("LGEventManager")]
public class SignInTests
{
	class Receiver : LGObject
	{
		public List<(string name, long error)> m_events = new List<(string, long)>();

		public Receiver(params string[] names)
		{
			foreach (string n in names)
				eventSign(n, e => m_events.Add((e.m_name, e.m_error)));
		}

		public int count(string name) { return m_events.FindAll(e => e.name == name).Count; }

		public long? last(string name)
		{
			int i = m_events.FindLastIndex(e => e.name == name);
			return i < 0 ? null : m_events[i].error;
		}
	}

	// The sign-in menu once its last-account query is answered; when that query offers this device's account,
	// "leave and use another account" goes back to the menu.
	static LGSEnter menu()
	{
		Assert.True(TestApp.run(() => (TestApp.scene() is LGSEnter e && !e.m_layout.isWait()) || TestApp.scene() is LGSLogonLast), "the sign-in menu did not open");
		if (TestApp.scene() is LGSLogonLast last)
			last.onLeaveButtonPress();
		Assert.True(TestApp.run(() => TestApp.scene() is LGSEnter e && !e.m_layout.isWait()), "the sign-in menu did not come back");
		return (LGSEnter)TestApp.scene();
	}

	// Presses a button's handler and waits for the screen it opens.
	static T screen<T>(Action press) where T : EVRONIASceneBase
	{
		press();
		Assert.True(TestApp.run(() => TestApp.scene() is T), typeof(T).Name + " did not open");
		return (T)TestApp.scene();
	}

	// A registered account, signed out again: the session's shutdown leads back to the sign-in menu.
	static string signedOut()
	{
		string login = TestApp.logon();
		Assert.True(TestApp.session().shutdown());
		Assert.True(TestApp.run(() => !TestApp.session().isLogon()), "the session did not shut down");
		return login;
	}

	static void lobby(string why)
	{
		Assert.True(TestApp.run(() => TestApp.session().isValid() && TestApp.scene() is LGSLobby), why);
	}

	// A wrong password gets the stand-in's error answer, told to the listeners as the client's own code, and the
	// screen stays; the right one opens the lobby.
	[Fact]
	public void LogonFromLGSLogonOpensTheLobby()
	{
		TestApp.open();
		try
		{
			string login = signedOut();
			LGSLogon s = screen<LGSLogon>(menu().onLoginButtonPress);
			Receiver r = new Receiver(LGSession.eventLogon);
			s.login.text = login;
			s.password.text = "wrong";
			s.onLogonButtonPress();
			Assert.True(TestApp.run(() => r.last(LGSession.eventLogon) != null && !TestApp.session().isOpen()), "no logon answer");
			Assert.NotEqual(0L, r.last(LGSession.eventLogon));
			Assert.Equal(LGError.errorSessionLoginPassword, r.last(LGSession.eventLogon));
			Assert.IsType<LGSLogon>(TestApp.scene());

			s.password.text = "secret";
			s.onLogonButtonPress();
			lobby("logon from LGSLogon did not open the lobby");
			Assert.Equal(login, TestApp.app().lastLogin());
		}
		finally { TestApp.close(); }
	}

	// A login of 3 characters or an empty password the screen's own check refuses: no logon query goes out,
	// while the next press with both filled is taken at once.
	[Fact]
	public void LGSLogonRefusesShortLoginOrEmptyPassword()
	{
		TestApp.open();
		try
		{
			LGSLogon s = screen<LGSLogon>(menu().onLoginButtonPress);
			Receiver r = new Receiver(LGSession.eventLogonTry);
			s.login.text = "abc";
			s.password.text = "secret";
			s.onLogonButtonPress();
			s.login.text = "player@example.org";
			s.password.text = "";
			s.onLogonButtonPress();
			TestApp.run(() => false, 2);
			Assert.Equal(0, r.count(LGSession.eventLogonTry));

			s.password.text = "secret";
			s.onLogonButtonPress();
			Assert.True(TestApp.run(() => r.count(LGSession.eventLogonTry) > 0), "the filled screen's logon was not sent");
		}
		finally { TestApp.close(); }
	}

	[Fact]
	public void RegisterFromLGSRegisterOpensTheLobby()
	{
		TestApp.open();
		try
		{
			LGSRegister s = screen<LGSRegister>(menu().onRegisterButtonPress);
			s.Login.text = "new" + Guid.NewGuid().ToString("N").Substring(0, 10) + "@example.org";
			s.Password.text = "secret";
			s.onRegisterButtonPress();
			lobby("register did not open the lobby");
			Assert.Equal(World.startBalance, TestApp.session().balance());
		}
		finally { TestApp.close(); }
	}

	[Fact]
	public void RemindFromLGSRemindIsAnswered()
	{
		TestApp.open();
		try
		{
			string login = signedOut();
			LGSRemind s = screen<LGSRemind>(screen<LGSLogon>(menu().onLoginButtonPress).onRemindButtonPress);
			Receiver r = new Receiver(LGSession.eventRemind);
			s.emailText.text = login;
			s.onRemindPress();
			Assert.True(TestApp.run(() => r.last(LGSession.eventRemind) != null), "no remind answer");
			Assert.Equal(0L, r.last(LGSession.eventRemind));
			Assert.Equal(s.localizable("enter.RemindResult", "Your password was sent to e-mail"), s.resultText.text);
		}
		finally { TestApp.close(); }
	}

	// The sign-in menu jumps to the stored account; its logon button signs in with it.
	[Fact]
	public void LogonLastWithTheStoredAccount()
	{
		TestApp.open();
		try
		{
			string login = signedOut();
			screen<LGSLogonLast>(menu().onLastButtonPress).onLogonButtonPress();
			lobby("the last account did not open the lobby");
			Assert.Equal(login, TestApp.app().lastLogin());
		}
		finally { TestApp.close(); }
	}

	// Quick play signs in by the device code alone.
	[Fact]
	public void LogonQuickByDeviceCode()
	{
		TestApp.open();
		try
		{
			LGSLogonQuick s = screen<LGSLogonQuick>(menu().onQuickButtonPress);
			s.onLogonButtonPress();
			lobby("quick logon did not open the lobby");
			Assert.False(TestApp.session().isGuest());
		}
		finally { TestApp.close(); }
	}

	// After logon: the stand-in's ping is answered with a pong, a purchase's balance_update reaches
	// balance(), and a pause and resume of the app sleeps and wakes the session (/session/user/wake).
	[Fact]
	public void SessionPingBalanceAndWake()
	{
		TestApp.open();
		int period = GameServer.s_pingSeconds;
		TextWriter stdout = Console.Out;
		try
		{
			TestApp.logon();
			LGSession session = TestApp.session();
			// the session logs the pong's answer: "ping latency=N ms"
			StringWriter log = new StringWriter();
			Console.SetOut(log);
			GameServer.s_pingSeconds = 1;
			Assert.True(TestApp.run(() => log.ToString().Contains("ping latency="), 10), "no pong to the ping");
			GameServer.s_pingSeconds = period;
			Console.SetOut(stdout);

			// a gift to oneself, as LGContact sends it, costs 1000 points
			LGData cmd = LGData.lgData("data");
			cmd.nodeAdd("gift");
			cmd.attrAddInt("gift.gift", 1);
			cmd.attrAddInt("gift.period", 86400);
			cmd.attrAddInt("gift.user_from", session.id());
			cmd.attrAddInt("gift.user_to", session.id());
			cmd.attrAddStr("gift.info", "");
			Receiver r = new Receiver(LGSession.eventBalance, LGSession.eventSleep, LGSession.eventWake);
			Assert.True(session.sendProxy("/gift/buy", cmd, r, e => { }, true));
			Assert.True(TestApp.run(() => r.last(LGSession.eventBalance) != null), "no balance update");
			Assert.Equal(World.startBalance - 1000, session.balance());

			StandInPlayer.Pause(true);
			Assert.True(TestApp.run(() => r.last(LGSession.eventSleep) != null), "the session did not sleep");
			StandInPlayer.Pause(false);
			Assert.True(TestApp.run(() => r.last(LGSession.eventWake) != null), "the session did not wake");
			Assert.Equal(0L, r.last(LGSession.eventWake));
			Assert.True(session.isValid());
		}
		finally
		{
			GameServer.s_pingSeconds = period;
			Console.SetOut(stdout);
			TestApp.close();
		}
	}
}
