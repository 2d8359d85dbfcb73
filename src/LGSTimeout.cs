/*
 * Error screen with no back button. A string context is used both as the message's localization
 * key and as its fallback, any other context shows the timeout text, and no context shows the
 * fatal text.
 */
using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Config;
using SELSALIO.Common;
using SELSALIO.Modules.Navigator;

public class LGSTimeout : EVRONIASceneBase
{
    [SerializeField]
    protected Text errorText;
    [SerializeField]
    protected Button closeButton;
    [SerializeField]
    protected Text closeButtonLabel;
	
	//================== pressing ==================
	public void onCloseTouch() {
		// Closes only when the navigator allows going back. At creation, the close label and
		// button are shown only if going back is possible.
		if(m_navigator.canPressBack()) {
            logMsg("onCloseTouch");
			LGApplication.app().navigator().sceneBack(false);
		}
	}

    //================== creation ==================
    protected override void OnLGSceneCreate() {
		base.OnLGSceneCreate();				
		hideBackButton();
		setCaption(localizable("enter.titleTimeout","Fatal Error"));	
		closeButtonLabel.text = localizable("enter.buttonReenter","Close");		
		closeButtonLabel.gameObject.SetActive(m_navigator.canDoBack());
        if(closeButton != null) {
            closeButton.gameObject.SetActive(m_navigator.canDoBack());
        }
		if(m_context!=null) {
			// The exact type check means only a plain string context is shown as a message key.
			if(m_context.GetType()==typeof(string)) {
				errorText.text = localizable((string)m_context, (string)m_context);
			} else {
				errorText.text = localizable("enter.titleTimeout","Fatal Error");				
			}
		} else {
			errorText.text = localizable("enter.titleFatal","Fatal Error");			
		}
	}
}
