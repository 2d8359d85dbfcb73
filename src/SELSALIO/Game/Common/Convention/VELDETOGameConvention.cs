using System.Collections.Generic;
using SELSALIO.Common;
using SELSALIO.Common.File;
using SELSALIO.Models;

namespace SELSALIO.Game.Common.Convention
{
	/// <summary>
	/// Rules of a table: seats, stake (in hundredths, m_bet = chips x chip price), game and turn
	/// time, privacy, plus the choice lists the forms offer and the lobby filters a quick search
	/// sends. A game's subclass adds its own rules on top of loadConvention/saveConvention.
	/// </summary>
	public class VELDETOGameConvention : VELDETOGameObject
	{
		/// <summary>
		/// Conditions of the quick search that led to the current table; null for a created or
		/// joined one. saveConditions returns it while it is set.
		/// </summary>
		public static LGData g_currentFilter = null;

		public string m_name;
		public VELDETOTable m_table;

		public int m_placeCount;
		public List<int> m_placesList;

		public int m_bet;
		public int m_betMax;
		public List<int> m_betsList;
		public int m_chipCount;
		public int m_chipPrice;
		public int m_fee;

		// The three time lists are parallel: m_timesList[i] labels game time m_timeGameList[i]
		// with turn time m_timeTurnList[i], in seconds.
		public int m_timeGame;
		public int m_timeTurn;
		public List<string> m_timesList;
		public List<int> m_timeGameList;
		public List<int> m_timeTurnList;

		public bool m_teamplay;
		public bool m_private;
		public string m_password;
		public bool m_watch;

		/// <summary>
		/// Lobby filter values by attribute name, each list sent joined by commas ("0,2").
		/// </summary>
		public Dictionary<string, List<string>> m_filters;

		public VELDETOGameConvention(string name)
		{
			m_name = name;
			m_table = null;

			m_placesList = new List<int>() { 2 };
			m_betsList = new List<int>() { 2500, 5000, 10000, 25000, 50000, 100000, 250000, 500000, 1000000,
				2500000, 5000000, 10000000, 25000000, 50000000, 100000000 };
			m_timesList = new List<string>() { "1m <i>+20s</i>", "3m <i>+50s</i>" };
			m_timeGameList = new List<int>() { 60, 180 };
			m_timeTurnList = new List<int>() { 20, 50 };

			m_chipCount = 1;
			m_fee = 0;
			m_filters = new Dictionary<string, List<string>>();

			firstChoices();
		}

		/// <summary>
		/// Takes the first choice of every list: 2 seats, the lowest stake, 1m +20s, an open table.
		/// </summary>
		public virtual void useDefault()
		{
			firstChoices();
		}

		// Not virtual, so the constructor does not run a subclass's useDefault before its own
		// constructor has set the lists.
		private void firstChoices()
		{
			m_placeCount = m_placesList.Count > 0 ? m_placesList[0] : 0;
			m_bet = m_betsList.Count > 0 ? m_betsList[0] : 0;
			m_betMax = m_bet;
			m_chipPrice = m_chipCount > 0 ? m_bet / m_chipCount : 0;
			m_timeGame = m_timeGameList.Count > 0 ? m_timeGameList[0] : 0;
			m_timeTurn = m_timeTurnList.Count > 0 ? m_timeTurnList[0] : 0;
			m_teamplay = false;
			m_private = false;
			m_password = "";
			m_watch = true;
		}

		/// <summary>
		/// A quick preset without its own filter values searches for exactly this convention's
		/// seats and times; a game's override names its own filters.
		/// </summary>
		public virtual void useDefault(string key)
		{
			if (m_filters.ContainsKey("places") && m_filters["places"].Count == 0)
				m_filters["places"] = new List<string>() { m_placeCount.ToString() };
			if (m_filters.ContainsKey("times") && m_filters["times"].Count == 0)
				m_filters["times"] = new List<string>() { m_timeGame.ToString() + "+" + m_timeTurn.ToString() };
		}

		/// <summary>
		/// A preset that names its own stakes ("hi") sets them here; the others keep the default.
		/// </summary>
		public virtual void overrideBet(string key)
		{
		}

		/// <summary>
		/// The form's start: the defaults, then the convention this user created last for this
		/// game, when there is one. False without a game name.
		/// </summary>
		public bool loadDefault()
		{
			if (string.IsNullOrEmpty(m_name))
				return false;

			useDefault();

			LGFileString file = new LGFileString();
			if (file.load(storePath()))
			{
				LGData stored = LGData.lgDataFromString(file.contentString());
				if (stored != null && !loadConvention(stored))
					useDefault();
			}
			return true;
		}

		/// <summary>
		/// A quick preset ("p2", "hi", ...): defaults, the preset's rules and filters, then its
		/// stakes. False without a game name or key.
		/// </summary>
		public bool loadQuick(string key)
		{
			if (string.IsNullOrEmpty(m_name) || string.IsNullOrEmpty(key))
				return false;

			useDefault();
			useDefault(key);
			overrideBet(key);
			return true;
		}

		/// <summary>
		/// Keeps the convention a table was created with, per user and game, for loadDefault.
		/// </summary>
		public void storeConvention(LGData convention)
		{
			if (convention == null || string.IsNullOrEmpty(m_name))
				return;

			LGFileString file = new LGFileString();
			file.contentStringSet(convention.toString());
			file.save(storePath());
		}

		protected string storePath()
		{
			return "userData/user" + LGApplication.app().session().id().ToString() + "/" + m_name + "convention";
		}

		/// <summary>
		/// Reads the attributes the table's convention carries; a missing one keeps its value.
		/// </summary>
		public virtual bool loadConvention(LGData d)
		{
			if (d == null)
				return false;

			if (d.isAttr("places")) m_placeCount = d.attrInt("places");
			if (d.isAttr("bet")) m_bet = d.attrInt("bet");
			if (d.isAttr("chcn")) m_chipCount = d.attrInt("chcn");
			if (d.isAttr("chpr")) m_chipPrice = d.attrInt("chpr");
			if (d.isAttr("fee")) m_fee = d.attrInt("fee");
			if (d.isAttr("turntime")) m_timeTurn = d.attrInt("turntime");
			if (d.isAttr("roundtime")) m_timeGame = d.attrInt("roundtime");
			if (d.isAttr("observe")) m_watch = d.attrBool("observe");
			if (d.isAttr("private")) m_private = d.attrBool("private");
			if (d.isAttr("password")) m_password = d.attrStr("password");

			m_betMax = m_bet;
			return true;
		}

		/// <summary>
		/// The convention sent to create a table. With filter it also carries betMax and a
		/// "filters" node for the quick search: every filter list, and "bets" with the stakes from
		/// m_bet to m_betMax. Null when there is no game or no seat.
		/// </summary>
		public virtual LGData saveConvention(bool filter = false)
		{
			if (string.IsNullOrEmpty(m_name) || m_placeCount < 1)
				return null;

			LGData d = new LGData("convention");
			d.attrAddInt("places", m_placeCount);
			d.attrAddInt("bet", m_bet);
			d.attrAddInt("chcn", m_chipCount);
			d.attrAddInt("chpr", m_chipPrice);
			d.attrAddInt("fee", m_fee);
			d.attrAddInt("turntime", m_timeTurn);
			d.attrAddInt("roundtime", m_timeGame);
			d.attrAddInt("observe", m_watch ? 1 : 0);
			d.attrAddInt("private", m_private ? 1 : 0);
			if (m_private)
				d.attrAddStr("password", m_password);

			if (filter)
			{
				d.attrAddInt("betMax", m_betMax);

				LGData f = d.nodeAdd("filters");
				foreach (KeyValuePair<string, List<string>> kv in m_filters)
				{
					if (kv.Value != null && kv.Value.Count > 0)
						f.attrAddStr(kv.Key, string.Join(",", kv.Value));
				}
				f.attrAddStr("bets", string.Join(",", betsRange()));
			}
			return d;
		}

		// The listed stakes from m_bet up to m_betMax; just m_bet when it is not listed.
		protected List<string> betsRange()
		{
			List<string> bets = new List<string>();
			int from = m_betsList.IndexOf(m_bet);
			int to = m_betsList.IndexOf(m_betMax);
			if (from < 0 || to < from)
			{
				bets.Add(m_bet.ToString());
				return bets;
			}
			for (int i = from; i <= to; i++)
				bets.Add(m_betsList[i].ToString());
			return bets;
		}

		/// <summary>
		/// What a search for a similar table asks for: the quick filter that found this one, or
		/// this convention's stake and "game+turn" times.
		/// </summary>
		public virtual LGData saveConditions()
		{
			if (g_currentFilter != null)
				return g_currentFilter;

			LGData d = new LGData("conditions");
			d.attrAddInt("bets", m_bet);
			d.attrAddStr("times", m_timeGame.ToString() + "+" + m_timeTurn.ToString());
			return d;
		}

		/// <summary>
		/// True when the session balance covers a seat: the stake, or all chips when they cost more.
		/// </summary>
		public bool checkBalance()
		{
			long need = System.Math.Max(m_bet, (long)m_chipCount * m_chipPrice);
			return LGApplication.app().session().balance() >= need;
		}

		/// <summary>
		/// The stake in whole units, as table headers show it.
		/// </summary>
		public virtual string betToString()
		{
			return LGCommon.moneyFormatted(m_bet / 100);
		}

		/// <summary>
		/// Label to value rows of the table info: stake, seats and times.
		/// </summary>
		public virtual Dictionary<string, string> displayableFields()
		{
			Dictionary<string, string> fields = new Dictionary<string, string>();
			fields.Add(localizable("game.game_convention_bet"), betToString());
			fields.Add(localizable("game.game_convention_players"), m_placeCount.ToString());
			fields.Add(localizable("game.game_convention_time"), timeToString());
			return fields;
		}

		/// <summary>
		/// Label and value pairs the table's grid shows before the game: stake and times.
		/// </summary>
		public virtual List<string> displayableFields2()
		{
			List<string> fields = new List<string>();
			fields.Add(localizable("game.game_convention_bet"));
			fields.Add(betToString());
			fields.Add(localizable("game.game_convention_time"));
			fields.Add(timeToString());
			return fields;
		}

		// "mm:ss / mm:ss", game time then turn time: 60 and 20 give "01:00 / 00:20".
		protected string timeToString()
		{
			return (m_timeGame / 60).ToString("00") + ":" + (m_timeGame % 60).ToString("00") + " / "
				+ (m_timeTurn / 60).ToString("00") + ":" + (m_timeTurn % 60).ToString("00");
		}
	}
}
