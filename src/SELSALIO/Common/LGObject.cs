using System;
using System.Threading;
using SELSALIO.Common.Events;

namespace SELSALIO.Common
{
	/// <summary>
	/// Base of the plain (non-Unity) objects: create/destroy lifecycle, logging, localization and
	/// event wrappers that hand this object to LGEventManager as sender or receiver.
	/// </summary>
	public class LGObject
	{
		private static long s_uniqueCount = 0;

		protected long m_uniqueId;
		protected bool m_create;
		protected bool m_destroy;

		public LGObject()
		{
			m_uniqueId = Interlocked.Increment(ref s_uniqueCount);
			m_create = false;
			m_destroy = false;
		}

		//-----------------------------------------------------------------
		// lifecycle

		// The flags are set before onCreate so the hook (and a start() inside it) sees the object
		// as created; a false result rolls them back.
		public virtual bool create()
		{
			if (m_create && !m_destroy)
				return true;

			m_create = true;
			m_destroy = false;

			if (!onCreate())
			{
				m_create = false;
				return false;
			}

			return true;
		}

		// Runs once; schedules and subscriptions left by onDestroy overrides are dropped after it.
		public virtual void destroy()
		{
			if (m_destroy)
				return;

			m_destroy = true;

			onDestroy();

			eventUnscheduleAll();
			eventUnsignAll();

			m_create = false;
		}

		protected virtual bool onCreate()
		{
			return true;
		}

		protected virtual void onDestroy()
		{
			eventUnscheduleAll();
			eventUnsignAll();
		}

		public bool isCreate()
		{
			return m_create;
		}

		public long uniqueId()
		{
			return m_uniqueId;
		}

		// Unique per instance, so it can be used as a private event name.
		public string uniqueName()
		{
			return GetType().Name + "#" + m_uniqueId.ToString();
		}

		//-----------------------------------------------------------------
		// logging

		protected string logText(string msg, string color)
		{
			string text = "[" + GetType().Name + "] " + msg;
			if (color == null || color.Length == 0)
				return text;
			return "<color=" + color + ">" + text + "</color>";
		}

		public void logMsg(string msg)
		{
			UnityEngine.Debug.Log(logText(msg, null));
		}

		public void logMsg(string msg, string color)
		{
			UnityEngine.Debug.Log(logText(msg, color));
		}

		public void logWrn(string msg)
		{
			UnityEngine.Debug.LogWarning(logText(msg, null));
		}

		public void logErr(string msg)
		{
			UnityEngine.Debug.LogError(logText(msg, null));
		}

		public void logErr(string msg, string color)
		{
			UnityEngine.Debug.LogError(logText(msg, color));
		}

		//-----------------------------------------------------------------
		// localization

		public string localizable(string key)
		{
			return LGLocalizator.text(key, key);
		}

		public string localizable(string key, string def)
		{
			return LGLocalizator.text(key, def);
		}

		//-----------------------------------------------------------------
		// events: without a manager nothing is signed or sent

		public bool eventSign(string name, Action<LGEvent> action)
		{
			LGEventManager manager = LGEventManager.manager();
			return manager != null && manager.eventSign(this, name, action);
		}

		public bool eventUnsign(string name, Action<LGEvent> action)
		{
			LGEventManager manager = LGEventManager.manager();
			return manager != null && manager.eventUnsign(this, name, action);
		}

		public long eventUnsignAll()
		{
			LGEventManager manager = LGEventManager.manager();
			return manager != null ? manager.eventUnsignAll(this) : 0;
		}

		public LGEvent eventSend(string name)
		{
			return eventSend(name, null, 0);
		}

		public LGEvent eventSend(string name, object data)
		{
			return eventSend(name, data, 0);
		}

		public LGEvent eventSend(string name, object data, long error)
		{
			LGEventManager manager = LGEventManager.manager();
			return manager != null ? manager.eventSend(this, name, data, error) : null;
		}

		// Delivered on the manager's next update instead of now.
		public LGEvent eventDelay(string name, object data)
		{
			return eventDelay(name, data, 0);
		}

		public LGEvent eventDelay(string name, object data, long error)
		{
			LGEventManager manager = LGEventManager.manager();
			return manager != null ? manager.eventDelay(this, name, data, error) : null;
		}

		// count < 1 repeats for ever; the first send comes after delay, the next ones every period ms.
		public LGEventSchedule eventSchedule(string name, long count, long period, long delay)
		{
			return eventSchedule(name, count, period, delay, null);
		}

		public LGEventSchedule eventSchedule(string name, long count, long period, long delay, object data)
		{
			LGEventManager manager = LGEventManager.manager();
			return manager != null ? manager.eventSchedule(this, name, count, period, delay, data) : null;
		}

		public bool eventUnschedule(string name)
		{
			LGEventManager manager = LGEventManager.manager();
			return manager != null && manager.eventUnschedule(this, name);
		}

		public long eventUnscheduleAll()
		{
			LGEventManager manager = LGEventManager.manager();
			return manager != null ? manager.eventUnscheduleAll(this) : 0;
		}

		// Runs the action on the manager's next update.
		public LGCallback callbackDelay(Action<LGEvent> action, LGEvent data)
		{
			LGEventManager manager = LGEventManager.manager();
			return manager != null ? manager.callbackDelay(this, action, data) : null;
		}
	}
}
