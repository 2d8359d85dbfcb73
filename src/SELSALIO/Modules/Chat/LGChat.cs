/*
 * Runs the client side of one named chat room: it joins the room on the server, keeps the member
 * list and message history current from server pushes, and re-broadcasts every outcome to local
 * listeners. open() stores the room name and subscribes to session lifecycle events. enter() then
 * asks the server to add the local user, and a successful onEnter subscribes the room push
 * handlers. Each handler checks the room name and the known members, builds an LGChatMessage,
 * records it through messageToHistory and raises it on eventName(). Per-room history in the static
 * s_chatHistory is shared by every instance and outlives close(); leave, room deletion and close
 * undo the subscriptions.
 */
using System;

namespace SELSALIO.Modules.Chat
{
	// Implements client processor of the chat.
	public class LGChat : SELSALIO.Common.LGObject
	{
		/// <summary>
		/// Shared by every LGChat instance and keyed by room name. The first constructor creates
		/// it, onEnter adds a room's entry, and messageToHistory appends and trims. close() leaves
		/// it alone; only historyClear empties it.
		/// </summary>
		public static System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<LGChatMessage>> s_chatHistory;

		/// <summary>
		/// A null or empty value means closed (see isOpen). It is also the key into s_chatHistory
		/// and must equal the room id echoed in each server reply, or that reply is ignored.
		/// </summary>
		public string m_name;
		protected string m_password;
		/// <summary>
		/// Holds the LGCommon.now() time of the last sleep or disconnect, and 0 while awake.
		/// </summary>
		protected long m_sleep;
		/// <summary>
		/// Set only after the server confirms user_add. send, receive and all push handlers do
		/// nothing until it is true.
		/// </summary>
		protected bool m_enter;
		/// <summary>
		/// A FIFO of messages not yet taken by receive(). m_history holds the same new messages
		/// plus the stored room history copied in by onEnter.
		/// </summary>
		protected System.Collections.Generic.List<LGChatMessage> m_receive;
		protected System.Collections.Generic.List<LGChatMessage> m_history;
		/// <summary>
		/// Caps all three message lists; open() sets it to 50000. A negative value turns trimming
		/// off.
		/// </summary>
		protected int m_historyLength;
		/// <summary>
		/// Room members keyed by user id. It stays null until enter() creates it, so user() and the
		/// handlers rely on enter() having run.
		/// </summary>
		public System.Collections.Generic.Dictionary<int, SELSALIO.Models.VELDETOUser> m_users;
		/// <summary>
		/// m_info means the member list is loaded; m_infoRun means a room_info request is in flight
		/// and stops duplicates.
		/// </summary>
		protected bool m_info;
		protected bool m_infoRun;

		public static void historyClear()
		{
			if (s_chatHistory != null)
			{
				s_chatHistory.Clear();
			}
		}

		public static LGChat lgChat()
		{
			return new LGChat();
		}

		/// <summary>
		/// Returns null, rather than an unopened chat, when open() refuses the name.
		/// </summary>
		public static LGChat chat(string name, string password)
		{
			LGChat chat = lgChat();
			if (chat == null) return null;
			if (!chat.open(name, password)) return null;

			return chat;
		}

		/// <summary>
		/// Creates the shared history dictionary lazily, on the first construction of any instance.
		/// </summary>
		public LGChat()
		{
			if (s_chatHistory == null)
			{
				s_chatHistory = new System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<LGChatMessage>>();
			}

			m_receive = new System.Collections.Generic.List<LGChatMessage>();
			m_history = new System.Collections.Generic.List<LGChatMessage>();

			m_sleep = 0;
		}

		protected override bool onCreate()
		{
			if (!base.onCreate()) return false;

			return true;
		}

		protected override void onDestroy()
		{
			close();

			base.onDestroy();
		}

		/// <summary>
		/// For example, room "12" on an object whose uniqueId is 7 gives "/event/chat/12/7". Every
		/// handler raises its result message on this name.
		/// </summary>
		public string eventName()
		{
			return "/event/chat/" + m_name + "/" + uniqueId().ToString();
		}

		public string eventName(string name)
		{
			return "/event/chat/" + m_name + "/" + uniqueId().ToString() + "/" + name;
		}

		public bool isOpen()
		{
			if (m_name == null) return false;
			if (m_name.Length < 1) return false;

			return true;
		}

		/// <summary>
		/// Room 12 opens as the name "12" with an empty password.
		/// </summary>
		public bool open(int roomId)
		{
			string name = roomId.ToString();
			return open(name, "");
		}

		/// <summary>
		/// Switching to a different room while open is refused. Reopening the same name resets the
		/// flags and cap. Nothing is sent to the server here; enter() must follow.
		/// </summary>
		public bool open(string name, string password)
		{
			if (m_name != null && m_name.Length > 0 && m_name != name) return false;

			m_name = name;
			m_password = password;
			m_enter = false;
			m_info = false;
			m_infoRun = false;
			m_historyLength = 50000;

			eventSign("/event/session/sleep", onSleep);
			eventSign("/event/session/wake", onWake);
			eventSign("/event/session/disconnect", onDisconnect);
			eventSign("/event/session/reconnect", onReconnect);
			eventSign("/event/session/open", onOpen);
			eventSign("/event/session/close", onClose);
			eventSign("/event/session/shutdown", onClose);

			return true;
		}

		/// <summary>
		/// Resets local state and drops every subscription and scheduled event, push handlers
		/// included. It sends no leave request, and the room's entry in s_chatHistory is kept.
		/// </summary>
		public bool close()
		{
			m_name = null;
			m_password = null;
			m_enter = false;
			m_info = false;
			m_infoRun = false;
			m_history.Clear();
			m_receive.Clear();
			if (m_users != null) m_users.Clear();
			eventUnsignAll();
			eventUnscheduleAll();

			return true;
		}

		protected void onSleep(SELSALIO.Common.Events.LGEvent e)
		{
			m_sleep = SELSALIO.Common.LGCommon.now();
		}

		/// <summary>
		/// Clearing m_info makes the next info() call fetch the member list again, since it may
		/// have changed while asleep.
		/// </summary>
		protected void onWake(SELSALIO.Common.Events.LGEvent e)
		{
			m_sleep = 0;
			m_info = false;
			m_infoRun = false;
		}

		protected void onDisconnect(SELSALIO.Common.Events.LGEvent e)
		{
			onSleep(e);
		}

		protected void onReconnect(SELSALIO.Common.Events.LGEvent e)
		{
			onWake(e);
		}

		protected void onOpen(SELSALIO.Common.Events.LGEvent e)
		{
		}

		/// <summary>
		/// An error close is ignored; a normal session close or shutdown closes the chat.
		/// </summary>
		protected void onClose(SELSALIO.Common.Events.LGEvent e)
		{
			if (e.isError()) return;

			close();
		}

		/// <summary>
		/// Returns null for ids that are not current members. It needs m_users, which exists only
		/// after enter().
		/// </summary>
		public SELSALIO.Models.VELDETOUser user(int userId)
		{
			SELSALIO.Models.VELDETOUser u = null;
			if (m_users.ContainsKey(userId))
			{
				u = m_users[userId];
			}

			return u;
		}

		/// <summary>
		/// Appends to the receive queue, the session history and the shared room history, then
		/// drops the oldest entries past m_historyLength. With the cap at 50000, the 50001st
		/// message evicts the first. s_chatHistory must already hold an entry for m_name, which
		/// onEnter creates before its first call. The log line wraps the XML in marker tags so it
		/// can be picked out of the log.
		/// </summary>
		public void messageToHistory(LGChatMessage message)
		{
			m_receive.Add(message);
			m_history.Add(message);

			while (m_receive.Count > m_historyLength && m_historyLength >= 0)
			{
				m_receive.RemoveAt(0);
			}

			while (m_history.Count > m_historyLength && m_historyLength >= 0)
			{
				m_history.RemoveAt(0);
			}

			System.Collections.Generic.List<LGChatMessage> history = s_chatHistory[m_name];
			history.Add(message);
			while (history.Count > m_historyLength && m_historyLength >= 0)
			{
				history.RemoveAt(0);
			}

			logMsg("#MESSAGE_TAG_BEGIN#" + message.toXmlHistory() + "#MESSAGE_TAG_END#");
		}

		public bool isEnter()
		{
			return m_enter;
		}

		/// <summary>
		/// Needs an open chat that has not yet entered. The fresh lists discard anything queued
		/// before. True means only that the request was sent; the result arrives in onEnter.
		/// </summary>
		public bool enter()
		{
			if (!isOpen()) return false;
			if (isEnter()) return false;

			m_users = new System.Collections.Generic.Dictionary<int, SELSALIO.Models.VELDETOUser>();
			m_receive = new System.Collections.Generic.List<LGChatMessage>();
			m_history = new System.Collections.Generic.List<LGChatMessage>();

			SELSALIO.Common.LGData data = SELSALIO.Common.LGData.lgData("data");
			data.nodeAdd("room");
			data.attrAddStr("room.id", m_name);
			// The password is URL-encoded before it goes into the request.
			data.attrAddStr("room.password", SELSALIO.Common.LGCommon.urlEncode(m_password));
			data.attrAddInt("room.user_id", SELSALIO.Models.VELDETOUser.lgMe().m_id);

			logMsg("enter '" + m_name + "'");
			SELSALIO.Common.LGApplication.app().session().sendServer("/chat/user_add", data, this, onEnter);

			return true;
		}

		protected void onEnter(SELSALIO.Common.Events.LGEvent e)
		{
			// Drops replies that arrive after close or after a previous enter succeeded.
			if (!isOpen()) return;
			if (isEnter()) return;

			SELSALIO.Modules.Session.LGSessionRequest request = (SELSALIO.Modules.Session.LGSessionRequest)e.m_data;
			SELSALIO.Common.LGData data = request.cmd();

			string name = data.attrStr("room.id");
			int userId = data.attrInt("room.user_id");
			if (m_name != name) return;

			SELSALIO.Models.VELDETOUser user = SELSALIO.Models.VELDETOUser.lgUser(userId);
			if (user == null) return;

			data = request.msg();
			LGChatMessage msg = LGChatMessage.lgMessage(m_name, LGChatMessage.typeEnter, "", user, null, "", 0);

			// Copies stored history into m_history but not into m_receive, so receive() yields
			// only new messages. When no entry exists yet, one is created before messageToHistory
			// runs, because it indexes the dictionary directly.
			System.Collections.Generic.List<LGChatMessage> history = null;
			if (s_chatHistory.ContainsKey(m_name)) history = s_chatHistory[m_name];
			if (history != null)
			{
				for (int j = 0; j < history.Count; j++) m_history.Add(history[j]);
			}
			else s_chatHistory.Add(m_name, history = new System.Collections.Generic.List<LGChatMessage>());

			if (request.isOk())
			{
				messageToHistory(msg);

				m_enter = true;
				m_info = true;

				// Each child of room.users holds a member's id attribute, which is resolved to a
				// user object.
				SELSALIO.Common.LGData users = data.node("room.users");
				if (users != null)
				{
					for (int i = 0; i < users.nodeCount(); i++)
					{
						SELSALIO.Models.VELDETOUser u = SELSALIO.Models.VELDETOUser.lgUser(users.node(i).attrInt("id"));
						m_users.Add(u.m_id, u);
					}
				}

				// These push subscriptions exist only while entered; onLeave and onRoomDel remove
				// them again.
				eventSign("/chat/user_add", onUserAdd);
				eventSign("/chat/user_del", onUserDel);
				eventSign("/chat/room_message", onRoomMessage);
				eventSign("/chat/user_message", onUserMessage);
				eventSign("/chat/room_gift", onRoomGift);
				eventSign("/chat/user_gift", onUserGift);
				eventSign("/chat/room_del", onRoomDel);
			}

			// Raised on success and failure alike, with the request's error, so listeners always
			// learn the outcome.
			eventSend(eventName(), msg, request.error());
		}

		public bool isInfo()
		{
			return m_info;
		}

		/// <summary>
		/// Returns true when a request is sent or one is already running. It returns false when not
		/// entered or when the list is already loaded, until onWake clears m_info.
		/// </summary>
		public bool info()
		{
			if (!isOpen()) return false;
			if (!isEnter()) return false;
			if (m_infoRun) return true;
			if (m_info) return false;

			m_infoRun = true;

			SELSALIO.Common.LGData data = SELSALIO.Common.LGData.lgData("data");
			data.nodeAdd("room");
			data.attrAddStr("room.id", m_name);

			logMsg("info '" + m_name + "'");
			SELSALIO.Common.LGApplication.app().session().sendServer("/chat/room_info", data, this, onInfo);

			return true;
		}

		protected void onInfo(SELSALIO.Common.Events.LGEvent e)
		{
			// Reset before the guards, so a stale or rejected reply still lets a later info()
			// retry.
			m_infoRun = false;

			if (!isOpen()) return;
			if (!isEnter()) return;

			SELSALIO.Modules.Session.LGSessionRequest request = (SELSALIO.Modules.Session.LGSessionRequest)e.m_data;
			SELSALIO.Common.LGData data = request.cmd();

			string name = data.attrStr("room.id");
			if (m_name != name) return;

			data = request.msg();
			LGChatMessage msg = LGChatMessage.lgMessage(m_name, LGChatMessage.typeInfo, "");

			// The list is cleared before the success check, so a failed reply leaves no members
			// and later user() lookups fail.
			m_users.Clear();
			if (request.isOk())
			{
				messageToHistory(msg);

				m_enter = true;
				m_info = true;

				SELSALIO.Common.LGData users = data.node("room.users");
				if (users != null)
				{
					for (int i = 0; i < users.nodeCount(); i++)
					{
						SELSALIO.Models.VELDETOUser u = SELSALIO.Models.VELDETOUser.lgUser(users.node(i).attrInt("id"));
						m_users.Add(u.m_id, u);
					}
				}
			}

			eventSend(eventName(), msg, request.error());
		}

		public bool leave()
		{
			if (!isOpen()) return false;
			if (!isEnter()) return false;

			SELSALIO.Common.LGData data = SELSALIO.Common.LGData.lgData("data");
			data.nodeAdd("room");
			data.attrAddStr("room.id", m_name);
			data.attrAddInt("room.user_id", SELSALIO.Models.VELDETOUser.lgMe().m_id);

			logMsg("leave '" + m_name + "'");
			SELSALIO.Common.LGApplication.app().session().sendServer("/chat/user_del", data, this, onLeave);

			return true;
		}

		/// <summary>
		/// The local user must still be in m_users, or the reply is ignored. On success the push
		/// handlers are removed and m_enter drops, while collections stay until close().
		/// </summary>
		protected void onLeave(SELSALIO.Common.Events.LGEvent e)
		{
			if (!isOpen()) return;
			if (!isEnter()) return;

			SELSALIO.Modules.Session.LGSessionRequest request = (SELSALIO.Modules.Session.LGSessionRequest)e.m_data;
			SELSALIO.Common.LGData data = request.cmd();

			string name = data.attrStr("room.id");
			int userId = data.attrInt("room.user_id");
			if (m_name != name) return;

			SELSALIO.Models.VELDETOUser roomUser = user(userId);
			if (roomUser == null) return;

			data = request.msg();
			LGChatMessage msg = LGChatMessage.lgMessage(m_name, LGChatMessage.typeLeave, "", roomUser, null, "", 0);

			if (request.isOk())
			{
				messageToHistory(msg);

				eventUnsign("/chat/user_add", onUserAdd);
				eventUnsign("/chat/user_del", onUserDel);
				eventUnsign("/chat/room_message", onRoomMessage);
				eventUnsign("/chat/user_message", onUserMessage);
				eventUnsign("/chat/room_gift", onRoomGift);
				eventUnsign("/chat/user_gift", onUserGift);
				eventUnsign("/chat/room_del", onRoomDel);

				m_enter = false;
				m_info = false;
			}

			eventSend(eventName(), msg, request.error());
		}

		/// <summary>
		/// The sender is replaced by the local user's entry in m_users, so sending fails when that
		/// user is not a member. The text is cut to 768 characters, then sent as
		/// "_lang=&lt;language&gt;_" plus the URL-encoded text, which the receive handlers strip.
		/// The user-directed types need m_receiver set. Any other type returns false and sends
		/// nothing.
		/// </summary>
		public bool send(LGChatMessage message)
		{
			if (!isOpen()) return false;
			if (!isEnter()) return false;

			message.m_sender = user(SELSALIO.Models.VELDETOUser.lgMe().m_id);
			if (message.m_sender == null) return false;

			if (message.m_text != null && message.m_text.Length > 768)
			{
				message.m_text = message.m_text.Substring(0, 768);
			}

			SELSALIO.Common.LGData data = SELSALIO.Common.LGData.lgData("data");
			if (message.m_type == LGChatMessage.typeRoomGift)
			{
				data.nodeAdd("message");
				data.attrAddStr("message.room_id", m_name);
				data.attrAddInt("message.user_from_id", message.m_sender.m_id);
				data.attrAddInt("message.personal", 0);
				data.attrAddInt("message.gift_id", message.m_gift);
				data.attrAddStr("message.text", "_lang=" + SELSALIO.Common.LGLocalizator.language() + "_" + SELSALIO.Common.LGCommon.urlEncode(message.m_text));

				logMsg("send gift to room '" + m_name + "'");
				SELSALIO.Common.LGApplication.app().session().sendServer("/chat/room_gift", data, this, onSend);
			}
			else if (message.m_type == LGChatMessage.typeRoomMessage)
			{
				data.nodeAdd("message");
				data.attrAddStr("message.room_id", m_name);
				data.attrAddInt("message.user_from_id", message.m_sender.m_id);
				data.attrAddInt("message.personal", 0);
				data.attrAddStr("message.text", "_lang=" + SELSALIO.Common.LGLocalizator.language() + "_" + SELSALIO.Common.LGCommon.urlEncode(message.m_text));

				logMsg("send to room '" + m_name + "'");
				SELSALIO.Common.LGApplication.app().session().sendServer("/chat/room_message", data, this, onSend);
			}
			else if (message.m_type == LGChatMessage.typeUserGift)
			{
				data.nodeAdd("message");
				data.attrAddStr("message.room_id", m_name);
				data.attrAddInt("message.user_from_id", message.m_sender.m_id);
				data.attrAddInt("message.user_to_id", message.m_receiver.m_id);
				data.attrAddInt("message.personal", 0);
				data.attrAddInt("message.gift_id", message.m_gift);
				data.attrAddStr("message.text", "_lang=" + SELSALIO.Common.LGLocalizator.language() + "_" + SELSALIO.Common.LGCommon.urlEncode(message.m_text));

				logMsg("send to room '" + m_name + "'");
				SELSALIO.Common.LGApplication.app().session().sendServer("/chat/user_gift", data, this, onSend);
			}
			else if (message.m_type == LGChatMessage.typeUserMessage)
			{
				data.nodeAdd("message");
				data.attrAddStr("message.room_id", m_name);
				data.attrAddInt("message.user_from_id", message.m_sender.m_id);
				data.attrAddInt("message.user_to_id", message.m_receiver.m_id);
				data.attrAddInt("message.personal", 0);
				data.attrAddStr("message.text", "_lang=" + SELSALIO.Common.LGLocalizator.language() + "_" + SELSALIO.Common.LGCommon.urlEncode(message.m_text));

				logMsg("send to room '" + m_name + "'");
				SELSALIO.Common.LGApplication.app().session().sendServer("/chat/user_message", data, this, onSend);
			}
			else return false;

			return true;
		}

		/// <summary>
		/// Rebuilds the message from the command the server echoes back. Both the sender and the
		/// receiver must be current members, or nothing is recorded. The result is stored as
		/// typeSend.
		/// </summary>
		protected void onSend(SELSALIO.Common.Events.LGEvent e)
		{
			if (!isOpen()) return;
			if (!isEnter()) return;

			SELSALIO.Modules.Session.LGSessionRequest request = (SELSALIO.Modules.Session.LGSessionRequest)e.m_data;
			SELSALIO.Common.LGData data = request.cmd();

			string name = data.attrStr("message.room_id");
			if (m_name != name) return;

			int userFromId = data.attrInt("message.user_from_id");
			int userToId = data.attrInt("message.user_to_id");
			string text = SELSALIO.Common.LGCommon.urlDecode(data.attrStr("message.text"));

			SELSALIO.Models.VELDETOUser userFrom = user(userFromId);
			if (userFrom == null) return;
			SELSALIO.Models.VELDETOUser userTo = user(userToId);
			if (userTo == null) return;

			// For example, "_lang=en_hello" becomes "en_hello" after the 6-character prefix, and
			// then "hello" after the first underscore. With no underscore the remainder is kept
			// whole.
			if (text.Length > 6 && text.IndexOf("_lang=", 0) == 0) // Lang
			{
				text = text.Substring(6);
				int pos = text.IndexOf("_", 0);
				text = pos >= 0 ? text.Substring(pos+1) : text;
			}

			LGChatMessage msg = LGChatMessage.lgMessage(m_name, LGChatMessage.typeSend, "", userFrom, userTo, text, 0);

			if (request.isOk())
			{
				messageToHistory(msg);
			}

			eventSend(eventName(), msg, request.error());
		}

		/// <summary>
		/// Removes and returns the oldest queued message, or null when closed, not entered or
		/// empty.
		/// </summary>
		public LGChatMessage receive()
		{
			if (!isOpen()) return null;
			if (!isEnter()) return null;

			if (m_receive.Count < 1) return null;

			LGChatMessage message = m_receive[0];
			m_receive.RemoveAt(0);

			return message;
		}

		/// <summary>
		/// A known id returns early, so duplicate pushes create no second entry. A new member is
		/// added even when the request is not ok; only the history entry depends on isOk().
		/// </summary>
		protected void onUserAdd(SELSALIO.Common.Events.LGEvent e)
		{
			if (!isOpen()) return;
			if (!isEnter()) return;

			SELSALIO.Modules.Session.LGSessionRequest request = (SELSALIO.Modules.Session.LGSessionRequest)e.m_data;
			if (request.isMsg()) return;

			SELSALIO.Common.LGData data = request.cmd();

			string name = data.attrStr("user.room_id");
			int userId = data.attrInt("user.id");
			if (m_name != name) return;

			SELSALIO.Models.VELDETOUser roomUser = user(userId);
			if (roomUser != null) return;

			roomUser = SELSALIO.Models.VELDETOUser.lgUser(userId);
			m_users.Add(roomUser.m_id, roomUser);

			LGChatMessage msg = LGChatMessage.lgMessage(m_name, LGChatMessage.typeUserAdd, "", roomUser, null, "", 0);
			if (request.isOk())
			{
				messageToHistory(msg);
			}

			eventSend(eventName(), msg, request.error());
		}

		/// <summary>
		/// The member is removed whether or not the request is ok; unknown ids are ignored.
		/// </summary>
		protected void onUserDel(SELSALIO.Common.Events.LGEvent e)
		{
			if (!isOpen()) return;
			if (!isEnter()) return;

			SELSALIO.Modules.Session.LGSessionRequest request = (SELSALIO.Modules.Session.LGSessionRequest)e.m_data;
			if (request.isMsg()) return;

			SELSALIO.Common.LGData data = request.cmd();

			string name = data.attrStr("user.room_id");
			int userId = data.attrInt("user.id");
			if (m_name != name) return;

			SELSALIO.Models.VELDETOUser roomUser = user(userId);
			if (roomUser == null) return;

			m_users.Remove(roomUser.m_id);

			LGChatMessage msg = LGChatMessage.lgMessage(m_name, LGChatMessage.typeUserDel, "", roomUser, null, "", 0);
			if (request.isOk())
			{
				messageToHistory(msg);
			}

			eventSend(eventName(), msg, request.error());
		}

		protected void onRoomMessage(SELSALIO.Common.Events.LGEvent e)
		{
			if (!isOpen()) return;
			if (!isEnter()) return;

			SELSALIO.Modules.Session.LGSessionRequest request = (SELSALIO.Modules.Session.LGSessionRequest)e.m_data;
			if (request.isMsg()) return;

			SELSALIO.Common.LGData data = request.cmd();

			string name = data.attrStr("message.room_id");
			int userId = data.attrInt("message.user_from_id");
			if (m_name != name) return;

			SELSALIO.Models.VELDETOUser roomUser = user(userId);
			if (roomUser == null) return;

			string text = SELSALIO.Common.LGCommon.urlDecode(data.attrStr("message.text"));
			string path = null;

			// Texts of 6 characters or fewer are used as they are. Longer ones are either
			// language-prefixed plain text or an invite whose XML starts with "<data>".
			if (text.Length > 6)
			{
				if (text.IndexOf("_lang=", 0) == 0) // Lang
				{
					text = text.Substring(6);
					int pos = text.IndexOf("_", 0);
					text = pos >= 0 ? text.Substring(pos+1) : text;
				}
				else if (text.IndexOf("<data>", 0) == 0) // Invite
				{
					// On a successful parse the text becomes the localized "chat.invite" template,
					// filled with the room name, the count and bet divided by 100 (250 gives 2.5).
					// Literal "\n" sequences become line breaks, and the message carries the
					// handle/room/id path. On a parse failure the raw text is kept.
					SELSALIO.Common.LGData invData = SELSALIO.Common.LGData.lgData();
					bool res = invData.fromString(text);
					if (res)
					{
						SELSALIO.Models.VELDETORoom invRoom = SELSALIO.Models.VELDETORoom.lgRoom();
						invRoom.setPath("/" + invData.attrStr("invite.handle") + "/" + invData.attrStr("invite.room"));
						text = localizable("chat.invite");
						text = string.Format(text, 
							invRoom.m_name, 
							invData.attrStr("invite.count"),
							invData.attrDouble("invite.bet")/100);
						text = text.Replace("\\n", "\n");
						path = "/" + invData.attrStr("invite.handle") + "/" + invData.attrStr("invite.room") + "/" + invData.attrStr("invite.id");
					}
				}
			}

			// Nothing is stored or raised for a sender marked ignored, though the text has already
			// been decoded.
			if (!roomUser.m_ignore)
			{
				LGChatMessage msg = (path != null) ? 
						LGChatMessage.lgMessage(m_name, LGChatMessage.typeRoomMessage, "", roomUser, null, text, 0, path) :
						LGChatMessage.lgMessage(m_name, LGChatMessage.typeRoomMessage, "", roomUser, null, text);

				if (request.isOk())
				{
					messageToHistory(msg);
				}

				eventSend(eventName(), msg, request.error());
			}
		}

		protected void onRoomGift(SELSALIO.Common.Events.LGEvent e)
		{
			if (!isOpen()) return;
			if (!isEnter()) return;

			SELSALIO.Modules.Session.LGSessionRequest request = (SELSALIO.Modules.Session.LGSessionRequest)e.m_data;
			if (request.isMsg()) return;

			SELSALIO.Common.LGData data = request.cmd();

			string name = data.attrStr("message.room_id");
			int userId = data.attrInt("message.user_from_id");
			if (m_name != name) return;

			SELSALIO.Models.VELDETOUser roomUser = user(userId);
			if (roomUser == null) return;

			string text = SELSALIO.Common.LGCommon.urlDecode(data.attrStr("message.text"));
			// The gift id is read from the "message.gift" attribute of the echoed command.
			int gift = data.attrInt("message.gift");

			if (text.Length > 6 && text.IndexOf("_lang=", 0) == 0) // Lang
			{
				text = text.Substring(6);
				int pos = text.IndexOf("_", 0);
				text = pos >= 0 ? text.Substring(pos+1) : text;
			}

			if (!roomUser.m_ignore)
			{
				LGChatMessage msg = LGChatMessage.lgMessage(m_name, LGChatMessage.typeRoomGift, "", roomUser, null, text, gift);
				if (request.isOk())
				{
					messageToHistory(msg);
				}

				eventSend(eventName(), msg, request.error());
			}
		}

		protected void onUserMessage(SELSALIO.Common.Events.LGEvent e)
		{
			if (!isOpen()) return;
			if (!isEnter()) return;

			SELSALIO.Modules.Session.LGSessionRequest request = (SELSALIO.Modules.Session.LGSessionRequest)e.m_data;
			SELSALIO.Common.LGData data = request.cmd();
			if (request.isMsg()) return;

			string name = data.attrStr("message.room_id");
			int userFromId = data.attrInt("message.user_from_id");
			int userToId = data.attrInt("message.user_to_id");
			if (m_name != name) return;

			SELSALIO.Models.VELDETOUser userFrom = user(userFromId);
			if (userFrom == null) return;
			SELSALIO.Models.VELDETOUser userTo = user(userToId);
			if (userTo == null) return;

			string text = SELSALIO.Common.LGCommon.urlDecode(data.attrStr("message.text"));
			if (text.Length > 6 && text.IndexOf("_lang=", 0) == 0) // Lang
			{
				text = text.Substring(6);
				int pos = text.IndexOf("_", 0);
				text = pos >= 0 ? text.Substring(pos+1) : text;
			}

			if (!userFrom.m_ignore)
			{
				LGChatMessage msg = LGChatMessage.lgMessage(m_name, LGChatMessage.typeUserMessage, "", userFrom, userTo, text, 0);
				if (request.isOk())
				{
					messageToHistory(msg);
				}

				eventSend(eventName(), msg, request.error());
			}
		}

		protected void onUserGift(SELSALIO.Common.Events.LGEvent e)
		{
			if (!isOpen()) return;
			if (!isEnter()) return;

			SELSALIO.Modules.Session.LGSessionRequest request = (SELSALIO.Modules.Session.LGSessionRequest)e.m_data;
			SELSALIO.Common.LGData data = request.cmd();
			if (request.isMsg()) return;

			string name = data.attrStr("message.room_id");
			int userFromId = data.attrInt("message.user_from_id");
			int userToId = data.attrInt("message.user_to_id");
			if (m_name != name) return;

			SELSALIO.Models.VELDETOUser userFrom = user(userFromId);
			if (userFrom == null) return;
			SELSALIO.Models.VELDETOUser userTo = user(userToId);
			if (userTo == null) return;

			string text = SELSALIO.Common.LGCommon.urlDecode(data.attrStr("message.text"));
			int gift;
			if (text.Length > 6 && text.IndexOf("_lang=", 0) == 0) // Lang
			{
				text = text.Substring(6);
				int pos = text.IndexOf("_", 0);
				text = pos >= 0 ? text.Substring(pos+1) : text;
			}
			gift = data.attrInt("message.gift");

			if (!userFrom.m_ignore)
			{
				LGChatMessage msg = LGChatMessage.lgMessage(m_name, LGChatMessage.typeUserGift, "", userFrom, userTo, text, gift);
				if (request.isOk())
				{
					messageToHistory(msg);
				}

				eventSend(eventName(), msg, request.error());
			}
		}

		/// <summary>
		/// Applies the same teardown as a successful leave, but needs no member lookup.
		/// </summary>
		protected void onRoomDel(SELSALIO.Common.Events.LGEvent e)
		{
			if (!isOpen()) return;
			if (!isEnter()) return;

			SELSALIO.Modules.Session.LGSessionRequest request = (SELSALIO.Modules.Session.LGSessionRequest)e.m_data;
			SELSALIO.Common.LGData data = request.cmd();
			if (request.isMsg()) return;

			string name = data.attrStr("room.id");
			if (m_name != name) return;

			LGChatMessage msg = LGChatMessage.lgMessage(m_name, LGChatMessage.typeRoomDel, "");
			if (request.isOk())
			{
				messageToHistory(msg);

				eventUnsign("/chat/user_add", onUserAdd);
				eventUnsign("/chat/user_del", onUserDel);
				eventUnsign("/chat/room_message", onRoomMessage);
				eventUnsign("/chat/user_message", onUserMessage);
				eventUnsign("/chat/room_gift", onRoomGift);
				eventUnsign("/chat/user_gift", onUserGift);
				eventUnsign("/chat/room_del", onRoomDel);

				m_enter = false;
				m_info = false;
			}

			eventSend(eventName(), msg, request.error());
		}
	}
}
