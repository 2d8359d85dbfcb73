/*
 * Holds one chat event: its type, room, sender, receiver, text, gift id and optional path, stamped
 * with UTC tick and time values when built. The lgMessage overloads fill every field, and the
 * shorter ones delegate to the seven-argument form. toXmlHistory turns a message into one XML
 * element for the chat log, mapping the numeric type to a string code through typeToCode.
 */
namespace SELSALIO.Modules.Chat
{
	public class LGChatMessage : SELSALIO.Common.VELDETOObject
	{
		/// <summary>
		/// These values go into m_type. typeToCode maps each of them except typeNone to its own
		/// code.
		/// </summary>
		public const int typeNone = 0;
		public const int typeEnter = 1;
		public const int typeLeave = 2;
		public const int typeInfo = 3;
		public const int typeSend = 4;
		public const int typeRoomDel = 5;
		public const int typeUserAdd = 6;
		public const int typeUserDel = 7;
		public const int typeRoomMessage = 8;
		public const int typeRoomInvite = 9;
		public const int typeUserMessage = 10;
		public const int typeRoomGift = 11;
		public const int typeUserGift = 12;

		public string m_room;
		public int m_type;
		public string m_guid;
		public SELSALIO.Models.VELDETOUser m_sender;
		public SELSALIO.Models.VELDETOUser m_receiver;
		public string m_text;
		public int m_gift;
		public string m_path;
		public long m_tick;
		public string m_time;

		/// <summary>
		/// Values with no case, including typeNone, map to "chat.unknown". For example,
		/// typeRoomMessage (8) maps to "chat.user.room.message".
		/// </summary>
		public static string typeToCode(int type)
		{
			string code = "chat.unknown";
			switch (type)
			{
				case typeEnter: code = "chat.enter"; break;
				case typeLeave: code = "chat.leave"; break;
				case typeInfo: code = "chat.info"; break;
				case typeSend: code = "chat.send"; break;
				case typeRoomDel: code = "chat.room.del"; break;
				case typeUserAdd: code = "chat.user.add"; break;
				case typeUserDel: code = "chat.user.del"; break;
				case typeRoomMessage: code = "chat.user.room.message"; break;
				case typeRoomInvite: code = "chat.user.room.invite"; break;
				case typeUserMessage: code = "chat.user.personal.message"; break;
				case typeRoomGift: code = "chat.user.room.gift"; break;
				case typeUserGift: code = "chat.user.personal.gift"; break;
			}

			return code;
		}

		public static LGChatMessage lgMessage()
		{
			return new LGChatMessage();
		}

		public static LGChatMessage lgMessage(string room, int type, string guid)
		{
			return lgMessage(room, type, guid, null, null, "", 0);
		}

		/// <summary>
		/// The local user becomes the sender.
		/// </summary>
		public static LGChatMessage lgMessage(string room, int type, string guid, string text)
		{
			return lgMessage(room, type, guid, SELSALIO.Models.VELDETOUser.lgMe(), null, text, 0);
		}

		public static LGChatMessage lgMessage(string room, int type, string guid, SELSALIO.Models.VELDETOUser sender, SELSALIO.Models.VELDETOUser receiver, string text)
		{
			return lgMessage(room, type, guid, sender, receiver, text, 0);
		}

		public static LGChatMessage lgMessage(string room, int type, string guid, SELSALIO.Models.VELDETOUser sender, SELSALIO.Models.VELDETOUser receiver, string text, int gift)
		{
			LGChatMessage message = lgMessage();
			message.m_room = room;
			message.m_type = type;
			message.m_guid = guid;
			message.m_sender = sender;
			message.m_receiver = receiver;
			message.m_text = text;
			message.m_gift = gift;
			message.m_path = null;
			message.m_tick = SELSALIO.Common.LGCommon.nowUtc();
			message.m_time = SELSALIO.Common.LGCommon.nowUtcDateTime();

			return message;
		}

		/// <summary>
		/// Sets m_path and always leaves m_gift at 0, whatever gift is passed. LGChat uses it for
		/// room invites.
		/// </summary>
		public static LGChatMessage lgMessage(string room, int type, string guid, SELSALIO.Models.VELDETOUser sender, SELSALIO.Models.VELDETOUser receiver, string text, int gift, string path)
		{
			LGChatMessage message = lgMessage();
			message.m_room = room;
			message.m_type = type;
			message.m_guid = guid;
			message.m_sender = sender;
			message.m_receiver = receiver;
			message.m_text = text;
			message.m_gift = 0;
			message.m_path = path;
			message.m_tick = SELSALIO.Common.LGCommon.nowUtc();
			message.m_time = SELSALIO.Common.LGCommon.nowUtcDateTime();

			return message;
		}

		public LGChatMessage()
		{
		}

		/// <summary>
		/// Drops any event subscriptions the base setup left, so a message object listens to
		/// nothing.
		/// </summary>
		protected override bool onCreate()
		{
			if (!base.onCreate()) return false;

			eventUnsignAll();
			return true;
		}

		protected override void onDestroy()
		{
			base.onDestroy();
		}

		/// <summary>
		/// The text is URL-encoded, and a missing sender or receiver is written as 0. The gift
		/// attribute appears only when the gift is above 0. The path attribute appears whenever
		/// m_path is non-null, so an empty path gives path="".
		/// </summary>
		public string toXmlHistory()
		{
			return
				"<chat_history_message" +
				" room=\"" + m_room + "\"" +
				" code=\"" + typeToCode(m_type) + "\"" +
				" guid=\"" + m_guid + "\"" +
				" tick=\"" + m_tick.ToString() + "\"" +
				" time=\"" + m_time + "\"" +
				" sender=\"" + (m_sender != null ? m_sender.m_id : 0).ToString() + "\"" +
				" receiver=\"" + (m_receiver != null ? m_receiver.m_id : 0).ToString() + "\"" +
				" text=\"" + SELSALIO.Common.LGCommon.urlEncode(m_text) + "\"" +
				" " + (m_gift > 0 ? "gift=\"" + m_gift.ToString() + "\" " : "") +
				(m_path != null ? "path=\"" + (m_path.Length > 0 ? m_path : "") + "\" ": "") +
				"/>";
		}
	}
}
