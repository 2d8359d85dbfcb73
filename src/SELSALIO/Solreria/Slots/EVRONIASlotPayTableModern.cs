/*
 * Shows a slot's pay values in a three-page pay table, reading symbols from the slot model given
 * as context. onCreate fills four localized labels, then one Text per symbol and symbol count, and
 * opens page 1. onNext and onPrev cycle through the pages.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Game.Slots;
using SELSALIO.Solreria.Slots;
using System;

using SELSALIO.Common.Events;

namespace SELSALIO.Solreria.Slots
{
	/// <summary>
	/// Wraps an array so Unity can serialize the nested per-symbol arrays and show them in the
	/// inspector.
	/// </summary>
	[Serializable]
	public class TextArray
	{
		public Text[] textArray;
	}

	public class EVRONIASlotPayTableModern : EVRONIAObject 
	{
		public enum ORDER_SORTING
		{
			ASCENDING,
			DESCENDING
		}
		protected VELDETOSlotModel					m_model;

		/// <summary>
		/// The outer index is the symbol key and the inner index the symbol count, so textArray[3]
		/// of entry 2 shows what three of symbol 2 pay; inner index 0 is never written.
		/// </summary>
		[Header("первый символ под индексом 1, оплата за n-символов под индексом n")]
		[SerializeField] protected TextArray[] m_txtPays;
		[SerializeField] protected Text m_txtWild;
		[SerializeField] protected Text m_txtBonus;
		[SerializeField] protected Text m_txtFreespin;
		[SerializeField] protected Text m_txtJackpot;
		[SerializeField] protected ORDER_SORTING m_sortFieldsAscending 		= ORDER_SORTING.DESCENDING;
		
		public GameObject m_page1;
		public GameObject m_page2;
		public GameObject m_page3;
		
		/// <summary>
		/// Current page, 1 to 3.
		/// </summary>
		protected int m_page_now 				= 1;

		protected Dictionary<int, VELDETOSlotSymbol> m_symbols;
		/// <summary>
		/// Shows only the current page; a value outside 1 to 3 changes nothing.
		/// </summary>
		protected void setPage()
		{
			if (m_page_now	== 1)
			{
				this.m_page1.SetActive (true);
				this.m_page2.SetActive (false);
				this.m_page3.SetActive (false);
			}

			if (m_page_now == 2)
			{
	            this.m_page1.SetActive (false);
	            this.m_page2.SetActive (true);
	            this.m_page3.SetActive (false);
			}

			if (m_page_now == 3)
			{
	            this.m_page1.SetActive (false);
	            this.m_page2.SetActive (false);
	            this.m_page3.SetActive (true);
			}
		}

		/// <summary>
		/// Wraps around: next from page 3 goes to page 1, and onPrev from page 1 goes to page 3.
		/// </summary>
		public void onNext()
		{
			this.m_page_now++;
			if (this.m_page_now > 3)
			{
				this.m_page_now = 1;
			}
			setPage();
		}

		public void onPrev()
		{
			this.m_page_now--;
	        if (this.m_page_now < 1)
	        {
	            this.m_page_now = 3;
	        }
			setPage();
	    }

	    protected override void onCreate()
		{
			base.onCreate();
			
			m_model = m_context as VELDETOSlotModel;
			m_symbols = m_model.symbols();

			// These four fields are written without null checks, so all must be assigned; each
			// call passes an empty string as its second argument.
			m_txtWild			.text		= localizable("slots."+ m_model.handle() +".wild" 			, "");
	        m_txtBonus			.text		= localizable("slots."+ m_model.handle() +".bonus" 			, "");
	        m_txtFreespin		.text		= localizable("slots."+ m_model.handle() +".freespin" 		, "");
			m_txtJackpot		.text		= localizable("slots."+ m_model.handle() +".jackpot" 		, "");
	        
			foreach (int key in m_symbols.Keys)
			{
				VELDETOSlotSymbol symbol = m_symbols[key];
				
				Text text_pay		= null;
				
				for (int i = 1; i <= symbol.payCount(); i++)
				{
					int pay = symbol.pay(i);

					// A Text is written only when the outer array reaches the symbol key, that
					// entry is set and its textArray has index i. A pay of 25 shows as " - 25",
					// and a zero pay as empty text.
					if(m_txtPays.Length >= key + 1 && m_txtPays[key] != null && m_txtPays[key].textArray.Length > i)
					{
						text_pay	= m_txtPays[key].textArray[i];
						if (text_pay != null)
						{	
							if(pay > 0)
							{
								text_pay.text 	= " - " + pay.ToString();
							}
							else
							{
								text_pay.text	= "";
							}
						}
					}
				}
			}

			m_page_now = 1;
			setPage();
		}
	}
}
