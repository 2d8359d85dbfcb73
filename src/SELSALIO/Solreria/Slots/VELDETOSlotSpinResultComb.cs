/*
 * Carries one matched combination of a spin result: its combination and position ids, the window
 * cells it covered, the bet used, its payout, free-round counts, bonus flag and multiplier, plus a
 * booster id and count set later through setters.
 */
using System.Collections.Generic;
using UnityEngine;
using SELSALIO.Common;

namespace SELSALIO.Solreria.Slots {
public class VELDETOSlotSpinResultComb {
  int m_id;
  int m_position;
  int m_freespin;
  bool m_isBonus;
  List<int>  m_cells;

  int m_bet;
  int m_win;
  int m_winRound;
  int m_mult;

  int m_boosterId;
  int m_boosterCount;

  /// <summary>
  /// Booster id and count start at 0; cells is kept by reference, so later changes to that list
  /// show through cells().
  /// </summary>
  public VELDETOSlotSpinResultComb (int id, int position, List<int> cells, int bet, int win, int freespin=0, bool bonus=false, int winRound=0, int mult=0) {
    m_id = id;
    m_position = position;
    m_isBonus = bonus;
    m_cells = cells;
    m_bet = bet;
    m_win = win;
    m_freespin = freespin;
    m_winRound = winRound;
    m_mult = mult;
    m_boosterId = 0;
    m_boosterCount = 0;
  }

  public int id () {
    return m_id;
  }

  public int position () {
    return m_position;
  }

  public int cellCount () {
    return m_cells.Count;
  }

  public int cell (int i) {
    return m_cells [i];
  }

  public List<int> cells () {
    return m_cells;
  }

  public bool isCell (int coord) {
    return m_cells.Contains (coord);
  }

  public int bet () {
    return m_bet;
  }

  public int win () {
    return m_win;
  }

  public int winRound () {
    return m_winRound;
  }

  public int mult () {
    return m_mult;
  }

  public bool isBonus () {
    return m_isBonus;
  }

  public int freespin () {
    return m_freespin;
  }

  public void boosterIdSet (int id) {
    m_boosterId = id;
  }

  public void boosterCountSet (int count) {
    m_boosterCount = count;
  }

  public int boosters () {
    return m_boosterCount;
  }

  public int boosterId () {
    return m_boosterId;
  }

  /// <summary>
  /// A plain method named toString, not an override of ToString.
  /// </summary>
  public string toString () {
    return "result combination id:" + m_id.ToString() + " isBonus:" + m_isBonus.ToString();
  }
}
}
