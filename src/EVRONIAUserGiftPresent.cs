/*
 * Extends the present list into a profile panel that both sells presents and shows the gifts a
 * user has received. setUser requests the sender's present list and the user's gift list when
 * either is missing, and subscribes to the list and stat events. onGiftList and onStart rebuild
 * the received-gift cells, and onGiftStat rebuilds the per-gift statistics rows and their total.
 * Buying uses the base flow, but the period comes from presentTimes rather than from the base
 * period list. Two tab methods switch which panel is visible.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Common;
using SELSALIO.Models;
using SELSALIO.Common.Events;
using SELSALIO.Modules.Navigator;

public class EVRONIAUserGiftPresent : EVRONIAUserPresentList
{
	[SerializeField]
	protected RectTransform GiftsPlace;
	[SerializeField]
	protected Text NoGifts;
    [SerializeField]
    protected EVRONIAObject[] UserGiftCellPrefab;
	[SerializeField]
	protected EVRONIAObject UserGiftCellHolderPrefab;

	[SerializeField]
	protected List<Text> presentPrices;
	[SerializeField]
	protected EVRONIASelectableGroup presentTimes;
    
	[SerializeField]
	protected EVRONIAObject[] giftStatsPrefab;
    [SerializeField]
	protected RectTransform giftStatsPlace;
	protected List<EVRONIAGiftStatsCell> m_giftStatsCell;

	[SerializeField]
	protected Text giftStatTitle;
	[SerializeField]
	protected Text giftStatFrom;
    
	[SerializeField]
	protected GameObject giftsTab;
	[SerializeField]
	protected GameObject presentsTab;
	[SerializeField]
	protected GameObject giftsSelection;
	[SerializeField]
	protected GameObject presentsSelection;
	[SerializeField]
	protected Text giftsLabel;
	[SerializeField]
	protected Text presentsLabel;
	[SerializeField]
	protected Text giftsTotalLabel;
	[SerializeField]
	protected Text presentsTotalLabel;
	[SerializeField]
	protected Text noGifts;


	/// <summary>
	/// When true, setUser does not show the scene's wait indicator while the present list loads.
	/// </summary>
	public bool m_modal = false;

	/// <summary>
	/// Sets up the gift list, icon and labels itself without calling the base onAwake. The loops
	/// below need at least four entries in both presentTimes and presentPrices.
	/// </summary>
	protected override void onAwake()
	{
		m_giftsView = new List<GameObject>();
		m_giftStatsCell = new List<EVRONIAGiftStatsCell>();
		
		GameObject objIcon = GiftIconPrefab.instantiate();
		objIcon.transform.SetParent(GiftIconPlace, false);
		m_GiftIcon = objIcon.GetComponent<EVRONIAGiftIcon>();

		buyButton.interactable = false;
        buyButtonLabel.text = localizable("gifts.buy2", "Buy");
        cancelButtonLabel.text = localizable("gifts.buy_cancel", "Cancel");
        
		presentNameLabel.text = localizable("gifts.titlePresent", "Buy"); 
		presentTextPlaceHolder.text = localizable("gifts.enter_text", "Enter text..."); 
        
		for (int i = 0; i < 4; i++)
		{
			presentTimes.getSelectable(i).text = localizable("gifts.buy_" + presentTimes.getSelectable(i).m_value, "Buy");
			presentPrices[i].text = "-";
		}
        
		giftStatTitle.text = localizable("gifts.titleGift", "Buy");
		giftStatFrom.text = localizable("gifts.titleFrom", "Buy");
		
		giftsLabel.text = localizable("gifts.tabGifts", "Buy");
		presentsLabel.text = localizable("gifts.tabPresents", "Buy");
	}
	
	protected override void onStart()
	{
        base.onStart();
		reloadData();
		reloadGiftData();
    }

	protected override void doSetGiftToBuy()
    {
        // The balance check uses the raw product of unitDef and unitPrice, without dividing by
        // 100.
        buyButton.interactable = LGApplication.app().session().balance() >= m_selectedGift.m_unitDef * m_selectedGift.m_unitPrice;
        
		m_GiftIcon.gameObject.SetActive(true);
        m_GiftIcon.setImage(null);
        m_GiftIcon.presentDownloadfromHttp(m_selectedGift);
        presentNameLabel.text = m_selectedGift.m_name;
        
        for (int i = 0; i < 4; i++)
        {
            // The unit price is divided by 100 before it is multiplied by the option's value, so a
            // value of 7 with a unit price of 300 shows 21.
            presentPrices[i].text = LGCommon.moneyFormattedPokerShort(LGCommon.stringToInt(presentTimes.getSelectable(i).m_value) * (m_selectedGift.m_unitPrice / 100));
        }
        // The selected period stays at the gift's default unitDef until onPeriodChange runs.
        m_presentPeriodSelected = m_selectedGift.m_unitDef;
    }

    public void onPeriodChange(Boolean b)
    {
		
		// Ignores b and reads the value that is currently selected in presentTimes.
		m_presentPeriodSelected = LGCommon.stringToInt(presentTimes.selectedValue());
        
		if(m_selectedGift != null)
			buyButton.interactable = LGApplication.app().session().balance() >= m_presentPeriodSelected * m_selectedGift.m_unitPrice;
    }

    public void onBuyTouch2()
    {
        gift();
    }

    public void onCancelTouch2()
    {
        // In this panel the buy view stays visible after a cancel, unlike the base onCancelTouch.
        ListView.SetActive(false);
        BuyView.SetActive(true);
    }
    
    
	public override void setUser(VELDETOUser user, EVRONIASceneBase scene)
	{
		m_sender = VELDETOUser.lgMe();
		m_user = user;
		m_scene = scene;
        
		clearGiftsPlace();
        
		userView.setUser(m_user, false);
        
		ListView.SetActive(false);
		BuyView.SetActive(true);
        
		if (m_user != null)
		{
			// Removing any existing handler before the eventSign below stops repeated setUser
			// calls for the same user from adding it twice.
			eventUnsign(m_user.eventGiftList, onGiftList);
            
			if (m_sender.m_presentList == null || m_sender.m_presentList.Count == 0)
			{
				if(!m_modal)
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
        
		if (m_user == null)
			return;
        
        eventSign(m_user.eventGiftList, onGiftList);
        eventSign(m_user.eventGiftStat, onGiftStat);

        // A null list is requested from storage and nothing is built yet. The cells are rebuilt in
        // onGiftList when eventGiftList fires.
        if (m_user.m_giftList == null)
        {
            LGApplication.app().storage().userGiftList(m_user.m_id);
            return;
        }
        
        reloadGiftData();
	}

	protected EVRONIAScrollCellHolder createGiftCell(VELDETOUserGift gift, int index)
	{
		GameObject obj = UserGiftCellHolderPrefab.instantiate();
		obj.transform.SetParent(GiftsPlace, false);
		EVRONIAScrollCellHolder holder = obj.GetComponent<EVRONIAScrollCellHolder>();
		// Cell prefabs are cycled by index, so with two prefabs the cells alternate 0, 1, 0, 1.
		holder.Prefab = UserGiftCellPrefab[index % UserGiftCellPrefab.Length];
		holder.setItem(gift);
		holder.setList(this);
		
		return holder;
	}
    
    
	protected void clearGiftsPlace()
	{
		// The first child is kept. Each removed child is detached before Destroy, because Destroy
		// takes effect later and childCount would otherwise not shrink, which would leave the loop
		// running.
		while(GiftsPlace.childCount > 1)
		{
            Transform ct = GiftsPlace.GetChild(GiftsPlace.childCount - 1);
            ct.gameObject.SetActive(false);
            ct.SetParent(null);
            GameObject.Destroy(ct.gameObject);
	    }
	}
    
    protected void reloadGiftData()
    {
		// Runs only after start. onStart calls it again, so an earlier call is not lost.
		if(!isStarted())
			return;
        clearGiftsPlace();
        
        if (m_user == null)
            return;
        if (m_user.m_giftList == null)
            return;
        
        if (m_user.isMe())
            LGApplication.app().contact().receiveGifts();
        
        int index = 0;
        for (int i = 0; i < m_user.m_giftList.Count; i++)
        {
            // Gifts from ignored senders are skipped, and index counts only the cells that are
            // shown. A gift with no sender is shown.
            if (m_user.m_giftList[i].m_userFrom == null || !m_user.m_giftList[i].m_userFrom.m_ignore)
            {
                createGiftCell(m_user.m_giftList[i], index);
                index++;
            }
        }
        
        // The empty message is chosen from the full list count, with separate wording for the
        // user's own profile.
        if (m_user.m_giftList.Count == 0)
        {
            if (m_user.isMe())
                NoGifts.text = localizable("gifts.titleNoPresentsMy");
            else
                NoGifts.text = localizable("gifts.titleNoPresents");
		}
        else
        {
            NoGifts.text = "";
        }
        
		// The count is the number of gift cells created above.
		string totalText = localizable("profile.total_total"); 
        totalText += index.ToString();
        // Picks one of three suffixes from the count. 11 to 14 take gift3. Otherwise a last digit
        // of 1 takes gift1 (21), a last digit of 2 to 4 takes gift2 (23), and the rest take gift3
        // (25 or 0).
        if (index == 11 || index == 12 || index == 13 || index == 14)
        {
			totalText += localizable("profile.total_gift3");
        }
        else
        {
            if (index % 10 == 1)
			{
				totalText += localizable("profile.total_gift1"); 
        	}
            else
            {
                if (index % 10 == 2 || index % 10 == 3 || index % 10 == 4)
				{
					totalText += localizable("profile.total_gift2"); 
				}
                else
				{
					totalText += localizable("profile.total_gift3"); 
				}
            }
        }
		if (presentsTotalLabel != null)
        	presentsTotalLabel.text = totalText;
    }
    
    
	public void onGiftList(LGEvent e)
	{
		if (e.isError())
		{
			// On an error the old cells are removed so they are not left on screen.
			clearGiftsPlace();
			return;
		}
        
        reloadGiftData();
	}
    
    public void onGiftStat(LGEvent e)
    {
        // A failed stat load leaves this panel and switches to the error scene.
        if(e.m_error > 0)
        {
			LGApplication.app().navigator().gotoScene("LGSError");
            return;
        }
        
        List<VELDETOUserGiftStat> stats = m_user.giftStats();
        // DestroyImmediate removes the old rows at once, before the new rows are added to the same
        // parent.
        foreach (EVRONIAGiftStatsCell cell in m_giftStatsCell)
        {
	        DestroyImmediate(cell.gameObject);
        }
        m_giftStatsCell.Clear();
        
		int i = 0;
		int total = 0;
        for (int j = 0; j < stats.Count; j++)
        {
            VELDETOUserGiftStat stat = stats.ElementAt(j);
            // i is incremented before use, so the first row is numbered 1 and takes prefab 1 %
            // length. With two prefabs the rows start on the second prefab.
            i++;
            EVRONIAGiftStatsCell cell = giftStatsPrefab[i % giftStatsPrefab.Length].instantiate<EVRONIAGiftStatsCell>(giftStatsPlace);
            m_giftStatsCell.Add(cell);
            cell.setStat(stat, i);
            
            // total sums m_count over all stats, so it counts gifts rather than rows. The suffix
            // rule below is the same as in reloadGiftData.
            total += stat.m_count;
        }
        
		string totalText = localizable("profile.total_total"); 
        totalText += total.ToString();
        if (total == 11 || total == 12 || total == 13 || total == 14)
        {
			totalText += localizable("profile.total_gift3");
        }
        else
        {
            if (total % 10 == 1)
			{
                totalText += localizable("profile.total_gift1");
        	}
            else
            {
                if (total % 10 == 2 || total % 10 == 3 || total % 10 == 4)
				{
                    totalText += localizable("profile.total_gift2"); 
            	}
                else
                {
					totalText += localizable("profile.total_gift3"); 
				}
            }
        }
		if (giftsTotalLabel != null)
        	giftsTotalLabel.text = totalText;

		if (noGifts != null)
		{
			// Here the empty message depends on total, and it is set only when a noGifts label is
			// assigned.
			if (total == 0)
        	{
	            if (m_user.isMe())
	                noGifts.text = localizable("gifts.titleNoPresentsMy");
	            else
	                noGifts.text = localizable("gifts.titleNoPresents");
			}
			else
			{
				noGifts.text = "";
			}
		}
    }
    
	public void giftsTabPress()
	{
		// The tab content and its selection marker switch together; presentsTabPress does the
		// reverse.
		giftsTab.SetActive(true);
		presentsTab.SetActive(false);
		giftsSelection.SetActive(true);
		presentsSelection.SetActive(false);
	}
    
	public void presentsTabPress()
	{
		giftsTab.SetActive(false);
		presentsTab.SetActive(true);
		giftsSelection.SetActive(false);
		presentsSelection.SetActive(true);
	}
    
}
