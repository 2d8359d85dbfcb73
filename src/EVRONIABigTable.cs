/*
 * Shows one lobby table as a panel. Only one of three roots is active: empty, destroyed or seated
 * places, chosen through table_type and setTableType. setTableModel is the entry point. It stores
 * the table and fills the bet, time and info labels. It then shows the layout group that matches
 * the seat count, has resetUserView rebuild each seat, and decides which play and watch buttons
 * show. Each seat view comes from a corner prefab picked by getPlacePrefab, and empty seats get
 * sprites and a short-press handler from placeButtonType. The play and watch handlers mark the
 * table as played or watched and pass it to m_scene.
 */
using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Common;
using SELSALIO.Models;
using SELSALIO.Config;

public class EVRONIABigTable : EVRONIAObject
{
    /// <summary>
    /// Empty is the starting value. setTableModel sets Places for a non-null table, and Destroyed
    /// appears only when assigned through table_type.
    /// </summary>
    public enum tableType:int {Empty, Destroyed, Places};

    /// <summary>
    /// setTableType switches these three roots so only the one matching the table type is active;
    /// any of them may be left unassigned.
    /// </summary>
    [SerializeField] protected GameObject m_empty;
    [SerializeField] protected GameObject m_destroyed;
    [SerializeField] protected GameObject m_places;
    /// <summary>
    /// Optional backdrop, shown only for tables with more than 5 seats. When it is assigned it also
    /// changes which corner prefabs the 2 to 5 seat layouts use.
    /// </summary>
    [SerializeField] protected GameObject m_back10;
    /// <summary>
    /// Model last passed to setTableModel, or null; seat views and the play and watch handlers read
    /// it, so it must be set before they run.
    /// </summary>
    public VELDETOTable         m_table;
    [SerializeField] protected Text m_betLabel;
    [SerializeField] protected Text m_timeLabel;
    [SerializeField] protected Text m_infoL;
    [SerializeField] protected Text m_infoM;
    [SerializeField] protected Text m_infoR;
    /// <summary>
    /// Optional table-level buttons; setTableModel hides all six, then shows a subset, checking
    /// each for null.
    /// </summary>
    [SerializeField] protected GameObject m_buttonPlay;
    [SerializeField] protected GameObject m_buttonPlayPass;
    [SerializeField] protected GameObject m_buttonPlayLock;
    [SerializeField] protected GameObject m_buttonWatch;
    [SerializeField] protected GameObject m_buttonWatchPass;
    [SerializeField] protected GameObject m_buttonWatchLock;
    /// <summary>
    /// Corner prefabs for seat views. Each needs an EVRONIAUser component, and the one on TLprefab
    /// also supplies the user info scene name.
    /// </summary>
    [SerializeField] protected EVRONIAObject TLprefab;
    [SerializeField] protected EVRONIAObject TRprefab;
    [SerializeField] protected EVRONIAObject BLprefab;
    [SerializeField] protected EVRONIAObject BRprefab;
    /// <summary>
    /// Sprites for empty seats, picked by button type: 1 for public tables, 2 for private (yellow)
    /// and 3 for closed, which uses one sprite for every state.
    /// </summary>
    [SerializeField] protected Sprite SpritePlace_up;
    [SerializeField] protected Sprite SpritePlace_yellow_up;
    [SerializeField] protected Sprite SpritePlace_close;
    [SerializeField] protected Sprite SpritePlace_down;
    [SerializeField] protected Sprite SpritePlace_yellow_down;
    [SerializeField] protected Sprite SpritePlace_hl;
    [SerializeField] protected Sprite SpritePlace_yellow_hl;
    /// <summary>
    /// Sprites for the touch button of an occupied seat.
    /// </summary>
    [SerializeField] protected Sprite SpriteInfo_up;
    [SerializeField] protected Sprite SpriteInfo_hl;
    [SerializeField] protected Sprite SpriteInfo_down;
    /// <summary>
    /// Indexed by seat count minus 2, so places[0] holds 2 seats and places[8] holds 10. Either 5
    /// or 9 groups are expected, because setTableModel indexes 0..3 unconditionally, 4 when
    /// Length &gt; 4, and 5..8 only when Length &gt; 5.
    /// </summary>
    [SerializeField] protected placeGroup[] places;

    //--- Link to Level Object --------------------------------------------------
    public ILGNavbarSegue m_scene = null;

    //----------------------------------------------------------------------------
    protected tableType m_table_type = tableType.Empty;

    //----------------------------------------------------------------------------
    public EVRONIABigTable()
    {
    }

    //----------------------------------------------------------------------------
    protected override void onAwake()
    {
        base.onAwake();

        // Applies the initial Empty type so only the empty root is shown before any model arrives.
        setTableType(m_table_type);
    }

    //----------------------------------------------------------------------------
    [ContextMenu("Find Places")]
    protected void findPlaces()
    {
        // Run from the context menu, this expects m_places to hold a child "Places" with children
        // "Places 2" to "Places 10", each holding "Place 1" to "Place N". Transform.Find returns
        // null for a missing name, so a gap in that hierarchy ends in a NullReferenceException.
        Transform placesRoot = m_places.transform.Find("Places");
        
        // Always builds all nine groups, replacing what was assigned in the inspector; group i
        // gets i+2 seat slots.
        places = new placeGroup[9];
        for (int i = 0; i < 9; i++)
        {
            places[i] = new placeGroup();
            Transform pl = placesRoot.Find("Places " + (i+2));
            places[i].placeGroupParent = pl.gameObject;
            places[i].place = new RectTransform[i+2];

            for (int j = 0; j < i+2; j++)
            {
                Transform p = pl.Find("Place " + (j+1));
                places[i].place[j] = p.GetComponent<RectTransform>();
            }
        }
    }

    //----------------------------------------------------------------------------
    protected EVRONIAObject getPlacePrefab(int placeCount, int seatIndex)
    {
        // With five or fewer layout groups every seat uses TRprefab, whatever the seat count.
        if (places.Length <= 5)
        {
            return TRprefab;
        }
        // For 6 to 10 seats the seat index walks the corners in the order TL, TR, BR, BL, with
        // more seats per corner as the count grows. For 7 seats, seats 0-1 get TL, 2-3 TR, 4-5 BR
        // and 6 BL.
        switch(placeCount)
        {
            case 2:
            {
                // Without the 10-seat backdrop, small tables also use the bottom corners. With it,
                // 2 to 5 seat tables use only the top corners; for example, 5 seats give TL, TL,
                // TL, TR, TR.
                if (m_back10 == null)
                {
                    switch(seatIndex)
                    {
                        case 0: return TLprefab;
                        case 1: return BRprefab;
                    }
                }
                else 
                {
                    switch(seatIndex)
                    {
                        case 0: return TLprefab;
                        case 1: return TRprefab;
                    }
                }
                
                break;
            }
            case 3:
            {
                if (m_back10 == null)
                {
                    switch(seatIndex)
                    {
                        case 0: return TLprefab;
                        case 1: return BRprefab;
                        case 2: return BLprefab;
                    }
                }
                else 
                {
                    switch(seatIndex)
                    {
                        case 0: return TLprefab;
                        case 1: return TLprefab;
                        case 2: return TRprefab;
                    }
                }
                
                break;
            }
            case 4:
            {
                if (m_back10 == null)
                {
                    switch(seatIndex)
                    {
                        case 0: return TLprefab;
                        case 1: return TRprefab;
                        case 2: return BRprefab;
                        case 3: return BLprefab;
                    }
                }
                else 
                {
                    switch(seatIndex)
                    {
                        case 0: return TLprefab;
                        case 1: return TLprefab;
                        case 2: return TRprefab;
                        case 3: return TRprefab;
                    }
                }
                
                break;
            }
            case 5:
            {
                if (m_back10 == null)
                {
                    switch(seatIndex)
                    {
                        case 0: return TLprefab;
                        case 1: return TLprefab;
                        case 2: return TRprefab;
                        case 3: return BRprefab;
                        case 4: return BLprefab;
                    }
                }
                else 
                {
                    switch(seatIndex)
                    {
                        case 0: return TLprefab;
                        case 1: return TLprefab;
                        case 2: return TLprefab;
                        case 3: return TRprefab;
                        case 4: return TRprefab;
                    }
                }
                
                break;
            }
            case 6:
            {
                switch(seatIndex)
                {
                    case 0: return TLprefab;
                    case 1: return TLprefab;
                    case 2: return TRprefab;
                    case 3: return BRprefab;
                    case 4: return BRprefab;
                    case 5: return BLprefab;
                }
                break;
            }
            case 7:
            {
                switch(seatIndex)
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
            }
            case 8:
            {
                switch(seatIndex)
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
            }
            case 9:
            {
                switch(seatIndex)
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
            }
            case 10:
            {
                switch(seatIndex)
                {
                    case 0: return TLprefab;
                    case 1: return TLprefab;
                    case 2: return TLprefab;
                    case 3: return TRprefab;
                    case 4: return TRprefab;
                    case 5: return BRprefab;
                    case 6: return BRprefab;
                    case 7: return BRprefab;
                    case 8: return BLprefab;
                    case 9: return BLprefab;
                }
                break;
            }
        }
        
        // Reached for counts outside 2 to 10, including a single seat, or for a seat index past
        // the count.
        return TLprefab;
    }

    //----------------------------------------------------------------------------
    protected EVRONIAUser addUserView(RectTransform parent, EVRONIAObject prefab)
    {
        GameObject  buff;
        
        // worldPositionStays is false, so the instance keeps its prefab-local position, rotation
        // and scale under the seat slot.
        buff = prefab.instantiate();
        buff.transform.SetParent (parent, false);

        // Returns null if the prefab lacks EVRONIAUser, and resetUserView uses the result without
        // a check.
        return buff.GetComponent<EVRONIAUser>();
    }

    //----------------------------------------------------------------------------
    protected int placeButtonType()
    {
        // Returns 3 (locked) while in a game, when the table has no free place, or when its bet
        // exceeds the session balance. Otherwise it returns 1 for a public table and 2 for a
        // private one. setTableModel applies the same conditions to the table-level buttons, so
        // the two must change together.
        if (LGApplication.app().navigator().isGame())
        {
            return 3;
        }

        long    me_balance = LGApplication.app().session().balance();

        if (!m_table.m_private)
        {
            if (m_table.m_placeFree == 0 || m_table.m_bet > me_balance)
            {
                return 3;
            }
            return 1;
        }
        else
        {
            if (m_table.m_placeFree == 0 || m_table.m_bet > me_balance)
            {
                return 3;
            }
            return 2;
        }
    }

    //----------------------------------------------------------------------------
    protected Sprite buttonSpriteNormal(int type)
    {
        // Types other than 1, 2 or 3 give null; placeButtonType only produces those three.
        switch (type)
        {
            case 1:
                return(SpritePlace_up);
            case 2:
                return(SpritePlace_yellow_up);
            case 3:
                return(SpritePlace_close);
        }

        return(null);
    }

    //----------------------------------------------------------------------------
    protected Sprite buttonSpritePresed(int type)
    {
        switch (type)
        {
            case 1:
                return(SpritePlace_down);
            case 2:
                return(SpritePlace_yellow_down);
            case 3:
                return(SpritePlace_close);
        }

        return(null);
    }

    //----------------------------------------------------------------------------
    protected Sprite buttonSpriteHL(int type)
    {
        switch (type)
        {
            case 1:
                return(SpritePlace_hl);
            case 2:
                return(SpritePlace_yellow_hl);
            case 3:
                return(SpritePlace_close);
        }

        return(null);
    }



    //----------------------------------------------------------------------------
    protected void resetUserView(int placeCount, int seatIndex)
    {
        // The group index is placeCount minus 2, except that a single seat maps to group 0. For
        // example, 6 seats use places[4] and 1 seat uses places[0]; setTableModel lets a single
        // seat through only for casino games.
        int     placeGroupOffset = 2;
        if (placeCount == 1)
        {
            placeGroupOffset = 1;
        }

        // Needs placeCount <= places.Length+1 and seatIndex < placeCount, which setTableModel checks
        // before calling.
        var seatPlace = places[placeCount - placeGroupOffset].place[seatIndex];

        // Every child of the slot is destroyed first, so repeated setTableModel calls replace the
        // seat view instead of stacking views.
        if (seatPlace.childCount > 0)
        {
            for (int i = (seatPlace.childCount-1); i >= 0; i--)
            {
                Destroy(seatPlace.GetChild(i).gameObject);
            }
        }

        // Seat slot i shows m_table.m_places[i]; the prefab depends on the seat count and index.
        EVRONIAUser p = addUserView(seatPlace, getPlacePrefab(placeCount, seatIndex));
        // For an occupied seat the view shows the user with info sprites. A short press does
        // nothing, and a long press opens that user's info scene.
        if (m_table.m_places[seatIndex].m_user != null)
        {
            p.m_gameId = m_table.gameId();
            p.setUser(m_table.m_places[seatIndex].m_user, true);
            p.setTouchButtonSprites(SpriteInfo_up, SpriteInfo_hl, SpriteInfo_down, SpriteInfo_up);
            p.setUserButtonShortPressDelegate(null);
            p.setUserButtonLongPressDelegate(onUserInfo);
        }
        else
        {
            // For an empty seat the view is cleared, and its sprites and short-press handler
            // depend on the button type for the current player and table.
            p.setUser(null, true);
            p.reset();

            int     buttonType = placeButtonType();

            p.setTouchButtonSprites(buttonSpriteNormal(buttonType),
                                    buttonSpriteHL(buttonType),
                                    buttonSpritePresed(buttonType),
                                    buttonSpriteNormal(buttonType));

            switch (buttonType)
            {
                case 1:
                    // If the delegate passes a user, the overload that takes one ignores it and
                    // forwards to the parameterless handler.
                    p.setUserButtonShortPressDelegate(onTablePlay);
                    break;

                case 2:
                    p.setUserButtonShortPressDelegate(onTablePlayPass);
                    break;

                case 3:
                    p.setUserButtonShortPressDelegate(onTablePlayLock);
                    break;
                
                default:
                    p.setUserButtonShortPressDelegate(null);
                    break;
            }
            
            p.setUserButtonLongPressDelegate(null);
        }
    }

    //----------------------------------------------------------------------------
    private void onUserInfo(VELDETOUser user)
    {
        // The user info scene name is read from the TL prefab's EVRONIAUser, so that prefab must carry
        // the component.
        LGApplication.app().navigator().gotoScene(TLprefab.GetComponent<EVRONIAUser>().m_userInfoScreen, user);
    }

    //----------------------------------------------------------------------------
    public void setTableModel(VELDETOTable table)  
    {
        // Stored before the null check, so a null model also clears m_table and shows the empty
        // root.
        m_table = table;

        if (table == null)
        {
            table_type = tableType.Empty;
            return;
        } 

        // Setting table_type also switches the visible root through setTableType.
        table_type = tableType.Places;

        //-- begin ----------------------------------------------------------
        m_table.m_wantToPlayOnPlace = -1;
        //-- end ------------------------------------------------------------
        
        int     seatsN = m_table.m_places.Count;
        // Upper bound on the seat count: one more than the number of layout groups, so 10 with
        // nine groups and 6 with five.
        int     minSeats = places.Length+1;
        // Lower bound on the seat count. Casino games also accept a single seat, which then uses
        // group 0.
        int     minSeatsForPlayersList = 2;
        if (LGConfig.isCasinoGame(m_table.m_handle))
        {
            if (seatsN == 1)
                minSeatsForPlayersList = 1;
        }

        // The info labels are blanked before the range check. An out-of-range table therefore
        // shows empty info while the bet and time labels, layout group, seat views and buttons
        // keep their earlier state.
        m_infoL.text = "";
        m_infoM.text = "";
        m_infoR.text = "";

        // Returns with the Places root active when no layout fits the count, for example 11 seats
        // with nine groups, or 1 seat outside a casino game.
        if ((seatsN < minSeatsForPlayersList) || (seatsN > minSeats))
        {
            return;
        }

        m_betLabel.text = LGCommon.moneyFormatted(m_table.m_bet / 100);
        // A game time of zero falls back to the per-turn time.
        int     time = m_table.m_gameTime;
        if (time == 0)
            time = m_table.m_turnTime;
        m_timeLabel.text = LGCommon.timeFormatted(time, false);
        // Two custom strings fill the left and right labels and one fills the middle label; any
        // other count leaves all three empty.
        if (m_table.m_expandCustoms2.Length == 2)
        {
            m_infoL.text = m_table.m_expandCustoms2[0];
            m_infoM.text = "";
            m_infoR.text = m_table.m_expandCustoms2[1];
        }
        else if (m_table.m_expandCustoms2.Length == 1)
        {
            m_infoL.text = "";
            m_infoM.text = m_table.m_expandCustoms2[0];
            m_infoR.text = "";
        }
        else
        {
            m_infoL.text = "";
            m_infoM.text = "";
            m_infoR.text = "";
        }

        if (m_back10 != null)
            m_back10.SetActive(m_table.m_places.Count > 5);

        // All layout groups are hidden and only the one for this seat count is shown. Group 4 is
        // touched only when the array has five entries, and groups 5 to 8 only when it has nine.
        places[0].placeGroupParent.SetActive(false);
        places[1].placeGroupParent.SetActive(false);
        places[2].placeGroupParent.SetActive(false);
        places[3].placeGroupParent.SetActive(false);
        if (places.Length > 4)
            places[4].placeGroupParent.SetActive(false);
        if (places.Length > 5)
        {
            places[5].placeGroupParent.SetActive(false);
            places[6].placeGroupParent.SetActive(false);
            places[7].placeGroupParent.SetActive(false);
            places[8].placeGroupParent.SetActive(false);
        }
        // Example: 8 seats with a minimum of 2 activate places[6], the 8-seat group, and a 1-seat
        // casino table activates places[0].
        places[seatsN - minSeatsForPlayersList].placeGroupParent.SetActive(true);

        for (int i = 0; i < seatsN; i++)
        {
            resetUserView(seatsN, i);
        }

        // Every table-level button is hidden first, so only the ones chosen below stay visible,
        // whatever the previous model showed.
        if (m_buttonPlay)
            m_buttonPlay.SetActive(false);
        if (m_buttonPlayPass)
            m_buttonPlayPass.SetActive(false);
        if (m_buttonPlayLock)
            m_buttonPlayLock.SetActive(false);
        if (m_buttonWatch)
            m_buttonWatch.SetActive(false);
        if (m_buttonWatchPass)
            m_buttonWatchPass.SetActive(false);
        if (m_buttonWatchLock)
            m_buttonWatchLock.SetActive(false);

        // While a game is running, only the two lock buttons show.
        if (LGApplication.app().navigator().isGame())
        {
            if (m_buttonWatchLock)
                m_buttonWatchLock.SetActive(true);
            if (m_buttonPlayLock)
                m_buttonPlayLock.SetActive(true);
            
            return;
        }

        long    me_balance = LGApplication.app().session().balance();

        // Public tables use the plain play and watch buttons and private tables the pass variants.
        // In both cases play gives way to the play lock button when no place is free or the bet
        // exceeds the balance, and watch gives way to the watch lock button when m_observe is
        // false.
        if (!m_table.m_private)
        {
            if (m_buttonPlay)
                m_buttonPlay.SetActive(true);
            
            if (m_table.m_placeFree == 0 || m_table.m_bet > me_balance)
            {
                if (m_buttonPlay)
                    m_buttonPlay.SetActive(false);
            
                if (m_buttonPlayLock)
                    m_buttonPlayLock.SetActive(true);
            }

            if (m_buttonWatch)
                m_buttonWatch.SetActive(m_table.m_observe);
        
            if (m_buttonWatchLock)
                m_buttonWatchLock.SetActive(!m_table.m_observe);
        }
        else
        {
            if (m_buttonPlayPass)
                m_buttonPlayPass.SetActive(true);
            
            if (m_table.m_placeFree == 0 || m_table.m_bet > me_balance)
            {
                if (m_buttonPlayPass)
                    m_buttonPlayPass.SetActive(false);
            
                if (m_buttonPlayLock)
                    m_buttonPlayLock.SetActive(true);
            }

            if (m_buttonWatchPass)
                m_buttonWatchPass.SetActive(m_table.m_observe);
        
            if (m_buttonWatchLock)
                m_buttonWatchLock.SetActive(!m_table.m_observe);
        }
    }

    //----------------------------------------------------------------------------
    public tableType table_type
    {
        get
        {
            return(m_table_type);
        }
        set
        {
            // The setter reapplies root visibility on every assignment, even when the value is
            // unchanged.
            m_table_type = value;

            setTableType(m_table_type);
        }
    }

    //----------------------------------------------------------------------------
    protected void setTableType(tableType t)
    {
        // Only the root that matches t is switched on, and any value other than Destroyed or
        // Places shows the empty root; unassigned roots are skipped.
        if (t == tableType.Destroyed)
        {
            if (m_destroyed)
                m_destroyed.SetActive(true);
            if (m_places)
                m_places.SetActive(false);
            if (m_empty)
                m_empty.SetActive(false);
        }
        else if (t == tableType.Places)
        {
            if (m_destroyed)
                m_destroyed.SetActive(false);
            if (m_places)
                m_places.SetActive(true);
            if (m_empty)
                m_empty.SetActive(false);
        }
        else
        {
            if (m_destroyed)
                m_destroyed.SetActive(false);
            if (m_places)
                m_places.SetActive(false);
            if (m_empty)
                m_empty.SetActive(true);
        }
    }

    //----------------------------------------------------------------------------
    public void onTablePlay()
    {
        // The location is updated first. Then m_wantToWatch is set on the table model itself
        // before m_scene.open receives it: play handlers clear it and watch handlers set it.
        m_scene.updateLocationPlay();

        m_table.m_wantToWatch = false;
        
        m_scene.open(m_table);
    }

    //----------------------------------------------------------------------------
    public void onTablePlay(VELDETOUser user)
    {
        // Overload for delegates that supply a user; the user is ignored.
        onTablePlay();
    }

    //----------------------------------------------------------------------------
    public void onTablePlayPass()
    {
        // Private-table variant of onTablePlay that differs only in the location update.
        m_scene.updateLocationPlayPass();

        m_table.m_wantToWatch = false;
        
        m_scene.open(m_table);
    }

    //----------------------------------------------------------------------------
    public void onTablePlayPass(VELDETOUser user)
    {
        onTablePlayPass();
    }

    //----------------------------------------------------------------------------
    public void onTablePlayLock()
    {
        
    }

    //----------------------------------------------------------------------------
    public void onTablePlayLock(VELDETOUser user)
    {
        onTablePlayLock();
    }

    //----------------------------------------------------------------------------
    public void onTableWatch()
    {
        // Mirrors the play handlers, but sets m_wantToWatch to true.
        m_scene.updateLocationWatch();

        m_table.m_wantToWatch = true;
        
        m_scene.open(m_table);
    }

    //----------------------------------------------------------------------------
    public void onTableWatch(VELDETOUser user)
    {
        onTableWatch();
    }

    //----------------------------------------------------------------------------
    public void onTableWatchPass()
    {
        m_scene.updateLocationWatchPass();

        m_table.m_wantToWatch = true;
        
        m_scene.open(m_table);
    }

    //----------------------------------------------------------------------------
    public void onTableWatchPass(VELDETOUser user)
    {
        onTableWatchPass();
    }
    
    //----------------------------------------------------------------------------
    public void onTableWatchLock()
    {
        
    }

    //----------------------------------------------------------------------------
    public void onTableWatchLock(VELDETOUser user)
    {
        onTableWatchLock();
    }
    
    //----------------------------------------------------------------------------
    public void onTableInfo()
    {
        // Does nothing until a model is set. Otherwise it records the user's location before
        // switching to the table info scene with the model.
        if (m_table != null)
        {
            VELDETOUser.lgMe().m_location = "showTableInfo";
            LGApplication.app().navigator().gotoScene("LGSTableInfo", m_table);
        }
    }
}
