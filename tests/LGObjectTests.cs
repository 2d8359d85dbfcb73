using System.Collections.Generic;
using System.Threading;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using Xunit;

// LGEventManager is a singleton: tests that build one share this collection so they never run at once.
[Collection("LGEventManager")]
public class LGObjectTests
{
	class Receiver : LGObject
	{
		public List<long> m_times = new List<long>();
		public object m_data;

		// a scheduled event carries its schedule, whose m_last is the manager's onUpdate time
		public void onEvent(LGEvent e)
		{
			LGEventSchedule schedule = e.m_info as LGEventSchedule;
			m_times.Add(schedule != null ? schedule.m_last : LGCommon.now());
			m_data = e.m_data;
		}
	}

	[Fact]
	public void EventReachesSignedReceiverUntilUnsigned()
	{
		LGEventManager manager = new LGEventManager();
		Assert.True(manager.create());
		try
		{
			LGObject sender = new LGObject();
			Receiver receiver = new Receiver();

			Assert.True(receiver.eventSign("/event/test/ping", receiver.onEvent));
			sender.eventSend("/event/test/ping", "hello");
			Assert.Single(receiver.m_times);
			Assert.Equal("hello", receiver.m_data);

			Assert.True(receiver.eventUnsign("/event/test/ping", receiver.onEvent));
			sender.eventSend("/event/test/ping", "again");
			Assert.Single(receiver.m_times);
		}
		finally
		{
			manager.destroy();
		}
	}

	// The manager is an LGObjectUpdate: like the application, start it with a period and tick
	// update() every frame; a schedule with period 0 fires on each of its onUpdate calls.
	[Fact]
	public void StartedUpdateRunsAtItsPeriodUntilStopped()
	{
		LGEventManager manager = new LGEventManager();
		Assert.True(manager.create());
		try
		{
			Receiver receiver = new Receiver();
			receiver.eventSign("/event/test/tick", receiver.onEvent);
			receiver.eventSchedule("/event/test/tick", 0, 0, 0);

			Assert.True(manager.start(50));
			long end = LGCommon.now() + 220;
			while (LGCommon.now() < end)
			{
				manager.update();
				Thread.Sleep(1);
			}

			Assert.InRange(receiver.m_times.Count, 2, 5);
			for (int i = 1; i < receiver.m_times.Count; i++)
				Assert.True(receiver.m_times[i] - receiver.m_times[i - 1] >= 50);

			manager.stop();
			Assert.False(manager.isRun());
			int count = receiver.m_times.Count;
			for (int i = 0; i < 100; i++)
			{
				manager.update();
				Thread.Sleep(1);
			}
			Assert.Equal(count, receiver.m_times.Count);
		}
		finally
		{
			manager.destroy();
		}
	}
}
