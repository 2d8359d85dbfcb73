/*
 * Lobby navigation bar that adds cash, profile, option, bank, info and notification buttons to the
 * base bar. Awards, gifts and contacts share one slot: showNotification hides all of them and then
 * shows at most one by priority, falling back to a simple contacts button. Two flag sets drive
 * that choice: m_need*Notify decides whether a kind may notify, and m_*ButtonActive decides
 * whether its button may appear. Setters change a flag, and the button-flag setters rerun
 * showNotification. onStart subscribes to a globally scheduled update event that refreshes counts
 * and the choice while the contacts module is open.
 */
using UnityEngine;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Modules.Navigator;
using UnityEngine.UI;

public class EVRONIANavBarLobby : EVRONIANavBarBase
{
    /// <summary>
    /// Event name that onStart both subscribes onUpdate to and schedules globally.
    /// </summary>
    public static string eventNavbarUpdate = "/event/navbar/update";

    /// <summary>
    /// Notification permissions that can be turned on and off at runtime; they take effect the next
    /// time showNotification runs.
    /// </summary>
    public bool m_needGiftNotify = true;
    public bool m_needAwardNotify = true;
    public bool m_needMailNotify = true;
    /// <summary>
    /// Visibility permissions set by the gift, award and contact hide and show methods; they stop
    /// showNotification from showing a button that has been hidden.
    /// </summary>
    protected bool m_giftsButtonActive = true;
    protected bool m_awardsButtonActive = true;
    protected bool m_contactsButtonActive = true;

    public Text cashText;
    public Button profileButton,
        optionButton,
        bankButton,
        GiftsButton,
        awardsButton,
        contactsButton,
        contactsButtonSimple,
        infoButton;

    /// <summary>
    /// Screen names sent on the navigation channel when the profile, gifts and awards buttons are
    /// pressed.
    /// </summary>
    public string m_screenGift, m_screenAward, m_screenProfile;
    public Text mailText, awardText, giftText;

    public const string eventGameInfo = "/event/game/info";

    public override void sceneOpen()
    {
        showNotification();
        // Also refreshes a lobby toolbar on the same GameObject, if there is one.
        if (GetComponent<EVRONIAToolBarLobby>() != null)
        {
            GetComponent<EVRONIAToolBarLobby>().onRefresh();
        }
    }

    public override void sceneClose()
    {

    }

    public virtual void onProfileButtonPress()
    {
        eventSend(LGNavigatorBase.eventNavigation, m_screenProfile, 0);
    }

    public virtual void onOptionButtonPress()
    {
        eventSend(LGNavigatorBase.eventNavigation, "option1", 0);
    }

    public virtual void onBankButtonPress()
    {
        eventSend(LGNavigatorBase.eventNavigation, "bank", 0);
    }

    public virtual void onGiftsButtonPress()
    {
        eventSend(LGNavigatorBase.eventNavigation, m_screenGift, 0);
    }

    public virtual void onAwardsButtonPress()
    {
        eventSend(LGNavigatorBase.eventNavigation, m_screenAward, 0);
    }

    public virtual void onContactsButtonPress()
    {
        eventSend(LGNavigatorBase.eventNavigation, "contact", 0);
    }

    public virtual void onInfoButtonPress()
    {
        eventSend(LGNavigatorBase.eventNavigation, "info", 0);
        // An info press sends two events, a navigation request and a game info event, both
        // carrying "info".
        eventSend(eventGameInfo, "info", 0);
    }

    public virtual void onRatingButtonPress()
    {
        eventSend(LGNavigatorBase.eventNavigation, "rating", 0);
    }

    public virtual void hideOptionButton()
    {
        if (optionButton)
        {
            optionButton.gameObject.SetActive(false);
        }
    }

    public virtual void showOptionButton()
    {
        if (optionButton)
        {
            optionButton.gameObject.SetActive(true);
        }
    }

    public virtual void disableOptionButton()
    {
        if (optionButton)
        {
            optionButton.interactable = false;
        }
    }

    public virtual void enableOptionButton()
    {
        if (optionButton)
        {
            optionButton.interactable = true;
        }
    }

    public virtual void hideProfileButton()
    {
        if (profileButton)
        {
            profileButton.gameObject.SetActive(false);
        }
    }

    public virtual void showProfileButton()
    {
        if (profileButton)
        {
            profileButton.gameObject.SetActive(true);
        }
    }

    public virtual void disableProfileButton()
    {
        if (profileButton)
        {
            profileButton.interactable = false;
        }
    }

    public virtual void enableProfileButton()
    {
        if (profileButton)
        {
            profileButton.interactable = true;
        }
    }

    public virtual void hideGiftButton()
    {
        // Does not touch the GameObject directly: it clears the flag and lets showNotification
        // decide, and that call then skips the gift branch.
        if (GiftsButton)
        {
            m_giftsButtonActive = false;
            showNotification();
        }
    }

    public virtual void showGiftButton()
    {
        if (GiftsButton)
        {
            m_giftsButtonActive = true;
            showNotification();
        }
    }

    public virtual void disableGiftButton()
    {
        if (GiftsButton)
        {
            GiftsButton.interactable = false;
        }
    }

    public virtual void enableGiftButton()
    {
        if (GiftsButton)
        {
            GiftsButton.interactable = true;
        }
    }

    public virtual void hideMessageButton()
    {
        if (contactsButton)
        {
            m_contactsButtonActive = false;
            showNotification();
        }
    }

    public virtual void showMessageButton()
    {
        if (contactsButton)
        {
            m_contactsButtonActive = true;
            showNotification();
        }
    }

    /// <summary>
    /// Disables the full and the simple contacts buttons, whichever are assigned.
    /// </summary>
    public virtual void disableMessageButton()
    {
        if (contactsButton)
        {
            contactsButton.interactable = false;
        }
        if (contactsButtonSimple)
        {
            contactsButtonSimple.interactable = false;
        }
    }

    public virtual void enableMessageButton()
    {
        if (contactsButton)
        {
            contactsButton.interactable = true;
        }
        if (contactsButtonSimple)
        {
            contactsButtonSimple.interactable = true;
        }
    }

    public virtual void hideAwardButton()
    {
        if (awardsButton)
        {
            m_awardsButtonActive = false;
            showNotification();
        }
    }

    public virtual void showAwardButton()
    {
        if (awardsButton)
        {
            m_awardsButtonActive = true;
            showNotification();
        }
    }

    public virtual void disableAwardButton()
    {
        if (awardsButton)
        {
            awardsButton.interactable = false;
        }
    }

    public virtual void enableAwardButton()
    {
        if (awardsButton)
        {
            awardsButton.interactable = true;
        }
    }

    public virtual void hideBankButton()
    {
        if (bankButton)
        {
            bankButton.gameObject.SetActive(false);
        }
    }

    public virtual void showBankButton()
    {
        if (bankButton)
        {
            bankButton.gameObject.SetActive(true);
        }
    }

    /// <summary>
    /// Also disables the bank button of an EVRONIAToolBarLobby attached to this same GameObject.
    /// </summary>
    public virtual void disableBankButton()
    {
        if (bankButton)
            bankButton.interactable = false;
        if (GetComponent<EVRONIAToolBarLobby>() != null)
            GetComponent<EVRONIAToolBarLobby>().disableBankButton();
    }

    public virtual void enableBankButton()
    {
        if (bankButton)
            bankButton.interactable = true;
        if (GetComponent<EVRONIAToolBarLobby>() != null)
            GetComponent<EVRONIAToolBarLobby>().enableBankButton();
    }

    public virtual void hideInfoButton()
    {
        if (infoButton)
        {
            infoButton.gameObject.SetActive(false);
        }
    }

    public virtual void showInfoButton()
    {
        if (infoButton)
        {
            infoButton.gameObject.SetActive(true);
        }
    }

    public virtual void disableInfoButton()
    {
        if (infoButton)
        {
            infoButton.interactable = false;
        }
    }

    public virtual void enableInfoButton()
    {
        if (infoButton)
        {
            infoButton.interactable = true;
        }
    }

    public virtual void turnOnAwardNotification()
    {
        m_needAwardNotify = true;
    }

    public virtual void turnOnGiftNotification()
    {
        m_needGiftNotify = true;
    }

    /// <summary>
    /// Turns mail notification on only while contactsButton is interactable, so a disabled contacts
    /// button keeps it off; contactsButton must be assigned because it is read without a check.
    /// </summary>
    public void turnOnMessageNotification()
    {
        if (!contactsButton.interactable) return;
        m_needMailNotify = true;
    }

    public virtual void turnOffAwardNotification()
    {
        m_needAwardNotify = false;
    }

    public virtual void turnOffGiftNotification()
    {
        m_needGiftNotify = false;
    }

    public virtual void turnOffMessageNotification()
    {
        m_needMailNotify = false;
    }

    public void showNotification()
    {
        if (mailText != null)
        {
            // The mail count is the message count plus one when game messages exist; for example,
            // 3 messages plus pending game messages show 4.
            mailText.text = (LGApplication.app().contact().hasMessagesCt() + (LGApplication.app().contact().hasGameMessages() ? 1 : 0)).ToString();
        }

        if (awardText != null)
        {
            awardText.text = LGApplication.app().contact().m_receiveAward.Count.ToString();
        }

        if (giftText != null)
        {
            giftText.text = LGApplication.app().contact().m_receiveGift.Count.ToString();
        }


        // All notification buttons start hidden on each call, so only the branch below decides
        // what is shown.
        if (awardsButton)
            awardsButton.gameObject.SetActive(false);
        if (GiftsButton)
            GiftsButton.gameObject.SetActive(false);
        if (contactsButton)
            contactsButton.gameObject.SetActive(false);

        if (contactsButtonSimple)
            contactsButtonSimple.gameObject.SetActive(false);

        bool wasSet = false;

        // Priority is award, then gift, then mail. The else-if chain stops at the first true
        // condition even if that button is unassigned; for example, pending awards with
        // awardsButton null show no gift button and leave wasSet false.
        if (m_needAwardNotify && LGApplication.app().contact().hasAwards() && m_awardsButtonActive)
        {
            if (awardsButton)
            {
                wasSet = true;
                awardsButton.gameObject.SetActive(true);
            }
        }
        else if (m_needGiftNotify && LGApplication.app().contact().hasGifts() && m_giftsButtonActive)
        {
            if (GiftsButton)
            {
                wasSet = true;
                GiftsButton.gameObject.SetActive(true);
            }
        }
        else if (m_needMailNotify)
        {
            if (LGApplication.app().contact().hasMessages() || LGApplication.app().contact().hasGameMessages())
            {
                if (m_contactsButtonActive)
                {
                    if (contactsButton)
                    {
                        wasSet = true;
                        contactsButton.gameObject.SetActive(true);
                    }
                }
            }
        }
        
        // When no notification button was shown, the simple contacts button fills the slot, but
        // only if contacts are allowed.
        if (!wasSet && m_contactsButtonActive)
        {
            if (contactsButtonSimple)
            {
                contactsButtonSimple.gameObject.SetActive(true);
            }
        }
    }

    protected override void onStart()
    {
        // Subscribes onUpdate and schedules the update event, so showNotification also runs from
        // the schedule and not only from sceneOpen and the button setters.
        eventSign(eventNavbarUpdate, new System.Action<LGEvent>(onUpdate));
        eventScheduleGlobal(eventNavbarUpdate, 0, 275 * 2, 275, this);

        if (rotateButton != null)
        {
            // Rotate interactability follows the root's m_rotation setting at start.
            rotateButton.interactable = EVRONIARoot.current.m_rotation;
        }
    }

    protected void onUpdate(LGEvent e)
    {
        // Skips the refresh while the bar is inactive in the hierarchy; below, it refreshes only
        // when the app and its contacts module exist and contacts are open.
        if (!gameObject.activeInHierarchy) return;

        if (LGApplication.app() != null)
        {
            if (LGApplication.app().contact() != null)
            {
                if (LGApplication.app().contact().isOpen())
                {
                    showNotification();
                }
            }
        }
    }

    public void SetCash(long s)
    {
        if (cashText == null) return;
        // Negative amounts clear the text; for example, SetCash(-1) shows an empty label, while 0
        // and above go through moneyFormatted3.
        if (s < 0)
        {
            cashText.text = "";
            return;
        }
        else
            cashText.text = LGCommon.moneyFormatted3(s);
    }
}
