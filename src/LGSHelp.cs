/*
 * Shows one help page: inside a game room, that game's help; otherwise, the page named by the
 * previous scene's m_help.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Config;
using SELSALIO.Common;
using SELSALIO.Modules.Navigator;
using SELSALIO.Common.Events;
using SELSALIO.Modules.Prefab;

public class LGSHelp : EVRONIASceneBase
{
    //------------------------------------
    // CREATE
    //
    //------------------------------------
    protected override void OnLGSceneCreate()
    {
        base.OnLGSceneCreate();
        disableInfoButton();
        // A non-null handle means a game room is open; its game id maps to a supported target, and
        // the text key is "help.text_" plus that target.
        String handle = LGApplication.app().navigator().isGameRoom();
        if (handle != null)
        {
            setCaption(localizable("help.titleGame", "Help"));
            HeaderLabel.text = localizable("help.titleGame", "Help");
            WebViewLabel.text = localizable("help.text_"+ LGConfig.targetBySupportedGame(LGConfig.gameId(handle)),"");
        }
        else
        {
            // If the previous scene's m_help is "Rules", the keys become "help.titleRules" and
            // "help.textRules".
            setCaption(localizable("help.title" + prevScene().m_help, "Help"));
            HeaderLabel.text = localizable("help.title" + prevScene().m_help, "Help");
            WebViewLabel.text = localizable("help.text" + prevScene().m_help, "");
        }

    }
    /// <summary>
    /// Left empty so an info press on the help page does nothing.
    /// </summary>
    protected override void onNavbarInfoButtonPress(){}
    //------------------------------------
    // UI
    //
    //------------------------------------
    public Text HeaderLabel;
    public Text WebViewLabel;

}
