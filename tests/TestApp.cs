using System;
using System.IO;
using System.Linq;
using Microsoft.AspNetCore.Builder;
using SELSALIO.Common;
using SELSALIO.Game.Common.Convention;
using SELSALIO.Modules.Navigator;
using SELSALIO.Modules.Session;
using StandInServer;
using UnityEngine;
using UnityEngine.UI;
using UnityStandIn;
using Xunit;

// The program as player/ starts it, pointed at the server stand-in through app.global.config:
// the steps every job test begins with.
public static class TestApp
{
	static WebApplication s_server;

	public static bool run(Func<bool> until, double seconds = 30) { return StandInPlayer.Run(seconds, until); }

	public static LGApplication app() { return LGApplication.app(); }

	public static EVRONIANavigator navigator() { return LGApplication.app().navigator(); }

	public static LGSession session() { return LGApplication.app().session(); }

	public static EVRONIASceneBase scene() { return navigator().LastSceneInStack(); }

	// Starts the server stand-in once for the test run and opens the target's application.
	public static void open(string target = "durak")
	{
		if (s_server == null)
			s_server = GameServer.start();
		File.WriteAllText(Path.Combine(Application.persistentDataPath, "app.global.config"), GameServer.globalConfig(s_server));
		StandInPlayer.Reset();
		PlayerScene.build(target);
		Assert.True(run(() => app() != null && app().isOpen()), "the application did not open");
		app().lastClear();
	}

	// Registers a new user, as LGSRegister does, and waits for the navigator to open the lobby.
	public static string logon()
	{
		string login = "user" + Guid.NewGuid().ToString("N").Substring(0, 10) + "@example.org";
		Assert.True(run(() => session().registrationGalvira(login, "secret", null)), "register was not taken");
		Assert.True(run(() => session().isValid() && scene() is LGSLobby), "the lobby did not open after logon");
		return login;
	}

	// The program opens the room of that handle from its lobby tile (once ready, if given, holds for the room) and creates a
	// table there with the convention form, set by choose first; each caller looks for its own seat.
	public static void createFromTile(string handle, Action<EVRONIAGameConvention> choose = null, Func<LGSRoomQuick, bool> ready = null)
	{
		EVRONIACategoryCollectionRoomCell tile = null;
		Assert.True(run(() => (tile = scene().GetComponentsInChildren<EVRONIACategoryCollectionRoomCell>().FirstOrDefault(c => c.m_room.m_handle == handle)) != null), "no lobby tile");
		tile.onButtonPress();
		LGSRoomQuick room = null;
		Assert.True(run(() => (room = scene() as LGSRoomQuick) != null && room.m_room?.m_handle == handle && ready?.Invoke(room) != false), "the tile did not open the room");
		room.onCreateTouch();
		Button create = null;
		Assert.True(run(() => (create = scene().GetComponentsInChildren<Button>(true).FirstOrDefault(b => b.name == "m_createButton")) != null), "no convention form");
		run(() => false, 0.5);   // the form wires its button when it starts
		choose?.Invoke(scene().GetComponentInChildren<EVRONIAGameConvention>(true));
		create.onClick.Invoke();
	}

	// A field of a view, as its prefab holds it (most are protected or private).
	public static T get<T>(object o, string field)
	{
		for (Type t = o.GetType(); t != null; t = t.BaseType)
		{
			System.Reflection.FieldInfo f = t.GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public
				| System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly);
			if (f != null)
				return (T)f.GetValue(o);
		}
		throw new MissingFieldException(o.GetType().Name, field);
	}

	public static void close()
	{
		if (EVRONIARoot.current != null)
			EVRONIARoot.current.onDestroyTouch();
	}
}
