/*
 * Adds up the award elements a recipient holds for one game into a single ranking entry. awardAdd
 * appends an element, sums its count, and keeps the largest weight and the latest own-from date.
 * awardsAdded then sorts the elements. Compare ranks whole stats by the same keys: weight, then
 * count, then last own-from. lgAward returns the user's existing stat for the game, or a new one
 * that it does not attach to the user.
 */
using System;
using SELSALIO.Common.Events;
using SELSALIO.Common;
using SELSALIO.Models;
using SELSALIO.Modules.Storage;
using System.Collections.Generic;

namespace SELSALIO.Models {

	public class VELDETOUserAwardStat : VELDETOObject {

		protected LGStorage m_storage;
		public List<VELDETOUserAwardStatElement> m_awards;

		public VELDETOUser m_userTo;

		public int m_gameId;
		public int m_count;

		public double m_weight;

		protected DateTime _m_lastOwnFrom;
		public string m_lastOwnFrom {
			get {
				return _m_lastOwnFrom.ToString ("yyyy-MM-dd");
			}
			// A string not in yyyy-MM-dd is ignored, and the previous date stays.
			set {
				var fmt = "yyyy-MM-dd";
				try {
					_m_lastOwnFrom = DateTime.ParseExact (value, fmt, System.Globalization.CultureInfo.InvariantCulture);
				} catch (FormatException) {
				}
			}
		}

		public static VELDETOUserAwardStat lgAward(VELDETOUser userTo, int gameId) {

			VELDETOUserAwardStat stat = userTo.userAwardFind (gameId);
			if (stat != null) {
				return stat;
			}

			stat = new VELDETOUserAwardStat (userTo, gameId);

			return stat;

		}

		protected VELDETOUserAwardStat() {
			m_weight = 0;
			m_count = 0;
			// MinValue means no date yet, so the first element with a set date replaces it.
			_m_lastOwnFrom = DateTime.MinValue;
			m_awards = new List<VELDETOUserAwardStatElement> ();
			m_storage = LGApplication.app ().storage ();
		}

		protected VELDETOUserAwardStat(VELDETOUser userTo, int gameId) {
			m_id = gameId;
			m_userTo = userTo;
			m_gameId = gameId;
			m_weight = 0;
			m_count = 0;
			_m_lastOwnFrom = DateTime.MinValue;
			m_awards = new List<VELDETOUserAwardStatElement> ();
			m_storage = LGApplication.app ().storage ();
		}

		protected static VELDETOUserAwardStat award() {
			return new VELDETOUserAwardStat ();
		}
		
		public void clear() {
			m_awards.Clear ();
			m_count = 0;
			m_weight = 0;
			_m_lastOwnFrom = DateTime.MinValue;
		}

		/// <summary>
		/// Counts add up, while weight and last date keep the maximum; for example, elements with
		/// weights 2 and 5 and counts 3 and 1 give weight 5 and count 4.
		/// </summary>
		public void awardAdd(VELDETOUserAwardStatElement a) {
			m_awards.Add (a);
			m_count += a.m_count;
			if (a.m_award.m_weight > m_weight) {
				m_weight = a.m_award.m_weight;
			}

			var fmt = "yyyy-MM-dd";
			// The element's m_lastOwnFrom getter always formats as yyyy-MM-dd, so this parse reads
			// back the element's stored date.
			DateTime lastOwnFrom = DateTime.ParseExact (a.m_lastOwnFrom, fmt, System.Globalization.CultureInfo.InvariantCulture);
			if (lastOwnFrom > this._m_lastOwnFrom) {
				this._m_lastOwnFrom = lastOwnFrom;
			}
		}

		/// <summary>
		/// Call after all awardAdd calls, to order the elements with
		/// VELDETOUserAwardStatElement.Compare.
		/// </summary>
		public void awardsAdded() {
			this.m_awards.Sort (delegate(VELDETOUserAwardStatElement x, VELDETOUserAwardStatElement y) {
				return VELDETOUserAwardStatElement.Compare (x, y);
			});
		}

		/// <summary>
		/// Gives a descending order: larger weight first, then larger count, then later last
		/// own-from. A negative result puts a before b, and only full ties return 0.
		/// </summary>
		public static int Compare(VELDETOUserAwardStat a, VELDETOUserAwardStat b) {
			if (a.m_weight < b.m_weight) {
				return 1;
			} else if (a.m_weight > b.m_weight) {
				return -1;
			} else {
				if (a.m_count < b.m_count) {
					return 1;
				} else if (a.m_count > b.m_count) {
					return -1;
				} else {
					if (a._m_lastOwnFrom < b._m_lastOwnFrom) {
						return 1;
					} else if (a._m_lastOwnFrom > b._m_lastOwnFrom) {
						return -1;
					} else {
						return 0;
					}
				}
			}
		}

	}
}
