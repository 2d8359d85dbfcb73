/*
 * Localizes the three headers and hides both notification badges on awake, then marks the chat and
 * contacts as in-game on start. Toggles are told apart by m_value: "0" is chat, and the count of
 * selections minus one is contacts. m_contacts.m_contactGameIsShow mirrors which view is selected.
 * The switch methods and switchToChatUpdate keep it in sync.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Side panel that switches between chat and contacts using EVRONIASelection toggles found among its
/// children.
/// </summary>
public class EVRONIAProfileRightPanel : EVRONIAObject {
    public EVRONIAChat m_chat;
    public EVRONIAContacts m_contacts;
    public Text m_header1;
    public Text m_header2;
    public Text m_header3;

    public GameObject m_chatNotification;
    public GameObject m_contactNotification;


    /// <summary>
    /// Contacts start flagged as shown. Every referenced field is null-checked here, but the switch
    /// methods below assume m_contacts is assigned.
    /// </summary>
    protected override void onAwake()
    {
        base.onAwake();
        if (m_contacts != null)
        {
            m_contacts.m_contactGameIsShow = true;
        }
        if (m_header1 != null)
        {
            m_header1.text = localizable("game.chat");
        }

        if (m_header2 != null)
        {
            m_header2.text = localizable("game.info");
        }
        if (m_header3 != null)
        {
            m_header3.text = localizable("game.contact");
        }


        if (m_chatNotification != null)
        {
            m_chatNotification.SetActive(false);
        }
        if (m_contactNotification != null)
        {
            m_contactNotification.SetActive(false);
        }
    }

    protected override void onStart()
    {
        base.onStart();
        if (m_chat != null)
        {
            m_chat.m_chatGame = true;
        }
        if (m_contacts != null)
        {
            m_contacts.m_contactGame = true;
        }
    }
    
    /// <summary>
    /// Returns isOn of the first toggle valued "0", or false when no toggle has that value.
    /// </summary>
    public bool isSwitchToChat()
    {
        EVRONIASelection[] selections = this.GetComponentsInChildren<EVRONIASelection>();
        foreach (EVRONIASelection selection in selections)
        {
            if (selection.m_value == "0")
            {
                return selection.m_toggle.isOn;
                
            }
        }
        return false;
    }

    /// <summary>
    /// Contacts are found by position. With three selections the matching value is "2".
    /// GetComponentsInChildren skips inactive objects by default, so an inactive selection lowers
    /// the count and shifts which value matches.
    /// </summary>
    public bool isSwitchToContacts()
    {
        EVRONIASelection[] selections = this.GetComponentsInChildren<EVRONIASelection>();
        foreach (EVRONIASelection selection in selections)
        {
            if (selection.m_value == (selections.Length-1).ToString() )
            {
                return selection.m_toggle.isOn;
                
            }
        }
        return false;
    }

    public void switchToChat()
    {
        m_contacts.m_contactGameIsShow = false;
        EVRONIASelection[] selections = this.GetComponentsInChildren<EVRONIASelection>();
        foreach (EVRONIASelection selection in selections)
        {
            if (selection.m_value == "0")
            {
                selection.m_toggle.isOn = true;
            }
        }
    }

    /// <summary>
    /// After selecting the toggle, the contacts list is opened and refreshed with false.
    /// switchToChatUpdate refreshes with true instead.
    /// </summary>
    public void switchToContacts()
    {
        m_contacts.m_contactGameIsShow = true;
        EVRONIASelection[] selections = this.GetComponentsInChildren<EVRONIASelection>();
        foreach (EVRONIASelection selection in selections)
        {
            if (selection.m_value == (selections.Length - 1).ToString())
            {
                selection.m_toggle.isOn = true;
            }
        }
        m_contacts.contactOpen();
        m_contacts.contactUpdate(false);
    }
  
    /// <summary>
    /// Clears the game-message flag only while chat is selected, so messages stay flagged while
    /// contacts are shown. It then resyncs m_contactGameIsShow from the contacts toggle and
    /// refreshes the list only when contacts are visible.
    /// </summary>
    public void switchToChatUpdate()
    {
        if (SELSALIO.Common.LGApplication.app().contact().hasGameMessages())
        {
            if (isSwitchToChat())
            {
                SELSALIO.Common.LGApplication.app().contact().m_gameMessages = false;
            }
        }
        if (isSwitchToContacts())
        {
            m_contacts.m_contactGameIsShow = true;                    
            m_contacts.contactUpdate(true);
        }
        else
        {
            m_contacts.m_contactGameIsShow = false;
        }
    }
}
