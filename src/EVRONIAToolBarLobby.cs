/*
 * Lobby toolbar that shows the current user's nickname, balance, level, star rating, status art,
 * flag and avatar, and turns button presses into navigation events. onAwake places the avatar,
 * flag and rating prefabs into their placeholders, caches the user from VELDETOUser.lgMe() and
 * blanks the labels. OnEnable fills every widget from that user and the session, then subscribes
 * to balance, rating, status, profile and avatar events; OnDisable drops all of them. Between the
 * game-start and game-end balance events, session balance updates are ignored and balances sent by
 * the game drive the cash label instead. Each cash change is also passed on to the lobby nav bar.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

using SELSALIO.Models;
using SELSALIO.Config;
using SELSALIO.Common;
using SELSALIO.Common.Events;

using SELSALIO.Modules.Prefab;
using SELSALIO.Modules.Navigator;

public class EVRONIAToolBarLobby : EVRONIAToolBarBase {

    [SerializeField] protected RectTransform AvatarPlace;
    [SerializeField] protected RectTransform FlagPlace;
    [SerializeField] protected RectTransform RatingPlace;

    [SerializeField] protected Image Coin1;
    [SerializeField] protected Image Coin2;
    [SerializeField] protected Image Coin3;

    [SerializeField] protected Image Star1;
    [SerializeField] protected Image Star2;
    [SerializeField] protected Image Star3;

    [SerializeField] protected Image icon;
    [SerializeField] protected Text nickText;
    [SerializeField] protected Text cashText;
    [SerializeField] protected Text statusText;
    [SerializeField] protected Text ratingText;
    [SerializeField] protected Text ratingText2;
    [SerializeField] protected Text buttonText;
    [SerializeField] protected Button profileButton;
    [SerializeField] protected Button helpButton;
    [SerializeField] protected Button bankButton;
    [SerializeField] protected Button bankButton2;

    [SerializeField] protected Button ratingButton;
    [SerializeField] protected Button richButton;
    [SerializeField] protected Button statusButton;

    [SerializeField] protected Image ratingImage;
    [SerializeField] protected Image statusImage;
    [SerializeField] protected Image statusFrame;

    [SerializeField] protected EVRONIAObject AvatarPrefab;
    [SerializeField] protected EVRONIAObject FlagPrefab;
    [SerializeField] protected EVRONIAObject RatingPrefab;

    protected EVRONIAAvatar m_avatar;
    protected EVRONIAFlag m_flag;
    protected EVRONIARating m_rating;

    /// <summary>
    /// Set in onAwake. SetStatus, SetRatingStar and the event handlers read it without a null
    /// check, so they must not run before onAwake.
    /// </summary>
    protected VELDETOUser m_userMe = null;
    /// <summary>
    /// Set by disableBankButton and cleared by enableBankButton. While it is true, the bank, rich
    /// and status presses send nothing, even when their buttons are still interactable.
    /// </summary>
    protected bool m_bankDisabled = false;
    /// <summary>
    /// True between the game-start and game-end balance events, and makes onBalance ignore session
    /// updates. onAwake and OnDisable reset it, so a toolbar disabled in the middle of a game does
    /// not come back with session updates blocked.
    /// </summary>
    protected bool m_balanceFromGame = false;

    /// <summary>
    /// Navigation target that the profile button sends; it is not gated by the bank flag.
    /// </summary>
    public string m_screenProfile;
    /// <summary>
    /// When it is longer than one character, SetStatus takes frame art from the atlas "status_" +
    /// prefix, using sprite names that start with the prefix. For example, prefix "lb" with club
    /// status gives atlas "status_lb" and sprite "lb_club". A null or one-character value falls
    /// back to the "statusFrames" atlas.
    /// </summary>
    public string m_statusPrefix = null;

    /// <summary>
    /// Optional. When it is unset, SetCash searches the scene for a nav bar on every call, because
    /// the result is not cached.
    /// </summary>
    public EVRONIANavBarLobby m_myNavbar;

    public virtual void onProfileButtonPress() {
        eventSend(LGNavigatorBase.eventNavigation, m_screenProfile);
    }

    public virtual void onBankButtonPress() {
        if (m_bankDisabled)
            return;

        eventSend(LGNavigatorBase.eventNavigation, "bank");
    }

    public virtual void onInfoButtonPress() {
        eventSend(LGNavigatorBase.eventNavigation, "info");
    }

    public virtual void onRatingButtonPress() {
        eventSend(LGNavigatorBase.eventNavigation, "rating");
    }

    /// <summary>
    /// Goes to the same "bank" target as the bank button and is blocked by the same flag.
    /// </summary>
    public virtual void onRichButtonPress() {
        if (m_bankDisabled)
            return;

        eventSend(LGNavigatorBase.eventNavigation, "bank");
    }

    /// <summary>
    /// Blocked by the bank flag as well, although it opens the status screen.
    /// </summary>
    public virtual void onStatusButtonPress() {
        if (m_bankDisabled)
            return;

        eventSend(LGNavigatorBase.eventNavigation, "status");
    }

    /// <summary>
    /// Returns an empty string, not null, when no nickname label is assigned.
    /// </summary>
    public string GetNickname() {
        if(nickText != null)
            return nickText.text;

        return "";

    }

    public void SetNickname(string s) {
        if (nickText != null)
            nickText.text = s;
    }

    /// <summary>
    /// Returns the formatted text on display, not a number, and needs cashText to be assigned.
    /// </summary>
    public string GetCash() {
        return cashText.text;
    }

    /// <summary>
    /// A negative amount means the balance is unknown and blanks the label; onAwake passes -1 to do
    /// this. When cashText is unassigned, the method returns before the nav bar is updated. The nav
    /// bar still receives negative amounts.
    /// </summary>
    public void SetCash(long s) {
        if(cashText == null)
            return;

        if (s < 0)
            cashText.text = "";
        else
            cashText.text = LGCommon.moneyFormatted3(s);

        // The assigned reference is used first; otherwise the first EVRONIANavBarLobby found in
        // the scene is used.
        EVRONIANavBarLobby myNavbar = m_myNavbar;
        if(myNavbar == null) {
            myNavbar = GameObject.FindObjectOfType<EVRONIANavBarLobby>();
        }

        if(myNavbar != null) {
            myNavbar.SetCash(s);
        }
    }

    /// <summary>
    /// Returns early when onAwake made no rating widget, because its placeholder or prefab was
    /// missing. It shows the widget, which onAwake left hidden. A nonzero id shows the per-game
    /// stars and rate, with -1 as the third value. Zero shows the overall level stars, the overall
    /// rating and the level.
    /// </summary>
    public void SetRatingStar(int gameId) {
        if (m_rating == null) {
            return;
        }

        m_rating.show();

        if (gameId != 0) {
            int curStar = m_userMe.rateStar(gameId);
            if (m_rating) {
                m_rating.setRating(curStar, m_userMe.rate(gameId), -1);
            }
        } else {
            int curStar = m_userMe.levelStar();
            if (m_rating) {
                m_rating.setRating(curStar, m_userMe.m_rating, m_userMe.m_level);
            }
        }
    }
                                      
    /// <summary>
    /// With both labels assigned, each gets its own part, and ratingText must then also be
    /// assigned. With only ratingText, the two parts are joined: "Lv" and "7" give "Lv7".
    /// </summary>
    public void SetRating( string r, string r2) {
        if (ratingText2 != null) {
            ratingText2.text = r2;
            ratingText.text = r;
        } else {
            if (ratingText != null) {
                ratingText.text = r + r2;
            }
        }
    }

    /// <summary>
    /// Each widget checks the status predicates in a fixed order: ordinary, club, vip, privilege,
    /// gold, platinum. The first true one picks the art. When none match, the sprite is cleared and
    /// the alpha is set to 0, which hides the image while keeping its place in the layout.
    /// </summary>
    public void SetStatus() {
        if (statusText != null) {
            statusText.text = m_userMe.m_statusName;
        }

        if (statusImage != null) {
            // This sets overrideSprite rather than sprite, so the image's own assigned sprite is
            // left in place underneath.
            if (m_userMe.isStatusOrdinary()) {
                statusImage.overrideSprite = EVRONIASpriteStorage.getInstance().getSprite("statusTable", "table_icon_status_ordinary");
                statusImage.color = Color.white;
            } else if (m_userMe.isStatusClub()) {
                statusImage.overrideSprite = EVRONIASpriteStorage.getInstance().getSprite("statusTable", "table_icon_status_club");
                statusImage.color = Color.white;
            } else if (m_userMe.isStatusVip()) {
                statusImage.overrideSprite = EVRONIASpriteStorage.getInstance().getSprite("statusTable", "table_icon_status_vip");
                statusImage.color = Color.white;
            } else if (m_userMe.isStatusPriveledge()) {
                statusImage.overrideSprite = EVRONIASpriteStorage.getInstance().getSprite("statusTable", "table_icon_status_priviledge");
                statusImage.color = Color.white;
            } else if (m_userMe.isStatusGold()) {
                statusImage.overrideSprite = EVRONIASpriteStorage.getInstance().getSprite("statusTable", "table_icon_status_vip_gold");
                statusImage.color = Color.white;
            } else if (m_userMe.isStatusPlatinum()) {
                statusImage.overrideSprite = EVRONIASpriteStorage.getInstance().getSprite("statusTable", "table_icon_status_vip_platinum");
                statusImage.color = Color.white;
            } else {
                statusImage.overrideSprite = null;
                statusImage.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
            }
        }

        if (statusFrame != null) {
            // Length > 1 means a one-character prefix is treated as no prefix.
            if (m_statusPrefix != null && m_statusPrefix.Length > 1) {
                if (m_userMe.isStatusOrdinary()) {
                    statusFrame.sprite = EVRONIASpriteStorage.getInstance().getSprite("status_" + m_statusPrefix, m_statusPrefix + "_ordinary");
                    statusFrame.color = Color.white;
                } else if (m_userMe.isStatusClub()) {
                    statusFrame.sprite = EVRONIASpriteStorage.getInstance().getSprite("status_" + m_statusPrefix, m_statusPrefix + "_club");
                    statusFrame.color = Color.white;
                } else if (m_userMe.isStatusVip()) {
                    statusFrame.sprite = EVRONIASpriteStorage.getInstance().getSprite("status_" + m_statusPrefix, m_statusPrefix + "_vip");
                    statusFrame.color = Color.white;
                } else if (m_userMe.isStatusPriveledge()) {
                    statusFrame.sprite = EVRONIASpriteStorage.getInstance().getSprite("status_" + m_statusPrefix, m_statusPrefix + "_priviledge");
                    statusFrame.color = Color.white;
                } else if (m_userMe.isStatusGold()) {
                    statusFrame.sprite = EVRONIASpriteStorage.getInstance().getSprite("status_" + m_statusPrefix, m_statusPrefix + "_vip_gold");
                    statusFrame.color = Color.white;
                } else if (m_userMe.isStatusPlatinum()) {
                    statusFrame.sprite = EVRONIASpriteStorage.getInstance().getSprite("status_" + m_statusPrefix, m_statusPrefix + "_vip_platinum");
                    statusFrame.color = Color.white;
                } else {
                    statusFrame.sprite = null;
                    statusFrame.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
                }

                // When the frame image sits on the profile button's own object, the button's
                // sprite-swap states are rebuilt as well, so its highlight and press art match the
                // status. A fresh SpriteState each time stops art from the previous status
                // carrying over. This needs profileButton to be assigned whenever statusFrame is.
                if (statusFrame.gameObject == profileButton.gameObject) {
                    SpriteState buttonState = new SpriteState();
                    if (m_userMe.isStatusOrdinary()) {
                        buttonState.selectedSprite = EVRONIASpriteStorage.getInstance().getSprite("status_" + m_statusPrefix, m_statusPrefix + "_ordinary");
                        buttonState.highlightedSprite = EVRONIASpriteStorage.getInstance().getSprite("status_" + m_statusPrefix, m_statusPrefix + "_ordinary_hl");
                        buttonState.pressedSprite = EVRONIASpriteStorage.getInstance().getSprite("status_" + m_statusPrefix, m_statusPrefix + "_ordinary_down");
                    } else if (m_userMe.isStatusClub()) {
                        buttonState.selectedSprite = EVRONIASpriteStorage.getInstance().getSprite("status_" + m_statusPrefix, m_statusPrefix + "_club");
                        buttonState.highlightedSprite = EVRONIASpriteStorage.getInstance().getSprite("status_" + m_statusPrefix, m_statusPrefix + "_club_hl");
                        buttonState.pressedSprite = EVRONIASpriteStorage.getInstance().getSprite("status_" + m_statusPrefix, m_statusPrefix + "_club_down");
                    } else if (m_userMe.isStatusVip()) {
                        buttonState.selectedSprite = EVRONIASpriteStorage.getInstance().getSprite("status_" + m_statusPrefix, m_statusPrefix + "_vip");
                        buttonState.highlightedSprite = EVRONIASpriteStorage.getInstance().getSprite("status_" + m_statusPrefix, m_statusPrefix + "_vip_hl");
                        buttonState.pressedSprite = EVRONIASpriteStorage.getInstance().getSprite("status_" + m_statusPrefix, m_statusPrefix + "_vip_down");
                    } else if (m_userMe.isStatusPriveledge()) {
                    } else if (m_userMe.isStatusGold()) {
                        buttonState.selectedSprite = EVRONIASpriteStorage.getInstance().getSprite("status_" + m_statusPrefix, m_statusPrefix + "_vip_gold");
                        buttonState.highlightedSprite = EVRONIASpriteStorage.getInstance().getSprite("status_" + m_statusPrefix, m_statusPrefix + "_vip_gold_hl");
                        buttonState.pressedSprite = EVRONIASpriteStorage.getInstance().getSprite("status_" + m_statusPrefix, m_statusPrefix + "_vip_gold_down");
                    } else if (m_userMe.isStatusPlatinum()) {
                        buttonState.selectedSprite = EVRONIASpriteStorage.getInstance().getSprite("status_" + m_statusPrefix, m_statusPrefix + "_vip_platinum");
                        buttonState.highlightedSprite = EVRONIASpriteStorage.getInstance().getSprite("status_" + m_statusPrefix, m_statusPrefix + "_vip_platinum_hl");
                        buttonState.pressedSprite = EVRONIASpriteStorage.getInstance().getSprite("status_" + m_statusPrefix, m_statusPrefix + "_vip_platinum_down");
                    }

                    profileButton.spriteState = buttonState;
                }
            } else {
                // The default atlas. Here the highlight and press sprites use the
                // avatar_frame_status names, shortened to "gold" and "pt" for the two top
                // statuses.
                if (m_userMe.isStatusOrdinary()) {
                    statusFrame.sprite = EVRONIASpriteStorage.getInstance().getSprite("statusFrames", "ui_navbar_icon_status_ordinary");
                    statusFrame.color = Color.white;
                } else if (m_userMe.isStatusClub()) {
                    statusFrame.sprite = EVRONIASpriteStorage.getInstance().getSprite("statusFrames", "ui_navbar_icon_status_club");
                    statusFrame.color = Color.white;
                } else if (m_userMe.isStatusVip()) {
                    statusFrame.sprite = EVRONIASpriteStorage.getInstance().getSprite("statusFrames", "ui_navbar_icon_status_vip");
                    statusFrame.color = Color.white;
                } else if (m_userMe.isStatusPriveledge()) {
                    statusFrame.sprite = EVRONIASpriteStorage.getInstance().getSprite("statusFrames", "ui_navbar_icon_status_priviledge");
                    statusFrame.color = Color.white;
                } else if (m_userMe.isStatusGold()) {
                    statusFrame.sprite = EVRONIASpriteStorage.getInstance().getSprite("statusFrames", "ui_navbar_icon_status_vip_gold");
                    statusFrame.color = Color.white;
                } else if (m_userMe.isStatusPlatinum()) {
                    statusFrame.sprite = EVRONIASpriteStorage.getInstance().getSprite("statusFrames", "ui_navbar_icon_status_vip_platinum");
                    statusFrame.color = Color.white;
                } else {
                    statusFrame.sprite = null;
                    statusFrame.color = new Color(1.0f, 1.0f, 1.0f, 0.0f);
                }

                if (statusFrame.gameObject == profileButton.gameObject) {
                    SpriteState buttonState = new SpriteState();
                    if (m_userMe.isStatusOrdinary()) {
                        buttonState.selectedSprite = EVRONIASpriteStorage.getInstance().getSprite("statusFrames", "ui_navbar_icon_status_ordinary");
                        buttonState.highlightedSprite = EVRONIASpriteStorage.getInstance().getSprite("statusFrames", "avatar_frame_status_ordinary_hl");
                        buttonState.pressedSprite = EVRONIASpriteStorage.getInstance().getSprite("statusFrames", "avatar_frame_status_ordinary_down");
                    } else if (m_userMe.isStatusClub()) {
                        buttonState.selectedSprite = EVRONIASpriteStorage.getInstance().getSprite("statusFrames", "ui_navbar_icon_status_club");
                        buttonState.highlightedSprite = EVRONIASpriteStorage.getInstance().getSprite("statusFrames", "avatar_frame_status_club_hl");
                        buttonState.pressedSprite = EVRONIASpriteStorage.getInstance().getSprite("statusFrames", "avatar_frame_status_club_down");
                    } else if (m_userMe.isStatusVip()) {
                        buttonState.selectedSprite = EVRONIASpriteStorage.getInstance().getSprite("statusFrames", "ui_navbar_icon_status_vip");
                        buttonState.highlightedSprite = EVRONIASpriteStorage.getInstance().getSprite("statusFrames", "avatar_frame_status_vip_hl");
                        buttonState.pressedSprite = EVRONIASpriteStorage.getInstance().getSprite("statusFrames", "avatar_frame_status_vip_down");
                    } else if (m_userMe.isStatusPriveledge()) {
                    } else if (m_userMe.isStatusGold()) {
                        buttonState.selectedSprite = EVRONIASpriteStorage.getInstance().getSprite("statusFrames", "ui_navbar_icon_status_vip_gold");
                        buttonState.highlightedSprite = EVRONIASpriteStorage.getInstance().getSprite("statusFrames", "avatar_frame_status_gold_hl");
                        buttonState.pressedSprite = EVRONIASpriteStorage.getInstance().getSprite("statusFrames", "avatar_frame_status_gold_down");
                    } else if (m_userMe.isStatusPlatinum()) {
                        buttonState.selectedSprite = EVRONIASpriteStorage.getInstance().getSprite("statusFrames", "ui_navbar_icon_status_vip_platinum");
                        buttonState.highlightedSprite = EVRONIASpriteStorage.getInstance().getSprite("statusFrames", "avatar_frame_status_pt_hl");
                        buttonState.pressedSprite = EVRONIASpriteStorage.getInstance().getSprite("statusFrames", "avatar_frame_status_pt_down");
                    }

                    profileButton.spriteState = buttonState;
                }
            }
        }
    }

    public void SetMoneyRating(int r) {
    }

    /// <summary>
    /// Handles both the avatar-uploaded and avatar-downloaded events. An error, or a user with no
    /// avatar image, clears the picture. Nothing happens when no avatar widget was created.
    /// </summary>
    private void onAvatarDownload(LGEvent e) {
        if (m_avatar == null)
            return;

        if (e.isError()) {
            m_avatar.setImage(null);
            return;
        }

        if (m_userMe.m_avatarImage == null) {
            m_avatar.setImage(null);
            return;
        }

        m_avatar.setImage(m_userMe.m_avatarImage.image());
    }

    /// <summary>
    /// Skipped while the game is sending balances, so a session update cannot overwrite the balance
    /// the game is showing.
    /// </summary>
    protected void onBalance(LGEvent e) {
        if (m_balanceFromGame)
            return;

        SetCash(LGApplication.app().session().balance());
    }

    protected void onBalanceGameStart(LGEvent e) {
        m_balanceFromGame = true;
    }

    protected void onBalanceGameEnd(LGEvent e) {
        m_balanceFromGame = false;
    }

    /// <summary>
    /// The payload must be a boxed long, because unboxing a boxed int throws InvalidCastException.
    /// For example, 1500 shows 1500, and -1 falls back to the session balance. This handler is not
    /// gated by m_balanceFromGame.
    /// </summary>
    protected void onBalanceGame(LGEvent e) {
        long bal = (long)e.m_data;
        if (bal == -1)
            bal = LGApplication.app().session().balance();

        SetCash(bal);
    }

    /// <summary>
    /// Refreshes only the level label; the stars are left as they are.
    /// </summary>
    protected void onRating(LGEvent e) {
        SetRating(localizable("profile.profile_level1"), m_userMe.m_level.ToString());
    }

    protected void onStatus(LGEvent e) {
        SetStatus();
    }

    /// <summary>
    /// Runs on both profile save and profile update. It repeats the OnEnable refresh, except that
    /// the avatar is always downloaded again instead of reusing a cached image.
    /// </summary>
    protected virtual void onUpdateInfo(LGEvent e) {
        logMsg("<color=red>onUpdate " + e.m_name + " " + e.m_data + "</color>");
        eventUnsign(m_userMe.eventMinimal, onUpdateInfo);

        SetNickname(m_userMe.m_nick);
        SetRating(localizable("profile.profile_level1"), m_userMe.m_level.ToString());

        // isGameRoom gives the current room name or null. Null means the lobby, so the overall
        // stars are shown with id 0.
        String curGame = LGApplication.app().navigator().isGameRoom();
        if (curGame != null) {
            SetRatingStar(LGConfig.gameId(curGame));
        } else {
            SetRatingStar(0);
        }

        SetStatus();

        SetCash(LGApplication.app().session().balance());

        if(m_flag != null) {
            m_flag.setFlag(m_userMe.m_countryGeo);
        }

        if (m_avatar != null) {
            m_avatar.showIndicator();
            m_userMe.avatarDownload();
        }
    }

    /// <summary>
    /// The avatar and flag are created only when they do not exist yet. The rating is created
    /// whenever its placeholder and prefab are set, and stays hidden until SetRatingStar runs.
    /// SetParent with false keeps each prefab's local layout under its placeholder.
    /// </summary>
    protected override void onAwake() {

        if ((m_avatar == null && AvatarPlace != null) && (AvatarPrefab != null)) {
            GameObject avatarGO = AvatarPrefab.instantiate();
            avatarGO.transform.SetParent(AvatarPlace, false);
            m_avatar = avatarGO.GetComponent<EVRONIAAvatar>();
        }

        if ((m_flag == null && FlagPlace != null) && (FlagPrefab != null)) {
            GameObject flagGO = FlagPrefab.instantiate();
            flagGO.transform.SetParent(FlagPlace, false);
            m_flag = flagGO.GetComponent<EVRONIAFlag>();
        }

        if ((RatingPlace != null) && (RatingPrefab != null)) {
            GameObject ratingGO = RatingPrefab.instantiate();
            ratingGO.transform.SetParent(RatingPlace, false);
            m_rating = ratingGO.GetComponent<EVRONIARating>();
            m_rating.hide();
        }

        // The user is cached before the setters below run, and every later refresh reads it.
        m_userMe = VELDETOUser.lgMe();
        SetNickname("");
        SetCash(-1);
        SetRating("", "");
        m_balanceFromGame = false;

        if (statusText != null)
            statusText.text = "";

        if (buttonText != null) {
            buttonText.text = localizable("bank.buttonBuy");
        }
    }

    /// <summary>
    /// When the user is not logged on, the avatar, flag and rating components are disabled, and the
    /// method returns before any label is filled or any event is subscribed.
    /// </summary>
    void OnEnable() {
        SELSALIO.Modules.Session.LGSession session = LGApplication.app().session();
        if (!session.isLogon()) {
            if (m_avatar != null)
                m_avatar.enabled = false;

            if (m_flag != null)
                m_flag.enabled = false;

            if (m_rating != null)
                m_rating.enabled = false;

            return;
        }

        SetNickname(m_userMe.m_nick);
        SetRating(localizable("profile.profile_level1"), m_userMe.m_level.ToString());

        String curGame = LGApplication.app().navigator().isGameRoom();
        if (curGame != null) {
            SetRatingStar(LGConfig.gameId(curGame));
        } else {
            SetRatingStar(0);
        }

        SetStatus();

        SetCash(LGApplication.app().session().balance());

        if(m_flag != null) {
            m_flag.setFlag(m_userMe.m_countryGeo);
        }

        // A cached avatar image is used directly. Otherwise a loading indicator is shown and a
        // download starts; the result arrives through onAvatarDownload.
        if (m_avatar != null) {
            if (m_userMe.m_avatarImage != null) {
                m_avatar.setImage(VELDETOUser.lgMe().m_avatarImage.image());
            } else {
                m_avatar.showIndicator();
                m_userMe.avatarDownload();
            }
        }

        // Subscriptions are made on every enable. OnDisable calls eventUnsignAll, so each enable
        // is paired with a teardown.
        eventSign("/event/session/balance/update", onBalance);
        eventSign("LG_EVENT_BALANCE_GAME_START", onBalanceGameStart);
        eventSign("LG_EVENT_BALANCE_GAME_END", onBalanceGameEnd);
        eventSign("LG_EVENT_BALANCE_GAME", onBalanceGame);

        eventSign("/event/session/rating/update", onRating);
        eventSign("/event/session/status/update", onStatus);

        eventSign("/event/session/profile/save", onUpdateInfo);
        eventSign("/event/session/profile/update", onUpdateInfo);

        eventSign(m_userMe.eventAvatarUploaded, onAvatarDownload);
        eventSign(m_userMe.eventAvatarDownloaded, onAvatarDownload);
    }

    void OnDisable() {
        eventUnsignAll();
        m_balanceFromGame = false;
    }

    /// <summary>
    /// Both bank buttons become non-interactable. The flag set here also blocks the rich and status
    /// presses, whose buttons are not touched.
    /// </summary>
    public virtual void disableBankButton() {
        if (bankButton)
            bankButton.interactable = false;

        if(bankButton2)
            bankButton2.interactable = false;

        m_bankDisabled = true;
    }

    public virtual void enableBankButton() {
        if (bankButton)
            bankButton.interactable = true;

        if (bankButton2)
            bankButton2.interactable = true;
        
        m_bankDisabled = false;
    }

    /// <summary>
    /// Re-reads the status, stars and balance; the nickname, level, flag and avatar are not
    /// refreshed.
    /// </summary>
    public virtual void onRefresh() {
        SetStatus();

        String curGame = LGApplication.app().navigator().isGameRoom();
        if (curGame != null) {
            SetRatingStar(LGConfig.gameId(curGame));
        } else {
            SetRatingStar(0);
        }

        SetCash(LGApplication.app().session().balance());
    }
}
