/*
 * Reads a group node: its id, a comma-separated list of position ids such as "1,4,7", and an
 * optional bet that defaults to 0, where isBet is true only for a positive bet.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SELSALIO.Common;


namespace SELSALIO.Slot.Slots
{
	public class VELDETOSlotGroup
	{
		protected LGData		m_data;
		protected int			m_id;
		protected List<int>		m_positions;
		protected int			m_bet;

		public VELDETOSlotGroup (LGData data)
		{
			m_data	= data;
			m_id	= m_data.attrInt ("id");
			m_positions		= new List<int> ();
			string spos		= m_data.attrStr ("positions");
			foreach (string si in spos.Split (',')) {
				// An empty or non-numeric entry makes int.Parse throw.
				m_positions.Add (int.Parse (si));
			}
			if (data.isAttr ("bet")) {
				 m_bet	= data.attrInt ("bet");
			} else {
				m_bet	= 0;
			}
		}

		public List<int>			positions	()	{ return m_positions; }

		public int					id	()	{ return m_id; }
		public bool					isBet	()	{ return (m_bet > 0); }
		public int					bet	()	{ return m_bet; }
	}
}
