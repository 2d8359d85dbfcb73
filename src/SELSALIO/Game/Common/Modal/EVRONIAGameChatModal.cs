using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Common;

namespace SELSALIO.Game.Common.Modal
{
// <summary>
// Class EVRONIAGameChatModal : EVRONIAModal
//Manages the chat in the game
// </summary>
public class EVRONIAGameChatModal : SELSALIO.Modules.Modal.EVRONIAModal
{
	// <summary>
	// Chat
	// </summary>
	public EVRONIAChat m_chat;
	// <summary>
	// Contacts
	// </summary>
	public EVRONIAContacts m_contacts;
	// <summary>
	// Header1.
	// </summary>
	public Text m_header1;
	// <summary>
	// Header2.
	// </summary>
	public Text m_header2;
	// <summary>
	// Header3.
	// </summary>
	public Text m_header3;
	// <summary>
	// The chat notification.
	// </summary>
	public GameObject m_chatNotification;
	// <summary>
	// The contact notification.
	// </summary>
	public GameObject m_contactNotification;

	/// <summary>
	/// The object that maanges the competitions
	/// </summary>
	public EVRONIACompetition Competition;

	/// <summary>
	/// The object that manages the top lists
	/// </summary>
	public EVRONIATop Top;

	/// <summary>
	/// A second top list, opened with the same room handle as Top.
	/// </summary>
	public EVRONIATop Top2;

	/// <summary>
	/// Reference to the table info panel
	/// </summary>
	[SerializeField] protected GameObject tableInfoTab;
	/// <summary>
	/// Reference to the competition panel
	/// </summary>
	[SerializeField] protected GameObject competitionTab;
	/// <summary>
	/// Reference to the top lists panel
	/// </summary>
	[SerializeField] protected GameObject topTab;

	/// <summary>
	/// Panel for the second top list, toggled only by showTop2Tab and the other show methods.
	/// </summary>
	[SerializeField] protected GameObject top2Tab;

	/// <summary>
	/// Reference to the tableInfo selection game object
	/// </summary>
	[SerializeField] protected GameObject tableInfoSelection;
	/// <summary>
	/// Reference to the competition top selection game object
	/// </summary>
	[SerializeField] protected GameObject competitionTopSelection;
	/// <summary>
	/// Reference to the competition progress selection game object
	/// </summary>
	[SerializeField] protected GameObject competitionProgressSelection;
	/// <summary>
	/// Reference to the top selection game object
	/// </summary>
	[SerializeField] protected GameObject topSelection;

	/// <summary>
	/// Selection marker for the second top list tab.
	/// </summary>
	[SerializeField] protected GameObject top2Selection;

	// <summary>
	// Raises the close touch event.
	// </summary>
	public void onCloseTouch ()
	{
	 // The modal is hidden by type through the modal manager, not through this instance.
	 LGApplication.app ().modalmanager ().modalHide (typeof (EVRONIAGameChatModal), true);
	}
	// <summary>
	// Raises the awake event.
	// </summary>
	protected override void onAwake ()
	{
	 base.onAwake ();
	 // Contacts start hidden, so contact updates run only after switching to the contacts tab;
	 // m_contacts must be assigned or this throws.
	 m_contacts.m_contactGameIsShow = false;
	 if (m_header1 != null) {
	  m_header1.text = localizable ("game.chat");
	 }
	 if (m_header2 != null) {
	  m_header2.text = localizable ("game.info");
	 }
	 if (m_header3 != null) {
	  m_header3.text = localizable ("game.contact");
	 }
	 if (m_chatNotification != null) {
	  m_chatNotification.SetActive (false);
	 }
	 if (m_contactNotification != null) {
	  m_contactNotification.SetActive (false);
	 }
	}
	// <summary>
	// Raises the start event.
	// </summary>
	protected override void onStart ()
	{
	 base.onStart ();
	 m_chat.m_chatGame = true;
	 m_contacts.m_contactGame = true;

	 // The room handle from the navigator keys the competition and both top lists.
	 string navHandle = LGApplication.app ().navigator ().isGameRoom ();

        // creating an instance of the competition
      if (Competition != null)
      {
        // 20 is passed straight to the competition model together with the room handle.
        Competition.createCompetition(new SELSALIO.Models.VELDETOCompetition(navHandle, 20), true);
      }

        // Setting the top list 1
      if (Top != null)
      {
        Top.topOpen(navHandle, true);
      }

        // Setting the top list 2
      if(Top2 != null)
      {
        Top2.topOpen(navHandle, true);
      }
	}
	// <summary>
	// Determines whether this instance is switch to chat.
	// </summary>
	// <returns><c>true</c> if this instance is switch to chat; otherwise, <c>false</c>.</returns>
	public bool isSwitchToChat ()
	{
	 foreach (EVRONIASelection s in GetComponentsInChildren<EVRONIASelection> ()) {
	  // The chat tab is the selection whose value is "0".
	  if (s.m_value == 0.ToString ()) {
	   return s.m_toggle.isOn;
	  }
	 }
	 return false;
	}
	// <summary>
	// Determines whether this instance is switch to contacts.
	// </summary>
	// <returns><c>true</c> if this instance is switch to contacts; otherwise, <c>false</c>.</returns>
	public bool isSwitchToContacts ()
	{
	 EVRONIASelection[] ss = GetComponentsInChildren<EVRONIASelection> ();
	 foreach (EVRONIASelection s in ss) {
	  // The contacts tab is taken to be the last selection: with four selections its value must be
	  // "3".
	  if (s.m_value == (ss.Length - 1).ToString ()) {
	   return s.m_toggle.isOn;
	  }
	 }
	 return false;
	}
	// <summary>
	// Switch to chat.
	// </summary>
	public void switchToChat ()
	{
	 m_contacts.m_contactGameIsShow = false;
	 foreach (EVRONIASelection s in GetComponentsInChildren<EVRONIASelection> ()) {
	  if (s.m_value == 0.ToString ()) {
	   s.m_toggle.isOn = true;
	  }
	 }
	}
	// <summary>
	// Switch to contacts.
	// </summary>
	public void switchToContacts ()
	{
	 m_contacts.m_contactGameIsShow = true;
	 EVRONIASelection[] ss = GetComponentsInChildren<EVRONIASelection> ();
	 foreach (EVRONIASelection s in ss) {
	  if (s.m_value == (ss.Length - 1).ToString ()) {
	   s.m_toggle.isOn = true;
	  }
	 }
	 m_contacts.contactOpen ();
	 m_contacts.contactUpdate (false);
	}

	/// <summary>
	/// Without a top panel in this prefab, the separate top scene is opened instead.
	/// </summary>
	public void switchToTop()
	{
	if (topTab == null)
	{
	  LGApplication.app().navigator().gotoScene("LGSTop");
	  return;
	}
	m_contacts.m_contactGameIsShow = false;
	foreach (EVRONIASelection s in GetComponentsInChildren<EVRONIASelection>())
	{
	  // The top tab is the selection whose value is "1".
	  if (s.m_value == 1.ToString())
	  {
      s.m_toggle.isOn = true;
	  }
	}
      showTopTab();
	}


	// <summary>
	// Switch to chat update.
	// </summary>
	public void switchToChatUpdate ()
	{
	 // The game-message flag is cleared only while the chat tab is visible.
	 if (LGApplication.app ().contact ().hasGameMessages () && isSwitchToChat ()) {
	  LGApplication.app ().contact ().m_gameMessages = false;
	 }
	 // Contacts are refreshed only while their tab is selected, and the flag follows the toggle
	 // state.
	 if (isSwitchToContacts ()) {
	  m_contacts.m_contactGameIsShow = true;
	  m_contacts.contactUpdate (true);
	 } else {
	  m_contacts.m_contactGameIsShow = false;
	 }
	}

	/// <summary>
	/// Shows the competition top tab.
	/// </summary>
	public void showCompetitionTopTab()
	{
	  // Exactly one panel and one selection marker are turned on; every serialized reference must
	  // be set or this throws.
	  tableInfoTab.SetActive(false);
        competitionTab.SetActive(true);
        topTab.SetActive(false);
        top2Tab.SetActive(false);
        tableInfoSelection.SetActive(false);
        competitionTopSelection.SetActive(true);
        competitionProgressSelection.SetActive(false);
        topSelection.SetActive(false);
        top2Selection.SetActive(false);
	}

	/// <summary>
	/// Shows the competition progress tab.
	/// </summary>
	public void showCompetitionProgressTab()
	{
	  // Same competition panel as the top view; only the selection marker differs.
	  tableInfoTab.SetActive(false);
        competitionTab.SetActive(true);
        topTab.SetActive(false);
        top2Tab.SetActive(false);
        tableInfoSelection.SetActive(false);
        competitionTopSelection.SetActive(false);
        competitionProgressSelection.SetActive(true);
        topSelection.SetActive(false);
        top2Selection.SetActive(false);
	}

	/// <summary>
	/// Shows the table info tab.
	/// </summary>
	public void showTableInfoTab()
	{
	  tableInfoTab.SetActive(true);
        competitionTab.SetActive(false);
        topTab.SetActive(false);
        top2Tab.SetActive(false);
        tableInfoSelection.SetActive(true);
        competitionTopSelection.SetActive(false);
        competitionProgressSelection.SetActive(false);
        topSelection.SetActive(false);
        top2Selection.SetActive(false);
	}

	/// <summary>
	/// Shows the top tab.
	/// </summary>
	public void showTopTab()
	{
	  tableInfoTab.SetActive(false);
        competitionTab.SetActive(false);
        topTab.SetActive(true);
        top2Tab.SetActive(false);
        tableInfoSelection.SetActive(false);
        competitionTopSelection.SetActive(false);
        competitionProgressSelection.SetActive(false);
        topSelection.SetActive(true);
        top2Selection.SetActive(false);
	}

	public void showTop2Tab()
	{
	  tableInfoTab.SetActive(false);
        competitionTab.SetActive(false);
        topTab.SetActive(false);
        top2Tab.SetActive(true);
        tableInfoSelection.SetActive(false);
        competitionTopSelection.SetActive(false);
        competitionProgressSelection.SetActive(false);
        topSelection.SetActive(false);
        top2Selection.SetActive(true);
	}


}
}
