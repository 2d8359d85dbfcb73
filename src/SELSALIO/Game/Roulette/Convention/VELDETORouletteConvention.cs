/*
 * Holds the roulette table settings on top of the shared game convention. The constructor fills in
 * defaults and choice lists. loadConvention and saveConvention move the settings to and from
 * LGData attributes, and useDefault and setBets reset the chip price. Wherever m_bet is set, it
 * equals chip price × chip count, which with one chip is just the chip price.
 */
using SELSALIO.Common;
using SELSALIO.Game.Common.Convention;
using SELSALIO.Game.Roulette;

using UnityEngine;

namespace SELSALIO.Game.Roulette.Convention
{
    public class VELDETORouletteConvention : VELDETOGameConvention
    {
        public int m_hideBet;
        public int m_timeBet;
        public int m_onePlay;
        /// <summary>
        /// Choices for m_timeBet, in seconds; the timer splits the value into minutes and seconds.
        /// </summary>
        public System.Collections.Generic.List<int> m_timeBetList;

        public VELDETORouletteConvention(string name) : base(name)
        {
            //
            // Default convention parameters
            m_placeCount = 4;
            m_chipCount = 1;
            m_hideBet = 0;
            m_timeBet = 30;
            m_onePlay = 0;

            m_timeTurn = 0;
            m_timeGame = 0;

            // Chip price choices; useDefault picks 500, the first of them.
            m_betsList = new System.Collections.Generic.List<int>(new int[] { 500, 1000, 5000, 25000, 100000, 250000 });

            m_timeGameList = new System.Collections.Generic.List<int>();
            m_timeGameList.Add(0);

            m_timeTurnList = new System.Collections.Generic.List<int>();
            m_timeTurnList.Add(0);


            m_timeBetList = new System.Collections.Generic.List<int>();
            m_timeBetList.Add(30); m_timeBetList.Add(60); m_timeBetList.Add(90); m_timeBetList.Add(120);


            // Four localized speed labels, the same count as m_timeBetList.
            m_timesList = new System.Collections.Generic.List<string>();
            m_timesList.Add(this.localizable("roulette.convention.game_speed_1", ""));
            m_timesList.Add(this.localizable("roulette.convention.game_speed_2", ""));
            m_timesList.Add(this.localizable("roulette.convention.game_speed_3", ""));
            m_timesList.Add(this.localizable("roulette.convention.game_speed_4", ""));
        }

        public override bool loadConvention(LGData d)
        {
            // If the base load fails, false is passed on and no roulette attributes are read.
            if (base.loadConvention(d) == false)
                return false;


            //
            // Default convention parameters
            m_placeCount = 4;
            m_timeTurn = 0;
            m_timeGame = 0;
            m_chipCount = 1;
            m_chipPrice = d.attrInt("chpr");
            m_bet = m_chipCount * m_chipPrice;
            m_onePlay = d.attrInt("oneplay");
            // An oneplay value of 1 cuts the table to a single place; any other value keeps 4.
            if(m_onePlay == 1)
                m_placeCount = 1;
            m_hideBet = d.attrInt("hidebet");
            m_timeBet = d.attrInt("timebet");

            return true;
        }
        public override LGData saveConvention(bool filter = false)
        {
            // The base is always asked for the unfiltered set, whatever filter is passed in.
            LGData d = base.saveConvention(false); //all params for back
            if (d == null)
                return null;

            // places is written as a fixed 4 even when m_placeCount is 1; loadConvention rebuilds
            // the count from oneplay instead.
            d.attrAddInt("places", 4);
            d.attrAddInt("chcn", m_chipCount);
            d.attrAddInt("chpr", m_chipPrice);
            d.attrAddInt("bet", m_bet);

            d.attrAddInt("observe", 1);


            d.attrAddInt("turntime", m_timeTurn);
            d.attrAddInt("roundtime", m_timeGame);
            d.attrAddInt("swapsides", 1);
            d.attrAddInt("insurance", 0);

            d.attrAddInt("team_size", 1);
            
            d.attrAddInt("oneplay", m_onePlay);
            d.attrAddInt("hidebet", m_hideBet);
            d.attrAddInt("timebet", m_timeBet);

            return d;
        }

        public override void useDefault()
        {
            base.useDefault();

            m_placeCount = 4;
            m_chipCount = 1;
            m_chipPrice = 500;
            m_bet = m_chipPrice * m_chipCount;

            m_timeTurn = 0;
            m_timeGame = 0;

            m_onePlay = 0;
            m_hideBet = 0;
            m_timeBet = 30;
        }

        /// <summary>
        /// Sets the chip price (100 if omitted) with one chip, so m_bet equals the price; for
        /// example, setBets(1000) gives m_bet 1000.
        /// </summary>
        public void setBets(int chpr = 100)
        {
            m_chipPrice = chpr;
            m_chipCount = 1;
            m_bet = m_chipPrice * m_chipCount;
        }
    }



}
