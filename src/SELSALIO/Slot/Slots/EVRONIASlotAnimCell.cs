/*
 * Sends the /event/slot/anim/start event carrying this cell's m_coord whenever animStartBubble is
 * called, after logging a warning.
 */
using UnityEngine.UI;
using SELSALIO.Common;
    
namespace SELSALIO.Slot.Slots
{
    public class EVRONIASlotAnimCell : EVRONIAObject
    {
        public int m_coord;

        public void animStartBubble() {
            SELSALIO.Game.Slots.LGES.LogWarning("!! animStartBubble");
            eventSend("/event/slot/anim/start", m_coord);
        }


    }
}
