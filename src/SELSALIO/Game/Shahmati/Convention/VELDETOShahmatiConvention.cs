/*
 * Keeps the settings of a two-player chess table and turns them into and from server LGData. Three
 * time lists are kept index-aligned: the display label, the per-move increment in seconds and the
 * game time in seconds. Filter values such as "600+5" are built from game time and increment, and
 * they use the same format that saveConditions sends. Colour is normalized to 1 or 2 on load and
 * on save.
 */
using System.Collections.Generic;
using SELSALIO.Common;
using SELSALIO.Models;
using SELSALIO.Game.Common.Convention; 

namespace SELSALIO.Game.Shahmati.Convention
{
	public class VELDETOShahmatiConvention : VELDETOGameConvention
	{
		public int m_color;
		public bool m_colorChange;
		public bool m_mars;
		public int m_winsNumber;
		public bool m_dave;

		public VELDETOShahmatiConvention(string name) : base(name)
		{
			m_placesList.Clear();
			// Chess always seats two players, so this is the only table size offered.
			m_placesList.Add(2);

			m_timesList.Clear();
			// Index 0 here goes with turn 3 and game 180, index 1 with 5 and 600, and index 2 with
			// 5 and 1800.
			m_timesList.Add("3m <i>+3s</i>");
			m_timesList.Add("10m <i>+5s</i>");
			m_timesList.Add("30m <i>+5s</i>");



			m_timeTurnList.Clear();
			m_timeTurnList.Add(3);
			m_timeTurnList.Add(5);
			m_timeTurnList.Add(5);

			m_timeGameList.Clear();
			m_timeGameList.Add(180);
			m_timeGameList.Add(600);
			m_timeGameList.Add(1800);

			m_timeTurn = 5;
			m_timeGame = 600;

			m_color = 1;
			m_colorChange = false;
			m_mars = false;
			m_winsNumber = 1;
			m_dave = false;

			m_filters = new Dictionary <string, List <string>>();
			m_filters.Add("times", new List<string>());
			m_filters.Add("color", new List<string>());
			m_filters.Add("swapsides", new List<string>());
		}

		/// <summary>
		/// Any colour other than 1 becomes 2. Time filters outside the three supported controls are
		/// dropped from a copy-iterated list, and if none is left the load fails.
		/// </summary>
		public override bool loadConvention(LGData d)
		{
			if (!base.loadConvention(d)) {
				return false;
			}

			m_color = d.attrInt("color") == 1 ? 1 : 2;
			m_colorChange = d.attrBool("swapsides");
			foreach (string time in new List<string>(m_filters["times"])) {
				if (time != "180+3" && time != "600+5" && time != "1800+5") {
					m_filters["times"].Remove(time);
				}
			}

			if (m_filters["times"].Count == 0) {
				return false;
			}

			return true;
		}

		public override LGData saveConvention(bool filter = false)
		{
			LGData d = base.saveConvention(filter);
			if (d == null) {
				return null;
			}

			d.attrAddInt("insurance", 0);
			d.attrAddInt("team_size", 1);
			d.attrAddStr("teams", "");

			d.attrAddInt("color", m_color == 1 ? 1 : 2);
			d.attrAddBool("swapsides", m_colorChange, false);

			return d;
		}

		public override void useDefault()
		{
			base.useDefault();
			m_color = 1;
			m_colorChange = false;
			m_mars = false;
			m_winsNumber = 1;
			m_dave = false;
		}

		/// <summary>
		/// Unlike the parameterless overload, this does not call the base method. It resets the
		/// colour and swap filters to allow all values. A key of "m3"/"mm3", "m10"/"mm10" or
		/// "m30"/"mm30" picks 3, 10 or 30 minutes with its increment, and any other key leaves the
		/// time settings unchanged.
		/// </summary>
		public override void useDefault(string key)
		{
			List<string> ll = new List<string>();
			ll.Add("1");
			ll.Add("2");
			m_filters["color"] = ll;
			ll = new List<string>();
			ll.Add("0");
			ll.Add("1");
			m_filters["swapsides"] = ll;

			if (key == "m3" || key == "mm3") {
				m_timeTurn = 3;
				m_timeGame = (3*60);

				ll = new List<string>();
				ll.Add("180+3");
				m_filters["times"] = ll;
			}

			if (key == "m10" || key == "mm10") {
				m_timeTurn = 5;
				m_timeGame = (10*60);

				ll = new List<string>();
				ll.Add("600+5");
				m_filters["times"] = ll;
			}

			if (key == "m30" || key == "mm30") {
				m_timeTurn = 5;
				m_timeGame = (30*60);

				ll = new List<string>();
				ll.Add("1800+5");
				m_filters["times"] = ll;
			}
		}

		/// <summary>
		/// A set g_currentFilter is returned as-is in place of building conditions from this
		/// object's own fields.
		/// </summary>
		public override LGData saveConditions()
		{
			if (g_currentFilter != null) {
				return g_currentFilter;
			}

			LGData node = new LGData("conditions");
			node.attrAddBool("swapsides", m_colorChange, false);
			node.attrAddInt("bets", m_bet);
			// Written as game seconds plus increment, e.g. 600 and 5 give "600+5".
			node.attrAddStr("times", m_timeGame.ToString() + "+" + m_timeTurn.ToString());

			return node;
		}

		public override Dictionary<string, string> displayableFields()
		{
			Dictionary<string, string> fields = new Dictionary<string, string>();
			fields.Add(localizable("shahmati.info.title_swapsides"), m_colorChange ? localizable("shahmati.info.yes") : localizable("shahmati.info.no"));
			return fields;
		}

		public override List<string> displayableFields2()
		{
			List<string> fields = new List<string>();

			// m_bet is divided by 100 before formatting. The time line shows game/turn with
			// zero-padded minutes, e.g. "10:00 / 00:05".
			fields.Add(localizable("shahmati.infotable.bet", "qq") + LGCommon.moneyFormatted(m_bet / 100));
			fields.Add(localizable("shahmati.infotable.time", "qq") + (m_timeGame / 60).ToString("00") + ":" + (m_timeGame % 60).ToString("00") + " / " + (m_timeTurn / 60).ToString("00") + ":" + (m_timeTurn % 60).ToString("00"));

			if (m_colorChange) {
				fields.Add(localizable("shahmati.infotable.swap"));
			}

			return fields;
		}
	}
}
