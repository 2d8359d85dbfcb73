/*
 * Runs queued animation steps one after another from Unity's Update. The add overloads and pause
 * append VELDETOAnim steps to m_listAnim, and Update plays them in order within one frame until it
 * reaches a step that waits for an event. A waiting step has onEventNext subscribed to its owner's
 * named event. When that event fires, the next step plays, and Update goes on with the rest in
 * later frames. A pause is such a waiting step: a coroutine sends its event once the delay has
 * passed. Steps added with addToEnd sit in a separate list until addFromEnd appends them, and
 * clear drops the queued step and the waiting one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using SELSALIO.Common;
using SELSALIO.Models;
using SELSALIO.Common.Events;

namespace SELSALIO.Game.Blackjack.Common
{
    public class EVRONIAAnimHandler : EVRONIAObject
    {
        /// <summary>
        /// Steps still to play, in order. m_listAnimEnd holds steps back until addFromEnd moves
        /// them here.
        /// </summary>
        protected List<VELDETOAnim> m_listAnim;
        protected List<VELDETOAnim> m_listAnimEnd;
        protected VELDETOAnim m_current;
        /// <summary>
        /// True while the current step waits for its event. Update plays nothing while it is set.
        /// </summary>
        protected bool m_isWaitEvent;
        /// <summary>
        /// Counter that makes each pause's event name unique. It is a float, and clear resets it to
        /// 0.
        /// </summary>
        protected float m_pauseId;
        //-----------------------------------------------------------------
        private void Awake()
        {
            //-----------------------------------------------
            m_listAnim = new List<VELDETOAnim>();
            m_listAnimEnd = new List<VELDETOAnim>();
            m_isWaitEvent = false;
            m_pauseId = 0;
        }

        //----------------------------------------------------------------------------
        public void pause(int delay = 1)
        {
            //------------------------------
            float realDelay = delay / 1000f;
            m_pauseId++;
            float[] param = { m_pauseId, realDelay };
            // The pause step waits on this handler's own event. Its name ends with the counter,
            // for example "_3" for the third pause since the last clear. beginPause later sends
            // the same name, which releases the queue.
            VELDETOAnim animPause = new VELDETOAnim(makePause, param, "EVRONIAAnimHandler::eventPause" + m_uniqueName + "_" + m_pauseId, this);
            m_listAnim.Add(animPause);
        }

        //----------------------------------------------------------------------------
        protected void makePause(object param)
        {
            float[] p = param as float[];
            StartCoroutine(beginPause(p));
        }

        //----------------------------------------------------------------------------
        protected IEnumerator beginPause(float[] param)
        {
            // The id comes back as the same float value that was put into the name at creation, so
            // both strings format it alike and the names match.
            float pauseId = param[0];
            float delay = param[1];
            yield return new WaitForSeconds(delay);

            eventSend("EVRONIAAnimHandler::eventPause" + m_uniqueName + "_" + pauseId, null);
        }

        //----------------------------------------------------------------------------
        public void add(System.Action<object> method, object value, string eventName = null, object eventOwner = null)
        {
            if (method == null)
            {
                logWrn("Anim add error. Reason: method == null");
                return;
            }
            // With no owner given, the delegate's target becomes the owner. If an eventName is
            // also given, the step waits for that event on the target. A static method has a null
            // target, so its step never waits. VELDETOAnim keeps only owners that are LGObject or
            // EVRONIAObject.
            if (eventOwner == null)
                eventOwner = method.Target;

            m_listAnim.Add(new VELDETOAnim(method, value, eventName, eventOwner));
        }

        //----------------------------------------------------------------------------
        public void add(System.Action<int> method, int value, string eventName = null, object eventOwner = null)
        {
            if (method == null)
            {
                logWrn("Anim add error. Reason: method == null");
                return;
            }
            if (eventOwner == null)
                eventOwner = method.Target;

            m_listAnim.Add(new VELDETOAnim(method, value, eventName, eventOwner));
        }

        //----------------------------------------------------------------------------
        public void add(System.Action<float> method, float value, string eventName = null, object eventOwner = null)
        {
            if (method == null)
            {
                logWrn("Anim add error. Reason: method == null");
                return;
            }
            if (eventOwner == null)
                eventOwner = method.Target;

            m_listAnim.Add(new VELDETOAnim(method, value, eventName, eventOwner));
        }

        //----------------------------------------------------------------------------
        public void add(System.Action<bool> method, bool value, string eventName = null, object eventOwner = null)
        {
            if (method == null)
            {
                logWrn("Anim add error. Reason: method == null");
                return;
            }
            if (eventOwner == null)
                eventOwner = method.Target;

            m_listAnim.Add(new VELDETOAnim(method, value, eventName, eventOwner));
        }

        //----------------------------------------------------------------------------
        public void add(System.Action method, object value = null, string eventName = null, object eventOwner = null)
        {
            if (method == null)
            {
                logWrn("Anim add error. Reason: method == null");
                return;
            }
            if (eventOwner == null)
                eventOwner = method.Target;

            // The value argument is ignored; the parameterless step always gets null.
            m_listAnim.Add(new VELDETOAnim(method, null, eventName, eventOwner));
        }

        //----------------------------------------------------------------------------
        public void addToEnd(System.Action method, object value = null, string eventName = null, object eventOwner = null)
        {
            if (method == null)
            {
                logWrn("Anim add error. Reason: method == null");
                return;
            }
            if (eventOwner == null)
                eventOwner = method.Target;

            // Same checks as add, but the step goes to the held-back list and does not run until
            // addFromEnd is called.
            m_listAnimEnd.Add(new VELDETOAnim(method, null, eventName, eventOwner));
        }

        //----------------------------------------------------------------------------
        public void addFromEnd()
        {
            // Held steps are appended after everything already queued, in the order they were
            // added, and the held list is then emptied.
            foreach (VELDETOAnim anim in m_listAnimEnd)
            {
                m_listAnim.Add(anim);
            }
            m_listAnimEnd.Clear();
        }

        //----------------------------------------------------------------------------
        public void clear()
        {
            // clear does not empty m_listAnimEnd. It unsubscribes a step that is still waiting, so
            // that step's event cannot call next() later.
            if (m_listAnim != null)
                m_listAnim.Clear();
            if (m_isWaitEvent == true && m_current != null)
                m_current.eventUnsign(onEventNext);
            m_isWaitEvent = false;
            m_current = null;
            m_pauseId = 0;
        }
        //-----------------------------------------------------------------
        void Update()
        {
            if (m_isWaitEvent == true)
                return;

            // Steps that do not wait all play in this same frame. The loop stops at the first step
            // that waits, and later frames return early until its event arrives.
            while (m_listAnim.Count > 0)
            {
                next();

                if (m_isWaitEvent == true)
                    return;
            }
        }

        //-----------------------------------------------------------------
        protected VELDETOAnim next()
        {
            // The flag is cleared first, so when an event arrives with nothing left in the queue,
            // the handler goes idle and Update starts again as soon as new steps are added.
            m_isWaitEvent = false;

            if (m_listAnim.Count == 0)
                return null;

            m_current = m_listAnim[0];
            m_listAnim.Remove(m_current);
            if (m_current.isEvent() == true)
            {
                // The subscription is made before play, so an event that play sends at once is
                // still caught.
                m_current.eventSign(onEventNext);
                m_isWaitEvent = true;
            }
            m_current.play();
            return m_current;
        }

        //-----------------------------------------------------------------
        protected void onEventNext(LGEvent e)
        {
            //--------------------------------------------------
            if (m_current != null)
            {
                // Unsubscribing before moving on stops a second firing of the same event from
                // advancing the queue again.
                m_current.eventUnsign(onEventNext);
            }
            next();
        }
    }
}
