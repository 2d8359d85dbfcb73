/*
 * Runs update on a background thread. onStart starts proc once, and proc waits out the start
 * delay, then calls update every period until a stop time is set; onStop sets that time. update
 * sends each tick to the callback if one was given, or otherwise to onUpdate.
 */
using System;

using System.Threading;

namespace SELSALIO.Common.Threads {
    public class LGThread: LGObjectUpdate {
        protected Thread m_thread;
        protected String m_name;
        protected bool m_run;
        protected bool m_finish;
        protected Action<LGThread> m_cb;

        public void proc(object state) {
            long        now = LGCommon.now();
            // For example, start 1000, delay 500 and now 1200 give 300, slept as milliseconds; a
            // late start skips the wait.
            long    delay = m_timeStart + m_timeDelay - now;

            if(delay > 0) {
                Thread.Sleep((int)delay);
            }

            while (m_timeStart > 0 && m_timeStop < 1) {
                now = LGCommon.now();

                if (m_timePause < 1) {
                    update();
                }

                // With a zero period the loop repeats without sleeping.
                if(m_timePeriod > 0) {
                    Thread.Sleep((int)m_timePeriod);
                }
            }

            m_finish = true;
        }

        public LGThread(String name) {
            m_name = name;
            m_thread = null;
            m_run = false;
            m_cb = null;
        }

        public LGThread(String name, Action<LGThread> cb) {
            m_name = name;
            m_thread = null;
            m_run = false;
            m_cb = cb;
        }

        protected override bool onStart() {
            if(m_thread != null) {
                return false;
            }

            m_thread = new Thread(new ParameterizedThreadStart(proc));
            m_thread.Start(this);

            return true;
        }

        /// <summary>
        /// Returns without waiting; proc sees m_timeStop on its next check and then sets m_finish.
        /// </summary>
        protected override void onStop() {
            if(m_thread == null) {
                return;
            }

            m_thread = null;
            m_run = false;

            m_timePause = 0;

            m_timeStop = LGCommon.now();
        }

        public bool isFinish() {
            return m_finish;
        }

        public override void update() {
            long now = LGCommon.now();

            if(m_cb != null) {
                m_cb(this);
            }else {
                onUpdate(now);
            }

            m_timeLast = now;
        }

        protected override void onUpdate(long now) {
        }
    }
}
