/*
 * Lists the presents the signed-in user can give and runs the buy flow for one of them. setUser
 * shows the list view and either builds cells from the sender's present list or requests that list
 * and rebuilds in onPresentList. A cell touch goes through onGiftCellTouch to setGiftToBuy, which
 * waits for the gift's info event while the name is still empty. doSetGiftToBuy fills the buy view
 * and period options, onPriceChange picks a period, and gift sends the purchase; onGift adds the
 * reply to the recipient and reports it through onGiftPresented. m_giftsView holds the created
 * cells so that clearGiftList can destroy them.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Common;
using SELSALIO.Models;
using SELSALIO.Common.Events;
using SELSALIO.Modules.Navigator;
using SELSALIO.Modules.Session;

public class EVRONIAUserPresentList : EVRONIAObject
{
	public delegate void onGiftPresentedDelegate(VELDETOUserGift gift);

	[SerializeField]
	protected EVRONIAUser userView;
    
    [SerializeField]
    protected GameObject ListView;
	[SerializeField]
    protected GameObject BuyView;
    [SerializeField]
	protected Text presentNameTitleLabel;
	[SerializeField]
    protected Text presentNameLabel;
	[SerializeField]
    protected Text presentPriceTitleLabel;
	[SerializeField]
    protected Text presentPriceLabel;
	[SerializeField]
	protected Text presentPeriodTitleLabel;
	
	[SerializeField]
    protected InputField presentText;
	[SerializeField]
	protected Text presentTextPlaceHolder;
	
	[SerializeField]
	protected Text buyButtonLabel;
	[SerializeField]
	protected Button buyButton;

	[SerializeField]
	protected Text cancelButtonLabel;
	[SerializeField]
	protected Button cancelButton;
	[SerializeField]
	protected RectMask2D rectMask;
	[SerializeField]
    protected RectTransform GiftIconPlace;
    [SerializeField]
    protected EVRONIAObject GiftIconPrefab;
    protected EVRONIAGiftIcon m_GiftIcon;
    
    [SerializeField]
    protected RectTransform GiftCellPlace;
    [SerializeField]
	protected EVRONIAObject GiftCellPrefab;
	[SerializeField]
	protected EVRONIAObject GiftCellHolderPrefab;
	
	public onGiftPresentedDelegate onGiftPresented;
	
	//data source
	protected List<int> m_presentPeriod;
	/// <summary>
	/// Number of periods chosen. gift multiplies it by the gift's unit to get the period that is
	/// sent.
	/// </summary>
	protected int m_presentPeriodSelected;
	protected VELDETOGift m_selectedGift;
	protected VELDETOUser m_sender;
	protected VELDETOUser m_user; 
	/// <summary>
	/// Cells made by reloadData, which clearGiftList destroys.
	/// </summary>
	protected List<GameObject> m_giftsView;
	protected EVRONIASceneBase m_scene;

	protected override void onRetire()
	{
		 base.onRetire();
	}
	
	protected override void onAwake()
	{
		base.onAwake();
		
		m_giftsView = new List<GameObject>();

		GameObject objIcon = GiftIconPrefab.instantiate();
		objIcon.transform.SetParent(GiftIconPlace, false);
		m_GiftIcon = objIcon.GetComponent<EVRONIAGiftIcon>();

		buyButton.interactable = false;
        buyButtonLabel.text = localizable("gifts.buy", "Buy");
        cancelButtonLabel.text = localizable("gifts.buy_cancel", "Cancel");
		presentText.text = "";
        
		presentNameTitleLabel.text = "";
		presentPriceTitleLabel.text = localizable("gifts.price_points", "Price points:"); 
		presentPeriodTitleLabel.text = localizable("gifts.period_days", "Valid days:");   
		presentTextPlaceHolder.text = localizable("gifts.enter_text", "Enter text..."); 

		m_presentPeriod = new List<int>();
	}
	
	protected override void onStart()
	{
        base.onStart();
		reloadData();
    }
    
	public virtual void setUser(VELDETOUser user, EVRONIASceneBase scene)
	{
		m_sender = VELDETOUser.lgMe();
		m_user = user;
		m_scene = scene;

		userView.setUser(m_user, false);
        
		ListView.SetActive(true);
		BuyView.SetActive(false);
        
		if (m_user != null)
		{
			if (m_sender.m_presentList == null || m_sender.m_presentList.Count == 0)
			{
				m_scene.m_layout.waitShow("wait.Waiting");
				eventSign(m_sender.eventPresentList, onPresentList);
				LGApplication.app().storage().presentList(m_sender.m_id);
			}
			else
			{
				reloadData();
			}
		}
		else
		{
			clearGiftList();
		}
	}
    
	protected EVRONIAPresentCellHolder createGiftCell(VELDETOGift gift)
	{
		GameObject obj = GiftCellHolderPrefab.instantiate();
		obj.transform.SetParent(GiftCellPlace, false);
        EVRONIAPresentCellHolder holder = obj.GetComponent<EVRONIAPresentCellHolder>();
		holder.Prefab = GiftCellPrefab;
		holder.onGiftCellTouch = onGiftCellTouch;
		holder.setItem(gift);
		holder.setList(this);
		return holder;
	}
    
	protected void reloadData()
    {
		// setUser can run before this object is awake, and onStart calls reloadData again.
		if (!isAwake())
			return;
        
		clearGiftList();

		// reloadData reads m_sender.m_presentList; until that list has come onPresentList reloads.
		if (m_sender == null || m_user == null || m_sender.m_presentList == null)
			return;

		for (int i = 0; i < m_sender.m_presentList.Count; i++)
        {
			m_giftsView.Add(createGiftCell(m_sender.m_presentList[i]).gameObject);
		}
	}
	
	public void onPresentList(LGEvent e)
	{
		// Both wait indicators, the modal one and the scene's, are hidden before the error check,
		// so a failed load does not leave them on screen.
		LGApplication.app().modalmanager().modalWaitHide(false);
		
		if (m_scene != null)
		{
			m_scene.m_layout.waitHide();
		}
		
		if (e.m_error > 0)
			return;
        
		reloadData();
	}

	//present buy
	public void onPriceChange(int num)
	{
		// Out-of-range indices are ignored. The list stays empty until doSetGiftToBuy fills it.
		if (m_presentPeriod.Count <= num)
			return;
        m_presentPeriodSelected = m_presentPeriod[num];
        // The price shown is the period times the unit price over 100, using integer division: 14
        // periods at 250 give 3500 / 100 = 35, while the balance check uses 3500.
        presentPriceLabel.text = (m_presentPeriodSelected * m_selectedGift.m_unitPrice / 100).ToString();
        buyButton.interactable = LGApplication.app().session().balance() >= m_presentPeriodSelected * m_selectedGift.m_unitPrice;
	}
    
	public void onBuyTouch()
	{
        // The view switches back to the list before the request is sent.
        onCancelTouch();
		gift();
	}

	public void onCancelTouch()
	{
		ListView.SetActive(true);
		BuyView.SetActive(false);
	}

	protected void gift()
	{
		// The modal wait shown here is hidden in onGift.
		LGApplication.app().modalmanager().modalWaitShow("wait.Waiting");
        LGData data = LGData.lgData("data");
		data.nodeAdd("gift");
		data.attrAddInt("gift.gift", m_selectedGift.m_id);
		// The period sent is the chosen count times m_unit, for example 7 times the gift's unit.
		data.attrAddInt("gift.period", m_presentPeriodSelected * m_selectedGift.m_unit);
		data.attrAddInt("gift.user_from", m_sender.m_id);
		data.attrAddInt("gift.user_to", m_user.m_id);

		// The present text is URL-encoded before it is added as an attribute.
		data.attrAddStr("gift.info", LGCommon.urlEncode(presentText.text));
		LGApplication.app().session().sendProxy("/user/gift/buy", data, this, onGift, true);
	}
	
	public void onGift(LGEvent e)
	{
		LGApplication.app().modalmanager().modalWaitHide(false);
		
		LGSessionRequest req = (LGSessionRequest)e.m_data;
		// Either the event error or the request's own error stops the update.
		if (e.m_error > 0 || req.isError())
			return;
        
        VELDETOUserGift newGift = VELDETOUserGift.giftFromData(req.msg().node("gift"));
        // The new gift is added to the recipient's list before onGiftPresented is raised.
        newGift.m_userTo.giftAdd(newGift, 0, false);
        
		if (onGiftPresented != null)
			onGiftPresented(newGift);
	}
    
    
	protected void setGiftToBuy(VELDETOGift g)
	{
		m_selectedGift = g;
		
		// A gift with no name has no info yet, so the buy view is filled later by onDataUpdate
		// when the info event fires.
		if(g != null && string.IsNullOrEmpty(g.m_name) )
		{
			eventSign(g.eventInfoName(), onDataUpdate);
			return;
		}
        
		doSetGiftToBuy();
    }
	
	protected virtual void doSetGiftToBuy()
    {
        buyButton.interactable = LGApplication.app().session().balance() >= m_selectedGift.m_unitDef * m_selectedGift.m_unitPrice;
        
        m_GiftIcon.setImage(null);
        m_GiftIcon.presentDownloadfromHttp(m_selectedGift);
        presentNameLabel.text = m_selectedGift.m_name;
        
		List<int> days = new List<int>();
		days.Add(1);
		days.Add(2);
		days.Add(3);
		days.Add(4);
		days.Add(5);
		days.Add(6);
		days.Add(7);
		days.Add(14);
		days.Add(30);
		days.Add(60);
		days.Add(90);
		days.Add(120);
		days.Add(182);
		days.Add(365);

		// The days list above becomes the set of selectable periods for onPriceChange.
		m_presentPeriod.Clear();
		m_presentPeriod.AddRange(days);
		
	    // The default price is unitDef times unitPrice over 100, and unitDef also becomes the
	    // starting period.
	    presentPriceLabel.text = (m_selectedGift.m_unitDef * m_selectedGift.m_unitPrice / 100).ToString();
        m_presentPeriodSelected = m_selectedGift.m_unitDef;
	}
    
	/// <summary>
	/// Selects the gift and switches from the list view to the buy view.
	/// </summary>
	public void onGiftCellTouch(VELDETOGift g)
	{
		setGiftToBuy(g);
		ListView.SetActive(false);
		BuyView.SetActive(true);
	}

	public void onDataUpdate(LGEvent e)
	{
		if (e.m_error > 0)
			return;
		// Unsubscribes from the event it was waiting on, then takes the gift from the event data.
		eventUnsign(m_selectedGift.eventInfoName(), onDataUpdate);
			
		m_selectedGift = e.m_data as VELDETOGift;
		doSetGiftToBuy();
	}
    	
	protected void clearGiftList()
	{
        // setUser can call this before onAwake has created the list.
        if (m_giftsView == null)
        {
           m_giftsView = new List<GameObject>(); 
        }
        else
        {
    		foreach (GameObject obj in m_giftsView)
            {
	            Destroy(obj);
            }
    		m_giftsView.Clear();
        }
	}
}
