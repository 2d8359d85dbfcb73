/*
 * Keeps one user's contact list and chat state in step with a server over the application session.
 * open(uid) allocates the per-user maps and subscribes to session lifecycle events. online()
 * subscribes to contact push events and asks the server to mark the user online, and that reply
 * triggers info(), which fetches friends, neutrals and enemies. Incoming pushes for presence,
 * contact changes, messages, awards and gifts are checked against known users, wrapped in
 * LGContactMessage objects, filed by messageToHistory into per-counterpart history and unread
 * maps, and re-sent on eventName(). Outgoing actions go through send(). Separate HTTPS calls to a
 * promotion endpoint list, add and approve awards and gifts.
 */
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Common.Http;
using SELSALIO.Models;
using SELSALIO.Modules.Session;
using System.Collections.Generic;
using System;

namespace SELSALIO.Modules.Chat
{
    /// <summary>
    /// The eventSign, eventUnsign, eventSend, eventUnsignAll and logMsg calls used throughout come
    /// from the LGObjectUpdate base. The expected call order is open, then online, then the other
    /// public methods; close() undoes everything.
    /// </summary>
    public class LGContact : LGObjectUpdate
    {
        /// <summary>
        /// Relation codes stored in VELDETOUser.m_relation and LGContactMessage.m_relation. Only
        /// friend, enemy, neutral and ignore have wire names in relationInt and relationStr.
        /// </summary>
        public const int relationNobody = 0;
        public const int relationSelf = 1;
        public const int relationNeutral = 2;
        public const int relationFriend = 3;
        public const int relationEnemy = 4;
        public const int relationIgnore = 5;

        /// <summary>
        /// Maps a server "contact.type" string to a relation code with an exact, case-sensitive
        /// match. Any other value, including null, "self" or "Friend", yields relationNobody (0).
        /// </summary>
        public static int relationInt(string r)
        {
            if (r == "friend")
            {
                return LGContact.relationFriend;
            }
            else if (r == "enemy")
            {
                return LGContact.relationEnemy;
            }
            else if (r == "neutral")
            {
                return LGContact.relationNeutral;
            }
            else if (r == "ignore")
            {
                return LGContact.relationIgnore;
            }
            return LGContact.relationNobody;
        }

        /// <summary>
        /// Inverse of relationInt, used when building outgoing contact commands. relationSelf and
        /// any unknown code give "nobody", so relationInt(relationStr(relationSelf)) returns 0, not
        /// 1.
        /// </summary>
        public static string relationStr(int r)
        {
            if (r == LGContact.relationFriend)
            {
                return "friend";
            }
            else if (r == LGContact.relationEnemy)
            {
                return "enemy";
            }
            else if (r == LGContact.relationNeutral)
            {
                return "neutral";
            }
            else if (r == LGContact.relationIgnore)
            {
                return "ignore";
            }
            return "nobody";
        }

        /// <summary>
        /// Shared instance handed out by contact(), created on first request.
        /// </summary>
        static LGContact s_contact = null;

        /// <summary>
        /// Time of the last sleep or disconnect, taken from LGCommon.now(). It is static, so every
        /// instance shares it.
        /// </summary>
        static long s_sleep = 0;

        /// <summary>
        /// Creates the shared instance on the first call and returns that same object on every
        /// later call.
        /// </summary>
        public static LGContact contact()
        {
            if (s_contact == null)
            {
                s_contact = new LGContact();
            }
            return s_contact;
        }

        /// <summary>
        /// Set to true only by a successful onOnline or onInfo reply. Set to false by onOffline and
        /// close().
        /// </summary>
        public bool           m_online         = false;

        /// <summary>
        /// Latest incoming user message per sender id. A newer message from the same sender
        /// replaces the older one. receive() and hasMessages() read this map.
        /// </summary>
        public Dictionary<int, LGContactMessage> m_receiveUser       = null;
        /// <summary>
        /// Incoming award messages keyed by award id. The map is emptied when an approve-awards
        /// reply arrives.
        /// </summary>
        public Dictionary<int, LGContactMessage> m_receiveAward      = null;
        /// <summary>
        /// Incoming gift messages keyed by gift id. The map is emptied when an approve-gifts reply
        /// arrives.
        /// </summary>
        public Dictionary<int, LGContactMessage> m_receiveGift       = null;

        /// <summary>
        /// Message history keyed by the id of the other party. For outgoing messages that is the
        /// receiver, and for incoming ones it is the sender.
        /// </summary>
        public Dictionary<int, List<LGContactMessage>> m_historyUser = null;
        /// <summary>
        /// Maximum entries kept per history list. A negative value turns off trimming in
        /// messageToHistory.
        /// </summary>
        public int                                     m_historyLength = 50;

        /// <summary>
        /// Users shown as contacts, keyed by id. The map is rebuilt from the obtain reply and
        /// extended by add pushes and by local ignore additions.
        /// </summary>
        public Dictionary<int, VELDETOUser> m_usersContact        = null;
        /// <summary>
        /// Ignored users keyed by id. The map is loaded from local storage by ignoreLoad and
        /// written back by ignoreSave.
        /// </summary>
        public Dictionary<int, VELDETOUser> m_usersIgnore         = null;
        public bool                     m_gameMessages        = false;

        /// <summary>
        /// The user this object is opened for. A non-null value with a non-zero id is what isOpen()
        /// tests.
        /// </summary>
        protected VELDETOUser               m_user                = null;

        /// <summary>
        /// Counterpart currently selected. After info() it is the first online friend, or else the
        /// first online neutral. It is also set to the first sender or first added contact whenever
        /// it is still null.
        /// </summary>
        public VELDETOUser                  m_userCurrent         = null;

        /// <summary>
        /// Sender of the most recent successfully received message, award or gift.
        /// </summary>
        public VELDETOUser                  m_lastMessageFrom     = null;

        /// <summary>
        /// Reset to null on open and close.
        /// </summary>
        public VELDETOUser                  m_userComplaint       = null;

        /// <summary>
        /// True once an obtain reply has succeeded. While it is set, info() sends nothing.
        /// </summary>
        protected bool                  m_info                = false;
        /// <summary>
        /// True while an obtain request is pending, so repeated info() calls do not send
        /// duplicates.
        /// </summary>
        protected bool                  m_infoRun             = false;
        /// <summary>
        /// Set of award ids stored with the id as both key and value. It holds ids known to be
        /// granted, and notifyAddAwards skips them.
        /// </summary>
        protected Dictionary<string, string> m_awards = null;
        /// <summary>
        /// Set of gift ids already handled by userGift, stored with the id as both key and value.
        /// </summary>
        protected Dictionary<string, string> m_gifts = null;

        /// <summary>
        /// Leaves every collection null. They exist only after open(), so any method that touches
        /// them requires the object to be open first.
        /// </summary>
        public LGContact()
        {
            m_user            = null;
            m_userCurrent     = null;
            m_userComplaint   = null;
            m_online          = false;
            m_info            = false;
            m_infoRun         = false;
            m_usersContact    = null;
            m_usersIgnore     = null;
            m_historyUser     = null;
            m_receiveUser     = null;
            m_receiveAward    = null;
            m_receiveGift     = null;
            m_awards          = null;
            m_gifts           = null;
            m_gameMessages    = false;
            m_historyLength   = 50;
        }

        protected override bool onCreate()
        {
            logMsg("create...");
            if (!base.onCreate())
            {
                logMsg("create failed");
                return false;
            }
            logMsg("create ok");
            return true;
        }

        /// <summary>
        /// close() runs before base.onDestroy so the offline notice can still be sent while m_user
        /// and the subscriptions are in place.
        /// </summary>
        protected override void onDestroy()
        {
            logMsg("destroy...");
            close();
            base.onDestroy();
            logMsg("destroy ok");
        }

        protected override bool onStart()
        {
            logMsg("start...");
            if (!base.onStart())
            {
                logMsg("start failed");
                return false;
            }
            logMsg("start ok");
            return true;
        }

        protected override void onStop()
        {
            logMsg("stop...");
            base.onStop();
            logMsg("stop ok");
        }

        /// <summary>
        /// Name on which every notification from this object is sent. For example, user id 7 gives
        /// "/e/contact/7". It dereferences m_user, so it is valid only while the object is open.
        /// </summary>
        public string eventName()
        {
            return "/e/contact/" + m_user.m_id.ToString();
        }

        /// <summary>
        /// Records when the session went to sleep. onDisconnect also lands here.
        /// </summary>
        protected void onSleep(LGEvent e)
        {
            s_sleep = LGCommon.now();
        }

        /// <summary>
        /// Clears both info flags so the next info() call re-fetches the contact list and is not
        /// held back by a request flagged before the sleep.
        /// </summary>
        protected void onWake(LGEvent e)
        {
            double delta = LGCommon.now() - s_sleep;
            m_info    = false;
            m_infoRun = false;
        }

        /// <summary>
        /// A disconnect is handled exactly like a sleep.
        /// </summary>
        protected void onDisconnect(LGEvent e)
        {
            onSleep(e);
        }

        /// <summary>
        /// A reconnect is handled exactly like a wake.
        /// </summary>
        protected void onReconnect(LGEvent e)
        {
            onWake(e);
        }

        /// <summary>
        /// Session open only asks for info(). That call does nothing until onOnline has set
        /// m_online.
        /// </summary>
        protected void onOpen(LGEvent e)
        {
            info();
        }

        /// <summary>
        /// Close events that carry an error are ignored. A normal close, a lost session and a
        /// shutdown all end in close().
        /// </summary>
        protected void onClose(LGEvent e)
        {
            if (e.isError())
            {
                return;
            }
            close();
        }

        /// <summary>
        /// Open means the own user is set and has a non-zero id.
        /// </summary>
        public bool isOpen()
        {
            if (m_user == null)
            {
                return false;
            }
            return m_user.m_id != 0;
        }

        /// <summary>
        /// Returns false without changes if already open. Otherwise it resolves the user, resets
        /// all state, allocates fresh collections and subscribes to session lifecycle events. It
        /// does not go online; call online() or reopen() for that.
        /// </summary>
        public bool open(int uid)
        {
            if (isOpen())
            {
                return false;
            }
            m_user            = VELDETOUser.lgUser(uid);
            m_userCurrent     = null;
            m_userComplaint   = null;
            m_online          = false;
            m_info            = false;
            m_infoRun         = false;
            m_usersContact    = new Dictionary<int, VELDETOUser>();
            m_usersIgnore     = new Dictionary<int, VELDETOUser>();
            m_historyUser     = new Dictionary<int, List<LGContactMessage>>();
            m_receiveUser     = new Dictionary<int, LGContactMessage>();
            m_receiveAward    = new Dictionary<int, LGContactMessage>();
            m_receiveGift     = new Dictionary<int, LGContactMessage>();
            m_awards          = new Dictionary<string, string>();
            m_gifts           = new Dictionary<string, string>();
            m_historyLength   = 50;
            // These subscriptions stay until close() calls eventUnsignAll, so offline() followed
            // by online() keeps them.
            eventSign("/event/session/sleep", onSleep);
            eventSign("/event/session/wake", onWake);
            eventSign("/event/session/disconnect", onDisconnect);
            eventSign("/event/session/reconnect", onReconnect);
            eventSign("/event/session/open", onOpen);
            eventSign("/event/session/close", onClose);
            eventSign("/event/session/lost", onClose);
            eventSign("/event/session/shutdown", onClose);
            return true;
        }

        /// <summary>
        /// For the uid already open, this only brings the online state in line with online1. For
        /// example, open and online with online1 false calls offline(), and open but offline with
        /// online1 true calls online(); both cases return true regardless of whether the request
        /// was sent.
        /// </summary>
        public bool reopen(int uid, bool online1)
        {
            if (m_user != null && m_user.m_id == uid)
            {
                if (m_online)
                {
                    if (!online1)
                    {
                        offline();
                    }
                    return true;
                }
                else
                {
                    if (online1)
                    {
                        online();
                    }
                    return true;
                }
            }
            // A different uid closes the current user first, then opens the new one and goes
            // online if asked, returning online()'s result.
            if (isOpen())
            {
                close();
            }
            if (!open(uid))
            {
                return false;
            }
            if (online1)
            {
                return online();
            }
            return true;
        }

        /// <summary>
        /// Tears down the open user and returns true even when nothing was open.
        /// </summary>
        public bool close()
        {
            // The offline notice is sent before m_user is cleared, because eventName() needs it.
            if (isOnline())
            {
                LGContactMessage message = LGContactMessage.message(m_user.m_id.ToString(), LGContactMessage.typeOffline, "", m_user, null, "", "");
                eventSend(eventName(), message, 0);
            }

            // When never opened, the collections are still null, so the method must return before
            // the Clear calls.
            if (!isOpen())
            {
                return true;
            }
            m_user          = null;
            m_userCurrent   = null;
            m_userComplaint = null;
            m_online        = false;
            m_info          = false;
            m_infoRun       = false;
            m_historyUser.Clear();
            m_receiveUser.Clear();
            m_receiveAward.Clear();
            m_receiveGift.Clear();
            m_usersContact.Clear();
            m_usersIgnore.Clear();
            m_awards.Clear();
            m_gifts.Clear();
            // Drops every subscription, both session and contact events, so a later open() has to
            // sign them again.
            eventUnscheduleAll();
            eventUnsignAll();
            return true;
        }

        public bool isOnline()
        {
            return m_online;
        }

        /// <summary>
        /// True only when online and uid is the own user's id.
        /// </summary>
        public bool isOnline(int uid)
        {
            if (!m_online || m_user == null)
            {
                return false;
            }
            return m_user.m_id == uid;
        }

        /// <summary>
        /// Returns false if not open or already online. Otherwise it subscribes to server contact
        /// pushes, clears the local caches and sends /contact/online. m_online stays false until
        /// the reply reaches onOnline.
        /// </summary>
        public bool online()
        {
            if (!isOpen())
            {
                return false;
            }
            if (isOnline())
            {
                return false;
            }
            eventSign("/contact/online", onUserOnline);
            eventSign("/contact/offline", onUserOffline);
            eventSign("/contact/add", onUserAdd);
            eventSign("/contact/change", onUserChange);
            eventSign("/contact/del", onUserDel);
            eventSign("/contact/message", onUserMessage);
            eventSign("/contact/message_award", onUserAward2);
            eventSign("/contact/message_gift", onUserGift2);
            eventSign("/contact/broadcast", onUserBroadcast);
            // Statistics updates for the current player drive onUserStat and, through it, award
            // requests.
            eventSign(VELDETOUser.lgMe().eventStat, onUserStat);
            // Caches are emptied so that state from a previous online period is replaced by the
            // coming obtain reply.
            m_historyUser.Clear();
            m_receiveUser.Clear();
            m_receiveAward.Clear();
            m_receiveGift.Clear();
            m_usersContact.Clear();
            m_usersIgnore.Clear();
            m_awards.Clear();
            m_gifts.Clear();
            LGData cmd = LGData.lgData("data");
            cmd.nodeAdd("contact");
            cmd.attrAddInt("contact.id", m_user.m_id);
            logMsg("contact online: " + m_user.m_id.ToString());
            LGApplication.app().session().sendServer("/contact/online", cmd, this, onOnline);
            return true;
        }

        /// <summary>
        /// Handles the /contact/online reply. It is ignored if the object was closed or is already
        /// online, and also if the id echoed in the sent command is not the own user.
        /// </summary>
        protected void onOnline(LGEvent e)
        {
            if (!isOpen() || isOnline())
            {
                return;
            }
            // contact.id is read from the command as sent (r.cmd()), not from the reply message,
            // so it is the id online() put there.
            LGSessionRequest r = e.m_data as LGSessionRequest;
            LGData cmd = r.cmd();
            int sid = cmd.attrInt("contact.id");
            string guid = cmd.attrStr("contact.guid");
            VELDETOUser session = VELDETOUser.lgUser(sid);
            if (session == null)
            {
                return;
            }
            if (m_user.m_id != session.m_id)
            {
                return;
            }
            LGData msg = r.msg();
            LGContactMessage message = LGContactMessage.message(m_user.m_id.ToString(), LGContactMessage.typeOnline, guid, session, null, "", "");
            // Only a successful reply marks the user online. It also clears m_info so the info()
            // call below actually fetches.
            if (!r.isError())
            {
                messageToHistory(message);
                m_online = true;
                m_info = false;
            }
            // Listeners are notified even on failure, with the request's error code attached.
            eventSend(eventName(), message, r.error());
            // After success, info() and notifyRequest() pass their online checks. After failure,
            // both return false because m_online is still false.
            info();
            notifyRequest();
        }

        /// <summary>
        /// Files a message under the other party and plays notification sounds for incoming
        /// messages, awards and gifts. The XML form of every message is written to the log.
        /// </summary>
        protected void messageToHistory(LGContactMessage message)
        {
            List<LGContactMessage> history = null;
            // For an outgoing message the history key is the receiver. A message without a
            // receiver is dropped entirely, log line included.
            if (message.m_sender.isSelf())
            {
                if (message.m_receiver == null)
                {
                    return;
                }
                if (m_historyUser == null)
                {
                    m_historyUser = new Dictionary<int, List<LGContactMessage>>();
                }
                if (!m_historyUser.ContainsKey(message.m_receiver.m_id))
                {
                    m_historyUser.Add(message.m_receiver.m_id, new List<LGContactMessage>());
                }
                // Awards and gifts sent by the own user get an empty history list created but are
                // not appended to it.
                if (message.m_type != LGContactMessage.typeUserAward && message.m_type != LGContactMessage.typeUserGift)
                {
                    history = m_historyUser[message.m_receiver.m_id];
                }
            }
            else
            {
                // For an incoming message the unread maps are updated first: user messages by
                // sender id, awards by award id, gifts by gift id. The message then goes into the
                // sender's history.
                if (message.m_type == LGContactMessage.typeUserMessage)
                {
                    m_receiveUser[message.m_sender.m_id] = message;
                    // An m_new of 1 or -1 counts as new. -1 is also the value onUserMessage uses
                    // when the server omits contact.message_new.
                    if (message.m_new == 1 || message.m_new == -1)
                    {
                        LGApplication.app().sounds().playMessage();
                    }
                }
                else if (message.m_type == LGContactMessage.typeUserAward)
                {
                    m_receiveAward[message.m_award.m_id] = message;
                    LGApplication.app().sounds().playAchievement();
                }
                else if (message.m_type == LGContactMessage.typeUserGift)
                {
                    m_receiveGift[message.m_gift.m_id] = message;
                    LGApplication.app().sounds().playGift();
                }
                if (m_historyUser == null)
                {
                    m_historyUser = new Dictionary<int, List<LGContactMessage>>();
                }
                if (!m_historyUser.ContainsKey(message.m_sender.m_id))
                {
                    m_historyUser.Add(message.m_sender.m_id, new List<LGContactMessage>());
                }
                history = m_historyUser[message.m_sender.m_id];
            }

            // Appends the message, then drops the oldest entries while the list exceeds the cap.
            // With the default 50, adding a 51st message removes the first one. A negative cap
            // leaves the list unbounded.
            if (history != null)
            {
                history.Add(message);
                while (history.Count > m_historyLength && m_historyLength >= 0)
                {
                    history.RemoveAt(0);
                }
            }
            logMsg("#MESSAGE_TAG_BEGIN#" + message.toXmlHistory() + "#MESSAGE_TAG_END#");
        }

        /// <summary>
        /// Presence push for a contact coming online. Both the own user (as sender) and the changed
        /// user must be known through user(), otherwise the push is ignored.
        /// </summary>
        protected void onUserOnline(LGEvent e)
        {
            if (!isOpen() || !isOnline())
            {
                return;
            }
            LGSessionRequest r = e.m_data as LGSessionRequest;
            LGData cmd = r.cmd();
            int mid = m_user.m_id;
            string guid = cmd.attrStr("contact.guid");
            // contact.user names the user whose presence changed. Unknown users, those neither
            // contacts nor ignored, cause an early return.
            int tid = cmd.attrInt("contact.user");
            int sid = mid;
            VELDETOUser session = VELDETOUser.lgUser(sid);
            if (session == null)
            {
                return;
            }
            VELDETOUser to = user(tid);
            if (to == null)
            {
                return;
            }
            VELDETOUser from = user(mid);
            if (from == null)
            {
                return;
            }
            if (m_user.m_id != session.m_id && m_user.m_id != to.m_id && m_user.m_id != from.m_id)
            {
                return;
            }
            LGData msg = r.msg();
            to.m_online = true;
            // The message key is the other party's id. With own id 7 and changed user 12, the key
            // is "12".
            LGContactMessage message = LGContactMessage.message(m_user.m_id != to.m_id ? to.m_id.ToString() : from.m_id.ToString(), LGContactMessage.typeUserOnline, guid, to, from, "", "");
            if (!r.isError())
            {
                messageToHistory(message);
            }
            eventSend(eventName(), message, r.error());
        }

        /// <summary>
        /// Mirror of onUserOnline for a contact going offline. It sets to.m_online to false and
        /// records a typeUserOffline message.
        /// </summary>
        protected void onUserOffline(LGEvent e)
        {
            if (!isOpen() || !isOnline())
            {
                return;
            }
            LGSessionRequest r = e.m_data as LGSessionRequest;
            LGData cmd = r.cmd();
            int mid = m_user.m_id;
            string guid = cmd.attrStr("contact.guid");
            int tid = cmd.attrInt("contact.user");
            int sid = mid;
            VELDETOUser session = VELDETOUser.lgUser(sid);
            if (session == null)
            {
                return;
            }
            VELDETOUser to = user(tid);
            if (to == null)
            {
                return;
            }
            VELDETOUser from = user(mid);
            if (from == null)
            {
                return;
            }
            if (m_user.m_id != session.m_id && m_user.m_id != to.m_id && m_user.m_id != from.m_id)
            {
                return;
            }
            LGData msg = r.msg();
            to.m_online = false;
            LGContactMessage message = LGContactMessage.message(m_user.m_id != to.m_id ? to.m_id.ToString() : from.m_id.ToString(), LGContactMessage.typeUserOffline, guid, to, from, "", "");
            if (!r.isError())
            {
                messageToHistory(message);
            }
            eventSend(eventName(), message, r.error());
        }

        /// <summary>
        /// Push for a contact being added. It registers the user in the contact map, creates a
        /// history list, sets the relation and online state, and notifies listeners.
        /// </summary>
        protected void onUserAdd(LGEvent e)
        {
            if (!isOpen() || !isOnline())
            {
                return;
            }
            LGSessionRequest r = e.m_data as LGSessionRequest;
            LGData cmd = r.cmd();
            int sid = cmd.attrInt("contact.id");
            string guid = cmd.attrStr("contact.guid");
            int uid = cmd.attrInt("contact.user");
            int relation = LGContact.relationInt(cmd.attrStr("contact.type"));
            bool online = cmd.attrStr("contact.state") == "online";
            int mid = m_user.m_id;
            VELDETOUser session = VELDETOUser.lgUser(sid);
            if (session == null)
            {
                return;
            }
            VELDETOUser user = this.user(uid);
            // A push that repeats the relation the user already has is dropped, so duplicate adds
            // send no second event.
            if (user != null && user.m_relation == relation)
            {
                return;
            }
            // The user is resolved through VELDETOUser.lgUser here because a newly added contact
            // is not yet in the contact map.
            user = VELDETOUser.lgUser(uid);
            VELDETOUser my = this.user(mid);
            if (my == null)
            {
                return;
            }
            if (m_user.m_id != session.m_id && m_user.m_id != user.m_id && m_user.m_id != my.m_id)
            {
                return;
            }
            LGData msg = r.msg();

            m_usersContact[user.m_id] = user;
            if (!m_historyUser.ContainsKey(user.m_id))
            {
                m_historyUser.Add(user.m_id, new List<LGContactMessage>());
            }
            // An "ignore" relation is stored as relationNobody with the user's m_ignore flag set.
            // The message itself keeps relationIgnore in m_relation.
            if (relation == relationIgnore)
            {
                user.m_relation = relationNobody;
                user.m_ignore = true;
            }
            else
            {
                user.m_relation = relation;
            }
            user.m_online = online;
            LGContactMessage message = LGContactMessage.message(m_user.m_id != user.m_id ? user.m_id.ToString() : my.m_id.ToString(), LGContactMessage.typeUserContactAdd, guid, user, my, "", "");
            message.m_relation = relation;

            if (r.isError())
            {
                messageToHistory(message);
            }

            // The first contact added while nothing is selected becomes the current counterpart.
            if (m_userCurrent == null)
            {
                m_userCurrent = user;
            }

            eventSend(eventName(), message, r.error());
        }

        /// <summary>
        /// Push for a relation change. Only users already known through user() are updated; their
        /// relation and online state are overwritten from the push.
        /// </summary>
        protected void onUserChange(LGEvent e)
        {
            if (!isOpen() || !isOnline())
            {
                return;
            }
            LGSessionRequest r = e.m_data as LGSessionRequest;
            LGData cmd = r.cmd();
            int sid = cmd.attrInt("contact.id");
            string guid = cmd.attrStr("contact.guid");
            int uid = cmd.attrInt("contact.user");
            int relation = LGContact.relationInt(cmd.attrStr("contact.type"));
            bool online = cmd.attrStr("contact.state") == "online";
            int mid = m_user.m_id;
            VELDETOUser session = VELDETOUser.lgUser(sid);
            if (session == null)
            {
                return;
            }
            VELDETOUser user = this.user(uid);
            if (user == null)
            {
                return;
            }
            VELDETOUser my = this.user(mid);
            if (my == null)
            {
                return;
            }
            if (m_user.m_id != session.m_id && m_user.m_id != user.m_id && m_user.m_id != my.m_id)
            {
                return;
            }
            LGData msg = r.msg();

            user.m_relation = relation;
            user.m_online = online;
            LGContactMessage message = LGContactMessage.message(m_user.m_id != user.m_id ? user.m_id.ToString() : my.m_id.ToString(), LGContactMessage.typeUserContactChange, guid, user, my, "", "");
            message.m_relation = relation;

            if (!r.isError())
            {
                messageToHistory(message);
            }

            eventSend(eventName(), message, r.error());
        }

        /// <summary>
        /// Push for a contact being removed. The user leaves the contact map and loses its history,
        /// its relation becomes relationNobody, and no history entry is written.
        /// </summary>
        protected void onUserDel(LGEvent e)
        {
            if (!isOpen() || !isOnline())
            {
                return;
            }
            LGSessionRequest r = e.m_data as LGSessionRequest;
            LGData cmd = r.cmd();
            int sid = cmd.attrInt("contact.id");
            string guid = cmd.attrStr("contact.guid");
            int uid = cmd.attrInt("contact.user");
            int relation = LGContact.relationInt(cmd.attrStr("contact.type"));
            int mid = m_user.m_id;
            VELDETOUser session = VELDETOUser.lgUser(sid);
            if (session == null)
            {
                return;
            }
            VELDETOUser user = this.user(uid);
            if (user == null)
            {
                return;
            }
            VELDETOUser my = this.user(mid);
            if (my == null)
            {
                return;
            }
            if (m_user.m_id != session.m_id && m_user.m_id != user.m_id && m_user.m_id != my.m_id)
            {
                return;
            }
            LGData msg = r.msg();

            m_usersContact.Remove(user.m_id);
            m_historyUser.Remove(user.m_id);
            user.m_relation = relationNobody;
            LGContactMessage message = LGContactMessage.message(m_user.m_id != user.m_id ? user.m_id.ToString() : my.m_id.ToString(), LGContactMessage.typeUserContactDel, guid, user, my, "", "");
            message.m_relation = relation;

            eventSend(eventName(), message, r.error());
        }

        /// <summary>
        /// Push carrying a user-to-user message. Sender and receiver must both be known through
        /// user(), and a sender marked as ignored is dropped silently with no event.
        /// </summary>
        protected void onUserMessage(LGEvent e)
        {
            if (!isOpen() || !isOnline())
            {
                return;
            }
            LGSessionRequest r = e.m_data as LGSessionRequest;
            LGData cmd = r.cmd();
            int sid = m_user.m_id;
            string guid = cmd.attrStr("contact.guid");
            int fid = cmd.attrInt("contact.userFrom");
            int tid = cmd.attrInt("contact.userTo");
            VELDETOUser session = VELDETOUser.lgUser(sid);
            if (session == null)
            {
                return;
            }
            VELDETOUser from = user(fid);
            if (from == null)
            {
                return;
            }
            VELDETOUser to = user(tid);
            if (to == null)
            {
                return;
            }
            if (m_user.m_id != session.m_id && m_user.m_id != from.m_id && m_user.m_id != to.m_id)
            {
                return;
            }
            if (from.m_ignore == true)
            {
                return;
            }
            string text = LGCommon.urlDecode(cmd.attrStr("contact.message"));
            string context = LGCommon.urlDecode(cmd.attrStr("contact.context"));
            // Date and new-flag are optional. A missing date becomes "" and a missing new-flag
            // becomes -1, which later counts as new.
            string date = cmd.isAttr("contact.message_date") ? cmd.attrStr("contact.message_date") : "";
            int news = cmd.isAttr("contact.message_new") ? cmd.attrInt("contact.message_new") : -1;

            // Strips a "_lang=" prefix up to and including the first underscore after it.
            // "_lang=en_Hello" becomes "Hello". If no underscore follows, IndexOf gives -1 and the
            // whole remainder after "_lang=" is kept.
            if (text.Length > "_lang=".Length &&
                text.Substring(0, "_lang=".Length) == "_lang=")
            {
                string mt = text.Substring("_lang=".Length);
                int mi = mt.IndexOf("_");
                text = mt.Substring(mi + 1);
            }
            // Texts starting with these control prefixes are dropped without history or event. The
            // check runs after the "_lang=" strip and needs the text to be strictly longer than
            // the prefix, so the bare prefix alone passes through as a message.
            if (text.Length > "camera_detect::".Length &&
                text.Substring(0, "camera_detect::".Length) == "camera_detect::")
            {
                return;
            }

            if (text.Length > "video_session::".Length &&
                text.Substring(0, "video_session::".Length) == "video_session::")
            {
                return;
            }

            // Keyed by the other party: the sender for incoming messages, or the receiver when the
            // own user sent it.
            LGContactMessage message = LGContactMessage.message(m_user.m_id != from.m_id ? from.m_id.ToString() : to.m_id.ToString(), LGContactMessage.typeUserMessage, guid, from, to, text, context);
            message.m_new = news;
            message.m_date = date;
            // A new message marks its sender for notification even if the request reports an
            // error.
            if (message.m_new == 1 || message.m_new == -1)
            {
                from.m_notify = true;
            }
            // Only a successful request updates the last sender, fills the selection when it is
            // empty and records history. The event is sent in both cases.
            if (!r.isError())
            {
                m_lastMessageFrom = from;
                if (m_userCurrent == null)
                {
                    m_userCurrent = m_lastMessageFrom;
                }
                messageToHistory(message);
            }
            eventSend(eventName(), message, r.error());
        }

        /// <summary>
        /// Group variant of onUserMessage. The receiver is always the own user.
        /// </summary>
        protected void onUserMessageGroup(LGEvent e)
        {
            if (!isOpen() || !isOnline())
            {
                return;
            }
            var r = e.m_data as LGSessionRequest;
            var cmd = r.cmd();
            int sid = m_user.m_id;
            string guid = cmd.attrStr("contact.guid");
            int fid = cmd.attrInt("contact.userFrom");
            int tid = m_user.m_id;
            var session = VELDETOUser.lgUser(sid);
            if (session == null)
            {
                return;
            }
            var from = user(fid);
            if (from == null)
            {
                return;
            }
            var to = user(tid);
            if (to == null)
            {
                return;
            }
            if (m_user.m_id != session.m_id && m_user.m_id != from.m_id && m_user.m_id != to.m_id)
            {
                return;
            }
            if (from.m_ignore == true)
            {
                return;
            }
            string text = LGCommon.urlDecode(cmd.attrStr("contact.message"));
            string context = LGCommon.urlDecode(cmd.attrStr("contact.context"));
            string date = cmd.isAttr("contact.message_date") ? cmd.attrStr("contact.message_date") : "";
            int news = cmd.isAttr("contact.message_new") ? cmd.attrInt("contact.message_new") : -1;
            // The message is built with messageCompetition and keyed by sender id. No prefix
            // stripping or control-prefix filtering happens here.
            var message = LGContactMessage.messageCompetition(from.m_id.ToString(), LGContactMessage.typeUserCompetition, guid, from, to, text, context);
            message.m_new = news;
            message.m_date = date;
            if (message.m_new == 1 || message.m_new == -1)
            {
                from.m_notify = true;
            }
            if (!r.isError())
            {
                m_lastMessageFrom = from;
                if (m_userCurrent == null)
                {
                    m_userCurrent = m_lastMessageFrom;
                }
                messageToHistory(message);
            }
            eventSend(eventName(), message, r.error());
        }

        /// <summary>
        /// Broadcast push. The receiver is always the own user, and the text goes through the same
        /// prefix handling as onUserMessage.
        /// </summary>
        protected void onUserBroadcast(LGEvent e)
        {
            if (!isOpen() || !isOnline())
            {
                return;
            }
            LGSessionRequest r = e.m_data as LGSessionRequest;
            LGData cmd = r.cmd();
            int sid = m_user.m_id;
            string guid = cmd.attrStr("contact.guid");
            int fid = cmd.attrInt("contact.userFrom");
            int tid = m_user.m_id;
            VELDETOUser session = VELDETOUser.lgUser(sid);
            if (session == null)
            {
                return;
            }
            VELDETOUser from = user(fid);
            if (from == null)
            {
                return;
            }
            VELDETOUser to = user(tid);
            if (to == null)
            {
                return;
            }
            if (m_user.m_id != session.m_id && m_user.m_id != from.m_id && m_user.m_id != to.m_id)
            {
                return;
            }
            if (from.m_ignore == true)
            {
                return;
            }
            // The sender is flagged for notification before the control-prefix checks, so it stays
            // flagged even when the text is then dropped.
            from.m_notify = true;
            string text = LGCommon.urlDecode(cmd.attrStr("contact.message"));
            string context = LGCommon.urlDecode(cmd.attrStr("contact.context"));

            if (text.Length > "_lang=".Length &&
                text.Substring(0, "_lang=".Length) == "_lang=")
            {
                var mt = text.Substring("_lang=".Length);
                var mi = mt.IndexOf("_");
                text = mt.Substring(mi + 1);
            }
            if (text.Length > "camera_detect::".Length &&
                text.Substring(0, "camera_detect::".Length) == "camera_detect::")
            {
                return;
            }

            if (text.Length > "video_session::".Length &&
                text.Substring(0, "video_session::".Length) == "video_session::")
            {
                return;
            }

            // Unlike onUserMessage, the date and new-flag are not taken from the push, so m_new
            // keeps whatever LGContactMessage.message sets.
            LGContactMessage message = LGContactMessage.message(m_user.m_id != from.m_id ? from.m_id.ToString() : to.m_id.ToString(), LGContactMessage.typeUserMessage, guid, from, to, text, context);
            if (!r.isError())
            {
                m_lastMessageFrom = from;
                if (m_userCurrent == null)
                {
                    m_userCurrent = m_lastMessageFrom;
                }
                messageToHistory(message);
            }
            eventSend(eventName(), message, r.error());
        }

        /// <summary>
        /// Builds the award directly from the "award" node of the command and hands it to
        /// userAward.
        /// </summary>
        protected void onUserAward(LGEvent e)
        {
            if (!isOpen() || !isOnline())
            {
                return;
            }
            var r = e.m_data as LGSessionRequest;
            var cmd = r.cmd();
            VELDETOUserAward award = VELDETOUserAward.awardFromData(cmd.node("award"));
            userAward(award);
        }

        /// <summary>
        /// Award push that carries only the award id in contact.message. The full award is fetched
        /// with queryInfo and finished in onUserAward3. A sender that is unknown here is not
        /// rejected; only a known, ignored sender is.
        /// </summary>
        protected void onUserAward2(LGEvent e)
        {
            if (!isOpen() || !isOnline())
            {
                return;
            }
            var r = e.m_data as LGSessionRequest;
            var cmd = r.cmd();
            string guid = cmd.attrStr("contact.guid");
            int fid = cmd.attrInt("contact.userFrom");
            VELDETOUser from = user(fid);
            if (from != null && from.m_ignore == true)
            {
                return;
            }
            int aid = cmd.attrInt("contact.message");
            VELDETOUserAward award = VELDETOUserAward.lgAward(aid, VELDETOUser.lgMe());
            // The handler is signed before queryInfo so a reply delivered during the call is not
            // missed.
            eventSign(award.eventInfoName(), onUserAward3);
            award.queryInfo();
        }

        /// <summary>
        /// Unsigns itself first so each award info query is handled once, then passes the award on
        /// to userAward.
        /// </summary>
        protected void onUserAward3(LGEvent e)
        {
            eventUnsign(e.m_name, onUserAward3);
            VELDETOUserAward award = e.m_data as VELDETOUserAward;
            userAward(award);
        }

        /// <summary>
        /// Builds the gift directly from the "gift" node of the command and hands it to userGift.
        /// </summary>
        protected void onUserGift(LGEvent e)
        {
            if (!isOpen() || !isOnline())
            {
                return;
            }
            var r = e.m_data as LGSessionRequest;
            var cmd = r.cmd();
            VELDETOUserGift gift = VELDETOUserGift.giftFromData(cmd.node("gift"));
            userGift(gift);
        }

        /// <summary>
        /// Gift counterpart of onUserAward2. The gift id comes from contact.message and the details
        /// from queryInfo, finished in onUserGift3.
        /// </summary>
        protected void onUserGift2(LGEvent e)
        {
            if (!isOpen() || !isOnline())
            {
                return;
            }
            var r = e.m_data as LGSessionRequest;
            var cmd = r.cmd();
            string guid = cmd.attrStr("contact.guid");
            int fid = cmd.attrInt("contact.userFrom");
            VELDETOUser from = user(fid);
            if (from != null && from.m_ignore == true)
            {
                return;
            }
            int gid = cmd.attrInt("contact.message");
            VELDETOUserGift gift = VELDETOUserGift.lgGift(gid, VELDETOUser.lgMe());
            eventSign(gift.eventInfoName(), onUserGift3);
            gift.queryInfo();
        }

        /// <summary>
        /// Unsigns itself so each gift info query is handled once, then passes the gift on to
        /// userGift.
        /// </summary>
        protected void onUserGift3(LGEvent e)
        {
            eventUnsign(e.m_name, onUserGift3);
            VELDETOUserGift gift = e.m_data as VELDETOUserGift;
            userGift(gift);
        }

        /// <summary>
        /// Sums m_win over all of the current player's stats and, if any stat was marked changed,
        /// asks the server to grant the matching award ids.
        /// </summary>
        protected void onUserStat(LGEvent ev)
        {
            bool changed = false;
            VELDETOUser me = VELDETOUser.lgMe();
            var enumerator = me.m_statList.GetEnumerator();
            VELDETOUserStat stat = null;
            int all = 0;
            while (enumerator.MoveNext())
            {
                stat = enumerator.Current.Value;
                all += stat.m_win;
                // Change flags are cleared as they are read, so each change triggers one award
                // check.
                if (stat.m_change)
                {
                    stat.m_change = false;
                    changed = true;
                }
            }
            if (!changed)
            {
                return;
            }
            // Each threshold from levels[6] down to levels[1] that the total reaches adds its
            // award id. For example, all = 60 passes 50, 10 and 3 and adds the three ids tied to
            // indexes 3, 2 and 1.
            List<string> awards = new List<string>();
            int at = 0;
            int[] levels = new int[8] { 0, 3, 10, 50, 100, 500, 1000, 5000 };
            at = 6;
            if (all >= levels[at])
            {
                awards.Add("94");
            }
            at = 5;
            if (all >= levels[at])
            {
                awards.Add("91");
            }
            at = 4;
            if (all >= levels[at])
            {
                awards.Add("93");
            }
            at = 3;
            if (all >= levels[at])
            {
                awards.Add("90");
            }
            at = 2;
            if (all >= levels[at])
            {
                awards.Add("89");
            }
            at = 1;
            if (all >= levels[at])
            {
                awards.Add("92");
            }
            at = 0;
            int el = all;
            int nel = levels[at];
            // Adds one id per player level, counting up from 133. m_level 2 adds "133" and "134".
            for (int i = 0; i < me.m_level; i++)
            {
                awards.Add((133 + i).ToString());
            }
            notifyAddAwards(awards);
        }

        /// <summary>
        /// Sends the given award ids that are not already in m_awards to the promotion endpoint as
        /// an "add_award" request. It returns false when offline, when the list is empty, or when
        /// every id is already known.
        /// </summary>
        protected bool notifyAddAwards(List<string> awards)
        {
            if (!isOnline())
            {
                return false;
            }
            if (awards.Count == 0)
            {
                return false;
            }

            var query = new List<string>();
            for (int i = 0; i < awards.Count; i++)
            {
                var aid = awards[i];
                if (m_awards.ContainsKey(aid))
                {
                    continue;
                }
                query.Add(aid);
            }
            if (query.Count < 1)
            {
                return false;
            }

            // The remaining ids are joined with commas, for example ["90","92"] gives "90,92".
            string ids = LGCommon.listStringToString(query, ",");
            var cmd = LGData.lgData("data");
            cmd.nodeAdd("notify");
            cmd.attrAddStr("notify.cm", "add_award");
            cmd.attrAddStr("notify.key", LGApplication.app().session().key());
            cmd.nodeAdd("notify.award");
            cmd.attrAddStr("notify.award.ids", ids);
            var url = "https://" + LGSession.getUrlCgi() + "/promotion.php";
            LGApplication.app().session().httpSend(url, cmd, onNotifyAddAwardsQuery);
            
            return true;
        }

        /// <summary>
        /// Reads the add_award reply. Ids reported as added or skipped are stored in m_awards so
        /// notifyAddAwards will not request them again. Ids reported as errors are not stored and
        /// will be sent again next time.
        /// </summary>
        protected void onNotifyAddAwardsQuery(LGEvent e)
        {
            logMsg("add awards error= " + e.m_error.ToString());
            if (e.isError())
            {
                return;
            }
            var d = (e.m_data as LGHttpData);
            var r = d.responseData();
            if (r.error() > 0)
            {
                return;
            }
            string awardsAdd = r.attrStr("notify.awards.add");
            // An empty attribute gives an empty array instead of being split, so no blank id is
            // stored.
            string[] awardsAddItems = awardsAdd.Length > 0 ? LGCommon.stringToArray(awardsAdd, ",") : new string[0];
            string awardsSkip = r.attrStr("notify.awards.skip");
            string[] awardsSkipItems = awardsSkip.Length > 0 ? LGCommon.stringToArray(awardsSkip, ",") : new string[0];
            string awardsErr = r.attrStr("notify.awards.error");
            string[] awardsErrItems = awardsErr.Length > 0 ? LGCommon.stringToArray(awardsErr, ",") : new string[0];
            if (awardsAddItems.Length != 0)
            {
                logMsg("awards add='" + awardsAdd + "' " + awardsAdd.Length.ToString());
            }
            if (awardsSkipItems.Length != 0)
            {
                logMsg("awards skip='" + awardsSkip + "' " + awardsSkip.Length.ToString());
            }
            if (awardsErrItems.Length != 0)
            {
                logMsg("awards error='" + awardsErr + "' " + awardsErr.Length.ToString());
            }
            int i;
            for (i = 0; i < awardsSkipItems.Length; i++)
            {
                if (m_awards.ContainsKey(awardsSkipItems[i]))
                {
                    continue;
                }
                m_awards.Add(awardsSkipItems[i], awardsSkipItems[i]);
            }
            for (i = 0; i < awardsAddItems.Length; i++)
            {
                if (m_awards.ContainsKey(awardsAddItems[i]))
                {
                    continue;
                }
                m_awards.Add(awardsAddItems[i], awardsAddItems[i]);
            }
        }

        /// <summary>
        /// Requests the contact list with /contact/obtain. It returns false when closed, offline or
        /// already loaded, and true both when a request is sent and when one is still pending.
        /// </summary>
        public bool info()
        {
            if (!isOpen() || !isOnline() || m_info)
            {
                return false;
            }
            if (m_infoRun)
            {
                return true;
            }
            if (m_info)
            {
                return false;
            }
            // ignoreLoad runs before the obtain request, so the ignore map is filled by the time
            // the reply is processed. The reply handler clears and reloads it.
            m_infoRun = true;
            ignoreLoad();
            LGData cmd = LGData.lgData("data");
            cmd.nodeAdd("contact");
            cmd.attrAddInt("contact.id", m_user.m_id);
            logMsg("contact info: " + m_user.m_id.ToString());
            LGApplication.app().session().sendServer("/contact/obtain", cmd, this, onInfo);
            return true;
        }

        /// <summary>
        /// Handles the obtain reply: it validates the echoed id, rebuilds m_usersContact from
        /// friends, neutrals and enemies, and notifies listeners.
        /// </summary>
        private void onInfo(LGEvent e)
        {
            // Cleared before any early return so that a later info() call is not blocked by this
            // request.
            m_infoRun = false;
            if (!isOpen() || !isOnline())
            {
                return;
            }
            LGSessionRequest r = e.m_data as LGSessionRequest;
            LGData msg = r.msg();
            int sid = msg.attrInt("contact.id");
            string guid = msg.attrStr("contact.guid");
            VELDETOUser session = VELDETOUser.lgUser(sid);
            if (session == null)
            {
                return;
            }
            if (m_user.m_id != session.m_id)
            {
                return;
            }
            LGContactMessage message = LGContactMessage.message(m_user.ToString(), LGContactMessage.typeInfo, guid, session, null, "", "");
            // The contact map and the current user are cleared before the error check, so a failed
            // obtain still leaves an empty list until the next info() call. The ignore map is
            // cleared and reloaded from the stored list.
            m_usersContact.Clear();
            m_usersIgnore.Clear();
            ignoreLoad();
            m_userCurrent = null;
            if (!r.isError())
            {
                messageToHistory(message);
                m_online = true;
                m_info = true;
                VELDETOUser.lgMe().m_relation = relationSelf;
                // Friends are listed first, so the first online friend wins the selection.
                // Otherwise the first online neutral below does.
                LGData friends = msg.node("contact.friends");
                if (friends != null)
                {
                    for (int i = 0; i < friends.nodeCount(); i++)
                    {
                        LGData friend = friends.node(i);
                        VELDETOUser user = VELDETOUser.lgUser(friend.attrInt("user"));
                        user.m_online = friend.attrStr("state") == "online";
                        m_usersContact[user.m_id] = user;
                        user.m_relation = LGContact.relationFriend;
                        if (!m_historyUser.ContainsKey(user.m_id))
                        {
                            m_historyUser.Add(user.m_id, new List<LGContactMessage>());
                        }
                        if (user.m_online && m_userCurrent == null)
                        {
                            m_userCurrent = user;
                        }
                    }
                }
                LGData neutrals = msg.node("contact.neutrals");
                if (neutrals != null)
                {
                    for (int i = 0; i < neutrals.nodeCount(); i++)
                    {
                        LGData neutral = neutrals.node(i);
                        VELDETOUser user = VELDETOUser.lgUser(neutral.attrInt("user"));
                        user.m_online = neutral.attrStr("state") == "online";
                        user.m_relation = LGContact.relationNeutral;
                        m_usersContact[user.m_id] = user;
                        if (!m_historyUser.ContainsKey(user.m_id))
                        {
                            m_historyUser.Add(user.m_id, new List<LGContactMessage>());
                        }
                        if (user.m_online && m_userCurrent == null)
                        {
                            m_userCurrent = user;
                        }

                    }
                }
                // Enemies are added to the contact map but never become the current counterpart.
                LGData enemys = msg.node("contact.enemies");
                if (enemys != null)
                {
                    for (int i = 0; i < enemys.nodeCount(); i++)
                    {
                        LGData enemy = enemys.node(i);
                        VELDETOUser user = VELDETOUser.lgUser(enemy.attrInt("user"));
                        user.m_online = enemy.attrStr("state") == "online";
                        user.m_relation = LGContact.relationEnemy;
                        m_usersContact[user.m_id] = user;
                        if (!m_historyUser.ContainsKey(user.m_id))
                        {
                            m_historyUser.Add(user.m_id, new List<LGContactMessage>());
                        }
                    }
                }
                // m_usersIgnore was just reloaded above from the stored ignore list.
                var enumerator = m_usersIgnore.GetEnumerator();
                VELDETOUser ignored = null;
                while (enumerator.MoveNext())
                {
                    ignored = enumerator.Current.Value;
                    if (m_usersContact.ContainsKey(ignored.m_id) && m_usersContact[ignored.m_id] == null) 
                    {
                        m_usersContact[ignored.m_id] = ignored;
                    }
                    // On every successful obtain, each ignored user's history is replaced with an
                    // empty list and its notify flag is cleared.
                    m_historyUser[ignored.m_id] = new List<LGContactMessage>();
                    ignored.m_notify = false;
                }
            }
            eventSend(eventName(), message, r.error());
        }

        /// <summary>
        /// Loads the comma-separated ignore list stored under "contact.user.&lt;id&gt;.ignore" and
        /// marks each listed user as ignored. Empty entries are skipped, so "12,,40" yields users
        /// 12 and 40. It writes into the map of the object returned by
        /// LGApplication.app().contact().
        /// </summary>
        protected void ignoreLoad()
        {
            string i = LGApplication.readString("contact.user." + m_user.m_id.ToString() + ".ignore");
            if (i == null)
            {
                return;
            }
            if (i.Length < 1)
            {
                return;
            }
            string[] ii = i.Split(',');
            if (ii == null)
            {
                return;
            }
            for (uint c = 0; c < ii.Length; c++)
            {
                string cs = ii[c];
                if (cs == null || cs.Length <= 0)
                {
                    continue;
                }
                int cid = LGCommon.stringToInt(cs);
                VELDETOUser cu = VELDETOUser.lgUser(cid);
                cu.m_ignore = true;
                // An id already in the map still gets m_ignore set but is not added again.
                if (LGApplication.app().contact().m_usersIgnore.ContainsKey(cu.m_id))
                {
                    continue;
                }
                LGApplication.app().contact().m_usersIgnore.Add(cu.m_id, cu);
            }
        }
        
        /// <summary>
        /// Writes the ids of the ignore map held by LGApplication.app().contact() back to storage,
        /// joined with commas. Ids 12 and 40 give "12,40". An empty map stores "", which ignoreLoad
        /// treats as no entries.
        /// </summary>
        protected void ignoreSave()
        {
            string cs = "";
            foreach (int cid in LGApplication.app().contact().m_usersIgnore.Keys)
            {
                if (cs.Length > 0)
                {
                    cs += ",";
                }
                cs += cid.ToString();
            }
            LGApplication.writeString("contact.user." + m_user.m_id.ToString() + ".ignore", cs);
        }

        /// <summary>
        /// Sends /contact/offline when open and online. State changes only when onOffline handles
        /// the reply.
        /// </summary>
        public bool offline()
        {
            if (!isOpen() || !isOnline())
            {
                return false;
            }
            LGData cmd = LGData.lgData("data");
            cmd.nodeAdd("contact");
            cmd.attrAddInt("contact.id", m_user.m_id);
            logMsg("contact offline: " + m_user.m_id.ToString());
            LGApplication.app().session().sendServer("/contact/offline", cmd, this, onOffline);
            return true;
        }

        /// <summary>
        /// Records a received award, adds it to the recipient's profile, and shows it as a message
        /// from its sender.
        /// </summary>
        protected void userAward(VELDETOUserAward a)
        {
            if (!isOpen() || !isOnline())
            {
                return;
            }
            // The id goes into m_awards before the checks below, so even an award that ends up not
            // shown is treated as known by notifyAddAwards.
            m_awards[a.m_id.ToString()] = a.m_id.ToString();

            if (a.m_userTo != null)
            {
                a.m_userTo.awardAdd(a, 0, false);
            }

            int sid = m_user.m_id;
            int fid = a.m_userFrom.m_id;
            int tid = a.m_userTo.m_id;
            VELDETOUser session = VELDETOUser.lgUser(sid);
            if (session == null)
            {
                return;
            }
            VELDETOUser from = VELDETOUser.lgUser(fid);
            if (from == null)
            {
                return;
            }
            VELDETOUser to = VELDETOUser.lgUser(tid);
            if (to == null)
            {
                return;
            }
            if (m_user.m_id != session.m_id && m_user.m_id != from.m_id && m_user.m_id != to.m_id)
            {
                return;
            }
            if (from.m_ignore == true)
            {
                return;
            }
            // Awards the own user sent are recorded but produce no message.
            if (from.isMe())
            {
                return;
            }
            from.m_notify = true;
            string text = a.m_info;
            if (text.Length > "_lang=".Length &&
                text.Substring(0, "_lang=".Length) == "_lang=")
            {
                var mt = text.Substring("_lang=".Length);
                var mi = mt.IndexOf("_");
                text = mt.Substring(mi + 1);
            }
            LGContactMessage message = LGContactMessage.message(m_user.m_id != from.m_id ? from.m_id.ToString() : to.m_id.ToString(), LGContactMessage.typeUserAward, "", from, to, text, "");
            message.m_award = a;
            // Marked new so it counts as unread. messageToHistory files it under its award id in
            // m_receiveAward and plays the achievement sound.
            message.m_new = 1;
            m_lastMessageFrom = from;
            if (m_userCurrent == null)
            {
                m_userCurrent = m_lastMessageFrom;
            }
            messageToHistory(message);
            eventSend(eventName(), message, 0);
        }

        /// <summary>
        /// Gift counterpart of userAward.
        /// </summary>
        protected void userGift(VELDETOUserGift g)
        {
            if (!isOpen() || !isOnline())
            {
                return;
            }
            // A gift id already handled is ignored, so repeated notifications for one gift show
            // once.
            if (m_gifts.ContainsKey(g.m_id.ToString()))
            {
                return;
            }
            m_gifts[g.m_id.ToString()] = g.m_id.ToString();
            if (g.m_userTo != null)
            {
                g.m_userTo.giftAdd(g, 0, false);
            }

            int sid = m_user.m_id;
            int fid = g.m_userFrom.m_id;
            int tid = g.m_userTo.m_id;
            VELDETOUser session = VELDETOUser.lgUser(sid);
            if (session == null)
            {
                return;
            }
            VELDETOUser from = VELDETOUser.lgUser(fid);
            if (from == null)
            {
                return;
            }
            VELDETOUser to = VELDETOUser.lgUser(tid);
            if (to == null)
            {
                return;
            }
            if (m_user.m_id != session.m_id && m_user.m_id != from.m_id && m_user.m_id != to.m_id)
            {
                return;
            }
            if (from.m_ignore == true)
            {
                return;
            }
            if (from.isMe())
            {
                return;
            }
            from.m_notify = true;
            string text = g.m_info;
            if (text.Length > "_lang=".Length &&
                text.Substring(0, "_lang=".Length) == "_lang=")
            {
                var mt = text.Substring("_lang=".Length);
                var mi = mt.IndexOf("_");
                text = mt.Substring(mi + 1);
            }
            LGContactMessage message = LGContactMessage.message(m_user.m_id != from.m_id ? from.m_id.ToString() : to.m_id.ToString(), LGContactMessage.typeUserGift, "", from, to, text, "");
            message.m_gift = g;
            message.m_new = 1;
            m_lastMessageFrom = from;
            if (m_userCurrent == null)
            {
                m_userCurrent = m_lastMessageFrom;
            }
            messageToHistory(message);
            eventSend(eventName(), message, 0);
        }

        protected void onOffline(LGEvent e)
        {
            // The reply is ignored if the contact was closed or went offline meanwhile.
            if (!isOpen() || !isOnline())
            {
                return;
            }
            LGSessionRequest r = e.m_data as LGSessionRequest;
            LGData msg = r.msg();
            // Unlike onOnline, the id checked here comes from the reply message, not the sent
            // command.
            int sid = msg.attrInt("contact.id");
            string guid = msg.attrStr("contact.guid");
            VELDETOUser session = VELDETOUser.lgUser(sid);
            if (session == null)
            {
                return;
            }
            if (m_user.m_id != session.m_id)
            {
                return;
            }
            LGContactMessage message = LGContactMessage.message(session.m_id.ToString(), LGContactMessage.typeOffline, guid, session, null, "", "");
            if (!r.isError())
            {
                messageToHistory(message);
                // The subscriptions stay until close(), so a later online() still has the session
                // events signed in open.
                m_online = false;
                m_info = false;
            }
            eventSend(eventName(), message, r.error());
        }

        /// <summary>
        /// Sends or applies one outgoing action chosen by message.m_type. It returns false when
        /// closed or offline, for an unknown type, or when trying to ignore oneself.
        /// </summary>
        public bool send(LGContactMessage message)
        {
            if (!isOpen() || !isOnline())
            {
                return false;
            }
            // The sender is always overwritten with the own user, whatever the caller set.
            message.m_sender = m_user;
            if (message.m_sender == null)
            {
                return false;
            }

            LGData cmd = LGData.lgData("data");
            // Text is cut to 768 characters before encoding. A 1000-character text keeps its first
            // 768.
            if (message.m_text != null && message.m_text.Length > 768)
            {
                message.m_text = message.m_text.Substring(0, 768);
            }

            // Plain messages go to the game server. The reply comes back in onSend, which records
            // the outgoing message in history.
            if (message.m_type == LGContactMessage.typeUserMessage)
            {
                cmd.nodeAdd("contact");
                cmd.attrAddInt("contact.id", message.m_sender.m_id);
                cmd.attrAddInt("contact.user", message.m_receiver.m_id);
                cmd.attrAddStr("contact.message", LGCommon.urlEncode(message.m_text));
                cmd.attrAddStr("contact.context", LGCommon.urlEncode(message.m_context));
                logMsg("send to " + message.m_receiver.m_id.ToString() + " contact: " + message.m_sender.m_id.ToString());
                LGApplication.app().session().sendServer("/contact/send", cmd, this, onSend);
            }

            else if (message.m_type == LGContactMessage.typeUserAward)
            {
                // Awards and gifts are bought through sendProxy on the /award/buy and /gift/buy
                // routes, with the period, both user ids and the URL-encoded text.
                cmd.nodeAdd("award");
                cmd.attrAddInt("award.award", message.m_award.m_id);
                cmd.attrAddInt("award.period", message.m_period);
                cmd.attrAddInt("award.user_from", message.m_sender.m_id);
                cmd.attrAddInt("award.user_to", message.m_receiver.m_id);
                cmd.attrAddStr("award.info", LGCommon.urlEncode(message.m_text));

                logMsg("send award to " + message.m_receiver.m_id.ToString() + " contact: " + message.m_sender.m_id.ToString());
                LGApplication.app().session().sendProxy("/award/buy", cmd, this, onSend, true);
            }

            else if (message.m_type == LGContactMessage.typeUserGift)
            {
                cmd.nodeAdd("gift");
                cmd.attrAddInt("gift.gift", message.m_gift.m_id);
                cmd.attrAddInt("gift.period", message.m_period);
                cmd.attrAddInt("gift.user_from", message.m_sender.m_id);
                cmd.attrAddInt("gift.user_to", message.m_receiver.m_id);
                cmd.attrAddStr("gift.info", LGCommon.urlEncode(message.m_text));

                logMsg("send gift to " + message.m_receiver.m_id.ToString() + " contact: " + message.m_sender.m_id.ToString());
                LGApplication.app().session().sendProxy("/gift/buy", cmd, this, onSend, true);
            }

            else if (message.m_type == LGContactMessage.typeUserIgnoreAdd)
            {
                // Ignoring is handled locally, with no server request. The user is added to the
                // contact map if missing, history is reset, the id is stored, the list is
                // persisted, and events are sent.
                VELDETOUser from = m_user;
                VELDETOUser to = message.m_receiver;
                if (to.isSelf())
                {
                    return false;
                }
                bool notin = !m_usersContact.ContainsKey(to.m_id);
                if (notin)
                {
                    m_usersContact.Add(to.m_id, to);
                    m_historyUser[to.m_id] = new List<LGContactMessage>();
                }
                else
                {
                    m_historyUser[to.m_id] = new List<LGContactMessage>();
                }
                // Dictionary.Add throws if the receiver is already in the ignore map, so the
                // receiver must not be ignored yet.
                m_usersIgnore.Add(to.m_id, to);
                to.m_ignore = true;
                ignoreSave();
                if (notin) 
                {
                    LGContactMessage m = LGContactMessage.message(m_user.m_id != to.m_id ? to.m_id.ToString() : from.m_id.ToString(), LGContactMessage.typeUserContactAdd, "", to, from, "", "");
                    m.m_relation = LGContact.relationNobody;
                    messageToHistory(m);
                    eventSend(eventName(), m, 0);
                }
                LGContactMessage message1 = LGContactMessage.message(m_user.m_id != to.m_id ? to.m_id.ToString() : from.m_id.ToString(), LGContactMessage.typeUserIgnoreAdd, "", to, from, "", "");
                message1.m_ignore = true;
                messageToHistory(message1);
                eventSend(eventName(), message1, 0);
            }

            else if (message.m_type == LGContactMessage.typeUserIgnoreDel)
            {
                // Removing an ignore is also local only. It updates both maps, persists the list
                // and sends events.
                VELDETOUser from = m_user;
                VELDETOUser to = message.m_receiver;
                // The flag comes from the own user's isNobody(). When it is true, the receiver is
                // also removed from contacts and history and a contact-del event goes out;
                // otherwise only its history is reset.
                bool was = from.isNobody();

                m_usersIgnore.Remove(to.m_id);
                if (was)
                {
                    m_usersContact.Remove(to.m_id);
                    m_historyUser.Remove(to.m_id);
                }
                else
                {
                    m_historyUser[to.m_id] = new List<LGContactMessage>();
                }
                to.m_ignore = false;
                ignoreSave();
                if (was)
                {
                    LGContactMessage m = LGContactMessage.message(m_user.m_id != to.m_id ? to.m_id.ToString() : from.m_id.ToString(), LGContactMessage.typeUserContactDel, "", to, from, "", "");
                    m.m_relation = LGContact.relationNobody;
                    messageToHistory(m);
                    eventSend(eventName(), m, 0);
                }
                LGContactMessage message1 = LGContactMessage.message(m_user.m_id != to.m_id ? to.m_id.ToString() : from.m_id.ToString(), LGContactMessage.typeUserIgnoreDel, "", to, from, "", "");
                message1.m_ignore = false;
                messageToHistory(message1);
                eventSend(eventName(), message1, 0);
            }

            else if (message.m_type == LGContactMessage.typeUserContactAdd)
            {
                // Contact add, change and del only send a request. The local maps change when the
                // matching server push reaches onUserAdd, onUserChange or onUserDel.
                cmd.nodeAdd("contact");
                cmd.attrAddInt("contact.id", message.m_sender.m_id);
                cmd.attrAddInt("contact.user", message.m_receiver.m_id);
                cmd.attrAddStr("contact.type", LGContact.relationStr(message.m_relation));
                logMsg("add " + message.m_receiver.m_id.ToString() + " to contact: " + message.m_sender.m_id.ToString());
                LGApplication.app().session().sendServer("/contact/add", cmd, this, onSend);
            }

            else if (message.m_type == LGContactMessage.typeUserContactChange)
            {
                cmd.nodeAdd("contact");
                cmd.attrAddInt("contact.id", message.m_sender.m_id);
                cmd.attrAddInt("contact.user", message.m_receiver.m_id);
                cmd.attrAddStr("contact.type", LGContact.relationStr(message.m_relation));
                logMsg("change " + message.m_receiver.m_id.ToString() + " for contact: " + message.m_sender.m_id.ToString());
                LGApplication.app().session().sendServer("/contact/change", cmd, this, onSend);
            }

            else if (message.m_type == LGContactMessage.typeUserContactDel)
            {
                cmd.nodeAdd("contact");
                cmd.attrAddInt("contact.id", message.m_sender.m_id);
                cmd.attrAddInt("contact.user", message.m_receiver.m_id);
                cmd.attrAddStr("contact.type", LGContact.relationStr(message.m_relation));
                logMsg("del " + message.m_receiver.m_id.ToString() + " from contact: " + message.m_sender.m_id.ToString());
                LGApplication.app().session().sendServer("/contact/del", cmd, this, onSend);
            }

            else
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Handles replies to send() requests. Sender and receiver must be known through user() and
        /// the echoed id must be the own user, otherwise the reply is ignored.
        /// </summary>
        protected void onSend(LGEvent e)
        {
            if (!isOpen() || !isOnline())
            {
                return;
            }
            LGSessionRequest r = e.m_data as LGSessionRequest;
            LGData msg = r.msg();
            int sid = msg.attrInt("contact.id");
            int mid = sid;
            int uid = msg.attrInt("contact.user");
            // The reply's text fields are URL-decoded here, the same as incoming messages.
            string text = LGCommon.urlDecode(msg.attrStr("contact.message"));
            string context = LGCommon.urlDecode(msg.attrStr("contact.context"));
            int relation = LGContact.relationInt(msg.attrStr("contact.type"));
            VELDETOUser session = VELDETOUser.lgUser(sid);
            if (session == null)
            {
                return;
            }
            VELDETOUser from = user(mid);
            if (from == null)
            {
                return;
            }
            VELDETOUser to = user(uid);
            if (to == null)
            {
                return;
            }
            if (m_user.m_id != session.m_id)
            {
                return;
            }
            LGData cmd = r.cmd();
            // The reply becomes a typeSend message keyed by the receiver, carrying the echoed
            // relation, and is added to history only on success.
            LGContactMessage message = LGContactMessage.message(m_user.m_id != from.m_id ? from.m_id.ToString() : to.m_id.ToString(), LGContactMessage.typeSend, "", from, to, text, context);
            message.m_relation = relation;

            if (!r.isError())
            {
                messageToHistory(message);
            }

            eventSend(eventName(), message, r.error());
        }

        /// <summary>
        /// Returns the first unread message in dictionary enumeration order without removing it, or
        /// null when none is stored.
        /// </summary>
        public LGContactMessage receive()
        {
            if (!isOpen() || !isOnline())
            {
                return null;
            }
            if (m_receiveUser.Count == 0)
            {
                return null;
            }
            var enumerator = m_receiveUser.GetEnumerator();
            LGContactMessage message = null;
            while (enumerator.MoveNext())
            {
                message = enumerator.Current.Value;
                return message;
            }
            return message;
        }

        /// <summary>
        /// Returns the unread message from the given user and removes it from the unread map. It
        /// returns null when there is none.
        /// </summary>
        public LGContactMessage receive(VELDETOUser user)
        {
            if (!isOpen() || !isOnline())
            {
                return null;
            }
            if (user == null)
            {
                return null;
            }
            if (m_receiveUser.Count == 0)
            {
                return null;
            }
            if (!m_receiveUser.ContainsKey(user.m_id))
            {
                return null;
            }
            LGContactMessage message = m_receiveUser[user.m_id];
            m_receiveUser.Remove(user.m_id);
            return message;
        }

        /// <summary>
        /// Asks the promotion endpoint, authenticated with the session key, for the "list_mobile"
        /// notification list.
        /// </summary>
        public bool notifyRequest()
        {
            if (!isOnline())
            {
                return false;
            }
            LGData cmd = LGData.lgData("data");
            cmd.nodeAdd("notify");
            cmd.attrAddStr("notify.cm", "list_mobile");
            cmd.attrAddStr("notify.key", LGApplication.app().session().key());
            var url = "https://" + LGSession.getUrlCgi() + "/promotion.php";
            LGApplication.app().session().httpSend(url, cmd, onNotifyRequestQuery);
            return true;
        }

        /// <summary>
        /// Parses the award and gift nodes of the reply into local lists. A transport error or a
        /// positive response error ends processing early.
        /// </summary>
        protected void onNotifyRequestQuery(LGEvent e)
        {
            logMsg("contacts: notify error= " + e.m_error.ToString());
            if (e.isError())
            {
                return;
            }
            LGHttpData hr = (e.m_data as LGHttpData);
            LGData r = hr.responseData();
            if (r.error() > 0)
            {
                return;
            }

            List<VELDETOUserAward> awards = new List<VELDETOUserAward>();
            LGData awardsList = r.node("notify.awards");
            for (int a = 0; a < awardsList.nodeCount(); a++)
            {
                VELDETOUserAward award = VELDETOUserAward.awardFromData(awardsList.node(a));
                awards.Add(award);
            }

            List<VELDETOUserGift> gifts = new List<VELDETOUserGift>();
            LGData giftsList = r.node("notify.gifts");
            for (int a = 0; a < giftsList.nodeCount(); a++)
            {
                VELDETOUserGift gift = VELDETOUserGift.giftFromData(giftsList.node(a));
                gifts.Add(gift);
            }
        }

        /// <summary>
        /// Collects the ids of all unread awards and sends them for approval.
        /// </summary>
        public bool notifyApproveAwards()
        {
            List<int> awards = new List<int>();
            var enumerator = m_receiveAward.GetEnumerator();
            while (enumerator.MoveNext())
            {
                LGContactMessage message = enumerator.Current.Value;
                awards.Add(message.m_award.m_id);
            }
            return notifyApproveAwards(awards);
        }

        /// <summary>
        /// Joins the ids with commas, for example [5, 9] gives "5,9", and posts an
        /// "add_approve_mobile" request. It returns false when offline or the list is empty.
        /// </summary>
        public bool notifyApproveAwards(List<int> awards)
        {
            if (!isOnline())
            {
                return false;
            }
            if (awards.Count == 0)
            {
                return false;
            }
            string awardids = "";
            var enumerator = awards.GetEnumerator();
            while (enumerator.MoveNext())
            {
                if (awardids.Length > 0)
                {
                    awardids += ",";
                }
                awardids += enumerator.Current.ToString();
            }
            LGData cmd = LGData.lgData("data");
            cmd.nodeAdd("notify");
            cmd.attrAddStr("notify.cm", "add_approve_mobile");
            cmd.attrAddStr("notify.key", LGApplication.app().session().key());
            cmd.node("notify").nodeAdd("award");
            cmd.node("notify").attrAddStr("award.ids", awardids);
            var url = "https://" + LGSession.getUrlCgi() + "/promotion.php";
            LGApplication.app().session().httpSend(url, cmd, onNotifyApproveAwards);
            return true;
        }

        /// <summary>
        /// Unread awards are cleared before the error check, so hasAwards() turns false after any
        /// reply, failed ones included.
        /// </summary>
        protected void onNotifyApproveAwards(LGEvent e)
        {
            logMsg("aprove awards error=" + e.m_error.ToString());
            m_receiveAward.Clear();
            if (e.isError())
            {
                return;
            }
            LGHttpData hr = (e.m_data as LGHttpData);
            LGData r = hr.responseData();
            long error = r.error();
        }

        /// <summary>
        /// Collects the ids of all unread gifts and sends them for approval.
        /// </summary>
        public bool notifyApproveGifts()
        {
            List<int> gifts = new List<int>();
            var enumerator = m_receiveGift.GetEnumerator();
            while (enumerator.MoveNext())
            {
                LGContactMessage message = enumerator.Current.Value;
                gifts.Add(message.m_gift.m_id);
            }
            return notifyApproveGifts(gifts);
        }

        /// <summary>
        /// Same request as notifyApproveAwards, with the ids placed under a "gift" node instead.
        /// </summary>
        public bool notifyApproveGifts(List<int> gifts)
        {
            if (!isOnline())
            {
                return false;
            }
            if (gifts.Count < 1)
            {
                return false;
            }
            string giftids = "";
            var enumerator = gifts.GetEnumerator();
            while (enumerator.MoveNext())
            {
                if (giftids.Length > 0)
                {
                    giftids += ",";
                }
                giftids += enumerator.Current.ToString();
            }
            LGData cmd = LGData.lgData("data");
            cmd.nodeAdd("notify");
            cmd.attrAddStr("notify.cm", "add_approve_mobile");
            cmd.attrAddStr("notify.key", LGApplication.app().session().key());
            cmd.node("notify").nodeAdd("gift");
            cmd.node("notify").attrAddStr("gift.ids", giftids);
            var url = "https://" + LGSession.getUrlCgi() + "/promotion.php";
            LGApplication.app().session().httpSend(url, cmd, onNotifyApproveGifts);
            return true;
        }

        /// <summary>
        /// Unread gifts are cleared before the error check, so hasGifts() turns false after any
        /// reply.
        /// </summary>
        protected void onNotifyApproveGifts(LGEvent e)
        {
            logMsg("aprove gifts error=" + e.m_error.ToString());
            m_receiveGift.Clear();
            if (e.isError())
            {
                return;
            }
            LGHttpData hr = (e.m_data as LGHttpData);
            LGData r = hr.responseData();
            long error = r.error();
        }

        /// <summary>
        /// Marks all user messages as read locally, without contacting the server.
        /// </summary>
        public void receiveMessages()
        {
            m_receiveUser.Clear();
        }

        /// <summary>
        /// Only starts the approval request. m_receiveAward is emptied when onNotifyApproveAwards
        /// runs.
        /// </summary>
        public void receiveAwards()
        {
            notifyApproveAwards();
        }

        /// <summary>
        /// Only starts the approval request. m_receiveGift is emptied when onNotifyApproveGifts
        /// runs.
        /// </summary>
        public void receiveGifts()
        {
            notifyApproveGifts();
        }

        /// <summary>
        /// True if any stored unread user message has m_new equal to 1 or -1.
        /// </summary>
        public bool hasMessages()
        {
            if (!isOpen() || !isOnline())
            {
                return false;
            }
            var enumerator = m_receiveUser.Values.GetEnumerator();
            while (enumerator.MoveNext())
            {
                LGContactMessage message = enumerator.Current;
                if (message.m_new == 1 || message.m_new == -1)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Counts senders with a new unread message. The map holds one message per sender, so a
        /// sender who wrote three times counts as 1.
        /// </summary>
        public int hasMessagesCt()
        {
            if (!isOpen() || !isOnline())
            {
                return 0;
            }
            int c = 0;
            var enumerator = m_receiveUser.Values.GetEnumerator();
            while (enumerator.MoveNext())
            {
                LGContactMessage message = enumerator.Current;
                if (message.m_new == 1 || message.m_new == -1)
                {
                    c++;
                }
            }
            return c;
        }

        public bool hasGameMessages()
        {
            return m_gameMessages;
        }

        /// <summary>
        /// True when open, online and at least one award is waiting for approval.
        /// </summary>
        public bool hasAwards()
        {
            if (!isOpen() || !isOnline())
            {
                return false;
            }
            if (m_receiveAward.Count == 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// True when open, online and at least one gift is waiting for approval.
        /// </summary>
        public bool hasGifts()
        {
            if (!isOpen() || !isOnline())
            {
                return false;
            }
            if (m_receiveGift.Count == 0)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Looks up a user in this order: the own user, then contacts, then ignored users. It
        /// returns null for anyone else. It dereferences m_user and the maps, so it needs the
        /// object to be open.
        /// </summary>
        public VELDETOUser user(int uid)
        {
            if (m_user.m_id == uid)
            {
                return m_user;
            }
            if (m_usersContact.ContainsKey(uid))
            {
                return m_usersContact[uid];
            }
            if (m_usersIgnore.ContainsKey(uid))
            {
                return m_usersIgnore[uid];
            }
            return null;
        }
    }
}
