/*
 * Holds one spin's outcome: the symbols on each reel, the matched combinations, the total win,
 * extra rounds, match-3 bonus steps and the cells where double and triple symbols sit. Results are
 * built either by combinationCalculation, which matches the model's combinations against the
 * window locally, or by parseData, which reads a server turn node. Both list combinations as line
 * wins first, then scatters, then bonus lines, and both finish with stepsCalc and boosterCalc;
 * only parseData also runs posMultiCalc. The model supplies the coordinate mapping, symbol
 * objects, bet and free-round counter. The stop-sound helpers read reels that are already filled
 * to count bonus or scatter symbols up to a given reel.
 */
using System.Collections.Generic;
using SELSALIO.Common;
using UnityEngine;

namespace SELSALIO.Slot.Slots 
{
    public class VELDETOSlotSpinResult : LGObject
    {
        private VELDETOSlotModel m_model;

        /// <summary>
        /// Maps a reel id, starting at 1, to that reel's rows; 1-based row y is stored at list
        /// index y-1.
        /// </summary>
        private Dictionary<int, List<int>> m_reels;
        /// <summary>
        /// Filled by windowCreate, so the symbol at window position n sits at index n-1.
        /// </summary>
        private List<int> m_window;
        /// <summary>
        /// Holds the first cell of each double-symbol placement and is filled by posMultiCalc;
        /// m_posTriple holds the same for triples.
        /// </summary>
        private List<int> m_posDouble;
        private List<int> m_posTriple;


        private List<VELDETOSlotSpinResultComb> m_combinations;
        private Dictionary<int, VELDETOSlotBonusParam> m_bonus;
        /// <summary>
        /// The sum of the combination wins, plus m_winExpanding when parseData finds an expanding
        /// node.
        /// </summary>
        private int m_win; 
        private int m_addRound;
        private int m_symbolExpanding; 
        private int m_winExpanding;
        private int m_combExpanding;
        /// <summary>
        /// Starts at 1, and parseData replaces it only when the mult attribute is positive.
        /// </summary>
        private int m_multiplicator;
        private bool m_isBonusMatch3;
        /// <summary>
        /// Only meaningful while m_isBonusMatch3 is true, because steps() returns 0 otherwise.
        /// </summary>
        private int m_match3Steps;
        private VELDETOSlotBonusParam m_bonusParam;

        public VELDETOSlotSpinResult(VELDETOSlotModel model) {
            m_model = model;

            m_reels = new Dictionary<int, List<int>>();
            m_bonus = new Dictionary<int, VELDETOSlotBonusParam>();

            m_combinations = new List<VELDETOSlotSpinResultComb>();
            m_posDouble = new List<int>();
            m_posTriple = new List<int>();

            m_win = 0;
            m_addRound = 0;
            m_winExpanding = 0;
            m_symbolExpanding = 0;
            m_combExpanding = 0;
            m_multiplicator = 1;
            m_isBonusMatch3 = false;
        }

        //-----------------------------------------------------

        public void reelAdd(int id, List<int> r) {
            // Dictionary.Add throws if a reel with this id was already added.
            m_reels.Add(id, r);
        }

        public List<int> reel(int id) {
            // Throws KeyNotFoundException for an id that was never added or filled by parseData.
            return m_reels[id];
        }

        public int reelCount() {
            return m_reels.Count;
        }

        //-----------------------------------------------------

        public int combinationCount() {
            return m_combinations.Count;
        }

        /// <summary>
        /// Index i follows the order in which the combinations were built: line wins, then
        /// scatters, then bonus lines.
        /// </summary>
        public VELDETOSlotSpinResultComb combination(int i) {
            return m_combinations[i];
        }

        public int win() {
            return m_win;
        }

        public int addRound() {
            return m_addRound;
        }

        public int multiplicator() {
            return m_multiplicator;
        }

        public int winExpanding() {
            return m_winExpanding;
        }

        public int combExpanding() {
            return m_combExpanding;
        }

        public int symbolExpanding() {
            return m_symbolExpanding;
        }

        public bool isBonusMatch3() {
            return m_isBonusMatch3;
        }

        public int steps() {
            if (m_isBonusMatch3) {
                return m_match3Steps;
            }
            return 0;
        }

        /// <summary>
        /// Null unless stepsCalc found a match-3 bonus combination.
        /// </summary>
        public VELDETOSlotBonusParam bonusParam() {
            return m_bonusParam;
        }

        public int posDouble(int i) {
            return m_posDouble[i];
        }

        public int posTriple(int i) {
            return m_posTriple[i];
        }

        public bool isDouble() {
            return m_posDouble.Count > 0;
        }

        public bool isTripple() {
            return m_posTriple.Count > 0;
        }


        //-----------------------------------------------------

        public bool isPosDouble(int pos) {
            if (m_posDouble.Count == 0) {
                return false;
            }
            // Positions are compared against the first cell of each placement only, not every cell
            // it covers.
            return m_posDouble.IndexOf(pos) >= 0;
        }

        //---
        public bool isPosTriple(int pos) {
            if (m_posTriple.Count == 0) {
                return false;
            }
            return m_posTriple.IndexOf(pos) >= 0;
        }

        //-----------------------------------------------------

        public VELDETOSlotModel model() { 
            return m_model; 
        }

        //-----------------------------------------------------




        protected void stepsCalc() {
            // Adds up the steps of every bonus combination whose bonus parameter is match-3, and
            // keeps the parameter with the most steps. The replacement test is strictly greater,
            // so on a tie the first one stays. Example: steps 2, 3 and 3 give a total of 8, and
            // the parameter kept is the first one with 3.
            m_isBonusMatch3 = false;
            m_match3Steps = 0;
            m_bonusParam = null;

            for (int i = 0; i < combinationCount(); i++) {
                VELDETOSlotSpinResultComb rc = combination(i);
                VELDETOSlotCombination c = m_model.comb(rc.id());
                if (c.isBonus() == true) {
                    if (c.bonusParam().isBonusMatch3()) {
                        m_isBonusMatch3 = true;
                        m_match3Steps+=c.bonusParam().steps();
                        if (m_bonusParam == null) {
                            m_bonusParam = c.bonusParam();
                        }
                        else
                        if (c.bonusParam().steps() > m_bonusParam.steps()) {
                            m_bonusParam = c.bonusParam();
                        }

                    }
                }
            }
        }

        /// <summary>
        /// Each booster combination receives its booster id, and the add event is sent, only when
        /// that id is at most the model's coinCurrent(). Otherwise the combination keeps booster id
        /// 0.
        /// </summary>
        protected void boosterCalc() {
            for (int i = 0; i < combinationCount(); i++) {
                VELDETOSlotSpinResultComb rc = combination(i);
                VELDETOSlotCombination c = m_model.comb(rc.id());

                if (c.isBooster()) { 
                    int boosterId = c.booster();
                    if (boosterId <= m_model.coinCurrent()) { 
                        rc.boosterIdSet(boosterId);
                        eventSend("/event/match3/booster/add",rc);
                        Debug.Log("boosterCalc "+boosterId.ToString());
                    }
                }

            }
        }

        //-----------------------------------------------------

        public Dictionary<int, VELDETOSlotBonusParam> bonus() {
            // Returns the live dictionary, so changes made by callers affect this result.
            return m_bonus;
        }

        //-----------------------------------------------------
        /// <summary>
        /// reels count with bonus
        /// </summary>
        public int stopSoundBonus(int reelId, int symbolBonusId = 0) {
            // Counts bonus symbols on reels 1 through reelId, or only those whose id equals
            // symbolBonusId when it is nonzero, and remembers the last matching symbol. The count
            // is returned only if reelId itself shows such a symbol; otherwise the result is 0.
            int result = 0;
            VELDETOSlotSymbol symbol = null;
            
            // i runs from 0 to reelId-1, so reel(i + 1) covers reel ids 1 through reelId,
            // including the reel being tested.
            for (int i = 0; i < reelId; i++) {
                List<int> reelSymbols = reel(i + 1);
                for (int j = 0; j < reelSymbols.Count; j++) {
                    VELDETOSlotSymbol s = m_model.symbolObject(reelSymbols[j]);
                    if (symbolBonusId == 0) {
                        if (s.isBonus()) {
                            result++;
                            symbol = s;
                        }
                    }
                    else {
                        if (s.isBonus() && s.id() == symbolBonusId) {
                            result++;
                            symbol = s;
                        }
                    }
                }
            }
            
            List<int> r = reel(reelId);
            bool isStop = false;
            for (int i = 0; i < r.Count; i++) {
                VELDETOSlotSymbol s = m_model.symbolObject(r[i]);
                // With symbolBonusId 0 any bonus symbol counts; otherwise only one with that exact
                // id does.
                if (s.isBonus() == true && symbolBonusId == 0) {
                    isStop = true;
                }
                else 
                if (s.isBonus() == true && symbolBonusId == s.id()) {
                    isStop = true;
                }
            }

            // we need at least one bonus before this reel
            if (isStop && result > 0) {

                // if it is a wild bonus we just need 1 wild to start stop animation
                if (symbol != null && symbol.isScatter() == false) {
                    if (result == reelId)
                        return result;
                }
                // if it's a scatter we need to find if we have enough scatters to win
                // e.g. we need 3 - we have already found 2 and there are 4 reels left
                else if (result + (m_reels.Count - reelId) >= 3) {
                    return result;
                }
            }

            return 0;
        }

        //-----------------------------------------------------
        /// <summary>
        /// reels count with scatter
        /// </summary>
        public int stopSoundScatter(int reelId) {
            // Works like stopSoundBonus but counts scatters that are not bonus symbols on reels 1
            // through reelId. The count is returned only if reelId shows one and the count plus
            // the m_reels.Count - reelId reels still to stop reaches 3. Example: with 5 reels,
            // reelId 4 and a count of 1, 1 + 1 = 2, so 0 is returned.
            int result = 0;

            for (int i = 0; i < reelId; i++) {
                List<int> reelSymbols = reel(i + 1);
                for (int j = 0; j < reelSymbols.Count; j++) {
                    VELDETOSlotSymbol s = m_model.symbolObject(reelSymbols[j]);
                    if (s.isScatter() && !s.isBonus()) {
                        result++;
                    }
                }
            }

            List<int> r = reel(reelId);
            bool isStop = false;
            for (int i = 0; i < r.Count; i++) {
                VELDETOSlotSymbol s = m_model.symbolObject(r[i]);
                if (s.isScatter() && !s.isBonus()) {
                    isStop = true;
                }
            }

            if (isStop && result > 0 && (result + (m_reels.Count - reelId) >= 3)) {
                return result;
            }

            return 0;
        }





        //-----------------------------------------------------

        public int symbol(int pos) {
            // Maps a 1-based window position to a reel id (x) and a 1-based row (y) through the
            // model, then reads that row at list index y-1.
            VELDETOSlotSymbolCoord p = m_model.windowToPair(pos);
            return reel(p.x)[p.y-1];
        }

        //-----------------------------------------------------

        public void windowCreate() {
            // Rebuilt on every call; window positions run from 1 to windowCount, so m_window[k]
            // holds position k+1.
            m_window = new List<int>();
            for(int i=0;i< m_model.windowCount();i++) {
                m_window.Add(symbol(i+1));
            }
        }

        //-----------------------------------------------------

        public void combinationCalculation() {
            // Rebuilds the window, then tests each line id in the model's current group against
            // the combinations in combSort order. For each line, the first non-scatter combination
            // that matches, reading left or right, is taken and the others are skipped by the
            // break.
            windowCreate();

            List<VELDETOSlotCombStruct> double1 = new List<VELDETOSlotCombStruct>();
            List<VELDETOSlotCombStruct> scat = new List<VELDETOSlotCombStruct>();
            List<VELDETOSlotCombStruct> match3 = new List<VELDETOSlotCombStruct>();

            for (int i = 0; i < m_model.groupCurrentList().Count; i++) {
                int id = m_model.groupCurrentList()[i];
                VELDETOSlotCombination c;
                VELDETOSlotPosition p = m_model.position(id);

                for (int j = 0; j < m_model.combCount(); j++) {

                    // Because the loop stops at the first match, combSort order decides which
                    // combination a line pays.
                    c = m_model.combSort(j);

                    if (c.isScatter()) {
                        continue;
                    }

                    if (c.isLine(id)) {

                        List<int> result = new List<int>();
                        if (c.isLeft()) {
                            int s;
                            int coord;
                            int symbolId;
                            VELDETOSlotSymbol symbolObject;

                            bool ok = true;
                            // Only the first symbolCount coordinates of the position are checked;
                            // a 3-symbol combination on a 5-cell line reads coordinates 0–2. The
                            // position must have at least symbolCount coordinates.
                            for (int k = 0; k < c.symbolCount(); k++) {
                                s = c.symbol(k);
                                coord = p.coord(k);
                                result.Add(coord);
                                symbolId = symbol(coord);
                                symbolObject = m_model.symbolObject(symbolId);

                                if (s != symbolId) {
                                    // A mismatch is accepted only when the combination allows
                                    // replacement and the window symbol is a wild whose replace
                                    // list contains the wanted symbol.
                                    if (!(c.isReplace() && symbolObject.isWild() && symbolObject.isReplace(s))) {
                                        ok = false;
                                        break;
                                    }
                                }
                            }
                            if (ok) {
                                // Bonus matches go into match3, so they are listed after line wins
                                // and scatters.
                                if (c.isBonus()) {
                                    match3.Add(new VELDETOSlotCombStruct(c, p, result));
                                    break;
                                }
                                double1.Add(new VELDETOSlotCombStruct(c, p, result));
                                break;
                            }
                        }

                        // Right-reading is tried only when the left reading is absent or failed,
                        // because a left match has already left the loop.
                        List<int> resultRight = new List<int>();
                        if (c.isRight()) {
                            int s;
                            int coord;
                            int symbolId;
                            VELDETOSlotSymbol symbolObject;

                            bool ok = true;
                            for (int k = 0; k < c.symbolCount(); k++) {
                                s = c.symbol(k);
                                // coordInverse walks the line from its last cell, so a
                                // right-reading combination matches from the opposite end of the
                                // same line.
                                coord = p.coordInverse(k);
                                resultRight.Add(coord);
                                symbolId = symbol(coord);
                                symbolObject = m_model.symbolObject(symbolId);

                                if (s != symbolId) {
                                    if (!(c.isReplace() && symbolObject.isWild() && symbolObject.isReplace(s))) {
                                        ok = false;
                                        break;
                                    }
                                }
                            }
                            if (ok) {
                                if (c.isBonus()) {
                                    match3.Add(new VELDETOSlotCombStruct(c, p, resultRight));
                                    break;
                                }
                                double1.Add(new VELDETOSlotCombStruct(c, p, resultRight));
                                break;
                            }

                        }
                        
                    }
                }
            }

            // Scatter combinations ignore lines. Every window cell whose symbol appears among the
            // combination's symbols is gathered once, and the combination matches only when the
            // number of distinct cells equals its symbolCount. Example: a combination listing
            // symbol 9 three times matches when exactly three cells show 9; four such cells give 4
            // ≠ 3, so there is no match.
            for (int i = 0; i < m_model.combCount(); i++) {
                VELDETOSlotCombination c = m_model.combSort(i);
                if (c.isScatter()) {
                    List<int> cells = new List<int>();
                    for (int j = 0; j < c.symbolCount(); j++) {
                        int symbol = c.symbol(j);
                        for (int k = 0; k < m_window.Count; k++) {
                            if (symbol == m_window[k]) {
                                if (cells.IndexOf(k + 1) < 0) {
                                    cells.Add(k + 1);
                                }
                            }
                        }
                    }

                    if (c.symbolCount() == cells.Count) {
                    
                        scat.Add(new VELDETOSlotCombStruct(c, m_model.positionScatter(), cells));
                    }
                }
            }


            List<VELDETOSlotCombStruct> combList = new List<VELDETOSlotCombStruct>();
            combList.AddRange(double1);
            combList.AddRange(scat);
            combList.AddRange(match3);

            m_combinations = new List<VELDETOSlotSpinResultComb>();
            m_bonus = new Dictionary<int, VELDETOSlotBonusParam>();
            m_win = 0;

            for (int i = 0; i < combList.Count; i++) {
                
                VELDETOSlotCombination c = combList[i].comb;
                VELDETOSlotPosition p = combList[i].line;
                List<int> r = combList[i].cells;

                // Positional arguments: bet is the current line bet, win is the combination's pay
                // times that bet, and freespin is 0. The combination's freegames go into winRound,
                // which m_addRound then sums. Example: pay 20 at a line bet of 5 gives a win of
                // 100.
                VELDETOSlotSpinResultComb rc = new VELDETOSlotSpinResultComb(c.id(), 
                                             p.id(), 
                                             r,
                                             m_model.betLineCurrent(), 
                                             c.pay() * m_model.betLineCurrent(),
                                             0,
                                             c.isBonus(),
                                             c.freegames());

                m_combinations.Add(rc);

                if (c.freegames() > 0) {
                    // Free rounds are added to the model right away, once for each matching
                    // combination, including repeated bonus ids.
                    m_model.freeroundAdd(c.freegames());
                }

                if (c.isBonus()) {
                    // Only the first combination for each bonus id enters m_bonus. Later ones skip
                    // through continue, so their win and rounds are left out of m_win and
                    // m_addRound, although they stay in m_combinations.
                    if (m_bonus.ContainsKey(c.bonusId())) {
                        continue;
                    }
                    m_bonus.Add(c.bonusId(), c.bonusParam());
                }

                m_win += rc.win();
                m_addRound += rc.winRound();
            }

            // These run after m_combinations is final, because both of them walk it.
            stepsCalc();
            boosterCalc();
        }

        public void parseData(LGData turn)
        {
            // Reads a server turn. The window node gives symbol_expanding, an optional multiplier
            // and the cells, and the rounds.round.combinations node gives the wins.
            LGData slotWindow = turn.node("window");
            m_symbolExpanding = slotWindow.attrInt("symbol_expanding");
            // Every reel is reset to three rows of 0 before filling, and a cell whose symbol is 0
            // leaves its row at 0.
            for (int i = 1; i <= m_model.reelCount(); i++) {
                m_reels[i]= (new List<int>() { 0, 0, 0 });
            }

            string wcells = slotWindow.attrStr("cells"); 
            int id,symbol,mult;
            mult = slotWindow.attrInt("mult");
            if(mult>0) {
                m_multiplicator = mult;
            }
            // cells is a list of position:symbol pairs separated by ',' or ';'. Example: "1:5;2:7"
            // sets window position 1 to symbol 5 and position 2 to symbol 7.
            string[] cells = wcells.Replace(';',',').Split(',');
            for (int i = 0; i < cells.Length; i++) {
                id = int.Parse(cells[i].Split(':')[0]);
                symbol = int.Parse(cells[i].Split(':')[1]);
                if (symbol != 0) { 
                    VELDETOSlotSymbolCoord pair = m_model.windowToPair(id);
                    m_reels[pair.x][pair.y - 1] = symbol;
                }
            }

            LGData rounds = turn.node("rounds.round.combinations");
            m_combinations = new List<VELDETOSlotSpinResultComb>();
            VELDETOSlotSpinResultComb rc = null;
            // Without a combinations node, the spin has no combinations and m_win starts from 0.
            if (rounds != null) {
                LGData cr;
                VELDETOSlotCombination c = null;
                string[] cellsRound = null;
                List<int> cellsInt = null;

                // double
                for (int i = 0; i < rounds.nodeCount(); i++) {
                    cr = rounds.node(i);
                    c = m_model.comb(cr.attrInt("id"));
                    if(c.isScatter()==false && !c.isBonus()) {
                        cellsRound = cr.attrStr("cells").Split(',');
                        cellsInt = new List<int>();
                        for (int j = 0; j < cellsRound.Length; j++) {
                            cellsInt.Add(int.Parse(cellsRound[j]));
                        }

                        // Unlike combinationCalculation, bet, win, freespin, win_round and mult
                        // are taken straight from the node rather than computed from the model.
                        rc = new VELDETOSlotSpinResultComb(cr.attrInt("id"), cr.attrInt("position"), cellsInt, cr.attrInt("bet"), cr.attrInt("win"), cr.attrInt("freespin"), cr.attrInt("bonus") == 1, cr.attrInt("win_round"),cr.attrInt("mult"));
                        m_combinations.Add(rc);
                    }
                }

                // scatters
                for (int i = 0; i < rounds.nodeCount(); i++) {
                    cr = rounds.node(i);
                    c = m_model.comb(cr.attrInt("id"));
                    if (c.isScatter()) {
                        cellsRound = cr.attrStr("cells").Split(',');
                        cellsInt = new List<int>();
                        for (int j = 0; j < cellsRound.Length; j++) {
                            cellsInt.Add(int.Parse(cellsRound[j]));
                        }

                        rc = new VELDETOSlotSpinResultComb(cr.attrInt("id"), cr.attrInt("position"), cellsInt, cr.attrInt("bet"), cr.attrInt("win"), cr.attrInt("freespin"), cr.attrInt("bonus") == 1, cr.attrInt("win_round"),cr.attrInt("mult"));
                        m_combinations.Add(rc);
                    }
                }


                // match3
                for (int i = 0; i < rounds.nodeCount(); i++) {
                    cr = rounds.node(i);
                    c = m_model.comb(cr.attrInt("id"));
                    if (c.isScatter() == false && c.isBonus()) {
                        cellsRound = cr.attrStr("cells").Split(',');
                        cellsInt = new List<int>();
                        for (int j = 0; j < cellsRound.Length; j++) {
                            cellsInt.Add(int.Parse(cellsRound[j]));
                        }

                        rc = new VELDETOSlotSpinResultComb(cr.attrInt("id"), cr.attrInt("position"), cellsInt, cr.attrInt("bet"), cr.attrInt("win"), cr.attrInt("freespin"), cr.attrInt("bonus") == 1, cr.attrInt("win_round"),cr.attrInt("mult"));
                        m_combinations.Add(rc);
                    }
                }

            }

            // The totals are rebuilt from every parsed combination, with no deduplication by bonus
            // id.
            m_win = 0;
            m_addRound = 0;
            for (int i = 0; i < m_combinations.Count; i++) {
                rc = combination(i);
                m_win += rc.win();
                m_addRound += rc.winRound();
            }

            LGData expanding = turn.node("expanding");
            if (expanding != null) { 
                m_winExpanding = expanding.attrInt("win");
                m_combExpanding = expanding.attrInt("comb");
                // The expanding win is added on top of the combination wins, not listed as a
                // combination.
                m_win +=  m_winExpanding;
            }

            stepsCalc();
            boosterCalc();
            posMultiCalc();
        }

        protected void posMultiCalc() {
            // First, every combination on a multi-symbol position contributes its first cell: a
            // double when it covers two cells and a triple when it covers three.
            m_posDouble = new List<int>();
            m_posTriple = new List<int>();
            List<int> reel;
            VELDETOSlotSpinResultComb comb = null;

            for (int i = 0; i < m_combinations.Count; i++) { 
                comb = combination(i);
                VELDETOSlotPosition p = m_model.position(comb.position());
                if (p != null && p.forMultiSymbol()) {
                    if (comb.cellCount() == 2) {
                        m_posDouble.Add(comb.cell(0));
                    }

                    if (comb.cellCount() == 3) {
                        m_posTriple.Add(comb.cell(0));
                    }
                }
            }

            // Then each reel is scanned for runs. Three equal nonzero rows ending at index j
            // record the run's first row, 1-based j-1, as a triple; this is skipped once any
            // triple exists. Example: reel [4,4,4] gives a triple at row 1.
            for (int i = 0; i < m_reels.Count; i++) {
                reel = this.reel(i + 1);
                bool wasTripple = false;
                for (int j = 2; j < reel.Count; j++) {
                    if (reel[j] != 0) {
                        VELDETOSlotSymbol s = m_model.symbolObject(reel[j]);
                        if (j > 1 && reel[j] == reel[j - 1] && reel[j] == reel[j - 2]) {
                            if (m_posTriple.Count > 0 ) {
                                break;
                            }
                            m_posTriple.Add(m_model.pairToPos(i + 1, j - 1));
                            wasTripple = true;
                        }
                    }
                }

                // A reel without a new triple is checked for two equal neighbouring rows, zeros
                // included, and the first row of the pair is recorded. Nothing is added once
                // m_posDouble already has an entry. Example: reel [7,3,3] gives a double at row 2.
                if (wasTripple == false) {
                    for (int j = 1; j < reel.Count; j++) {
                        if (reel[j] == reel[j - 1]) {
                            if (m_posDouble.Count > 0) {
                                break;
                            }
                            m_posDouble.Add(m_model.pairToPos(i + 1, j));
                        }
                    }
                }
            }


        }

    }
}
