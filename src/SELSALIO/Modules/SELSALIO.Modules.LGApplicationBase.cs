/*
 * Builds and owns the application's service modules: session, storage, contact, bank, news, modal
 * manager and navigator. onCreate builds them in order and onStart starts the navigator and
 * subscribes to session open and close events. onUpdate ticks the modules, with storage and
 * session throttled, and onStop and onDestroy undo this work. On session open, the code keeps a
 * per-user launch count in a file and reopens the contact module. Static members hold the current
 * theme color, art and gradient keys, shared by all instances and checked against the static
 * g_base lists, and serve the matching theme sprites.
 */
using System;
using System.Collections.Generic;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Common.File;
using SELSALIO.Models;
using SELSALIO.Modules.Chat;
using SELSALIO.Modules.Bank;
using SELSALIO.Modules.News;
using SELSALIO.Modules.Navigator;
using SELSALIO.Modules.Modal;
using SELSALIO.Modules.Prefab;
using SELSALIO.Modules.Storage;
using UnityEngine;

namespace SELSALIO.Modules
{
	public class LGApplicationBase : LGApplication
	{
		/// <summary>
		/// Alpha values for each UI theme element. Every value shown lies between 0.15 and 1.00.
		/// </summary>
		public const float uiThemeDefaultAlpha = 1.00f;
		public const float uiThemePanelSimpleAlpha = 0.15f;
		public const float uiThemePanelTitleAlpha = 0.45f;
		public const float uiThemePanelOverlayAlpha = 0.15f;
		public const float uiThemePanelLobbyAlpha = 0.65f;
		public const float uiThemePanelHighlightAlpha = 0.25f;
		public const float uiThemePanelSelectionAlpha = 0.55f;
		public const float uiThemeCellSimpleAlpha = 0.30f;
		public const float uiThemeCellOverlayAlpha = 0.15f;
		public const float uiThemeCellOHighlightAlpha = 0.40f;
		public const float uiThemeCellOSelectionAlpha = 0.55f;
		public const float uiThemeLogoAlpha = 1.00f;
		public const float uiThemeLogoNavbarAlpha = 1.00f;
		public const float uiThemeBackgroundAlpha = 1.00f;
		public const float uiThemeBackgroundArtAlpha = 0.85f;
		public const float uiThemeBackgroundGradientAlpha = 0.75f;
		public const float uiThemeStatusbarAlpha = 1.00f;
		public const float uiThemeNavbarAlpha = 1.00f;
		public const float uiThemeToolbarAlpha = 1.00f;
		public const float uiThemeModalAlpha = 1.00f;
		public const float uiThemeModalGradientAlpha = 0.25f;
		public const float uiThemeButtonNormalAlpha = 1.00f;
		public const float uiThemeButtonActiveAlpha = 1.00f;
		public const float uiThemeButtonPressedAlpha = 1.00f;
		public const float uiThemeButtonDisabledAlpha = 1.00f;
		public const float uiThemeSelectableHighlightAlpha = 0.15f;
		public const float uiThemeTextNormalAlpha = 1.00f;
		public const float uiThemeTextActiveAlpha = 1.00f;
		public const float uiThemeTextPressedAlpha = 1.00f;
		public const float uiThemeTextDisabledAlpha = 1.00f;
		public const float uiThemeToggleAreaAlpha = 1.00f;
		public const float uiThemeToggleHandleAlpha = 1.00f;
		public const float uiThemeToggleLightAlpha = 0.60f;
		/// <summary>
		/// Saturation values for each UI theme element. Every value shown lies between 0.35 and
		/// 1.00.
		/// </summary>
		public const float uiThemeDefaultSaturation = 0.70f;
		public const float uiThemePanelSimpleSaturation = 0.95f;
		public const float uiThemePanelTitleSaturation = 0.95f;
		public const float uiThemePanelOverlaySaturation = 0.95f;
		public const float uiThemePanelLobbySaturation = 0.80f;
		public const float uiThemePanelHighlightSaturation = 0.95f;
		public const float uiThemePanelSelectionSaturation = 0.85f;
		public const float uiThemeLogoSaturation = 0.60f;
		public const float uiThemeLogoNavbarSaturation = 0.80f;
		public const float uiThemeBackgroundSaturation = 0.75f;
		public const float uiThemeBackgroundArtSaturation = 0.95f;
		public const float uiThemeBackgroundGradientSaturation = 0.95f;
		public const float uiThemeStatusbarSaturation = 0.55f;
		public const float uiThemeNavbarSaturation = 0.55f;
		public const float uiThemeToolbarSaturation = 0.55f;
		public const float uiThemeModalSaturation = 0.60f;
		public const float uiThemeModalGradientSaturation = 1.00f;
		public const float uiThemeButtonNormalSaturation = 0.70f;
		public const float uiThemeButtonActiveSaturation = 0.80f;
		public const float uiThemeButtonPressedSaturation = 1.00f;
		public const float uiThemeButtonDisabledSaturation = 0.55f;
		public const float uiThemeSelectableHighlightSaturation = 1.00f;
		public const float uiThemeTextNormalSaturation = 0.70f;
		public const float uiThemeTextActiveSaturation = 0.80f;
		public const float uiThemeTextPressedSaturation = 0.35f;
		public const float uiThemeTextDisabledSaturation = 0.55f;
		public const float uiThemeToggleAreaSaturation = 0.70f;
		public const float uiThemeToggleHandleSaturation = 0.70f;
		public const float uiThemeToggleLightSaturation = 1.00f;
		/// <summary>
		/// Fallback keys used when a requested color, art or gradient is not in its allowed list.
		/// They are also the sprite names looked up in the "theme" group.
		/// </summary>
		public const string uiThemeColorDefault = "ui_theme_color_default";
		public const string uiThemeArtDefault = "ui_theme_art_3";
		public const string uiThemeGradientDefault = "ui_theme_gradient_3";
		/// <summary>
		/// Event name that setThemeColor and setThemeArt send after changing their key, with the
		/// application as the sender.
		/// </summary>
		public const string eventThemeChange = "/event/application/theme_change";
		/// <summary>
		/// Service modules owned by this instance. They are null until onCreate builds them and
		/// null again after onDestroy, so the accessors below return null outside that span.
		/// </summary>
		protected LGStorage m_storage;
		protected LGContact m_contact;
		protected SELSALIO.Modules.Session.LGSession m_session;
		protected LGBank m_bank;
		protected LGNews m_news;
		protected EVRONIANavigator m_navigator;
		protected EVRONIAModalManager m_modalmanager;
		/// <summary>
		/// Update times of the last storage and session ticks. Because they start at 0, the first
		/// onUpdate whose now is at or past the delta ticks that module.
		/// </summary>
		private long prevTimeForStorage = 0;
		private long prevTimeForSession = 0;
		/// <summary>
		/// Minimum gap between storage ticks and between session ticks, measured in the same units
		/// as onUpdate's now argument.
		/// </summary>
		private long deltaTimeForStorage = 400;
		private long deltaTimeForSession = 500;
		/// <summary>
		/// Current theme keys. They are static, so every instance, the static setters and the
		/// sprite getters share them, and they stay null until a setter runs.
		/// </summary>
		private static string g_baseColor;
		private static string g_baseArt;
		private static string g_baseGradient;
		/// <summary>
		/// Allowed theme keys. These lists must be filled before any setter is called, because the
		/// setters look the requested key up in them.
		/// </summary>
		public static List<string> g_baseColors; // colors
		public static List<string> g_baseArts; // arts
		public static List<string> g_baseGradients; // gradients
		/// <summary>
		/// Leaves every module null; the modules are built only in onCreate.
		/// </summary>
		public LGApplicationBase()
		{
			m_storage = null;
			m_contact = null;
			m_session = null;
			m_bank = null;
			m_news = null;
			m_navigator = null;
			m_modalmanager = null;
		}
		/// <summary>
		/// Builds the modules in a fixed order and returns false at the first one whose create
		/// fails. Modules built before the failure stay assigned, and onDestroy's null checks
		/// release them. The modal manager and navigator are placed under root()'s ModalPlace and
		/// NavigatorPlace.
		/// </summary>
		protected override bool onCreate()
		{
			if (!base.onCreate()) 
			{
				return false;
			}
			m_session = new SELSALIO.Modules.Session.LGSession();
			if (!m_session.create()) 
			{
				logMsg("create session failed");
				return false;
			}
			m_storage = new LGStorage();
			if (!m_storage.create()) 
			{
				logMsg("create storage failed");
				return false;
			}
			m_contact = new LGContact();
			if (!m_contact.create()) 
			{
				logMsg("create contact failed");
				return false;
			}
			m_bank = new LGBank();
			if (!m_bank.create()) 
			{
				logMsg("create bank failed");
				return false;
			}
			m_news = new LGNews();
			if (!m_news.create()) 
			{
				logMsg("create news failed");
				return false;
			}
			m_modalmanager = new EVRONIAModalManager(root().ModalPlace);
			if (!m_modalmanager.create()) 
			{
				logMsg("create modalmanager failed");
				return false;
			}
			m_navigator = new EVRONIANavigator(root().NavigatorPlace);
			if (!m_navigator.create()) 
			{
				logMsg("create navigator failed");
				return false;
			}
			return true;
		}
		/// <summary>
		/// Destroys the navigator first and the session last, skipping any module that was never
		/// built. Each field is nulled, so a repeated call skips that module, and the base teardown
		/// runs after all of them.
		/// </summary>
		protected override void onDestroy() 
		{
			if (m_navigator != null)
			{
				m_navigator.destroy();
				m_navigator = null;
			}
			if (m_modalmanager != null)
			{
				m_modalmanager.destroy();
				m_modalmanager = null;
			}
			if (m_bank != null)
			{
				m_bank.destroy();
				m_bank = null;
			}
			if (m_news != null)
			{
				m_news.destroy();
				m_news = null;
			}
			if (m_contact != null) 
			{
				m_contact.destroy();
				m_contact = null;
			}
			if (m_storage != null)
			{
				m_storage.destroy();
				m_storage = null;
			}
			if (m_session != null) 
			{
				m_session.destroy();
				m_session = null;
			}
			base.onDestroy();
		}
		/// <summary>
		/// Returns the owned modules through the base-class accessors, so other code reaches them
		/// as LGApplication.app().modalmanager() and similar calls.
		/// </summary>
		public override LGStorage storage()
		{
			return m_storage;
		}
		public override LGContact contact()
		{
			return m_contact;
		}
		public override SELSALIO.Modules.Session.LGSession session()
		{
			return m_session;
		}
		public override LGBank bank()
		{
			return m_bank;
		}
		public override LGNews news()
		{
			return m_news;
		}
		public override EVRONIANavigator navigator()
		{
			return m_navigator;
		}
		public override EVRONIAModalManager modalmanager()
		{
			return m_modalmanager;
		}
		/// <summary>
		/// Starts the navigator after the base start and install tracking. If the navigator fails,
		/// the method returns false before the session handlers are subscribed, so onSessionOpen
		/// and onSessionClose never run.
		/// </summary>
		protected override bool onStart()
		{
			if (!base.onStart()) 
			{
				return false;
			}
			m_tracker.trackInstall();
			if (!m_navigator.start(5, 0)) 
			{
				logMsg("start navigator failed");
				return false;
			}
			eventSign("/event/session/open", onSessionOpen);
			eventSign("/event/session/close", onSessionClose);
			return true;
		}
		/// <summary>
		/// Reverses onStart: stops the navigator and session, then unsubscribes the same handlers.
		/// It uses m_navigator and m_session directly, so it expects onCreate to have succeeded.
		/// </summary>
		protected override void onStop() 
		{
			m_navigator.stop();
			m_session.stop();
			eventUnsign("/event/session/open", onSessionOpen);
			eventUnsign("/event/session/close", onSessionClose);
			base.onStop();
		}
		public virtual void onEvent(object o)
		{
		}
		/// <summary>
		/// Handles the hardware back key in three cases. While the wait modal shows, only a double
		/// press quits the app. Otherwise, if an EVRONIAModal is open, a single press goes to the
		/// topmost modal at index modalCount()-1 (with three modals, index 2). With no modal open,
		/// a double press goes to the navigator, a single press steps back only when more than two
		/// scenes are stacked, and a call with neither flag set opens the exit modal.
		/// </summary>
		protected override void onEscape(bool buttonHardBackPress, bool buttonHardBackDoublePress)
		{
			if (modalmanager().isModalWaitShow() == true)
			{
				if (buttonHardBackDoublePress == true)
				{
					logMsg("application exit");
					Application.Quit();
				}
			}
			else 
			if (modalmanager().isModal(typeof(EVRONIAModal)) == true)
			{
				if (buttonHardBackPress == true)
				{
					modalmanager().modalGet(LGApplication.app().modalmanager().modalCount()-1).onHardBackButtonPress();
				}
			}
			else 
			{
				if (buttonHardBackDoublePress == true)
				{
					navigator().onDoubleHardBackButtonPress();
				}
				else
				if (buttonHardBackPress == true)
				{
					// With two scenes or fewer, a single press does nothing.
					if (navigator().sceneCount() > 2)
					{
						navigator().onHardBackButtonPress();
					}
				}
				else 
				{
					modalmanager().modalShow(typeof(EVRONIAModalExit), null, true);
				}
			}
		}
		/// <summary>
		/// Wake and sleep are no-ops at this level.
		/// </summary>
		public override void onWake()
		{
			
		}
		public override void onSleep() {
			
		}
		/// <summary>
		/// Returns early until the app is both active and created, which keeps the module calls
		/// from running before onCreate. Contact, navigator and modal manager tick on every call,
		/// while storage and session tick only when enough time has passed. Example: with a storage
		/// delta of 400 and the last tick at 1000, a call at 1300 skips, and a call at 1400 ticks
		/// and records 1400.
		/// </summary>
		protected override void onUpdate(long now)
		{
			if (!isActive() || !isCreate())
			{
				return;
			}
			base.onUpdate(now);
			m_contact.update();
			if (now - prevTimeForStorage >= deltaTimeForStorage)
			{
				prevTimeForStorage = now;
				m_storage.update();
			}
			if (now - prevTimeForSession >= deltaTimeForSession)
			{
				prevTimeForSession = now;
				m_session.update();
			}
			m_navigator.update();
			m_modalmanager.update();
		}
		/// <summary>
		/// Does nothing if the open event carries an error. Otherwise it keeps a launch counter in
		/// a file keyed by m_version and the current user's id. A count loaded as 3 becomes 4 and
		/// is saved; a failed load starts from 0, so the first saved value is 1. It then reopens
		/// the contact module for that user and requests its info.
		/// </summary>
		protected void onSessionOpen(LGEvent e)
		{
			if (e.isError())
			{
				return;
			}
			LGFileString fString = new LGFileString();
			if (fString.load("userData"+m_version+"/"+VELDETOUser.lgMe().m_id.ToString()+"/launchCount"))
			{
				string tempString = fString.contentString();
				m_launchCount = LGCommon.stringToInt(tempString);
			}
			else
			{
				m_launchCount = 0;
			}
			m_launchCount++;
			fString.contentStringSet(m_launchCount.ToString());
			fString.save("userData"+m_version+"/"+VELDETOUser.lgMe().m_id.ToString()+"/launchCount");
			m_contact.reopen(VELDETOUser.lgMe().m_id, true);
			m_contact.info();
		}
		/// <summary>
		/// Closes the contact module on session close without checking the event for an error.
		/// </summary>
		protected void onSessionClose(LGEvent e)
		{
			m_contact.close();
		}
		/// <summary>
		/// Loads the sound and option flags from per-user files named by the session id. Values are
		/// stored inverted: a parsed 1 reads as false and any other value reads as true.
		/// </summary>
		public override void readUser()
		{
			string filePath = "userData/user"+session().id().ToString()+"/sound";
			LGFileString file = new LGFileString();
			file.load(filePath);
			String contentString = file.contentString();
			m_sound = (LGCommon.stringToInt(contentString) != 1 ? true : false);
			filePath = "userData/user"+session().id().ToString()+"/option";
			LGFileString file2 = new LGFileString();
			file2.load(filePath);
			contentString = file2.contentString();
			m_option = (LGCommon.stringToInt(contentString) != 1 ? true : false);
		}
		/// <summary>
		/// Writes the same files with the inverted encoding that readUser expects: true is saved as
		/// "0" and false as "1".
		/// </summary>
		public override void saveUser()
		{
			string filePath = "userData/user"+session().id().ToString()+"/sound";
			LGFileString file = new LGFileString();
			file.contentStringSet(m_sound == true ? "0" : "1");
			file.save(filePath);
			filePath = "userData/user"+session().id().ToString()+"/option";
			LGFileString file2 = new LGFileString();
			file2.contentStringSet(m_option == true ? "0" : "1");
			file2.save(filePath);
		}
		/// <summary>
		/// Refreshes both flags from the per-user files on every call before returning the base
		/// value.
		/// </summary>
		public override bool option()
		{
			this.readUser();
			return base.option();
		}
		/// <summary>
		/// Sets the flag in the base first, so saveUser writes the new value.
		/// </summary>
		public override void setOption(bool o)
		{
			base.setOption(o);
			this.saveUser();
		}
		/// <summary>
		/// Sets the color and then the art. Each setter sends its own theme-change event, so
		/// listeners receive two events.
		/// </summary>
		public static void setTheme(string color, string art)
		{
			setThemeColor(color);
			setThemeArt(art);
		}
		/// <summary>
		/// Keeps the color only if it appears in g_baseColors; otherwise it uses
		/// uiThemeColorDefault. It then notifies listeners and writes the chosen key to an app-wide
		/// file.
		/// </summary>
		public static void setThemeColor(string color)
		{		
			g_baseColor = (g_baseColors.IndexOf(color) >= 0 ? color : uiThemeColorDefault);
			LGApplication.app().eventSend(eventThemeChange, LGApplication.app(), 0L);
			LGApplication.writeString("userData/themeColor", g_baseColor);
		}
		public static void setThemeArt(string art)
		{		
			g_baseArt = (g_baseArts.IndexOf(art) >= 0 ? art : uiThemeArtDefault);
			LGApplication.app().eventSend(eventThemeChange, LGApplication.app(), 0L);
			LGApplication.writeString("userData/themeArt", g_baseArt);
		}
		/// <summary>
		/// Checks the gradient the same way as color and art, but only keeps it in memory: no event
		/// is sent and nothing is written.
		/// </summary>
		public static void setThemeGradient(string gradient)
		{		
			g_baseGradient = (g_baseGradients.IndexOf(gradient) >= 0 ? gradient : uiThemeGradientDefault);
		}
		/// <summary>
		/// After the app-wide write, also writes the chosen color, which may be the default, to the
		/// given user's file.
		/// </summary>
		public static void setThemeColorForUser(string color, int userId)
		{
			setThemeColor(color);
			LGApplication.writeString("userData/user"+userId.ToString()+"/themeColor", g_baseColor);
		}
		public static void setThemeArtForUser(string art, int userId)
		{
			setThemeArt(art);
			LGApplication.writeString("userData/user"+userId.ToString()+"/themeArt", g_baseArt);
		}
		/// <summary>
		/// Only calls setThemeGradient; nothing is written for the user.
		/// </summary>
		public static void setThemeGradientForUser(string gradient, int userId)
		{
			setThemeGradient(gradient);
		}
		public static string themeColor()
		{
			return (g_baseColor);
		}
		public static string themeArt()
		{
			return (g_baseArt);
		}
		/// <summary>
		/// Sprite getters look up the current key in the "theme" group of the sprite storage.
		/// Before any setter runs, that key is null.
		/// </summary>
		public static Sprite themeColorSprite()
		{
			return (EVRONIASpriteStorage.getInstance().getSprite("theme", g_baseColor));
		}
		public static Sprite themeArtSprite()
		{
			return (EVRONIASpriteStorage.getInstance().getSprite("theme", g_baseArt));
		}
		public static Sprite themeBackSprite()
		{
			return (EVRONIASpriteStorage.getInstance().getSprite("theme", g_baseGradient));
		}
	}
}
