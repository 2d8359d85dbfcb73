/*
 * Base navigation bar holding a caption, a back button and a rotate button. Hide and show toggle
 * the button's GameObject, while disable and enable toggle its interactable flag, so a hidden
 * button keeps its interactable state. Each method skips buttons left unassigned. Presses are
 * reported as events, back on the nav bar channel and rotate on the navigation channel.
 */
using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Modules.Navigator;

public class EVRONIANavBarBase : EVRONIAObject
{
    public Text caption;
    [HideInInspector]
    public EVRONIANavigator navigator;

    public Button backButton;
    public Image backButtonIcon;
    public Button rotateButton;

    public virtual void sceneOpen()
    {
    }

    public virtual void sceneClose()
    {
    }

    public virtual void hideBackButton()
    {
        // Unity's bool test on a UnityEngine.Object is false both for null and for destroyed
        // objects, so unset or destroyed slots are skipped.
        if (backButton)
        {
            backButton.gameObject.SetActive(false);
        }
    }

    public virtual void showBackButton()
    {
        if (backButton)
        {
            backButton.gameObject.SetActive(true);
        }
    }

    public virtual void hideRotateButton()
    {
        if (rotateButton)
        {
            rotateButton.gameObject.SetActive(false);
        }
    }

    public virtual void showRotateButton()
    {
        if (rotateButton)
        {
            rotateButton.gameObject.SetActive(true);
        }
    }

    public virtual void disableBackButton()
    {
        if (backButton)
        {
            backButton.interactable = false;
            if (backButtonIcon)
            {
                // Half alpha dims the icon while the button is disabled; enableBackButton restores
                // full alpha.
                backButtonIcon.color = new Color(1, 1, 1, .5f);
            }
        }
    }

    public virtual void enableBackButton()
    {
        if (backButton)
        {
            backButton.interactable = true;
            if (backButtonIcon)
            {
                backButtonIcon.color = new Color(1, 1, 1, 1);
            }
        }
    }

    public virtual void disableRotateButton()
    {
        if (rotateButton)
        {
            rotateButton.interactable = false;
        }
    }

    public virtual void enableRotateButton()
    {
        if (rotateButton)
        {
            rotateButton.interactable = true;
        }
    }

    public virtual void setCaption(string text)
    {
        if (caption != null)
        {
            caption.text = text;
        }
    }

    public virtual void onBackButtonPress()
    {
        eventSend(LGNavigatorBase.eventNavbar, "back", 0);
    }

    public virtual void onRotateButtonPress()
    {
        // Unlike back, rotate goes to the navigation channel rather than the nav bar channel.
        eventSend(LGNavigatorBase.eventNavigation, "rotate", 0);
    }    
}
