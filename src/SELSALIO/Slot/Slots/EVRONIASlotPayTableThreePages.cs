/*
 * Fills a three-page slot pay table once on creation and then cycles through its pages. onCreate
 * takes the slot model from the context and writes four page-two captions, preferring a key under
 * the model's handle and falling back to a generic key. It then writes each symbol's payout column
 * into Text fields picked by symbol id. onNext and onPrev move m_page_now around the range 1 to 3
 * and call setPage, which activates the matching page object and deactivates the other two.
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
public class EVRONIASlotPayTableThreePages : EVRONIAObject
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
    public GameObject m_page3;

    [SerializeField] protected ORDER_SORTING m_sortFieldsAscending;

	public enum ORDER_SORTING
	{
		ASCENDING, DESCENDING
	}
    //////////////////////////////////////////////////////////////

    protected Dictionary<int, VELDETOSlotSymbol> m_symbols;
    /// <summary>
    /// Current page, kept within 1 to 3 by onNext, onPrev and onCreate; setPage changes no page for
    /// any other value.
    /// </summary>
    protected int m_page_now = 1;

    //////////////////////////////////////////////////////////////

    protected void setPage()
    {
        if (m_page_now == 1)
        {
            m_page1.SetActive(true);
            m_page2.SetActive(false);
            m_page3.SetActive(false);
        }
        if (m_page_now == 2)
        {
            m_page1.SetActive(false);
            m_page2.SetActive(true);
            m_page3.SetActive(false);
        }
        if (m_page_now == 3)
        {
            m_page1.SetActive(false);
            m_page2.SetActive(false);
            m_page3.SetActive(true);
        }
    }

    public void onNext()
    {
        // Advances with wrap-around: from page 3 the counter reaches 4 and is reset to 1.
        m_page_now++;
        if (m_page_now > 3)
        {
            m_page_now = 1;
        }
        setPage();
    }

    public void onPrev()
    {
        // Steps back with wrap-around: from page 1 the counter reaches 0 and is set to 3.
        m_page_now--;
        if (m_page_now < 1)
        {
            m_page_now = 3;
        }
        setPage();
    }

    protected override void onCreate()
    {
        base.onCreate();

        m_model = m_context as VELDETOSlotModel;
        m_symbols = m_model.symbols();

        // The per-slot key is tried first with an empty default, so an empty result means the
        // handle has no text of its own and the generic page-two key is used instead; the next
        // three captions work the same way.
        string txt1 = localizable("slots." + m_model.handle() + ".page2text1","");
        if(txt1=="")
        {
            txt1 = localizable("slots.page2text1");
        }

        string txt2 = localizable("slots." + m_model.handle() + ".page2text2","");
        if (txt2 == "")
        {
            txt2 = localizable("slots.page2text2");
        }
        string txt3 = localizable("slots." + m_model.handle() + ".page2text3","");
        if (txt3 == "")
        {
            txt3 = localizable("slots.page2text3");
        }
        string txt4 = localizable("slots." + m_model.handle() + ".page2text4","");
        if (txt4 == "")
        {
            txt4 = localizable("slots.page2text4");
        }

        // Caption fields are optional; a null field leaves that text unused.
        if (m_txt_p2t1 != null)
        {
            m_txt_p2t1.text = txt1;
        }
        if (m_txt_p2t2 != null)
        {
            m_txt_p2t2.text = txt2;
        }
        if (m_txt_p2t3 != null)
        {
            m_txt_p2t3.text = txt3;
        }
        if (m_txt_p2t4 != null)
        {
            m_txt_p2t4.text = txt4;
        }

        foreach (int id in m_symbols.Keys)
        {
            VELDETOSlotSymbol symbol = m_symbols[id];

            Text commentCounts=null;
            Text commentPays=null;

            // Strictly greater, since this array is indexed by id; a symbol with no counts field
            // still gets its pays written.
            if(m_txtCounts.Length>id)
            {
                commentCounts = m_txtCounts[id];
            }
            // Greater-or-equal because this array is indexed by id-1; for 5 pays fields, symbols
            // 1 to 5 fit.
            if(m_txtPays.Length>=id)
            {
                commentPays = m_txtPays[id-1];
            }

            // Both fields are cleared before the pays check, so a counts field whose symbol has no
            // pays field ends up empty.
            if(commentCounts!=null)
            {
                commentCounts.text = "";
            }
            if(commentPays!=null)
            {
                commentPays.text = "";
            }

            if(commentPays == null)
            {
                continue;
            }

            string txtCounts2 = "";
            string txtPays = "";
            // Builds two parallel columns with one line per payable count, skipping counts whose
            // pay is zero or less. Example: payCount 5 with pays 0, 0, 10, 50, 200 gives counts
            // "3-\n4-\n5-\n" and pays "10\n50\n200\n" for ASCENDING, and the same lines reversed
            // for DESCENDING.
            switch(m_sortFieldsAscending)
            {            
            case ORDER_SORTING.ASCENDING:
                // Counts are 1-based: pay(i) is read for i from 1 to payCount inclusive.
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

            // Both columns stay aligned because each kept count adds exactly one line to each.
            commentPays.text = txtPays;

            if(commentCounts != null)
            {
                commentCounts.text = txtCounts2;
            }
        }

        // The table always opens on the first page after it is filled.
        m_page_now = 1;
        setPage();
    }
}
}
