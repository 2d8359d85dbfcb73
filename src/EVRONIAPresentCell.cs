/*
 * A scroll cell that shows one gift: its name, price and valid days. setGift decides whether the
 * gift has changed. getInfo then clears the form, shows the loader, subscribes to the gift's info
 * event and asks storage for the info. onDataUpdate unsubscribes and fills the form once that
 * event arrives without an error. The subscription is tied to m_gift, so a change of gift or a
 * retire unsubscribes the old gift first.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Common;
using SELSALIO.Models;
using SELSALIO.Common.Events;
using SELSALIO.Modules.Navigator;

public class EVRONIAPresentCell : EVRONIAScrollCell
{
	public delegate void OnGiftCellTouch(VELDETOGift g);

	[SerializeField]
	protected Text nameLabel;
	[SerializeField]
	protected Text giftPrice;
	[SerializeField]
	protected Image imageGiftPrice;
	[SerializeField]
	protected Text giftPeriod;
	[SerializeField]
	protected Image imageGiftPeriod;
    
	[SerializeField]
	protected EVRONIALoader loader;

	[SerializeField]
	protected RectTransform GiftIconPlace;
	[SerializeField]
	protected EVRONIAObject GiftIconPrefab;
    protected EVRONIAGiftIcon m_GiftIcon;

	protected VELDETOGift m_gift;
	public OnGiftCellTouch onGiftCellTouch;
	

	protected override void onRetire()
	{
		clear();
		if (m_gift != null)
			eventUnsign(m_gift.eventInfoName(), onDataUpdate);
		m_gift = null;
		base.onRetire();
	}
	
	public void clear()
	{
		// m_GiftIcon is created in onAwake, so clear can only run after onAwake.
		m_GiftIcon.setImage(null);
		nameLabel.text = "";
		giftPrice.text = "";
		giftPeriod.text = "";

		// This also drops the touch handler, so whoever assigns the gift has to set the handler
		// again afterwards.
		onGiftCellTouch = null;
	}
    
	
	public void onTouch()
	{
		// The price label becomes active only in fillForm, so touches are ignored while the info
		// is still loading.
		if (!giftPrice.gameObject.activeSelf)
            return;
		if (onGiftCellTouch != null)
		{
			onGiftCellTouch(m_gift);
		}
	}
	
	
	protected override void onAwake()
	{
		base.onAwake();
        
		GameObject obj = GiftIconPrefab.instantiate();
		obj.transform.SetParent(GiftIconPlace, false);
		m_GiftIcon = obj.GetComponent<EVRONIAGiftIcon>();

		if (m_gift == null)
			clear();
	}
	
	
	protected void hideForm()
	{
		GiftIconPlace.gameObject.SetActive(false);
		nameLabel.gameObject.SetActive(false);
		giftPrice.gameObject.SetActive(false);
		imageGiftPrice.gameObject.SetActive(false);
		giftPeriod.gameObject.SetActive(false);
		imageGiftPeriod.gameObject.SetActive(false);
		loader.gameObject.SetActive(true);
	}
	
	protected void getInfo()
	{
		clear();
		hideForm();
		
		if (m_gift!=null)
		{
			eventSign(m_gift.eventInfoName(), onDataUpdate);
		}
        
		if (m_gift != null)
		{
			LGApplication.app().storage().giftInfo(m_gift.m_id);
		}
	}
	
	
	public override void setItem(System.Object Context)
	{
		base.setItem(Context);
		setGift(Context as VELDETOGift);
	}
	
	protected void setGift(VELDETOGift gift)
	{
		// When the gift id is the same, only the reference is swapped: there is no reload and the
		// subscription stays as it is.
		if (m_gift != null && gift != null && m_gift.m_id == gift.m_id)
		{
			m_gift = gift;
		   return;
		}
		
		if (m_gift == null && gift == null)
		   return;
		
		if (m_gift != null)
			eventUnsign(m_gift.eventInfoName(), onDataUpdate);
		m_gift = gift;
		
		getInfo();
	}
	
	public void onDataUpdate(LGEvent e)
	{
		if (e.m_error > 0)
			return;
		eventUnsign(m_gift.eventInfoName(), onDataUpdate);
		
		fillForm();
	}
	
	protected void fillForm()
	{
		m_GiftIcon.presentDownloadfromHttp(m_gift);
		
		loader.gameObject.SetActive(false);
		GiftIconPlace.gameObject.SetActive(true);
		nameLabel.gameObject.SetActive(true);
		giftPrice.gameObject.SetActive(true);
		giftPeriod.gameObject.SetActive(true);
		imageGiftPrice.gameObject.SetActive(true);
		imageGiftPeriod.gameObject.SetActive(true);
		
		nameLabel.text = m_gift.m_name;
		// This is integer division, so a unit price of 1250 becomes 12 before it is formatted.
		giftPrice.text = LGCommon.moneyFormatted(m_gift.m_unitPrice / 100);
		// Days are unitDef times unit divided by 86400. For example, unitDef 7 and unit 86400 give
		// 7.
		giftPeriod.text = localizable("gifts.period_days", "Valid days:") + " " + (m_gift.m_unitDef * m_gift.m_unit / 86400).ToString();
	}
}
