/*
 * Shows an error screen whose text comes from the scene context, with a re-enter button that steps
 * back through the navigator when a back press is allowed.
 */
using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Config;
using SELSALIO.Common;
using SELSALIO.Modules.Navigator;
using SELSALIO.Common.Events;
using SELSALIO.Modules.Prefab;

public class LGSKill : EVRONIASceneBase
{
    //------------------------------------
    // BUTTONS
    //
    //------------------------------------
    public void onCloseTouch()
    {
        if (m_navigator.canPressBack()) { logMsg("onCloseTouch"); LGApplication.app().navigator().sceneBack(false); }
    }
    //------------------------------------
    // CREATE
    //
    //------------------------------------
    protected override void OnLGSceneCreate()
    {
        base.OnLGSceneCreate();
        hideBackButton();

        // The caption always uses the timeout key. A string context is the text key and its own
        // fallback, any other non-null context shows the timeout title, and a null context shows
        // the kill title.
        setCaption(localizable("enter.titleTimeout", "Fatal Error"));

        closeButtonLabel.text = localizable("enter.buttonReenter", "Close");
        closeButtonLabel.gameObject.SetActive(m_navigator.canDoBack());
        // The label and button appear only when there is a scene to go back to; closeButton may be
        // unassigned, but the label may not.
        if (closeButton != null) closeButton.gameObject.SetActive(m_navigator.canDoBack());
        if (m_context != null)
        {
            if (m_context.GetType() == typeof(string)) errorText.text = localizable((string)m_context, (string)m_context);
            else errorText.text = localizable("enter.titleTimeout", "Fatal Error");
        }
        else errorText.text = localizable("enter.titleKill", "Fatal Error");
    }

    //------------------------------------
    // UI
    //
    //------------------------------------
    [SerializeField] protected Text errorText;
    [SerializeField] protected Button closeButton;
    [SerializeField] protected Text closeButtonLabel;


}
