/*
 * Wraps a delegate with an optional sender, receiver and stored data into one object that can be
 * fired later. Every factory overload funnels into one of two constructors, and each constructor
 * fills only one of m_method (takes an object) or m_action (takes an LGEvent), leaving the other
 * null. call() fires with the stored m_data whether or not a receiver was given. The execute
 * variants refuse to run without a receiver and can pass fresh data instead.
 */
using System;

namespace SELSALIO.Common.Events
{
	public class LGCallback : LGObject
	{
		public object			m_sender;
		/// <summary>
		/// Only tested for null: the execute variants return false when it is null. It is never
		/// passed to the delegate.
		/// </summary>
		public object			m_receiver;

		/// <summary>
		/// When both are set, m_method wins in every run method.
		/// </summary>
		public Action<object>	m_method;
		public Action<LGEvent>	m_action;

		/// <summary>
		/// Argument given to the delegate by call() and execute(). For m_action it is cast to
		/// LGEvent, so it must be an LGEvent or null, or the cast throws InvalidCastException.
		/// </summary>
		public object			m_data;

		/// <summary>
		/// Builds a callback with no receiver, so only call() can fire it; the execute variants
		/// return false.
		/// </summary>
		public static LGCallback	lgCallback(Action<object> method, object data)
		{
			return							lgCallback(null, null, method, data);
		}

		public static LGCallback	lgCallback(Action<LGEvent> action, object data)
		{
			return							lgCallback(null, null, action, data);
		}

		public static LGCallback	lgCallback(object receiver, Action<object> method)
		{
			return							lgCallback(null, receiver, method, null);
		}

		public static LGCallback	lgCallback(object receiver, Action<LGEvent> action)
		{
			return							lgCallback(null, receiver, action, null);
		}

		/// <summary>
		/// Goes straight to the constructor. The delegate's type picks the C# overload, and with it
		/// which of the two fields is filled.
		/// </summary>
		public static LGCallback	lgCallback(object receiver, Action<object> method, object data)
		{
			return							new LGCallback(null, receiver, method, data);
		}

		public static LGCallback	lgCallback(object receiver, Action<LGEvent> action, object data)
		{
			return							new LGCallback(null, receiver, action, data);
		}

		public static LGCallback	lgCallback(object sender, object receiver, Action<object> method)
		{
			return							lgCallback(sender, receiver, method, null);
		}

		public static LGCallback	lgCallback(object sender, object receiver, Action<LGEvent> action)
		{
			return							lgCallback(sender, receiver, action, null);
		}

		public static LGCallback	lgCallback(object sender, object receiver, Action<object> method, object data)
		{
			return							new LGCallback(sender, receiver, method, data);
		}

		public static LGCallback	lgCallback(object sender, object receiver, Action<LGEvent> action, object data)
		{
			return							new LGCallback(sender, receiver, action, data);
		}

		/// <summary>
		/// Puts the LGEvent delegate into m_action and clears m_method.
		/// </summary>
		protected LGCallback(object sender, object receiver, Action<LGEvent> method, object data)
		{
			m_sender			= sender;
			m_receiver			= receiver;

			m_method			= null;
			m_action			= method;
			
			m_data				= data;
		}

		protected LGCallback(object sender, object receiver, Action<object> method, object data)
		{
			m_sender			= sender;			
			m_receiver			= receiver;
			
			m_method			= method;
			m_action			= null;
			
			m_data				= data;
		}

		//return false - if is not corrected
		public bool	call()
		{
			// False only when both delegates are null. A delegate that throws lets the exception
			// escape instead of returning false.
			if ((m_method == null) && (m_action == null))
			{
				return false;
			}

			if (m_method != null)
			{
				m_method(m_data);
			}
			else
			if (m_action != null)
			{
				// Explicit cast: a non-LGEvent m_data throws InvalidCastException, while null
				// passes through.
				m_action((LGEvent)m_data);
			}

			return true;
		}

		//return false - if is not corrected
		public bool	execute()
		{
			// Unlike call(), a null receiver blocks the run, so callbacks built without one never
			// fire here.
			if (m_receiver == null)
			{
				return false;
			}

			if ((m_method == null) && (m_action == null))
			{
				return false;
			}

			if (m_method != null)
			{
				m_method(m_data);
			}
			else
			if (m_action != null)
			{
				m_action((LGEvent)m_data);
			}

			return true;
		}

		/// <summary>
		/// The data is used for this run only; m_data is left unchanged.
		/// </summary>
		public bool	execute(object data)
		{
			if (m_receiver == null)
			{
				return false;
			}

			if ((m_method == null) && (m_action == null))
			{
				return false;
			}

			if (m_method != null)
			{
				m_method(data);
			}
			else
			if (m_action != null)
			{
				m_action((LGEvent)data);
			}

			return true;
		}

		public bool	execute(string name, object data, bool store)
		{
			if (m_receiver == null)
			{
				return false;
			}

			if ((m_method == null) && (m_action == null))
			{
				return false;
			}

			// With store true, data replaces m_data before the run, so later call() or execute()
			// reuse it. With store false this behaves like execute(data).
			if (store)
			{
                m_data		= data;
            }

			if (m_method != null)
			{
				m_method(data);
			}
			else
			if (m_action != null)
			{
				m_action((LGEvent)data);
			}

			return true;
		}
	}
}
