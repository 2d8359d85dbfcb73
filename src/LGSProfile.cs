/*
 * Scene that shows the signed-in user's profile, with tabs for profile, gifts, awards and photos.
 * Stat and history are views inside the profile content. On creation it instantiates the profile
 * content for VELDETOUser.lgMe(). It builds the award, gift and photo panels only when both their
 * place and prefab are assigned. Scene open, close and destroy are passed on to the profile
 * content. Tab presses toggle four panel roots and six selection markers, and stat and history
 * keep the profile panel active while the content picks its inner panel.
 */
using BestHTTP;
using SELSALIO.Models;
using SELSALIO.Modules.Navigator;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using SELSALIO.Common.Photo;

public class LGSProfile : EVRONIASceneBase {
	[SerializeField] protected RectTransform profilePlace = null;
	[SerializeField] protected RectTransform giftPlace = null;
	[SerializeField] protected RectTransform awardPlace = null;
	[SerializeField] protected RectTransform photoPlace = null;
	[SerializeField] protected GameObject profileTab = null;
	[SerializeField] protected GameObject giftTab = null;
	[SerializeField] protected GameObject awardTab = null;
	[SerializeField] protected GameObject photoTab = null;
	[SerializeField] protected EVRONIAObject profilePrefab = null;
	[SerializeField] protected EVRONIAObject giftPrefab = null;
	[SerializeField] protected EVRONIAObject awardPrefab = null;
	[SerializeField] protected EVRONIAObject photoPrefab = null;
	[SerializeField] protected GameObject profileSelection = null;
	[SerializeField] protected GameObject giftSelection = null;
	[SerializeField] protected GameObject awardSelection = null;
	[SerializeField] protected GameObject photoSelection = null;
	[SerializeField] protected GameObject statSelection = null;
	[SerializeField] protected GameObject historySelection = null;
	[SerializeField] protected Text profileLabel = null;
	[SerializeField] protected Text giftLabel = null;
	[SerializeField] protected Text awardLabel = null;
	[SerializeField] protected Text photoLabel = null;
	[SerializeField] protected Text statLabel = null;
	[SerializeField] protected Text historyLabel = null;

	/// <summary>
	/// Created in OnLGSceneCreate. The lifecycle methods check it for null, but the tab methods
	/// call it directly.
	/// </summary>
	protected EVRONIABaseProfile m_content = null;
	/// <summary>
	/// Gift list; onBuyFin replaces it with a new instance after each presented gift.
	/// </summary>
	protected EVRONIAUserPresentList m_list = null;
	protected EVRONIAUserAwardList m_award = null;
	[SerializeField] protected EVRONIAProfileRightPanel m_contacts = null;

	//====================================================
	protected override void OnLGSceneCreate() {
		base.OnLGSceneCreate();

		disableProfileButton();

		setCaption(localizable("profile.title_profile", "Profile"));
		m_content = profilePrefab.instantiate<EVRONIABaseProfile>(profilePlace);
		// The user is set here, and the award, gift and photo panels below all read it back from
		// m_content.m_user.
		m_content.m_user = VELDETOUser.lgMe();
		m_content.create(m_layout);

		//Awards
		if(awardPlace != null && awardPrefab != null) {
			m_award = awardPrefab.instantiate<EVRONIAUserAwardList>(awardPlace);
			VELDETOUser user = m_content.m_user;
			// A null user falls back to lgMe(). The award notification is turned off only when the
			// awards shown are the signed-in user's own.
			if(user == null || user == VELDETOUser.lgMe()) {
				user = VELDETOUser.lgMe();
				turnOffAwardNotification();
			}
			m_award.setUser(user, this);
		}

		//Gifts
		if(giftPlace != null && giftPrefab != null) {
			m_list = giftPrefab.instantiate<EVRONIAUserPresentList>(giftPlace);
			VELDETOUser user = m_content.m_user;
			// Hooking onBuyFin means a presented gift rebuilds this list.
			m_list.onGiftPresented = onBuyFin;
			m_list.setUser(user, this);
		}

		//Photos
		if(photoPlace != null && photoPrefab != null) {
			var content = photoPrefab.instantiate<EVRONIAUserPhoto>(photoPlace);
			VELDETOUser user = m_content.m_user;
			content.sceneCreate(user, m_layout);
		}

		// Every label is optional, and each gets its text from localizable with its own key.
		if(profileLabel != null) {
			profileLabel.text = localizable("profile.tab_profile", "Profile");
		}
		if(giftLabel != null) {
			giftLabel.text = localizable("profile.tab_gift", "Profile");
		}
		if(awardLabel != null) {
			awardLabel.text = localizable("profile.tab_award", "Profile");
		}
		if(photoLabel != null) {
			photoLabel.text = localizable("profile.tab_photo", "Profile");
		}
		if(statLabel != null) {
			statLabel.text = localizable("profile.tab_stat", "Profile");
		}
		if(historyLabel != null) {
			historyLabel.text = localizable("profile.tab_history", "Profile");
		}

		if(m_contacts != null) {
			// The contacts panel is opened first and then updated with false.
			m_contacts.m_contacts.contactOpen();
			m_contacts.m_contacts.contactUpdate(false);
		}
	}

	/// <summary>
	/// Rebuilds the gift list rather than updating it. The old list object is destroyed, and a
	/// fresh one gets the same callback and user. Then the presents sub-tab is selected, and the
	/// user's gift data is expired and queried again. This callback is only ever hooked when
	/// giftPrefab and giftPlace were set, so both are available here.
	/// </summary>
	protected void onBuyFin(VELDETOUserGift ug) {
		Destroy(m_list.gameObject);
		m_list = giftPrefab.instantiate<EVRONIAUserPresentList>(giftPlace);
		VELDETOUser user = m_content.m_user;
		m_list.onGiftPresented = onBuyFin;
		m_list.setUser(user, this);
		giftPresentTabPress();
		user.giftExpire();
		user.queryGiftStat();
	}

	//------------------------------------------------------
	protected override void OnLGSceneOpen() {
		base.OnLGSceneOpen();
		// m_help is set again on every open, after the base open has run.
		m_help = "Status";
		if(m_content != null) {
			m_content.open();
		}
	}

	protected override void OnLGSceneClose() {
		// The content closes before the base close. Destroy uses the same order, and the content's
		// destroy also closes it.
		if(m_content != null) {
			m_content.close();
		}
		base.OnLGSceneClose();
	}

	protected override void OnLGSceneDestroy() {
		if(m_content != null) {
			m_content.destroy();
		}
		base.OnLGSceneDestroy();
	}

	/// <summary>
	/// These empty overrides make the profile buttons do nothing while this profile scene is shown.
	/// </summary>
	protected override void onToolbarProfileButtonPress() { }

	protected override void onNavbarProfileButtonPress() { }
	//------------------------------------------------------
	public void profileTabPress() {
		profileTab.SetActive(true);
		giftTab.SetActive(false);
		awardTab.SetActive(false);
		photoTab.SetActive(false);

		m_content.profileTabPress();

		profileSelection.SetActive(true);
		giftSelection.SetActive(false);
		awardSelection.SetActive(false);
		photoSelection.SetActive(false);
		statSelection.SetActive(false);
		historySelection.SetActive(false);
	}

	/// <summary>
	/// The photo panel was built once in OnLGSceneCreate; this method only shows it and its marker.
	/// </summary>
	public void photoTabPress() {
		profileTab.SetActive(false);
		giftTab.SetActive(false);
		awardTab.SetActive(false);
		photoTab.SetActive(true);


		profileSelection.SetActive(false);
		giftSelection.SetActive(false);
		awardSelection.SetActive(false);
		photoSelection.SetActive(true);
		statSelection.SetActive(false);
		historySelection.SetActive(false);
	}

	public void giftTabPress() {
		// Gift content already exists from creation, so showing the tab is only a visibility
		// change.
		profileTab.SetActive(false);
		giftTab.SetActive(true);
		awardTab.SetActive(false);
		photoTab.SetActive(false);

		profileSelection.SetActive(false);
		giftSelection.SetActive(true);
		awardSelection.SetActive(false);
		photoSelection.SetActive(false);
		statSelection.SetActive(false);
		historySelection.SetActive(false);
	}

	/// <summary>
	/// Acts only when the gift list is an EVRONIAUserGiftPresent; any other list type ignores the call.
	/// </summary>
	public void giftPresentTabPress() {
		if(m_list as EVRONIAUserGiftPresent != null) {
			(m_list as EVRONIAUserGiftPresent).presentsTabPress();
		}
	}

	public void awardTabPress() {
		// Like the gift tab, the award list was built at creation; here only its root and marker
		// are switched on.
		profileTab.SetActive(false);
		giftTab.SetActive(false);
		awardTab.SetActive(true);
		photoTab.SetActive(false);

		profileSelection.SetActive(false);
		giftSelection.SetActive(false);
		awardSelection.SetActive(true);
		photoSelection.SetActive(false);
		statSelection.SetActive(false);
		historySelection.SetActive(false);
	}

	/// <summary>
	/// Stat is a view inside the profile panel. The profile root stays active, m_content switches
	/// its inner panel, and the stat marker is lit instead of the profile one.
	/// </summary>
	public void statTabPress() {
		profileTab.SetActive(true);
		giftTab.SetActive(false);
		awardTab.SetActive(false);
		photoTab.SetActive(false);

		m_content.statTabPress();

		profileSelection.SetActive(false);
		giftSelection.SetActive(false);
		awardSelection.SetActive(false);
		photoSelection.SetActive(false);
		statSelection.SetActive(true);
		historySelection.SetActive(false);
	}

	public void historyTabPress() {
		// History follows the same pattern as stat: the profile root is kept and the content shows
		// its history panel.
		profileTab.SetActive(true);
		giftTab.SetActive(false);
		awardTab.SetActive(false);
		photoTab.SetActive(false);

		m_content.historyTabPress();

		profileSelection.SetActive(false);
		giftSelection.SetActive(false);
		awardSelection.SetActive(false);
		photoSelection.SetActive(false);
		statSelection.SetActive(false);
		historySelection.SetActive(true);
	}
	//------------------------------------------------------
	protected override void onScreen(float screenWidth, float screenHeight) {
		// Only the award list reacts to screen changes, and the width and height passed in are not
		// used.
		if(m_award != null) {
			m_award.onScreen();
		}
	}
}
