/*
 * Adds LGData conversion on top of LGHttpString: requests are serialized with toString before
 * sending, and successful responses are parsed into m_responseXML. A successful HTTP answer whose
 * body is empty or does not parse becomes an error, because m_error is set to 1 and m_cb then sees
 * it.
 */
using System;
using SELSALIO.Common.Events;

using BestHTTP;

namespace SELSALIO.Common.Http
{
	public class LGHttpData : LGHttpString
	{
		protected LGData				m_requestXML;
		protected LGData				m_responseXML;

		//base
		public LGHttpData() : base()
		{
			m_requestXML			= null;
			m_responseXML			= null;
		}


		protected override void onDestroy()
		{
			m_requestXML			= null;
			m_responseXML			= null;

			base.onDestroy();
		}

		/// <summary>
		/// Parses the request text on first use when no LGData was kept, for example after queryStr
		/// was called directly. The parsed result is cached.
		/// </summary>
		public LGData requestData()
		{
			if ((m_requestXML == null) && (m_requestStr != null))
			{
				m_requestXML		= new LGData();
				m_requestXML.fromString(m_requestStr);
			}

			return m_requestXML;
		}

		/// <summary>
		/// Parses m_responseStr on first use when onResponseOk left no value, for example after a
		/// failed response whose body LGHttpString still stored.
		/// </summary>
		public LGData responseData()
		{
			if ((m_responseXML == null) && (m_responseStr != null))
			{
				m_responseXML		= new LGData();
				m_responseXML.fromString(m_responseStr);
			}

			return m_responseXML;
		}

		public void queryData(string url, LGData request, Action<LGEvent> cb, Action<LGEvent> cbEvent)
		{
			// request must not be null, or toString throws NullReferenceException.
			m_requestXML			= request;
			
			queryStr(url, m_requestXML.toString(), cb, cbEvent);
		}

		public void queryData(string url, LGData request, Action<LGEvent> cb)
		{
			m_requestXML			= request;

			queryStr(url, m_requestXML.toString(), cb);
		}

		public void queryData(string url, Action<LGEvent> cb)
		{
			// A GET without a body: m_requestStr is also null, so requestData() returns null.
			m_requestXML			= null;

			queryStr(url, cb);
		}

		public void queryData(string url, LGData request)
		{
			m_requestXML			= request;

			queryStr(url, m_requestXML.toString());
		}

		public override void cancel()
		{
			base.cancel();
		}

		public override void clean()
		{
            base.clean();

			m_requestXML			= null;
			m_responseXML			= null;
		}

		protected override void onRequest(HTTPRequest request)
		{
			base.onRequest(request);
		}

		protected override void onResponseVeryFail()
		{
			base.onResponseVeryFail();
		}

		protected override void onResponseFail(HTTPRequest request, HTTPResponse response)
		{
			base.onResponseFail(request, response);
		}

		protected override void onResponseOk(HTTPRequest request, HTTPResponse response)
		{ 
			// The base call sets m_responseStr from the body; that has to happen before the parse
			// below.
			base.onResponseOk(request, response);
			
			if (m_responseStr != null)
			{
				if (m_responseStr.Length > 0)
				{
					m_responseXML	= LGData.lgDataFromString(m_responseStr);
                }
				else
				{
					m_responseXML	= null;
                }		
			}
			else
			{
				m_responseXML		= null;
			}

			// Overrides the success reported by the HTTP layer: a null parse result sets m_error
			// to 1. onReceive calls m_cb after this hook, so the callback sees that error.
			m_error					= (m_responseXML != null) ? 0 : 1;			
		}
	}
}
