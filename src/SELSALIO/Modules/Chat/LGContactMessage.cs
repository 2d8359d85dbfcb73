/*
 * Builds contact message records and writes them out as XML history elements. The factory
 * overloads chain inward: the shorter ones fill in defaults and call the seven-argument message,
 * which starts from the parameterless defaults, copies the routing fields and stamps the current
 * UTC tick and time. The gift and award variants then attach an item built for the receiver, plus
 * a period. toXmlHistory turns the numeric type and relation into string codes through typeToCode
 * and relationToCode.
 */
using UnityEngine;
using SELSALIO.Common;
using SELSALIO.Models;

namespace SELSALIO.Modules.Chat
{
	public class LGContactMessage :
		SELSALIO.Common.VELDETOObject
	{
		/// <summary>
		/// Any type without a case, including 0 from the parameterless factory, stays
		/// "contact.unknown". typeOnline and typeUserOnline both give "contact.online", and the two
		/// offline types both give "contact.offline", so the code alone cannot tell which constant
		/// was used.
		/// </summary>
		public static string typeToCode(int type)
		{
			string c= "contact.unknown";

			switch(type)
			{
				case typeOnline: c= "contact.online"; break;
				case typeOffline: c= "contact.offline"; break;
				case typeInfo: c= "contact.info"; break;
				case typeSend: c= "contact.send"; break;
				case typeUserContactAdd: c= "contact.add"; break;
				case typeUserContactChange: c= "contact.change"; break;
				case typeUserContactDel: c= "contact.del"; break;
				case typeUserIgnoreAdd: c= "contact.ignore"; break;
				case typeUserIgnoreDel: c= "contact.unignore"; break;
				case typeUserOnline: c= "contact.online"; break;
				case typeUserOffline: c= "contact.offline"; break;
				case typeUserMessage: c= "contact.message"; break;
				case typeUserAward: c= "contact.award"; break;
				case typeUserGift: c= "contact.gift"; break;
				case typeUserCompetition: c= "contact.competition"; break;
			}

			return c;
		}
		/// <summary>
		/// Numeric literals stand for relations here, with no named constants. For example, 3 gives
		/// "relation.friend", and any value outside 0 to 5 gives "relation.unknown".
		/// </summary>
		public static string relationToCode(int relation)
		{
			string l= "relation.unknown";

			switch(relation)
			{
				case 1: l= "relation.self"; break;
				case 0: l= "relation.nobody"; break;
				case 2: l= "relation.neutral"; break;
				case 3: l= "relation.friend"; break;
				case 4: l= "relation.enemy"; break;
				case 5: l= "relation.ignore"; break;
			}

			return l;
		}

		/// <summary>
		/// These context values are passed through unchanged in m_context; nothing in this class
		/// branches on them.
		/// </summary>
		public const string contextNone= "";
		public const string contextBank= "bank";
		public const string contextTop= "top";
		public const int typeOnline= 1;
		public const int typeOffline= 2;
		public const int typeInfo= 3;
		public const int typeSend= 4;
		public const int typeUserContactAdd= 5;
		public const int typeUserContactChange= 6;
		public const int typeUserContactDel= 7;
		public const int typeUserIgnoreAdd= 8;
		public const int typeUserIgnoreDel= 9;
		public const int typeUserOnline= 10;
		public const int typeUserOffline= 11;
		public const int typeUserMessage= 12;
		public const int typeUserAward= 13;
		public const int typeUserGift= 14;
		public const int typeUserCompetition= 15;

		public string m_room;
		public int m_type;
		public VELDETOUser m_sender;
		public VELDETOUser m_receiver;
		public int m_relation;
		public bool m_ignore;
		public int m_new;
		public string m_guid;
		public string m_text;
		public string m_context;
		public VELDETOUserGift m_gift;
		public VELDETOUserAward m_award;
		public int m_period;
		public string m_date;
		public long m_tick;
		public string m_time;

		/// <summary>
		/// Sets the baseline field values used by every other factory. m_guid is not set here, so
		/// it stays null until an overload assigns it.
		/// </summary>
		public static LGContactMessage message()
		{
			return new LGContactMessage
			{
				m_room= ""
				, m_type= 0
				, m_sender= null
				, m_receiver= null
				, m_relation= 0
				, m_ignore= false
				, m_new= -1
				, m_text= ""
				, m_context= ""
				, m_date= ""
				, m_tick= 0
				, m_time= ""
				, m_award= null
				, m_gift= null
				, m_period = 0
			};
		}
		/// <summary>
		/// Uses the local user as sender, with no receiver, null text and an empty context.
		/// </summary>
		public static LGContactMessage message(string room, int type, string guid)
		{
			return message(room, type, guid, null, null, "", "");
		}
		public static LGContactMessage message(string room, int type, string guid, VELDETOUser receiver, string text, string context)
		{
			return message(room, type, guid, VELDETOUser.lgMe(), receiver, text, context);
		}
		/// <summary>
		/// Resets m_relation and m_ignore to their defaults, so a caller that needs a relation must
		/// set it after construction.
		/// </summary>
		public static LGContactMessage message(string room, int type, string guid, VELDETOUser sender, VELDETOUser receiver, string text, string context)
		{
			LGContactMessage msg= LGContactMessage.message();

			msg.m_room= room;
			msg.m_type= type;
			msg.m_guid= guid;
			msg.m_sender= sender;
			msg.m_receiver= receiver;
			msg.m_relation= 0;
			msg.m_ignore= false;
			msg.m_text= text;
			msg.m_context= context;

			// The tick and the formatted time are read in two separate calls, each from the
			// current UTC clock.
			msg.m_tick= LGCommon.nowUtc();
			msg.m_time= LGCommon.nowUtcDateTime();

			return msg;
		}
		/// <summary>
		/// The sender stored is always the local user from VELDETOUser.lgMe(). The gift is built
		/// from the numeric gift id together with the receiver.
		/// </summary>
		public static LGContactMessage messageGift(string room, int type, string guid, VELDETOUser sender, VELDETOUser receiver, string text, string context, int gift, int period)
		{
			LGContactMessage msg= LGContactMessage.message(room, type, guid, VELDETOUser.lgMe(), receiver, text, context);

			msg.m_gift= VELDETOUserGift.lgGift(gift, receiver);
			msg.m_period= period;
			
			return msg;
		}
		/// <summary>
		/// Follows the same pattern as messageGift, with the sender taken from VELDETOUser.lgMe().
		/// The award is built from the award id together with the receiver.
		/// </summary>
		public static LGContactMessage messageAward(string room, int type, string guid, VELDETOUser sender, VELDETOUser receiver, string text, string context, int award, int period)
		{
			LGContactMessage msg = LGContactMessage.message(room, type, guid, VELDETOUser.lgMe(), receiver, text, context);

			msg.m_award = VELDETOUserAward.lgAward(award, receiver);
			msg.m_period = period;

			return msg;
		}
		/// <summary>
		/// The local user becomes the receiver, and the given sender is kept as the sender.
		/// </summary>
		public static LGContactMessage messageCompetition(string room, int type, string guid, VELDETOUser sender, VELDETOUser receiver, string text, string context)
		{
			return LGContactMessage.message(room, type, guid, sender, VELDETOUser.lgMe(), text, context);
		}

		/// <summary>
		/// A missing sender or receiver is written as 0, and only the text is URL-encoded. The
		/// award and gift attributes appear only when present, in the form "kindId.itemId". For
		/// example, inner id 7 and item id 42 give award="7.42". Each optional attribute ends with
		/// a space, so the element still closes correctly with "/&gt;". A present award or gift
		/// must have its inner m_award or m_gift set, because its id is read directly.
		/// </summary>
		public string toXmlHistory()
		{
			return
				"<contact_history_message"
				+ " room=\""+ this.m_room +"\""
				+ " code=\"" + LGContactMessage.typeToCode(this.m_type) + "\""
				+ " guid=\"" + this.m_guid + "\""
				+ " tick=\"" + this.m_tick.ToString() + "\""
				+ " time=\"" + this.m_time + "\""
				+ " relation=\"" + LGContactMessage.relationToCode(this.m_relation) + "\""
				+ " sender=\"" + (this.m_sender != null ? this.m_sender.m_id : 0).ToString() + "\""
				+ " receiver=\"" + (this.m_receiver != null ? this.m_receiver.m_id : 0).ToString() + "\""
				+ " text=\"" + LGCommon.urlEncode(this.m_text) + "\""
				+ " "
				+ (this.m_award != null
					? "award=\""+ this.m_award.m_award.m_id.ToString() +"."+ this.m_award.m_id.ToString() + "\" "
					: ""
				)
				+ (this.m_gift != null
					? "gift=\""+ this.m_gift.m_gift.m_id.ToString() +"."+ this.m_gift.m_id.ToString() + "\" "
					: ""
				)
				+ "/>"
			;
		}
	}
}
