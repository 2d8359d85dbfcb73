using SELSALIO.Common;
using UnityStandIn;
using Xunit;

// The application owns the LGEventManager singleton, so this shares the collection of the tests that build one.
[Collection("LGEventManager")]
public class StartTests
{
	// Starts durak as player/ does, on a device with no stored account, and waits for the
	// sign-in menu to replace the splash.
	[Fact]
	public void StartOpensSignInMenu()
	{
		StandInPlayer.Reset();
		PlayerScene.build("durak");
		try
		{
			Assert.True(StandInPlayer.Run(30, () => LGApplication.app() != null && LGApplication.app().isOpen()), "the application did not open");
			LGApplication.app().lastClear();

			bool shown = StandInPlayer.Run(30, () => LGApplication.app().navigator().sceneCount() > 1
				&& LGApplication.app().navigator().LastSceneInStack() is LGSEnter);
			Assert.True(shown, "LGSEnter did not become the current scene");
		}
		finally
		{
			if (EVRONIARoot.current != null)
				EVRONIARoot.current.onDestroyTouch();
		}
	}
}
