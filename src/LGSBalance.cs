/*
 * Low-balance scene that fills its caption, message and button texts from localization with
 * English fallbacks, and sends the player to the LGSBank scene on top-up.
 */
using SELSALIO;
using SELSALIO.Common;
using SELSALIO.Modules.Navigator;
using UnityEngine;
using UnityEngine.UI;


public class LGSBalance : EVRONIASceneBase
{
    #region UNITYOBJECTS

    public Button TopUpButton;
    public Text TopUpButtonLabel, WebViewLabel, CommentLabel;

    #endregion UNITYOBJECTS

    #region EVENTS

    public void onTopUpButtonPress() {
        // This scene is removed from the navigator before moving to the bank scene.
        removeFromNavigator();
        m_navigator.gotoScene("LGSBank");
    }

    #endregion EVENTS

    protected override void OnLGSceneCreate()
    {
        base.OnLGSceneCreate();
        
        setCaption(localizable("enter.titleBalance", "Error"));
        WebViewLabel.text = localizable("balance.view", "Your game balance is lower than <color=#ffff00>50.00</color>");
        CommentLabel.text = localizable("balance.help", "Tap this button or your balance icon at the rigth bottom corner to get to the bank");
        TopUpButtonLabel.text = localizable("balance.topup_now", "Top-up");
    }
}
