/*
 * Terms-gated logon that passes only the app code to session().logonQuick. Creation resets the
 * toggle to false and disables logon until onAgreeChange enables it. Both creation and
 * OnLGSceneOpen show the back button only when the navigator can go back. Open also re-enables
 * back after a logon press has disabled it. The rules and info buttons, and the navbar and toolbar
 * info overrides, open LGSRules and LGSHelp.
 */
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Modules.Navigator;
using TMPro;
using UnityEngine.UI;
using UnityEngine;

public class LGSLogonQuick: EVRONIASceneBase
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

        // Button and toggle start off together, so the button's state matches the unchecked
        // toggle.
        logonButton.interactable = false;
        AgreeToggle.boolValue = false;

        setCaption(localizable("enter.titleLogonQuick", "Quick logon"));
        aboutText.text = localizable("enter.login_quick_about", "Use this way to enter every our app on only this device.");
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

    public void onAgreeChange(bool agree)
    {
        logonButton.interactable = agree;
    }

    public void onLogonButtonPress()
    {
		LGApplication.app().session().logonQuick( LGApplication.app().code() );

        // Back remains disabled after a logon press until OnLGSceneOpen runs again.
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

    // UI callbacks end
}
