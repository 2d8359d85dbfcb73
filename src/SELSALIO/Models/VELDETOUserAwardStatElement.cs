/*
 * Holds one award type's tally inside a user's per-game award stat: its award, game id, count and
 * last own-from date. lgAward always builds a fresh element bound to the shared award for the id.
 * awardFromData then fills it in place from an LGData record, writing the weight into that shared
 * award. Compare orders elements by that weight, then count, then last date, all descending, and
 * VELDETOUserAwardStat sorts its list with it.
 */
using System;
using SELSALIO.Common.Events;
using SELSALIO.Common;
using SELSALIO.Models;
using SELSALIO.Modules.Storage;

namespace SELSALIO.Models {

	public class VELDETOUserAwardStatElement : VELDETOObject {

		private LGStorage m_storage;

		public VELDETOAward m_award;

		protected VELDETOUser m_userTo;

		protected int m_gameId;
		public int m_count;

		protected DateTime _m_lastOwnFrom;
		public string m_lastOwnFrom {
			get {
				return _m_lastOwnFrom.ToString ("yyyy-MM-dd");
			}
			set {
				var fmt = "yyyy-MM-dd";
				try {
					_m_lastOwnFrom = DateTime.ParseExact (value, fmt, System.Globalization.CultureInfo.InvariantCulture);
				} catch (FormatException) {
				}
			}
		}
		
		public int game() {
			return this.m_gameId;
		}

		/// <summary>
		/// Always builds a new element; nothing is looked up in or registered with storage.
		/// </summary>
		public static VELDETOUserAwardStatElement lgAward(int id, VELDETOUser user) {

			return new VELDETOUserAwardStatElement(id, user);
			
		}

		/// <summary>
		/// This constructor leaves m_award null, while awardFromData and Compare both read it.
		/// </summary>
		protected VELDETOUserAwardStatElement() {
			m_storage = LGApplication.app ().storage ();
		}

		protected VELDETOUserAwardStatElement(int id, VELDETOUser user) : base(id) {
			m_id = id;
			m_userTo = user;
			// The shared VELDETOAward for this id is used, so the weight written in awardFromData is
			// visible to every holder of that award.
			m_award = VELDETOAward.lgAward (m_id);
			m_storage = LGApplication.app ().storage ();
		}

		protected static VELDETOUserAwardStatElement award() {
			return new VELDETOUserAwardStatElement ();
		}
		
		/// <summary>
		/// Fills this element in place and returns it, so it can follow lgAward in one expression.
		/// The last date keeps only the text before the first space.
		/// </summary>
		public VELDETOUserAwardStatElement awardFromData (LGData award) {

			this.m_award.m_weight = award.attrDouble ("weight");
			this.m_gameId = award.attrInt ("game_id");
			this.m_count = award.attrInt ("count");
			this.m_lastOwnFrom = award.attrStr ("last").Split (' ') [0];

			return this;
			
		}

		/// <summary>
		/// Same ordering as VELDETOUserAwardStat.Compare, but on the shared award's weight.
		/// </summary>
		public static int Compare(VELDETOUserAwardStatElement a, VELDETOUserAwardStatElement b) {
			if (a.m_award.m_weight < b.m_award.m_weight) {
				return 1;
			} else if (a.m_award.m_weight > b.m_award.m_weight) {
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
