/*
 * Holds one deferred callback and the argument it will get, so a caller can store it and run it
 * later with play(). Each constructor sets one of the five delegate slots and nulls the other
 * four. play() checks the slots in a fixed order and calls the first non-null one with its stored
 * value. The object can also carry an event name and an owner. eventSign and eventUnsign pass a
 * handler subscription on to that owner, picking the EVRONIAObject or LGObject call by the owner's
 * runtime type.
 */
using System;

using UnityEngine;

using SELSALIO;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Game.Common;

namespace SELSALIO.Game.Poker
{
	public class VELDETOAnim : VELDETOActiveObject
    {
        /// <summary>
        /// Only one of these delegate slots is non-null per instance, chosen by whichever
        /// constructor ran. play() tests them in the order object, int, float, bool, parameterless.
        /// </summary>
        public Action<object> m_methodWithParamObject;
        protected object m_valueObject;
        public Action<int> m_methodWithParamInt;
        /// <summary>
        /// -1 fills the int slot when it is unused. The int constructor also defaults its data to
        /// -1, so the value alone does not show whether -1 was passed on purpose.
        /// </summary>
        protected int m_valueInt = -1;
        public Action<float> m_methodWithParamFloat;
        protected float m_valueFloat = -1.0f;
        public Action<bool> m_methodWithParamBool;
        protected bool m_valueBool;
        public Action m_methodWithoutParam;
        protected string m_eventName;
        protected object m_eventOwner;
        protected bool m_isEvent;
        protected LGCallback m_action;
        /// <summary>
        /// The event is kept only when the owner is an LGObject or EVRONIAObject; without both an owner
        /// and a name, isEvent is false.
        /// </summary>
        public VELDETOAnim(Action<object> method = null, object data = null, string eventName = null, object eventOwner = null)
        {
            m_methodWithParamObject = method;
            m_methodWithParamInt = null;
            m_methodWithParamFloat = null;
            m_methodWithParamBool = null;
            m_methodWithoutParam = null;
            m_valueObject = data;
            m_valueFloat = -1.0f;
            m_valueInt = -1;
            m_eventName = eventName;
            // An owner of any other type is dropped. m_eventOwner then stays null, m_isEvent is
            // false, and eventSign and eventUnsign both return false.
            if (eventOwner != null)
            {
                if ((eventOwner is LGObject) || (eventOwner is EVRONIAObject))
                {
                    m_eventOwner = eventOwner;
                }
            }
            m_isEvent = (m_eventOwner != null) && (m_eventName != null);
        }
        public VELDETOAnim(Action<int> method, int data = -1, string eventName = null, object eventOwner = null)
        {
            m_methodWithParamObject = null;
            m_methodWithParamInt = method;
            m_methodWithParamFloat = null;
            m_methodWithParamBool = null;
            m_methodWithoutParam = null;
            m_valueObject = null;
            m_valueInt = data;
            m_valueFloat = -1.0f;
            m_eventName = eventName;
            if (eventOwner != null)
            {
                if ((eventOwner is LGObject) || (eventOwner is EVRONIAObject))
                {
                    m_eventOwner = eventOwner;
                }
            }
            m_isEvent = (m_eventOwner != null) && (m_eventName != null);
        }
        public VELDETOAnim(Action<float> method, float data = -1.0f, string eventName = null, object eventOwner = null)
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
                if ((eventOwner is LGObject) || (eventOwner is EVRONIAObject))
                {
                    m_eventOwner = eventOwner;
                }
            }
            m_isEvent = (m_eventOwner != null) && (m_eventName != null);
        }
        /// <summary>
        /// The bool value defaults to true, unlike the -1 defaults of the numeric overloads.
        /// </summary>
        public VELDETOAnim(Action<bool> method, bool value = true, string eventName = null, object eventOwner = null)
        {
            m_methodWithParamObject = null;
            m_methodWithParamInt = null;
            m_methodWithParamFloat = null;
            m_methodWithParamBool = method;
            m_methodWithoutParam = null;
            m_valueObject = null;
            m_valueInt = -1;
            m_valueFloat = -1.0f;
            m_valueBool = value;
            m_eventName = eventName;
            if (eventOwner != null)
            {
                if ((eventOwner is LGObject) || (eventOwner is EVRONIAObject))
                {
                    m_eventOwner = eventOwner;
                }
            }
            m_isEvent = (m_eventOwner != null) && (m_eventName != null);
        }
        /// <summary>
        /// The data argument is not stored: m_valueObject is nulled because the parameterless
        /// delegate takes no value.
        /// </summary>
        public VELDETOAnim(Action method, object data = null, string eventName = null, object eventOwner = null)
        {
            m_methodWithParamObject = null;
            m_methodWithParamInt = null;
            m_methodWithParamFloat = null;
            m_methodWithParamBool = null;
            m_methodWithoutParam = method;
            m_valueObject = null;
            m_valueInt = -1;
            m_valueFloat = -1.0f;
            m_eventName = eventName;
            if (eventOwner != null)
            {
                if ((eventOwner is LGObject) || (eventOwner is EVRONIAObject))
                {
                    m_eventOwner = eventOwner;
                }
            }
            m_isEvent = (m_eventOwner != null) && (m_eventName != null);
        }

        /// <summary>
        /// Does nothing when every slot is null. For example, new VELDETOAnim() with no arguments
        /// resolves to the object overload with a null method.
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
        /// <summary>
        /// These values come from the constructor; nothing else in this class changes them.
        /// </summary>
        public bool isEvent() { return m_isEvent; }
        public object eventOwner() { return m_eventOwner; }
        public object eventName() { return m_eventName; }

        /// <summary>
        /// Returns false when no owner was accepted; otherwise it returns the owner's own eventSign
        /// result. EVRONIAObject is tested first, so an owner of both types uses that overload.
        /// m_isEvent is not checked, so an accepted owner with a null name still gets the call with
        /// a null name.
        /// </summary>
        public bool eventSign(Action<LGEvent> action)
        {
            if (m_eventOwner is EVRONIAObject)
            {
                return (m_eventOwner as EVRONIAObject).eventSign(m_eventName, action);
            }
            else if (m_eventOwner is LGObject)
            {
                return (m_eventOwner as LGObject).eventSign(m_eventName, action);
            }
            return false;
        }
        /// <summary>
        /// Mirrors eventSign: the same type order, and the same false result when no owner was
        /// accepted.
        /// </summary>
        public bool eventUnsign(Action<LGEvent> action)
        {
            if (m_eventOwner is EVRONIAObject)
            {
                return (m_eventOwner as EVRONIAObject).eventUnsign(m_eventName, action);
            }
            else if (m_eventOwner is LGObject)
            {
                return (m_eventOwner as LGObject).eventUnsign(m_eventName, action);
            }
            return false;
        }
    }
}//SELSALIO.Game.Poker
