using System;
using UnityEngine;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Config;
using SELSALIO.Models;
using SELSALIO.Modules.Prefab;
using SELSALIO.Modules.Session;

namespace SELSALIO.Modules.Navigator
{
    /// <summary>
    /// The application's navigator. Scenes are prefabs found by name in EVRONIAPrefabStorage. It
    /// opens the splash when it starts and follows the session: the lobby (or the table the
    /// session reports) when it opens, the sign-in menu when it closes, and a notice when it is
    /// lost or the user is banned, blocked, killed or timed out. The sign-in menu stays under
    /// those scenes, so closing a notice or logging out comes back to it.
    /// </summary>
    public class EVRONIANavigator : LGNavigatorBase
    {
        public const string sceneDefault = "LGSEnter";
        public const string sceneLobby = "LGSLobby";
        public const string sceneGame = "LGSGame";
        public const string sceneRoom = "LGSRoom";
        public const string sceneTableInfo = "LGSTableInfo";

        protected static readonly string[] s_noticeScenes = { "LGSError", "LGSBan", "LGSBlock", "LGSKill", "LGSTimeout", "LGSFatal" };

        public string m_version;
        public string m_versionShort;

        protected LGData m_data = null;         // lobby tree: a node per target
        protected LGData m_dataOther = null;    // sister apps from the locator
        protected bool m_sessionOpen = false;
        protected string m_location = null;     // the table the session reported, as "/handle/room/table"

        public EVRONIANavigator(RectTransform place) : base(place)
        {
        }

        //-----------------------------------------------------------------

        protected override bool onStart()
        {
            if (!base.onStart())
            {
                return false;
            }

            m_versionShort = LGApplication.app().version();
            m_version = m_versionShort + " " + LGApplication.app().platform();

            eventSign(LGSession.eventOpen, onSessionOpen);
            eventSign(LGSession.eventLocation, onSessionLocation);
            eventSign(LGSession.eventClose, onSessionClose);
            eventSign(LGSession.eventLost, onSessionLost);
            eventSign(LGSession.eventBan, onSessionBan);
            eventSign(LGSession.eventBlock, onSessionBlock);
            eventSign(LGSession.eventKill, onSessionKill);
            eventSign(LGSession.eventTimeout, onSessionTimeout);
            eventSign(eventNavigation, onNavigation);
            eventSign(eventNavbar, onNavbar);

            EVRONIAPrefabStorage storage = EVRONIAPrefabStorage.getInstance();
            EVRONIAObject appLoad = storage != null ? storage.sceneAppLoad : null;
            if (appLoad == null)
            {
                logErr("navigator start failed - no app load scene in the prefab storage");
                return false;
            }
            gotoSceneNoAnimInternal(appLoad, null);
            return true;
        }

        protected override void onStop()
        {
            eventUnsignAll();
            base.onStop();
        }

        //-----------------------------------------------------------------
        // scenes by name

        protected EVRONIAObject sceneByName(string name)
        {
            EVRONIAPrefabStorage storage = EVRONIAPrefabStorage.getInstance();
            EVRONIAObject prefab = null;
            if (storage != null && storage.m_scenes != null && name != null)
            {
                storage.m_scenes.TryGetValue(name.ToLower(), out prefab);
            }
            return prefab;
        }

        /// <summary>
        /// An unknown name logs and falls back to the storage's not-found scene.
        /// </summary>
        protected override EVRONIAObject SceneNomByName(string name, object context, int method)
        {
            EVRONIAObject prefab = sceneByName(name);
            if (prefab != null)
            {
                return prefab;
            }
            logErr("scene '" + name + "' not found", "red");
            return EVRONIAPrefabStorage.getInstance().sceneNotFound;
        }

        protected override LGWindowBase windowByName(string name, object context)
        {
            EVRONIAObject prefab = sceneByName(name);
            return prefab != null ? prefab.GetComponent<LGWindowBase>() : null;
        }

        public EVRONIALayout gotoScene(EVRONIAObject prefab, object context)
        {
            if (m_disableAnimations)
                return gotoSceneNoAnimInternal(prefab, context);

            return gotoSceneInternal(prefab, typeof(EVRONIAAnimFromRightToCenter), typeof(EVRONIAAnimNoAnim), AnimDuration, context);
        }

        public EVRONIALayout gotoDefaultScene()
        {
            if (sceneByName(sceneDefault) == null)
            {
                logErr("default scene '" + sceneDefault + "' not found", "red");
                return null;
            }
            return gotoScene(sceneDefault);
        }

        /// <summary>
        /// Replaces everything above the sign-in menu with the scene; over the menu itself, or with
        /// no menu yet, the scene is pushed.
        /// </summary>
        protected void gotoSceneOverDefault(string name, object context)
        {
            if (sceneCount() < 2 || m_layouts.Peek().name == sceneDefault)
            {
                gotoScene(name, context);
                return;
            }
            scenePopToAndPush(new string[] { sceneDefault }, name, context);
        }

        /// <summary>
        /// A location is "handle.room.table" (a user's) or "/handle/room/table" (the session's);
        /// a table location opens that table's info.
        /// </summary>
        public void passToLocation(string location)
        {
            string path = tablePath(location);
            if (path == null)
            {
                logWrn("pass to location '" + location + "' - not a table");
                return;
            }
            gotoScene(sceneTableInfo, path);
        }

        protected static string tablePath(string location)
        {
            if (location == null || location.Length < 1)
                return null;

            string path = location.StartsWith("/") ? location : "/" + location.Replace('.', '/');
            string[] parts = path.Split('/');
            if (parts.Length != 4 || parts[1].Length < 1 || LGCommon.stringToInt(parts[3]) < 1)
                return null;
            return path;
        }

        //-----------------------------------------------------------------
        // where the user is

        /// <summary>
        /// The handle of the game whose room or table is open, the nearest to the top; null in the
        /// lobby and the menus.
        /// </summary>
        public string isGameRoom()
        {
            foreach (EVRONIALayout layout in m_layouts)
            {
                if (layout.name != sceneGame && layout.name != sceneRoom)
                    continue;

                object context = layout.m_scene.context();
                string handle = null;
                if (context is VELDETOTable)
                    handle = (context as VELDETOTable).m_handle;
                else if (context is VELDETORoom)
                    handle = (context as VELDETORoom).m_handle;
                else if (context is string && ((string)context).Split('/').Length > 2)
                    handle = ((string)context).Split('/')[1];

                if (handle != null && handle.Length > 0)
                    return handle;
            }
            return null;
        }

        public bool isGame()
        {
            foreach (EVRONIALayout layout in m_layouts)
            {
                if (layout.name == sceneGame)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// The session's wait modal is wanted unless the top scene's layout shows its own wait.
        /// </summary>
        public static bool isWaitModal()
        {
            EVRONIANavigator navigator = g_navigator as EVRONIANavigator;
            if (navigator == null || navigator.sceneCount() < 1)
                return true;
            return !navigator.m_layouts.Peek().isWait();
        }

        //-----------------------------------------------------------------
        // data

        /// <summary>
        /// The lobby tree LGSLobby reads, built once for this target: the root ("house") and a room
        /// for each game in the game storage that the target supports; a tunnel game's room opens
        /// straight into a table.
        /// </summary>
        public LGData data()
        {
            if (m_data != null)
                return m_data;

            string target = LGApplication.app().targetName();
            m_data = new LGData("lobby");
            LGData spaces = m_data.nodeAdd(target);
            spaceAdd(spaces, "root", "root", "house");
            foreach (string handle in PeltaTiatorage.getInstance().m_games.Keys)
            {
                if (LGConfig.isGameSupportedByTarget(LGConfig.gameId(handle), target))
                    spaceAdd(spaces, "root." + handle, "/" + handle + "/1", LGConfig.isTunnelGame(handle) ? "tunnel_room" : "room");
            }
            return m_data;
        }

        protected static void spaceAdd(LGData spaces, string virt, string absl, string type)
        {
            LGData space = spaces.nodeAdd("space");
            space.attrAdd("virt", virt);
            space.attrAdd("absl", absl);
            space.attrAdd("type", type);
            space.attrAdd("test", "1");
        }

        public LGData dataOther()
        {
            return m_dataOther;
        }

        public void dataOtherSet(LGData data)
        {
            m_dataOther = data;
        }

        //-----------------------------------------------------------------
        // back button

        public void onHardBackButtonPress()
        {
            if (sceneCount() > 0 && canPressBack())
                LastSceneInStack().hardBackButtonPress();
        }

        public void onDoubleHardBackButtonPress()
        {
            LGApplication.app().modalmanager().modalShow(typeof(EVRONIAModalExit), null, true);
        }

        //-----------------------------------------------------------------
        // session: its events only set the pending scene, which the next update opens, once the
        // other modules have handled the same event.

        protected bool isNotice(string name)
        {
            return name != null && Array.IndexOf(s_noticeScenes, name) >= 0;
        }

        protected void pending(string name, object context)
        {
            logMsg("session - " + name);
            pendingScene = name;
            pendingContext = context;
        }

        protected override void onUpdate(long now)
        {
            base.onUpdate(now);
            if (pendingScene == null)
                return;

            string name = pendingScene;
            object context = pendingContext;
            pendingScene = null;
            pendingContext = null;
            if (name == sceneDefault)
            {
                scenePopTo(new string[] { sceneDefault });
                return;
            }
            gotoSceneOverDefault(name, context);
            if (name == sceneLobby && m_location != null)
                gotoScene(sceneGame, m_location);
            m_location = null;
        }

        protected void onSessionOpen(LGEvent e)
        {
            if (e.isError())
                return;
            m_sessionOpen = true;
            m_location = null;
            pending(sceneLobby, null);
        }

        /// <summary>
        /// The table the user sits at; it opens over the lobby.
        /// </summary>
        protected void onSessionLocation(LGEvent e)
        {
            m_location = tablePath(e.m_data as string);
        }

        protected void onSessionClose(LGEvent e)
        {
            if (!m_sessionOpen)
                return;
            m_sessionOpen = false;
            if (isNotice(pendingScene) || (sceneCount() > 0 && isNotice(m_layouts.Peek().name)))
                return;
            pending(sceneDefault, null);
        }

        protected void onSessionLost(LGEvent e)
        {
            pending("LGSError", e.m_error);
        }

        protected void onSessionBan(LGEvent e)
        {
            pending("LGSBan", null);
        }

        protected void onSessionBlock(LGEvent e)
        {
            pending("LGSBlock", null);
        }

        protected void onSessionKill(LGEvent e)
        {
            pending("LGSKill", null);
        }

        protected void onSessionTimeout(LGEvent e)
        {
            pending("LGSTimeout", e.m_error);
        }

        //-----------------------------------------------------------------
        // navbar and toolbar buttons

        /// <summary>
        /// Named buttons go to the top scene's handlers; any other name is a scene opened for the
        /// own user (profile, gifts, awards).
        /// </summary>
        protected void onNavigation(LGEvent e)
        {
            string target = e.m_data as string;
            if (target == null || sceneCount() < 1 || !noAnimPlaying)
                return;

            EVRONIASceneBase scene = LastSceneInStack();
            switch (target)
            {
                case "rotate": EVRONIARoot.current.onRotateTouch(); break;
                case "bank": scene.bankButtonPress(); break;
                case "info": scene.infoButtonPress(); break;
                case "rating": scene.topButtonPress(); break;
                case "contact": scene.messageButtonPress(); break;
                case "status": gotoScene("LGSBalanceStatus"); break;
                default:
                    if (sceneByName(target) != null)
                        gotoScene(target, VELDETOUser.lgMe());
                    else
                        logWrn("navigation '" + target + "' has no scene");
                    break;
            }
        }

        protected void onNavbar(LGEvent e)
        {
            if ((e.m_data as string) == "back" && sceneCount() > 0 && canPressBack())
                LastSceneInStack().backButtonPress();
        }
    }
}
