/*
 * Builds the leaderboard picker for a competition screen from a fixed list of game handles. Each
 * handle that is implemented for the current target gets a cell, and the list is sorted by
 * caption. Picking a leaderboard highlights its cell, updates the header caption and icon, and
 * asks the EVRONIACompetition view to build a competition for that handle. The holders are kept in
 * m_tops under their room handle, and both highlighting and scrolling look them up there.
 */
using SELSALIO.Common;
using SELSALIO.Config;
using SELSALIO.Models;
using SELSALIO.Modules.Prefab;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class EVRONIATopCompetition : EVRONIAObject {
	[SerializeField]
	protected Text m_captionTop;
	[SerializeField]
	protected Text m_captionUsers;
	[SerializeField]
	protected Text m_caption2;
	[SerializeField]
	protected Image m_image;
	[SerializeField]
	protected ScrollRect m_topScroll;
	[SerializeField]
	protected RectTransform m_topPlace;
	[SerializeField]
	protected EVRONIAObject m_topCellHolderPrefab;
	[SerializeField]
	protected EVRONIAObject m_topCellPrefab;
	[SerializeField]
	protected EVRONIACompetition m_competition;
	[SerializeField]
	protected EVRONIATopUserCell m_myCell;
	/// <summary>
	/// m_my, m_owner and m_winTop are not read in this class.
	/// </summary>
	protected VELDETOTopUser m_my;
	protected SELSALIO.Models.VELDETOCompetition m_comp;
	/// <summary>
	/// Maps each room handle to its cell holder. It is filled in onAwake and set to null in
	/// onRetire, so topOpen must be called in between.
	/// </summary>
	protected Dictionary<string, EVRONIATopCellHolder> m_tops;
	public LGSTop m_owner;
	public bool m_winTop;
	/// <summary>
	/// Static, so it is shared by every instance and keeps the most recent handle passed to
	/// topOpen.
	/// </summary>
	public static string m_lastViewedTop;

	protected override void onAwake() {
		base.onAwake();

		if (this.m_captionTop != null) {
			this.m_captionTop.text = this.localizable ("top.tops_caption", "Tops");
		}
		
		if (this.m_captionUsers != null) {
			this.m_captionUsers.text = this.localizable ("top.users_caption", "Best players");
		}
		if (this.m_caption2 != null) {
			this.m_caption2.text = this.localizable ("top.top50", "Best players");
		}

		if (this.m_image != null) {
			// The header image stays hidden until topOpen has an icon to show.
			this.m_image.gameObject.SetActive(false);
		}

		// Every entry carries the ".1" suffix that is passed to VELDETORoom. Only entries that
		// LGConfig reports as implemented for the current target get a cell.
		List<string> games = new List<string> ();
		games.Add("bkozel.1");
		games.Add("bkozel2.1");
		games.Add("blackjack_exposure.1");
		games.Add("blackjack_onedeck.1");
		games.Add("blackjack_sixdeck.1");
		games.Add("blackjack_twodeck.1");
		games.Add("bridge.1");
		games.Add("bura.1");
		games.Add("debertz.1");
		games.Add("devatka.1");
		games.Add("dicewars.1");
		games.Add("domino_classical.1");
		games.Add("domino_kozel.1");
		games.Add("domino_osel.1");
		games.Add("durak2_dozavala.1");
		games.Add("durak2_dozavala_offline.1");
		games.Add("durak2_offline.1");
		games.Add("durak2_perevodnoy.1");
		games.Add("durak2_perevodnoy_offline.1");
		games.Add("durak2_podkidnoy.1");
		games.Add("durak2_teams.1");
		games.Add("durak2_teams_offline.1");
		games.Add("durak2_teams_p.1");
		games.Add("durak2_teams_p_offline.1");
		games.Add("go.1");
		games.Add("hearts.1");
		games.Add("joker.1");
		games.Add("kamnozbum.1");
		games.Add("keno_eighty.1");
		games.Add("keno_hundred.1");
		games.Add("krestiki.1");
		games.Add("liar.1");
		games.Add("monopoly.1");
		games.Add("morboi.1");
		games.Add("nardid.1");
		games.Add("nardik.1");
		games.Add("piramida_amer.1");
		games.Add("poddavki.1");
		games.Add("poker_caribbean.1");
		games.Add("poker_russian.1");
		games.Add("poker_texas.1");
		games.Add("poker_threecard.1");
		games.Add("pokers_draw.1");
		games.Add("pokers_draw_tur.1");
		games.Add("pokers_omaha.1");
		games.Add("pokers_stud.1");
		games.Add("pokers_texas.1");
		games.Add("pokers_texas_tur.1");
		games.Add("pool_8.1");
		games.Add("pool_9.1");
		games.Add("preference.1");
		games.Add("renju.1");
		games.Add("reversi.1");
		games.Add("roulette_europe.1");
		games.Add("shahmati.1");
		games.Add("shashki.1");
		games.Add("slots_m3goldbag.1");
		games.Add("slots_m3goldbag2.1");
		games.Add("slots_m3dragon.1");
		games.Add("slots_alaska.1");
		games.Add("slots_argonauts.1");
		games.Add("slots_aztecs.1");
		games.Add("slots_dinosaurus.1");
		games.Add("slots_dragons.1");
		games.Add("slots_fivelines.1");
		games.Add("slots_fruitmachine.1");
		games.Add("slots_fruitomania.1");
		games.Add("slots_mroute.1");
		games.Add("slots_poker.1");
		games.Add("slots_rusbath.1");
		games.Add("slots_stripbar.1");
		games.Add("slots_treasuryfind.1");
		games.Add("slots_treasuryisland.1");
		games.Add("slots_paradise.1");
		games.Add("slots_kingocean.1");
		games.Add("slots_sphinx.1");
		games.Add("slots_wd.1");
		games.Add("slots_snowqueen.1");
		games.Add("slots_gnomes.1");
		games.Add("slots_maya.1");
		games.Add("slots_mystery.1");
		games.Add("slots_gusar.1");
		games.Add("slots_piracyattack.1");
		games.Add("slots_cleo.1");
		games.Add("snooker.1");
		games.Add("thousand.1");
		games.Add("tochki.1");
		games.Add("ugolki.1");
		games.Add("videopoker_deuceswild.1");
		games.Add("videopoker_jacksorbetter.1");
		games.Add("videopoker_jacksorbetterfive.1");
		games.Add("videopoker_jokerpoker.1");
		games.Add("videopoker_tensorbetter.1");
		games.Add("xonix.1");
		games.Add("yahtzee.1");
		games.Add("zmeyka.1");

		List<VELDETORoom> rooms = new List<VELDETORoom> ();
		foreach (string game in games) {
			rooms.Add (new VELDETORoom (game));
		}
		// Sorted by the caption players see, using the same key and fallback as EVRONIATopCell.update,
		// so the list reads alphabetically. string.CompareTo compares culture-sensitively.
		rooms.Sort ((VELDETORoom r1, VELDETORoom r2) => {
			// A room compared with itself returns 0 without making the localization lookups.
			if (r1 == r2)
				return 0;
			string c1 = this.localizable ("top." + r1.m_handle, r1.m_name);
			string c2 = this.localizable ("top." + r2.m_handle, r2.m_name);
			return c1.CompareTo (c2);
		});

		this.m_tops = new Dictionary<string, EVRONIATopCellHolder>();
		foreach (VELDETORoom room in rooms) {
			// Holders are created in sorted order, so the cells under m_topPlace appear
			// alphabetically. Dictionary.Add throws if two rooms share a handle.
			if (LGConfig.isImplementedGame (room.m_handle, EVRONIARoot.current.m_targetName)) {
				this.m_tops.Add(room.m_handle, this.createTopCell(room));
			}
		}
	}

	protected override void onStart() {
		base.onStart();
	}

	protected override void onRetire () {
		// Leaves m_tops null, so a later topOpen would fail on it.
		this.m_tops.Clear();
		this.m_tops = null;
	}

	protected EVRONIATopCellHolder createTopCell(VELDETORoom room) {
		// Each holder is parented under m_topPlace. Passing false to SetParent keeps its local
		// layout values instead of its world position.
		GameObject topCellObject = this.m_topCellHolderPrefab.instantiate();
		topCellObject.transform.SetParent(this.m_topPlace, false);
		EVRONIATopCellHolder topCell = topCellObject.GetComponent<EVRONIATopCellHolder>();
		topCell.Prefab = this.m_topCellPrefab;
		// The icon path is set before setItem, because setItem triggers the cell's update, and
		// update reads m_icon. Game id 7 gives "icon/game/icon_game_7_big.png". Without an id, a
		// handle h gives "icon/common/icon_h_big.png".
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

	/// <summary>
	/// The name must be a room handle, because it is used as the localization suffix, the game-id
	/// lookup and the m_tops key. When select is true, the list also scrolls to the matching cell.
	/// </summary>
	public void topOpen (string name, bool select) {
		m_lastViewedTop = name;
		// With an image, the caption is only updated when m_captionUsers exists. If no sprite is
		// found, the image is shown with its previous sprite.
		if (this.m_image != null) {
			if (this.m_captionUsers != null) {
				this.m_captionUsers.text = this.localizable("top." + name, name);
				this.m_image.gameObject.SetActive (true);
				Sprite sprite = EVRONIASpriteStorage.getInstance ().getSprite ("gameicon", "ui_game_icon_small_" + LGConfig.gameId(name));
				if (sprite != null) {
					this.m_image.overrideSprite = sprite;
				}
			}
		} else {
			if (this.m_captionUsers != null) {
				this.m_captionUsers.text = this.localizable("top." + name, name);
			}
		}

		// All highlights are cleared before one is set, so at most one cell stays highlighted.
		foreach (EVRONIATopCellHolder holder in this.m_tops.Values) {
			holder.turnOffHighlight ();
		}
	
		EVRONIATopCellHolder myHolder;
		// A name missing from m_tops clears every highlight but still opens the competition below.
		if (this.m_tops.TryGetValue (name, out myHolder)) {
			myHolder.turnOnHighlight ();

			if (select) {
				RectTransform myRect = myHolder.GetComponent<RectTransform> ();
				this.SnapTo (myRect);
			}
		}

		// The competition is rebuilt on every call, even when the same name is opened again.
		m_comp = new VELDETOCompetition (name, 15);
		this.m_competition.createCompetition (m_comp, true);
	}

	public void SnapTo(RectTransform target) {
		// Forces the layout to update first, so that positions read from a freshly built list are
		// current.
		Canvas.ForceUpdateCanvases();
    	// Sets the content's anchored position to the content's position minus the target's, both
    	// in the scroll view's local space. For example, content at (0,0) and the target at
    	// (0,-300) give (0,300).
    	m_topScroll.content.anchoredPosition = (Vector2)m_topScroll.transform.InverseTransformPoint(m_topScroll.content.position) - 
			(Vector2)m_topScroll.transform.InverseTransformPoint(target.position);
	}
}
