/*
 * One queued animation step. It holds a single callback in one of five shapes (object, int, float
 * or bool parameter, or none) together with the value to pass, and play calls whichever delegate
 * is set. If an event name and an owner of type LGObject or EVRONIAObject are both given, the step
 * is an event step. Its eventSign and eventUnsign then attach a listener to that owner's named
 * event, which EVRONIAAnimHandler uses to hold its queue until the event arrives. Each constructor
 * sets exactly one delegate and clears the rest.
 */
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Game.Common;
using System;
using UnityEngine;

namespace SELSALIO.Game.Blackjack.Common
{
    public class VELDETOAnim :  VELDETOActiveObject
    {
        //-------------------------------------------------------------
        public System.Action<object> m_methodWithParamObject;
        /// <summary>
        /// The value passed to the object-shaped callback. The int and float values below default
        /// to -1 when their constructor does not set them.
        /// </summary>
        protected object m_valueObject;

        //-------------------------------------------------------------
        public System.Action<int> m_methodWithParamInt;
        protected int m_valueInt = -1;

        //-------------------------------------------------------------
        public System.Action<float> m_methodWithParamFloat;
        protected float m_valueFloat = -1f;

        //-------------------------------------------------------------
        public System.Action<bool> m_methodWithParamBool;
        protected bool m_valueBool;

        //-------------------------------------------------------------
        public System.Action m_methodWithoutParam;

        //-------------------------------------------------------------
        protected string m_eventName;
        protected object m_eventOwner;
        /// <summary>
        /// Fixed at construction: true only when both a kept owner and an event name are present.
        /// </summary>
        protected bool m_isEvent;
        protected LGCallback m_action;

        //-------------------------------------------------------------
        public VELDETOAnim(System.Action<object> method = null, object data = null, string eventName = null, object eventOwner = null)
        {
            // Every parameter is optional here, so new VELDETOAnim() picks this overload and
            // builds a step that plays nothing and does not wait.
            m_methodWithParamObject = method;
            m_methodWithParamInt = null;
            m_methodWithParamFloat = null;
            m_methodWithParamBool = null;
            m_methodWithoutParam = null;

            m_valueObject = data;
            m_valueFloat = -1;
            m_valueInt = -1;

            m_eventName = eventName;
            // The owner is kept only if it is an LGObject or EVRONIAObject. Any other type is dropped,
            // and the step then runs without waiting.
            if (eventOwner != null)
            {
                if (eventOwner is SELSALIO.Common.LGObject)
                {
                    m_eventOwner = eventOwner;
                }
                else if (eventOwner is EVRONIAObject)
                {
                    m_eventOwner = eventOwner;
                }
            }
            // Example: name "done" with a plain object as owner drops the owner, so m_isEvent is
            // false and the step runs without waiting.
            m_isEvent = (m_eventOwner != null && m_eventName != null);
        }

        //-------------------------------------------------------------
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
                if (eventOwner is SELSALIO.Common.LGObject)
                {
                    m_eventOwner = eventOwner;
                }
                else if (eventOwner is EVRONIAObject)
                {
                    m_eventOwner = eventOwner;
                }
            }
            m_isEvent = (m_eventOwner != null && m_eventName != null);
        }

        //-------------------------------------------------------------
        public VELDETOAnim(System.Action<float> method, float data = -1f, string eventName = null, object eventOwner = null)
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
                if (eventOwner is SELSALIO.Common.LGObject)
                {
                    m_eventOwner = eventOwner;
                }
                else if (eventOwner is EVRONIAObject)
                {
                    m_eventOwner = eventOwner;
                }
            }
            m_isEvent = (m_eventOwner != null && m_eventName != null);
        }

        //-------------------------------------------------------------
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
            // m_valueBool is set only by this constructor; every other step leaves it false.
            m_valueBool = value;

            m_eventName = eventName;
            if (eventOwner != null)
            {
                if (eventOwner is SELSALIO.Common.LGObject)
                {
                    m_eventOwner = eventOwner;
                }
                else if (eventOwner is EVRONIAObject)
                {
                    m_eventOwner = eventOwner;
                }
            }
            m_isEvent = (m_eventOwner != null && m_eventName != null);
        }

        //-------------------------------------------------------------
        public VELDETOAnim(System.Action method, object data = null, string eventName = null, object eventOwner = null)
        {
            m_methodWithParamObject = null;
            m_methodWithParamInt = null;
            m_methodWithParamFloat = null;
            m_methodWithParamBool = null;
            m_methodWithoutParam = method;

            // The data argument is ignored; this shape takes no value.
            m_valueObject = null;
            m_valueInt = -1;
            m_valueFloat = -1;

            m_eventName = eventName;
            if (eventOwner != null)
            {
                if (eventOwner is SELSALIO.Common.LGObject)
                {
                    m_eventOwner = eventOwner;
                }
                else if (eventOwner is EVRONIAObject)
                {
                    m_eventOwner = eventOwner;
                }
            }
            m_isEvent = (m_eventOwner != null && m_eventName != null);
        }
        public void play()
        {
            // Delegates are checked in a fixed order (object, int, float, bool, none) and only the
            // first non-null one runs. Because the delegate fields are public, a delegate assigned
            // later is skipped if an earlier one in this order is set. If all of them are null,
            // play does nothing.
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

        //-------------------------------------------------------------
        public bool isEvent()
        {
            return m_isEvent;
        }

        //-------------------------------------------------------------
        public object eventOwner()
        {
            return m_eventOwner;
        }

        //-------------------------------------------------------------
        public object eventName()
        {
            // The name is a string, though the return type is object.
            return m_eventName;
        }

        //-------------------------------------------------------------
        public bool eventSign(Action<LGEvent> action)
        {
            // Passes the owner's result through, and returns false when no owner was kept.
            if (m_eventOwner is EVRONIAObject)
                return (m_eventOwner as EVRONIAObject).eventSign(m_eventName, action);
            else if (m_eventOwner is SELSALIO.Common.LGObject)
                return (m_eventOwner as SELSALIO.Common.LGObject).eventSign(m_eventName, action);
            return false;
        }

        //-------------------------------------------------------------
        public bool eventUnsign(Action<LGEvent> action)
        {
            // Mirrors eventSign. It must be given the same action to remove the listener that
            // eventSign attached.
            if (m_eventOwner is EVRONIAObject)
                return (m_eventOwner as EVRONIAObject).eventUnsign(m_eventName, action);
            else if (m_eventOwner is SELSALIO.Common.LGObject)
                return (m_eventOwner as SELSALIO.Common.LGObject).eventUnsign(m_eventName, action);
            return false;
        }
    }
}
