using System.Collections.Generic;
using SELSALIO.Common;

namespace SELSALIO.Game.Roulette
{
	/// <summary>
	/// The table's layout as the server describes it: chips ("coin" nodes) and betting spots
	/// ("position" nodes) by id, plus the wheel's colours. 37 is a second code for zero.
	/// </summary>
	public class VELDETORouletteDescription : VELDETOObject
	{
		protected static readonly int[] s_red = { 1, 3, 5, 7, 9, 12, 14, 16, 18, 19, 21, 23, 25, 27, 30, 32, 34, 36 };

		protected Dictionary<int, VELDETORouletteCoin> m_coins = new Dictionary<int, VELDETORouletteCoin>();
		protected Dictionary<int, VELDETORoulettePosition> m_positions = new Dictionary<int, VELDETORoulettePosition>();

		public VELDETORouletteDescription()
		{
		}

		public VELDETORouletteDescription(LGData data)
		{
			for (int i = 0; i < data.nodeCount(); i++)
			{
				LGData n = data.node(i);
				if (n.isName("coin"))
				{
					VELDETORouletteCoin c = new VELDETORouletteCoin(n);
					m_coins[c.m_id] = c;
				}
				else if (n.isName("position"))
				{
					VELDETORoulettePosition p = new VELDETORoulettePosition(n);
					m_positions[p.m_id] = p;
				}
			}
		}

		public VELDETORouletteCoin coin(int id)
		{
			VELDETORouletteCoin c;
			return m_coins.TryGetValue(id, out c) ? c : null;
		}

		public VELDETORoulettePosition position(int id)
		{
			VELDETORoulettePosition p;
			return m_positions.TryGetValue(id, out p) ? p : null;
		}

		/// <summary>
		/// The straight-up spot of a number, 0 when the layout has none.
		/// </summary>
		public int positionIdForNumber(int number)
		{
			int n = (number == 37) ? 0 : number;
			foreach (VELDETORoulettePosition p in m_positions.Values)
			{
				if (p.m_cells.Count == 1 && (p.m_cells[0] == 37 ? 0 : p.m_cells[0]) == n)
					return p.m_id;
			}
			return 0;
		}

		public bool isNumberRed(int number)
		{
			return System.Array.IndexOf(s_red, number) >= 0;
		}

		// Zero is neither even nor odd for the even/odd bets.
		public bool isNumberEven(int number)
		{
			return number > 0 && number < 37 && number % 2 == 0;
		}
	}
}
