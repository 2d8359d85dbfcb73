/*
 * Runs a Unity user-profile screen. On awake it builds the avatar, flag, relation and project
 * widgets and fills the gender, language and country pickers. On create it subscribes to user and
 * session events, and on open it asks the session for the profile. The profile-load reply fills
 * the form and sends further user queries; their replies rebuild the achievement, statistics and
 * history rows, though statistics and history are only queried the first time their tab is
 * pressed. Once loading finishes, edits to the nick, password, gender, language or country save at
 * once, and a save asked for while the session sleeps is kept in m_needSave until it wakes. New
 * avatars come from the native camera or photo picker, or on web, Mac and Windows from an external
 * browser page opened by take(); picked images are uploaded with a wait overlay.
 */
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Common.Http;
using SELSALIO.Common.Media;
using SELSALIO.Config;
using SELSALIO.Models;
using SELSALIO.Modules.Navigator;
using SELSALIO.Modules.Prefab;
using SELSALIO.Modules.Session;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Each row list, such as m_statCell or m_historyCell, holds the cells it shows. Every rebuild
/// destroys the listed cells with DestroyImmediate, clears the list and then instantiates new ones,
/// so a rebuild removes exactly the cells that are tracked in its list.
/// </summary>
public class EVRONIAMiniProfile : EVRONIABaseProfile
{
    public static string eventFileOpenAvatar = "/event/profile/fileopen/avatar";
    public static string eventFileOpenPhoto = "/event/profile/fileopen/photo";

    /// <summary>
    /// Endpoint for account deletion. doDeleteAccount builds the request URL by appending "?key="
    /// and the session key to this value.
    /// </summary>
    private static string m_pathDelete = "https://auth.accounts.example/delete/";

    /// <summary>
    /// Stays false until onProfileLoad has filled every field. Change handlers that fire while the
    /// form is being filled therefore reach checkSaveButtonOnOff without starting a save.
    /// </summary>
    protected bool m_canSave = false;

    [SerializeField]
    protected EVRONIAObject AvatarPrefab;
    [SerializeField]
    protected EVRONIAObject flagPrefab;
    [SerializeField]
    protected EVRONIAObject relationPrefab;
    [SerializeField]
    protected EVRONIAObject projectPrefab;
    [SerializeField]
    protected EVRONIAObject[] statPrefab;
    [SerializeField]
    protected EVRONIAObject[] gameStatPrefab;
    [SerializeField]
    protected EVRONIAObject[] historyPrefab;
    [SerializeField]
    protected EVRONIAObject[] historyAltPrefab;
    [SerializeField]
    protected EVRONIAObject[] achievesPrefab;
    [SerializeField]
    protected RectTransform AvatarPlace;
    [SerializeField]
    protected RectTransform flagPlace;
    [SerializeField]
    protected RectTransform projectPlace;
    [SerializeField]
    protected RectTransform relationPlace;
    [SerializeField]
    protected RectTransform statPlace;
    /// <summary>
    /// Holds the per-game statistics cells on screen. onUserGameStat and onStatChange rebuild them.
    /// </summary>
    protected List<EVRONIAStatCell> m_statCell;
    [SerializeField]
    protected Text statGameLabel;
    [SerializeField]
    protected RectTransform gameStatPlace;
    /// <summary>
    /// Holds the game-stat cells on screen. onUserGameStat and onGameStatChange rebuild them.
    /// </summary>
    protected List<PeltaTiatatCell> m_gameStatCell;
    [SerializeField]
    protected Text gameStatGameLabel;
    [SerializeField]
    protected RectTransform historyPlace;
    /// <summary>
    /// Holds the game history cells on screen. onUserHistory and onHistoryChange rebuild them.
    /// </summary>
    protected List<EVRONIAHistoryCell> m_historyCell;
    [SerializeField]
    protected Text historyGameLabel;
    [SerializeField]
    protected Text historyDateLabel;
    [SerializeField]
    protected Text historyTimeLabel;
    [SerializeField]
    protected Text historyBetLabel;
    [SerializeField]
    protected Text historyRateLabel;
    [SerializeField]
    protected RectTransform historyAltPlace;
    /// <summary>
    /// Holds the per-player history aggregate cells on screen. onUserHistory and onHistoryAltChange
    /// rebuild them.
    /// </summary>
    protected List<EVRONIAHistoryAltCell> m_historyAltCell;
    [SerializeField]
    protected Text historyAltGameLabel;
    [SerializeField]
    protected GameObject statGameTab;
    [SerializeField]
    protected GameObject gameStatTab;
    [SerializeField]
    protected Text statGameStatButton;
    [SerializeField]
    protected Text statGameGameButton;
    [SerializeField]
    protected Text gameStatStatButton;
    [SerializeField]
    protected Text gameStatGameButton;
    [SerializeField]
    protected Dropdown statDropdown;
    [SerializeField]
    protected Dropdown gameStatDropdown;
    /// <summary>
    /// Maps the localized caption shown in either statistics dropdown to a game handle or to "all".
    /// Both stat dropdowns resolve their selection through this map, so captions must be unique, or
    /// Dictionary.Add throws while the map is filled.
    /// </summary>
    protected Dictionary<string, string> statDictionary;
    [SerializeField]
    protected GameObject historyGameTab;
    [SerializeField]
    protected GameObject historyAltTab;
    [SerializeField]
    protected Text historyGameGameButton;
    [SerializeField]
    protected Text historyGameAltButton;
    [SerializeField]
    protected Text historyAltGameButton;
    [SerializeField]
    protected Text historyAltAltButton;
    [SerializeField]
    protected Dropdown historyDropdown;
    [SerializeField]
    protected Dropdown historyAltDropdown;
    /// <summary>
    /// Maps a history dropdown caption to a game handle or to "all". It is filled once in
    /// onUserHistory and serves both history dropdowns, because they receive the same option list.
    /// </summary>
    protected Dictionary<string, string> historyDictionary;

    [SerializeField]
    protected Text takeButtonLabel;
    [SerializeField]
    protected Text uploadButtonLabel;
    [SerializeField]
    protected Text giftButtonLabel;
    [SerializeField]
    protected Text awardButtonLabel;
    [SerializeField]
    protected Text takeButtonLabelExt;
    [SerializeField]
    protected Text uploadButtonLabelExt;
    [SerializeField]
    protected Text giftButtonLabelExt;
    [SerializeField]
    protected Text awardButtonLabelExt;

    [SerializeField]
    protected Text soundButtonLabel;
    [SerializeField]
    protected GameObject soundButtonOn;
    [SerializeField]
    protected GameObject soundButtonOff;
    [SerializeField]
    protected Text achievesLabel;
    [SerializeField]
    protected Text achievesNoLabel;
    [SerializeField]
    protected Text qrcodeLabel;

    [SerializeField]
    protected Button rotateButton;
    [SerializeField]
    protected Button albumButton;
    [SerializeField]
    protected Button takeButton;
    [SerializeField]
    public Button giftButton;
    [SerializeField]
    public Button awardButton;

    [SerializeField]
    protected Text loginLabel;
    [SerializeField]
    protected InputField passwordInput;
    [SerializeField]
    protected Text passwordPlaceHolder;
    [SerializeField]
    protected Text ratingLabel;
    [SerializeField]
    protected Text LevelLabelCurrent;
    [SerializeField]
    protected Text LevelLabelNext;
    [SerializeField]
    protected Text LevelLabelDesc;
    [SerializeField]
    protected Image LevelLabelProgress;
    [SerializeField]
    protected Text statusLabel;
    [SerializeField]
    protected Image statusImage;
    [SerializeField]
    protected InputField nickInput;
    [SerializeField]
    protected Text nickPlaceHolder;
    [SerializeField]
    protected Text nickLabel;
    [SerializeField]
    protected Text genderLabel;
    [SerializeField]
    protected Button genderButton;
    [SerializeField]
    protected Image genderIcon;
    [SerializeField]
    protected Text registerDateLabel;
    /// <summary>
    /// When true, the register-date label shows only the date text, without the localized
    /// "register" prefix.
    /// </summary>
    [SerializeField]
    protected bool registerDateShort = false;
    [SerializeField]
    protected Dropdown genderDropdown;
    /// <summary>
    /// Maps a displayed gender name back to its key in LGCommon.genders. It is filled only in
    /// onAwake, when a gender dropdown exists.
    /// </summary>
    protected Dictionary<string, string> genderDictionary;
    [SerializeField]
    protected Text countryGeoLabel;
    [SerializeField]
    protected Text languageLabel;
    [SerializeField]
    protected Dropdown languageDropdown;
    /// <summary>
    /// Maps a displayed language name to its key in LGCommon.languages. It is filled in onAwake.
    /// </summary>
    protected Dictionary<string, string> languageDictionary;
    [SerializeField]
    protected Text countryLabel;
    [SerializeField]
    protected Dropdown countryDropdown;
    /// <summary>
    /// Maps a displayed country name to its key in LGCommon.countries. It is filled in onAwake.
    /// </summary>
    protected Dictionary<string, string> countryDictionary;
    [SerializeField]
    protected RectTransform achievesPlace;
    /// <summary>
    /// Holds the achievement cells that onUserAwardStat rebuilds.
    /// </summary>
    protected List<EVRONIAAchievesCell> m_achievesCell;

    /// <summary>
    /// These are the components of the widgets instantiated in onAwake. Each one stays null when
    /// its prefab is not assigned.
    /// </summary>
    protected EVRONIAAvatar m_avatar;
    protected EVRONIAFlag m_flag;
    protected EVRONIARelation m_relation;
    protected EVRONIAProject m_project;

    /// <summary>
    /// Holds the edited values that save() sends. onProfileLoad seeds them from m_user, and the
    /// picker handlers and avatar events change them afterwards.
    /// </summary>
    protected int m_avatarId;
    protected int m_genderId;
    protected int m_countryId;
    protected int m_languageId;

    /// <summary>
    /// Set once a profile load succeeds. After that, a later onAwake skips building widgets and
    /// resetting fields.
    /// </summary>
    protected bool m_open = false;
    /// <summary>
    /// True from a sleep or disconnect event until the next wake, restore or reconnect. While it is
    /// set, save() only records m_needSave.
    /// </summary>
    protected bool m_sleep = false;
    /// <summary>
    /// Records that a save was asked for during sleep. onWake sends it, and onProfileSave clears it
    /// on any reply.
    /// </summary>
    protected bool m_needSave = false;

    [SerializeField]
    protected Text versionLabel;

    [SerializeField]
    protected Text deleteAccountLabel;

    [SerializeField]
    protected Text historyEmptyLabel;
    [SerializeField]
    protected Text historyAltEmptyLabel;

    /// <summary>
    /// Id of a web-bridge modal. When it is not empty, onAvatarRefresh destroys that modal and
    /// resets this field to empty.
    /// </summary>
    protected string m_guidAvatarModal = "";

    /// <summary>
    /// Chooses in onCreate whether the initial wait indicator belongs to the layout or to the modal
    /// manager.
    /// </summary>
    public bool m_modal = false;

    /// <summary>
    /// Set as soon as the statistics or history reply arrives, even an error reply. After that the
    /// tab handlers no longer query the server again.
    /// </summary>
    protected bool m_isStat = false;
    protected bool m_isHistory = false;

    /// <summary>
    /// Resets the tab flags and recreates the empty row lists on every call, then returns early if
    /// a profile has already loaded. Otherwise it instantiates the widgets, blanks the text fields,
    /// disables the buttons that wait for the counts reply, and fills the pickers.
    /// </summary>
    protected override void onAwake()
    {
        base.onAwake();

        m_isStat = false;
        m_isHistory = false;
        m_guidAvatarModal = "";

        m_statCell = new List<EVRONIAStatCell>();
        m_gameStatCell = new List<PeltaTiatatCell>();
        m_historyCell = new List<EVRONIAHistoryCell>();
        m_historyAltCell = new List<EVRONIAHistoryAltCell>();
        m_achievesCell = new List<EVRONIAAchievesCell>();

        if (m_open)
        {
            return;
        }

        // Each widget is parented with worldPositionStays set to false. It therefore takes its
        // layout from the place rect instead of keeping its prefab world position.
        if (AvatarPrefab != null)
        {
            GameObject go = AvatarPrefab.instantiate();
            go.transform.SetParent(AvatarPlace, false);
            m_avatar = go.GetComponent<EVRONIAAvatar>();
        }

        if (projectPrefab != null)
        {
            GameObject go = projectPrefab.instantiate();
            go.transform.SetParent(projectPlace, false);
            m_project = go.GetComponent<EVRONIAProject>();
        }

        if (relationPrefab != null)
        {
            GameObject go = relationPrefab.instantiate();
            go.transform.SetParent(relationPlace, false);
            m_relation = go.GetComponent<EVRONIARelation>();
        }

        if (flagPrefab != null)
        {
            GameObject go = flagPrefab.instantiate();
            go.transform.SetParent(flagPlace, false);
            m_flag = go.GetComponent<EVRONIAFlag>();
        }

        if (loginLabel != null)
        {
            loginLabel.text = "";
        }

        if (passwordInput != null)
        {
            passwordInput.text = "";
            // passwordPlaceHolder is used without a check whenever passwordInput is assigned, so
            // the two must be set together.
            passwordPlaceHolder.text = localizable("profile.profile_password", "Password");
        }

        // The take, album, gift and award buttons start disabled, and their count labels start
        // blank. onUserShort enables them once the short-info reply arrives.
        if (takeButton != null)
        {
            takeButton.interactable = false;
        }

        if (albumButton != null)
        {
            albumButton.interactable = false;
        }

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

        if (takeButtonLabelExt != null)
        {
            takeButtonLabelExt.text = localizable("profile.profile_take1", "Nick");
        }

        if (uploadButtonLabelExt != null)
        {
            uploadButtonLabelExt.text = localizable("profile.profile_upload", "Nick");
        }
        if (achievesLabel != null)
        {
            achievesLabel.text = localizable("profile.profile_achieves", "Nick");
        }
        if (achievesNoLabel != null)
        {
            achievesNoLabel.text = localizable("profile.profile_noachieves", "Nick");
        }
        if (qrcodeLabel != null)
        {
            qrcodeLabel.text = localizable("profile.profile_qrcode", "Nick");
        }

        // With an editable nick field, only the placeholder gets localized text. Without one, the
        // read-only nickLabel is blanked instead. Either way the nick stays empty until
        // onProfileLoad.
        if (nickInput != null)
        {
            nickInput.text = "";
            nickPlaceHolder.text = localizable("profile.profile_nick", "Nick");
        }
        else
        {
            nickLabel.text = "";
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

        if (historyEmptyLabel != null)
        {
            historyEmptyLabel.text = "";
        }

        if (countryGeoLabel != null)
        {
            countryGeoLabel.text = "";
        }

        // Without a gender dropdown, the label and icon show the LGCommon.genders entry with key
        // "3" and the sprite "g3" until the profile loads.
        if (genderDropdown == null)
        {
            if (genderLabel != null)
            {
                genderLabel.text = LGCommon.genders["3"];

            }
            if (genderIcon != null)
            {
                genderIcon.overrideSprite = EVRONIASpriteStorage.getInstance().getSprite("gender", "g3");
            }
        }
        else
        {
            // Options follow the key order of LGCommon.genders, and each option pairs a name with
            // the sprite "g" plus its key. The default value of 2 selects the third option until
            // onProfileLoad sets the user's value.
            genderDropdown.ClearOptions();
            genderDictionary = new Dictionary<string, string>();

            List<Dropdown.OptionData> ddList = new List<Dropdown.OptionData>();
            foreach (string i in LGCommon.genders.Keys)
            {
                string s = LGCommon.genders[i];
                Sprite sprite = EVRONIASpriteStorage.getInstance().getSprite("gender", "g" + i);
                Dropdown.OptionData item = new Dropdown.OptionData(s, sprite);
                ddList.Add(item);
                genderDictionary.Add(s, i);
            }
            genderDropdown.AddOptions(ddList);
            genderDropdown.value = 2;
            genderDropdown.RefreshShownValue();
        }

        if (languageDropdown == null)
        {
            if (languageLabel != null)
            {
                languageLabel.text = "";
            }
        }
        else
        {
            // Language options carry no sprites and follow the key order of LGCommon.languages.
            // The default index 2 holds until the profile loads.
            languageDropdown.ClearOptions();
            languageDictionary = new Dictionary<string, string>();

            List<string> ddList = new List<string>();
            foreach (string i in LGCommon.languages.Keys)
            {
                string s = LGCommon.languages[i];
                ddList.Add(s);
                languageDictionary.Add(s, i);
            }
            languageDropdown.AddOptions(ddList);
            languageDropdown.value = 2;
            languageDropdown.RefreshShownValue();
        }
        if (countryDropdown == null)
        {
            if (countryLabel != null)
            {
                countryLabel.text = "";
            }
        }
        else
        {
            // Country options use the flagIcons sprites named "c" plus the key, and start on the
            // first option.
            countryDropdown.ClearOptions();
            countryDictionary = new Dictionary<string, string>();

            List<Dropdown.OptionData> ddList = new List<Dropdown.OptionData>();
            foreach (string i in LGCommon.countries.Keys)
            {
                string s = LGCommon.countries[i];
                Sprite sprite = EVRONIASpriteStorage.getInstance().getSprite("flagIcons", "c" + i);
                Dropdown.OptionData item = new Dropdown.OptionData(s, sprite);
                ddList.Add(item);
                countryDictionary.Add(s, i);
            }
            countryDropdown.AddOptions(ddList);
            countryDropdown.value = 0;
            countryDropdown.RefreshShownValue();
        }

        // soundButtonOn and soundButtonOff are used without checks whenever soundButtonLabel is
        // set. Exactly one of the two is active, matching the current sound state.
        if (soundButtonLabel != null)
        {
            soundButtonLabel.text = localizable("profile.profile_sound", "Sound");

            soundButtonOn.SetActive(LGApplication.app().sounds().isOn());
            soundButtonOff.SetActive(!LGApplication.app().sounds().isOn());
        }
    }

    /// <summary>
    /// Casts the context to EVRONIALayout, which onProfileLoad and onAvatarUploaded later use. It
    /// then swaps any modal wait for a fresh wait indicator that onProfileLoad hides. The
    /// subscriptions made here last for the screen's lifetime; only the avatar-download,
    /// avatar-upload and camera handlers are subscribed and removed per request.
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

        // Receives the texture from LGMedia.uploadPhoto, which posts to this same event name.
        eventSign("event/fileOpen/avatar", this.onFileOpenAvatar);

        // Replies to the m_user queries sent by onProfileLoad, onUserStat, statTabPress and
        // historyTabPress arrive on these events.
        eventSign(m_user.eventShort, onUserShort);
        eventSign(m_user.eventCommon, onUserCommon);
        eventSign(m_user.eventStat, onUserStat);
        eventSign(m_user.eventGameStat, onUserGameStat);
        eventSign(m_user.eventGamePersonal, onUserGamePersonal);
        eventSign(m_user.eventAwardStat, onUserAwardStat);
        eventSign(m_user.eventGiftStat, onUserGiftStat);
        eventSign(m_user.eventHistory, onUserHistory);

        eventSign("/event/session/profile/load", onProfileLoad);
        eventSign("/event/session/profile/save", onProfileSave);
        eventSign("/event/session/avatar/change", onAvatarChange);
        eventSign("/event/session/avatar/refresh", onAvatarRefresh);

        // Restore is handled like wake, and disconnect and reconnect reuse the sleep and wake
        // handlers, so all of them drive the same m_sleep flag.
        eventSign("/event/session/sleep", onSleep);
        eventSign("/event/session/wake", onWake);
        eventSign("/event/session/restore", onWake);
        eventSign("/event/session/disconnect", onDisconnect);
        eventSign("/event/session/reconnect", onReconnect);
    }

    /// <summary>
    /// Opening only starts the load. Everything visible waits for the "/event/session/profile/load"
    /// event, which onProfileLoad handles.
    /// </summary>
    public override void open()
    {
        base.open();

        load();
    }

    protected void onSleep(LGEvent e)
    {
        m_sleep = true;
    }

    /// <summary>
    /// Clears the sleep flag first, so the pending save() below is sent instead of being deferred
    /// again. An error event skips both the pending save and the avatar re-download.
    /// </summary>
    protected void onWake(LGEvent e)
    {
        m_sleep = false;

        if (e.isError())
        {
            return;
        }

        if (m_needSave)
        {
                save();
        }

        // Re-requests the avatar image. onAvatarDownloaded shows the result only if it is
        // subscribed at that moment.
        m_user.avatarDownload(true);
    }

    protected void onDisconnect(LGEvent e)
    {
        this.onSleep(e);
    }

    protected void onReconnect(LGEvent e)
    {
        this.onWake(e);
    }

    /// <summary>
    /// An error reply sends the app to the LGSError scene, the same pattern as the other query
    /// handlers. Otherwise it shows the gift and award counts in short and prefixed long forms, and
    /// enables the four buttons that onAwake disabled.
    /// </summary>
    private void onUserShort(LGEvent e)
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

        takeButton.interactable = true;
        albumButton.interactable = true;
        giftButton.interactable = true;
        awardButton.interactable = true;
    }

    /// <summary>
    /// Fills the project widget from m_user.m_projectAuth, if that widget exists.
    /// </summary>
    private void onUserCommon(LGEvent e)
    {
        if (e.m_error > 0)
        {
            LGApplication.app().navigator().gotoScene("LGSError");
            return;
        }

        if (m_project != null)
        {
            m_project.setProject(m_user.m_projectAuth);
        }
    }

    /// <summary>
    /// Does nothing without a place rect or any achievement prefab. Otherwise it destroys the old
    /// cells and adds one cell per award that is not tied to a game (m_gameId below 1) or whose
    /// game the current target supports.
    /// </summary>
    private void onUserAwardStat(LGEvent e)
    {
        if (e.m_error > 0)
        {
            LGApplication.app().navigator().gotoScene("LGSError");
            return;
        }

        if (achievesPlace == null || achievesPrefab.Length < 1)
        {
            return;
        }

        List<VELDETOUserAwardStat> statList = m_user.awardStats();

        foreach (EVRONIAAchievesCell cell in m_achievesCell)
        {
            DestroyImmediate(cell.gameObject);
        }
        m_achievesCell.Clear();

        int num = 0;
        for (int i = 0; i < statList.Count; ++i)
        {
            VELDETOUserAwardStat stat = statList.ElementAt(i);
            if (stat.m_gameId < 1 || LGConfig.isGameSupportedByTarget(stat.m_gameId, EVRONIARoot.current.m_targetName))
            {
                num++;
                // num is incremented before use. With two prefabs, rows 1, 2 and 3 take prefab
                // indices 1, 0 and 1, and the same 1-based number is passed to the cell.
                EVRONIAAchievesCell p = achievesPrefab[num % achievesPrefab.Length].instantiate<EVRONIAAchievesCell>(achievesPlace);
                m_achievesCell.Add(p);
                p.setStat(stat, num);
            }
        }

        if (achievesNoLabel != null)
        {
            // The no-achievements label is active only when no cell was added, including when
            // every award was filtered out.
            achievesNoLabel.gameObject.SetActive(num == 0);
        }
    }

    /// <summary>
    /// Only reacts to errors; the gift count itself comes from onUserShort.
    /// </summary>
    private void onUserGiftStat(LGEvent e)
    {
        if (e.m_error > 0)
        {
            LGApplication.app().navigator().gotoScene("LGSError");
            return;
        }
    }

    /// <summary>
    /// Builds both statistics tabs from m_user: per-game stat rows in statPlace, game-stat rows in
    /// gameStatPlace, and the two filter dropdowns. The modal wait shown by statTabPress is hidden
    /// first, before the error check.
    /// </summary>
    private void onUserGameStat(LGEvent e)
    {
        LGApplication.app().modalmanager().modalWaitHide(true);

        if (e.m_error > 0)
        {
            LGApplication.app().navigator().gotoScene("LGSError");
            return;
        }

        // Sorts the stat keys by total games (win + lose + draw), highest first, and puts keys
        // without a stat object last. For example, totals of 12, 3 and 40 come out in the order
        // 40, 12, 3.
        List<int> keys = m_user.m_statList.Keys.OfType<int>().ToList();
        keys.Sort((lx, ly) =>
        {
            VELDETOUserStat statX = m_user.stat(lx);
            VELDETOUserStat statY = m_user.stat(ly);
            if (statX == null && statY == null) return 0;
            if (statX == null) return +1;
            if (statY == null) return -1;

            if (statX.m_win + statX.m_lose + statX.m_draw > statY.m_win + statY.m_lose + statY.m_draw)
            {
                return -1;
            };
            if (statX.m_win + statX.m_lose + statX.m_draw < statY.m_win + statY.m_lose + statY.m_draw)
            {
                return +1;
            };
            return 0;
        });

        foreach (EVRONIAStatCell cell in m_statCell)
        {
            DestroyImmediate(cell.gameObject);
        }
        m_statCell.Clear();
        // statList starts with "all" and then gains each distinct handle of a game that got a row,
        // in sorted order. It becomes the option list of the stat dropdown.
        List<string> statList = new List<string>();
        statList.Add("all");
        int statNum = 0;
        for (int i = 0; i < keys.Count; ++i)
        {
            int key = keys.ElementAt(i);
            // Only games the current target supports get a row and a dropdown entry.
            if (LGConfig.isGameSupportedByTarget(key, EVRONIARoot.current.m_targetName))
            {
                statNum++;
                EVRONIAStatCell p = statPrefab[statNum % statPrefab.Length].instantiate<EVRONIAStatCell>(statPlace);
                m_statCell.Add(p);
                VELDETOUserStat stat = m_user.stat(key);
                p.setStat(stat, statNum);
                if (!statList.Contains(LGConfig.handle(stat.m_gameId)))
                {
                    statList.Add(LGConfig.handle(stat.m_gameId));
                }
            }
        }

        // gameStats(0) gives the unfiltered list here; onGameStatChange also passes 0 for "all".
        List<VELDETOUserGameStat> gameStatList = m_user.gameStats(0);

        foreach (PeltaTiatatCell cell in m_gameStatCell)
        {
            DestroyImmediate(cell.gameObject);
        }
        m_gameStatCell.Clear();
        statNum = 0;
        for (int i = 0; i < gameStatList.Count; ++i)
        {
            VELDETOUserGameStat stat = gameStatList.ElementAt(i);
            statNum++;
            PeltaTiatatCell p = gameStatPrefab[statNum % gameStatPrefab.Length].instantiate<PeltaTiatatCell>(gameStatPlace);
            m_gameStatCell.Add(p);
            p.setStat(stat, statNum, 0);
        }

        // The two lists share OptionData objects. dd2List keeps "all" plus only those games found
        // in at least one game-stat entry's m_games, so it can be shorter than ddList.
        if (statDropdown != null)
        {
            statDropdown.ClearOptions();
            List<Dropdown.OptionData> ddList = new List<Dropdown.OptionData>();
            List<Dropdown.OptionData> dd2List = new List<Dropdown.OptionData>();
            statDictionary = new Dictionary<string, string>();
            for (int i = 0; i < statList.Count; ++i)
            {
                string s = statList[i];
                if (s == "all")
                {
                    string caption = localizable("profile.history_all");
                    string iconName = "ui_game_icon_small_all";
                    Sprite sprite = EVRONIASpriteStorage.getInstance().getSprite("gameicon", iconName);
                    Dropdown.OptionData item = new Dropdown.OptionData(caption, sprite);
                    ddList.Add(item);
                    dd2List.Add(item);
                    statDictionary.Add(localizable("profile.history_all"), s);
                }
                else
                {
                    string caption = localizable("top." + s);
                    string iconName = "ui_game_icon_small_" + LGConfig.gameId(s).ToString();
                    Sprite sprite = EVRONIASpriteStorage.getInstance().getSprite("gameicon", iconName);
                    Dropdown.OptionData item = new Dropdown.OptionData(caption, sprite);
                    ddList.Add(item);
                    for (int j = 0; j < gameStatList.Count; ++j)
                    {
                        if (gameStatList.ElementAt(j).m_games.ContainsKey(LGConfig.gameId(s)))
                        {
                            dd2List.Add(item);
                            break;
                        }
                    }
                    statDictionary.Add(caption, s);
                }
            }
            int statIndex = 0;
            int gameStatIndex = 0;
            // isGameRoom yields a handle while the user is in a game room, and the matching option
            // in each list is then preselected. With a null result, both dropdowns stay on index
            // 0, which is "all".
            string statHandle = LGApplication.app().navigator().isGameRoom();
            if (statHandle != null)
            {
                for (int i = 0; i < ddList.Count; ++i)
                {
                    if (statDictionary[ddList[i].text] == statHandle)
                    {
                        statIndex = i;
                    }
                }
                for (int i = 0; i < dd2List.Count; ++i)
                {
                    if (statDictionary[dd2List[i].text] == statHandle)
                    {
                        gameStatIndex = i;
                    }
                }
            }

            // Assigning value raises the dropdown's onValueChanged when the index changes. Any
            // listener on it therefore runs for a preselected game.
            statDropdown.AddOptions(ddList);
            statDropdown.value = statIndex;
            statDropdown.RefreshShownValue();

            if (gameStatDropdown != null)
            {

                gameStatDropdown.ClearOptions();
                gameStatDropdown.AddOptions(dd2List);
                // gameStatIndex is looked up in dd2List, whose indices differ from ddList once a game is
                // left out.
                gameStatDropdown.value = gameStatIndex;
                gameStatDropdown.RefreshShownValue();
            }
        }

        // Every rebuild ends on the per-game statistics tab.
        onStatGameTouch();
    }

    /// <summary>
    /// Only reacts to errors; nothing from the personal game data is shown on this screen.
    /// </summary>
    private void onUserGamePersonal(LGEvent e)
    {
        if (e.m_error > 0)
        {
            LGApplication.app().navigator().gotoScene("LGSError");
            return;
        }
    }

    /// <summary>
    /// Marks statistics as fetched before the error check, then sends the game-stat query.
    /// onUserGameStat builds the tab from that reply.
    /// </summary>
    private void onUserStat(LGEvent e)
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
    /// Rebuilds both history tabs from m_user.m_historyList[0]. The game tab gets one row per game
    /// the target supports, and the alternate tab gets one aggregate per other player across those
    /// same games.
    /// </summary>
    private void onUserHistory(LGEvent e)
    {
        m_isHistory = true;
        LGApplication.app().modalmanager().modalWaitHide(true);

        if (e.m_error > 0)
        {
            LGApplication.app().navigator().gotoScene("LGSError");
            return;
        }

        foreach (EVRONIAHistoryCell cell in m_historyCell)
        {
            DestroyImmediate(cell.gameObject);
        }
        m_historyCell.Clear();

        foreach (EVRONIAHistoryAltCell cell in m_historyAltCell)
        {
            DestroyImmediate(cell.gameObject);
        }
        m_historyAltCell.Clear();

        // Both row sets are cleared before this check. A missing entry leaves them empty, while
        // the dropdowns and empty labels keep their earlier state.
        VELDETOUserHistory stat = m_user.m_historyList[0];

        if (stat == null)
        {
            return;
        }

        List<string> histList = new List<string>();
        Dictionary<int, VELDETOUserHistoryAlt> histAltDict = new Dictionary<int, VELDETOUserHistoryAlt>();

        histList.Add("all");

        int num = 0;
        for (int i = 0; i < stat.m_games.Count; ++i)
        {
            VELDETOUserGame game = stat.m_games.ElementAt(i);
            if (LGConfig.isGameSupportedByTarget(game.m_gameId, EVRONIARoot.current.m_targetName))
            {
                num++;
                EVRONIAHistoryCell p = historyPrefab[num % historyPrefab.Length].instantiate<EVRONIAHistoryCell>(historyPlace);
                m_historyCell.Add(p);
                p.setHistory(game, num);

                if (!histList.Contains(LGConfig.handle(game.m_gameId)))
                {
                    histList.Add(LGConfig.handle(game.m_gameId));
                }
                // Every other player in a game gets that game's result, profit and rating change
                // added to their aggregate. The profile's own user id is skipped, so a player met
                // in several games collects the sum.
                foreach (VELDETOUser user in game.m_users)
                {
                    if (user.m_id != m_user.m_id)
                    {
                        VELDETOUserHistoryAlt histAlt;

                        if (histAltDict.ContainsKey(user.m_id))
                        {
                            histAlt = histAltDict[user.m_id];
                        }
                        else
                        {
                            // lgHistory creates the aggregate the first time a player id is seen.
                            // Later games update that same object through the dictionary.
                            histAlt = VELDETOUserHistoryAlt.lgHistory(user);
                            histAltDict.Add(user.m_id, histAlt);
                        }
                        // A result of 1 counts as a win and 2 as a draw; any other result counts as
                        // a loss here.
                        if (game.m_result == 1)
                        {
                            histAlt.m_win++;
                        }
                        else if (game.m_result == 2)
                        {
                            histAlt.m_draw++;
                        }
                        else
                        {
                            histAlt.m_lose++;
                        }
                        // Profit is win minus bet, and the rating change is after minus before.
                        // For example, bet 100, win 250 and rating 1500 to 1512 add 150 and 12 to
                        // each opponent.
                        histAlt.m_profit += game.m_win - game.m_bet;
                        histAlt.m_rate += game.m_rate_after - game.m_rate_before;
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
        // Aggregates are ordered by VELDETOUserHistoryAlt.Compare before the alternate rows are
        // built.
        List<VELDETOUserHistoryAlt> statList = new List<VELDETOUserHistoryAlt>();

        foreach (int key in histAltDict.Keys)
        {
            statList.Add(histAltDict[key]);
        }
        statList.Sort((VELDETOUserHistoryAlt x, VELDETOUserHistoryAlt y) =>
        {
            return VELDETOUserHistoryAlt.Compare(x, y);
        });

        num = 0;
        for (int i = 0; i < statList.Count; ++i)
        {
            VELDETOUserHistoryAlt historyAlt = statList[i];
            num++;
            EVRONIAHistoryAltCell p = historyAltPrefab[num % historyAltPrefab.Length].instantiate<EVRONIAHistoryAltCell>(historyAltPlace);
            m_historyAltCell.Add(p);
            p.setStat(historyAlt, num);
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

        // Both history dropdowns receive the same option list and the same selection, so
        // historyDictionary resolves the captions of either one.
        if (historyDropdown != null)
        {
            historyDropdown.ClearOptions();
            historyDictionary = new Dictionary<string, string>();

            List<Dropdown.OptionData> ddList = new List<Dropdown.OptionData>();
            for (int i = 0; i < histList.Count; ++i)
            {
                string s = histList[i];
                if (s == "all")
                {
                    string caption = localizable("profile.history_all");
                    string iconName = "ui_game_icon_small_all";
                    Sprite sprite = EVRONIASpriteStorage.getInstance().getSprite("gameicon", iconName);
                    ddList.Add(new Dropdown.OptionData(caption, sprite));
                    historyDictionary.Add(localizable("profile.history_all"), s);
                }
                else
                {
                    string caption = localizable("top." + s);
                    string iconName = "ui_game_icon_small_" + LGConfig.gameId(s).ToString();
                    Sprite sprite = EVRONIASpriteStorage.getInstance().getSprite("gameicon", iconName);
                    ddList.Add(new Dropdown.OptionData(caption, sprite));
                    historyDictionary.Add(caption, s);
                }
            }
            int value = 0;
            string historyHandle = LGApplication.app().navigator().isGameRoom();
            if (historyHandle != null)
            {
                for (int i = 0; i < ddList.Count; ++i)
                {
                    if (historyDictionary[ddList[i].text] == historyHandle)
                    {
                        value = i;
                    }
                }
            }

            historyDropdown.AddOptions(ddList);
            historyDropdown.value = value;
            historyDropdown.RefreshShownValue();

            if (historyAltDropdown != null)
            {

                historyAltDropdown.ClearOptions();
                historyAltDropdown.AddOptions(ddList);
                historyAltDropdown.value = value;
                historyAltDropdown.RefreshShownValue();
            }
        }

        // Every rebuild ends on the game history tab.
        onHistoryGameTouch();
    }

    /// <summary>
    /// Each tab toggle keeps exactly one of its two panels active.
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
    /// Rebuilds only the game rows for the chosen option index. "all" keeps the games the target
    /// supports, while a specific handle keeps every game with that handle without the support
    /// check.
    /// </summary>
    public void onHistoryChange(int num)
    {
        string history = historyDictionary[historyDropdown.options[num].text];

        foreach (EVRONIAHistoryCell cell in m_historyCell)
        {
            DestroyImmediate(cell.gameObject);
        }
        m_historyCell.Clear();

        // The rows were destroyed above, so a missing history entry leaves the tab empty without
        // touching the empty label.
        VELDETOUserHistory stat = m_user.m_historyList[0];

        if (stat == null)
        {
            return;
        }

        int num2 = 0;
        for (int i = 0; i < stat.m_games.Count; ++i)
        {
            VELDETOUserGame game = stat.m_games.ElementAt(i);
            if ((history == "all" && LGConfig.isGameSupportedByTarget(game.m_gameId, EVRONIARoot.current.m_targetName)) ||
                history == LGConfig.handle(game.m_gameId))
            {
                num2++;
                EVRONIAHistoryCell p = historyPrefab[num2 % historyPrefab.Length].instantiate<EVRONIAHistoryCell>(historyPlace);
                m_historyCell.Add(p);
                p.setHistory(game, num2);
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
    /// Recomputes the per-player aggregates from scratch with the same filter as onHistoryChange,
    /// then sorts them and rebuilds the alternate rows. The game rows are left alone.
    /// </summary>
    public void onHistoryAltChange(int num)
    {
        // Resolves the caption through historyDictionary, which onUserHistory filled for both
        // history dropdowns.
        string history = historyDictionary[historyAltDropdown.options[num].text];

        foreach (EVRONIAHistoryAltCell cell in m_historyAltCell)
        {
            DestroyImmediate(cell.gameObject);
        }
        m_historyAltCell.Clear();

        VELDETOUserHistory stat = m_user.m_historyList[0];

        if (stat == null)
        {
            return;
        }

        Dictionary<int, VELDETOUserHistoryAlt> histAltDict = new Dictionary<int, VELDETOUserHistoryAlt>();
        for (int i = 0; i < stat.m_games.Count; ++i)
        {
            VELDETOUserGame game = stat.m_games.ElementAt(i);
            if ((history == "all" && LGConfig.isGameSupportedByTarget(game.m_gameId, EVRONIARoot.current.m_targetName)) ||
                history == LGConfig.handle(game.m_gameId))
            {
                foreach (VELDETOUser user in game.m_users)
                {
                    if (user.m_id != m_user.m_id)
                    {
                        VELDETOUserHistoryAlt histAlt;

                        if (histAltDict.ContainsKey(user.m_id))
                        {
                            histAlt = histAltDict[user.m_id];
                        }
                        else
                        {
                            histAlt = VELDETOUserHistoryAlt.lgHistory(user);
                            histAltDict.Add(user.m_id, histAlt);
                        }
                        if (game.m_result == 1)
                        {
                            histAlt.m_win++;
                        }
                        else if (game.m_result == 2)
                        {
                            histAlt.m_draw++;
                        }
                        else
                        {
                            histAlt.m_lose++;
                        }
                        histAlt.m_profit += game.m_win - game.m_bet;
                        histAlt.m_rate += game.m_rate_after - game.m_rate_before;
                    }
                }
            }
        }
        List<VELDETOUserHistoryAlt> histAltList = new List<VELDETOUserHistoryAlt>();

        foreach (int key in histAltDict.Keys)
        {
            histAltList.Add(histAltDict[key]);
        }
        histAltList.Sort((VELDETOUserHistoryAlt x, VELDETOUserHistoryAlt y) =>
        {
            return VELDETOUserHistoryAlt.Compare(x, y);
        });

        int numAlt = 0;
        for (int i = 0; i < histAltList.Count; ++i)
        {
            VELDETOUserHistoryAlt historyAlt = histAltList[i];
            numAlt++;
            EVRONIAHistoryAltCell p = historyAltPrefab[numAlt % historyAltPrefab.Length].instantiate<EVRONIAHistoryAltCell>(historyAltPlace);
            m_historyAltCell.Add(p);
            p.setStat(historyAlt, numAlt);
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
    /// Re-sorts the stat keys by games played, as onUserGameStat does, and rebuilds only the
    /// per-game stat rows matching the chosen handle. "all" keeps only the games the target
    /// supports.
    /// </summary>
    public void onStatChange(int num)
    {
        string stat = statDictionary[statDropdown.options[num].text];

        List<int> keys = m_user.m_statList.Keys.OfType<int>().ToList();
        keys.Sort((lx, ly) =>
        {
            VELDETOUserStat statX = m_user.stat(lx);
            VELDETOUserStat statY = m_user.stat(ly);
            if (statX == null && statY == null) return 0;
            if (statX == null) return +1;
            if (statY == null) return -1;

            if (statX.m_win + statX.m_lose + statX.m_draw > statY.m_win + statY.m_lose + statY.m_draw)
            {
                return -1;
            };
            if (statX.m_win + statX.m_lose + statX.m_draw < statY.m_win + statY.m_lose + statY.m_draw)
            {
                return +1;
            };
            return 0;
        });

        foreach (EVRONIAStatCell cell in m_statCell)
        {
            DestroyImmediate(cell.gameObject);
        }
        m_statCell.Clear();

        int num2 = 0;
        for (int i = 0; i < keys.Count; ++i)
        {
            int key = keys.ElementAt(i);
            if ((stat == "all" && LGConfig.isGameSupportedByTarget(key, EVRONIARoot.current.m_targetName)) ||
                stat == LGConfig.handle(key))
            {
                num2++;
                EVRONIAStatCell p = statPrefab[num2 % statPrefab.Length].instantiate<EVRONIAStatCell>(statPlace);
                m_statCell.Add(p);
                VELDETOUserStat userStat = m_user.stat(key);
                p.setStat(userStat, num2);
            }
        }

    }

    /// <summary>
    /// Game id 0 stands for "all": it fetches gameStats(0) and keeps every entry. For a chosen game
    /// it fetches gameStats(gameId), keeps the entries whose m_games contains that id, and passes
    /// the id to each cell.
    /// </summary>
    public void onGameStatChange(int num)
    {
        string stat = statDictionary[gameStatDropdown.options[num].text];
        int gameId = 0;
        if (stat != "all")
        {
            gameId = LGConfig.gameId(stat);
        }

        foreach (PeltaTiatatCell cell in m_gameStatCell)
        {
            DestroyImmediate(cell.gameObject);
        }
        m_gameStatCell.Clear();

        int num2 = 0;
        var gameStatList = m_user.gameStats(gameId);
        for (int i = 0; i < gameStatList.Count; ++i)
        {
            VELDETOUserGameStat gameStat = gameStatList.ElementAt(i);
            if (gameStat.m_games.ContainsKey(gameId) || gameId == 0)
            {
                num2++;
                PeltaTiatatCell p = gameStatPrefab[num2 % gameStatPrefab.Length].instantiate<PeltaTiatatCell>(gameStatPlace);
                m_gameStatCell.Add(p);
                p.setStat(gameStat, num2, gameId);
            }
        }
    }

    /// <summary>
    /// Asks the session for the profile; the reply comes back through onProfileLoad.
    /// </summary>
    private void load()
    {
        LGApplication.app().session().profileLoad();
    }

    /// <summary>
    /// For a guest logon it returns before hiding the wait indicator or filling anything, so
    /// m_canSave stays false and no edit is saved. On success it fills the form, seeds the values
    /// that save() sends, shows the level and avatar, sends the other queries, labels the tabs and
    /// finally enables saving.
    /// </summary>
    private void onProfileLoad(LGEvent e)
    {
        if (LGApplication.app().session().logonGuest())
        {
            return;
        }

        m_layout.waitHide();
        LGApplication.app().modalmanager().modalWaitHide(true);

        if (e.m_error > 0)
        {
            LGApplication.app().navigator().gotoScene("LGSError");
            return;
        }
        m_open = true;

        loginLabel.text = m_user.m_login;
        passwordInput.text = m_user.m_password;

        // Removes every "#" from the nick before showing it for editing. save() then sends the
        // field without those characters.
        nickInput.text = m_user.m_nick.Replace ("#", "");
        // Keeps only the text before the first space of m_enterFirst. When registerDateShort is
        // false, the localized prefix and a space come first.
        registerDateLabel.text = (registerDateShort ? "" : localizable("profile.profile_register", "") + " ") + m_user.m_enterFirst.Split(' ')[0];

        if (genderDropdown == null)
        {
            if (genderLabel != null)
            {
                genderLabel.text = LGCommon.genderById(m_user.m_gender);
            }
            if (genderIcon != null)
            { 
                genderIcon.overrideSprite = EVRONIASpriteStorage.getInstance().getSprite("gender", "g" + m_user.m_gender.ToString());
            }
        }
        else
        {
            // Setting dropdown values raises onValueChanged, but m_canSave is still false. Any
            // change handler reached by these events therefore does not save.
            genderDropdown.value = m_user.m_gender;
            genderDropdown.RefreshShownValue();
        }
        if (languageDropdown == null)
        {
            if (languageLabel != null)
            {
            languageLabel.text = LGCommon.languageById(m_user.m_language);
            }
        }
        else
        {
            languageDropdown.value = m_user.m_language;
            languageDropdown.RefreshShownValue();
        }
  
        if (countryDropdown == null)
        {
            if (countryLabel != null)
            {
                countryLabel.text = LGCommon.countryById(m_user.m_country);
            }
            m_flag.setFlag(m_user.m_country);
        }
        else
        {
            countryDropdown.value = m_user.m_country;
            countryDropdown.RefreshShownValue();
        }

        // Seeds the values that save() sends, so a field the user does not touch is saved as it
        // was loaded.
        m_genderId = m_user.m_gender;
        m_countryId = m_user.m_country;
        m_languageId = m_user.m_language;

        if (countryGeoLabel != null)
        {
            countryGeoLabel.text = LGCommon.countryById(m_user.m_countryGeo);
        }

        string localized1 = localizable("profile.profile_level1", "Level ");
        string localized2 = localizable("profile.profile_level2", " of Level ");

        // With the default texts, level 5, progress 40 and next level 6 give "Level 5 (40% of
        // Level 6)". The bar below fills to 40 / 100f = 0.4.
        ratingLabel.text = localized1 + m_user.m_level.ToString() + " (" + m_user.m_levelNextProgress.ToString() + "%" + localized2 + m_user.m_levelNext.ToString() + ")";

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
            LevelLabelDesc.text = localized1;
        }
        if (LevelLabelProgress != null)
        {
            LevelLabelProgress.fillAmount = m_user.m_levelNextProgress / 100f;
        }

        m_avatarId = m_user.m_avatar;

        // A cached image is shown at once, with the rotate button only when m_user.m_avatar is 0.
        // Without a cached image, onAvatarDownloaded is subscribed before the download starts so
        // its reply is caught.
        if (m_user.m_avatarImage != null)
        {
            m_avatar.setImage(m_user.m_avatarImage.image());
            rotateButton.gameObject.SetActive(true);
            if (m_user.m_avatar != 0)
            {
                rotateButton.gameObject.SetActive(false);
            }
        }
        else
        {
            rotateButton.gameObject.SetActive(false);
            eventSign(m_user.eventAvatarDownloaded, onAvatarDownloaded);
            m_avatar.showIndicator();

            m_user.avatarDownload(true);
        }

        // Runs after the country block, so whenever m_flag exists the flag ends up showing
        // m_countryGeo.
        if (m_flag != null)
        {
            m_flag.setFlag(m_user.m_countryGeo);
        }
        if (m_project != null)
        {
            m_project.setProject(m_user.m_projectAuth);
        }

        setStatus();

        // Each reply arrives on an event subscribed in onCreate. Statistics and history are not
        // requested here but on the first press of their tab.
        m_user.queryShort();
        m_user.queryCommon();

        m_user.queryGamePersonal();
        m_user.queryAwardStat();
        m_user.queryGiftStat();

        if (versionLabel != null)
        {
            versionLabel.text = localizable("profile.version") + " " + LGApplication.app().navigator().m_versionShort;
        }

        if (deleteAccountLabel != null)
        {
            deleteAccountLabel.text = localizable("profile.profile_delete_title");
        }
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
        if (historyAltGameLabel != null)
        {
            historyAltGameLabel.text = localizable("profile.players");
        }
        if (historyAltEmptyLabel != null)
        {
            historyAltEmptyLabel.text = "";
        }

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

        // Enabled last, so nothing done while filling the form can start save().
        m_canSave = true;
    }

    /// <summary>
    /// The first status that matches sets its icon with an opaque white tint and returns. When no
    /// status matches, the sprite is cleared and an alpha of 0 hides the image.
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
                return;
            }
            if (m_user.isStatusClub())
            {
                statusImage.overrideSprite = EVRONIASpriteStorage.getInstance().getSprite("statusTable", "table_icon_status_club");
                statusImage.color = Color.white;
                return;
            }
            if (m_user.isStatusVip())
            {
                statusImage.overrideSprite = EVRONIASpriteStorage.getInstance().getSprite("statusTable", "table_icon_status_vip");
                statusImage.color = Color.white;
                return;
            }
            if (m_user.isStatusPriveledge())
            {
                statusImage.overrideSprite = EVRONIASpriteStorage.getInstance().getSprite("statusTable", "table_icon_status_priviledge");
                statusImage.color = Color.white;
                return;
            }
            if (m_user.isStatusGold())
            {
                statusImage.overrideSprite = EVRONIASpriteStorage.getInstance().getSprite("statusTable", "table_icon_status_vip_gold");
                statusImage.color = Color.white;
                return;
            }
            if (m_user.isStatusPlatinum())
            {
                statusImage.overrideSprite = EVRONIASpriteStorage.getInstance().getSprite("statusTable", "table_icon_status_vip_platinum");
                statusImage.color = Color.white;
                return;
            }
            statusImage.overrideSprite = null;
            statusImage.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
        }
    }

    /// <summary>
    /// While the session sleeps it only records m_needSave for onWake. It also returns without a
    /// message when the login, password or nick is empty. Otherwise it shows a wait overlay that
    /// onProfileSave hides.
    /// </summary>
    protected void save()
    {
        if (m_sleep)
        {
            m_needSave = true;
            return;
        }
        if (loginLabel.text.Length == 0 || passwordInput.text.Length == 0 || nickInput.text.Length == 0) 
        {
            return;
        }

        LGApplication.app().modalmanager().modalWaitShow("wait.Waiting");

        // The birthday is passed on unchanged from m_user, and the last argument is null. The
        // return value tells whether the request was sent.
        bool sent = LGApplication.app().session().profileSave(
            loginLabel.text,
            passwordInput.text,
            nickInput.text,
                m_genderId,
                m_user.m_birthday,
                m_languageId,
            m_countryId,
            m_avatarId,
                null
        );
        // When the request was not sent, no reply will hide the overlay, so it is hidden here
        // before opening the error scene with the save error code.
        if (!sent)
        {
            LGApplication.app().modalmanager().modalWaitHide(false);
            LGApplication.app().navigator().gotoScene("LGSError", LGError.errorUserProfileSave);
        }
    }

    /// <summary>
    /// Hides the wait overlay and clears m_needSave on any reply, success or error. An error opens
    /// the error scene with the save error code.
    /// </summary>
    protected void onProfileSave(LGEvent e)
    {
        LGApplication.app().modalmanager().modalWaitHide(true);
        m_needSave = false;

        if (e.m_error > 0)
        {
            LGApplication.app().navigator().gotoScene("LGSError", LGError.errorUserProfileSave);
            return;
        }
    }

    /// <summary>
    /// Web, Mac and Windows open the browser avatar builder through onBuildAvatarTouch. Other
    /// platforms open the camera, and its take and close events go to onImagePicked and
    /// onImageNotPicked.
    /// </summary>
    public void take()
    {
        if (LGApplication.app().isWeb () || LGApplication.app().platformIsMac() || LGApplication.app().platformIsWindows())
        {
            this.onBuildAvatarTouch();
        }
        else
        {
            eventSign("/event/user/camera/take", onImagePicked);
            eventSign("/event/user/camera/close", onImageNotPicked);
            // gameCenter().m_skip is set before control passes to the native picker; upload does
            // the same.
            LGApplication.app().gameCenter().m_skip = true;
            LGMedia.takePhoto();
        }
    }

    /// <summary>
    /// Opens the photo picker with dimension 0.
    /// </summary>
    public void upload()
    {
        this.upload(0);
    }

    /// <summary>
    /// The picked file arrives on "event/fileOpen/avatar" and is handled by onFileOpenAvatar. The
    /// camera handlers are subscribed too, and each of the three image handlers removes both of
    /// them.
    /// </summary>
    public void upload(int dimension)
    {
        eventSign("/event/user/camera/take", onImagePicked);
        eventSign("/event/user/camera/close", onImageNotPicked);
        LGApplication.app().gameCenter().m_skip = true;
        LGMedia.uploadPhoto("event/fileOpen/avatar", dimension);
    }

    /// <summary>
    /// A Texture2D in the event data is wrapped in an LGImage and uploaded, with a wait overlay
    /// that onAvatarUploaded hides. Any other data only hides the rotate button.
    /// </summary>
    private void onFileOpenAvatar(LGEvent e)
    {
        Texture2D t = e.m_data as Texture2D;
        if (t != null)
        {
            this.logMsg("EVRONIAProfile - onFileOpenAvatar avatar update");

            LGImage img = new LGImage();
            img.imageSet(t);
            LGApplication.app().modalmanager().modalWaitShow("wait.Waiting");
            eventSign(m_user.eventAvatarUploaded, onAvatarUploaded);
            m_user.avatarUpload(img);
            if (rotateButton != null)
            {
                this.rotateButton.gameObject.SetActive(true);
            }
        }
        else
        {
            this.logMsg("EVRONIAProfile - onFileOpenAvatar failed");

            if (rotateButton != null)
            {
                this.rotateButton.gameObject.SetActive(false);
            }
        }

        eventUnsign("/event/user/camera/take", this.onImagePicked);
        eventUnsign("/event/user/camera/close", this.onImageNotPicked);
    }

    /// <summary>
    /// Handles a camera picture the same way onFileOpenAvatar handles a file, then removes both
    /// camera subscriptions so each take is handled once.
    /// </summary>
    private void onImagePicked(LGEvent e)
    {
        this.logMsg("<color=green><b>onImagePicked</b></color>");

        Texture2D t = e.m_data as Texture2D;
        if (t != null)
        {
            this.rotateButton.gameObject.SetActive(true);

            LGImage img = new LGImage();
            img.imageSet(t);
            LGApplication.app().modalmanager().modalWaitShow("wait.Waiting");
            eventSign(m_user.eventAvatarUploaded, onAvatarUploaded);
            m_user.avatarUpload(img);
        }
        else
        {
            this.rotateButton.gameObject.SetActive(false);
        }

        eventUnsign("/event/user/camera/take", this.onImagePicked);
        eventUnsign("/event/user/camera/close", this.onImageNotPicked);
    }

    /// <summary>
    /// A closed camera hides the rotate button and removes both camera subscriptions.
    /// </summary>
    private void onImageNotPicked(LGEvent e)
    {
        this.logMsg("<color=green><b>onImageNotPicked</b></color>");

        this.rotateButton.gameObject.SetActive(false);

        eventUnsign("/event/user/camera/take", this.onImagePicked);
        eventUnsign("/event/user/camera/close", this.onImageNotPicked);
    }

    /// <summary>
    /// Removes its own subscription on every path, so each subscription handles one download. A
    /// missing widget, an error or a missing image shows no picture; a loaded image is shown, with
    /// the rotate button only when m_user.m_avatar is 0.
    /// </summary>
    private void onAvatarDownloaded(LGEvent e)
    {
        logMsg("EVRONIAProfile, onAvatarDownloaded received");

        if (m_avatar == null)
        {
            eventUnsign(m_user.eventAvatarDownloaded, onAvatarDownloaded);
            return;
        }

        if (e.isError())
        {
            m_avatar.setImage(null);
            eventUnsign(m_user.eventAvatarDownloaded, onAvatarDownloaded);
            return;
        }

        if (m_user.m_avatarImage == null)
        {
            m_avatar.setImage(null);
            eventUnsign(m_user.eventAvatarDownloaded, onAvatarDownloaded);
            return;
        }

        m_avatar.setImage(m_user.m_avatarImage.image());
        eventUnsign(m_user.eventAvatarDownloaded, onAvatarDownloaded);
        this.rotateButton.gameObject.SetActive(true);
        if (m_user.m_avatar != 0)
        {
            this.rotateButton.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Hides the wait overlay and unsubscribes at once, so each upload needs a fresh subscription.
    /// On error it subscribes onAvatarDownloaded, shows the loading indicator and opens the error
    /// scene with the code given.
    /// </summary>
    protected void onAvatarUploaded(LGEvent e)
    {
        logMsg("EVRONIAProfile, onAvatarUploaded received " + e.m_error.ToString() + " - " + e.m_data);

        LGApplication.app().modalmanager().modalWaitHide(true);
        eventUnsign(m_user.eventAvatarUploaded, onAvatarUploaded);

        if (e.isError())
        {
            LGApplication.app().modalmanager().modalWaitHide();
            eventSign(m_user.eventAvatarDownloaded, onAvatarDownloaded);
            m_avatar.showIndicator();
            m_layout.m_scene.m_navigator.gotoScene("LGSError", 11008L);
        }
    }

    /// <summary>
    /// Copies the new avatar id, so the next save() sends it.
    /// </summary>
    protected void onAvatarChange(LGEvent e)
    {
        logMsg("EVRONIAProfile, onAvatarChange received", "green");

        LGApplication.app().modalmanager().modalWaitHide(true);

        if (e.m_error > 0)
        {
            LGApplication.app().navigator().gotoScene("LGSError");
            return;
        }

        m_avatarId = m_user.m_avatar;
    }

    /// <summary>
    /// Ignores error events. Otherwise it takes the new avatar id, closes any recorded web modal,
    /// hides the rotate button and starts a fresh download that onAvatarDownloaded handles.
    /// </summary>
    protected void onAvatarRefresh(LGEvent e)
    {
        logMsg("EVRONIAProfile, onAvatarRefresh received", "green");

        if (e.isError())
        {
            return;
        }

        m_avatarId = m_user.m_avatar;
        if (m_guidAvatarModal.Length > 0)
        {
            LGApplication.app().webBridge().jsModalDestroy(m_guidAvatarModal);
            m_guidAvatarModal = "";
        }

        rotateButton.gameObject.SetActive(false);
        eventSign(m_user.eventAvatarDownloaded, onAvatarDownloaded);
        m_avatar.showIndicator();
        m_user.avatarDownload(true);
    }

    /// <summary>
    /// Posts a "create" request carrying the session key to the token script on the CGI host.
    /// onBuildAvatarToken then opens the image host's avatar page in the external browser.
    /// </summary>
    public void onBuildAvatarTouch()
    {
        LGData d = new LGData("data");
        d.nodeAdd("user");
        d.attrAddStr("user.cm", "create");
        d.attrAddStr("user.recipient", "img");
        d.attrAddStr("user.key", LGApplication.app().session().key());

        string url = "https://" + LGSession.getUrlCgi() + "/v3_token.php";
        LGApplication.app().session().httpSend(url, d, onBuildAvatarToken);
    }

    /// <summary>
    /// Each failure, whether a transport error, a response not named "ok" or an empty token, is
    /// only logged, and no page opens.
    /// </summary>
    private void onBuildAvatarToken(LGEvent e)
    {
        if (e.isError())
        {
            this.logMsg("create build-avatar token failed");
            return;
        }
        LGData d = (e.m_data as LGHttpData).responseData();
        if (!d.isName("ok"))
        {
            this.logMsg("create build-avatar token failed");
            return;
        }
        string token = d.attrStr("token");
        if (token.Length < 1)
        {
            this.logMsg("create build-avatar token failed");
            return;
        }
        this.logMsg("create build-avatar token received");

        // The page receives the token, the app language and nologo=1 as query parameters.
        Application.OpenURL("https://" + LGSession.getUrlImg() + "/avatar.php?token=" + token + "&lang=" + LGApplication.app().language() + "&nologo=1");
    }

    /// <summary>
    /// Flips the sound state, then refreshes the label and the on and off objects the same way
    /// onAwake does.
    /// </summary>
    public void onSoundSwitch()
    {
        LGApplication.app().sounds().soundSwitch(!LGApplication.app().sounds().isOn());

        if (soundButtonLabel != null)
        {
            soundButtonLabel.text = localizable("profile.profile_sound", "Sound");

            soundButtonOn.SetActive(LGApplication.app().sounds().isOn());
            soundButtonOff.SetActive(!LGApplication.app().sounds().isOn());
        }
    }

    /// <summary>
    /// Rotates the cached avatar image, shows the result and uploads it, with onAvatarUploaded
    /// hiding the wait overlay. m_user.m_avatarImage must be non-null here.
    /// </summary>
    public void onRotateTouch()
    {
        m_user.m_avatarImage.rotate();
        m_avatar.setImage(m_user.m_avatarImage.image());

        rotateButton.gameObject.SetActive(true);
        LGApplication.app().modalmanager().modalWaitShow("wait.Waiting");
        eventSign(m_user.eventAvatarUploaded, onAvatarUploaded);
        m_user.avatarUpload(m_user.m_avatarImage);
    }

    /// <summary>
    /// Left empty; the password is saved only when editing ends.
    /// </summary>
    public void onPasswordChange(string s)
    {
        return;
    }

    /// <summary>
    /// Ending a password edit saves through checkSaveButtonOnOff once loading has finished.
    /// </summary>
    public void onPasswordEnd(string s)
    {
        checkSaveButtonOnOff();
    }

    /// <summary>
    /// Left empty; the nick is saved only when editing ends.
    /// </summary>
    public void onNickChange(string s)
    {
        return;
    }

    public void onNickEnd(string s)
    {
        checkSaveButtonOnOff();
    }

    /// <summary>
    /// Opens the gift scene with m_user as its data.
    /// </summary>
    public void onGiftTouch()
    {
        LGApplication.app().navigator().gotoScene("LGSUserPresent", m_user);
    }

    /// <summary>
    /// Opens the award scene with m_user as its data.
    /// </summary>
    public void onAwardTouch()
    {
        LGApplication.app().navigator().gotoScene("LGSUserAward", m_user);
    }

    /// <summary>
    /// Cycles the gender id through 1, 2 and 3: from 3 it becomes 4 and wraps to 1, and from 0 it
    /// becomes 1. It then updates the label and icon and saves.
    /// </summary>
    public void onGenderTouch()
    {
        m_genderId++;
        if (m_genderId == 4)
        {
            m_genderId = 1;
        }
        genderLabel.text = LGCommon.genders[m_genderId.ToString()];

        if (genderIcon != null)
        {
            genderIcon.overrideSprite = EVRONIASpriteStorage.getInstance().getSprite("gender", "g" + m_genderId.ToString());
        }

        checkSaveButtonOnOff();
    }

    /// <summary>
    /// Stores the option index itself as the gender id, the same mapping onProfileLoad uses when it
    /// sets value from m_user.m_gender.
    /// </summary>
    public void onGenderChange(int num)
    {
        m_genderId = num;

        checkSaveButtonOnOff();
    }

    /// <summary>
    /// Stores the option index as the language id, matching onProfileLoad, which sets value from
    /// m_user.m_language.
    /// </summary>
    public void onLanguageChange(int num)
    {
        m_languageId = num;

        checkSaveButtonOnOff();
    }

    /// <summary>
    /// Stores the option index as the country id, matching onProfileLoad, which sets value from
    /// m_user.m_country.
    /// </summary>
    public void onCountryChange(int num)
    {
        m_countryId = num;

        checkSaveButtonOnOff();
    }

    /// <summary>
    /// Saves at once instead of toggling a button. Before a profile has loaded, or after a guest
    /// logon, it does nothing.
    /// </summary>
    protected void checkSaveButtonOnOff()
    {
        if (!m_canSave)
        {
            return;
        }

        save();
    }

    /// <summary>
    /// Asks for statistics only until the first reply arrives. A modal wait shows meanwhile, and
    /// onUserGameStat hides it.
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
    /// Asks for history only until the first reply arrives. onUserHistory hides the modal wait
    /// shown here.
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

    /// <summary>
    /// Shows a yes/no modal sized 900 by 600. Only the yes button goes on, through doDeleteAccount.
    /// </summary>
    public void deleteAccount()
    {
        EVRONIAModalYesNo modal = LGApplication.app().modalmanager().modalShow(typeof(EVRONIAModalYesNo)) as EVRONIAModalYesNo;

        string title = localizable("profile.profile_delete_title", "Delete ");
        string localYes = localizable("profile.profile_delete_yes", "Yes");
        string localNo = localizable("profile.profile_delete_no", "No");
        string localDel = localizable("profile.profile_delete", "Really delete?");

        modal.setLabes(title, localYes, localNo, localDel);
        modal.frame.sizeDelta = new Vector2(900, 600);

        modal.onYesPressDelegate = doDeleteAccount;
    }

    /// <summary>
    /// Sends the deletion request with the session key and shows a wait overlay that
    /// onDeleteAccount hides.
    /// </summary>
    public void doDeleteAccount()
    {
        string url = m_pathDelete;
        url += "?key=" + LGApplication.app().session().key();
        LGApplication.app().session().httpSend(url, onDeleteAccount);
        LGApplication.app().modalmanager().modalWaitShow("wait.Waiting");
    }

    /// <summary>
    /// An error reply is only logged. An "ok" response calls the root's onDestroyTouch and then its
    /// onCreateTouch; any other response name does nothing.
    /// </summary>
    private void onDeleteAccount(LGEvent e)
    {
        LGApplication.app().modalmanager().modalWaitHide(true);

        if (e.isError())
        {
            logMsg("onDeleteAccount error");
            return;
        }

        if ((e.m_data as LGHttpData).responseData().name().Equals("ok"))
        {
            EVRONIARoot root = EVRONIARoot.current;   // onDestroyTouch clears current
            root.onDestroyTouch();
            root.onCreateTouch();
        }
    }
}
