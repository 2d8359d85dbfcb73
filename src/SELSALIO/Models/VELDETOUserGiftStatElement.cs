/*
 * Holds one gift type's tally inside a recipient's per-sender gift stat: the gift, the sender,
 * count and last own-from date. lgGift always builds a fresh element bound to the shared gift for
 * the id. giftFromData then fills it in place, looking the sender up in storage and writing the
 * weight into the shared gift. Compare orders elements by that weight, then count, then last date,
 * all descending.
 */
using System;
using SELSALIO.Common.Events;
using SELSALIO.Common;
using SELSALIO.Models;
using SELSALIO.Modules.Storage;

namespace SELSALIO.Models {

	public class VELDETOUserGiftStatElement : VELDETOObject {

		protected LGStorage m_storage;

		public VELDETOGift m_gift;

		protected VELDETOUser m_userTo;
		protected VELDETOUser m_userFrom;
		public int m_count;

		/// <summary>
		/// Reads m_userFrom, which only giftFromData sets, so this throws if called before that.
		/// </summary>
		public int from() {
			return m_userFrom.m_id;
		}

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

		/// <summary>
		/// Always builds a new element; nothing is looked up in or registered with storage.
		/// </summary>
		public static VELDETOUserGiftStatElement lgGift(int id, VELDETOUser user) {

			return new VELDETOUserGiftStatElement(id, user);

		}

		/// <summary>
		/// This constructor leaves m_gift null, while giftFromData and Compare both read it.
		/// </summary>
		protected VELDETOUserGiftStatElement() {
			m_storage = LGApplication.app ().storage ();
		}

		protected VELDETOUserGiftStatElement(int id, VELDETOUser user) : base(id) {
			m_id = id;
			m_userTo = user;
			// This is the shared VELDETOGift for the id, so a weight written here changes it
			// everywhere.
			m_gift = VELDETOGift.lgGift (m_id);
			m_storage = LGApplication.app ().storage ();
		}

		protected static VELDETOUserGiftStatElement gift() {
			return new VELDETOUserGiftStatElement ();
		}
		
		/// <summary>
		/// Fills this element in place and returns it for chaining. The last date keeps only the
		/// text before the first space.
		/// </summary>
		public VELDETOUserGiftStatElement giftFromData (LGData gift) {

			this.m_userFrom = this.m_storage.user(gift.attrInt ("user_id"));
			this.m_gift.m_weight = gift.attrDouble ("weight");
			this.m_count = gift.attrInt ("count");
			this.m_lastOwnFrom = gift.attrStr ("last").Split (' ') [0];

			return this;
			
		}

		/// <summary>
		/// Higher shared gift weight sorts first, then higher count, then the later last own-from;
		/// full ties return 0.
		/// </summary>
		public static int Compare(VELDETOUserGiftStatElement a, VELDETOUserGiftStatElement b) {
			if (a.m_gift.m_weight < b.m_gift.m_weight) {
				return 1;
			} else if (a.m_gift.m_weight > b.m_gift.m_weight) {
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
