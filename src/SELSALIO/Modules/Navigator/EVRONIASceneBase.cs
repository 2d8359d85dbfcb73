/*
 * A scene owned by a navigator builds its layout from a prefab, places itself inside that layout,
 * and moves through a guarded lifecycle: create, open, show begin and end, hide begin and end,
 * close, and destroy. Each public lifecycle call checks the created, opened, showing and hiding
 * flags, so repeated or out-of-order calls return early. After the checks it calls a protected
 * virtual hook for subclasses. Navbar and toolbar handlers switch scenes by name through the
 * navigator. The button helpers and caption setter forward to the layout, and the sleep, wake and
 * connection calls forward to empty hooks.
 */
using System;
using UnityEngine;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Modules.Modal;
using SELSALIO.Models;

namespace SELSALIO.Modules.Navigator {
public class EVRONIASceneBase : EVRONIAObject {
	[HideInInspector]
	public LGNavigatorBase 	m_navigator;
	[HideInInspector]
	public EVRONIALayout		m_layout;

 	/// <summary>
 	/// Created is set by create and cleared only by destroy. Opened flips between open and close,
 	/// and destroy also clears it.
 	/// </summary>
 	protected bool		m_created;
	protected bool		m_opened;
	/// <summary>
	/// Showing is set only when show begin reaches the top scene and is read by show end. Hiding
	/// brackets hide begin to hide end.
	/// </summary>
	protected bool		m_showing;
	protected bool		m_hiding;
	/// <summary>
	/// Reset to "Help" on every open, before the open hook runs.
	/// </summary>
	public	string		m_help;
	public	bool		isCreated() { return m_created; }
	public	bool		isOpened() { return m_opened; }

	/// <summary>
	/// Only set here and never cleared. Acting on it is left to whatever reads isNeedsRemove.
	/// </summary>
	protected bool		m_needsRemove;
	public bool isNeedsRemove() { return m_needsRemove; }

	/// <summary>
	/// Returns false if a navigator is already set, so a scene is constructed at most once. The
	/// EVRONIASceneLayout component must be present, or the GetComponent access throws.
	/// </summary>
	public bool construct(LGNavigatorBase navigator, string name, System.Object context) {
		if (m_navigator != null) {
			return false;
		}

		logMsg("construct '" + name + "' " + m_uniqueId);
		m_navigator				= navigator;
		m_created				= false;
		m_opened				= false;
		gameObject.name			= name + " scene";

		m_context 				= context;

		// The layout prefab comes from the EVRONIASceneLayout component, which must be on the same
		// object. The layout is built before the scene is reparented, because the scene needs
		// mainContentPlace as its parent.
		var 	layoutObject = GetComponent<EVRONIASceneLayout>().m_layout.instantiate();
		m_layout = layoutObject.GetComponent<EVRONIALayout>();
		m_layout.construct(this);
		m_layout.name			= name;

		// The layout sits under the navigator's scene place and the scene sits under the layout's
		// content place. Passing false keeps each transform's local values.
		layoutObject.transform.SetParent(m_navigator.m_scenePlace, false);
		transform.SetParent(m_layout.mainContentPlace, false);

		// The subclass hook runs after parenting, so it sees the final hierarchy.
		onConstruct();

		return true;
	}

	protected virtual void onConstruct() {
	}

	/// <summary>
	/// Skips the call until construct has set m_layout. When both layout and scene are awake and
	/// not yet created, the scene is created and then opened at once.
	/// </summary>
	public override void onAwake(EVRONIAObject o) {
		if(m_layout == null) return;

		if(m_layout.isAwake() && isAwake() && !m_created) {
			LGSceneCreate();
			LGSceneOpen();
		}
	}

	protected virtual void 	onSleepTry()		{}
	protected virtual void 	onSleep()			{}
	protected virtual void 	onWakeTry()			{}
	protected virtual void 	onWake()			{}

	protected virtual void 	onDisconnectTry()	{}
	protected virtual void 	onDisconnect()		{}
	protected virtual void 	onReconnectTry()	{}
	protected virtual void 	onReconnect()		{}

	protected virtual void 	onAppWake()			{}
	protected virtual void 	onAppSleep()		{}

	/// <summary>
	/// These forwarders keep no state and check no flags, so they reach the hooks in any lifecycle
	/// state.
	/// </summary>
	public void sleepTry() {
		onSleepTry();
	}
	public void sleep() {
		onSleep();
	}

	public void wakeTry() {
		onWakeTry();
	}
	public void wake() {
		onWake();
	}

	public void disconnectTry() {
		onDisconnectTry();
	}
	public void disconnect() {

		onDisconnect();
	}
	public void reconnectTry() {
		onReconnectTry();
	}
	public void reconnect() {
		onReconnect();
	}

	public void appWake() {
		onAppWake();
	}

	public void appSleep() {
		onAppSleep();
	}

	/// <summary>
	/// Runs once and only while awake. The screen subscription is made before the hook, and
	/// destroy's unsign removes it.
	/// </summary>
	public void LGSceneCreate() {
		if(m_created) return;
		if(!isAwake()) return;

		eventSign("/event/application/screen", onScreenEvent);
		m_created = true;

		logMsg("scene create '" + gameObject.name + "'", "blue");
		OnLGSceneCreate();
	}
	protected virtual void OnLGSceneCreate() {
	}

	/// <summary>
	/// Requires create first. The subclass hook runs before the layout is told the scene opened.
	/// </summary>
	public void LGSceneOpen() {
		if(!m_created) return;
		if(m_opened) return;

		m_opened = true;

		logMsg("scene open '" + gameObject.name + "'", "blue");
		m_help = "Help";

		OnLGSceneOpen();

		m_layout.sceneOpen();
	}
	protected virtual void OnLGSceneOpen() {
	}

	/// <summary>
	/// Runs in the reverse order of open: the layout is closed before the subclass hook.
	/// </summary>
	public void LGSceneClose() {
		if(!m_created) return;
		if(!m_opened) return;

		m_opened = false;

		logMsg("scene close '" + gameObject.name + "'", "blue");
		m_layout.sceneClose();

		OnLGSceneClose();
	}
	protected virtual void OnLGSceneClose() {
	}

	/// <summary>
	/// Creates if needed, then continues only for the top scene in the navigator stack. For a scene
	/// below the top, showing stays false, so the matching show end returns early.
	/// </summary>
	public void LGSceneShowBegin() {
		LGSceneCreate();
		if(m_navigator.isLastSceneInStack(this)) {
			LGSceneOpen();
		} else {
			return;
		}
		m_showing = true;

		logMsg("scene show begin '" + gameObject.name + "'", "blue");
		OnLGSceneShowBegin();
	}
	protected virtual void OnLGSceneShowBegin() {
	}

	/// <summary>
	/// Open is retried here but returns early if already opened. The showing flag is cleared after
	/// the hook, so a second show end without a new show begin does nothing.
	/// </summary>
	public void LGSceneShowEnd() {
		LGSceneCreate();
		if(!m_showing) return;

		if(m_navigator.isLastSceneInStack(this)) {
			LGSceneOpen();
		}

		logMsg("scene show end '" + gameObject.name + "'", "blue");
		OnLGSceneShowEnd();
		m_showing = false;
	}
	protected virtual void OnLGSceneShowEnd() {
	}

	/// <summary>
	/// Repeat calls are ignored until hide end clears the flag. Picker modals are hidden through
	/// the modal manager before the subclass hook runs.
	/// </summary>
	public void LGSceneHideBegin() {
		if(m_hiding) return;

		m_hiding = true;

		LGApplication.app().modalmanager().modalHide(typeof(EVRONIAPickerBase), true);

		logMsg("scene hide begin '" + gameObject.name + "'", "blue");
		OnLGSceneHideBegin();
	}
	protected virtual void OnLGSceneHideBegin() {
	}

	/// <summary>
	/// Logs even when no hide is in progress. A completed begin and end pair leaves the scene
	/// closed but still created.
	/// </summary>
	public void LGSceneHideEnd() {
		logMsg("scene hide end '" + gameObject.name + "'", "blue");
		if(!m_hiding) return;

		OnLGSceneHideEnd();

		m_hiding = false;

		LGSceneClose();
	}
	protected virtual void OnLGSceneHideEnd() {
	}

	/// <summary>
	/// All four flags are cleared before the hook. Scheduled events and subscriptions are removed
	/// afterwards, and the layout object is destroyed. m_navigator is not cleared, so construct
	/// still returns false later.
	/// </summary>
	public void LGSceneDestroy() {
		if(!m_created) return;

		m_created = false;
		m_opened = false;
		m_showing = false;
		m_hiding = false;

		logMsg("scene destroy '" + gameObject.name + "'", "blue");
		OnLGSceneDestroy();

		eventUnscheduleAll();
		eventUnsignAll();
		UnityEngine.Object.Destroy(m_layout.gameObject);
	}
	protected virtual void OnLGSceneDestroy() {
	}

	protected virtual void onScreen(float screenWidth, float screenHeight) {
	}

	/// <summary>
	/// The event contents are ignored, and the current size is read from the application.
	/// </summary>
	protected void onScreenEvent(LGEvent e) {
		onScreen(LGApplication.app().width(), LGApplication.app().height());
	}

	public virtual void onHardBackButtonPress() {
		m_navigator.sceneBack(false);
	}

	/// <summary>
	/// Each handler navigates by scene name. The award and gift handlers pass the current user as
	/// the scene context.
	/// </summary>
	protected virtual void onNavbarProfileButtonPress() {
		m_navigator.gotoScene("LGSProfileMy");
	}
	protected virtual void onNavbarTopButtonPress() {
		m_navigator.gotoScene("LGSTop");
	}
	protected virtual void onNavbarBackButtonPress() {
		m_navigator.sceneBack(false);
	}
	protected virtual void onNavbarBankButtonPress() {
		m_navigator.gotoScene("LGSBank");
	}
	protected virtual void onNavbarAwardButtonPress() {
		m_navigator.gotoScene("LGSUserAward", VELDETOUser.lgMe());
	}
	protected virtual void onNavbarGiftButtonPress() {
		m_navigator.gotoScene("LGSUserGift", VELDETOUser.lgMe());
	}
	protected virtual void onNavbarMessageButtonPress() {
		m_navigator.gotoScene("LGSCommunication");
	}
	protected virtual void onNavbarInfoButtonPress() {
		m_navigator.gotoScene("LGSHelpTopic");
	}
	protected virtual void onNavbarOption1ButtonPress() {
	}

	protected virtual void onToolbarBankButtonPress() {
		m_navigator.gotoScene("LGSBank");
	}
	protected virtual void onToolbarProfileButtonPress() {
		m_navigator.gotoScene("LGSMiniProfileMy");
	}
	protected virtual void onToolbarInfoButtonPress() {
		m_navigator.gotoScene("LGSHelpTopic");
	}

	/// <summary>
	/// Public entry points delegate to the protected handlers, so subclasses can override either
	/// layer.
	/// </summary>
	public virtual void  backButtonPress() {onNavbarBackButtonPress();}
	public virtual void  messageButtonPress() {onNavbarMessageButtonPress();}
	public virtual void  bankButtonPress() {onNavbarBankButtonPress();}
	public virtual void  topButtonPress() {onNavbarTopButtonPress();}
	public virtual void  profileButtonPress() {onNavbarProfileButtonPress();}
	public virtual void  infoButtonPress() {onNavbarInfoButtonPress();}
	public virtual void  hardBackButtonPress() {onHardBackButtonPress();}

	/// <summary>
	/// The base scene leaves every notification toggle empty for subclasses to fill.
	/// </summary>
	public virtual void turnOnAwardNotification() { }
	public virtual void turnOffAwardNotification() { }

	public virtual void turnOnGiftNotification() { }
	public virtual void turnOffGiftNotification() { }

	public virtual void turnOnMessageNotification() { }
	public virtual void turnOffMessageNotification() { }

	/// <summary>
	/// These wrappers reach m_layout directly and need construct to have run first.
	/// </summary>
	protected virtual void setCaption(string text) {
		m_layout.setCaption(text);
	}

	protected virtual void hideBackButton() {
		m_layout.hideBackButton();
	}
	protected virtual void enableBackButton() {
		m_layout.enableBackButton();
	}
	public virtual void  disableBackButton() {
		m_layout.disableBackButton();
	}

	protected virtual void hideRotateButton() {
		m_layout.hideRotateButton();
	}
	protected virtual void enableRotateButton() {
		m_layout.enableRotateButton();
	}
	public virtual void  disableRotateButton() {
		m_layout.disableRotateButton();
	}

	protected virtual void hideAwardButton() {
		m_layout.hideAwardButton();
	}
	protected virtual void hideGiftButton() {
		m_layout.hideGiftButton();
	}
	protected virtual void hideMessageButton() {
		m_layout.hideMessageButton();
	}
	protected virtual void hideOptionButton() {
		m_layout.hideOptionButton();
	}

	protected virtual void showBackButton() {
		m_layout.showBackButton();
	}
	protected virtual void showRotateButton() {
		m_layout.showRotateButton();
	}
	protected virtual void showAwardButton() {
		m_layout.showAwardButton();
	}
	protected virtual void showGiftButton() {
		m_layout.showGiftButton();
	}
	protected virtual void showMessageButton() {
		m_layout.showMessageButton();
	}
	protected virtual void showOptionButton() {
		m_layout.showOptionButton();
	}

	protected virtual void disableBankButton() {
		m_layout.disableBankButton();
	}
	protected virtual void disableInfoButton() {
		m_layout.disableInfoButton();
	}
	protected virtual void disableProfileButton() {
		m_layout.disableProfileButton();
	}
	protected virtual void disableContactsButton() {
		m_layout.disableContactsButton();
	}
	protected virtual void enableBankButton() {
		m_layout.enableBankButton();
	}
	protected virtual void enableInfoButton() {
		m_layout.enableInfoButton();
	}
	protected virtual void enableProfileButton() {
		m_layout.enableProfileButton();
	}
	protected virtual void enableContactsButton() {
		m_layout.enableContactsButton();
	}

	/// <summary>
	/// Only marks the scene and does not touch the navigator stack.
	/// </summary>
	public void removeFromNavigator() {
		m_needsRemove = true;
	}

	/// <summary>
	/// The previous scene is looked up in the navigator's stack rather than stored on the scene.
	/// </summary>
	public EVRONIASceneBase prevScene() {
		return m_navigator.PrevSceneInStack();
	}
}

}
