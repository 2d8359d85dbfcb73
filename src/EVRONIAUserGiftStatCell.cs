/*
 * A cell that shows one gift kind as a row of repeated icons, up to m_capacity. When the count
 * exceeds the capacity, it also shows the real count in a label. setItem passes the element to
 * setUserGift, which clears the cell and then shows one icon per unit of the capped count.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using TMPro;

using SELSALIO.Common;
using SELSALIO.Common.Events;

using SELSALIO.Models;

using SELSALIO.Modules.Prefab;

public class EVRONIAUserGiftStatCell : EVRONIAScrollCell
{
	public int m_capacity;
	public int m_textSize;

	[SerializeField]
	protected Text giftLabel;
	[SerializeField]
	protected RectTransform GiftIconPlace;
	[SerializeField]
	protected EVRONIAObject GiftIconPrefab;

	protected List<EVRONIAGiftIcon> m_giftIcon;
	protected VELDETOUserGiftStatElement m_gift;

	protected override void onAwake()
	{
		base.onAwake();

		m_giftIcon = new List<EVRONIAGiftIcon>();

		if (m_gift == null)
		{
			clear();
		}
	}

	public void clear()
	{
		foreach(EVRONIAGiftIcon g in m_giftIcon) {
			g.setImage(null);
			g.gameObject.SetActive(false);
		}
		giftLabel.text = "";
		// The label's parent is hidden as well, so the count badge is shown only when the count
		// exceeds capacity.
		giftLabel.transform.parent.gameObject.SetActive(false);
	}

	public override void setItem(object Context)
	{
		base.setItem(Context);
		setUserGift(Context as VELDETOUserGiftStatElement);
	}

	protected void setUserGift(VELDETOUserGiftStatElement gift)
	{
		clear();
		// When both the old and the new element are null, the cell is left blank.
		if (m_gift == null && gift == null)
		{
			return;
		}

		m_gift = gift;
		if (gift == null)
		{
			return;
		}

		int count = gift.m_count;
		// Example: with capacity 5 and count 8, five icons are shown and the label reads "8"; with
		// count 3, three icons are shown and the label stays hidden.
		if(count > m_capacity) {
			count = m_capacity;
			giftLabel.text = m_gift.m_count.ToString();
			giftLabel.transform.parent.gameObject.SetActive(true);
		}
		// Icons listed in m_giftIcon are reused, new ones are created and listed only when more
		// are needed, and clear blanks and hides those listed.
		for (int i = 0; i < count; i++)
		{
			EVRONIAGiftIcon giftIcon;
			if (i < m_giftIcon.Count)
			{
				giftIcon = m_giftIcon[i];
			}
			else
			{
				giftIcon = GiftIconPrefab.instantiate<EVRONIAGiftIcon>(GiftIconPlace);
				m_giftIcon.Add(giftIcon);
			}
			giftIcon.gameObject.SetActive(true);
			giftIcon.presentDownloadfromHttp(m_gift.m_gift);
		}
	}
}
