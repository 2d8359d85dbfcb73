/*
 * Wraps one queued call: one of five delegate kinds together with its argument, plus an optional
 * event name and owner. play invokes the first non-null delegate in a fixed order, and each
 * constructor sets just one of them. A step counts as an event step only when it has both a name
 * and an owner that is an LGObject or an EVRONIAObject. eventSign and eventUnsign pass the
 * subscription on to that owner, and the animation handler uses isEvent to decide whether to stop
 * and wait after play.
 */
using System;
using UnityEngine;

using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Game.Common;

namespace SELSALIO.Game.Match3
{
    public class VELDETOAnim : VELDETOActiveObject
    {
        /// <summary>
        /// Every parameter is optional, so a bare base() call lands here and builds a step with no
        /// delegate, whose play does nothing. Unused value fields are set to -1.
        /// </summary>
        public VELDETOAnim(Action<object> method = null, object data = null, string eventName = null, object eventOwner = null)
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
            // An owner of any other type is dropped without warning, and the step then never
            // waits. For example, name "done" with a plain object as owner gives m_isEvent false.
            if(eventOwner != null)
            {
                if((eventOwner is LGObject) || (eventOwner is EVRONIAObject))
                {
                    m_eventOwner = eventOwner;
                }
            }
            // Computed once here; later changes to name or owner do not update it.
            m_isEvent = ((m_eventOwner != null) && (m_eventName != null));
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
            m_valueFloat = -1;
            m_eventName = eventName;
            if(eventOwner != null)
            {
                if((eventOwner is LGObject) || (eventOwner is EVRONIAObject))
                {
                    m_eventOwner = eventOwner;
                }
            }
            m_isEvent = ((m_eventOwner != null) && (m_eventName != null));
        }

        public VELDETOAnim(Action<float> method, float data = -1, string eventName = null, object eventOwner = null)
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
            if(eventOwner != null)
            {
                if((eventOwner is LGObject) || (eventOwner is EVRONIAObject))
                {
                    m_eventOwner = eventOwner;
                }
            }
            m_isEvent = ((m_eventOwner != null) && (m_eventName != null));
        }

        /// <summary>
        /// Only this constructor sets m_valueBool; the others leave the field initializer's false.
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
            m_valueFloat = -1;
            m_valueBool = value;
            m_eventName = eventName;
            if(eventOwner != null)
            {
                if((eventOwner is LGObject) || (eventOwner is EVRONIAObject))
                {
                    m_eventOwner = eventOwner;
                }
            }
            m_isEvent = ((m_eventOwner != null) && (m_eventName != null));
        }

        /// <summary>
        /// data is ignored; a parameterless delegate takes no value.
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
            m_valueFloat = -1;
            m_eventName = eventName;
            if(eventOwner != null)
            {
                if((eventOwner is LGObject) || (eventOwner is EVRONIAObject))
                {
                    m_eventOwner = eventOwner;
                }
            }
            m_isEvent = ((m_eventOwner != null) && (m_eventName != null));
        }

        /// <summary>
        /// The delegate fields are public, so outside code can set more than one. play then runs
        /// only the first in its check order.
        /// </summary>
        public System.Action<object> m_methodWithParamObject = null;
        protected object m_valueObject = null;
        public System.Action<int> m_methodWithParamInt = null;
        protected int m_valueInt = -1;
        public System.Action<float> m_methodWithParamFloat = null;
        protected float m_valueFloat = -1;
        public System.Action<bool> m_methodWithParamBool = null;
        protected bool m_valueBool = false;
        public System.Action m_methodWithoutParam = null;

        protected string m_eventName = null;
        protected object m_eventOwner = null;

        protected bool m_isEvent = false;
        protected LGCallback m_action = null;

        /// <summary>
        /// The order of checks decides which delegate runs when several are set. With none set, the
        /// call does nothing.
        /// </summary>
        public void play()
        {
            if(m_methodWithParamObject != null)
            {
                m_methodWithParamObject(m_valueObject);
            }
            else if(m_methodWithParamInt != null)
            {
                m_methodWithParamInt(m_valueInt);
            }
            else if(m_methodWithParamFloat != null)
            {
                m_methodWithParamFloat(m_valueFloat);
            }
            else if(m_methodWithParamBool != null)
            {
                m_methodWithParamBool(m_valueBool);
            }
            else if(m_methodWithoutParam != null)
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
        /// Returns false when there is no valid owner; otherwise it returns whatever the owner's
        /// eventSign reports. An EVRONIAObject owner is checked first.
        /// </summary>
        public bool eventSign(Action<LGEvent> action)
        {
            bool ret = false;
            if(m_eventOwner is EVRONIAObject)
            {
                ret = (m_eventOwner as EVRONIAObject).eventSign(m_eventName, action);
            }
            else if(m_eventOwner is LGObject)
            {
                ret = (m_eventOwner as LGObject).eventSign(m_eventName, action);
            }
            return ret;
        }
        /// <summary>
        /// Must get the same delegate instance that was passed to eventSign for the owner to find
        /// and remove it.
        /// </summary>
        public bool eventUnsign(Action<LGEvent> action)
        {
            bool ret = false;
            if(m_eventOwner is EVRONIAObject)
            {
                ret = (m_eventOwner as EVRONIAObject).eventUnsign(m_eventName, action);
            }
            else if(m_eventOwner is LGObject)
            {
                ret = (m_eventOwner as LGObject).eventUnsign(m_eventName, action);
            }
            return ret;
        }
    }
}
