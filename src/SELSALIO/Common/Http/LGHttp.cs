/*
 * Runs one HTTP exchange at a time through BestHTTP and reports its outcome. A public query
 * overload stores the callback, url and optional body. The private query() then resets state,
 * builds a GET (no body) or POST with the queued headers and timeouts, and sends it. The library's
 * answer arrives in receive and passes through callbackDelay to onReceive, which records the
 * status, picks one of three virtual hooks and finally invokes m_cb. Because m_cb runs last,
 * subclasses that change m_error in a hook pass that change on to the callback.
 */
using System;
using System.Threading;
using System.Collections;

using SELSALIO.Common.Events;

using BestHTTP;

namespace SELSALIO.Common.Http
{
	public class LGHttp : LGObjectUpdate
	{
		protected HTTPRequest		m_httpRequest;
		protected HTTPResponse		m_httpResponse;
		/// <summary>
		/// Headers queued for the next request. cancel and clean empty this table, so headers must
		/// be added again before each query.
		/// </summary>
		protected Hashtable			m_headers	= new Hashtable();

		protected string			m_url;

		protected byte[]			m_request;
		protected byte[]			m_response;

		protected bool				m_finished;

		/// <summary>
		/// m_error is 0 or 1 here, though subclasses may set it. m_code holds the HTTP status, or 0
		/// when no response arrived.
		/// </summary>
		protected int				m_error;
		protected int				m_code;

		/// <summary>
		/// query() stamps m_timeSend and onReceive stamps m_timeRecv; cancel zeroes both.
		/// </summary>
		protected long				m_timeSend;
		protected long				m_timeRecv;
		/// <summary>
		/// Milliseconds, defaulting to BestHTTP's HTTPManager.RequestTimeout. A value of 0 or less
		/// turns off isTimeout() and the request timeout.
		/// </summary>
		protected long				m_timeout;

		protected Action<LGEvent>	m_cb;

		/// <summary>
		/// Set by the four-argument query overload and cleared by clean. m_context is only returned
		/// by context().
		/// </summary>
		public Action<LGEvent>		m_cbEvent;
		public object				m_context;

		protected bool				m_cache;

		public static string		eventCallback		= "/event/http/callback";			//doned network was done
		public static string		eventReqvSend		= "/event/http/reqvsend";			//doned request was send
		public static string		eventAnswReceive	= "/event/http/answreceive";		//doned answer was received

		//base
		public LGHttp()
		{
			m_httpRequest			= null;
			m_httpResponse			= null;

			m_url					= null;

			m_request				= null;
			m_response				= null;

			m_finished				= false;

			m_error					= 0;
			m_code					= 0;

			m_timeSend				= 0;
			m_timeRecv				= 0;
			m_timeout				= (long)HTTPManager.RequestTimeout.TotalMilliseconds;

			m_cb					= null;

			m_cbEvent				= null;
			m_context				= null;

			m_cache					= false;
		}

		protected override void onDestroy()
		{
			cancel();
			clean();

			base.onDestroy();
		}

		public string url()
		{
			return m_url;
		}

		public object context()
		{
			return m_context;
		}

		public HTTPRequest requester()
		{
			return m_httpRequest;
		}

		public HTTPResponse responser()
		{
			return m_httpResponse;
		}

		public void headerAdd(string name, string value)
		{
			// Hashtable.Add throws ArgumentException for a name already queued, so call headerDel
			// first to replace a value.
			m_headers.Add(name, value);
		}
		public void headerAdd(Hashtable header)
		{
			foreach (var key in header.Keys)
			{
				// Keys and values are cast to string, so any other type throws
				// InvalidCastException.
				m_headers.Add((string)key, (string)header[key]);
			}
		}
		public void headerDel(string name)
		{
			m_headers.Remove(name);
		}
		public void headerClear()
		{
			m_headers.Clear();
		}

		public void headerAddStandart()
		{
			m_headers.Add("X-Meps", "0x5FC3");
		}
		/// <summary>
		/// Adds the same X-Meps entry as headerAddStandart, so calling both without a clear in
		/// between throws on the duplicate key.
		/// </summary>
		public void headerAddJson()
		{
			m_headers.Add("X-Meps", "0x5FC3");
			m_headers.Add("Content-Type", "application/json");
		}

		public byte []request()
		{
			return m_request;
		}

		public byte []response()
		{
			return m_response;
		}

		public bool isTimeout(long timeout)
		{
			// True only while a sent request waits for its answer and at least timeout has passed
			// since sending. It is never true after cancel or once onReceive has run.
			if ((m_timeSend > 0) && (m_timeRecv == 0) && ((LGCommon.now() - m_timeSend) >= timeout))
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Same test, but measured against a caller-supplied now.
		/// </summary>
		public bool isTimeout(long timeout, long now)
		{
			if ((m_timeSend > 0) && (m_timeRecv == 0) && ((now - m_timeSend) >= timeout))
			{
				return true;
			}

			return false;
		}

		public bool isTimeout()
		{
			// Uses the stored m_timeout, and is false whenever m_timeout is 0 or less.
			if ((m_timeout > 0) && (m_timeSend > 0) && (m_timeRecv == 0) && ((LGCommon.now() - m_timeSend) >= m_timeout))
			{
				return true;
			}

			return false;

        }

        
		public bool isFinish()
		{
			return m_finished;
		}

		public bool isError()
		{
			if (m_error != 0)
			{
				return true;
			}

			return false;
		}

		public int error()
		{
			return m_error;
		}

		public int code()
		{
			return m_code;
		}

		/// <summary>
		/// Each overload stores only what it receives, so a later query without cb keeps the
		/// previous m_cb.
		/// </summary>
		public void query(string url, byte[] request, Action<LGEvent> cb, Action<LGEvent> cbEvent)
		{
			m_cb		= cb;
			m_cbEvent	= cbEvent;

			query(url, request);
		}

		public void query(string url, byte[] request, Action<LGEvent> cb)
		{
			m_cb		= cb;

			query(url, request);
		}

		public void query(string url, Action<LGEvent> cb)
		{
			m_cb		= cb;

			query(url);
		}

		public void query(string url, byte[] request)
		{
			m_request	= request;
			m_url		= url;

			query();
		}

		/// <summary>
		/// No body means query() sends a GET.
		/// </summary>
		public void query(string url)
		{
			m_request	= null;
			m_url		= url;

			query();
		}

		public virtual void cancel()
		{
			if (m_httpRequest != null)
			{
				// Only unfinished requests are aborted; Clear runs in either case.
				if (m_httpRequest.State < HTTPRequestStates.Finished)
				{
					m_httpRequest.Abort();
				}

				m_httpRequest.Clear();
			}

			if (m_httpResponse != null)
			{
				m_httpResponse.Dispose();
				m_httpResponse = null;
			}

			// Queued headers are dropped here too, so every cancel, including those inside clean
			// and onDestroy, loses them.
			headerClear();

			m_timeSend = 0;
			m_timeRecv = 0;
		}

		public virtual void clean()
		{
			// Besides what cancel does, this drops the request objects, results, status and both
			// callbacks. m_url, m_timeout and m_context are kept.
			cancel();

			m_httpRequest			= null;
			m_httpResponse			= null;

			m_request				= null;
			m_response				= null;

			m_finished				= false;

			m_error					= 0;
			m_code					= 0;

			m_timeSend				= 0;
			m_timeRecv				= 0;

			m_cb					= null;

			m_cbEvent				= null;

			m_headers.Clear();
		}

		//internal вызовы
		void query()
		{		
			m_finished	= false;
			
			// Stamped before the request is built, so if building throws the request still counts
			// as sent and isTimeout() can later report it.
			m_timeSend	= LGCommon.now();
			m_timeRecv	= 0;
			
			m_error		= 0;
			m_code		= 0;
			
			m_response = null;

            try
            {
                if (m_request == null)
                {
                    m_httpRequest = new HTTPRequest(new System.Uri(m_url), HTTPMethods.Get, receive);

                    foreach (var key in m_headers.Keys)
                    {
                        m_httpRequest.AddHeader((string)key, (string)m_headers[key]);
                    }

                    // Hashtable returns null for a missing key, so this default applies only when
                    // no Content-Type was queued.
                    if (m_headers["Content-Type"] == null)
                    {
                        m_httpRequest.AddHeader("Content-Type", "application/x-www-form-urlencoded");
                    }

                    onRequest(m_httpRequest);
                }
                else
                {
                    m_httpRequest = new HTTPRequest(new System.Uri(m_url), HTTPMethods.Post, receive);
                    m_httpRequest.RawData = m_request;

                    foreach (var key in m_headers.Keys)
                    {
                        m_httpRequest.AddHeader((string)key, (string)m_headers[key]);
                    }

                    // A POST gets Content-Length from the body size and Content-Type text/xml
                    // unless those headers were queued.
                    if (m_headers["Content-Length"] == null)
                    {
                        m_httpRequest.AddHeader("Content-Length", m_request.Length.ToString());
                    }

                    if (m_headers["Content-Type"] == null)
                    {
                        m_httpRequest.AddHeader("Content-Type", "text/xml");
                    }

                    onRequest(m_httpRequest);
                }        

                // Splits the m_timeout milliseconds into hours, minutes and whole seconds: 90500
                // gives 0 h, 1 min, 30 s, and the 500 ms are dropped. Without a timeout the
                // connect limit is 15 s and Timeout is zero.
                m_httpRequest.ConnectTimeout    = (m_timeout <= 0) ? new TimeSpan(0, 0, 15) : new TimeSpan((int)(m_timeout / 1000 / 60 / 60), (int)(m_timeout / 1000 / 60) % 60, (int)((m_timeout / 1000) % (60) % 60));
                m_httpRequest.Timeout           = (m_timeout <= 0) ? TimeSpan.Zero : new TimeSpan((int)(m_timeout / 1000 / 60 / 60), (int)(m_timeout / 1000 / 60) % 60, (int)((m_timeout / 1000) % (60) % 60));
            
                m_httpRequest.Send();
            }
            catch (Exception ex)
            {
                // Errors while building or sending, such as a malformed url rejected by
                // System.Uri, are only logged: m_finished stays false and m_cb is not called.
                UnityEngine.Debug.Log(ex.Message);
            }
		}

		void receive(HTTPRequest request, HTTPResponse response)
		{
			// This runs on the library's callback, so the handling is moved to onReceive through
			// callbackDelay. Answers for a request that a newer query replaced are ignored.
			if (request != m_httpRequest)
			{
				return;
			}

			m_httpResponse = response;

			callbackDelay(onReceive, LGEvent.lgEvent(eventCallback, 0, this, this));
		}

		protected void onReceive(LGEvent ev)
		{
			// Records the answer time, which stops isTimeout from reporting this request.
			m_timeRecv = LGCommon.now();

			// Three outcomes: no request or no response (error 1, code 0); a response the library
			// does not mark IsSuccess (error 1, its status code); or success, where the raw body
			// goes to m_response.
			if ((m_httpRequest == null) || (m_httpResponse == null))
			{
				m_error = 1;
                m_code = 0;
            } 
			else if (m_httpResponse.IsSuccess == false)
			{
				m_error = 1;
                m_code = m_httpResponse.StatusCode;
            }
			else
			{
				m_response		= m_httpResponse.Data;
                m_code = m_httpResponse.StatusCode;
            }

			m_finished = true;

			// The hook choice reuses the state just set. Hooks run before m_cb, so subclasses can
			// decode the body or change m_error first.
			if ((m_httpRequest == null) || (m_httpResponse == null))
			{
				onResponseVeryFail();
			}
			else if (isError())
			{
				onResponseFail(m_httpRequest, m_httpResponse);
			}
			else
			{
				onResponseOk(m_httpRequest, m_httpResponse);
			}

			if (m_cb != null)
			{
				// The event carries this object as both sender and data, with the error code as it
				// stands after the hooks.
				m_cb(LGEvent.lgEvent(eventAnswReceive, m_error, this, this));
			}
		}

		/// <summary>
		/// Logging hooks; subclasses override them to log bodies or decode results.
		/// </summary>
		protected virtual void onRequest(HTTPRequest request)
		{
			if (request.RawData != null)
			{
				logMsg("Request: '" + (m_url == null ? "unknown url" : m_url) + "' " + request.RawData.Length + " bytes");
			}
			else
			{
				logMsg("Request: '" + (m_url == null ? "unknown url" : m_url) + "' " + 0 + " bytes");
			}
		}

		protected virtual void onResponseVeryFail()
		{
			logMsg("Response: '" + (m_url == null ? "unknown url" : m_url) + "' finished with very fail (no response or request). Status " + m_code + ", " + 0 + " bytes");
		}

		protected virtual void onResponseFail(HTTPRequest request, HTTPResponse response)
		{
			if (response.Data != null)
			{
				logMsg("Response: '" + (m_url == null ? "unknown url" : m_url) + "' finished with failed. Status " + m_code + ", " + response.Data.Length + " bytes");
			}
			else
			{
				logMsg("Response: '" + (m_url == null ? "unknown url" : m_url) + "' finished with failed. Status " + m_code + ", " + 0 + " bytes");
			}
		}

		protected virtual void onResponseOk(HTTPRequest request, HTTPResponse response)
		{
			if (response.Data != null)
			{
				logMsg("Response: '" + (m_url == null ? "unknown url" : m_url) + "' finished with ok. Status " + m_code + ", " + response.Data.Length + " bytes");
			}
			else
			{
				logMsg("Response: '" + (m_url == null ? "unknown url" : m_url) + "' finished with ok. Status " + m_code + ", " + 0 + " bytes");
			}
		}
	}
}
