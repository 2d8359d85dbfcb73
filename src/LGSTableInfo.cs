/*
 * Shows the details of one game table: captions, a large table view, lists of seated players and
 * watchers, convention settings, a status icon and leaderboard tabs. On each open it builds
 * m_table from the scene context. It then either asks the server for table info directly, or first
 * enters the room and asks for table info in the room-enter reply. The table-info reply fills the
 * model, sets m_isInTableInfo and calls reload, which rebuilds every view; room_update or
 * table_update events then keep the model current. Join and watch set the user's location and
 * m_wantToWatch, then go to the game scene, through a password dialog for private tables.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Models;
using SELSALIO.Game;

using SELSALIO.Modules.Navigator;
using SELSALIO.Modules.Session;
using SELSALIO.Modules.Prefab;
using UnityEngine.UI;

public class LGSTableInfo : EVRONIASceneBase, ILGNavbarSegue
{
	[SerializeField]
	protected Text Caption;
	[SerializeField]
	protected Text CaptionAdd;
	[SerializeField]
	protected RectTransform bigTablePlace;
	[SerializeField]
	protected EVRONIAObject bigTablePrefab;
	/// <summary>
	/// Created once by reloadBigTable and reused; after clearTableInfo destroys its object, Unity's
	/// null comparison treats it as null, so the next reload builds a new one.
	/// </summary>
	private EVRONIABigTable m_bigTable;
	[SerializeField]
	protected EVRONIATableInfoSectionCell playersCell;
	[SerializeField]
	protected EVRONIATableInfoSectionCell watcherCell;
	[SerializeField]
	protected EVRONIATableInfoSectionCell conventionCell;
	[SerializeField]
	protected EVRONIAObject tableInfoConventionCellPrefab;
	[SerializeField]
	protected EVRONIAObject tableInfoUserCellPrefab;
	[SerializeField]
	protected EVRONIAObject tableInfoBottomCellPrefab;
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

    [SerializeField]
    protected Image m_status;
    [SerializeField]
    protected Text m_statusText;

    [SerializeField]
	protected EVRONIACompetition Competition;
	[SerializeField]
	protected EVRONIATopUsers TopRate;
    [SerializeField]
    protected EVRONIATopUsers TopWin;

    [SerializeField]
    protected GameObject competitionTab;
    [SerializeField]
    protected GameObject topTab;
    [SerializeField]
    protected GameObject top2Tab;

    [SerializeField]
    protected GameObject absoluteSelection;
    [SerializeField]
    protected GameObject progressSelection;
    [SerializeField]
    protected GameObject topSelection;
    [SerializeField]
    protected GameObject top2Selection;

    [HideInInspector]
	public VELDETOTable m_table;
	/// <summary>
	/// Passed on to the convention cell by reloadConvention, while the players and watcher cells
	/// are given this scene instead.
	/// </summary>
	[HideInInspector]
	public ILGNavbarSegue m_scene;
	[HideInInspector]
	public string m_gameName;

	/// <summary>
	/// Becomes true only after a successful table-info reply; until then reload, onRoomUpdate and
	/// onTableUpdate do nothing, and clearTableInfo resets it.
	/// </summary>
	bool m_isInTableInfo;
	/// <summary>
	/// Set when the context has id 0, the table-info request fails or a table_del update arrives;
	/// reload then detaches the model from the big table instead of rebuilding the lists.
	/// </summary>
	bool m_isDeletedTable;

	/// <summary>
	/// Convention settings as caption/value pairs, rebuilt from the table on each successful
	/// table-info reply; while null, reloadTitle keeps both captions empty.
	/// </summary>
	Dictionary<string, string> m_convention;

	// ---------------------------------------------------------------------------

	// вызывается 1 раз (для каждой сцены) при создании сцены
	protected override void OnLGSceneCreate()
	{
		base.OnLGSceneCreate();

		// The layout wait indicator stays up until a reply or update handler calls waitHide.
		m_layout.waitShow("wait.Waiting");

		setCaption("");

		m_table = null;
		m_convention = null;

		m_isInTableInfo = false;
		m_isDeletedTable = false;

        if (WatchButtonLabel != null)
        {
            WatchButtonLabel.text = localizable("quick.WatchButtonLabel", "watch");
        }
        if (WatchPassButtonLabel != null)
        {
            WatchPassButtonLabel.text = localizable("quick.WatchButtonLabel", "watch");
        }
        if (WatchLockButtonLabel != null)
        {
            WatchLockButtonLabel.text = localizable("quick.WatchButtonLabel", "watch");
        }
        if (JoinButtonLabel != null)
        {
            JoinButtonLabel.text = localizable("quick.JoinButtonLabel", "join");
        }
        if (JoinPassButtonLabel != null)
        {
            JoinPassButtonLabel.text = localizable("quick.JoinButtonLabel", "join");
        }
        if (JoinLockButtonLabel != null)
        {
            JoinLockButtonLabel.text = localizable("quick.JoinButtonLabel", "join");
        }

		// With m_table and m_convention still null, these leave both captions empty and all six
		// action buttons hidden.
		reloadTitle();
		updateButtonsStatus();
	}

	// вызывается 1 раз при закрытии сцены
	protected override void OnLGSceneDestroy()
	{
        LGApplication.app().modalmanager().modalWaitHide(true);

        m_layout.waitHide();

		clearTableInfo();
		eventUnsignAll();

		base.OnLGSceneDestroy();
	}

	// вызывается при каждом открытии сцены (на старте и при повторе из навигатора)
	protected override void OnLGSceneOpen()
	{
		base.OnLGSceneOpen();

		// Each visit starts as not yet loaded, so update handlers ignore events until the new
		// table-info reply arrives.
		m_isInTableInfo = false;
		m_isDeletedTable = false;
		m_convention = null;

		if (m_context.GetType() == typeof(VELDETOTable))
			m_table = new VELDETOTable(m_context as VELDETOTable);

		// Any other context is passed as a string (null if it is not one) to the VELDETOTable
		// constructor.
		if (m_table == null)
			m_table = new VELDETOTable(m_context as string);

		// Id 0 means there is nothing to show: the scene clears itself and returns before any
		// request is sent or any event is subscribed.
		if (m_table.m_id == 0)
		{
			// стола нет, попытка показать информацию
			m_isDeletedTable = true;
			clearTableInfo();
			return;   
		}

		// The modal wait is shown only when the layout's own wait indicator is not already up.
		if (!m_layout.isWait())
            LGApplication.app().modalmanager().modalWaitShow("wait.Waiting");

        setCaption(localizable("tableinfo.title", "") + " " + m_table.m_id);		
		reloadTitle();
		updateButtonsStatus();

        // The location set by updateLocationPlayPass or updateLocationWatchPass makes the scene
        // request table info at once; any other location goes through room_enter first, and its
        // reply then requests table info.
        if (VELDETOUser.lgMe().m_location.Equals("showTableInfo"))
        {
            sendTableInfo();
        }
        else
        {
		    sendRoomEnter();
        }

        string eventRoomUpdate = "";

        // Outside the game the scene listens on a path built from handle and room, so handle h and
        // room 3 give /h/3/room_update; inside the game it uses the table's own path plus
        // /table_update. onWakeTry repeats this subscription.
        if (!LGApplication.app().navigator().isGame())
        {
            eventRoomUpdate = "/" + m_table.m_handle + "/" + m_table.m_room + "/room_update";

            eventSign(eventRoomUpdate, onRoomUpdate);
        }
        else
        {
            eventRoomUpdate = m_table.m_path + "/table_update";

            eventSign(eventRoomUpdate, onTableUpdate);
        }
    }
	
	// вызывается при каждом закрытии сцены (перед созданием новой из навигатора)
	protected override void OnLGSceneClose()
	{   
		base.OnLGSceneClose();

        // Only the competition subscription ends here; server event subscriptions remain until
        // clearTableInfo or eventUnsignAll removes them.
        if (Competition != null)
            Competition.unsignUpdate();
	}	

	//вызывается когда сессия говорит о том, что надо завершить все обращения к серверу, так как мы засыпаем
	protected override void onSleepTry()
	{
	}
	
	//вызывается на фактический сон
	protected override void onSleep()
	{
        // Drops every event subscription; onWakeTry rebuilds it from m_table's handle, room or
        // path.
        eventUnsignAll();
	}

	//вызывается на предварительное пробуждение
	protected override void onWakeTry()
	{
        string eventRoomUpdate = "";

        if (!LGApplication.app().navigator().isGame())
        {
            eventRoomUpdate = "/" + m_table.m_handle + "/" + m_table.m_room + "/room_update";

            eventSign(eventRoomUpdate, onRoomUpdate);
        }
        else
        {
            eventRoomUpdate = m_table.m_path + "/table_update";

            eventSign(eventRoomUpdate, onTableUpdate);
        }
    }

	//вызывается на фактическое пробуждение
	protected override void onWake()
	{
        // This wait is hidden only when one of the reply or update handlers calls modalWaitHide.
        LGApplication.app().modalmanager().modalWaitShow("wait.SessionWake");

        reloadTitle();
		updateButtonsStatus();
	}
	
	//вызывается, когда сессия говорит о том, что надо завершить все обращения к серверу, так как подключения к сети нет
	protected override void onDisconnectTry()
	{
		// Network loss and return reuse the sleep and wake handlers, so both paths share the same
		// subscription logic.
		onSleepTry();
	}
	
	//вызывается, когда отключился от сети
	protected override void onDisconnect()
	{
		onSleep();
	}
	
	//вызывается, когда надо выполнить запросы к серверу, так как подсоединился к сети
	protected override void onReconnectTry()
	{
		onWakeTry();
	}

	//вызывается, когда подсоединился к сети
	protected override void onReconnect()
	{
		onWake();
	}

	public void open(VELDETOTable table)
	{
        // A null table only refreshes the buttons. Public tables go straight to the game scene;
        // private ones open the password dialog, which calls doOpen through onJoinPressDelegate.
        if (table != null)
        {
            if (!table.m_private)
            {
                doOpen(table);
            }
            else
            {
                EVRONIAModalTablePassword mod = LGApplication.app().modalmanager().modalShow(typeof(EVRONIAModalTablePassword), null, true) as EVRONIAModalTablePassword;
                mod.m_table = table;
                mod.onJoinPressDelegate = doOpen;
            }
        }
        
        updateButtonsStatus();
    }

    void doOpen(VELDETOTable table)
    {
        m_navigator.gotoScene("LGSGame", table);
    }

    //обновить location
    public void updateLocationCreate()
    {   
        // OnLGSceneOpen reads these values back: only showTableInfo, set by the two Pass variants
        // used for private tables, makes the next open skip room_enter. updateLocationInfo leaves
        // the location unchanged.
        VELDETOUser.lgMe().m_location = "createTableInfo";
    }

    public void updateLocationPlay()
    {
        VELDETOUser.lgMe().m_location = "createTableInfo";
    }

    public void updateLocationPlayPass()
    {
        VELDETOUser.lgMe().m_location = "showTableInfo";
    }

    public void updateLocationWatch()
    {
        VELDETOUser.lgMe().m_location = "createTableInfo";
    }

    public void updateLocationWatchPass()
    {
        VELDETOUser.lgMe().m_location = "showTableInfo";
    }

    public void updateLocationInfo()
    {
    }

    /// <summary>
    /// Needs m_observe; m_wantToWatch tells the game scene whether to seat the user or
    /// let them watch.
    /// </summary>
    public void onWatch()
    {
        if (m_table == null) return; // таблица отсутствует -- выходим
        // Watching is refused when the table disallows observers, the same condition that shows
        // WatchLockButton in updateButtonsStatus.
        if (!m_table.m_observe) return;

        if (!m_table.m_private)
        {
            updateLocationWatch();
        }
        else
        {
            updateLocationWatchPass();
        }
        
        m_table.m_wantToWatch = true;
        open(m_table);
    }

    public void onJoin()
    {
        if (m_table == null) return; // таблица отсутствует -- выходим
        // Only a full table stops joining here; the bet-against-balance rule is applied in
        // updateButtonsStatus and reloadPlayers.
        if (m_table.m_placeFree == 0) return;

        if (!m_table.m_private)
        {
            updateLocationPlay();
        }
        else
        {
            updateLocationPlayPass();
        }
        
        m_table.m_wantToWatch = false;
        open(m_table);
    }

    /// <summary>
    /// This parameterless overload is the ILGNavbarSegue action the section cells call, and it does
    /// nothing here; the one-argument overload handles the server reply.
    /// </summary>
    public void onTableInfo() { }

	void updateButtonsStatus()
	{
		// Every button starts hidden, so an absent table or one with id 0 leaves no action
		// visible.
		if (WatchButton) WatchButton.SetActive(false);
        if (WatchPassButton) WatchPassButton.SetActive(false);
        if (WatchLockButton) WatchLockButton.SetActive(false);
        if (JoinButton) JoinButton.SetActive(false);
        if (JoinPassButton) JoinPassButton.SetActive(false);
        if (JoinLockButton) JoinLockButton.SetActive(false);

        if (m_table == null) return;
		if (m_table.m_id == 0) return;

        // Inside the game, both actions appear only as locked.
        if (LGApplication.app().navigator().isGame())
        {
            if (WatchLockButton) WatchLockButton.SetActive(true);
            if (JoinLockButton) JoinLockButton.SetActive(true);
            return;
        }

        long mybalance = LGApplication.app().session().balance();

        if (!m_table.m_private)
        {
            if (WatchButton) WatchButton.SetActive(m_table.m_observe);
            if (WatchLockButton) WatchLockButton.SetActive(!m_table.m_observe);
            if (JoinButton) JoinButton.SetActive(true);

            // Join shows as locked when the table is full or its bet exceeds the balance: a bet of
            // 500 with a balance of 300 hides JoinButton and shows JoinLockButton, while a bet
            // equal to the balance still allows joining.
            if (m_table.m_placeFree == 0 || m_table.m_bet > mybalance)
            {
                if (JoinButton) JoinButton.SetActive(false);
                if (JoinLockButton) JoinLockButton.SetActive(true);
            }
        }
        else
        {
            // Private tables use the Pass variants but share WatchLockButton and JoinLockButton
            // with public ones.
            if (WatchPassButton) WatchPassButton.SetActive(m_table.m_observe);
            if (WatchLockButton) WatchLockButton.SetActive(!m_table.m_observe);
            if (JoinPassButton) JoinPassButton.SetActive(true);

            if (m_table.m_placeFree == 0 || m_table.m_bet > mybalance)
            {
                if (JoinPassButton) JoinPassButton.SetActive(false);
                if (JoinLockButton) JoinLockButton.SetActive(true);
            }
        }

	}

	// отправляем на сервер запрос о входе в комнату (и об использовании уведомления)
	void sendRoomEnter()
	{
		LGData data = new LGData("data");
		data.nodeAdd("room");
		data.attrAddInt("room.id", m_table.m_room);
		data.attrAdd("room.handle", m_table.m_handle);
		data.attrAdd("room.update", "on");

        string versionOnClient = LGGames.serverVersionForGameWithName(m_table.m_handle);
        data.attrAdd("room.version", versionOnClient);

        // The reply goes to onRoomEnter, which requests table info next.
        LGApplication.app().session().sendServer("/lobby/room_enter", data, this, onRoomEnter);

    }

    void onRoomEnter(object o)
    {   
        LGSessionRequest rq = (LGSessionRequest) ((LGEvent) o).m_data;

        // Both wait indicators are hidden on every reply, including an error reply.
        LGApplication.app().modalmanager().modalWaitHide(true);

        m_layout.waitHide();

		// An error is only logged; table info is still requested, and a failure there marks the
		// table as deleted.
		if (rq.isError() || rq.msg().isNode("error")) 
        {
            int code = rq.msg().attrInt("error.code"); 
            {
                logMsg("<color=red><b>onRoomEnter</b></color> errorHasOccured - " + code);
            }
        }

        sendTableInfo(); // отправляем на сервер запрос о состоянии "таблицы, в которую только что вошли"
    }

    // отправляем на сервер запрос о состоянии "таблицы, в которую мы вошли"
    void sendTableInfo()
	{
		LGData data = new LGData("data");
		
		data.nodeAdd("table");
		data.attrAddInt("table.id", m_table.m_id);
		data.attrAddInt("table.room", m_table.m_room);
		data.attrAdd("table.handle", m_table.m_handle);

        // The reply is handled by onTableInfo(object); the table is identified by id, room and
        // handle.
        LGApplication.app().session().sendServer("/lobby/table_info2", data, this, onTableInfo);
    }

    // пришло состояние "таблицы, в которую мы вошли"
    void onTableInfo(object o)
    {
        if (m_table == null)
        {
            logErr("m_table == null!");
            return;
        }

        LGSessionRequest rq = (LGSessionRequest) ((LGEvent) o).m_data;

        LGApplication.app().modalmanager().modalWaitHide(true);

        m_layout.waitHide();
							
		// On failure the table is marked deleted, its room subscription is dropped and its model
		// is cleaned. reload does nothing unless an earlier reply already set m_isInTableInfo, so
		// a failure on the first reply leaves the screen as it was.
		if (rq.isError() || rq.msg().isNode("error"))
        {
            m_isDeletedTable = true;

            string eventRoomUpdate = "/" + m_table.m_handle + "/" + m_table.m_room + "/room_update";

            eventUnsign(eventRoomUpdate, onRoomUpdate);

            m_table.clean();

            reload();
            return;
        }

        LGData tableData = rq.msg().node("table");
		
		// The model is updated before m_isInTableInfo is set and the dictionary is built, so
		// reload sees both the fresh data and the new convention.
		m_table.updateTableModelByXmlData(tableData);

		m_isInTableInfo = true;

		m_convention = m_table.m_convention.toDictionary(m_table.m_handle);

        reload();

        if (Competition != null)
        {
            // The competition view is recreated on every successful reply.
            Competition.createCompetition(new VELDETOCompetition(m_table.m_handle, 20), true);
        }

        // TopRate is opened only once: setting its list owner marks it as opened, so later replies
        // skip topOpen.
        if (TopRate != null)
        {
            if (TopRate.m_list.m_owner == null)
            {
                TopRate.m_list.m_owner = TopRate;
                TopRate.topOpen(m_table.m_handle, true);
            }
        }
    }

    void onRoomUpdate(object o)
	{
		if (!m_isInTableInfo)
			return;

		LGData cmd = ((LGSessionRequest) ((LGEvent) o).m_data).cmd();

        LGApplication.app().modalmanager().modalWaitHide(true);

        m_layout.waitHide();

		// update's from table

		cmd = cmd.node(0);
		string name = cmd.name();
		        
        // table_add is ignored; for the other commands the first child holds the table, and
        // updates about other tables are skipped by id.
        if (name == "table_add")
		{
			// таблица добавилась на сервере
			return;
		}
		
		LGData tableData = cmd.node(0);
		int tableId = tableData.attrInt("id");

		if (m_table.m_id != tableId)
			return;

		if (name == "table_set")
		{
			// desc2 is used when present; otherwise desc is parsed along with the status.
			if (tableData.isAttr("desc2"))
				m_table.updateTableModelByStringData2(tableData.attr("desc2"), tableData.attrStr("status"), "");
			else
				m_table.updateTableModelByStringData(tableData.attr("desc"), tableData.attrStr("status"));
			
			reload();
		}
		else if (name == "table_del")
		{
			// clearTableInfo also nulls m_table and resets m_isInTableInfo, so later updates are
			// ignored and reload does not run.
			m_isDeletedTable = true;  
			clearTableInfo();
		}
    }

	void onTableUpdate(object o)
	{
		if (!m_isInTableInfo)
			return;

		LGData cmd = ((LGSessionRequest) ((LGEvent) o).m_data).cmd();

        LGApplication.app().modalmanager().modalWaitHide(true);

        m_layout.waitHide();

		// цикл по всем обновлениям отправленным сервером
		for (int i = 0; i < cmd.nodeCount(); i++)
		{
			LGData update = cmd.node(i);

			int userId = update.node("user").attrInt("id");
			
			if (update.isName("waiter_add"))
				m_table.waiterAdd(userId);
			else if (update.isName("waiter_del"))
				m_table.waiterDel(userId);
			else if (update.isName("watcher_add"))
				m_table.watcherAdd(userId);
			else if (update.isName("watcher_del"))
				m_table.watcherDel(userId);
			else if (update.isName("player_add"))
				m_table.playerAdd(userId);
			else if (update.isName("player_del"))
				m_table.playerDel(userId);
		}

		reload();
	}

	void reload()
	{
		if (!m_isInTableInfo)
			return;

		reloadTitle();
		reloadBigTable();
		
		// A deleted table keeps the big table but clears its model, and the lists stay as they
		// were; otherwise the model is set and the players, watchers and convention are rebuilt.
		if (m_isDeletedTable)
		{
			if (m_bigTable != null)
				m_bigTable.setTableModel(null);
		}
		else
		{
            if (m_bigTable != null)
                m_bigTable.setTableModel(m_table);

			reloadPlayers();
			reloadWatchers();
			reloadConvention();
		}

        updateButtonsStatus();


    }

	public void clearTableInfo()
	{
		if (m_table != null)
        {
            // Only the room_update subscription is removed here; a table_update subscription is
            // removed only by eventUnsignAll.
            string eventRoomUpdate = "/" + m_table.m_handle + "/" + m_table.m_room + "/room_update";

            eventUnsign(eventRoomUpdate, onRoomUpdate);

			m_table.clean();
        }

		m_isInTableInfo = false;
		m_table = null;

		// DestroyImmediate removes the big table at once, so the next reloadBigTable builds a new
		// one.
		if (m_bigTable != null)
			DestroyImmediate(m_bigTable.gameObject);

		// All children of the three places are removed, fixed content included, with deferred
		// Destroy; the three section cells must be assigned, because they are not checked for
		// null.
		for (int i = playersCell.CellPlace.childCount - 1; i >= 0; i--)
		{
			RectTransform imTransform = (RectTransform)playersCell.CellPlace.GetChild(i);
			Destroy(imTransform.gameObject);
		}

		for (int i = watcherCell.CellPlace.childCount - 1; i >= 0; i--)
		{
			RectTransform imTransform = (RectTransform)watcherCell.CellPlace.GetChild(i);
			Destroy(imTransform.gameObject);
		}

		for (int i = conventionCell.CellPlace.childCount - 1; i >= 0; i--)
		{
			RectTransform imTransform = (RectTransform)conventionCell.CellPlace.GetChild(i);
			Destroy(imTransform.gameObject);
		}

        updateButtonsStatus();

    }

	void reloadTitle()
	{
		// Captions appear only after a successful table-info reply sets m_convention. For id 42,
		// Caption reads the convention3 text followed directly by 42, and CaptionAdd reads the
		// table text, a space and 42.
		if ((m_table != null) && (m_convention != null) && m_table.m_status != null)
		{
			if (Caption != null) Caption.text = localizable("tableinfo.convention3", "Convention") + m_table.m_id;
			if (CaptionAdd != null) CaptionAdd.text = localizable("tableinfo.table", "table") + " " + m_table.m_id;
		}
		else
		{
			if (Caption != null) Caption.text = "";
			if (CaptionAdd != null) CaptionAdd.text = "";
		}
	}

	void reloadBigTable()
	{
		// Creation is skipped only when both the place and the prefab are missing; otherwise the
		// big table is built once and reused.
		if (bigTablePlace == null && bigTablePrefab == null) 
		{	
			m_bigTable = null;
			return;
		}
		
		if (m_bigTable != null) 
			return;
		
		GameObject obj = null;
			
		obj = bigTablePrefab.instantiate();
		
		obj.transform.SetParent(bigTablePlace, false);
		m_bigTable = obj.GetComponent<EVRONIABigTable>();
		m_bigTable.m_scene = this;
	}

	void reloadPlayers()
	{
        playersCell.m_table = m_table;
        playersCell.m_scene = this;
        playersCell.setCaption(localizable("tableinfo.players", "Players"));

        // Only EVRONIAUser children are removed, so fixed content in the place stays; DestroyImmediate
        // stops old cells from counting in this same frame.
        for (int i = playersCell.CellPlace.childCount - 1; i >= 0; i--)
		{
			Transform imTransform = playersCell.CellPlace.GetChild(i);
			if (imTransform.GetComponent<EVRONIAUser>() != null)
				DestroyImmediate(imTransform.gameObject);
		}

		// One user cell per player, each given the table's game id and the player at that index.
		for (int i = 0; i < m_table.m_players.Count; i++)
		{		
			GameObject imObj;
			EVRONIAUser imCell;
			
			imObj = tableInfoUserCellPrefab.instantiate();
			imObj.transform.SetParent(playersCell.CellPlace, false);
			
			imCell = imObj.GetComponent<EVRONIAUser>();
            imCell.m_gameId = m_table.gameId();
			imCell.setUser(m_table.player(i), false);
		}

        // The players section button follows the same rule as the join buttons: a free place and a
        // bet no higher than the balance.
        long mybalance = LGApplication.app().session().balance();

        if (playersCell.Button != null)
        {
            playersCell.Button.interactable = (m_table.m_placeFree > 0 && m_table.m_bet <= mybalance);
        }
    }

	void reloadWatchers()
	{
        watcherCell.m_table = m_table;
        watcherCell.m_scene = this;
        watcherCell.setCaption(localizable("tableinfo.watchers", "Watchers"));

		// As in reloadPlayers, only EVRONIAUser children are removed, and immediately.
		for (int i = watcherCell.CellPlace.childCount - 1; i >= 0; i--)
		{
			Transform imTransform = watcherCell.CellPlace.GetChild(i);
			if (imTransform.GetComponent<EVRONIAUser>() != null)
				DestroyImmediate(imTransform.gameObject);
		}

		for (int i = 0; i < m_table.m_watchers.Count; i++)
		{		
			GameObject imObj;
			EVRONIAUser imCell;
			
			imObj = tableInfoUserCellPrefab.instantiate();
			imObj.transform.SetParent(watcherCell.CellPlace, false);
			
			imCell = imObj.GetComponent<EVRONIAUser>();
			imCell.setUser(m_table.watcher(i), false);
		}

        // The watcher button is enabled only when the table allows observers.
        if (watcherCell.Button != null)
        {
            watcherCell.Button.interactable = (m_table.m_observe);
        }

    }

    void reloadConvention()
	{
		// setStatus runs first and reads both m_table.m_status and m_convention.
		setStatus();

        conventionCell.m_table = m_table;
        // The convention cell gets m_scene, not this, so its buttons reach whatever m_scene holds
        // and do nothing while it is null.
        conventionCell.m_scene = m_scene;
        conventionCell.setCaption(localizable("games." + m_table.m_handle, ""));

		// removing convention cells
		for (int i = conventionCell.CellPlace.childCount - 1; i >= 0; i--)
		{
			Destroy(conventionCell.CellPlace.GetChild(i).gameObject);
		}

		// adding convention cells
		if (m_convention != null)
		{
			foreach (KeyValuePair<string, string> kvp in m_convention)
			{
				GameObject imObj = tableInfoConventionCellPrefab.instantiate();
				imObj.transform.SetParent(conventionCell.CellPlace, false);

				EVRONIATableInfoCell cell = imObj.GetComponent<EVRONIATableInfoCell>();
				cell.setCaption(kvp.Key);
				cell.setValue(kvp.Value);
			}
		}
	}

	public void setStatus()
	{
		if (m_status != null)
		{
            // The icon is chosen by the part of m_status before the first colon: 5, 9, 10 and 3
            // each pick their own sprite, and anything else picks the ordinary one. For example,
            // 9:x picks table_icon_status_vip_gold; a status with no colon is compared whole.
            if (m_table.m_status.Split(':')[0] == "5")
            {
                m_status.overrideSprite = EVRONIASpriteStorage.getInstance().getSprite("statusTable", "table_icon_status_club");
                m_status.color = Color.white;
            }
            else if (m_table.m_status.Split(':')[0] == "9")
            {
                m_status.overrideSprite = EVRONIASpriteStorage.getInstance().getSprite("statusTable", "table_icon_status_vip_gold");
                m_status.color = Color.white;
            }
            else if (m_table.m_status.Split(':')[0] == "10")
            {
                m_status.overrideSprite = EVRONIASpriteStorage.getInstance().getSprite("statusTable", "table_icon_status_vip_platinum");
                m_status.color = Color.white;
            }
            else if (m_table.m_status.Split(':')[0] == "3")
            {
                m_status.overrideSprite = EVRONIASpriteStorage.getInstance().getSprite("statusTable", "table_icon_status_vip");
                m_status.color = Color.white;
            }
			else
			{
				m_status.overrideSprite = EVRONIASpriteStorage.getInstance().getSprite("statusTable", "table_icon_status_ordinary");
				m_status.color = Color.white;
			}

		}

        // The text comes from the convention entry whose key is the localized user.status.status
        // text: a value a,b is shown as b, two spaces, a. With no such entry, or no comma, it
        // reads +0/0%.
        if (m_statusText != null)
        {
            if (m_convention.ContainsKey(localizable("user.status.status")) && m_convention[localizable("user.status.status")].Split(',').Length>1)
            {
                
                m_statusText.text = m_convention[localizable("user.status.status")].Split(',')[1] + "  " + m_convention[localizable("user.status.status")].Split(',')[0];
            }
            else
                m_statusText.text = "+0/0%";
        }
    }

    /// <summary>
    /// Only toggles the competition and top panels, leaving the selection markers and top2Tab
    /// unchanged.
    /// </summary>
    public void showCompetitionTab()
    {
        competitionTab.SetActive(true);
        topTab.SetActive(false);
    }

    /// <summary>
    /// The absolute and progress tabs both show the competition panel and differ only in which
    /// selection marker is active.
    /// </summary>
    public void showAbsoluteTab()
    {
        absoluteSelection.SetActive(true);

        progressSelection.SetActive(false);

        topSelection.SetActive(false);
        top2Selection.SetActive(false);

        competitionTab.SetActive(true);
        topTab.SetActive(false);
        top2Tab.SetActive(false);
    }

    public void showProgressTab()
    {
        absoluteSelection.SetActive(false);

        progressSelection.SetActive(true);

        topSelection.SetActive(false);
        top2Selection.SetActive(false);

        competitionTab.SetActive(true);
        topTab.SetActive(false);
        top2Tab.SetActive(false);
    }

    public void showTopTab()
    {
        absoluteSelection.SetActive(false);

        progressSelection.SetActive(false);

        topSelection.SetActive(true);
        top2Selection.SetActive(false);

        competitionTab.SetActive(false);
        topTab.SetActive(true);
        top2Tab.SetActive(false);
    }

    public void showTop2Tab()
    {
        absoluteSelection.SetActive(false);

        progressSelection.SetActive(false);

        topSelection.SetActive(false);
        top2Selection.SetActive(true);

        competitionTab.SetActive(false);
        topTab.SetActive(false);
        top2Tab.SetActive(true);

        // TopWin is opened the first time this tab is shown, marked by setting its list owner;
        // that call needs m_table to be set.
        if (TopWin != null)
        {
            if (TopWin.m_list.m_owner == null)
            {
                TopWin.m_list.m_owner = TopWin;
                TopWin.topOpen(m_table.m_handle, true);
            }
        }
    }
}
