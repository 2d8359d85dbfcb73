/*
 * Shows a fatal error screen whose text comes from the scene context, with a close button only
 * when the navigator has somewhere to go back to. A string context serves as both the localization
 * key and its own fallback. Five known keys also swap the caption and reveal a matching panel.
 * Integer contexts become "errors.error" codes with the bare number as fallback. Pressing close
 * steps back through the navigator.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Config;
using SELSALIO.Common;
using SELSALIO.Modules.Navigator;
using SELSALIO.Common.Events;
using SELSALIO.Modules.Prefab;

public class LGSFatal : EVRONIASceneBase
{
    //------------------------------------
    // BUTTONS
    //
    //------------------------------------
    public void onCloseTouch()
    {
        // Ignored unless the navigator allows a back press right now; the press is logged first.
        if (m_navigator.canPressBack()) {logMsg("onCloseTouch"); LGApplication.app().navigator().sceneBack(false);}
    }
    //------------------------------------
    // CREATE
    //
    //------------------------------------
    protected override void OnLGSceneCreate()
    {
        base.OnLGSceneCreate();
        // The navbar back button stays hidden here; leaving goes through the close button instead.
        hideBackButton();

        setCaption(localizable("enter.titleFatal", "Fatal Error"));

        // closeButtonLabel must be assigned, unlike closeButton, which is null-checked.
        closeButtonLabel.text = localizable("enter.buttonClose", "Close");
        closeButtonLabel.gameObject.SetActive(m_navigator.canDoBack());
        if (closeButton != null) closeButton.gameObject.SetActive(m_navigator.canDoBack());
        if (m_context != null)
        {
            if (m_context.GetType() == typeof (string))
            {
                errorText.text = localizable((string)m_context, (string)m_context);
                // Any string context relabels close with the re-enter key, still falling back to
                // "Close".
                closeButtonLabel.text = localizable("enter.buttonReenter", "Close");
                // The five checks are independent, but a context can equal only one key, so at
                // most one panel is activated. Other strings keep the caption set above.
                if ((string)m_context == "errors.errorBan")
                {
                    setCaption(localizable("enter.titleBan", "Fatal Error"));
                    Ban.SetActive(true);
                }
                if ((string)m_context == "errors.errorBlock")
                {
                    setCaption(localizable("enter.titleBlock", "Fatal Error"));
                    Block.SetActive(true);
                }
                if ((string)m_context == "errors.errorDrop")
                {
                    setCaption(localizable("enter.titleDrop", "Fatal Error"));
                    Drop.SetActive(true);
                }
                if ((string)m_context == "errors.errorKill")
                {
                    setCaption(localizable("enter.titleKill", "Fatal Error"));
                    Kill.SetActive(true);
                }
                if ((string)m_context == "errors.errorTimeout")
                {
                    setCaption(localizable("enter.titleTimeout", "Fatal Error"));
                    Timeout.SetActive(true);
                }
            }
            else if (m_context.GetType() == typeof (Int32)) errorText.text = localizable("errors.error" + ((Int32)m_context).ToString(), ((Int32)m_context).ToString());
            else if (m_context.GetType() == typeof (Int64)) errorText.text = localizable("errors.error" + ((Int64)m_context).ToString(), ((Int64)m_context).ToString());
            else                    errorText.text = localizable("enter.titleFatal", "Fatal Error");
        }
        else                        errorText.text = localizable("enter.titleFatal", "Fatal Error");

 
    }


    //------------------------------------
    // UI
    //
    //------------------------------------
    [SerializeField] protected Text errorText;
    [SerializeField] protected Button closeButton;
    [SerializeField] protected Text closeButtonLabel;

    /// <summary>
    /// Panels for the five named error keys; this scene only ever activates them.
    /// </summary>
    [SerializeField] protected GameObject Ban;
    [SerializeField] protected GameObject Block;
    [SerializeField] protected GameObject Drop;
    [SerializeField] protected GameObject Kill;
    [SerializeField] protected GameObject Timeout;

}
