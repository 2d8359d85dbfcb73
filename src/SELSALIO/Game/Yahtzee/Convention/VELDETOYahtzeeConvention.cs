/*
 * Holds the Yahtzee table rules: beside the base settings it carries m_double, which is stored as
 * the integer attribute "double" (1 for true, 0 for false). The constructor limits seat counts to
 * 2 or 3 and creates empty filter lists for places, times and double. useDefault(key) fills those
 * filters for a preset key, overrideBet raises the stakes for the "hi" key, and saveConditions
 * turns the current bet, times and double flag into a conditions node.
 */
using System.Collections.Generic;
using SELSALIO;
using SELSALIO.Models;
using SELSALIO.Common;
using SELSALIO.Game.Common.Convention;
using System;
using UnityEngine.UI;
using SELSALIO.Common.Events;
using Object = UnityEngine.Object;

namespace SELSALIO.Game.Yahtzee.Convention
{
    public class VELDETOYahtzeeConvention : VELDETOGameConvention
    {
        public bool m_double;
        public VELDETOYahtzeeConvention(string name) : base(name)
        {
            // The base seat-count list is replaced, so only two- and three-seat tables are
            // offered.
            m_placesList.Clear();
            m_placesList.Add(2);
            m_placesList.Add(3);
            m_double = true;
            m_filters = new Dictionary<string, List<string>>();
            m_filters.Add("places", new List<string>());
            m_filters.Add("times", new List<string>());
            m_filters.Add("double", new List<string>());
        }
        public override bool loadConvention(LGData d)
        {
            if (!base.loadConvention(d))
            {
                return false;
            }
            // Any stored value other than 1 reads as false.
            m_double = d.attrInt("double") == 1;
            return true;
        }
        public override LGData saveConvention(bool filter = false)
        {
            var data = base.saveConvention(filter);
            if (data == null)
            {
                return null;
            }
            // Insurance, team size and teams are written as the fixed values 0, 1 and empty,
            // because this class has no setting for them.
            data.attrAddInt("insurance", 0);
            data.attrAddInt("team_size", 1);
            data.attrAddStr("teams", "");
            data.attrAddInt("double", m_double ? 1 : 0);
            return data;
        }
        public override void useDefault()
        {
            base.useDefault();
            m_double = true;
        }
        public override void useDefault(string key)
        {
            List<string> strs = new List<string>();
            strs.Add("60+20");
            m_filters["times"] = strs;
            m_double = true;

            strs = new List<string>();
            strs.Add("1");
            m_filters["double"] = strs;

            // Keys other than "p2", "p3" and "hi" leave m_placeCount and the places filter
            // unchanged; "hi" uses three seats, like "p3".
            if (key == "p2")
            {
                m_placeCount = 2;
                strs = new List<string>();
                strs.Add("2");
                m_filters["places"] = strs;
            }
            if (key == "p3" || key == "hi")
            {
                m_placeCount = 3;
                strs = new List<string>();
                strs.Add("3");
                m_filters["places"] = strs;
            }
        }

        public override void overrideBet(string key)
        {
            if (key == "hi")
            {
                m_bet = 500000;
                m_betMax = 100000000;
                // The chip price is the new bet divided by m_chipCount with integer division. For
                // example, 100 chips give a price of 5000 each.
                m_chipPrice = m_bet / m_chipCount;
            }
        }

        public override LGData saveConditions()
        {
            // When a current filter is set, it is returned as it stands instead of conditions
            // built from this model.
            if (g_currentFilter != null)
            {
                return g_currentFilter;
            }

            var data = new LGData("conditions");
            data.attrAddInt("bets", m_bet);
            // Writes game time plus turn time, so 60 and 20 give "60+20", the same form as the
            // default times filter.
            data.attrAddStr("times", m_timeGame.ToString() + "+" + m_timeTurn.ToString());
            data.attrAddInt("double", m_double ? 1 : 0);
            return data;
        }
    }
}
