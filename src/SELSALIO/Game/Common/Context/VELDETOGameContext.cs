using System.Collections.Generic;
using SELSALIO.Common;
using SELSALIO.Models;

namespace SELSALIO.Game.Common.Context
{
	/// <summary>
	/// Snapshot of a table on entry: the table, its "data.game" node and each seat's user node by
	/// place id. load() fills them from the table data, then lets the game keep its own node in
	/// doLoad().
	/// </summary>
	public class VELDETOGameContext : VELDETOGameObject
	{
		public VELDETOTable m_table;
		public LGData m_dataGame;
		public Dictionary<int, LGData> m_dataUsers;

		public VELDETOGameContext()
		{
			m_table = null;
			m_dataGame = null;
			m_dataUsers = new Dictionary<int, LGData>();
		}

		/// <summary>
		/// data is the table data: &lt;table_data&gt;&lt;convention/&gt;&lt;data&gt;&lt;users/&gt;&lt;game/&gt;&lt;/data&gt;.
		/// A null data (an entry that failed) leaves the nodes empty.
		/// </summary>
		public void load(VELDETOTable table, LGData data)
		{
			m_table = table;
			m_dataGame = null;
			m_dataUsers.Clear();

			if (data == null)
				return;

			m_dataGame = data.node("data.game");

			LGData users = data.node("data.users");
			for (int i = 0; users != null && i < users.nodeCount(); i++)
			{
				LGData user = users.node(i);
				if (user.isName("user"))
					loadUser(user);
			}

			doLoad(table, data);
		}

		/// <summary>
		/// A user holds its seats either as a "places" list ("1,3") or as place child nodes; every
		/// seat maps to the user node.
		/// </summary>
		protected virtual void loadUser(LGData user)
		{
			if (user.isAttr("places"))
			{
				foreach (string p in user.attrStr("places").Split(','))
				{
					int pid = LGCommon.stringToInt(p);
					if (pid > 0)
						m_dataUsers[pid] = user;
				}
			}

			for (int i = 0; i < user.nodeCount(); i++)
			{
				if (user.node(i).isName("place"))
					m_dataUsers[user.node(i).attrInt("id")] = user;
			}
		}

		protected virtual void doLoad(VELDETOTable table, LGData data)
		{
		}
	}
}
