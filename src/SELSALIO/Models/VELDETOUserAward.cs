/*
 * Models one award that one user holds, kept in application storage by id. The static factories
 * (lgAward, award(int), awardFromData) first look the id up in storage and create and register a
 * new award only when it is not there, so callers get the stored instance. awardFromData fills the
 * award's users, dates, price, info and award type from an LGData record. Setting either user
 * stamps m_lastUpdate, and skipQuery uses that stamp to decide whether the cached info is fresh
 * and complete. queryInfo asks storage to load the info again, and queryDelete sends a drop
 * request whose reply removes the id from storage.
 */
using System;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Modules.Storage;

namespace SELSALIO.Models {
	public class VELDETOUserAward : VELDETOObject {

		private LGStorage m_storage;
		/// <summary>
		/// Stamped by the m_userTo and m_userFrom setters; skipQuery compares it with LGCommon.now.
		/// </summary>
		private long m_lastUpdate;

		/// <summary>
		/// Set by awardFromData through VELDETOAward.lgAward; skipQuery treats the info as
		/// incomplete while this is null.
		/// </summary>
		public VELDETOAward m_award;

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
		/// True only when own-from is before now and own-till is after now; both date setters
		/// recompute it, and a parse failure sets it false.
		/// </summary>
		protected bool m_avalable;
		protected int m_actionId;

		protected DateTime _m_ownFrom;
		public string m_ownFrom {
			get {
				return _m_ownFrom.ToString ("yyyy-MM-dd");
			}
			// Each date setter tests against the other date's current value, so the flag reflects
			// both dates only once both are set. A string not in yyyy-MM-dd leaves the stored date
			// unchanged, because ParseExact throws before the assignment.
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
		/// On a hit the stored award is returned and the user argument is ignored. On a miss the
		/// new award is added to the user with 0 and false, and then registered in storage.
		/// </summary>
		public static VELDETOUserAward lgAward(int id, VELDETOUser user) {

			VELDETOUserAward award = LGApplication.app ().storage ().userAwardFind (id);
			if (award != null) {
				return award;
			}

			award = new VELDETOUserAward (id, user);
			user.awardAdd (award, 0, false);
			user.storage ().userAwardAdd (award);


			return award;

		}

		/// <summary>
		/// Same as the two-argument form, except the list flag is passed on to awardAdd.
		/// </summary>
		public static VELDETOUserAward lgAward(int id, VELDETOUser user, bool list)
		{
			VELDETOUserAward award = LGApplication.app().storage().userAwardFind(id);
			if (award != null)
			{
				return award;
			}

			award = new VELDETOUserAward(id, user);
			user.awardAdd(award, 0, list);
			user.storage().userAwardAdd(award);

			return award;
		}

		protected VELDETOUserAward() {
			m_storage = LGApplication.app ().storage ();
		}

		/// <summary>
		/// m_userTo is set through its property, so a new award starts with a fresh m_lastUpdate.
		/// </summary>
		protected VELDETOUserAward(int id, VELDETOUser user) : base(id) {
			m_id = id;
			m_userTo = user;
			m_storage = LGApplication.app ().storage ();
		}

		protected static VELDETOUserAward award() {
			return new VELDETOUserAward ();
		}

		/// <summary>
		/// Used by awardFromData. On a miss the new award has no users yet and is registered in
		/// storage before its fields are filled.
		/// </summary>
		protected static VELDETOUserAward award(int aid) {

			VELDETOUserAward award = LGApplication.app ().storage ().userAwardFind (aid);
			if (award != null) {
				return award;
			} else {
				award = VELDETOUserAward.award ();
				award.m_id = aid;
				award.m_storage.userAwardAdd (award);
			}
			return award;

		}

		public static VELDETOUserAward awardFromData (LGData award) {

			VELDETOUserAward rv = VELDETOUserAward.award (award.attrInt ("id"));

			// The user, action and award ids are each read from the long attribute name when it is
			// present, otherwise from the short one; for example user_id_to falls back to user_to.
			rv.m_userTo = rv.m_storage.user (award.isAttr ("user_id_to") ? award.attrInt ("user_id_to") : award.attrInt ("user_to"));
			rv.m_userFrom = rv.m_storage.user (award.isAttr ("user_id_from") ? award.attrInt ("user_id_from") : award.attrInt ("user_from"));
			rv.m_actionId = award.isAttr ("action_id") ? award.attrInt ("action_id") : award.attrInt ("action");
			// Only the text before the first space is kept, so a trailing time part is dropped
			// before parsing. Own-till is set after own-from, so its setter decides availability
			// with both dates known.
			rv.m_ownFrom = award.attrStr ("own_from").Split (' ') [0];
			rv.m_ownTill = award.attrStr ("own_till").Split (' ') [0];
			rv.m_price = award.attrInt ("price");
			rv.m_info = LGCommon.urlDecode (award.attrStr ("info"));

			VELDETOAward a = VELDETOAward.lgAward (award.isAttr ("award_id") ? award.attrInt ("award_id") : award.attrInt ("award"));
			rv.m_award = a;

			return rv;

		}

		/*
		 * event system
		 */

		public string eventInfoName() {
			// The event name is the fixed path plus the id; for example id 42 gives
			// /user/info/award_info/42.
			return "/user/info/award_info/" + ((long) this.m_id).ToString ();
		}

		public bool skipQuery() {
			// The info counts as fresh when at most 300000 LGCommon.now units have passed since a
			// user was last set and both users and the award are present. An award with no
			// m_userFrom is therefore never skipped.
			long interval = (long) 5 * 60 * 1000;
			long now = LGCommon.now ();
			return this.m_lastUpdate + interval >= now && this.m_userTo != null && this.m_userFrom != null && this.m_award != null;
		}

		public void queryInfo() {
			// Storage is fetched again if the field is null, before this id's info is requested
			// from it.
			if (m_storage == null) {
				m_storage = LGApplication.app ().storage ();
			}
			m_storage.userAwardInfo (m_id);
		}

		/*
		 * end of event system
		 */

		public void queryDelete() {
			LGData query = new LGData ("data");
			query.nodeAdd ("award");
			query.attrAddInt ("award.id", m_id);
			// Needs m_userTo to be set; the request carries the award id and the recipient's id
			// under the award node.
			query.attrAddInt ("award.user", m_userTo.m_id);
			// onDelete runs when the reply arrives and drops this id from storage.
			LGApplication.app ().session ().sendProxy ("/user/award/drop", query, this, this.onDelete, true);
		}

		private void onDelete(LGEvent rq) {
			m_storage.userAwardDel (m_id);
		}

		private bool isInfoSet() {
			return this.skipQuery ();
		}
		
		private bool isInfoValid() {
			return this.skipQuery ();
		}
	}
}
