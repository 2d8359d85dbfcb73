/*
 * Drives a slot character's Animator through named clips in response to slot events, remembering
 * the last clip started and the latest spin result. onCreate subscribes the handlers and greets;
 * onRetire removes the same subscriptions before base teardown. Spin start plays "look", spin stop
 * stores the result and plays "return", and playDefault and playAfterReturn choose later clips
 * from that result and the last clip id. Awake must cache the Animator before any play method
 * runs.
 */
using SELSALIO.Common.Events;
using SELSALIO.Game.Slots;

using UnityEngine;

namespace SELSALIO.Solreria.Slots
{
    public class EVRONIASlotTurtle : EVRONIASlotHero
    {
        private Animator m_animator;
        /// <summary>
        /// Code of the last clip started by a play method, from 1 for hair to 8 for idle;
        /// playDefault reads it to follow hair or look with idle.
        /// </summary>
        private int m_id;
        /// <summary>
        /// Result from the last spin-stop event; null before any stop or when the event data is
        /// another type, and the win checks then fail.
        /// </summary>
        private VELDETOSlotSpinResult m_result;

        /* Event Handler Function */

        private void Awake()
        {
            m_animator = GetComponent<Animator>();
        }

        protected override void onCreate()
        {
            base.onCreate();

            eventSign("/event/slot/spin/Start", onSpinStart);
            eventSign("/event/slot/spin/Stop", onSpinStop);
            eventSign("/event/match3/match3/init", onMatch3InitEnd);

            eventSign("/event/slot/bonus/end", onBonusOrGambleEnd);
            eventSign("/event/slot/gamble/end", onBonusOrGambleEnd);
            // The greeting runs after subscribing, so the last-clip code starts at 6.
            playHi();
        }

        protected override void onRetire()
        {
            eventUnsign("/event/slot/spin/Start", onSpinStart);
            eventUnsign("/event/slot/spin/Stop", onSpinStop);
            eventUnsign("/event/match3/match3/init", onMatch3InitEnd);
            eventUnsign("/event/slot/bonus/end", onBonusOrGambleEnd);
            eventUnsign("/event/slot/gamble/end", onBonusOrGambleEnd);

            base.onRetire();
        }

        protected void onMatch3InitEnd(LGEvent e)
        {
            hide();
        }

        protected void onBonusOrGambleEnd(LGEvent e)
        {
            show();
        }

        public void playHair()
        {
            m_animator.Play("hair");
            m_id = 1;
        }

        public void playLook()
        {
            m_animator.Play("look");
            m_id = 2;
        }

        public void playBack()
        {
            m_animator.Play("back");
            m_id = 3;
        }

        public void playReturn()
        {
            m_animator.Play("return");
            m_id = 4;
        }

        public void playLost()
        {
            m_animator.Play("lost");
            m_id = 5;
        }

        public void playHi()
        {
            m_animator.Play("hi");
            m_id = 6;
        }

        public void playWin()
        {
            m_animator.Play("win");
            m_id = 7;
        }

        public void playIdle()
        {
            m_animator.Play("idle");
            m_id = 8;
        }

        /// <summary>
        /// A stored win always plays "win". After hair or look, idle follows. Otherwise Range(1, 9)
        /// rolls 1 to 8, since the int upper bound is exclusive: 1–3 hair, 4–6 look, 7 lost or hi,
        /// 8 idle. Example: no result, last code 6, roll 7 plays hi.
        /// </summary>
        public void playDefault()
        {
            int randomValue = UnityEngine.Random.Range(1, 9);
            if (m_result != null && m_result.win() > 0)
            {
                playWin();
                return;
            }

            if (m_id == 1 || m_id == 2)
            {
                playIdle();
                return;
            }

            if (randomValue < 4)
            {
                playHair();
            }
            else if (randomValue < 7)
            {
                playLook();
            }
            else if (randomValue == 7)
            {
                if (m_result != null && m_result.win() == 0)
                {
                    playLost();
                }
                else
                {
                    playHi();
                }
            }
            else if (randomValue == 8)
            {
                if (m_result != null && m_result.win() > 0)
                {
                    playWin();
                }
                else
                {
                    playIdle();
                }
            }

        }

        /// <summary>
        /// Plays "back" only while the shared slot state reports spinning or stopping; otherwise
        /// the current clip keeps running.
        /// </summary>
        public void checkBack()
        {
            if (EVRONIASlotState.state().isSpin() ||
                EVRONIASlotState.state().isStopping())
            {
                playBack();
            }
        }

        public void playAfterReturn()
        {
            // A positive win or positive steps count plays "win"; no result, or zero for both,
            // falls through to "lost".
            if (m_result != null)
            {
                if (m_result.win() > 0 || m_result.steps() > 0)
                {
                    playWin();
                    return;
                }
            }
            playLost();
        }

        protected void onSpinStart(LGEvent e)
        {
            playLook();

        }

        protected void onSpinStop(LGEvent e)
        {
            m_result = e.m_data as VELDETOSlotSpinResult;
            playReturn();
        }

    }
}
