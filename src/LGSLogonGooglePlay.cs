/*
 * Terms-gated logon scene that hands logon to the session. After creation the toggle is cleared
 * and the logon button stays disabled until onAgreeChange enables it. Pressing logon calls
 * session().logonGameCenter with the app code and gcId and disables back. OnLGSceneOpen shows or
 * hides back according to navigator.canDoBack() and re-enables it. The rules and info buttons,
 * including the navbar and toolbar info overrides, open LGSRules and LGSHelp.
 */
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Modules.Navigator;
using UnityEngine.UI;
using TMPro;
using UnityEngine;

public class LGSLogonGooglePlay: EVRONIASceneBase
{
    public Text aboutText;
    public Text logonButtonLabel;
    public Text rulesButtonLabel;
    public Text infoButtonLabel;
    public Text agreeLabel;
    public EVRONIASwitch AgreeToggle;
    public Button logonButton;

    protected override void OnLGSceneCreate()
    {
        base.OnLGSceneCreate();

        setCaption(localizable("enter.titleLogonGame", "Logon via Game Center"));

        // Toggle and button start off together, so logon needs an explicit agreement each time the
        // scene is created.
        AgreeToggle.boolValue = false;
        logonButton.interactable = false;

        aboutText.text = localizable("enter.login_game_about", "Use this way to enter every our app on all your devices.");
        agreeLabel.text = localizable("enter.register_agree", "I agree with the terms");
        rulesButtonLabel.text = localizable("enter.register_rules", "Read rules");
        logonButtonLabel.text = localizable("enter.register_enter", "Enter");
        infoButtonLabel.text = localizable("enter.information", "Information");


        if (m_navigator.canDoBack())
        {
            showBackButton();
        }
        else
        {
            hideBackButton();
        }
    }

    protected override void OnLGSceneOpen()
    {
        base.OnLGSceneOpen();

        if (m_navigator.canDoBack())
        {
            showBackButton();
        }
        else
        {
            hideBackButton();
        }

        enableBackButton();
    }

    // UI callbacks begin

    public void onLogonButtonPress()
    {
        LGApplication.app().session().logonGameCenter(LGApplication.app().code(), LGApplication.app().gcId());
        // Back stays disabled from here until OnLGSceneOpen runs again and re-enables it.
        disableBackButton();
    }

    public void onRulesButtonPress()
    {
        m_navigator.gotoScene("LGSRules");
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

    public void onAgreeChange(bool agree)
    {
        logonButton.interactable = agree;
    }

    // UI callbacks end
}
