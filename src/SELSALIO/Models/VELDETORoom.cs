/*
 * Describes a game room identified by a handle and a numeric id, with path "/handle/id". setPath
 * parses such a path, or its dotted form, and then derives the localized name and the per-game
 * seat and stake tables. updatePath goes the other way, from handle and id to path. Tables are
 * kept in m_tables keyed by table id and are created or refreshed from server data nodes. Rooms
 * sort by localized game name.
 */
using UnityEngine.Networking;

using SELSALIO.Common;
using System.Collections.Generic;

namespace SELSALIO.Models
{
    public class VELDETORoom : VELDETOObject, System.IComparable<VELDETORoom>
	{
		public string m_type;
		public string m_path;
		public string m_handle;
		public string m_name;

		public int m_userCount;

		/// <summary>
		/// Tables are keyed by the "id" attribute of their data node.
		/// </summary>
		public Dictionary<int, VELDETOTable> m_tables;

		/// <summary>
		/// These are allowed seat counts per game; an unknown handle gets an empty array.
		/// </summary>
		public int[] m_places;
		/// <summary>
		/// These are every combination of m_chpr and m_chcn multiplied together; see
		/// updateConventionParameters.
		/// </summary>
		public int[] m_bets;
		public int[] m_chcn;
		public int[] m_chpr;
		public string[] m_quicks;

		public string m_icon;

		public bool m_mask;
		public bool m_mask2;

		public string m_intention;

		public static VELDETORoom lgRoom()
        {
			return new VELDETORoom();
        }
		public VELDETORoom() : base()
        {
			m_id = 0;
			m_type = "";
			m_path = "";
			m_handle = "";
			m_name = "";
			m_userCount = 0;

			m_tables = new Dictionary<int, VELDETOTable>();

			m_places = null;
			m_bets = null;
			m_chcn = null;
			m_chpr = null;
			m_intention = null;
		}

		public VELDETORoom(int id, string handle) : base()
        {
			m_id = id;
			m_type = "";
			m_path = "";
			m_handle = handle;
			m_name = "";
			m_userCount = 0;

			m_tables = new Dictionary<int, VELDETOTable>();

			m_places = null;
			m_bets = null;
			m_chcn = null;
			m_chpr = null;
			m_intention = null;

			// This sets m_path and the game tables but not m_name, which stays "".
			updatePath();
		}

		public VELDETORoom(string path) : base()
		{
			m_id = 0;
			m_type = "";
			m_path = "";
			m_handle = "";
			m_name = "";
			m_userCount = 0;

			m_tables = new Dictionary<int, VELDETOTable>();

			m_places = null;
			m_bets = null;
			m_chcn = null;
			m_chpr = null;
			m_intention = null;

			setPath(path);
		}
	
		public void setPath(string path)
        {
			string p = path;
			// "/bura/5" splits into three parts: "", "bura" and "5". The dotted "bura.5" splits
			// into one part, so it is rewritten to "/bura/5" and split again.
			string[] ps = p.Split('/');
			if (ps.Length < 3)
			{
				p = "/" + p.Replace('.', '/');
				ps = p.Split('/');
			}
			// Any other part count leaves the room unchanged.
			if (ps.Length != 3)
				return;
			m_handle = ps[1];
			m_id = LGCommon.stringToInt(ps[2]);
			m_path = p;
			updateName();
			updateConventionParameters();
		}

		public void updateName()
        {
			// A path of "/bura/5" gives key "games._bura_5". If that lookup returns an empty
			// string, "games.bura" is tried, then "games.UnknownGame" with default "Unknown".
			string p = m_path;
			p = p.Replace("/", "_");
			m_name = localizable("games." + p, "");
			if (m_name == "")
			{
				p = m_handle;
				p = p.Replace("/", "_");
				m_name = localizable("games." + p, "");
				if (m_name == "")
					m_name = localizable("games.UnknownGame", "Unknown");
			}
        }

		public void updatePath()
        {
			m_path = "/" + m_handle + "/" + m_id.ToString();
			updateConventionParameters();
		}

		/// <summary>
		/// path("/") returns m_path. An id below 1 returns the handle alone. Otherwise, for
		/// example, path(".") gives "bura.5".
		/// </summary>
		public string path(string s)
        {
			if (s == "/")
				return m_path;
			if (m_id < 1)
				return m_handle;
			return m_handle + s + m_id.ToString();
        }

		public bool isServer()
        {
			// Only the handles listed below return true; any other handle returns false.
			if (m_handle == "chat")
				return true;
			if (m_handle == "contact")
				return true;
			if (m_handle == "bridge")
				return true;
			if (m_handle == "bura")
				return true;
			if (m_handle == "bkozel2")
				return true;
			if (m_handle == "debertz")
				return true;
			if (m_handle == "devatka")
				return true;
			if (m_handle == "domino_kozel")
				return true;
			if (m_handle == "domino_osel")
				return true;
			if (m_handle == "domino_classical")
				return true;			
			if (m_handle == "durak2_podkidnoy")
				return true;
			if (m_handle == "durak2_teams")
				return true;
			if (m_handle == "durak2_perevodnoy")
				return true;
			if (m_handle == "durak2_teams_p")
				return true;
			if (m_handle == "durak2_dozavala")
				return true;
			if (m_handle == "joker")
				return true;
			if (m_handle == "nardik")
				return true;
			if (m_handle == "nardid")
				return true;
			if (m_handle == "roulette_europe")
				return true;
			if (m_handle == "blackjack_sixdeck")
				return true;
			if (m_handle == "snooker")
				return true;
			if (m_handle == "pokers_texas")
				return true;
			if (m_handle == "preference")
				return true;
			if (m_handle == "thousand")
				return true;
			if (m_handle == "shahmati")
				return true;
			if (m_handle == "shashki")
				return true;
			if (m_handle == "poddavki")
				return true;
			if (m_handle == "ugolki")
				return true;
			if (m_handle == "yahtzee")
				return true;

			return false;
        }

		public void updateTableModelsByData(LGData tables)
		{
			// The dictionary is cleared first, so every node creates a fresh table. The per-table
			// "places free changed" result is not used here.
			m_tables.Clear();
			bool placesChanged = false;
			for (int i = 0; i < tables.nodeCount(); i ++)
				updateTableModelByData(tables.node(i), out placesChanged);
		}

		public VELDETOTable updateTableModelByData(LGData table, out bool placesFreeChanged)
		{
			string users = "";
			// "users" is optional and defaults to an empty string.
			if (table.isAttr("users"))
				users = table.attrStr("users");

			int index = table.attrInt("id");
			VELDETOTable t = null;
			if (!m_tables.TryGetValue(index, out t))
			{
				t = new VELDETOTable
				{
					m_handle = m_handle,
					m_room = m_id,
					m_id = index
				};
				m_tables.Add(index, t);
			}
			// The free-seat count is captured before the update so the change can be reported
			// after it.
			int pfree = t.m_placeFree;
			// When a node has "desc2", it takes that format and the user list; otherwise the older
			// "desc" format is parsed without users.
			if (table.isAttr("desc2"))
				t.updateTableModelByStringData2(table.attrStr("desc2"), table.attrStr("status"), users);
			else
				t.updateTableModelByStringData(table.attrStr("desc"), table.attrStr("status"));
			// For example, 2 free seats before and 1 after sets this to true.
			placesFreeChanged = (pfree != t.m_placeFree);
			return t;
		}

		public void clean()
        {
			m_tables.Clear();
        }

		public void updateConventionParameters()
        {
			// These defaults are reset on every call, so per-game overrides below never carry over
			// from a previously set handle.
			m_chcn = new int[1] { 1 };
			m_chpr = new int[10] { 2500, 10000, 20000, 50000, 100000, 500000, 2500000, 10000000, 25000000, 50000000 };
			// Handles not matched in this chain keep the default stake tables and get no seat
			// counts.
			if (m_handle == "bridge")
			{
				m_places = new int[1] { 4 };
			}
			else
				if (m_handle == "bura")
				{
					m_places = new int[3] { 2, 3, 4 };
				}
				else
					if (m_handle == "bkozel2")
					{
						m_places = new int[3] { 2, 3, 4 };
					}
					else
						if (m_handle == "debertz")
						{
							m_places = new int[2] { 2, 3 };
						}
						else
							if (m_handle == "devatka")
							{
								m_places = new int[2] { 3, 4 };
							}
							else
								if (m_handle == "domino_kozel")
								{
									m_places = new int[3] { 2, 3, 4 };
								}
								else
									if (m_handle == "domino_osel")
									{
										m_places = new int[3] { 2, 3, 4 };
									}
									else
										if (m_handle == "domino_classical")
										{
											m_places = new int[3] { 2, 3, 4 };
										}
										else
											if (m_handle == "durak2_podkidnoy")
											{
												m_places = new int[5] { 2, 3, 4, 5, 6 };
											}
											else
												if (m_handle == "durak2_teams")
												{
													m_places = new int[1] { 4 };
												}
												else
													if (m_handle == "durak2_perevodnoy")
													{
														m_places = new int[5] { 2, 3, 4, 5, 6 };
													}
													else
														if (m_handle == "durak2_teams_p")
														{
															m_places = new int[1] { 4 };
														}
														else
															if (m_handle == "durak2_dozavala")
															{
																m_places = new int[5] { 2, 3, 4, 5, 6 };
															}
															else
																if (m_handle == "joker")
																{
																	m_places = new int[3] { 2, 3, 4 };
																}
																else
																	if (m_handle == "nardik")
																	{
																		m_places = new int[1] { 2 };
																	}
																	else
																		if (m_handle == "nardid")
																		{
																			m_places = new int[1] { 2 };
																		}
																		else
																			if (m_handle == "pokers_texas")
																			{
																				// Texas poker multiplies each price by 50, so its
																				// first bet is 100 × 50 = 5000.
																				m_places = new int[3] { 4, 6, 10 };
																				m_chcn = new int[1] { 50 };
																				m_chpr = new int[11] { 100, 500, 2000, 10000, 20000, 50000, 100000, 200000, 500000, 1000000, 2000000 };
																			}
																			else
																				if (m_handle == "preference")
																				{
																					m_places = new int[1] { 3 };
																					m_chcn = new int[1] { 500 };
																					m_chpr = new int[9] { 2, 5, 10, 20, 200, 1000, 5000, 10000, 50000 };
																				}
																				else
																					if (m_handle == "roulette_europe")
																					{
																						m_places = new int[1] { 4 };
																						// With m_chcn left at {1}, roulette bets equal the
																						// price list.
																						m_chpr = new int[6] { 500, 1000, 5000, 25000, 100000, 250000 };
																					}
																					else
																						if (m_handle == "blackjack_sixdeck")
																						{
																							m_places = new int[1] { 3 };
																							m_chpr = new int[5] { 1000, 5000, 25000, 100000, 500000 };
																						}
																						else
																							if (m_handle == "snooker")
																							{
																								m_places = new int[1] { 2 };
																								m_chpr = new int[11] { 5000, 10000, 20000, 50000, 100000, 500000, 2500000, 10000000, 25000000, 50000000, 100000000 };
																							}
																							else
																								if (m_handle == "thousand")
																								{
																									m_places = new int[1] { 3 };
																									m_chcn = new int[1] { 2000 };
																									m_chpr = new int[9] { 2, 5, 10, 20, 200, 1000, 5000, 10000, 50000 };
																								}
																								else
																									if (m_handle == "shahmati")
																									{
																										m_places = new int[1] { 2 };
																									}
																									else
																										if (m_handle == "shashki")
																										{
																											m_places = new int[1] { 2 };
																										}
																										else
																											if (m_handle == "poddavki")
																											{
																												m_places = new int[1] { 2 };
																											}
																											else
																												if (m_handle == "ugolki")
																												{
																													m_places = new int[1] { 2 };
																												}
																												else
																												{
																													m_places = new int[0] { };
																												}
			// m_bets is laid out price-major with index p × m_chcn.Length + c. With preference,
			// m_chcn is {500} and the prices are 2, 5, and so on, so m_bets starts 1000, 2500, ...
			// and has 9 entries.
			m_bets = new int[m_chcn.Length * m_chpr.Length];
			for (int p = 0; p < m_chpr.Length; p++)
				for (int c = 0; c < m_chcn.Length; c++)
					m_bets[p * m_chcn.Length + c] = m_chpr[p] * m_chcn[c];
		}
		public int CompareTo(VELDETORoom other)
		{
			// The same reference compares equal; a null other sorts before this instance.
			if (this == other)
				return 0;
			if (other == null)
				return 1; // This instance must appear after other.
			// The localized game name is compared, falling back to m_name, using string.CompareTo,
			// which compares culture-sensitively.
			string s1 = localizable("games." + m_handle, m_name);
			string s2 = localizable("games." + other.m_handle, other.m_name);
			return (s1.CompareTo(s2));
		}
	}
}
