/*
 * Drives a slot character's Animator from slot events and remembers which clip it last started.
 * onCreate subscribes handlers and plays the greeting, and onRetire unsubscribes them. Spin start
 * plays look, and spin stop stores the spin result and plays return. The stored result and the
 * last clip code then steer playDefault's random pick and playAfterReturn's win-or-lost choice.
 * The character hides when match3 initialises and shows again when a bonus or gamble ends.
 */
namespace SELSALIO.Slot.Slots
{
    using SELSALIO.Common;
    using SELSALIO.Common.Events;
    using SELSALIO.Game.Slots;
    using System;
    using UnityEngine;

    public class EVRONIASlotTurtle : EVRONIASlotHero
    {
        /// <summary>
        /// Set in Awake, and every play method calls it, so none of them may run before Awake.
        /// </summary>
        private Animator m_animator;
        /// <summary>
        /// Code of the clip last started: 1 hair, 2 look, 3 back, 4 return, 5 lost, 6 hi, 7 win, 8
        /// idle; only playDefault reads it.
        /// </summary>
        private int m_id;
        /// <summary>
        /// Result of the latest spin stop; null before any stop, or when the event data is not a
        /// VELDETOSlotSpinResult.
        /// </summary>
        private VELDETOSlotSpinResult m_result;

        private void Awake()
        {
            this.m_animator = base.GetComponent<Animator>();
        }

        protected override void onCreate()
        {
            base.onCreate();
            // onRetire removes each handler with a new delegate, which still matches because
            // delegate equality compares target and method.
            base.eventSign("/event/slot/spin/Start", new Action<LGEvent>(this.onSpinStart));
            base.eventSign("/event/slot/spin/Stop", new Action<LGEvent>(this.onSpinStop));
            base.eventSign("/event/match3/match3/init", new Action<LGEvent>(this.onMatch3InitEnd));
            base.eventSign("/event/slot/bonus/end", new Action<LGEvent>(this.onBonusOrGambleEnd));
            base.eventSign("/event/slot/gamble/end", new Action<LGEvent>(this.onBonusOrGambleEnd));
            this.playHi();
        }

        protected override void onRetire()
        {
            base.eventUnsign("/event/slot/spin/Start", new Action<LGEvent>(this.onSpinStart));
            base.eventUnsign("/event/slot/spin/Stop", new Action<LGEvent>(this.onSpinStop));
            base.eventUnsign("/event/match3/match3/init", new Action<LGEvent>(this.onMatch3InitEnd));
            base.eventUnsign("/event/slot/bonus/end", new Action<LGEvent>(this.onBonusOrGambleEnd));
            base.eventUnsign("/event/slot/gamble/end", new Action<LGEvent>(this.onBonusOrGambleEnd));
            base.onRetire();
        }

        protected void onMatch3InitEnd(LGEvent e)
        {
            base.hide();
        }

        protected void onBonusOrGambleEnd(LGEvent e)
        {
            base.show();
        }

        public void playHair()
        {
            this.m_animator.Play("hair");
            this.m_id = 1;
        }

        public void playLook()
        {
            this.m_animator.Play("look");
            this.m_id = 2;
        }

        public void playBack()
        {
            this.m_animator.Play("back");
            this.m_id = 3;
        }

        public void playReturn()
        {
            this.m_animator.Play("return");
            this.m_id = 4;
        }

        public void playLost()
        {
            this.m_animator.Play("lost");
            this.m_id = 5;
        }

        public void playHi()
        {
            this.m_animator.Play("hi");
            this.m_id = 6;
        }

        public void playWin()
        {
            this.m_animator.Play("win");
            this.m_id = 7;
        }

        public void playIdle()
        {
            this.m_animator.Play("idle");
            this.m_id = 8;
        }

        public void playDefault()
        {
            // Integer Random.Range excludes its upper bound, so num is 1 to 8.
            int num = UnityEngine.Random.Range(1, 9);
            // A positive win takes priority over the random roll.
            if ((this.m_result != null) && (this.m_result.win() > 0))
            {
                this.playWin();
            }
            else
            {
                // If the last clip was hair or look, idle follows instead of a new roll.
                if ((this.m_id != 1) && (this.m_id != 2))
                {
                    // Worked roll: num 1–3 plays hair, 4–6 plays look, 7 plays lost or hi, 8 plays
                    // win or idle.
                    if (num < 4)
                    {
                        this.playHair();
                    }
                    else if (num < 7)
                    {
                        this.playLook();
                    }
                    else if (num == 7)
                    {
                        // With no stored result yet, a roll of 7 plays hi.
                        if ((this.m_result != null) && (this.m_result.win() == 0))
                        {
                            this.playLost();
                        }
                        else
                        {
                            this.playHi();
                        }
                    }
                    else if (num == 8)
                    {
                        if ((this.m_result != null) && (this.m_result.win() > 0))
                        {
                            this.playWin();
                        }
                        else
                        {
                            this.playIdle();
                        }
                    }
                    return;
                }
                this.playIdle();
            }
        }

        public void checkBack()
        {
            // Back plays only while the slot state is spinning or stopping; otherwise nothing
            // changes.
            if (EVRONIASlotState.state().isSpin() || EVRONIASlotState.state().isStopping())
            {
                this.playBack();
            }
        }

        public void playAfterReturn()
        {
            if (this.m_result != null)
            {
                // A non-zero win or steps value picks win; a null result or both at zero falls
                // through to lost.
                if ((this.m_result.win() > 0) || (this.m_result.steps() > 0))
                {
                    this.playWin();
                    return;
                }
            }
            this.playLost();
        }

        protected void onSpinStart(LGEvent e)
        {
            this.playLook();
        }

        protected void onSpinStop(LGEvent e)
        {
            // Stored so that later playDefault and playAfterReturn calls can read this result.
            this.m_result = e.m_data as VELDETOSlotSpinResult;
            this.playReturn();
        }
    }
}
