/*
 * Holds domino table rules on top of the shared convention: seat counts of 2, 3 or 4, a maximum
 * score and a dobor flag. Loading, saving, defaults, filter conditions and display text branch on
 * whether the name is domino_classical. Only that variant reads, writes and filters max_score and
 * dobor, while loadConvention gives the others 100 and 1.
 */
namespace SELSALIO.Game.Domino.Convention
{
    using System.Collections.Generic;
    using SELSALIO.Common;
    using SELSALIO.Game.Common.Convention;

    public class VELDETODominoConvention : VELDETOGameConvention
    {
        public int m_maxScore;
        public int m_dobor;

        /// <summary>
        /// Replaces the base seat list with 2, 3 and 4, and starts with an m_maxScore of 1 until a
        /// load or a default sets it. The max_score and dobor filter keys exist only for
        /// domino_classical, so other variants filter on places alone.
        /// </summary>
        public VELDETODominoConvention(string name) : base(name)
        {
            this.m_placesList.Clear();
            this.m_placesList.Add(2);
            this.m_placesList.Add(3);
            this.m_placesList.Add(4);
            this.m_maxScore = 1;
            this.m_dobor = 1;

            this.m_filters = new Dictionary<string, List<string>>();
            this.m_filters.Add("places", new List<string>());
            if (this.m_name == "domino_classical")
            {
                this.m_filters.Add("max_score", new List<string>());
                this.m_filters.Add("dobor", new List<string>());
            }
        }

        /// <summary>
        /// Returns false if the base load fails, leaving the domino fields untouched. Otherwise
        /// classical tables read max_score and dobor from the data, and every other variant gets
        /// 100 and 1 whatever the data holds.
        /// </summary>
        public override bool loadConvention(LGData d)
        {
            if (!base.loadConvention(d))
            {
                return false;
            }

            if (this.m_name == "domino_classical")
            {
                this.m_maxScore = d.attrInt("max_score");
                this.m_dobor = d.attrInt("dobor");
            }
            else
            {
                this.m_maxScore = 100;
                this.m_dobor = 1;
            }
            
            return true;
        }
        public override LGData saveConvention(bool filter=false)
        {
            // A null from the base is passed on. Insurance 0, team size 1 and an empty teams value
            // are always written; max_score and dobor are written only for the classical variant.
            LGData d = base.saveConvention(filter);
            if(d == null)
            {
                return null;
            }
            d.attrAddInt("insurance", 0);
            d.attrAddInt("team_size", 1);
            d.attrAddStr("teams", "");
            if (this.m_name == "domino_classical")
            {
                d.attrAddInt("max_score", this.m_maxScore);
                d.attrAddInt("dobor", this.m_dobor);
            }
            return d;
        }

        public override void useDefault()
        {
            base.useDefault();
            this.m_maxScore = 100;
            this.m_dobor = 1;
        }

        /// <summary>
        /// Sets the seat count from the key, so "p3" gives 3 and a places filter of "3", and an
        /// unknown key falls back to 2. The classical variant also resets dobor to 1 and max score
        /// to 100, and filters on exactly those values.
        /// </summary>
        public override void useDefault(string key)
        {
            List<string> variants = new List<string>();
            if (key == "p2")
            {
                this.m_placeCount = 2;
                variants.Add("2");
            }
            else if (key == "p3")
            {
                this.m_placeCount = 3;
                variants.Add("3");
            }
            else if (key == "p4")
            {
                this.m_placeCount = 4;
                variants.Add("4");
            }
            else
            {
                this.m_placeCount = 2;
                variants.Add("2");
            }
            this.m_filters["places"] = variants;

            if (this.m_name == "domino_classical")
            {
                this.m_dobor = 1;
                variants = new List<string>();
                variants.Add(this.m_dobor.ToString());
                this.m_filters["dobor"] = variants;

                this.m_maxScore = 100;
                variants = new List<string>();
                variants.Add(this.m_maxScore.ToString());
                this.m_filters["max_score"] = variants;
            }
        }

        /// <summary>
        /// A global filter, when set, is returned as it is and this object's fields are ignored.
        /// Otherwise the bet and times are written, with the times as game+turn, so 300 and 15 give
        /// "300+15".
        /// </summary>
        public override LGData saveConditions()
        {
            if(VELDETOGameConvention.g_currentFilter != null)
            {
                return VELDETOGameConvention.g_currentFilter;
            }

            LGData d = new LGData("conditions");

            d.attrAddInt("bets", this.m_bet);
            d.attrAddStr("times", this.m_timeGame.ToString() + "+" + this.m_timeTurn.ToString());
            if (this.m_name == "domino_classical")
            {
                d.attrAddInt("max_score", this.m_maxScore);
                d.attrAddInt("dobor", this.m_dobor);
            }
            return d;
        }

        public override Dictionary<string, string> displayableFields()
        {
            var r = new Dictionary<string, string>();
            // The max-score text is looked up by value, so 150 reads domino.info.maxscore_150;
            // dobor shows yes only for the value 1.
            r.Add(localizable("domino.info.full_info_maxscore", ""), localizable("domino.info.maxscore_" + this.m_maxScore.ToString(), ""));
            r.Add(localizable("domino.info.full_info_dobor", ""), this.m_dobor == 1 ? localizable("domino.info.yes") : localizable("domino.info.no"));
            return r;
        }
        public override List<string> displayableFields2()
        {
            List<string> r = new List<string>();
            // The bet is divided by 100 in integer arithmetic before formatting, so 250 shows as
            // 2.
            r.Add(localizable("domino.infotable.bet", "qq") + LGCommon.moneyFormatted(this.m_bet / 100));
            // Times are shown as mm:ss, so a game time of 300 and a turn time of 15 give "05:00 /
            // 00:15".
            r.Add(localizable("domino.infotable.time", "qq") + (this.m_timeGame / 60).ToString("00") + ":" + (this.m_timeGame % 60).ToString("00") + " / " + (this.m_timeTurn / 60).ToString("00") + ":" + (this.m_timeTurn % 60).ToString("00"));
            r.Add(localizable("domino.infotable.maxscore", "qq") + this.m_maxScore.ToString() + localizable("debertz.infotable.points", "qq"));
            r.Add(this.m_dobor == 1 ? localizable("domino.infotable.dobor_on") : localizable("domino.infotable.dobor_off"));
            return r;
        }
    }
}
