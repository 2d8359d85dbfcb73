/*
 * Adds up one user's game results against one other user, with one element per game. lgGame
 * returns the user's existing stat for that opponent, or a new one that it does not attach to the
 * user. gameAdd stores each element by game id and updates the totals: scores, counts and balance
 * are summed, powers keep the maximum, and the last-game date keeps the latest. Compare ranks two
 * stats on either the total score or one game's score, then on game count and last game. clear
 * resets the stat to its constructed state, so it can be refilled.
 */
using System;
using System.Collections.Generic;
using SELSALIO.Common;
using SELSALIO.Modules.Storage;

namespace SELSALIO.Models {
	
	public class VELDETOUserGameStat : VELDETOObject {

		protected LGStorage m_storage;

		/// <summary>
		/// Keyed by game id. A second element with the same game id makes gameAdd throw, because
		/// Dictionary.Add rejects duplicate keys.
		/// </summary>
		public Dictionary<int, VELDETOUserGameStatElement> m_games;
		public VELDETOUser m_user;
        public VELDETOUser m_userWith;

        public int m_gameCount;
		public double m_score;
		public double m_scoreUser;
		public int m_power;
		public int m_powerUser;
		public long m_balance;

		protected DateTime _m_lastGame;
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

        public static VELDETOUserGameStat lgGame(VELDETOUser user, int userWith)
        {
            VELDETOUserGameStat userGameStat = user.userGameFind(userWith);
            if (userGameStat != null)
            {
                return userGameStat;
            }

            userGameStat = new VELDETOUserGameStat(user, userWith);

            return userGameStat;
        }

        protected VELDETOUserGameStat() {
			m_gameCount = 0;
			m_score = 0;
			m_scoreUser = 0;
			m_power = 0;
			m_powerUser = 0;
			m_balance = 0;
			_m_lastGame = DateTime.MinValue;
			m_games = new Dictionary<int, VELDETOUserGameStatElement> ();
			m_storage = LGApplication.app ().storage ();
		}

		protected VELDETOUserGameStat(VELDETOUser user, int userWith) {
            // Storage is assigned first because m_userWith is looked up in it below.
            m_storage = LGApplication.app().storage();
            m_id = userWith;
            m_user = user;
            m_userWith = m_storage.user(userWith);
			m_gameCount = 0;
			m_score = 0;
			m_scoreUser = 0;
			m_power = 0;
			m_powerUser = 0;
			m_balance = 0;
			_m_lastGame = DateTime.MinValue;
			m_games = new Dictionary<int, VELDETOUserGameStatElement> ();
		}

		protected static VELDETOUserGameStat game() {
			return new VELDETOUserGameStat ();
		}
		
		public void clear() {
			m_games.Clear ();
			m_gameCount = 0;
			m_score = 0;
			m_scoreUser = 0;
			m_power = 0;
			m_powerUser = 0;
			m_balance = 0;
			_m_lastGame = DateTime.MinValue;
		}
		
		/// <summary>
		/// For example, adding games with scores 1.5 and 2, powers 3 and 7, and counts 4 and 1
		/// gives score 3.5, power 7 and count 5.
		/// </summary>
		public void gameAdd(VELDETOUserGameStatElement g) {
			m_games.Add (g.m_gameId, g);
			m_score += g.m_score;
			m_scoreUser += g.m_scoreUser;
			if (g.m_power > m_power) {
				m_power = g.m_power;
			}
			if (g.m_powerUser > m_powerUser) {
				m_powerUser = g.m_powerUser;
			}
			m_gameCount += g.m_gameCount;
			m_balance += g.m_balance;

			var fmt = "yyyy-MM-dd";
			// The element's getter always formats as yyyy-MM-dd, so this parse reads back its
			// stored date; an element never given a date adds MinValue, which never raises the
			// maximum.
			DateTime lastGame = DateTime.ParseExact (g.m_lastGame, fmt, System.Globalization.CultureInfo.InvariantCulture);
			if (lastGame > this._m_lastGame) {
				this._m_lastGame = lastGame;
			}
		}

		/// <summary>
		/// game 0 ranks on total score. Any other value ranks on that game's score, and a stat
		/// without that game counts as 0; for example with game 7, if a lacks it and b scores 2.5,
		/// the result is 1 and b comes first.
		/// </summary>
		public static int Compare(VELDETOUserGameStat a, VELDETOUserGameStat b, int game) {

			double score_a = game == 0 ? a.m_score : (a.m_games.ContainsKey (game) ? a.m_games[game].m_score : 0);
			double score_b = game == 0 ? b.m_score : (b.m_games.ContainsKey (game) ? b.m_games[game].m_score : 0);

			if (score_a < score_b) {
				return 1;
			} else if (score_a > score_b) {
				return -1;
			} else {
				// Ties on score fall back to the total game count, even when a single game was
				// chosen.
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
