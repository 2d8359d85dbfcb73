/*
 * Reads one step from LGData: id, name and an optional comma-separated list of frozen positions,
 * logging the raw attribute while parsing.
 */
using System.Collections.Generic;
using UnityEngine;
using SELSALIO.Common;

namespace SELSALIO.Solreria.Slots {
public class VELDETOSlotStep {
  int m_id;
  string m_name;
  List <int> m_freezing;

  public VELDETOSlotStep (LGData data) {
    m_id = data.attrInt ("id");
    m_name = data.attrStr ("name");
    string src = data.attrStr ("freezing");
    Debug.Log ("frz = " + src + " frz.Length=" + src.Length.ToString());
    m_freezing = new List<int> ();
    // An empty attribute gives an empty list; splitting it would give one empty entry that
    // int.Parse rejects.
    if (src.Length > 0) {
      string[] arr = src.Split (',');
      for (int i=0; i<arr.Length; i++) {
        m_freezing.Add (int.Parse(arr[i]));
      }
    }
  }

  public int id () {
    return m_id;
  }

  public string name () {
    return m_name;
  }

  public int freezing (int i) {
    return m_freezing [i];
  }

  public int freezingCount () {
    return m_freezing.Count;
  }
}
}
