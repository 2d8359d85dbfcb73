/*
 * Publishes the slot animation start event with this cell's coordinate.
 */
using UnityEngine;

namespace SELSALIO.Solreria.Slots {
public class EVRONIASlotAnimCell : EVRONIAObject {

  public int m_coord;

  public void animStartBubble () {
    eventSend ("/event/slot/anim/start", m_coord);
  }
}
}
