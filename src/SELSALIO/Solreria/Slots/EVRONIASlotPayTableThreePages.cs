/*
 * Fills a three-page slot pay table from the slot model's symbols and lets the player cycle
 * through the pages. onCreate reads the model from the context and writes the four page-two
 * captions. It then builds, for each symbol, a column of win counts and a matching column of pay
 * values, and finally shows page one. onNext and onPrev step m_page_now with wrap-around and call
 * setPage, which activates only the page matching that number.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Common.Events;
using SELSALIO.Common;
using SELSALIO.Game.Slots;

namespace SELSALIO.Solreria.Slots
{
	public class EVRONIASlotPayTableThreePages : EVRONIAObject
	{
        /// <summary>
        /// Chooses the order in which onCreate lists each symbol's pay rows: ascending walks counts
        /// from 1 up, descending from payCount() down to 1.
        /// </summary>
        public enum ORDER_SORTING
        {
            ASCENDING = 0,  //    (symb., count, pay sum)
            DESCENDING = 1, //    (symb., count, pay sum)
        }

        /// <summary>
        /// Taken from m_context in onCreate; every later call there relies on it being a
        /// VELDETOSlotModel.
        /// </summary>
        protected VELDETOSlotModel m_model;
        [SerializeField]
        protected Text[] m_txtPays;
        [SerializeField]
        protected Text[] m_txtCounts;
        [SerializeField]
        protected Text m_txt_p2t1;
        [SerializeField]
        protected Text m_txt_p2t2;
        [SerializeField]
        protected Text m_txt_p2t3;
        [SerializeField]
        protected Text m_txt_p2t4;
        [SerializeField]
        protected LGGameButton m_btnNext;
        [SerializeField]
        protected LGGameButton m_btnPrev;

        [SerializeField]
        protected ORDER_SORTING m_sortFieldsAscending = ORDER_SORTING.ASCENDING; // Sorting fields.(for example count, pay) or losing field because pay.

        public GameObject m_page1;
        public GameObject m_page2;
        public GameObject m_page3;

        /// <summary>
        /// Current page, kept in 1..3 by onNext and onPrev; setPage leaves all pages unchanged for
        /// any other value.
        /// </summary>
        protected int m_page_now = 1;

        protected Dictionary<int, VELDETOSlotSymbol> m_symbols;

       
        /// <summary>
        /// Exactly one page is active after each call, as long as m_page_now is 1, 2 or 3.
        /// </summary>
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

        /// <summary>
        /// Wraps from page 3 back to page 1.
        /// </summary>
        public void onNext()
        {
            m_page_now++;
            if (m_page_now > 3)
            {
                m_page_now = 1;
            }
            setPage();
        }

        /// <summary>
        /// Wraps from page 1 back to page 3.
        /// </summary>
        public void onPrev()
        {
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

            // Each caption first tries a key carrying the model's handle and falls back to the
            // generic slots key when that lookup returns an empty string, so a single game can
            // override individual captions.
            string strpage2text1 = localizable("slots." + m_model.handle() + ".page2text1", "");
            if (strpage2text1 == "")
            {
                strpage2text1 = localizable("slots.page2text1");
            }

            string strpage2text2 = localizable("slots." + m_model.handle() + ".page2text2", "");
            if (strpage2text2 == "")
            {
                strpage2text2 = localizable("slots.page2text2");
            }

            string strpage2text3 = localizable("slots." + m_model.handle() + ".page2text3", "");
            if (strpage2text3 == "")
            {
                strpage2text3 = localizable("slots.page2text3");
            }

            string strpage2text4 = localizable("slots." + m_model.handle() + ".page2text4", "");
            if (strpage2text4 == "")
            {
                strpage2text4 = localizable("slots.page2text4");
            }


            // Caption fields are optional; unassigned ones are skipped.
            if (m_txt_p2t1 != null)
            {
                m_txt_p2t1.text = strpage2text1;
            }

            if (m_txt_p2t2 != null)
            {
                m_txt_p2t2.text = strpage2text2;
            }

            if (m_txt_p2t3 != null)
            {
                m_txt_p2t3.text = strpage2text3;
            }

            if (m_txt_p2t4 != null)
            {
                m_txt_p2t4.text = strpage2text4;
            }

            // Both displays are cleared before being filled, so a symbol whose pays are all zero
            // or less ends with empty texts.
            foreach (int symbol in m_symbols.Keys)
            {
                VELDETOSlotSymbol s = m_symbols[symbol];

                Text txt_count_display = null;
                Text txt_pay_display = null;
                // Create symbol index
                if (m_txtCounts.Length > symbol)
                {
                    txt_count_display = m_txtCounts[symbol]; // Count display index from 0.
                }
                // The pay display sits at symbol-1; with 5 pay texts, keys 1 to 5 qualify, and key
                // 5 writes element 4.
                if (m_txtPays.Length >= symbol)
                {
                    txt_pay_display = m_txtPays[symbol - 1]; // Pay rate display index from 1.
                }
                // Init display (pay rate, count)
                if (txt_count_display != null)
                {
                    txt_count_display.text = "";
                }
                if (txt_pay_display != null)
                {
                    txt_pay_display.text = "";
                }

                // Without a pay display the symbol is skipped entirely, and its count text, if
                // any, stays cleared.
                if(txt_pay_display == null)
                {
                    continue;
                }
                string str_pay_count = "";
                string str_pay_rate = "";
                // Counts with a pay of zero or less are left out, but each kept row is added to
                // both strings at once, so the two columns stay aligned. Example: payCount() 5
                // with pays 0,0,10,50,200 gives "3-\n4-\n5-\n" and "10\n50\n200\n" ascending, and
                // the reverse descending.
                if (m_sortFieldsAscending == ORDER_SORTING.DESCENDING)
                {
                    for (int countPay = s.payCount(); countPay >= 1; countPay--)
                    {
                        int pay = s.pay(countPay);
                        if (pay > 0)
                        {
                            str_pay_count = str_pay_count + countPay.ToString() + "-\n";
                            str_pay_rate = str_pay_rate + pay.ToString() + "\n";
                        }
                    }
                }
				else
				{
                    for (int countPay = 1; countPay <= s.payCount(); countPay++)
                    {
                        int pay = s.pay(countPay);
                        if (pay > 0)
                        {
                            str_pay_count = str_pay_count + countPay.ToString() + "-\n";
                            str_pay_rate = str_pay_rate + pay.ToString() + "\n";
                        }
                    }
                }

                txt_pay_display.text = str_pay_rate;
                if (txt_count_display != null)
                {
                    txt_count_display.text = str_pay_count;
                }
            }

            // Every open starts on page one, whichever page was showing before.
            m_page_now = 1;
            setPage();
        }
    }
}
