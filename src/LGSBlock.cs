/*
 * Error scene that shows a title and a message chosen from the scene context, plus a close control
 * that navigates back.
 */
using UnityEngine;
using UnityEngine.UI;

using SELSALIO.Common;
using SELSALIO.Models;

using SELSALIO.Modules.Navigator;

public class LGSBlock : SELSALIO.Modules.Navigator.EVRONIASceneBase
{
    [SerializeField] protected Text errorText;
    [SerializeField] protected Button closeButton;
    [SerializeField] protected Text closeButtonLabel;

    public void onCloseTouch()
    {
        // Touches are ignored while the navigator refuses back presses.
        if (m_navigator.canPressBack())
        {
            logMsg("onCloseTouch");
            LGApplication.app().navigator().sceneBack(false);
        }
    }

    protected override void OnLGSceneCreate()
    {
        base.OnLGSceneCreate();
        this.hideBackButton();
        this.setCaption(this.localizable("enter.titleBlock", "Fatal Error"));
        this.closeButtonLabel.text = this.localizable("enter.buttonReenter", "Close");
        // Label and button are shown only when the navigator can go back, since closing means
        // going back.
        this.closeButtonLabel.gameObject.SetActive(m_navigator.canDoBack());
        if (this.closeButton != null)
        {
            this.closeButton.gameObject.SetActive(m_navigator.canDoBack());
        }
        if (this.m_context != null)
        {
            // A string context is used both as the localization key and as its fallback, so an
            // unknown key shows the raw string. Any other context type shows the timeout text.
            if (this.m_context.GetType() == typeof(string))
            {
                this.errorText.text = this.localizable((string)this.m_context, (string)this.m_context);
            }
            else
            {
                this.errorText.text = this.localizable("enter.titleTimeout", "Fatal Error");
            }
        }
        else
        {
            // With no context, the block title is reused as the message.
            this.errorText.text = this.localizable("enter.titleBlock", "Fatal Error");
        }
    }
}
