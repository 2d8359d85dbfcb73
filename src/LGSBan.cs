/*
 * Blocking error scene whose text depends on the context. A string context is its own localization
 * key and fallback, any other non-null context shows the timeout text, and null shows the ban
 * text. The back button is hidden, and the close button appears only when the navigator can go
 * back.
 */
using SELSALIO;
using SELSALIO.Common;
using SELSALIO.Modules.Navigator;
using UnityEngine;
using UnityEngine.UI;


public class LGSBan : EVRONIASceneBase
{
    #region EVENTS

    public void onCloseTouch()
    {
        // Checked with canPressBack, separately from the canDoBack used for visibility.
        if (m_navigator.canPressBack())
        {
            logMsg("onCloseTouch");
            LGApplication.app().navigator().sceneBack(false);
        }
    }

    #endregion EVENTS

    protected override void OnLGSceneCreate()
    {
        base.OnLGSceneCreate();

        hideBackButton();
        setCaption(localizable("enter.titleBan", "Fatal Error"));
        closeButtonLabel.text = localizable("enter.buttonReenter", "Close");
        closeButtonLabel.gameObject.SetActive(m_navigator.canDoBack());
        if (closeButton != null)
        {
            closeButton.gameObject.SetActive(m_navigator.canDoBack());
        }

        if (m_context != null)
        {
            if( m_context.GetType() == typeof(string))
            {
                // The string is both key and fallback, so an unknown key shows the raw string.
                errorText.text = localizable((string)m_context, (string)m_context);
            }
            else
            {
                errorText.text = localizable("enter.titleTimeout", "Fatal Error");
            }
        }
        else
        {
            errorText.text = localizable("enter.titleBan", "Fatal Error");
        }
    }

    #region UNITYOBJECTS

    [SerializeField]
    protected Text errorText;

    [SerializeField]
    protected Button closeButton;

    [SerializeField]
    protected Text closeButtonLabel;

    #endregion UNITYOBJECTS

}
