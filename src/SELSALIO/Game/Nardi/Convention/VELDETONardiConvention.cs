/*
 * Holds the table settings for two Nardi variants, chosen by the base class's m_name. "nardid" is
 * the long game with a mars option. Any other name is handled as the short game, with a winning
 * score, upstake and a type flag. loadConvention and saveConvention move these settings to and
 * from LGData attributes on top of the base class's fields. In filter mode, saveConvention also
 * rewrites the bets list. useDefault(key) applies named presets to the fields and to the m_filters
 * dictionary. saveConditions, displayableFields, displayableFields2 and betToString turn the
 * settings into condition data and localised text.
 */
using System.Collections.Generic;
using SELSALIO.Common;
using SELSALIO.Game.Common.Convention;

namespace SELSALIO.Game.Nardi.Convention
{
    public class VELDETONardiConvention : VELDETOGameConvention
    {
        /// <summary>
        /// Colour side: 1 or 2. Load and save turn any value other than 1 into 2, and the display
        /// shows white for 1 and black otherwise.
        /// </summary>
        public int m_color;
        public bool m_colorChange;
        
        //длинные
        public bool m_mars;

        //короткие
        public int m_winsNumber;
        public bool m_dave;
        public bool m_type;

        /// <summary>
        /// Places are fixed at 2. m_filters is rebuilt with the six keys that useDefault(key) later
        /// overwrites by index; only "places" starts with a value, "2".
        /// </summary>
        public VELDETONardiConvention(string name) : base(name)
        {
            m_placesList.Clear();
            m_placesList.Add(2);

            m_color = 1;
            m_colorChange = false;
            m_mars = false;
            m_winsNumber = 1;
            m_dave = false;
            m_type = false;

            m_filters = new Dictionary<string, List<string>>();
            m_filters.Add("places", new List<string>());
            m_filters["places"].Add("2");

            m_filters.Add("times", new List<string>());
            m_filters.Add("mars", new List<string>());
            m_filters.Add("upstake", new List<string>());
            m_filters.Add("maxscore", new List<string>());
            m_filters.Add("type", new List<string>());
        }

        /// <summary>
        /// The other methods test only isLong, so a name other than "nardid" or "nardik" gets the
        /// short-game branches.
        /// </summary>
        public bool isLong()
        {
            return m_name == "nardid";
        }

        public bool isShort()
        {
            return m_name == "nardik";
        }

        public override bool loadConvention(LGData d)
        {
            // The base fields load first, and a failure there stops loading before any Nardi field
            // is touched.
            if (!base.loadConvention(d))
                return false;

            // Example: color 0 or 2 in the data gives m_color 2, and type 2 gives m_type true, any
            // other type false.
            m_color = (d.attrInt("color") == 1) ? 1 : 2;

            m_colorChange = d.attrBool("swapsides");

            if (isLong())
            {
                m_mars = d.attrBool("mars");
            }
            else
            {
                m_winsNumber = d.attrInt("maxscore");
                m_dave = d.attrBool("upstake");
                m_type = d.attrInt("type") == 2;
            }

            return true;
        }

        public override LGData saveConvention(bool filter = false)
        {
            LGData data = base.saveConvention(filter);
            if (data == null) return null;

            // insurance 0, team_size 1 and an empty teams string are always written, with no
            // matching fields in this class.
            data.attrAddInt("insurance", 0);
            data.attrAddInt("team_size", 1);
            data.attrAddStr("teams", "");
            data.attrAddInt("color", (m_color == 1) ? 1 : 2);
            data.attrAddBool("swapsides", m_colorChange);
            if (isLong())
            {
                data.attrAddBool("mars", m_mars);
            }
            else
            {
                data.attrAddInt("maxscore", m_winsNumber);
                data.attrAddBool("upstake", m_dave);
                data.attrAddInt("type", (m_type) ? 2 : 1);
            }

            // Если конвенция из подборки, добавляем доп. данные
            if (filter)
            {
                // The bets list is rewritten only when saving in filter mode, the base data has a
                // filters node, the game is long and mars is on.
                if (data.isNode("filters"))
                {
                    if (isLong())
                    {
                        if (m_mars)
                        {
                            // Модифицируем фильтр по ставкам.
                            // Если ставка на основном шаге - добавляем удвоенную, если она входит в допустимые значения.
                            // Если ставка на добавочном шаге - добавляем ставки с основного шага, удвоенные на добавочном шаге, если они входят в допустимые значения.
                            LGData d = data.node("filters");
                            string s = m_bet.ToString();
                            // m_bet != m_betMax is checked first, so the lookup one place past
                            // m_bet is skipped when m_bet is already the top bet. Example: list
                            // [10,20,50,100,200], m_bet 20, max 100. 40 is not the next entry and
                            // is within the max, so s = "20,40". The loop then adds 50, skips 100
                            // as a double because it is already the next entry, and adds 100,
                            // giving "20,40,50,100".
                            if (m_bet != m_betMax && m_bet * 2 != m_betsList[m_betsList.IndexOf(m_bet) + 1] && m_bet * 2 <= m_betMax)
                                s += "," + (2 * m_bet).ToString();
                            for (int i = m_betsList.IndexOf(m_bet) + 1; i < m_betsList.IndexOf(m_betMax) + 1; i++)
                            {
                                s += "," + m_betsList[i].ToString();
                                if (i < m_betsList.IndexOf(m_betMax) && m_betsList[i] * 2 != m_betsList[i + 1])
                                    s += "," + (2 * m_betsList[i]).ToString();
                            }
                            // The old bets attribute is deleted before the new string is added, so
                            // it is replaced rather than added a second time.
                            d.attrDel("bets");
                            d.attrAddStr("bets", s);
                        }
                    }
                }
            }
            

            return data;
        }

        /// <summary>
        /// The resets happen after base.useDefault. m_type ends up true here, while the constructor
        /// and useDefault(key) start it false.
        /// </summary>
        public override void useDefault()
        {
            base.useDefault();
            m_color = 1;
            m_colorChange = false;
            m_mars = false;
            m_winsNumber = 1;
            m_dave = false;
            m_type = true;
        }



        /// <summary>
        /// Applies a preset in four separate groups: time, mars, upstake and score, then type. Each
        /// group sets its fields and replaces its m_filters entry, and a key that matches no branch
        /// gets that group's fallback. Example: "qdave" is not "quick", so it takes the first game
        /// and turn times. The mars group allows both "1" and "0", upstake is on with score 7, and
        /// type is "1".
        /// </summary>
        public override void useDefault(string key)
        {
            var filter = new List<string>();

            if (key == "quick")
            {
                m_timeTurn = 20;
                m_timeGame = 60;
                filter = new List<string>(); filter.Add("60+20");
                m_filters["times"] = filter;
            }
            else if (key == "slow")
            {
                m_timeTurn = 50;
                m_timeGame = 180;
                filter = new List<string>(); filter.Add("180+50");
                m_filters["times"] = filter;
            }
            else
            {
                // The fallback time reads element 0, so both time lists must be non-empty for a
                // key other than "quick" or "slow".
                filter.Add(m_timeGameList[0].ToString() + "+" + m_timeTurnList[0].ToString());
                m_filters["times"] = filter;
            }

            // "mars" and "qmars" turn on mars and side swap with filter "1". "nomars" forces "0".
            // Any other key leaves mars off but allows both values.
            if (key == "mars" || key == "qmars")
            {
                m_color = 1;
                m_colorChange = true;
                m_mars = true;
                filter = new List<string>(); filter.Add("1");
                m_filters["mars"] = filter;
            }
            else if (key == "nomars")
            {
                m_color = 1;
                m_colorChange = false;
                m_mars = false;
                filter = new List<string>(); filter.Add("0");
                m_filters["mars"] = filter;
            }
            else
            {
                m_color = 1;
                m_colorChange = false;
                m_mars = false;
                filter = new List<string>(); filter.Add("1"); filter.Add("0");
                m_filters["mars"] = filter;
            }

            // This group runs after the mars group and resets colour; its default branch keeps
            // the side swap chosen by the mars group.
            if (key == "dave" || key == "qdave")
            {
                m_color = 1;
                m_colorChange = true;
                // The upstake preset pairs upstake with a winning score of 7 and writes both
                // filters.
                m_winsNumber = 7;
                m_dave = true;
                filter = new List<string>(); filter.Add("1");
                m_filters["upstake"] = filter;
                filter = new List<string>(); filter.Add("7");
                m_filters["maxscore"] = filter;
            }
            else if (key == "nodave")
            {
                m_color = 1;
                m_colorChange = false;
                m_winsNumber = 1;
                m_dave = false;
                filter = new List<string>(); filter.Add("0");
                m_filters["upstake"] = filter;
                filter = new List<string>(); filter.Add("1");
                m_filters["maxscore"] = filter;
            }
            else
            {
                m_color = 1;
                m_colorChange = m_mars;
                m_winsNumber = 1;
                m_dave = false;
                filter = new List<string>(); filter.Add("0");
                m_filters["upstake"] = filter;
                filter = new List<string>(); filter.Add("1");
                m_filters["maxscore"] = filter;
            }

            // Type filter values use the same encoding as save and load, 2 when on and 1 when off.
            if (key == "type" || key == "qtype")
            {
                m_type = true;
                filter = new List<string>(); filter.Add("2");
                m_filters["type"] = filter;
            }
            else
            {
                m_type = false;
                filter = new List<string>(); filter.Add("1");
                m_filters["type"] = filter;
            }
        }

        public override LGData saveConditions()
        {
            // When g_currentFilter is set it is returned unchanged. Otherwise the conditions are
            // built from the current fields.
            if (g_currentFilter != null)
                return g_currentFilter;

            else
            {
                LGData data = new LGData("conditions");
                data.attrAddInt("bets", m_bet);
                // Times use the same "game+turn" text as the filter entries, for example "60+20"
                // for the quick preset.
                data.attrAddStr("times", m_timeGame.ToString() + "+" + m_timeTurn.ToString());

                if (isLong())
                {
                    data.attrAddBool("mars", m_mars);
                }

                else
                {
                    data.attrAddInt("maxscore", m_winsNumber);
                    data.attrAddBool("upstake", m_dave);
                    data.attrAddInt("type", (m_type) ? 2 : 1);
                }

                return data;
            }
        
        }

        public override Dictionary<string, string> displayableFields()
        {
            // Labels and values are both localised strings, and the short-game rows are added only
            // when the game is not long.
            Dictionary<string, string> fields = new Dictionary<string, string>();

            fields.Add(localizable("nardi.nardi_full_info_color", "qq"), (m_color == 1) ? localizable("nardi.nardi_info_white", "qq") : localizable("nardi.nardi_info_black", "qq"));
            fields.Add(localizable("nardi.nardi_full_info_swap", "qq"), m_colorChange ? localizable("nardi.nardi_info_yes", "qq") : localizable("nardi.nardi_info_no", "qq"));

            if (isLong())
            {
                fields.Add(localizable("nardi.nardid_full_info_mars", "qq"), m_mars ? localizable("nardi.nardi_info_yes", "qq") : localizable("nardi.nardi_info_no", "qq"));
            }
            else
            {
                fields.Add(localizable("nardi.nardik_full_info_dave", "qq"), m_dave ? localizable("nardi.nardi_info_yes", "qq") : localizable("nardi.nardi_info_no", "qq"));
                fields.Add(localizable("nardi.nardik_full_info_wins", "qq"), m_winsNumber.ToString());

                fields.Add(localizable("nardi.nardi_convention_type", "qq"), m_type ? localizable("nardi.nardi_convention_type_on", "qq") : localizable("nardi.nardi_convention_type_off", "qq"));
            }

            return fields;
        }

        public override List<string> displayableFields2()
        {
            List<string> fields = new List<string>();

            // The bet is divided by 100 before formatting. Times are shown as mm:ss; for example,
            // game 180 and turn 50 give "03:00 / 00:50".
            fields.Add(localizable("nardi.nardi_infotable_bet", "qq") + LGCommon.moneyFormatted(m_bet / 100));
            fields.Add(localizable("nardi.nardi_infotable_time", "qq") + (m_timeGame / 60).ToString("00") + ":" + (m_timeGame % 60).ToString("00") + " / " + (m_timeTurn / 60).ToString("00") + ":" + (m_timeTurn % 60).ToString("00"));

            if (m_colorChange)
            {
                fields.Add(localizable("nardi.nardi_infotable_swap"));
            }

            if (isLong())
            {
                if (m_mars)
                {
                    fields.Add(localizable("nardi.nardi_infotable_mars"));
                }
            }
            else
            {
                // The key is built from the winning score, for example
                // "nardi.nardi_infotable_wins7" for score 7.
                fields.Add(localizable("nardi.nardi_infotable_wins" + m_winsNumber.ToString(), "qq"));
                if (m_dave)
                {
                    fields.Add(localizable("nardi.nardi_infotable_dave"));
                }


                //pro
                if (m_type)
                {
                    fields.Add(localizable("nardi.nardi_convention_type_on"));
                }
                else
                {
                    fields.Add(localizable("nardi.nardi_convention_type_off"));
                }
            }

            return fields;
        }

        public override string betToString()
        {
            // The "(L) " prefix is added for both variants, and the mars note is added whenever
            // m_mars is set.
            if (this.m_mars)
            {
                return "(L) " + LGCommon.moneyFormatted(m_bet / 100) + ", " + localizable("nardi.nardi_convention_mars2", "qq");
            }
            else
            {
                return "(L) " + LGCommon.moneyFormatted(m_bet / 100);
            }
        }

      
    }
}
