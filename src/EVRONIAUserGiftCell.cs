/*
 * A gift cell that shows one received gift with its icon, name, message, expiry text and sender.
 * setItem passes the gift to setUserGift. If the gift has the same id as the current one, only the
 * reference is swapped. Otherwise the cell blanks itself, shows its loader, moves its subscription
 * to the new gift's info event and queries the info. onDataUpdate fills the form after the first
 * successful reply. Deleting first asks for confirmation in a yes/no modal, then hands the gift to
 * the owning EVRONIAUserGiftList.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

using SELSALIO.Common;
using SELSALIO.Common.Events;

using SELSALIO.Models;

using SELSALIO.Modules.Prefab;
using SELSALIO.Modules.Modal;

public class EVRONIAUserGiftCell : EVRONIAScrollCell
{
	[SerializeField]
	protected EVRONIAUser user;
	[SerializeField]
	protected GameObject userPlace;


	[SerializeField]
	protected Text nameLabel;
	[SerializeField]
	protected Text textLabel;
	[SerializeField]
	protected Text dateLabel;
	[SerializeField]
	protected Text dateTitleLabel;

	[SerializeField]
	protected EVRONIALoader loader;

	[SerializeField]
	protected RectTransform GiftIconPlace;
	[SerializeField]
	protected EVRONIAObject GiftIconPrefab;

	protected EVRONIAGiftIcon m_GiftIcon;
	protected VELDETOUserGift m_gift;

	[SerializeField]
	protected Button buttonDelete;

	protected override void onAwake()
	{
		base.onAwake();
		// The icon is created once per cell, and it must exist before clear runs, since clear
		// resets its image.
		GameObject giftIcon = GiftIconPrefab.instantiate();
		giftIcon.transform.SetParent(GiftIconPlace, false);
		m_GiftIcon = giftIcon.GetComponent<EVRONIAGiftIcon>();
		if (m_gift == null)
		{
			clear();
		}
	}

	protected override void onRetire()
	{
		base.onRetire();
	}

	public void clear()
	{
		m_GiftIcon.setImage(null);
		user.setUser(null, false);
		userPlace.SetActive(false);
		nameLabel.text = "";
		textLabel.text = "";
		dateTitleLabel.text = "";
		dateLabel.text = "";
	}

	public override void setItem(object Context)
	{
		base.setItem(Context);
		setUserGift(Context as VELDETOUserGift);
	}

	public void setUserGift(VELDETOUserGift gift)
	{
		if (buttonDelete != null)
		{
			buttonDelete.interactable = true;
			// The delete button stays enabled for a null gift and for a gift whose recipient isMe;
			// it is disabled for any other recipient.
			if ((gift != null) && (!gift.m_userTo.isMe()))
			{
				buttonDelete.interactable = false;
			}
		}

		// For the same gift id the reference is replaced without re-querying, so the filled form
		// and the existing subscription are kept.
		if ((m_gift != null) && (gift != null) && (m_gift.m_id == gift.m_id))
		{
			m_gift = gift;
			return;
		}
		clear();
		hideForm();
		// With no old or new gift, nothing is subscribed or queried, and the cell stays blank with
		// its loader showing.
		if ((m_gift == null) && (gift == null))
		{
			return;
		}
		if (m_gift != null)
		{
			// The old gift's info event is unsubscribed first, so replies for it can no longer
			// refill this cell.
			eventUnsign(m_gift.eventInfoName(), onDataUpdate);
		}
		m_gift = gift;
		if (m_gift != null)
		{
			// Subscribing before queryInfo ensures a reply raised during the query reaches
			// onDataUpdate.
			eventSign(m_gift.eventInfoName(), onDataUpdate);
		}
		if (m_gift != null)
		{
			m_gift.queryInfo();
		}
	}

	protected void hideForm()
	{
		GiftIconPlace.gameObject.SetActive(false);
		nameLabel.gameObject.SetActive(false);
		textLabel.gameObject.SetActive(false);
		dateLabel.gameObject.SetActive(false);
		dateTitleLabel.gameObject.SetActive(false);
		loader.gameObject.SetActive(true);
	}

	public void onDataUpdate(LGEvent e)
	{
        // On error the subscription and loader stay in place, so a later successful reply can
        // still fill the form.
        if (e.m_error > 0)
        {
            return;
        }
		// The subscription is one-shot: it is dropped after the first successful update.
		eventUnsign(m_gift.eventInfoName(), onDataUpdate);
		fillForm();
	}

	protected void fillForm()
	{
		m_GiftIcon.presentDownloadfromHttp(m_gift.m_gift);
		loader.gameObject.SetActive(false);
		GiftIconPlace.gameObject.SetActive(true);
		nameLabel.gameObject.SetActive(true);
		textLabel.gameObject.SetActive(true);
		dateLabel.gameObject.SetActive(true);
		dateTitleLabel.gameObject.SetActive(true);

		nameLabel.text = m_gift.m_gift.m_name;
		if ((m_gift.m_info != null) && (m_gift.m_info.Length > 0))
		{
			// A message from an ignored sender is replaced by the same placeholder text used for
			// an empty message.
			textLabel.text = (((m_gift.m_userFrom != null) && m_gift.m_userFrom.m_ignore) ? localizable("gifts.text_empty", "...no message from sender...") : m_gift.m_info);
		}
		else
		{
			textLabel.text = localizable("gifts.text_empty", "...no message from sender...");
		}
		dateLabel.text = m_gift.m_ownTill;
		dateTitleLabel.text = localizable("gifts.till", "valid till:");
		userPlace.SetActive(true);
		user.setUser(m_gift.m_userFrom, false);
	}

	public void giftDelete()
	{
		EVRONIAModalYesNo dialog = LGApplication.app().modalmanager().modalShow(typeof(EVRONIAModalYesNo), null, true) as EVRONIAModalYesNo;

		string title = localizable("gifts.modalDeleteTitle", "Delete gift");
		string yes = localizable("gifts.modalDeleteYes", "Yes");
		string no = localizable("gifts.modalDeleteNo", "No");
		dialog.setLabes(title, yes, no, "");
		dialog.onYesPressDelegate = doGiftDelete;
	}

	private void doGiftDelete()
	{
		(m_list as EVRONIAUserGiftList).giftDelete(m_gift);
	}

	public VELDETOUserGift gift()
	{
		return m_gift;
	}
}
