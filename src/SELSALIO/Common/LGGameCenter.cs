using UnityEngine;

namespace SELSALIO.Common
{
	/// <summary>
	/// Platform game service sign-in (Game Center / Play Games). This build carries no such
	/// service, so every sign-in ends at once in an auth error, announced with eventAuth, and the
	/// application's open path goes on without a player id.
	/// m_skip: the next wake does not sign in again (set before the app itself leaves the
	/// foreground, for a purchase or a photo picker).
	/// </summary>
	public class LGGameCenter : LGObject
	{
		public const string eventAuth = "/event/gamecenter/auth";

		public bool m_skip = false;

		protected bool m_authOk = false;
		protected bool m_authError = false;
		protected bool m_sleep = false;
		protected string m_playerId = "";

		public void initGameCenter()
		{
			logMsg("init...");
			auth();
		}

		// Signed in and holding a player id.
		public bool isInit()
		{
			return m_authOk && m_playerId.Length > 0;
		}

		public bool isAuthOk()
		{
			return m_authOk;
		}

		public bool isAuthError()
		{
			return m_authError;
		}

		public string playerId()
		{
			return m_playerId;
		}

		// Signs in again after a sleep; the wake at launch follows initGameCenter and is ignored.
		public void wake()
		{
			if (!m_sleep)
				return;

			m_sleep = false;

			if (m_skip)
			{
				m_skip = false;
				logMsg("wake - auth skipped");
				return;
			}

			auth();
		}

		public void sleep()
		{
			m_sleep = true;
			logMsg("sleep");
		}

		protected void auth()
		{
			m_authOk = false;
			m_authError = true;
			m_playerId = "";

			logMsg("auth failed - no game service on " + Application.platform);
			eventSend(eventAuth, this, LGError.errorGameCenterDeviceCancel);
		}
	}
}
