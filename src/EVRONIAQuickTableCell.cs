/*
 * Renders one table as a cell in a scrolling list. setItem stores the table and switches the cell
 * state, and the Places state runs setTableParam, which builds or reuses seat views from layout
 * templates, fills them with players, exiters and free seats, and sets labels, the status icon and
 * the action buttons. Touches and button presses go with the table to the collection stored by
 * setList, which must be set before any touch. Highlight is the BackShine alpha: held at full for
 * selection, or a short fade when free places change.
 */
using System.Collections.Generic;
using UnityEngine;
using SELSALIO.Common;
using SELSALIO.Models;
using UnityEngine.UI;
using SELSALIO.Modules.Prefab;
using System.Linq;
using System;

public class EVRONIAQuickTableCell : EVRONIAScrollCell {


    [SerializeField]
    protected EVRONIAObject[] placesPrefab;

    [SerializeField]
    protected EVRONIAQuickUserPlace placePlus;

    [SerializeField]
    protected EVRONIAQuickUserPlace placePlusFree;

    [SerializeField]
    protected GameObject m_placesTemplates;

    /// <summary>
    /// Nine layout groups filled by findPlaces; group i holds the seat anchors for i + 2 places.
    /// </summary>
    [SerializeField]
    protected placeGroup[] placesTemplates;

    [SerializeField]
    protected EVRONIAObject TLprefab;

    [SerializeField]
    protected EVRONIAObject TRprefab;

    [SerializeField]
    protected EVRONIAObject BLprefab;

    [SerializeField]
    protected EVRONIAObject BRprefab;

    [SerializeField]
	protected Text m_betLabel;

    [SerializeField]
	protected Text m_timeLabel;

    [SerializeField]
	protected Text m_customLabel;

    [SerializeField]
	protected Text m_watchersLabel;

    [SerializeField]
    protected GameObject m_watchersImage;

    [SerializeField]
    protected GameObject m_watchersImage2;

    [SerializeField]
    protected Image m_status;

    [SerializeField]
    protected CanvasRenderer BackShine;

    [SerializeField]
    protected Image Key;

    [SerializeField]
    protected GameObject m_ButtonPlay;

    [SerializeField]
    protected GameObject m_ButtonPlayPass;

    [SerializeField]
    protected GameObject m_ButtonWatch;

    [SerializeField]
    protected GameObject m_ButtonWatchPass;

    [SerializeField]
    protected GameObject m_ButtonLock;

    /// <summary>
    /// Editor menu action. Expects m_placesTemplates to have a "Places" child with children "Places
    /// 2" through "Places 10", each holding "Place 1" up to its count; a missing child makes Find
    /// return null and the next access throw. Example: group 3 comes from "Places 5" and gets five
    /// anchors.
    /// </summary>
    [ContextMenu("Find Places")]
    protected void findPlaces(){

        if (m_placesTemplates == null)  return;
        Transform placesRoot = m_placesTemplates.transform.Find("Places");

        placesTemplates = new placeGroup[9];
        for (int i = 0; i < 9; i++) {

            placesTemplates[i] = new placeGroup();
            Transform placesTemplate = placesRoot.Find("Places " + (i + 2).ToString());


            placesTemplates[i].placeGroupParent = placesTemplate.gameObject;
            placesTemplates[i].place = new RectTransform[i+2];

            for (int j = 0; j < i+2; j++)
            {
                Transform place = placesTemplate.Find("Place " + (j + 1).ToString());
                placesTemplates[i].place[j] = place.GetComponent<RectTransform>();
            }
        }

    }

    /// <summary>
    /// Empty and Destroyed both hide the cell; only Places shows it and fills it from m_table.
    /// </summary>
    public enum QuickTableCellState {
        Empty,
        Destroyed,
        Places
    };

        
    protected QuickTableCellState m_state = QuickTableCellState.Empty;

    protected VELDETOTable m_table = null;
    protected EVRONIAQuickCollection m_collection = null;



    /// <summary>
    /// Picks the corner-facing seat prefab for seat seatIndex of a placeCount-seat layout; for example,
    /// seat 3 of 4 returns BLprefab. Any pair not listed falls back to TLprefab.
    /// </summary>
    protected EVRONIAObject getPlacePrefab(int placeCount, int seatIndex) {
        // topLeft, topRight, bottomLeft, bottomRight

        if (placesTemplates.Length <= 5) return TRprefab;

        // Reached only when placesTemplates holds more than five groups. Larger tables repeat a
        // corner for consecutive seats; for example, 9 places give three TL, two TR, two BR and
        // two BL.
        switch (placeCount) {
            case 2:
                switch (seatIndex) {
                    case 0: return TLprefab;
                    case 1: return BRprefab;
                }
                break;
            case 3:
                switch (seatIndex) {
                    case 0: return TLprefab;
                    case 1: return BRprefab;
                    case 2: return BLprefab;
                }
                break;
            case 4:
                switch (seatIndex) {
                    case 0: return TLprefab;
                    case 1: return TRprefab;
                    case 2: return BRprefab;
                    case 3: return BLprefab;
                }
                break;
            case 5:
                switch (seatIndex)
                {
                    case 0: return TLprefab;
                    case 1: return TLprefab;
                    case 2: return BRprefab;
                    case 3: return BRprefab;
                    case 4: return BLprefab;
                }
                break;
            case 6:
                switch (seatIndex)
                {
                    case 0: return TLprefab;
                    case 1: return TLprefab;
                    case 2: return TRprefab;
                    case 3: return BRprefab;
                    case 4: return BRprefab;
                    case 5: return BLprefab;
                }
                break;
            case 7:
                switch (seatIndex)
                {
                    case 0: return TLprefab;
                    case 1: return TLprefab;
                    case 2: return TRprefab;
                    case 3: return TRprefab;
                    case 4: return BRprefab;
                    case 5: return BRprefab;
                    case 6: return BLprefab;
                }
                break;
            case 8:
                switch (seatIndex)
                {
                    case 0: return TLprefab;
                    case 1: return TLprefab;
                    case 2: return TRprefab;
                    case 3: return TRprefab;
                    case 4: return BRprefab;
                    case 5: return BRprefab;
                    case 6: return BLprefab;
                    case 7: return BLprefab;
                }
                break;
            case 9:
                switch (seatIndex)
                {
                    case 0: return TLprefab;
                    case 1: return TLprefab;
                    case 2: return TLprefab;
                    case 3: return TRprefab;
                    case 4: return TRprefab;
                    case 5: return BRprefab;
                    case 6: return BRprefab;
                    case 7: return BLprefab;
                    case 8: return BLprefab;
                }
                break;
            case 10:
                switch (seatIndex)
                {
                    case 0: return TLprefab;
                    case 1: return TLprefab;
                    case 2: return TLprefab;
                    case 3: return TRprefab;
                    case 4: return TRprefab;
                    case 5: return BRprefab;
                    case 6: return BRprefab;
                    case 7: return BLprefab;
                    case 8: return BLprefab;
                    case 9: return BLprefab;
                }
                break;


        }


        return TLprefab;
    }

    /// <summary>
    /// The instance is parented with worldPositionStays false, so it keeps its local layout under
    /// the anchor. The result is null if the prefab has no EVRONIAUser component.
    /// </summary>
    protected EVRONIAUser addUserView(RectTransform parent, EVRONIAObject prefab) {
        GameObject usr = prefab.instantiate();
        usr.transform.SetParent(parent, false);
        return usr.GetComponent<EVRONIAUser>();
    }

    /// <summary>
    /// Reapplies the stored state at start, so a cell never given an item stays hidden as Empty.
    /// </summary>
    protected override void onStart() {
        base.onStart();
        setState(m_state);
    }

    /// <summary>
    /// Clears any highlight each time the cell becomes active.
    /// </summary>
    private void OnEnable() {
        deSelectCell();
    }

    /// <summary>
    /// The status code is the text before the first ':' in m_table.m_status, or the whole string if
    /// it has none. Codes 5, 9, 10 and 3 pick an icon. Any other code clears the sprite and sets
    /// alpha 0, so the image stays active but invisible. m_table must be non-null.
    /// </summary>
    public void setStatus() {

        if (m_status != null) {
            if (m_table.m_status.Split(new Char[] { ':' })[0] == "5") {
                m_status.overrideSprite = EVRONIASpriteStorage.getInstance().getSprite("statuses", "ui_navbar_icon_status_club");
                m_status.color = new Color(1f, 1f, 1f, 1f);
                return;
            }
            if (m_table.m_status.Split(new Char[] { ':' })[0] == "9") {
                m_status.overrideSprite = EVRONIASpriteStorage.getInstance().getSprite("statuses", "ui_navbar_icon_status_vip_gold");
                m_status.color = new Color(1f, 1f, 1f, 1f);
                return;
            }

            if (m_table.m_status.Split(new Char[] { ':' })[0] == "10") {
                m_status.overrideSprite = EVRONIASpriteStorage.getInstance().getSprite("statuses", "ui_navbar_icon_status_vip_platinum");
                m_status.color = new Color(1f, 1f, 1f, 1f);
                return;
            }

            

            if (m_table.m_status.Split(new Char[] { ':' })[0] == "3") {
                m_status.overrideSprite = EVRONIASpriteStorage.getInstance().getSprite("statuses", "ui_navbar_icon_status_vip");
                m_status.color = new Color(1f, 1f, 1f, 1f);
                return;
            }


            m_status.overrideSprite = null;
            m_status.color = new Color(1f, 1f, 1f, 0f);
        }

    }

    /// <summary>
    /// A context that is not a VELDETOTable leaves m_table null but still enters Places, where
    /// setTableParam returns at once. The highlight is cleared first and restored only if the
    /// collection's room reports this table as selected.
    /// </summary>
    public override void setItem(System.Object context) {
        base.setItem(context);
        m_table = context as VELDETOTable;
        if (context == null)
            setState(QuickTableCellState.Destroyed);
        else setState(QuickTableCellState.Places);
        deSelectCell();

        if (m_collection == null)   return;
        if (m_table == null)        return;
        if (m_collection.m_scene.m_proom.isSelect(m_table)) selectCell();

        if (Key != null)            Key.gameObject.SetActive(m_table.m_private);

    }

    /// <summary>
    /// m_collection stays null when list is not an EVRONIAQuickCollection; setItem then skips the
    /// selection check and the key update.
    /// </summary>
    public override void setList(MonoBehaviour list) {
        base.setList(list);
        m_collection = list as EVRONIAQuickCollection;
    }

    void setState(QuickTableCellState state) {
        m_state = state;

        switch (state) {
            case QuickTableCellState.Empty:
                hide();
                break;

            case QuickTableCellState.Destroyed:
                hide();
                break;

            case QuickTableCellState.Places:
                show();
                setTableParam();
                
                
                break;

        }
    }

    /// <summary>
    /// Values 1 to 5 select ButtonPlay, ButtonPlayPass, ButtonWatch, ButtonWatchPass and ButtonLock
    /// in that order; any other value hides all five.
    /// </summary>
    protected void setPlayButton(int i) {
        if (m_ButtonPlay)       m_ButtonPlay.gameObject.SetActive(i == 1);
        if (m_ButtonPlayPass)   m_ButtonPlayPass.gameObject.SetActive(i == 2);
        if (m_ButtonWatch)      m_ButtonWatch.gameObject.SetActive(i == 3);
        if (m_ButtonWatchPass)  m_ButtonWatchPass.gameObject.SetActive(i == 4);
        if (m_ButtonLock)       m_ButtonLock.gameObject.SetActive(i == 5);

    }


    /// <summary>
    /// Order matters: seat views must exist before they are filled, and all buttons are hidden
    /// before the rules below turn one on.
    /// </summary>
    void setTableParam() {
        if (m_table == null) return;
        int placeCount = m_table.m_places.Count;

        List<VELDETOUser> players = new List<VELDETOUser>();

        setStatus();

        EVRONIAQuickUserPlace[] userViews = finds<EVRONIAQuickUserPlace>();
        // Without placePlus, a view count that differs from the seat count marks an outdated
        // layout. DestroyImmediate removes the views at once, so the next search finds none and
        // they are rebuilt below.
        if (userViews.Length > 0 && userViews.Length != placeCount && placePlus == null) {
            for (int i = 0; i < userViews.Length; i++) DestroyImmediate(userViews[i].gameObject);
            userViews = finds<EVRONIAQuickUserPlace>();
        }
        if (userViews.Length == 0 && m_placesTemplates != null) {
            // create
            int index = 2;
            // Group placeCount - 2 holds the anchors for that count; for example, 4 places use
            // group 2 ("Places 4"). A single place uses group 0 and only its first anchor.
            if (placeCount == 1) index = 1;
            for (int i = 0; i < placeCount; i++) {
                RectTransform parent = placesTemplates[placeCount-index].place[i];
                // Clears anything left on the anchor; Destroy takes effect at the end of the
                // frame.
                if (parent.childCount > 0) {
                    for (int j = parent.childCount - 1; j >= 0; j--) Destroy(parent.GetChild(j).gameObject);
                }
                EVRONIAUser usr = addUserView(parent, getPlacePrefab(placeCount, i));
            }
            userViews = finds<EVRONIAQuickUserPlace>();
        };
        var ip = 0;
        var u = 0;
        var e = 0;

        // When there are fewer views than seats, a sorted copy puts players with higher
        // m_relationWeighted first, with ties broken by the higher rating for this game, so those
        // players fill the limited views. Otherwise the table's own list is used unsorted.
        if (userViews.Length < placeCount) {
            foreach (var player in m_table.m_players){
                players.Add(player);
            }

            players.Sort(delegate(VELDETOUser a, VELDETOUser b) {
                if (a.m_relationWeighted > b.m_relationWeighted) return -1;
                if (a.m_relationWeighted < b.m_relationWeighted) return +1;

                if (a.rate(m_table.gameId()) > b.rate(m_table.gameId())) return -1;
                if (a.rate(m_table.gameId()) < b.rate(m_table.gameId())) return +1;
                return 0;
            });

        
        } else {
            players = m_table.m_players;
        }

        // Seats fill in order: players, then exiters, then free seats. Example: 4 places, 4 views,
        // 2 players and 1 exiter give user, user, exiter, free. Views beyond placeCount are then
        // emptied.
        for (; ip < placeCount && ip < userViews.Length; ip++) {
            if (u < players.Count) {
                // humans
                userViews[ip].setUser(players[u], m_table.gameId());
                u++;
            }
            else if (e < m_table.m_exiters.Count) {
                // exiters
                userViews[ip].setExiter();
                e++;
            }
            else {
                // free
                userViews[ip].setFree();
            }
        }
        for (; ip < userViews.Length; ip++) {
            userViews[ip].setEmpty();
        }

        // ip below placeCount means the views ran out before the seats did, and the plus marker
        // stands for the seats not shown. placePlusFree is also shown as free when not every seat
        // is taken, so it must be assigned whenever placePlus is.
        if (ip < placeCount && players.Count < placeCount && placePlus != null) {
            placePlusFree.setFree();
            placePlus.setPlus();
        }

        if (ip < placeCount && players.Count == placeCount && placePlus != null) 
            placePlus.setPlus();

        // The label shows m_bet divided by 100, while the buttons below compare the raw m_bet with
        // the balance.
        if(m_betLabel)         m_betLabel.text = LGCommon.moneyFormatted(m_table.m_bet/100);
		if (m_timeLabel)
		{
			int time = m_table.m_gameTime;
			if (time == 0) time = m_table.m_turnTime;

			m_timeLabel.text = LGCommon.timeFormatted(time, false);
		}

        // Shows the first comma-separated field, or the whole string when it has no comma.
        if (m_customLabel)      m_customLabel.text = m_table.m_expandCustom.Split(new Char[]{ ',' })[0];
        if (m_watchersLabel) {
            int number = m_table.m_watchers.Count;
            string text = number.ToString();
            // Counts above nine show as "9+"; for example, 12 watchers display "9+".
            if (number > 9) text = "9+";
            m_watchersLabel.text = text;
        }
        
        if (m_watchersImage2)   m_watchersImage2.SetActive(m_table.m_private);



        

        if (m_ButtonPlay)       m_ButtonPlay.gameObject.SetActive(false);
        if (m_ButtonPlayPass)   m_ButtonPlayPass.gameObject.SetActive(false);
        if (m_ButtonWatch)      m_ButtonWatch.gameObject.SetActive(false);
        if (m_ButtonWatchPass)  m_ButtonWatchPass.gameObject.SetActive(false);
        if (m_ButtonLock)       m_ButtonLock.gameObject.SetActive(false);

        // Public tables offer Play and private ones PlayPass. With no free place, or a bet above
        // the session balance, that button is hidden. Watch or WatchPass then shows if the table
        // allows observing and its status code is not "1"; otherwise Lock shows.
        if (!m_table.m_private) {
            if (m_ButtonPlay) m_ButtonPlay.gameObject.SetActive(true);
            if (m_table.m_placeFree == 0 || m_table.m_bet > LGApplication.app().session().balance())
            {
                if (m_ButtonPlay) m_ButtonPlay.gameObject.SetActive(false);
                if (m_ButtonWatch) m_ButtonWatch.gameObject.SetActive(m_table.m_observe && !(m_table.m_status.Split(new Char[] { ':' })[0] == "1"));
                if (m_ButtonLock) m_ButtonLock.gameObject.SetActive(!m_table.m_observe);
            }
        }
        else {
            if (m_ButtonPlayPass) m_ButtonPlayPass.gameObject.SetActive(true);
            if (m_table.m_placeFree == 0 || m_table.m_bet > LGApplication.app().session().balance())
            {
                if (m_ButtonPlayPass) m_ButtonPlayPass.gameObject.SetActive(false);
                if (m_ButtonWatchPass) m_ButtonWatchPass.gameObject.SetActive(m_table.m_observe && !(m_table.m_status.Split(new Char[] { ':' })[0] == "1"));
                if (m_ButtonLock) m_ButtonLock.gameObject.SetActive(!m_table.m_observe);
            }
        }



        // The watcher count and icon appear only for status code "1", the same code that keeps the
        // watch buttons hidden above.
        if (m_watchersLabel != null)
            m_watchersLabel.gameObject.SetActive(m_table.m_status.Split(new Char[] { ':' })[0] == "1");


        if (m_watchersImage != null) m_watchersImage.SetActive(m_table.m_status.Split(new Char[] { ':' })[0] == "1");

        if (Key != null) Key.gameObject.SetActive(m_table.m_private);

		
    }



    /// <summary>
    /// The cell is always refreshed. The flash plays only when free places changed, the cell shows
    /// a table and that table is not selected, since a selected cell already holds full alpha.
    /// m_collection must be set.
    /// </summary>
    public void update(bool placesFreeChanged) {
        setTableParam();
        if (!placesFreeChanged) return;

        if (m_state != QuickTableCellState.Places) return;
        if (!m_collection.m_scene.m_proom.isSelect(m_table)) {
            shineCell();
        }
    }

    /// <summary>
    /// Sets the shine to full alpha, then fades its Image to 0 over 0.3 seconds on scaled time.
    /// </summary>
    public void shineCell() {
        if (BackShine == null)  return;
        BackShine.SetAlpha(1f);
        BackShine.GetComponent<Image>().CrossFadeAlpha(0f,0.3f,false);
    }

    public void selectCell() {
        if (BackShine == null)  return;
        BackShine.SetAlpha(1f);
    }

    public void deSelectCell() {
        if (BackShine == null)  return;
        BackShine.SetAlpha(0f);
    }

    /// <summary>
    /// Destroyed cells ignore touches; Empty cells still forward, with m_table possibly null.
    /// </summary>
    public void onCellTouch() {
        if (m_state == QuickTableCellState.Destroyed)   return;
        m_collection.onCellTouch(m_table, this);
    }

    /// <summary>
    /// Public tables play whenever a place is free, and otherwise watch if observing is allowed;
    /// the balance is checked only here, on the private path. A private table that is full, or
    /// whose bet exceeds the balance, takes the WatchPass path if observing is allowed.
    /// </summary>
    public void onCellDoubleTouch() {
        long balance = LGApplication.app().session().balance();

        if (!m_table.m_private) {
            if (m_table.m_placeFree == 0) {
                if (m_table.m_observe)
                    onWatchTouch();
                return;
            }

            onPlayTouch();
            return;
        }
        if (m_table.m_placeFree == 0 || m_table.m_bet > balance) {
            if (m_table.m_observe) 
                onWatchPassTouch();
            return;
        }

        onPlayPassTouch();
    }

    /// <summary>
    /// Each play and watch handler records on the table whether the user wants to watch before
    /// passing the table to the collection; onLockTouch leaves that flag unchanged.
    /// </summary>
    public void onPlayTouch() {
        m_table.m_wantToWatch = false;
        m_collection.onCellPlayTouch(m_table);
    }

    public void onPlayPassTouch() {
        m_table.m_wantToWatch = false;
        m_collection.onCellPlayPassTouch(m_table);
    }

    public void onWatchTouch() {
        m_table.m_wantToWatch = true;
        m_collection.onCellWatchTouch(m_table);
    }

    public void onWatchPassTouch() {
        m_table.m_wantToWatch = true;
        m_collection.onCellWatchPassTouch(m_table);
    }

    public void onLockTouch() {
        m_collection.onCellLockTouch(m_table);
    }

}
