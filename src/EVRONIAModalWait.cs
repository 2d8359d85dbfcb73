/*
 * Shows a waiting dialog whose caption and optional description come from localization keys. The
 * caption setter treats its value as a key and falls back to the key itself. It builds the
 * description key by appending "Description". onStart takes the key from m_context when one is
 * set.
 */
using SELSALIO.Modules.Modal;
using UnityEngine;
using UnityEngine.UI;



public class EVRONIAModalWait : EVRONIAModal
{
    
    //----------------------------------------------------------------------------------------
    #region VARS INSPECTOR
    
    [SerializeField] protected Text WaitLabelText;
    [SerializeField] protected Text WaitDescription;
    [SerializeField] protected Image WaitIcon;
    
    #endregion
    //----------------------------------------------------------------------------------------
    #region CALVINOR INTERFACE
    //----------------------------------------------------------------------------------------
    // название окна
    public string caption
    {
        get
        {
            // Returns the displayed text, which is the localized string and not the key that was
            // set.
            return WaitLabelText.text;
        }
        set
        {
            // Null or empty clears the caption but leaves the description text unchanged.
            if(value == null) 
                WaitLabelText.text = "";
            else
            if(value.Length > 0)
            {
                // Example: a value "abc" shows the localized text for "abc", or "abc" itself, and
                // the description looks up "abcDescription" with an empty fallback.
                WaitLabelText.text = localizable(value, value);
                if(WaitDescription != null)
                    WaitDescription.text = localizable(value + "Description", "");
            }
            else
                WaitLabelText.text = "";
        }
    }

    public Sprite icon
    {
        set
        {
            // Null leaves the current icon in place.
            if(value != null)
                WaitIcon.overrideSprite = value;
        }
    }

    //----------------------------------------------------
    // initial
    //----------------------------------------------------
    protected override void onAwake()
    {
        base.onAwake();
        caption = "";
    }
    //----------------------------------------------------
    // initial
    //----------------------------------------------------
    protected override void onStart()
    {
        base.onStart();
        // An m_context that is not a string becomes null through as, which clears the caption.
        if(m_context != null)
            caption = m_context as string;
    }
    #endregion
}
