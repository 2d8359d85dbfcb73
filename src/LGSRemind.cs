/*
 * Password-reminder scene. The remind button is enabled only while the email passes checkEmail,
 * and a press sends the address to the session and shows a wait modal. Either the
 * "/event/session/remind" event or an immediate false from remind shows a message and schedules a
 * return to the previous scene. The close event name includes m_uniqueId, and OnLGSceneClose
 * unschedules it.
 */
using UnityEngine;
using UnityEngine.UI;



using LGC = SELSALIO.Common;
using LGCE = SELSALIO.Common.Events;

using VELDETO = SELSALIO.Models;


public class LGSRemind : SELSALIO.Modules.Navigator.EVRONIASceneBase {

    public Text aboutText;

    public Text emailPlaceHolder;
    public InputField emailText;
    public Text remindButtonLabel;
    public Text infoButtonLabel;
    public Button remindButton;
    public Text resultText;
    public Text resultText2;
    

    /// <summary>
    /// Per-instance event name. For example, an m_uniqueId of 7 gives "/event/sremind/close7", so
    /// timers from separate instances do not collide.
    /// </summary>
    public string eventCloseMe
    {
        get
        {
            return "/event/sremind/close" + m_uniqueId;
        }
    }

    private void onSchedule(LGCE.LGEvent e)
    {
        m_navigator.sceneBack(false);
    }


    protected override void OnLGSceneClose()
    {
        eventUnschedule(this.eventCloseMe);
        base.OnLGSceneClose();
    }

    /// <summary>
    /// Handles the session's remind event. It hides the wait modal and shows the success text
    /// without inspecting the event beyond logging its name.
    /// </summary>
    protected void onEventRemind(LGCE.LGEvent e)
    {
        LGC.LGApplication.app().modalmanager().modalWaitHide(true);
        logMsg("Smth hapened " + e.m_name);

        resultText.text = localizable("enter.RemindResult", "Your password was sent to e-mail");

        if (resultText2 != null)
        {
            resultText2.text = "";
        }
        // The same close event is signed and scheduled here and on the failure path of
        // onRemindPress, so either outcome reaches onSchedule, which goes back one scene.
        this.eventSign(this.eventCloseMe, this.onSchedule);
        this.eventSchedule(this.eventCloseMe, 1, 2500, 2500, this);
    }

    public void onRemindPress()
    {
        // The button stays disabled after a press. Only onEmailValueChange can enable it again.
        remindButton.interactable = false;
        // When remind returns false, no wait modal is shown, because no event is expected to hide
        // it.
        if (LGC.LGApplication.app().session().remind(this.emailText.text) == false)
        {
            resultText.text = localizable("enter.RemindError", "Operation failed");
            if (resultText2 != null)
            {
                resultText2.text = "";
            }
            this.eventSign(this.eventCloseMe, this.onSchedule);
            this.eventSchedule(this.eventCloseMe, 1, 2500, 2500, this);
            return;
        }
        LGC.LGApplication.app().modalmanager().modalWaitShow();
    }

    public void onInfoPress()
    {
        m_navigator.gotoScene("LGSHelp");
    }
    protected override void onNavbarInfoButtonPress()
    {
        onInfoPress();
    }
    protected override void onToolbarInfoButtonPress()
    {
        onInfoPress();
    }

    public void onEmailValueChange(string s)
    {
        if (SELSALIO.Common.LGCommon.checkEmail(this.emailText.text))
        {
            remindButton.interactable = true;
        }
        else
        {
            remindButton.interactable = false;
        }
    }
    public void onEmailEndEdit(string s)
    {
        logMsg("onTextEditEnd " + this.emailText.text);
    }


    protected override void OnLGSceneCreate()
    {

        base.OnLGSceneCreate();

        this.setCaption(localizable("enter.titleRemind", "Remind password"));

        remindButton.interactable = false;
        if (aboutText != null)
        {
            aboutText.text = localizable("enter.login_remind_about", "Use this way to enter every our app on only this device.");
        }
        if (resultText2 != null)
        {
            resultText2.text = localizable("enter.RemindResult2", "Your password was sent to e-mail");
        }
        emailPlaceHolder.text = localizable("enter.remind_email", "Your e-mail");
        remindButtonLabel.text = localizable("enter.remind_remind", "Send") ;
        infoButtonLabel.text = localizable("enter.information", "Information");
        resultText.text = "";

        // Subscribing on create ensures the reply event that ends the wait is handled while the
        // scene exists.
        this.eventSign("/event/session/remind", this.onEventRemind);
    }
}
