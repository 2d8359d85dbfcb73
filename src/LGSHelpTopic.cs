/*
 * Lists the help topics in m_helps and shows one topic's header and text in place. showHelp
 * instead opens LGSHelp, which reads the chosen topic back through prevScene().m_help. Game help
 * is shown only inside a game room, where the Game object stays visible.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Config;
using SELSALIO.Common;
using SELSALIO.Modules.Navigator;
using SELSALIO.Common.Events;
using SELSALIO.Modules.Prefab;

public class LGSHelpTopic : EVRONIASceneBase
{
    //------------------------------------
    // CREATE
    //
    //------------------------------------
    protected override void OnLGSceneCreate()
    {
        base.OnLGSceneCreate();
        disableInfoButton();
        setCaption(localizable("help.title", "Help"));
        InviteLabel.text = localizable("help.invite", "Help");

        // topics must hold at least as many labels as m_helps has entries, which is seven, or
        // indexing throws.
        for (int i = 0; i < m_helps.Length; i++)
        {
            topics[i].text = localizable("help.title" + m_helps[i],"");
        }
        m_handle = LGApplication.app().navigator().isGameRoom();
        if (m_handle != null)
        {
            HeaderLabel.text = localizable("help.titleGame", "Help");
            WebViewLabel.text = localizable("help.text_" + LGConfig.targetBySupportedGame(LGConfig.gameId(m_handle)), "");
        }
        else
        {
            // Outside a game room, m_handle is null and the Game entry is hidden.
            Game.SetActive(false);
            HeaderLabel.text = localizable("help.title" + prevScene().m_help, "Help");
            WebViewLabel.text = localizable("help.text" + prevScene().m_help, "");
        }
    }
    //------------------------------------
    // BUTTONS
    //
    //------------------------------------
    public void showHelp(int i)
    {
        // i indexes m_helps, so valid values run from 0 to 6.
        m_help = m_helps[i];
        m_navigator.gotoScene("LGSHelp", "");
    }
    public void showHelp2(int i)
    {
        m_help = m_helps[i];
        // showHelp2(1) picks "Status" and loads "help.titleStatus" and "help.textStatus"; index 6,
        // "Game", uses the game-room text instead.
        if (m_help == "Game")
        {
            HeaderLabel.text = localizable("help.titleGame", "Help");
            WebViewLabel.text = localizable("help.text_" + LGConfig.targetBySupportedGame(LGConfig.gameId(m_handle)), "");
        }
        else
        {
            HeaderLabel.text = localizable("help.title" + m_help, "Help");
            WebViewLabel.text = localizable("help.text" + m_help, "");
        }
    }
    //------------------------------------
    // UI
    //
    //------------------------------------
    public Text[] topics;

    public Text InviteLabel;
    public Text HeaderLabel;
    public Text WebViewLabel;

    public GameObject Game;

    /// <summary>
    /// Shared by all instances; its order fixes which topic each button index names.
    /// </summary>
    static String[] m_helps = new String[] { "Ratings", "Status", "Cashier", "Help", "Rules", "Privacy", "Game" };
    private String m_handle;

}
