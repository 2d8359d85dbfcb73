/*
 * Describes one slot symbol read from LGData: per-bet probabilities, a pay table indexed by match
 * count, the ids it stands in for as a wild, and jackpot, scatter and bonus flags. Scatter and
 * bonus stay false until scatterSet and bonusSet are called.
 */
using System.Collections.Generic;
using UnityEngine;
using SELSALIO.Common;

namespace SELSALIO.Solreria.Slots {
public class VELDETOSlotSymbol {
  int m_id;
  List<double> m_prob;
  List<double> m_sum;
  string m_name;
  List<int> m_replace;
  bool m_isScatter;
  bool m_isJackpot;
  bool m_isBonus;
  List<int> m_pays;

  public VELDETOSlotSymbol (LGData data) {
    m_id = data.attrInt ("id");
    m_name = data.attrStr ("name");

    // Without a prob attribute the symbol gets five probabilities of 5.
    string probStr = "5,5,5,5,5";
    if (data.isAttr ("prob"))
      probStr = data.attrStr ("prob");

    string[] arr = probStr.Split(',');

    // Pays start as five zeros, so pay(1) through pay(5) are readable before any paySet.
    m_pays = new List<int>();
    for (int i=0; i<5; i++) {
      m_pays.Add (0);
    }

    m_prob = new List<double> ();
    for (int i=0; i<arr.Length; i++) {
      m_prob.Add (LGCommon.stringToDouble (arr[i]));
    }

    m_sum = new List <double>();

    m_replace = new List<int> ();
    if (data.isAttr ("replace") && data.attrStr ("replace").Length > 0) {
      string[] replaceArray = data.attrStr("replace").Split(',');

      for (int i = 0; i < replaceArray.Length; i++) {
        m_replace.Add (int.Parse (replaceArray [i]));
      }
    }

    m_isScatter = false;
    m_isJackpot = false;
    if (data.isAttr ("jackpot") && data.attrStr ("jackpot") != "0") {
      m_isJackpot = true;
    }
  }

  public bool isScatter () {
    return m_isScatter;
  }

  public bool isJackpot () {
    return m_isJackpot;
  }

  public bool isBonus () {
    return m_isBonus;
  }

  /// <summary>
  /// A symbol counts as wild exactly when its replace list is non-empty.
  /// </summary>
  public bool isWild () {
    return m_replace.Count > 0;
  }

  public bool isReplace (int id) {
    return m_replace.IndexOf (id) >= 0;
  }

  public List<int> replace () {
    return m_replace;
  }

  public int id () {
    return m_id;
  }

  /// <summary>
  /// idBet is 1-based; values at or past the list length fall back to the last entry, so with three
  /// probabilities idBet 7 reads the third.
  /// </summary>
  public double prob (int idBet) {
    if (idBet < m_prob.Count)
      return m_prob [idBet-1];
    return m_prob [m_prob.Count - 1];
  }

  /// <summary>
  /// count is 1-based and the table grows with zero pays as needed: paySet(7, 50) on five entries
  /// adds two, then stores 50 at index 6.
  /// </summary>
  public void paySet (int count, int pay) {
    while (count > m_pays.Count) {
      m_pays.Add (0);
    }
    m_pays [count-1] = pay;
  }

  public int pay (int count) {
    return m_pays [count - 1];
  }

  public int payCount () {
    return m_pays.Count;
  }

  public double probCount () {
    return m_prob.Count;
  }

  public double sum (int idBet) {
    if (idBet < m_sum.Count)
      return m_sum [idBet-1];
    return m_sum [m_sum.Count - 1];
  }

  public double sumCount () {
    return m_sum.Count;
  }

  public string name () {
    return m_name;
  }

  public void scatterSet (bool b) {
    m_isScatter = b;
  }

  public void bonusSet (bool b) {
    m_isBonus = b;
  }

  /// <summary>
  /// GetRange makes a new list, so later edits to s do not change this symbol's sums.
  /// </summary>
  public void sumSet(List<double> s) {
    m_sum = s.GetRange (0, s.Count);
  }
}
}
