using System.Collections.Generic;

namespace SELSALIO.Common
{
	/// <summary>
	/// Join of the old LGStateMachine: once all of m_states are current and over, the machine
	/// clears them and moves on to m_passing.
	/// </summary>
	public class LGUnstableState : LGObject
	{
		public List<LGStableState> m_states;
		public LGStableState m_passing;
		public LGStateMachine m_owner;

		public LGUnstableState(List<LGStableState> states, LGStableState passing, LGStateMachine owner)
		{
			m_states = states != null ? states : new List<LGStableState>();
			m_passing = passing;
			m_owner = owner;
		}
	}
}
