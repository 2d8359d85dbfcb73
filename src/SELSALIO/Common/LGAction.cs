/*
 * Decides, per call, whether a named action should run: the call counter must fall inside a
 * left/right window and on a step stride, then an optional random draw through LGCommon.pmf must
 * give a positive result, and the outcome is kept for isDone.
 */
using System.Collections.Generic;

namespace SELSALIO.Common
{
	public class LGAction		: LGObject
	{
		public LGAction(string name, string eventName)
		{
			m_name = name;
			m_event = eventName;

			m_left = -1;
			m_right = -1;
			m_step = -1;

			m_count = 0;

			m_values = new List<double>{0, 1};
			m_probabilities = new List<double>{0, 1};
			m_cdf = new List<double>();

			m_done = false;
		}

		public void probability(double p)
		{
			m_probabilities[0] = 1 - p;
			m_probabilities[1] = p;
		}

		public bool isExecutionRequired()
		{
			m_done = false;

			if (m_right > 0 && m_count > m_right)
			{
				return false;
			}
			if (m_count < m_left)
			{
				return false;
			}
			// With m_left=2 and m_step=3, counts 2, 5 and 8 pass; a negative m_left counts the
			// stride from zero.
			if (m_step > 0 && (m_count - (m_left < 0 ? 0 : m_left)) % m_step != 0)
			{
				return false;
			}

			bool	ok = true;
			// The draw is skipped when probability(p) was given 1 or more, so the action always
			// passes this check.
			if (m_probabilities[1] < 1.0f)
			{
				ok = LGCommon.pmf(m_values, m_probabilities, m_cdf) > 0;
			}
			if (!ok)
			{
				return false;
			}

			m_done = true;
			logMsg(m_count.ToString());
			return true;
		}

		public bool isDone()
		{
			return m_done;
		}

		public bool reset()
		{
			m_count = 0;

			return true;
		}

		public string m_name = null;
		public string m_event = null;
		public int m_left;
		public int m_right;
		public int m_step;
		public int m_count;
		private List<double> m_values;
		private List<double> m_probabilities;
		private List<double> m_cdf;
		private bool m_done;
	}
}
