using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Modules.Chat;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One message bubble of a conversation: sender, text and date, plus the icon of a gift or award
/// message. A tap on the bubble is passed on with the message.
/// </summary>
public class EVRONIAContactsMessage : EVRONIAObject
{
	public delegate void OnMessageButtonShortPressDelegate(LGContactMessage message);

	[SerializeField]
	protected EVRONIAUser m_user;
	[SerializeField]
	protected Text m_text;
	[SerializeField]
	protected Text m_date;
	[SerializeField]
	protected Button m_button1;
	[SerializeField]
	protected EVRONIAGiftIcon m_giftIcon;
	[SerializeField]
	protected EVRONIAAwardIcon m_awardIcon;

	protected LGContactMessage m_message;
	protected OnMessageButtonShortPressDelegate m_shortPress1;

	protected override void onAwake()
	{
		base.onAwake();
		if (m_button1 != null)
		{
			m_button1.onClick.AddListener(onShortPress1);
		}
	}

	protected override void onRetire()
	{
		infoUnsign();
		m_shortPress1 = null;
		base.onRetire();
	}

	public void setUserButtonShortPress1Delegate(OnMessageButtonShortPressDelegate d)
	{
		m_shortPress1 = d;
	}

	protected void onShortPress1()
	{
		if (m_shortPress1 != null && m_message != null)
		{
			m_shortPress1(m_message);
		}
	}

	/// <summary>
	/// The server date is shown when the message has one, else the local time it was built. Text
	/// from an ignored sender is not shown.
	/// </summary>
	public void setMessage(LGContactMessage message)
	{
		infoUnsign();
		m_message = message;
		if (m_user != null)
		{
			m_user.setUser(message.m_sender, false);
		}
		if (m_text != null)
		{
			m_text.text = (message.m_sender != null && message.m_sender.m_ignore) ? "" : message.m_text;
		}
		if (m_date != null)
		{
			m_date.text = (message.m_date != null && message.m_date.Length > 0) ? message.m_date : LGCommon.localDateTime(message.m_time);
		}
		if (m_giftIcon != null && message.m_gift != null)
		{
			if (message.m_gift.m_gift != null)
			{
				m_giftIcon.presentDownloadfromHttp(message.m_gift.m_gift);
			}
			else
			{
				// A gift known only by id is shown once its info arrives.
				eventSign(message.m_gift.eventInfoName(), onInfo);
				message.m_gift.queryInfo();
			}
		}
		if (m_awardIcon != null && message.m_award != null)
		{
			if (message.m_award.m_award != null)
			{
				m_awardIcon.awardDownloadfromHttp(message.m_award.m_award);
			}
			else
			{
				eventSign(message.m_award.eventInfoName(), onInfo);
				message.m_award.queryInfo();
			}
		}
	}

	protected void onInfo(LGEvent e)
	{
		if (e.m_error > 0 || m_message == null)
		{
			return;
		}
		eventUnsign(e.m_name, onInfo);
		if (m_giftIcon != null && m_message.m_gift != null && m_message.m_gift.m_gift != null)
		{
			m_giftIcon.presentDownloadfromHttp(m_message.m_gift.m_gift);
		}
		if (m_awardIcon != null && m_message.m_award != null && m_message.m_award.m_award != null)
		{
			m_awardIcon.awardDownloadfromHttp(m_message.m_award.m_award);
		}
	}

	protected void infoUnsign()
	{
		if (m_message == null)
		{
			return;
		}
		if (m_message.m_gift != null)
		{
			eventUnsign(m_message.m_gift.eventInfoName(), onInfo);
		}
		if (m_message.m_award != null)
		{
			eventUnsign(m_message.m_award.eventInfoName(), onInfo);
		}
	}
}
