/*
 * Holds the settings of a poker table: bet type, ante, seat counts, fee, turn time and chip count
 * and price. The bet is always derived as chip count times chip price. loadConvention and
 * saveConvention map these fields to LGData attributes. useDefault, useDefault(key) and
 * overrideBet reset fields, set the search filters, or apply preset bet ranges. saveConditions
 * builds the bet and type conditions unless a current filter is already set.
 */
using System.Collections.Generic;

using SELSALIO.Common;
using SELSALIO.Game.Common;
using SELSALIO.Game.Common.Convention;

namespace SELSALIO.Game.Poker.Convention {
    public class VELDETOPokerConvention : VELDETOGameConvention {
        /// <summary>
        /// These numeric values are what the "typebet" attribute and the filter strings "1", "2"
        /// and "3" carry.
        /// </summary>
        public enum LGPokerBetType {
            LGPokerBetTypeNone = 0,
            LGPokerBetLimit = 1,
            LGPokerBetPotLimit = 2,
            LGPokerBetNoLimit = 3
        }
        public int m_ante;
        public int m_minPlaces;
        public int m_typeBet;
        //Konstruktor konwencji
        public VELDETOPokerConvention(string name)
          : base(name) {
            m_typeBet = (int)LGPokerBetType.LGPokerBetNoLimit;
            m_placeCount = 6;
            m_ante = 2;
            m_minPlaces = 2;
            m_fee = 10;

            m_chipPrice = 100;
            m_chipCount = 50;
            // 100 × 50 gives a starting bet of 5000, which is also the maximum.
            m_bet = m_chipPrice * m_chipCount;
            m_betMax = m_bet;

            // Same units as m_bet; the screen turns each entry into a blind label by dividing by
            // chip count and 100.
            m_betsList = new List<int>{10000,25000,100000,500000,1000000,2500000,5000000,
      10000000,25000000,50000000,100000000};

            // Both filter keys start empty; useDefault(key) replaces them with one-value lists.
            m_filters = new Dictionary<string, List<string>>();
            m_filters.Add("places", new List<string>());
            m_filters.Add("typebet", new List<string>());
        }
        //Ładuje konwencje
        public override bool loadConvention(LGData d) {
            if(!base.loadConvention(d)) {
                return false;
            }

            m_placeCount = d.attrInt("places");
            m_chipCount = d.attrInt("chcn");
            m_chipPrice = d.attrInt("chpr");
            // The bet is recomputed from chips rather than read, although saveConvention also
            // writes a "bet" attribute.
            m_bet = m_chipCount * m_chipPrice;
            m_fee = d.attrInt("fee");
            m_timeTurn = d.attrInt("turntime");
            m_timeGame = d.attrInt("roundtime");
            m_ante = d.attrInt("ante");
            m_minPlaces = d.attrInt("minplaces");
            m_typeBet = d.attrInt("typebet");
            return true;
        }

        //Zapisuje konwencje
        public override LGData saveConvention(bool filter = false) {
            // A null result from the base class is passed on without adding poker attributes.
            LGData d = base.saveConvention(filter);
            if(d == null) {
                return null;
            }

            d.attrAddInt("places", m_placeCount);
            d.attrAddInt("chcn", m_chipCount);
            d.attrAddInt("chpr", m_chipPrice);
            d.attrAddInt("bet", m_bet);
            d.attrAddInt("fee", m_fee);
            d.attrAddInt("turntime", m_timeTurn);
            d.attrAddInt("roundtime", m_timeGame);
            // These three are written as fixed constants, not from any field.
            d.attrAddInt("observe", 1);
            d.attrAddInt("swapsides", 1);
            d.attrAddInt("insurance", 0);
            d.attrAddInt("ante", m_ante);
            d.attrAddInt("minplaces", m_minPlaces);
            d.attrAddInt("typebet", m_typeBet);

            return d;
        }

        public void setBets(int chpr = 100) {
            m_chipPrice = chpr;
            // The chip count is always reset to 50, so a price of 500 gives a bet of 25000.
            m_chipCount = 50;
            m_bet = m_chipPrice * m_chipCount;
        }

        //Ustwienie domyślne
        public override void useDefault() {
            base.useDefault();
            m_chipPrice = 100;
            m_chipCount = 50;
            m_bet = m_chipPrice * m_chipCount;
            m_password = "";
            m_private = false;
            m_watch = true;
            m_ante = 2;
            m_fee = 10;
            m_timeTurn = 20;
            // A round time of 0 is the default here, while the turn time is 20.
            m_timeGame = 0;
            m_placeCount = 6;
            m_minPlaces = 2;
            m_typeBet = (int)LGPokerBetType.LGPokerBetNoLimit;
        }

        //Ustwienie domyślne
        public override void useDefault(string key) {
            List<string> val = new List<string>();
            // "lim", "pot" and "unl" select types 1, 2 and 3; any other key keeps the current type
            // and filters on it. The places filter is always set to "6".
            if(key == "lim") {
                m_typeBet = (int)LGPokerBetType.LGPokerBetLimit;
                val.Add("1");
            }
            else if(key == "pot") {
                m_typeBet = (int)LGPokerBetType.LGPokerBetPotLimit;
                val.Add("2");
            }
            else if(key == "unl") {
                m_typeBet = (int)LGPokerBetType.LGPokerBetNoLimit;
                val.Add("3");
            }
            else {
                val.Add(m_typeBet.ToString());
            }
            m_filters["typebet"] = val;

            val = new List<string>();
            val.Add("6");
            m_filters["places"] = val;
        }

        public override LGData saveConditions() {
            // A current filter, when set, is returned as is and the bet and type are ignored.
            if(g_currentFilter != null) {
                return g_currentFilter;
            }
            LGData d = new LGData("conditions");
            d.attrAddInt("bets", m_bet);
            d.attrAddInt("typebet", m_typeBet);
            return d;
        }

        public override void overrideBet(string key) {
            if(key == "lo") {
                m_bet = 10000;
                m_betMax = 25000;
            }
            else if(key == "md") {
                m_bet = 100000;
                m_betMax = 100000;
            }
            else if(key == "hi") {
                m_bet = 500000;
                m_betMax = 100000000;
            }
            else {
                m_bet = 10000;
                m_betMax = 25000;
            }
            // The chip price is derived with integer division; with 50 chips, "md" gives 100000/50
            // = 2000.
            m_chipPrice = m_bet / m_chipCount;
        }

        public int chpr() {
            return m_chipPrice;
        }

    }
}
