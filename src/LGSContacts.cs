using UnityEngine;

#if !LIVEGAMES_SELECT


using BestHTTP;
using TMPro;
using UnityEngine.UI;

using SELSALIO.Common;
using SELSALIO.Modules.Navigator;
using SELSALIO.Models;

//*************************************************************************
public class LGSContacts : EVRONIASceneBase
{
	protected EVRONIAContacts m_contactView;
	[SerializeField] protected EVRONIAObject contactViewPrefab;

	protected override void OnLGSceneCreate ()
	{
		base.OnLGSceneCreate ();

		disableContactsButton();

		setCaption(localizable("contact.titleContact", "Contact"));

		turnOffMessageNotification();
		
		GameObject contactView = contactViewPrefab.instantiate();
		contactView.transform.SetParent(transform, false);
		m_contactView = contactView.GetComponent<EVRONIAContacts>();

		if (m_context != null)
		{
			m_contactView.contactOpen(m_context as VELDETOUser);
		}
		else
		{
			m_contactView.contactOpen();
		}
	}
	
	protected override void OnLGSceneOpen ()
	{
		base.OnLGSceneOpen ();
		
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
		base.OnLGSceneDestroy ();
	}

	protected override void onWake ()
	{
		base.onWake();
		
		m_contactView.contactUpdate(false);
	}
}

#endif // #if !LIVEGAMES_SELECT
