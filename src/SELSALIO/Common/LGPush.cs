using UnityEngine;

namespace SELSALIO.Common
{
	/// <summary>
	/// Push registration, read by the session's token query: m_token is the device push token
	/// and m_refUrl the address the client was opened from (web builds). No push service is
	/// built in, so the token stays empty and the session skips the query.
	/// </summary>
	public static class LGPush
	{
		public static string m_token = null;
		public static string m_refUrl = null;

		public static void signPush()
		{
			string url = Application.absoluteURL;
			if (url != null && url.Length > 0)
				m_refUrl = url;

			UnityEngine.Debug.Log("[LGPush] sign push: token " + (m_token == null ? "none" : "ok") + ", ref url '" + m_refUrl + "'");
		}
	}
}
