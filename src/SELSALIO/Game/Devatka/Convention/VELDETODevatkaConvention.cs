/*
 * Model for a Devatka table convention. It limits seating to 3 or 4 places and stores the deck as
 * a code in m_deck: 0 for 36 cards, 2 for 40 and 1 for 52. That code is carried through load,
 * save, keyed presets, search conditions and display text. The places, times and deck filters
 * start empty and are filled by useDefault(key).
 */
using System.Collections.Generic;
using SELSALIO.Common;
using SELSALIO.Game.Common.Convention;

namespace SELSALIO.Game.Devatka.Convention {
    public class VELDETODevatkaConvention : VELDETOGameConvention {
        public int m_deck;

        public VELDETODevatkaConvention(string name)
            : base(name) {
            m_placesList.Clear();
            m_placesList.Add(3);
            m_placesList.Add(4);
            m_deck = 0;
            m_filters = new Dictionary<string, List<string>>();
            m_filters.Add("places", new List<string>());
            m_filters.Add("times", new List<string>());
            m_filters.Add("deck", new List<string>());
        }

        public override bool loadConvention(LGData d) {
            if (!base.loadConvention(d))
                return false;
            // Only "deck" is read here. A failed base load returns before this line, so m_deck
            // stays as it was.
            m_deck = d.attrInt("deck");
            return true;
        }

        public override LGData saveConvention(bool filter = false) {
            LGData d = base.saveConvention(filter);
            if (d == null)
                return null;
            // These are written as fixed values: no insurance, one player per team and an empty
            // team list.
            d.attrAddInt("insurance", 0);
            d.attrAddInt("team_size", 1);
            d.attrAddStr("teams", "");
            d.attrAddInt("deck", m_deck);
            return d;
        }

        public override void useDefault() {
            base.useDefault();
        }

        /// <summary>
        /// Every preset seats 3 and uses "60+20" times, and the key picks the deck code. For
        /// example, "d40" or "deck40" gives code 2. An unrecognized key leaves m_deck and the deck
        /// filter unchanged.
        /// </summary>
        public override void useDefault(string key) {
            m_filters["places"] = new List<string>() {"3"};
            m_filters["times"] = new List<string>() {"60+20"};
            if (key == "d36" || key == "deck36") {
                m_deck = 0;
                m_filters["deck"] = new List<string>() {"0"};
            }
            if (key == "d40" || key == "deck40") {
                m_deck = 2;
                m_filters["deck"] = new List<string>() {"2"};
            }
            if (key == "d52" || key == "deck52") {
                m_deck = 1;
                m_filters["deck"] = new List<string>() {"1"};
            }
        }

        public override LGData saveConditions() {
            // A stored current filter is returned instead of building conditions from this
            // convention.
            if (g_currentFilter != null)
                return g_currentFilter;
            LGData db = new LGData("conditions");
            db.attrAddInt("bets", m_bet);
            // Game time and turn time are joined with a plus, so 60 and 20 give "60+20".
            db.attrAddStr("times", m_timeGame + "+" + m_timeTurn);
            db.attrAddInt("deck", m_deck);
            return db;
        }

        public override Dictionary<string, string> displayableFields() {
            // Any code other than 1 or 2 shows as a 36-card deck.
            string deckText = m_deck == 1 ? "52" : (m_deck == 2 ? "40" : "36");
            Dictionary<string, string> d = new Dictionary<string, string>();
            d.Add(this.localizable("devatka.info.deck_size", ""), deckText);
            return d;
        }

        public override List<string> displayableFields2() {
            string deckText = m_deck == 1 ? "52" : (m_deck == 2 ? "40" : "36");
            List<string> list = new List<string>();
            // The bet is divided by 100 using integer division before formatting, so 12345 shows
            // as 123.
            list.Add(localizable("devatka.infotable.bet", "qq") + LGCommon.moneyFormatted(m_bet / 100));
            // Each time is split into minutes and seconds, so a game time of 125 shows as "02:05".
            list.Add(localizable("devatka.infotable.time", "qq") + (m_timeGame / 60).ToString("00") + ":" + (m_timeGame % 60).ToString("00") + " / " + (m_timeTurn / 60).ToString("00") + ":" + (m_timeTurn % 60).ToString("00"));
            list.Add(localizable("devatka.infotable.deck_" + deckText, ""));
            return list;
        }
    }
}
