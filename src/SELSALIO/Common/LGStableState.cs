using SELSALIO.Common.Events;

namespace SELSALIO.Common
{
	/// <summary>
	/// State of the old LGStateMachine. It is over once it has taken m_desiredNumberOfSteps
	/// steps; the machine steps it, runs its action and clears it when it is left.
	/// </summary>
	public class LGStableState : LGObject
	{
		public string m_name;
		public int m_step;
		public int m_desiredNumberOfSteps;
		public LGCallback m_action;
		public LGStateMachine m_owner;

		public LGStableState(string name, LGCallback action, int steps, LGStateMachine owner)
		{
			m_name = name;
			m_action = action;
			m_desiredNumberOfSteps = steps < 1 ? 1 : steps;
			m_owner = owner;
			m_step = 0;
		}

		public bool isOver()
		{
			return m_step >= m_desiredNumberOfSteps;
		}

		// Stops counting at the last step.
		public void doStep()
		{
			if (m_step < m_desiredNumberOfSteps)
				m_step++;
		}

		// The machine's payload goes to the action (an LGCallback with a receiver).
		public bool doAction(object p)
		{
			if (m_action == null)
				return false;

			return m_action.execute(p);
		}

		public void clear()
		{
			m_step = 0;
		}
	}
}
