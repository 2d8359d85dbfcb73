/*
 * Handles the expanding bonus with no view. It subscribes in the constructor, and clear removes
 * those subscriptions. A matching turn offer stores the symbol and at once sends an end turn, and
 * the reply sends the freeze event with that symbol. A later freeze end event, which is not
 * checked for an id, sends the bonus end result with the stored symbol.
 */
using UnityEngine;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Game.Slots;
using SELSALIO.Slot.Slots;

namespace SELSALIO.Slot.Bonus
{
    public class VELDETOSlotBonusExpandingFreezing : LGObject
    {
        protected int m_id;
        protected LGASlotTemplate m_lgaSlot;
        protected int m_symbolExpanding;
        public VELDETOSlotBonusExpandingFreezing(LGASlotTemplate lgaSlot)
        {
            m_lgaSlot = lgaSlot;
            m_id = VELDETOSlotModel.BONUS_TYPE_EXPANDING;
            eventSign("/event/slot/bonus/turn/offer", onBonusTurnOffer);
            eventSign("/event/slot/bonus/freeze/end", onFreezeEnd);
        }
        public void clear()
        {
            eventUnsign("/event/slot/bonus/turn/offer", onBonusTurnOffer);
            eventUnsign("/event/slot/bonus/freeze/end", onFreezeEnd);
        }
        protected void onBonusTurnOffer(LGEvent e)
        {
            LGData data = e.m_data as LGData;
            int id = data.attrInt("id");
            if (m_id != id)
            {
                return;
            }
            m_symbolExpanding = data.attrInt("turn.symbol_expanding");
            sendEnd();
        }
        protected void sendEnd()
        {
            // Registered before sending and removed on the first reply, so each end turn leads to
            // one freeze event.
            eventSign("/event/slot/turn/offer/end", onTurnOffer);
            LGData data = LGData.lgData("turn");
            data.attrAddInt("place", 1);
            data.attrAddStr("action", "end");
            eventSend(m_lgaSlot.eventTurnSend, data, 0);
        }
        protected void onTurnOffer(LGEvent e)
        {
            eventUnsign("/event/slot/turn/offer/end", onTurnOffer);
            eventSend("/event/slot/bonus/freeze", m_symbolExpanding);
        }
        protected void onFreezeEnd(LGEvent e)
        {
            bonusExit();
        }
        protected void bonusExit()
        {
            VELDETOSlotBonusOrGambleResult bonus = new VELDETOSlotBonusOrGambleResult(m_id, 0, m_symbolExpanding);
            eventSend("/event/slot/bonus/end", bonus);
        }
    }
}
