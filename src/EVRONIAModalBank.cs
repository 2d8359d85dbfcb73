/*
 * Shows the bank modal and turns the bank's offer list into a grid of cells under ItemsPlace.
 * bankStart fetches the bank, subscribes to three bank events and requests the store. onBankLoad
 * clears the grid, sorts the offers and builds one cell per offer whenever the loaded event
 * arrives. Each offer's m_type picks the cell prefab, and the cell's press delegate calls back
 * into this class, which calls buyFeature, createFeature, offerFeature or getFeature on the bank.
 * The pressed offer is kept in m_selectedCell so the points-ok handler can show a result dialog.
 * Both completion handlers then show the wait overlay and request the store again.
 */
using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Common.File;
using SELSALIO.Models;
using SELSALIO.Modules.Session;
using SELSALIO.Modules.Bank;
using SELSALIO.Modules.Chat;
using SELSALIO.Modules.Modal;
using System;
using System.Collections.Generic;



public class EVRONIAModalBank: EVRONIAModal
{
    //----------------------------------------------------------------------------------------
    #region VARS INSPECTOR
    
    //----------------------------------------------------------------------------------------
    [SerializeField] protected GridLayoutGroup              GridLayOutGroup; // grid layout
    [SerializeField] protected Vector2                      grid;           // default grid size
    /// <summary>
    /// Parent of every bank cell; onBankLoad empties it before each rebuild, and both item builders
    /// attach new cells here.
    /// </summary>
    [SerializeField] protected RectTransform                ItemsPlace;            // place to parent new cell
    /// <summary>
    /// Chosen per offer in createItem and createItemCvs; one prefab may back more than one cell
    /// type, as bankExternalStatusCellPrefab does for both status types in createItemCvs.
    /// </summary>
    [SerializeField] protected EVRONIAObject                    bankActionCellPrefab;   // cell action prefab
    [SerializeField] protected EVRONIAObject                    bankBonusCellPrefab;   // cell bonus prefab
    [SerializeField] protected EVRONIAObject                    bankBuyCellPrefab;      // cell buy prefab
    [SerializeField] protected EVRONIAObject                    bankExternalCellPrefab; // cell external prefab
    [SerializeField] protected EVRONIAObject                    bankStatusCellPrefab;  // cell status prefab (pending, verified)
    [SerializeField] protected EVRONIAObject                    bankExternalStatusCellPrefab;  // cell status prefab (pending, verified)
    [SerializeField] protected EVRONIAObject                    bankExchangeCellPrefab;  // cell exchange prefab
    [SerializeField] protected EVRONIAObject                    bankFreeBonusCellPrefab; // cell free bonus prefab
    [SerializeField] protected EVRONIAObject                    bankFreeDailyCellPrefab; // cell free daily prefab
    [SerializeField] protected EVRONIAObject                    bankFreeCellPrefab; // cell free prefab
    [SerializeField] protected EVRONIAObject                    bankFreeVideoCellPrefab; // cell free video prefab
    [SerializeField] protected EVRONIAObject                    bankRateCellPrefab;     // cell review prefab
    [SerializeField] protected EVRONIAObject                    bankWallCellPrefab;     // cell wall prefab
    [SerializeField] protected EVRONIAObject                    bankSectionCellPrefab;     // cell Section prefab
    [SerializeField] protected EVRONIAObject                    bankProgressCellPrefab;   // cell progress prefix
    [SerializeField] protected EVRONIAObject                    bankProgress2CellPrefab;   // cell progress2 prefix

    #endregion
    //----------------------------------------------------------------------------------------
    #region VARS
    protected LGBank                m_bank;
    /// <summary>
    /// Wait overlay, shown while a store request is pending; onBankLoad is the only place in this
    /// class that hides it.
    /// </summary>
    public GameObject               m_wait;
    public Text                     m_title;
    public Text                     m_progress;
    /// <summary>
    /// Set true only when OnCellPressCvs starts a direct buy, and set back to false by each of the
    /// three bank event handlers.
    /// </summary>
    public bool                     m_puchaseInProgress;
    /// <summary>
    /// Offer last pressed; onBankGetPointsOk reads its m_type to pick a result dialog and then
    /// resets it to null.
    /// </summary>
    protected VELDETOBuy                m_selectedCell = null;
    /// <summary>
    /// Offer list from the last successful load, sorted in place by onBankLoad.
    /// </summary>
    protected List<VELDETOBuy>          m_buys;

    //----------------------------------------------------------------------------------------
    #endregion
    //----------------------------------------------------------------------------------------
    #region CALVINOR INTERFACE
    //----------------------------------------------------------------------------------------
    public void onBuyPress()
    {
        // Sends the offer request again for the stored selection, but only if it is a type 22
        // offer; any other selection, or none, does nothing.
        if(m_selectedCell != null && m_selectedCell.m_type == 22)
        {
            m_bank.offerFeature(m_selectedCell.m_productId);
        }
    }
    //----------------------------------------------------
    //
    //----------------------------------------------------
    public void OnCellPress(VELDETOBuy model)
    {
        // Unavailable offers ignore presses completely, so there is no bank call and the selection
        // does not change.
        if (!model.m_available)
            return;
        // Types 2 and 12 go straight to a purchase, type 22 is remembered and offered, and every
        // other type is claimed with getFeature.
        if (model.m_type == 2 || model.m_type == 12 )
        {
            m_bank.buyFeature(model.m_productId);

        }
        else if (model.m_type == 22)
        {
            m_selectedCell = model;
            m_bank.offerFeature(m_selectedCell.m_productId);
        }
        else
        {
            m_bank.getFeature(model.m_productId);
        }
        // Runs after the bank call above, whatever the type: product id "10003" also opens the
        // bank's review URL and saves the text "1" under a review path built from the app version
        // and the current user's id.
        if(model.m_productId == "10003")
        {
            Application.OpenURL(m_bank.m_urlReview);
            LGFileString    flag = new LGFileString();
            flag.contentStringSet("1");
            flag.save("userData" + LGApplication.app().version() + "/" + VELDETOUser.lgMe().m_id + "/review");

        }

    }
    //----------------------------------------------------
    //
    //----------------------------------------------------
    public void OnCellPressCvs(VELDETOBuy model)
    {
        if (!model.m_available)
            return;
        // The selection is stored before the branch so onBankGetPointsOk can later report on this
        // offer.
        m_selectedCell = model;
        // m_defaultSystem picks the action. "create" passes two flags, true for type 4 and for
        // type 11 respectively. "multiple" passes both as false. Any other system is a direct buy
        // that marks a purchase in progress. Example: a type 11 "create" offer calls
        // createFeature(id, group, false, true).
        if (model.m_defaultSystem == "create")
        {
            m_bank.createFeature(model.m_productId, model.m_group, model.m_type == 4, model.m_type == 11 );
        }
        else if (model.m_defaultSystem == "multiple" )
        {
            m_bank.createFeature(model.m_productId, model.m_group, false, false);
        }
        else
        {
            m_puchaseInProgress = true;
            m_bank.buyFeature(model.m_productId);
        }
    }
    //----------------------------------------------------
    //
    //----------------------------------------------------
    protected GameObject createItem(VELDETOBuy model)
    {
        // Checks run in order: fixed ids 10003, 10004 and 10006 first, then m_type, then the
        // discount and bonus attributes of m_info, and a plain buy cell otherwise. Types 1, 8, 9,
        // 10 and 11 all share the free cell. Example: a type 3 offer with discount 20 becomes an
        // action cell; with discount 0 and bonus 5 it becomes a bonus cell.
        EVRONIAObject reward = null;
        EVRONIABankCell.EVRONIABankCellType bankCellType = 0;
        if(model.m_id == 10003 )
        {
            bankCellType = EVRONIABankCell.EVRONIABankCellType.EVRONIABankRateCell;
            reward = bankRateCellPrefab;
        }
        else if (model.m_id == 10004 || model.m_id == 10006)
        {
            bankCellType = EVRONIABankCell.EVRONIABankCellType.EVRONIABankWallCell;
            reward = bankWallCellPrefab;
        }
        else if (model.m_type == 1)
        {
            bankCellType = EVRONIABankCell.EVRONIABankCellType.EVRONIABankFreeCell;
            reward = bankFreeCellPrefab;
        }
        else if (model.m_type == 7)
        {
            bankCellType = EVRONIABankCell.EVRONIABankCellType.EVRONIABankFreeBonusCell;
            reward = bankFreeBonusCellPrefab;
        }
        else if (model.m_type == 8)
        {
            bankCellType = EVRONIABankCell.EVRONIABankCellType.EVRONIABankFreeCell;
            reward = bankFreeCellPrefab;
        }
        else if (model.m_type == 9)
        {
            bankCellType = EVRONIABankCell.EVRONIABankCellType.EVRONIABankFreeCell;
            reward = bankFreeCellPrefab;
        }
        else if (model.m_type == 10)
        {
            bankCellType = EVRONIABankCell.EVRONIABankCellType.EVRONIABankFreeCell;
            reward = bankFreeCellPrefab;
        }
        else if (model.m_type == 11)
        {
            bankCellType = EVRONIABankCell.EVRONIABankCellType.EVRONIABankFreeCell;
            reward = bankFreeCellPrefab;
        }
        else if (model.m_type == 22)
        {
            bankCellType = EVRONIABankCell.EVRONIABankCellType.EVRONIABankExternalCell;
            reward = bankExternalCellPrefab;
        }
        else if (model.m_info != null && model.m_info.attrInt("discount") > 0)
        {
            bankCellType = EVRONIABankCell.EVRONIABankCellType.EVRONIABankActionCell;
            reward = bankActionCellPrefab;
        }
        else if (model.m_info != null && model.m_info.attrInt("bonus") > 0)
        {
            bankCellType = EVRONIABankCell.EVRONIABankCellType.EVRONIABankBonusCell;
            reward = bankBonusCellPrefab;
        }
        else
        {
            bankCellType = EVRONIABankCell.EVRONIABankCellType.EVRONIABankBuyCell;
            reward = bankBuyCellPrefab;
        }
        // Id 10007 gets no cell, even though a prefab was already chosen above; the caller
        // receives null.
        if(model.m_id == 10007)
            return null;
        {
            int index = -1;
            // The new cell is wired to OnCellPress and given its model. It is then parented with
            // worldPositionStays false, so it keeps its prefab-local transform inside the grid.
            GameObject rew = reward.instantiate();
            EVRONIABankCell bankReward = rew.GetComponent<EVRONIABankCell>();
            bankReward.m_type = bankCellType;
            bankReward.onCellPressDelegate = new EVRONIABankCell.onCellPress(OnCellPress);
            bankReward.setModel(model);
            RectTransform rt = ItemsPlace;
            rew.transform.SetParent(rt, false);
            rew.transform.SetSiblingIndex(index);
            
            return rew;
        }
    }
    //----------------------------------------------------
    //
    //----------------------------------------------------
    protected GameObject createItemCvs(VELDETOBuy model)
    {
        EVRONIAObject reward = null;
        EVRONIABankCell.EVRONIABankCellType bankCellType = 0;
        // Unlike createItem, the choice depends on m_type alone, and an unlisted type returns null
        // with no cell created. For types 6 and 7, an m_defaultSystem containing "itunes" or
        // "google" in any letter case selects the store-backed cell, and any other system selects
        // the external one; these types need a non-null m_defaultSystem. Type 8 uses the second
        // progress prefab when m_theme is "pill".
        if (model.m_type == 1)
        {
            bankCellType = EVRONIABankCell.EVRONIABankCellType.EVRONIABankFreeCell;
            reward = bankFreeCellPrefab;
        }
        else if (model.m_type == 2)
        {
            bankCellType = EVRONIABankCell.EVRONIABankCellType.EVRONIABankFreeBonusCell;
            reward = bankFreeBonusCellPrefab;
        }
        else if (model.m_type == 3)
        {
            bankCellType = EVRONIABankCell.EVRONIABankCellType.EVRONIABankFreeBonusCell;
            reward = bankFreeBonusCellPrefab;
        }
        else if (model.m_type == 4)
        {
            bankCellType = EVRONIABankCell.EVRONIABankCellType.EVRONIABankRateCell;
            reward = bankRateCellPrefab;
        }
        else if (model.m_type == 5)
        {
            bankCellType = EVRONIABankCell.EVRONIABankCellType.EVRONIABankWallCell;
            reward = bankWallCellPrefab;
        }
        else if (model.m_type == 6)
        {
            if (model.m_defaultSystem.ToLower().Contains("itunes") || model.m_defaultSystem.ToLower().Contains("google"))
            {
                bankCellType = EVRONIABankCell.EVRONIABankCellType.EVRONIABankBuyCell;
                reward = bankBuyCellPrefab;
            }
            else
            {
                bankCellType = EVRONIABankCell.EVRONIABankCellType.EVRONIABankExternalCell;
                reward = bankExternalCellPrefab;
            }
        }
        else if (model.m_type == 7)
        {
            if (model.m_defaultSystem.ToLower().Contains("itunes") || model.m_defaultSystem.ToLower().Contains("google"))
            {
                bankCellType = EVRONIABankCell.EVRONIABankCellType.EVRONIABankStatusCell;
                reward = bankExternalStatusCellPrefab;
            }
            else
            {
                bankCellType = EVRONIABankCell.EVRONIABankCellType.EVRONIABankExternalStatusCell;
                reward = bankExternalStatusCellPrefab;
            }
        }
        else if (model.m_type == 8)
        {
            bankCellType = EVRONIABankCell.EVRONIABankCellType.EVRONIABankProgressCell;
            if (model.m_theme == "pill")
            {
                reward = bankProgress2CellPrefab;
            }
            else
            {
                reward = bankProgressCellPrefab;
            }
        }
        else if (model.m_type == 9)
        {
            bankCellType = EVRONIABankCell.EVRONIABankCellType.EVRONIABankExchangeCell;
            reward = bankExchangeCellPrefab;
        }
        else if (model.m_type == 10)
        {
            bankCellType = EVRONIABankCell.EVRONIABankCellType.EVRONIABankFreeDailyCell;
            reward = bankFreeDailyCellPrefab;
        }
        else if (model.m_type == 11)
        {
            bankCellType = EVRONIABankCell.EVRONIABankCellType.EVRONIABankFreeVideoCell;
            reward = bankFreeVideoCellPrefab;
        }
        else
            return null;
        
        // The same id 10007 skip as in createItem, checked after the type checks.
        if(model.m_id == 10007)
            return null;
        {
            int index = -1;
            GameObject rew = reward.instantiate();
            EVRONIABankCell bankReward = rew.GetComponent<EVRONIABankCell>();
            bankReward.m_type = bankCellType;
            // Cells built here report presses to OnCellPressCvs instead of OnCellPress.
            bankReward.onCellPressDelegate = new EVRONIABankCell.onCellPress(OnCellPressCvs);
            bankReward.setModel(model);
            RectTransform rt = ItemsPlace;
            rew.transform.SetParent(rt, false);
            rew.transform.SetSiblingIndex(index);
            
            return rew;
        }
    }
    //----------------------------------------------------
    //
    //----------------------------------------------------
    protected void onBankLoad(LGEvent e)
    {
        // The purchase flag and wait overlay are cleared before the error check, so a failed load
        // still ends with an empty grid and no overlay.
        m_puchaseInProgress = false;
        m_wait.SetActive(false);
        // Old cells are destroyed, and DetachChildren unparents them at once so new cells index from 0.
        for (int c = ItemsPlace.childCount - 1; c >= 0; c--)
            GameObject.Destroy(ItemsPlace.GetChild(c).gameObject);
        ItemsPlace.DetachChildren();
        // On error the method stops after clearing the grid, and m_buys keeps the list from the
        // previous load.
        if(e.m_error != 0)
            return;
        // Assumes a successful load always carries a List<VELDETOBuy>; anything else makes m_buys null
        // and Sort throws.
        m_buys = e.m_data as List<VELDETOBuy>;

        // Sort key: type 11 maps to 550, type 10 to -1, type 8 to 0, and any other type to
        // type*100 plus m_order. Type 10 offers therefore come first, then type 8, and type 11
        // falls among the type 5 offers by order. A type 5 offer with order 40 has key 540 and
        // comes before type 11; one with order 60 has key 560 and comes after. Equal keys return
        // 0, and List.Sort does not keep their original order.
        m_buys.Sort
        (
            (VELDETOBuy x, VELDETOBuy y) => 
            {
                int xfindex = (x.m_type == 11)?550:(x.m_type == 10?-1:(x.m_type == 8?0:(x.m_type * 100)+x.m_order)); 
                int yfindex = (y.m_type == 11)?550:(y.m_type == 10?-1:(y.m_type == 8?0:(y.m_type * 100)+y.m_order));
                if (xfindex < yfindex ) return -1; 
                if (xfindex > yfindex ) return 1; 
                return 0;
            }
        ); 

        // Cells are created in sorted order, so the grid order follows the sort; offers that
        // createItemCvs skips leave no gap.
        for (int i=0; i < m_buys.Count; i++)
            createItemCvs(m_buys[i]);
        // Indexes children by the child count, since createItemCvs skips some offers.
        for (int i=0; i < ItemsPlace.childCount; i++)
        {
            EVRONIABankCell bankTime = ItemsPlace.GetChild(i).GetComponent<EVRONIABankCell>();

        }
    }
    //----------------------------------------------------
    //
    //----------------------------------------------------
    void onBankGetPointsOk(LGEvent e)
    {
        m_puchaseInProgress = false;
        // Result dialogs appear only for a selection of type 9 (exchange title) or type 6 (buy
        // title), with the success or fail description chosen by e.isError(). Any other selection,
        // or none, shows no dialog.
        if (m_selectedCell != null && m_selectedCell.m_type == 9 )
        {
            if (e.isError())
            {
                EVRONIAModalYesNo   modal2 = LGApplication.app().modalmanager().modalShow(typeof(EVRONIAModalYesNo)) as EVRONIAModalYesNo;
                modal2.frame.sizeDelta = new Vector2(800.0f, 400.0f);
                string    title = localizable( "bank.modalExchangeTitle" , "Delete gift" );
                string    descr = localizable( "bank.modalDescrFail" , "Delete gift" );
                string    yes = "OK";
                string    no = "OK";
                modal2.setLabes(title, yes, no, descr);
            }
            else
            {
                EVRONIAModalYesNo   modal2 = LGApplication.app().modalmanager().modalShow(typeof(EVRONIAModalYesNo)) as EVRONIAModalYesNo;
                modal2.frame.sizeDelta = new Vector2(800.0f, 400.0f);
                string    title = localizable( "bank.modalExchangeTitle" , "Delete gift" );
                string    descr = localizable( "bank.modalDescrSuccess" , "Delete gift" );
                string    yes = "OK";
                string    no = "OK";
                modal2.setLabes(title, yes, no, descr);
            }
        }
        if (m_selectedCell != null && m_selectedCell.m_type == 6 )
        {
            if (e.isError())
            {
                EVRONIAModalYesNo   modal2 = LGApplication.app().modalmanager().modalShow(typeof(EVRONIAModalYesNo)) as EVRONIAModalYesNo;
                modal2.frame.sizeDelta = new Vector2(800.0f, 400.0f);
                string    title = localizable( "bank.modalBuyTitle" , "Delete gift" );
                string    descr = localizable( "bank.modalDescrFail" , "Delete gift" );
                string    yes = "OK";
                string    no = "OK";
                modal2.setLabes(title, yes, no, descr);
            }
            else
            {
                EVRONIAModalYesNo   modal2 = LGApplication.app().modalmanager().modalShow(typeof(EVRONIAModalYesNo)) as EVRONIAModalYesNo;
                modal2.frame.sizeDelta = new Vector2(800.0f, 400.0f);
                string    title = localizable( "bank.modalBuyTitle" , "Delete gift" );
                string    descr = localizable( "bank.modalDescrSuccess" , "Delete gift" );
                string    yes = "OK";
                string    no = "OK";
                modal2.setLabes(title, yes, no, descr);
            }
        }
        // The selection is cleared and the store requested again whether or not a dialog was
        // shown; the overlay stays up until onBankLoad hides it.
        m_selectedCell = null;
        m_wait.SetActive(true);
        m_bank.getStore();
    }
    //----------------------------------------------------
    //
    //----------------------------------------------------
    void onBankBuyFinished(LGEvent e)
    {
        // Unlike onBankGetPointsOk, there is no dialog and no selection reset; the store is simply
        // reloaded.
        m_puchaseInProgress = false;
        m_wait.SetActive(true);
        m_bank.getStore();
    }
    //----------------------------------------------------
    //
    //----------------------------------------------------
    public void bankStart()
    {
        // Must run before any cell press or bank event, since m_bank is assigned only here.
        m_bank = LGApplication.app().bank();
        m_title.text = localizable("bank.titleBank", "Bank");
        m_progress.text = localizable("wait.Waiting");
        LGApplication.app().tracker().trackEvent("bank", "bank_enter", "" , 0);
        // Subscriptions come before getStore, so a loaded event raised by that request already has
        // its handler.
        eventSign("LGEventBankLoaded", new Action<LGEvent>(onBankLoad));
        eventSign("LGEventBankGetPointsOk", new Action<LGEvent>(onBankGetPointsOk));
        eventSign("LGBankPurchaseFinished", new Action<LGEvent>(onBankBuyFinished));

        m_wait.SetActive(true);
        m_bank.getStore();
    }
    //----------------------------------------------------
    //
    //----------------------------------------------------
    public void  onNoPress()
    {
        LGApplication.app().modalmanager().modalHide(typeof(EVRONIAModalBank), true);
    }
    
    #endregion
}
