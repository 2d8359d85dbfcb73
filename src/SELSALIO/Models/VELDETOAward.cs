/*
 * Award model: lgAward looks an id up in the app storage and, on a miss, builds an award with
 * localized title, description and icon URL and registers it there, so later lookups of that id
 * return the stored instance.
 */
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Modules.Storage;

namespace SELSALIO.Models
{
	public class VELDETOAward : VELDETOObject
	{
		public LGStorage m_storage;
		public string m_name;
		public string m_desc;
		public string m_icon;
		public double m_weight;
		private long m_lastUpdate;

		public VELDETOAward() : base()
		{
			m_lastUpdate = LGCommon.now();
		}

		protected VELDETOAward(int id) : base(id)
		{
			m_id = id;
			m_index = id.ToString();
			// Ids of zero or below get no name, description or icon, but storage and timestamp are
			// still set.
			if (id > 0)
			{
				m_name = this.localizable(
					"awards.a" + (long) id + "title", "Title"
				);
				m_desc = this.localizable(
					"awards.a" + (long) id + "desc", "Desc"
				);
				m_icon = LGApplication.app().session().urlAward(id);
			}

			m_storage = LGApplication.app().storage();
			m_lastUpdate = LGCommon.now();
		}

		public static VELDETOAward award()
		{
			return new VELDETOAward() {m_storage = LGApplication.app().storage()};
		}


		public static VELDETOAward lgAward(int aid)
		{
			VELDETOAward aw = LGApplication.app().storage().awardFind(aid);
			if (aw != null)
			{
				return aw;
			}

			aw = new VELDETOAward(aid);
			aw.m_storage.awardAdd(aw);
			return aw;
		}

		/// <summary>
		/// True while now is at most 30000 past m_lastUpdate, in whatever units LGCommon.now
		/// returns; only the constructors set m_lastUpdate.
		/// </summary>
		public bool skipQuery()
		{
			long inteval = 30000;
			long now = LGCommon.now();
			return m_lastUpdate + inteval >= now;
		}

		public string eventInfoName()
		{
			return "/award/info/" + m_id;
		}
	}
}
