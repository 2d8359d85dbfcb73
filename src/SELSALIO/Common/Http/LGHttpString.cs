/*
 * Wraps LGHttp for text payloads. queryStr stores the request string, converts it with
 * LGCommon.stringToBytes and sends it, or sends a GET when there is no request string. On both
 * failed and successful answers the body is decoded with LGCommon.bytesToString into m_responseStr
 * and logged in full; an outcome with no response leaves it null. LGHttpData extends this class.
 */
using System;
using SELSALIO.Common.Events;

using BestHTTP;

namespace SELSALIO.Common.Http
{
	public class LGHttpString : LGHttp
	{
		protected string m_requestStr;
		protected string m_responseStr;

		//base
		public LGHttpString() : base()
		{
			m_requestStr			= null;
			m_responseStr			= null;
		}


		protected override void onDestroy()
		{
			m_requestStr			= null;
			m_responseStr			= null;

			base.onDestroy();
		}

		public string requestString()
		{
			return m_requestStr;
		}

		public string responseString()
		{
			return m_responseStr;
		}


		public void queryStr(string url, string request, Action<LGEvent> cb, Action<LGEvent> cbEvent)
		{
			m_requestStr			= request;
			// Cleared on every new query, so no text from an earlier answer survives into this
			// one.
			m_responseStr			= null;

			query(url, LGCommon.stringToBytes(request), cb, cbEvent);
		}

		public void queryStr(string url, string request, Action<LGEvent> cb)
		{
			m_requestStr			= request;
			m_responseStr			= null;

            query(url, LGCommon.stringToBytes(request), cb);
		}

		public void queryStr(string url, Action<LGEvent> cb)
		{
			m_requestStr			= null;
			m_responseStr			= null;

			query(url, cb);
		}

		public void queryStr(string url, string request)
		{
			m_requestStr			= request;
			m_responseStr			= null;

			query(url, LGCommon.stringToBytes(m_requestStr));
		}


		public override void cancel()
		{
			base.cancel();
		}

		public override void clean()
		{
            base.clean();

			m_requestStr			= null;
			m_responseStr			= null;
		}

		//internal вызовы

		protected override void onRequest(HTTPRequest request)
		{
			// Replaces the base log with the text itself, cut to its first 8192 characters: a
			// 10000-character request logs the count 10000 and 8192 characters. The count is the
			// string's Length, in characters.
			if (m_requestStr != null)
			{
				logMsg("Request: '" + (m_url == null ? "unknown url" : m_url) + "' " + m_requestStr.Length + " bytes\n" + ((m_requestStr.Length >= 8192) ? m_requestStr.Substring(0, 8192) : m_requestStr));
			}
			else
			{
				logMsg("Request: '" + (m_url == null ? "unknown url" : m_url) + "' " + 0 + " bytes");
			}
		}

		protected override void onResponseVeryFail()
		{
			base.onResponseVeryFail();
		}

		protected override void onResponseFail(HTTPRequest request, HTTPResponse response)
		{
			// The error body is kept as well, so responseString() shows what the server sent along
			// with the failed status.
			m_responseStr			= LGCommon.bytesToString(response.Data);

			if (m_responseStr != null)
			{
				logMsg("Response: '" + (m_url == null ? "unknown url" : m_url) + "' finished with fail. Status " + m_code + ", " + m_responseStr.Length + " bytes\n" + m_responseStr);
			}
			else
			{
				logMsg("Response: '" + (m_url == null ? "unknown url" : m_url) + "' finished with fail. Status " + m_code + ", " + 0 + " bytes");
			}
		}

		protected override void onResponseOk(HTTPRequest request, HTTPResponse response)
		{ 
			// The base hook is not called here; this log takes its place.
			m_responseStr			= LGCommon.bytesToString(response.Data);

			if (m_responseStr != null)
			{
				logMsg("Response: '" + (m_url == null ? "unknown url" : m_url) + "' finished with ok. Status " + m_code + ", " + m_responseStr.Length + " bytes\n" + m_responseStr);
			}
			else
			{
				logMsg("Response: '" + (m_url == null ? "unknown url" : m_url) + "' finished with ok. Status " + m_code + ", " + 0 + " bytes");
			}
		}
	}
}
