/*
 * Scene controller in Unity for one game room's list of tables. On creation it builds a scrollable
 * table collection and sets localized labels. On open it takes the room from the navigation
 * context, may send the user to the balance scene or back out when the game can't run, and then
 * sends either room_enter or room_info to the server and subscribes to room_update events. Server
 * replies fill m_room's table models, and update() re-applies m_proom's filters and refreshes the
 * collection, filter labels, info panel and the "no tables" invitation.
 * m_segueWithServerNotification decides whether each open re-enters the room (1) or only refreshes
 * it (-1), m_isInRoom gates incoming updates, and m_isInRoomYet gates room_leave.
 */
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Config;
using SELSALIO.Game;
using SELSALIO.Modules.Navigator;
using SELSALIO.Modules.Prefab;
using SELSALIO.Modules.Session;
using SELSALIO.Models;
using UnityEngine;
using UnityEngine.UI;
using System.Diagnostics;
using System.Collections.Generic;

/// <summary>
/// ExecuteInEditMode makes Unity run this component's callbacks in the editor as well as in play
/// mode.
/// </summary>
[ExecuteInEditMode]
public class LGSRoomQuick : EVRONIASceneBase, ILGNavbarSegue
{
    #region Inspector variables

    /// <summary>
    /// Instantiated once in OnLGSceneCreate, and the instance must carry an EVRONIAQuickCollection
    /// component.
    /// </summary>
    [SerializeField]
    protected EVRONIAObject CellCollectionPrefab;

    /// <summary>
    /// Parent of the collection instance; its ScrollRect is used without a null check in
    /// OnLGSceneCreate.
    /// </summary>
    [SerializeField]
    protected RectTransform CellCollectionPlace;

    /// <summary>
    /// Panel for the selected table; onTableInfo reads its m_table to decide whether the table info
    /// scene can be opened.
    /// </summary>
    [SerializeField]
    protected EVRONIATableInfo TableInfo;

    [SerializeField]
    protected EVRONIACompetition Competition;

    /// <summary>
    /// TopRate and TopWin are loaded lazily the first time their tab is shown, in showTopTab and
    /// showTop2Tab.
    /// </summary>
    [SerializeField]
    protected EVRONIATopUsers TopRate;

    [SerializeField]
    protected EVRONIATopUsers TopWin;
       
    /// <summary>
    /// First set of watch/join buttons, switched by updateButtonsStatus; any of them may be left
    /// unassigned because each use is null-checked.
    /// </summary>
    [SerializeField]
    protected GameObject WatchButton;
    [SerializeField]
    protected GameObject WatchPassButton;
    [SerializeField]
    protected GameObject WatchLockButton;
    [SerializeField]
    protected GameObject JoinButton;
    [SerializeField]
    protected GameObject JoinPassButton;
    [SerializeField]
    protected GameObject JoinLockButton;

    /// <summary>
    /// Second set mirroring the first; updateButtonsStatus applies the same rules to it.
    /// </summary>
    [SerializeField]
    protected GameObject WatchButton2;
    [SerializeField]
    protected GameObject WatchPassButton2;
    [SerializeField]
    protected GameObject WatchLockButton2;
    [SerializeField]
    protected GameObject JoinButton2;
    [SerializeField]
    protected GameObject JoinPassButton2;
    [SerializeField]
    protected GameObject JoinLockButton2;
    /// <summary>
    /// Invitation label and create button, shown only when the filtered table list is empty.
    /// </summary>
    [SerializeField]
    protected Text CollectionInvitationLabel;
    [SerializeField]
    protected GameObject CollectionInvitationCreateButton;
    [SerializeField]
    protected Text CollectionInvitationCreateButtonLabel;
    /// <summary>
    /// Filter1 and Filter2 labels are written without null checks, while Filter3 is checked in
    /// updateFiltersNames.
    /// </summary>
    [SerializeField]
    protected Text Filter1ButtonLabel;
    [SerializeField]
    protected Text Filter2ButtonLabel;
    [SerializeField]
    protected Text Filter3ButtonLabel;
    /// <summary>
    /// Shine images whose alpha is set to 1 while the matching filter is active and to 0 otherwise.
    /// </summary>
    [SerializeField]
    protected Image Filter1Shine;
    [SerializeField]
    protected Image Filter2Shine;
    [SerializeField]
    protected Image Filter3Shine;

    /// <summary>
    /// Optional labels; each is localized in OnLGSceneCreate only when assigned.
    /// </summary>
    [SerializeField]
    protected Text CreateButtonLabel;
    [SerializeField]
    protected Text OrdersButtonLabel;
    [SerializeField]
    protected Text PlayQuickButtonLabel;
    [SerializeField]
    protected Text PlayQuick1ButtonLabel;
    [SerializeField]
    protected Text PlayQuick2ButtonLabel;
    [SerializeField]
    protected Text PlayQuick3ButtonLabel;

    [SerializeField]
    protected Text WatchButtonLabel;
    [SerializeField]
    protected Text WatchPassButtonLabel;
    [SerializeField]
    protected Text WatchLockButtonLabel;
    [SerializeField]
    protected Text JoinButtonLabel;
    [SerializeField]
    protected Text JoinPassButtonLabel;
    [SerializeField]
    protected Text JoinLockButtonLabel;

    /// <summary>
    /// Resized by OnLGSceneResize between a stretched full-width layout and a fixed, centred width.
    /// </summary>
    [SerializeField]
    protected RectTransform WrapperPlace;

    /// <summary>
    /// Content tabs swapped by the show*Tab methods.
    /// </summary>
    [SerializeField]
    protected GameObject tableInfoTab;
    [SerializeField]
    protected GameObject competitionTab;
    [SerializeField]
    protected GameObject topTab;
    [SerializeField]
    protected GameObject top2Tab;

    /// <summary>
    /// Selection markers; each of showTableInfoTab, showTopTab, showTop2Tab, showAbsoluteTab and
    /// showProgressTab activates exactly one of these.
    /// </summary>
    [SerializeField]
    protected GameObject tableInfoSelection;
    [SerializeField]
    protected GameObject absoluteSelection;
    [SerializeField]
    protected GameObject progressSelection;
    [SerializeField]
    protected GameObject topSelection;
    [SerializeField]
    protected GameObject top2Selection;

    /// <summary>
    /// When true, m_proom is created with the threeColumns room type instead of oneColumn.
    /// </summary>
    [SerializeField]
    protected bool m_sortByColumns;

    #endregion

    /// <summary>
    /// m_correctAspectRatio is set to true before the first resize call, so a screen at least as
    /// wide as 16:9 switches to the fixed-width layout, while a narrower one keeps the prefab's
    /// layout unchanged.
    /// </summary>
    protected override void onAwake()
    {
        m_inDeathProcess = false;

        var changeWindow = this.GetComponent<EVRONIAWindowChange>();
        // Without an EVRONIAWindowChange component there is no resize handling at all.
        if (changeWindow == null)
            return;

        changeWindow.windowResizeEvent = OnLGSceneResize;
        m_correctAspectRatio = true;
        m_applying = false;
        OnLGSceneResize();
    }

    /// <summary>
    /// Applies each layout mode only when switching to it, with m_correctAspectRatio recording the
    /// current mode (true means full width). m_applying guards against nested calls while
    /// WrapperPlace is being changed; it is set only after all early returns, so it cannot stay
    /// true.
    /// </summary>
    private void OnLGSceneResize()
    {
        if (m_applying)
            return;

        if (WrapperPlace == null)
            return;

        // Unity's GetComponentInParent checks this GameObject first, so this object's own
        // RectTransform is used if it has one.
        var size = GetComponentInParent<RectTransform>();
        if (size == null)
            return;

        var width = size.rect.width;
        var height = size.rect.height;

        // A zero height would make the ratio below infinite or NaN.
        if (height == 0)
            return;

        // Example: 1920x1080 gives 1.7777778, which is not below 1.777777, so it takes the
        // fit-to-height branch; 1024x768 gives 1.333 and fits to width.
        var ratio = width / height;
        if (ratio < 1.777777f) //16:9
        {
            // Already in full-width mode, so there is nothing to change.
            if (m_correctAspectRatio)
                return;

            m_applying = true;
            //Fit to W
            WrapperPlace.anchorMin = new Vector2(0, WrapperPlace.anchorMin.y);
            WrapperPlace.anchorMax = new Vector2(1, WrapperPlace.anchorMax.y);
            WrapperPlace.pivot = new Vector2(0.5f, WrapperPlace.pivot.y);
            WrapperPlace.sizeDelta = new Vector2(0, 0);
            m_correctAspectRatio = true;
        }
        else
        {
            if (!m_correctAspectRatio)
                return;
            m_applying = true;
            //Fit to H
            WrapperPlace.anchorMin = new Vector2(0.5f, WrapperPlace.anchorMin.y);
            WrapperPlace.anchorMax = new Vector2(0.5f, WrapperPlace.anchorMax.y);
            WrapperPlace.pivot = new Vector2(0.5f, WrapperPlace.pivot.y);

            WrapperPlace.sizeDelta = new Vector2(512 * 4, 0);

            m_correctAspectRatio = false;
        }
        m_applying = false;
    }

    /// <summary>
    /// Builds the localization key "games." plus the given text, with an empty fallback, and uses
    /// the result as the caption.
    /// </summary>
    protected void setTitle(string title)
    {
        setCaption(localizable("games." + title, ""));
    }

    /// <summary>
    /// One-time setup. The wait indicator shown here stays up until onRoomEnter or onRoomInfo hides
    /// it. m_room and m_proom are created only if they don't exist yet.
    /// </summary>
    protected override void OnLGSceneCreate()
    {
        base.OnLGSceneCreate();

        m_layout.waitShow("wait.Waiting");
        setCaption("");

        GameObject o = CellCollectionPrefab.instantiate();
        o.transform.SetParent(CellCollectionPlace, false);
        // The collection gets back references to this scene and its placement.
        m_collection = o.GetComponent<EVRONIAQuickCollection>();
        m_collection.m_scene = this;
        m_collection.m_cellCollectionPlace = CellCollectionPlace;

        var scrollRectOfLobbyCollection = CellCollectionPlace.GetComponent<ScrollRect>();
        var lobbyCollectionRectTransform = m_collection.GetComponent<RectTransform>();

        // Making the collection the ScrollRect's content lets it scroll; onFilterButtonTouch later
        // resets this same ScrollRect to the top.
        scrollRectOfLobbyCollection.content = lobbyCollectionRectTransform;

        // Default filter captions, replaced by the filters' own names once updateFiltersNames
        // runs.
        Filter1ButtonLabel.text = localizable("filters.FilterPlacesAll", "any places");
        Filter2ButtonLabel.text = localizable("filters.FilterNardidMarsAll", "all types");
        Filter3ButtonLabel.text = localizable("filters.FilterBetsAll", "any bet");

        if (CreateButtonLabel != null) {
            CreateButtonLabel.text = localizable("quick.CreateButtonLabel", "create");
        }

        if (OrdersButtonLabel != null) {
            OrdersButtonLabel.text = localizable("quick.OrdersButtonLabel", "orders");
        }

        if (PlayQuickButtonLabel != null) {
            PlayQuickButtonLabel.text = localizable("quick.PlayQuickButtonLabel", "play");
        }

        // The three watch labels share one key, and the three join labels below share another.
        if (WatchButtonLabel != null) {
            WatchButtonLabel.text = localizable("quick.WatchButtonLabel", "watch");
        }
        if (WatchPassButtonLabel != null) {
            WatchPassButtonLabel.text = localizable("quick.WatchButtonLabel", "watch");
        }
        if (WatchLockButtonLabel != null) {
            WatchLockButtonLabel.text = localizable("quick.WatchButtonLabel", "watch");
        }

        if (JoinButtonLabel != null) {
            JoinButtonLabel.text = localizable("quick.JoinButtonLabel", "join");
        }
        if (JoinPassButtonLabel != null) {
            JoinPassButtonLabel.text = localizable("quick.JoinButtonLabel", "join");
        }
        if (JoinLockButtonLabel != null) {
            JoinLockButtonLabel.text = localizable("quick.JoinButtonLabel", "join");
        }

        CollectionInvitationLabel.text = localizable("quick.CollectionTextInvitation", "There are no suitable tables here, please cteate your own");

        CollectionInvitationCreateButtonLabel.text = localizable("quick.CollectionTableCreateButton", "Create table");

        // Hidden until updateTextInvintations finds no tables left after filtering.
        CollectionInvitationLabel.gameObject.SetActive(false);
        CollectionInvitationCreateButton.SetActive(false);

        // Passing null hides every watch and join button.
        updateButtonsStatus(null);

        if (m_room == null) {
            m_room = new VELDETORoom();
        }

        if (m_proom == null)
        {
            LGPMRoom.LGPMRoomType type = LGPMRoom.LGPMRoomType.oneColumn;
            if (m_sortByColumns)
                type = LGPMRoom.LGPMRoomType.threeColumns;

            m_proom = new LGPMRoom(type);
            // Starts with no sort column and ascending order.
            m_proom.m_sortColumn = "";
            m_proom.m_sortAscendingOrder = true;
        }


        // A fresh instance holds 0 here, so the first open sends room_enter; OnLGSceneDestroy
        // resets the value to 0.
        if (m_segueWithServerNotification == 0)
            m_segueWithServerNotification = 1;
        // Neither flag is set until the server confirms entry.
        m_isInRoom = false;
        m_isInRoomYet = false;
    }

    /// <summary>
    /// Tears down the scene: hides both wait indicators, sends room_leave if the room was entered,
    /// cleans the models, destroys the collection, resets the flags and removes every event
    /// subscription.
    /// </summary>
    protected override void OnLGSceneDestroy()
    {
        LGApplication.app().modalmanager().modalWaitHide(true);
        m_layout.waitHide();
        // sendRoomLeave reads m_room.m_id and m_room.m_handle, so it runs before the models are
        // cleaned.
        sendRoomLeave();

        m_room.clean();
        m_proom.clean();

        m_collection.destroy();
        m_collection = null;

        m_isInRoom = false;
        m_isInRoomYet = false;
        m_segueWithServerNotification = 0;

        hideTableInfo();
        eventUnsignAll();
        base.OnLGSceneDestroy();
    }

    /// <summary>
    /// Sent when scene is opened.
    /// </summary>
    protected override void OnLGSceneOpen()
    {
        base.OnLGSceneOpen();

        // The context is either a VELDETORoom or a string path; for any other type both casts give
        // null and m_path ends up null.
        m_room = m_context as VELDETORoom;
        if (m_room == null)
        {
            m_room = new VELDETORoom();
            m_room.m_path = m_context as string;
        }

        // The presentation room shares the model so its filters work over the same tables.
        m_proom.m_room = m_room;

        // If the balance is under 2500 and more than 600*1000 LGCommon.now() units have passed
        // since the last redirect, it records the time and goes to LGSBalance instead. Because the
        // static m_wasInRoom starts at 0, the first low-balance open redirects, while opens inside
        // the window proceed normally.
        if ((LGApplication.app().session().balance() < 2500) && (LGCommon.now() - m_wasInRoom > 600*1000))
        {
            m_wasInRoom = LGCommon.now();

            m_navigator.gotoScene("LGSBalance");
            return;
        }

        // For a game that is implemented but not included: unless this is a DLC build with the
        // game's asset available, it tells the server it is returning to the lobby with currency
        // and type "all", then pops back to LGSLobby or LGSQuick.
        if (!LGConfig.isIncludedGame(m_room.m_handle) && LGConfig.isImplementedGame(m_room.m_handle))
        {
            if (LGApplication.app().assets().isDlc() == false || LGApplication.app().assets().hasAvailableAsset(m_room.m_handle, "game") == false)
            {
                UnityEngine.Debug.LogError("<color=red><b>OnLGSceneOpen Game is not supported!</b></color>");

                // Setting m_isInRoomYet here means a later sendRoomLeave will still send
                // room_leave.
                m_isInRoomYet = true;
                m_isInRoom = true;
                LGData data = new LGData("data");
                data.nodeAdd("room");
                data.attrAdd("room.currency", "all");
                data.attrAdd("room.type", "all");
                LGApplication.app().session().sendServer("/lobby/lobby_return", data, null, null);

                string[] backScenesNames = new string[] { "LGSLobby", "LGSQuick" };
                m_navigator.scenePopTo(backScenesNames);

                return;
            }
        }

        // Incoming room_update events are ignored until onRoomEnter or onRoomInfo sets this flag
        // again.
        m_isInRoom = false;

        // A value of 1 means a fresh entry, so old tables are cleared. A value of -1 means
        // returning from a password or info scene, so the existing tables are kept and only
        // refreshed through room_info.
        if (m_segueWithServerNotification == 1)
        {
            m_room.clean();
            m_proom.clean();
        }
        setTitle(m_room.m_handle);
        TableInfo.m_gameName = m_room.m_handle;
        // The modal wait is shown only when the layout's wait, shown during creation, is not
        // already up; both are hidden in the response handlers.
        if (!m_layout.isWait())
            LGApplication.app().modalmanager().modalWaitShow("wait.Waiting");

        // Running update(false) on cleaned models shows an empty list but hides the invitation, so
        // "no tables" does not appear before data arrives.
        if (m_segueWithServerNotification == 1)
            update(false);
        updateButtonsStatus(null);

        if (m_segueWithServerNotification == 1)
            sendRoomEnter();
        else
            sendRoomInfo();
        // Reset to 1, so the next open re-enters the room unless an updateLocation* method sets -1
        // before leaving.
        m_segueWithServerNotification = 1;

        // Subscribed per room path; onSleep and OnLGSceneClose remove it through eventUnsignAll.
        eventSign(m_room.m_path + "/room_update", onRoomUpdate);

        EVRONIABigEmptyTable bigEmptyTable = find<EVRONIABigEmptyTable>();
        if (bigEmptyTable != null)
            bigEmptyTable.start(m_room);

        // The quick-play buttons are filled only when there are exactly three entries. An entry
        // shorter than two characters disables its parent Button, while the label is still set
        // from the key "games.<handle>_<entry>".
        if (m_room.m_quicks != null && m_room.m_quicks.Length == 3)
        {
            if (PlayQuick1ButtonLabel != null)
            {
                if (m_room.m_quicks[0].Length < 2)
                {
                    PlayQuick1ButtonLabel.transform.parent.GetComponent<Button>().interactable = false;
                }
                PlayQuick1ButtonLabel.text = localizable("games." + m_room.m_handle + "_" + m_room.m_quicks[0], "");
            }
            if (PlayQuick2ButtonLabel != null)
            {
                if (m_room.m_quicks[1].Length < 2)
                {
                    PlayQuick2ButtonLabel.transform.parent.GetComponent<Button>().interactable = false;
                }
                PlayQuick2ButtonLabel.text = localizable("games." + m_room.m_handle + "_" + m_room.m_quicks[1], "");
            }
            if (PlayQuick3ButtonLabel != null)
            {
                if (m_room.m_quicks[2].Length < 2)
                {
                    PlayQuick3ButtonLabel.transform.parent.GetComponent<Button>().interactable = false;
                }
                PlayQuick3ButtonLabel.text = localizable("games." + m_room.m_handle + "_" + m_room.m_quicks[2], "");
            }
        }

        // This event comes back after the quick convention view created in onQuickPlay(int)
        // finishes.
        eventSign("/game/quick/apply_quick_convention", onApplyQuickConvention);
    }

    /// <summary>
    /// room_leave is sent only when the value is 1. When it is -1 (leaving for a password or info
    /// scene), the server-side entry is kept, so the return only needs room_info.
    /// </summary>
    protected override void OnLGSceneClose()
    {
        m_isInRoom = false;

        if (m_segueWithServerNotification == 1)
            sendRoomLeave();

        TableInfo.unsignUpdate();
        Competition.unsignUpdate();
        eventUnsignAll();

        base.OnLGSceneClose();
    }

    /// <summary>
    /// Handle situation when the application is paused. 
    /// You should cancel all handling events.
    /// </summary>
    protected override void onSleep()
    {
        // Stops handling updates and drops every subscription; onWake adds the room_update
        // subscription back.
        m_isInRoom = false;
        eventUnsignAll();
    }

    /// <summary>
    /// Handle situation when the application is activated.
    /// Send request onto the server to notify about it.
    /// </summary>
    protected override void onWake()
    {
        // Re-subscribes and fetches the full table list again; onRoomInfo hides the modal wait.
        m_isInRoom = false;
        LGApplication.app().modalmanager().modalWaitShow("wait.SessionWake");
        eventSign(m_room.m_path + "/room_update", onRoomUpdate);
        sendRoomInfo();
    }

    /// <summary>
    /// A disconnect and a reconnect are handled exactly like sleep and wake.
    /// </summary>
    protected override void onDisconnect()
    {
        onSleep();
    }

    protected override void onReconnect()
    {
        onWake();
    }

    /// <summary>
    /// On the last scene, back sends room_leave and waits for the reply before navigating.
    /// m_inDeathProcess ignores repeated presses until onRoomLeave clears it.
    /// </summary>
    protected override void onNavbarBackButtonPress()
    {
        if (m_inDeathProcess)
            return;

        if (m_navigator.isLastScene())
        {
            m_inDeathProcess = true;

            m_layout.waitShow(localizable("wait.waiting"));
            sendRoomLeaveAndWait();
            return;
        }

        base.onNavbarBackButtonPress();
    }

    /// <summary>
    /// Send room enter request onto the server.
    /// </summary>
    private void sendRoomEnter()
    {
        // Set before the request is sent, so a leave issued before the reply arrives still
        // notifies the server.
        m_isInRoomYet = true;

        LGData data = new LGData("data");
        data.nodeAdd("room");
        data.attrAddInt("room.id", m_room.m_id);
        data.attrAdd("room.handle", m_room.m_handle);
        data.attrAdd("room.update", "on");
        // The version string sent with the request comes from LGGames for this game's handle.
        string version = LGGames.serverVersionForGameWithName(m_room.m_handle);
        data.attrAdd("room.version", version);
        LGApplication.app().session().sendServer("/lobby/room_enter", data, this, onRoomEnter);
    }

    /// <summary>
    /// Handle room enter response from the server.
    /// </summary>
    /// <param name="o">Response event object with data.</param>
    private void onRoomEnter(object o)
    {
        // The callback argument is an LGEvent whose m_data is the LGSessionRequest.
        LGSessionRequest request = (LGSessionRequest)((LGEvent)o).m_data;

        LGApplication.app().modalmanager().modalWaitHide(true);
        m_layout.waitHide();
        // Either a request error or an "error" node in the reply goes back one scene and opens
        // LGSError with errorNotImplementedGame; the error code is only logged.
        if (request.isError() || request.msg().isNode("error"))
        {
            int error = request.msg().attrInt("error.code");
            UnityEngine.Debug.LogError("<color=red><b>onRoomEnter</b></color> errorHasOccured - " + error);
            m_navigator.sceneBack(false);
            m_navigator.gotoScene("LGSError", LGError.errorNotImplementedGame);
            return;
        }

        // This reply carries its tables under "tables", whereas room_info uses "room.tables".
        LGData tables = request.msg().node("tables");
        m_room.updateTableModelsByData(tables);

        m_isInRoom = true;
        m_isInRoomYet = true;
        // update(true) forces the info panel to refresh and evaluates the empty-list invitation.
        update(true);

        // The competition is created with the room handle and the value 20.
        if (Competition != null)
            Competition.createCompetition(new VELDETOCompetition(m_room.m_handle, 20), true);
    }

    /// <summary>
    /// Handle room update response from the server.
    /// </summary>
    /// <param name="o">Response event object with data.</param>
    private void onRoomUpdate(object o)
    {
        // The command is the first child of cmd(), and its first child holds the table data.
        // Commands named "table_add" return early, so a table with an unknown id is added only
        // when it arrives under another command. Example: "table_del" for an unknown id does
        // nothing; for a known id the table is removed from the model and the collection; any
        // other command on a known id updates it.
        if (!m_isInRoom)
            return;

        LGData evData = ((LGSessionRequest)((LGEvent)o).m_data).cmd();
        evData = evData.node(0);
        string cmd = evData.name();
        if (cmd.Equals("table_add"))
            return;

        LGData tableData = evData.node(0);
        int tableId = tableData.attrInt("id");
        VELDETOTable table;
        m_room.m_tables.TryGetValue(tableId, out table);

        // wasAdded means the id was unknown locally, not that the command was an add.
        bool wasAdded = (table == null);
        bool wasDeleted = cmd.Equals("table_del");
        if (wasAdded && wasDeleted)
            return;

        bool changed = false;
        if (wasDeleted)
        {
            m_room.m_tables.Remove(tableId);
        }
        else
        {
            // Creates or updates the model, and the changed flag reports whether anything
            // differed.
            table = m_room.updateTableModelByData(tableData, out changed);
        }

        if (wasAdded)
        {
            m_collection.addTable(table);
        }
        else
        {
            if (wasDeleted)
            {
                m_collection.deleteTable(table);
            }
            else
            {
                m_collection.updateTable(table, changed);
            }
        }
        // The empty-list invitation is re-evaluated after every applied change.
        updateTextInvintations();

        // Only the currently selected table's buttons are refreshed.
        if (m_proom.isAnySelect() && m_proom.isSelect(table))
        {
            updateButtonsStatus(table);
        }
    }

    /// <summary>
    /// Send room leave request onto the server.
    /// </summary>
    private void sendRoomLeave()
    {
        // Does nothing unless entry was requested. Clearing the flag means repeated calls, such as
        // close followed by destroy, send only one room_leave. The reply is ignored.
        if (!m_isInRoomYet)
            return;

        LGData data = new LGData("data");
        data.nodeAdd("room");
        data.attrAddInt("room.id", m_room.m_id);
        data.attrAdd("room.handle", m_room.m_handle);
        data.attrAdd("room.return", "1");
        LGApplication.app().session().sendServer("/lobby/room_leave", data, null, null);

        m_isInRoomYet = false;
    }

    /// <summary>
    /// Unlike sendRoomLeave, it sends without checking m_isInRoomYet and routes the reply to
    /// onRoomLeave.
    /// </summary>
    private void sendRoomLeaveAndWait()
    {
        LGData data = new LGData("data");
        data.nodeAdd("room");
        data.attrAddInt("room.id", m_room.m_id);
        data.attrAdd("room.handle", m_room.m_handle);
        data.attrAdd("room.return", "1");
        LGApplication.app().session().sendServer("/lobby/room_leave", data, this, onRoomLeave);

        m_isInRoomYet = false;
    }

    /// <summary>
    /// The reply's contents and errors are not inspected; any reply ends the back-navigation wait.
    /// </summary>
    private void onRoomLeave(object o)
    {
        logMsg("We left and can go back!");
        m_inDeathProcess = false;
        m_navigator.sceneBack(false);
    }

    /// <summary>
    /// Send room information request onto the server.
    /// </summary>
    private void sendRoomInfo()
    {
        // Used on reopen and wake; unlike room_enter, it does not send an update flag.
        LGData data = new LGData("data");
        data.nodeAdd("room");
        data.attrAddInt("room.id", m_room.m_id);
        data.attrAdd("room.handle", m_room.m_handle);
        LGApplication.app().session().sendServer("/lobby/room_info2", data, this, onRoomInfo);
    }

    /// <summary>
    /// Handle room information response from the server.
    /// </summary>
    /// <param name="o">Response event object with data.</param>
    private void onRoomInfo(object o)
    {
        LGSessionRequest request = (LGSessionRequest)((LGEvent)o).m_data;

        LGApplication.app().modalmanager().modalWaitHide(true);
        m_layout.waitHide();
        // On error, the list is rebuilt from the existing models with the invitation hidden.
        // m_isInRoom stays false, so room_update events keep being ignored.
        if (request.isError())
        {
            UnityEngine.Debug.LogError("<color=red><b>onRoomInfo</b></color> errorHasOccured - " + request.error());
            update(false);
            return;
        }

        LGData tables = request.msg().node("room.tables");
        m_room.updateTableModelsByData(tables);

        m_isInRoom = true;
        update(true);
    }

    /// <summary>
    /// The updateLocation* methods mark how the scene is being left. Setting -1 makes
    /// OnLGSceneClose skip room_leave and the next open send room_info while keeping the models;
    /// the create, play and watch variants leave the value unchanged.
    /// </summary>
    public void updateLocationCreate()
    {
    }
    public void updateLocationPlay()
    {
    }
    public void updateLocationPlayPass()
    {
        m_segueWithServerNotification = -1;
    }
    public void updateLocationWatch()
    {
    }
    public void updateLocationWatchPass()
    {
        m_segueWithServerNotification = -1;
    }
    /// <summary>
    /// Also records "showTableInfo" as the current user's location.
    /// </summary>
    public void updateLocationInfo()
    {
        m_segueWithServerNotification = -1;
        VELDETOUser.lgMe().m_location = "showTableInfo";
    }

    // FILTERS -- BEGIN
    private void selectFilter(Image filter)
    {
        if (filter == null)
        {
            return;
        }
        var color = filter.color;
        color.a = 1f;
        filter.color = color;
    }
    private void deSelectFilter(Image filter)
    {
        if (filter == null)
        {
            return;
        }
        var color = filter.color;
        color.a = 0f;
        filter.color = color;
    }
    /// <summary>
    /// A filter counts as active when m_currentStateOfTheContent is nonzero. m_proom.m_filters is
    /// indexed directly, so indices 0 to 2 must exist.
    /// </summary>
    private void shouldSelect(int filterIndex, Image filter)
    {
        if (m_proom.m_filters[filterIndex].m_currentStateOfTheContent != 0)
        {
            selectFilter(filter);
        }
        else
        {
            deSelectFilter(filter);
        }
    }

    /// <summary>
    /// Short-press and long-press handlers that map each UI button to a filter index.
    /// </summary>
    public void onAnyPlacesTouch()
    {
        onFilterButtonTouch(0, false);
    }
    public void onSuitableTouch()
    {
        onFilterButtonTouch(1, false);
    }
    public void onBlindsTouch()
    {
        onFilterButtonTouch(2, false);
    }
    public void onAnyPlacesLongTouch()
    {
        onFilterButtonTouch(0, true);
    }
    public void onSuitableLongTouch()
    {
        onFilterButtonTouch(1, true);
    }
    public void onBlindsLongTouch()
    {
        onFilterButtonTouch(2, true);
    }

    /// <summary>
    /// When the user presses a filter.
    /// </summary>
    /// <param name="filterIndex">The number of the pressed filter. (0, 1 or 2)</param>
    /// <param name="isLong">False, if the user pressed the filter once. True, if the user pressed long enough.</param>
    public void onFilterButtonTouch(int filterIndex, bool isLong)
    {
        // A short press changes the filter and a long press drops it. The filter is then saved,
        // the list is scrolled to the top and rebuilt, and the labels and invitation are
        // refreshed. The filter changes before m_collection.update() so the rebuilt list reflects
        // it.
        var filter = m_proom.m_filters[filterIndex];

        if (!isLong)
        {
            m_proom.changeFilter(filter);
        }
        else
        {
            m_proom.dropFilter(filter);
        }
        m_proom.saveFilter();

        ScrollRect scrollRect = CellCollectionPlace.GetComponent<ScrollRect>();
        if (scrollRect != null)
        {
            // A vertical normalized position of 1 is the top of a ScrollRect.
            scrollRect.verticalNormalizedPosition = 1;
        }

        m_collection.update();

        updateFiltersNames();
        updateTextInvintations();
    }
    /// <summary>
    /// Resets filters to their initial state.
    /// </summary>
    public void resetFilters()
    {
        // Skipped while the collection does not exist; the shines are set from each filter's state
        // after the reset.
        if (m_collection != null)
        {
            m_collection.resetFilters();
            shouldSelect(0, Filter1Shine);
            shouldSelect(1, Filter2Shine);
            shouldSelect(2, Filter3Shine);
        }
    }
    /// <summary>
    /// Changes filter button names.
    /// </summary>
    public void updateFiltersNames()
    {
        // Sets each of the three filters' shine first, then its label from getName().
        shouldSelect(0, Filter1Shine);
        var filter1Name = m_proom.m_filters[0].getName();
        Filter1ButtonLabel.text = filter1Name;
        shouldSelect(1, Filter2Shine);
        var filter2Name = m_proom.m_filters[1].getName();
        Filter2ButtonLabel.text = filter2Name;
        shouldSelect(2, Filter3Shine);
        var filter3Name = m_proom.m_filters[2].getName();
        if (Filter3ButtonLabel != null)
            Filter3ButtonLabel.text = filter3Name;
    }
    // FILTERS -- END
    private void updateButtonsStatus(VELDETOTable table)
    {
        if (WatchButton)
            WatchButton.SetActive(false);
        if (WatchPassButton)
            WatchPassButton.SetActive(false);
        if (WatchLockButton)
            WatchLockButton.SetActive(false);
        if (JoinButton)
            JoinButton.SetActive(false);
        if (JoinPassButton)
            JoinPassButton.SetActive(false);
        if (JoinLockButton)
            JoinLockButton.SetActive(false);

        if (WatchButton2)
            WatchButton2.SetActive(false);
        if (WatchPassButton2)
            WatchPassButton2.SetActive(false);
        if (WatchLockButton2)
            WatchLockButton2.SetActive(false);
        if (JoinButton2)
            JoinButton2.SetActive(false);
        if (JoinPassButton2)
            JoinPassButton2.SetActive(false);
        if (JoinLockButton2)
            JoinLockButton2.SetActive(false);

        if (table == null)
            return;

        // The balance is read once and used for both sets.
        long balance = LGApplication.app().session().balance();
        if (!table.m_private)
        {
            if (WatchButton)
                WatchButton.SetActive(table.m_observe);
            if (WatchLockButton)
                WatchLockButton.SetActive(!table.m_observe);
            if (JoinButton)
                JoinButton.SetActive(true);

            // A full table or a bet above the balance swaps the join button for the locked one.
            if ((table.m_placeFree == 0) || (table.m_bet > balance))
            {
                if (JoinButton)
                    JoinButton.SetActive(false);
                if (JoinLockButton)
                    JoinLockButton.SetActive(true);
            }
        }
        else
        {
            if (WatchPassButton)
                WatchPassButton.SetActive(table.m_observe);
            if (WatchLockButton)
                WatchLockButton.SetActive(!table.m_observe);
            if (JoinPassButton)
                JoinPassButton.SetActive(true);

            if ((table.m_placeFree == 0) || (table.m_bet > balance))
            {
                if (JoinPassButton)
                    JoinPassButton.SetActive(false);
                if (JoinLockButton)
                    JoinLockButton.SetActive(true);
            }
        }

        // The second set follows exactly the same rules as the first.
        if (!table.m_private)
        {
            if (WatchButton2)
                WatchButton2.SetActive(table.m_observe);
            if (WatchLockButton2)
                WatchLockButton2.SetActive(!table.m_observe);
            if (JoinButton2)
                JoinButton2.SetActive(true);

            if ((table.m_placeFree == 0) || (table.m_bet > balance))
            {
                if (JoinButton2)
                    JoinButton2.SetActive(false);
                if (JoinLockButton2)
                    JoinLockButton2.SetActive(true);
            }
        }
        else
        {
            if (WatchPassButton2)
                WatchPassButton2.SetActive(table.m_observe);
            if (WatchLockButton2)
                WatchLockButton2.SetActive(!table.m_observe);
            if (JoinPassButton2)
                JoinPassButton2.SetActive(true);

            if ((table.m_placeFree == 0) || (table.m_bet > balance))
            {
                if (JoinPassButton2)
                    JoinPassButton2.SetActive(false);
                if (JoinLockButton2)
                    JoinLockButton2.SetActive(true);
            }
        }
    }

    /// <summary>
    /// The navbar's first option button acts as the create button.
    /// </summary>
    protected override void onNavbarOption1ButtonPress()
    {
        base.onNavbarOption1ButtonPress();

        onCreateTouch();
    }

    /// <summary>
    /// When the user presses "Create" button.
    /// </summary>
    public void onCreateTouch()
    {
        // Below a balance of 2500 it opens LGSBalance; otherwise it opens LGSGame with a new table
        // that has id 0 and is not marked for quick play.
        if (LGApplication.app().session().balance() < 2500)
        {
            m_navigator.gotoScene("LGSBalance");
            return;
        }

        updateLocationCreate();

        VELDETOTable tableCreate = new VELDETOTable(m_room.m_handle, m_room.m_id, 0);
        tableCreate.m_wantToQuickPlay = false;
        m_navigator.gotoScene("LGSGame", tableCreate);
    }

    /// <summary>
    /// Same as onCreateTouch, except that a low balance opens LGSBank.
    /// </summary>
    public void onCreateTouch2()
    {
        if (LGApplication.app().session().balance() < 2500)
        {
            m_navigator.gotoScene("LGSBank");
            return;
        }

        updateLocationCreate();

        VELDETOTable tableCreate = new VELDETOTable(m_room.m_handle, m_room.m_id, 0);
        tableCreate.m_wantToQuickPlay = false;
        m_navigator.gotoScene("LGSGame", tableCreate);
   }

    /// <summary>
    /// When the user presses "Orders" button.
    /// </summary>
    public void onOrdersTouch()
    {
        m_navigator.gotoScene("LGSNotAvailable");
    }

    /// <summary>
    /// When the user presses "Play Quick" button.
    /// </summary>
    public void onQuickPlay()
    {
        // The new table is loaded through readTableFromFile and flagged for quick play before
        // LGSGame opens.
        if (LGApplication.app().session().balance() < 2500)
        {
            m_navigator.gotoScene("LGSBalance");
            return;
        }
        updateLocationCreate();

        VELDETOTable tableCreate = new VELDETOTable(m_room.m_handle, m_room.m_id, 0);
        tableCreate.readTableFromFile();
        tableCreate.m_wantToQuickPlay = true;
        m_navigator.gotoScene("LGSGame", tableCreate);
    }
    /// <summary>
    /// When the user presses "Play Quick" button.
    /// </summary>
    public void onQuickPlay(int index)
    {
        // Indices outside m_quicks are ignored, and the balance check comes after the index check.
        // This method does not navigate itself: it opens the game's quick convention view over the
        // modal place with a table whose convention XML is built from the entry, and navigation
        // follows in onApplyQuickConvention.
        if (m_room.m_quicks == null)
            return;
        if (index < 0 || m_room.m_quicks.Length <= index)
            return;

        var quick = m_room.m_quicks[index];

        if (LGApplication.app().session().balance() < 2500)
        {
            m_navigator.gotoScene("LGSBalance");
            return;
        }
        // quick game goes here
        VELDETOTable tableCreate = new VELDETOTable(m_room.m_handle, m_room.m_id, 0);
        tableCreate.m_convention.m_xml = new LGData(quick);
        LGGameDescription gameDescription = PeltaTiatorage.getGameDescription(m_room.m_handle);
        m_quickView = gameDescription.GameQuickConventionView.instantiate<EVRONIAObject>(EVRONIARoot.current.ModalPlace);
        m_quickView.create(tableCreate);
    }

    /// <summary>
    /// Error events are ignored. Otherwise the event's m_data is the table to open, and the open
    /// convention view is closed before navigating.
    /// </summary>
    public void onApplyQuickConvention(LGEvent e)
    {
        if (e.isError())
        {
            return;
        }
        VELDETOTable table = (VELDETOTable)e.m_data;

        if (m_quickView != null)
        {
            m_quickView.retire(true);
            m_quickView = null;
        }

        m_navigator.gotoScene("LGSGame", table);
    }

    /// <summary>
    /// When the user presses "Watch" button.
    /// </summary>
    public void onWatch()
    {
        // Needs a selected table that allows observers. Private tables use the Pass variant so the
        // room entry survives the password step.
        VELDETOTable table = m_proom.tableSelect();
        if (table == null)
            return;
        if (!table.m_observe)
            return;
        if (!table.m_private)
            updateLocationWatch();
        else
            updateLocationWatchPass();

        table.m_wantToWatch = true;
        open(table);
    }

    /// <summary>
    /// When the user presses "Join" button.
    /// </summary>
    public void onJoin()
    {
        // Needs a free place; the bet is checked against the balance later, in doOpen.
        VELDETOTable table = m_proom.tableSelect();
        if (table == null)
            return;
        if (table.m_placeFree == 0)
            return;
        if (!table.m_private)
            updateLocationPlay();
        else
            updateLocationPlayPass();

        table.m_wantToWatch = false;
        open(table);
    }

    /// <summary>
    /// Next we going into a table info window.
    /// </summary>
    public void onTableInfo()
    {
        // Does nothing unless the info panel currently holds a table.
        if (TableInfo.m_table != null)
        {
            updateLocationInfo();
            m_navigator.gotoScene("LGSTableInfo", TableInfo.m_table);
        }
    }

    /// <summary>
    /// When force is false and the panel already shows a table with the same id, nothing is
    /// rebuilt. update(true) passes force to rebuild it anyway.
    /// </summary>
    public void showTableInfo(VELDETOTable table, bool force)
    {
        if (!force)
        {
            if (TableInfo.m_table != null)
            {
                if (TableInfo.m_table.m_id == table.m_id)
                    return;
            }
        }

        TableInfo.createTableInfo(table, this);
        updateButtonsStatus(table);
    }

    public void hideTableInfo()
    {
        TableInfo.clearTableInfo();
        updateButtonsStatus(null);
    }

    /// <summary>
    /// Next we going into a game.
    /// </summary>
    /// <param name="table">Table which will be a point for game scene.</param>
    public void open(VELDETOTable table)
    {
        // A null table is ignored. Private tables open a password modal whose join delegate calls
        // doOpen with the table.
        if (table != null)
        {
            if (!table.m_private)
            {
                doOpen(table);
            }
            else
            {
                EVRONIAModalTablePassword modal = LGApplication.app().modalmanager().modalShow(typeof(EVRONIAModalTablePassword)) as EVRONIAModalTablePassword;
                modal.m_table = table;
                modal.onJoinPressDelegate = doOpen;
            }
        }
    }

    private void doOpen(VELDETOTable table)
    {
        long balance = LGApplication.app().session().balance();
        // A bet above the balance blocks only playing, not watching, and leads to LGSBalance.
        if ((table.m_bet > balance) && !table.m_wantToWatch)
        {
            m_navigator.gotoScene("LGSBalance");
            return;
        }
        m_navigator.gotoScene("LGSGame", table);
    }

    /// <summary>
    /// Reapplies the filters and rebuilds the list. With force, it evaluates the empty-list
    /// invitation; without it, the invitation stays hidden, which is the case before data arrives
    /// and after a room_info error.
    /// </summary>
    private void update(bool force)
    {
        if (m_collection == null)
            return;

        resetFilters();
        m_collection.update();
        updateFiltersNames();

        // The info panel is touched only while something is selected; a selection whose table is
        // gone hides it.
        if (m_proom.isAnySelect())
        {
            VELDETOTable table = m_proom.tableSelect();
            if (table != null)
                showTableInfo(table, force);
            else
                hideTableInfo();
        }

        if (force)
        {
            updateTextInvintations();
        }
        else
        {
            CollectionInvitationLabel.gameObject.SetActive(false);
            CollectionInvitationCreateButton.SetActive(false);
        }
    }

    /// <summary>
    /// The invitation appears only when m_presentationTables is empty. Its text depends on the
    /// balance: under 2500 it uses the Balance key, from 2500 to 9999 the Balance2 key, and
    /// otherwise the default key. Example: a balance of 5000 picks Balance2 for the text and the
    /// default key for the button.
    /// </summary>
    public void updateTextInvintations()
    {
        CollectionInvitationLabel.gameObject.SetActive(false);
        CollectionInvitationCreateButton.SetActive(false);

        if (m_proom.m_presentationTables.count() == 0)
        {
            CollectionInvitationLabel.gameObject.SetActive(true);
            CollectionInvitationLabel.text = (LGApplication.app().session().balance() < 2500) ? localizable("quick.CollectionTextInvitationBalance", "") : ((LGApplication.app().session().balance() < 10000) ? localizable("quick.CollectionTextInvitationBalance2", "") : localizable("quick.CollectionTextInvitation", ""));
            CollectionInvitationCreateButton.SetActive(true);
            CollectionInvitationCreateButtonLabel.text = (LGApplication.app().session().balance() < 2500) ? localizable("quick.CollectionTableCreateButtonBalance", "Create table") : localizable("quick.CollectionTableCreateButton", "Create table");
        }
    }

    /// <summary>
    /// Show competition tab from table list.
    /// </summary>
    public void showCompetitionTab()
    {
        // topTab is optional here but required by the show*Tab methods below.
        tableInfoTab.SetActive(false);
        competitionTab.SetActive(true);
        if (topTab != null)
        {
            topTab.SetActive(false);
        }
    }
    /// <summary>
    /// Show info tab from table list.
    /// </summary>
    public void showInfoTab()
    {
        // Touches only these two tabs and no selection markers.
        tableInfoTab.SetActive(true);
        competitionTab.SetActive(false);
    }

    /// <summary>
    /// Each of these tab methods activates one marker and one content tab and requires every tab
    /// and marker to be assigned.
    /// </summary>
    public void showTableInfoTab()
    {
        tableInfoSelection.SetActive(true);
        absoluteSelection.SetActive(false);
        progressSelection.SetActive(false);
        topSelection.SetActive(false);
        top2Selection.SetActive(false);
        tableInfoTab.SetActive(true);
        competitionTab.SetActive(false);
        topTab.SetActive(false);
        top2Tab.SetActive(false);
    }

    public void showTopTab()
    {
        tableInfoSelection.SetActive(false);
        absoluteSelection.SetActive(false);
        progressSelection.SetActive(false);
        topSelection.SetActive(true);
        top2Selection.SetActive(false);
        tableInfoTab.SetActive(false);
        competitionTab.SetActive(false);
        topTab.SetActive(true);
        top2Tab.SetActive(false);

        // A null m_list.m_owner marks a list that has not been opened yet, so the list loads only
        // once per scene instance.
        if (TopRate != null && TopRate.m_list.m_owner == null)
        {
            TopRate.m_list.m_owner = TopRate;
            TopRate.topOpen(m_room.m_handle, true);
        }
    }

    public void showTop2Tab()
    {
        tableInfoSelection.SetActive(false);
        absoluteSelection.SetActive(false);
        progressSelection.SetActive(false);
        topSelection.SetActive(false);
        top2Selection.SetActive(true);
        tableInfoTab.SetActive(false);
        competitionTab.SetActive(false);
        topTab.SetActive(false);
        top2Tab.SetActive(true);

        if (TopWin != null && TopWin.m_list.m_owner == null)
        {
            TopWin.m_list.m_owner = TopWin;
            TopWin.topOpen(m_room.m_handle, true);
        }
    }

    /// <summary>
    /// Show competition tab from table info.
    /// </summary>
    public void showAbsoluteTab()
    {
        // showAbsoluteTab and showProgressTab both show the competition tab and differ only in
        // their selection marker.
        tableInfoSelection.SetActive(false);
        absoluteSelection.SetActive(true);
        progressSelection.SetActive(false);
        topSelection.SetActive(false);
        top2Selection.SetActive(false);
        tableInfoTab.SetActive(false);
        competitionTab.SetActive(true);
        topTab.SetActive(false);
        top2Tab.SetActive(false);
    }
    /// <summary>
    /// Show competition tab from table info.
    /// </summary>
    public void showProgressTab()
    {
        tableInfoSelection.SetActive(false);
        absoluteSelection.SetActive(false);
        progressSelection.SetActive(true);
        topSelection.SetActive(false);
        top2Selection.SetActive(false);
        tableInfoTab.SetActive(false);
        competitionTab.SetActive(true);
        topTab.SetActive(false);
        top2Tab.SetActive(false);
    }

    public void showTops()
    {
        m_navigator.gotoScene("LGSTop");
    }

    public override void onHardBackButtonPress()
    {
        // An open quick convention view takes the hard back press and is closed instead of leaving
        // the scene.
        if (m_quickView != null)
        {
            m_quickView.retire(true);
            m_quickView = null;
            return;
        }

        base.onHardBackButtonPress();
    }

    /// <summary>
    /// Collection of table views.
    /// </summary>
    [HideInInspector]
    protected EVRONIAQuickCollection m_collection;
    /// <summary>
    /// Not null while a quick convention view is open; onApplyQuickConvention and
    /// onHardBackButtonPress clear it.
    /// </summary>
    [HideInInspector]
    protected EVRONIAObject m_quickView;

    /// <summary>
    /// Room information.
    /// </summary>
    public VELDETORoom m_room;

    /// <summary>
    /// Created once in OnLGSceneCreate and cleaned in OnLGSceneDestroy; its m_room is reassigned on
    /// every open.
    /// </summary>
    public LGPMRoom m_proom;
    /// <summary>
    /// Flag which tells us when the scene will be in room.
    /// </summary>
    private bool m_isInRoom;
    /// <summary>
    /// Flag which tells us when the scene will be actually entered into the room on server.
    /// </summary>
    private bool m_isInRoomYet;
    /// <summary>
    /// Flag which tells us when we use room_update.
    /// </summary>
    private int m_segueWithServerNotification;
    /// <summary>
    /// Flag that opens when owner of client pressed backButton or navbarButton
    /// </summary>
    private bool m_inDeathProcess;
    /// <summary>
    /// Flag helps to show modalWarningWindow only if user was off for 10 min
    /// </summary>
    public static long m_wasInRoom = 0;

    //84.02.08 - iPad Pro
    private bool m_correctAspectRatio = false;
    /// <summary>
    /// True only while OnLGSceneResize is writing WrapperPlace.
    /// </summary>
    private bool m_applying = false;
}
