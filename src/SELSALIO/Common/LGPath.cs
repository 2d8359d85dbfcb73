/*
 * Describes a path through states between a begin event and an end event: a from-to state map,
 * groups of named conditions and named actions. Each add method refuses duplicates by returning
 * false. Conditions and actions are looked up by name, and transitions by state object.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SELSALIO.Common
{
	public class LGPath	: LGObject
	{
		public LGPath(string name, string eventBegin, string eventEnd, long timeout)
		{
			m_name = name;
			m_statesLibrary = new Dictionary<LGState, LGState>();
			m_eventBegin = eventBegin;
			m_eventEnd = eventEnd;
			m_conditionsLibrary = new List<List<LGCondition>>();
			m_timeOut = timeout;
			m_timeOutSource = LGPathTimeoutSource.LGPathTimeoutSourceDefault;
			m_actions = new List<LGAction>();
			m_context = null;
		}

		public bool	stateAdd(LGState stateFrom, LGState stateTo)
		{
			LGState so = null;

			// Each from-state keeps one target, so a second add for the same state fails and
			// leaves the first target.
			if (m_statesLibrary.TryGetValue(stateFrom, out so))
			{
				return false;
			}

			m_statesLibrary[stateFrom] = stateTo;

			return true;
		}

		public bool	conditionsAdd(List<LGCondition> conditions)
		{
			// The whole group is rejected if any of its names already appears in a stored group,
			// and nothing is added in that case.
			foreach (LGCondition c in conditions)
			{
				if (conditionExist(c.m_name))
				{
					return false;
				}
			}

			m_conditionsLibrary.Add(conditions);

			return true;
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

		public LGState stateTo(LGState stateFrom)
		{
			LGState so = null;

			if (!m_statesLibrary.TryGetValue(stateFrom, out so))
			{
				return null;
			}

			return so;
		}

		public IEnumerable<LGState>	statesFrom(LGState stateTo)
		{
			// This is a reverse lookup that scans every pair; the query runs when enumerated, so
			// it also sees states added after this call.
			return m_statesLibrary.Where(p => p.Value.Equals(stateTo)).Select(p => p.Key);
		}

		public bool	stateExist(string state)
		{
			// Only from-states (keys) are searched, so a state that appears only as a target is
			// not found.
			foreach (KeyValuePair<LGState, LGState> s in m_statesLibrary)
			{
				if (s.Key.m_name.Equals(state))
				{
					return true;
				}
			}

			return false;
		}

		public bool conditionExist(string condition)
		{
			foreach (List<LGCondition> rule in m_conditionsLibrary)
			{
				foreach (LGCondition c in rule)
				{
					if (c.m_name.Equals(condition))
					{
						return true;
					}
				}
			}

			return false;
		}

		public string[] conditions()
		{
			int number = 0;

			// Uses two passes: the first counts all conditions to size the array, the second
			// copies the names in group order.
			foreach (List<LGCondition> rule in m_conditionsLibrary)
			{
				foreach (LGCondition cond in rule)
				{
					number++;
				}
			}

			string[]	names = new string[number];

			number = 0;
			foreach (List<LGCondition> rule in m_conditionsLibrary)
			{
				foreach (LGCondition cond in rule)
				{
					names[number] = cond.m_name;
					number++;
				}
			}

			return names;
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

		public string 								m_name = null;
		public Dictionary<LGState, LGState>			m_statesLibrary = null; // state_from(key) -> state_to(value)
		public string 								m_eventBegin = null;
		public string 								m_eventEnd = null;
		public List<List<LGCondition>>				m_conditionsLibrary = null;
		public long									m_timeOut;
		public LGPathTimeoutSource					m_timeOutSource;
		public List<LGAction>						m_actions = null;
		public System.Object						m_context = null;
	}
}
