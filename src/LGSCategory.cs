/*
 * Shows one category as a fixed grid of cells for its subcategories, rooms and quick rooms, pads
 * the rest with empty cells, and displays per-cell and total user counts. On create it sizes the
 * grid, builds cells in m_category.m_order and subscribes to contact and lobby update events. On
 * open it asks the server for counts of every room path; both that reply and pushed updates go
 * through updateInfo. Presses are routed by cell type and category or room type to scenes, URLs,
 * web-bridge targets or game downloads, which share m_downloadRoom across async callbacks.
 */
using System.Collections.Generic;
using System;
using SoftMasking;
using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Models;
using SELSALIO.Common;
using SELSALIO.Config;
using SELSALIO.Modules.Prefab;
using SELSALIO.Common.Events;
using SELSALIO.Modules.Session;
using SELSALIO.Modules.Navigator;

public class LGSCategory : EVRONIASceneBase 
{
    /// <summary>
    /// Keys are the dotted room path for rooms, that path plus the order key for quicks, and the
    /// category path for subcategories; Add throws on a duplicate key.
    /// </summary>
    protected Dictionary<string, EVRONIACategoryCell> m_menuElems;
	
    [SerializeField]
	protected EVRONIAObject categoryCellPrefab;
	[SerializeField]
	protected EVRONIAObject roomCellPrefab;
    [SerializeField]
    protected EVRONIAObject quickCellPrefab;

    [SerializeField]
	protected EVRONIAObject emptyCellPrefab;

    [SerializeField]
	protected GridLayoutGroup GridLayOutGroup;

    [SerializeField]
    protected GridLayoutGroup scalableGrid;

    /// <summary>
    /// Grid size in cells. onScreen swaps x and y between rows and columns by orientation, and
    /// updateCells pads up to x*y slots.
    /// </summary>
    [SerializeField]
    protected Vector2 grid;

    [SerializeField]
	protected Text m_playersCount;

    [SerializeField]
    protected Text m_empty;

    /// <summary>
    /// Set before downloadGame, and read later by doDownloadGame and onSceneAssetLoad from async
    /// callbacks.
    /// </summary>
    protected VELDETORoom m_downloadRoom;
    protected string m_externalPath;
    /// <summary>
    /// Static, so the last category scene created or opened overwrites it for every instance.
    /// </summary>
    public static VELDETOCategory m_category;

    /// <summary>
    /// Quick convention view opened by onCellPress1. It is retired on close, on destroy, or when a
    /// convention is applied.
    /// </summary>
    protected EVRONIAObject m_quickView;

	/// <summary>
	/// Wraps each prefab instance in a bare holder under scalableGrid when that is assigned,
	/// otherwise under GridLayOutGroup. Returns null if the instance has no EVRONIACategoryCell
	/// component.
	/// </summary>
	protected EVRONIACategoryCell CreateCell(EVRONIAObject prefab)
	{
        EVRONIACategoryCell cell;
        RectTransform childRect;
        if (scalableGrid==null)
        {
            childRect = CreateChildrenGameObject(GridLayOutGroup.GetComponent<RectTransform>());
            GameObject ItemObject = prefab.instantiate();
            // With false the instance keeps its prefab local layout instead of its world position.
            ItemObject.transform.SetParent(childRect, false);
            cell = ItemObject.GetComponent<EVRONIACategoryCell>();
        }
        else
        {
            childRect = CreateChildrenGameObject(scalableGrid.GetComponent<RectTransform>());
            GameObject ItemObject = prefab.instantiate();
            ItemObject.transform.SetParent(childRect, false);
            cell = ItemObject.GetComponent<EVRONIACategoryCell>();
        }

        return cell;
	}

	// The grid sizes this holder as one of its cells.
	protected RectTransform CreateChildrenGameObject(RectTransform parent)
	{
        // The holder is parented with worldPositionStays false, so it takes local coordinates
        // under the grid.
        RectTransform child = new GameObject("cell", typeof(RectTransform)).GetComponent<RectTransform>();
        child.SetParent(parent, false);
        return child;
	}
	

    protected override void OnLGSceneCreate () 
    {
        base.OnLGSceneCreate();

        // Zeros are passed because onScreen reads the grid rect, not its parameters.
        onScreen(0.0f, 0.0f);


		m_category = m_context as VELDETOCategory;
		// A context that is not a category leaves only the unknown caption and empty label, with
		// no cells and no event subscriptions.
		if( m_category == null )
		{
            setCaption(localizable("lobby.unknown", "Unknown"));
            if(m_empty!=null)
                m_empty.text = localizable("lobby.empty");
            return;
		}

        setCaption(localizable("lobby."+ m_category.m_title, "Main menu"));

        // Must exist before updateCells, which clears and fills it.
        m_menuElems = new Dictionary<string, EVRONIACategoryCell>();
        // Contact changes refresh the contact counter, and lobby_update pushes refresh all counts.
        eventSign( LGApplication.app().contact().eventName(), onContactEvent );
        eventSign("/lobby/lobby_update", onGameListUpdate);
        
        updateCells();
        // A game list cached on this category by a parent scene's updateInfo is applied at once,
        // before the server reply arrives.
        if( m_category.m_gameList!=null )
        {
            updateInfo( m_category.m_gameList );
        }
    }

    protected override void OnLGSceneOpen()
    {
        base.OnLGSceneOpen();

        // Read again on open, since another scene instance may have overwritten the shared static
        // field after create.
        m_category = m_context as VELDETOCategory;
        gameList();
        eventSign("/game/quick/apply_quick_convention", onApplyQuickConvention);
        
    }

    protected override void OnLGSceneClose()
	{
        base.OnLGSceneClose();

        // The quick view is retired here and on destroy, so it does not stay open after the scene
        // leaves.
        if (m_quickView != null)
        {
            m_quickView.retire();
            m_quickView = null;
        }

        eventUnsign("/game/quick/apply_quick_convention", onApplyQuickConvention);
    }

    protected override void OnLGSceneDestroy()
    {
        base.OnLGSceneDestroy();

        if (m_quickView != null)
        {
            m_quickView.retire();
            m_quickView = null;
        }
    }

    /// <summary>
    /// The parameters are ignored; cell size comes from the grid rect minus padding and spacing.
    /// When height exceeds width, grid.x is the row count, otherwise it is the column count. For
    /// example, a 1000×600 area with grid (4,2) and spacing 10 gives 4 columns and 2 rows, with
    /// width (1000-30)/4 = 242.5 and height (600-10)/2 = 295.
    /// </summary>
    protected override void onScreen(float screenWidth, float screenHeight)
	{
        Rect rect = GridLayOutGroup.GetComponent<RectTransform>().rect;
        float WidthArea = rect.width - GridLayOutGroup.padding.left - GridLayOutGroup.padding.right;
        float HeightArea = rect.height - GridLayOutGroup.padding.bottom - GridLayOutGroup.padding.top;
        
        int rowCount;
        int columnCount;
        if (HeightArea > WidthArea) { rowCount = (int)grid.x; columnCount = (int)grid.y; }
        else { rowCount = (int)grid.y; columnCount = (int)grid.x; }

        WidthArea -= GridLayOutGroup.spacing.x * (columnCount - 1);
        HeightArea -= GridLayOutGroup.spacing.y * (rowCount - 1);
        float cellWidth = WidthArea / columnCount;
        float cellHeight = HeightArea / rowCount;
        GridLayOutGroup.cellSize = new Vector2(cellWidth, cellHeight); 
        GridLayOutGroup.constraintCount = columnCount;
    }

	/// <summary>
	/// Each order key can yield up to three cells: a room, a quick and a subcategory cell,
	/// depending on which maps hold the key. Each cell gets its model, a press handler and a hidden
	/// counter, then update fills it. A subcategory titled "main" is skipped.
	/// </summary>
	protected virtual void updateCells()
	{
		if( m_menuElems.Count > 0 )
		{
			// Only the dictionary is cleared; grid children already created stay in place.
			m_menuElems.Clear();
		}

		int i = 0;

		for (; i < m_category.m_order.Count; i++)
		{
			string key = m_category.m_order[i];
			if( m_category.m_rooms.ContainsKey( key ) )
			{

                VELDETORoom room = m_category.m_rooms[key];
				EVRONIACategoryCollectionRoomCell rcell = CreateCell( roomCellPrefab ).GetComponent<EVRONIACategoryCollectionRoomCell>();
				m_menuElems.Add(room.path("."), rcell);
                rcell.m_room = room;
				rcell.OnButtonPress = onCellPress;
                rcell.showCounter( false );
                rcell.update();
			}
            if (m_category.m_quicks.ContainsKey(key))
            {

                VELDETORoom quickRoom = m_category.m_quicks[key];
                EVRONIACategoryCollectionQuickCell qcell = CreateCell(quickCellPrefab).GetComponent<EVRONIACategoryCollectionQuickCell>();
                m_menuElems.Add(quickRoom.path(".") + key, qcell);
                qcell.m_room = quickRoom;
                qcell.m_key = key;
                qcell.OnButtonPress = onCellPress1;
                qcell.OnButtonPress2 = onCellPress2;
                qcell.showCounter(false);
                qcell.update();
            }
            if ( m_category.m_subcategories.ContainsKey( key ) )
			{
				VELDETOCategory category = m_category.m_subcategories[key];
                if (category.m_title == "main")
                    continue;
				EVRONIACategoryCollectionCategoryCell ccell = CreateCell( categoryCellPrefab ).GetComponent<EVRONIACategoryCollectionCategoryCell>();
				m_menuElems.Add(category.m_path, ccell);
				ccell.m_category = category;
				ccell.OnButtonPress = onCellPress;
                ccell.showCounter( false );                
                ccell.update();
			}
			
		}
		
        
		// i continues from the order count, so the padding counts keys, not created cells. Grid
		// (3,4) with 5 keys adds 7 empty cells, and more keys than slots adds none.
		for (; i < grid.x*grid.y; i++)
		{
            CreateCell( emptyCellPrefab );
		}

       
        // The empty label shows only when no cell was registered.
        if(m_empty!=null)
            m_empty.text = m_menuElems.Count == 0 ? localizable("lobby.empty") : "";
	}

    
    /// <summary>
    /// Each entry is "key:value", and entries without a colon are skipped. A room or quick whose
    /// dotted path equals the key takes the first comma-separated value, so "a.b:12,3" sets 12. For
    /// key "contact", rooms with handle "contact" take the whole text after the colon.
    /// </summary>
    protected virtual void updateInfo( string[] rooms )
    {
        int users = 0;
        // Reads this scene's own context rather than the shared static field.
        VELDETOCategory category = m_context as VELDETOCategory;
        foreach (string str in rooms)
        {
            if (!str.Contains(":"))
                continue;

            string key = str.Substring(0, str.IndexOf(':'));
            foreach (VELDETORoom r in category.allRooms())
            {
                if (key.Equals("contact") && r.m_handle.Equals("contact"))
                {
                    r.m_userCount = LGCommon.stringToInt(str.Substring(str.IndexOf(':') + 1));
                    continue;
                }
                if (r.path(".") != key)
                    continue;

                r.m_userCount = LGCommon.stringToInt(str.Substring(str.IndexOf(':') + 1).Split(',')[0]);
            }

            foreach (VELDETORoom r in category.allQuicks())
            {
                
                if (r.path(".") != key)
                    continue;

                r.m_userCount = LGCommon.stringToInt(str.Substring(str.IndexOf(':') + 1).Split(',')[0]);
            }
        }

        // Category cells sum their rooms' counts and cache the whole list on their category; room
        // cells show their room's count. Both add to the scene total, while quick cells show a
        // count that is not added to it.
        foreach (EVRONIACategoryCell cell in m_menuElems.Values)
        {
            if (cell as EVRONIACategoryCollectionCategoryCell != null)
            {
                VELDETOCategory c = (cell as EVRONIACategoryCollectionCategoryCell).m_category;
                int allUsers = 0;
                c.m_gameList = rooms;
                foreach (VELDETORoom r in c.allRooms())
                {
                    allUsers += r.m_userCount;
                }
                cell.setCounter(allUsers);
                users += allUsers;
            }

            else if (cell as EVRONIACategoryCollectionRoomCell != null)
            {
                EVRONIACategoryCollectionRoomCell rcell = cell as EVRONIACategoryCollectionRoomCell;
                VELDETORoom room = rcell.m_room;
                if (room.m_handle.Equals("contact"))
                {
                    rcell.setCounter(room.m_userCount);
                }
                else
                {
                    rcell.setCounter(room.m_userCount);
                }
                users += room.m_userCount;
                
            }
            else if (cell as EVRONIACategoryCollectionQuickCell != null)
            {
                EVRONIACategoryCollectionQuickCell qcell = cell as EVRONIACategoryCollectionQuickCell;
                VELDETORoom room = qcell.m_room;
                qcell.setCounter(room.m_userCount);
                qcell.showCounter(true);

            }
        }
        

        if(m_playersCount!=null)
        {
            // m_context equals m_category only in the scene opened last, because m_category is static.
            if (m_context == m_category &&(m_category.m_type == "pointOther" || m_category.m_name == "other"))
                m_playersCount.text = localizable("lobby.other_games");
            else
                m_playersCount.text = localizable("lobby.players_count") + users.ToString();
        }
        
    }

    /// <summary>
    /// Pushed lobby update whose info attribute uses the same semicolon-separated entries; a
    /// missing attribute leaves the counts unchanged.
    /// </summary>
    public void onGameListUpdate(LGEvent e)
    {
        if (e.isError())
            return;

        LGSessionRequest request = (LGSessionRequest)e.m_data;
        if (request.isError())
            return;

        string info = request.cmd().attrStr("handle_set.point.info");
        if (info != null)
        {
            string[] rooms = info.Split(';');
            LGApplication.app().modalmanager().modalWaitHide(false);
            updateInfo(rooms);
        }
        
    }

    protected void onContactEvent(LGEvent e)
    {        
        // Sets the contact.1 room in the global lobby tree and this scene's matching cell to the
        // current number of contacts.
        if(LGSLobby.s_lobby.roomDeepFind("contact.1")!=null)
            LGSLobby.s_lobby.roomDeepFind("contact.1").m_userCount = LGApplication.app().contact().m_usersContact.Count;            

        if (m_menuElems.ContainsKey("contact.1"))
        {
            m_menuElems["contact.1"].setCounter(LGApplication.app().contact().m_usersContact.Count);
        }
    }
	

    public override void onHardBackButtonPress ()
    {
        // The hardware back button opens the exit modal instead of navigating back.
        LGApplication.app().modalmanager().modalShow(typeof(EVRONIAModalExit));
    }

    protected override void onWakeTry()
	{}

    /// <summary>
    /// Category cells branch on m_type, except pointsget, which matches on m_name, and any other
    /// type opens a nested category scene. Room cells branch on the room type. Both tunnel kinds
    /// first require a balance of at least 2500, else they go to the balance scene. After that, an
    /// included game opens directly, a game with an available asset is downloaded, and anything
    /// else reaches the error scene.
    /// </summary>
    protected virtual void onCellPress( EVRONIACategoryCell cell )
	{
		if( cell as EVRONIACategoryCollectionCategoryCell != null )
		{
			//категория
			VELDETOCategory category = (cell as EVRONIACategoryCollectionCategoryCell).m_category;
			if( category.m_type.Equals("userfind") )
			{
				m_navigator.gotoScene("LGSCommunication", "find");
			}
            else if (category.m_type.Equals("profile"))
            {
                m_navigator.gotoScene("LGSProfile");
            }
            else if (category.m_type.Equals("profile2"))
            {
                ((m_layout as EVRONIALayoutNavbar).navBar as EVRONIANavBarLobby).onProfileButtonPress();
            }
            else if (category.m_type.Equals("top"))
			{
				m_navigator.gotoScene("LGSTop");
			}
			else if( category.m_type.Equals("bugreport") )
			{
				m_navigator.gotoScene("LGSCommunication", "bugreport");
			}
			else if( category.m_type.Equals("help") )
			{
				m_navigator.gotoScene("LGSHelpTopic");
			}
            else if (category.m_type.Equals("bank"))
            {
                m_navigator.gotoScene("LGSBank");
            }          
            else if (category.m_name.Equals("pointsget"))
            {
                LGApplication.app().modalmanager().modalShow(typeof(EVRONIAModalPointsget));
            }
            else if (category.m_type.Equals("url"))
            {
                logMsg("OPEN URL" + category.m_name);
                // Stored for showExternalModal1.
                m_externalPath = category.m_name;
                Application.OpenURL(m_externalPath);
                return;
            }
            else if (category.m_type.Equals("other"))
            {
                logMsg("OPEN URL" + category.m_name);
                Application.OpenURL(category.m_name);
                return;
            }
            else if (category.m_type.Equals("script"))
            {
                logMsg("script " +category.m_name);                
                if (LGApplication.app().webBridge().jsTargetShow("lobby", category.m_name, LGApplication.app().session().infoUrlParam()) != null)
                    m_navigator.gotoScene("LGSDownloadingWeb");
                else
                    m_navigator.gotoScene("LGSError", LGError.errorTargetShowFailed);
            }
            else if (category.m_type.Equals("script_flash"))
            {
                logMsg("script flash"+category.m_name);
                // m_name must be "target;param"; any other part count does nothing.
                string[] list = category.m_name.Split(';');
                if (list.Length != 2)
                    return;
                if (LGApplication.app().webBridge().jsTargetShow("lobby", list[0], LGApplication.app().session().infoUrlParam(list[1])) != null)
                    m_navigator.gotoScene("LGSDownloadingWeb");
                else
                    m_navigator.gotoScene("LGSError", LGError.errorTargetShowFailed);
            }
            else if (category.m_type.Equals("script_canvas"))
            {
                logMsg("script canvas" + category.m_name);
                string[] list = category.m_name.Split(';');
                string result="";
                // Unlike script_flash, a name without exactly two parts is passed whole with the
                // default URL parameters.
                if (list.Length==2)
                    result = LGApplication.app().webBridge().jsTargetShow("lobby", list[0], LGApplication.app().session().infoUrlParam(list[1]));
                else
                    result = LGApplication.app().webBridge().jsTargetShow("lobby", category.m_name, LGApplication.app().session().infoUrlParam());
                if ( result != null)
                    m_navigator.gotoScene("LGSDownloadingWeb");
                else
                    m_navigator.gotoScene("LGSError", LGError.errorTargetShowFailed);
            }
            else if (category.m_type.Equals("tunnel"))
            {
                if (LGApplication.app().session().balance() < 2500L)
                {
                    m_navigator.gotoScene("LGSBalance");
                    return;
                }
                if (LGConfig.isIncludedGame(category.m_path))
                {
                    m_navigator.gotoScene("LGSGame", new VELDETOTable(category.m_path, 1, 0));
                }
                else
                if (LGApplication.app().assets().hasAvailableAsset(category.m_path, "game"))
                {
                    // Wrapped in a room with id 0 so the shared download path can read its handle.
                    m_downloadRoom = new VELDETORoom(0, category.m_path);
                    downloadGame();
                }
                else
                {
                    logErr("Game is not supported!");
                    m_navigator.gotoScene("LGSError",LGError.errorNotImplementedGame);
                }
            }
            else
            {
                m_navigator.gotoScene("LGSCategory", category);
            }
		}
        else if (cell as EVRONIACategoryCollectionRoomCell != null)
        {
            VELDETORoom room = (cell as EVRONIACategoryCollectionRoomCell).m_room;
            if (room.m_type.Equals("chat"))
            {
                m_navigator.gotoScene("LGSChat");
            }
            else if (room.m_type.Equals("contact"))
            {
                eventSend(LGNavigatorBase.eventNavigation, "contact");
            }
            else if (room.m_type.Equals("room"))
            {
                // Plain rooms skip the balance check that tunnel rooms apply.
                if (LGConfig.isIncludedGame(room.m_handle))
                {
                    m_navigator.gotoScene("LGSRoom", room);
                }
                else
                if (LGApplication.app().assets().hasAvailableAsset(room.m_handle, "game"))
                {
                    m_downloadRoom = room;
                    downloadGame();
                }
                else
                {
                    logErr("Game is not supported!");
                    m_navigator.gotoScene("LGSError", LGError.errorNotImplementedGame);
                }
            }
            else if (room.m_type.Equals("tunnel_room"))
            {
                if (LGApplication.app().session().balance() < 2500L)
                {
                    m_navigator.gotoScene("LGSBalance");
                    return;
                }
                if (LGConfig.isIncludedGame(room.m_handle))
                {
                    m_navigator.gotoScene("LGSGame", new VELDETOTable(room.m_handle, 1, 0));
                }
                else
                if (LGApplication.app().assets().hasAvailableAsset(room.m_handle, "game"))
                {
                    m_downloadRoom = room;
                    downloadGame();
                }
                else
                {
                    logErr("Game is not supported!");
                    m_navigator.gotoScene("LGSError", LGError.errorNotImplementedGame);
                }
            }
        }

    }

    /// <summary>
    /// m_downloadRoom must be set first. Cached games go straight to doDownloadGame; otherwise a
    /// size request is sent and onSize continues.
    /// </summary>
    public void downloadGame()
    {
        if (LGApplication.app().assets().hasCachedGame(m_downloadRoom.m_handle))
            doDownloadGame();
        else
        {
            eventSign("event/assetstorage/size", onSize);
            LGApplication.app().assets().getSizeGame(m_downloadRoom.m_handle);
        }
        
    }

    void doDownloadGame()
    {
        // Tunnel games open the game scene without downloading; other games start the download
        // behind the downloading scene.
        if (!LGConfig.isTunnelGame(m_downloadRoom.m_handle))
        {
            eventSign("event/assetstorage/load", onSceneAssetLoad);
            LGApplication.app().assets().downloadGame(m_downloadRoom.m_handle);
            m_navigator.gotoSceneDownloading();
        }
        else
        {
            m_navigator.gotoScene("LGSGame", new VELDETOTable(m_downloadRoom.m_handle, 1, 0));
        }
    }



    void onSceneAssetLoad(LGEvent e)
    {
        // Unsubscribes first so one load runs the handler once, then leaves the downloading scene
        // for the room.
        eventUnsign("event/assetstorage/load", onSceneAssetLoad);
        m_navigator.sceneBack(false);
        m_navigator.gotoScene("LGSRoom", m_downloadRoom);
    }

    void onSize(LGEvent e)
    {
        eventUnsign("event/assetstorage/size", onSize);
        // On PC the download starts without asking; elsewhere a yes/no modal shows the size, and
        // Yes starts it.
        if (LGApplication.app().isPc())
        {
            doDownloadGame();
            return;
        }
        EVRONIAModalYesNo frame = LGApplication.app().modalmanager().modalShow(typeof(EVRONIAModalYesNo)) as EVRONIAModalYesNo;
        
        // Integer math turns bytes into whole and hundredths MB: 12345678 shows "12,34 MB" and
        // 1050000 shows "1,5 MB".
        string text = localizable("enter.download", "Download ") + (LGCommon.stringToInt(e.m_data as string) / 1000000).ToString() + "," + ((LGCommon.stringToInt(e.m_data as string) % 1000000) / 10000).ToString() + " MB?";
        string left = localizable("awards.modalDeleteYes", "Yes"); //yes													
        string right = localizable("awards.modalDeleteNo", "No"); //no
        frame.setLabes(text, left, right, localizable("enter.download_descr", "Download "));
        frame.onYesPressDelegate = doDownloadGame;
    }

    /// <summary>
    /// Main quick-cell press: after the balance check, an included game gets a table whose
    /// convention data is parsed from the cell's order key. The game's quick convention view opens
    /// in the modal area, and the chosen table returns through onApplyQuickConvention.
    /// </summary>
    protected virtual void onCellPress1(EVRONIACategoryCell cell)
    {
        if (cell as EVRONIACategoryCollectionQuickCell != null)
        {
            EVRONIACategoryCollectionQuickCell cc = cell as EVRONIACategoryCollectionQuickCell;
            //категория
            VELDETORoom room = cc.m_room;
            string convention = cc.m_key;

            if (LGApplication.app().session().balance() < 2500L)
            {
                m_navigator.gotoScene("LGSBalance");
                return;
            }
            if (LGConfig.isIncludedGame(room.m_handle))
            {
                VELDETOTable gtable = new VELDETOTable(room.m_handle, room.m_id, 0);
                gtable.m_convention.m_xml = new LGData(convention);
                LGGameDescription descr = PeltaTiatorage.getGameDescription( room.m_handle );
                m_quickView = descr.GameQuickConventionView.instantiate<EVRONIAObject>( EVRONIARoot.current.ModalPlace );
                m_quickView.create(gtable);
            }
            else
            if (LGApplication.app().assets().hasAvailableAsset(room.m_handle, "game"))
            {
                m_downloadRoom = room;
                downloadGame();
            }
            else
            {
                logErr("Game is not supported!");
                m_navigator.gotoScene("LGSError", LGError.errorNotImplementedGame);
            }
        }
    }

    /// <summary>
    /// Second quick-cell button opens the room, or downloads it, without a balance check.
    /// </summary>
    protected virtual void onCellPress2(EVRONIACategoryCell cell)
    {
        if (cell as EVRONIACategoryCollectionQuickCell != null)
        {
            //категория
            VELDETORoom room = (cell as EVRONIACategoryCollectionQuickCell).m_room;
            if (LGConfig.isIncludedGame(room.m_handle))
            {
                m_navigator.gotoScene("LGSRoom", room);
            }
            else
            if (LGApplication.app().assets().hasAvailableAsset(room.m_handle, "game"))
            {
                m_downloadRoom = room;
                downloadGame();
            }
            else
            {
                logErr("Game is not supported!");
                m_navigator.gotoScene("LGSError", LGError.errorNotImplementedGame);
            }
        }
    }

    public void onApplyQuickConvention( LGEvent e )
    {      
        if( e.isError() )
            return;

        VELDETOTable tableInfo = (VELDETOTable)e.m_data;
        // The view is retired before navigating, so it does not stay over the game scene.
        if (m_quickView != null)
        {
            m_quickView.retire();
            m_quickView = null;
        }
        m_navigator.gotoScene("LGSGame", tableInfo);
    }

    /// <summary>
    /// Sends the unique dotted paths of all rooms and quicks joined by ';', for example "a.b;a.c".
    /// The early returns also keep the trailing trim from running on an empty string.
    /// </summary>
    protected virtual void gameList()
    {
        if (m_category == null)
            return;
        
        if (m_category.allRooms().Count == 0&&m_category.allQuicks().Count==0 )
            return;

        string paths = "";
        List<string> addedPaths = new List<string>();
        foreach ( VELDETORoom r in m_category.allRooms())
        {
            if (addedPaths.Contains(r.path(".") ))
                continue;

            addedPaths.Add(r.path("."));
            paths += r.path(".") + ";";
        }
        foreach (VELDETORoom r in m_category.allQuicks())
        {
            if (addedPaths.Contains(r.path(".")))
                continue;

            addedPaths.Add(r.path("."));
            paths += r.path(".") + ";";
        }
        paths = paths.Substring(0, paths.Length - 1);
        
        LGData data = LGData.lgData("data");
        data.nodeAdd("point");
        data.attrAdd("point.path", paths);
        LGApplication.app().session().sendServer("/lobby/point_info", data, this, onGameList);
    }

    public void onGameList(LGEvent e)
    {
        // A reply after retirement is ignored, before even hiding the wait modal.
        if (isRetire())
            return;

        LGApplication.app().modalmanager().modalWaitHide(false);

        if (e.isError())
            return;

        LGSessionRequest request = (LGSessionRequest)e.m_data;
        if (request.isError())
            return;

        // Same "key:value" entries that updateInfo parses.
        string[] rooms = request.msg().attrStr("point.info").Split(';');

        updateInfo(rooms);
    }

    /// <summary>
    /// Informational modal with the same close label on both buttons and a fixed 900×600 frame.
    /// </summary>
    public void showExternalModal()
    {
        EVRONIAModalYesNo frame = LGApplication.app().modalmanager().modalShow(typeof(EVRONIAModalYesNo)) as EVRONIAModalYesNo;

        string text = localizable("lobby.modalExternalTitle", "Delete gift");
        string res = localizable("lobby.modalExternalDescr", "Delete gift");

        string left = localizable("lobby.modalExternalNo", "Close");//no
        frame.setLabes(text, left, left, res);
        frame.frame.sizeDelta = new Vector2(900.0f, 600.0f);
}

    void showExternalModal1()
    {
        // Opens the path stored by a url category press through the web bridge with localized
        // labels; an empty path does nothing.
        if (m_externalPath.Length > 0)
        {
            string text = localizable("lobby.modalJSTitle", "Delete gift");
            string left = localizable("lobby.modalJSYes", "Pass");//yes
            string right = localizable("lobby.modalJSNo", "Close");//no
            LGApplication.app().webBridge().jsWindowOpen(m_externalPath, text, left, right);
        }
    }

}
