/*
 * Runs a queue of animation steps one after another across frames, and separately drives a ring of
 * flashing lights. EVRONIAAnimHandler takes steps through add, pause and addToEnd. On each Update
 * it pulls steps from the front of m_listAnim until one has to wait. A step with an event
 * subscribes onEventNext and blocks Update until that event arrives, and a VELDETOAnimPause blocks
 * it until its milliseconds are used up. addToEnd collects steps in a second list that addFromEnd
 * appends later, and EVRONIAAnimPlaceWin moves two lit windows around m_ballsFlash on a fixed
 * timer.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Game.Common;
using SELSALIO.Game.Poker.Convention;



using Hashtable = System.Collections.Hashtable;

namespace SELSALIO.Game.Poker
{
	/// <summary>
	/// A queue entry that carries no action, only a delay in milliseconds that
	/// EVRONIAAnimHandler.Update counts down each frame.
	/// </summary>
	public class VELDETOAnimPause : VELDETOAnim
	{
        protected int m_pause;

		/// <summary>
		/// The cast picks the Action&lt;object&gt; base constructor, so the null argument is not
		/// ambiguous among the base overloads.
		/// </summary>
		public VELDETOAnimPause(int delay = 1) : base((Action<object>)null, null, null, null)
        {
            m_pause = delay;
        }

        public int pause()
        {
            return m_pause;
        }

        /// <summary>
        /// Called with elapsed frame time, so the value can drop below zero; the handler treats any
        /// value at or below zero as finished.
        /// </summary>
        public void minus(int value)
        {
            m_pause -= value;
        }

        public void nothing()
        {
        }
	}

    /// <summary>
    /// Executes queued steps strictly in insertion order, with only one step current at a time.
    /// </summary>
    public class EVRONIAAnimHandler : EVRONIAObject
    {
        [NonSerialized]
        protected List<VELDETOAnim> m_listAnim;
        [NonSerialized]
        protected List<VELDETOAnim> m_listAnimEnd;

        [NonSerialized]
        protected VELDETOAnimPause m_animPause;
        [NonSerialized]
        protected VELDETOAnim   m_current;

        [NonSerialized]
        protected bool      m_isWaitEvent;

        /// <summary>
        /// The lists are created here, so calling add or pause on a component that has not woken
        /// yet would reach a null list.
        /// </summary>
        void Awake()
        {
            m_listAnim = new List<VELDETOAnim>();
            m_listAnimEnd = new List<VELDETOAnim>();
            m_isWaitEvent = false;
        }

        // methods

        public void
            pause(int delay = 1)
        {
            // Example: pause(100) at about 60 frames a second removes 16 ms per frame, so the
            // steps after it start on the seventh frame after the pause is reached.
            m_listAnim.Add(new VELDETOAnimPause(delay));
        }

        public void 
            add(Action <object> method, object value,
            string eventName = null, object eventOwner = null)
        {
            if (method == null) {
                logWrn("Anim add error. Reason: method == null");
                return;
            }

            m_listAnim.Add(new VELDETOAnim(method, value, eventName, eventOwner));
        }

        public void 
            add(Action <int> method, int value,
            string eventName = null, object eventOwner = null)
        {
            if (method == null) {
                logWrn("Anim add error. Reason: method == null");
                return;
            }

            m_listAnim.Add(new VELDETOAnim (method, value, eventName, eventOwner));
        }

        public void 
            add(Action <float> method, float value,
            string eventName = null, object eventOwner = null)
        {
            if (method == null) {
                logWrn("Anim add error. Reason: method == null");
                return;
            }

            m_listAnim.Add(new VELDETOAnim (method, value, eventName, eventOwner));
        }

        public void 
            add(Action <bool> method, bool value,
            string eventName = null, object eventOwner = null)
        {
            if (method == null) {
                logWrn("Anim add error. Reason: method == null");
                return;
            }

            m_listAnim.Add(new VELDETOAnim (method, value, eventName, eventOwner));
        }

        public void
            add(Action method, object value = null,
            string eventName = null, object eventOwner = null)
        {
            if (method == null) {
                logWrn("Anim add error. Reason: method == null");
                return;
            }

            // The step is created with a null value.
            m_listAnim.Add(new VELDETOAnim (method, null, eventName, eventOwner));
        }

        public void
            addToEnd(Action method, object value = null,
            string eventName = null, object eventOwner = null)
        {
            if (method == null) {
                logWrn("Anim add error. Reason: method == null");
                return;
            }

            // Goes to the deferred list, not the running queue.
            m_listAnimEnd.Add(new VELDETOAnim (method, null, eventName, eventOwner));
        }

        public void
            addFromEnd()
        {
            // Deferred steps keep their order and are added behind whatever is already queued.
            foreach (VELDETOAnim anim in m_listAnimEnd)
            {
                m_listAnim.Add(anim);
            }
            m_listAnimEnd.Clear();
        }

        /// <summary>
        /// m_listAnimEnd is kept. The current step's event subscription is removed here.
        /// </summary>
        public void
            clear()
        {
            if (m_listAnim != null)
            {
                m_listAnim.Clear();
            }

            // Unsubscribes only when a step is actually waiting, so clear() on an idle handler
            // touches no event.
            if (m_isWaitEvent && m_current != null)
            {
                m_current.eventUnsign(onEventNext);
            }
            
            m_animPause = null;
            m_isWaitEvent = false;

            m_current = null;
        }

        /// <summary>
        /// Runs as many immediate steps as possible in one frame, stopping at the first step that
        /// waits for an event or a pause.
        /// </summary>
        void
            Update()
        {
            if (m_isWaitEvent)
            {
                return;
            }

            // see if received pause delay
            if (m_animPause != null)
            {
                // Elapsed time in whole milliseconds; once the pause reaches zero or less it is
                // dropped and the rest of the queue continues in the same frame.
                m_animPause.minus(updateTime());
                if (m_animPause.pause() <= 0)
                {
                    m_animPause = null;
                }
                else
                {
                    return;
                }
            }

            //
            while (m_listAnim.Count > 0)
            {
                next();

                // next() has already subscribed this step to its event, so further steps must wait
                // for onEventNext.
                if (m_isWaitEvent) return;

                // A pause step ends the frame, and its countdown starts on the next Update.
                if (m_current is VELDETOAnimPause)
                {
                    m_animPause = (m_current as VELDETOAnimPause);
                    return;
                }
            }
        }

        protected VELDETOAnim
            next()
        {
            // Reset first, so a step without an event clears any earlier wait flag.
            m_isWaitEvent = false;

            if (m_listAnim.Count == 0)
            {
                logMsg ("next null");
                return null;
            }

            // Dequeues from the front, so steps run first in, first out.
            m_current = m_listAnim[0];
            m_listAnim.Remove(m_current);

            // Subscribing happens before play(), so the handler is already listening while the
            // step plays.
            if (m_current.isEvent())
            {
                m_current.eventSign(onEventNext);
                m_isWaitEvent = true;
            }

            m_current.play();

            return m_current;
        }

        /// <summary>
        /// Event callback for a waiting step: drops the subscription and starts exactly one further
        /// step; any steps after that resume from Update.
        /// </summary>
        protected void
            onEventNext(LGEvent e)
        {

            if (m_current != null)
            {
                logMsg("eventUnsign eventName="+m_current.eventName());
                m_current.eventUnsign(onEventNext);
            }

            next();
        }

        protected int
            updateTime()
        {
            // Example: a deltaTime of 0.0167 s gives 16 ms, because fractions of a millisecond are
            // truncated.
            return (int)(Time.deltaTime * 1000);
        }
    }

    /// <summary>
    /// When m_anim is set, two lit windows of m_countHighlight lights, half the ring apart, move
    /// one position every DELTA_ANIM seconds; otherwise all flash lights stay off.
    /// </summary>
    public class EVRONIAAnimPlaceWin : MonoBehaviour
    {
        [SerializeField]
        public Image[] m_ballsFlash;
        [SerializeField]
        public Image[] m_ballsBack;
        [SerializeField]
        private int m_countHighlight = 6;

        [SerializeField]
        private bool m_anim;

        Color m_themeColorSated;
        Color m_themeColorLight;

        /// <summary>
        /// Index of the trailing light of each window; it advances by one per tick and wraps to
        /// zero at the array length.
        /// </summary>
        private int m_counter1;
        private int m_counter2;

        private const float DELTA_ANIM = 0.04f;
        private float m_deltaAnim = 0;

        void Start()
        {
            m_counter1 = 0;
            // The second window starts half the ring ahead. Example: 20 lights and
            // m_countHighlight 6 give windows 0 to 5 and 10 to 15 lit.
            m_counter2 = m_counter1 + m_ballsFlash.Length / 2;

            if (m_counter1 >= m_ballsFlash.Length) m_counter1 = 0;
            if (m_counter2 >= m_ballsFlash.Length) m_counter2 = 0;

            m_themeColorSated = VELDETOPokerColor.themeColorSuperSated();
            m_themeColorLight = VELDETOPokerColor.themeColorSuperLight();

            if (m_anim == false)
            {

                // Loops over m_ballsBack but also indexes m_ballsFlash, so both arrays are
                // expected to have the same length.
                for (int i = 0; i < m_ballsBack.Length; i++)
                {
                    m_ballsBack[i].color = m_themeColorSated;
                    m_ballsFlash[i].gameObject.SetActive(false);
                }
            }
            else
            {

                for (int i = 0; i < m_ballsBack.Length; i++)
                {
                    m_ballsBack[i].color = m_themeColorSated;
                }

                for (int i = 0; i < m_ballsFlash.Length; i++)
                {
                    m_ballsFlash[i].color = m_themeColorLight;
                }


                for (int i = m_counter1; i < m_countHighlight + m_counter1; i++)
                {
                    m_ballsFlash[i].gameObject.SetActive(true);
                }

                for (int i = m_countHighlight; i < m_counter2; i++)
                {
                    m_ballsFlash[i].gameObject.SetActive(false);
                }

                for (int i = m_counter2; i < m_countHighlight + m_counter2; i++)
                {
                    m_ballsFlash[i].gameObject.SetActive(true);
                }

                for (int i = m_countHighlight + m_counter2; i < m_ballsFlash.Length; i++)
                {
                    m_ballsFlash[i].gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Reapplies the theme colours each time the object is enabled; in Unity this runs before
        /// Start on first activation, so Start then sets the initial lit pattern.
        /// </summary>
        void OnEnable()
        {
            m_themeColorSated = VELDETOPokerColor.themeColorSuperSated();
            m_themeColorLight = VELDETOPokerColor.themeColorSuperLight();

            if (m_anim == false)
            {

                for (int i = 0; i < m_ballsBack.Length; i++)
                {
                    m_ballsBack[i].color = m_themeColorSated;
                    m_ballsFlash[i].gameObject.SetActive(false);
                }
            }
            else
            {

                for (int i = 0; i < m_ballsBack.Length; i++)
                {
                    m_ballsBack[i].color = m_themeColorSated;
                }

                for (int i = 0; i < m_ballsFlash.Length; i++)
                {
                    m_ballsFlash[i].color = m_themeColorLight;
                }
            }
        }


        void Update()
        {
            if (m_anim == false) return;

            // A clear theme colour stops the animation.
            if (m_themeColorSated == Color.clear) return;

            m_deltaAnim += Time.deltaTime;

            if (m_deltaAnim < DELTA_ANIM) return;

            // Reset to zero rather than reduced, so at most one step runs per frame.
            m_deltaAnim = 0;

            if (m_counter1 >= m_ballsFlash.Length) m_counter1 = 0;
            if (m_counter2 >= m_ballsFlash.Length) m_counter2 = 0;

            // Each tick turns off the trailing light and turns on the one m_countHighlight ahead,
            // shifting the window by one. Example with 20 lights and m_countHighlight 6: counter
            // 15 turns off light 15 and turns on light 21 - 20 = 1.
            m_ballsFlash[m_counter1].gameObject.SetActive(false);

            if (m_countHighlight + m_counter1 < m_ballsFlash.Length)
            {
                m_ballsFlash[m_countHighlight + m_counter1].gameObject.SetActive(true);
            }
            else
            {
                m_ballsFlash[m_countHighlight + m_counter1 - m_ballsFlash.Length].gameObject.SetActive(true);
            }


            m_ballsFlash[m_counter2].gameObject.SetActive(false);
            if (m_countHighlight + m_counter2 < m_ballsFlash.Length)
            {
                m_ballsFlash[m_countHighlight + m_counter2].gameObject.SetActive(true);
            }
            else
            {
                m_ballsFlash[m_countHighlight + m_counter2 - m_ballsFlash.Length].gameObject.SetActive(true);
            }

            m_counter1++;
            m_counter2++;

        }

    }


}
