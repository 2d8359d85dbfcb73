/*
 * Shows one received gift. setItem passes a VELDETOUserAward to setUserAward, which shows a
 * loader, subscribes to the award's info event and asks for its details; onDataUpdate then fills
 * the name, text, validity date and icon. A single icon instance is created on awake and reused
 * for every award. Deleting asks for confirmation in a yes/no modal and then hands the award to
 * the owning EVRONIAUserAwardList.
 */
using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Models;
using SELSALIO.Modules;
using SELSALIO.Modules.Prefab;
using SELSALIO.Modules.Navigator;

public class EVRONIAUserAwardCell : EVRONIAScrollCell
{
    [SerializeField] protected Text awardNameLabel;
    [SerializeField] protected Text awardTextLabel;
    [SerializeField] protected Text awardDateTitleLabel;
    [SerializeField] protected Text awardDateLabel;
    [SerializeField] protected EVRONIALoader loader;

    [SerializeField] protected RectTransform AwardIconPlace;
    [SerializeField] protected EVRONIAObject AwardIconPrefab;
    protected EVRONIAAwardIcon m_AwardIcon;

    protected VELDETOUserAward m_award;
    [SerializeField] protected Button buttonDelete;

    protected override void onAwake()
    {
        base.onAwake();

        var go = AwardIconPrefab.instantiate();
        go.transform.SetParent(AwardIconPlace, false);
        m_AwardIcon = go.GetComponent<EVRONIAAwardIcon>();
        // clear uses m_AwardIcon, so the icon must be created first.
        if(m_award == null)
        {
            clear();
        }

    }

    public void clear()
    {
        m_AwardIcon.setImage(null);

        awardNameLabel.text = "";
        awardTextLabel.text = "";

        awardDateTitleLabel.text = "";
        awardDateLabel.text = "";
    }

    public override void setItem(object Context)
    {
        base.setItem(Context);

        setUserAward(Context as VELDETOUserAward);
    }

    protected void setUserAward(VELDETOUserAward award)
    {
        // Delete is enabled only when the award is absent or was sent to the current player.
        buttonDelete.interactable = true;
        if (award != null)
        {
            if (!award.m_userTo.isMe())
            {
                buttonDelete.interactable = false;
            }
        }

        // Setting an award with the same id only swaps the reference, which keeps the filled form
        // and avoids another query.
        if (m_award != null && award != null && m_award.m_id == award.m_id)
        {
            m_award = award;
            return;
        }

        clear();
        hideForm();

        // Passing null after an award falls through: the old subscription is dropped and the cell
        // stays cleared with the loader showing.
        if (m_award == null && award == null)
        {
            return;
        }

        // The old award's subscription is removed before switching so that its late reply cannot
        // fill this cell.
        if (m_award != null)
        {
            eventUnsign(m_award.eventInfoName(), onDataUpdate);
        }
        m_award = award;
        if (m_award != null)
        {
            eventSign(m_award.eventInfoName(), onDataUpdate);
        }
        if (m_award != null)
        {
            m_award.queryInfo();
        }
    }

    protected void hideForm()
    {
        AwardIconPlace.gameObject.SetActive(false);
        awardNameLabel.gameObject.SetActive(false);
        awardTextLabel.gameObject.SetActive(false);
        awardDateLabel.gameObject.SetActive(false);
        awardDateTitleLabel.gameObject.SetActive(false);
        loader.gameObject.SetActive(true);
    }

    public void onDataUpdate(LGEvent e)
    {
        // The subscription is one-shot; on error the loader keeps showing.
        eventUnsign(m_award.eventInfoName(), onDataUpdate);
        if (e.m_error > 0)
        {
            return;
        }

        fillForm();
    }

    protected void fillForm()
    {
        loader.gameObject.SetActive(false);
        m_AwardIcon.awardDownloadfromHttp(m_award.m_award);
        AwardIconPlace.gameObject.SetActive(true);
        awardNameLabel.gameObject.SetActive(true);
        awardTextLabel.gameObject.SetActive(true);
        awardDateLabel.gameObject.SetActive(true);
        awardDateTitleLabel.gameObject.SetActive(true);

        awardNameLabel.text = m_award.m_award.m_name;
        // The text is the gift message if it is non-empty, else the award description, else the
        // award name; in each case a sender the player ignores gets the empty-message text
        // instead.
        if (m_award.m_info != null && m_award.m_info.Length > 0) {
            awardTextLabel.text = m_award.m_userFrom != null && m_award.m_userFrom.m_ignore ? localizable("gifts.text_empty", "...no message from sender...") : m_award.m_info;
        } else if (m_award.m_award.m_desc != null && m_award.m_award.m_desc.Length > 0) {
            awardTextLabel.text = m_award.m_userFrom != null && m_award.m_userFrom.m_ignore ? localizable("gifts.text_empty", "...no message from sender...") : m_award.m_award.m_desc;
        } else {
            awardTextLabel.text = m_award.m_userFrom != null && m_award.m_userFrom.m_ignore ? localizable("gifts.text_empty", "...no message from sender...") : m_award.m_award.m_name;
		}
		awardDateLabel.text = m_award.m_ownTill;
        awardDateTitleLabel.text = localizable("awards.award_till", "valid till:");
    }

    public void awardDelete()
    {
        EVRONIAModalYesNo modal = LGApplication.app().modalmanager().modalShow(typeof(EVRONIAModalYesNo)) as EVRONIAModalYesNo;
        string title = localizable("awards.modalDeleteTitle", "Delete gift");
        string yes = localizable("awards.modalDeleteYes", "Yes");
        string no = localizable("awards.modalDeleteNo", "No");
        modal.setLabes(title, yes, no);

        modal.onYesPressDelegate = this.doAwardDelete;
    }

    /// <summary>
    /// m_list must be an EVRONIAUserAwardList for the deletion to reach awardDelete.
    /// </summary>
    private void doAwardDelete()
    {
        (m_list as EVRONIAUserAwardList).awardDelete(m_award);
    }
}
