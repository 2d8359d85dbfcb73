/*
 * Shows a localized error message chosen from the scene context: a string is used as a
 * localization key, a 32- or 64-bit integer as an error code, and anything else, or null, gives
 * the generic error title.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Config;
using SELSALIO.Common;
using SELSALIO.Modules.Navigator;
using SELSALIO.Common.Events;
using SELSALIO.Modules.Prefab;

public class LGSError : EVRONIASceneBase
{
    protected override void OnLGSceneCreate()
    {
        base.OnLGSceneCreate();

        setCaption(localizable("enter.titleError", "Error"));

        if (m_context != null)
        {
            // These are exact type checks, so a boxed short or any other numeric type falls to the
            // generic text. Code 7 looks up "errors.error7" and falls back to the generic error
            // word plus " error '7'".
            if (m_context.GetType() == typeof(string)) errorText.text = localizable((string)m_context, localizable("errors.error") + " error '" + (string)m_context + "'");
            else if (m_context.GetType() == typeof(Int32)) errorText.text = localizable("errors.error" + ((Int32)m_context).ToString(), localizable("errors.error") + " error '" + ((Int32)m_context).ToString() + "'");
            else if (m_context.GetType() == typeof(Int64)) errorText.text = localizable("errors.error" + ((Int64)m_context).ToString(), localizable("errors.error") + " error '" + ((Int64)m_context).ToString() + "'");
            else errorText.text = localizable("enter.titleError", "Error");
        }
        else errorText.text = localizable("enter.titleError", "Error");
    }

    //------------------------------------
    // UI
    //
    //------------------------------------
    public Text errorText;


}
