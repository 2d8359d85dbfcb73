/*
 * Fills a two-page slot pay table on creation and switches between its pages with a pair of
 * buttons. onCreate reads the slot model from the context and sets four page-two captions from
 * generic localization keys only. It writes each symbol's payout column into Text fields picked by
 * symbol id, in the same way as the three-page table. onNext and onPrev do not toggle: each sets
 * one fixed state, showing one page and enabling only the button that leads to the other.
 */
namespace SELSALIO.Slot.Slots
{
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Game;
using SELSALIO.Game.Slots;

/// <summary>
/// Таблица выплат слота.
/// </summary>
public class EVRONIASlotPayTableTwoPages : EVRONIAObject
{        
	protected VELDETOSlotModel m_model;

	[SerializeField] protected Text[] m_txtPays;
	[SerializeField] protected Text[] m_txtCounts;
    [SerializeField] protected Text m_txt_p2t1;
    [SerializeField] protected Text m_txt_p2t2;
    [SerializeField] protected Text m_txt_p2t3;
    [SerializeField] protected Text m_txt_p2t4;
    [SerializeField] protected LGGameButton m_btnNext;
    [SerializeField] protected LGGameButton m_btnPrev;

    public GameObject m_page1;
    public GameObject m_page2;

    [SerializeField] protected ORDER_SORTING m_sortFieldsAscending;

	public enum ORDER_SORTING
	{
		ASCENDING, DESCENDING
	}
    //////////////////////////////////////////////////////////////

    protected Dictionary<int, VELDETOSlotSymbol> m_symbols;

    //////////////////////////////////////////////////////////////    

    public void onNext()
    {
        // Shows page two and disables Next, so the only way onward is Prev back to page one.
        m_page1.SetActive(false);
        m_page2.SetActive(true);

        m_btnNext.enable(false);
        m_btnPrev.enable(true);
    }

    public void onPrev()
    {
        // Restores the starting state: page one visible, Next enabled, Prev disabled.
        m_page1.SetActive(true);
        m_page2.SetActive(false);

        m_btnNext.enable(true);
        m_btnPrev.enable(false);
    }

    protected override void onCreate()
    {
        base.onCreate();

        m_model = m_context as VELDETOSlotModel;
        m_symbols = m_model.symbols();

        // Unlike the three-page table, no per-handle key is tried here, so every slot gets the
        // generic page-two texts.
        if (m_txt_p2t1 != null)
        {
            m_txt_p2t1.text = localizable("slots.page2text1");
        }
        if (m_txt_p2t2 != null)
        {
            m_txt_p2t2.text = localizable("slots.page2text2");
        }
        if (m_txt_p2t3 != null)
        {
            m_txt_p2t3.text = localizable("slots.page2text3");
        }
        if (m_txt_p2t4 != null)
        {
            m_txt_p2t4.text = localizable("slots.page2text4");
        }

        foreach (int id in m_symbols.Keys)
        {
            VELDETOSlotSymbol symbol = m_symbols[id];

            Text commentCounts=null;
            Text commentPays=null;

            // Counts are indexed by id and pays by id-1; with 5 pays fields, ids 1 to 5 get a pays
            // column.
            if(m_txtCounts.Length>id)
            {
                commentCounts = m_txtCounts[id];
            }
            if(m_txtPays.Length>=id)
            {
                commentPays = m_txtPays[id-1];
            }

            if(commentCounts!=null)
            {
                commentCounts.text = "";
            }
            if(commentPays!=null)
            {
                commentPays.text = "";
            }

            // Without a pays field the symbol is skipped, and its counts field, if any, stays
            // cleared.
            if(commentPays == null)
            {
                continue;
            }

            string txtCounts2 = "";
            string txtPays = "";
            // Each count whose pay is above zero adds a line such as "3-" to the counts column and
            // its pay to the pays column; DESCENDING walks from payCount down to 1.
            switch(m_sortFieldsAscending)
            {            
            case ORDER_SORTING.ASCENDING:
                for(int i=1;i <= symbol.payCount();i++)
                {
                    int pay = symbol.pay(i);
                    if(pay <= 0)
                    {
                        continue;
                    }

                    txtCounts2 += i.ToString() + "-\n";
                    txtPays += pay.ToString() + "\n";
                }
            break;
            case ORDER_SORTING.DESCENDING:
                for(int i=symbol.payCount();i >= 1;i--)
                {
                    int pay = symbol.pay(i);
                    if(pay <= 0)
                    {
                        continue;
                    }

                    txtCounts2 += i.ToString() + "-\n";
                    txtPays += pay.ToString() + "\n";
                }
            break;
            }

            commentPays.text = txtPays;

            if(commentCounts != null)
            {
                commentCounts.text = txtCounts2;
            }
        }

        // Ends in the same state as onPrev, so the table always opens on page one with only Next
        // usable.
        m_page1.SetActive(true);
        m_page2.SetActive(false);

        m_btnNext.enable(true);
        m_btnPrev.enable(false);
    }
}
}
