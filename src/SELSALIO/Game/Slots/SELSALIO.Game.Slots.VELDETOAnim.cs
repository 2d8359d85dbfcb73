/*
 * One queued step for EVRONIAAnimHandler: a callback with a stored argument, plus an optional
 * event the step waits for. Each constructor assigns its method to one delegate field and sets the
 * other four to null. play() calls the first non-null delegate in the order object, int, float,
 * bool, none. A step counts as an event step only when it has both a name and an owner of type
 * LGObject or EVRONIAObject. eventSign() and eventUnsign() pass the subscription to that owner, so
 * the handler can hold its queue until the owner sends the named event.
 */
using UnityEngine;
using System;

using SELSALIO.Common;
using SELSALIO.Models;

using SELSALIO.Common.Events;
using SELSALIO.Game.Common.Convention;
using SELSALIO.Game.Common.Context;
using SELSALIO.Game.Common.Place;
using SELSALIO.Game.Common;

using SELSALIO.Game.Slots.Convention;
using SELSALIO.Game.Slots.Context;
using SELSALIO.Game.Slots.Place;
using SELSALIO.Game.Slots;

namespace SELSALIO.Game.Slots
{
    public class VELDETOAnim : SELSALIO.Game.Common.VELDETOActiveObject
    {
        public System.Action<object> m_methodWithParamObject;
        protected object m_valueObject;
        public System.Action<int> m_methodWithParamInt;
        public System.Action<float> m_methodWithParamFloat;
        public System.Action<bool> m_methodWithParamBool;
        /// <summary>
        /// Set only by the bool constructor; every other step leaves it false.
        /// </summary>
        protected bool m_valueBool;
        public System.Action m_methodWithoutParam;

        /// <summary>
        /// -1 is left in whichever of the int and float slots the chosen constructor does not use.
        /// </summary>
        protected int m_valueInt = -1;
        protected float m_valueFloat = -1;

        protected string m_eventName;
        protected object m_eventOwner;
        /// <summary>
        /// Fixed at construction. Nothing in this class sets it again, so a step never changes
        /// between waiting and not waiting.
        /// </summary>
        protected bool m_isEvent;
        protected SELSALIO.Common.Events.LGCallback m_action;

        /// <summary>
        /// Every parameter is optional, so new VELDETOAnim() builds a step that plays nothing and
        /// does not wait. Casting null to Action&lt;object&gt;, as VELDETOAnimPause does, selects
        /// this overload.
        /// </summary>
        public VELDETOAnim(System.Action<object> method = null, object data = null, string eventName = null, object eventOwner = null)
        {
            m_methodWithParamObject = method;
            m_methodWithParamInt = null;
            m_methodWithParamFloat = null;
            m_methodWithParamBool = null;
            m_methodWithoutParam = null;

            m_valueObject = data;
            m_valueFloat = -1;
            m_valueInt = -1;

            m_eventName = eventName;
            // The owner is kept only if it is an LGObject or EVRONIAObject, the two types eventSign
            // and eventUnsign can subscribe to; any other owner is dropped, so the step completes
            // at once.
            if (eventOwner != null)
            {
                if (eventOwner is SELSALIO.Common.LGObject || eventOwner is EVRONIAObject)
                {
                    m_eventOwner = eventOwner;
                }
            }
            // A name without a usable owner, or an owner without a name, also gives a step that
            // does not wait.
            m_isEvent = m_eventOwner != null && m_eventName != null;
        }

        /// <summary>
        /// data defaults to -1, so a step built without a value calls the method with -1.
        /// </summary>
        public VELDETOAnim(System.Action<int> method, int data = -1, string eventName = null, object eventOwner = null)
        {
            m_methodWithParamObject = null;
            m_methodWithParamInt = method;
            m_methodWithParamFloat = null;
            m_methodWithParamBool = null;
            m_methodWithoutParam = null;

            m_valueObject = null;
            m_valueInt = data;
            m_valueFloat = -1;

            m_eventName = eventName;
            if (eventOwner != null)
            {
                if (eventOwner is SELSALIO.Common.LGObject || eventOwner is EVRONIAObject)
                {
                    m_eventOwner = eventOwner;
                }
            }
            m_isEvent = m_eventOwner != null && m_eventName != null;
        }

        /// <summary>
        /// As with the int overload, a missing value reaches the method as -1.
        /// </summary>
        public VELDETOAnim(System.Action<float> method, float data = -1, string eventName = null, object eventOwner = null)
        {
            m_methodWithParamObject = null;
            m_methodWithParamInt = null;
            m_methodWithParamFloat = method;
            m_methodWithParamBool = null;
            m_methodWithoutParam = null;

            m_valueObject = null;
            m_valueInt = -1;
            m_valueFloat = data;

            m_eventName = eventName;
            if (eventOwner != null)
            {
                if (eventOwner is SELSALIO.Common.LGObject || eventOwner is EVRONIAObject)
                {
                    m_eventOwner = eventOwner;
                }
            }
            m_isEvent = m_eventOwner != null && m_eventName != null;
        }

        /// <summary>
        /// value defaults to true.
        /// </summary>
        public VELDETOAnim(System.Action<bool> method, bool value = true, string eventName = null, object eventOwner = null)
        {
            m_methodWithParamObject = null;
            m_methodWithParamInt = null;
            m_methodWithParamFloat = null;
            m_methodWithParamBool = method;
            m_methodWithoutParam = null;

            m_valueObject = null;
            m_valueInt = -1;
            m_valueFloat = -1;
            m_valueBool = value;

            m_eventName = eventName;
            if (eventOwner != null)
            {
                if (eventOwner is SELSALIO.Common.LGObject || eventOwner is EVRONIAObject)
                {
                    m_eventOwner = eventOwner;
                }
            }
            m_isEvent = m_eventOwner != null && m_eventName != null;
        }

        /// <summary>
        /// The parameterless callback is the last one play() tries. This constructor makes it the
        /// only non-null delegate.
        /// </summary>
        public VELDETOAnim(System.Action method, object data = null, string eventName = null, object eventOwner = null)
        {
            m_methodWithParamObject = null;
            m_methodWithParamInt = null;
            m_methodWithParamFloat = null;
            m_methodWithParamBool = null;
            m_methodWithoutParam = method;

            m_valueObject = null;
            m_valueInt = -1;
            m_valueFloat = -1;

            m_eventName = eventName;
            if (eventOwner != null)
            {
                if (eventOwner is SELSALIO.Common.LGObject || eventOwner is EVRONIAObject)
                {
                    m_eventOwner = eventOwner;
                }
            }
            m_isEvent = m_eventOwner != null && m_eventName != null;
        }

        /// <summary>
        /// A step whose delegates are all null does nothing. If it is an event step, the handler
        /// still waits for its event.
        /// </summary>
        public void play()
        {
            if (m_methodWithParamObject != null)
            {
                m_methodWithParamObject(m_valueObject);
            }
            else if (m_methodWithParamInt != null)
            {
                m_methodWithParamInt(m_valueInt);
            }
            else if (m_methodWithParamFloat != null)
            {
                m_methodWithParamFloat(m_valueFloat);
            }
            else if (m_methodWithParamBool != null)
            {
                m_methodWithParamBool(m_valueBool);
            }
            else if (m_methodWithoutParam != null)
            {
                m_methodWithoutParam();
            }
        }

        public bool isEvent()
        {
            return m_isEvent;
        }

        public object eventOwner()
        {
            return m_eventOwner;
        }

        public object eventName()
        {
            return m_eventName;
        }

        /// <summary>
        /// Returns false when there is no owner; otherwise returns the owner's own eventSign
        /// result. EVRONIAObject is tested first.
        /// </summary>
        public bool eventSign(Action<LGEvent> action)
        {
            if (m_eventOwner is EVRONIAObject)
            {
                return (m_eventOwner as EVRONIAObject).eventSign(m_eventName, action);
            }
            else if (m_eventOwner is SELSALIO.Common.LGObject)
            {
                return (m_eventOwner as SELSALIO.Common.LGObject).eventSign(m_eventName, action);
            }
            return false;
        }

        /// <summary>
        /// Needs the same delegate that was given to eventSign(); EVRONIAAnimHandler passes
        /// onEventNext to both.
        /// </summary>
        public bool eventUnsign(Action<LGEvent> action)
        {
            if (m_eventOwner is EVRONIAObject)
            {
                return (m_eventOwner as EVRONIAObject).eventUnsign(m_eventName, action);
            }
            else if (m_eventOwner is SELSALIO.Common.LGObject)
            {
                return (m_eventOwner as SELSALIO.Common.LGObject).eventUnsign(m_eventName, action);
            }
            return false;
        }

    }
}
