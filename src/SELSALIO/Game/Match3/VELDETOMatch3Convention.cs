/*
 * Convention for Match3 with one fixed choice for each setting: one place, a bet of 100 from one
 * chip priced at 100, normal speed, and zero turn and game time. Saving adds fixed side, insurance
 * and team attributes, and no fields are offered for display.
 */
using System.Collections.Generic;
using SELSALIO.Common;
using SELSALIO.Game.Common.Convention;

namespace SELSALIO.Game.Match3
{
	public class VELDETOMatch3Convention : VELDETOGameConvention
	{
		public VELDETOMatch3Convention(string name) : base(name)
		{
			// Each list is cleared and given a single value, and the current setting is read back
			// from it, so list and setting agree after construction.
			m_placesList.Clear();
			m_placesList.Add(1);
			m_placeCount = m_placesList[0];
			
			m_chipCount = 1;
			m_chipPrice = 100;
			
			m_betsList.Clear();
			m_betsList.Add(m_chipPrice * m_chipCount);
			m_bet = m_betsList[0];
			
			m_timesList = new List<string>();
			m_timesList.Add(localizable("game.game_speed_normal", "Normal"));
			
			m_timeTurnList.Clear();
			m_timeTurnList.Add(0);
			m_timeTurn = m_timeTurnList[0];
			
			m_timeGameList.Clear();
			m_timeGameList.Add(0);
			m_timeGame = m_timeGameList[0];
		}
		
		#region Load Save
		
		public override bool loadConvention(LGData d)
		{
			if (!base.loadConvention(d))
				return false;
				
			return true;
		}
		
		public override LGData saveConvention(bool filter = false)
		{
			// Returns null when the base returns null; otherwise it adds fixed attributes for side
			// swapping, no insurance, a team size of one and an empty teams list.
			LGData d = base.saveConvention(false);
			if (d == null)
				return null;
				
			d.attrAddInt("swapsides", 1);
			d.attrAddInt("insurance", 0);
			d.attrAddInt("team_size", 1);
			d.attrAddStr("teams", "");
				
			return d;
		}

		public override void useDefault()
		{
			base.useDefault();
		}
		
		#endregion

		#region Creator

		/// <summary>
		/// Returns an empty dictionary, so no convention fields are listed.
		/// </summary>
		public override Dictionary<string, string> displayableFields()
		{
			Dictionary<string, string> values = new Dictionary<string, string>();
			return values;
		}
		
		#endregion
	}
}
