/*
 * Reads a position group from a data node: an ordered comma-separated list of position ids and an
 * optional bet that defaults to 0 when the attribute is absent.
 */
using System.Collections.Generic;
using SELSALIO.Common;

namespace SELSALIO.Solreria.Slots
{
	public class VELDETOSlotGroup
	{
		private LGData m_data;

		private int m_id;
		private List<int> m_positions;

		private int m_bet; //Ставка группы

		public VELDETOSlotGroup(LGData data)
		{
			m_data = data;

			m_id = m_data.attrInt("id");

			//Формируем список линий в группе
			m_positions = new List<int>();
			string[] poss = m_data.attrStr("positions").Split(',');
			for(int i = 0; i < poss.Length; i++)
			{
				m_positions.Add(int.Parse(poss[i]));
			}

			if(data.isAttr("bet"))
			{
				m_bet = data.attrInt("bet");
			}
			else
			{
				m_bet = 0;
			}
		}

		public List<int> positions()
		{
			return m_positions;
		}

		public int id()
		{
			return m_id;
		}

		/// <summary>
		/// Only a positive bet counts as set, so a missing attribute gives false.
		/// </summary>
		public bool isBet()
		{
			return m_bet > 0;
		}

		public int bet()
		{
			return m_bet;
		}
	}
}
