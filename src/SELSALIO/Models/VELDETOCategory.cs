/*
 * Builds a tree of categories whose nodes keep subcategories, rooms and quick entries in
 * dictionaries. m_order records every successful insertion across all three dictionaries. The add
 * methods refuse a key already in their own dictionary and report this through their bool result.
 * Lookups either walk a dotted path or search the tree recursively.
 */
using SELSALIO.Common;
using System.Collections.Generic;

namespace SELSALIO.Models
{
	public class VELDETOCategory : VELDETOObject
	{
		public string m_name;
		public int m_userCount;
		public string m_icon;

		public string m_path;
		public string m_type;
		public string m_title;
		public bool m_mask;

		public Dictionary<string, VELDETOCategory> m_subcategories;
		public Dictionary<string, VELDETORoom> m_rooms;
		public Dictionary<string, VELDETORoom> m_quicks;
		/// <summary>
		/// One list shared by subcategoryAdd, roomAdd and quickAdd; a string used both as a room
		/// path and as a subcategory path appears in it twice.
		/// </summary>
		public List<string> m_order;
		public List<VELDETORoom> m_fixedRooms;

		public string[] m_gameList;

        /// <summary>
        /// All three constructors set the same empty defaults and create fresh collections; m_icon
        /// and m_gameList stay null.
        /// </summary>
        public VELDETOCategory()
        {
            m_id = 0;
            m_name = "";
            m_path = "";
            m_type = "";
            m_title = "";
            m_userCount = 0;
            m_subcategories = new Dictionary<string, VELDETOCategory>();
            m_rooms = new Dictionary<string, VELDETORoom>();
            m_quicks = new Dictionary<string, VELDETORoom>();
            m_order = new List<string>();
            m_fixedRooms = new List<VELDETORoom>();
        }

        public VELDETOCategory(string name)
        {
            m_id = 0;
            m_name = name;
            m_path = "";
            m_type = "";
            m_title = "";
            m_userCount = 0;
            m_subcategories = new Dictionary<string, VELDETOCategory>();
            m_rooms = new Dictionary<string, VELDETORoom>();
            m_quicks = new Dictionary<string, VELDETORoom>();
            m_order = new List<string>();
            m_fixedRooms = new List<VELDETORoom>();
        }

        public VELDETOCategory(string name, int id)
        {
            m_id = id;
            m_name = name;
            m_path = "";
            m_type = "";
            m_title = "";
            m_userCount = 0;
            m_subcategories = new Dictionary<string, VELDETOCategory>();
            m_rooms = new Dictionary<string, VELDETORoom>();
            m_quicks = new Dictionary<string, VELDETORoom>();
            m_order = new List<string>();
            m_fixedRooms = new List<VELDETORoom>();
        }

        /// <summary>
        /// Sums m_userCount of the direct subcategories and direct rooms only. Unlike allRooms it
        /// does not recurse, so a subcategory contributes its own stored count.
        /// </summary>
        public int allUsers()
		{
			int count = 0;

			foreach (VELDETOCategory subcategory in m_subcategories.Values)
			{
				count += subcategory.m_userCount;
			}

			foreach (VELDETORoom room in m_rooms.Values)
			{
				count += room.m_userCount;
			}

			return count;
		}

		/// <summary>
		/// Depth-first: this node's rooms come first, then each subcategory's full list, in
		/// dictionary enumeration order.
		/// </summary>
		public List<VELDETORoom> allRooms()
		{
			List<VELDETORoom> rooms = new List<VELDETORoom>();

			rooms.AddRange(m_rooms.Values);

			foreach (VELDETOCategory subcategory in m_subcategories.Values)
			{
				rooms.AddRange(subcategory.allRooms());
			}

			return rooms;
		}

		public List<VELDETORoom> allQuicks()
		{
			List<VELDETORoom> quickgames = new List<VELDETORoom>();

			quickgames.AddRange(m_quicks.Values);

			foreach (VELDETOCategory subcategory in m_subcategories.Values)
			{
				quickgames.AddRange(subcategory.allQuicks());
			}

			return quickgames;
		}

		/// <summary>
		/// Splits the path on dots and follows one subcategory key per segment, so "a.b" returns
		/// child "b" of child "a". Any missing segment or null entry yields null.
		/// </summary>
		public VELDETOCategory subcategoryFind(string path)
		{
			string[] names = path.Split('.');

			VELDETOCategory current = this;
			for (int i = 0; i < names.Length; i++)
			{
				if (!current.m_subcategories.ContainsKey(names[i]))
				{
					return null;
				}

				current = current.m_subcategories[names[i]];

				if (current == null)
				{
					return null;
				}
			}

			return current;
		}

		public bool subcategoryAdd(VELDETOCategory category)
		{
			if (m_subcategories.ContainsKey(category.m_path))
			{
				return false;
			}

			m_subcategories.Add(category.m_path, category);
			m_order.Add(category.m_path);

			return true;
		}

		public VELDETORoom roomFind(string name)
		{
			if (!m_rooms.ContainsKey(name))
			{
				return null;
			}

			return m_rooms[name];
		}

		/// <summary>
		/// Searches every subcategory before this node's own rooms, so when a nested room and a
		/// direct room share a name, the nested one is returned.
		/// </summary>
		public VELDETORoom roomDeepFind(string name)
		{
			foreach (VELDETOCategory subcategory in m_subcategories.Values)
			{
				VELDETORoom room = subcategory.roomDeepFind(name);
				if (room != null)
				{
					return room;
				}
			}

			if (!m_rooms.ContainsKey(name))
			{
				return null;
			}

			VELDETORoom r = m_rooms[name];

			if (r != null)
			{
				return r;
			}

			return null;
		}

		public bool roomAdd(VELDETORoom room)
		{
			if (m_rooms.ContainsKey(room.m_path))
			{
				return false;
			}

			m_rooms.Add(room.m_path, room);
			m_order.Add(room.m_path);

			return true;
		}

		/// <summary>
		/// Records the room as fixed only after roomAdd accepts it, so a rejected duplicate never
		/// lands in m_fixedRooms.
		/// </summary>
		public bool roomAddFixed(VELDETORoom room)
		{
			if (!roomAdd(room))
			{
				return false;
			}

			m_fixedRooms.Add(room);

			return true;
		}

		/// <summary>
		/// Keyed by the caller's key rather than room.m_path, so one room can be registered under
		/// several keys.
		/// </summary>
		public bool quickAdd(VELDETORoom room, string key)
		{
			if (m_quicks.ContainsKey(key))
			{
				return false;
			}

			m_quicks.Add(key, room);
			m_order.Add(key);
			return true;
		}
	}
}
