/*
 * Shows one user's profile (m_user, from the base class) and lets the viewer change their relation
 * to that user. onCreate subscribes a handler to each of the user's data events and to contact
 * events, then open calls load, which sends the first queries. Each reply handler fills its part
 * of the UI, and most of them navigate to the error scene when the reply carries an error. Stats
 * and history are queried only on the first press of their tab, guarded by m_isStat and
 * m_isHistory. Spawned cells are kept in lists so every rebuild can destroy the old ones first,
 * and dropdown captions map back to game handles through statDictionary and historyDictionary.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using UnityEngine.UI;

using SELSALIO;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Models;
using SELSALIO.Config;
using SELSALIO.Modules.Chat;
using SELSALIO.Modules.Navigator;
using SELSALIO.Modules.Prefab;

/// <summary>
/// Profile panel built on EVRONIABaseProfile, which supplies m_user, m_layout, m_context,
/// localizable and event subscription.
/// </summary>
public class EVRONIAMiniProfileUser : EVRONIABaseProfile
{
	[SerializeField]
	protected EVRONIAObject AvatarPrefab = null;
	
	[SerializeField]
	protected EVRONIAObject flagPrefab = null;
	
	[SerializeField]
	protected EVRONIAObject relationPrefab = null;

	[SerializeField]
	protected EVRONIAObject projectPrefab = null;

	/// <summary>
	/// Cell prefabs are picked by i % Length, with i counting from 1, so consecutive rows alternate
	/// through the array. The array must not be empty, because the index divides by its length.
	/// </summary>
	[SerializeField]
	protected EVRONIAObject[] statPrefab = null;

	[SerializeField]
	protected EVRONIAObject[] gameStatPrefab = null;

	[SerializeField]
	protected EVRONIAObject[] historyPrefab = null;

	[SerializeField]
	protected EVRONIAObject[] historyAltPrefab = null;	

	[SerializeField]
	protected EVRONIAObject[] achievesPrefab = null;

	[SerializeField]
	protected RectTransform AvatarPlace = null;
	
	[SerializeField]
	protected RectTransform flagPlace = null;
	
	[SerializeField]
	protected RectTransform projectPlace = null;

	[SerializeField]
	protected RectTransform relationPlace = null;

	[SerializeField]
	protected RectTransform statPlace = null;	

	/// <summary>
	/// Stat cells currently under statPlace. They are destroyed and the list is cleared before each
	/// rebuild, so no stale rows pile up.
	/// </summary>
	protected List<EVRONIAStatCell> m_statCell;

	[SerializeField]
	protected Text statGameLabel = null;

	[SerializeField]
	protected RectTransform gameStatPlace = null;

	/// <summary>
	/// Cells currently under gameStatPlace, rebuilt the same way as m_statCell.
	/// </summary>
	protected List<PeltaTiatatCell> m_gameStatCell;

	[SerializeField]
	protected Text gameStatGameLabel = null;

	[SerializeField]
	protected RectTransform historyPlace = null;

	/// <summary>
	/// Game-history cells under historyPlace. Both onUserHistory and onHistoryChange clear them
	/// before rebuilding.
	/// </summary>
	protected List<EVRONIAHistoryCell> m_historyCell;

	[SerializeField]
    protected Text historyGameLabel = null;
	
	[SerializeField]
	protected Text historyDateLabel = null;
	
	[SerializeField]
    protected Text historyTimeLabel = null;
	
	[SerializeField]
    protected Text historyBetLabel = null;
	
	[SerializeField]
    protected Text historyRateLabel = null;


	[SerializeField]
	protected RectTransform historyAltPlace = null;

	/// <summary>
	/// Per-opponent summary cells under historyAltPlace.
	/// </summary>
	protected List<EVRONIAHistoryAltCell> m_historyAltCell;

	[SerializeField]
    protected Text historyAltGameLabel = null;

	[SerializeField]
    protected GameObject statGameTab = null;
	
	[SerializeField]
    protected GameObject gameStatTab = null;
	
	[SerializeField]
    protected Text statGameStatButton = null;
				
	[SerializeField]
    protected Text statGameGameButton = null;

	[SerializeField]
    protected Text gameStatStatButton = null;
				
	[SerializeField]
    protected Text gameStatGameButton = null;

	[SerializeField]
    protected Dropdown statDropdown = null;

	[SerializeField]
    protected Dropdown gameStatDropdown = null;

	/// <summary>
	/// Maps each stat dropdown caption (localized text) to a game handle or "all". Both
	/// statDropdown and gameStatDropdown look captions up here, and it is rebuilt on each game-stat
	/// reply. Two handles whose localized captions are equal would make Add throw.
	/// </summary>
	protected Dictionary<string, string> statDictionary;


	[SerializeField]
    protected GameObject historyGameTab = null;
	
	[SerializeField]
    protected GameObject historyAltTab = null;
	
	[SerializeField]
    protected Text historyGameGameButton = null;
	
	[SerializeField]
    protected Text historyGameAltButton = null;
	
	[SerializeField]
    protected Text historyAltGameButton = null;
	
	[SerializeField]
    protected Text historyAltAltButton = null;

	[SerializeField]
    protected Dropdown historyDropdown = null;

	[SerializeField]
    protected Dropdown historyAltDropdown = null;

	/// <summary>
	/// Caption-to-handle map shared by historyDropdown and historyAltDropdown, since both get the
	/// same option list.
	/// </summary>
	protected Dictionary<string, string> historyDictionary;
	
	[SerializeField]
    protected Text giftButtonLabel = null;
	
	[SerializeField]
    protected Text awardButtonLabel = null;
	
	[SerializeField]
    public Button giftButton = null;
	
	[SerializeField]
    public Button awardButton = null;
	
	[SerializeField]
    protected Text playTogetherButtonLabel = null;

	[SerializeField]
    protected Image playTogetherButtonIcon = null;
	
	[SerializeField]
	protected Button playTogetherButton = null;
	
	[SerializeField]
    protected Text giftButtonLabelExt = null;
	
	[SerializeField]
    protected Text awardButtonLabelExt = null;

    [SerializeField]
    protected Text achievesLabel = null;

	[SerializeField]
	protected Button FriendButton = null;
	
	[SerializeField]
	protected Button EnemyButton = null;
	
	[SerializeField]
	protected Button RemoveButton = null;
	
	[SerializeField]
	protected Button messageButton = null;
	
	[SerializeField]
	protected Button banButton = null;
	
	[SerializeField]
	protected Button unbanButton = null;

	[SerializeField]
	protected Button complaintButton = null;
		
	[SerializeField]
	protected Text FriendButtonLabel = null;
	
	[SerializeField]
	protected Text EnemyButtonLabel = null;
	
	[SerializeField]
	protected Text RemoveButtonLabel = null;
	
	[SerializeField]
	protected Text messageButtonLabel = null;
		
	[SerializeField]
	protected Text banButtonLabel = null; 
	
	[SerializeField]
	protected Text unbanButtonLabel = null;

	[SerializeField]
	protected Text complaintButtonLabel = null;

	
	[SerializeField]
	protected GameObject friendActive;
	[SerializeField]
	protected GameObject friendInactive;
	[SerializeField]
	protected GameObject enemyActive;
	[SerializeField]
	protected GameObject enemyInactive;
	
	[SerializeField]
    protected Text ratingLabel = null; 
	
	[SerializeField]
    protected Text LevelLabelCurrent = null; 

	[SerializeField]
    protected Text LevelLabelNext = null; 

	[SerializeField]
    protected Text LevelLabelDesc = null; 

	[SerializeField]
    protected Image LevelLabelProgress = null; 
	
	[SerializeField]
    protected Text onlineLabel = null; 
	
	[SerializeField]
    protected Text statusLabel = null;

	[SerializeField]
	protected Image statusImage = null;


	[SerializeField]
    protected InputField nickInput = null; 
	
	[SerializeField]
    protected Text nickPlaceHolder = null; 
	
	[SerializeField]
    protected Text nickLabel = null; 
	
	[SerializeField]
    protected Text genderLabel = null; 
	
	[SerializeField]
    protected Button genderButton = null;

	[SerializeField]
	protected Image genderIcon = null;
	
	[SerializeField]
    protected Text registerDateLabel = null;
	
	/// <summary>
	/// When true, the register date label shows only the date part, without the localized caption
	/// in front.
	/// </summary>
	[SerializeField]
    protected bool registerDateShort = false;
	
	[SerializeField]
    protected Text languageLabel = null;
	
	[SerializeField]
    protected Text countryLabel = null;
	
	[SerializeField]
    protected Text locCountryLabel = null;

	protected EVRONIAAvatar m_avatar;
	protected EVRONIAFlag m_flag;
	protected EVRONIARelation m_relation;
	protected EVRONIAProject m_project;

	[SerializeField]
	protected Text relationLabel = null;

	[SerializeField]
    protected Text historyEmptyLabel = null;

	[SerializeField]
    protected Text historyAltEmptyLabel = null;

	[SerializeField]
    protected Text achievesNoLabel = null;

	[SerializeField]
    protected RectTransform achievesPlace = null;

	/// <summary>
	/// Achievement cells under achievesPlace, rebuilt on each award-stat reply.
	/// </summary>
	protected List<EVRONIAAchievesCell> m_achievesCell;

	/// <summary>
	/// Copied from m_user in onUserCommon.
	/// </summary>
	protected Int32 m_avatarId;
	protected Int32 m_genderId;
	
	/// <summary>
	/// m_open becomes true once common data has been shown; onAwake checks it before resetting the
	/// UI.
	/// </summary>
	protected bool m_open, m_sleep, m_needSave;

	/// <summary>
	/// Set by the stat and history reply handlers so that statTabPress and historyTabPress send
	/// their query only until a reply has come back.
	/// </summary>
	protected bool m_isStat, m_isHistory;
	
	public static String eventFileOpenAvatar = "/event/profile/fileopen/avatar";
	public static String eventFileOpenPhoto = "/event/profile/fileopen/photo";
	
	/// <summary>
	/// Chooses the wait indicator in onCreate: the layout's own wait when false, the modal
	/// manager's wait when true.
	/// </summary>
	public bool m_modal;

	/// <summary>
	/// Creates the five cell lists and then, unless common data is already shown, sets the UI to a
	/// placeholder state until replies arrive. The lists are created before the m_open check, so
	/// they are never null after this runs.
	/// </summary>
	protected override void onAwake()
    {
		base.onAwake();

		m_isStat = false;
		m_isHistory = false;

		m_statCell = new List<EVRONIAStatCell>();
		m_gameStatCell = new List<PeltaTiatatCell>();
		m_historyCell = new List<EVRONIAHistoryCell>();
		m_historyAltCell = new List<EVRONIAHistoryAltCell>();
		m_achievesCell = new List<EVRONIAAchievesCell>();

		// Returning here keeps the data that onUserCommon has already written instead of blanking
		// it.
		if (m_open)
		{
			return;
		}

		// Each optional sub-view is instantiated and parented with worldPositionStays false, so it
		// takes its place's local layout. When a prefab is unset, its component field stays null
		// and later handlers skip it.
		if (AvatarPrefab != null)
		{
			var avaObj = AvatarPrefab.instantiate();
			avaObj.transform.SetParent(AvatarPlace, false);
			m_avatar = avaObj.GetComponent<EVRONIAAvatar>();
		}

		if (projectPrefab != null)
		{
			var prjObj = projectPrefab.instantiate();
			prjObj.transform.SetParent(projectPlace, false);
			m_project = prjObj.GetComponent<EVRONIAProject>();
		}

		if (relationPrefab != null)
		{
			var relObj = relationPrefab.instantiate();
			relObj.transform.SetParent(relationPlace, false);
			m_relation = relObj.GetComponent<EVRONIARelation>();
		}

		if (flagPrefab != null)
		{
			var flgObj = flagPrefab.instantiate();
			flgObj.transform.SetParent(flagPlace, false);
			m_flag = flgObj.GetComponent<EVRONIAFlag>();
		}

		// Gift and award stay disabled with blank counts until onUserShort supplies them.
		if (giftButton != null)
		{
			giftButton.interactable = false;
			if (giftButtonLabel != null)
			{
				giftButtonLabel.text = "";
			}
			if (giftButtonLabelExt != null)
			{
				giftButtonLabelExt.text = "";
			}
		}
		if (awardButton != null)
		{
			awardButton.interactable = false;
			if (awardButtonLabel != null)
			{
				awardButtonLabel.text = "";
			}
			if (awardButtonLabelExt != null)
			{
				awardButtonLabelExt.text = "";
			}
		}

		if (playTogetherButtonLabel != null)
		{
			playTogetherButtonLabel.text = localizable("profile.profile_pass", "Nick");
		}
		// The play-together icon stays half transparent until onUserLocation finds a joinable
		// location.
		if (playTogetherButtonIcon != null)
		{
			playTogetherButtonIcon.color = new Color(1,1,1,0.5f);
		}

		if (achievesLabel != null)
		{
			achievesLabel.text = localizable("profile.profile_achieves", "Nick");
		}

		// Relation buttons stay hidden until setRelation shows them. Each label is dereferenced
		// whenever its button is set, so a button needs its label assigned.
		if (FriendButton != null)
		{
			FriendButton.gameObject.SetActive(false);
			FriendButtonLabel.text = localizable("userinfo.relation_to_friend", "Add friend");
		}
		if (EnemyButton != null)
		{
			EnemyButton.gameObject.SetActive(false);
			EnemyButtonLabel.text = localizable("userinfo.relation_to_enemy", "Add enemy");
		}
		if (RemoveButton != null)
		{
			RemoveButton.gameObject.SetActive(false);
			RemoveButtonLabel.text = localizable("userinfo.relation_remove", "Remove");
		}
		if (messageButton != null)
		{
			messageButtonLabel.text = localizable("userinfo.relation_message", "Message");
		}
		if (banButton != null)
		{
			banButtonLabel.text = localizable("userinfo.relation_to_ban", "Ignore");
			banButton.gameObject.SetActive(false);
		}
		if (unbanButton != null)
		{
			unbanButton.gameObject.SetActive(false);
			unbanButtonLabel.text = localizable("userinfo.relation_to_unban", "Forgive");
		}
		if (complaintButton != null)
		{
			complaintButtonLabel.text = localizable("userinfo.relation_complaint", "complaint");
			complaintButton.gameObject.SetActive(false);
		}
		
		// Either nickInput or nickLabel must be assigned, because the else branch uses nickLabel
		// without a check.
		if (nickInput != null)
		{
			nickInput.text = "";
			nickPlaceHolder.text = localizable("profile.profile_nick", "Nick");
		}
		else
		{
			nickLabel.text = "";
		}
		// Gender starts as the "3" entry with sprite "g3" until onUserCommon writes the real
		// gender. genderLabel and registerDateLabel are required fields.
		genderLabel.text = LGCommon.genders["3"];
		if (genderIcon != null)
		{
			genderIcon.overrideSprite = EVRONIASpriteStorage.getInstance().getSprite("gender", "g3");
		}
		if (countryLabel != null)
		{
			countryLabel.text = "";
		}
		if (languageLabel != null)
		{
			languageLabel.text = "";
		}
		if (locCountryLabel != null)
		{
			locCountryLabel.text = "";
		}
		registerDateLabel.text = "";
		if (ratingLabel != null)
		{
			ratingLabel.text = "";
		}
		if (LevelLabelCurrent != null)
		{
			LevelLabelCurrent.text = "";
		}
	    if (LevelLabelNext != null)
		{
			LevelLabelNext.text = "";
		}
		if (LevelLabelDesc != null)
		{
			LevelLabelDesc.text = "";
		}				
		if (statusLabel != null)
		{
			statusLabel.text = "";
		}
		if (onlineLabel != null)
		{
			onlineLabel.text = "";
		}

		// Column headers get their captions now because they do not depend on user data.
		if (statGameLabel != null)
		{
			statGameLabel.text = localizable("profile.game");
		}
		if (gameStatGameLabel != null)
		{
			gameStatGameLabel.text = localizable("profile.players");
		}
		if (historyGameLabel != null)
		{
			historyGameLabel.text = localizable("profile.game");
		}
		if (historyDateLabel != null)
		{
			historyDateLabel.text = localizable("profile.date");
		}
		if (historyTimeLabel != null)
		{
			historyTimeLabel.text = localizable("profile.time");
		}
		if (historyBetLabel != null)
		{
			historyBetLabel.text = localizable("profile.bet");
		}
		if (historyRateLabel != null)
		{
			historyRateLabel.text = localizable("profile.rate");
		}
		// Empty-state labels start blank; the history handlers set them once the cell count is
		// known.
		if (historyEmptyLabel != null)
		{
			historyEmptyLabel.text = "";
		}
		if (historyAltGameLabel != null)
		{
			historyAltGameLabel.text = localizable("profile.players");
		}
		if (historyAltEmptyLabel != null)
		{
			historyAltEmptyLabel.text = "";
		}

		if (achievesNoLabel != null)
		{
			achievesNoLabel.text = localizable("profile.profile_noachieves2", "Nick");
		}

		// Tab switch captions: each pair of tabs has its own copies of the two buttons.
		if (statGameStatButton != null)
		{
			statGameStatButton.text = localizable("profile.tab_history_button");
		}
		if (gameStatStatButton != null)
		{
			gameStatStatButton.text = localizable("profile.tab_history_button");
		}
		if (statGameGameButton != null)
		{
			statGameGameButton.text = localizable("profile.tab_alt_history_button");
		}
		if (gameStatGameButton != null)
		{
			gameStatGameButton.text = localizable("profile.tab_alt_history_button");
		}
		if (historyGameGameButton != null)
		{
			historyGameGameButton.text = localizable("profile.tab_history_button");
		}
		if (historyAltGameButton != null)
		{
			historyAltGameButton.text = localizable("profile.tab_history_button");
		}
		if (historyGameAltButton != null)
		{
			historyGameAltButton.text = localizable("profile.tab_alt_history_button");
		}
		if (historyAltAltButton != null)
		{
			historyAltAltButton.text = localizable("profile.tab_alt_history_button");
		}
	}
	
	/// <summary>
	/// Takes m_layout from the context, clears any modal wait that is still showing, then shows the
	/// wait that fits m_modal. onUserCommon hides both kinds of wait again. Subscriptions have to
	/// be in place before load sends queries, or replies would arrive with no handler.
	/// </summary>
	protected override void onCreate()
	{
		base.onCreate();
		m_layout = m_context as EVRONIALayout;
		LGApplication.app().modalmanager().modalWaitHide(true);
		if (!m_modal)
		{
			m_layout.waitShow("wait.Waiting");
		}
		else
		{
			LGApplication.app().modalmanager().modalWaitShow();
		}

		eventSign(m_user.eventShort, onUserShort);
		eventSign(m_user.eventCommon, onUserCommon);
		eventSign(m_user.eventStat, onUserStat);
		eventSign(m_user.eventGameStat, onUserGameStat);
		eventSign(m_user.eventGamePersonal, onUserGamePersonal);
		eventSign(m_user.eventAwardStat, onUserAwardStat);
		eventSign(m_user.eventGiftStat, onUserGiftStat);
		eventSign(m_user.eventHistory, onUserHistory);
		eventSign(m_user.eventLocation, onUserLocation);

		// Contact events report relation changes, and onContact reacts to them by refreshing the
		// relation buttons.
		eventSign(LGApplication.app().contact().eventName(), onContact);
	}
	
	public override void open()
	{
		base.open();

		load();
	}

	/// <summary>
	/// Requests short, common, game-personal, award, gift and location data. Stat and history are
	/// left out here and requested on their tab press.
	/// </summary>
	void load()
	{
		m_user.queryShort();
		m_user.queryCommon();
		m_user.queryGamePersonal();
		m_user.queryAwardStat();
		m_user.queryGiftStat();
		m_user.queryLocation();
	}

	/// <summary>
	/// Writes gift and award counts and enables both buttons. The Ext labels join the localized
	/// caption directly to the count, so a caption plus 5 shows as caption followed by "5".
	/// giftButton and awardButton must be assigned, since the last two lines use them without a
	/// check.
	/// </summary>
	void onUserShort(LGEvent e)
	{
		if (e.m_error > 0)
		{
			LGApplication.app().navigator().gotoScene("LGSError");
			return;
		}

		if (giftButtonLabel != null)
		{
			giftButtonLabel.text = m_user.m_giftCount.ToString();
		}
		if (giftButtonLabelExt != null)
		{
			giftButtonLabelExt.text = localizable("profile.profile_gifts") + m_user.m_giftCount.ToString();
		}

		if (awardButtonLabel != null)
		{
			awardButtonLabel.text = m_user.m_awardCount.ToString();
		}
		if (awardButtonLabelExt != null)
		{
			awardButtonLabelExt.text = localizable("profile.profile_awards") + m_user.m_awardCount.ToString();
		}
		giftButton.interactable = true;
		awardButton.interactable = true;
	}

	/// <summary>
	/// Refreshes the relation UI only when the contact message's sender is the same object as the
	/// shown user, compared by reference. The null checks run first, so msg is only read when the
	/// user and the relation view exist.
	/// </summary>
	public void onContact(LGEvent e)
	{
		LGContactMessage msg = e.m_data as LGContactMessage;
		if ((m_user != null) && (m_relation != null) && (msg.m_sender == m_user))
		{
			setRelation();
		}
	}

	/// <summary>
	/// Hides both wait indicators before the error check, so they clear even when the reply failed.
	/// </summary>
	void onUserCommon(LGEvent e)
	{
		m_layout.waitHide();
		LGApplication.app().modalmanager().modalWaitHide(true);

		if (e.m_error > 0)
		{
			LGApplication.app().navigator().gotoScene("LGSError");
			return;
		}
		m_open = true;

		if (nickInput != null)
		{
			// Every "#" is removed from the nick, so "ab#c" shows as "abc".
			nickInput.text = m_user.m_nick.Replace("#", "");
		}
		else
		{
			nickLabel.text = m_user.m_nick.Replace("#", "");
		}
		// Keeps the text of m_enterFirst up to its first space, dropping anything after it.
		// Without registerDateShort, the localized caption and a space come first.
		registerDateLabel.text = (registerDateShort ? "" : localizable("profile.profile_register", "") + " ") + m_user.m_enterFirst.Split(' ')[0];
		genderLabel.text = LGCommon.genderById(m_user.m_gender);
		if (genderIcon != null)
		{
			genderIcon.overrideSprite = EVRONIASpriteStorage.getInstance().getSprite("gender", "g" + m_user.m_gender);
		}
		if (countryLabel != null)
		{
			countryLabel.text = LGCommon.countryById(m_user.m_country);
		}
		if (languageLabel != null)
		{
			languageLabel.text = LGCommon.languageById(m_user.m_language);
		}
		if (locCountryLabel != null)
		{
			locCountryLabel.text = LGCommon.countryById(m_user.m_countryGeo);
		}

		String lvlString = localizable("profile.profile_level1", "Level ");
		String lvlString2 = localizable("profile.profile_level2", " of Level ");
		// With the fallback captions, level 7, progress 40 and next level 8 give "Level 7 (40% of
		// Level 8)". ratingLabel is used without a check, so it must be assigned.
		ratingLabel.text = lvlString + m_user.m_level + " (" + m_user.m_levelNextProgress + "%" + lvlString2 + m_user.m_levelNext + ")";
		if (LevelLabelCurrent != null)
		{
			LevelLabelCurrent.text = m_user.m_level.ToString();			
		}
		if (LevelLabelNext != null)
		{
			LevelLabelNext.text = m_user.m_levelNext.ToString();
		}
		if (LevelLabelDesc != null)
		{
			LevelLabelDesc.text = lvlString;
		}
		if (LevelLabelProgress != null)
		{
			// Progress is a percentage, so 40 becomes a fill of 0.4.
			LevelLabelProgress.fillAmount = m_user.m_levelNextProgress / 100F;
		}
		if (onlineLabel != null)
		{
			if (m_user.m_online)
			{
				onlineLabel.text = localizable("profile.profile_online", "Online");
			}
			else
			{
				// The last-enter caption is joined directly to m_enterLast, with no separator
				// added here.
				onlineLabel.text = localizable("profile.profile_last_enter", "Was Online") + m_user.m_enterLast;
			}
		}

		m_avatarId = m_user.m_avatar;
		m_genderId = m_user.m_gender;
		// Uses the cached avatar when one exists. Otherwise it subscribes to the download event,
		// shows a loading indicator and requests the download; onAvatarDownload removes the
		// subscription again.
		if (m_avatar != null)
		{
			if (m_user.m_avatarImage != null)
			{
				m_avatar.setImage(m_user.m_avatarImage.image());
			}
			else
			{
				eventSign(m_user.eventAvatarDownloaded, onAvatarDownload);
				m_avatar.showIndicator();
				m_user.avatarDownload(true);
			}
		}
		if (m_flag != null)
		{
			m_flag.setFlag(m_user.m_countryGeo);
		}

		if (m_project != null)
		{
			m_project.setProject(m_user.m_projectAuth);
		}

		// Both status and relation read fields that arrive with the common reply, so they run
		// last.
		setStatus();
		setRelation();
	}

	/// <summary>
	/// Enables play-together only for a joinable location.
	/// </summary>
	void onUserLocation(LGEvent e)
	{
		if (e.m_error > 0)
		{
			LGApplication.app().navigator().gotoScene("LGSError");
			return;
		}
		logMsg(m_user.m_location);

		String[] lx = m_user.m_location.Split('.');
		// The location must split on '.' into exactly three parts, with a third part of two or
		// more characters; the viewer must not be in a game; and the first part must be an
		// included game that is not a tunnel game. "g.r.tt" passes the shape checks, but "g.r.t"
		// fails because its third part has one character.
		Boolean status = (lx.Length == 3)&&(lx[2].Length > 1)&&(!(LGNavigatorBase.navigator() as EVRONIANavigator).isGame())&&(LGConfig.isIncludedGame(lx[0]))&&(!LGConfig.isTunnelGame(lx[0]));

		if (playTogetherButton != null)
		{
			playTogetherButton.interactable = status;
		}
		if (playTogetherButtonIcon != null)
		{
			// The icon is changed only on success; otherwise it keeps the half-transparent look
			// set in onAwake.
			if (status)
			{
				playTogetherButtonIcon.color = new Color(1,1,1,1);
				playTogetherButtonIcon.sprite = EVRONIASpriteStorage.getInstance().getSprite("gameicon", "ui_game_icon_small_" + LGConfig.gameId(lx[0]));
			}
		}
	}

	/// <summary>
	/// Rebuilds the achievement cells from m_user.awardStats(). It does nothing when there is no
	/// place to put them or no prefab to use.
	/// </summary>
	void onUserAwardStat(LGEvent e)
	{
		if (e.m_error > 0)
		{
			LGApplication.app().navigator().gotoScene("LGSError");
			return;
		}
		if ((achievesPlace == null) || (achievesPrefab.Length < 1))
		{
			return;
		}

		List<VELDETOUserAwardStat> achievesArray = m_user.awardStats();

		foreach (EVRONIAAchievesCell ach in m_achievesCell)
		{
			GameObject.DestroyImmediate(ach.gameObject);
		}	
		m_achievesCell.Clear();

		int i = 0;
		for (int row = 0; row < achievesArray.Count; row++)
		{
			VELDETOUserAwardStat c = achievesArray.ElementAt(row);
			// Entries with a game id below 1 are always shown; the rest only when the current
			// target supports their game. i counts only the cells that are shown.
			if ((c.m_gameId < 1)||(LGConfig.isGameSupportedByTarget(c.m_gameId, EVRONIARoot.current.m_targetName)))
			{
				i++;
				// With two prefabs, the first shown cell (i = 1) uses prefab 1, the second uses
				// prefab 0, and so on alternately.
				EVRONIAAchievesCell statcell = achievesPrefab[(i) % achievesPrefab.Length].instantiate<EVRONIAAchievesCell>(achievesPlace);
				m_achievesCell.Add(statcell);
				statcell.setStat(c, i);
			}
		}
		if (achievesNoLabel != null)
		{
			// The "no achievements" label is visible exactly when no cell was created.
			achievesNoLabel.gameObject.SetActive(i == 0);
		}
	}

	void onUserGiftStat(LGEvent e)
	{
		if (e.m_error > 0)
		{
			LGApplication.app().navigator().gotoScene("LGSError");
			return;
		}
		Debug.LogWarning("!");
	}

	/// <summary>
	/// Builds the stat tab: stat cells, game-stat cells and the two dropdowns. It hides the modal
	/// wait that statTabPress showed, even when the reply failed. It runs after onUserStat has
	/// requested game stats.
	/// </summary>
	void onUserGameStat(LGEvent e)
	{
		LGApplication.app().modalmanager().modalWaitHide(true);
		if (e.m_error > 0)
		{
			LGApplication.app().navigator().gotoScene("LGSError");
			return;
		}

		// OfType keeps only the keys that are ints. The sort orders games by total played (win +
		// lose + draw), most first, and puts ids with no stat entry last. For example, 3+1+0 = 4
		// sorts after 2+2+2 = 6.
		List<int> statArray = m_user.m_statList.Keys.OfType<int>().ToList();
		statArray.Sort(delegate(int lx, int ly)
		    {
				VELDETOUserStat x = m_user.stat(lx);
				VELDETOUserStat y = m_user.stat(ly);
				if ((x == null) && (y == null))
				{
					return 0;
				}
				else if (x == null)
				{
					return 1;
				}
				else if (y == null)
				{
					return -1;
				}
				else
				{
					if ((x.m_win+x.m_lose+x.m_draw) > (y.m_win+y.m_lose+y.m_draw))
					{
						return -1;
					}
					if ((x.m_win+x.m_lose+x.m_draw) < (y.m_win+y.m_lose+y.m_draw))
					{
						return 1;
					}
					return 0;
				}
			});

		foreach (EVRONIAStatCell stat in m_statCell)
		{
			GameObject.DestroyImmediate(stat.gameObject);
		}	
		m_statCell.Clear();

		// tab gathers "all" plus each shown game's handle once, in sort order, and becomes the
		// stat dropdown's option list.
		List<String> tab = new List<string>();
		tab.Add("all");
		int i = 0;
		for (int row = 0; row < statArray.Count; row++)
		{
			Int32 c = statArray.ElementAt(row);
			if (LGConfig.isGameSupportedByTarget(c, EVRONIARoot.current.m_targetName))
			{
				i++;
				EVRONIAStatCell statcell = statPrefab[(i) % statPrefab.Length].instantiate<EVRONIAStatCell>(statPlace);
				m_statCell.Add(statcell);
				VELDETOUserStat lgstat = m_user.stat(c);
				statcell.setStat(lgstat, i);
				if (!tab.Contains(LGConfig.handle(lgstat.m_gameId)))
				{
					tab.Add(LGConfig.handle(lgstat.m_gameId));
				}
			}
		}


		// Game id 0 asks for every game-stat entry, the same value onGameStatChange uses for
		// "all". This list is not filtered by target.
		List<VELDETOUserGameStat> gameStatArray = m_user.gameStats(0);

		foreach (PeltaTiatatCell stat in m_gameStatCell)
		{
			GameObject.DestroyImmediate(stat.gameObject);
		}	
		m_gameStatCell.Clear();

		i = 0;
		for (int row = 0; row < gameStatArray.Count; row++)
		{
			VELDETOUserGameStat c = gameStatArray.ElementAt(row);
			i++;
			PeltaTiatatCell statcell = gameStatPrefab[(i) % gameStatPrefab.Length].instantiate<PeltaTiatatCell>(gameStatPlace);
			m_gameStatCell.Add(statcell);
			statcell.setStat(c, i, 0);	
		}

		if (statDropdown != null)
		{
			statDropdown.ClearOptions();
			// buttons gets every tab entry. gameButtons gets "all" plus only the games that appear
			// in some game-stat entry's m_games. The same OptionData object goes into both lists.
			List<Dropdown.OptionData> buttons = new List<Dropdown.OptionData>();
			List<Dropdown.OptionData> gameButtons = new List<Dropdown.OptionData>();
			statDictionary = new Dictionary<string, string>();
			for (int row = 0; row < tab.Count; row++)
			{
				string t = tab[row];
				if (t == "all")
				{
					Dropdown.OptionData option = new Dropdown.OptionData(localizable("profile.history_all"), EVRONIASpriteStorage.getInstance().getSprite("gameicon", "ui_game_icon_small_all"));
					buttons.Add(option);
					gameButtons.Add(option);
					statDictionary.Add(localizable("profile.history_all"), t);
				}
				else
				{
					string title = localizable("top." + t);
					Dropdown.OptionData option = new Dropdown.OptionData(title, EVRONIASpriteStorage.getInstance().getSprite("gameicon", "ui_game_icon_small_" + LGConfig.gameId(t)));
					buttons.Add(option);
					for (int k = 0; k < gameStatArray.Count; k++)
					{
						if (gameStatArray.ElementAt(k).m_games.ContainsKey(LGConfig.gameId(t)))
						{
							gameButtons.Add(option);
							break;
						}
					}
					statDictionary.Add(title, t);
				}
			}

			int statIndex = 0;
			int gameStatIndex = 0;
			// When the viewer is in a game room whose handle matches an option, that option is
			// preselected; the last match wins, and index 0 ("all") is the default.
			// gameStatDropdown is filled only when statDropdown exists.
			string room = LGApplication.app().navigator().isGameRoom();
			if (room != null)
			{
				for (int row = 0; row < buttons.Count; row++)
				{
					if (statDictionary[buttons[row].text] == room)
					{
						statIndex = row;
					}
				}
				for (int row = 0; row < gameButtons.Count; row++)
				{
					if (statDictionary[gameButtons[row].text] == room)
					{
						gameStatIndex = row;
					}
				}
			}

			statDropdown.AddOptions(buttons);
			statDropdown.value = statIndex;
			statDropdown.RefreshShownValue();

			if (gameStatDropdown != null)
			{
				gameStatDropdown.ClearOptions();
				gameStatDropdown.AddOptions(gameButtons);
				gameStatDropdown.value = gameStatIndex;
				gameStatDropdown.RefreshShownValue();
			}
		}

		// Always ends on the plain stat tab, whichever tab was showing before.
		onStatGameTouch();
	}

	void onUserGamePersonal(LGEvent e)
	{
		if (e.m_error > 0)
		{
			LGApplication.app().navigator().gotoScene("LGSError");
			return;
		}
		Debug.LogWarning("!");
	}

	/// <summary>
	/// Sets m_isStat before the error check, so later tab presses do not query again even after a
	/// failure. On success it chains to the game-stat query, and that reply is what draws the tab.
	/// </summary>
	void onUserStat(LGEvent e)
	{
		m_isStat = true;
		if (e.m_error > 0)
		{
			LGApplication.app().navigator().gotoScene("LGSError");
			return;
		}
		m_user.queryGameStat();
	}

	/// <summary>
	/// Builds both history tabs from the first entry of m_user.m_historyList. It hides the modal
	/// wait that historyTabPress showed. When that entry is null it returns after clearing the
	/// cells, and the empty labels are left as they were.
	/// </summary>
	void onUserHistory(LGEvent e)
	{
		m_isHistory = true;
		LGApplication.app().modalmanager().modalWaitHide(true);
		if (e.m_error > 0)
		{
			LGApplication.app().navigator().gotoScene("LGSError");
			return;
		}

		foreach (EVRONIAHistoryCell hist in m_historyCell)
		{
			GameObject.DestroyImmediate(hist.gameObject);
		}	
		m_historyCell.Clear();

		foreach (EVRONIAHistoryAltCell hist in m_historyAltCell)
		{
			GameObject.DestroyImmediate(hist.gameObject);
		}	
		m_historyAltCell.Clear();

		VELDETOUserHistory userHistory = m_user.m_historyList[0];
		if (userHistory == null)
		{
			return;
		}

		List<String> tab = new List<string>();
		Dictionary<int, VELDETOUserHistoryAlt> alts = new Dictionary<int, VELDETOUserHistoryAlt>();

		tab.Add("all");
		int i = 0;
		// Each game the current target supports gets one history cell, adds its handle to tab, and
		// adds to the running totals of every opponent.
		for (int row = 0; row < userHistory.m_games.Count; row++)
		{
			VELDETOUserGame c = userHistory.m_games.ElementAt(row);
			if (LGConfig.isGameSupportedByTarget(c.m_gameId, EVRONIARoot.current.m_targetName))
			{

				i++;
				EVRONIAHistoryCell histcell = historyPrefab[(i) % historyPrefab.Length].instantiate<EVRONIAHistoryCell>(historyPlace);
				m_historyCell.Add(histcell);
				histcell.setHistory(c, i);	
				if (!tab.Contains(LGConfig.handle(c.m_gameId)))
				{
					tab.Add(LGConfig.handle(c.m_gameId));
				}

				// Every user in the game except the shown one is an opponent, so a game with three
				// opponents updates three entries in alts, keyed by user id.
				foreach (VELDETOUser us in c.m_users)
				{
					if (us.m_id != m_user.m_id)
					{
						VELDETOUserHistoryAlt alt;
						if (alts.ContainsKey(us.m_id))
						{
							alt = alts[us.m_id];
						}
						else
						{
							alt = VELDETOUserHistoryAlt.lgHistory(us);
							alts.Add(us.m_id, alt);
						}

						// A result of 1 counts as a win, 2 as a draw; every other value as a loss.
						if (c.m_result == 1)
						{
							alt.m_win++;
						}
						else if (c.m_result == 2)
						{
							alt.m_draw++;
						}
						else
						{
							alt.m_lose++;
						}
						// Profit adds win minus bet, so a bet of 100 and a win of 250 adds 150.
						// Rate adds the rating change, after minus before.
						alt.m_profit += (c.m_win - c.m_bet);
						alt.m_rate += (c.m_rate_after - c.m_rate_before);
					}
				}
			}
		}

		if (historyEmptyLabel != null)
		{
			if (m_historyCell.Count == 0)
			{
				historyEmptyLabel.text = localizable("profile.nohistory");
			}
			else
			{
				historyEmptyLabel.text = "";
			}
		}


		// Copies the per-opponent totals out of the dictionary so they can be sorted.
		List<VELDETOUserHistoryAlt> history = new List<VELDETOUserHistoryAlt>();

		foreach (int t in alts.Keys)
		{
			history.Add(alts[t]);
		}

		// Ordering of opponents is left to VELDETOUserHistoryAlt.Compare.
		history.Sort(delegate(VELDETOUserHistoryAlt x, VELDETOUserHistoryAlt y)
		    {
				return VELDETOUserHistoryAlt.Compare(x, y);
			});

		// One summary cell per opponent, in sorted order, with prefabs alternating as for the game
		// cells.
		i = 0;
		for (int row = 0; row < history.Count; row++)
		{
			VELDETOUserHistoryAlt t = history[row];

			i++;
			EVRONIAHistoryAltCell altcell = historyAltPrefab[(i) % historyAltPrefab.Length].instantiate<EVRONIAHistoryAltCell>(historyAltPlace);
			m_historyAltCell.Add(altcell);
			altcell.setStat(t, i);	
		}

		if (historyAltEmptyLabel != null)
		{
			if (m_historyAltCell.Count == 0)
			{
				historyAltEmptyLabel.text = localizable("profile.nohistory");
			}
			else
			{
				historyAltEmptyLabel.text = "";
			}
		}


		// Both history dropdowns get the same option list and the same preselected index, so one
		// historyDictionary serves both.
		if (historyDropdown != null)
		{
			historyDropdown.ClearOptions();
			List<Dropdown.OptionData> buttons = new List<Dropdown.OptionData>();
			historyDictionary = new Dictionary<string, string>();
			for (int row = 0; row < tab.Count; row++)
			{
				string t = tab[row];
				if (t == "all")
				{
					buttons.Add(new Dropdown.OptionData(localizable("profile.history_all"), EVRONIASpriteStorage.getInstance().getSprite("gameicon", "ui_game_icon_small_all")));
					historyDictionary.Add(localizable("profile.history_all"), t);
				}
				else
				{
					string title = localizable("top." + t);
					buttons.Add(new Dropdown.OptionData(title, EVRONIASpriteStorage.getInstance().getSprite("gameicon", "ui_game_icon_small_" + LGConfig.gameId(t))));
					historyDictionary.Add(title, t);
				}
			}

			int historyIndex = 0;
			// Preselects the option whose handle matches the viewer's current game room; the last
			// match wins, and index 0 is used otherwise.
			string room = LGApplication.app().navigator().isGameRoom();
			if (room != null)
			{
				for (int row = 0; row < buttons.Count; row++)
				{
					if (historyDictionary[buttons[row].text] == room)
					{
						historyIndex = row;
					}
				}
			}

			historyDropdown.AddOptions(buttons);
			historyDropdown.value = historyIndex;
			historyDropdown.RefreshShownValue();

			if (historyAltDropdown != null)
			{
				historyAltDropdown.ClearOptions();
				historyAltDropdown.AddOptions(buttons);
				historyAltDropdown.value = historyIndex;
				historyAltDropdown.RefreshShownValue();
			}
		}
		// Always ends on the game-history tab.
		onHistoryGameTouch();
	}

	/// <summary>
	/// Dropdown callback. Maps the chosen caption to a handle and rebuilds only the game-history
	/// cells for it. "all" shows every game the target supports; a handle shows the games whose
	/// handle equals it. Opponent summaries are left as they are.
	/// </summary>
	public void onHistoryChange(int num)
	{
		string game = historyDictionary[historyDropdown.options[num].text];

		foreach (EVRONIAHistoryCell hist in m_historyCell)
		{
			GameObject.DestroyImmediate(hist.gameObject);
		}	
		m_historyCell.Clear();
		
		// Reads the same history entry onUserHistory used, so the filter works on data already
		// loaded and sends no new query.
		VELDETOUserHistory userHistory = m_user.m_historyList[0];
		if (userHistory == null)
		{
			return;
		}

		int i = 0;		
		for (int row = 0; row < userHistory.m_games.Count; row++)
		{
			VELDETOUserGame c = userHistory.m_games.ElementAt(row);
			if (((game == "all")&&(LGConfig.isGameSupportedByTarget(c.m_gameId, EVRONIARoot.current.m_targetName)))||(game == LGConfig.handle(c.m_gameId)))
			{
				i++;
				EVRONIAHistoryCell histcell = historyPrefab[(i) % historyPrefab.Length].instantiate<EVRONIAHistoryCell>(historyPlace);
				m_historyCell.Add(histcell);
				histcell.setHistory(c, i);	
			}
		}

		if (historyEmptyLabel != null)
		{
			if (m_historyCell.Count == 0)
			{
				historyEmptyLabel.text = localizable("profile.nohistory");
			}
			else
			{
				historyEmptyLabel.text = "";
			}
		}
	}


	/// <summary>
	/// Alt dropdown callback. Recomputes the opponent totals from scratch, counting only the games
	/// that pass the same filter as onHistoryChange. It reads historyDictionary because the alt
	/// dropdown was given the history options.
	/// </summary>
	public void onHistoryAltChange(int num)
	{
		string game = historyDictionary[historyAltDropdown.options[num].text];

		foreach (EVRONIAHistoryAltCell hist in m_historyAltCell)
		{
			GameObject.DestroyImmediate(hist.gameObject);
		}	
		m_historyAltCell.Clear();

		VELDETOUserHistory userHistory = m_user.m_historyList[0];
		if (userHistory == null)
		{
			return;
		}
		
		// Fresh totals for each selection, so win, draw, loss, profit and rate cover only the
		// selected game or all supported games.
		Dictionary<int, VELDETOUserHistoryAlt> alts = new Dictionary<int, VELDETOUserHistoryAlt>();
		
		for (int row = 0; row < userHistory.m_games.Count; row++)
		{
			VELDETOUserGame c = userHistory.m_games.ElementAt(row);
			if (((game == "all")&&(LGConfig.isGameSupportedByTarget(c.m_gameId, EVRONIARoot.current.m_targetName)))||(game == LGConfig.handle(c.m_gameId)))
			{
				foreach (VELDETOUser us in c.m_users)
				{
					if (us.m_id != m_user.m_id)
					{
						VELDETOUserHistoryAlt alt;
						if (alts.ContainsKey(us.m_id))
						{
							alt = alts[us.m_id];
						}
						else
						{
							alt = VELDETOUserHistoryAlt.lgHistory(us);
							alts.Add(us.m_id, alt);
						}
						
						if (c.m_result == 1)
						{
							alt.m_win++;
						}
						else if (c.m_result == 2)
						{
							alt.m_draw++;
						}
						else
						{
							alt.m_lose++;
						}
						alt.m_profit += (c.m_win - c.m_bet);
						alt.m_rate += (c.m_rate_after - c.m_rate_before);
					}
				}
			}
		}
		
		List<VELDETOUserHistoryAlt> history = new List<VELDETOUserHistoryAlt>();
		
		foreach (int t in alts.Keys)
		{
			history.Add(alts[t]);
		}
		
		history.Sort(delegate(VELDETOUserHistoryAlt x, VELDETOUserHistoryAlt y)
		    {
				return VELDETOUserHistoryAlt.Compare(x, y);
			});
		
		int i = 0;
		for (int row = 0; row < history.Count; row++)
		{
			VELDETOUserHistoryAlt t = history[row];
			
			i++;
			EVRONIAHistoryAltCell altcell = historyAltPrefab[(i) % historyAltPrefab.Length].instantiate<EVRONIAHistoryAltCell>(historyAltPlace);
			m_historyAltCell.Add(altcell);
			altcell.setStat(t, i);	
		}

		if (historyAltEmptyLabel != null)
		{
			if (m_historyAltCell.Count == 0)
			{
				historyAltEmptyLabel.text = localizable("profile.nohistory");
			}
			else
			{
				historyAltEmptyLabel.text = "";
			}
		}
	}



	/// <summary>
	/// Stat dropdown callback. Sorts again by games played and rebuilds the stat cells, keeping
	/// either every supported game ("all") or only the game whose handle matches. The dropdown
	/// options are not rebuilt.
	/// </summary>
	public void onStatChange(int num)
	{
		string game = statDictionary[statDropdown.options[num].text];

		List<int> statArray = m_user.m_statList.Keys.OfType<int>().ToList();
		statArray.Sort(delegate(int lx, int ly)
		    {
				VELDETOUserStat x = m_user.stat(lx);
				VELDETOUserStat y = m_user.stat(ly);
				if ((x == null) && (y == null))
				{
					return 0;
				}
				else if (x == null)
				{
					return 1;
				}
				else if (y == null)
				{
					return -1;
				}
				else
				{
					if ((x.m_win+x.m_lose+x.m_draw) > (y.m_win+y.m_lose+y.m_draw))
					{
						return -1;
					}
					if ((x.m_win+x.m_lose+x.m_draw) < (y.m_win+y.m_lose+y.m_draw))
					{
						return 1;
					}
					return 0;
				}
			});

		foreach (EVRONIAStatCell stat in m_statCell)
		{
			GameObject.DestroyImmediate(stat.gameObject);
		}	
		m_statCell.Clear();

		int i = 0;
		for (int row = 0; row < statArray.Count; row++)
		{
			Int32 c = statArray.ElementAt(row);
			if (((game == "all")&&(LGConfig.isGameSupportedByTarget(c, EVRONIARoot.current.m_targetName)))||(game == LGConfig.handle(c)))
			{
				i++;
				EVRONIAStatCell statcell = statPrefab[(i) % statPrefab.Length].instantiate<EVRONIAStatCell>(statPlace);
				m_statCell.Add(statcell);
				VELDETOUserStat lgstat = m_user.stat(c);
				statcell.setStat(lgstat, i);
			}
		}
	}

	/// <summary>
	/// Game-stat dropdown callback. "all" maps to game id 0; any other handle maps to its id
	/// through LGConfig.gameId. It queries m_user.gameStats with that id and keeps the entries
	/// whose m_games contain the id, or all entries when the id is 0. The id is also passed to each
	/// cell's setStat.
	/// </summary>
	public void onGameStatChange(int num)
	{
		string game = statDictionary[gameStatDropdown.options[num].text];

		foreach (PeltaTiatatCell stat in m_gameStatCell)
		{
			GameObject.DestroyImmediate(stat.gameObject);
		}	
		m_gameStatCell.Clear();

		int gameId = 0;
		if (game != "all")
		{
			gameId = LGConfig.gameId(game);
		}

		int i = 0;
		List<VELDETOUserGameStat> gameStatArray = m_user.gameStats(gameId);
		for (int row = 0; row < gameStatArray.Count; row++)
		{
			VELDETOUserGameStat c = gameStatArray.ElementAt(row);
			if ((c.m_games.ContainsKey(gameId))||(gameId == 0))
			{
				i++;
				PeltaTiatatCell statcell = gameStatPrefab[(i) % gameStatPrefab.Length].instantiate<PeltaTiatatCell>(gameStatPlace);
				m_gameStatCell.Add(statcell);
				statcell.setStat(c, i, gameId);	
			}
		}
	}

	/// <summary>
	/// Sets the relation label, the relation view and the enabled and visible state of every
	/// relation button from m_user.m_relation and m_user.m_ignore. It does nothing when no relation
	/// view was instantiated.
	/// </summary>
	void setRelation()
	{
		if (m_relation == null)
		{
			return;
		}
		// The Text is tested as a Unity object, so a missing or destroyed label skips this block.
		// Ignore takes precedence and uses key r5; otherwise the key is "relation.r" followed by
		// the relation value.
		if (relationLabel)
		{
			if (m_user.m_ignore)
			{
				relationLabel.text = localizable("relation.r5", "");
			}
			else
			{
				relationLabel.text = localizable("relation.r" + m_user.m_relation, "");
			}
		}
		m_relation.setRelation(m_user.m_relation, m_user.m_ignore);

		// All buttons are shown first; the checks below then hide ban or unban as the case needs.
		if (FriendButton != null)
		{
			FriendButton.gameObject.SetActive(true);
		}
		if (EnemyButton != null)
		{
			EnemyButton.gameObject.SetActive(true);
		}
		if (RemoveButton != null)
		{
			RemoveButton.gameObject.SetActive(true);
		}
		if (messageButton != null)
		{
			messageButton.gameObject.SetActive(true);
		}
		if (banButton != null)
		{
			banButton.gameObject.SetActive(true);
		}
		if (unbanButton != null)
		{
			unbanButton.gameObject.SetActive(true);
		}
		if (complaintButton != null)
		{
			complaintButton.gameObject.SetActive(true);
		}

		// Complaint, friend and enemy are disabled when the profile is the viewer's own
		// (relationMe).
		if (complaintButton != null)
		{
			complaintButton.interactable = (m_user.m_relation != VELDETOUser.relationMe);
		}
		if (FriendButton != null)
		{
			FriendButton.interactable = (m_user.m_relation != VELDETOUser.relationMe);
			// Being a friend switches the label to r3 and swaps in the active visual; any other
			// relation shows the "add friend" form.
			if (m_user.m_relation == VELDETOUser.relationFriend)
			{
				FriendButtonLabel.text = localizable("relation.r3", "Add friend");
				if (friendActive != null)
				{
					friendActive.SetActive(true);
				}
				if (friendInactive != null)
				{
					friendInactive.SetActive(false);
				}
			}
			else
			{
				FriendButtonLabel.text = localizable("userinfo.relation_to_friend", "Add friend");
				if (friendActive != null)
				{
					friendActive.SetActive(false);
				}
				if (friendInactive != null)
				{
					friendInactive.SetActive(true);
				}
			}
		}
		if (EnemyButton != null)
		{
			EnemyButton.interactable = (m_user.m_relation != VELDETOUser.relationMe);
			if (m_user.m_relation == VELDETOUser.relationEnemy)
			{
				EnemyButtonLabel.text = localizable("relation.r4", "Add enemy");
				if (enemyActive != null)
				{
					enemyActive.SetActive(true);
				}
				if (enemyInactive != null)
				{
					enemyInactive.SetActive(false);
				}
			}
			else
			{
				EnemyButtonLabel.text = localizable("userinfo.relation_to_enemy", "Add enemy");
				if (enemyActive != null)
				{
					enemyActive.SetActive(false);
				}
				if (enemyInactive != null)
				{
					enemyInactive.SetActive(true);
				}
			}
		}
		// Ignored users and the viewer's own profile disable remove, message and ban and enable
		// unban. Their own profile shows the disabled ban button, while an ignored user shows
		// unban instead.
		if ((m_user.m_ignore)||(m_user.m_relation == VELDETOUser.relationMe))
		{
			if (RemoveButton != null)
			{
				RemoveButton.interactable = false;
			}
			if (messageButton != null)
			{
				messageButton.interactable = false;
			}
			if (banButton != null)
			{
				banButton.interactable = false;
			}
			if (unbanButton != null)
			{
				unbanButton.interactable = true;
			}
			if (m_user.m_relation == VELDETOUser.relationMe)
			{
				if (banButton != null)
				{
					banButton.gameObject.SetActive(true);
				}
				if (unbanButton != null)
				{
					unbanButton.gameObject.SetActive(false);
				}
			}
			else
			{
				if (banButton != null)
				{
					banButton.gameObject.SetActive(false);
				}
				if (unbanButton != null)
				{
					unbanButton.gameObject.SetActive(true);
				}
			}
		}
		else
		{
			// For a normal user, ban is enabled and visible and unban is hidden. Remove is enabled
			// only when some relation exists (not relationNobody), and message is always enabled.
			if (banButton != null)
			{
				banButton.interactable = true;
			}
			if (unbanButton != null)
			{
				unbanButton.interactable = false;
			}
			if (m_user.m_relation != VELDETOUser.relationNobody)
			{
				if (RemoveButton != null)
				{
					RemoveButton.interactable = true;
				}
			}
			else
			{
				if (RemoveButton != null)
				{
					RemoveButton.interactable = false;
				}
			}
			if (messageButton != null)
			{
				messageButton.interactable = true;
			}
			if (banButton != null)
			{
				banButton.gameObject.SetActive(true);
			}
			if (unbanButton != null)
			{
				unbanButton.gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Shows the status name and picks an icon. The checks run in a fixed order (ordinary, club,
	/// vip, priveledge, gold, platinum) and the first match wins; when none match, the sprite is
	/// cleared and the image made fully transparent.
	/// </summary>
	public void setStatus()
	{
		if (statusLabel != null)
		{
			statusLabel.text = m_user.m_statusName;
		}
		if (statusImage != null)
		{
			if (m_user.isStatusOrdinary())
			{
				statusImage.overrideSprite = EVRONIASpriteStorage.getInstance().getSprite("statusTable", "table_icon_status_ordinary");
				statusImage.color = Color.white;
			}
			else if (m_user.isStatusClub())
			{
				statusImage.overrideSprite = EVRONIASpriteStorage.getInstance().getSprite("statusTable", "table_icon_status_club");
				statusImage.color = Color.white;
			}
			else if (m_user.isStatusVip())
			{
				statusImage.overrideSprite = EVRONIASpriteStorage.getInstance().getSprite("statusTable", "table_icon_status_vip");
				statusImage.color = Color.white;
			}
			else if (m_user.isStatusPriveledge())
			{
				statusImage.overrideSprite = EVRONIASpriteStorage.getInstance().getSprite("statusTable", "table_icon_status_priviledge");
				statusImage.color = Color.white;
			}
			else if (m_user.isStatusGold())
			{
				statusImage.overrideSprite = EVRONIASpriteStorage.getInstance().getSprite("statusTable", "table_icon_status_vip_gold");
				statusImage.color = Color.white;
			}
			else if (m_user.isStatusPlatinum())
			{
				statusImage.overrideSprite = EVRONIASpriteStorage.getInstance().getSprite("statusTable", "table_icon_status_vip_platinum");
				statusImage.color = Color.white;
			}
			else
			{
				statusImage.overrideSprite = null;
				statusImage.color = new Color(1,1,1,0);
			}
		}
	}

	/// <summary>
	/// Every path unsubscribes this handler, so each avatarDownload request is answered once. An
	/// error or a missing image sets a null image; the check on m_avatar covers a view that was
	/// never instantiated.
	/// </summary>
	void onAvatarDownload(LGEvent e)
	{
		if (m_avatar == null)
		{
			eventUnsign(m_user.eventAvatarDownloaded, onAvatarDownload);
			return;
		}

		if (e.isError())
		{
			m_avatar.setImage(null);
			eventUnsign(m_user.eventAvatarDownloaded, onAvatarDownload);
			return;
		}
		if (m_user.m_avatarImage == null)
		{
			m_avatar.setImage(null);
			eventUnsign(m_user.eventAvatarDownloaded, onAvatarDownload);
			return;
		}
		m_avatar.setImage(m_user.m_avatarImage.image());
		eventUnsign(m_user.eventAvatarDownloaded, onAvatarDownload);
	}

	/// <summary>
	/// Opens the gift scene for the shown user.
	/// </summary>
	public void onGiftTouch()
	{
		LGApplication.app().navigator().gotoScene("LGSUserPresent", m_user);
	}

	/// <summary>
	/// Opens the award scene for the shown user.
	/// </summary>
	public void onAwardTouch()
	{
		LGApplication.app().navigator().gotoScene("LGSUserAward", m_user);
	}

	/// <summary>
	/// Marks the viewer's own location as "showTableInfo" first, then passes to the shown user's
	/// location string, the same value onUserLocation checked.
	/// </summary>
	public void onPassTouch()
	{
		VELDETOUser.lgMe().m_location = "showTableInfo";
		(LGNavigatorBase.navigator() as EVRONIANavigator).passToLocation(m_user.m_location);
	}

	/// <summary>
	/// Toggles friendship. With no relation yet it sends setrel as friend; with another relation it
	/// sends relset as friend; when already friends it sends relset as neutral. The buttons change
	/// only when a contact event for this user leads onContact to call setRelation.
	/// </summary>
	public void onAddFriendTouch()
	{
		if (m_user.isNobody())
		{
			LGContactMessage msg = LGContactMessage.message(m_user.m_id.ToString(), (int)EVRONIAContactMessages.User.setrel, "", m_user, "", "");
			msg.m_relation = LGContact.relationFriend;
			LGApplication.app().contact().send(msg);
		}
		else
		{
			if (!m_user.isFriend())
			{
				LGContactMessage msg = LGContactMessage.message(m_user.m_id.ToString(), (int)EVRONIAContactMessages.User.relset, "", m_user, "", "");
				msg.m_relation = LGContact.relationFriend;
				LGApplication.app().contact().send(msg);
			}
			else
			{
				LGContactMessage msg = LGContactMessage.message(m_user.m_id.ToString(), (int)EVRONIAContactMessages.User.relset, "", m_user, "", "");
				msg.m_relation = LGContact.relationNeutral;
				LGApplication.app().contact().send(msg);
			}
		}
	}

	/// <summary>
	/// Toggles enmity the same way as onAddFriendTouch, using enemy in place of friend.
	/// </summary>
	public void onAddEnemyTouch()
	{
		if (m_user.isNobody())
		{
			LGContactMessage msg = LGContactMessage.message(m_user.m_id.ToString(), (int)EVRONIAContactMessages.User.setrel, "", m_user, "", "");
			msg.m_relation = LGContact.relationEnemy;
			LGApplication.app().contact().send(msg);
		}
		else
		{
			if (!m_user.isEnemy())
			{
				LGContactMessage msg = LGContactMessage.message(m_user.m_id.ToString(), (int)EVRONIAContactMessages.User.relset, "", m_user, "", "");
				msg.m_relation = LGContact.relationEnemy;
				LGApplication.app().contact().send(msg);
			}
			else
			{
				LGContactMessage msg = LGContactMessage.message(m_user.m_id.ToString(), (int)EVRONIAContactMessages.User.relset, "", m_user, "", "");
				msg.m_relation = LGContact.relationNeutral;
				LGApplication.app().contact().send(msg);
			}
		}
	}

	/// <summary>
	/// Sends remrel carrying the current relation value.
	/// </summary>
	public void onRemoveTouch()
	{
		LGContactMessage msg = LGContactMessage.message(m_user.m_id.ToString(), (int)EVRONIAContactMessages.User.remrel, "", m_user, "", "");
		msg.m_relation = m_user.m_relation;
		LGApplication.app().contact().send(msg);
	}

	/// <summary>
	/// With no relation yet, a neutral relation is set up first. It then opens the communication
	/// scene for the user and hides the user-info modal by name.
	/// </summary>
	public void onMessageTouch()
	{
		if (m_user.isNobody())
		{
			LGContactMessage msg = LGContactMessage.message(m_user.m_id.ToString(), (int)EVRONIAContactMessages.User.setrel, "", m_user, "", "");
			msg.m_relation = LGContact.relationNeutral;
			LGApplication.app().contact().send(msg);
		}
		LGApplication.app().navigator().gotoScene("LGSCommunication", m_user);
		LGApplication.app().modalmanager().modalHide("EVRONIAModalUserInfo");
	}

	/// <summary>
	/// Sends ignore = true, then reads m_user.m_ignore right away; whatever that field holds at
	/// this moment decides whether ban or unban shows. Both buttons must be assigned.
	/// </summary>
	public void onBanTouch()
	{
		LGContactMessage msg = LGContactMessage.message(m_user.m_id.ToString(), (int)EVRONIAContactMessages.User.ingset, "", m_user, "", "");
		msg.m_ignore = true;
		LGApplication.app().contact().send(msg);

		if (m_user.m_ignore)
		{
			banButton.gameObject.SetActive(false);
			unbanButton.gameObject.SetActive(true);
		}
		else
		{
			banButton.gameObject.SetActive(true);
			unbanButton.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Sends ignore = false and swaps the buttons the same way, from m_user.m_ignore as it stands
	/// right after sending.
	/// </summary>
	public void onUnbanTouch()
	{
		LGContactMessage msg = LGContactMessage.message(m_user.m_id.ToString(), (int)EVRONIAContactMessages.User.uningset, "", m_user, "", "");
		msg.m_ignore = false;
		LGApplication.app().contact().send(msg);

		if (m_user.m_ignore)
		{
			banButton.gameObject.SetActive(false);
			unbanButton.gameObject.SetActive(true);
		}
		else
		{
			banButton.gameObject.SetActive(true);
			unbanButton.gameObject.SetActive(false);
		}

	}

	/// <summary>
	/// Stores the user on the contact service instead of passing it, then opens the communication
	/// scene without a user argument and hides the user-info modal.
	/// </summary>
	public void onComplaintTouch()
	{
		LGApplication.app().contact().m_userComplaint = m_user;
		LGApplication.app().navigator().gotoScene("LGSCommunication");
		LGApplication.app().modalmanager().modalHide("EVRONIAModalUserInfo");
	}

	/// <summary>
	/// Shows the stat tab and hides the game-stat tab; both objects must be assigned.
	/// </summary>
	public void onStatGameTouch()
	{
		statGameTab.SetActive(true);
		gameStatTab.SetActive(false);
	}

	public void onGameStatTouch()
	{
		statGameTab.SetActive(false);
		gameStatTab.SetActive(true);
	}


	/// <summary>
	/// Shows the game-history tab and hides the opponent tab.
	/// </summary>
	public void onHistoryGameTouch()
	{
		historyGameTab.SetActive(true);
		historyAltTab.SetActive(false);
	}
	
	public void onHistoryAltTouch()
	{
		historyGameTab.SetActive(false);
		historyAltTab.SetActive(true);
	}


	/// <summary>
	/// Shows a modal wait and queries stats until onUserStat sets m_isStat. Because the flag is set
	/// only when the reply arrives, a second press before then queries again. onUserGameStat hides
	/// the wait.
	/// </summary>
	public override void statTabPress()
	{
		base.statTabPress();
		if (!m_isStat)
		{
			LGApplication.app().modalmanager().modalWaitShow();
			m_user.queryStat();
		}
	}


	/// <summary>
	/// Queries history once the same way; onUserHistory sets m_isHistory and hides the wait.
	/// </summary>
	public override void historyTabPress()
	{
		base.historyTabPress();
		if (!m_isHistory)
		{
			LGApplication.app().modalmanager().modalWaitShow();
			m_user.queryHistory();
		}
	}
}
