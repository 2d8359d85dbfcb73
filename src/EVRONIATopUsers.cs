/*
 * Shows a leaderboard. topOpen sets the caption and optional game icon for a named top, swaps the
 * VELDETOTop it follows, subscribes to that top's info event and asks for data. onTopInfo takes
 * the loaded top and passes its user list to addUsers, which keeps at most the first 50 entries
 * and builds an entry for the current player when they are not among them. reloadData then
 * rebuilds the cells from m_users and m_my, placing them in one of two containers depending on
 * whether the player's own cell is shown. m_list.m_winTop picks between the win and regular lists
 * and event names throughout.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Models;
using SELSALIO.Modules;
using SELSALIO.Modules.Prefab;
using SELSALIO.Modules.Storage;
using SELSALIO.Modules.Navigator;
using SELSALIO.Config;

public class EVRONIATopUsers : EVRONIAObject, ILGVTop
{
    [SerializeField] public EVRONIATopsList m_list;

    [SerializeField] protected Text m_captionUsers;
	[SerializeField] protected Text m_caption2;
    [SerializeField] protected Image m_image;
    [SerializeField] protected RectTransform m_topUsersPlace;
    /// <summary>
    /// Row cells go here instead of m_topUsersPlace while the own-player cell m_myCell is shown.
    /// </summary>
    [SerializeField] protected RectTransform m_topUsersPlace1;

    [SerializeField] protected EVRONIAObject m_topUserCellHolderPrefab;
    /// <summary>
    /// Row prefabs are used in turn by index; element 0 must also carry EVRONIAUser, whose
    /// m_userInfoScreen the press handlers open.
    /// </summary>
    [SerializeField] protected EVRONIAObject[] m_topUserCellPrefab;
    [SerializeField] protected EVRONIATopUserCell m_myCell;

    /// <summary>
    /// Holds a built entry for the current player only while they are outside the shown rows; it is
    /// null otherwise, which hides m_myCell.
    /// </summary>
    protected VELDETOTopUser m_my = null;
    protected VELDETOTop m_top = null;
    protected List<VELDETOTopUser> m_users; 
    protected List<EVRONIAScrollCellHolder> m_userViews;

    protected override void onAwake()
    {
        base.onAwake();
        if (m_captionUsers != null)
        {
            m_captionUsers.text = localizable("top.users_caption", "Best players");
        }
        if (m_caption2 != null) {
            m_caption2.text = localizable("top.top50", "Best players");
        }

        if (m_image != null)
        {
            // The icon stays hidden until topOpen picks a top.
            m_image.gameObject.SetActive(false);
        }
    }

    protected override void onRetire()
    {

    }

    public void topOpen(string name)
    {
        topOpen(name, false);
    }

    public void topOpen(string name, bool select)
	{
        // With an icon present, portrait layout puts the top name on a second line, while
        // landscape keeps it on one line, joined by " - " for game tops.
        if (m_image != null) {
            if (m_captionUsers != null)
            {
                m_captionUsers.text = localizable("top.users_caption", "Best players");
                if (name.Equals("top_100"))
                {
                    m_captionUsers.text = localizable("top.top100", "Top 100") + (LGApplication.app().isPortrait() ? "\n" : "");
                    m_image.gameObject.SetActive(true);
                    // The sprite is only replaced when one is found, so a missing sprite leaves
                    // the previous icon in place.
                    var image = EVRONIASpriteStorage.getInstance().getSprite("gameicon", "ui_game_icon_small_top_100");
                    if (image != null)
                    {
                        m_image.overrideSprite = image;
                    }
                }
                else if (name.Equals("top_rich"))
                {
                    m_captionUsers.text = localizable("top.rich", "Richest") + (LGApplication.app().isPortrait() ? "\n" : "");
                    m_image.gameObject.SetActive(true);
                    var image = EVRONIASpriteStorage.getInstance().getSprite("gameicon", "ui_game_icon_small_top_rich");
                    if (image != null)
                    {
                        m_image.overrideSprite = image;
                    }
                }
                else
                {
					// For any other name the caption is the win or regular heading plus the
					// localized top name, which falls back to the raw name, and the icon is looked
					// up by the game id derived from the name.
					if (m_list.m_winTop){
						m_captionUsers.text = localizable("top.topWin502", "Best players") + (LGApplication.app().isPortrait() ? "\n" : " - ") + localizable("top." + name, name);
					}else{
						m_captionUsers.text = localizable("top.top502", "Best players") + (LGApplication.app().isPortrait() ? "\n" : " - ") + localizable("top." + name, name);
					}
                    m_image.gameObject.SetActive(true);
                    var image = EVRONIASpriteStorage.getInstance().getSprite("gameicon", "ui_game_icon_small_" + LGConfig.gameId(name));
                    if (image != null)
                    {
                        m_image.overrideSprite = image;
                    }

                }
            }

        } else {
            // Without an icon the same captions are used, always on one line.
            if (m_captionUsers != null)
            {
                m_captionUsers.text = localizable("top.users_caption", "Best players");
                if(name.Equals("top_100"))
                {
                    m_captionUsers.text = localizable("top.top100", "Top 100");
                }
                else if(name.Equals("top_rich"))
                {
                    m_captionUsers.text = localizable("top.rich", "Richest");
                }else
                {
					if (m_list.m_winTop){
						m_captionUsers.text = localizable("top.topWin502", "Best players") + " - " + localizable("top." + name, name);
					}else{
						m_captionUsers.text = localizable("top.top502", "Best players") + " - " + localizable("top." + name, name);
					}
                }
            }
        }
		// Opening the same top again returns here and keeps its loaded rows and subscription; only
		// the caption above is refreshed. A different name first drops the old top's rows and
		// subscription.
		if (m_top != null)
		{
			if (m_top.isName(name))
			{
				return;
			}
			else
			{
				topClose();
			}
		}
		if (m_top == null)
		{
			m_top = VELDETOTop.lgTop(name);
		}
        // The event name is chosen by m_winTop now, and onTopInfo and topClose choose it again by
        // the same flag, so the flag must not change while a query is pending or the unsubscribe
        // misses. delUsers empties the view before the query so old rows are not shown under the
        // new caption.
        eventSign(m_list.m_winTop ? m_top.eventInfoWinName : m_top.eventInfoName, onTopInfo);
        delUsers();
		m_top.queryInfo();
	}

    public void onTopInfo(LGEvent e)
    {
        // The subscription is one-shot; on error the list stays empty as delUsers left it, and
        // m_top keeps the earlier object.
        eventUnsign(m_list.m_winTop ? m_top.eventInfoWinName : m_top.eventInfoName, onTopInfo);
        if (e.m_error > 0)
        {
            return;
        }
        // The event payload replaces m_top, so later name checks, event names and game ids use the
        // loaded top.
        m_top = (e.m_data as VELDETOTop);
        addUsers(m_list.m_winTop ? m_top.usersWinGet() : m_top.usersGet());
    }

    public void topReopen()
	{
	}

	public void topClose()
	{
		if (m_top == null)
		{
			return;
		}

        delUsers();
        eventUnsign(m_list.m_winTop ? m_top.eventInfoWinName : m_top.eventInfoName, onTopInfo);
        m_top = null;
	}

    protected EVRONIAScrollCellHolder createTopUserCell(VELDETOTopUser user, int index, bool alt = false)
    {
        GameObject holder = m_topUserCellHolderPrefab.instantiate();
        holder.transform.SetParent(alt ? m_topUsersPlace1 : m_topUsersPlace, false);
        EVRONIATopUserCellHolder cell = holder.GetComponent<EVRONIATopUserCellHolder>();
        // Prefabs alternate by row: with two prefabs, row 0 uses prefab 0, row 1 uses prefab 1 and
        // row 2 uses prefab 0 again.
        cell.Prefab = m_topUserCellPrefab[index % m_topUserCellPrefab.Length];
        // Each cell gets the game id derived from the current top's name, so m_top must be set
        // when cells are built.
        int gameId = LGConfig.gameId(m_top.name());
        cell.m_gameId = gameId;
        cell.setItem(user);

        cell.onShortCellTouch = onUserShortPress;
        cell.onLongCellTouch = onUserLongPress;
        return cell;
    }

    /// <summary>
    /// The user info screen is taken from the first cell prefab's EVRONIAUser, so that prefab must
    /// carry that component. Short and long press act the same.
    /// </summary>
    public void onUserShortPress(VELDETOUser user)
    {
        EVRONIAObject cell = m_topUserCellPrefab[0];
        EVRONIASceneBase scene = cell.GetComponent<EVRONIAUser>().m_userInfoScreen;
        LGApplication.app().navigator().gotoScene(scene, user);
    }

    public void onUserLongPress(VELDETOUser user)
    {
        EVRONIAObject cell = m_topUserCellPrefab[0];
        EVRONIASceneBase scene = cell.GetComponent<EVRONIAUser>().m_userInfoScreen;
        LGApplication.app().navigator().gotoScene(scene, user);
    }

    protected void reloadData()
    {
        // Cells from the previous build are destroyed first; the first call only creates the list.
        if(m_userViews == null)
        {
            m_userViews = new List<EVRONIAScrollCellHolder>();
        }else
        {
            foreach (var item in m_userViews)
            {
                Destroy(item.gameObject);
            }
            m_userViews.Clear();
        }
        // m_users must already exist here, which addUsers and delUsers ensure before calling.
        if (m_my == null)
        {
            m_myCell.gameObject.SetActive(false);
            for (int i = 0; i < m_users.Count; i++)
            {
                EVRONIAScrollCellHolder item = createTopUserCell(m_users[i], i);
                m_userViews.Add(item);
            }
        }
        else
        {
            // When the player's own entry is shown, the rows go to the alternate container
            // m_topUsersPlace1.
            m_myCell.gameObject.SetActive(true);
            m_myCell.setItem(m_my);
            m_myCell.setUser(m_my);
            for (int i=0; i<m_users.Count; i++)
            {
                EVRONIAScrollCellHolder item = createTopUserCell(m_users[i], i, true);
                m_userViews.Add(item);
            }
        }
    }

    protected void addUsers(List<VELDETOTopUser> users)
    {
        if(m_users == null)
        {
            m_users = new List<VELDETOTopUser>();
        }else
        {
            m_users.Clear();
        }
        m_my = null;
        // At most 50 rows are kept. With 80 users, a player in place 60 is not copied, so m_my
        // stays null here and an own entry is built below.
        for (int i=0; i<Mathf.Min(users.Count, 50); i++)
        {
            m_users.Add(users[i]);
            if (users[i].m_user.isMe())
            {
                m_my = users[i];
            }
        }
        // The meaning of m_my flips here: a player outside the kept rows gets a built entry so
        // their own cell appears, while a player inside them gets null so they are not shown
        // twice.
        if (m_my == null)
        {
            double rate = 0;
            // The own value is the session balance divided by 100 for the rich top, the player
            // rating for top_100, and otherwise the player's stat for this top's game: profit in
            // win mode and rate otherwise.
            if (m_top.name().Equals("top_rich"))
            {
                rate = LGApplication.app().session().balance() / 100;
            }else if (m_top.name().Equals("top_100"))
            {
                rate = VELDETOUser.lgMe().m_rating;
            }else
            {
                VELDETOUserStat stat = VELDETOUser.lgMe().stat(LGConfig.gameId(m_top.name()));
				if (m_list.m_winTop && m_top.name()!="top_rich"){
					rate = stat.m_profit;
				}else{
					rate = stat.m_rate;
				}
            }
            m_my = new VELDETOTopUser(VELDETOUser.lgMe(), m_top, 0, 0, rate);
        }
        else
        {
            m_my = null;
        }

        reloadData();
    }

    protected void delUsers()
    {
        // Called before each query and on close; it leaves an empty list and no own entry, so
        // reloadData removes all rows and hides m_myCell.
        if (m_users == null)
        {
            m_users = new List<VELDETOTopUser>();
        }
        else
        {
            m_users.Clear();
        }
        m_my = null;

        reloadData();
    }
}
