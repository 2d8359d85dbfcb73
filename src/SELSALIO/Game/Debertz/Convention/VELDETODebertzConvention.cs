/*
 * Debertz table rules: option flags and score targets with constructor defaults. They are read
 * from and written to LGData attributes, reset by named presets that also fill lobby filters, and
 * turned into localized display text. The attribute names are shared by loadConvention,
 * saveConvention, saveConditions and the filter keys, so renaming one side alone breaks the match.
 */
using System.Collections.Generic;

using SELSALIO.Common;

namespace SELSALIO.Game.Debertz.Convention
{
    public class VELDETODebertzConvention : Common.Convention.VELDETOGameConvention
    {
        public bool m_kharkov;
        public int m_score;
        public int m_scoreGame;
        public int m_party;
        public bool m_mars;
        public bool m_otherMine;
        public bool m_greedy;
        public bool m_multihang;
        public bool m_responsibility;
        public bool m_replace;

        /// <summary>
        /// Seats are limited to 2 or 3, with 2 selected. The bet is the first base bet, so
        /// m_betsList must be non-empty after base construction. Filters start as empty lists under
        /// four attribute names.
        /// </summary>
        public VELDETODebertzConvention(string name) : base(name)
        {
            m_placesList.Clear();
            m_placesList.Add(2);
            m_placesList.Add(3);
            m_placeCount = m_placesList[0];
            m_bet = m_betsList[0];
            m_kharkov = false;
            m_score = 301;
            m_greedy = false;
            m_multihang = false;
            m_responsibility = false;
            m_replace = false;
            m_scoreGame = 12;
            m_party = 2;
            m_otherMine = false;
            m_mars = false;

            m_filters = new Dictionary<string, List<string>>();
            m_filters.Add("places", new List<string>());
            m_filters.Add("score_party", new List<string>());
            m_filters.Add("kharkov", new List<string>());
            // The key is spelled gredy here and in every attribute and filter use, and it must
            // stay that way for them to match.
            m_filters.Add("gredy", new List<string>());
        }

        /// <summary>
        /// Nothing is read if the base load fails. Each flag is true only for the value 1, so 0 or
        /// any other number reads as false.
        /// </summary>
        public override bool loadConvention(LGData d)
        {
            if (!base.loadConvention(d))
                return false;

            m_kharkov = d.attrInt("kharkov") == 1;
            m_score = d.attrInt("score_party");
            m_greedy = d.attrInt("gredy") == 1;
            m_multihang = d.attrInt("multi_hang") == 1;
            m_responsibility = d.attrInt("responsibility") == 1;
            m_replace = d.attrInt("replace") == 1;
            m_scoreGame = d.attrInt("score_game");
            m_party = d.attrInt("party");
            m_otherMine = d.attrInt("other_mine") == 1;
            m_mars = d.attrInt("mars") == 1;
            return true;
        }

        /// <summary>
        /// Besides the fields, it writes four fixed values that no field backs: swapsides 1,
        /// insurance 0, team_size 1 and an empty teams. A null base result is passed on unchanged.
        /// </summary>
        public override LGData saveConvention(bool filter = false)
        {
            LGData data = base.saveConvention(filter);
            if (data is null)
                return null;
            data.attrAddInt("swapsides", 1);
            data.attrAddInt("insurance", 0);
            data.attrAddInt("team_size", 1);
            data.attrAddStr("teams", "");
            data.attrAddInt("kharkov", m_kharkov ? 1 : 0);
            data.attrAddInt("score_party", m_score);
            data.attrAddInt("gredy", m_greedy ? 1 : 0);
            data.attrAddInt("multi_hang", m_multihang ? 1 : 0);
            data.attrAddInt("responsibility", m_responsibility ? 1 : 0);
            data.attrAddInt("replace", m_replace ? 1 : 0);
            data.attrAddInt("score_game", m_scoreGame);
            data.attrAddInt("party", m_party);
            data.attrAddInt("other_mine", m_otherMine ? 1 : 0);
            data.attrAddInt("mars", m_mars ? 1 : 0);
            return data;
        }

        /// <summary>
        /// After the base defaults, it turns on multi hang, responsibility, replace, other mine and
        /// mars, and sets score_game 12 and party 2. Kharkov, score and greedy keep their current
        /// values.
        /// </summary>
        public override void useDefault()
        {
            base.useDefault();
            m_multihang = true;
            m_responsibility = true;
            m_replace = true;
            m_scoreGame = 12;
            m_party = 2;
            m_otherMine = true;
            m_mars = true;
        }

        /// <summary>
        /// Every preset sets the places filter to 2 and the score to 301. kharkov or kha gives
        /// kharkov without greedy, moscow or mos gives neither, and winnerall or win gives both.
        /// Any other key changes only places and score, leaving kharkov, greedy and their filters
        /// as they were. Each filter gets a new one-entry list, so repeated calls don't pile up
        /// entries.
        /// </summary>
        public override void useDefault(string key)
        {
            List<string> l1 = new List<string>();
            l1.Add("2");
            m_filters["places"] = l1;
            m_score = 301;
            l1 = new List<string>();
            l1.Add(m_score.ToString());
            m_filters["score_party"] = l1;
            if (key=="kharkov" || key=="kha")
            {
                m_kharkov = true;
                l1 = new List<string>();
                l1.Add("1");
                m_filters["kharkov"] = l1;
                m_greedy = false;
                l1 = new List<string>();
                l1.Add("0");
                m_filters["gredy"] = l1;
            }
            if (key == "moscow" || key == "mos")
            {
                m_kharkov = false;
                l1 = new List<string>();
                l1.Add("0");
                m_filters["kharkov"] = l1;
                m_greedy = false;
                l1 = new List<string>();
                l1.Add("0");
                m_filters["gredy"] = l1;
            }
            if (key == "winnerall" || key == "win")
            {
                m_kharkov = true;
                l1 = new List<string>();
                l1.Add("1");
                m_filters["kharkov"] = l1;
                m_greedy = true;
                l1 = new List<string>();
                l1.Add("1");
                m_filters["gredy"] = l1;
            }
        }

        /// <summary>
        /// A stored current filter is returned instead of the fields. Otherwise times joins game
        /// and turn time with a plus sign, so 600 and 30 give "600+30".
        /// </summary>
        public override LGData saveConditions()
        {
            if (g_currentFilter != null)
                return g_currentFilter;
            LGData data = new LGData("conditions");
            data.attrAddInt("bets", m_bet);
            data.attrAddStr("times", m_timeGame.ToString() + "+" + m_timeTurn.ToString());
            data.attrAddInt("kharkov", m_kharkov ? 1 : 0);
            data.attrAddInt("score_party", m_score);
            data.attrAddInt("gredy", m_greedy ? 1 : 0);
            return data;
        }

        /// <summary>
        /// The keys are localized labels, so they must differ; Dictionary.Add throws on a repeated
        /// key.
        /// </summary>
        public override Dictionary<string, string> displayableFields()
        {
            Dictionary<string, string> fields = new Dictionary<string, string>();
            fields.Add(localizable("debertz.info.kharkov", ""), m_kharkov ? localizable("debertz.info.kharkov_kharkov") : localizable("debertz.info.kharkov_moscow"));
            fields.Add(localizable("debertz.info.big_table_upto", ""), m_score.ToString());
            fields.Add(localizable("debertz.info.gredy", ""), m_greedy ? localizable("debertz.info.info_yes") : localizable("debertz.info.info_no"));
            fields.Add(localizable("debertz.info.multi_hang", ""), m_multihang ? localizable("debertz.info.info_yes") : localizable("debertz.info.info_no"));
            fields.Add(localizable("debertz.info.responsibility", ""), m_responsibility ? localizable("debertz.info.info_yes") : localizable("debertz.info.info_no"));
            fields.Add(localizable("debertz.info.replace", ""), m_replace ? localizable("debertz.info.info_yes") : localizable("debertz.info.info_no"));
            return fields;
        }

        public override List<string> displayableFields2()
        {
            List<string> list = new List<string>();
            // m_bet is divided by 100 in integer math before formatting, so 1250 becomes 12.
            list.Add(localizable("debertz.infotable.bet", "qq") + LGCommon.moneyFormatted(m_bet / 100));
            // Each time is split into minutes and seconds, so 605 and 30 show as 10:05 / 00:30.
            list.Add(localizable("debertz.infotable.time", "qq") + (m_timeGame / 60).ToString("00") + ":" + (m_timeGame % 60).ToString("00") + " / " + (m_timeTurn / 60).ToString("00") + ":" + (m_timeTurn % 60).ToString("00"));
            list.Add(localizable("debertz.infotable.maxscore", "qq") + m_score.ToString() + localizable("debertz.infotable.points","qq"));
            list.Add(m_kharkov ? localizable("debertz.infotable.kharkov_yes") : localizable("debertz.infotable.kharkov_no"));
            // Optional rules are listed only when they are on, and multi hang is never listed
            // here.
            if (m_responsibility)
                list.Add(localizable("debertz.infotable.responsibility"));
            if (m_greedy)
                list.Add(localizable("debertz.infotable.greedy"));
            if (m_replace)
                list.Add(localizable("debertz.infotable.replace"));
            return list;
        }
    }
}
