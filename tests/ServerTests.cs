using System;
using System.Collections.Generic;
using System.IO;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Modules.Session;
using StandInServer;
using UnityEngine;
using UnityStandIn;
using Xunit;

// The application owns the LGEventManager singleton, so this shares the collection of the tests that build one.
[Collection("LGEventManager")]
public class ServerTests
{
	class Receiver : LGObject
	{
		public List<(string name, long error)> m_events = new List<(string, long)>();

		public void onEvent(LGEvent e) { m_events.Add((e.m_name, e.m_error)); }

		public long? last(string name)
		{
			int i = m_events.FindLastIndex(e => e.name == name);
			return i < 0 ? null : m_events[i].error;
		}
	}

	// The stand-in on a free loopback port, named in app.global.config; the sign-in screens' session calls
	// against it: LGSRegister, LGSRemind, LGSLogon with a wrong password (the error path) and the right one.
	[Fact]
	public void RegisterRemindAndLogonThroughTheStandIn()
	{
		var server = GameServer.start();
		string config = Path.Combine(Application.persistentDataPath, "app.global.config");
		File.WriteAllText(config, GameServer.globalConfig(server));
		StandInPlayer.Reset();
		PlayerScene.build("durak");
		try
		{
			Assert.True(StandInPlayer.Run(30, () => LGApplication.app() != null && LGApplication.app().isOpen()), "the application did not open");
			LGSession session = LGApplication.app().session();
			Receiver r = new Receiver();
			r.eventSign(LGSession.eventRemind, r.onEvent);
			r.eventSign(LGSession.eventLogon, r.onEvent);
			string login = "tester" + Environment.TickCount64 + "@example.org";

			// the sign-in menu's last-account query runs first; a call is taken once the session is idle
			Assert.True(StandInPlayer.Run(30, () => session.registrationGalvira(login, "secret", null)));
			Assert.True(StandInPlayer.Run(40, () => session.isValid()), "register did not open the session");
			Assert.Equal(World.startBalance, session.balance());
			Assert.True(session.shutdown());
			Assert.True(StandInPlayer.Run(20, () => !session.isLogon()));

			Assert.True(StandInPlayer.Run(30, () => session.remind(login)));
			Assert.True(StandInPlayer.Run(20, () => r.last(LGSession.eventRemind) != null), "no remind answer");
			Assert.Equal(0L, r.last(LGSession.eventRemind));

			Assert.True(StandInPlayer.Run(30, () => session.logonGalvira(login, "wrong")));
			Assert.True(StandInPlayer.Run(40, () => r.last(LGSession.eventLogon) != null), "no logon answer");
			Assert.NotEqual(0L, r.last(LGSession.eventLogon));
			Assert.False(session.isLogon());

			Assert.True(StandInPlayer.Run(30, () => session.logonGalvira(login, "secret")));
			Assert.True(StandInPlayer.Run(40, () => session.isValid()), "logon did not open the session");
			Assert.Equal(0L, r.last(LGSession.eventLogon));
			Assert.Equal(World.startBalance, session.balance());
		}
		finally
		{
			if (EVRONIARoot.current != null)
				EVRONIARoot.current.onDestroyTouch();
			File.Delete(config);
			server.StopAsync().Wait();
		}
	}
}
