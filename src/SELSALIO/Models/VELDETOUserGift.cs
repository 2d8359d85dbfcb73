/*
 * Models one gift a user holds, kept in application storage by id. lgGift and gift(int) look the
 * id up in storage and create and register a new gift only when it is missing. giftFromData fills
 * the gift's users, dates, price, info and gift type from an LGData record. Setting either user
 * stamps m_lastUpdate, and skipQuery uses that stamp to judge whether the cached info is fresh and
 * complete. queryInfo asks storage to load the info again, and queryDelete sends a drop request
 * whose reply removes the id from storage.
 */
using System;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Modules.Storage;

namespace SELSALIO.Models {
	/// <summary>
	/// A player's copy of a gift. It mirrors VELDETOUserAward, with the gift endpoints in place of the
	/// award ones.
	/// </summary>
	public class VELDETOUserGift : VELDETOObject {

		protected LGStorage m_storage;
		/// <summary>
		/// Stamped by the m_userTo and m_userFrom setters; skipQuery compares it with LGCommon.now.
		/// </summary>
		private long m_lastUpdate;

		public VELDETOGift m_gift;

		protected VELDETOUser _m_userTo;
		public VELDETOUser m_userTo {
			get {
				return _m_userTo;
			}
			set {
				_m_userTo = value;
				m_lastUpdate = LGCommon.now();
			}
		}
		protected VELDETOUser _m_userFrom;
		public VELDETOUser m_userFrom {
			get {
				return _m_userFrom;
			}
			set {
				_m_userFrom = value;
				m_lastUpdate = LGCommon.now();
			}
		}

		/// <summary>
		/// True only when own-from is before now and own-till is after now; a parse failure in
		/// either setter sets it false.
		/// </summary>
		protected bool m_avalable;
		protected int m_actionId;

		protected DateTime _m_ownFrom;
		public string m_ownFrom {
			get {
				return _m_ownFrom.ToString ("yyyy-MM-dd");
			}
			// Each date setter tests against the other date's current value, so the flag reflects
			// both dates only once both are set. An unparsable string leaves the stored date
			// unchanged.
			set {
				var fmt = "yyyy-MM-dd";
				try {
					_m_ownFrom = DateTime.ParseExact (value, fmt, System.Globalization.CultureInfo.InvariantCulture);
					int cmp = _m_ownFrom.CompareTo(DateTime.Now);
					int cmp_ = _m_ownTill.CompareTo(DateTime.Now);
					m_avalable = cmp < 0 && cmp_ > 0;
				} catch (FormatException) {
					m_avalable = false;
				}
			}
		}

		protected DateTime _m_ownTill;
		public string m_ownTill {
			get {
				return _m_ownTill.ToString ("yyyy-MM-dd");
			}
			set {
				var fmt = "yyyy-MM-dd";
				try {
					_m_ownTill = DateTime.ParseExact (value, fmt, System.Globalization.CultureInfo.InvariantCulture);
					int cmp = _m_ownTill.CompareTo(DateTime.Now);
					int cmp_ = _m_ownFrom.CompareTo(DateTime.Now);
					m_avalable = cmp_ < 0 && cmp > 0;
				} catch (FormatException) {
					m_avalable = false;
				}
			}
		}

		protected int m_price;

		public string m_info;

		/// <summary>
		/// Unlike VELDETOUserAward.lgAward, the new gift is added only to storage, not to the user.
		/// </summary>
		public static VELDETOUserGift lgGift(int id, VELDETOUser user) {

			VELDETOUserGift gift = LGApplication.app ().storage ().userGiftFind (id);
			if (gift != null) {
				return gift;
			}

			gift = new VELDETOUserGift (id, user);
			user.storage ().userGiftAdd (gift);

			return gift;

		}

		/// <summary>
		/// m_userTo is set through its property, so a new gift starts with a fresh m_lastUpdate.
		/// </summary>
		protected VELDETOUserGift(int id, VELDETOUser user) : base(id) {
			m_id = id;
			m_userTo = user;
			m_storage = LGApplication.app ().storage ();
		}

		protected VELDETOUserGift() {
			m_storage = LGApplication.app ().storage ();
		}

		public static VELDETOUserGift gift() {
			// The object initializer assigns the same storage that the constructor already set.
			return new VELDETOUserGift () {
				m_storage = LGApplication.app ().storage ()
			};
		}

		/// <summary>
		/// Used by giftFromData. On a miss the new gift has no users yet and is registered in
		/// storage before its fields are filled.
		/// </summary>
		public static VELDETOUserGift gift(int gid) {

			VELDETOUserGift gift = LGApplication.app ().storage ().userGiftFind (gid);
			if (gift != null) {
				return gift;
			} else {
				gift = VELDETOUserGift.gift ();
				gift.m_id = gid;
				gift.m_storage.userGiftAdd (gift);
			}
			return gift;

		}

		public static VELDETOUserGift giftFromData (LGData gift) {

			VELDETOUserGift rv = VELDETOUserGift.gift (gift.attrInt ("id"));

			// The user, action and gift ids are each read from the long attribute name when it is
			// present, otherwise from the short one; for example gift_id falls back to gift.
			rv.m_userTo = rv.m_storage.user (gift.isAttr ("user_id_to") ? gift.attrInt ("user_id_to") : gift.attrInt ("user_to"));
			rv.m_userFrom = rv.m_storage.user (gift.isAttr ("user_id_from") ? gift.attrInt ("user_id_from") : gift.attrInt ("user_from"));
			rv.m_actionId = gift.isAttr ("action_id") ? gift.attrInt ("action_id") : gift.attrInt ("action");
			// Only the text before the first space is parsed. Own-till is set last, so its setter
			// decides availability with both dates known.
			rv.m_ownFrom = gift.attrStr ("own_from").Split (' ') [0];
			rv.m_ownTill = gift.attrStr ("own_till").Split (' ') [0];
			rv.m_price = gift.attrInt ("price");
			rv.m_info = LGCommon.urlDecode (gift.attrStr ("info"));

			VELDETOGift g = VELDETOGift.lgGift (gift.isAttr ("gift_id") ? gift.attrInt ("gift_id") : gift.attrInt ("gift"));
			rv.m_gift = g;

			return rv;

		}

		/*
		 * event system
		 */

		public string eventInfoName() {
			// For example, id 42 gives /user/info/gift_info/42.
			return "/user/info/gift_info/" + ((long) this.m_id).ToString ();
		}

		public bool skipQuery() {
			// The info counts as fresh when at most 300000 LGCommon.now units have passed since a
			// user was last set and both users and the gift are present.
			long interval = (long) 5 * 60 * 1000;
			long now = LGCommon.now ();
			return this.m_lastUpdate + interval >= now && this.m_userTo != null && this.m_userFrom != null && this.m_gift != null;
		}
		
		public void queryInfo() {
			// Storage is fetched again if the field is null, before this id's info is requested
			// from it.
			if (m_storage == null) {
				m_storage = LGApplication.app ().storage ();
			}
			m_storage.userGiftInfo (m_id);
		}
		
		/*
		 * end of event system
		 */

		public void queryDelete() {
			LGData query = new LGData ("data");
			query.nodeAdd ("gift");
			query.attrAddInt ("gift.id", m_id);
			// Needs m_userTo to be set; the request carries the gift id and the recipient's id
			// under the gift node.
			query.attrAddInt ("gift.user", m_userTo.m_id);
			// onDelete runs when the reply arrives and drops this id from storage.
			LGApplication.app ().session ().sendProxy ("/user/gift/drop", query, this, this.onDelete, true);
		}

		private void onDelete(LGEvent rq) {
			m_storage.userGiftDel (m_id);
		}

		private bool isInfoSet() {
			return this.skipQuery ();
		}
		
		private bool isInfoValid() {
			return this.skipQuery ();
		}
	}
}
