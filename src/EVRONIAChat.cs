using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Models;
using SELSALIO.Modules.Chat;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Room chat panel: the room's users, its messages and an input line. It either opens its own
/// LGChat room (chatOpen, lobby) or shows one owned by the game (chatConnect).
/// </summary>
public class EVRONIAChat : EVRONIAObject
{
	[SerializeField]
	protected ScrollRect m_historyScroll;

	[SerializeField]
	protected RectTransform m_historyPlace;

	[SerializeField]
	protected RectTransform m_usersPlace;

	[SerializeField]
	protected InputField m_input;

	[SerializeField]
	protected Text m_inputPlaceholder;

	[SerializeField]
	protected Button m_sendButton;

	[SerializeField]
	protected Text m_caption;

	[SerializeField]
	protected EVRONIAObject m_chatUserCell;

	[SerializeField]
	protected EVRONIAObject m_chatUserMessageCell;

	[SerializeField]
	protected EVRONIAObject m_chatMyMessageCell;

	/// <summary>
	/// Chat inside a game: no wait modal is shown while the room is entered.
	/// </summary>
	public bool m_chatGame;

	/// <summary>
	/// Game whose rating the user cells show.
	/// </summary>
	public int m_gameId;

	protected LGChat m_chat;

	/// <summary>
	/// True when the room was opened here, so closing the panel also leaves the room.
	/// </summary>
	protected bool m_chatOwn;

	protected string m_chatName;
	protected string m_chatPassword;
	protected string m_chatEvent;
	protected bool m_wait;

	protected Dictionary<int, EVRONIAUser> m_users = new Dictionary<int, EVRONIAUser>();

	protected List<EVRONIAContactsMessage> m_messages = new List<EVRONIAContactsMessage>();

	private Coroutine m_coroutine;

	protected override void onAwake()
	{
		base.onAwake();
		if (m_input != null)
		{
			m_input.onValidateInput = validateInput;
		}
		if (m_sendButton != null)
		{
			m_sendButton.onClick.AddListener(send);
		}
		if (m_caption != null)
		{
			m_caption.text = localizable("chat.chat_caption", "Chat");
		}
		if (m_inputPlaceholder != null)
		{
			m_inputPlaceholder.text = localizable("chat.chat_place", "Type your message here");
		}
		inputUpdate();
	}

	protected override void onRetire()
	{
		chatClose();
		base.onRetire();
	}

	/// <summary>
	/// Opens and enters the room; the view fills when the enter reply arrives. Opening the room
	/// already shown only refreshes it.
	/// </summary>
	public void chatOpen(string name, string password)
	{
		if (m_chat != null && m_chatName == name)
		{
			chatReopen();
			return;
		}
		chatClose();
		LGChat chat = LGChat.chat(name, password);
		if (chat == null)
		{
			logWrn("chat '" + name + "' not opened");
			return;
		}
		m_chatOwn = true;
		m_chatName = name;
		m_chatPassword = password;
		connect(chat);
		enter();
	}

	/// <summary>
	/// Shows a room that someone else opened and entered; closing the panel leaves it open.
	/// </summary>
	public void chatConnect(LGChat chat)
	{
		chatClose();
		if (chat == null || !chat.isOpen())
		{
			return;
		}
		m_chatOwn = false;
		m_chatName = chat.m_name;
		m_chatPassword = null;
		connect(chat);
		reload();
	}

	/// <summary>
	/// After a sleep: a room closed by the session is opened again, an entered one asks for its
	/// user list again.
	/// </summary>
	public void chatReopen()
	{
		if (m_chat == null)
		{
			return;
		}
		if (!m_chat.isOpen())
		{
			if (!m_chatOwn || !m_chat.open(m_chatName, m_chatPassword))
			{
				return;
			}
			eventUnsign(m_chatEvent, onChatEvent);
			m_chatEvent = m_chat.eventName();
			eventSign(m_chatEvent, onChatEvent);
		}
		if (!m_chat.isEnter())
		{
			enter();
			return;
		}
		m_chat.info();
		reload();
	}

	public void chatClose()
	{
		if (m_chat == null)
		{
			return;
		}
		eventUnsign(m_chatEvent, onChatEvent);
		if (m_chatOwn)
		{
			m_chat.leave();
			m_chat.close();
		}
		waitHide();
		m_chat = null;
		m_chatEvent = null;
		clearUsers();
		clearMessages();
		inputUpdate();
	}

	protected void connect(LGChat chat)
	{
		m_chat = chat;
		m_chatEvent = m_chat.eventName();
		eventSign(m_chatEvent, onChatEvent);
	}

	protected void enter()
	{
		if (!m_chat.enter())
		{
			return;
		}
		if (!m_chatGame && !LGApplication.app().modalmanager().isModalWaitShow())
		{
			LGApplication.app().modalmanager().modalWaitShow();
			m_wait = true;
		}
	}

	protected void waitHide()
	{
		if (m_wait)
		{
			m_wait = false;
			LGApplication.app().modalmanager().modalWaitHide();
		}
	}

	/// <summary>
	/// Enter and info replies rebuild the whole view; anything else adds what the room has queued
	/// since.
	/// </summary>
	protected void onChatEvent(LGEvent e)
	{
		if (m_chat == null)
		{
			return;
		}
		LGChatMessage message = e.m_data as LGChatMessage;
		if (message != null && message.m_type == LGChatMessage.typeEnter)
		{
			waitHide();
			reload();
			return;
		}
		if (message != null && message.m_type == LGChatMessage.typeInfo)
		{
			reloadUsers();
		}
		LGChatMessage received;
		while ((received = m_chat.receive()) != null)
		{
			receive(received);
		}
		inputUpdate();
	}

	protected void receive(LGChatMessage message)
	{
		switch (message.m_type)
		{
			case LGChatMessage.typeUserAdd:
				addUser(message.m_sender);
				break;
			case LGChatMessage.typeUserDel:
				delUser(message.m_sender);
				break;
			case LGChatMessage.typeLeave:
			case LGChatMessage.typeRoomDel:
				clearUsers();
				break;
			default:
				addMessage(message);
				break;
		}
	}

	/// <summary>
	/// Shows the room's users and the last messages of its stored history; the unread queue is
	/// dropped because the history already holds it.
	/// </summary>
	protected void reload()
	{
		reloadUsers();
		clearMessages();
		List<LGChatMessage> history;
		if (m_chat.m_name != null && LGChat.s_chatHistory != null && LGChat.s_chatHistory.TryGetValue(m_chat.m_name, out history))
		{
			for (int i = history.Count >= 100 ? history.Count - 100 : 0; i < history.Count; i++)
			{
				addMessage(history[i]);
			}
		}
		while (m_chat.receive() != null)
		{
		}
		inputUpdate();
	}

	protected void reloadUsers()
	{
		clearUsers();
		if (m_chat.m_users != null)
		{
			foreach (VELDETOUser user in m_chat.m_users.Values)
			{
				addUser(user);
			}
		}
	}

	protected void addUser(VELDETOUser user)
	{
		if (user == null || m_chatUserCell == null || m_users.ContainsKey(user.m_id))
		{
			return;
		}
		GameObject obj = m_chatUserCell.instantiate();
		obj.transform.SetParent(m_usersPlace, false);
		EVRONIAUser view = obj.GetComponent<EVRONIAUser>();
		view.m_gameId = m_gameId;
		view.setUser(user, false);
		view.setUserButtonShortPressDelegate(onUserPress);
		view.setUserButtonLongPressDelegate(onUserPress);
		if (user.isMe())
		{
			obj.transform.SetAsFirstSibling();
		}
		m_users.Add(user.m_id, view);
	}

	protected void delUser(VELDETOUser user)
	{
		EVRONIAUser view;
		if (user != null && m_users.TryGetValue(user.m_id, out view))
		{
			Destroy(view.gameObject);
			m_users.Remove(user.m_id);
		}
	}

	protected void clearUsers()
	{
		foreach (EVRONIAUser view in m_users.Values)
		{
			Destroy(view.gameObject);
		}
		m_users.Clear();
	}

	/// <summary>
	/// Only room and personal messages and gifts get a bubble, mine on the right-hand prefab. At
	/// most 50 bubbles are kept; the oldest goes first.
	/// </summary>
	protected void addMessage(LGChatMessage message)
	{
		if (message.m_sender == null || message.m_sender.m_ignore)
		{
			return;
		}
		if (message.m_type != LGChatMessage.typeRoomMessage && message.m_type != LGChatMessage.typeUserMessage &&
			message.m_type != LGChatMessage.typeRoomGift && message.m_type != LGChatMessage.typeUserGift)
		{
			return;
		}
		EVRONIAObject prefab = message.m_sender.isMe() ? m_chatMyMessageCell : m_chatUserMessageCell;
		if (prefab == null)
		{
			return;
		}
		if (m_messages.Count >= 50)
		{
			Destroy(m_messages[0].gameObject);
			m_messages.RemoveAt(0);
		}
		LGContactMessage bubble = LGContactMessage.message(message.m_room, LGContactMessage.typeUserMessage, message.m_guid, message.m_sender, message.m_receiver, message.m_text, LGContactMessage.contextNone);
		bubble.m_tick = message.m_tick;
		bubble.m_time = message.m_time;
		GameObject obj = prefab.instantiate();
		obj.transform.SetParent(m_historyPlace, false);
		EVRONIAContactsMessage view = obj.GetComponent<EVRONIAContactsMessage>();
		view.setMessage(bubble);
		m_messages.Add(view);
		if (gameObject.activeInHierarchy && m_historyScroll != null)
		{
			if (m_coroutine != null)
			{
				StopCoroutine(m_coroutine);
			}
			m_coroutine = StartCoroutine(scrollToBottom());
		}
	}

	protected void clearMessages()
	{
		foreach (EVRONIAContactsMessage view in m_messages)
		{
			Destroy(view.gameObject);
		}
		m_messages.Clear();
	}

	/// <summary>
	/// Waits for the layout to size the new bubble before jumping to the bottom.
	/// </summary>
	protected IEnumerator scrollToBottom()
	{
		yield return new WaitForEndOfFrame();
		m_historyScroll.verticalNormalizedPosition = 0f;
	}

	/// <summary>
	/// Opens my profile for myself and the user info modal for anyone else, so a game is not left.
	/// </summary>
	protected void onUserPress(VELDETOUser user)
	{
		if (user == null)
		{
			return;
		}
		if (user.isMe())
		{
			EVRONIAModalProfile profile = LGApplication.app().modalmanager().modalShow(typeof(EVRONIAModalProfile), null, true) as EVRONIAModalProfile;
			if (profile != null)
			{
				profile.startProfile();
			}
			return;
		}
		EVRONIAModalUserInfo info = LGApplication.app().modalmanager().modalShow(typeof(EVRONIAModalUserInfo), null, true) as EVRONIAModalUserInfo;
		if (info != null)
		{
			info.startProfile(user);
		}
	}

	protected void inputUpdate()
	{
		bool entered = m_chat != null && m_chat.isEnter();
		if (m_input != null)
		{
			m_input.interactable = entered;
		}
		if (m_sendButton != null)
		{
			m_sendButton.interactable = entered;
		}
	}

	/// <summary>
	/// Sends the input to the room; the text stays when the room refuses it. The bubble appears
	/// when the room echoes the message.
	/// </summary>
	protected void send()
	{
		if (m_chat == null || m_input == null)
		{
			return;
		}
		string text = m_input.text.Replace("\n", "").Trim();
		if (text.Length < 1)
		{
			return;
		}
		if (!m_chat.send(LGChatMessage.lgMessage(m_chat.m_name, LGChatMessage.typeRoomMessage, "", text)))
		{
			return;
		}
		m_input.text = "";
		m_input.OnDeselect(null);
	}

	/// <summary>
	/// Enter sends instead of adding a line; returning '\0' drops the typed character.
	/// </summary>
	protected char validateInput(string text, int charIndex, char addedChar)
	{
		if (addedChar == '\n')
		{
			send();
			return '\0';
		}
		return addedChar;
	}
}
