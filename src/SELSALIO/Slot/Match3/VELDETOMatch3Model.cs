using System.Collections.Generic;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Game.Slots;
using SELSALIO.Slot.Slots;

namespace SELSALIO.Slot.Match3
{
    /// <summary>
    /// Model of the match-3 bonus and gamble inside a slot: the board rules of
    /// VELDETOMatch3ModelBase with "/event/match3/" events, the slot's line bet as price, boosters
    /// won on the reels, and the gamble target of twice the staked win.
    /// </summary>
    public class VELDETOMatch3Model : VELDETOMatch3ModelBase
    {
        public const int BOOSTER_CELL_DEL = 1;
        public const int BOOSTER_LINE = 2;
        public const int BOOSTER_BOMB = 3;
        public const int BOOSTER_LIGHTNING = 4;
        public const int BOOSTER_SWAP_FAR = 5;
        public const int BOOSTER_STEPS = 6;

        public int m_bonusId;
        public LGData m_contextInfo;

        protected LGASlotTemplate m_lgaSlot;
        protected int m_price = 1;
        protected long m_winStart;
        protected long m_slotWin;
        protected int[] m_boosters = new int[BOOSTER_STEPS + 1];

        public VELDETOMatch3Model(LGASlotTemplate lgaSlot) : base("/event/match3/", 7)
        {
            m_lgaSlot = lgaSlot;
            eventSign(LGEM.eBoosterAdd, onBoosterAdd);
            eventSign("/event/slot/spin/Stop/win", onSpinStopWin);
            eventSign("/event/slot/gamble/start", onGambleStart);
            eventSign("/event/slot/match3/bonus/start", onBonusStart);
            eventSign("/event/slot/bonus/turn/make", onBonusTurnMake);
        }

        /// <summary>
        /// Starts a round from numbers: width, height, colours, price (the line bet), steps, steps
        /// that may turn into bombs, and optionally the win already held and the bonus or gamble id.
        /// </summary>
        public void initParam(int width, int height, int colors, int price, int steps, int insteadSteps, int win = 0, int winType = 0)
        {
            if (winType == VELDETOSlotModel.BONUS_TYPE_MATCH3 || winType == VELDETOSlotModel.GAMBLE_TYPE_MATCH3)
                m_bonusId = winType;
            sizeSet(width, height);
            m_colors = colors;
            m_price = price;
            m_steps = steps;
            m_insteadStepsMax = insteadSteps;
            // A gamble stakes the slot's last win unless the caller names it.
            m_winStart = (win > 0 || !isGamble()) ? win : m_slotWin;
            m_cachedColors = null;
            roundReset(steps, 0);
            gridRandom();
            eventSend("/event/match3/match3/init", this);
        }

        /// <summary>
        /// Starts or restores a round from the server's bonus info: the numbers of initParam as
        /// attributes (width, height, colors, price, steps, instead_steps, win), the steps already
        /// played (step), the score so far, and the board rows when a game is restored.
        /// </summary>
        public void initFromInfo(LGData info)
        {
            sizeSet(intAttr(info, "width", m_width), intAttr(info, "height", m_height));
            m_colors = intAttr(info, "colors", m_colors);
            m_price = intAttr(info, "price", m_price);
            m_steps = intAttr(info, "steps", m_steps);
            m_insteadStepsMax = intAttr(info, "instead_steps", m_steps);
            long win = info.isAttr("win") ? info.attrLong("win") : 0;
            m_winStart = (win > 0 || !isGamble()) ? win : m_slotWin;
            m_cachedColors = null;
            roundReset(m_steps - intAttr(info, "step", 0), intAttr(info, "score", 0));
            if (info.isAttr("board"))
                gridFromCodes(boardParse(info.attrStr("board")));
            else
                gridRandom();
            m_contextInfo = null;
            eventSend("/event/match3/match3/init", this);
        }

        protected int intAttr(LGData info, string name, int def)
        {
            return info.isAttr(name) ? info.attrInt(name) : def;
        }

        /// <summary>
        /// Rows split by ';'; a row with commas lists cell codes, otherwise one digit per cell.
        /// </summary>
        protected int[,] boardParse(string str)
        {
            int[,] board = new int[m_height, m_width];
            string[] rows = str.Split(';');
            for (int y = 0; y < rows.Length && y < m_height; y++)
            {
                string[] cells = rows[y].IndexOf(",") > 0 ? rows[y].Split(',') : null;
                int n = cells != null ? cells.Length : rows[y].Length;
                for (int x = 0; x < n && x < m_width; x++)
                    board[y, x] = LGCommon.stringToInt(cells != null ? cells[x] : rows[y][x].ToString());
            }
            return board;
        }

        public bool isBonus() { return m_bonusId == VELDETOSlotModel.BONUS_TYPE_MATCH3; }
        public bool isGamble() { return m_bonusId == VELDETOSlotModel.GAMBLE_TYPE_MATCH3; }
        public int price() { return m_price; }
        public long win() { return m_winStart + (long)m_score * m_price; }
        public long doublewin() { return isGamble() ? m_winStart * 2 : 0; }
        /// <summary>
        /// What the gamble pays: the win once it reaches the target, otherwise nothing.
        /// </summary>
        public long gambleWin() { return win() >= doublewin() ? win() : 0; }
        public int multi() { return VELDETOMatch3Combination.MULTI(m_levelMax); }
        public int insteadSteps() { return m_insteadSteps; }

        public bool isChestArtifact()
        {
            for (int i = 0; i < m_grid.f.Length; i++)
                if (m_grid.f[i] == F_CHEST)
                    return true;
            return false;
        }

        public VELDETOMatch3Cell get(int x, int y)
        {
            if (!isIn(x, y))
                return VELDETOMatch3Cell.NEW_NOT_CELL();
            return new VELDETOMatch3Cell(m_grid.c[y * m_width + x], m_grid.f[y * m_width + x]);
        }

        public bool swapBalls(int fx, int fy, int sx, int sy)
        {
            return turnMake(fx, fy, sx, sy);
        }

        public void stepPlus(int count)
        {
            m_step += count;
            eventSend(LGEM.eStepPlus, this);
        }

        public int boosterCount(int id) { return (id > 0 && id < m_boosters.Length) ? m_boosters[id] : 0; }
        public int boosterCellDelCount() { return boosterCount(BOOSTER_CELL_DEL); }
        public int boosterLineCount() { return boosterCount(BOOSTER_LINE); }
        public int boosterLightningCount() { return boosterCount(BOOSTER_LIGHTNING); }
        public int boosterSwapFarCount() { return boosterCount(BOOSTER_SWAP_FAR); }
        public int boosterStepsCount() { return boosterCount(BOOSTER_STEPS); }

        public void boosterUse(int id)
        {
            if (boosterCount(id) > 0)
                m_boosters[id]--;
        }

        /// <summary>
        /// Ends the model with its slot window: the board and round are dropped and no slot events
        /// reach it any more.
        /// </summary>
        public void clear()
        {
            eventUnsignAll();
            m_grid = new Grid(m_width * m_height);
            m_gridStart = m_grid.clone();
            m_gridEndStep = m_grid.clone();
            roundReset(0, 0);
            m_winStart = 0;
            m_contextInfo = null;
        }

        // A booster won on the reels is stored and its icon animated.
        protected void onBoosterAdd(LGEvent e)
        {
            VELDETOSlotSpinResultComb rc = e.m_data as VELDETOSlotSpinResultComb;
            if (rc == null || rc.boosterId() <= 0 || rc.boosterId() >= m_boosters.Length)
                return;
            m_boosters[rc.boosterId()]++;
            eventSend("/event/slot/booster/add/anim", rc);
        }

        protected void onSpinStopWin(LGEvent e)
        {
            VELDETOSlotSpinResult result = e.m_data as VELDETOSlotSpinResult;
            if (result != null)
                m_slotWin = result.win();
        }

        protected void onGambleStart(LGEvent e)
        {
            m_bonusId = VELDETOSlotModel.GAMBLE_TYPE_MATCH3;
        }

        protected void onBonusStart(LGEvent e)
        {
            m_bonusId = VELDETOSlotModel.BONUS_TYPE_MATCH3;
        }

        /// <summary>
        /// The server's answer to the match-3 turn carries the round's info, or the info kept from
        /// the context is used.
        /// </summary>
        protected void onBonusTurnMake(LGEvent e)
        {
            LGData bonus = e.m_data as LGData;
            if (!isBonus() && !isGamble())
                return;
            LGData info = (bonus != null && bonus.isNode("info")) ? bonus.node("info") : m_contextInfo;
            if (info != null)
                initFromInfo(info);
        }

        protected VELDETOMatch3Board boardMake(Grid g)
        {
            if (g == null)
                return null;
            VELDETOMatch3Board b = new VELDETOMatch3Board(m_width, m_height);
            for (int y = 0; y < m_height; y++)
                for (int x = 0; x < m_width; x++)
                    b.setCell(x, y, g.c[y * m_width + x], g.f[y * m_width + x]);
            return b;
        }

        protected override object resultMake(int level, List<Comb> combs, Grid start, Grid emptiness, Grid fill, List<int> insteadSteps)
        {
            List<VELDETOMatch3Combination> list = new List<VELDETOMatch3Combination>();
            foreach (Comb c in combs)
            {
                // This namespace's TYPE counts from ONE_CELL = 0.
                VELDETOMatch3Combination comb = new VELDETOMatch3Combination(level, (VELDETOMatch3Combination.TYPE)(c.type - 1), c.isSwap);
                foreach (int coord in c.coords)
                    comb.coordAdd(coord);
                if (c.isCombo)
                    comb.comboSet();
                list.Add(comb);
            }
            return new VELDETOMatch3CascadeResult(level, list, boardMake(start), boardMake(emptiness), boardMake(fill), insteadSteps);
        }

        protected override int resultScore(object result)
        {
            int s = 0;
            foreach (VELDETOMatch3Combination c in (result as VELDETOMatch3CascadeResult).combinations())
                s += c.score();
            return s;
        }
    }
}
