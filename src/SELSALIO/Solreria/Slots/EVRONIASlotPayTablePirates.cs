/*
 * Fills the pirates slot's pay table from the slot model given as context, building each symbol's
 * count and pay columns the same way as EVRONIASlotPayTable. Labels use fixed localization keys
 * for this game rather than keys built from the model's handle. The table listens for paytable
 * show and hide events: on show it switches off the animations, reels and both line labels, and on
 * hide it switches them back on. onPageNext and onPagePrev cycle three pages, starting from
 * whichever page is currently active.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Game.Slots;
using SELSALIO.Solreria.Slots;
using SELSALIO.Common.Events;

namespace SELSALIO.Solreria.Slots
{
	public class EVRONIASlotPayTablePirates : EVRONIAObject 
	{
		protected VELDETOSlotModel					m_model;
		protected Dictionary<int, VELDETOSlotSymbol> m_symbols;
		
		[SerializeField] protected Text[] m_txtCounts;
		[SerializeField] protected Text[] m_txtPays;
		
		[SerializeField] protected Text m_txtWild;
		[SerializeField] protected Text m_txtScatterFreegame;
		[SerializeField] protected Text m_txtVariants;
		[SerializeField] protected Text m_txtMiddle;
		/// <summary>
		/// All three bottom texts receive the same key.
		/// </summary>
		[SerializeField] protected Text m_txtPaytableBottom1;
		[SerializeField] protected Text m_txtPaytableBottom2;
		[SerializeField] protected Text m_txtPaytableBottom3;
		
		[SerializeField] protected Text m_txtLinesLeft;
		[SerializeField] protected Text m_txtLinesRight;
		
		/// <summary>
		/// Switched off while the pay table is shown and back on when it hides; any left unassigned
		/// is skipped.
		/// </summary>
		[SerializeField] protected GameObject m_anims;
		[SerializeField] protected GameObject m_reels;
		
		[SerializeField] protected GameObject m_page1;
		[SerializeField] protected GameObject m_page2;
		[SerializeField] protected GameObject m_page3;
		
		protected int m_freegame = 10;

		protected override void onCreate()
		{
			base.onCreate();
			
			Debug.LogWarning("onCreatePAYTABLEPirates");
			
			m_model = m_context as VELDETOSlotModel;
			m_symbols = m_model.symbols();
	        
	        if (m_txtWild != null)
			{	
			    m_txtWild.text 					= localizable("slots.slots_pirates.paytable_wild");
	        }

	        if (m_txtScatterFreegame != null)
			{	
			    m_txtScatterFreegame.text 		= localizable("slots.slots_pirates.paytable_scatter_freegame");
	        }
	        
					
			if (m_txtPaytableBottom1 != null)
			{	
			    m_txtPaytableBottom1.text 		= localizable("slots.slots_pirates.paytable_bottom");
	        }
	        
	        if (m_txtPaytableBottom2 != null)
			{	
			    m_txtPaytableBottom2.text 		= localizable("slots.slots_pirates.paytable_bottom");
	        }
	        if (m_txtPaytableBottom3 != null)
			{	
			    m_txtPaytableBottom3.text 		= localizable("slots.slots_pirates.paytable_bottom");
	        }
			
	        if (m_txtVariants != null)
			{	
			    m_txtVariants.text 				= localizable("slots.slots_pirates.paytable_variants");
	        }
	        
			if (m_txtMiddle != null)
			{	
			    m_txtMiddle.text 				= localizable("slots.slots_pirates.paytable_middle");
	        }
					
			// A key beyond either array leaves that Text null. Texts that exist are cleared, and
			// filled only when both the count and the pay Text exist.
			foreach (int key in m_symbols.Keys)
			{
				VELDETOSlotSymbol symbol = m_symbols[key];
				
				Text text_count		= null;
				Text text_pay		= null;
				
				if (m_txtCounts.Length > key)
				{
					text_count		= m_txtCounts[key];
				}
				
				if (m_txtPays.Length > key)
				{
					text_pay		= m_txtPays[key];
				}

				if (text_count != null)
				{	
					text_count.text	= "";
				}
				
				if (text_pay != null)
				{	
					text_pay.text	= "";
				}
				
				if (text_count != null && text_pay != null)
				{
					string count	= "";
					string pay		= "";
					
					// Counts are listed from highest to lowest and counts that pay 0 are left out,
					// the same as in EVRONIASlotPayTable.
					for (int i = symbol.payCount(); i >= 1; i--)
					{
						int p = symbol.pay(i);
						if (p > 0)
						{
							count 	+= i + "-\n";
							pay  	+= p + "\n";
						}
					}
					
					text_pay.text 	= pay;
					text_count.text	= count;
				}
			}
			
			// Signed once, whatever the symbols; onRetire unsigns each once.
			eventSign("/event/slot/paytable/show", 			onPayTableShow);
			eventSign("/event/slot/paytable/hide", 			onPayTableHide);
		}
		
		protected override void onRetire()
		{
			eventUnsign("/event/slot/paytable/show", 			onPayTableShow);
			eventUnsign("/event/slot/paytable/hide", 			onPayTableHide);
		}	
		
		
		/// <summary>
		/// A show event during a spin or while the reels are stopping is ignored, so the reels stay
		/// visible. onPayTableHide restores everything without that check.
		/// </summary>
		protected void onPayTableShow(LGEvent e)
		{
			if (EVRONIASlotState.state().isSpinOrStopping())
			{
				return;
			}
			
			if (m_anims != null)
			{
				m_anims.SetActive(false);
			}

			if (m_reels != null)
			{
				m_reels.SetActive(false);
			}
			
			if (m_txtLinesLeft != null)
			{
				m_txtLinesLeft.gameObject.SetActive(false);
			}
			
			if (m_txtLinesRight != null)
			{
				m_txtLinesRight.gameObject.SetActive(false);
			}
		}
		
		protected void onPayTableHide(LGEvent e)
		{		
			if (m_anims != null)
			{
				m_anims.SetActive(true);
			}

			if (m_reels != null)
			{
				m_reels.SetActive(true);
			}
			
			if (m_txtLinesLeft != null)
			{
				m_txtLinesLeft.gameObject.SetActive(true);
			}
			
			if (m_txtLinesRight != null)
			{
				m_txtLinesRight.gameObject.SetActive(true);
			}
		}	


		//pages
		public void onPageNext()
		{		
			// The first active page, checked in the order 1, 2, 3, decides the move: 1 goes to 2,
			// 2 to 3, and 3 to 1. With no page active nothing changes. All three page fields must
			// be assigned.
			if (m_page1.activeSelf)
			{
				m_page1.SetActive(false);
				m_page2.SetActive(true);
				m_page3.SetActive(false);
				return;
			}
			
			if (m_page2.activeSelf)
			{
				m_page1.SetActive(false);
				m_page2.SetActive(false);
				m_page3.SetActive(true);
				return;
			}

			
			if (m_page3.activeSelf)
			{
				m_page1.SetActive(true);
				m_page2.SetActive(false);
				m_page3.SetActive(false);
				return;
			}
			
			
		}
		
		
		public void onPagePrev()
		{		
			// Moves backward with the same check order: 1 goes to 3, 2 to 1, and 3 to 2. Nothing
			// changes when no page is active.
			if (m_page1.activeSelf)
			{
				m_page1.SetActive(false);
				m_page2.SetActive(false);
				m_page3.SetActive(true);
				return;
			}
			
			if (m_page2.activeSelf)
			{
				m_page1.SetActive(true);
				m_page2.SetActive(false);
				m_page3.SetActive(false);
				return;
			}
			
			if (m_page3.activeSelf)
			{
				m_page1.SetActive(false);
				m_page2.SetActive(true);
				m_page3.SetActive(false);
				return;
			}
		}
	}
}
