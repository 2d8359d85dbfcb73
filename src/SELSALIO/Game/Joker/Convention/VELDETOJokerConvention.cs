/*
 * Holds the table settings for this card game: the number of seats (2, 3 or 4), the bet, the time
 * limits and a game type that is either 6 or 7. The constructor fills in defaults and three empty
 * filter lists; useDefault(key) then fills those lists from a preset name. loadConvention and
 * saveConvention read and write the settings through LGData. saveConditions builds the search
 * conditions, or returns the current filter if one is set. The two displayableFields methods turn
 * the settings into localized text.
 */
using UnityEngine;
using System.Collections.Generic;

using SELSALIO.Common;


using SELSALIO.Models;

using SELSALIO.Game.Common;
using SELSALIO.Game.Common.Convention;

using SELSALIO.Game.Joker;
using SELSALIO.Game.Joker.Modal;
using SELSALIO.Game.Joker.Place;

namespace SELSALIO.Game.Joker.Convention
{
    public class VELDETOJokerConvention : VELDETOGameConvention
    {
        public VELDETOJokerConvention(string name) : base(name)
        {
            // The seat choices from the base class are replaced with 2, 3 and 4, and the default
            // seat count is the first of them, 2.
            m_placesList.Clear();
            m_placesList.Add(2);
            m_placesList.Add(3);
            m_placesList.Add(4);
            m_placeCount = m_placesList[0];
            // This reads m_betsList[0], so the base class must have filled m_betsList before this
            // constructor body runs.
            m_bet = m_betsList[0];
            m_gameType = 6;

            // useDefault(key) overwrites these three keys, so they must exist and match the keys
            // it uses.
            m_filters = new Dictionary<string, List<string>>();
            m_filters.Add("places", new List<string>());
            m_filters.Add("times", new List<string>());
            m_filters.Add("type_game", new List<string>());
        }

        public int m_gameType;

        #region VELDETOGameConvention: private serialized methods

        /// <summary>
        /// The base class loads its fields first; if that fails, type_game is left unchanged and
        /// false is returned.
        /// </summary>
        public override bool loadConvention(LGData d)
        {
            if (!base.loadConvention(d)) {
                return false;
            }

            // Whatever integer is stored is used as is; every display method treats any value
            // other than 6 as the mini type.
            m_gameType = d.attrInt("type_game");

            return true;
        }

        /// <summary>
        /// A null result from the base class is passed on, and nothing is added to it.
        /// </summary>
        public override LGData saveConvention(bool filter = false)
        {
            LGData d = base.saveConvention(filter);
            if (d == null) {
                return null;
            }

            // insurance, team_size and teams are always written with these fixed values, whatever
            // this convention holds; only type_game comes from the object.
            d.attrAddInt("insurance", 0);
            d.attrAddInt("team_size", 1);
            d.attrAddStr("teams", "");
            d.attrAddInt("type_game", m_gameType);

            return d;
        }

        #endregion

        public override void useDefault()
        {
            base.useDefault();
        }

        /// <summary>
        /// The times filter is set to "60+20" for any key. A key that matches no preset leaves
        /// m_gameType, m_placeCount and the other two filters unchanged.
        /// </summary>
        public override void useDefault(string key)
        {
            List<string> values = new List<string>(); 

            values.Add("60+20");
            m_filters["times"] = values;

            if (key == "classic" || key == "cla")
            {
                m_gameType = 6;

                // Each filter gets a new list, so no two filter keys share the same list object.
                values = new List<string>();
                values.Add("6");
                m_filters["type_game"] = values;

                m_placeCount = 4;
                values = new List<string>();
                values.Add("4"); // 4 players per game
                m_filters["places"] = values;
            }

            if (key == "mini" || key == "min")
            {
                m_gameType = 7;

                values = new List<string>();
                values.Add("7");
                m_filters["type_game"] = values;

                m_placeCount = 4;
                values = new List<string>();
                values.Add("4"); // 4 players per game
                m_filters["places"] = values;
            }

            // Duel uses game type 7, the same type as mini, but with two seats instead of four.
            if (key == "duel" || key == "due")
            {
                m_gameType = 7;

                values = new List<string>();
                values.Add("7");
                m_filters["type_game"] = values;

                m_placeCount = 2;
                values = new List<string>();
                values.Add("2"); // 2 players per game
                m_filters["places"] = values;
            }
        }

        public override LGData saveConditions()
        {
            // When a filter is set, it is returned instead of conditions built from the fields
            // below.
            if (g_currentFilter != null) 
            {
                return g_currentFilter;
            }

            LGData g = new LGData("conditions");
            g.attrAddInt("bets", m_bet);
            // The time is written as game time, a plus sign, then turn time; for example, 60 and
            // 20 give "60+20", the same form as the times filter.
            g.attrAddStr("times", m_timeGame.ToString() + "+" + m_timeTurn.ToString());
            g.attrAddInt("type_game", m_gameType);
            return g;
        }

        public override Dictionary<string, string> displayableFields()
        {
            Dictionary<string, string> d = new Dictionary<string, string>(); 

            d.Add(localizable("joker.info.type_game", "qq"), (m_gameType == 6 ? localizable("joker.info.classic", "qq") : localizable("joker.info.mini", "qq")));

            return d;
        }

        public override List<string> displayableFields2()
        {
            List<string> d = new List<string>(); 

            // The stored bet is divided by 100 before it is formatted as money.
            d.Add(localizable("joker.infotable.bet", "qq") + LGCommon.moneyFormatted(m_bet / 100));
            // Each time is shown as two-digit minutes and seconds; a game time of 60 and a turn
            // time of 20 give "01:00 / 00:20".
            d.Add(localizable("joker.infotable.time", "qq") + (m_timeGame / 60).ToString("00") + ":" + (m_timeGame % 60).ToString("00") + " / " + (m_timeTurn / 60).ToString("00") + ":" + (m_timeTurn % 60).ToString("00"));
            d.Add(m_gameType == 6 ? localizable("joker.infotable.gametype_full", "qq") : localizable("joker.infotable.gametype_mini", "qq"));

            return d;
        }
    }
}
