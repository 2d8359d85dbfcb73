/*
 * Plays the big-win overlay. On the bigwin event it shows itself, starts the "bigwin" Animator
 * state, plays the big-win sound and writes the win in points. onAnimEnd hides it again and sends
 * the bigwin end event. m_isAnim lets other code ask, through isAnim, whether the overlay is
 * between those two calls.
 */
using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Common.Events;
using SELSALIO.Game.Slots;

namespace SELSALIO.Solreria.Slots
{
    public class EVRONIASlotBigwin : EVRONIAObject
    {
        protected Animator m_animator;
        protected LGWSlot m_slot;
        [SerializeField]
        protected Text m_txtWin;

        protected bool m_isAnim;

        protected override void onCreate()
        {
            base.onCreate();
            m_animator = GetComponent<Animator>();
            m_slot = m_context as LGWSlot;
            m_isAnim = false;
            eventSign("/event/slot/anim/bigwin", onAnimBigwin);
        }

        protected void onAnimBigwin(LGEvent e)
        {
            // The event data is expected to be an VELDETOSlotSpinResult; any other type leaves result
            // null.
            VELDETOSlotSpinResult result = e.m_data as VELDETOSlotSpinResult;
            show();
            m_isAnim = true;
            m_animator.Play("bigwin");
            m_slot.m_sounds.playBigwin();
            // The label is optional and is only written when one is assigned in the inspector.
            if(m_txtWin != null) m_txtWin.text = VELDETOSlotUtil.points(result.win(), false) + " points";
        }

        public void onAnimEnd()
        {
            m_isAnim = false;
            m_animator.StopPlayback();
            hide();
            // Listeners for the end event run only after the overlay is hidden and the flag is
            // cleared.
            eventSend("/event/slot/anim/bigwin/end");
        }

        public bool isAnim() { return m_isAnim; }

    } // EVRONIASlotBigwin
}
