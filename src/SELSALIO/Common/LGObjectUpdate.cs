using SELSALIO.Common.Events;

namespace SELSALIO.Common
{
	/// <summary>
	/// LGObject that can be started, paused and stopped. update() is called by its owner (the
	/// application from EVRONIARoot.Update, the application for its modules, LGThread for itself)
	/// and passes on to onUpdate(now) while running, not before start plus delay and at most once
	/// per period. All times are LGCommon.now() milliseconds.
	/// </summary>
	public class LGObjectUpdate : LGObject
	{
		protected object m_lock;

		protected long m_timeStart;			// 0 until started
		protected long m_timeStop;			// set by stop(); running while m_timeStart > 0 and m_timeStop < 1
		protected long m_timePause;			// set while paused
		protected long m_timePeriod;
		protected long m_timeDelay;
		protected long m_timeLast;			// time of the last onUpdate
		protected long m_timeLastPeriod;	// gap between the last two onUpdate calls

		public LGObjectUpdate()
		{
			m_lock = new object();
		}

		public bool start(long period)
		{
			return start(period, 0);
		}

		// Fails while already running or before create.
		public bool start(long period, long delay)
		{
			if (!isCreate() || isRun())
				return false;

			m_timePeriod = period < 0 ? 0 : period;
			m_timeDelay = delay < 0 ? 0 : delay;
			m_timeStop = 0;
			m_timePause = 0;
			m_timeLast = 0;
			m_timeLastPeriod = 0;
			m_timeStart = LGCommon.now();

			if (!onStart())
			{
				m_timeStart = 0;
				return false;
			}

			return true;
		}

		public void stop()
		{
			if (!isRun())
				return;

			onStop();

			m_timePause = 0;
			m_timeStop = LGCommon.now();
		}

		public void pause()
		{
			if (!isRun() || isPause())
				return;

			m_timePause = LGCommon.now();
			onPause();
		}

		public void resume()
		{
			if (!isRun() || !isPause())
				return;

			m_timePause = 0;
			onResume();
		}

		public bool isRun()
		{
			return m_timeStart > 0 && m_timeStop < 1;
		}

		public bool isPause()
		{
			return m_timePause > 0;
		}

		public virtual void update()
		{
			if (!isRun() || isPause())
				return;

			long now = LGCommon.now();
			if (now < m_timeStart + m_timeDelay)
				return;

			if (m_timeLast > 0 && now - m_timeLast < m_timePeriod)
				return;

			m_timeLastPeriod = m_timeLast > 0 ? now - m_timeLast : 0;
			m_timeLast = now;

			onUpdate(now);
		}

		protected virtual bool onStart()
		{
			return true;
		}

		protected virtual void onStop()
		{
		}

		protected virtual void onPause()
		{
		}

		protected virtual void onResume()
		{
		}

		protected virtual void onUpdate(long now)
		{
		}

		// Root object without an application: makes and runs its own event manager.
		// LGEventManager hides both, being the manager itself.
		public void rootCreate()
		{
			if (LGEventManager.manager() != null)
				return;

			LGEventManager manager = new LGEventManager();
			if (manager.create())
				manager.start(0);
		}

		public void rootUpdate()
		{
			if (LGEventManager.manager() != null)
				LGEventManager.manager().update();

			update();
		}
	}
}
