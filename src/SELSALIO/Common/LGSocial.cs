using UnityEngine;

namespace SELSALIO.Common
{
	/// <summary>
	/// Social network sign-in (VK, Facebook): on success the network's token and user id are
	/// kept here and eventAuthVK/eventAuthFB is sent. This build carries neither SDK, so each
	/// sign-in fails. The failure is sent on the next event update, after the logon scene has
	/// disabled its back button, so its handler can enable it again.
	/// </summary>
	public class LGSocial : LGObject
	{
		public const string eventAuthVK = "/event/social/auth/vk";
		public const string eventAuthFB = "/event/social/auth/fb";

		protected string m_tokenVK = "";
		protected string m_idVK = "";
		protected string m_tokenFB = "";
		protected string m_idFB = "";

		public void initSocial()
		{
			m_tokenVK = "";
			m_idVK = "";
			m_tokenFB = "";
			m_idFB = "";

			logMsg("init - no social network sdk on " + Application.platform);
		}

		public void authVK()
		{
			m_tokenVK = "";
			m_idVK = "";

			logMsg("auth vk failed - not available");
			eventDelay(eventAuthVK, this, LGError.errorUnknown);
		}

		public void authFB()
		{
			m_tokenFB = "";
			m_idFB = "";

			logMsg("auth fb failed - not available");
			eventDelay(eventAuthFB, this, LGError.errorUnknown);
		}

		public string tokenVK()
		{
			return m_tokenVK;
		}

		public string idVK()
		{
			return m_idVK;
		}

		public string tokenFB()
		{
			return m_tokenFB;
		}

		public string idFB()
		{
			return m_idFB;
		}
	}
}
