/*
 * Defines the table rules for this card game on top of the shared game convention: bet, whist
 * price, time limits, the length from m_pulyaDlina, a game type code, and a set of integer and
 * boolean rule switches. The constructor seeds one-option lists and starting values.
 * loadConvention and saveConvention move the rule fields to and from an LGData node under fixed
 * attribute names. useDefault, useDefault(key) and changeDefault overwrite groups of fields with
 * presets. displayableFields and displayableFields2 turn the current fields into localized text
 * for two different info views. saveConditions uses a subset of the same names, and m_filters is
 * keyed by four of them.
 */
using SELSALIO.Common;
using SELSALIO.Game.Common.Convention;
using System.Collections.Generic;

namespace SELSALIO.Game.Pref.Convention
{
    public class VELDETOPrefConvention : VELDETOGameConvention
    {
        /// <summary>
        /// One whist price per entry of m_betsList, in the same order, each being that bet divided
        /// by m_chipCount with integer division.
        /// </summary>
        public List<int> m_whistPriceList;
        public int m_gameType;
        /// <summary>
        /// Current length; it is saved and loaded as "maxbullet" and shown as plain text in both
        /// info views.
        /// </summary>
        public int m_pulyaDlina;
        public List<int> m_pulyaDlinaList;
        /// <summary>
        /// Integer code; the info views show 0 as a localized "no" and 1 to 4 as fixed digit
        /// strings. Any other value shows as empty text.
        /// </summary>
        public int m_raspasyProgress;
        /// <summary>
        /// Integer code; the info views show 1 to 3 as fixed digit strings. Any other value shows
        /// as empty text.
        /// </summary>
        public int m_raspasyExit;
        public bool m_whist10;
        public bool m_stalingrad;
        public bool m_exitWithout3;
        public bool m_noWhistRaspasyExit;
        public bool m_bonusForPrikup;
        public bool m_raspasySlide;
        public bool m_passPassWhist;
        public bool m_firstTurnVsvetluy;
        public int m_whistType;
        public List<int> m_whistTypeList;

        /// <summary>
        /// Narrows the inherited choices to a single option each. The base constructor must leave
        /// m_betsList non-empty, because its first entry is read directly.
        /// </summary>
        public VELDETOPrefConvention(string name) : base(name)
        {
            // The place list is cleared and rebuilt with the single value 3, so the place count is
            // always taken from index 0.
            m_placesList.Clear();
            m_placesList.Add(3);
            m_placeCount = m_placesList[0];

            m_chipCount = 500;
            m_whistPriceList = new List<int>();
            for (int i = 0; i < m_betsList.Count; i++)
            {
                // Integer division drops any remainder. For example, a bet of 500000 gives 500000
                // / 500 = 1000, while a bet below 500 gives 0.
                m_whistPriceList.Add(m_betsList[i] / m_chipCount);
            }
            m_bet = m_betsList[0];
            m_chipPrice = m_whistPriceList[0];

            // The times list gets one label, and the turn and game lists get one number each (20
            // and 300). The label text and these numbers are kept separately, so changing one does
            // not change the other.
            m_timesList = new List<string>();
            m_timesList.Add("5m <i>+20s</i>");
            m_timeTurnList.Clear();
            m_timeTurnList.Add(20);
            m_timeTurn = m_timeTurnList[0];
            m_timeGameList.Clear();
            m_timeGameList.Add(300);
            m_timeGame = m_timeGameList[0];

            m_gameType = 1;
            m_pulyaDlinaList = new List<int>() { 10, 20, 30 };
            m_pulyaDlina = m_pulyaDlinaList[0];
            m_raspasyProgress = 0;
            m_raspasyExit = 1;
            m_whist10 = true;
            m_stalingrad = false;
            m_exitWithout3 = false;
            m_noWhistRaspasyExit = false;
            m_bonusForPrikup = false;
            m_raspasySlide = true;
            m_passPassWhist = true;
            m_firstTurnVsvetluy = true;
            m_whistTypeList = new List<int>() { 1, 2, 3, 4 };
            m_whistType = m_whistTypeList[0];

            // The four filter keys use the same names as the saved attributes. useDefault(key)
            // replaces their values, and all four lists start empty.
            m_filters = new Dictionary<string, List<string>>();
            m_filters.Add("typegame", new List<string>());
            m_filters.Add("exitpass", new List<string>());
            m_filters.Add("progress", new List<string>());
            m_filters.Add("bonuswidow", new List<string>());
        }
        /// <summary>
        /// Reads the rule fields only after the base convention loads successfully. On failure it
        /// returns false and leaves these fields as they were. Any attribute missing from d comes
        /// back as whatever attrInt or attrBool gives for it.
        /// </summary>
        public override bool loadConvention(LGData d)
        {
            if (!base.loadConvention(d))
            {
                return (false);
            }
            m_gameType = d.attrInt("typegame");
            m_pulyaDlina = d.attrInt("maxbullet");
            m_raspasyProgress = d.attrInt("progress");
            m_raspasyExit = d.attrInt("exitpass");
            m_whist10 = d.attrBool("vist10");
            m_stalingrad = d.attrBool("stalingrad");
            m_exitWithout3 = d.attrBool("exitnot3");
            m_noWhistRaspasyExit = d.attrBool("novistexitpass");
            m_bonusForPrikup = d.attrBool("bonuswidow");
            m_raspasySlide = d.attrBool("slidepass");
            m_passPassWhist = d.attrBool("passpassvist");
            m_firstTurnVsvetluy = d.attrBool("firstlucid");
            m_whistType = d.attrInt("typevist");

            return (true);
        }
        /// <summary>
        /// Extends the base node with this game's attributes, using the same names that
        /// loadConvention reads. If the base returns null, null is passed on and nothing is added.
        /// </summary>
        public override LGData saveConvention(bool filter = false)
        {
            LGData d = base.saveConvention(filter);
            if (d == null)
            {
                return (null);
            }
            // These four attributes are written as constants whatever the fields hold, and
            // loadConvention does not read them back.
            d.attrAddInt("swapsides", 1);
            d.attrAddInt("insurance", 0);
            d.attrAddInt("team_size", 1);
            d.attrAddStr("teams", "");
            d.attrAddInt("typegame", m_gameType);
            d.attrAddInt("maxbullet", m_pulyaDlina);
            d.attrAddInt("progress", m_raspasyProgress);
            d.attrAddInt("exitpass", m_raspasyExit);
            d.attrAddBool("vist10", m_whist10, false);
            d.attrAddBool("stalingrad", m_stalingrad, false);
            d.attrAddBool("exitnot3", m_exitWithout3, false);
            d.attrAddBool("novistexitpass", m_noWhistRaspasyExit, false);
            d.attrAddBool("bonuswidow", m_bonusForPrikup, false);
            d.attrAddBool("slidepass", m_raspasySlide, false);
            d.attrAddBool("passpassvist", m_passPassWhist, false);
            d.attrAddBool("firstlucid", m_firstTurnVsvetluy, false);
            d.attrAddInt("typevist", m_whistType);

            return (d);
        }
        /// <summary>
        /// Resets the length to 10 and the boolean switches and whist type to preset values. It
        /// leaves m_gameType, m_raspasyProgress, m_raspasyExit and m_bonusForPrikup unchanged. Its
        /// m_noWhistRaspasyExit value (true) differs from the constructor's starting value (false).
        /// </summary>
        public override void useDefault()
        {
            base.useDefault();
            m_pulyaDlina = 10;
            m_whist10 = true;
            m_stalingrad = false;
            m_exitWithout3 = false;
            m_noWhistRaspasyExit = true;
            m_raspasySlide = true;
            m_passPassWhist = true;
            m_firstTurnVsvetluy = true;
            m_whistType = 1;
        }
        /// <summary>
        /// Sets the game type, the two integer codes and the bonus flag as one group. Each
        /// m_filters entry is replaced with a one-item list holding the matching value as a string,
        /// such as 1 becoming "1" and true becoming "1". Only the keys "sochi" and "soch" select
        /// the first group. Any other key, including null, selects the second.
        /// </summary>
        public override void useDefault(string key)
        {
            List<string> filterValuesList = null;
            if ((key == "sochi") || (key == "soch"))
            {
                m_gameType = 1;
                filterValuesList = new List<string> { "1" };
                m_filters["typegame"] = filterValuesList;

                m_raspasyProgress = 0;
                filterValuesList = new List<string> { "0" };
                m_filters["progress"] = filterValuesList;

                m_raspasyExit = 1;
                filterValuesList = new List<string>() { "1" };
                m_filters["exitpass"] = filterValuesList;

                m_bonusForPrikup = false;
                filterValuesList = new List<string>() { "0" };
                m_filters["bonuswidow"] = filterValuesList;
            }
            else
            {
                m_gameType = 2;
                filterValuesList = new List<string> { "2" };
                m_filters["typegame"] = filterValuesList;

                m_raspasyProgress = 2;
                filterValuesList = new List<string> { "2" };
                m_filters["progress"] = filterValuesList;

                m_raspasyExit = 2;
                filterValuesList = new List<string> { "2" };
                m_filters["exitpass"] = filterValuesList;

                m_bonusForPrikup = true;
                filterValuesList = new List<string> { "1" };
                m_filters["bonuswidow"] = filterValuesList;
            }
        }
        /// <summary>
        /// When g_currentFilter is set, that object is returned as is and none of the fields below
        /// are written. Otherwise a new "conditions" node holds the bet, the time pair and the four
        /// values that also key m_filters.
        /// </summary>
        public override LGData saveConditions()
        {
            if (g_currentFilter != null)
            {
                return (g_currentFilter);
            }
            LGData d = new LGData("conditions");
            d.attrAddInt("bets", m_bet);
            // Writes game time then turn time joined by '+'; with the constructor's values this is
            // "300+20".
            d.attrAddStr("times", m_timeGame.ToString() + '+' + m_timeTurn.ToString());
            d.attrAddInt("typegame", m_gameType);
            d.attrAddInt("progress", m_raspasyProgress);
            d.attrAddInt("exitpass", m_raspasyExit);
            d.attrAddBool("bonuswidow", m_bonusForPrikup, false);
            return (d);
        }
        /// <summary>
        /// Only the two listed keys change anything. The chip price is recomputed from the new bet,
        /// giving 500000 / 500 = 1000, but m_whistPriceList is not rebuilt.
        /// </summary>
        public override void overrideBet(string key)
        {
            if ((key == "piter5k") || (key == "pite5k"))
            {
                m_bet = 500000;
                m_betMax = 100000000;
                m_chipPrice = m_bet / m_chipCount;
            }
        }
        /// <summary>
        /// Applies a rule preset for game type codes 1, 2 or 3. Any other code leaves every field
        /// untouched. It does not assign m_gameType or m_pulyaDlina, so the caller sets the type
        /// separately.
        /// </summary>
        public void changeDefault(int gameType)
        {
            if (gameType == 1)
            {
                m_raspasyProgress = 0;
                m_raspasyExit = 1;
                m_whist10 = true;
                m_stalingrad = false;
                m_exitWithout3 = false;
                m_noWhistRaspasyExit = true;
                m_bonusForPrikup = false;
                m_raspasySlide = true;
                m_passPassWhist = true;
                m_firstTurnVsvetluy = true;
                m_whistType = 1;
            }
            else if (gameType == 2)
            {
                m_raspasyProgress = 2;
                m_raspasyExit = 2;
                m_whist10 = false;
                m_stalingrad = true;
                m_exitWithout3 = true;
                m_noWhistRaspasyExit = false;
                m_bonusForPrikup = true;
                m_raspasySlide = true;
                m_passPassWhist = true;
                m_firstTurnVsvetluy = false;
                m_whistType = 1;
            }
            else if (gameType == 3)
            {
                m_raspasyProgress = 4;
                m_raspasyExit = 1;
                m_whist10 = true;
                m_stalingrad = false;
                m_exitWithout3 = false;
                m_noWhistRaspasyExit = false;
                m_bonusForPrikup = true;
                m_raspasySlide = false;
                m_passPassWhist = true;
                m_firstTurnVsvetluy = false;
                m_whistType = 1;
            }
        }
        /// <summary>
        /// Builds label-to-value pairs in which each key is a localized label. Dictionary.Add
        /// throws if two labels come out as the same string.
        /// </summary>
        public override Dictionary<string, string> displayableFields()
        {
            Dictionary<string, string> ds = new Dictionary<string, string>();
            {
                string s = null;

                ds.Add(localizable("pref.info.dlina_puli"), m_pulyaDlina.ToString());

                s = "";
                // Codes outside 1 to 3 give an empty value, but the row is still added.
                if (m_gameType == 1)
                {
                    s = localizable("pref.info.sochi");
                }
                else if (m_gameType == 2)
                {
                    s = localizable("pref.info.piter");
                }
                else if (m_gameType == 3)
                {
                    s = localizable("pref.info.rostov");
                }
                ds.Add(localizable("pref.info.game_type"), s);

                s = "";
                if (m_raspasyProgress == 0)
                {
                    s = localizable("pref.info.raspasy_progress_no");
                }
                else if (m_raspasyProgress == 1)
                {
                    s = "1,2,3";
                }
                else if (m_raspasyProgress == 2)
                {
                    s = "2,4,6";
                }
                else if (m_raspasyProgress == 3)
                {
                    s = "2,4,8";
                }
                else if (m_raspasyProgress == 4)
                {
                    s = "2,2,2";
                }
                ds.Add(localizable("pref.info.raspasy_progress"), s);

                s = "";
                if (m_raspasyExit == 1)
                {
                    s = "6,6,6";
                }
                else if (m_raspasyExit == 2)
                {
                    s = "6,7,7";
                }
                else if (m_raspasyExit == 3)
                {
                    s = "6,7,8";
                }
                ds.Add(localizable("pref.info.raspasy_exit"), s);

                ds.Add(localizable("pref.info.whist10"), m_whist10 ? localizable("pref.info.whist10_yes") : localizable("pref.info.whist10_no"));
                ds.Add(localizable("pref.info.stalingrad"), m_stalingrad ? localizable("pref.info.stalingrad_yes") : localizable("pref.info.stalingrad_no"));
                ds.Add(localizable("pref.info.exit_without3"), m_exitWithout3 ? localizable("pref.info.exit_without3_yes") : localizable("pref.info.exit_without3_no"));
                ds.Add(localizable("pref.info.no_whist_raspasy_exit"), m_noWhistRaspasyExit ? localizable("pref.info.no_whist_raspasy_exit_yes") : localizable("pref.info.no_whist_raspasy_exit_no"));
                ds.Add(localizable("pref.info.bonus_for_prikup"), m_bonusForPrikup ? localizable("pref.info.bonus_for_prikup_yes") : localizable("pref.info.bonus_for_prikup_no"));
                ds.Add(localizable("pref.info.raspasy_skolzyachie"), m_raspasySlide ? localizable("pref.info.raspasy_skolzyachie_yes") : localizable("pref.info.raspasy_skolzyachie_no"));
                ds.Add(localizable("pref.info.pass_pass_whist"), m_passPassWhist ? localizable("pref.info.pass_pass_whist_yes") : localizable("pref.info.pass_pass_whist_no"));
                ds.Add(localizable("pref.info.first_turn_in_light"), m_firstTurnVsvetluy ? localizable("pref.info.first_turn_in_light_yes") : localizable("pref.info.first_turn_in_light_no"));
            }
            return (ds);
        }
        /// <summary>
        /// Builds a flat list of lines for the table info view. Each line is a localized prefix
        /// followed by the value. The boolean rules appear as a line only when they are true,
        /// unlike displayableFields, which always shows both states.
        /// </summary>
        public override List<string> displayableFields2()
        {
            List<string> list = new List<string>();
            {
                // The bet is divided by 100 with integer division before formatting, so 500000 is
                // shown as 5000 and any remainder is dropped.
                list.Add(localizable("pref.infotable.bet", "qq") + LGCommon.moneyFormatted(m_bet / 100));
                string whistPriceStr = "";
                // Prices under 100 are shown with two decimals after dividing by 100 as a double,
                // so 50 becomes 0.50 in the current culture's format. Larger prices use integer
                // division and the money formatter.
                if (m_chipPrice < 100)
                {
                    whistPriceStr = string.Format("{0:F2}", (m_table.m_chipPrice / 100d));
                }
                else
                {
                    whistPriceStr = LGCommon.moneyFormatted(m_table.m_chipPrice / 100);
                }
                list.Add(localizable("pref.infotable.whist_price") + whistPriceStr);

                // Each time is split into minutes and seconds, each padded to two digits. With 300
                // and 20 the line ends "05:00 / 00:20".
                list.Add(localizable("pref.infotable.time", "qq") + (m_timeGame / 60).ToString("00") + ":" + (m_timeGame % 60).ToString("00") + " / " + (m_timeTurn / 60).ToString("00") + ":" + (m_timeTurn % 60).ToString("00"));
                list.Add(localizable("pref.infotable.dlina_puli") + m_pulyaDlina.ToString());
                string gameTypeStr = "";
                if (m_gameType == 1)
                {
                    gameTypeStr = localizable("pref.infotable.sochi");
                }
                else if (m_gameType == 2)
                {
                    gameTypeStr = localizable("pref.infotable.piter");
                }
                else if (m_gameType == 3)
                {
                    gameTypeStr = localizable("pref.infotable.rostov");
                }
                // The game type line is added with no label prefix, so an unknown code adds an
                // empty string to the list.
                list.Add(gameTypeStr);

                string raspasyProgress = "";
                if (m_raspasyProgress == 0)
                {
                    raspasyProgress = localizable("pref.infotable.raspasy_progress_no");
                }
                else if (m_raspasyProgress == 1)
                {
                    raspasyProgress = "1,2,3";
                }
                else if (m_raspasyProgress == 2)
                {
                    raspasyProgress = "2,4,6";
                }
                else if (m_raspasyProgress == 3)
                {
                    raspasyProgress = "2,4,8";
                }
                else if (m_raspasyProgress == 4)
                {
                    raspasyProgress = "2,2,2";
                }
                list.Add(localizable("pref.infotable.raspasy_progress") + raspasyProgress);

                string raspasyExit = "";
                if (m_raspasyExit == 1)
                {
                    // These strings begin with a space, unlike the progress strings above, so they
                    // are separated from the label text.
                    raspasyExit = " 6,6,6";
                }
                else if (m_raspasyExit == 2)
                {
                    raspasyExit = " 6,7,7";
                }
                else if (m_raspasyExit == 3)
                {
                    raspasyExit = " 6,7,8";
                }
                list.Add(localizable("pref.infotable.raspasy_exit") + raspasyExit);

                // Only switches that are on add a line, so the length of the list varies with the
                // rules. For example, the type 2 preset from changeDefault adds stalingrad,
                // exit_without3, bonus_for_prikup, raspasy_skolzyachie and pass_pass_whist, and no
                // others.
                if (m_whist10)
                {
                    list.Add(localizable("pref.infotable.whist10"));
                }
                if (m_stalingrad)
                {
                    list.Add(localizable("pref.infotable.stalingrad"));
                }
                if (m_exitWithout3)
                {
                    list.Add(localizable("pref.infotable.exit_without3"));
                }
                if (m_noWhistRaspasyExit)
                {
                    list.Add(localizable("pref.infotable.no_whist_raspasy_exit"));
                }
                if (m_bonusForPrikup)
                {
                    list.Add(localizable("pref.infotable.bonus_for_prikup"));
                }
                if (m_raspasySlide)
                {
                    list.Add(localizable("pref.infotable.raspasy_skolzyachie"));
                }
                if (m_passPassWhist)
                {
                    list.Add(localizable("pref.infotable.pass_pass_whist"));
                }
                if (m_firstTurnVsvetluy)
                {
                    list.Add(localizable("pref.infotable.first_turn_in_light"));
                }
            }
            return (list);
        }
    }
}
