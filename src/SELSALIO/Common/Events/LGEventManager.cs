using System.Collections;
using System;
using System.Collections.Generic;
using NBDebug = UnityEngine.Debug;

namespace SELSALIO.Common.Events
{
	// Serve para emitir Eventos entre objetos desenvolvidos no SELSALIO
	public class LGEventManager : LGObjectUpdate
	{
		/// <summary>
		/// Only one instance may exist; the constructor throws if another is built while this is
		/// set, and onDestroy clears it so a new manager can be created.
		/// </summary>
		protected static LGEventManager m_manager;

		
		protected static long m_eventCount;
		protected static long m_sheduleCount;

		// Eventos assinados e fila de eventos deferidos
		private Hashtable m_event;
		private ArrayList m_eventOrder;

		// Eventos agendados
		private Hashtable m_schedule;
		private ArrayList m_scheduleOrder;

		public static LGEventManager manager()
		{
			return LGEventManager.m_manager;
		}

		/// <summary>
		/// Creates the collections before registering as the singleton, so the instance is ready
		/// for use when it becomes visible through manager().
		/// </summary>
		public LGEventManager()
		{
			m_lock = new object();
			m_event =  new Hashtable();
			m_eventOrder = new ArrayList();
			m_schedule = new Hashtable();
			m_scheduleOrder = new ArrayList();

			if(LGEventManager.m_manager == null)
			{
				LGEventManager.m_manager = this;
			}
			else
				throw new Exception();
		}

		protected override bool onCreate()
		{
			if(!base.onCreate())
				return false;

			lock(m_lock)
			{
			}

			return true;
		}
	
		protected override void onDestroy()
		{
			lock(m_lock)
			{
				if(m_scheduleOrder != null)
					m_scheduleOrder.Clear();
				if(m_schedule != null)
					m_schedule.Clear();
				if(m_eventOrder != null)
					m_eventOrder.Clear();
				if(m_event != null)
					m_event.Clear();
			}

			m_manager = null;
			base.onDestroy();
		}

		protected override void onUpdate(long now)
		{
			if(m_eventOrder.Count > 0)
			{
				// The pending list is swapped out under the lock and processed outside it, so
				// deferred items can queue new deferred work without deadlock. That new work runs
				// on the next update, not this one.
				ArrayList  lt_delayEvent = null;

				lock(m_lock)
				{
					// Copia os elementos da lista para outra lista para inserir se alguma coleção de evento deferido
					lt_delayEvent = new ArrayList(m_eventOrder);

					// Limpa os eventos que foram colocados em listas de processamento
					m_eventOrder.Clear();
				}

				foreach (var item in lt_delayEvent)
				{
					if(item is LGEvent)
					{
						

						// m_delay is cleared before resending so eventSend dispatches immediately
						// rather than queuing the event again forever.
						LGEvent evnt = item as LGEvent;

						// Desabilita o disparo de eventos defderios para esse evento
						evnt.m_delay = false;

						// Envia o evento para execução
						eventSend(evnt);
					}
					else
					if(item is LGCallback)
					{

						(item as LGCallback).call();
					}
				}
			}

			if(m_scheduleOrder.Count > 0)
			{
				lock(m_lock)
				{
					// Iterates over a copy because a finished schedule is removed from
					// m_scheduleOrder inside the loop, which would break enumeration of the live
					// list.
					ArrayList lt_schedule = new ArrayList(m_scheduleOrder);
					foreach (var item in lt_schedule)
					{
						LGEventSchedule schedule = (LGEventSchedule)item;

						// Valida a execução do evento
						if(schedule.m_last > 0)
						{
							// Verifica o tempo de espera
							if(schedule.m_last + schedule.m_period > now)
								continue;
						}
						else
						if(schedule.m_build + schedule.m_delay > now)
							continue;

						// Verifica se o evento esta livre
						if(m_schedule[schedule.m_event.m_name] == null)
							continue;

						// Verifica se é para repetir o evento
						if(schedule.m_countAll >= 1 && (schedule.m_count >= schedule.m_countAll || schedule.m_countAll < 0))
							continue;

						// Marca o evento como inicialiado
						schedule.m_first = schedule.m_count > 0 ? schedule.m_first : now;
						// m_last drives the period check on the next update; until it is set, the
						// first run waits for m_build + m_delay instead. With m_build 1000,
						// m_delay 500 and m_period 200, runs happen at 1500, 1700, 1900 and so on.
						schedule.m_last = now;
						schedule.m_count++;

						// Libera o evento para chamar o proximo
						if(schedule.m_count >= schedule.m_countAll && schedule.m_countAll > 0)
						{
							// Removing a schedule whose m_count has reached a positive m_countAll
							// frees its name, so eventSchedule can later add a new one under it. A
							// zero or negative m_countAll never reaches this branch.
							m_schedule.Remove(schedule.m_event.m_name);
							m_scheduleOrder.Remove(schedule);
						}

						// Envia o evento
						eventSend(schedule.m_event);
					}
				}
			}
		}

		// Verifica se o evento esta agandado
		public bool eventScheduled(string name)
		{
			// Deina o evento que recebera o agendameneto
			if(name == null)
				return false;

			// Returns true only while the name is still in m_schedule, which stops after a
			// finished schedule is removed.
			LGEventSchedule schedue = null;

			lock(m_lock)
			{
				schedue = m_schedule[name] as LGEventSchedule;
			}

			return schedue != null;
		}

		// Agenda um evento para ser disparado 
		public LGEventSchedule eventSchedule(object sender, long count, long period, long delay)
		{
			return eventSchedule(sender, null, count, period, delay, null);
		}

		// Agenda um evento para ser disparado 
		public LGEventSchedule eventSchedule(object sender, string name, long count, long period, long delay)
		{
			return eventSchedule(sender, name, count, period, delay, null);
		}

		// Agenda um evento para ser disparado 
		public LGEventSchedule eventSchedule(object sender, string name, long count, long period, long delay, object data)
		{
			LGEventSchedule schedule = null;

			lock(m_lock)
			{
				// Valida o sender
				if(sender == null)
					sender = this;

				// Gera um nome padrão para o evento se não recevebr um
				if(name == null)
					name = "shedule" + (++m_sheduleCount);

				
				// Procura um schedule com esse nome
				schedule =(LGEventSchedule) m_schedule[name];
				// An existing name is reused only by the same sender; any other sender gets null
				// and the schedule is left untouched. On reuse, the counters and build time are
				// reset, so the delay counts from now.
				if(schedule != null)
				{
					// Verifica se o agendamento pertence ao sender
					if(schedule.m_event.m_sender != sender)
						return null;

					// Reinicia a execução do evento
					schedule.m_countAll = count;
					schedule.m_count = 0;
					schedule.m_last = 0;
					schedule.m_period = period;
					schedule.m_build = LGCommon.now();
					schedule.m_delay = delay;
					schedule.m_event.m_data = data;
					schedule.m_event.m_info = schedule;
				}
				else
				{
					// Constroi o evento de agendamento
					schedule = LGEventSchedule.lgEventSchedule(LGEvent.lgEvent(name, 0, sender, data), count, period, delay);

					// Agenda o evento
					m_schedule.Add(schedule.m_event.m_name, schedule);
					m_scheduleOrder.Add(schedule);
				}
			}

			return schedule;
		}
		
		// Limpa o agendamento do  evento
		public bool eventUnschedule(object sender, string name)
		{
			// Valida o parametro
			if(name == null)
				return false;


			// Valida o sender
			if(sender == null)
				sender = this;

			lock(m_lock)
			{
				// Returns true even when no schedule has this name; false only when it belongs to
				// a different sender.
				LGEventSchedule schedule =(LGEventSchedule) m_schedule[name];
				if(schedule != null)
				{
					// Verifica se o agendamento pertence ao sender
					if(schedule.m_event.m_sender != sender)
						return false;

					// Limpa o agendado
					m_schedule.Remove(name);
					m_scheduleOrder.Remove(schedule);
				}
			}

			return true;
		}
		
		// Limpa o agendamento de eventos de um sender
		public long eventUnscheduleAll(object sender)
		{
			long unscheduled = 0;

			lock(m_lock)
			{
				LGEventSchedule schedule = null;
				// Keys are copied because entries are removed while iterating.
				foreach (string key in new ArrayList(m_schedule.Keys))
				{
					schedule = (LGEventSchedule) m_schedule[key];
					if(schedule.m_event.m_sender != sender)
						continue;

					m_schedule.Remove(schedule.m_event.m_name);
					m_scheduleOrder.Remove(schedule);
					unscheduled++;
				}
			}

			return unscheduled;
		}

		public LGEventSchedule schedule(string name)
		{
			LGEventSchedule schedule = null;

			lock(m_lock)
			{
				schedule = (LGEventSchedule)m_schedule[name];
			}

			return schedule;
		}
		
		// Conta o número de eventos que foram enviados para esse schedule
		public long eventScheduleCount(string name)
		{
			LGEventSchedule schedule = this.schedule(name);
			if(schedule == null)
				return 0;

			// Counts the subscribers of the schedule's event name, not how many times it has
			// fired; that count is m_count.
			return eventSignCount(schedule.m_event.m_name);
		}

		// Verifica se um evento esta assinado 
		public bool eventIsSign(Object receiver, string name, Action<LGEvent> action)
		{
			// Valida o parametro
			if(name == null)
				return false;

            lock (m_lock)
            {
                ArrayList lt_sign = (ArrayList)m_event[name];
                if (lt_sign == null)
                    return false;

                // Verifica se esta assinado
                for (int i = 0; i < lt_sign.Count; i++)
                {
                    LGCallback s = (LGCallback)lt_sign[i];
                    if (s.m_receiver == receiver && s.m_action == action)
                        return true;
                }
            }

			return false;
		}
		
		// Verifica se um evento esta assinado 
		public bool eventIsSign(Object receiver, string name)
		{
			// Valida o parametro
			if(name == null)
				return false;

            lock (m_lock)
            {
                ArrayList lt_sign = (ArrayList)m_event[name];
                if (lt_sign == null)
                    return false;

                // Verifica se esta assinado
                for (int i = 0; i < lt_sign.Count; i++)
                {
                    LGCallback s = (LGCallback)lt_sign[i];
                    if (s.m_receiver == receiver)
                        return true;
                }
            }

			return false;
		}

		// Assina ou desassina um callback de evento
		public bool eventSign(string name, bool s, LGCallback cb)
		{
			// Valida o parametro
			if(name == null)
				return false;
				
			// With s false and no matching callback, nothing changes and the result is still true.
			// The list created for the name is left in m_event even when it ends up empty.
			lock (m_lock) {
			    // Verifica se o evento esta em assinatura
			    ArrayList lt_sign =(ArrayList) m_event[name];
			
			    // Trata um evento não assinado
			    if(lt_sign == null)
			    {
				    // Valida a forma de assinatura
				    if(!s)
					    return false;

				    lt_sign = new ArrayList();
				    m_event.Add(name, lt_sign);
			    }

			    // Verifica se esta assinado
			    for(int i =0; i < lt_sign.Count; i++)
			    {
				    LGCallback lt_cb =(LGCallback) lt_sign[i];

				    // A subscription is identified by the receiver and action pair; adding the
				    // same pair twice only confirms it.
				    if(lt_cb.m_receiver == cb.m_receiver && lt_cb.m_action == cb.m_action)
				    {
					    // Confirma a operação de assinatura
					    if(s)
						    return true;

					    // Remove a assina para o evento
					    lt_sign.RemoveAt(i);
					    return true;
				    }
			    }

			    // Assina o evento
			    if(s)
				    lt_sign.Add(cb);
			}
			return true;
		}
	
		// Assina um callback de evento
		public bool eventSign(Object receiver, string name, Action<LGEvent> action)
		{
			// Valida o parametro
			if(name == null)
				return false;

			lock(m_lock)
			{
				// Verifica se o evento esta em assinatura
				ArrayList lt_sign =(ArrayList) m_event[name];
				
				// Trata um evento não assinado
				if(lt_sign == null)
				{
					lt_sign = new ArrayList();
					m_event.Add(name, lt_sign);
				}

				// Verifica se esta assinado
				for(int i =0; i < lt_sign.Count; i++)
				{
					LGCallback s =(LGCallback) lt_sign[i];
					if(s.m_receiver == receiver && s.m_action == action)
						return true;
				}

				// Assina o evento
				lt_sign.Add(LGCallback.lgCallback(receiver, action));
			}
			return true;
		}

		// Desassina um callback de evento
		public bool eventUnsign(Object receiver, string name, Action<LGEvent> action)
		{
			// Valida o parametro
			if(name == null)
				return false;

			lock(m_lock)
			{
				// Verifica se o evento esta em assinatura
				ArrayList lt_sign =(ArrayList) m_event[name];
				
				// Trata um evento não assinado
				if(lt_sign == null)
				{
					return false;
				}

				// Verifica se esta assinado
				for(int i =0; i < lt_sign.Count; i++)
				{
					LGCallback s =(LGCallback) lt_sign[i];
					if(s.m_receiver == receiver && s.m_action == action)
					{
						// The name is dropped once its last callback goes, so eventSignCount and
						// eventIsSign see it as unsigned.
						lt_sign.RemoveAt(i);

						// Verifica se o evento ainda tem assinaturas
						if(lt_sign.Count < 1)
							m_event.Remove(name);

						return true;
					}
				}
			}

			return false;
		}

		// Remove todos os bindings de eventos de um objeto
		public long eventUnsignAll(Object receiver)
		{
			long unsigned = 0;
			
			lock(m_lock)
			{
				// Verifica todos os eventos
				ArrayList lt_event = new ArrayList(m_event.Keys);
				for(int j = 0; j  < lt_event.Count; j ++)
				{
					string name =(string) lt_event[j];
					ArrayList lt_sign =(ArrayList) m_event[name];
					for ( int i=0; i < lt_sign.Count; i++)
					{
						if(((LGCallback)lt_sign[i]).m_receiver == receiver)
						{
							lt_sign.RemoveAt(i);
							unsigned++;

							// Steps back after RemoveAt so the element shifted into slot i is not
							// skipped.
							i--;
						}
					}

					// Verifica se o evento ainda tem assinaturas
					if(lt_sign.Count < 1)
						m_event.Remove(name);
				}
			}
				
			return unsigned;
		}

		// Remove todos os bindings de um evento
		public void eventUnsignName(string name)
		{
			// Verifica o parametro
			if(name == null)
				return;

			lock(m_lock)
			{
				// Remove todos os bindings de um evento
				m_event.Remove(name);
			}
		}
	
		// Verifica assinaturas de eventos
		public long eventSignCount(string name)
		{
			int count = 0;
			
			lock(m_lock)
			{
				ArrayList lt_sign =(ArrayList) m_event[name];
				if(lt_sign == null)
					return 0;

				count = lt_sign.Count;
			}
			
			return count;
		}

		// Envia um evento 
		public LGEvent eventSend(LGEvent e)
		{
			// Verifica a execução diferida do evento
			if(e.m_delay)
			{
				// The flag is cleared on queueing, and onUpdate clears it again, so a queued event
				// is delivered once, not looped.
				e.m_delay = false;
				lock(m_lock)
				{
					m_eventOrder.Add(e);
				}
				return e;
			}

			// Gera uma cópia da lista de callbacks do evento, pois podem ser inseridos novos callbacks dentro dos callbacks
			ArrayList lt_sign = null;
			ArrayList lt_copy = null;

			lock(m_lock)
			{
				lt_sign = (ArrayList)m_event[e.m_name];
				if(lt_sign == null)
					return null;

				// Callbacks run outside the lock on a copy, so a callback may sign or unsign
				// listeners for this same event; changes apply to the next send. The result is
				// null when nobody listens.
				lt_copy = new ArrayList(lt_sign);
			}

			// Executa todos os callback de evento
			for(int i=0; i< lt_copy.Count; i++)
			{
				((LGCallback)lt_copy[i]).execute(e.m_name, e, false);
			}
			return e;
		}
	
		// Envia um evento simples sem tempo de espera
		public LGEvent eventSend(Object sender, string name, object data)
		{
			// Valida o parametro
			if(name == null)
				return null;

			// Constroi o evento
			LGEvent e = LGEvent.lgEvent(name, 0, sender, data);

			return eventSend(e);
		}

		// Envia um evento simples sem tempo de espera
		public LGEvent eventSend(Object sender, string name, object data, long error)
		{
			// Valida o parametro
			if(name == null)
				return null;

			// Constroi o evento
			LGEvent e = LGEvent.lgEvent(name, error, sender, data);

			return eventSend(e);
		}
	
		// Envia um evento simples com tempo de espera
		public LGEvent eventDelay(Object sender, string name, object data)
		{
			// Valida o parametro
			if(name == null)
				return null;
			LGEvent e = LGEvent.lgEvent(name, 0, sender, data);
			e.m_delay = true;
			return eventSend(e);			
		}
		
		// Envia um evento simples com tempo de espera
		public LGEvent eventDelay(Object sender, string name, object data, long error)
		{
			// Valida o parametro
			if(name == null)
				return null;

			LGEvent e = LGEvent.lgEvent(name, error, sender, data);

			// Envia o evento em execução deferida
			e.m_delay = true;

			return eventSend(e);
		}

		// Envia um callback para execução
		public LGCallback callbackSend(Object sender,Action<LGEvent> action,LGEvent data)
		{
			// Valida o parametro
			if(action == null)
				return null;

			// Constroi o callback
			LGCallback cb = LGCallback.lgCallback(action, data);

			// Chama o callback
			if(!cb.execute())
				return null;

			return cb;
		}

		// Envia um callback para execução
		public LGCallback callbackDelay(Object sender,Action<LGEvent> action,LGEvent data)
		{
			// Valida o parametro
			if(action == null)
				return null;

			// Constroi o callback
			LGCallback cb = LGCallback.lgCallback(action, data);

			// Chama o callback quando possivel
			lock(m_lock)
			{
				// Runs on the next onUpdate alongside deferred events, in the order both were
				// queued.
				m_eventOrder.Add(cb);
			}

			return cb;
		}
	
		// Trata a criação do objeto
		public new void rootCreate()
		{
		}

		// Trata a atualização do objeto
		public new void rootUpdate()
		{
		}
	}

}
