/*
 * Holds the data of one played game as public fields. The constructor sets nothing, so m_users and
 * m_winners stay null until a caller assigns them.
 */
using System.Collections.Generic;
using SELSALIO.Common;

namespace SELSALIO.Models {
	public class VELDETOUserGame : VELDETOObject {

		public VELDETOUserHistory m_history;
		public string m_logId;
		public int m_gameId;
		public string m_date;
		public string m_time;
		public int m_bet;
		public int m_win;
		public int m_result;
		public double m_rate_before;
		public double m_rate_after;
		public List<VELDETOUser> m_users;
		public List<VELDETOUser> m_winners;

		public VELDETOUserGame () {
		
		}

	}
}
