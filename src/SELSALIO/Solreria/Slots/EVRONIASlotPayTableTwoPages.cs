/*
 * Builds a two-page slot pay table from the slot model's symbols, using the same per-symbol count
 * and pay columns as the three-page version but with fixed caption keys. onCreate fills the
 * captions and columns, then shows page one with only the next button enabled. onNext and onPrev
 * swap the two pages and flip the buttons' enabled state, so each page offers only the move to the
 * other one. They keep no page counter, so repeated presses just reapply the same state.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Common.Events;
using SELSALIO.Common;
using SELSALIO.Game.Slots;

namespace SELSALIO.Solreria.Slots
{
	public class EVRONIASlotPayTableTwoPages : EVRONIAObject
	{
        /// <summary>
        /// Selects whether each symbol's rows run from count 1 upward or from payCount() down to 1.
        /// </summary>
        public enum ORDER_SORTING
        {
            ASCENDING = 0,  //    (symb., count, pay sum)
            DESCENDING = 1, //    (symb., count, pay sum)
        }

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

        protected Dictionary<int, VELDETOSlotSymbol> m_symbols;

        /// <summary>
        /// Leaves page two showing, with next disabled and previous enabled.
        /// </summary>
        public void onNext()
        {
            m_page1.SetActive(false);
            m_page2.SetActive(true);
            m_btnNext.enable(false);
            m_btnPrev.enable(true);
        }

        public void onPrev()
        {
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

            // Captions use only the generic slots keys, with no per-handle override; unassigned
            // fields are skipped.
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

            // Each symbol's texts are cleared first, so symbols with no positive pay end blank; a
            // missing pay display skips the symbol after that clear.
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

                if(txt_pay_display == null)
                {
                    continue;
                }
                string str_pay_count = "";
                string str_pay_rate = "";
                // Only positive pays add a row, and each row goes to both strings, keeping counts
                // and pays aligned. With pays 0,0,10,50,200 for counts 1 to 5, descending yields
                // "5-\n4-\n3-\n" and "200\n50\n10\n".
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

            // Same state that onPrev sets, so every open starts on page one.
            m_page1.SetActive(true);
            m_page2.SetActive(false);
            m_btnNext.enable(true);
            m_btnPrev.enable(false);
        }
    }
}
