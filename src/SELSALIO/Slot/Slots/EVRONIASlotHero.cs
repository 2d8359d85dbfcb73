/*
 * Keeps its creation context cast to LGWSlot and adds no other behaviour; a context of any other
 * type leaves m_slot null.
 */
using SELSALIO.Game.Slots;
using SELSALIO.Slot;

namespace SELSALIO.Slot.Slots
{
    /** EVRONIASlotHero
     */
    public class EVRONIASlotHero : EVRONIAObject
    {
        // member
        protected LGWSlot m_slot;

        protected override void onCreate()
        {
            base.onCreate();

            // member
            m_slot = m_context as LGWSlot;
        }
    }
}
