/*
 * Holds one user's results in one game: score, the other side's score, powers, balance, game count
 * and last game date. gameAdd in VELDETOUserGameStat sums or maximises these fields into the
 * parent. Compare ranks elements by score, then game count, then last game, each in descending
 * order. The last-game date can only be set through the m_lastGame string property.
 */
using System;
using SELSALIO.Common;

namespace SELSALIO.Models {

	/// <summary>
	/// Stats for one game inside an VELDETOUserGameStat. Its m_gameId is the dictionary key.
	/// </summary>
	public class VELDETOUserGameStatElement : VELDETOObject {
		
		public VELDETOUser m_user;
		public int m_gameId;
		public int m_gameCount;
		public double m_score;
		public double m_scoreUser;
		public int m_power;
		public int m_powerUser;
		public long m_balance;

		protected DateTime _m_lastGame;

		/// <summary>
		/// Gives an element with no user and game id 0.
		/// </summary>
		public static VELDETOUserGameStatElement lgGameStat() {
			return new VELDETOUserGameStatElement(null, 0);
		}

		public static VELDETOUserGameStatElement lgGameStat(VELDETOUser user, int gameId) {
			return new VELDETOUserGameStatElement (user, gameId);
		}

		public string m_lastGame {
			get {
				return _m_lastGame.ToString ("yyyy-MM-dd");
			}
			// A string not in yyyy-MM-dd is ignored, and the previous date stays.
			set {
				var fmt = "yyyy-MM-dd";
				try {
					_m_lastGame = DateTime.ParseExact (value, fmt, System.Globalization.CultureInfo.InvariantCulture);
				} catch (FormatException) {
				}
			}
		}

		/// <summary>
		/// m_power and _m_lastGame keep their defaults, 0 and DateTime.MinValue.
		/// </summary>
		protected VELDETOUserGameStatElement(VELDETOUser user, int gameId) {
			m_user = user;
			m_gameId = gameId;
			m_gameCount = 0;
			m_score = 0;
			m_scoreUser = 0;
			m_powerUser = 0;
			m_balance = 0;
		}

		/// <summary>
		/// Higher score sorts first, then more games, then the later last game; equal on all three
		/// returns 0.
		/// </summary>
		public static int Compare(VELDETOUserGameStatElement a, VELDETOUserGameStatElement b) {
			if (a.m_score < b.m_score) {
				return 1;
			} else if (a.m_score > b.m_score) {
				return -1;
			} else {
				if (a.m_gameCount < b.m_gameCount) {
					return 1;
				} else if (a.m_gameCount > b.m_gameCount) {
					return -1;
				} else {
					if (a._m_lastGame < b._m_lastGame) {
						return 1;
					} else if (a._m_lastGame > b._m_lastGame) {
						return -1;
					} else {
						return 0;
					}
				}
			}
		}

	}
}
