/*
 * Sets up the options for a two-seat billiards game: it replaces the inherited place, bet and time
 * lists and adds swap-sides, cursor, safety and a "custom" string of the form "min,max". The time
 * labels, turn times, game times and custom entries are parallel lists that share one index.
 * loadConvention and saveConvention move the extra fields to and from LGData attributes after the
 * base class has handled its own. useDefault resets to the third time option, useDefault(key)
 * fills the filters for named presets, and strengthMin/strengthMax parse the custom string.
 */
using System.Collections.Generic;
using SELSALIO.Common;
using SELSALIO.Game.Common.Convention;

namespace SELSALIO.Game.Billiards.Convention {
    public class VELDETOBilliardsConvention : VELDETOGameConvention {
        public bool m_swapSides;
        public int m_cursor;
        public int m_safety;
        public string m_custom;
        public List<string> m_customList;

        public VELDETOBilliardsConvention(string name)
            : base(name) {
            // Overrides
            m_placesList.Clear();
            // Only one place count is offered, so every table of this kind has two seats.
            m_placesList.Add(2);

            m_betsList = new List<int>();    
            m_betsList.Add(10000);
            m_betsList.Add(50000);
            m_betsList.Add(100000);
            m_betsList.Add(500000);
            m_betsList.Add(1000000);
            m_betsList.Add(2500000);
            m_betsList.Add(10000000);
            m_betsList.Add(25000000);
            m_betsList.Add(50000000);
            m_betsList.Add(100000000);

            m_timesList.Clear();
            // Labels line up by index with m_timeTurnList and m_timeGameList; for example, index 1
            // is "1m +20s", which is turn 20 and game 60.
            m_timesList.Add("20s <i>+20s</i>");
            m_timesList.Add("1m <i>+20s</i>");
            m_timesList.Add("3m <i>+50s</i>");

            m_timeTurnList.Clear();
            m_timeGameList.Clear();
            m_timeTurnList.Add(20);
            m_timeTurnList.Add(20);
            m_timeTurnList.Add(50);
            m_timeGameList.Add(20);
            m_timeGameList.Add(60);
            m_timeGameList.Add(180);
            // Index 2 is the default: 50 seconds per turn and a 180-second game.
            m_timeTurn = m_timeTurnList[2];
            m_timeGame = m_timeGameList[2];

            m_customList = new List<string>();
            // The entries share the time index, so for "snooker" the 20-second option carries
            // "6,65", which gives strengthMax 65; every other entry is "6,100".
            if (name == "snooker") {
                m_customList.Add("6,65");
                m_customList.Add("6,100");
                m_customList.Add("6,100");
            } else {
                m_customList.Add("6,100");
                m_customList.Add("6,100");
                m_customList.Add("6,100");
            }   

            // Custom variables.
            m_swapSides = true;
            m_cursor = 1;
            m_safety = 0;
            // Index 2 matches the default times chosen above.
            m_custom = m_customList[2];

            // Add filters.
            m_filters = new Dictionary<string, List<string>>();
            m_filters.Add("times", new List<string>());
            m_filters.Add("swapsides", new List<string>());
            m_filters.Add("safety", new List<string>());
        }

        // Overrides
        public override bool loadConvention(LGData d) {
            if (!base.loadConvention(d)) {
                return false;
            }
            m_swapSides = d.attrBool("swapsides");
            m_cursor = d.attrInt("cursor");
            m_safety = d.attrInt("safety");
            // With no "custom" attribute, the entry at the index of the current m_timeGame is
            // used, and an unknown game time falls back to index 2; for example, m_timeGame 60
            // gives index 1, which is "6,100".
            if (d.isAttr("custom")) {  
                m_custom = d.attrStr("custom");
            } else {
                var index = m_timeGameList.IndexOf(m_timeGame);
                if (index == -1) {
                    index = 2;
                }  
                m_custom = m_customList[index];  
            }      
            return true;
        }

        public override LGData saveConvention(bool filter = false) {
            var d = base.saveConvention(filter); 
            if (d == null) {
                return null;
            }
            // Insurance 0, team size 1 and the teams string are written as fixed values on every
            // save, whatever the fields hold.
            d.attrAddInt("insurance", 0);
            d.attrAddInt("team_size", 1);   
            d.attrAddStr("teams", ""); 
            d.attrAddBool("swapsides", m_swapSides);
            d.attrAddInt("cursor", m_cursor);
            d.attrAddInt("safety", m_safety);
            d.attrAddStr("custom", m_custom);
            return d; 
        }

        public override void useDefault() {  
            base.useDefault();
            m_swapSides = true;
            m_cursor = 1;
            m_safety = 0;
            m_timeTurn = m_timeTurnList[2];
            m_timeGame = m_timeGameList[2];
            m_custom = m_customList[2];
        }

        /// <summary>
        /// Does not call the base version; the safety filter is always reset to "0" and swapsides
        /// to both "0" and "1", while times and the times filter change only for the three known
        /// keys, so any other key leaves them as they were.
        /// </summary>
        public override void useDefault(string key) {
            List<string> safety = new List<string>();
            safety.Add("0");
            m_filters["safety"] = safety;
            List<string> swap = new List<string>();
            swap.Add("0");
            swap.Add("1");
            m_filters["swapsides"] = swap;

            // The "s" and "ss" forms of a key give the same settings.
            if (key == "s20" || key == "ss20") {
                m_timeTurn = 20;
                m_timeGame = 20;
                List<string> times = new List<string>();
                times.Add("20+20");
                m_filters["times"] = times;
            }
            if (key == "s60" || key == "ss60") {
                m_timeTurn = 20;
                m_timeGame = 60;
                List<string> times = new List<string>();
                times.Add("60+20");
                m_filters["times"] = times;
            }    
            if (key == "s180" || key == "ss180") {
                m_timeTurn = 50;
                m_timeGame = 180;
                List<string> times = new List<string>();
                times.Add("180+50");
                m_filters["times"] = times;
            }
        }

        /// <summary>
        /// IndexOf(',') &gt; 0 needs a comma after at least one character; "6,65" gives 6, while
        /// null or a value with no comma gives 6 as well.
        /// </summary>
        public int strengthMin() {
            if (m_custom != null && m_custom.IndexOf(',') > 0) {
                return LGCommon.stringToInt(m_custom.Split(',')[0]);
            } 
            return 6;
        }

        /// <summary>
        /// Takes the part after the first comma; "6,65" gives 65, and null or a value with no comma
        /// gives 100.
        /// </summary>
        public int strengthMax() {
            if (m_custom != null && m_custom.IndexOf(',') > 0) {
                return LGCommon.stringToInt(m_custom.Split(',')[1]);
            } 
            return 100;
        }
    }
}
