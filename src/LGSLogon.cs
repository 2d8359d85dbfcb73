/*
 * Logon scene for an account. On create it fills all labels from localization, shows or hides back
 * depending on whether the navigator can go back, and keeps the logon button disabled until both
 * fields hold text. Value changes in either field re-run that check, and finishing the password
 * edit submits when the check passes. Submitting hands the credentials to the session and disables
 * back.
 */
using SELSALIO;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Modules.Navigator;
using UnityEngine;
using UnityEngine.UI;

public class LGSLogon : EVRONIASceneBase
{
    //  LABELS
    public Text aboutText;
    public InputField login;
    public Text loginPlaceHolder;
    public InputField password;
    public Text passwordPlaceHolder;
    public Text logonButtonLabel;
    public Text remindButtonLabel;
    public Text registerButtonLabel;
    public Text infoButtonLabel;

    // Buttons
    public Button logonButton;

    protected override void OnLGSceneCreate()
    {
        base.OnLGSceneCreate();

        setCaption(localizable("enter.titleLogonLG", "Logon GalviRa"));

        // aboutText and registerButtonLabel are optional and set only when assigned; the other
        // labels are used without a null check.
        if (aboutText!=null) {
            aboutText.text = localizable("enter.login_logon_about", "Use this way to enter every our app on all your devices.");
        }

        logonButton.interactable = false;

        loginPlaceHolder.text = localizable("enter.login_login", "e-mail or login");
        passwordPlaceHolder.text = localizable("enter.login_pass", "password");

        logonButtonLabel.text = localizable("enter.login_logon", "Login");
        remindButtonLabel.text = localizable("enter.login_remind", "Remind password");
        if (registerButtonLabel != null) {
            registerButtonLabel.text = localizable("enter.login_register", "Register account");
        }
        infoButtonLabel.text = localizable("enter.information", "Information");

        if (m_navigator.canDoBack())
        {
            showBackButton();
        } else 
        {
            hideBackButton();
        }
    }

    protected override void OnLGSceneOpen() {
        base.OnLGSceneOpen();

        // Back visibility is recomputed on every open, and enableBackButton below undoes the
        // disable done by a submit.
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

    public void onLogonButtonPress()
    {
        string loginText = login.text;
        string passwordText = password.text;
        // Stricter than the button check: a login of three characters or fewer is ignored, even
        // though the button is enabled from one character.
        if (loginText.Length > 3 && passwordText.Length > 0)
        {
            LGApplication.app().session().logonGalvira(loginText, passwordText);
            disableBackButton();            
        }
    }

    public void onRemindButtonPress()
    {
        m_navigator.gotoScene("LGSRemind");
    }

    public void onRegisterButtonPress()
    {
        m_navigator.gotoScene("LGSRegister");
    }

    public void onInfoButtonPress() {
        m_navigator.gotoScene("LGSHelp");
    }

    protected override void onNavbarInfoButtonPress() {
        onInfoButtonPress();
    }

    protected override void onToolbarInfoButtonPress() {
        onInfoButtonPress();
    }

    protected bool ValidateLoginPassword() {
        if (login.text.Length > 0 && password.text.Length > 0) {
            logonButton.interactable = true;
            return true;
        } else {
            logonButton.interactable = false;
            return false;
        }
    }

    public void onLoginValueChange(string s)
    {
        ValidateLoginPassword();
    }

    public void onLoginEndEdit(string s) {
    }

    public void onPasswordValueChange(string s)
    {
        ValidateLoginPassword();
    }

    public void onPasswordEndEdit(string s) {
       // Finishing the password edit submits immediately when both fields have text.
       if (ValidateLoginPassword()) {
           onLogonButtonPress();
       }
    }

    private void Update() {
        // Every Tab press moves focus to the password field, whichever field had it.
        if (Input.GetKeyDown(KeyCode.Tab))
        {
            password.ActivateInputField();
        }
    }
}
