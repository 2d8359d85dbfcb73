/*
 * Builds one slot combination from a data node: the pay and free-game count (with an optional
 * bonus percent), the symbol list, and the position ids it applies to, given either as a list or
 * as "all except". A combination tied to one position becomes total-bet if that position is, and
 * becomes a scatter if the position covers the model's whole window. Scatter status and, later,
 * bonusSet both flag the model's symbol objects. VELDETOSlotCombStruct pairs a combination with a
 * position and a cell list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SELSALIO.Common;

namespace SELSALIO.Slot.Slots
{
	public class VELDETOSlotCombination
	{
		protected int				m_id;
		protected VELDETOSlotModel		m_model;
		protected int				m_pay;
		protected int				m_freegames;
		public int					m_bonusProcent;
		protected List<int>			m_symbols;
		protected bool				m_isScatter;
		protected bool				m_isTotalBet;
		protected List<int>			m_lines;
		protected bool				m_isReplace;
		protected bool				m_isLeft;
		protected bool				m_isRight;
		protected bool				m_isBonus;
		protected bool				m_isMultiSymbols;
		protected int				m_bonusId;
		protected VELDETOSlotBonusParam m_bonus;
		protected int				m_chanceId;
		protected int				m_booster;

		public VELDETOSlotCombination(LGData data, VELDETOSlotModel model)
		{
			m_id			= data.attrInt ("id");
			m_model			= model;

			string pay		= data.attrStr ("pay");
			// The "pay" format is pay:freegames[:bonusProcent], so "50:3:10" gives pay 50, 3 free
			// games and bonus 10; a string with no colon throws at index 1.
			m_pay			= int.Parse (pay.Split (':')[0]);
			m_freegames		= int.Parse (pay.Split (':')[1]);
			// The third part is optional, and without it m_bonusProcent stays 0.
			if (pay.Split (':').Length >= 3) {
				m_bonusProcent	= int.Parse (pay.Split (':')[2]);
			}
			m_symbols		= new List<int> ();
			string swindow	= data.attrStr ("symbols");
			// "symbols" holds ';'-separated id:count pairs, each id repeated count times in order,
			// so "4:3;1:2" gives [4,4,4,1,1].
			for (int i = 0; i < swindow.Split (';').Length; i++) {
				int id	= int.Parse (swindow.Split (';')[i].Split (':')[0]);
				int cnt	= int.Parse (swindow.Split (';')[i].Split (':')[1]);
				for (int j = 0; j < cnt; j++) {
					m_symbols.Add (id);
				}
			}
			m_isScatter	= false;
			m_isTotalBet	= false;
			string spositions	= data.attrStr ("positions");
			m_lines			= new List<int> ();
			// In the form "except:2,5", the list after the first colon is excluded from ids 1 up
			// to positions().Count - 1; with 10 positions this gives 1,3,4,6,7,8,9.
			if (spositions.IndexOf ("except") >= 0) {
				string[] arr	= spositions.Split (':')[1].Split (',');
				if (arr.Length > 0) {
					List<int> lst	= new List<int> ();
					for (int i = 0; i < arr.Length; i++) {
						lst.Add (int.Parse (arr.GetValue (i) as string));
					}
					for (int i = 1; i < model.positions ().Count; i++) {
						if (lst.IndexOf (i) < 0) {
							m_lines.Add (i);
						}
					}
				}
			} else {
				string[] arr	= spositions.Split (',');
				for (int i = 0; i < arr.Length; i++) {
					m_lines.Add (int.Parse (arr[i]));
				}
			}
			// Only a single-position combination can be total-bet or scatter.
			if (m_lines.Count == 1) {
				VELDETOSlotPosition pos	= model.position (m_lines[0]);
				if (pos.isTotalBet ()) {
					m_isTotalBet	= true;
				}
				// A scatter is a position whose coordinate count equals windowCount(); the flag
				// goes on the model's shared symbol objects, so it holds for those symbols
				// everywhere.
				if (pos.coords ().Count == model.windowCount ()) {
					m_isScatter		= true;
					for (int i = 0; i < m_symbols.Count; i++) {
						m_model.symbolObject (m_symbols[i]).scatterSet (true);
					}
				}
			}
			string type	= data.attrStr ("type");
			// These are substring tests, so one type string such as "replace,left" can set several
			// flags.
			m_isReplace	= (type.IndexOf ("replace") >= 0);
			m_isLeft	= (type.IndexOf ("left") >= 0);
			m_isRight	= (type.IndexOf ("right") >= 0);

			// This stays false until bonusSet receives a param that is a bonus.
			m_isBonus	= false;

			m_booster	= data.attrInt ("booster");

			m_isMultiSymbols	= false;
			// Only the presence of these attributes matters; their values are not read.
			if (data.isAttr("multi") || data.isAttr("double") || data.isAttr("triple")) {
				m_isMultiSymbols	= true;
			}
		}

		public int						id				()	{ return m_id; }
		public bool					isMultiSymbols	()	{ return m_isMultiSymbols; }

		public int						symbolCount		()	{ return m_symbols.Count; }
		/// <summary>
		/// Indexes the expanded list, so a symbol with count 3 fills three slots.
		/// </summary>
		public int						symbol			(int i)	{ return m_symbols[i]; }
		/// <summary>
		/// Returns the internal list itself, so changes made by callers affect this combination.
		/// </summary>
		public List<int>				symbols			()	{ return m_symbols; }

		public int						pay				()	{ return m_pay; }
		public int						freegames		()	{ return m_freegames; }

		public bool					isScatter		()	{ return m_isScatter; }
		public bool					isTotalBet		()	{ return m_isTotalBet; }
		public bool					isReplace		()	{ return m_isReplace; }
		public bool					isBonus			()	{ return m_isBonus; }
		public bool					isLine			(int id)	{ return (m_lines.IndexOf (id) >= 0); }

		public int						bonusId			()	{ return m_bonusId; }
		public VELDETOSlotBonusParam		bonusParam		()	{ return m_bonus; }
		public int						chance			()	{ return m_chanceId; }
		public bool					isLeft			()	{ return m_isLeft; }
		public bool					isRight			()	{ return m_isRight; }
		/// <summary>
		/// A bonus param that is a bonus marks the combination and its symbols as bonus; otherwise
		/// the param's id is kept as the chance id.
		/// </summary>
		public void						bonusSet		(VELDETOSlotBonusParam param)
		{
			m_bonus	= param;
			if (param.isBonus ()) {
				m_isBonus	= true;
				// Once set, m_isBonus is never cleared here, even if a later call passes a
				// non-bonus param.
				m_bonusId	= param.id ();
				
				for (int i = 0; i < m_symbols.Count; i++) {
					m_model.symbolObject (m_symbols[i]).bonusSet (true);
				}
			} else {
				m_chanceId  = param.id ();
			}
		}

		public bool isBooster ()		{ return m_booster > 0; }
		public int  booster ()			{ return m_booster; }

		public string toString	()
		{
			// steps() is read only when m_isBonus is true, and m_isBonus is set only together with
			// m_bonus in bonusSet.
			return "combination id:" + m_id.ToString () + " isBonus:" + m_isBonus.ToString () + (m_isBonus ? " steps:" + bonusParam ().steps ().ToString () : "");
		}
	}

	/// <summary>
	/// Groups a matched combination with the position it was found on and the cells involved.
	/// </summary>
	public class VELDETOSlotCombStruct
	{
		public VELDETOSlotCombination	comb;
		public VELDETOSlotPosition		line;
		public List<int>			cells;

		public VELDETOSlotCombStruct (VELDETOSlotCombination cmb, VELDETOSlotPosition l, List<int> cl)
		{
			comb	= cmb;
			line	= l;
			cells	= cl;
		}
	}
}
