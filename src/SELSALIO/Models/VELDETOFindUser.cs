/*
 * Holds one cached user search and its results. The key joins nick, gender, online flag, country
 * and geo-country with "+". lgFind looks that key up in the application storage and, if nothing is
 * stored, builds a new instance from the key and registers it there. Later lookups for the same
 * criteria therefore share one object. Assigning m_users records the time, and isValid treats the
 * results as fresh for m_life after that.
 */
using System.Collections.Generic;

using UnityEngine.Networking;

using SELSALIO.Common;

namespace SELSALIO.Models
{
    public class VELDETOFindUser : VELDETOObject
	{
		protected Modules.Storage.LGStorage m_storage;
		protected long m_update;
		protected long m_life;

		public string m_nick;
		public int m_gender;
		public bool m_online;
		public int m_country;
		public int m_countryGeo;
		protected List<VELDETOUser> _m_users;
		/// <summary>
		/// The setter stamps m_update with LGCommon.now(). isValid measures freshness from the last
		/// time a list was assigned, not from when its contents change.
		/// </summary>
		public List<VELDETOUser> m_users { get => _m_users; set { m_update = LGCommon.now(); _m_users = value; } }
		/// <summary>
		/// The event name is derived from the key, so each distinct search has its own event path;
		/// it cannot be assigned.
		/// </summary>
		public string eventFindUser { get => "/event/find/user/" + m_key; set => throw (new System.Exception("try to set constant")); } 
        
		public static string makeKey(string nick, int gender, bool online, int country, int countryGeo)
        {
			// A null nick becomes an empty first part. For example, nick "bob", gender 1, online
			// true, country 7, countryGeo 0 gives "bob+1+1+7+0".
			return "" +
				(nick == null ? "" : LGCommon.urlEncode(nick)) +
				"+" + gender +
				"+" + (online ? "1" : "0") +
				"+" + country +
				"+" + countryGeo;
        }
		/// <summary>
		/// Returns the stored instance when one exists for the key. Otherwise it creates one, gives
		/// it the application storage and registers it, so callers with equal keys share one
		/// object.
		/// </summary>
		public static VELDETOFindUser lgFind(string key)
        {
			VELDETOFindUser f = LGApplication.app().storage().findFind(key);
			if (f != null)
				return f;
			f = new VELDETOFindUser(key);
			f.m_storage = LGApplication.app().storage();
			f.m_storage.findAdd(f);
			return f;
		}
		public static VELDETOFindUser lgFind(string nick, int gender, bool online, int country, int countryGeo)
        {
			// Building the key with makeKey means this overload finds the same storage entry as
			// lgFind(key) for equal criteria.
			string key = makeKey(nick, gender, online, country, countryGeo);
			VELDETOFindUser f = LGApplication.app().storage().findFind(key);
			if (f != null)
				return f;
			f = new VELDETOFindUser(key);
			f.m_storage = LGApplication.app().storage();
			f.m_storage.findAdd(f);
			return f;
			
		}
		protected VELDETOFindUser(string key) : base(key)
        {
			// The key must have at least five "+"-separated parts in makeKey's order. m_nick
			// receives the nick as it appears in the key, after urlEncode.
			string[] variables = LGCommon.stringToArray(key, "+");
			m_life = 100000;
			m_nick = variables[0];
			m_gender = LGCommon.stringToInt(variables[1]);
			m_online = LGCommon.stringToBool(variables[2]);
			m_country = LGCommon.stringToInt(variables[3]);
			m_countryGeo = LGCommon.stringToInt(variables[4]);
			m_users = new List<VELDETOUser>();
			// This must come after the m_users assignment, whose setter stamps the current time.
			// Resetting to -1 keeps a new search invalid until real results are assigned.
			m_update = -1;
		}
		protected VELDETOFindUser(string nick, int gender, bool online, int country, int countryGeo)
        {
			m_key = makeKey(nick, gender, online, country, countryGeo);
			m_life = 100000;
			m_nick = nick;
			m_gender = gender;
			m_online = online;
			m_country = country;
			m_countryGeo = countryGeo;
			m_users = new List<VELDETOUser>();
			m_update = -1;
		}
		public bool isValid()
        {
			// Zero or -1 means no results were ever assigned.
			if (m_update <= 0)
				return false;
			// With m_update 1000 and m_life 100000, results count as valid while now() is below
			// 101000.
			return m_update + m_life > LGCommon.now();
		}
	}
}
