/*
 * Runs a queue of callbacks in order: the add overloads and pause append VELDETOAnim steps, and
 * Update plays them one after another from the front. A step that carries an event name and a
 * usable owner subscribes onEventNext to that event before it plays, and the queue stays halted
 * until the event arrives. pause() creates such a step for itself: a coroutine waits the given
 * time and then sends the event the step is waiting on. Steps added with addToEnd are held in a
 * second list and join the main queue only when addFromEnd is called.
 */
using SELSALIO.Common.Events;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using Action = System.Action;


namespace SELSALIO.Game.Roulette.Common
{
    /// <summary>
    /// Runs queued VELDETOAnim steps in order each frame; a step with an event stops the queue until
    /// that event fires.
    /// </summary>
    public class EVRONIAAnimHandler : EVRONIAObject
    {
        /// <summary>
        /// Pending steps. Index 0 is played next, and both pause and every add overload append to
        /// the end.
        /// </summary>
        protected List<VELDETOAnim> m_listAnim;
        /// <summary>
        /// Holding list for addToEnd. Its steps are never played from here; addFromEnd moves them
        /// into m_listAnim.
        /// </summary>
        protected List<VELDETOAnim> m_listAnimEnd;
        /// <summary>
        /// Step most recently started. It is kept so its event subscription can be removed when the
        /// event arrives or when clear runs.
        /// </summary>
        protected VELDETOAnim m_current;
        /// <summary>
        /// True while m_current waits for its event. Update does nothing as long as it is set.
        /// </summary>
        protected bool m_isWaitEvent;

        /// <summary>
        /// Counter that makes each pause event name unique within this handler. It is a float so it
        /// fits into the float[] together with the seconds.
        /// </summary>
        protected float m_pauseId;

        private void Awake()
        {
            m_listAnim = new List<VELDETOAnim>();
            m_listAnimEnd = new List<VELDETOAnim>();
            m_isWaitEvent = false;
            m_pauseId = 0;
        }

        /// <summary>
        /// delay is in milliseconds, so 250 becomes 0.25 s. The step's event name matches the one
        /// beginPause sends and its owner is this handler, so the queue halts until that coroutine
        /// fires.
        /// </summary>
        public void pause(int delay = 1)
        {
            float sec = delay / 1000.0f;
            m_pauseId += 1;
            float[] p = new float[] { m_pauseId, sec };
            m_listAnim.Add(new VELDETOAnim(makePause, p, "EVRONIAAnimHandler::eventPause" + m_uniqueName + "_" + m_pauseId, this));
        }


        protected void makePause(object param)
        {
            float[] p = param as float[];
            StartCoroutine(beginPause(p));
        }

        /// <summary>
        /// param[0] is the pause id and param[1] the seconds. After the wait it sends the event
        /// that onEventNext is subscribed to.
        /// </summary>
        protected IEnumerator beginPause(float[] param)
        {
            float pauseId = param[0];
            float sec = param[1];

            yield return new WaitForSeconds(sec);
            eventSend("EVRONIAAnimHandler::eventPause" + m_uniqueName + "_" + pauseId, null);
        }



        /// <summary>
        /// A null eventOwner defaults to the delegate's target object. A static method has no
        /// target, and VELDETOAnim drops owners that are neither LGObject nor EVRONIAObject, so in
        /// those cases the step plays without waiting even when eventName is given.
        /// </summary>
        public void add(Action<object> method, object value, string eventName = null, object eventOwner = null)
        {
            if (method == null)
            {
                logWrn("Anim add error. Reason: method == null");
                return;
            }

            if (eventOwner == null)
            {
                eventOwner = method.Target;
            }
            
            m_listAnim.Add(new VELDETOAnim(method, value, eventName, eventOwner));          
        }

        public void add(Action<int> method, int value, string eventName = null, object eventOwner = null)
        {
            if (method == null)
            {
                logWrn("Anim add error. Reason: method == null");
                return;
            }

            if (eventOwner == null)
            {
                eventOwner = method.Target;
            }

            m_listAnim.Add(new VELDETOAnim(method, value, eventName, eventOwner));
        }

        public void add(Action<float> method, float value, string eventName = null, object eventOwner = null)
        {
            if (method == null)
            {
                logWrn("Anim add error. Reason: method == null");
                return;
            }

            if (eventOwner == null)
            {
                eventOwner = method.Target;
            }

            m_listAnim.Add(new VELDETOAnim(method, value, eventName, eventOwner));
        }

        public void add(Action<bool> method, bool value, string eventName = null, object eventOwner = null)
        {
            if (method == null)
            {
                logWrn("Anim add error. Reason: method == null");
                return;
            }

            if (eventOwner == null)
            {
                eventOwner = method.Target;
            }

            m_listAnim.Add(new VELDETOAnim(method, value, eventName, eventOwner));
        }

        public void add(Action method, object value = null, string eventName = null, object eventOwner = null)
        {
            if (method == null)
            {
                logWrn("Anim add error. Reason: method == null");
                return;
            }

            if (eventOwner == null)
            {
                eventOwner = method.Target;
            }

            m_listAnim.Add(new VELDETOAnim(method, null, eventName, eventOwner));
        }
             
        /// <summary>
        /// Applies the same owner defaulting as add, but the step goes into m_listAnimEnd and will
        /// not play until addFromEnd.
        /// </summary>
        public void addToEnd(Action method, object value = null, string eventName = null, object eventOwner = null)
        {
            if (method == null)
            {
                logWrn("Anim add error. Reason: method == null");
                return;
            }

            if (eventOwner == null)
            {
                eventOwner = method.Target;
            }

            m_listAnimEnd.Add(new VELDETOAnim(method, null, eventName, eventOwner));
        }

        /// <summary>
        /// Appends the held steps in the order they were added, after whatever is already queued,
        /// then empties the holding list.
        /// </summary>
        public void addFromEnd()
        {
            foreach(VELDETOAnim c in m_listAnimEnd)
            {
                m_listAnim.Add(c);
            }
            m_listAnimEnd.Clear();
        }

        /// <summary>
        /// Unsubscribes only while waiting, because only then is onEventNext signed to m_current.
        /// m_listAnimEnd is left as it is, and pause ids restart at 1.
        /// </summary>
        public void clear()
        {
            if(m_listAnim != null)
            {
                m_listAnim.Clear();
            }
            if (m_isWaitEvent && m_current != null)
            {
                m_current.eventUnsign(onEventNext);
            }
            m_isWaitEvent = false;
            m_current = null;
            m_pauseId = 0;
        }

        /// <summary>
        /// Plays every non-event step in a single frame and stops at the first event step or when
        /// the queue is empty. For example, with [A, B(event), C], A and B play this frame and C
        /// plays after B's event.
        /// </summary>
        private void Update()
        {
            while (!m_isWaitEvent)
            {
                next();

                if (m_isWaitEvent)
                {
                    break;
                }

                if (m_listAnim.Count <= 0)
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Subscribes before play(), so an event the step raises synchronously still reaches
        /// onEventNext. When the queue is empty it clears the waiting flag and returns null.
        /// </summary>
        protected VELDETOAnim next()
        {
            m_isWaitEvent = false;
            if (m_listAnim.Count == 0)
            {
                return null;
            }

            m_current = m_listAnim[0];
            m_listAnim.Remove(m_current);
            if (m_current.isEvent())
            {
                m_current.eventSign(onEventNext);
                m_isWaitEvent = true;
            }
            
            m_current.play();
            return m_current;
        }

        /// <summary>
        /// Unsubscribes first so the handler fires once per step, then starts only the next step.
        /// Any non-event steps after it are played by the next Update.
        /// </summary>
        protected void onEventNext(LGEvent e)
        {
            if(m_current != null)
            {
                m_current.eventUnsign(onEventNext);
            }
            
            next();
        }
    }
}
