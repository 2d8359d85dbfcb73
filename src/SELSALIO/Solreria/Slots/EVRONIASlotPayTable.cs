/*
 * Fills a slot's pay table texts from the slot model given as context when the object is created.
 * Labels use game-specific localization keys built from the model's handle, and most calls also
 * pass the generic key's text as a second argument. The scatter free-game text gets the free-game
 * count inserted into it. Match-3 bonus rows and each symbol's pay rows are built as
 * newline-separated strings, whose lines pair up across two Text fields. Single label fields are
 * skipped when unassigned.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Game.Slots;
using SELSALIO.Solreria.Slots;
using SELSALIO.Common.Events;

namespace SELSALIO.Solreria.Slots
{
	public class EVRONIASlotPayTable : EVRONIAObject 
	{
		protected VELDETOSlotModel					m_model;
		protected Dictionary<int, VELDETOSlotSymbol> m_symbols;
		
		/// <summary>
		/// Indexed by symbol key: entry k shows the counts and pays of the symbol whose key is k.
		/// </summary>
		[SerializeField] protected Text[] m_txtCounts;
		[SerializeField] protected Text[] m_txtPays;
		
		[SerializeField] protected Text m_txtWild;
		[SerializeField] protected Text m_txtWildShort;
		[SerializeField] protected Text m_txtScatter;
		[SerializeField] protected Text m_txtBonus;
		[SerializeField] protected Text m_txtJackpotInfo;
		[SerializeField] protected Text m_txtBonus1;
		[SerializeField] protected Text m_txtBonus2;
		[SerializeField] protected Text m_txtBonusMoves;
		[SerializeField] protected Text m_txtBonusCount;
		[SerializeField] protected Text m_txtPaytableBottom;
		[SerializeField] protected Text m_txtBonusLine;
		[SerializeField] protected Text m_txtFreespinShort;
		[SerializeField] protected Text m_txtScatterFreegame;
		[SerializeField] protected Text m_txtDoublewin;
		
		/// <summary>
		/// Free games shown in the scatter text: 15 for the handle slots_mroute, otherwise 10.
		/// </summary>
		protected int m_freegame = 10;

		protected override void onCreate()
		{
			base.onCreate();
			
			Debug.LogWarning("onCreatePAYTABLE");
			
			// The context must be an VELDETOSlotModel; otherwise m_model is null and the next line
			// throws.
			m_model = m_context as VELDETOSlotModel;
			m_symbols = m_model.symbols();
			m_model.handle();

			m_freegame = 10;
			if (m_model.handle() == "slots_mroute")
			{
				 m_freegame = 15;
			}
	        
	        if (m_txtWild != null)
			{	
			    m_txtWild.text 			= localizable("slots."+ m_model.handle() +".wild", localizable("slots.wild"));
	        }
			if (m_txtWildShort != null)
			{	
			    m_txtWildShort.text 	= localizable("slots."+ m_model.handle() +".wild_short", localizable("slots.wild_short"));
	        }
	        if (m_txtScatter != null)
			{	
	        	m_txtScatter.text 		= localizable("slots."+ m_model.handle() +".scatter", localizable("slots.scatter"));
	        }
			if (m_txtBonus != null)
			{	
	        	m_txtBonus.text 		= localizable("slots."+ m_model.handle() +".bonus", localizable("slots.bonus"));
			}
			
			if (m_txtJackpotInfo != null)
			{	
				m_txtJackpotInfo.text 		= localizable("slots."+ m_model.handle() +".jackpot_info", localizable("slots.jackpot_info"));
			}
	        if (m_txtBonusLine != null)
			{	
			    m_txtBonusLine.text		= localizable("slots."+ m_model.handle() +".bonus_line", localizable("slots.bonus_line"));
	        }
	        
	        if (m_txtScatterFreegame != null)
			{	
				string text = localizable("slots."+ m_model.handle() +".scatter_freegame", localizable("slots.scatter_freegame"));
				// The #freegame# placeholder is replaced with the count as formatted by
				// VELDETOSlotUtil.points.
				text = text.Replace("#freegame#", VELDETOSlotUtil.points(m_freegame, true));
				
			    m_txtScatterFreegame.text = text;
			}
			
			if (m_txtFreespinShort != null)
			{	
				// freespin_short, bonus1 and bonus2 are looked up without a second argument.
				m_txtFreespinShort.text	= localizable("slots."+ m_model.handle() +".freespin_short");
			}
			
			if (m_txtDoublewin != null)
			{	
				m_txtDoublewin.text 		= localizable("slots."+ m_model.handle() +".doublewin", localizable("slots.doublewin"));
			}
					
			if (m_txtPaytableBottom != null)
			{	
			    m_txtPaytableBottom.text = localizable("slots."+ m_model.handle() +".paytable_bottom", localizable("slots.paytable_bottom"));
	        }
			
			if (m_txtBonus1 != null)
			{	
				m_txtBonus1.text = localizable("slots."+ m_model.handle() +".bonus1");
			}
			
			if (m_txtBonus2 != null)
			{	
				m_txtBonus2.text = localizable("slots."+ m_model.handle() +".bonus2");
			}
			
			// Both fields must be assigned, and row n of one lines up with row n of the other. A
			// row is added only for a match-3 bonus param whose first combination exists, so each
			// such param needs at least one combination id.
			if (m_txtBonusMoves != null && m_txtBonusCount != null)
			{	
				m_txtBonusMoves.text = "";
				m_txtBonusCount.text = "";
				
				string symbols	= "";
				string steps	= "";
				foreach (VELDETOSlotBonusParam p in m_model.bonusParams())
				{
					if (p.id() == VELDETOSlotModel.BONUS_TYPE_MATCH3)
					{
						int cid = p.combs()[0];
						
						VELDETOSlotCombination c = m_model.comb(cid);
						if (c != null)
						{
							int sc = c.symbolCount();
							int s = p.steps();

							// Example: a combination of 4 symbols with 12 steps adds 4- to the
							// count text and 12 plus the localized moves word to the moves text.
							symbols	+= sc + "-\n";
							steps 	+= s + " " + localizable("slots.bonus_moves") + "\n";
						}
						
					}
				}
				
				m_txtBonusMoves.text = steps;
				m_txtBonusCount.text = symbols;
			}
	        
			// A key outside either array leaves that Text null. Texts that exist are cleared first
			// and filled only when both exist.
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
					
					// Counts run from payCount down to 1, and counts that pay 0 are left out.
					// Example: payCount 5 with pays 0, 0, 5, 20, 100 for 1 to 5 symbols gives
					// counts 5-, 4-, 3- and pays 100, 20, 5.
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
			
			return;
		}
	}
}
