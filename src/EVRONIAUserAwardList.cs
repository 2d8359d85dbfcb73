/*
 * Lists a user's received awards in AwardsPlace. setUser swaps the followed user and event
 * subscription, then either asks storage for the award list behind a wait indicator or builds the
 * cells at once. onAwardList hides the wait indicators and rebuilds. reloadData only runs after
 * start and destroys the previous cells before creating new ones. When m_align is set, cell sizes
 * in a grid layout are computed a frame later so that every column shares the width.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Models;
using SELSALIO.Modules;
using SELSALIO.Modules.Navigator;
using SELSALIO.Modules.Prefab;
using SELSALIO.Modules.Storage;

public class EVRONIAUserAwardList : EVRONIAObject 
{
    [SerializeField] protected RectTransform AwardsPlace;
    [SerializeField] protected Text NoAwards;
    [SerializeField] protected EVRONIAObject[] UserAwardCellPrefab;
    [SerializeField] protected EVRONIAObject UserAwardCellHolderPrefab;
    [SerializeField] protected bool m_align;

    protected VELDETOUser m_user;
    private EVRONIASceneBase m_scene;

    /// <summary>
    /// When set, setUser does not show the scene wait indicator while loading.
    /// </summary>
    public bool m_modal = false;

    protected override void onStart()
    {
        base.onStart();
        reloadData();
    }

    private IEnumerator align()
    {
        // Waits for the end of the frame so the layout has given the container its final width.
        yield return new WaitForEndOfFrame();
        GridLayoutGroup group = AwardsPlace.GetComponent<GridLayoutGroup>();
        if (group != null)
        {
            float pw = (AwardsPlace.parent.parent as RectTransform).rect.width - group.padding.left - group.padding.right;
            if (pw < 1)
            {
                Debug.Log("!!");
            }
            // The cell width splits the free width across the columns: 600 free, spacing 10 and 3
            // columns give (600 - 20) / 3, about 193.3. The height comes from the holder prefab's
            // LayoutElement.
            float w = ((pw - group.spacing.x * (group.constraintCount - 1)) / group.constraintCount);
            float h = UserAwardCellHolderPrefab.GetComponent<LayoutElement>().preferredHeight;
            group.cellSize = new Vector2(w, h);
        }
    }

    protected override void onRetire()
    {
        base.onRetire();
    }

    protected EVRONIAScrollCellHolder createAwardCell(VELDETOUserAward award, int index)
    {
        var go = UserAwardCellHolderPrefab.instantiate();
        go.transform.SetParent(AwardsPlace, false);
        EVRONIAScrollCellHolder cell = go.GetComponent<EVRONIAScrollCellHolder>();
        // Prefabs alternate by position in the award list.
        cell.Prefab = UserAwardCellPrefab[index % UserAwardCellPrefab.Length];
        cell.setItem(award);
        cell.setList(this);
        return cell;
    }

    protected void clearAwardsPlace()
    {
        while (AwardsPlace.childCount >= 1)
        {

            Transform child = AwardsPlace.GetChild(AwardsPlace.childCount - 1);
            child.gameObject.SetActive(false);
            // Detaching lowers childCount at once, while Destroy only takes effect later in the
            // frame, so without this step the loop would not end.
            child.SetParent(null);
            Destroy(child.gameObject);
        }
    }

    protected virtual void reloadData()
    {
        // Before start nothing is built; onStart calls this again so that an earlier setUser still
        // shows its awards.
        if (!isStarted())
        {
            return;
        }
        clearAwardsPlace();
        if (m_user == null)
        {
            return;
        }
        if (m_user.m_awardList == null)
        {
            return;
        }
		// Viewing one's own list also calls the contact module's receiveAwards.
		if (m_user.isMe())
		{
            LGApplication.app().contact().receiveAwards();
        }
		for (int i = 0; i < m_user.m_awardList.Count; i++)
        {
            // Awards from ignored senders get no cell, but their position still steers the prefab
            // choice, and they still count toward the empty check below.
            if(m_user.m_awardList[i].m_userFrom == null || !m_user.m_awardList[i].m_userFrom.m_ignore)
            {
                createAwardCell(m_user.m_awardList[i], i);
            }
        }

        if (NoAwards != null) {
            if(m_user.m_awardList.Count == 0) {
                if(m_user.isMe()) {
                    NoAwards.text = localizable("awards.titleNoAwardsMy");
                } else {
                    NoAwards.text = localizable("awards.titleNoAwards");
                }
            } else {
                NoAwards.text = "";
            }
        }
        if (m_align)
        {
            StartCoroutine(align());
        }
    }

    public virtual void setUser(VELDETOUser user, EVRONIASceneBase scene)
    {
        clearAwardsPlace();

        if(m_user != null)
        {
            // The previous user's subscription is removed so that its events no longer rebuild
            // this list.
            eventUnsign(m_user.eventAwardList, onAwardList);
        }

        m_user = user;
        m_scene = scene;

        if (m_user == null)
        {
            return;
        }

        eventSign(m_user.eventAwardList, onAwardList);

        // With no list yet, storage is asked for it, and onAwardList builds the cells when the
        // event arrives.
        if (m_user.m_awardList == null)
        {
            if (!m_modal)
            {
                m_scene.m_layout.waitShow("wait.Waiting");
            }
            LGApplication.app().storage().userAwardList(m_user.m_id);
            return;
        }

        reloadData();
    }

    public void onAwardList(LGEvent e)
    {
        // Both wait indicators are hidden, covering the scene wait from setUser and the modal wait
        // from awardDelete.
        LGApplication.app().modalmanager().modalWaitHide(true);
        if (m_scene != null)
        {
            m_scene.m_layout.waitHide();
        }
        if (e.isError())
        {
            // On error the list is left empty.
            clearAwardsPlace();
            return;
        }
        reloadData();
    }

    public void awardDelete(VELDETOUserAward award)
    {
        LGApplication.app().modalmanager().modalWaitShow("wait.Waiting");
        award.queryDelete();
    }

    public void onScreen()
    {
        StartCoroutine(align());
    }

}
