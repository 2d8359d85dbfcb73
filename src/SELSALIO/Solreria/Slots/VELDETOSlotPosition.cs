/*
 * Holds one pay line read from an LGData node: its id, the total-bet flag and its window
 * coordinates, which spin results walk forward, or backward through coordInverse, when matching
 * combinations.
 */
using System.Collections.Generic;
using UnityEngine;
using SELSALIO.Common;

namespace SELSALIO.Solreria.Slots {
public class VELDETOSlotPosition {

  LGData m_data;
  int m_id;
  bool m_isTotalbet;
  List<int> m_coords;
  bool m_isMultiSymbol;

  public VELDETOSlotPosition (LGData data) {

    m_data = data;

    m_id = m_data.attrInt ("id");
    m_isTotalbet = m_data.attrStr ("totalbet") == "yes";

    m_coords = new List<int> ();

    string coords = m_data.attrStr ("coords");
    string[] arr = coords.Split (',');

    for (int i = 0; i < arr.Length; i++) {
      string str = arr[i];
      m_coords.Add (int.Parse (str));
    }

    m_isMultiSymbol = false;

    // Only these five exact three-coordinate strings mark the position as multi-symbol; any other
    // order or spacing leaves it false.
    if (arr.Length == 3) {
      if (coords == "11,6,1" || coords == "12,7,2" || coords == "13,8,3" || coords == "14,9,4" || coords == "15,10,5") {
        m_isMultiSymbol = true;
      }
    }
  }

  public bool forMultiSymbol () {
    return m_isMultiSymbol;
  }

  public List<int> coords () {
    return m_coords;
  }

  public int coordCount () {
    return m_coords.Count;
  }

  public int coord (int i) {
    return m_coords [i];
  }

  /// <summary>
  /// Reads from the end: with coords [11, 6, 1], coordInverse(0) is 1 and coordInverse(2) is 11.
  /// </summary>
  public int coordInverse (int i) {
    return m_coords [m_coords.Count - 1 - i];
  }

  public int id () {
    return m_id;
  }

  public bool isTotalBet () {
    return m_isTotalbet;
  }

}

}
