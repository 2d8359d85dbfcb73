/*
 * Balance-status scene built like the low-balance scene but with its own localization keys for
 * caption, message and button. Top-up removes it from the navigator and opens LGSBank.
 */
using SELSALIO;
using SELSALIO.Common;
using SELSALIO.Modules.Navigator;
using UnityEngine;
using UnityEngine.UI;


public class LGSBalanceStatus : EVRONIASceneBase
{
    #region UNITYOBJECTS

    public Button TopUpButton;
    public Text TopUpButtonLabel, WebViewLabel, CommentLabel;

    #endregion UNITYOBJECTS

    #region EVENTS

    public void onTopUpButtonPress() {
        removeFromNavigator();
        m_navigator.gotoScene("LGSBank");
    }

    #endregion EVENTS

    protected override void OnLGSceneCreate()
    {
        base.OnLGSceneCreate();
        
        // The second argument of localizable is the fallback text used by this scene.
        setCaption(localizable("enter.titleBalanceStatus", "Error"));
        WebViewLabel.text = localizable("balance.status", "Your game balance is lower than <color=#ffff00>50.00</color>");
        CommentLabel.text = localizable("balance.help", "Tap this button or your balance icon at the rigth bottom corner to get to the bank");
        TopUpButtonLabel.text = localizable("balance.buy_now", "Top-up");
    }
}
