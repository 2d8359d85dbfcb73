/*
 * Drives the animated expanding-symbol bonus. After onCreate subscribes to three events, a
 * matching init event shows the panel with the first sprite. A turn offer stores the chosen symbol
 * and starts the door animation, and symbolShow and symbolResize, called from outside, reveal and
 * scale that symbol. symbolResize schedules sendEnd five seconds later, which sends an end turn
 * and waits for the reply. onTurnOffer then reports the symbol in the bonus end event and hides
 * the panel.
 */
using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Game.Slots;
using SELSALIO.Slot.Slots;

namespace SELSALIO.Slot.Bonus
{
    public class EVRONIASlotBonusExpandingAnim : EVRONIAObject, ILGVSlotBonus
    {
        [SerializeField]
        protected Image m_imageSymbol;
        [SerializeField]
        protected Sprite[] m_symbols;
        [SerializeField]
        protected LGWSlot m_slot;
        [SerializeField]
        protected Animator m_animator;
        /// <summary>
        /// Symbol id from the turn offer, also used as an index into m_symbols, so the array needs
        /// more entries than the largest id.
        /// </summary>
        protected int m_symbolExpanding;
        protected int m_id;
        protected string m_actions;
        protected LGASlotTemplate m_lgaSlot;
        protected LGData m_bonus;
        /// <summary>
        /// Prefers the slot set in the inspector, then searches from this object up, then from the
        /// parent up.
        /// </summary>
        protected override void onCreate()
        {
            base.onCreate();
            m_lgaSlot = m_context as LGASlotTemplate;
            if (m_slot == null)
            {
                m_slot = transform.GetComponentInParent<LGWSlot>();
            }
            if (m_slot == null)
            {
                m_slot = transform.parent.GetComponentInParent<LGWSlot>();
            }
            m_id = VELDETOSlotModel.BONUS_TYPE_EXPANDING;
            eventSign("/event/slot/bonus/turn/offer", onBonusTurnOffer);
            eventSign("/event/slot/bonus/turn/make", onBonusTurnMake);
            eventSign("/event/slot/bonus/gamble/init", onBonusInit);
        }
        protected void onBonusInit(LGEvent e)
        {
            // The event data is cast to int, so it has to be a boxed int; only the expanding bonus
            // id goes on to initBonus.
            int id = (int)e.m_data;
            if (m_id != id)
            {
                return;
            }
            initBonus();
        }
        protected override void onRetire()
        {
            eventUnsign("/event/slot/bonus/turn/offer", onBonusTurnOffer);
            eventUnsign("/event/slot/bonus/turn/make", onBonusTurnMake);
            eventUnsign("/event/slot/bonus/gamble/init", onBonusInit);
            base.onRetire();
        }
        public void initBonus()
        {
            show();
            m_imageSymbol.sprite = m_symbols[0];
            m_slot.linesShow(false);
        }
        protected void onBonusTurnOffer(LGEvent e)
        {
            // The offer is stored before the id check, so m_bonus holds the last offer of any
            // bonus type.
            m_bonus = e.m_data as LGData;
            if (m_bonus.attrInt("id") != VELDETOSlotModel.BONUS_TYPE_EXPANDING)
            {
                return;
            }
            m_symbolExpanding = m_bonus.attrInt("turn.symbol_expanding");
            doorOpen();
        }
        protected void onBonusTurnMake(LGEvent e)
        {
            LGData bonus = e.m_data as LGData;
            if (bonus.attrInt("id") != VELDETOSlotModel.BONUS_TYPE_EXPANDING)
            {
                return;
            }
            LGES.LogWarning("EVRONIASlotBonusExpandingRoulette<turn_make_bonus>" + bonus.toString() + "</turn_make_bonus>");
            m_actions = bonus.attrStr("turn.actions");
        }
        protected void sendEnd()
        {
            // The reply handler is registered before the end turn is sent and removed in
            // onTurnOffer, so it handles one reply.
            eventSign("/event/slot/turn/offer/end", onTurnOffer);
            LGData data = LGData.lgData("turn");
            data.attrAddInt("place", 1);
            data.attrAddStr("action", "end");
            eventSend(m_lgaSlot.eventTurnSend, data, 0);
        }
        protected void onTurnOffer(LGEvent e)
        {
            eventUnsign("/event/slot/turn/offer/end", onTurnOffer);
            VELDETOSlotBonusOrGambleResult bonus = new VELDETOSlotBonusOrGambleResult(m_id, 0, m_symbolExpanding);
            eventSend("/event/slot/bonus/end", bonus);
            hide();
        }
        void Update()
        {

        }
        protected void playFreespinIn()
        {
            m_slot.m_sounds.playFreespinIn();
        }
        public void doorOpen()
        {
            // A zero symbol is replaced locally; the int Random.Range excludes its upper bound, so
            // this picks 3 to 7.
            if (m_symbolExpanding == 0)
            {
                m_symbolExpanding = Random.Range(3, 8);
            }
            m_animator.SetTrigger("door");

        }
        public void symbolShow()
        {
            // Shows the stored symbol's sprite in place of the index-0 sprite set by initBonus;
            // for example, symbol 5 shows m_symbols[5].
            m_imageSymbol.sprite = m_symbols[m_symbolExpanding];
        }
        public void symbolResize()
        {
            m_animator.SetTrigger("symbol_resize");
            // sendEnd runs five seconds after the trigger and is called by name through Invoke, so
            // renaming it breaks this call.
            Invoke("sendEnd", 5f);
        }
    }
}
