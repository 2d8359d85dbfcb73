/*
 * Extends the award list with an achievements tab. setUser subscribes to the user's award-stat
 * event, and onAwardStat rebuilds one cell per award stat whose game is unset or supported by the
 * current target, summing their counts into a total label. Two tab handlers switch which panel and
 * selection marker are active; opening the awards tab also re-runs the grid sizing. reloadData
 * adds a total line for the awards tab based on how many award cells were placed. Both totals pick
 * a noun form from the number's last digits.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Modules;
using SELSALIO.Modules.Navigator;
using SELSALIO.Modules.Prefab;
using SELSALIO.Modules.Storage;
using SELSALIO.Models;
using SELSALIO.Config;
using System.Linq;

public class EVRONIAUserAwardAchieves : EVRONIAUserAwardList
{
    [SerializeField] protected EVRONIAObject[] awardStatsPrefab;
    [SerializeField] protected RectTransform awardStatsPlace;
    protected List<EVRONIAAchievesCell> m_awardStatsCell;

    [SerializeField] protected Text awardStatTitle;
    [SerializeField] protected Text awardStatFrom;

    [SerializeField] protected GameObject achievesTab;
    [SerializeField] protected GameObject awardsTab;
    [SerializeField] protected GameObject achievesSelection;
    [SerializeField] protected GameObject awardsSelection;

    [SerializeField] protected Text achievesLabel;
    [SerializeField] protected Text awardsLabel;
    [SerializeField] protected Text achievesTotalLabel;
    [SerializeField] protected Text awardsTotalLabel;
    [SerializeField] protected Text noAchieves;

    protected override void onAwake()
    {
        m_awardStatsCell = new List<EVRONIAAchievesCell>();
        awardStatTitle.text = localizable("awards.titleAward", "Buy");
        awardStatFrom.text = localizable("awards.titleFrom", "Buy");
        achievesLabel.text = localizable("gifts.tabGifts", "Buy");
        awardsLabel.text = localizable("gifts.tabPresents", "Buy");
    }

    public override void setUser(VELDETOUser user, EVRONIASceneBase scene)
    {
        base.setUser(user, scene);

        // Signed after base.setUser so that m_user is already the new user.
        eventSign(m_user.eventAwardStat, onAwardStat);
    }

    public void onAwardStat(LGEvent e)
    {
        if(e.m_error > 0)
        {
            // Any error leaves the profile for the error scene.
            LGApplication.app().navigator().gotoScene("LGSError");
            return;
        }
        List<VELDETOUserAwardStat> stats = m_user.awardStats();

        foreach (var cell in m_awardStatsCell)
        {
            // DestroyImmediate removes the old cells at once, so they do not linger beside the new
            // ones until the end of the frame.
            DestroyImmediate(cell.gameObject);
        }
        m_awardStatsCell.Clear();

        int count = 0;
        int index = 0;
        for (int i = 0; i < stats.Count; i++)
        {
            VELDETOUserAwardStat stat = stats.ElementAt(i);
            // Stats with a game id below 1 are always kept; others are kept only when their game
            // is supported by the current target.
            if (stat.m_gameId < 1 || LGConfig.isGameSupportedByTarget(stat.m_gameId, EVRONIARoot.current.m_targetName))
            {
                // index is raised before use, so it is 1-based: with two prefabs the first kept
                // stat uses prefab 1 and the second uses prefab 0, and setStat receives 1, 2 and
                // so on.
                index++;
                EVRONIAObject pref = awardStatsPrefab[index % awardStatsPrefab.Length];
                EVRONIAAchievesCell cell = pref.instantiate<EVRONIAAchievesCell>(awardStatsPlace);
                m_awardStatsCell.Add(cell);
                cell.setStat(stat, index);
                count += stat.m_count;
            }
        }

        string totalText = localizable("profile.total_total");
        totalText += count;
        // Noun form by number: 11 to 14 take form 3, other numbers ending in 1 take form 1, those
        // ending in 2 to 4 take form 2, and the rest take form 3. For example, 21 gives form 1, 23
        // gives form 2, and 12 and 25 give form 3.
        if (count == 11 || count == 12 || count == 13 || count == 14)
        {
            totalText += localizable("profile.total_award3");
        }else if (count % 10 == 1)
        {
            totalText += localizable("profile.total_award1");
        }else if ((count % 10 == 2) || (count % 10 == 3) || (count % 10 == 4))
        {
            totalText += localizable("profile.total_award2");
        }else
        {
            totalText += localizable("profile.total_award3");
        }

        if (achievesTotalLabel != null) {
            achievesTotalLabel.text = totalText;
        }

        // The empty message depends on whether the profile is the player's own; with any counted
        // award it is cleared.
        if (noAchieves != null) {
            if(count == 0) {
                if(m_user.isMe()) {
                    noAchieves.text = localizable("awards.titleNoAwardsMy");
                } else {
                    noAchieves.text = localizable("awards.titleNoAwards");
                }
            } else {
                noAchieves.text = "";
            }
        }
    }

    public void achievesTabPress()
    {
        achievesTab.SetActive(true);
        awardsTab.SetActive(false);
        achievesSelection.SetActive(true);
        awardsSelection.SetActive(false);
    }

    public void awardsTabPress()
    {
        achievesTab.SetActive(false);
        awardsTab.SetActive(true);
        achievesSelection.SetActive(false);
        awardsSelection.SetActive(true);
        // onScreen restarts the cell sizing so the grid is sized now that the tab is active.
        onScreen();
    }

    protected override void reloadData()
    {
        base.reloadData();

        string totalText = localizable("profile.total_total");
        // The total counts placed cells, so awards from ignored senders, which base.reloadData
        // skips, are left out; the noun form follows the same rule as the achievements total.
        totalText += AwardsPlace.childCount;
        if (AwardsPlace.childCount == 11 || AwardsPlace.childCount == 12 || AwardsPlace.childCount == 13 || AwardsPlace.childCount == 14)
        {
            totalText += localizable("profile.total_award3");
        }
        else if (AwardsPlace.childCount % 10 == 1)
        {
            totalText += localizable("profile.total_award1");
        }
        else if ((AwardsPlace.childCount % 10 == 2) || (AwardsPlace.childCount % 10 == 3) || (AwardsPlace.childCount % 10 == 4))
        {
            totalText += localizable("profile.total_award2");
        }
        else
        {
            totalText += localizable("profile.total_award3");
        }

        if (awardsTotalLabel != null)
        {
            awardsTotalLabel.text = totalText;
        }
    }
}
