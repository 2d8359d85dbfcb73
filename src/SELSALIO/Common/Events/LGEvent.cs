/*
 * Carries a named notification with a numeric error code, the sender, a payload and extra info;
 * LGCallback actions and the HTTP callbacks receive these objects. The factories fill the fields
 * in argument order and default the rest to 0 or null.
 */
namespace SELSALIO.Common.Events
{
	public class LGEvent : LGObject
	{
		public string			m_name;
		/// <summary>
		/// Zero means success. isOk and isError test only this field.
		/// </summary>
		public long				m_error;

		public object			m_sender;
		public object			m_data;
		public object			m_info;

		/// <summary>
		/// Every factory leaves it false; only a direct write to this public field changes what
		/// isDelay() returns.
		/// </summary>
		public bool				m_delay;

		public static LGEvent	lgEvent(string name)
		{
			return new LGEvent(name, 0, null, null, null);
		}

		public static LGEvent	lgEvent(string name, long error)
		{
			return new LGEvent(name, error, null, null, null);
		}

		public static LGEvent	lgEvent(string name, long error, object sender)
		{
			return new LGEvent(name, error, sender, null, null);
		}

		public static LGEvent	lgEvent(string name, long error, object sender, object data)
		{
			return new LGEvent(name, error, sender, data, null);
		}
		
		public static LGEvent	lgEvent(string name, long error, object sender, object data, object info)
		{
			return new LGEvent(name, error, sender, data, info);
		}
		
		protected LGEvent(string name, long error, object sender, object data, object info)
		{
			m_name			= name;
			m_error			= error;

			m_sender		= sender;
			m_data			= data;
			m_info			= info;

			m_delay			= false;
		}
	

		public bool	isOk()
		{
			return (m_error == 0);
		}

		public bool	isError()
		{
			return (m_error != 0);
		}

		public bool	isDelay()
		{
			return m_delay;
		}

	}
}
