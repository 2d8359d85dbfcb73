/*
 * Builds a list of top cells, one per implemented game plus one special list (top-100 or richest),
 * and shows the players of whichever top is opened. onAwake creates the top cells. topOpen
 * highlights a cell, fetches a VELDETOTop model, subscribes onTopInfo to its info event and asks
 * for the data. onTopInfo unsubscribes, and addUsers keeps up to 50 users before reloadData
 * rebuilds the user cells in grids that onScreen sizes. m_top holds the open top; topClose clears
 * the rows, the subscription and the owner's competition.
 */
using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Common;
using SELSALIO.Models;
using SELSALIO.Config;
using SELSALIO.Modules.Navigator;
using SELSALIO.Modules.Prefab;
using SELSALIO.Modules.Storage;
using SELSALIO.Common.Events;
using System;
using System.Collections.Generic;

public class EVRONIATop : EVRONIAObject {
    /// <summary>
    /// Static, so it outlives this view; it holds the last name passed to topOpen and stays null
    /// until the first call.
    /// </summary>
    public static string m_lastViewedTop = null;
	[SerializeField]
	protected Text	   m_captionTop = null;
	[SerializeField]
	protected Text     m_captionUsers = null;
	[SerializeField]
	protected Text     m_caption2 = null;
	[SerializeField]
	protected Image    m_image = null;
    [SerializeField]
    protected ScrollRect m_topScroll = null;
    [SerializeField]
    protected RectTransform m_topPlace = null;
    [SerializeField]
    protected EVRONIAObject m_topCellHolderPrefab = null;
    [SerializeField]
    protected EVRONIAObject m_topCellPrefab = null;
	[SerializeField]
	protected GridLayoutGroup	    m_topUserLayout = null;
	[SerializeField]
	protected RectTransform   	 m_topUsersPlace = null;
	[SerializeField]
	protected GridLayoutGroup	    m_topUserLayout1 = null;
	[SerializeField]
	protected RectTransform   	 m_topUsersPlace1 = null;
	[SerializeField]
	protected EVRONIAObject m_topUserCellHolderPrefab = null;
	[SerializeField]
	protected EVRONIAObject[] m_topUserCellPrefab1 = null;
	[SerializeField]
	protected EVRONIAObject m_topUserCellPrefab2 = null;
	[SerializeField]
	protected EVRONIAObject m_topUserCellPrefab3 = null;
    /// <summary>
    /// Extra cell for the current player, shown only when the player is not among the listed users;
    /// see addUsers.
    /// </summary>
    [SerializeField]
    protected EVRONIATopUserCell m_myCell = null;
    /// <summary>
    /// Non-null only while the current player's own row must be shown in m_myCell.
    /// </summary>
    protected VELDETOTopUser m_my = null;
    protected VELDETOTop m_top = null;

	/// <summary>
	/// Keyed by room handle; topOpen looks up the cell to highlight with the same name it was
	/// given.
	/// </summary>
	protected Dictionary<string, EVRONIATopCellHolder> m_tops = null;
    protected List<VELDETOTopUser> m_users = null;
    protected List<EVRONIAScrollCellHolder> m_userViews = null;

    /// <summary>
    /// Told to create or destroy a competition as tops open and close; may be null.
    /// </summary>
    public LGSTop m_owner = null;
    /// <summary>
    /// Selects the win variant: the richest cell instead of the top-100 cell, plus the model's win
    /// event name and win user list.
    /// </summary>
    public bool m_winTop = false;

    protected override void onAwake()
    {
        base.onAwake();
		if(m_captionTop!=null) {
			m_captionTop.text = localizable("top.tops_caption", "Tops");
		}
		if(m_captionUsers!=null) {
			m_captionUsers.text = localizable("top.users_caption", "Best players");
		}
		if(m_caption2!=null) {
			m_caption2.text = localizable("top.top50", "Best players");
		}
		if(m_image!=null)
			m_image.gameObject.SetActive(false);
        
		// create room cells
        List<string> games = LGStorage.games();
        List<VELDETORoom> rooms = new List<VELDETORoom>();
        foreach(string game in games) {
			// Game names get a ".1" suffix to form room handles; VELDETORoom derives m_handle from
			// that, and tops are keyed by it.
			rooms.Add(new VELDETORoom(game+".1"));
		}
        // Orders rooms by their localized title, so cell order follows the display language; the
        // same room object compares as 0.
        rooms.Sort(delegate(VELDETORoom r1, VELDETORoom r2) {
                if(r1==r2)
                    return 0;
                string title1 = localizable("top."+r1.m_handle, r1.m_name); 
                string title2 = localizable("top."+r2.m_handle, r2.m_name);   
                return title1.CompareTo(title2); 
            });
        m_tops = new Dictionary<string, EVRONIATopCellHolder>();
        // The special top is created first, and SetParent appends each new cell as the last child,
        // so its cell comes before every game cell.
        if(m_winTop) {
			VELDETORoom room_rich = new VELDETORoom("top_rich.1");
			m_tops.Add(room_rich.m_handle, createTopCell(room_rich));
		} else {
			VELDETORoom room_100 = new VELDETORoom("top_100.1");
			m_tops.Add(room_100.m_handle, createTopCell(room_100));
		}
        foreach(VELDETORoom room in rooms) {
            // Only games implemented for the current target get a cell; Dictionary.Add throws if
            // two rooms give the same handle.
            if (LGConfig.isImplementedGame(room.m_handle, EVRONIARoot.current.m_targetName)) {
                m_tops.Add(room.m_handle, createTopCell(room));
            }
        }
    }

    protected override void onStart() {
        base.onStart();
	    onScreen();
    }

    protected override void onRetire() {
	    m_tops.Clear();
	    m_tops=null;
    }

    public void onScreen() {
        // Splits the grid's inner width into n equal columns, one per assigned prefab slot.
        // Example: a 600-wide rect with 10 padding on each side, spacing 20 and three prefabs
        // gives (580 - 40) / 3 = 180 per cell. Both grids get the same cell size and column count.
        Rect r1 = m_topUserLayout.GetComponent<RectTransform>().rect;
        float width1 = (r1.width - m_topUserLayout.padding.left - m_topUserLayout.padding.right);
        int n = (m_topUserCellPrefab1[0] == null ? 0 : 1) +
            (m_topUserCellPrefab2 == null ? 0 : 1) +
            (m_topUserCellPrefab3 == null ? 0 : 1);
        float w1 = (width1 - m_topUserLayout.spacing.x*(n-1))/n;
        // Row height comes from the preferred height on the holder prefab's LayoutElement.
        float h1 = m_topUserCellHolderPrefab.GetComponent<LayoutElement>().preferredHeight;
        m_topUserLayout.cellSize = new Vector2(w1, h1);
        m_topUserLayout.constraintCount = n;
        m_topUserLayout1.cellSize = new Vector2(w1, h1);
        m_topUserLayout1.constraintCount = n;
    }
    /// <summary>
    /// Instantiates a holder under m_topPlace, gives it the cell prefab and the room with an icon
    /// path, and routes its presses to onCellPress.
    /// </summary>
    protected EVRONIATopCellHolder createTopCell(VELDETORoom room) {
        GameObject hgo = m_topCellHolderPrefab.instantiate();
        hgo.transform.SetParent(m_topPlace, false);
        EVRONIATopCellHolder c = hgo.GetComponent<EVRONIATopCellHolder>();
        c.Prefab =  m_topCellPrefab;
        // A positive game id picks the numbered game icon, and any other handle uses a common icon
        // named after the handle. Example: id 7 gives "icon/game/icon_game_7_big.png".
        int id = LGConfig.gameId(room.m_handle);
        if(id>0)
            room.m_icon = "icon/game/icon_game_"+id;
        else
            room.m_icon = "icon/common/icon_"+room.m_handle;
        room.m_icon += "_big.png";
        c.setItem( room );
        c.OnButtonPress = onCellPress;
        return c;
    }

    protected virtual void onCellPress(EVRONIATopCell cell) {
		// Passing false means a press only highlights the cell and never calls SnapTo.
		topOpen(cell.m_room.m_handle, false);
    }

	/// <summary>
	/// Updates the caption and icon and highlights the matching cell, then queries the model for
	/// the top's users. When select is true, the list also scrolls to the cell.
	/// </summary>
	public void topOpen(string name, bool select) {
		EVRONIATop.m_lastViewedTop = name;
		if(m_image!=null){
			if(m_captionUsers!=null) {
				// The caption is first reset to the generic text, then replaced in each of the
				// three branches below.
				m_captionUsers.text = localizable("top.users_caption", "Best players");
				if(name.Equals("top_100")){
					m_captionUsers.text = localizable("top.top100", "Top 100");
					m_image.gameObject.SetActive(true);
					Sprite sprite = EVRONIASpriteStorage.getInstance().getSprite("gameicon", "ui_game_icon_small_top_100");
					if(sprite != null)
						m_image.overrideSprite = sprite;
				}else if(name.Equals("top_rich")){
					m_captionUsers.text = localizable("top.rich", "Richest");
					m_image.gameObject.SetActive(true);
					Sprite sprite = EVRONIASpriteStorage.getInstance().getSprite("gameicon", "ui_game_icon_small_top_rich");
					if(sprite != null)
						m_image.overrideSprite = sprite;
				}else{
					m_captionUsers.text = localizable("top."+name, name);
					m_image.gameObject.SetActive(true);
					// Game tops use a small icon named by game id. A missing sprite leaves the
					// previous override in place.
					Sprite sprite = EVRONIASpriteStorage.getInstance().getSprite("gameicon", "ui_game_icon_small_" + LGConfig.gameId(name));
					if(sprite != null)
						m_image.overrideSprite = sprite;
				}
			}
		}else if(m_captionUsers!=null) {
			m_captionUsers.text = localizable("top.users_caption", "Best players");
            if(name.Equals("top_100"))
                m_captionUsers.text = localizable("top.top100", "Top 100");
			else if(name.Equals("top_rich"))
				m_captionUsers.text = localizable("top.rich", "Richest");
            else
                m_captionUsers.text = localizable("top."+name, name);
        }
	
		// Clears every highlight first so at most one cell is lit; a name with no cell leaves none
		// lit.
		foreach(EVRONIATopCellHolder cell in m_tops.Values) {
    		cell.turnOffHighlight();
    	}
		{
            EVRONIATopCellHolder target = null;
            if (m_tops.TryGetValue(name, out target))
            {
                target.turnOnHighlight();
                if (select)
                {
                    RectTransform rect = target.GetComponent<RectTransform>();
                    SnapTo(rect);
                }
            }
		}

        // Reopening the top that is already open stops here, before any subscription or query, so
        // no second request is made.
        if(m_top!=null) {
            if(m_top.isName(name))
                return;
            topClose();
        }
        
        // If a top was open, topClose has already cleared m_top, so a new model is fetched for
        // this name.
        if(m_top==null){
            m_top=VELDETOTop.lgTop(name);
        }
        // The subscription is made before queryInfo is called. The event name depends on m_winTop
        // and must match the one used in onTopInfo and topClose.
        eventSign(m_winTop?m_top.eventInfoWinName:m_top.eventInfoName, onTopInfo);
        
        // The old rows are cleared while the new data is pending.
        delUsers();
        m_top.queryInfo();
        if(m_owner!=null) {
            m_owner.createCompetition(name);
        }
    }
	
    public void onTopInfo(LGEvent e) {
        // Handles a single reply: the handler removes itself before looking at the result.
        eventUnsign(m_winTop?m_top.eventInfoWinName:m_top.eventInfoName, onTopInfo);
        // On error the user list stays empty and m_top is dropped, so a retry of the same name
        // queries again.
        if(e.m_error>0) {
            topClose();
            return;
        }
        m_top = e.m_data as VELDETOTop;
        // The win flag chooses between the win user list and the regular user list.
        addUsers(m_winTop?m_top.usersWinGet():m_top.usersGet());
    }

	public void topReopen() {
    }

	public void topClose() {
        // Does nothing when no top is open. Otherwise it clears the rows, drops the subscription
        // and the model, and has the owner remove its competition.
        if(m_top==null)
            return;
        delUsers();
        eventUnsign(m_winTop?m_top.eventInfoWinName:m_top.eventInfoName, onTopInfo);
        m_top = null;
        if(m_owner!=null) {
            m_owner.destroyCompetition();
        }
    }

	/// <summary>
	/// alt puts the row in the second grid, which reloadData uses when the player's own row is
	/// shown. The prefab depends on the column: column 0 cycles through m_topUserCellPrefab1 by row
	/// index, column 2 uses the third prefab, and other columns use the second. A missing prefab
	/// falls back to the first array entry. Example: with three columns and two array entries,
	/// index 0 uses entry 0, index 3 entry 1 and index 6 entry 0.
	/// </summary>
	protected EVRONIAScrollCellHolder createTopUserCell(VELDETOTopUser user, int index, bool alt = false) {
        GameObject ugo = m_topUserCellHolderPrefab.instantiate();
        ugo.transform.SetParent(alt ? m_topUsersPlace1 : m_topUsersPlace, false);
        EVRONIATopUserCellHolder c = ugo.GetComponent<EVRONIATopUserCellHolder>();
		GridLayoutGroup layout = alt? m_topUserLayout1 : m_topUserLayout;
		// Without a grid, every cell uses the second prefab.
		if(layout==null) {
			c.Prefab = m_topUserCellPrefab2;					
		} else {
			int n = layout.constraintCount;
			if(index%n == 0) {
				c.Prefab = m_topUserCellPrefab1[index%m_topUserCellPrefab1.Length];			
			} else if(index%n == 2) {
				c.Prefab = m_topUserCellPrefab3!=null ? m_topUserCellPrefab3 : 
					m_topUserCellPrefab1[0];				
			} else {
				c.Prefab = m_topUserCellPrefab2!=null ? m_topUserCellPrefab2 :
							m_topUserCellPrefab1[0];				
			}
		}
        // Needs m_top to be set, because the game id is read from the open top's name.
        c.m_gameId = LGConfig.gameId(m_top.name());
        c.setItem(user);
        c.onShortCellTouch = onUserShortPress;
        c.onLongCellTouch = onUserLongPress;
        return c;
    }

    public void onUserShortPress(VELDETOUser user) {
		// Opens the user-info scene named on the first assigned prefab's EVRONIAUser component and
		// passes it the tapped user. Prefabs are checked in this order: first array entry, then
		// the second prefab, then the third.
		EVRONIAObject cell = (m_topUserCellPrefab1[0] == null ? (m_topUserCellPrefab2 == null ? m_topUserCellPrefab3 : 
			m_topUserCellPrefab2) : m_topUserCellPrefab1[0]);
		LGApplication.app().navigator().gotoScene(cell.GetComponent<EVRONIAUser>().m_userInfoScreen, user);
	}

    public void onUserLongPress(VELDETOUser user) {
		// Goes to the same destination as a short press.
		EVRONIAObject cell = (m_topUserCellPrefab1[0] == null ? (m_topUserCellPrefab2 == null ? m_topUserCellPrefab3 : 
			m_topUserCellPrefab2) : m_topUserCellPrefab1[0]);
		LGApplication.app().navigator().gotoScene(cell.GetComponent<EVRONIAUser>().m_userInfoScreen, user);		
	}

	/// <summary>
	/// Destroys every existing row, then builds one row per entry of m_users. m_users must be
	/// non-null, which addUsers and delUsers guarantee before they call this.
	/// </summary>
	protected void reloadData() {
        if(m_userViews==null)
            m_userViews = new List<EVRONIAScrollCellHolder>();
        else {
		    foreach(EVRONIAScrollCellHolder c in m_userViews) {
                GameObject.Destroy(c.gameObject);
            }
            m_userViews.Clear();
        }

        // With no own row, the own-player cell is hidden and the rows go into the first grid.
        if(m_my==null) {
            m_myCell.gameObject.SetActive(false);
            for(int i=0;i<m_users.Count;i++) {
                m_userViews.Add(createTopUserCell(m_users[i], i, false));
            }
            return;
        }
        // With an own row, the own-player cell shows m_my and the rows go into the alternate grid.
        m_myCell.gameObject.SetActive(true);
        m_myCell.setItem(m_my);
        m_myCell.setUser(m_my);
        for(int i=0;i<m_users.Count;i++) {
            m_userViews.Add(createTopUserCell(m_users[i], i, true));
        }
    }

    /// <summary>
    /// Copies at most the first 50 users and remembers the current player if found among them.
    /// </summary>
    protected void addUsers(List<VELDETOTopUser> users) {
        if(m_users==null)
            m_users = new List<VELDETOTopUser>();
        else
            m_users.Clear();
        
        m_my = null;
        for(int i=0; i<Mathf.Min(users.Count, 50); i++) {
            m_users.Add(users[i]);
            if(users[i].m_user.isMe())
                m_my = users[i];
        }
        // An own row is built only when the player is outside the copied list. Its two numeric
        // fields are 0 and its rate is the balance divided by 100 for the richest top, the overall
        // rating for the top-100, or the game's stat rate otherwise. If the player is listed, m_my
        // is reset to null so m_myCell stays hidden.
        if(m_my==null) {
            double rate = 0;
            if(m_top.name()=="top_rich")
                rate = LGApplication.app().session().balance()/100;
            else if(m_top.name()=="top_100")
                rate = VELDETOUser.lgMe().m_rating;
            else
                rate = VELDETOUser.lgMe().stat(LGConfig.gameId(m_top.name())).m_rate;
            m_my = new VELDETOTopUser(VELDETOUser.lgMe(), m_top, 0, 0, rate);            
        }else {
            m_my = null;
        }
        
		reloadData();
	}

	protected void delUsers() {
        // Empties the rows while keeping m_users non-null, which reloadData needs.
        if(m_users==null)
            m_users = new List<VELDETOTopUser>();
        else
            m_users.Clear();
        m_my = null;
		reloadData();
	}

	public void SnapTo(RectTransform target) {
        // Forces a layout pass so positions are current. It then moves the content by the offset
        // between the content and the target, both measured in the scroll rect's local space,
        // which brings the target into view.
        Canvas.ForceUpdateCanvases();
        m_topScroll.content.anchoredPosition =
            (Vector2)m_topScroll.transform.InverseTransformPoint(m_topScroll.content.position)
            - (Vector2)m_topScroll.transform.InverseTransformPoint(target.position);
    }
}
