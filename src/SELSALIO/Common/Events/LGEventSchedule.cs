using NBDebug = UnityEngine.Debug;

namespace SELSALIO.Common.Events
{
	// Classe que trata a execução diferida de eventos
	public class LGEventSchedule: LGObject
	{
		// Evento que sera executado
		public LGEvent m_event;	

		// Numero de repetições do evento
		public long m_countAll;
		public long m_count;
		public long m_period;
		
		// inicialização do evendo
		public long m_first;
		public long m_last;
		
		// Construindo do evento
		public long m_build;
		public long m_delay;
	
		// Constroi o evento
		public static LGEventSchedule lgEventSchedule(LGEvent evnt, long count, long period, long delay)
		{
			return new LGEventSchedule(evnt, count, period, delay);
		}

		// Trata execução diferida de eventos
		protected LGEventSchedule(LGEvent evnt,long count,long period, long delay)
		{
			// Sets m_info to this schedule only when the event has no m_info yet, so an existing
			// value is never overwritten.
			m_event = evnt;
			if(m_event != null && m_event.m_info == null)
				m_event.m_info = this;
			m_countAll = count;
			m_count = 0;
			m_period = period;
			m_first = 0;
			m_last = 0;
			// m_build and m_delay set the wait before the first run; after that, m_last and
			// m_period set the wait between runs.
			m_build = LGCommon.now();
			m_delay = delay;
		}
	}
}
