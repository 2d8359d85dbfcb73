/*
 * Checks that the configuration tables agree with one another and with the application's assembly.
 * Each build target must resolve to a constructible LGApplication subclass and carry a project id
 * and name, and every game id that has a handle must round-trip through gameId and be supported by
 * some target.
 */
using System;
using SELSALIO.Common;
using SELSALIO.Config;
using Xunit;

public class LGConfigTests
{
	static readonly string[] s_targets = { "bura", "club", "debertz", "devatka", "domino", "durak", "joker", "nardi", "poker",
		"pool", "pref", "pyramid", "shahmati", "shashki", "slots", "snooker", "test", "tysacha", "yahtzee" };

	[Fact]
	public void EveryTargetNamesAnApplicationAndGamesRoundTrip()
	{
		// resolved the way LGApplication.appCreate does, without creating the application
		string assembly = typeof(LGApplication).Assembly.FullName;
		foreach (string target in s_targets)
		{
			// The assembly's full name is appended so Type.GetType can resolve a class that lives
			// outside the test assembly; the type must also have a public parameterless
			// constructor.
			Type type = Type.GetType(LGConfig.application(target) + ", " + assembly);
			Assert.True(type != null && typeof(LGApplication).IsAssignableFrom(type) && type.GetConstructor(Type.EmptyTypes) != null, target);
			Assert.NotEqual("", LGConfig.projectIdByTarget(target));
			Assert.NotEqual("", LGConfig.projectNameByTarget(target));
		}
		Assert.Null(LGConfig.application("unknown"));

		// ids the game code tests by number
		Assert.Equal(7, LGConfig.gameId("nardid"));
		Assert.Equal(6, LGConfig.gameId("nardik"));
		Assert.Equal(39, LGConfig.gameId("ugolki"));
		Assert.Equal(0, LGConfig.gameId("top_100"));

		int games = 0;
		// Ids without a handle are skipped, so the count covers only the games the configuration
		// defines; 1000 is only the search bound.
		for (int id = 1; id < 1000; id++)
		{
			string handle = LGConfig.handle(id);
			if (handle == null) continue;
			games++;
			Assert.Equal(id, LGConfig.gameId(handle));
			Assert.True(LGConfig.isGameSupportedByTarget(id, LGConfig.targetBySupportedGame(id)), handle);
			Assert.True(LGConfig.isImplementedGame(handle, "club"), handle);
		}
		Assert.True(games > 30);
	}
}
