/*
 * Shows a low-balance notice with a localized header, body and hint, and its top-up button takes
 * the player to the bank. The body text key depends on the application's target name.
 */
using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Config;
using SELSALIO.Common;
using SELSALIO.Modules.Navigator;
using SELSALIO.Common.Events;
using SELSALIO.Modules.Prefab;
using SELSALIO.Models;

public class LGSHello : EVRONIASceneBase
{
    //------------------------------------
    // BUTTONS
    //
    //------------------------------------

    public void onTopUpButtonPress()
    {
        // This scene takes itself out of the navigator first, then LGSBank opens.
        removeFromNavigator();
        m_navigator.gotoScene("LGSBank");
    }
    //------------------------------------
    // CREATE
    //
    //------------------------------------
    protected override void OnLGSceneCreate()
    {
        base.OnLGSceneCreate();
        setCaption(localizable("enter.titleHello", "Error"));
        HeaderLabel.text = localizable("enter.titleHello", "Error");
        // The key is "hello.view_" plus targetName(), so each target can carry its own text; the
        // fallback is a fixed notice.
        WebViewLabel.text = localizable("hello.view_" + LGApplication.app().targetName(), "Your game balance is lower than <color=#ffff00>50.00</color>");
        CommentLabel.text = localizable("hello.help", "Tap this button or your balance icon at the rigth bottom corner to get to the bank");
        TopUpButtonLabel.text = localizable("hello.topup_now", "Top-up");
    }

    //------------------------------------
    // UI
    //
    //------------------------------------
    public Text HeaderLabel;
    public Button TopUpButton;
    public Text TopUpButtonLabel;
    public Text WebViewLabel;
    public Text CommentLabel;
}
