/*
 * Packages a single deferred call for EVRONIAAnimHandler: one delegate of five shapes (object,
 * int, float, bool or no argument) together with the value to pass it. An optional event name and
 * owner turn the step into one the handler waits on. The constructors fill exactly one delegate
 * slot and accept an owner only when it is an LGObject or an EVRONIAObject. play() invokes
 * whichever slot is set, and eventSign/eventUnsign forward a subscription to that owner's event.
 */
using SELSALIO.Common.Events;
using System;
using UnityEngine;
using Action = System.Action;


namespace SELSALIO.Game.Roulette.Common
{
    public class VELDETOAnim : SELSALIO.Game.Common.VELDETOActiveObject
    {
        public Action<object> m_methodWithParamObject;
        protected object m_valueObject;

        public Action<int> m_methodWithParamInt;
        /// <summary>
        /// -1 is the value kept when the int slot is not the one in use.
        /// </summary>
        protected int m_valueInt = -1;

        public Action<float> m_methodWithParamFloat;
        protected float m_valueFloat = -1;

        public Action<bool> m_methodWithParamBool;
        protected bool m_valueBool;

        public Action m_methodWithoutParam;

        protected string m_eventName;
        protected object m_eventOwner;
        /// <summary>
        /// True only when both an accepted owner and an event name are present. The handler waits
        /// for the event only in that case.
        /// </summary>
        protected bool m_isEvent;

        protected LGCallback m_action;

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

            if(eventOwner != null)
            {
                // Any other owner type is discarded, so a step whose owner is, say, a plain
                // MonoBehaviour never counts as an event.
                if (eventOwner is SELSALIO.Common.LGObject || eventOwner is EVRONIAObject)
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
            m_valueFloat = -1;

            m_eventName = eventName;
            if (eventOwner != null)
            {
                if (eventOwner is SELSALIO.Common.LGObject || eventOwner is EVRONIAObject)
                {
                    m_eventOwner = eventOwner;
                }
            }


            m_isEvent = (m_eventOwner != null) && (m_eventName != null);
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
            if (eventOwner != null)
            {
                if (eventOwner is SELSALIO.Common.LGObject || eventOwner is EVRONIAObject)
                {
                    m_eventOwner = eventOwner;
                }
            }

            

            m_isEvent = (m_eventOwner != null) && (m_eventName != null);
        }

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
            if (eventOwner != null)
            {
                if (eventOwner is SELSALIO.Common.LGObject || eventOwner is EVRONIAObject)
                {
                    m_eventOwner = eventOwner;
                }
            }

            m_isEvent = (m_eventOwner != null) && (m_eventName != null);
        }

        /// <summary>
        /// Only the delegate is stored; data is not kept, so the call runs with no argument.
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
            if (eventOwner != null)
            {
                if (eventOwner is SELSALIO.Common.LGObject || eventOwner is EVRONIAObject)
                {
                    m_eventOwner = eventOwner;
                }
            }

            m_isEvent = (m_eventOwner != null) && (m_eventName != null);
        }

        /// <summary>
        /// Checks the slots in a fixed order (object, int, float, bool, no argument) and calls the
        /// first non-null one. With every slot null it does nothing.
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
            else if (m_methodWithParamBool != null)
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
        /// Forwards to the owner's eventSign, checking EVRONIAObject first. Returns false when
        /// there is no accepted owner.
        /// </summary>
        public bool eventSign(System.Action<LGEvent> action)
        {
            if (m_eventOwner is EVRONIAObject)
            {
                return (m_eventOwner as EVRONIAObject).eventSign(m_eventName, action);
            }
            
            if(m_eventOwner is SELSALIO.Common.LGObject)
            {
                return (m_eventOwner as SELSALIO.Common.LGObject).eventSign(m_eventName, action);
            }

            return false;
        }

        public bool eventUnsign(System.Action<LGEvent> action)
        {
            if (m_eventOwner is EVRONIAObject)
            {
                return (m_eventOwner as EVRONIAObject).eventUnsign(m_eventName, action);
            }

            if (m_eventOwner is SELSALIO.Common.LGObject)
            {
                return (m_eventOwner as SELSALIO.Common.LGObject).eventUnsign(m_eventName, action);
            }

            return false;
        }
    }

    /// <summary>
    /// A step with no delegate and no event, so play() does nothing. It carries a countdown that
    /// minus() decrements and pause() reports.
    /// </summary>
    public class VELDETOAnimPause : VELDETOAnim
    {
        //Protected member variables============================================================
        protected int m_pause;

        //Constructor============================================================
        public VELDETOAnimPause(int delay = 1)
            : base((Action<object>)null, null, null, null)
        {
            m_pause = delay;
        }

        public int pause()
        {
            return m_pause;
        }

        public void minus(int value)
        {
            // No lower bound is applied: a delay of 1 minus 5 gives -4.
            m_pause -= value;
        }

        public void nothing()
        {

        }
    }
}
