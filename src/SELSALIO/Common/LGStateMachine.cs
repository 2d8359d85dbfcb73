using System;
using System.Collections.Generic;
using SELSALIO.Common.Events;

namespace SELSALIO.Common
{
    /// <summary>
	/// State machine .
	/// </summary>
    public class LGStateMachine : LGObject
    {
        public LGStateMachine(string name)
        {
            m_name = name;
            m_stableStates = new Dictionary<string, LGStableState>();
            m_unstableStates = new List<LGUnstableState>();
            m_currentUnstableStates = new List<LGUnstableState>();
            m_currentStates = new List<LGStableState>();
        }

        private void print()
        {
            List<string> test = new List<string>();
            foreach (LGStableState state in m_currentStates)
            {
                string name = "";
                if(state.m_desiredNumberOfSteps > 1)
                {
                    name = state.m_name + ":" + state.m_step.ToString() + "/" + state.m_desiredNumberOfSteps.ToString();
                }
                else
                {
                    name = state.m_name;
                }
                test.Add(name);
            }

            string outputStateNames = string.Join(";", test.ToArray());
            logMsg("print "+ m_name+" = " + outputStateNames);
        }

		/// <summary>
		/// Remove all states and join. All state variables inside will be erased, 
		/// such as actions, parameters, etc.
		/// </summary>
		public void clear()
		{
			m_stableStates.Clear();
			m_unstableStates.Clear();
            m_currentUnstableStates.Clear();
			m_currentStates.Clear();
		}

		/// <summary>
		/// Adds the stable state to library.
		/// </summary>
		/// <returns>The stable state to library.</returns>
		/// <param name="name">Name.</param>
		public LGStableState addStableStateToLibrary(string name)
		{
			return addStableStateToLibrary(name, null, 1);
		}

		/// <summary>
		/// Adds the stable state to library.
		/// </summary>
		/// <returns>The stable state to library.</returns>
		/// <param name="name">Name.</param>
		/// <param name="steps">Steps.</param>
		public LGStableState addStableStateToLibrary(string name, int steps)
		{
			return addStableStateToLibrary(name, null, steps);
		}

		/// <summary>
		/// Adds the stable state to library.
		/// </summary>
		/// <returns>The stable state to library. If state has already exist, return the existing one.</returns>
		/// <param name="name">State name.</param>
		/// <param name="action">Callback.</param>
		public LGStableState addStableStateToLibrary(string name, LGCallback action)
		{
			return addStableStateToLibrary(name, action, 1);
		}

		/// <summary>
		/// Adds the stable state to library.
		/// </summary>
		/// <returns>The stable state to library. If state has already exist, return the existing one.</returns>
		/// <param name="name">State name.</param>
		/// <param name="action">Callback.</param>
		/// <param name="steps">Steps to finish a state. After state does these number of steps, it will be considered as over.</param>
		public LGStableState addStableStateToLibrary(string name, LGCallback action, int steps)
		{
			LGStableState state = null;

			if (m_stableStates.TryGetValue(name, out state))
			{
				return state;
			}

			state = new LGStableState(name, action, steps, this);

            m_stableStates[name] = state;

			return state;
		}
		
		/// <summary>
		/// Adds the unstable state to library.
		/// </summary>
		/// <returns>The unstable state to library.</returns>
		/// <param name="states">States.</param>
		/// <param name="passing">Passing.</param>
		public LGUnstableState addUnstableStateToLibrary(List<LGStableState> states, LGStableState passing)
		{
			LGUnstableState us = new LGUnstableState(states, passing, this);

			m_unstableStates.Add(us);

			return us;
		}
		
		/// <summary>
		/// Restarts the machine. All current state will be cleared, 
		/// but parameters will not be erased.
		/// </summary>
		public void restartMachine()
        {
            foreach (LGStableState state in m_stableStates.Values)
            {
                state.clear();
            }

            m_currentUnstableStates.Clear();
            m_currentStates.Clear();
            
		}

		/// <summary>
		/// In runtime, start a state.
		/// </summary>
		/// <param name="name">State name.</param>
		public bool startState(string name)
		{
			LGStableState state = null;

			

			if (!m_stableStates.TryGetValue(name, out state))
			{
				return false;
			}

			initByStateObject(state);

            state.doStep();

			return true;
		}

		/// <summary>
		/// Restart with state as input.
		/// </summary>
		/// <param name="s">The state object.</param>
		private void initByStateObject(LGStableState s)
		{
            // Starting or jumping to a state drops every other active state, so only this one
            // stays current.
            m_currentStates.Clear();

            m_currentStates.Add(s);
            // The copy, not the library list itself, is filtered afterwards, so removals here
            // never shrink m_unstableStates.
            m_currentUnstableStates = new List<LGUnstableState>(m_unstableStates);

            updateUnstableStatesContainStableState(s);
        }

		/// <summary>
		/// Once a state was added or deleted, update unstable states in library. 
		/// Only the ones that contains this state are valid.
		/// </summary>
        private void updateUnstableStatesContainStableState(LGStableState s)
        {
            // Index steps back after RemoveAt so the element shifted into slot i is still checked.
            for (int i = 0; i < m_currentUnstableStates.Count; i++)
            {
                if (!m_currentUnstableStates[i].m_states.Contains(s))
                {
                    m_currentUnstableStates.RemoveAt(i);
                    i--;
                }
            }
        }

		/// <summary>
		/// Once a state was added or deleted, update unstable states in library. 
		/// Only the ones that contains this list of states are valid.
		/// </summary>
		private void updateUnstableStatesContainStableStates(List<LGStableState> states)
        {
            // A join stays valid only if it contains every current state; one missing state drops
            // it.
            for (int i = 0; i < m_currentUnstableStates.Count; i++)
            {
                LGUnstableState us = m_currentUnstableStates[i];
                
                foreach(LGStableState s in states)
                {
                    // not a valid branch anymore
                    // remove it
                    if (!us.m_states.Contains(s))
                    {
                        m_currentUnstableStates.RemoveAt(i);
                        i--;
                        break;
                    }
                }
            }
        }

		/// <summary>
		/// If a state is not over, return it.
		/// If it is over, skip it and go to the passing one.
		/// Keep skip until found the first state that is not over or found the passing one, then return it.
		/// If it is the last state, return the passing state.
		/// </summary>
        private LGStableState updateMetaStable(LGStableState s)
        {
			// not stable, cannot update
            if (m_currentUnstableStates.Count > 1)
            {
                return s;
            }

			// just in case
            LGUnstableState us = m_currentUnstableStates[0];
            // Equal counts plus the containment test below mean the current states are exactly the
            // join's states, assuming no duplicates in m_states.
            if(m_currentStates.Count != us.m_states.Count)
            {
                return s;
            }

            foreach(LGStableState states in m_currentStates)
            {
				// not current used library
                if(!us.m_states.Contains(states))
                {
                    return s;
                }
            }

            // The first unfinished state in current order is returned, so the join waits until all
            // are over.
            for (int i = 0; i < m_currentStates.Count; i++)
            {
                LGStableState state = m_currentStates[i];

                if(!state.isOver())
                {
                    return state;
                }
            }

            // Every state in the join is over: their steps are reset before moving to the passing
            // state.
            foreach (LGStableState state in m_currentStates)
            {
                state.clear();
            }

            initByStateObject(us.m_passing);

            // The passing state gets its first step right away, as startState does.
            us.m_passing.doStep();
            
            return us.m_passing;
        }

        private LGStableState doGoToState(string name, object p)
        {
            
            // Jumping needs a running machine; with no current states nothing happens and null is
            // returned.
            if (m_currentStates.Count == 0)
            {
                return null;
            }

            LGStableState state = null;

            if (!m_stableStates.TryGetValue(name, out state))
            {
                return null;
            }

            // Only the states being left are reset; the target keeps its step count unless it was
            // among them.
            foreach(LGStableState s in m_currentStates)
            {
                s.clear();
            }
            
            initByStateObject(state);

            // The target takes its first step before any action runs.
            state.doStep();

            return state;
        }

		/// <summary>
		/// Keep current status and clear previous, start this only state.
		/// If the state does not exist, return false. If it exists, do it and return true.
		/// </summary>
		/// <returns><c>true</c>, if to state was goed, <c>false</c> otherwise.</returns>
		/// <param name="name">Name.</param>
		/// <param name="p">P.</param>
		public bool goToState(string name, object p)
        {
            LGStableState state = doGoToState(name, p);

            if(state == null)
            {
                return false;
            }

            state.doAction(p);
            return true;
            
        }

        /// <summary>
        /// Same move as goToState, but the state's action is not called.
        /// </summary>
        public bool goToStateWithoutAction(string name, object p)
        {
            LGStableState state = doGoToState(name, p);

            if (state == null)
            {
                return false;
            }

            return true;   
        }

        public bool goToState(string name)
		{
			return goToState(name, null);
        }
        public bool goToStateWithoutAction(string name)
        {
            return goToStateWithoutAction(name, null);
        }
        private LGStableState doAddState(string name, object p)
        {
            //check if current status is empty, if yes then just end
            if (m_currentStates.Count == 0)
            {
                return null;
            }

            LGStableState state = null;

            //check if the state exist
            if (!m_stableStates.TryGetValue(name, out state))
            {
                return null;
            }

            //check if this state is over
            if (state.isOver())
            {
                return null;
            }

            //check if current states belong to any unstable state
            bool bHasUnstatble = false;
            // Remembers whether joins were in play before the add, so the check below can tell a
            // join that just became impossible from a machine that never had one.
            if (m_currentUnstableStates.Count > 0)
            {
                bHasUnstatble = true;
            }

            // The state stays in m_currentStates even when null is returned below.
            m_currentStates.Add(state);
            updateUnstableStatesContainStableState(state);

            // Adding this state left no join containing all current states, so it takes no step
            // and fires no action.
            if (bHasUnstatble && m_currentUnstableStates.Count == 0)
            {
                return null;
            }

            state.doStep();

            if (bHasUnstatble)
            {
                // May return the join's passing state instead, whose action addState then fires.
                state = updateMetaStable(state);
            }


            return state;
        }
        /// <summary>
        /// Returns false when the state is unknown, over, the machine is idle, or no join fits any
        /// more.
        /// </summary>
        public bool addState(string name, object p)
        {
            LGStableState state = doAddState(name, p);

            if (state == null)
            {
                return false;
            }

            state.doAction(p);

            return true;
        }
        public bool addStateWithoutAction(string name, object p)
        {
            if (doAddState(name, p) == null)
            {
                return false;
            }


            return true;
        }
        public bool addState(string name)
        {
            return addState(name, null);
        }
        public bool addStateWithoutAction(string name)
        {
            return addStateWithoutAction(name, null);
        }


        public bool delState(string name, object p)
		{
            //check if current status is empty, if yes then just end
            if (m_currentStates.Count == 0)
            {
                return false;
            }
            LGStableState state = null;

            //check if the state exist
            if (!m_stableStates.TryGetValue(name, out state))
            {
                return false;
            }

            //check if this state is over
            if (!state.isOver())
            {
                return false;
            }


            //found the state, then delete the state
			if(!m_currentStates.Contains(state))
			{
				return false;
            }
            // The step count is reset before removal so the state can be added and run again.
            state.clear();
			m_currentStates.Remove(state);

			
			// Joins are rebuilt from the full library and filtered against every remaining state.
			m_currentUnstableStates = new List<LGUnstableState>(m_unstableStates);
			updateUnstableStatesContainStableStates(m_currentStates);
           

            return true;
		}


		/// <summary>
		/// Remove only one state. State mush be current state, not a passing state. That is, state is over.
		/// It is normal case to be used when removing a state.
		/// </summary>
		/// <returns><c>true</c>, if state was deleted, <c>false</c> otherwise.</returns>
		/// <param name="name">Name.</param>
		public bool delState(string name)
		{
			return delState(name, null);
		}

		/// <summary>
		/// Does the step for state.
		/// This is very useful for constructing mutiple actions to a single state.
		/// For exampel, opening or closing a door need these steps:
		/// 1) play animation with checking animation time; 
		/// 2) close with IK rotation with checking rotation time;
		/// 3) set the rotation Y = 0
		/// </summary>
		/// <returns><c>true</c>, if step for state was done, <c>false</c> otherwise.</returns>
		/// <param name="name">Name.</param>
		public bool doStepForState(string name, object p)
		{
            
            //check if current status is empty, if yes then just end
            if (m_currentStates.Count == 0)
            {
                return false;
            }

            LGStableState state = null;

            //check if the state exist
            if (!m_stableStates.TryGetValue(name, out state))
            {
                return false;
            }

            //check if this state is not over
            if (state.isOver())
            {
                return false;
            }

            state.doStep();
           
            // A state that still has steps left returns true without firing an action.
            if (!state.isOver())
            {
                return true;
            }

            // Without candidate joins a finished state just stays current and no action fires.
            if (m_currentUnstableStates.Count > 0)
            {
                LGStableState next = updateMetaStable(state);
                // Only a completed join returns another state, the passing one, and fires its action.
                if (next != state) next.doAction(p);
            }
            
            
            return true;
		}

        public bool doStepForState(string name)
        {
            return doStepForState(name, null);
        }

		/// <summary>
		/// Check if the state exist and its current is valid.
		/// Only if the state is the first of the current states, return true.
		/// </summary>
		/// <returns><c>true</c>, if state was checked, <c>false</c> otherwise.</returns>
		/// <param name="name">State name.</param>
		public bool checkState(string name)
		{
			// no current states
			if (m_currentStates.Count == 0)
			{
				return false;
			}

			// not in state library
			LGStableState state = null;

			if (!m_stableStates.TryGetValue(name, out state))
			{
				return false;
			}

			// not current state
			if (m_currentStates[0] != state)
			{
				return false;
			}

			return true;
		}

        /// <summary>
        /// Find the state, if it is a current state(active or passing),return true. 
        /// If it is not existing, return false
        /// </summary>
        /// <returns><c>true</c>, if state was found, <c>false</c> otherwise.</returns>
        /// <param name="name">Name.</param>
        public bool findState(string name)
        {
            // no current states
            if (m_currentStates.Count == 0)
            {
                return false;
            }

            // not in state library
            LGStableState state = null;

            if (!m_stableStates.TryGetValue(name, out state))
            {
                return false;
            }

            // not current state
            if (!m_currentStates.Contains(state))
            {
                return false;
            }

            return true;
        }

        private string m_name = null;
		
		private Dictionary<string, LGStableState>	m_stableStates = null; //States library

		private List<LGUnstableState>	m_unstableStates = null;	//All Unstable state library
		private List<LGUnstableState>	m_currentUnstableStates = null;	//Unstable state(s) for current active state(s) to be used
		
		private List<LGStableState>	m_currentStates = null;	//Active Stable State(s)
    }
}
