// The stand-in player loop and the event manager are process-wide: tests run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

static class TestSetup
{
	// Each test run keeps its local files in a data folder of its own, as the server stand-in it starts keeps
	// its users: the ids it numbers anew each run never meet an earlier run's files.
	[System.Runtime.CompilerServices.ModuleInitializer]
	internal static void init()
	{
		if (string.IsNullOrEmpty(System.Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH")))
			System.Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", System.IO.Directory.CreateTempSubdirectory("game-tests").FullName);
	}
}
