/*
 * Builds a list of leaderboards from the games in LGStorage, sorted by localized caption. The
 * optional rich and top-100 boards are added before the games. Picking an entry highlights it, can
 * scroll to it, and forwards the handle to m_owner. The holders are stored in m_tops under their
 * room handle.
 */
using SELSALIO.Common;
using SELSALIO.Config;
using SELSALIO.Models;
using SELSALIO.Modules.Storage;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class EVRONIATopsList : EVRONIAObject {
	[SerializeField]
	protected Text m_captionTop;
	[SerializeField]
	protected ScrollRect m_topScroll;
	[SerializeField]
	protected RectTransform m_topPlace;
	[SerializeField]
	protected EVRONIAObject m_topCellHolderPrefab;
	[SerializeField]
	protected EVRONIAObject m_topCellPrefab;
	protected Dictionary<string, EVRONIATopCellHolder> m_tops;
	public ILGVTop m_owner;
	public bool m_winTop;
	public bool m_rateTop;
	public static string m_lastViewedTop;

	/// <summary>
	/// Returns the first key in the dictionary's enumeration, or null when no leaderboards were
	/// created.
	/// </summary>
	public string defaultTop () {
		if (m_tops.Count == 0) {
			return null;
		}
		List<string> keys = new List<string>(m_tops.Keys);
		return keys[0];
	}

	protected override void onCreate () {
		base.onCreate ();


		if (this.m_captionTop != null) {
			this.m_captionTop.text = this.localizable ("top.tops_caption", "Tops");
		}

		List<string> games = LGStorage.games ();
		
		List<VELDETORoom> rooms = new List<VELDETORoom> ();
		foreach (string game in games) {
			// Each stored game name gets ".1" appended before it is turned into a room.
			rooms.Add (new VELDETORoom (game + ".1"));
		}
		rooms.Sort ((VELDETORoom r1, VELDETORoom r2) => {
			if (r1 == r2)
				return 0;
			string c1 = this.localizable ("top." + r1.m_handle, r1.m_name);
			string c2 = this.localizable ("top." + r2.m_handle, r2.m_name);
			return c1.CompareTo (c2);
		});

		this.m_tops = new Dictionary<string, EVRONIATopCellHolder>();
		// The optional boards are created before the games, so their cells come first under
		// m_topPlace.
		if (this.m_winTop) {
			VELDETORoom winTop = new VELDETORoom("top_rich.1");
			this.m_tops.Add(winTop.m_handle, this.createTopCell(winTop));
		}
		if (this.m_rateTop) {
			VELDETORoom rateTop = new VELDETORoom("top_100.1");
			this.m_tops.Add(rateTop.m_handle, this.createTopCell(rateTop));
		}
		foreach (VELDETORoom room in rooms) {
			if (LGConfig.isImplementedGame (room.m_handle, EVRONIARoot.current.m_targetName)) {
				// When neither optional board is enabled, any handle containing "slots",
				// "roulette" or "blackjack" is left out. With either flag set, every implemented
				// game is kept.
				if (m_winTop || m_rateTop || !(room.m_handle.Contains ("slots") || room.m_handle.Contains ("roulette") || room.m_handle.Contains ("blackjack"))) {
					this.m_tops.Add (room.m_handle, this.createTopCell (room));
				}
			}
		}
	}

	protected override void onStart() {
		base.onStart();
		this.onScreen ();
	}

	protected override void onRetire() {
		// The null check lets onRetire run even when onCreate never filled the map.
		if (this.m_tops != null) {
			this.m_tops.Clear ();
		}
		this.m_tops = null;
	}

	public void onScreen () {
		
	}

	protected EVRONIATopCellHolder createTopCell(VELDETORoom room) {
		GameObject topCellObject = this.m_topCellHolderPrefab.instantiate();
		topCellObject.transform.SetParent (this.m_topPlace, false);
		EVRONIATopCellHolder topCell = topCellObject.GetComponent<EVRONIATopCellHolder>();
		topCell.Prefab = this.m_topCellPrefab;

		// The icon path is set before setItem, because setItem triggers the cell's update, which
		// reads m_icon. For example, game id 7 gives "icon/game/icon_game_7_big.png".
		var id = LGConfig.gameId(room.m_handle);
		if (id > 0) {
			room.m_icon = "icon/game/icon_game_" + id.ToString();
		} else {
			room.m_icon = "icon/common/icon_" + room.m_handle;
		}
		room.m_icon = room.m_icon + "_big.png";
		topCell.setItem(room);
		topCell.OnButtonPress = this.onCellPress;
		return topCell;
	}

	protected virtual void onCellPress(EVRONIATopCell cell) {
		this.topOpen (cell.m_room.m_handle, false);
	}

	public void topOpen (string name, bool select) {
		m_lastViewedTop = name;

		// All highlights are cleared first, so at most one cell stays highlighted. A name missing
		// from m_tops leaves none highlighted.
		foreach (EVRONIATopCellHolder holder in this.m_tops.Values) {
			holder.turnOffHighlight ();
		}
	
		EVRONIATopCellHolder myHolder;
		if (this.m_tops.TryGetValue (name, out myHolder)) {
			myHolder.turnOnHighlight ();
			if (select) {
				RectTransform myRect = myHolder.GetComponent<RectTransform> ();
				this.SnapTo (myRect);
			}
		}
		// The owner is told about the selection even when the name has no cell in this list.
		if (m_owner != null) {
			m_owner.topOpen (name);
		}
	}

	public void SnapTo(RectTransform target) {
		// Refreshes the layout, then sets the content's anchored position to the content's
		// position minus the target's position, both in the scroll view's local space.
		Canvas.ForceUpdateCanvases();
    	m_topScroll.content.anchoredPosition = (Vector2)m_topScroll.transform.InverseTransformPoint(m_topScroll.content.position) - 
			(Vector2)m_topScroll.transform.InverseTransformPoint(target.position);
	}
}
