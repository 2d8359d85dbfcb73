/*
 * Lobby nav bar variant with album buttons whose presses send named requests such as albumAdd on
 * the nav bar event channel, each with value 0. The option show and hide overrides toggle the
 * album buttons' interactable state instead of the option button.
 */
using UnityEngine;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Modules.Navigator;
using UnityEngine.UI;

public class EVRONIANavBarAlbum : EVRONIANavBarLobby
{
    public Button addButton, delButton, downloadButton;

    public virtual void onAddButtonPress()
    {
        eventSend(LGNavigatorBase.eventNavbar, "albumAdd", 0);
    }

    public virtual void onDelButtonPress()
    {
        eventSend(LGNavigatorBase.eventNavbar, "albumDel", 0);
    }
    
    public virtual void onDownloadButtonPress()
    {
        eventSend(LGNavigatorBase.eventNavbar, "albumDownload", 0);
    }

    public virtual void onLeftButtonPress()
    {
        eventSend(LGNavigatorBase.eventNavbar, "albumLeft", 0);
    }

    public virtual void onRightButtonPress()
    {
        eventSend(LGNavigatorBase.eventNavbar, "albumRight", 0);
    }

    /// <summary>
    /// Download stays non-interactable in both states; only add and delete follow the option state.
    /// </summary>
    public override void showOptionButton()
    {
        addButton.interactable = true;
        delButton.interactable = true;
        downloadButton.interactable = false;
    }

    public override void hideOptionButton()
    {
        addButton.interactable = false;
        delButton.interactable = false;
        downloadButton.interactable = false;
    }
}
