/*
 * Registration scene. It localizes labels, gates the agree switch and the register button on input
 * lengths, and passes login and password to the session's registration call. checkInputs unlocks
 * the agree switch once the login has more than five characters and the password is non-empty.
 * onAgreeChange repeats that check before enabling register. Back-button visibility follows
 * whether the navigator can go back.
 */
using UnityEngine;
using UnityEngine.UI;

public class LGSRegister : SELSALIO.Modules.Navigator.EVRONIASceneBase
{
    public Text LoginPlaceHolder;
    public Text PasswordPlaceHolder;
    public InputField Login;
    public InputField Password;
    public Text privateLabel;
    public Text agreeLabel;
    public Text rulesButtonLabel;
    public Text registerButtonLabel;
    public Text leaveButtonLabel;
    public Text infoButtonLabel;
    public EVRONIASwitch agreeToggle;
    public  Button registerButton;



    protected override void OnLGSceneCreate()
    {
        base.OnLGSceneCreate();
        
        this.setCaption(localizable("enter.titleRegister", "Register CalleRio"));

        // Everything starts locked, and the input handlers unlock it step by step through
        // checkInputs.
        agreeToggle.boolValue = false;
        agreeToggle.interactable = false;
        registerButton.interactable = false;
        LoginPlaceHolder.text = localizable("enter.register_login", "e-mail");
        PasswordPlaceHolder.text = localizable("enter.register_pass", "password");
        privateLabel.text = localizable("enter.register_private", "Your e-mail will be kept private");
        agreeLabel.text = localizable("enter.register_agree", "I agree with the terms");
        rulesButtonLabel.text = localizable("enter.register_rules", "Read rules");
        registerButtonLabel.text = localizable("enter.register_register", "Register");
        infoButtonLabel.text = localizable("enter.information", "Information");
        if (leaveButtonLabel != null)
        {
            leaveButtonLabel.text = localizable("enter.register_leave", "Leave and use another account");
        }

        if (m_navigator.canDoBack())
        {
            this.showBackButton();
        }
        else
        {
            this.hideBackButton();
        }
    }

    protected override void OnLGSceneOpen()
    {
        base.OnLGSceneOpen();

        if (m_navigator.canDoBack())
        {
            this.showBackButton();
        }
        else
        {
            this.hideBackButton();
        }

        this.enableBackButton();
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
        this.onInfoButtonPress();
    }
    protected override void onToolbarInfoButtonPress()
    {
        this.onInfoButtonPress();
    }
    public void onAgreeChange(bool agree)
    {
        if( agree && (Login.text.Length > 5) && (Password.text.Length > 0) )
        {
            registerButton.interactable = true;
        }
        else
        {
            registerButton.interactable = false;
        }
    }
    public void onRegisterButtonPress()
    {
        // The back button is disabled once the request is sent. OnLGSceneOpen enables it again
        // when this scene is opened.
        SELSALIO.Common.LGApplication.app().session().registrationGalvira(Login.text, Password.text, null);
        this.disableBackButton();
    }

    /// <summary>
    /// Invalid input clears boolValue as well as locking the switch, so the user must agree again
    /// after fixing the fields.
    /// </summary>
    protected void checkInputs()
    {
        if ((Login.text.Length > 5) && (Password.text.Length > 0))
        {
            agreeToggle.interactable = true;
        }
        else
        {
            agreeToggle.boolValue = false;
            agreeToggle.interactable = false;
        }
    }

    public void onLoginValueChange( string Value )
    {
        this.checkInputs();
    }

    public void onLoginEndEdit(string Value)
    {
        this.checkInputs();
    }

    public void onPasswordValueChange(string Value)
    {
        this.checkInputs();
    }
    
    public void onPasswordEndEdit(string Value)
    {
        this.checkInputs();
    }

    public void onLeaveButtonPress()
    {
        m_navigator.sceneBack(false);
    }

    /// <summary>
    /// Checked every frame. Pressing Tab moves focus to the password field from anywhere in the
    /// scene.
    /// </summary>
    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Tab))
            Password.ActivateInputField();
    }
}
