/*
 * Holds the rule set for a three-seat Tysacha table and moves it between fields, an LGData node,
 * filter lists and display text. The constructor fills in defaults. loadConvention and
 * saveConvention read and write the same nine rule attributes, so a saved node loads back to the
 * same flags. useDefault(string) fills the m_filters lists, and saveConditions builds its own node
 * from the fields unless a shared filter is set. displayableFields and displayableFields2 turn the
 * current rules into localized text for two different views.
 */
using System.Collections.Generic;
using SELSALIO.Common;
using SELSALIO.Game.Common.Convention;

namespace SELSALIO.Game.Tysacha.Convention
{
	public class VELDETOTysachaConvention : VELDETOGameConvention
	{
		/// <summary>
		/// Each bool below is stored as 1 or 0 under one attribute: m_tysovy as ace_marriage,
		/// m_raspisat as raspisat, m_shtraf as raspisat_forfeit, m_peresdacha as redeal, m_prikup
		/// as sotnya_public_talon, m_zolotoy as golden_kon, m_bochka as bochka_bidding and
		/// m_samosval as triple_five_nullify.
		/// </summary>
		public bool m_tysovy;
		public bool m_raspisat;
		public bool m_shtraf;
		public bool m_peresdacha;
		public bool m_prikup;
		public bool m_zolotoy;
		public bool m_bochka;
		/// <summary>
		/// Kept as a raw number under bidding_minus. Both display methods treat any negative value
		/// as on, so the default -500 shows as on and 0 as off.
		/// </summary>
		public int m_minus;
		public bool m_samosval;

		public VELDETOTysachaConvention(string name) : base(name)
		{
			// The list is cleared before adding 3, so the table always has one seat option, and
			// m_placeCount takes that value.
			m_placesList.Clear();
			m_placesList.Add(3);
			m_chipCount = 2000;
			m_chipPrice = 0;

			// The three time lists match by index: entry 0 pairs the first label with 300 s of
			// game time and 20 s per turn, and entry 1 pairs the second with 180 s and 20 s.
			m_timesList = new List<string>();
			m_timesList.Add("5m <i>+20s</i>");
			m_timesList.Add("3m <i>+20s</i>");
			
			m_timeTurnList.Clear();
			m_timeTurnList.Add(20);
			m_timeTurnList.Add(20);
			
			m_timeGameList.Clear();
			m_timeGameList.Add(300);
			m_timeGameList.Add(180);
			
			// Index 0 of every list becomes the starting choice. m_betsList is not filled here, so
			// it must already hold at least one entry or this line throws.
			m_placeCount = m_placesList[0];
			m_bet = m_betsList[0];
			m_timeTurn = m_timeTurnList[0];
			m_timeGame = m_timeGameList[0];

			m_tysovy = true;
			m_raspisat = true;
			m_shtraf = false;
			m_peresdacha = true;
			m_prikup = true;
			m_zolotoy = true;
			m_bochka = true;
			m_minus = -500;
			m_samosval = false;

			m_filters = new Dictionary<string, List<string>>();

			m_filters.Add("ace_marriage", new List<string>());
			m_filters.Add("raspisat", new List<string>());
			m_filters.Add("raspisat_forfeit", new List<string>());
		}

		public override bool loadConvention(LGData d)
		{
			// The base fields are read first; if that fails, no rule field is changed.
			if(!base.loadConvention(d))
			{
				return false;
			}
			
			// Only an attribute value of exactly 1 turns a flag on; 0, 2 or any other number turns
			// it off.
			m_peresdacha = d.attrInt("redeal") == 1;
			m_bochka = d.attrInt("bochka_bidding") == 1;
			m_tysovy = d.attrInt("ace_marriage") == 1;
			m_minus = d.attrInt("bidding_minus");
			m_prikup = d.attrInt("sotnya_public_talon") == 1;
			m_raspisat = d.attrInt("raspisat") == 1;
			m_shtraf = d.attrInt("raspisat_forfeit") == 1;
			m_samosval = d.attrInt("triple_five_nullify") == 1;
			m_zolotoy = d.attrInt("golden_kon") == 1;
			return true;
		}
        
		public override LGData saveConvention(bool filter = false)
		{
			LGData d = base.saveConvention(filter);
			if(d == null)
			{
				return null;
			}
			
			// These four values are written the same every time, whatever the fields hold: one
			// player per team and an empty team list.
			d.attrAddInt("swapsides", 1);
			d.attrAddInt("insurance", 0);

			d.attrAddInt("team_size", 1);
			d.attrAddStr("teams", "");
			
			d.attrAddInt("redeal", m_peresdacha ? 1 : 0);
			d.attrAddInt("bochka_bidding", m_bochka ? 1 : 0);
			d.attrAddInt("ace_marriage", m_tysovy ? 1 : 0);
			d.attrAddInt("bidding_minus", m_minus);
			d.attrAddInt("sotnya_public_talon", m_prikup ? 1 : 0);
			d.attrAddInt("raspisat", m_raspisat ? 1 : 0);
			d.attrAddInt("raspisat_forfeit", m_shtraf ? 1 : 0);
			d.attrAddInt("triple_five_nullify", m_samosval ? 1 : 0);
			d.attrAddInt("golden_kon", m_zolotoy ? 1 : 0);
			return d;
		}

		public override void useDefault()
		{
			// Restores the same rule values the constructor sets, except m_shtraf, which keeps its
			// current value.
			base.useDefault();
			m_tysovy = true;
			m_raspisat = true;
			m_peresdacha = true;
			m_prikup = true;
			m_zolotoy = true;
			m_bochka = true;
			m_minus = -500;
			m_samosval = false;
		}

		#region event linstener

		public override void useDefault(string key)
		{
			// Each call replaces the three filter lists instead of appending, so repeated calls
			// never grow them. The ace_marriage and raspisat filters are fixed to 1 without
			// changing m_tysovy or m_raspisat. Only raspisat_forfeit and m_shtraf follow the key:
			// "shtraf" or "shtr" selects 1, and any other key, null included, selects 0.
			List<string> values;
			values = new List<string>();
			values.Add("1");
			m_filters["ace_marriage"] = values;
			
			values = new List<string>();
			values.Add("1");
			m_filters["raspisat"] = values;
			
			if (key == "shtraf" || key == "shtr")
			{
				m_shtraf = true;

				values = new List<string>();
				values.Add("1");
				m_filters["raspisat_forfeit"] = values;
			}
			else
			{
				m_shtraf = false;

				values = new List<string>();
				values.Add("0");
				m_filters["raspisat_forfeit"] = values;
			}

		}

		public override LGData saveConditions()
		{
			// A set static filter is returned as the same object for every convention, so callers
			// all share that one node.
			if(VELDETOGameConvention.g_currentFilter != null)
			{
				return VELDETOGameConvention.g_currentFilter;
			}
			
			LGData d = new LGData("conditions");
			d.attrAddInt("bets", m_bet);
			// Game seconds, then turn seconds: the constructor defaults give 300+20.
			d.attrAddStr("times", m_timeGame.ToString() + "+" + m_timeTurn.ToString());
			d.attrAddInt("ace_marriage", m_tysovy ? 1 : 0);
			d.attrAddInt("raspisat", m_raspisat ? 1 : 0);
			d.attrAddInt("raspisat_forfeit", m_shtraf ? 1 : 0);
			return d;
		}

		public override void overrideBet(string key)
		{
			// Any other key changes nothing. The chip price uses integer division: 100000 / 2000
			// gives 50 with the constructor's chip count, and any remainder is dropped.
			if (key == "high" || key == "hi")
			{
				m_bet = 100000;
				m_betMax = 100000000;
				m_chipPrice = m_bet/m_chipCount;
			}
		}

		public override Dictionary<string, string> displayableFields()
		{
		    List<KeyValuePair<string, string>> item = new List<KeyValuePair<string, string>>();
		    item.Add(new KeyValuePair<string, string>(localizable("tysacha.info.tusovy_title", ""), m_tysovy ? localizable("tysacha.info.tusovy_yes") : localizable("tysacha.info.tusovy_no")));
		    item.Add(new KeyValuePair<string, string>(localizable("tysacha.info.raspisat_title", ""), m_raspisat ? localizable("tysacha.info.raspisat_yes") : localizable("tysacha.info.raspisat_no")));
		    item.Add(new KeyValuePair<string, string>(localizable("tysacha.info.shtraf_title", ""), m_shtraf ? localizable("tysacha.info.shtraf_yes") : localizable("tysacha.info.shtraf_no")));
		    item.Add(new KeyValuePair<string, string>(localizable("tysacha.info.peresdacha_title", ""), m_peresdacha ? localizable("tysacha.info.peresdacha_yes") : localizable("tysacha.info.peresdacha_no")));
		    item.Add(new KeyValuePair<string, string>(localizable("tysacha.info.prikup_title", ""), m_prikup ? localizable("tysacha.info.prikup_yes") : localizable("tysacha.info.prikup_no")));
		    item.Add(new KeyValuePair<string, string>(localizable("tysacha.info.zolotoy_title", ""), m_zolotoy ? localizable("tysacha.info.zolotoy_yes") : localizable("tysacha.info.zolotoy_no")));
		    item.Add(new KeyValuePair<string, string>(localizable("tysacha.info.bochka_title", ""), m_bochka ? localizable("tysacha.info.bochka_yes") : localizable("tysacha.info.bochka_no")));
		    item.Add(new KeyValuePair<string, string>(localizable("tysacha.info.minus_title", ""), m_minus < 0 ? localizable("tysacha.info.minus_yes") : localizable("tysacha.info.minus_no")));
		    item.Add(new KeyValuePair<string, string>(localizable("tysacha.info.samosval_title", ""), m_samosval ? localizable("tysacha.info.samosval_yes") : localizable("tysacha.info.samosval_no")));
			
			// Dictionary.Add throws ArgumentException if two localized titles come out as the same
			// string.
			Dictionary<string, string> fields = new Dictionary<string, string>();
			for (int i = 0; i < item.Count; i++)
			{
				fields.Add(item[i].Key, item[i].Value);
			}
			return fields;
		}

		public override List<string> displayableFields2()
		{
			List<string> items = new List<string>();
			
			// The bet is divided by 100 in integer math before formatting, so 100000 is shown as
			// 1000.
			items.Add(localizable("tysacha.infotable.bet", "qq") + LGCommon.moneyFormatted(m_bet / 100));
			// Seconds become two-digit minutes and seconds: 300 and 20 give 05:00 / 00:20. Only
			// the rules that are on follow, in a fixed order.
			items.Add(localizable("tysacha.infotable.time", "qq") + (m_timeGame / 60).ToString("00") + ":" + (m_timeGame % 60).ToString("00") + " / " + (m_timeTurn / 60).ToString("00") + ":" + (m_timeTurn % 60).ToString("00"));
			if(m_tysovy == true)
			{
				items.Add(localizable("tysacha.infotable.tusovy"));
			}
			if(m_raspisat == true)
			{
				items.Add(localizable("tysacha.infotable.raspisat"));
			}
			if(m_shtraf == true)
			{
				items.Add(localizable("tysacha.infotable.shtraf"));
			}
			if(m_peresdacha == true)
			{
				items.Add(localizable("tysacha.infotable.peresdacha"));
			}
			if(m_prikup == true)
			{
				items.Add(localizable("tysacha.infotable.prikup"));
			}
			if(m_zolotoy == true)
			{
				items.Add(localizable("tysacha.infotable.zolotoy"));
			}
			if(m_bochka == true)
			{
				items.Add(localizable("tysacha.infotable.bochka"));
			}
			if(m_minus < 0)
			{
				items.Add(localizable("tysacha.infotable.minus"));
			}
			if(m_samosval == true)
			{
				items.Add(localizable("tysacha.infotable.samosval"));
			}
			return items;
		}
		#endregion
	}
}
