/*
 * Offers to enter again as the last stored account. OnLGSceneCreate localizes the labels and hides
 * the rotate button when root rotation is off. If the app has a last account it creates the avatar
 * under AvatarPlace; otherwise it blanks the nick and date and hides logon. OnLGSceneOpen
 * refreshes the nick, date and avatar image from the app's last-account data, and OnLGSceneClose
 * clears the image. Pressing logon sends the stored login and password to session().logonLast and
 * hides the button when nothing is stored or the call returns false.
 */
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Modules.Navigator;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LGSLogonLast: EVRONIASceneBase
{
    public Text nickText;
    public Text dateText;
    public Text lastLabelHint;
    public Text logonButtonLabel;
    public Text leaveButtonLabel;
    public Text rotateButtonLabel;
    public Text infoButtonLabel;
    public Button logonButton;
    public RectTransform AvatarPlace;
    public EVRONIAObject AvatarPrefab;
    protected EVRONIAAvatar m_avatar;

    [SerializeField]protected Text versionLabel;

    protected override void OnLGSceneCreate()
    {
        base.OnLGSceneCreate();

        setCaption(localizable("enter.titleLogonLast", "Enter as..."));

        if (versionLabel != null)
        {
            // versionLabel may be left unassigned; when it is set, it shows the localized label
            // followed by the navigator's m_version.
            versionLabel.text = localizable("profile.version") + " " + LGApplication.app().navigator().m_version;
        }

        logonButtonLabel.text = localizable("enter.register_enter", "Enter");
        leaveButtonLabel.text = localizable("enter.last_leave", "Leave and use another account");
        infoButtonLabel.text = localizable("enter.information", "Information");

        if (lastLabelHint != null)
        {
            lastLabelHint.text = localizable("enter.last_hint", "Leave and use another account");
        }

        if (rotateButtonLabel != null)
        {
            rotateButtonLabel.text = localizable("enter.last_rotate", "Leave and use another account");

            if (EVRONIARoot.current.m_rotation == false)
            {
                // This hides the label's parent object, so the button and its label disappear
                // together.
                rotateButtonLabel.transform.parent.gameObject.SetActive(false);
            }
        }
        // The avatar is created only when a last account exists; otherwise m_avatar stays null and
        // OnLGSceneOpen and OnLGSceneClose skip it.
        if (LGApplication.app().isLast())
        {
            logMsg("onLogonLast");

            GameObject avatar = AvatarPrefab.instantiate();
            m_avatar = avatar.GetComponent<EVRONIAAvatar>();
            m_avatar.transform.SetParent(AvatarPlace, false);

            // Leave calls sceneBack, so it is shown only when the navigator has a scene to go back
            // to.
            if (m_navigator.canDoBack())
            {
                leaveButtonLabel.gameObject.SetActive(true);
            }
            else
            {
                leaveButtonLabel.gameObject.SetActive(false);
            }
        }
        else
        {
            nickText.text = "";
            dateText.text = "";
            logonButton.gameObject.SetActive(false);
        }
    }

    protected override void OnLGSceneOpen()
    {
        base.OnLGSceneOpen();

        if (m_navigator.canDoBack())
        {
            leaveButtonLabel.gameObject.SetActive(true);
        }
        else
        {
            leaveButtonLabel.gameObject.SetActive(false);
        }

        dateText.text = (LGApplication.app().lastDate().Length > 0) ? LGApplication.app().lastDate() : "unknown";
        nickText.text = LGApplication.app().lastNick();
        // The image source is chosen here. With no cached lastImage the avatar downloads
        // lastAvatar(). On web the download is used even when an image is cached. Otherwise the
        // cached image is set. The m_avatar?. calls do nothing when no avatar was created.
        if (LGApplication.app().lastImage() == null)
        {
            m_avatar?.DownloadImageFromHttp(LGApplication.app().lastAvatar());
        }
        else
        {
            if (LGApplication.app().isWeb())
            {
                m_avatar?.DownloadImageFromHttp(LGApplication.app().lastAvatar());
            }
            else
            {
                m_avatar?.setImage(null);
                m_avatar?.setImage(LGApplication.app().lastImage().image());
            }
        }
        enableBackButton();
    }

    protected override void OnLGSceneClose()
    {
        if (m_avatar != null)
        {
            // The shown image is released on close; OnLGSceneOpen sets it again on the next open.
            m_avatar.setImage(null);
        }

        base.OnLGSceneClose();
    }

    protected override void OnLGSceneDestroy()
    {
        base.OnLGSceneDestroy();
    }


    // UI callbacks begin

    public void onLogonButtonPress()
    {
        hideRotateButton();

        string login = LGApplication.app().lastLogin();
        string password = LGApplication.app().lastPassword();

        // The method bails out only when both values are null; if just one is null, the call still
        // goes on to logonLast.
        if (login == null && password == null)
        {
            logonButton.gameObject.SetActive(false);
            return;
        }

        // A false return hides the button and leaves back enabled; on success back is disabled
        // until the scene opens again.
        if (!LGApplication.app().session().logonLast(login, password))
        {
            logonButton.gameObject.SetActive(false);
            return;
        }

        disableBackButton();
    }

    public void onLeaveButtonPress()
    {
        m_navigator.sceneBack(false);
    }

    public void onRotateButtonPress()
    {
        LGSEnter.m_started = false;

        m_layout.GetComponentInChildren<EVRONIANavBarLobby>().onRotateButtonPress();
    }

    public void onInfoButtonPress()
    {
        m_navigator.gotoScene("LGSHelp");
    }

    protected override void onNavbarInfoButtonPress()
    {
        onInfoButtonPress();
    }

    protected override void onToolbarInfoButtonPress()
    {
        onInfoButtonPress();
    }    

    // UI callbacks end
}
