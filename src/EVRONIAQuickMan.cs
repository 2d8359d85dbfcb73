/*
 * Drives a seat figure that shows one state marker at a time: each public setter first hides all
 * twelve marker objects through turnOff, then activates at most one. setRelation picks the marker
 * by a fixed priority, while setExiter, setFree and setPlus show their single marker directly.
 * Unassigned markers are skipped, so a prefab can carry only some of them.
 */
using SELSALIO.Models;
using SELSALIO.Common;
using SELSALIO.Modules.Prefab;
using UnityEngine;
using UnityEngine.UI;

using TMPro;


public class EVRONIAQuickMan : EVRONIAObject {

    [SerializeField] 
    protected GameObject m_place;

    [SerializeField]
    protected GameObject m_free;

    [SerializeField]
    protected GameObject m_exiter;

    [SerializeField]
    protected GameObject m_plus;

    [SerializeField]
    protected GameObject m_friend;

    [SerializeField]
    protected GameObject m_neutral;

    [SerializeField]
    protected GameObject m_enemy;

    [SerializeField]
    protected GameObject m_ignore;

    [SerializeField]
    protected GameObject m_vip;

    [SerializeField]
    protected GameObject m_club;

    [SerializeField]
    protected GameObject m_gold;

    [SerializeField]
    protected GameObject m_platinum;

    /// <summary>
    /// Unity's bool conversion on each field is false for unassigned or destroyed objects, so
    /// absent markers are skipped instead of dereferenced.
    /// </summary>
    private void turnOff() {
        if (m_place) m_place.SetActive(false);
        if (m_exiter) m_exiter.SetActive(false);
        if (m_free) m_free.SetActive(false);
        if (m_plus) m_plus.SetActive(false);
        if (m_enemy) m_enemy.SetActive(false);
        if (m_ignore) m_ignore.SetActive(false);
        if (m_friend) m_friend.SetActive(false);
        if (m_neutral) m_neutral.SetActive(false);
        if (m_vip) m_vip.SetActive(false);
        if (m_club) m_club.SetActive(false);
        if (m_gold) m_gold.SetActive(false);
        if (m_platinum) m_platinum.SetActive(false);
    }

    /// <summary>
    /// Priority is ignore, then relation 4, 3, 2, then status 3, 5, 9, 10, else the place marker,
    /// and the first match returns. For example, relation 3 with status 9 shows only the friend
    /// marker. If the matching marker is unassigned, the check falls through to the next one.
    /// </summary>
    public void setRelation(int relation, bool ignore, int status = 1) {
        turnOff();
        if (m_ignore & ignore){
            m_ignore.SetActive(true);
            return;
        }

        if (m_enemy && relation == 4) {
            m_enemy.SetActive(true);
            return;
        }

        if (m_friend && relation == 3) {
            m_friend.SetActive(true);
            return;
        }

        if (m_neutral && relation == 2) {
            m_neutral.SetActive(true);
            return;
        }

        if (m_vip && status == 3) {
            m_vip.SetActive(true);
            return;
        }

        if (m_club && status == 5)
        {
            m_club.SetActive(true);
            return;
        }

        if (m_gold && status == 9)
        {
            m_gold.SetActive(true);
            return;
        }

        if (m_platinum && status == 10)
        {
            m_platinum.SetActive(true);
            return;
        }

        if (m_place) m_place.SetActive(true);
    }

    public void setExiter() {
        turnOff();
        if (m_exiter) m_exiter.SetActive(true);
    }

    public void setFree() {
        turnOff();
        if (m_free) m_free.SetActive(true);
    }

    public void setPlus() {
        turnOff();
        if (m_plus) m_plus.SetActive(true);
    }



}
