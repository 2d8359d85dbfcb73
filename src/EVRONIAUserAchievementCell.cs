/*
 * Shows one award kind as a row of repeated icons. setItem takes a VELDETOUserAwardStatElement,
 * clear destroys the icons from the previous item, and setUserAward instantiates one icon per
 * counted award up to m_capacity, loading each image from the award. When the count is larger than
 * the capacity, the full number appears in a label whose parent is otherwise hidden.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Common;
using SELSALIO.Models;
using SELSALIO.Modules;
using SELSALIO.Modules.Prefab;
using SELSALIO.Modules.Storage;
using SELSALIO.Modules.Navigator;

public class EVRONIAUserAchievementCell : EVRONIAScrollCell
{
    public int m_capacity;
    public int m_textSize;

    [SerializeField] protected Text awardDateLabel;
    [SerializeField] protected RectTransform AwardIconPlace;
    [SerializeField] protected EVRONIAObject AwardIconPrefab;

    protected List<EVRONIAAwardIcon> m_AwardIcon;
    protected VELDETOUserAwardStatElement m_award;

    protected override void onAwake()
    {
        base.onAwake();

        // The list must exist before clear runs, since clear iterates it.
        m_AwardIcon = new List<EVRONIAAwardIcon>();
        if (m_award == null)
        {
            clear();
        }
    }

    public void clear()
    {
        foreach(var i in m_AwardIcon)
        {
            i.setImage(null);
            Destroy(i.gameObject);
        }
        m_AwardIcon.Clear();

        awardDateLabel.text = "";
        // Hiding the label's parent keeps the count badge out of view until an item exceeds the
        // capacity.
        awardDateLabel.transform.parent.gameObject.SetActive(false);
    }

    public override void setItem(object Context)
    {
        base.setItem(Context);

        setUserAward(Context as VELDETOUserAwardStatElement);
    }

    protected void setUserAward(VELDETOUserAwardStatElement award)
    {
        clear();
        // This returns when there is no award to show.
        if (award == null)
        {
            return;
        }

        m_award = award;
        int countShow = award.m_count;
        // Example: with m_capacity 3 and a count of 5, three icons are built and the label shows
        // 5; a count of 3 or less keeps the label hidden as clear left it.
        if(countShow > m_capacity)
        {
            countShow = m_capacity;
            awardDateLabel.text = m_award.m_count.ToString();
            awardDateLabel.transform.parent.gameObject.SetActive(true);
        }
        for(int i=0; i<countShow; i++)
        {
            var go = AwardIconPrefab.instantiate();
            go.transform.SetParent(AwardIconPlace, false);
            var icon = go.GetComponent<EVRONIAAwardIcon>();
            m_AwardIcon.Add(icon);
            icon.awardDownloadfromHttp(m_award.m_award);
        }

    }
}
