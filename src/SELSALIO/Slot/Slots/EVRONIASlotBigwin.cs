/*
 * Plays the big-win animation when "/event/slot/anim/bigwin" arrives and writes the spin's win
 * into the optional text. When onAnimEnd is called from outside, it stops, hides itself and sends
 * "/event/slot/anim/bigwin/end". isAnim reports whether the animation is running between those two
 * points.
 */
using SELSALIO.Common.Events;
using SELSALIO.Common;
using UnityEngine.UI;
using UnityEngine;

namespace SELSALIO.Slot.Slots
{
    public class EVRONIASlotBigwin : EVRONIAObject
    {
        // member
        protected Animator m_animator;
        protected LGWSlot m_slot;
        [SerializeField]
        protected Text m_txtWin;
        protected bool m_isAnim = false;

        // scene event
        protected override void onCreate()
        {
            base.onCreate();

            // component
            m_animator = GetComponent<Animator>();

            // member
            m_slot = m_context as LGWSlot;
            m_isAnim = false;

            // event
            eventSign("/event/slot/anim/bigwin", onAnimBigwin);
        }

        // event
        protected void onAnimBigwin(LGEvent e)
        {
            VELDETOSlotSpinResult rspin = e.m_data as VELDETOSlotSpinResult;
            show();
            m_isAnim = true;
            m_animator.Play("bigwin");
            m_slot.m_sounds.playBigwin();
            if(m_txtWin != null)
            {
                m_txtWin.text = rspin.win() + " points";
            }
        }

        public void onAnimEnd()
        {
            m_isAnim = false;
            m_animator.StopPlayback();
            hide();
            eventSend("/event/slot/anim/bigwin/end");
        }

        /// <summary>
        /// True from the start event until onAnimEnd runs.
        /// </summary>
        public bool isAnim()
        {
            return(m_isAnim);
        }
    }
}
