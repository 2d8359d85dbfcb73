/*
 * Shows either a room-level info panel or the details of one selected table (big table view,
 * players, watchers, convention entries and a status icon), and keeps those details current from
 * server events. createTableInfo stores the table and, once the component has started,
 * doCreateTableInfo subscribes to updates, builds the convention dictionary and calls reload. If
 * the table is assigned before start, onStart finishes the same work, so either call order works.
 * The flag m_isInTableInfo gates reload and the update handlers. clearTableInfo unsubscribes,
 * destroys the built rows and returns to the room view.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class EVRONIATableInfo : EVRONIAObject {

	/// <summary>
	/// Keeps exactly one of the two views active: true shows the table details, false shows the
	/// room info.
	/// </summary>
	private void switchViewToTableInfo(bool tableInfo)
	{
		this.tableInfoView.SetActive(tableInfo);
		this.roomInfoView.SetActive(!tableInfo);
	}

	[UnityEngine.SerializeField]
	protected RectTransform bigTablePlace;

	[UnityEngine.SerializeField]
	protected EVRONIAObject bigTablePrefab;

	/// <summary>
	/// Resets both flags and the convention dictionary. If createTableInfo ran before start, it
	/// skipped doCreateTableInfo, so the table is built here instead.
	/// </summary>
	protected override void onStart()
	{
		base.onStart();
		this.switchViewToTableInfo(false);
		if (this.roomInfoLabel != null)
		{
			// With an empty game name the label has no suffix. Otherwise the localized name under
			// "games." plus the game name is appended after " - "; for example, m_gameName "x"
			// looks up "games.x".
			if (string.IsNullOrEmpty(this.m_gameName))
			{
				this.roomInfoLabel.text = this.localizable("tableinfo.roomInfoLabel", "Room info");
			}
			else
			{
				this.roomInfoLabel.text = this.localizable("tableinfo.roomInfoLabel", "Room info") + " - " + this.localizable("games." + this.m_gameName, "");
			}
		}
		if (this.roomInfoTableCreateInvitationLabel != null)
		{
			this.roomInfoTableCreateInvitationLabel.text = this.localizable("tableinfo.TableTextInvitation", "Please select table to view it");
		}
		if (this.roomInfoTableCreateInvitationLabel2 != null)
		{
			this.roomInfoTableCreateInvitationLabel2.text = this.localizable("tableinfo.TableTextInvitation2", "Please select table to view it");
		}
		if (this.roomInfoPlayersLabel != null)
		{
			this.roomInfoPlayersLabel.text = this.localizable("tableinfo.players", "Players");
		}
		if (this.roomInfoWatchersLabel != null)
		{
			this.roomInfoWatchersLabel.text = this.localizable("tableinfo.watchers", "Watchers");
		}
		if (this.roomInfoConventionLabel != null)
		{
			this.roomInfoConventionLabel.text = this.localizable("tableinfo.convention", "Convention");
		}
		this.tableInfoLoader.hide();
		this.m_isInTableInfo = false;
		this.m_isDeletedTable = false;
		this.m_convention = null;
		if (this.m_table != null)
		{
			this.doCreateTableInfo();
		}
		// The status subscription is made once per start and does not depend on a table being set;
		// onTableStatus ignores events until m_table exists.
		this.eventSign("event/table/status", new Action<SELSALIO.Common.Events.LGEvent>(this.onTableStatus));
	}

	/// <summary>
	/// Always resets to the room view and clears both flags before taking the new table. A scene
	/// that is not an LGSRoomQuick becomes a null m_scene, which is passed on to the cells and the
	/// big table.
	/// </summary>
	public void createTableInfo(SELSALIO.Models.VELDETOTable table, ILGNavbarSegue scene)
	{
		this.switchViewToTableInfo(false);
		this.m_isInTableInfo = false;
		this.m_isDeletedTable = false;
		this.m_table = table;
		if (this.roomInfoLabel != null)
		{
			// Reads m_table.m_id, so table must not be null. The label then becomes "table <id> -
			// <game name>".
			this.roomInfoLabel.text = this.localizable("tableinfo.table", "table") + " " + this.m_table.m_id.ToString() + " - " + this.localizable("games." + this.m_gameName, "");
		}
		if (this.roomInfoTableCreateInvitationLabel != null)
		{
			this.roomInfoTableCreateInvitationLabel.gameObject.SetActive(false);
		}
		this.m_scene = scene as LGSRoomQuick;
		// Before start, nothing is built here; onStart calls doCreateTableInfo because m_table is
		// now set.
		if (this.isStarted())
		{
			this.doCreateTableInfo();
		}
	}

	private void doCreateTableInfo()
	{
		// An id of 0 is handled as a deleted table: clearTableInfo nulls m_table and shows the
		// room view again without subscribing.
		if (this.m_table.m_id == 0)
		{
			this.m_isDeletedTable = true;
			this.clearTableInfo();
			return;
		}
		this.signUpdate();
		this.m_convention = this.m_table.m_convention.toDictionary(this.m_table.m_handle);
		// The server is asked for fresh table info only when a convention cell exists and the
		// convention reports isCleaned. The answer arrives later in onTableInfo.
		if (this.conventionCell != null && this.m_table.m_convention.isCleaned())
		{
			this.sendTableInfo();
		}
		// The flag must be set before reload, because reload returns immediately while it is
		// false.
		this.m_isInTableInfo = true;
		this.switchViewToTableInfo(true);
		this.reload();
	}

	protected override void onRetire()
	{
		// Unsubscribes and destroys the built rows before the base retire runs.
		this.clearTableInfo();
		base.onRetire();
	}

	/// <summary>
	/// Outside a game it listens on the room path, for example handle "h" and room 7 give
	/// "/h/7/room_update", handled by onRoomUpdate. Inside a game it listens on the table's own
	/// path plus "/table_update", handled by onTableUpdate.
	/// </summary>
	public void signUpdate()
	{
		if (!SELSALIO.Common.LGApplication.app().navigator().isGame())
		{
			string roomPath = "/" + this.m_table.m_handle + "/" + this.m_table.m_room.ToString() + "/room_update";
			this.eventSign(roomPath, new Action<SELSALIO.Common.Events.LGEvent>(this.onRoomUpdate));
			return;
		}
		string tablePath = this.m_table.m_path + "/table_update";
		this.eventSign(tablePath, new Action<SELSALIO.Common.Events.LGEvent>(this.onTableUpdate));
	}

	/// <summary>
	/// Chooses the path with the same navigator test as signUpdate, so the matching subscription is
	/// removed. It does nothing when no table is set.
	/// </summary>
	public void unsignUpdate()
	{
		if (this.m_table == null)
		{
			return;
		}
		if (!SELSALIO.Common.LGApplication.app().navigator().isGame())
		{
			string roomPath = "/" + this.m_table.m_handle + "/" + this.m_table.m_room.ToString() + "/room_update";
			this.eventUnsign(roomPath, new Action<SELSALIO.Common.Events.LGEvent>(this.onRoomUpdate));
			return;
		}
		string tablePath = this.m_table.m_path + "/table_update";
		this.eventUnsign(tablePath, new Action<SELSALIO.Common.Events.LGEvent>(this.onTableUpdate));
	}

	/// <summary>
	/// Builds a data message whose table node carries the id, room and handle, and sends it to
	/// "/lobby/table_info2" with onTableInfo as the reply handler.
	/// </summary>
	private void sendTableInfo()
	{
		SELSALIO.Common.LGData data = new SELSALIO.Common.LGData("data");
		data.nodeAdd("table");
		data.attrAddInt("table.id", this.m_table.m_id);
		data.attrAddInt("table.room", this.m_table.m_room);
		data.attrAdd("table.handle", this.m_table.m_handle);
		SELSALIO.Common.LGApplication.app().session().sendServer("/lobby/table_info2", data, this, new Action<SELSALIO.Common.Events.LGEvent>(this.onTableInfo));
	}

	/// <summary>
	/// The table may have been cleared while the request was pending, so a null m_table only logs.
	/// An error reply marks the table deleted. A reply for a different id is ignored, for example
	/// after another table was selected.
	/// </summary>
	private void onTableInfo(object o)
	{
		if (this.m_table == null)
		{
			this.logErr("m_table == null!");
			return;
		}
		SELSALIO.Modules.Session.LGSessionRequest request = (SELSALIO.Modules.Session.LGSessionRequest)((SELSALIO.Common.Events.LGEvent)o).m_data;
		if (request.isError() || request.msg().isNode("error"))
		{
			this.m_isDeletedTable = true;
			this.clearTableInfo();
			return;
		}
		SELSALIO.Common.LGData tableData = request.msg().node("table");
		if (tableData.attrInt("id") != this.m_table.m_id)
		{
			this.logWrn("Incorrect table id!");
			return;
		}
		// Updates the model from the reply and rebuilds the convention dictionary from it, but
		// refreshes only the convention section, not the players or watchers.
		this.m_table.updateTableModelByXmlData(tableData);
		this.m_convention = this.m_table.m_convention.toDictionary(this.m_table.m_handle);
		this.m_isInTableInfo = true;
		this.reloadConvention();
	}

	/// <summary>
	/// Events for other tables are ignored. For the shown table only the status string is copied
	/// before the convention section is refreshed.
	/// </summary>
	private void onTableStatus(SELSALIO.Common.Events.LGEvent e)
	{
		if (this.m_table == null)
		{
			this.logErr("m_table == null!");
			return;
		}
		SELSALIO.Models.VELDETOTable table = e.m_data as SELSALIO.Models.VELDETOTable;
		if (table.m_id != this.m_table.m_id)
		{
			return;
		}
		this.m_table.m_status = table.m_status;
		this.m_convention = this.m_table.m_convention.toDictionary(this.m_table.m_handle);
		this.m_isInTableInfo = true;
		this.reloadConvention();
	}

	/// <summary>
	/// Inspects only the first command node. table_add is skipped before any id is read. For other
	/// commands, the id of the command's first child must match the shown table: table_set reloads,
	/// table_del clears, and other names have no effect.
	/// </summary>
	private void onRoomUpdate(object o)
	{
		if (!this.m_isInTableInfo)
		{
			return;
		}
		SELSALIO.Common.LGData command = ((SELSALIO.Modules.Session.LGSessionRequest)((SELSALIO.Common.Events.LGEvent)o).m_data).cmd();
		command = command.node(0);
		string commandName = command.name();
		if (commandName.Equals("table_add"))
		{
			return;
		}
		int tableId = command.node(0).attrInt("id");
		if (this.m_table.m_id != tableId)
		{
			return;
		}
		if (commandName.Equals("table_set"))
		{
			this.reload();
			return;
		}
		if (commandName.Equals("table_del"))
		{
			this.m_isDeletedTable = true;
			this.clearTableInfo();
		}
	}

	/// <summary>
	/// Applies every command in order, reading the user id from each command's user node. Unknown
	/// command names are skipped, and a single reload follows the whole batch.
	/// </summary>
	private void onTableUpdate(object o)
	{
		if (!this.m_isInTableInfo)
		{
			return;
		}
		SELSALIO.Common.LGData commands = ((SELSALIO.Modules.Session.LGSessionRequest)((SELSALIO.Common.Events.LGEvent)o).m_data).cmd();
		for (int i = 0; i < commands.nodeCount(); i++)
		{
			SELSALIO.Common.LGData command = commands.node(i);
			int userId = command.node("user").attrInt("id");
			if (command.isName("waiter_add"))
			{
				this.m_table.waiterAdd(userId);
			}
			else if (command.isName("waiter_del"))
			{
				this.m_table.waiterDel(userId);
			}
			else if (command.isName("watcher_add"))
			{
				this.m_table.watcherAdd(userId);
			}
			else if (command.isName("watcher_del"))
			{
				this.m_table.watcherDel(userId);
			}
			else if (command.isName("player_add"))
			{
				this.m_table.playerAdd(userId);
			}
			else if (command.isName("player_del"))
			{
				this.m_table.playerDel(userId);
			}
		}
		this.reload();
	}

	/// <summary>
	/// The big table is created lazily first. A deleted table only detaches its model from the big
	/// table and leaves the other sections untouched. Each section is rebuilt only if its cell is
	/// configured.
	/// </summary>
	private void reload()
	{
		if (!this.m_isInTableInfo)
		{
			return;
		}
		this.reloadBigTable();
		if (this.m_isDeletedTable)
		{
			if (this.m_bigTable != null)
			{
				this.m_bigTable.setTableModel(null);
			}
			return;
		}
		if (this.m_bigTable != null)
		{
			this.m_bigTable.setTableModel(this.m_table);
		}
		if (this.playersCell != null)
		{
			this.reloadPlayers();
		}
		if (this.watcherCell != null)
		{
			this.reloadWatchers();
		}
		if (this.conventionCell != null || this.conventionCaption != null)
		{
			this.reloadConvention();
		}
	}

	/// <summary>
	/// unsignUpdate must run before m_table is nulled, because it builds the subscription paths
	/// from the table.
	/// </summary>
	public void clearTableInfo()
	{
		this.unsignUpdate();
		this.m_table = null;
		if (this.m_bigTable != null)
		{
			// After DestroyImmediate, Unity's overloaded equality treats m_bigTable as null, so
			// reloadBigTable builds a new one the next time.
			UnityEngine.Object.DestroyImmediate(this.m_bigTable.gameObject);
		}
		if (this.playersCell != null)
		{
			// Destroy takes effect at the end of the frame, so the children stay in place while
			// this loop walks them by index.
			for (int i = this.playersCell.CellPlace.childCount - 1; i >= 0; i--)
			{
				UnityEngine.Object.Destroy(this.playersCell.CellPlace.GetChild(i).gameObject);
			}
		}
		if (this.watcherCell != null)
		{
			for (int i = this.watcherCell.CellPlace.childCount - 1; i >= 0; i--)
			{
				UnityEngine.Object.Destroy(this.watcherCell.CellPlace.GetChild(i).gameObject);
			}
		}
		if (this.conventionCell != null)
		{
			for (int i = this.conventionCell.CellPlace.childCount - 1; i >= 0; i--)
			{
				UnityEngine.Object.Destroy(this.conventionCell.CellPlace.GetChild(i).gameObject);
			}
		}
		UnityEngine.UI.ScrollRect scrollRect = this.tableInfoView.GetComponentInChildren<UnityEngine.UI.ScrollRect>();
		if (scrollRect != null)
		{
			// A vertical normalized position of 1 scrolls the details back to the top for the next
			// table.
			scrollRect.verticalNormalizedPosition = 1f;
		}
		this.switchViewToTableInfo(false);
		if (this.roomInfoLabel != null)
		{
			this.roomInfoLabel.text = this.localizable("tableinfo.roomInfoLabel", "Room info") + " - " + this.localizable("games." + this.m_gameName, "");
		}
		if (this.roomInfoTableCreateInvitationLabel != null)
		{
			this.roomInfoTableCreateInvitationLabel.gameObject.SetActive(true);
		}
		this.tableInfoLoader.hide();
		// m_isDeletedTable stays set here; createTableInfo resets it when the next table is
		// chosen.
		this.m_isInTableInfo = false;
	}

	/// <summary>
	/// Returns with no big table only when both the place and the prefab are missing. Once built,
	/// the instance is kept across reloads and receives the current scene.
	/// </summary>
	private void reloadBigTable()
	{
		if (this.bigTablePlace == null && this.bigTablePrefab == null)
		{
			this.m_bigTable = null;
			return;
		}
		if (this.m_bigTable != null)
		{
			return;
		}
		GameObject bigTableObject = this.bigTablePrefab.instantiate();
		bigTableObject.transform.SetParent(this.bigTablePlace, false);
		this.m_bigTable = bigTableObject.GetComponent<EVRONIABigTable>();
		this.m_bigTable.m_scene = this.m_scene;
	}

	private void reloadPlayers()
	{
		this.playersCell.m_table = this.m_table;
		this.playersCell.m_scene = this.m_scene;
		this.playersCell.setCaption(this.localizable("tableinfo.players", "Players"));
		string statusKey = this.localizable("user.status.status");
		// Uses the part of the status before ':'. When that code is not "1" and the convention
		// entry under the localized "user.status.status" key splits on ',' into two or more parts,
		// the first part prefixes the caption. For example, entry "A,B" on table 12 gives "A" +
		// localized text + "12".
		if (this.m_table.m_status.Split(':')[0] != "1" && this.m_convention.ContainsKey(statusKey) && this.m_convention[statusKey].Split(',').Length > 1)
		{
			this.playersCell.setCaption(this.m_convention[statusKey].Split(',')[0] + this.localizable("tableinfo.convention4", "Convention") + this.m_table.m_id.ToString());
		}
		else
		{
			this.playersCell.setCaption(this.localizable("tableinfo.convention3", "Convention") + this.m_table.m_id.ToString());
		}
		// Only EVRONIAUser rows are removed, so any other children under CellPlace stay.
		// DestroyImmediate keeps the rebuilt list from briefly showing old and new rows together.
		for (int i = this.playersCell.CellPlace.childCount - 1; i >= 0; i--)
		{
			Transform child = this.playersCell.CellPlace.GetChild(i);
			if (child.GetComponent<EVRONIAUser>() != null)
			{
				UnityEngine.Object.DestroyImmediate(child.gameObject);
			}
		}
		// Adds one row per entry in m_players, each filled from player(i) and tagged with the
		// table's game id.
		for (int i = 0; i < this.m_table.m_players.Count; i++)
		{
			GameObject userObject = this.tableInfoUserCellPrefab.instantiate();
			userObject.transform.SetParent(this.playersCell.CellPlace, false);
			EVRONIAUser user = userObject.GetComponent<EVRONIAUser>();
			user.m_gameId = this.m_table.gameId();
			user.setUser(this.m_table.player(i), false);
		}
		long balance = SELSALIO.Common.LGApplication.app().session().balance();
		if (this.playersCell.Button != null)
		{
			// Joining is enabled only with a free place and enough balance. For a bet of 100 and
			// one free place, a balance of 100 enables the button and a balance of 99 disables it.
			this.playersCell.Button.interactable = this.m_table.m_placeFree > 0 && balance >= this.m_table.m_bet;
		}
	}

	/// <summary>
	/// Mirrors reloadPlayers for watchers, but without the status-based caption. The button follows
	/// the table's m_observe flag.
	/// </summary>
	private void reloadWatchers()
	{
		this.watcherCell.m_table = this.m_table;
		this.watcherCell.m_scene = this.m_scene;
		this.watcherCell.setCaption(this.localizable("tableinfo.watchers", "Watchers"));
		for (int i = this.watcherCell.CellPlace.childCount - 1; i >= 0; i--)
		{
			Transform child = this.watcherCell.CellPlace.GetChild(i);
			if (child.GetComponent<EVRONIAUser>() != null)
			{
				UnityEngine.Object.DestroyImmediate(child.gameObject);
			}
		}
		for (int i = 0; i < this.m_table.m_watchers.Count; i++)
		{
			GameObject userObject = this.tableInfoUserCellPrefab.instantiate();
			userObject.transform.SetParent(this.watcherCell.CellPlace, false);
			EVRONIAUser user = userObject.GetComponent<EVRONIAUser>();
			user.m_gameId = this.m_table.gameId();
			user.setUser(this.m_table.watcher(i), false);
		}
		if (this.watcherCell.Button != null)
		{
			this.watcherCell.Button.interactable = this.m_table.m_observe;
		}
	}

	/// <summary>
	/// Used when no convention cell is configured. It updates only the status icon and the caption
	/// text, using the same status rule as the cell caption.
	/// </summary>
	private void reloadConvention2()
	{
		this.setStatus();
		string statusKey = this.localizable("user.status.status");
		if (this.m_table.m_status.Split(':')[0] != "1" && this.m_convention.ContainsKey(statusKey) && this.m_convention[statusKey].Split(',').Length > 1)
		{
			this.conventionCaption.text = this.m_convention[statusKey].Split(',')[0] + this.localizable("tableinfo.convention2", "Convention") + this.m_table.m_id.ToString();
			return;
		}
		this.conventionCaption.text = this.localizable("tableinfo.convention3", "Convention") + this.m_table.m_id.ToString();
	}

	/// <summary>
	/// Unlike the player and watcher sections, every child is destroyed here. A new row is then
	/// added for each dictionary entry, with the key as caption and the value as value, in
	/// dictionary enumeration order.
	/// </summary>
	private void reloadConvention()
	{
		if (this.conventionCell == null)
		{
			this.reloadConvention2();
			return;
		}
		this.setStatus();
		this.conventionCell.m_table = this.m_table;
		this.conventionCell.m_scene = this.m_scene;
		string statusKey = this.localizable("user.status.status");
		if (this.m_table.m_status.Split(':')[0] != "1" && this.m_convention.ContainsKey(statusKey) && this.m_convention[statusKey].Split(',').Length > 1)
		{
			this.conventionCell.setCaption(this.m_convention[statusKey].Split(',')[0] + this.localizable("tableinfo.convention2", "Convention") + this.m_table.m_id.ToString());
		}
		else
		{
			this.conventionCell.setCaption(this.localizable("tableinfo.convention3", "Convention") + this.m_table.m_id.ToString());
		}
		for (int i = this.conventionCell.CellPlace.childCount - 1; i >= 0; i--)
		{
			UnityEngine.Object.Destroy(this.conventionCell.CellPlace.GetChild(i).gameObject);
		}
		if (this.m_convention != null)
		{
			foreach (KeyValuePair<string, string> entry in this.m_convention)
			{
				GameObject cellObject = this.tableInfoConventionCellPrefab.instantiate();
				cellObject.transform.SetParent(this.conventionCell.CellPlace, false);
				EVRONIATableInfoCell cell = cellObject.GetComponent<EVRONIATableInfoCell>();
				cell.setCaption(entry.Key);
				cell.setValue(entry.Value);
			}
		}
	}

	/// <summary>
	/// Chooses the icon from the status code before ':': "5", "9", "10" and "3" get the club, VIP
	/// gold, VIP platinum and VIP sprites, and any other code gets the ordinary sprite. Only the
	/// ordinary case changes the text tint.
	/// </summary>
	public void setStatus()
	{
		bool isOrdinary = false;
		if (this.m_status != null)
		{
			string statusCode = this.m_table.m_status.Split(':')[0];
			if (statusCode == "5")
			{
				this.m_status.overrideSprite = SELSALIO.Modules.Prefab.EVRONIASpriteStorage.getInstance().getSprite("statusTable", "table_icon_status_club");
				this.m_status.color = Color.white;
			}
			else if (statusCode == "9")
			{
				this.m_status.overrideSprite = SELSALIO.Modules.Prefab.EVRONIASpriteStorage.getInstance().getSprite("statusTable", "table_icon_status_vip_gold");
				this.m_status.color = Color.white;
			}
			else if (statusCode == "10")
			{
				this.m_status.overrideSprite = SELSALIO.Modules.Prefab.EVRONIASpriteStorage.getInstance().getSprite("statusTable", "table_icon_status_vip_platinum");
				this.m_status.color = Color.white;
			}
			else if (statusCode == "3")
			{
				this.m_status.overrideSprite = SELSALIO.Modules.Prefab.EVRONIASpriteStorage.getInstance().getSprite("statusTable", "table_icon_status_vip");
				this.m_status.color = Color.white;
			}
			else
			{
				this.m_status.overrideSprite = SELSALIO.Modules.Prefab.EVRONIASpriteStorage.getInstance().getSprite("statusTable", "table_icon_status_ordinary");
				this.m_status.color = Color.white;
				isOrdinary = true;
			}
		}
		if (this.m_statusText != null)
		{
			string statusKey = this.localizable("user.status.status");
			// Shows the second comma part of the status entry. For example, "A,B" shows "B", while
			// a missing entry or one without a comma shows "+0/0%".
			if (this.m_convention.ContainsKey(statusKey) && this.m_convention[statusKey].Split(',').Length > 1)
			{
				this.m_statusText.text = this.m_convention[statusKey].Split(',')[1];
			}
			else
			{
				this.m_statusText.text = "+0/0%";
			}
			// Ordinary tables get a translucent tint (alpha about 0.78), all other codes an opaque
			// one.
			this.m_statusText.color = isOrdinary ? new Color(0.854902f, 0.8196079f, 0.7529412f, 0.7843137f) : new Color(0.8078432f, 0.6941177f, 0.3176471f, 1f);
		}
	}

	[UnityEngine.SerializeField]
	protected EVRONIATableInfoSectionCell conventionCell;

	[UnityEngine.SerializeField]
	protected UnityEngine.UI.Text conventionCaption;

	/// <summary>
	/// Suffix for the localization key "games." + name. It is used in the room and table labels.
	/// </summary>
	[UnityEngine.HideInInspector]
	public string m_gameName;

	/// <summary>
	/// Set for a table with id 0, an error reply or table_del. It makes reload detach the big
	/// table's model instead of rebuilding the sections.
	/// </summary>
	private bool m_isDeletedTable;

	/// <summary>
	/// True while a table's details are shown; it gates reload and both update handlers.
	/// </summary>
	private bool m_isInTableInfo;

	/// <summary>
	/// Passed to the section cells and the big table; it is null when the segue given to
	/// createTableInfo was not an LGSRoomQuick.
	/// </summary>
	[UnityEngine.HideInInspector]
	public LGSRoomQuick m_scene;

	[UnityEngine.HideInInspector]
	public SELSALIO.Models.VELDETOTable m_table;

	[UnityEngine.SerializeField]
	protected EVRONIATableInfoSectionCell playersCell;

	[UnityEngine.SerializeField]
	protected UnityEngine.UI.Text roomInfoConventionLabel;

	[UnityEngine.SerializeField]
	protected UnityEngine.UI.Text roomInfoLabel;

	[UnityEngine.SerializeField]
	protected UnityEngine.UI.Text roomInfoPlayersLabel;

	[UnityEngine.SerializeField]
	protected UnityEngine.UI.Text roomInfoTableCreateInvitationLabel;

	[UnityEngine.SerializeField]
	protected UnityEngine.UI.Text roomInfoTableCreateInvitationLabel2;

	[UnityEngine.SerializeField]
	protected UnityEngine.GameObject roomInfoView;

	[UnityEngine.SerializeField]
	protected UnityEngine.UI.Text roomInfoWatchersLabel;

	[UnityEngine.SerializeField]
	protected EVRONIAObject tableInfoBottomCellPrefab;

	[UnityEngine.SerializeField]
	protected EVRONIAObject tableInfoConventionCellPrefab;

	[UnityEngine.SerializeField]
	protected EVRONIALoader tableInfoLoader;

	[UnityEngine.SerializeField]
	protected EVRONIAObject tableInfoUserCellPrefab;

	[UnityEngine.SerializeField]
	protected UnityEngine.GameObject tableInfoView;

	[UnityEngine.SerializeField]
	protected EVRONIATableInfoSectionCell watcherCell;

	/// <summary>
	/// Created once by reloadBigTable and destroyed in clearTableInfo.
	/// </summary>
	private EVRONIABigTable m_bigTable;

	/// <summary>
	/// Built from the table's convention and handle. Its localized "user.status.status" entry also
	/// drives captions and the status text.
	/// </summary>
	private Dictionary<string, string> m_convention;

	[UnityEngine.SerializeField]
	protected UnityEngine.UI.Image m_status;

	[UnityEngine.SerializeField]
	protected UnityEngine.UI.Text m_statusText;
}
