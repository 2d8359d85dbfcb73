/*
 * A seat at a game table: the occupying user, optional data nodes, and two countdowns, one for the
 * turn and one for the whole game. The current countdowns are stored as longs scaled by 1000 and
 * exposed as whole units through properties. The reduce methods subtract in the scaled unit, so
 * many small deltas accumulate without rounding loss.
 */
using UnityEngine.Networking;

using SELSALIO.Common;

namespace SELSALIO.Models
{
    public class VELDETOPlace : VELDETOObject
	{
		public VELDETOUser m_user;

		public bool m_running;

		public int m_turnTime;
		/// <summary>
		/// Reading divides the scaled value by 1000, and writing multiplies by 1000. For example,
		/// setting 30 stores 30000.
		/// </summary>
		public int m_currentTurnTime { get => (int)_m_currentTurnTime/1000; set => _m_currentTurnTime = (value*1000L); }


		public int m_gameTime;
		public int m_currentGameTime { get => (int)_m_currentGameTime/1000; set => _m_currentGameTime = (value*1000L); }

		public LGData m_userData;
		public LGData m_placeData;

		/// <summary>
		/// The raw scaled countdowns that reduceCurrentTurnTimer and reduceCurrentGameTimer
		/// subtract from.
		/// </summary>
		long _m_currentTurnTime;
		long _m_currentGameTime;

		public VELDETOPlace() : base()
        {
			m_id = 0;

			m_user = null;

			m_running = false;

			m_turnTime = 0;
			m_currentTurnTime = 0;

			m_gameTime = 0;
			m_currentGameTime = 0;

			m_userData = null;
			m_placeData = null;
		}

		public VELDETOPlace(int pid) : base()
		{
			m_id = pid;

			m_user = null;

			m_running = false;

			m_turnTime = 0;
			m_currentTurnTime = 0;

			m_gameTime = 0;
			m_currentGameTime = 0;

			m_userData = null;
			m_placeData = null;
		}

		public VELDETOPlace(int pid, VELDETOUser user) : base()
		{
			m_id = pid;

			m_user = user;

			m_running = false;

			m_turnTime = 0;
			m_currentTurnTime = 0;

			m_gameTime = 0;
			m_currentGameTime = 0;
			
			m_userData = null;
			m_placeData = null;
		}

		/// <summary>
		/// The user reference is shared with p rather than cloned, and both data nodes start null
		/// instead of being taken from p.
		/// </summary>
		public VELDETOPlace(VELDETOPlace p) : base()
		{
			m_id = p.m_id;

			m_user = p.m_user;

			m_running = p.m_running;
			
			m_turnTime = p.m_turnTime;
			m_currentTurnTime = p.m_currentTurnTime;
			
			m_gameTime = p.m_gameTime;
			m_currentGameTime = p.m_currentGameTime;
			
			m_userData = null;
			m_placeData = null;
		}

		/// <summary>
		/// Drops the occupant and data, then resets both totals, both countdowns and m_running
		/// through clearAllTimers.
		/// </summary>
		public void clear()
        {
			m_user = null;

			m_userData = null;
			m_placeData = null;

			clearAllTimers();
		}

		/// <summary>
		/// Sets each total and restarts its countdown at the same value.
		/// </summary>
		public void setUpTurnTimerAndGameTimer(int turnTime, int gameTime)
        {
			m_turnTime = turnTime;
			m_currentTurnTime = turnTime;

			m_gameTime = gameTime;
			m_currentGameTime = gameTime;
        }

		public void setUpCurrentTurnTimerAndGameTimer(int turnTime, int gameTime)
		{
			m_currentTurnTime = turnTime;
			m_currentGameTime = gameTime;
		}

		/// <summary>
		/// delta is in thousandths of a unit. With 30 units stored as 30000, a delta of 1500 leaves
		/// 28500, which reads as 28.
		/// </summary>
		public void reduceCurrentTurnTimer(int delta)
		{
			_m_currentTurnTime -= delta;
			if (m_currentTurnTime < 0)
				m_currentTurnTime = 0;
		}

		public void reduceCurrentGameTimer(int delta)
		{
			_m_currentGameTime -= delta;
			if (m_currentGameTime < 0)
				m_currentGameTime = 0;
		}

		public void clearAllTimers()
        {
			m_running = false;

			m_turnTime = 0;
			m_currentTurnTime = 0;

			m_gameTime = 0;
			m_currentGameTime = 0;
		}

		/// <summary>
		/// Unlike clearAllTimers, this keeps m_turnTime and m_gameTime, so the configured totals
		/// survive.
		/// </summary>
		public void clearCurrentTimers()
        {
			m_running = false;

			m_currentTurnTime = 0;
			m_currentGameTime = 0;
		}
		public bool isMyPlace()
        {
			if (m_user == null)
				return false;
			// Compares by id with the current user, so a different VELDETOUser instance for the
			// same account still counts as mine.
			return m_user.m_id == VELDETOUser.lgMe().m_id;
        }
	}
}
