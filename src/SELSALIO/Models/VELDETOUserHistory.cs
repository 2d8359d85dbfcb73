/*
 * Holds the list of games for one user id and game id. lgHistory() gives ids 0 and 0, and each
 * history starts with an empty, non-null game list.
 */
using System.Collections.Generic;
using SELSALIO.Common;

namespace SELSALIO.Models {
	public class VELDETOUserHistory : VELDETOObject {

		public int m_userId;
		public int m_gameId;
		public List<VELDETOUserGame> m_games;

		public static VELDETOUserHistory lgHistory() {
			return new VELDETOUserHistory (0, 0);
		}

		public static VELDETOUserHistory lgHistory(int userId, int gameId) {
			return new VELDETOUserHistory (userId, gameId);
		}

		protected VELDETOUserHistory(int userId, int gameId) {
			m_games = new List<VELDETOUserGame> ();
			m_userId = userId;
			m_gameId = gameId;
		}

	}
}
