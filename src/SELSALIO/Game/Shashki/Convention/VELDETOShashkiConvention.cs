/*
 * Holds the match settings for the "shashki" and "ugolki" names and converts them to and from
 * LGData. The constructor fills parallel time lists and the filter keys each name uses.
 * loadConvention and saveConvention read and write the settings as attributes, and useDefault(key)
 * picks a time preset and filter values. saveConditions builds a condition record whose times
 * string has the same "game+turn" form that loadConvention checks.
 */
using System.Collections.Generic;

namespace SELSALIO.Game.Shashki.Convention
{
    using SELSALIO.Common;
    using SELSALIO.Models;
    using SELSALIO.Game.Common.Convention;
    
    public class VELDETOShashkiConvention : VELDETOGameConvention
    {
        /// <summary>
        /// After loading, m_color is 1 or 2, m_layout is taken as is from config, and m_limitation
        /// is 0 or 1.
        /// </summary>
        public int  m_color;                  //  color
        public bool m_colorChange;            //  color changes
        public int  m_layout;                 //  layout
        public int  m_limitation;             //  limitation
        

        public VELDETOShashkiConvention(string name) : base(name)
        {
            // Only a place count of 2 is offered.
            m_placesList.Clear();
            m_placesList.Add(2);


            // Presets live in three parallel lists, where index i means label m_timesList[i],
            // m_timeGameList[i] game seconds and m_timeTurnList[i] seconds per turn; e.g. index 2
            // is "30m +5s", 1800 and 5.
            if (m_name == "shashki")
            {
                m_timesList.Clear();
                m_timesList.Add("3m <i>+3s</i>");
                m_timesList.Add("10m <i>+5s</i>");
                m_timesList.Add("30m <i>+5s</i>");

                m_timeTurnList.Clear();
                m_timeTurnList.Add(3);
                m_timeTurnList.Add(5);
                m_timeTurnList.Add(5);

                m_timeGameList.Clear();
                m_timeGameList.Add(3 * 60);
                m_timeGameList.Add(10 * 60);
                m_timeGameList.Add(30 * 60);

                // The starting values equal preset index 1 (600 and 5), so the view finds them
                // with IndexOf.
                m_timeTurn = 5;
                m_timeGame = 10 * 60;
            }
            else
            {
                // Any other name gets one preset of 60 game seconds and 20 per turn, and
                // m_timesList is replaced by a new list rather than cleared.
                m_timesList = new List<string>() 
                {
                    "1m <i>+20s</i>",
                };

                m_timeTurnList.Clear();
                m_timeTurnList.Add(20);

                m_timeGameList.Clear();
                m_timeGameList.Add(1 * 60);

                m_timeTurn = 20;
                m_timeGame = 1 * 60;
            }

            m_color = 1;
            m_colorChange = false;
            m_layout = 1;
            m_limitation = 0;
            m_filters = new Dictionary<string, List<string>>();
            // Color and swapsides filters always exist, times only for shashki and config only for
            // ugolki; loadConvention and useDefault(key) then prune or fill these lists.
            if (m_name == "shashki")
            {
                m_filters.Add("times", new List<string>());
            }
            m_filters.Add("color", new List<string>());
            m_filters.Add("swapsides", new List<string>());
            if (m_name == "ugolki")
            {
                m_filters.Add("config", new List<string>());
            }
        }
        
        override public bool loadConvention(LGData d)
        {
            if (!base.loadConvention(d))
            {
                return false;
            }

            // Any color other than 1 becomes 2, and any positive house value turns the limitation
            // on.
            m_color = d.attrInt("color") == 1 ? 1 : 2;
            m_colorChange = d.attrBool("swapsides");

            m_layout = d.attrInt("config");
            m_limitation = d.attrInt("house") > 0 ? 1 : 0;

            if (m_name == "shashki")
            {
                // Iterates over a copy because removing from a list while enumerating it throws;
                // only the three preset strings survive, e.g. 600+5 and 900+10 leave just 600+5.
                foreach (var item in new List<string>(m_filters["times"]))
                {
                    if (item != "180+3" && item != "600+5" && item != "1800+5")
                    {
                        m_filters["times"].Remove(item);
                    }
                }
                // Loading fails when no known time preset is left in the times filter.
                if (m_filters["times"].Count == 0)
                {
                    return false;
                }
            }
            else
            {
                // Other names carry no times filter, so a loaded one is dropped.
                if (m_filters.ContainsKey("times"))
                {
                    m_filters.Remove("times");
                }
            }

            return true;
        }
        
        override public LGData saveConvention(bool filter = false)
        {
            // A null from the base stops the method; otherwise fixed team values and this object's
            // settings are appended.
            LGData data = base.saveConvention(filter);
            if (data == null)
            {
                return null;
            }
            data.attrAddInt("insurance", 0);
            data.attrAddInt("team_size", 1);
            data.attrAddStr("teams", "");
            data.attrAddInt("color", m_color == 1 ? 1 : 2);
            data.attrAddBool("swapsides", m_colorChange, false);
            data.attrAddInt("config", m_layout);
            // House is written as 50 or 0, and loadConvention maps any positive value back to 1,
            // so the flag survives a round trip.
            data.attrAddInt("house", m_limitation > 0 ? 50 : 0);
            return data;
        }

        public override void useDefault()
        {
            base.useDefault();
            m_color = 1;
            m_colorChange = false;
            m_layout = 1;
            m_limitation = 0;
        }

        /// <summary>
        /// Only filter lists and, for shashki or the other names, the times fields are set here;
        /// color, swap, layout and limitation fields keep their values.
        /// </summary>
        public override void useDefault(string key)
        {
            List<string> filter = new List<string>();
            
            filter.Add("1");
            filter.Add("2");
            m_filters["color"] = filter;

            filter = new List<string>();
            filter.Add("0");
            filter.Add("1");
            m_filters["swapsides"] = filter;

            if (m_name == "ugolki")
            {
                filter = new List<string>();
                filter.Add("1");
                m_filters["config"] = filter;
            }

            // Keys m3/mm3, m10/mm10 and m30/mm30 pick the 3, 10 or 30 minute presets, each with a
            // single matching times filter; any other key falls back to 10 minutes with 5 seconds
            // per turn.
            if (m_name == "shashki")
            {
                // set default params of time
                if (key == "m3" || key == "mm3")
                {
                    m_timeTurn = 3;
                    m_timeGame = 3 * 60;

                    filter = new List<string>();
                    filter.Add("180+3");
                    m_filters["times"] = filter;
                }
                else if (key == "m10" || key == "mm10")
                {
                    m_timeTurn = 5;
                    m_timeGame = 10 * 60;

                    filter = new List<string>();
                    filter.Add("600+5");
                    m_filters["times"] = filter;
                }
                else if (key == "m30" || key == "mm30")
                {
                    m_timeTurn = 5;
                    m_timeGame = 30 * 60;

                    filter = new List<string>();
                    filter.Add("1800+5");
                    m_filters["times"] = filter;
                }
                else
                {
                    m_timeTurn = 5;
                    m_timeGame = 10 * 60;

                    filter = new List<string>();
                    filter.Add("600+5");
                    m_filters["times"] = filter;
                }
            }
            else
            {
                // Other names get the single 60/20 preset and no times filter.
                m_timeTurn = 20;
                m_timeGame = 1 * 60;
            }

        }

        public override LGData saveConditions()
        {
            // A current filter, when set, is returned as it is, and none of this object's fields
            // are used.
            if (g_currentFilter != null)
            {
                return g_currentFilter;
            }

            LGData json = new LGData("conditions");
            json.attrAddBool("swapsides", m_colorChange, false);
            json.attrAddInt("bets", m_bet);
            // times joins game seconds and turn seconds, e.g. 600 and 5 give "600+5", the same
            // form loadConvention accepts.
            json.attrAddStr("times", m_timeGame.ToString() + "+" + m_timeTurn.ToString());
            if (m_name == "ugolki")
            {
                json.attrAddInt("config", m_layout);
            }
            return json;
        }

        /// <summary>
        /// Returns one localized row telling whether sides swap.
        /// </summary>
        public override Dictionary<string, string> displayableFields()
        {
            Dictionary<string, string> dict = new Dictionary<string, string>();
            dict.Add(localizable("shashki.info.title_swapsides"), m_colorChange ? localizable("shashki.info.yes") : localizable("shashki.info.no"));
            return dict;
        }

        public override List<string> displayableFields2()
        {
            List<string> dict = new List<string>();
            // The bet is divided by 100 before formatting; the time row reads game / turn, e.g.
            // 600 and 5 give "10:00 / 00:05".
            dict.Add(localizable("shashki.infotable.bet", "qq") + LGCommon.moneyFormatted(m_bet / 100));
            dict.Add(localizable("shashki.infotable.time", "qq") + (m_timeGame / 60).ToString("00") + ":" + (m_timeGame % 60).ToString("00") + " / " + (m_timeTurn / 60).ToString("00") + ":" + (m_timeTurn % 60).ToString("00"));
            if (m_colorChange)
            {
                dict.Add(localizable("shashki.infotable.swap"));
            }
            // Layout and limitation rows are added only for ugolki, and the layout key is built
            // from the number, e.g. layout 1 gives shashki.infotable.layout_1.
            if (m_name == "ugolki")
            {
                dict.Add(localizable("shashki.infotable.layout_" + m_layout.ToString()));
                if (m_limitation > 0)
                {
                    dict.Add(localizable("shashki.infotable.limitation"));
                }
            }

            return dict;
        }
    }
}
