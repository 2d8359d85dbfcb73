/*
 * Shows a three-page slot pay-table panel. On creation it takes the slot model from the context
 * and sets the first page's labels from localization keys built from the model's handle. It then
 * writes each symbol's pay rows into count and pay label arrays indexed by symbol id. onNext and
 * onPrev step a page counter through 1 to 3 with wraparound, and setPage shows only the matching
 * page object. onCreate finishes by returning the panel to page 1.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Collections.Generic;
using SELSALIO.Common;

namespace SELSALIO.Solreria.Slots {
public class EVRONIASlotPayTableElixir : EVRONIAObject {
    protected VELDETOSlotModel m_model;
    [SerializeField]
    protected Text[] m_txtCounts;
    [SerializeField]
    protected Text[] m_txtPays;
    [SerializeField]
    protected Text m_txtBc33Comb;
    [SerializeField]
    protected Text m_txtBcBetFill;
    [SerializeField]
    protected Text m_txtBcFill;
    [SerializeField]
    protected Text m_txtBcPlus;
    [SerializeField]
    protected Text m_txtJtBase;
    [SerializeField]
    protected Text m_txtJtJackpot;
    [SerializeField]
    protected Text m_txtJtMulti;
    [SerializeField]
    protected Text m_txtJtCrystallIn;
    [SerializeField]
    protected Text m_txtJtCrystallOut;
    [SerializeField]
    protected Text m_txtJtDescription;
    [SerializeField]
    protected Text m_txtWild;
    [SerializeField]
    protected Text m_txtBonus;
    [SerializeField]
    protected Text m_txtFreespin;

    public GameObject m_page1;
    public GameObject m_page2;
    public GameObject m_page3;
    /// <summary>
    /// Page counter kept in the range 1..3 by onNext and onPrev and read by setPage.
    /// </summary>
    protected int m_pageNow = 1;

    /// <summary>
    /// Keyed by symbol id, and the same id is used as the index into m_txtCounts and m_txtPays.
    /// </summary>
    protected Dictionary<int, VELDETOSlotSymbol> m_symbols;
    
    /// <summary>
    /// Only the values 1, 2 and 3 change anything, and each branch enables one page and disables
    /// the other two; any other value leaves all three objects as they were.
    /// </summary>
    protected void setPage() {
        if (m_pageNow == 1) {
            m_page1.SetActive(true);
            m_page2.SetActive(false);
            m_page3.SetActive(false);
        }
        if (m_pageNow == 2) {
            m_page1.SetActive(false);
            m_page2.SetActive(true);
            m_page3.SetActive(false);
        }
        if (m_pageNow == 3) {
            m_page1.SetActive(false);
            m_page2.SetActive(false);
            m_page3.SetActive(true);
        }
    }
    /// <summary>
    /// Wraps from 3 back to 1, so repeated presses cycle through the pages.
    /// </summary>
    public void onNext() {
        m_pageNow += 1;
        if (m_pageNow > 3) {
            m_pageNow = 1;
        }
        setPage();
    }
    /// <summary>
    /// Wraps from 1 back to 3, mirroring onNext.
    /// </summary>
    public void onPrev() {
        m_pageNow -= 1;
        if (m_pageNow < 1) {
            m_pageNow = 3;
        }
        setPage();
    }

    protected override void onCreate() {
        base.onCreate();
        // The context is cast with as, so it must be a VELDETOSlotModel; the symbol table is read
        // once here, and later changes in the model are not reflected in the labels.
        m_model = m_context as VELDETOSlotModel;
        m_symbols = m_model.symbols();

        //Page_1      
        m_txtBc33Comb.text = localizable("slots." + m_model.handle() + ".info_33comb", "");
        m_txtBcBetFill.text = localizable("slots." + m_model.handle() + ".info_bet_fill", "");
        m_txtBcFill.text = localizable("slots." + m_model.handle() + ".info_fill", "");   
        m_txtBcPlus.text = localizable("slots." + m_model.handle() + ".info_plus", "");
        m_txtJtBase.text = localizable("slots." + m_model.handle() + ".info_jt_base", "");
        m_txtJtJackpot.text = localizable("slots." + m_model.handle() + ".info_jt_jackpot", "");
        m_txtJtMulti.text = localizable("slots." + m_model.handle() + ".info_jt_multi", "");
        m_txtJtCrystallIn.text = localizable("slots." + m_model.handle() + ".info_jt_crystall_in", "");
        m_txtJtCrystallOut.text = localizable("slots." + m_model.handle() + ".info_jt_crystall_out", "");
        m_txtJtDescription.text = localizable("slots." + m_model.handle() + ".info_jt_description", "");
        m_txtWild.text = localizable("slots." + m_model.handle() + ".info_wild", "");
        m_txtBonus.text = localizable("slots." + m_model.handle() + ".info_bonus", "");
        m_txtFreespin.text = localizable("slots." + m_model.handle() + ".info_freespins", "");

        //Pages_2_3x
        foreach (int id in m_symbols.Keys) {
            VELDETOSlotSymbol symbol = m_symbols[id];
            Text txtCount = null;
            Text txtPays = null;
            // A symbol id at or past the end of either array gets no label; both labels are
            // cleared first, and the symbol is skipped if either one is missing, so a row never
            // shows only counts or only pays.
            if (m_txtCounts.Length > id) {
                txtCount = m_txtCounts[id];
            }
            if (m_txtPays.Length > id) {
                txtPays = m_txtPays[id];
            }
            if (txtCount != null) {
                txtCount.text = "";
            }
            if (txtPays != null) {
                txtPays.text = "";
            }
            if (txtCount == null || txtPays == null) {
                continue;
            }
            string textCount = "";
            string textPay = "";
            // Walks counts from payCount() down to 1 and keeps only positive pays, so the largest
            // count is listed first; for pays 0,0,5,20,100 at counts 1..5 the counts read
            // "5-\n4-\n3-\n" and the pays "100\n20\n5\n".
            for (int i = symbol.payCount(); i >= 1; i--) {
                int pay = symbol.pay(i);
                if (pay > 0) {
                    textCount += i.ToString() + "-\n";
                    textPay += pay.ToString() + "\n";
                }
            }
            txtPays.text = textPay;
            txtCount.text = textCount;
        }

    
        // Each creation starts on the first page regardless of earlier navigation.
        m_pageNow = 1;
        setPage();
        
    }
}
}
