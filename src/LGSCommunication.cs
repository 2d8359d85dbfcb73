using UnityEngine;

#if !LIVEGAMES_SELECT


using BestHTTP;
using TMPro;
using UnityEngine.UI;

using SELSALIO.Common;
using SELSALIO.Modules.Navigator;
using SELSALIO.Models;

//*************************************************************************
public class LGSCommunication : EVRONIASceneBase
{
	protected EVRONIAChat m_chatView;
	[SerializeField] protected EVRONIAObject chatViewPrefab;
	[SerializeField] protected RectTransform chatViewPlace;
	[SerializeField] protected GameObject chatTab;

	protected EVRONIAContacts m_contactView;
	[SerializeField] protected EVRONIAObject contactViewPrefab;
	[SerializeField] protected RectTransform contactViewPlace;
	[SerializeField] protected GameObject contactTab;

	[SerializeField] protected EVRONIAObject findViewPrefab;
	[SerializeField] protected RectTransform findViewPlace;
	[SerializeField] protected GameObject findTab;

	protected EVRONIABugReport m_reportView;
	[SerializeField] protected EVRONIAObject reportViewPrefab;
	[SerializeField] protected RectTransform reportViewPlace;
	[SerializeField] protected GameObject reportTab;
	
	[SerializeField] protected GameObject chatSelection;
	[SerializeField] protected GameObject contactSelection;
	[SerializeField] protected GameObject findSelection;
	[SerializeField] protected GameObject reportSelection;
	
	[SerializeField] protected Text chatLabel;
	[SerializeField] protected Text contactLabel;
	[SerializeField] protected Text findLabel;
	[SerializeField] protected Text reportLabel;

	[SerializeField] protected Text headerLabel;

	protected override void OnLGSceneCreate ()
	{
		base.OnLGSceneCreate ();

		setCaption(localizable("contact.titleCommunication", "Contact"));

		if (headerLabel != null)
		{
			headerLabel.text = localizable("contact.tabContactFull", "Profile");
		}

		turnOffMessageNotification();
		
		m_chatView = chatViewPrefab.instantiate<EVRONIAChat>(chatViewPlace);
		m_contactView = contactViewPrefab.instantiate<EVRONIAContacts>(contactViewPlace);
		findViewPrefab.instantiate<GameObject>(findViewPlace);
		m_reportView = reportViewPrefab.instantiate<EVRONIABugReport>(reportViewPlace);

		if (LGApplication.app().contact().m_userComplaint != null)
		{
			reportTabPress();
			m_reportView.complaint(LGApplication.app().contact().m_userComplaint);
			LGApplication.app().contact().m_userComplaint = null;
		}
		else
		if (m_context != null)
		{
			if (m_context is VELDETOUser)
			{
				m_contactView.contactOpen(m_context as VELDETOUser);
			}
			else
			if (m_context as string == "bugreport")
			{
				reportTabPress();
			}
			else
			if (m_context as string == "find")
			{
				findTabPress();
			}
		}
		else
		if (LGApplication.app().contact().hasMessages() ||
			LGApplication.app().contact().hasGifts() ||
			LGApplication.app().contact().hasAwards())
		{
			m_contactView.contactOpen();
		}
		else
		{
			chatTabPress();
		}

		if (chatLabel != null)
		{
			chatLabel.text = localizable("contact.tabChat", "Profile");
		}

		if (contactLabel != null)
		{
			contactLabel.text = localizable("contact.tabContact", "Profile");
		}
		
		if (findLabel != null)
		{
			findLabel.text = localizable("contact.tabFind", "Profile");
		}
		
		if (reportLabel != null)
		{
			reportLabel.text = localizable("contact.tabReport", "Profile");
		}
	}
	
	protected override void OnLGSceneOpen ()
	{
		base.OnLGSceneOpen ();
		
		m_chatView.chatOpen ("1", "");
		
		if (m_contactView)
		{
			m_contactView.contactUpdate (false);
		}
	}
	
	protected override void OnLGSceneClose ()
	{
		base.OnLGSceneClose ();
	}
	
	protected override void OnLGSceneDestroy ()
	{
		m_chatView.chatClose ();
		m_chatView = null;

		base.OnLGSceneDestroy ();
	}


	protected override void onWake ()
	{
		base.onWake();
		
		m_chatView.chatReopen();
		m_contactView.contactUpdate(false);
	}

	//------------------------------------------
	public void chatTabPress ()
	{
		chatTab.SetActive(true);
		contactTab.SetActive(false);
		findTab.SetActive(false);
		reportTab.SetActive(false);

		chatSelection.SetActive(true);
		contactSelection.SetActive(false);
		findSelection.SetActive(false);
		reportSelection.SetActive(false);

		m_contactView.contactClose();

		if (headerLabel != null)
		{
			headerLabel.text = localizable("contact.tabChatFull", "Profile");
		}
	}
	
	//------------------------------------------
	public void contactTabPress ()
	{
		chatTab.SetActive(false);
		contactTab.SetActive(true);
		findTab.SetActive(false);
		reportTab.SetActive(false);
		
		chatSelection.SetActive(false);
		contactSelection.SetActive(true);
		findSelection.SetActive(false);
		reportSelection.SetActive(false);
		
		if (headerLabel != null)
		{
			headerLabel.text = localizable("contact.tabContactFull", "Profile");
		}
		
		m_contactView.contactOpen();
		m_contactView.contactUpdate(true);
	}
	
	//------------------------------------------
	public void findTabPress ()
	{
		chatTab.SetActive(false);
		contactTab.SetActive(false);
		findTab.SetActive(true);
		reportTab.SetActive(false);
		
		chatSelection.SetActive(false);
		contactSelection.SetActive(false);
		findSelection.SetActive(true);
		reportSelection.SetActive(false);
		
		m_contactView.contactClose();

		if (headerLabel != null)
		{
			headerLabel.text = localizable("contact.tabFindFull", "Profile");
		}
	}
	
	//------------------------------------------
	public void reportTabPress ()
	{
		chatTab.SetActive(false);
		contactTab.SetActive(false);
		findTab.SetActive(false);
		reportTab.SetActive(true);
		
		chatSelection.SetActive(false);
		contactSelection.SetActive(false);
		findSelection.SetActive(false);
		reportSelection.SetActive(true);
		
		m_contactView.contactClose();

		if (headerLabel != null)
		{
			headerLabel.text = localizable("contact.tabReportFull", "Profile");
		}
	}
	
	//------------------------------------------
	protected override void onNavbarMessageButtonPress ()
	{
		if (LGApplication.app().contact().hasMessages() ||
			LGApplication.app().contact().hasAwards() ||
			LGApplication.app().contact().hasGifts())
		{
			contactTabPress();
		}
		else
		{
			chatTabPress();
		}
	}
}

#endif // #if !LIVEGAMES_SELECT
