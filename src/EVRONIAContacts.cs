/*
 * Drives a contacts panel with private chat. It shows a list of contact cells and, for the
 * selected contact, a message history, both fed by events from the app's contact service.
 * contactOpen picks a user to show and subscribes onContactEvent to the service's event. onStart
 * then builds the list with addUsers and selects that user through userCurrent, which rebuilds the
 * history with addMessages. Typed text is only sent through the service, and it reaches the
 * history only when it comes back as a typeUserMessage event whose sender is me. The selection is
 * mirrored into the service's m_userCurrent, and contactClose must be called to drop the event
 * subscription.
 */
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Models;
using SELSALIO.Modules.Chat;
using SELSALIO.Modules.Navigator;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class EVRONIAContacts : EVRONIAObject
{
	[SerializeField]
	protected ScrollRect m_historyScroll;

	[SerializeField]
	protected RectTransform m_historyPlace;

	[SerializeField]
	protected VerticalLayoutGroup m_historyTable;

	[SerializeField]
	protected ScrollRect m_usersScroll;

	[SerializeField]
	protected RectTransform m_usersPlace;

	[SerializeField]
	protected VerticalLayoutGroup m_usersGrid;

	[SerializeField]
	protected InputField m_input;

	[SerializeField]
	protected Text m_inputPlaceholder;

	[SerializeField]
	protected Button m_sendButton;

	[SerializeField]
	protected EVRONIAObject m_commonUserCell;

	[SerializeField]
	protected EVRONIAObject m_contactsUserMessageToAllCell;

	[SerializeField]
	protected EVRONIAObject m_contactsMyMessageToAllCell;

	[SerializeField]
	protected EVRONIAObject m_contactsGiftMessageToAllCell;

	[SerializeField]
	protected EVRONIAObject m_contactsAwardMessageToAllCell;

	[SerializeField]
	protected EVRONIAObject m_commonUserCellHolderPrefab;

	[SerializeField]
	protected EVRONIAObject m_contactsCompetitionMessageCell;

	[SerializeField]
	protected Text m_caption;

	[SerializeField]
	protected Text m_captionHistory;

	/// <summary>
	/// True for the in-game variant. It then skips the wait modal in contactUpdate and on typeInfo
	/// events. While m_contactGameIsShow is also false, a typeUserMessage from the selected contact
	/// only flags its cell instead of joining the history.
	/// </summary>
	public bool m_contactGame;

	/// <summary>
	/// The contact service, taken in contactOpen. userCurrent and contactUpdate dereference it, so
	/// contactOpen must run before a contact is selected.
	/// </summary>
	protected LGContact m_contact;

	protected VELDETOUser m_userCurrent;

	/// <summary>
	/// Recomputed at the start of each onContactEvent: it holds the selected contact, or null when
	/// the in-game panel is hidden.
	/// </summary>
	protected VELDETOUser m_userCurrentGame;

	/// <summary>
	/// A user waiting to be selected. contactOpen sets it, and so does userCurrent when the user
	/// has no cell yet. addUser selects it once a cell with the same m_id exists, and userCurrent
	/// clears it after selecting.
	/// </summary>
	protected VELDETOUser m_userShow;

	public bool m_contactGameIsShow = true;

	private Coroutine m_coroutine;

	/// <summary>
	/// Opacity given to offline users' cells when addUsers creates them; online cells get 1.
	/// </summary>
	[SerializeField]
	protected float m_alphaOffline = 0.4f;

	[SerializeField]
	protected GameObject m_panelSmiles;

	[SerializeField]
	protected GameObject m_deleteButton;

	/// <summary>
	/// Set when contactUpdate runs before the object has started, so that onStart repeats the
	/// update.
	/// </summary>
	protected bool m_needUpdate;

	/// <summary>
	/// One cell per user. Keys come from the contact service's collections, so cells are matched by
	/// the dictionary's key equality on VELDETOUser.
	/// </summary>
	protected Dictionary<VELDETOUser, EVRONIAContactsUserCellHolder> m_users;

	/// <summary>
	/// History rows for the selected contact, oldest first, capped at 50 by addMessage. Each key
	/// keeps the source message for duplicate checks. The list is null until addMessages first
	/// runs.
	/// </summary>
	protected List<KeyValuePair<LGContactMessage, EVRONIAContactsMessage>> m_messages;

	/// <summary>
	/// Selects a contact for conversation, or clears the selection with null. A user without a cell
	/// is only remembered in m_userShow, so the m_users lookups below never miss and the cell can
	/// select the user later through addUser. Otherwise it moves the update subscription from the
	/// old user to the new one, highlights only the new cell, rebuilds the history and enables
	/// input only while someone is selected. Passing null does not clear the history itself.
	/// </summary>
	protected void userCurrent(VELDETOUser user)
	{
		if (user != null && !m_users.ContainsKey(user))
		{
			m_userShow = user;
			return;
		}
		if (m_userCurrent == user)
		{
			return;
		}
		if (m_userCurrent != null)
		{
			eventUnsign(m_userCurrent.eventUpdate, onUserUpdate);
		}
		m_userCurrent = user;
		if (m_userCurrent != null)
		{
			// Selecting a user acknowledges its pending notification.
			m_userCurrent.m_notify = false;
		}
		if (m_userShow != null && m_userCurrent != null && m_userShow.m_id == m_userCurrent.m_id)
		{
			m_userShow = null;
		}
		// Keeps the service's selection in step; contactOpen and contactUpdate read it back as a
		// default.
		if (m_contact.m_userCurrent != m_userCurrent)
		{
			m_contact.m_userCurrent = m_userCurrent;
		}
		if (m_userCurrent != null)
		{
			foreach (KeyValuePair<VELDETOUser, EVRONIAContactsUserCellHolder> entry in m_users)
			{
				entry.Value.turnOffHighlightSelection();
			}
			m_users[m_userCurrent].turnOnHighlightSelection();
			m_users[m_userCurrent].turnOffNotification();
			clearMessages();
			addMessages();
		}
		if (m_userCurrent != null)
		{
			eventSign(m_userCurrent.eventUpdate, onUserUpdate);
		}
		m_input.interactable = m_userCurrent != null;
		if (m_sendButton != null)
		{
			m_sendButton.interactable = m_userCurrent != null;
		}
		if (m_inputPlaceholder != null)
		{
			m_inputPlaceholder.text = ((m_userCurrent != null) ? localizable("chat.chat_place", "Type your message here") : localizable("chat.contacts_place", "Choose a player to conversate"));
		}
		if (m_captionHistory != null)
		{
			m_captionHistory.text = ((m_userCurrent != null) ? (localizable("chat.contact_captionHistory", "Type your message here") + " - " + m_userCurrent.m_nick) : localizable("chat.contact_captionHistory", "Type your message here"));
		}
		if (m_deleteButton != null)
		{
			m_deleteButton.SetActive(m_userCurrent != null && m_userCurrent.m_id > 10);
		}
	}

	/// <summary>
	/// Creates a cell holder under m_usersPlace, fills it from m_commonUserCell and the user, and
	/// wires both tap handlers. SetParent appends the object as the last child, so cells appear in
	/// creation order. The exception is a user with a pending notification, whose cell is moved to
	/// the top.
	/// </summary>
	protected EVRONIAContactsUserCellHolder contactUserCell(VELDETOUser user)
	{
		GameObject obj = m_commonUserCellHolderPrefab.instantiate();
		obj.transform.SetParent(m_usersPlace, worldPositionStays: false);
		EVRONIAContactsUserCellHolder component = obj.GetComponent<EVRONIAContactsUserCellHolder>();
		component.Prefab = m_commonUserCell;
		component.setItem(user);
		component.onShortCellTouch = onUserShortPress;
		component.onLongCellTouch = onUserLongPress;
		if (user.m_notify)
		{
			component.turnOnNotification();
			component.transform.SetAsFirstSibling();
		}
		else
		{
			component.turnOffNotification();
		}
		return component;
	}

	/// <summary>
	/// Creates a history row from the given prefab at the end of m_historyPlace and wires its user
	/// button. Each new row restarts a single scroll coroutine, so a burst of rows, such as
	/// addMessages replaying history, ends in one scroll to the bottom. The start is skipped while
	/// the object is inactive, because Unity cannot start coroutines on inactive objects.
	/// </summary>
	protected EVRONIAContactsMessage instantiateMessage(EVRONIAObject prefab, LGContactMessage mes)
	{
		GameObject obj = prefab.instantiate();
		obj.transform.SetParent(m_historyPlace, worldPositionStays: false);
		EVRONIAContactsMessage component = obj.GetComponent<EVRONIAContactsMessage>();
		component.setMessage(mes);
		component.setUserButtonShortPress1Delegate(onUserShortPress1);
		if (base.gameObject.activeInHierarchy)
		{
			if (m_coroutine != null)
			{
				StopCoroutine(m_coroutine);
			}
			m_coroutine = StartCoroutine(scrollToBottom());
		}
		return component;
	}

	/// <summary>
	/// Waits for the end of the frame so the new row has been laid out before scrolling. A
	/// normalized position of 0 is the bottom of the history.
	/// </summary>
	protected IEnumerator scrollToBottom()
	{
		yield return new WaitForEndOfFrame();
		m_historyScroll.verticalNormalizedPosition = 0f;
	}

	/// <summary>
	/// The five helpers below differ only in the prefab; addMessage chooses one by message type or
	/// sender.
	/// </summary>
	protected EVRONIAContactsMessage contactUserMessageCell(LGContactMessage mes)
	{
		return instantiateMessage(m_contactsUserMessageToAllCell, mes);
	}

	protected EVRONIAContactsMessage contactGiftMessageCell(LGContactMessage mes)
	{
		return instantiateMessage(m_contactsGiftMessageToAllCell, mes);
	}

	protected EVRONIAContactsMessage contactAwardMessageCell(LGContactMessage mes)
	{
		return instantiateMessage(m_contactsAwardMessageToAllCell, mes);
	}

	protected EVRONIAContactsMessage contactCompetitionMessageCell(LGContactMessage mes)
	{
		return instantiateMessage(m_contactsCompetitionMessageCell, mes);
	}

	protected EVRONIAContactsMessage contactMyMessageCell(LGContactMessage mes)
	{
		return instantiateMessage(m_contactsMyMessageToAllCell, mes);
	}

	/// <summary>
	/// End-edit handler of the input field. On web builds, ending the edit without holding Return
	/// (for example by clicking away) sends nothing; on other platforms any end of editing sends.
	/// Empty text is ignored. Otherwise the text goes to m_userCurrent through the service, and the
	/// field is cleared and deselected.
	/// </summary>
	public void onTextEditEnd(string s)
	{
		if (!Input.GetKey(KeyCode.Return) && LGApplication.app().isWeb())
		{
			return;
		}
		if (m_input.text.Length < 1)
		{
			return;
		}
		m_input.caretPosition = m_input.text.Length;
		// m_userCurrent must be set here; the field is only made interactable while it is.
		LGContactMessage mes = LGContactMessage.message(m_userCurrent.ToString(), 12, "", VELDETOUser.lgMe(), m_userCurrent, m_input.text, "");
		LGApplication.app().contact().send(mes);
		m_input.text = "";
		m_input.OnDeselect(null);
	}

	/// <summary>
	/// Same send as the string overload, without the key and platform check.
	/// </summary>
	public void onTextEditEnd()
	{
		if (m_input.text.Length < 1)
		{
			return;
		}
		m_input.caretPosition = m_input.text.Length;
		LGContactMessage mes = LGContactMessage.message(m_userCurrent.ToString(), 12, "", VELDETOUser.lgMe(), m_userCurrent, m_input.text, "");
		LGApplication.app().contact().send(mes);
		m_input.text = "";
		m_input.OnDeselect(null);
	}

	/// <summary>
	/// Empties the field and drops focus without sending anything.
	/// </summary>
	public void onTextClear()
	{
		m_input.text = "";
		m_input.caretPosition = m_input.text.Length;
		m_input.OnDeselect(null);
	}

	/// <summary>
	/// Pads the smile with a space on each side and moves the caret to the end. For example, text
	/// hi plus :) becomes "hi :) ".
	/// </summary>
	public void onTextAddSmile(string smile)
	{
		m_input.text = m_input.text + " " + smile + " ";
		m_input.caretPosition = m_input.text.Length;
	}

	/// <summary>
	/// Toggles the smiles panel. When no panel is assigned, this method and the two below do
	/// nothing.
	/// </summary>
	public void switchPanelSmiles()
	{
		if (m_panelSmiles != null)
		{
			if (m_panelSmiles.activeSelf)
			{
				m_panelSmiles.SetActive(value: false);
				return;
			}
			m_panelSmiles.SetActive(value: true);
		}
	}

	public void openPanelSmiles()
	{
		if (m_panelSmiles != null)
		{
			m_panelSmiles.SetActive(value: true);
		}
	}

	public void closePanelSmiles()
	{
		if (m_panelSmiles != null)
		{
			m_panelSmiles.SetActive(value: false);
		}
	}

	/// <summary>
	/// Tapping the contact that is already selected opens its profile, as a long press would;
	/// tapping any other contact selects it.
	/// </summary>
	public void onUserShortPress(VELDETOUser user)
	{
		if (m_userCurrent == user)
		{
			onUserLongPress(user);
		}
		else
		{
			userCurrent(user);
		}
	}

	public void onUserShortPress1(LGContactMessage msg)
	{
		if (msg.m_sender.m_id < 10 && msg.m_text.Contains("<link="))
		{
			string s = msg.m_text.Substring(msg.m_text.IndexOf("<link="));
			s = s.Substring(7, s.IndexOf('>') - 8);
			if (s.Contains("https://"))
			{
				Application.OpenURL(s);
			}
		}
	}

	/// <summary>
	/// Appends a quote line to the input: the sender's nick in brackets, then the text in double
	/// quotes. Text longer than 40 characters is cut to its first 40 plus "...", so a 50-character
	/// text loses its last 10.
	/// </summary>
	public void onUserShortPress2(LGContactMessage msg)
	{
		m_input.text += "[" + msg.m_sender.m_nick + "]: \"" + ((msg.m_text.Length > 40) ? (msg.m_text.Substring(0, 40) + "...") : msg.m_text) + "\"\n";
	}

	/// <summary>
	/// Opens the own-profile modal for the local user and the user-info modal for anyone else. Each
	/// branch stops if the modal manager returns nothing of the expected type, since the as cast
	/// then yields null.
	/// </summary>
	public void onUserLongPress(VELDETOUser user)
	{
		if (user.isMe())
		{
			EVRONIAModalProfile evroNiaModalProfile = LGApplication.app().modalmanager().modalShow(typeof(EVRONIAModalProfile)) as EVRONIAModalProfile;
			if (evroNiaModalProfile == null)
			{
				return;
			}
			evroNiaModalProfile.startProfile();
			return;
		}
		EVRONIAModalUserInfo evroNiaModalUserInfo = LGApplication.app().modalmanager().modalShow(typeof(EVRONIAModalUserInfo)) as EVRONIAModalUserInfo;
		if (!(evroNiaModalUserInfo == null))
		{
			evroNiaModalUserInfo.startProfile(user);
		}
	}

	public void onUserFindPress()
	{
		LGApplication.app().navigator().gotoScene("LGSUserFind");
	}

	/// <summary>
	/// Asks for confirmation before deleting. Only the yes callback is wired, so declining triggers
	/// nothing in this class.
	/// </summary>
	public void onDeleteContactPress()
	{
		EVRONIAModalYesNo evroNiaModalYesNo = LGApplication.app().modalmanager().modalShow(typeof(EVRONIAModalYesNo)) as EVRONIAModalYesNo;
		string title = localizable("chat.contact_del_title", "Delete gift");
		string desc = localizable("chat.contact_del_desc", "Delete gift");
		string yes = localizable("chat.contact_del_yes", "Close");
		string no = localizable("chat.contact_del_no", "Close");
		evroNiaModalYesNo.setLabes(title, yes, no, desc);
		evroNiaModalYesNo.onYesPressDelegate = doDeleteContact;
	}

	/// <summary>
	/// Confirmed delete. It sends the selected user a message of type 7 carrying the user's current
	/// relation, then removes the cell. addUsers then prunes and refills the list from the service,
	/// and it creates a fresh cell if the service still lists the user.
	/// </summary>
	public void doDeleteContact()
	{
		LGContactMessage lGContactMessage = LGContactMessage.message(m_userCurrent.ToString(), 7, "", m_userCurrent, "", "");
		lGContactMessage.m_relation = m_userCurrent.m_relation;
		m_contact.send(lGContactMessage);
		delUser(m_userCurrent);
		addUsers();
	}

	/// <summary>
	/// Creates a cell only for a user not yet in m_users, and returns it. It returns null for a
	/// user already listed, or before addUsers has created the dictionary, so callers set the
	/// initial alpha only on new cells. Whether the cell is new or existing, a user matching
	/// m_userShow by m_id is selected here. This completes a selection deferred by userCurrent or
	/// contactOpen.
	/// </summary>
	protected EVRONIAContactsUserCellHolder addUser(VELDETOUser user)
	{
		EVRONIAContactsUserCellHolder evroNiaContactsUserCellHolder = null;
		if (m_users == null)
		{
			return evroNiaContactsUserCellHolder;
		}
		if (!m_users.ContainsKey(user))
		{
			evroNiaContactsUserCellHolder = contactUserCell(user);
			m_users.Add(user, evroNiaContactsUserCellHolder);
		}
		if (m_userShow != null && m_userShow.m_id == user.m_id)
		{
			userCurrent(user);
		}
		return evroNiaContactsUserCellHolder;
	}

	/// <summary>
	/// Synchronises the cells with the service. First it destroys cells whose user is in neither
	/// m_usersContact nor m_usersIgnore; keys are collected first because a dictionary cannot
	/// change while it is enumerated. Then it adds missing users in a fixed order: m_userShow;
	/// online friends, neutrals and enemies; the same three groups offline; then ignored online and
	/// ignored offline. New cells land in that order, apart from notified users moved to the top.
	/// Existing cells keep their place and alpha. It always returns true.
	/// </summary>
	protected bool addUsers()
	{
		if (m_users == null)
		{
			m_users = new Dictionary<VELDETOUser, EVRONIAContactsUserCellHolder>();
		}
		if (m_users.Count > 0)
		{
			List<VELDETOUser> removed = new List<VELDETOUser>();
			foreach (KeyValuePair<VELDETOUser, EVRONIAContactsUserCellHolder> user in m_users)
			{
				if (!LGApplication.app().contact().m_usersContact.ContainsValue(user.Key) && !LGApplication.app().contact().m_usersIgnore.ContainsValue(user.Key))
				{
					user.Value.DestroyAnimated();
					removed.Add(user.Key);
				}
			}
			for (int i = 0; i < removed.Count; i++)
			{
				m_users.Remove(removed[i]);
			}
			removed.Clear();
		}
		List<VELDETOUser> selfUsers = new List<VELDETOUser>();
		List<VELDETOUser> friends = new List<VELDETOUser>();
		List<VELDETOUser> neutrals = new List<VELDETOUser>();
		List<VELDETOUser> enemies = new List<VELDETOUser>();
		List<VELDETOUser> nobodies = new List<VELDETOUser>();
		List<VELDETOUser> ignored = new List<VELDETOUser>();
		// Each contact goes to the first group whose relation test matches, so it lands in at most
		// one group.
		foreach (VELDETOUser value in LGApplication.app().contact().m_usersContact.Values)
		{
			if (value.isSelf())
			{
				selfUsers.Add(value);
			}
			else if (value.isFriend())
			{
				friends.Add(value);
			}
			else if (value.isNeutral())
			{
				neutrals.Add(value);
			}
			else if (value.isEnemy())
			{
				enemies.Add(value);
			}
			else if (value.isNobody())
			{
				nobodies.Add(value);
			}
		}
		foreach (VELDETOUser user in LGApplication.app().contact().m_usersIgnore.Values)
		{
			ignored.Add(user);
		}
		// m_userShow is added first whatever its relation, so a user opened from outside gets a
		// cell. Once that user is selected, m_userShow is cleared, so a later call prunes the cell
		// unless the service lists the user.
		if (m_userShow != null)
		{
			if (m_userShow.m_online)
			{
				EVRONIAContactsUserCellHolder cell = addUser(m_userShow);
				if (cell != null)
				{
					cell.alphaTo(1f, 0f, 0f);
				}
			}
			else
			{
				EVRONIAContactsUserCellHolder cell = addUser(m_userShow);
				if (cell != null)
				{
					cell.alphaTo(m_alphaOffline, 0f, 0f);
				}
			}
		}
		for (int i = 0; i < friends.Count; i++)
		{
			VELDETOUser user = friends[i];
			if (user.m_online)
			{
				EVRONIAContactsUserCellHolder cell = addUser(user);
				if (cell != null)
				{
					cell.alphaTo(1f, 0f, 0f);
				}
			}
		}
		for (int i = 0; i < neutrals.Count; i++)
		{
			VELDETOUser user = neutrals[i];
			if (user.m_online)
			{
				EVRONIAContactsUserCellHolder cell = addUser(user);
				if (cell != null)
				{
					cell.alphaTo(1f, 0f, 0f);
				}
			}
		}
		for (int i = 0; i < enemies.Count; i++)
		{
			VELDETOUser user = enemies[i];
			if (user.m_online)
			{
				EVRONIAContactsUserCellHolder cell = addUser(user);
				if (cell != null)
				{
					cell.alphaTo(1f, 0f, 0f);
				}
			}
		}
		for (int i = 0; i < friends.Count; i++)
		{
			VELDETOUser user = friends[i];
			if (!user.m_online)
			{
				EVRONIAContactsUserCellHolder cell = addUser(user);
				if (cell != null)
				{
					cell.alphaTo(m_alphaOffline, 0f, 0f);
				}
			}
		}
		for (int i = 0; i < neutrals.Count; i++)
		{
			VELDETOUser user = neutrals[i];
			if (!user.m_online)
			{
				EVRONIAContactsUserCellHolder cell = addUser(user);
				if (cell != null)
				{
					cell.alphaTo(m_alphaOffline, 0f, 0f);
				}
			}
		}
		for (int i = 0; i < enemies.Count; i++)
		{
			VELDETOUser user = enemies[i];
			if (!user.m_online)
			{
				EVRONIAContactsUserCellHolder cell = addUser(user);
				if (cell != null)
				{
					cell.alphaTo(m_alphaOffline, 0f, 0f);
				}
			}
		}
		for (int i = 0; i < ignored.Count; i++)
		{
			VELDETOUser user = ignored[i];
			if (user.m_online)
			{
				EVRONIAContactsUserCellHolder cell = addUser(user);
				if (cell != null)
				{
					cell.alphaTo(1f, 0f, 0f);
				}
			}
		}
		for (int i = 0; i < ignored.Count; i++)
		{
			VELDETOUser user = ignored[i];
			if (!user.m_online)
			{
				EVRONIAContactsUserCellHolder cell = addUser(user);
				if (cell != null)
				{
					cell.alphaTo(m_alphaOffline, 0f, 0f);
				}
			}
		}
		// Any deferred update request is now satisfied.
		m_needUpdate = false;
		return true;
	}

	/// <summary>
	/// Removes one user's cell with its animation; users without a cell are ignored.
	/// </summary>
	private void delUser(VELDETOUser user)
	{
		EVRONIAContactsUserCellHolder value;
		if (m_users.TryGetValue(user, out value))
		{
			value.DestroyAnimated();
			m_users.Remove(user);
		}
	}

	/// <summary>
	/// Destroys every cell and empties the map, keeping the map object; it does nothing before the
	/// map exists.
	/// </summary>
	private void clearUsers()
	{
		if (m_users == null)
		{
			return;
		}
		if (m_users.Count > 0)
		{
			foreach (KeyValuePair<VELDETOUser, EVRONIAContactsUserCellHolder> user in m_users)
			{
				user.Value.DestroyAnimated();
			}
		}
		m_users.Clear();
	}

	/// <summary>
	/// Appends one message to the selected contact's history and returns whether a row was created.
	/// A message belongs here if its sender or receiver (whichever is present) has the selected
	/// m_id; a message with neither is dropped. Duplicates are found with == against the keys
	/// already shown. It relies on m_messages having been created by addMessages, which userCurrent
	/// runs on every selection.
	/// </summary>
	private bool addMessage(LGContactMessage message)
	{
		if (m_userCurrent == null)
		{
			return false;
		}
		if (message.m_sender != null && message.m_receiver != null)
		{
			if (message.m_sender.m_id != m_userCurrent.m_id && message.m_receiver.m_id != m_userCurrent.m_id)
			{
				return false;
			}
		}
		else if (message.m_sender != null)
		{
			if (message.m_sender.m_id != m_userCurrent.m_id)
			{
				return false;
			}
		}
		else if (message.m_receiver != null)
		{
			if (message.m_receiver.m_id != m_userCurrent.m_id)
			{
				return false;
			}
		}
		else
		{
			return false;
		}
		if (m_messages != null && m_messages.Count > 0)
		{
			foreach (KeyValuePair<LGContactMessage, EVRONIAContactsMessage> entry in m_messages)
			{
				if (entry.Key == message)
				{
					return false;
				}
			}
		}
		// At 50 rows the oldest row is destroyed first, so the history never holds more than 50.
		// Replaying 100 stored messages therefore leaves at most the last 50.
		if (m_messages.Count >= 50)
		{
			delMessage(m_messages[0]);
		}
		// Every accepted message is reported to the service with its sender; gift and award rows
		// also call receiveGifts or receiveAwards.
		m_contact.receive(message.m_sender);
		if (message.m_type == LGContactMessage.typeUserCompetition)
		{
			m_messages.Add(new KeyValuePair<LGContactMessage, EVRONIAContactsMessage>(message, contactCompetitionMessageCell(message)));
		}
		else if (message.m_type == LGContactMessage.typeUserGift)
		{
			m_messages.Add(new KeyValuePair<LGContactMessage, EVRONIAContactsMessage>(message, contactGiftMessageCell(message)));
			m_contact.receiveGifts();
		}
		else if (message.m_type == LGContactMessage.typeUserAward)
		{
			m_messages.Add(new KeyValuePair<LGContactMessage, EVRONIAContactsMessage>(message, contactAwardMessageCell(message)));
			m_contact.receiveAwards();
		}
		else if (message.m_sender == VELDETOUser.lgMe())
		{
			m_messages.Add(new KeyValuePair<LGContactMessage, EVRONIAContactsMessage>(message, contactMyMessageCell(message)));
		}
		else
		{
			m_messages.Add(new KeyValuePair<LGContactMessage, EVRONIAContactsMessage>(message, contactUserMessageCell(message)));
		}
		return true;
	}

	/// <summary>
	/// Rebuilds the history from the service's stored list for the selected m_id. Only the last 100
	/// stored entries are scanned, so a list of 130 starts at index 30. Only user message, gift,
	/// award and competition types are replayed. It returns false only when nothing is selected.
	/// </summary>
	protected bool addMessages()
	{
		if (m_userCurrent == null)
		{
			return false;
		}
		if (m_messages != null && m_messages.Count > 0)
		{
			clearMessages();
		}
		m_messages = new List<KeyValuePair<LGContactMessage, EVRONIAContactsMessage>>();
		if (LGApplication.app().contact().m_historyUser.ContainsKey(m_userCurrent.m_id))
		{
			List<LGContactMessage> list = LGApplication.app().contact().m_historyUser[m_userCurrent.m_id];
			for (int i = ((list.Count >= 100) ? (list.Count - 100) : 0); i < list.Count; i++)
			{
				if (list[i].m_type == LGContactMessage.typeUserMessage || list[i].m_type == LGContactMessage.typeUserGift || list[i].m_type == LGContactMessage.typeUserAward || list[i].m_type == LGContactMessage.typeUserCompetition)
				{
					addMessage(list[i]);
				}
			}
		}
		return true;
	}

	/// <summary>
	/// Destroys the row and removes its pair. The pair is matched by comparing both its message and
	/// its row.
	/// </summary>
	private void delMessage(KeyValuePair<LGContactMessage, EVRONIAContactsMessage> message)
	{
		Object.Destroy(message.Value.gameObject);
		m_messages.Remove(message);
	}

	/// <summary>
	/// Destroys all rows but keeps the list object, so addMessage can still append; it does nothing
	/// before addMessages has created the list.
	/// </summary>
	private void clearMessages()
	{
		if (m_messages == null)
		{
			return;
		}
		foreach (KeyValuePair<LGContactMessage, EVRONIAContactsMessage> message in m_messages)
		{
			Object.Destroy(message.Value.gameObject);
		}
		m_messages.Clear();
	}

	/// <summary>
	/// Installed as the field's onValidateInput in onAwake, so it sees each typed character;
	/// returning '\0' rejects the character. With no contact selected, every character is rejected.
	/// A newline becomes a send: stray newlines are stripped, non-empty text is sent as in
	/// onTextEditEnd, and the field is cleared.
	/// </summary>
	protected char validateInput(string text, int charIndex, char addedChar)
	{
		if (m_userCurrent == null)
		{
			return '\0';
		}
		if (addedChar == '\n')
		{
			m_input.text = m_input.text.Replace("\n", "");
			m_input.caretPosition = m_input.text.Length;
			if (m_input.text.Length < 1)
			{
				return '\0';
			}
			LGContactMessage mes = LGContactMessage.message(m_userCurrent.ToString(), 12, "", VELDETOUser.lgMe(), m_userCurrent, m_input.text, "");
			LGApplication.app().contact().send(mes);
			m_input.text = "";
			m_input.OnDeselect(null);
			return '\0';
		}
		return addedChar;
	}

	/// <summary>
	/// Handles every event from the contact service; m_data is cast to LGContactMessage and
	/// dispatched on m_type. Service-level events rebuild or clear the list, and per-user events
	/// add, remove or reorder cells. Message-like events either join the visible history or flag
	/// the sender's cell.
	/// </summary>
	protected void onContactEvent(LGEvent e)
	{
		// m_userCurrentGame is the contact whose history is visible: the selection, unless this is
		// the in-game panel and it is hidden.
		if (!m_contactGame || m_contactGameIsShow)
		{
			m_userCurrentGame = m_userCurrent;
		}
		else
		{
			m_userCurrentGame = null;
		}
		LGContactMessage lGContactMessage = e.m_data as LGContactMessage;
		if (lGContactMessage.m_type == LGContactMessage.typeOnline)
		{
			addUsers();
		}
		else if (lGContactMessage.m_type == LGContactMessage.typeInfo)
		{
			// Hides the wait modal that contactUpdate leaves open while it waits for info.
			if (!m_contactGame)
			{
				LGApplication.app().modalmanager().modalWaitHide();
				LGNavigatorBase.navigator().LastSceneInStack().m_layout.waitHide();
			}
			addUsers();
		}
		else if (lGContactMessage.m_type == LGContactMessage.typeOffline)
		{
			// Going offline drops every cell and row; the selection itself is not reset here.
			clearUsers();
			clearMessages();
		}
		else if (lGContactMessage.m_type == LGContactMessage.typeUserOnline)
		{
			// Recreating the cell applies the online alpha, because addUsers sets alpha only on
			// new cells. The indexer below expects addUsers to have re-added the sender, and then
			// moves its cell to the top.
			delUser(lGContactMessage.m_sender);
			addUsers();
			m_users[lGContactMessage.m_sender].transform.SetAsFirstSibling();
		}
		else if (lGContactMessage.m_type == LGContactMessage.typeUserOffline)
		{
			// Same recreation, to apply the offline alpha, without moving the cell.
			delUser(lGContactMessage.m_sender);
			addUsers();
		}
		else if (lGContactMessage.m_type != LGContactMessage.typeUserIgnoreAdd && lGContactMessage.m_type != LGContactMessage.typeUserIgnoreDel)
		{
			if (lGContactMessage.m_type == LGContactMessage.typeUserContactAdd)
			{
				addUser(lGContactMessage.m_sender);
			}
			else if (lGContactMessage.m_type != LGContactMessage.typeUserContactChange)
			{
				if (lGContactMessage.m_type == LGContactMessage.typeUserContactDel)
				{
					delUser(lGContactMessage.m_sender);
					// If the deleted contact was selected, its history is cleared before the
					// selection is dropped, because userCurrent(null) leaves rows in place.
					if (m_userCurrent == lGContactMessage.m_sender)
					{
						clearMessages();
						userCurrent(null);
					}
				}
				else if (lGContactMessage.m_type == LGContactMessage.typeUserMessage)
				{
					// A message from the visible contact joins the history and clears its
					// notification. My own message joins only when it was sent to the selected
					// contact.
					if (m_userCurrentGame == lGContactMessage.m_sender)
					{
						lGContactMessage.m_sender.m_notify = false;
						m_contact.receive(lGContactMessage.m_sender);
						addMessage(lGContactMessage);
					}
					else if (lGContactMessage.m_sender.isMe() && lGContactMessage.m_receiver == m_userCurrent)
					{
						lGContactMessage.m_sender.m_notify = false;
						m_contact.receive(lGContactMessage.m_sender);
						addMessage(lGContactMessage);
					}
					else if (!lGContactMessage.m_sender.isMe())
					{
						// A message from anyone else flags the sender's cell, first creating it
						// through addUsers if it is missing. The cell is moved to the top, and the
						// list container's world y and z are reset to 0.
						if (m_users == null || !m_users.ContainsKey(lGContactMessage.m_sender))
						{
							addUsers();
						}
						m_users[lGContactMessage.m_sender].turnOnNotification();
						m_users[lGContactMessage.m_sender].transform.SetAsFirstSibling();
						m_usersPlace.position = new Vector3(m_usersPlace.position.x, 0f, 0f);
					}
				}
				else if (lGContactMessage.m_type == LGContactMessage.typeUserAward)
				{
					// Awards and gifts also join the history when they come from the selected
					// contact, even while the in-game panel is hidden.
					if (m_userCurrentGame == lGContactMessage.m_sender || m_userCurrent == lGContactMessage.m_sender)
					{
						lGContactMessage.m_sender.m_notify = false;
						m_contact.receiveAwards();
						addMessage(lGContactMessage);
					}
					else if (!lGContactMessage.m_sender.isMe())
					{
						if (m_users == null || !m_users.ContainsKey(lGContactMessage.m_sender))
						{
							addUsers();
						}
						m_users[lGContactMessage.m_sender].turnOnNotification();
						m_users[lGContactMessage.m_sender].transform.SetAsFirstSibling();
						m_usersPlace.position = new Vector3(m_usersPlace.position.x, 0f, 0f);
					}
				}
				else if (lGContactMessage.m_type == LGContactMessage.typeUserGift)
				{
					if (m_userCurrentGame == lGContactMessage.m_sender || m_userCurrent == lGContactMessage.m_sender)
					{
						lGContactMessage.m_sender.m_notify = false;
						m_contact.receiveGifts();
						addMessage(lGContactMessage);
					}
					else if (!lGContactMessage.m_sender.isMe())
					{
						if (m_users == null || !m_users.ContainsKey(lGContactMessage.m_sender))
						{
							addUsers();
						}
						m_users[lGContactMessage.m_sender].turnOnNotification();
						m_users[lGContactMessage.m_sender].transform.SetAsFirstSibling();
						m_usersPlace.position = new Vector3(m_usersPlace.position.x, 0f, 0f);
					}
				}
				else if (lGContactMessage.m_type == LGContactMessage.typeUserCompetition)
				{
					// Competition events never join the history here; they only flag the sender's
					// cell and move it to the top.
					if (m_users == null || !m_users.ContainsKey(lGContactMessage.m_sender))
					{
						addUsers();
					}
					m_users[lGContactMessage.m_sender].turnOnNotification();
					m_users[lGContactMessage.m_sender].transform.SetAsFirstSibling();
				}
			}
		}
	}

	/// <summary>
	/// Refreshes the panel from the service. A selected user whose relation became nobody, or a
	/// call with force, drops the selection first. Before start, the work is deferred through
	/// m_needUpdate. While the service is online and nothing is selected, it selects the last
	/// message sender (consuming it) or else the service's current user, then rebuilds the list.
	/// Otherwise the non-game panel shows the wait modal if none is up and requests info. If info()
	/// returns false, the modal is hidden again at once; otherwise the typeInfo event hides it.
	/// </summary>
	public void contactUpdate(bool force = false)
	{
		if ((m_userCurrent != null && m_userCurrent.m_relation == VELDETOUser.relationNobody) | force)
		{
			userCurrent(null);
		}
		if (!isStarted())
		{
			m_needUpdate = true;
			return;
		}
		m_needUpdate = false;
		if (!(m_contact != null))
		{
			return;
		}
		if (m_contact.isOnline())
		{
			if (m_userCurrent == null)
			{
				if (m_contact.m_lastMessageFrom != null)
				{
					userCurrent(m_contact.m_lastMessageFrom);
					m_contact.m_lastMessageFrom = null;
				}
				else
				{
					userCurrent(m_contact.m_userCurrent);
				}
			}
			addUsers();
			return;
		}
		bool waitShown = false;
		if (!m_contactGame && !LGApplication.app().modalmanager().isModalWaitShow())
		{
			LGApplication.app().modalmanager().modalWaitShow();
			waitShown = true;
		}
		if (!m_contact.info() && waitShown)
		{
			LGApplication.app().modalmanager().modalWaitHide();
			LGNavigatorBase.navigator().LastSceneInStack().m_layout.waitHide();
		}
	}

	/// <summary>
	/// Opens without a preferred user, letting the overload pick one from notifications.
	/// </summary>
	public void contactOpen()
	{
		contactOpen(null);
	}

	/// <summary>
	/// Drops the subscription made by contactOpen, so onContactEvent stops running.
	/// </summary>
	public void contactClose()
	{
		if (m_contact != null)
		{
			eventUnsign(m_contact.eventName(), onContactEvent);
		}
	}

	/// <summary>
	/// Subscribed by userCurrent to the selected user's eventUpdate; it re-renders the caption and
	/// delete button from m_userCurrent.
	/// </summary>
	protected void onUserUpdate(LGEvent ev)
	{
		if (m_captionHistory != null)
		{
			m_captionHistory.text = ((m_userCurrent != null) ? (localizable("chat.contact_captionHistory", "Type your message here") + " - " + m_userCurrent.m_nick) : localizable("chat.chat_captionHistory", "Type your message here"));
		}
		if (m_deleteButton != null)
		{
			m_deleteButton.SetActive(m_userCurrent != null && m_userCurrent.m_id > 10);
		}
	}

	/// <summary>
	/// Chooses the user to show and subscribes to the service. Without an explicit user, the choice
	/// falls through in order: the last message sender, if it is not me and has a notification;
	/// then the first notified contact in enumeration order; then that sender anyway. With no such
	/// sender, it takes the service's current user, replaced by the first notified contact when
	/// that user has no notification. The choice is only stored in m_userShow; selection happens
	/// later through onStart or addUser. The subscription is made only if isOpen() holds.
	/// </summary>
	public void contactOpen(VELDETOUser user)
	{
		m_userShow = user;
		m_contact = LGApplication.app().contact();
		if (m_userShow == null)
		{
			if (m_contact.m_lastMessageFrom != null && m_contact.m_lastMessageFrom != VELDETOUser.lgMe())
			{
				if (m_contact.m_lastMessageFrom.m_notify)
				{
					m_userShow = m_contact.m_lastMessageFrom;
				}
				else
				{
					foreach (VELDETOUser value in m_contact.m_usersContact.Values)
					{
						if (value.m_notify)
						{
							m_userShow = value;
							break;
						}
					}
					if (m_userShow == null)
					{
						m_userShow = m_contact.m_lastMessageFrom;
					}
				}
			}
			else
			{
				m_userShow = m_contact.m_userCurrent;
				if (m_userShow == null || !m_userShow.m_notify)
				{
					foreach (VELDETOUser value in m_contact.m_usersContact.Values)
					{
						if (value.m_notify)
						{
							m_userShow = value;
							break;
						}
					}
				}
			}
		}
		if (m_contact.isOpen())
		{
			eventSign(m_contact.eventName(), onContactEvent);
		}
	}

	/// <summary>
	/// Hooks validateInput and locks input until a contact is selected, then fills the fixed
	/// captions. The smiles panel's Title child gets localized text, and its Text - Info and Text -
	/// Sign children are emptied; missing children are skipped.
	/// </summary>
	protected override void onAwake()
	{
		base.onAwake();
		if (m_input != null)
		{
			m_input.onValidateInput = validateInput;
			m_input.interactable = false;
		}
		if (m_sendButton != null)
		{
			m_sendButton.interactable = false;
		}
		if (m_caption != null)
		{
			m_caption.text = localizable("chat.contacts_caption", "Contacts");
		}
		if (m_captionHistory != null)
		{
			m_captionHistory.text = localizable("chat.chat_captionHistory", "Choose a player to conversate");
		}
		if (m_inputPlaceholder != null)
		{
			m_inputPlaceholder.text = ((m_userCurrent != null) ? localizable("chat.chat_place", "Type your message here") : localizable("chat.contacts_place", "Choose a player to conversate"));
		}
		if (m_deleteButton != null)
		{
			m_deleteButton.SetActive(m_userCurrent != null && m_userCurrent.m_id > 10);
		}
		if (m_panelSmiles != null)
		{
			Transform titleTransform = m_panelSmiles.transform.Find("Title");
			if (titleTransform != null)
			{
				titleTransform.GetComponent<Text>().text = localizable("smile.title");
			}
			Transform infoTransform = m_panelSmiles.transform.Find("Text - Info");
			if (infoTransform != null)
			{
				infoTransform.GetComponent<Text>().text = "";
			}
			Transform signTransform = m_panelSmiles.transform.Find("Text - Sign");
			if (signTransform != null)
			{
				signTransform.GetComponent<Text>().text = "";
			}
		}
	}

	/// <summary>
	/// Builds the list and selects m_userShow, unless addUsers already did so through addUser. It
	/// then runs any update deferred before start and re-syncs input state and captions with
	/// whatever ended up selected. The smiles panel always starts closed.
	/// </summary>
	protected override void onStart()
	{
		base.onStart();
		addUsers();
		if (m_userShow != null)
		{
			userCurrent(m_userShow);
		}
		if (m_needUpdate)
		{
			contactUpdate();
		}
		if (m_input != null)
		{
			m_input.interactable = m_userCurrent != null;
		}
		if (m_sendButton != null)
		{
			m_sendButton.interactable = m_userCurrent != null;
		}
		if (m_inputPlaceholder != null)
		{
			m_inputPlaceholder.text = ((m_userCurrent != null) ? localizable("chat.chat_place", "Type your message here") : localizable("chat.contacts_place", "Choose a player to conversate"));
		}
		if (m_caption != null)
		{
			m_caption.text = localizable("chat.contacts_caption", "Contacts");
		}
		if (m_captionHistory != null)
		{
			m_captionHistory.text = ((m_userCurrent != null) ? (localizable("chat.contact_captionHistory", "Type your message here") + " - " + m_userCurrent.m_nick) : localizable("chat.chat_captionHistory", "Type your message here"));
		}
		if (m_deleteButton != null)
		{
			m_deleteButton.SetActive(m_userCurrent != null && m_userCurrent.m_id > 10);
		}
		closePanelSmiles();
	}

	/// <summary>
	/// The smiles panel is closed whenever this object is disabled, so it is hidden again when the
	/// panel is re-enabled.
	/// </summary>
	private void OnDisable()
	{
		closePanelSmiles();
	}
}
