/*
 * Hosts a game window for the table named in the scene context and passes navigation, lifecycle
 * and connection events on to it. On create, a game the config does not implement leads to
 * LGSNotAvailable. An included game has its window prefab instantiated under this scene. Any other
 * game asks the server to return to the lobby and pops back to the lobby or quick scene. Every
 * relay checks gameWindow for null, because only the included-game path sets it.
 */
using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Config;
using SELSALIO.Common;
using SELSALIO.Modules.Navigator;
using SELSALIO.Common.Events;
using SELSALIO.Modules.Prefab;
using SELSALIO.Models;

public class LGSGame : EVRONIASceneBase
{
    //------------------------------------
    // BUTTONS
    //
    //------------------------------------
    protected override void onNavbarBackButtonPress()
    {
        // Back from the navbar steps within the game window rather than through the scene stack.
        if (gameWindow != null) gameWindow.prevwindow();
    }
    protected override void onNavbarBankButtonPress()
    {
        if (gameWindow != null) gameWindow.goToBank();
    }
    protected override void onNavbarMessageButtonPress()
    {
        if (gameWindow != null) gameWindow.goToMessages();
    }
    protected override void onNavbarProfileButtonPress()
    {
        if (gameWindow != null) gameWindow.goToProfile();
    }
    protected override void onNavbarTopButtonPress()
    {
        if (gameWindow != null) gameWindow.goToTop();
    }
    protected override void onNavbarInfoButtonPress()
    {
        if (gameWindow != null) gameWindow.openGameMenu();
    }

    /// <summary>
    /// The hardware back button is also left to the window alone; without a window it does nothing.
    /// </summary>
    public override void onHardBackButtonPress()
    {
        if (gameWindow != null) {gameWindow.onHardBackButtonPress();}
    }
    //------------------------------------
    // CREATE
    //
    //------------------------------------
    protected override void OnLGSceneCreate()
    {
        base.OnLGSceneCreate();

        // The context must be an VELDETOTable or a string used to build one. A null context throws
        // here.
        object context = m_context;
        if (context.GetType() == typeof (string)) context = new VELDETOTable((string)context);
        m_table = (VELDETOTable)context;

        if (!LGConfig.isImplementedGame(m_table.m_handle, null))
        {
            // Leaves this scene through sceneBack before opening LGSNotAvailable.
            m_navigator.sceneBack(false);
            m_navigator.gotoScene("LGSNotAvailable");
        }
        else
        {
            if (LGConfig.isIncludedGame(m_table.m_handle))
            {
                LGGameDescription gd = PeltaTiatorage.getGameDescription(m_table.m_handle);

                // SetParent with false keeps the prefab's local position, rotation and scale
                // relative to this scene instead of keeping its world placement.
                GameObject window = gd.GameWindow.instantiate();
                window.transform.SetParent(transform, false);
                // The prefab must carry an ILGVGameWindow component, or setScene throws a
                // NullReferenceException.
                gameWindow = window.GetComponent<ILGVGameWindow>();
                gameWindow.setScene(this);
                gameWindow.setGameView(gd.GameView);
                gameWindow.setConventionView(gd.GameConventionView);
                // The scene and both views are handed over before the window's own create hook
                // runs.
                gameWindow.OnSceneCreate();
            }
            else
            {
                // Asks the server to return to the lobby with room currency and type both set to
                // "all", then pops the stack back to LGSLobby or LGSQuick.
                LGData data = new LGData("data");
                data.nodeAdd("room");
                data.attrAdd("room.currency", "all");
                data.attrAdd("room.type", "all");                                 
                LGApplication.app().session().sendServer ("/lobby/lobby_return", data, null, null);

                string[] scenes = new string[]{"LGSLobby","LGSQuick"};
                m_navigator.scenePopTo(scenes);
            }
        }
    }
    protected override void OnLGSceneOpen()
    {
        base.OnLGSceneOpen();
    }

    protected override void OnLGSceneShowBegin()
    {
        base.OnLGSceneShowBegin();
        // Show-begin reaches the window after the base runs, while hide-begin and destroy reach it
        // before the base runs, so the window sees the scene still intact as it leaves.
        if (gameWindow != null) gameWindow.OnSceneShowBegin();
    }
    protected override void OnLGSceneHideBegin()
    {
        if (gameWindow != null) gameWindow.OnSceneHideBegin();
        base.OnLGSceneHideBegin();
    }
    protected override void OnLGSceneDestroy()
    {
        if (gameWindow != null) gameWindow.OnSceneDestroy();
        base.OnLGSceneDestroy();
    }


    /// <summary>
    /// These sleep, wake, disconnect and reconnect overrides never call the base, so here only the
    /// window reacts to them.
    /// </summary>
    protected override void onSleepTry()
    {
        if (gameWindow != null) gameWindow.onSleepTry();
    }
    protected override void onSleep()
    {
        if (gameWindow != null) gameWindow.onSleep();
    }
    protected override void onWakeTry()
    {
        if (gameWindow != null) gameWindow.onWakeTry();
    }
    protected override void onWake()
    {
        if (gameWindow != null) gameWindow.onWake();
    }
    protected override void onDisconnectTry()
    {
        if (gameWindow != null) gameWindow.onDisconnectTry();
    }
    protected override void onDisconnect()
    {
        if (gameWindow != null) gameWindow.onDisconnect();
    }
    protected override void onReconnectTry()
    {
        if (gameWindow != null) gameWindow.onReconnectTry();
    }
    protected override void onReconnect()
    {
        if (gameWindow != null) gameWindow.onReconnect();
    }

    //------------------------------------
    // UI
    //
    //------------------------------------
    protected ILGVGameWindow gameWindow;

    //------------------------------------
    // DATA
    //
    //------------------------------------
    public VELDETOTable m_table;
}
