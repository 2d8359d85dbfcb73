/*
 * Shows a user's profile in a modal with four tab panels: profile info, gifts, awards and photos.
 * startProfile empties the four containers, builds one panel per container from its prefab for the
 * given user, and then selects the profile tab. The info panel (m_content) also serves the stat
 * and history tabs. The tab methods toggle the four panel roots and six selection markers so that
 * exactly one marker is lit. After a gift is presented, the gift list calls onBuyFin, which
 * rebuilds that list for the user that startProfile stored in m_context.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Config;
using SELSALIO.Models;
using SELSALIO.Modules.Modal;
using SELSALIO.Modules.Prefab;
using SELSALIO.Common.Photo;

public class EVRONIAModalUserInfo : EVRONIAModal
{
	/// <summary>
	/// Containers that startProfile empties and refills. The award, gift and photo panels are each
	/// skipped when their container or prefab is null.
	/// </summary>
	[SerializeField]
	protected RectTransform infoPlace;

	[SerializeField]
	protected RectTransform giftPlace;

	[SerializeField]
	protected RectTransform awardPlace;

	[SerializeField]
	protected RectTransform photoPlace;

	/// <summary>
	/// Panel roots toggled by the tab methods. The stat and history tabs reuse profileTab.
	/// </summary>
	[SerializeField]
	protected GameObject profileTab;

	[SerializeField]
	protected GameObject giftTab;

	[SerializeField]
	protected GameObject awardTab;

	[SerializeField]
	protected GameObject photoTab;

	[SerializeField]
	protected EVRONIAObject infoPrefab;

	[SerializeField]
	protected EVRONIAObject giftPrefab;

	[SerializeField]
	protected EVRONIAObject awardPrefab;

	[SerializeField]
	protected EVRONIAObject photoPrefab;

	/// <summary>
	/// Selection markers. Every tab method sets exactly one of these six active.
	/// </summary>
	[SerializeField]
	protected GameObject profileSelection;

	[SerializeField]
	protected GameObject giftSelection;

	[SerializeField]
	protected GameObject awardSelection;

	[SerializeField]
	protected GameObject photoSelection;

	[SerializeField]
	protected GameObject statSelection;

	[SerializeField]
	protected GameObject historySelection;

	[SerializeField]
	protected Text profileLabel;

	[SerializeField]
	protected Text giftLabel;

	[SerializeField]
	protected Text awardLabel;

	[SerializeField]
	protected Text photoLabel;

	[SerializeField]
	protected Text statLabel;

	[SerializeField]
	protected Text historyLabel;

	/// <summary>
	/// Info panel built by startProfile. The profile, stat and history tab presses are forwarded to
	/// it, so those methods need startProfile to have run first.
	/// </summary>
	protected EVRONIABaseProfile m_content;

	/// <summary>
	/// Current gift list. onBuyFin destroys and replaces it, so any older reference to it goes
	/// stale.
	/// </summary>
	protected EVRONIAUserPresentList m_list;

	[SerializeField]
	protected Text m_title;

	/// <summary>
	/// Object.Destroy only takes effect at the end of the frame, so DetachChildren unparents the
	/// children at once. Without it, a panel built right after would sit next to the dying ones in
	/// the same container.
	/// </summary>
	public static void clearChildren(RectTransform place)
	{
		foreach (Transform child in place)
		{
			UnityEngine.Object.Destroy(child.gameObject);
		}
		place.DetachChildren();
	}

	/// <summary>
	/// Rebuilds every panel for the given user. Earlier content is destroyed and unparented, so
	/// opening the modal again leaves no old panels behind.
	/// </summary>
	public void startProfile(VELDETOUser context)
	{
		clearChildren(infoPlace);
		clearChildren(awardPlace);
		clearChildren(giftPlace);
		clearChildren(photoPlace);
		// Stored before any list is built, because onBuyFin later reads m_context to rebuild the
		// gift list.
		m_context = context;
		m_content = infoPrefab.instantiate<EVRONIABaseProfile>(infoPlace);
		m_content.m_user = context;
		// The info panel is laid out against the layout of the scene on top of the navigator
		// stack.
		m_content.create(LGApplication.app().navigator().LastSceneInStack().m_layout);
		// Only the mini profile variant has gift and award buttons, and they switch this modal's
		// tabs.
		if (m_content as EVRONIAMiniProfileUser != null)
		{
			(m_content as EVRONIAMiniProfileUser).giftButton.onClick.AddListener(giftTabPress);
			(m_content as EVRONIAMiniProfileUser).awardButton.onClick.AddListener(awardTabPress);
		}
		m_title.text = m_content.m_user.m_nick;
		if (awardPlace != null && awardPrefab != null)
		{
			EVRONIAUserAwardList awardList = awardPrefab.instantiate<EVRONIAUserAwardList>(awardPlace);
			VELDETOUser user = m_content.m_user;
			// A null user or the local user is shown as the local user. Viewing one's own awards
			// also clears the award notification on the current scene.
			if (user == null || user == VELDETOUser.lgMe())
			{
				user = VELDETOUser.lgMe();
				LGApplication.app().navigator().LastSceneInStack().turnOffAwardNotification();
			}
			awardList.setUser(user, LGApplication.app().navigator().LastSceneInStack());
		}
		if (giftPlace != null && giftPrefab != null)
		{
			m_list = giftPrefab.instantiate<EVRONIAUserPresentList>(giftPlace);
			VELDETOUser giftUser = m_content.m_user;
			// Wiring this callback makes each presented gift rebuild the list through onBuyFin.
			m_list.onGiftPresented = onBuyFin;
			m_list.setUser(giftUser, LGApplication.app().navigator().LastSceneInStack());
		}
		if (photoPlace != null && photoPrefab != null)
		{
			EVRONIAUserPhoto userPhoto = photoPrefab.instantiate<EVRONIAUserPhoto>(photoPlace);
			VELDETOUser photoUser = m_content.m_user;
			userPhoto.sceneCreate(photoUser, LGApplication.app().navigator().LastSceneInStack().m_layout);
		}
		if (profileLabel != null)
		{
			// Each label is optional and is filled from its own localization key.
			profileLabel.text = localizable("profile.tab_profile", "Profile");
		}
		if (giftLabel != null)
		{
			giftLabel.text = localizable("profile.tab_gift", "Profile");
		}
		if (awardLabel != null)
		{
			awardLabel.text = localizable("profile.tab_award", "Profile");
		}
		if (photoLabel != null)
		{
			photoLabel.text = localizable("profile.tab_photo", "Profile");
		}
		if (statLabel != null)
		{
			statLabel.text = localizable("profile.tab_stat", "Profile");
		}
		if (historyLabel != null)
		{
			historyLabel.text = localizable("profile.tab_history", "Profile");
		}
		if (m_content != null)
		{
			m_content.open();
		}
		// Ends on the profile tab, which also tells the info panel to show its profile view.
		profileTabPress();
	}

	/// <summary>
	/// Destroys the old list and builds a fresh one for the same user, then moves to its presents
	/// sub-tab. m_context must be an VELDETOUser here or the two calls after this step dereference
	/// null.
	/// </summary>
	protected void onBuyFin(VELDETOUserGift ug)
	{
		UnityEngine.Object.Destroy(m_list.gameObject);
		m_list = giftPrefab.instantiate<EVRONIAUserPresentList>(giftPlace);
		// The new list gets the same callback, so a further gift triggers another rebuild.
		m_list.onGiftPresented = onBuyFin;
		m_list.setUser(m_context as VELDETOUser, LGApplication.app().navigator().LastSceneInStack());
		// Only takes effect when the rebuilt list is an EVRONIAUserGiftPresent, and is skipped
		// otherwise.
		giftPresentTabPress();
		(m_context as VELDETOUser).giftExpire();
		(m_context as VELDETOUser).queryGiftStat();
	}

	public void onClosePress()
	{
		LGApplication.app().modalmanager().modalHide(typeof(EVRONIAModalUserInfo), true);
	}

	/// <summary>
	/// The info panel is switched to its profile view after its root has been made active.
	/// </summary>
	public void profileTabPress()
	{
		profileTab.SetActive(value: true);
		giftTab.SetActive(value: false);
		awardTab.SetActive(value: false);
		photoTab.SetActive(value: false);
		m_content.profileTabPress();
		profileSelection.SetActive(value: true);
		giftSelection.SetActive(value: false);
		awardSelection.SetActive(value: false);
		photoSelection.SetActive(value: false);
		statSelection.SetActive(value: false);
		historySelection.SetActive(value: false);
	}

	/// <summary>
	/// The photo, gift and award tabs only swap roots and markers; they do not call into the info
	/// panel.
	/// </summary>
	public void photoTabPress()
	{
		profileTab.SetActive(value: false);
		giftTab.SetActive(value: false);
		awardTab.SetActive(value: false);
		photoTab.SetActive(value: true);
		profileSelection.SetActive(value: false);
		giftSelection.SetActive(value: false);
		awardSelection.SetActive(value: false);
		photoSelection.SetActive(value: true);
		statSelection.SetActive(value: false);
		historySelection.SetActive(value: false);
	}

	public void giftTabPress()
	{
		profileTab.SetActive(value: false);
		giftTab.SetActive(value: true);
		awardTab.SetActive(value: false);
		photoTab.SetActive(value: false);
		profileSelection.SetActive(value: false);
		giftSelection.SetActive(value: true);
		awardSelection.SetActive(value: false);
		photoSelection.SetActive(value: false);
		statSelection.SetActive(value: false);
		historySelection.SetActive(value: false);
	}

	public void giftPresentTabPress()
	{
		if (m_list as EVRONIAUserGiftPresent != null)
		{
			(m_list as EVRONIAUserGiftPresent).presentsTabPress();
		}
	}

	public void awardTabPress()
	{
		profileTab.SetActive(value: false);
		giftTab.SetActive(value: false);
		awardTab.SetActive(value: true);
		photoTab.SetActive(value: false);
		profileSelection.SetActive(value: false);
		giftSelection.SetActive(value: false);
		awardSelection.SetActive(value: true);
		photoSelection.SetActive(value: false);
		statSelection.SetActive(value: false);
		historySelection.SetActive(value: false);
	}

	/// <summary>
	/// Stat and history share the profile root and let the info panel swap its inner view. Only the
	/// lit marker differs from profileTabPress.
	/// </summary>
	public void statTabPress()
	{
		profileTab.SetActive(value: true);
		giftTab.SetActive(value: false);
		awardTab.SetActive(value: false);
		photoTab.SetActive(value: false);
		m_content.statTabPress();
		profileSelection.SetActive(value: false);
		giftSelection.SetActive(value: false);
		awardSelection.SetActive(value: false);
		photoSelection.SetActive(value: false);
		statSelection.SetActive(value: true);
		historySelection.SetActive(value: false);
	}

	public void historyTabPress()
	{
		profileTab.SetActive(value: true);
		giftTab.SetActive(value: false);
		awardTab.SetActive(value: false);
		photoTab.SetActive(value: false);
		m_content.historyTabPress();
		profileSelection.SetActive(value: false);
		giftSelection.SetActive(value: false);
		awardSelection.SetActive(value: false);
		photoSelection.SetActive(value: false);
		statSelection.SetActive(value: false);
		historySelection.SetActive(value: true);
	}
}
