/*
 * Drives the entry menu that offers each way to sign in, and sends each button to its logon or
 * registration scene. OnLGSceneCreate localizes the labels, chooses which buttons show, picks back
 * or rotate navigation, and may jump straight to LGSLogonLast. OnLGSceneOpen then checks for a
 * last account. When none is known yet, it subscribes to "/event/session/last", shows a wait
 * overlay and asks the session for one, and onEventLast finishes that round trip. The static
 * m_started flag is shared by all instances and limits the automatic jump in OnLGSceneCreate to
 * the first creation that reaches it.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Config;
using SELSALIO.Common;
using SELSALIO.Modules.Navigator;
using SELSALIO.Common.Events;
using SELSALIO.Modules.Prefab;

public class LGSEnter : EVRONIASceneBase
{
    protected override void OnLGSceneCreate()
    {
        
        // True only on Android or iOS.
        m_isGameCenter = LGApplication.app().platformIsAndroid() || LGApplication.app().platformIsIos();
        
        base.OnLGSceneCreate();

        if (versionLabel != null) { versionLabel.text = localizable("profile.version") + " " + LGApplication.app().navigator().m_version;}

        // On PC the next line replaces this text using the "enter.logonLG" key.
        LoginLabel.text = localizable("enter.logonLGEnter", "GalviRa account");
        if (LGApplication.app().isPc()){LoginLabel.text = localizable("enter.logonLG", "GalviRa account");}
        // Unity's implicit bool on objects is false for unassigned or destroyed labels, so each
        // optional label below is skipped when it is missing.
        if (SocialLabel)    { SocialLabel.text      = localizable("enter.logonSocial", "Social network");}
        if (SocialVKLabel)  { SocialVKLabel.text    = localizable("enter.logonSocialVK", "fgd network");}
        if (SocialFBLabel)  { SocialFBLabel.text    = localizable("enter.logonSocialFB", "dfg network");}
        if (SocialOKLabel)  { SocialOKLabel.text    = localizable("enter.logonSocialOK", "dfg network");}
        if (RegisterLabel)  { RegisterLabel.text    = localizable("enter.registerLG", "Register new");}
        if (QuickHintLabel) { QuickHintLabel.text   = localizable("enter.logonQuickHint", "Social network");}
        if (RegisterHintLabel) { RegisterHintLabel.text   = localizable("enter.logonRegisterHint", "Social network");}
        if (GameCenterLabel){ GameCenterLabel.text  = localizable("enter.logonGC", "Play via Game Center");}
        if (GooglePlayLabel){ GooglePlayLabel.text  = localizable("enter.logonGP", "Play via Game Center");}
        if (QuickLabel)     { QuickLabel.text       = localizable("enter.logonQuick", "Quick play"); }
        if (LastLabel)      { LastLabel.text        = localizable("enter.logonLast", "Use last account"); }
        if (InfoLabel)      { InfoLabel.text        = localizable("enter.information", "Information"); }

        // Of these four, only registration starts visible; this method always hides the Game
        // Center, Google Play and quick buttons.
        GameCenterButton.SetActive(false);
        GooglePlayButton.SetActive(false);
        QuickButton.SetActive(false);
        RegisterButton.SetActive(true);

        setCaption(localizable("enter.project_playnet", "Main menu"));
        // With no history to go back to, the rotate button takes the back button's place.
        if (m_navigator.canDoBack())
        {
            showBackButton();
        }
        else
        {
            showRotateButton();
            hideBackButton();
        }
        // On a portrait pad the scene asks the navbar to rotate and returns at once, so in that
        // case neither the last-account check nor m_started is touched.
        if (LGApplication.app().isPad() && LGApplication.app().isPortrait())
        {
            ((EVRONIALayoutNavbar)m_layout).navBar.onRotateButtonPress();
            return;
        }
        else if (LGApplication.app().isLast() && !m_started)
        {
            // Reached only when a last account exists and no earlier creation has set m_started;
            // the jump runs without animation.
            LogonLastButton.SetActive(true);
            m_navigator.gotoSceneNoAnim("LGSLogonLast");
        }
        else LogonLastButton.SetActive(false);
        // From here on, later creations skip the automatic jump for as long as the static flag
        // stays true.
        m_started = true;
    }

    protected override void OnLGSceneOpen()
    {
        base.OnLGSceneOpen();
        if (m_navigator.canDoBack())
            showBackButton();
        else
            hideBackButton();

        // Hides the modal wait overlay, passing true, before this scene decides whether to show
        // its own wait.
        LGApplication.app().modalmanager().modalWaitHide(true);

        if (LGApplication.app().isLast())
        {
            LogonLastButton.SetActive(true);
            if (LGApplication.app().isWeb()) disableRotateButton();
        }
        else
        {
            LogonLastButton.SetActive(false);
            // Subscribes before calling lastQuick so that the reply event reaches onEventLast; the
            // wait overlay and the disabled rotate button stay in place until then.
            eventSign("/event/session/last", onEventLast);
            disableRotateButton();
            m_layout.waitShow("wait.SessionOpen");
            // On a false return, the code undoes the subscription, the overlay and the rotate
            // change at once instead of waiting for onEventLast.
            if (!LGApplication.app().session().lastQuick(LGApplication.app().code()))
            {
                m_layout.waitHide();
                // Rotation is restored only off the web, and only when the root allows rotation.
                if (!LGApplication.app().isWeb() && EVRONIARoot.current.m_rotation) enableRotateButton();
                eventUnsign("/event/session/last", onEventLast);
            }
        }
    }

    //------------------------------------
    // EVENTS
    //
    //------------------------------------
    public void onEventLast(LGEvent e)
    {
        // Ends the wait started in OnLGSceneOpen. If the session now has a last account, it moves
        // to LGSLogonLast without animation; otherwise it hides that button. The event argument is
        // not read.
        m_layout.waitHide();
        if (!LGApplication.app().isWeb() && EVRONIARoot.current.m_rotation) enableRotateButton();
        if (LGApplication.app().isLast())
        {
            LogonLastButton.SetActive(true);
            m_navigator.gotoSceneNoAnim("LGSLogonLast");
        }
        else LogonLastButton.SetActive(false);
    }

    //------------------------------------
    // BUTTONS
    //
    //------------------------------------
    public void onInfoButtonPress(){
        // Navbar and toolbar info presses both come here to open LGSHelp, which builds its page
        // from this scene's m_help through prevScene().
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

    public void onLastButtonPress()
    {
        m_navigator.gotoScene("LGSLogonLast");
    }

    /// <summary>
    /// Each button handler opens its scene with the animated gotoScene, unlike the automatic jumps
    /// to LGSLogonLast, which use no animation.
    /// </summary>
    public void onLoginButtonPress()
    {
        m_navigator.gotoScene("LGSLogon");
    }
    public void onSocialButtonPress()
    {
        m_navigator.gotoScene("LGSLogonSocial");
    }
    public void onSocialFBButtonPress()
    {
        m_navigator.gotoScene("LGSLogonSocialFB");
    }
    public void onSocialVKButtonPress()
    {
        m_navigator.gotoScene("LGSLogonSocialVK");
    }
    public void onSocialOKButtonPress()
    {
        m_navigator.gotoScene("LGSLogonSocialOK");
    }
    public void onRegisterButtonPress()
    {
        m_navigator.gotoScene("LGSRegister");
    }
    public void onGameCenterButtonPress()
    {
        m_navigator.gotoScene("LGSLogonGameCenter");
    }
    public void onGooglePlayButtonPress()
    {
        m_navigator.gotoScene("LGSLogonGooglePlay");
    }
    public void onQuickButtonPress()
    {
        m_navigator.gotoScene("LGSLogonQuick");
    }

    //------------------------------------
    // UI
    //
    //------------------------------------
    protected Boolean m_isGameCenter = true;

    public GameObject GameCenterButton;
    public GameObject GooglePlayButton;
    public GameObject QuickButton;
    public GameObject RegisterButton;
    /// <summary>
    /// Shown whenever a last account is known; create, open and onEventLast all set its visibility.
    /// </summary>
    public GameObject LogonLastButton;

    public Text LoginLabel;
    public Text SocialLabel;
    public Text SocialVKLabel;
    public Text SocialFBLabel;
    public Text SocialOKLabel;
    public Text RegisterLabel;
    public Text QuickLabel;
    public Text GameCenterLabel;
    public Text GooglePlayLabel;
    public Text LastLabel;
    public Text InfoLabel;
    public Text QuickHintLabel;
    public Text RegisterHintLabel;
    /// <summary>
    /// Optional; when assigned, it shows the "profile.version" text followed by the navigator's
    /// version.
    /// </summary>
    [SerializeField] protected Text versionLabel;
    /// <summary>
    /// Static, so it outlives each scene instance; it is set at the end of any create that does not
    /// return early.
    /// </summary>
    public static bool m_started;
}
