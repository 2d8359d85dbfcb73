/*
 * Runs a queue of deferred calls in order, driven by Unity's Update. Each step plays as soon as it
 * reaches the head of the queue, unless it names an event on an owner object; then the queue stops
 * until that event fires and onEventNext resumes it. pause enqueues a step that starts a
 * coroutine, waits, and then sends a uniquely named event on this handler, which that same step is
 * waiting for. addToEnd keeps steps in a second list until addFromEnd appends them to the main
 * queue. clear drops the queued steps and any subscription that is pending.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Game.Common;

namespace SELSALIO.Game.Match3
{
    public class EVRONIAAnimHandler : EVRONIAObject
    {
        /// <summary>
        /// FIFO queue; next() always takes index 0. Created in Awake, so add before Awake would hit
        /// a null list.
        /// </summary>
        protected List<VELDETOAnim> m_listAnim = null;
        /// <summary>
        /// Steps held back until addFromEnd moves them to the main queue.
        /// </summary>
        protected List<VELDETOAnim> m_listAnimEnd = null;
        /// <summary>
        /// Step last taken from the queue; while it waits, it holds the subscription to onEventNext
        /// that must later be removed.
        /// </summary>
        protected VELDETOAnim m_current = null;
        /// <summary>
        /// True while m_current waits for its event; Update does nothing during that time.
        /// </summary>
        protected bool m_isWaitEvent = false;
        /// <summary>
        /// Counter that gives each pause its own event name; clear resets it to 0.
        /// </summary>
        protected float m_pauseId = 0;

        private void Awake()
        {
            m_listAnim = new List<VELDETOAnim>();
            m_listAnimEnd = new List<VELDETOAnim>();
            m_isWaitEvent = false;
            m_pauseId = 0;
        }

        /// <summary>
        /// Delay is in milliseconds. For example, pause(500) gives 0.5 s, raises m_pauseId to 1 and
        /// queues a step waiting on the name ending "_1". The owner is this handler, an
        /// EVRONIAObject, so VELDETOAnim treats the step as an event step.
        /// </summary>
        public void pause(int delay = 1)
        {
            float delayS = delay/1000.0f; // in seconds
            m_pauseId++;
            float[] param={m_pauseId,delayS};
            // makePause matches Action<object>, so this picks the object-parameter constructor,
            // with the float pair as data.
            m_listAnim.Add(new VELDETOAnim(makePause,param,"EVRONIAAnimHandler::eventPause"+m_uniqueName+"_"+m_pauseId, this));
        }
        protected void makePause(object param)
        {
            float[] paramF=param as float[];
            StartCoroutine(beginPause(paramF));
        }
        protected IEnumerator beginPause(float[] param)
        {
            // The id is read back from the same float that went into the name at enqueue time, so
            // both names are formatted the same way and match.
            float pauseId=param[0];
            float delay=param[1];
            // WaitForSeconds counts scaled game time.
            yield return new WaitForSeconds(delay);
            // Firing this name reaches the waiting step's subscription, and onEventNext moves the
            // queue on.
            eventSend("EVRONIAAnimHandler::eventPause"+m_uniqueName+"_"+pauseId,null);
        }

        /// <summary>
        /// The five add overloads differ only in the delegate type. If no owner is given, the
        /// delegate's target is used, so an event name on an instance method waits on that method's
        /// object. A static method has a null target, so the step does not wait.
        /// </summary>
        public void add(Action<object> method, object value, string eventName = null, object eventOwner = null)
        {
            if(method == null)
            {
                logWrn("Anim add error. Reason: method == null");
                return;
            }
            if(eventOwner == null)
            {
                eventOwner = method.Target;
            }
            m_listAnim.Add(new VELDETOAnim(method, value, eventName, eventOwner));
        }
        public void add(Action<int> method, int value, string eventName = null, object eventOwner = null)
        {
            if(method == null)
            {
                logWrn("Anim add error. Reason: method == null");
                return;
            }
            if(eventOwner == null)
            {
                eventOwner = method.Target;
            }
            m_listAnim.Add(new VELDETOAnim(method, value, eventName, eventOwner));
        }
        public void add(Action<float> method, float value, string eventName = null, object eventOwner = null)
        {
            if(method == null)
            {
                logWrn("Anim add error. Reason: method == null");
                return;
            }
            if(eventOwner == null)
            {
                eventOwner = method.Target;
            }
            m_listAnim.Add(new VELDETOAnim(method, value, eventName, eventOwner));
        }
        public void add(Action<bool> method, bool value, string eventName = null, object eventOwner = null)
        {
            if(method == null)
            {
                logWrn("Anim add error. Reason: method == null");
                return;
            }
            if(eventOwner == null)
            {
                eventOwner = method.Target;
            }
            m_listAnim.Add(new VELDETOAnim(method, value, eventName, eventOwner));
        }
        /// <summary>
        /// value is not used; the step is built with null data.
        /// </summary>
        public void add(Action method, object value = null, string eventName = null, object eventOwner = null)
        {
            if(method == null)
            {
                logWrn("Anim add error. Reason: method == null");
                return;
            }
            if(eventOwner == null)
            {
                eventOwner = method.Target;
            }
            m_listAnim.Add(new VELDETOAnim(method, null, eventName, eventOwner));
        }

        /// <summary>
        /// Same checks as add, but the step goes to the deferred list and is not played until
        /// addFromEnd.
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
        /// Appends the deferred steps in the order they were added, then empties the deferred list
        /// so a second call adds nothing.
        /// </summary>
        public void addFromEnd()
        {
            foreach (var anim in m_listAnimEnd)
            {
                m_listAnim.Add(anim);
            }
            
            m_listAnimEnd.Clear();
        }


        /// <summary>
        /// The deferred list is left as is, and a step already waiting is unsubscribed from its
        /// event.
        /// </summary>
        public void clear()
        {
            if(m_listAnim != null)
            {
                m_listAnim.Clear();
            }
            // Unsubscribing here keeps a late event from calling onEventNext and pulling steps
            // from a queue that has been refilled.
            if(m_isWaitEvent && m_current != null)
            {
                m_current.eventUnsign(onEventNext);
            }
            m_isWaitEvent = false;
            m_current = null;
            m_pauseId = 0;
        }

        /// <summary>
        /// Drains every non-event step in one frame and stops at the first event step. That step
        /// has already been played, and it stays current until its event arrives.
        /// </summary>
        private void Update()
        {
            if(m_isWaitEvent)
            {
                return;
            }
            while(m_listAnim.Count > 0)
            {
                next();
                if(m_isWaitEvent)
                {
                    break;
                }
            }
        }

        /// <summary>
        /// Clears the wait flag first, so an empty queue leaves the handler idle. It returns null
        /// when there is nothing left.
        /// </summary>
        protected VELDETOAnim next()
        {
            m_isWaitEvent = false;
            if(m_listAnim.Count == 0)
            {
                return null;
            }
            m_current = m_listAnim[0];
            m_listAnim.Remove(m_current);
            // The step subscribes before play, so an event sent from inside the played method
            // itself is still caught.
            if(m_current.isEvent())
            {
                m_current.eventSign(onEventNext);
                m_isWaitEvent = true;
            }
            m_current.play();
            return m_current;
        }

        /// <summary>
        /// The step unsubscribes before advancing, so a repeat of the same event does not skip
        /// further steps. next plays only one step; if that step does not wait, Update drains the
        /// rest on the next frame.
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
