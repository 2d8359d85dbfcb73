/*
 * Evaluates one spin against the model. Reels are added by id, and combinationCalculation builds
 * the window and finds matching line, scatter and bonus combinations. It totals their payout and
 * free rounds, then derives match-3 bonus steps and stacked double and triple positions. The
 * stopSound and count methods inspect reels 1 through a given reel, inclusive, and count bonus,
 * jackpot or scatter symbols landed so far. Every reel must be added before combinationCalculation
 * or symbol, which read reels through the model's window mapping.
 */
using System.Collections.Generic;
using UnityEngine;
using SELSALIO.Common;

namespace SELSALIO.Solreria.Slots {
public class VELDETOSlotSpinResult : LGObject {
  VELDETOSlotModel m_model;

  /// <summary>
  /// Keyed by reel id starting at 1, as reel(i + 1) assumes; entry y - 1 of a list holds row y.
  /// </summary>
  Dictionary<int,List<int>> m_reels;
  /// <summary>
  /// Symbol ids by window position, where entry k is position k + 1; rebuilt by windowCreate.
  /// </summary>
  List<int> m_window;
  List<int> m_posDouble;
  List<int> m_posTriple;
  List<VELDETOSlotSpinResultComb> m_combinations;
  Dictionary<int,VELDETOSlotBonusParam> m_bonus;
  int m_win;
  int m_addRound;
  int m_symbolExpanding;
  int m_winExpanding;
  int m_combExpanding;
  int m_multiplicator;
  bool m_isBonusMatch3;
  int m_match3Steps;
  VELDETOSlotBonusParam m_bonusParam;

  public VELDETOSlotSpinResult (VELDETOSlotModel model) {
    m_model = model;
    m_reels = new Dictionary<int,List<int>> ();
    m_bonus = new Dictionary<int,VELDETOSlotBonusParam>();
    m_combinations = new List<VELDETOSlotSpinResultComb> ();
    m_posDouble = new List<int> ();
    m_posTriple = new List<int> ();
    m_win = 0;
    m_addRound = 0;
    m_winExpanding = 0;
    m_symbolExpanding = 0;
    m_combExpanding = 0;
    m_multiplicator = 1;
    m_isBonusMatch3 = false;
  }
  
  public void reelAdd (int id, List<int> r) {
    m_reels.Add (id, r);
  }

  public List<int> reel (int id) {
    return m_reels [id];
  }

  public int reelCount () {
    return m_reels.Count;
  }

  public int combinationCount () {
    return m_combinations.Count;
  }

  public VELDETOSlotSpinResultComb combination (int i) {
    return m_combinations [i];
  }

  public int win () {
    return m_win;
  }

  public int addRound () {
    return m_addRound;
  }

  public int multiplicator () {
    return m_multiplicator;
  }

  public int winExpanding () {
    return m_winExpanding;
  }

  public int combExpanding () {
    return m_combExpanding;
  }

  public int symbolExpanding () {
    return m_symbolExpanding;
  }

  public bool isBonusMatch3 () {
    return m_isBonusMatch3;
  }

  /// <summary>
  /// Reports zero unless stepsCalc found a match-3 bonus combination.
  /// </summary>
  public int steps () {
    if (m_isBonusMatch3)
      return m_match3Steps;
    return 0;
  }

  public VELDETOSlotBonusParam bonusParam () {
    return m_bonusParam;
  }

  public int posDouble (int i) {
    return m_posDouble [i];
  }

  public int posTriple (int i) {
    return m_posTriple [i];
  }
  
  public bool isDouble () {
    return (m_posDouble.Count > 0);
  }

  public bool isTripple () {
    return (m_posTriple.Count > 0);
  }

  public bool isPosDouble (int pos) {
    if (m_posDouble.Count == 0)
      return false;
    return (m_posDouble.IndexOf(pos) >= 0);
  }

  public bool isPosTriple (int pos) {
    if (m_posTriple.Count == 0)
      return false;
    return (m_posTriple.IndexOf(pos) >= 0);
  }

  public VELDETOSlotModel model () {
    return m_model;
  }

  /// <summary>
  /// Sums the steps of every match-3 bonus combination and keeps the param with the most steps; on
  /// a tie the earlier one stays. Steps 2, 5, 5 give 12 and the first 5-step param.
  /// </summary>
  protected void stepsCalc () {
    m_isBonusMatch3 = false;
    m_match3Steps = 0;
    m_bonusParam = null;
    for (int i=0; i<combinationCount(); i++) {
      VELDETOSlotSpinResultComb comb = combination (i);
      VELDETOSlotCombination mComb = m_model.comb(comb.id());
      if (mComb.isBonus() && mComb.bonusParam().isBonusMatch3()) {
        m_isBonusMatch3 = true;
        m_match3Steps += mComb.bonusParam().steps();
        if (m_bonusParam == null)
          m_bonusParam = mComb.bonusParam();
        else {
          if (mComb.bonusParam().steps() > m_bonusParam.steps()) {
            m_bonusParam = mComb.bonusParam();
          }
        }
      }
    }
  }

  public Dictionary<int,VELDETOSlotBonusParam> bonus () {
    return m_bonus;
  }

  /// <summary>
  /// Returns the bonus count (jackpots excluded) on reels 1 through reelId, or 0 if reelId itself
  /// has none. A nonzero symbolBonusId counts only that id. The last counted symbol picks the rule:
  /// non-scatter needs the count to equal reelId, scatter needs count plus remaining reels to reach
  /// 3. With 5 reels, one scatter bonus at reel 2 gives 1 + 3 &gt;= 3 and returns 1; at reel 4, 1 +
  /// 1 &lt; 3 returns 0.
  /// </summary>
  public int stopSoundBonus (int reelId, int symbolBonusId=0) {
    int countBonus = 0;
    VELDETOSlotSymbol oBonus = null;
    for (int i=0; i < reelId; i++) {
      List<int> reel = this.reel (i+1);
      for (int j=0; j<reel.Count; j++) {
        VELDETOSlotSymbol obj = model().symbolObject(reel[j]);
        if (symbolBonusId == 0) {
          if (obj.isBonus() && !obj.isJackpot()) {
            countBonus++;
            oBonus = obj;
          }
        }
        else {
          if (obj.isBonus() && obj.id() == symbolBonusId && !obj.isJackpot()) {
            countBonus++;
            oBonus = obj;
          }
        }
      }
    }

    List<int> curReel = reel (reelId);
    bool finded = false;
    for (int i=0; i<curReel.Count; i++) {
      VELDETOSlotSymbol obj = model().symbolObject(curReel[i]);
      if (obj.isBonus() && symbolBonusId == 0 && !obj.isJackpot()) {
        finded = true;
      }
      else {
        if (obj.isBonus() && symbolBonusId == obj.id() && !obj.isJackpot()) {
          finded = true;
        }
      }
    }

    if (finded && countBonus > 0) {
      if (oBonus != null && !oBonus.isScatter()) {
        if (countBonus == reelId) {
          return countBonus;
        }
      }
      else {
        if (countBonus + (m_reels.Count - reelId) >= 3) {
          return countBonus;
        }
      }
    }
    return 0;
  }

  public int countJackpot (int reelId) {
    int countJackpot = 0;
    for (int i=0; i < reelId; i++) {
      List<int> reel = this.reel (i+1);
      for (int j=0; j<reel.Count; j++) {
        VELDETOSlotSymbol obj = model().symbolObject(reel[j]);
        if (obj.isJackpot())
          countJackpot++;
      }
    }
    return countJackpot;
  }

  /// <summary>
  /// Counts every bonus symbol on reels 1 through reelId, with no jackpot exclusion, unlike
  /// stopSoundBonus.
  /// </summary>
  public int countBonus (int reelId) {
    int countBonus = 0;
    for (int i=0; i < reelId; i++) {
      List<int> reel = this.reel (i+1);
      for (int j=0; j<reel.Count; j++) {
        VELDETOSlotSymbol obj = model().symbolObject(reel[j]);
        if (obj.isBonus())
          countBonus++;
      }
    }
    return countBonus;
  }

  /// <summary>
  /// True if reelId holds any bonus symbol when symbolBonusId is 0, or a bonus with that id
  /// otherwise; jackpots are not excluded here.
  /// </summary>
  public bool isBonus (int reelId, int symbolBonusId=0) {
    List<int> curReel = reel (reelId);
    for (int i=0; i<curReel.Count; i++) {
      VELDETOSlotSymbol obj = model().symbolObject(curReel[i]);

      if (obj.isBonus() && symbolBonusId == 0) {
        return true;
      }

      if (obj.isBonus() && symbolBonusId == obj.id()) {
        return true;
      }
    }
    return false;
  }

  /// <summary>
  /// Returns the jackpot count on reels 1 through reelId when reelId itself shows a jackpot, else
  /// 0; no minimum applies, unlike the bonus and scatter variants.
  /// </summary>
  public int stopSoundJackpot (int reelId) {
    int countJackpot = 0;
    for (int i=0; i < reelId; i++) {
      List<int> reel = this.reel (i+1);
      for (int j=0; j<reel.Count; j++) {
        VELDETOSlotSymbol obj = model().symbolObject(reel[j]);
        if (obj.isJackpot()) {
          countJackpot++;
        }
      }
    }

    List<int> curReel = reel (reelId);
    bool finded = false;
    for (int i=0; i<curReel.Count; i++) {
      VELDETOSlotSymbol obj = model().symbolObject(curReel[i]);
      if (obj.isJackpot()) {
        finded = true;
      }
    }

    if (finded) {
      return countJackpot;
    }
    return 0;
  }

  /// <summary>
  /// Same reach-three rule as scatter bonuses in stopSoundBonus, but counts only scatters that are
  /// neither bonus nor jackpot symbols.
  /// </summary>
  public int stopSoundScatter (int reelId) {
    int countScatter = 0;
    for (int i=0; i < reelId; i++) {
      List<int> reel = this.reel (i+1);
      for (int j=0; j<reel.Count; j++) {
        VELDETOSlotSymbol obj = m_model.symbolObject(reel[j]);
        if (obj.isScatter() && !obj.isBonus() && !obj.isJackpot()) {
          countScatter++;
        }
      }
    }

    List<int> curReel = reel (reelId);
    bool finded = false;
    for (int i=0; i<curReel.Count; i++) {
      VELDETOSlotSymbol obj = m_model.symbolObject(curReel[i]);
      if (obj.isScatter() && !obj.isBonus() && !obj.isJackpot()) {
        finded = true;
      }
    }

    if (finded && countScatter > 0) {
      if (countScatter + (m_reels.Count - reelId) >= 3) {
        return countScatter;
      }
    }
    return 0;
  }

  /// <summary>
  /// Maps a 1-based window position to a reel id and 1-based row through the model, then reads that
  /// reel at row - 1.
  /// </summary>
  public int symbol (int pos) {
    VELDETOSlotSymbolCoord coord = m_model.windowToPair (pos);
    return this.reel (coord.x) [coord.y-1];
  }

  public void windowCreate () {
    m_window = new List<int> ();
    for (int i = 0; i < m_model.windowCount (); i++) {
      m_window.Add (symbol (i + 1));
    }
  }

  /// <summary>
  /// Collects line matches per active group, then scatter matches, then bonus matches, so bonus
  /// combinations are processed last. Each match becomes a result combination whose win and rounds
  /// feed the totals before the derived passes run.
  /// </summary>
  public void combinationCalculation () {
    windowCreate ();

    int j,k;
    VELDETOSlotPosition pos;
    VELDETOSlotSymbol obj;
    int sid;
    VELDETOSlotCombination comb;

    List<VELDETOSlotCombStruct> resultList = new List<VELDETOSlotCombStruct>();
    List<VELDETOSlotCombStruct> scatterResultList = new List<VELDETOSlotCombStruct>();
    List<VELDETOSlotCombStruct> bonusResultList = new List<VELDETOSlotCombStruct>();

    // Each current group id selects the line tested against the model's combinations in combSort
    // order.
    for (int z=0; z<m_model.groupCurrentList().Count; z++) {
      int groupId = m_model.groupCurrentList ()[z];
      pos = m_model.position(groupId);
      for (int i=0; i < m_model.combCount(); i++) {
        comb = m_model.combSort (i);
        // Scatter combinations are skipped here and matched over the whole window below.
        if (!comb.isScatter () && comb.isLine(groupId)) {

          List<int> res = new List<int> ();
          bool success;
          int m;
          // Combination symbol m is compared with the cell at the line's m-th coordinate, so a
          // three-symbol combination checks only the first three cells.
          if (comb.isLeft()) {

            success = true;
            for (m = 0; m < comb.symbolCount(); m++) {
              sid = comb.symbol(m);

              int p = pos.coord(m);
              res.Add (p);
              int s = symbol(p);
              obj = m_model.symbolObject (s);
              if (sid != s) {
                // A mismatch is forgiven only when the combination allows replacement and the cell
                // holds a wild whose replace list contains the wanted symbol.
                if (!(comb.isReplace () && obj.isWild () && obj.isReplace (sid))) {
                  success = false;
                  break;
                }
              }
            }

            if (success) {
              if (comb.isBonus()) {
                bonusResultList.Add (new VELDETOSlotCombStruct ( comb, pos, res ));
              }
              else {
                resultList.Add (new VELDETOSlotCombStruct ( comb, pos, res ));
              }
              // Leaves the combination loop, so each line yields at most one match, the first in
              // combSort order; the right-hand test runs only if this one fails or is not
              // applicable.
              break;
            }
          }

          List<int> res2 = new List<int>();
          if (comb.isRight()) {

            success = true;
            for (m = 0; m < comb.symbolCount(); m++) {
              sid = comb.symbol(m);

              int p = pos.coordInverse(m);
              res2.Add (p);
              int s = symbol(p);
              obj = m_model.symbolObject (s);
              if (sid != s) {

                if (!(comb.isReplace () && obj.isWild () && obj.isReplace (sid))) {
                  success = false;
                  break;
                }
              }
            }

            if (success) {
              if (comb.isBonus()) {
                bonusResultList.Add (new VELDETOSlotCombStruct ( comb, pos, res2 ));
              }
              else {
                resultList.Add (new VELDETOSlotCombStruct ( comb, pos, res2 ));
              }
              break;
            }
          }
        }
      }
    }

    for (int i=0; i < m_model.combCount(); i++) {
      comb = m_model.combSort (i);
      if (comb.isScatter ()) {

        bool success = true;
        List<int> res = new List<int> ();

        for (j = 0; j < comb.symbolCount(); j++) {
          sid = comb.symbol(j);
          for (k = 0; k < m_window.Count; k ++) {
          // Positions are stored 1-based and each is recorded once, even if several combination
          // symbols share its id.
          if (sid == m_window[k] && res.IndexOf(k+1) < 0) {
              res.Add (k+1);
            }
          }
        }

        // Needs exactly as many distinct positions as the combination has symbols: a three-symbol
        // scatter of one id matches three such cells, but not four.
        if (comb.symbolCount() == res.Count) {
          scatterResultList.Add ( new VELDETOSlotCombStruct ( comb, m_model.positionScatter(), res ));
        }
      }
    }

    foreach (VELDETOSlotCombStruct node in scatterResultList) {
      resultList.Add (node);
    }
    foreach (VELDETOSlotCombStruct node in bonusResultList) {
      resultList.Add (node);
    }

    m_combinations = new List<VELDETOSlotSpinResultComb> ();
    m_bonus = new Dictionary<int,VELDETOSlotBonusParam>();
    m_win = 0;

    for (int i=0; i < resultList.Count; i++) {

      comb = resultList[i].comb;
      pos = resultList[i].line;
      List<int> res = resultList[i].cells;

      Debug.LogWarning (comb.id().ToString() + " line=" + pos.id ().ToString() + " cells=" + res);

      // freegames goes into the winRound slot, freespin and mult get 0. Total-bet combinations pay
      // times the total bet, others pay times the line bet: pay 10 at line bet 2 gives 20.
      VELDETOSlotSpinResultComb resultCombination = new VELDETOSlotSpinResultComb ( comb.id (),
                                                pos.id (),
                                                res,
                                                m_model.betLineCurrent(),
                                                comb.isTotalBet() ? comb.pay () * m_model.betCurrent() : comb.pay () * m_model.betLineCurrent(),
                                                0,
                                                comb.isBonus(),
                                                comb.freegames(), 0);
      m_combinations.Add (resultCombination);
      if (comb.freegames() > 0) {
        m_model.freeroundAdd (comb.freegames ());
      }
      if (comb.isBonus()) {
        // A later combination with an already-seen bonus id stays in the list, but its win and
        // rounds are not added.
        if (m_bonus.ContainsKey(comb.bonusId()))
          continue;

        m_bonus.Add (comb.bonusId(), comb.bonusParam());
      }
      m_win += resultCombination.win();
      m_addRound += resultCombination.winRound();
    }

    stepsCalc ();
    posMultiCalc ();
  }

  /// <summary>
  /// Scans each reel for equal adjacent symbols: three in a row record the middle index j - 1 as a
  /// triple, a pair records index j as a double. Reel [4, 4, 4] yields a double at 1 from the first
  /// pair and a triple at 1.
  /// </summary>
  protected void posMultiCalc () {
    m_posDouble = new List<int> ();
    m_posTriple = new List<int> ();

    for (int i=0; i<m_reels.Count; i++) {
      List<int> res = reel (i+1);
      for (int j=1; j<res.Count; j++) {
        VELDETOSlotSymbol obj = m_model.symbolObject (res[j]);
        if (j > 1 && res[j] == res[j-1] && res[j] == res[j-2]) {
          m_posTriple.Add (m_model.pairToPos (i+1, j-1));
        } else if (res[j] == res[j-1]) {
          m_posDouble.Add (m_model.pairToPos (i+1, j));
        }
      }
    }
  }
}
}
