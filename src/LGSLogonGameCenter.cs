/*
 * Logon scene gated by a terms toggle. OnLGSceneCreate clears the toggle, disables the logon
 * button, fills the localized texts and shows the back button only if the navigator can go back.
 * The toggle's onAgreeChange callback then makes the logon button match its value. OnLGSceneOpen
 * repeats the back-button check and re-enables back, which undoes the disable done by a logon
 * press. The rules and info buttons, plus the navbar and toolbar info overrides, open the LGSRules
 * and LGSHelp scenes.
 */
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Modules.Navigator;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LGSLogonGameCenter: EVRONIASceneBase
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

        setCaption(localizable("enter.titleLogonApple", "Logon via Game Center"));

        // Both are reset together so that the button's state matches the unchecked toggle each
        // time the scene is created.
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
