/*
 * Base for a profile content view. It keeps the user being shown and the layout it lives in. It
 * switches among the profile, stat and history panels so that exactly one of them is active. Gift
 * and award tab presses are passed on to an LGSProfile and/or LGSUserInfo component found under
 * the layout, which handle those tabs themselves.
 */
using BestHTTP;
using SELSALIO.Models;
using SELSALIO.Modules.Navigator;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class EVRONIABaseProfile : EVRONIAObject {
	public VELDETOUser m_user = null;

	protected EVRONIALayout m_layout = null;

	[SerializeField] protected GameObject profileTab = null;
	[SerializeField] protected GameObject statTab = null;
	[SerializeField] protected GameObject historyTab = null;

	//------------------------------------------------------
	public virtual void open() { }

	/// <summary>
	/// Hiding goes through the layout's waitHide, so m_layout must be set before this is called.
	/// </summary>
	public void close() {
		m_layout.waitHide();
	}

	public void destroy() {
		// Closing runs first and event unsubscription second, so destroy always hides the layout
		// too.
		close();
		eventUnsignAll();
	}

	//------------------------------------------------------
	public void profileTabPress() {
		profileTab.SetActive(true);
		statTab.SetActive(false);
		historyTab.SetActive(false);
	}

	public void photoTabPress() {

	}

	public void giftTabPress() {
		// Both hosts are checked on their own, so if both sit under the layout, each gets the
		// call. The gift tab press is always followed by the presents sub-tab press.
		if(m_layout.GetComponentInChildren<LGSProfile>()) {
			m_layout.GetComponentInChildren<LGSProfile>().giftTabPress();
			m_layout.GetComponentInChildren<LGSProfile>().giftPresentTabPress();
		}
		if(m_layout.GetComponentInChildren<LGSUserInfo>()) {
			m_layout.GetComponentInChildren<LGSUserInfo>().giftTabPress();
			m_layout.GetComponentInChildren<LGSUserInfo>().giftPresentTabPress();
		}
	}

	public void awardTabPress() {
		if(m_layout.GetComponentInChildren<LGSProfile>()) {
			m_layout.GetComponentInChildren<LGSProfile>().awardTabPress();
		}
		if(m_layout.GetComponentInChildren<LGSUserInfo>()) {
			m_layout.GetComponentInChildren<LGSUserInfo>().awardTabPress();
		}
	}

	/// <summary>
	/// The base version leaves exactly one of the three panels active, and subclasses may extend
	/// it.
	/// </summary>
	public virtual void statTabPress() {
		profileTab.SetActive(false);
		statTab.SetActive(true);
		historyTab.SetActive(false);
	}

	public virtual void historyTabPress() {
		profileTab.SetActive(false);
		statTab.SetActive(false);
		historyTab.SetActive(true);
	}
}
