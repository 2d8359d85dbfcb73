/*
 * Stores a named activity node and its actions; actionAdd rejects a second action with the same
 * name, and action returns the first name match or null.
 */
using System;
using System.Collections.Generic;

namespace SELSALIO.Common
{
	// state = activity node
	public class LGState	: LGObject
	{
		public LGState(string name)
		{
			m_name = name;
			m_actions = new List<LGAction>();
			m_context = null;
		}

		public bool actionAdd(LGAction action)
		{
			foreach (LGAction a in m_actions)
			{
				if (a.m_name.Equals(action.m_name))
				{
					return false;
				}
			}

			m_actions.Add(action);
			return true;
		}

		public LGAction action(string action)
		{
			foreach (LGAction a in m_actions)
			{
				if (a.m_name.Equals(action))
				{
					return a;
				}
			}

			return null;
		}

		public string 		m_name = null;
		public List<LGAction> m_actions = null;
		public System.Object	m_context = null;
	}
}
