/*
 * Holds the state of one slot game: the machine layout that init reads from a data tree (lines,
 * positions, line groups, reels, symbols with cumulative probabilities, coins, combinations and
 * bonus parameters), the chosen line group and coin, free-round counters, the server's actions
 * string and recent win and loss statistics. The constructor subscribes handlers to the template's
 * context and turn events and to slot event paths, and clear unsubscribes the same set. Server
 * turns arrive through onTurnOffer and onTurnMake, which store values, update statistics and send
 * the result on as events. In local mode onSpin builds a result itself with spinResultCalc. Most
 * getters read collections that only init fills, so init must run first.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Common.File;

using SELSALIO.Game.Slots;

namespace SELSALIO.Slot.Slots
{
    /// <summary>
    /// Model shared by the slot's views through events; it reacts to events by the methods it
    /// subscribes in its constructor.
    /// </summary>
    public class VELDETOSlotModel : LGObject
    {

       

        /// <summary>
        /// Gamble kinds; GAMBLE_ID lists exactly these four values and is what the action checks
        /// compare against.
        /// </summary>
        public static readonly int GAMBLE_TYPE_HIGH_CARD = 1;
        public static readonly int GAMBLE_TYPE_COLOR_SUIT = 2;
        public static readonly int GAMBLE_TYPE_COLOR_UP = 4;
        public static readonly int GAMBLE_TYPE_MATCH3 = 20;

        /// <summary>
        /// Used by isGambleID, isActionBonus, getFirstBonusInActions, isActionGamble and
        /// getActionGamble to tell gamble entries from bonus entries in the comma-separated actions
        /// string.
        /// </summary>
        public static readonly List<int> GAMBLE_ID = new List<int>() { 1, 2, 4, 20};

        /// <summary>
        /// Bonus kinds; none of these values is in GAMBLE_ID, so isBonusID returns true for each of
        /// them.
        /// </summary>
        public static readonly int BONUS_TYPE_TREASURE = 3;
        public static readonly int BONUS_TYPE_RACEGAME = 7;
        public static readonly int BONUS_TYPE_TREASURYFIND = 8;
        public static readonly int BONUS_TYPE_FREESPIN_MULTI = 9;
        public static readonly int BONUS_TYPE_EXPANDING = 12;
        public static readonly int BONUS_TREASURY_QUEST = 13;
        public static readonly int BONUS_FREESPIN_QUEST = 14;

        public static readonly int BONUS_MULTI_ROULETTE = 15;
        public static readonly int BONUS_RGB = 17;
        public static readonly int BONUS_TYPE_MATCH3 = 19;
        public static readonly int BONUS_TYPE_WD = 21;

        public static bool isGambleID(int id)
        {
            return GAMBLE_ID.Contains(id);
        }

        /// <summary>
        /// Any positive id outside GAMBLE_ID counts as a bonus, so 5 or 100 also return true though
        /// no constant names them; 0 and negative ids return false.
        /// </summary>
        public static bool isBonusID(int id)
        {
            if (isGambleID(id)) return false;
            return id > 0;
        }



        /// <summary>
        /// Source of the game handle and of the three event keys; kept so clear can unsubscribe the
        /// same handlers.
        /// </summary>
        protected LGASlotTemplate m_lgaSlot;
        protected LGData m_data;

        /// <summary>
        /// Set to false in the constructor; when true, onSpin builds the spin result locally
        /// instead of waiting for a server turn.
        /// </summary>
        protected bool m_local;

        protected VELDETOSlotLines m_lines;
        protected List<VELDETOSlotPosition> m_positions;
        protected List<VELDETOSlotCoin> m_coins;
        /// <summary>
        /// Set in init to the last position whose coordinate count equals the number of visible
        /// window cells.
        /// </summary>
        protected VELDETOSlotPosition m_positionScatter;

        protected List<VELDETOSlotGroup> m_groups;

        /// <summary>
        /// Keyed by reel id minus one, which is why reel(id) takes a 1-based id.
        /// </summary>
        protected Dictionary<int, VELDETOSlotReel> m_reels;

        /// <summary>
        /// Read from the "prob" attribute of the symbols node; when true, spinResultCalc draws each
        /// symbol from the cumulative probabilities instead of reading the reel strip.
        /// </summary>
        protected bool m_isProb;
        /// <summary>
        /// Symbols in data order, each carrying the running probability sums set in init;
        /// probSymbol scans them in this order.
        /// </summary>
        protected List<VELDETOSlotSymbol> m_probs;
        protected Dictionary<int, VELDETOSlotSymbol> m_symbols;

        /// <summary>
        /// Keyed by combination id minus one; comb(id) takes the 1-based id.
        /// </summary>
        protected Dictionary<int, VELDETOSlotCombination> m_combinations;
        /// <summary>
        /// The same combinations ordered by pay, highest first.
        /// </summary>
        protected List<VELDETOSlotCombination> m_combinationSort;


        //позиция-барабан и строка барабана
        protected Dictionary<int, VELDETOSlotSymbolCoord> m_window;
        //количество фриспинов
        protected int m_freeround;
        /// <summary>
        /// Total rounds of the current free-round series; spinResultCalc resets it to zero when the
        /// remaining count reaches zero.
        /// </summary>
        protected int m_allround;
        /// <summary>
        /// Winnings over the free rounds, as given by the server's "winround" attribute.
        /// </summary>
        protected int m_winround;
        //множитель для фриспинов
        protected int m_multiplicator;

        protected int m_winBonus;
        /// <summary>
        /// Symbol id taken from "window.symbol_expanding" or from the bonus node's
        /// "turn.symbol_expanding"; set to 0 when a window carries no such attribute.
        /// </summary>
        protected int m_symbolExpanding;

        /// <summary>
        /// Result of the current spin; onSpinStart moves it into m_resultPrev and clears it before
        /// the next spin.
        /// </summary>
        protected VELDETOSlotSpinResult m_result;
        protected VELDETOSlotSpinResult m_resultPrev;

        /// <summary>
        /// 1-based index into m_coins; init picks it from the balance, and the plus and minus
        /// methods keep it in 1..coinCount().
        /// </summary>
        protected int m_coinCurrent = 1;
        //текущая группа линий
        protected int m_groupCurrent = 1;

        /// <summary>
        /// Counted at the end of init from the symbol flags.
        /// </summary>
        protected int m_bonusSymbolCount;
        protected int m_scatterSymbolCount;

        /// <summary>
        /// Win and bet of the last turn, copied from the "game" node by onTurnOffer and onTurnMake.
        /// </summary>
        protected int m_win;
        protected int m_bet;
        //бонус и id гамбла
        protected string m_actions;
        /// <summary>
        /// Previous actions string, shifted in by actionsSet so the "Prev" checks can compare the
        /// last two turns.
        /// </summary>
        protected string m_actionsPrev;
        //счет для back compatibility
        protected long m_localPoints;
        //ставка для gambl-a Large/Small который не имеет выигрыша и проигрыша
        //поэтому ему нужна запоминать ставку для отдачи
        protected int m_gambleBetFirst;

        /// <summary>
        /// Statistics lists hold the newest entry at index 0 because statisticsUpdate inserts at
        /// the front and nothing here removes entries. The constructor seeds each with ten values,
        /// so onSpinStart can read fixed indexes up to 5 from the first spin.
        /// </summary>
        private List<bool> m_isLossList;
        private List<bool> m_isBigWinList;
        private List<bool> m_isNormalWinList;
        /// <summary>
        /// Gains a true entry only in onBonusOrGambleEnd and a false entry only in statisticsUpdate
        /// when the win is below the bet, so its indexes do not line up with the other lists'
        /// spins.
        /// </summary>
        private List<bool> m_isUniqueWinList;
        /// <summary>
        /// Wins and bets per turn, newest first; the sums of their first 20 entries drive the last
        /// rule in onSpinStart.
        /// </summary>
        private List<int> m_wins;
        private List<int> m_bets;

        /// <summary>
        /// Becomes true only as the last step of init.
        /// </summary>
        private bool m_isInit;

        /// <summary>
        /// Built in init from the "games" entries whose combinations list has no "except".
        /// </summary>
        private List<VELDETOSlotBonusParam> m_bonusParams;

        public bool isInit()
        {
            return m_isInit;
        }

        public int symbolBonusCount()
        {
            return m_bonusSymbolCount;
        }

        public int symbolScatterCount()
        {
            return m_scatterSymbolCount;
        }

        /// <summary>
        /// Scans symbol ids 1..symbolCount() and returns the id of the num-th bonus symbol, or 0
        /// when there are fewer. Example: with bonus symbols at ids 4 and 9, num 1 gives 4, num 2
        /// gives 9 and num 3 gives 0. It expects ids to run from 1 without gaps, since symbolObject
        /// throws KeyNotFoundException for a missing id.
        /// </summary>
        public int symbolBonus(int num = 1)
        {
            int count = 0;
            for (int i = 0; i < symbolCount(); i++)
            {
                VELDETOSlotSymbol symbolObj = symbolObject(i + 1);
                if (symbolObj.isBonus())
                {
                    count++;
                }
                // Checked after the increment, so for num of 1 or more a match can only happen on
                // the symbol that was just counted.
                if (count == num)
                {
                    return symbolObj.id();    
                }
            }

            return 0;
        }

        /// <summary>
        /// Linear search by id; null when no parameter has that id.
        /// </summary>
        public VELDETOSlotBonusParam bonusParamFromId(int id)
        {
            foreach(VELDETOSlotBonusParam p in m_bonusParams)
            {
                if (p.id() == id)
                {
                    return p;
                }
            }
            return null;
        }

        public List<VELDETOSlotBonusParam> bonusParams()
        {
            return m_bonusParams;
        }

        /// <summary>
        /// Takes the payout of a finished bonus or gamble, overwrites the newest win entry with it
        /// and reclassifies the newest statistics entries against the newest bet. Example with bet
        /// 100: a payout of 250 or more counts as unique and big, 200 to 249 as big, 100 to 199 as
        /// normal. Below the bet the flags keep the values statisticsUpdate gave them. The event
        /// data must be a VELDETOSlotBonusOrGambleResult.
        /// </summary>
        protected void onBonusOrGambleEnd(LGEvent e)
        {
            int win = Convert.ToInt32((e.m_data as VELDETOSlotBonusOrGambleResult).win());
            m_wins[0] = win;
            Debug.LogWarning("onBonusEnd m_wins[0]=" + m_wins[0]);
            // The bet is scaled as a float, so the 2.5 factor is not rounded; bet 3 gives a
            // threshold of 7.5.
            if (m_wins[0] >= m_bets[0]* 2.5f) 
            {
                // Insert rather than assignment: a new true entry goes to the front and the
                // earlier newest entry moves to index 1.
                m_isUniqueWinList.Insert(0, true);
                m_isBigWinList[0] = true;
                m_isNormalWinList[0] = false;
                m_isLossList[0] = false;
            }
            else if (m_wins[0] >= m_bets[0] * 2) 
            {
                m_isUniqueWinList[0] = false;
                m_isBigWinList[0] = true;
                m_isNormalWinList[0] = false;
                m_isLossList[0] = false;

            } 
            else if (m_wins[0] >= m_bets[0]) 
            {
                m_isBigWinList[0] = false;
                m_isNormalWinList[0] = true;
                m_isLossList[0] = false;
            }
        }

        /// <summary>
        /// Counts consecutive losses from the newest entry and stops at the first non-loss; with
        /// the seeded list it returns 0.
        /// </summary>
        public int lossCount()
        {
            int lossNum = 0;
            for (int i = 0; i < m_isLossList.Count; i++)
            {
                if (m_isLossList[i] == false) break;
                lossNum++;
            }
            return lossNum;
        }

        public long points()
        {
            return m_localPoints;
        }

        /// <summary>
        /// File key for the persisted group; groupCurrentSet writes it and init reads it. Both keys
        /// are the same for every game handle.
        /// </summary>
        private string prefGroupCurrent()
        {
            return "paradise/group_current";
        }

        private string prefCoinCurrent()
        {
            return "paradise/coin_current";
        }

        /// <summary>
        /// Arguments are compared in reverse, so Sort puts the highest pay first; pays 5, 50 and 20
        /// sort to 50, 20, 5.
        /// </summary>
        private int compareComb(VELDETOSlotCombination c1, VELDETOSlotCombination c2)
        {
            return c2.pay().CompareTo(c1.pay());
        }

        public VELDETOSlotSpinResult result()
        {
            return m_result;
        }

        public VELDETOSlotSpinResult resultPrev()
        {
            return m_resultPrev;
        }

        public List<VELDETOSlotGroup> groupList()
        {
            return m_groups;
        }

        /// <summary>
        /// Returns null before init, when m_groups is still unset, and when no group has the id.
        /// </summary>
        public VELDETOSlotGroup group(int id)
        {
            if (m_groups == null) 
            {
                return null;
            }

            for(int i = 0; i < m_groups.Count; i++)
            {
                VELDETOSlotGroup g = m_groups[i];
                if(g.id() == id)
                {
                    return g;
                }
            }
            return null;
        }

        public List<VELDETOSlotGroup> groups()
        {
            return m_groups;
        }

        public VELDETOSlotPosition position(int id)
        {
            for(int i = 0; i < m_positions.Count; i++)
            {
                VELDETOSlotPosition p = m_positions[i];
                if(p.id() == id)
                {
                    return p;
                }
            }
            return null;
        }

        public List<VELDETOSlotPosition> positions()
        {
            return m_positions;
        }

        public VELDETOSlotLines lines()
        {
            return m_lines;
        }

        /// <summary>
        /// Treats the layout as paying all ways when at least 243 positions are defined.
        /// </summary>
        public bool isLinesAll()
        {
            //Все 243 линии
            return m_positions.Count >= 243;
        }

        public VELDETOSlotPosition positionScatter()
        {
            return m_positionScatter;
        }

        /// <summary>
        /// Throws KeyNotFoundException for an id that init did not load.
        /// </summary>
        public VELDETOSlotSymbol symbolObject(int id)
        {
            return m_symbols[id];
        }

        public Dictionary<int, VELDETOSlotSymbol> symbols()
        {
            return m_symbols;
        }

        public int symbolCount()
        {
            return m_symbols.Count;
        }

        public int reelCount()
        {
            return m_reels.Count;
        }

        /// <summary>
        /// Converts the 1-based id to the key used in init.
        /// </summary>
        public VELDETOSlotReel reel(int id)
        {
            return m_reels[id - 1];
        }

        /// <summary>
        /// Positions, that is the line ids, of the current group; throws if the current group id is
        /// not among the loaded groups.
        /// </summary>
        public List<int> groupCurrentList()
        {
            return group(m_groupCurrent).positions();
        }

        public int groupCurrent()
        {
            return m_groupCurrent;
        }

        public void groupCurrentPlus()
        {
            groupCurrentSet(m_groupCurrent + 1);
        }

        public void groupCurrentMinus()
        {
            groupCurrentSet(m_groupCurrent - 1);
        }

        /// <summary>
        /// Clamps the id to 1..groupCount() and saves it. With 3 groups, 5 becomes 3 and 0 becomes
        /// 1. The early return compares the unclamped id, so setting the current value again
        /// neither clamps nor writes the file.
        /// </summary>
        public void groupCurrentSet(int id)
        {
            if (id == m_groupCurrent)
            {
                return;
            }
            if (id >= groupCount())
            {
                id = groupCount();
            }
            else if (id < 1)
            {
                id = 1;
            }
            m_groupCurrent = id;
            // Written at once so the next init restores the same group.
            LGFileString file = new LGFileString();
            file.contentStringSet(m_groupCurrent.ToString());
            file.save(prefGroupCurrent());
        }

        public int groupCount()
        {
            return m_groups.Count;
        }

        public int linesCurrent()
        {
            return groupCurrentList().Count;
        }

        /// <summary>
        /// True when the line id is one of the current group's positions.
        /// </summary>
        public bool isLine(int id)
        {
            return groupCurrentList().LastIndexOf(id) >= 0;
        }

        /// <summary>
        /// The coin id is 1-based, matching m_coinCurrent.
        /// </summary>
        public VELDETOSlotCoin coin(int id)
        {
            return m_coins[id - 1];
        }

        public int coinCount()
        {
            return m_coins.Count;
        }

        public List<VELDETOSlotCoin> coinList()
        {
            return m_coins;
        }

        protected void saveCoinCurrent()
        {
            LGFileString file = new LGFileString();
            file.contentStringSet(m_coinCurrent.ToString());
            file.save(prefCoinCurrent());
        }

        /// <summary>
        /// The upper bound is the last coin; the value is saved even when the clamp left it
        /// unchanged.
        /// </summary>
        public void coinCurrentPlus()
        {
            m_coinCurrent++;
            if (m_coinCurrent > coinCount())
            {
                m_coinCurrent = coinCount();
            }
            saveCoinCurrent();
        }

        public void coinCurrentMinus()
        {
            m_coinCurrent--;
            if (m_coinCurrent < 1)
            {
                m_coinCurrent = 1;
            }
            saveCoinCurrent();
        }

        public int coinCurrent()
        {
            return m_coinCurrent;
        }

        /// <summary>
        /// Stores the id without clamping; an id outside 1..coinCount() makes coin() throw
        /// ArgumentOutOfRangeException later.
        /// </summary>
        public void coinCurrentSet(int id)
        {
            m_coinCurrent = id;
            saveCoinCurrent();
        }

        /// <summary>
        /// Bet per line is the price of the current coin.
        /// </summary>
        public int betLineCurrent()
        {
            return coin(m_coinCurrent).price();
        }

        /// <summary>
        /// A group with its own bet multiplies that bet by the line bet; otherwise the line bet is
        /// multiplied by the number of lines in the group. Example: coin price 2 with 20 lines
        /// gives 40; a group whose bet() is 25 gives 50.
        /// </summary>
        public int betCurrent()
        {
            if (group(m_groupCurrent).isBet())
            {
                return group(m_groupCurrent).bet() * betLineCurrent();
            }
            return betLineCurrent() * linesCurrent();
        }

        /// <summary>
        /// 1-based id, converted to the key used in init.
        /// </summary>
        public VELDETOSlotCombination comb(int id)
        {
            return m_combinations[id - 1];
        }

        public int combCount()
        {
            return m_combinations.Count;
        }

        /// <summary>
        /// Index 0 is the combination with the highest pay.
        /// </summary>
        public VELDETOSlotCombination combSort(int i)
        {
            return m_combinationSort[i];
        }

        /// <summary>
        /// Sum of the visible rows of all reels; 5 reels of 3 rows give 15.
        /// </summary>
        public int windowCount()
        {
            int count = 0;
            for (int i = 0; i < reelCount(); i++)
            {
                count += reel(i + 1).window();
            }
            return count;
        }

        /// <summary>
        /// Takes a 1-based window position; the map is keyed by position minus one.
        /// </summary>
        public VELDETOSlotSymbolCoord windowToPair(int pos)
        {
            return m_window[pos - 1];
        }

        //ищем позицию окна из барабана и строчки этого барабана
        //форма dr
        //d = drum
        //r = row
        public int pairToPos(int reel, int stroka)
        {
            // Scans keys 0..Count-1 and returns the 1-based position, or 0 when no cell matches.
            // The keys are contiguous when every reel shows the same number of rows.
            for (int i = 0; i < m_window.Count; i++)
            {
                VELDETOSlotSymbolCoord item = m_window[i];
                if (item.x == reel && item.y == stroka)
                {
                    return i + 1;
                }
            }
            return 0;
        }

        //Создаем словарь окна (позиция обл-ном окне) в соответсвии с барабаном (номер) и строчкой в
        //барабане (номер)
        //в таком порядке, поэтому будет работать поиск
        protected void createWindowTransform()
        {
            // Numbers window cells row by row across the reels. The first window row gets the
            // reel's highest row number, and the row number drops as irow rises. Example with 5
            // reels of 3 rows: reel 2 gives position 2 with row 3, position 7 with row 2 and
            // position 12 with row 1. Position 7 is stored at key 6, which is what windowToPair
            // and pairToPos read.
            m_window = new Dictionary<int, VELDETOSlotSymbolCoord>();
            for (int i = 1; i <= reelCount(); i++)
            {
                VELDETOSlotReel r = reel(i);

                int irow = 0;
                for (int row = r.window(); row > 0; row--)
                {
                    //открытое окно в обл-ном окне с учетом + позиция на _барабане_
                    int pos = i + irow * reelCount();
                    irow++;
                    m_window[pos - 1] = new VELDETOSlotSymbolCoord(i, row, pos);
                }
            }
        }

        /// <summary>
        /// Replaces all free-round values at once; a multiplier of 1 or less is stored as 1, so the
        /// multiplier never drops below 1.
        /// </summary>
        public void freeroundSet(int count, int countAll, int winAll, int mult)
        {
            m_freeround = count;
            m_allround = countAll;
            m_winround = winAll;
            m_multiplicator = mult > 1 ? mult : 1;
        }

        /// <summary>
        /// Extra rounds raise both the remaining count and the series total.
        /// </summary>
        public void freeroundAdd(int count)
        {
            m_freeround += count;
            m_allround += count;
        }

        public int freeround()
        {
            return m_freeround;
        }

        public int freeroundAll()
        {
            return m_allround;
        }

        public int multiplicator()
        {
            return m_multiplicator;
        }

        public int freeroundWin()
        {
            return m_winround;
        }

        public void symbolExpandingSet(int id)
        {
            m_symbolExpanding = id;
        }

        public int symbolExpanding()
        {
            return m_symbolExpanding;
        }

        public string actions()
        {
            return m_actions;
        }

        /// <summary>
        /// The old string becomes the previous one, so the round and bet checks can see the
        /// transition between two turns.
        /// </summary>
        public void actionsSet(string actions)
        {
            m_actionsPrev = m_actions;
            m_actions = actions;
        }

        /// <summary>
        /// Substring test, so "bet" anywhere counts. It is false whenever a non-gamble id is
        /// present: "bet,7" gives false and "bet,2" gives true.
        /// </summary>
        public bool isActionBet()
        {
            return m_actions.IndexOf("bet") >= 0 && !isActionBonus();
        }

        /// <summary>
        /// Since &amp;&amp; binds tighter than ||, each clause pairs a multiple of the bet with a
        /// minimum line count, and any clause is enough. Example: bet 50 on 9 lines with win 500 is
        /// 10 times the bet, so it returns true. On 25 lines a win of 400, 8 times the bet, is
        /// already enough. A win of 50 times the bet qualifies on any line count of 1 or more.
        /// </summary>
        public bool isBigwin()
        {
            if (m_result.win() >= betCurrent() * 8 && linesCurrent() >= 20
                    || m_result.win() >= betCurrent() * 10 && linesCurrent() >= 9
                    || m_result.win() >= betCurrent() * 20 && linesCurrent() >= 5
                    || m_result.win() >= betCurrent() * 50 && linesCurrent() >= 1)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Skips "bet" and "round" and returns the first positive entry that is not a gamble id.
        /// Entries that fail to parse become 0 and are skipped. Example: "bet,2,7" gives 7.
        /// </summary>
        public int bonusIdFromActions()
        {
            string[] splits = m_actions.Split(',');
            for (int i = 0; i < splits.Length; i++)
            {
                string act = splits[i];
                int val = 0;
                if( act == "bet" || act ==  "round")
                {
                    continue;
                }
                int.TryParse(act, out val);
                if( val > 0 )
                {
                    if( isBonusID(val) )
                    {
                        return val;
                    }
                }
            }
            return 0;
        }

        /// <summary>
        /// Substring test on the current actions.
        /// </summary>
        public bool isActionRound()
        {
            return m_actions.IndexOf("round") >= 0;
        }

        public bool isActionPrevRound()
        {
            // m_actionsPrev starts empty, so this and isActionPrevBet stay false until actionsSet
            // has run twice.
            return m_actionsPrev.IndexOf("round") >= 0;
        }

        public bool isActionPrevBet()
        {
            return m_actionsPrev.IndexOf("bet") >= 0;
        }

        /// <summary>
        /// True on the first bet turn after free rounds.
        /// </summary>
        public bool isActionBetAfterRound()
        {
            return isActionPrevRound() && isActionBet();
        }

        /// <summary>
        /// True on the first free round right after a bet turn.
        /// </summary>
        public bool isActionFirstRound()
        {
            return isActionRound() && isActionPrevBet();
        }

        /// <summary>
        /// With an id, any whole entry equal to it matches, gamble ids included, so
        /// isActionBonus(2) on "bet,2" is true. Without an id, any nonzero entry outside GAMBLE_ID
        /// matches. int.TryParse accepts leading and trailing spaces, so " 7" counts as 7.
        /// </summary>
        public bool isActionBonus(int id = 0)
        {
            if (id > 0)
            {
                string[] splits = m_actions.Split(',');
                for(int i = 0; i < splits.Length; i++)
                {
                    int sid = 0;
                    int.TryParse(splits[i], out sid);
                    if(id == sid )
                    {
                        return true;
                    }
                }
                return false;
            }
            string[] squadrats = m_actions.Split(',');
            for (int i = 0; i < squadrats.Length; i++)
            {
                int sid = 0;
                int.TryParse(squadrats[i], out sid);
                if (sid != 0 && !GAMBLE_ID.Contains(sid) )
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Unlike bonusIdFromActions, this returns negative entries too, since it only requires a
        /// nonzero value outside GAMBLE_ID.
        /// </summary>
        public int getFirstBonusInActions()
        {
            string[] squadrats = m_actions.Split(',');
            for (int i = 0; i < squadrats.Length; i++)
            {
                int sid = 0;
                int.TryParse(squadrats[i], out sid);
                if (sid != 0 && !GAMBLE_ID.Contains(sid))
                {
                   return sid;
                }
            }
            return 0;
        }

        /// <summary>
        /// Returns false on the first bet turn after free rounds, even when a gamble id is listed.
        /// </summary>
        public bool isActionGamble(int id = 0)
        {
            if (isActionBetAfterRound())
            {
                return false;
            }
            if (id > 0)
            {
                // Each comma-separated entry is compared as a whole number, as isActionBonus(id)
                // does for any id.
                return isActionBonus(id);
            }
            string[] splits = m_actions.Split(',');
            for (int i = 0; i < splits.Length; i++)
            {
                int sid = 0;
                int.TryParse(splits[i], out sid);
                if (sid != 0 && GAMBLE_ID.Contains(sid))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// First gamble id in the actions, or 0; also 0 on the first bet turn after free rounds.
        /// </summary>
        public int getActionGamble()
        {
            if (isActionBetAfterRound())
            {
                return 0;
            }
            string[] splits = m_actions.Split(',');
            for (int i = 0; i < splits.Length; i++)
            {
                int sid = 0;
                int.TryParse(splits[i], out sid);
                if (sid != 0 && GAMBLE_ID.Contains(sid))
                {
                    return sid;
                }
            }
            return 0;
        }

        public int win()
        {
            return m_win;
        }

        public int bet()
        {
            return m_bet;
        }

        /// <summary>
        /// Without an argument, or with 0, the current win is stored.
        /// </summary>
        public void gambleBetFirstSet(int bet = 0)
        {
            if (bet == 0)
            {
                bet = m_win;
            }
            m_gambleBetFirst = bet;
        }

        public int gambleBetFirst()
        {
            return m_gambleBetFirst;
        }

        /// <summary>
        /// Restores the current window from the context's "data.game.slot" turn. Unlike parseTurn,
        /// it neither updates the statistics nor sends the result event. The event data must be
        /// LGData.
        /// </summary>
        protected void onContext(LGEvent e)
        {
            LGData data = (e.m_data as LGData).node("data.game.slot");
            if (data != null)
            {
                LGData turn = data.clone("turn");
                if (turn.isNode("window"))
                {
                    if (turn.isAttr("window.symbol_expanding"))
                    {
                        symbolExpandingSet(turn.attrInt("window.symbol_expanding"));
                    }
                    else
                    {
                        symbolExpandingSet(0);
                    }
                    m_result = new VELDETOSlotSpinResult(this);
                    m_result.parseData(turn);
                }
            }
        }

        /// <summary>
        /// Sets win and bet before parseTurn, because statisticsUpdate inside it reads win() for
        /// this turn. The whole turn is logged only during free rounds.
        /// </summary>
        protected void onTurnMake(LGEvent e)
        {
            LGData data = e.m_data as LGData;
            if (isActionRound())
            {
                LGES.LogWarning("<turn_make>" + data.toString() + "</turn_make>");
            }
            LGData game = data.node("game");

            m_win = game.attrInt("win");
            m_bet = game.attrInt("bet");

            LGData turn = data.node("turn");
            if (turn == null)
                return;

            parseTurn(turn);
        }

        /// <summary>
        /// Builds the spin result and sends it on, then forwards any bonus node. For a bot spin the
        /// return leaves the method at once, so statistics, the result event and the bonus
        /// forwarding are all skipped.
        /// </summary>
        protected void parseTurn(LGData turn)
        {
            if (turn.isNode("window"))
            {
                if (turn.isAttr("window.symbol_expanding"))
                {
                    symbolExpandingSet(turn.attrInt("window.symbol_expanding"));
                }
                else
                {
                    symbolExpandingSet(0);
                }
                m_result = new VELDETOSlotSpinResult(this);
                m_result.parseData(turn);
                if (LGWSlot.isBotSpin())
                {
                    return;
                }
                statisticsUpdate();
                eventSend("/event/slot/spin/rResult", m_result);
            }

            if (turn.isNode("bonus"))
            {
                LGData bonus = turn.node("bonus");
                eventSend("/event/slot/bonus/turn/make", bonus);
            }
        }

        /// <summary>
        /// Adds one entry per list for the newest turn. Example with bet 100 on 20 lines: win 300
        /// is not a loss, is big (300 is at least 250) and normal (at least 70), and the unique
        /// list is untouched. Win 50 is neither big nor normal, and a false goes into the unique
        /// list. The big-win factor depends on the line count.
        /// </summary>
        protected void statisticsUpdate()
        {
            m_isLossList.Insert(0, this.win() == 0);
            if (linesCurrent() >= 15)
            {
                // Big win statistic if more than 2.5 times bet at 15+ lines
                m_isBigWinList.Insert(0, this.win() >= betCurrent() * 2.5f);
            }
            else if (linesCurrent() >= 5)
            {
                // Big win statistic if more than 4 times bet at 5-15 lines
                m_isBigWinList.Insert(0, this.win() >= betCurrent() * 4f);
            }
            else
            {
                // Big win statistic if more than 15 times bet less than 5 lines
                m_isBigWinList.Insert(0, this.win() >= betCurrent() * 15);
            }
            // Normal win statistic if more than 0.7 times bet
            m_isNormalWinList.Insert(0, this.win() >= betCurrent() * 0.7f);
            // Only false entries are added here; true entries come only from onBonusOrGambleEnd.
            if (this.win() < betCurrent()) m_isUniqueWinList.Insert(0, false);
            m_wins.Insert(0, this.win());
            m_bets.Insert(0, betCurrent());
        }

        /// <summary>
        /// Applies a server offer: the actions string ("" when the turn node is missing),
        /// free-round values, win and bet, and the expanding symbol of any bonus. It sends the
        /// freespin result event when rounds remain in the series or a "winround" attribute is
        /// present. The offer-end event is sent last, after every update.
        /// </summary>
        protected void onTurnOffer(LGEvent e)
        {
            LGData data = e.m_data as LGData;
            LGData turn = data.node("turn");
            if (turn != null)
            {
                actionsSet(turn.attrStr("actions"));
            }
            else
            {
                actionsSet("");
            }
            LGData game = data.node("game");
            if (game != null)
            {
                int itmpFreeround = game.attrInt("freeround");
                int itmpAllround = game.attrInt("allround");
                int itmpWinround = game.attrInt("winround");
                int itmpMult = game.attrInt("mult");

                m_win = game.attrInt("win");
                m_bet = game.attrInt("bet");

                freeroundSet(itmpFreeround, itmpAllround, itmpWinround, itmpMult);
                //считали и что-то в игре выиграни
                if (itmpAllround > 0 || game.isAttr("winround"))
                {
                    eventSend("/event/slot/freespin/result");
                }
            }
            LGData bonus = data.node("bonus");
            if (bonus != null)
            {
                this.symbolExpandingSet(bonus.attrInt("turn.symbol_expanding"));
                eventSend("/event/slot/bonus/turn/offer", bonus);
            }
            eventSend("/event/slot/turn/offer/end", data);
        }

        /// <summary>
        /// Server mode ignores this event; results then come through onTurnMake.
        /// </summary>
        protected void onSpin(LGEvent e)
        {
            if (m_local)
                spinResultCalc();
        }

        /// <summary>
        /// Resets local points to the session balance minus the current bet, replacing any earlier
        /// local total.
        /// </summary>
        protected void onSpinBetMinus(LGEvent e)
        {
            m_localPoints = LGApplication.app().session().balance() - betCurrent();
        }

        /// <summary>
        /// Adds the current result's win; does nothing before a result exists.
        /// </summary>
        protected void onSpinWinPlus(LGEvent e)
        {
            if (m_result != null)
            {
                m_localPoints += m_result.win();
            }
        }

        /// <summary>
        /// Builds a result locally. One free round is used first, and the series total is cleared
        /// when none remain. In probability mode each symbol of a column is redrawn until it
        /// differs from the symbols above it in that column. Otherwise the column is a run of
        /// consecutive strip symbols from a random start. The combinations are then evaluated and
        /// the result goes out on the same path as a server result.
        /// </summary>
        public void spinResultCalc()
        {
            if (freeround() > 0)
            {
                m_freeround--;
                if (m_freeround == 0)
                {
                    m_allround = 0;
                }
            }
            m_result = new VELDETOSlotSpinResult(this);
            bool scatterFlag = false;
            bool bonusFlag = false;
            bool match3Flag = false;
            VELDETOSlotSymbol bonus = null;
            foreach (int id in m_symbols.Keys)
            {
                if (m_symbols[id].isBonus())
                {
                    bonus = m_symbols[id];
                    if (bonus.prob(m_coinCurrent) > 0)
                    {
                        break;
                    }
                    bonus = null;
                }
            }

            for (int i = 0; i < reelCount(); i++)
            {
                VELDETOSlotReel rell = reel(i + 1);
                // With int arguments the upper bound is excluded, so the start index is
                // 0..symbolCount()-2. rell.symbol(pos + j) may reach past that, depending on how
                // VELDETOSlotReel handles the index.
                int pos = UnityEngine.Random.Range(0, rell.symbolCount() - 1);
                List<int> symbols = new List<int>();
                for (int j = 0; j < rell.window(); j++)
                {
                    if (m_isProb)
                    {
                        // The first cell draws freely, the second must differ from the first, and
                        // later cells must differ from the two above them. Example: 4, then
                        // redraws until it is not 4 (say 7), then one that is neither 7 nor 4.
                        if (j == 0)
                        {
                            symbols.Add(probSymbolNotRepeat());
                        }
                        else if (j == 1)
                        {
                            if (scatterFlag && bonus != null && i < 3)
                            {
                                symbols.Add(bonus.id());
                                if (bonus.id() == symbols[0])
                                {
                                    symbols[0] = probSymbolNotRepeat(bonus.id());
                                }
                            }
                            else
                            {
                                symbols.Add(probSymbolNotRepeat(symbols[0]));
                            }
                        }
                        else
                        {
                            symbols.Add(probSymbolNotRepeat(symbols[j - 1], symbols[j - 2]));
                        }
                        if (j == 2 & scatterFlag && bonus != null && i < 3 && bonus.isScatter())
                        {
                            if (UnityEngine.Random.Range(0f, 1f) < 0.5f)
                            {
                                int s = symbols[0];
                                symbols[0] = symbols[1];
                                symbols[1] = s;
                            }
                            if (UnityEngine.Random.Range(0f, 1f) < 0.5f)
                            {
                                int s = symbols[1];
                                symbols[1] = symbols[2];
                                symbols[2] = s;
                            }
                        }
                    }
                    else
                    {
                        // Cells of a column are consecutive strip entries starting at pos.
                        symbols.Add(rell.symbol(pos + j));
                    }
                }
                if (bonusFlag && i > 0)
                {
                    for (int j = 0; j < symbols.Count; j++)
                    {
                        VELDETOSlotSymbol smb = m_symbols[symbols[j]];
                        if (smb.isBonus())
                        {
                            if (j == 0)
                            {
                                symbols[0] = probSymbolNotRepeat(smb.id());
                            }
                            else if (j == 1)
                            {
                                symbols[1] = probSymbolNotRepeat(symbols[0], smb.id());
                            }
                            else
                            {
                                symbols[j] = probSymbolNotRepeat(symbols[j - 2], symbols[j - 1], smb.id());
                            }
                        }
                    }
                }
                // Reels are added with 1-based ids, matching reel(id).
                m_result.reelAdd(i + 1, symbols);
            }

            // Runs once all reels are added, so every column is present when the wins are
            // evaluated.
            m_result.combinationCalculation();

            if (match3Flag)
            {
                if (m_result.win() <= betCurrent())
                {
                    spinResultCalc();
                    return;
                }
            }
            // Same path parseTurn uses, so listeners handle local and server results alike.
            eventSend("/event/slot/spin/rResult", m_result);
        }

        /// <summary>
        /// Redraws until the symbol differs from every given id; the default 0 excludes nothing
        /// while no symbol has id 0. At least one symbol that can be drawn must lie outside the
        /// excluded ids, or the loop does not end.
        /// </summary>
        protected int probSymbolNotRepeat(int prev1 = 0, int prev2 = 0, int prev3 = 0)
        {
            int symb = 1;
            do
            {
                symb = probSymbol();
            }
            while (symb == prev1 || symb == prev2 || symb == prev3);

            return symb;
        }

        /// <summary>
        /// Picks the first symbol whose running sum for the current coin reaches a draw in 0..100.
        /// Example: probabilities 30, 50 and 20 give sums 30, 80 and 100, so a draw of 45 selects
        /// the second symbol. If the last sum is below the draw, it logs an error and returns 1.
        /// </summary>
        protected int probSymbol()
        {
            float prob = UnityEngine.Random.Range(0, 100f);
            for (int i = 0; i < m_probs.Count; i++)
            {
                VELDETOSlotSymbol s = m_probs[i];
                if (prob <= s.sum(m_coinCurrent))
                {
                    return s.id();
                }
            }
            Debug.LogError("probSymbol not found");
            return 1;
        }

        /// <summary>
        /// The event data must be a boxed long. The points go into the local total and are sent as
        /// a match-3 gamble result on the path this model also subscribes onBonusOrGambleEnd to.
        /// </summary>
        protected void onMatch3GambleResult(LGEvent e)
        {
            long points = (long)e.m_data;
            m_localPoints += points;
            VELDETOSlotBonusOrGambleResult result = new VELDETOSlotBonusOrGambleResult(GAMBLE_TYPE_MATCH3, points, null);
            eventSend("/event/slot/gamble/end", result);
        }

        /// <summary>
        /// Same as the gamble handler, but tagged with the match-3 bonus type and sent on the bonus
        /// end path.
        /// </summary>
        protected void onMatch3BonusResult(LGEvent e)
        {
            long points = (long)e.m_data;
            m_localPoints += points;
            VELDETOSlotBonusOrGambleResult result = new VELDETOSlotBonusOrGambleResult(BONUS_TYPE_MATCH3, points, null);
            eventSend("/event/slot/bonus/end", result);
        }

        /// <summary>
        /// Chooses a spin mode from the statistics and sends it with the reel spin event; the first
        /// matching rule wins. Free rounds always use 0. The rules then look at unique wins, big
        /// and normal wins, loss streaks of several lengths and recent normal wins. Last comes the
        /// ratio of wins to bets over the last 20 turns. The previous result is saved first.
        /// </summary>
        protected void onSpinStart(LGEvent e)
        {
            m_resultPrev = m_result;
            m_result = null;
            if (this.freeround() > 0)
            {
                eventSend("/event/slot/play/reel/spin", 0);
                return;
            }
            if (this.linesCurrent() >= 15)
            {
                // With 15 or more lines, a unique win among the four newest entries gives mode 4.
                if (m_isUniqueWinList[0] || m_isUniqueWinList[1] || m_isUniqueWinList[2] ||
                    m_isUniqueWinList[3])
                {
                    eventSend("/event/slot/play/reel/spin", 4);
                    return;
                }
            }

            if (m_isUniqueWinList[0] || m_isUniqueWinList[1] || m_isUniqueWinList[2] ||
                    m_isUniqueWinList[3] || m_isUniqueWinList[4])
            {
                eventSend("/event/slot/play/reel/spin", 4);
                return;
            }
            // Because && binds tighter than ||, this reads: big win at 0 or 1, or big at 2 with a
            // normal win at 0 to 2, or big at 3 with a normal win at 0 or 1. Any of these gives
            // mode 3.
            if (m_isBigWinList[0] || m_isBigWinList[1] || m_isBigWinList[2]
                    && (m_isNormalWinList[0] || m_isNormalWinList[1] || m_isNormalWinList[2]) ||
                    m_isBigWinList[3] && (m_isNormalWinList[0] || m_isNormalWinList[1]))
            {
                eventSend("/event/slot/play/reel/spin", 3);
                return;
            }

            // Long loss streaks give mode 5: four losses with 20 or more lines, five with 15 or
            // more, six with fewer than 15.
            if (this.linesCurrent() >= 20)
            {
                if (m_isLossList[0] && m_isLossList[1] && m_isLossList[2] && m_isLossList[3])
                {
                    eventSend("/event/slot/play/reel/spin", 5);
                    return;
                }
            }
            if (this.linesCurrent() >= 15)
            {
                if (m_isLossList[0] && m_isLossList[1] && m_isLossList[2] && m_isLossList[3]
                        && m_isLossList[4])
                {
                    eventSend("/event/slot/play/reel/spin", 5);
                    return;
                }
            }
            if (this.linesCurrent() < 15)
            {
                if (m_isLossList[0] && m_isLossList[1] && m_isLossList[2] && m_isLossList[3]
                        && m_isLossList[4] && m_isLossList[5])
                {
                    eventSend("/event/slot/play/reel/spin", 5);
                    return;
                }
            }
            // Shorter streaks give mode 1. With 15 or more lines that means losses at 0 and 1 plus
            // a loss at 2 or 3. With 5 or more lines it means three losses, and with any line
            // count four.
            if (this.linesCurrent() >= 15)
            {
                if (m_isLossList[0] && m_isLossList[1] && (m_isLossList[2]
                        || m_isLossList[3]))
                {
                    eventSend("/event/slot/play/reel/spin", 1);
                    return;
                }

            }
            if (this.linesCurrent() >= 5)
            {
                if (m_isLossList[0] && m_isLossList[1] && m_isLossList[2])
                {
                    eventSend("/event/slot/play/reel/spin", 1);
                    return;
                }
            }
            if (m_isLossList[0] && m_isLossList[1] && m_isLossList[2] && m_isLossList[3])
            {
                eventSend("/event/slot/play/reel/spin", 1);
                return;
            }
            if (m_isUniqueWinList[0] || m_isUniqueWinList[1] || m_isUniqueWinList[2] ||
                    m_isUniqueWinList[3] || m_isUniqueWinList[4])
            {
                eventSend("/event/slot/play/reel/spin", 4);
                return;
            }
            // A normal win among the four newest entries gives mode 2.
            if (m_isNormalWinList[0] || m_isNormalWinList[1] || m_isNormalWinList[2] ||
                    m_isNormalWinList[3])
            {
                eventSend("/event/slot/play/reel/spin", 2);
                return;
            }

            // count holds the sum of the newest 20 bets and bet the sum of the newest 20 wins;
            // with fewer than 20 entries a sum stays 0.
            float count = 0;
            float bet = 0;
            if (m_bets.Count >= 20)
            {
                for (int i = 0; i < 20; i++)
                {
                    count += m_bets[i];
                }
            }
            if (m_wins.Count >= 20)
            {
                for (int i = 0; i < 20; i++)
                {
                    bet += m_wins[i];
                }
            }

            // Win-to-bet ratio, or 1 when no bets were summed. Example: bets totalling 2000 and
            // wins totalling 1000 give 0.5.
            float probCount;
            if (count > 0)
            {
                probCount = bet / count;
            }
            else
            {
                probCount = 1f;
            }

            // Below 0.7 the modes are 5, 1 and 2 with chances of about 60, 20 and 20 percent: 5
            // when the first draw is at least 0.4, else 1 when the second is at least 0.5, else 2.
            if (probCount < 0.7)
            {
                if (UnityEngine.Random.Range(0f, 1f) >= 0.4)
                {
                    eventSend("/event/slot/play/reel/spin", 5);
                    return;
                }
                if (UnityEngine.Random.Range(0f, 1f) >= 0.5)
                {
                    eventSend("/event/slot/play/reel/spin", 1);
                    return;
                }
                eventSend("/event/slot/play/reel/spin", 2);
                return;
            }
            // The int overload of Random.Range excludes its upper bound, so this sends 1.
            eventSend("/event/slot/play/reel/spin", UnityEngine.Random.Range(1, 2));
        }

        /// <summary>
        /// Unsubscribes exactly the handlers the constructor subscribes; the template's three only
        /// when a template is set.
        /// </summary>
        public void clear()
        {
            if (m_lgaSlot != null)
            {
                eventUnsign(m_lgaSlot.eventContext, onContext);
                eventUnsign(m_lgaSlot.eventTurnRecv, onTurnMake);
                eventUnsign(m_lgaSlot.eventTurnOffer, onTurnOffer);
            }
            eventUnsign("/event/slot/spin/Start", onSpinStart);
            eventUnsign("/event/slot/spin/", onSpin);
            eventUnsign("/event/slot/spin/bet/minus", onSpinBetMinus);
            eventUnsign("/event/slot/spin/win/plus", onSpinWinPlus);
            eventUnsign("/event/slot/match3/gamble/result", onMatch3GambleResult);
            eventUnsign("/event/slot/match3/bonus/result", onMatch3BonusResult);

            eventUnsign("/event/slot/gamble/end", onBonusOrGambleEnd);
            eventUnsign("/event/slot/bonus/end", onBonusOrGambleEnd);
        }

        //название игры
        private string m_handle;
        /// <summary>
        /// Display name taken from the names map, or "Slot Game" for an unknown handle.
        /// </summary>
        private string m_name;

        public string handle()
        {
            return m_handle;
        }

        public string name()
        {
            return m_name;
        }

        /// <summary>
        /// Built on first read of names; maps game handles to display names.
        /// </summary>
        public static Dictionary<string, string> m_names;

        public static Dictionary<string, string> names
        {
            get
            {
                if (m_names == null)
                {
                    namesSet();
                }
                return m_names;
            }
        }

        /// <summary>
        /// Dictionary.Add throws on a repeated key, so each handle may appear only once here.
        /// </summary>
        private static void namesSet()
        {
            m_names = new Dictionary<string, string>();
            m_names.Add("slots_paradise", "Paradise Island");
            m_names.Add("slots_kingocean", "King of the Ocean");
            m_names.Add("slots_sphinx", "Gold Sphinx");
            m_names.Add("slots_aztecs", "The Secrets Of Aztecs");
            m_names.Add("slots_treasuryfind", "Pirate Island");
            m_names.Add("slots_snowqueen", "Snow Queen");
            m_names.Add("slots_gnomes", "Emerald Hills");
            m_names.Add("slots_gusar", "Hussar Rzhevsky");
            m_names.Add("slots_mystery", "Myseum of Mystery");
            m_names.Add("slots_piracyattack", "Piracy Attack");
            m_names.Add("slots_wd", "Walking Death");
            m_names.Add("slots_cleo", "Cleopatra");
        }

        /// <summary>
        /// Reads the handle and name from the template and subscribes every handler before init
        /// runs. It then seeds the statistics and counters, so events that arrive early find the
        /// lists filled.
        /// </summary>
        public VELDETOSlotModel(LGASlotTemplate lgaSlot)
        {
            m_lgaSlot = lgaSlot;
            m_local = false;

            m_isInit = false;

            m_symbolExpanding = 0;

            m_handle = lgaSlot.gameHandle();

            if (names.ContainsKey(m_handle))
            {
                m_name = names[m_handle];
            }
            else
            {
                m_name = "Slot Game";
            }

            eventSign(m_lgaSlot.eventContext, onContext);
            eventSign(m_lgaSlot.eventTurnRecv, onTurnMake);
            eventSign(m_lgaSlot.eventTurnOffer, onTurnOffer);
            eventSign("/event/slot/spin/Start", onSpinStart);
            eventSign("/event/slot/spin/", onSpin);
            eventSign("/event/slot/spin/bet/minus", onSpinBetMinus);
            eventSign("/event/slot/spin/win/plus", onSpinWinPlus);
            eventSign("/event/slot/match3/gamble/result", onMatch3GambleResult);
            eventSign("/event/slot/match3/bonus/result", onMatch3BonusResult);

            eventSign("/event/slot/gamble/end", onBonusOrGambleEnd);
            eventSign("/event/slot/bonus/end", onBonusOrGambleEnd);

            // Seeded so no rule in onSpinStart fires at once except the normal-win one. The newest
            // loss entry is false and no big or unique entry is true, so the first non-free spin
            // gets mode 2 from the normal[0] true seed.
            m_isLossList = new List<bool>() { false, true, false, true, false, true, false, true, false, true };
            m_isBigWinList = new List<bool>() { false, false, false, false, false, false, false, false, false, false };
            m_isNormalWinList = new List<bool>() { true, false, false, false, false, false, false, false, false, false };
            m_isUniqueWinList = new List<bool>() { false, false, false, false, false, false, false, false, false, false };
            // One entry each, so onBonusOrGambleEnd can write index 0 before any turn; with bet 1
            // its thresholds are 2.5, 2 and 1.
            m_wins = new List<int>() { 0 };
            m_bets = new List<int>() { 1 };

            m_bonusParams = new List<VELDETOSlotBonusParam>();

            // Starting local points, used until onSpinBetMinus takes the balance from the session.
            m_localPoints = 10000;

            m_freeround = 0;
            m_allround = 0;
            m_winround = 0;
            m_multiplicator = 1;
            m_winBonus = 0;

            m_actions = "";
            m_actionsPrev = "";
        }

        public bool isLocal()
        {
            return m_local;
        }

        /// <summary>
        /// Reads the machine description in a fixed order. Groups come before the saved group, and
        /// reels before windowCount, which finds the scatter position. Symbols come before
        /// combinations, which record pays on them. Coins and groups come before the coin choice,
        /// which calls betCurrent. Combinations come before the games that link to them, and reels
        /// before the window map.
        /// </summary>
        public void init(LGData data)
        {
            m_data = data;
            LGData lines = m_data.node("lines");
            m_lines = new VELDETOSlotLines(lines);

            LGData positions = m_data.node("positions");
            m_positions = new List<VELDETOSlotPosition>();
            for (int i = 0; i < positions.nodeCount(); i++)
            {
                VELDETOSlotPosition position = new VELDETOSlotPosition(positions.node(i));
                m_positions.Add(position);
            }

            m_groups = new List<VELDETOSlotGroup>();
            LGData groups = m_data.node("groups");
            for (int i = 0; i < groups.nodeCount(); i++)
            {
                VELDETOSlotGroup group = new VELDETOSlotGroup(groups.node(i));
                m_groups.Add(group);
            }
            // Restores the saved group; a stored 0 becomes 1, and with no saved file the last
            // group is used. The restored value is not clamped to groupCount().
            LGFileString file = new LGFileString();
            if (file.load(prefGroupCurrent()))
            {
                m_groupCurrent = LGCommon.stringToInt(file.contentString());
                if (m_groupCurrent == 0) m_groupCurrent = 1;
            }
            else
            {
                m_groupCurrent = groupCount();
            }

            LGData reels = m_data.node("drums");
            m_reels = new Dictionary<int, VELDETOSlotReel>();
            for (int i = 0; i < reels.nodeCount(); i++)
            {
                VELDETOSlotReel reel = new VELDETOSlotReel(reels.node(i));
                // Keyed by id minus one so reel(id) can take 1-based ids.
                m_reels.Add(reel.id() - 1, reel);
            }

            //позиция со всеми видимыми скаттерами
            for (int i = 0; i < m_positions.Count; i++)
            {
                // The loop keeps going after a match, so the last matching position wins.
                VELDETOSlotPosition position = m_positions[i];
                if (position.coordCount() == windowCount())
                {
                    m_positionScatter = position;
                }
            }

            LGData symbols = m_data.node("symbols");
            if (symbols.isAttr("prob"))
            {
                m_isProb = symbols.attrBool("prob");
            }
            else
            {
                m_isProb = false;
            }
            m_symbols = new Dictionary<int, VELDETOSlotSymbol>();
            // Builds running sums per coin. Each symbol's sum for a coin is the previous symbol's
            // sum plus its own probability. Example for one coin with A 30, B 50, C 20: the sums
            // are 30, 80 and 100, which probSymbol compares against its draw.
            List<double> sumProbs = new List<double>();
            m_probs = new List<VELDETOSlotSymbol>();
            for (int i = 0; i < symbols.nodeCount(); i++)
            {
                VELDETOSlotSymbol symbol = new VELDETOSlotSymbol(symbols.node(i));
                m_symbols.Add(symbol.id(), symbol);

                VELDETOSlotSymbol prev = i > 0 ? m_probs[i - 1] : null;
                sumProbs.Clear();

                for (int j = 0; j < symbol.probCount(); j++)
                {
                    double tmp = i > 0 ? prev.sum(j + 1) : 0;
                    sumProbs.Add(tmp + symbol.prob(j + 1));
                }
                symbol.sumSet(sumProbs);
                m_probs.Add(symbol);
            }

            LGData coins = m_data.node("coins");
            m_coins = new List<VELDETOSlotCoin>();
            for (int i = 0; i < coins.nodeCount(); i++)
            {
                VELDETOSlotCoin coin = new VELDETOSlotCoin(coins.node(i));
                m_coins.Add(coin);
            }
            LGFileString file_coins = new LGFileString();
            if (file_coins.load(prefCoinCurrent()))
            {
                m_coinCurrent = LGCommon.stringToInt(file_coins.contentString());
                if (m_coinCurrent == 0) m_coinCurrent = 1;
            }
            else
            {
                m_coinCurrent = 1;
            }

            // Starts at coin 1 and steps up until the bet reaches the balance divided by 10000,
            // stopping at the last coin. Example: balance 500000 gives 50. With 20 lines and
            // prices 1, 2 and 5, the bets are 20, 40 and 100, so the third coin is chosen.
            m_coinCurrent = 1;
            int coin_game_id = (int)(LGApplication.app().session().balance() / 100 / 100);
            while (betCurrent() < coin_game_id)
            {
                m_coinCurrent++;
                if (m_coinCurrent >= coinCount())
                {
                    m_coinCurrent = coinCount();
                    break;
                }
            }

            m_combinations = new Dictionary<int, VELDETOSlotCombination>();
            m_combinationSort = new List<VELDETOSlotCombination>();
            LGData combinations = m_data.node("combinations");
            for (int i = 0; i < combinations.nodeCount(); i++)
            {
                VELDETOSlotCombination c = new VELDETOSlotCombination(combinations.node(i), this);
                m_combinations.Add(c.id() - 1, c);
                m_combinationSort.Add(c);
                // When a combination starts and ends with the same symbol, its pay is recorded on
                // that symbol for that length. A four-symbol combination of symbol 5 paying 100
                // calls paySet(4, 100) on symbol 5.
                int symbol = c.symbol(0);
                int count = c.symbolCount();
                int finSymbol = c.symbol(count-1);
                if (symbol == finSymbol)
                {
                    symbolObject(symbol).paySet(count, c.pay());
                }
            }
            // Sorted once all combinations are loaded, highest pay first.
            m_combinationSort.Sort(compareComb);

            // Each game entry lists combination ids separated by commas, such as "3,4,5". Entries
            // containing "except" are skipped. Otherwise every id is parsed with int.Parse, which
            // throws FormatException on text that is not a number. Each listed combination is
            // linked to the new bonus parameter.
            LGData games = m_data.node("games");
            for (int i = 0; i < games.nodeCount(); i++)
            {
                LGData b = games.node(i);
                int bonusId = b.attrInt("id");
                string bonusInfo = b.attrStr("info");
                string bonusCombinations = b.attrStr("combinations");
                string[] splits = bonusCombinations.Split(',');
                List<int> combinationIds = new List<int>();
                if (bonusCombinations.LastIndexOf("except") < 0)
                {
                    for (int j = 0; j < splits.Length; j++)
                    {
                        combinationIds.Add(int.Parse(splits[j]));
                    }
                    VELDETOSlotBonusParam param = new VELDETOSlotBonusParam(bonusId, bonusInfo, combinationIds);
                    for (int j = 0; j < splits.Length; j++)
                    {
                        VELDETOSlotCombination comp = comb(int.Parse(splits[j]));
                        comp.bonusSet(param);
                        LGES.Log("c.bonusSet " + comp.id() + "::" + param.id() +" "+comp.isBonus());
                    }
                    m_bonusParams.Add(param);
                }

               
            }

            // Counted from the symbol flags; a symbol can add to both counts.
            m_bonusSymbolCount = 0;
            m_scatterSymbolCount = 0;
            foreach (int symbolId in m_symbols.Keys)
            {
                if (m_symbols[symbolId].isBonus())
                {
                    m_bonusSymbolCount++;
                }
                if (m_symbols[symbolId].isScatter())
                {
                    m_scatterSymbolCount++;
                }
            }

            // Needs the reels loaded, so it runs last before the model is marked ready.
            createWindowTransform();

            m_isInit = true;
        }
    }
}
