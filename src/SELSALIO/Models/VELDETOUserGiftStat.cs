/*
 * Adds up the gifts one recipient got from one sender into a single ranking entry; the stat's id
 * is the sender's id. giftAdd appends an element, sums its count, and keeps the largest gift
 * weight and the latest own-from date. giftsAdded then sorts the elements. Compare ranks whole
 * stats by weight, then count, then last own-from, in descending order. lgGift returns the
 * recipient's existing stat for that sender, or a new one that it does not attach to the user.
 */
using System;
using SELSALIO.Common.Events;
using SELSALIO.Common;
using SELSALIO.Models;
using SELSALIO.Modules.Storage;
using System.Collections.Generic;

namespace SELSALIO.Models {

	public class VELDETOUserGiftStat : VELDETOObject {

		protected LGStorage m_storage;
		public List<VELDETOUserGiftStatElement> m_gifts;

		public VELDETOUser m_userTo;
		public VELDETOUser m_userFrom;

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

		public static VELDETOUserGiftStat lgGift(VELDETOUser userTo, int userFrom) {

			VELDETOUserGiftStat gift = userTo.userGiftFind (userFrom);
			if (gift != null) {
				return gift;
			}

			gift = new VELDETOUserGiftStat (userTo, userFrom);

			return gift;

		}

		protected VELDETOUserGiftStat() {
			m_weight = 0;
			m_count = 0;
			_m_lastOwnFrom = DateTime.MinValue;
			m_gifts = new List<VELDETOUserGiftStatElement> ();
			m_storage = LGApplication.app ().storage ();
		}

		protected VELDETOUserGiftStat(VELDETOUser userTo, int userFrom) {
			// Storage is assigned first because the sender is looked up in it below.
			m_storage = LGApplication.app ().storage ();
			m_id = userFrom;
			m_userTo = userTo;
			m_userFrom = m_storage.user (userFrom);
			m_weight = 0;
			m_count = 0;
			// MinValue means no date yet, so the first element with a set date replaces it.
			_m_lastOwnFrom = DateTime.MinValue;
			m_gifts = new List<VELDETOUserGiftStatElement> ();
		}

		protected static VELDETOUserGiftStat gift() {
			return new VELDETOUserGiftStat ();
		}
		
		public void clear() {
			m_gifts.Clear ();
			m_count = 0;
			m_weight = 0;
			_m_lastOwnFrom = DateTime.MinValue;
		}

		/// <summary>
		/// For example, elements with weights 1 and 4 and counts 2 and 2 give weight 4 and count 4.
		/// </summary>
		public void giftAdd(VELDETOUserGiftStatElement g) {
			m_gifts.Add (g);
			m_count += g.m_count;
			if (g.m_gift.m_weight > m_weight) {
				m_weight = g.m_gift.m_weight;
			}

			var fmt = "yyyy-MM-dd";
			// The element's getter always formats as yyyy-MM-dd, so this parse reads back its
			// stored date.
			DateTime lastOwnFrom = DateTime.ParseExact (g.m_lastOwnFrom, fmt, System.Globalization.CultureInfo.InvariantCulture);
			if (lastOwnFrom > this._m_lastOwnFrom) {
				this._m_lastOwnFrom = lastOwnFrom;
			}
		}

		/// <summary>
		/// Call after all giftAdd calls, to order the elements with
		/// VELDETOUserGiftStatElement.Compare.
		/// </summary>
		public void giftsAdded() {
			this.m_gifts.Sort (delegate(VELDETOUserGiftStatElement x, VELDETOUserGiftStatElement y) {
				return VELDETOUserGiftStatElement.Compare (x, y);
			});
		}

		/// <summary>
		/// Larger weight first, then larger count, then later last own-from; a negative result puts
		/// a before b.
		/// </summary>
		public static int Compare(VELDETOUserGiftStat a, VELDETOUserGiftStat b) {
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
