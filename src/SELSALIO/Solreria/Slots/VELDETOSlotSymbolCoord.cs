/*
 * Plain holder of x, y and id; the constructor takes them in x, y, id order.
 */
using UnityEngine;

namespace SELSALIO.Solreria.Slots {
public class VELDETOSlotSymbolCoord {
  public int id;
  public int x;
  public int y;

  public VELDETOSlotSymbolCoord (int _x, int _y, int _id) {
    x = _x;
    y = _y;
    id = _id;
  }
}
}
