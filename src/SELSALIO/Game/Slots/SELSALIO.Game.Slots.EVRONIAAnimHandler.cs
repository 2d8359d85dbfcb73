/*
 * Runs a queue of animation steps one after another, and holds the queue while a step waits for an
 * event. Steps enter the main queue through the add overloads and pause(). addToEnd() collects
 * steps in a separate end list until addFromEnd() appends them. Each frame, Update() pops and
 * plays steps through next() until the queue empties or a step subscribes to its event.
 * onEventNext() then unsubscribes that step and resumes with next(). m_current and m_isWaitEvent
 * describe the one step being waited on, and clear() resets both.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Models;

namespace SELSALIO.Game.Slots
{
    public class EVRONIAAnimHandler : EVRONIAObject
    {
        /// <summary>
        /// Pending steps in run order; index 0 is the one next() plays.
        /// </summary>
        protected List<VELDETOAnim> m_listAnim;
        /// <summary>
        /// Steps held back by addToEnd(). addFromEnd() moves them, in the same order, behind
        /// whatever is already queued.
        /// </summary>
        protected List<VELDETOAnim> m_listAnimEnd;
        /// <summary>
        /// The step last started by next(). While m_isWaitEvent is true, this is the step
        /// subscribed to its event, and Update() plays nothing else.
        /// </summary>
        protected VELDETOAnim m_current;
        protected bool m_isWaitEvent;

        /// <summary>
        /// Counter that gives each pause() its own event name. It travels to beginPause() in one
        /// float array together with the delay.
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
        /// delay is in milliseconds. For example, pause(500) gives sec = 0.5 and raises m_pauseId
        /// to, say, 1. It then queues a step whose event name ends in "_1" and whose owner is this
        /// handler, so the queue holds until beginPause() sends that name 0.5 s later. The default
        /// of 1 waits one millisecond.
        /// </summary>
        public void pause(int delay = 1)
        {
            float sec = delay / 1000f;
            
            m_pauseId++;

            float[] value = new float[] { m_pauseId, sec };
            m_listAnim.Add(new VELDETOAnim(makePause, value, "EVRONIAAnimHandler::eventPause" + m_uniqueName + "_"+m_pauseId.ToString(), this));
        }

        protected void makePause(object param)
        {
            // This is the queued step's method. The coroutine lets play() return at once, while
            // the wait passes over later frames.
            StartCoroutine(beginPause(param as float[]));
        }

        protected IEnumerator beginPause(float[] param)
        {
            float pauseId = param[0];
            float delay = param[1];
            yield return new WaitForSeconds(delay);
            // The name must be built exactly as in pause(). Otherwise the waiting step never hears
            // it and the queue stays held.
            eventSend("EVRONIAAnimHandler::eventPause" + m_uniqueName + "_" + pauseId.ToString(), null, 0);
        }

        /// <summary>
        /// Every add overload drops a null method with a warning. With no eventOwner, the method's
        /// Target becomes the owner. A step built from an instance method of an EVRONIAObject or
        /// LGObject therefore waits for eventName from that object. A static method has no Target,
        /// so its step never waits.
        /// </summary>
        public void add(System.Action<object> method, object value, string eventName = null, object eventOwner = null)
        {
            if(method == null)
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

        public void add(System.Action<int> method, int value, string eventName = null, object eventOwner = null)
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

        public void add(System.Action<float> method, float value, string eventName = null, object eventOwner = null)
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

        public void add(System.Action<bool> method, bool value, string eventName = null, object eventOwner = null)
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

        public void add(System.Action method, object value = null, string eventName = null, object eventOwner = null)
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
        /// Works like the parameterless add(), except the step goes to the end list and does not
        /// run before addFromEnd().
        /// </summary>
        public void addToEnd(System.Action method, object value = null, string eventName = null, object eventOwner = null)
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
        /// Moves the steps over and empties the end list, so a second call does not queue them
        /// again.
        /// </summary>
        public void addFromEnd()
        {
            foreach (VELDETOAnim anim in m_listAnimEnd)
            {
                m_listAnim.Add(anim);
            }
            m_listAnimEnd.Clear();
        }

        /// <summary>
        /// Does not empty the end list; a step that is currently waiting is unsubscribed from its
        /// event, so it no longer calls next().
        /// </summary>
        public void clear()
        {
            // m_listAnim exists only after Awake() has run.
            if(m_listAnim!=null)
            { 
                m_listAnim.Clear();
            }
            if (m_current != null && m_isWaitEvent)
            {
                m_current.eventUnsign(onEventNext);
            }
            m_isWaitEvent = false;
            m_current = null;

            // Later pause() calls number their events from 1 again.
            m_pauseId = 0;
        }

        private void Update()
        {
            // A waiting step blocks the queue; only onEventNext() moves it on.
            if (m_isWaitEvent)
            {
                return;
            }

            // Steps that need no event all run within the same frame. The loop stops at the first
            // step that subscribed to its event.
            while (m_listAnim.Count > 0)
            {
                next();
                if (m_isWaitEvent)
                {
                    return;
                }
            }
        }

        /// <summary>
        /// Pops index 0, subscribes if it is an event step, then plays it. Subscribing before
        /// play() means an event the step raises while running still reaches onEventNext(). On an
        /// empty queue it returns null and leaves m_isWaitEvent false.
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
        /// Runs when the owner sends the step's event. It unsubscribes so this step answers only
        /// once, then starts the following step at once instead of waiting for the next Update().
        /// </summary>
        protected void onEventNext(LGEvent e)
        {
            if (m_current != null)
            {
                m_current.eventUnsign(onEventNext);
            }
            next();
        }
    }
}
