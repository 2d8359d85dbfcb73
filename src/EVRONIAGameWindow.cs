/*
 * Runs a game table screen. onStart builds the status, tool and nav bars for three panels:
 * loading, convention and game. OnSceneShowBegin reads the table from the scene context and either
 * creates the game at once or asks the server to create, quick-play or join a table. Server
 * replies come back through the on* callbacks, which store the table id and pass the table to the
 * game adapter. Menu buttons let the loaded game view open its own menu first and otherwise switch
 * scene. m_isLeave lets a leave or lobby-return message go out at most once until the scene is
 * created or shown again.
 */
using UnityEngine;
using UnityEngine.UI;

public class EVRONIAGameWindow : EVRONIAObject, ILGVGameWindow
{
    /// <summary>
    /// Set once a leave, a lobby return or a table drop has been handled. While true,
    /// sendLobbyReturn and sendTableLeave send nothing.
    /// </summary>
    bool m_isLeave;
    /// <summary>
    /// Made from the table handle in OnSceneShowBegin when absent, and replaced in onBetterTable.
    /// While it is null, the server reply callbacks return early.
    /// </summary>
    SELSALIO.Game.ILGAdapter m_adapter;
    /// <summary>
    /// Static, so every instance shares it. Each OnSceneShowBegin reassigns it, and server replies
    /// overwrite its m_id.
    /// </summary>
    public static SELSALIO.Models.VELDETOTable table;

    /// <summary>
    /// Its child Text gets the loading caption in onStart.
    /// </summary>
    [SerializeField]
    protected GameObject m_backload;
    [SerializeField]
    protected Image m_frontload;

    /// <summary>
    /// Hidden at the end of onStart and shown again by LoadGameConvention.
    /// </summary>
    [SerializeField]
    protected GameObject m_convention;
    [SerializeField]
    protected GameObject m_game;

    /// <summary>
    /// Parents for the instantiated convention and game view.
    /// </summary>
    [SerializeField]
    protected RectTransform m_conventionPlace;
    [SerializeField]
    protected RectTransform m_gamePlace;

    /// <summary>
    /// Each panel pairs an anchor with a bar type. onStart builds a bar only when both are set, and
    /// uses the Alt nav type in place of the normal one on cutout screens.
    /// </summary>
    [SerializeField]
    protected RectTransform m_statusbarPlaceConvention;
    [SerializeField]
    protected RectTransform m_toolbarPlaceConvention;
    [SerializeField]
    protected RectTransform m_navbarPlaceConvention;

    /// <summary>
    /// These fields hold the bars built in onStart. Each stays null when its anchor or type was not
    /// assigned.
    /// </summary>
    [HideInInspector]
    public EVRONIAStatusBar m_statusBarConvention;
    public EVRONIAObject    m_statusbarTypeConvention;
    [HideInInspector]
    public EVRONIAToolBarBase m_toolBarConvention;
    public EVRONIAObject    m_toolbarTypeConvention;
    [HideInInspector]
    public EVRONIANavBarBase m_navBarConvention;
    public EVRONIAObject    m_navbarTypeConvention;
    public EVRONIAObject    m_navbarTypeConventionAlt;

    [SerializeField]
    protected RectTransform m_statusbarPlaceBackLoad;
    [SerializeField]
    protected RectTransform m_toolbarPlaceBackLoad;
    [SerializeField]
    protected RectTransform m_navbarPlaceBackLoad;

    [HideInInspector]
    public EVRONIAStatusBar m_statusBarBackLoad;
    public EVRONIAObject    m_statusbarTypeBackLoad;
    [HideInInspector]
    public EVRONIAToolBarBase m_toolBarBackLoad;
    public EVRONIAObject    m_toolbarTypeBackLoad;
    [HideInInspector]
    public EVRONIANavBarBase m_navBarBackLoad;
    public EVRONIAObject    m_navbarTypeBackLoad;
    public EVRONIAObject    m_navbarTypeBackLoadAlt;

    [SerializeField]
    protected RectTransform m_statusbarPlaceGame;
    public RectTransform m_navbarPlaceGame;
    [SerializeField]
    protected RectTransform m_toolbarPlaceGame;
    [HideInInspector]
    public EVRONIAStatusBar m_statusBarGame;
    public EVRONIAObject    m_statusbarTypeGame;
    [HideInInspector]
    public EVRONIAToolBarBase m_toolBarGame;
    public EVRONIAObject    m_toolbarTypeGame;
    [HideInInspector]
    public EVRONIANavBarBase m_navBarGame;
    public EVRONIAObject    m_navbarTypeGame;
    public EVRONIAObject    m_navbarTypeGameAlt;

    /// <summary>
    /// setGameView and setConventionView can replace these prefabs, which affects only later Load
    /// calls.
    /// </summary>
    [SerializeField]
        protected EVRONIAObject   m_gameConventionPrefab;
    [SerializeField]
        protected EVRONIAObject   m_gameViewPrefab;

    /// <summary>
    /// Null until LoadGameView and again after destroyGameView. While it is null, the goTo methods
    /// fall back to scene changes, but openGameMenu calls it directly.
    /// </summary>
    protected ILGVGame   m_gameView;
    protected GameObject m_gameViewGO;

    /// <summary>
    /// Scene name that goToProfile opens when the game view does not handle the profile menu.
    /// </summary>
    public string m_screenProfile;

    /// <summary>
    /// Set through setScene. Navigation and the scene callbacks dereference it, so it must be set
    /// before they run.
    /// </summary>
    [HideInInspector]
    public LGSGame m_scene;

    public void setScene(LGSGame s)
    {
        m_scene = s;
    }

    public void setGameView(EVRONIAObject game)
    {
        m_gameViewPrefab = game;
    }

    public void setConventionView(EVRONIAObject conv)
    {
        m_gameConventionPrefab = conv;
    }

    /// <summary>
    /// Builds bars in this order: loading, convention, game. The caption is set last, so it reaches
    /// every nav bar that was built.
    /// </summary>
    protected override void onStart()
    {
        base.onStart();
        if (m_statusbarPlaceBackLoad != null && m_statusbarTypeBackLoad != null)
            m_statusBarBackLoad = m_statusbarTypeBackLoad.instantiate<EVRONIAStatusBar>(m_statusbarPlaceBackLoad);
        if (m_toolbarPlaceBackLoad != null && m_toolbarTypeBackLoad != null)
            m_toolBarBackLoad = m_toolbarTypeBackLoad.instantiate<EVRONIAToolBarBase>(m_toolbarPlaceBackLoad);
        if (m_navbarPlaceBackLoad != null && m_navbarTypeBackLoad != null)
        {
            // The Alt type is used only when either cutout is more than 10 and an Alt type is
            // assigned. Otherwise the normal type is used. Example: horizontal 0 and vertical 30
            // picks Alt if it is set.
            if ((SELSALIO.Common.EVRONIARoot.current.horizontalCutout > 10.0f || SELSALIO.Common.EVRONIARoot.current.verticalCutout > 10.0f) && m_navbarTypeBackLoadAlt != null)
                m_navBarBackLoad = m_navbarTypeBackLoadAlt.instantiate<EVRONIANavBarBase>(m_navbarPlaceBackLoad);
            else
                m_navBarBackLoad = m_navbarTypeBackLoad.instantiate<EVRONIANavBarBase>(m_navbarPlaceBackLoad);
        }
        if (m_backload != null)
        {
            Text label = m_backload.GetComponentInChildren<Text>();
            if (label != null)
            {
                label.text = localizable("game.game_loading");
            }
        }

        if (m_statusbarPlaceConvention != null && m_statusbarTypeConvention != null)
            m_statusBarConvention = m_statusbarTypeConvention.instantiate<EVRONIAStatusBar>(m_statusbarPlaceConvention);
        if (m_toolbarPlaceConvention != null && m_toolbarTypeConvention != null)
            m_toolBarConvention = m_toolbarTypeConvention.instantiate<EVRONIAToolBarBase>(m_toolbarPlaceConvention);
        if (m_navbarPlaceConvention != null && m_navbarTypeConvention != null)
        {
            if ((SELSALIO.Common.EVRONIARoot.current.horizontalCutout > 10.0f || SELSALIO.Common.EVRONIARoot.current.verticalCutout > 10.0f) && m_navbarTypeConventionAlt != null)
                m_navBarConvention = m_navbarTypeConventionAlt.instantiate<EVRONIANavBarBase>(m_navbarPlaceConvention);
            else
                m_navBarConvention = m_navbarTypeConvention.instantiate<EVRONIANavBarBase>(m_navbarPlaceConvention);
        }

        if (m_statusbarPlaceGame != null && m_statusbarTypeGame != null)
            m_statusBarGame = m_statusbarTypeGame.instantiate<EVRONIAStatusBar>(m_statusbarPlaceGame);
        if (m_navbarPlaceGame != null && m_navbarTypeGame != null)
        {
            if ((SELSALIO.Common.EVRONIARoot.current.horizontalCutout > 10.0f || SELSALIO.Common.EVRONIARoot.current.verticalCutout > 10.0f) && m_navbarTypeGameAlt != null)
                m_navBarGame = m_navbarTypeGameAlt.instantiate<EVRONIANavBarBase>(m_navbarPlaceGame);
            else
                m_navBarGame = m_navbarTypeGame.instantiate<EVRONIANavBarBase>(m_navbarPlaceGame);
        }
        if (m_toolbarPlaceGame != null && m_toolbarTypeGame != null)
            m_toolBarGame = m_toolbarTypeGame.instantiate<EVRONIAToolBarBase>(m_toolbarPlaceGame);

        // Hiding the convention panel also refreshes the cash shown on its lobby nav bar.
        SetActiveConvention(false);

        setNavBarCaption(localizable("game.game_loading"));
    }

    /// <summary>
    /// Parents the new instance with worldPositionStays false, so it takes m_gamePlace's layout.
    /// The GameObject is kept so destroyGameView can remove it.
    /// </summary>
    public ILGVGame LoadGameView()
    {
        m_gameViewGO = m_gameViewPrefab.instantiate();
        m_gameViewGO.transform.SetParent(m_gamePlace, false);
        m_gameView = m_gameViewGO.GetComponent<ILGVGame>();
        return m_gameView;
    }

    /// <summary>
    /// Clears both references, so later menu requests go to scenes instead of the destroyed view.
    /// </summary>
    public void destroyGameView()
    {
        Destroy(m_gameViewGO);
        m_gameView = null;
        m_gameViewGO = null;
    }

    /// <summary>
    /// Shows the panel before trying to build it, so it stays visible even when building fails.
    /// Each call makes a new instance. A missing anchor or prefab logs an error and returns null.
    /// </summary>
    public ILGVGameConvention LoadGameConvention()
    {
        SetActiveConvention(true);

        if (m_conventionPlace != null && m_gameConventionPrefab != null)
        {
            GameObject conv = m_gameConventionPrefab.instantiate();
            conv.transform.SetParent(m_conventionPlace, false);
            return conv.GetComponent<ILGVGameConvention>();
        }

        Debug.LogError("Convention not Loaded");
        return null;
    }

    public void goBack()
    {
        prevwindow();
    }

    /// <summary>
    /// Like goToMessages, goToTop and goToProfile, this lets the game view open the menu in place
    /// when it says it can, and otherwise navigates to the matching scene.
    /// </summary>
    public void goToBank()
    {
        if (m_gameView!=null && m_gameView.canOpenBankMenu())
            m_gameView.openBankMenu();
        else
            m_scene.m_navigator.gotoScene("LGSBank");
    }

    public void goToMessages()
    {
        if (m_gameView!=null && m_gameView.canOpenChatMenu())
        {
            m_gameView.openChatMenu();
        }
        else
            m_scene.m_navigator.gotoScene("LGSCommunication");
    }
  
    public void goToTop()
    {
        if (m_gameView!=null && m_gameView.canOpenTopMenu())
            m_gameView.openTopMenu();
        else
            m_scene.m_navigator.gotoScene("LGSTop");
    }

    /// <summary>
    /// On a pad, shows a news modal whose help text key comes from the game target of the static
    /// table, so table must already be set. Other devices open the help topic scene.
    /// </summary>
    public void goToInfo()
    {
        if (SELSALIO.Common.LGApplication.app().isPad())
        {
            EVRONIAModalNews modalNews = SELSALIO.Common.LGApplication.app().modalmanager().modalShow(typeof(EVRONIAModalNews), null, true) as EVRONIAModalNews;
            string title = localizable("help.titleGame", "Help");
            string info = localizable("help.text_" + SELSALIO.Config.LGConfig.targetBySupportedGame(SELSALIO.Config.LGConfig.gameId(table.m_handle)), "");
            string close = localizable("lobby.modalExternalNo", "Close");
            modalNews.setLabes(title, info, close);
        }
        else
        {
            m_scene.m_navigator.gotoScene("LGSHelpTopic");
        }
    }

    public void goToProfile()
    {
        if (m_gameView!=null && m_gameView.canOpenProfileMenu())
            m_gameView.openProfileMenu();
        else
            m_scene.m_navigator.gotoScene(m_screenProfile);
    }

    /// <summary>
    /// Records the user's location before handing the static table to the table info scene as its
    /// context.
    /// </summary>
    public void goToTableInfo()
    {
        SELSALIO.Models.VELDETOUser.lgMe().m_location = "showTableInfo";
        m_scene.m_navigator.gotoScene("LGSTableInfo", table);
    }

    /// <summary>
    /// When the game view cannot handle it, asks the server for a better table with the given
    /// conditions.
    /// </summary>
    public void goToBetterTable(SELSALIO.Common.LGData conditions)
    {
        if (m_gameView!=null && m_gameView.canOpenBetterTableMenu())
            m_gameView.openBetterTableMenu();
        else
            sendBetterTable(conditions);
    }

    /// <summary>
    /// Forwards only when an adapter exists and otherwise does nothing, whereas prevwindow falls
    /// back to a scene pop.
    /// </summary>
    public void onHardBackButtonPress()
    {
        if (m_adapter != null)
            m_adapter.hardButtonPress();
    }

    public void prevwindow()
    {
        if (m_adapter != null)
            m_adapter.hardButtonPress();
        else
            m_scene.m_navigator.sceneBack(false);
    }

    public void SetActiveBackload(bool active)
    {
        m_backload.SetActive(active);
    }

    public void SetActiveConvention(bool active)
    {
        m_convention.SetActive(active);

        // The cash update runs only when the convention panel contains a lobby nav bar.
        if (m_convention.GetComponentInChildren<EVRONIANavBarLobby>() != null)
            m_convention.GetComponentInChildren<EVRONIANavBarLobby>().SetCash(SELSALIO.Common.LGApplication.app().session().balance());
    }

    public void SetActiveFrontImage(bool active)
    {
    }

    public void SetActiveGame(bool active)
    {
        m_game.SetActive(active);
    }

    public void SetActiveNavbarLobby(bool active)
    {
    }

    public void SetActiveToolbarLobby(bool active)
    {
    }

    public void SetFrontImage(Texture2D image)
    {
    }

    /// <summary>
    /// Writes the caption to each nav bar that onStart built and skips the ones that are null.
    /// </summary>
    public void setNavBarCaption(string caption)
    {
        if (m_navBarBackLoad != null)
            m_navBarBackLoad.caption.text = caption;
        if (m_navBarConvention != null)
            m_navBarConvention.caption.text = caption;
        if (m_navBarGame != null)
            m_navBarGame.caption.text = caption;
    }

    /// <summary>
    /// Calls the game view directly, with no null check and no scene fallback.
    /// </summary>
    public void openGameMenu()
    {
        m_gameView.openGameMenu();
    }

    /// <summary>
    /// Handler for "/lobby/table_drop". It marks the table as left, so no leave or lobby-return
    /// message follows when the scene hides, and destroys the adapter with false.
    /// </summary>
    void onDrop(SELSALIO.Common.Events.LGEvent e)
    {
        m_isLeave = true;
        if (m_adapter != null)
            m_adapter.destroy(false);
    }

    /// <summary>
    /// Asks the lobby to return with currency and room type both "all". No reply callback is given.
    /// The flag is set after sending, so a second call sends nothing.
    /// </summary>
    void sendLobbyReturn()
    {
        if (m_isLeave)
            return;

        SELSALIO.Common.LGData msg = new SELSALIO.Common.LGData("data");
        msg.nodeAdd("room");
        msg.attrAdd("room.currency", "all");
        msg.attrAdd("room.type", "all");
        SELSALIO.Common.LGApplication.app().session().sendServer("/lobby/lobby_return", msg, null, null);

        m_isLeave = true;
    }

    /// <summary>
    /// Sends room, handle and the client's version for that game. The reply goes to onTableCreater.
    /// </summary>
    public void sendTableCreate()
    {
        SELSALIO.Common.LGData msg = new SELSALIO.Common.LGData("data");
        msg.nodeAdd("table");
        msg.attrAddInt("table.room", table.m_room);
        msg.attrAdd("table.handle", table.m_handle);
        string version = SELSALIO.Game.LGGames.versionForGameWithName(table.m_handle);
        msg.attrAdd("table.version", version);
        SELSALIO.Common.LGApplication.app().session().sendServer("/lobby/table_create", msg, this, onTableCreater);
    }

    /// <summary>
    /// Ignores the reply if the adapter is gone. On a request or server error it pops back to the
    /// room or quick scene and pushes the error scene with this path's code. Otherwise it stores
    /// the new table id before creating the game.
    /// </summary>
    public void onTableCreater(object o)
    {
        if (m_adapter == null)
            return;
        SELSALIO.Modules.Session.LGSessionRequest req = (SELSALIO.Modules.Session.LGSessionRequest)((SELSALIO.Common.Events.LGEvent)o).m_data;
        if (req.isError() || req.msg().node("error")!=null)
        {   
            string[] scenes = {"LGSRoom", "LGSQuick"};
            m_scene.m_navigator.scenePopToAndPush(scenes, "LGSError", 20001L);
            return;
        }

        SELSALIO.Common.LGData data = req.msg().node("table");
        table.m_id = data.attrInt("id");
        m_adapter.createGame(table, this);
    }

    /// <summary>
    /// Builds table.conditions from the known id, when it is not 0, and from the convention XML.
    /// Each attribute of the XML's "filters" node is copied as a flat condition attribute with the
    /// same name and value. Then "filters" and "betMax" are deleted from the shared convention XML,
    /// so a repeat call does not copy them again. What remains of the XML is nested in the
    /// conditions.
    /// </summary>
    public void sendTableQuickPlay()
    {
        SELSALIO.Common.LGData msg = new SELSALIO.Common.LGData("data");
            msg.nodeAdd("table");
                msg.attrAddInt("table.room", table.m_room);
                msg.attrAdd("table.handle", table.m_handle);
                string version = SELSALIO.Game.LGGames.versionForGameWithName(table.m_handle);
                msg.attrAdd("table.version", version);
                SELSALIO.Common.LGData conditions = msg.nodeAdd("table.conditions");
                    if (table.m_id != 0)
                        conditions.attrAddInt("id", table.m_id);

                    if (table.m_convention.m_xml!=null && table.m_convention.m_xml.isNode("filters"))
                    {
                        SELSALIO.Common.LGData dFilters = table.m_convention.m_xml.node("filters");
                        for(int i=0; i < dFilters.attrCount(); i++)
                        {
                            string key = dFilters.attrName(i);
                            conditions.attrAddStr(key, dFilters.attrStr(key));
                        }
                        table.m_convention.m_xml.nodeDel("filters");
                        table.m_convention.m_xml.attrDel("betMax");
                    }

                    conditions.nodeAdd(table.m_convention.m_xml);
        SELSALIO.Common.LGApplication.app().session().sendServer("/lobby/table_quick", msg, this, onTableQuickPlay);
    }

    /// <summary>
    /// Same flow as onTableCreater, with its own error code.
    /// </summary>
    public void onTableQuickPlay(object o)
    {
        if (m_adapter == null)
            return;
        SELSALIO.Modules.Session.LGSessionRequest req = (SELSALIO.Modules.Session.LGSessionRequest)((SELSALIO.Common.Events.LGEvent)o).m_data;
        if (req.isError() || req.msg().node("error")!=null)
        {
            string[] scenes = {"LGSRoom", "LGSQuick"};
            m_scene.m_navigator.scenePopToAndPush(scenes, "LGSError", 101128L);
            return;
        }

        SELSALIO.Common.LGData data = req.msg().node("table");
        table.m_id = data.attrInt("id");
        m_adapter.createGame(table, this);
    }

    /// <summary>
    /// When the table already has an id, adds id, the seat count and a free list "1" to
    /// m_placeFree. Example: m_placeFree 3 gives "1,2,3", and any value below 2 gives "1".
    /// </summary>
    public void sendBetterTable(SELSALIO.Common.LGData conditions)
    {
        SELSALIO.Common.LGData msg = new SELSALIO.Common.LGData("data");
            msg.nodeAdd("table");
                msg.attrAddInt("table.room", table.m_room);
                msg.attrAdd("table.handle", table.m_handle);
                string version = SELSALIO.Game.LGGames.versionForGameWithName(table.m_handle);
                msg.attrAdd("table.version", version);
                msg.node("table").nodeAdd(conditions);
                if (table.m_id != 0)
                {
                    conditions.attrAddInt("id", table.m_id);
                    conditions.attrAddInt("places", table.m_places.Count);
                    string free = "1";
                    for(int i = 2; i <= table.m_placeFree;i++)
                    {
                        free += "," + i.ToString();
                    }
                    conditions.attrAddStr("free", free);
                }
        SELSALIO.Common.LGApplication.app().session().sendServer("/lobby/table_best", msg, this, onBetterTable);
    }

    /// <summary>
    /// Errors are silently ignored and the current game is kept. On success the adapter is
    /// destroyed and rebuilt for the handle, and the new id is stored. The scheduled
    /// "/lobby/table_best_found" event reaches onTableJoin, which OnSceneShowBegin subscribed, and
    /// that creates the game.
    /// </summary>
    public void onBetterTable(object o)
    {
        if (m_adapter == null)
            return;
        SELSALIO.Modules.Session.LGSessionRequest req = (SELSALIO.Modules.Session.LGSessionRequest)((SELSALIO.Common.Events.LGEvent)o).m_data;
        if (req.isError() || req.msg().node("error")!=null)
        {
            return;
        }

        if (m_adapter != null)
        {
            m_adapter.destroy(true);
            m_adapter = SELSALIO.Game.LGAdapterCreator.adapter(table.m_handle);
        }

        SELSALIO.Common.LGData data = req.msg().node("table");
        table.m_id = data.attrInt("id");
        eventSchedule("/lobby/table_best_found", 1, 100, 100, req);
    }

    /// <summary>
    /// Watch is sent as "yes" or "no". A key is added only for a non-empty password.
    /// </summary>
    public void sendTableJoin()
    {
        SELSALIO.Common.LGData msg = new SELSALIO.Common.LGData("data");
            msg.nodeAdd("table");
                msg.attrAddInt("table.id", table.m_id);
                msg.attrAddInt("table.room", table.m_room);
                msg.attrAdd("table.handle", table.m_handle);

                if (table.m_wantToWatch == false)
                    msg.attrAdd("table.watch", "no");
                else
                    msg.attrAdd("table.watch", "yes");

                if (table.m_password.Length > 0)
                    msg.attrAdd("table.key", table.m_password);

                string version = SELSALIO.Game.LGGames.versionForGameWithName(table.m_handle);
                msg.attrAdd("table.version", version);

        SELSALIO.Common.LGApplication.app().session().sendServer("/lobby/table_join", msg, this, onTableJoin);
    }

    /// <summary>
    /// Also runs as the "/lobby/table_best_found" handler. Unscheduling first stops that scheduled
    /// event from firing again. Besides request and message errors, a first child node named
    /// "error" counts as failure, and it pops back to the password, room or quick scene.
    /// </summary>
    public void onTableJoin(object o)
    {
        if (m_adapter == null)
            return;
        SELSALIO.Modules.Session.LGSessionRequest req = (SELSALIO.Modules.Session.LGSessionRequest)((SELSALIO.Common.Events.LGEvent)o).m_data;
        eventUnscheduleAll();
        if (req.isError() || req.msg().isError() || req.msg().node(0).isName("error"))
        {
            string[] scenes = {"LGSTablePassword", "LGSRoom", "LGSQuick"};
            m_scene.m_navigator.scenePopToAndPush(scenes, "LGSError", 20002L);
            return;
        }
        m_adapter.createGame(table, this);
    }

    /// <summary>
    /// Sends return "1" with the table's id, room and handle. There is no reply handler, and it
    /// sends at most once while m_isLeave stays false.
    /// </summary>
    public void sendTableLeave()
    {
        if (m_isLeave)
            return;

        SELSALIO.Common.LGData msg = new SELSALIO.Common.LGData("data");
            msg.nodeAdd("table");
                msg.attrAddInt("table.id", table.m_id);
                msg.attrAddInt("table.room", table.m_room);
                msg.attrAdd("table.handle", table.m_handle);
                msg.attrAdd("table.return", "1");

        SELSALIO.Common.LGApplication.app().session().sendServer("/lobby/table_leave", msg, null, null);
        m_isLeave = true;
    }

    public void OnSceneCreate()
    {
        logMsg("<color=green>Create "+base.GetType().ToString() + "</color>");
        m_isLeave = false;
    }

    /// <summary>
    /// A string context is parsed into a new table and the game is created without a server
    /// request. A table object with id 0 triggers create or quick play depending on its flag. Any
    /// other id triggers a join. An adapter that is already created is just shown again.
    /// Subscriptions are made on every show because OnSceneHideBegin removes them all.
    /// </summary>
    public void OnSceneShowBegin()
    {
        logMsg("<color=green>Enter "+base.GetType().ToString() + "</color>");
        object table_ = m_scene.context();
        bool isHash = table_.GetType() == typeof(string);
        if (isHash)
            table_ = new SELSALIO.Models.VELDETOTable(table_ as string);
        table = table_ as SELSALIO.Models.VELDETOTable;

        if (m_adapter == null)
            m_adapter = SELSALIO.Game.LGAdapterCreator.adapter(table.m_handle);

        eventSign("/lobby/table_drop", onDrop);
        eventSign("/lobby/table_best_found", onTableJoin);

        m_isLeave = false;

        if (m_adapter.isCreated())
            m_adapter.showGame();
        else
        {
            if (isHash)
                m_adapter.createGame(table, this);
            else
            {
                if (table.m_id == 0)
                {
                    if (table.m_wantToQuickPlay == false)
                        sendTableCreate();
                    else
                        sendTableQuickPlay();
                }
                else
                    sendTableJoin();
            }
        }
    }

    public void OnSceneHideBegin()
    {
        logMsg("<color=green>Leave "+base.GetType().ToString() + "</color>");
        eventUnsignAll();

        // When the navigator's last scene is no longer this one, the table is torn down and the
        // server is told: leave when the table has an id, lobby return otherwise. Offline games
        // skip the server message, and that early return also skips the chat modal hide below. If
        // this scene is still last, the game is only hidden.
        if (m_scene.m_navigator.LastSceneInStack() != m_scene)
        {
            if (m_adapter != null)
                m_adapter.destroy(true);
            SELSALIO.Game.Common.Convention.VELDETOGameConvention.g_currentFilter = null;

            if (SELSALIO.Config.LGConfig.isOfflineGame(table.m_handle))
                return;

            if (table.m_id > 0)
                sendTableLeave();
            else
                sendLobbyReturn();
        }
        else
        {
            if (m_adapter != null)
                m_adapter.hideGame();
        }

        SELSALIO.Common.LGApplication.app().modalmanager().modalHide(typeof(SELSALIO.Game.Common.Modal.EVRONIAGameChatModal), true);
    }

    /// <summary>
    /// Hides any wait modal left open for this scene.
    /// </summary>
    public void OnSceneDestroy()
    {
        logMsg("<color=green>Destroy "+base.GetType().ToString()+"</color>");
        SELSALIO.Common.LGApplication.app().modalmanager().modalWaitHide(true);
    }

    /// <summary>
    /// If an EVRONIAGame is found, starts its adapter helper replace before the adapter sleeps.
    /// onDisconnectTry uses the same path.
    /// </summary>
    public void onSleepTry()
    {
        logMsg("Leave "+base.GetType().ToString(), "green");
        SELSALIO.Game.Common.EVRONIAGame game = find<SELSALIO.Game.Common.EVRONIAGame>();
        if (game!=null)
            game.m_adapterHelper.startReplace();
        m_adapter.sleepGame();
    }

    public void onSleep()
    {
    }

    public void onWakeTry()
    {
    }

    /// <summary>
    /// When the adapter cannot wake the game, it steps back a scene and hides the wait modal.
    /// onReconnect uses the same path.
    /// </summary>
    public void onWake()
    {
        logMsg("Leave "+base.GetType().ToString(), "green");
        SELSALIO.Common.LGApplication app = SELSALIO.Common.LGApplication.app();
        if(!m_adapter.wakeGame())
        {
            app.navigator().sceneBack(false);
            app.modalmanager().modalWaitHide(true);
        }
    }

    public void onDisconnectTry()
    {
        onSleepTry();
    }
    
    public void onDisconnect()
    {
    }

    public void onReconnectTry()
    {
    }

    public void onReconnect()
    {
        onWake();
    }
}
