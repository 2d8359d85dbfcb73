/*
 * Holds a reel strip read from LGData: its id, window size and the symbol ids parsed from a
 * comma-separated list.
 */
using System.Collections.Generic;
using UnityEngine;
using SELSALIO.Common;

namespace SELSALIO.Solreria.Slots {
public class VELDETOSlotReel {

  int m_id;
  int m_window;
  List<int> m_symbols;


  public VELDETOSlotReel (LGData data) {
    m_id = data.attrInt ("id");
    m_window = data.attrInt ("window");


    string[] arr = data.attrStr ("symbols").Split (',');
    m_symbols = new List<int> ();
    for (int i = 0; i < arr.Length; i++) {
      m_symbols.Add (int.Parse (arr[i]));
    }

  }

  public int id () {
    return m_id;
  }

  public int window () {
    return m_window;
  }

  /// <summary>
  /// Indices wrap by one strip length in either direction: with 10 symbols, symbol(10) reads index
  /// 0 and symbol(-1) reads index 9.
  /// </summary>
  public int symbol (int i) {
    if (i >= m_symbols.Count)
      return m_symbols[i - m_symbols.Count];
    if (i < 0)
      return m_symbols[m_symbols.Count + i];
    return m_symbols[i];
  }

  public int symbolCount () {
    return m_symbols.Count;
  }
}
}
