/*
 * Holds one edge of an activity graph as public fields: its name, trigger event, status, attempt
 * counters, a timeout with its source, two delays and a free context object.
 */
using System;

namespace SELSALIO.Common
{
	// condition = activity edge
	public class LGCondition	: LGObject
	{
		public LGCondition(string name, string eventName, long timeout)
		{
			m_name = name;
			m_event = eventName;
			m_status = LGConditionStatus.LGConditionStatusNone;
			// One attempt is allowed by default, and none has been made yet.
			m_attempts = 1;
			m_attemptsCurrent = 0;
			m_timeOut = timeout;
			m_timeOutSource = LGConditionTimeoutSource.LGConditionTimeoutSourceDefault;
			m_delay1 = 0;
			m_delay2 = 0;
			m_context = null;
		}

		public string 			m_name = null;
		public string			m_event = null;
		public LGConditionStatus	m_status;
		public int 				m_attempts;
		public int				m_attemptsCurrent;
		public long				m_timeOut;
		public LGConditionTimeoutSource m_timeOutSource;
		public long 			m_delay1;
		public long 			m_delay2;
		public System.Object 	m_context;
	}
}
