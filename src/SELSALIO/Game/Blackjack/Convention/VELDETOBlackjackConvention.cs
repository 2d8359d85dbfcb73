/*
 * Defines blackjack table settings on top of VELDETOGameConvention: three places, two chips, a
 * selectable chip price, bet and round timers, and the hidebet and oneplay values. The constructor
 * fills the option lists and defaults, and useDefault resets the values. loadConvention and
 * saveConvention map fields to LGData attributes. Wherever the chip price is set, m_bet is
 * recomputed as chip count times chip price.
 */
using System.Collections.Generic;
using SELSALIO.Common;
using SELSALIO.Game.Common.Convention;
using UnityEngine;

namespace SELSALIO.Game.Blackjack.Convention
{
    // Blackjack game convention
    public class VELDETOBlackjackConvention : VELDETOGameConvention
    {
        /// <summary>
        /// Integer values read from the hidebet, timebet and oneplay attributes. m_timeBet defaults
        /// to 30, the first entry of m_timeBetList.
        /// </summary>
        public int m_hideBet;
        public int m_timeBet;
        public int m_onePlay;
        public List<int> m_timeBetList;

        public VELDETOBlackjackConvention(string name)
            : base(name)
        {
            m_placeCount = 3;
            m_chipCount = 2;

            m_hideBet=0;
            m_timeBet = 30;
            m_onePlay = 0;

            m_timeTurn = 0;
            m_timeGame = 30;

            m_betsList = new List<int> { 1000, 5000, 25000, 100000, 500000 };

            m_timeGameList = new List<int>();
            m_timeGameList.Add(30);
            m_timeGameList.Add(60);
            m_timeGameList.Add(90);
            m_timeGameList.Add(120);

            m_timeTurnList = new List<int>();
            m_timeTurnList.Add(0);

            m_timeBetList = new List<int>();
            m_timeBetList.Add(30);
            m_timeBetList.Add(60);
            m_timeBetList.Add(90);
            m_timeBetList.Add(120);
        
            m_timesList = new List<string>();
            // Four speed labels, matching by count the four entries in m_timeGameList and
            // m_timeBetList.
            m_timesList.Add(localizable("blackjack.convention.game_speed_1", ""));
            m_timesList.Add(localizable("blackjack.convention.game_speed_2", ""));
            m_timesList.Add(localizable("blackjack.convention.game_speed_3", ""));
            m_timesList.Add(localizable("blackjack.convention.game_speed_4", ""));
        }

        public override bool loadConvention(LGData d)
        {
            // A false result from the base load is passed on before any blackjack field is
            // touched.
            if (!base.loadConvention(d)) return false;
            m_placeCount = 3;
            m_timeTurn = 0;
            m_timeGame = 0;
            m_chipCount = 2;

            m_chipPrice = d.attrInt("chpr");
            // For example, chpr 5000 with two chips gives an m_bet of 10000.
            m_bet = m_chipCount * m_chipPrice;
            m_onePlay = d.attrInt("oneplay");

            m_hideBet=d.attrInt("hidebet");
            m_timeBet=d.attrInt("timebet");

            m_timeGame=d.attrInt("roundtime");

            return true;
        }

        public override LGData saveConvention(bool filter = false)
        {
            LGData d = base.saveConvention(false);
            if (d == null) return null;
            Debug.Log("saveConvention m_timeGame=" + m_timeGame);
            // Places, observe, swapsides, insurance, team_size and oneplay are written as
            // constants, not from fields.
            d.attrAddInt("places", 3);
            d.attrAddInt("chcn", m_chipCount);
            d.attrAddInt("chpr", m_chipPrice);
            d.attrAddInt("bet", m_bet);
            d.attrAddInt("observe", 1);
            d.attrAddInt("turntime", m_timeTurn);
            d.attrAddInt("roundtime", m_timeGame);
            d.attrAddInt("swapsides", 1);
            d.attrAddInt("insurance", 0);
            d.attrAddInt("team_size", 1);
            d.attrAddInt("oneplay", 0);
            d.attrAddInt("hidebet", m_hideBet);
            d.attrAddInt("timebet", m_timeBet);
            return d;
        }

        public override void useDefault()
        {
            base.useDefault();

            m_placeCount = 3;
            m_chipCount = 2;
            m_chipPrice = 1000;
            // The default chip price of 1000 with two chips gives a bet of 2000.
            m_bet = m_chipPrice*m_chipCount;
            m_timeTurn = 0;
            m_timeGame = 30;
            m_onePlay = 0;
            m_hideBet=0;
            m_timeBet=30;
        }

        /// <summary>
        /// Also resets the chip count to two, so the default of 100 gives a bet of 200.
        /// </summary>
        public void setBets(int chpr = 100)
        {
            m_chipPrice = chpr;
            m_chipCount = 2;
            m_bet = m_chipPrice * m_chipCount;
        }
   }

}
