/*
 * Provides the session's status queries, its failure entry points, proxy selection over two
 * parallel URL lists, and the handlers that the state machine m_state invokes at the start and end
 * of each named path or condition. Block, kill, drop, timeout, lost and interrupt record an error
 * code with pathFail, may send events, and then start either the close path or the lost path.
 * Begin handlers send a Try event only when pathIsRun confirms their path is running. End handlers
 * return while it still runs and otherwise act on the event's error. Failures escalate through the
 * handlers: a failed disconnect closes, a successful one starts reconnect, a failed reconnect
 * calls lost, and a failed lost path closes. The proxy methods share m_proxyId, where -1 means
 * nothing is selected and a valid value indexes both m_proxyUrlHttp and m_proxyUrlSock.
 */
using SELSALIO.Common;
using SELSALIO.Common.Events;

namespace SELSALIO.Modules.Session
{
    public partial class LGSession : LGObjectUpdate
    {
        /// <summary>
        /// Builds a URL-encoded text form of the session info, tagged with the caller's context. A
        /// null context leaves the context attribute out rather than adding an empty one.
        /// </summary>
        public string infoUrlParam(string context)
        {
            LGData param = info();

            // When info() yields nothing there is nothing to encode, so callers must be ready for
            // a null result instead of an empty string.
            if (param == null)
            {
                return null;
            }

            if (context != null)
            {
                // The attribute is added to the object info() returned before it is turned into
                // text, so the encoded result includes it.
                param.attrAddStr("context", context);
            }

            // The LGData text is URL-encoded so the whole structure can travel as one query
            // parameter value.
            return LGCommon.urlEncode(param.toString());
        }

        /// <summary>
        /// Upload URL for the session's own key. When no user is logged on (m_user not above zero)
        /// it returns null rather than building a URL from m_key.
        /// </summary>
        public string photoUrlUpload()
        {
            if (!isLogon())
            {
                return null;
            }

            return photoUrlUpload(m_key);
        }

        /// <summary>
        /// The explicit-key form skips the logon check, so it builds an upload URL for whatever key
        /// the caller passes.
        /// </summary>
        public string photoUrlUpload(string key)
        {
            return getDefaultPhotoUrlUpload(key);
        }

        /// <summary>
        /// Delete URL for the given images under the session's own key. It returns null when no
        /// user is logged on, and passes the images string through unchanged.
        /// </summary>
        public string photoUrlDel(string images)
        {
            if (!isLogon())
            {
                return null;
            }

            return photoUrlDel(m_key, images);
        }

        /// <summary>
        /// Explicit-key form with no logon check. It hands both arguments straight to the default
        /// delete URL builder.
        /// </summary>
        public string photoUrlDel(string key, string images)
        {
            return getDefaultPhotoUrlDel(key, images);
        }

        /// <summary>
        /// Reports a ban through the log and eventBan only. Unlike block, kill and drop, it records
        /// no failure code and starts no path, so the state machine stays where it was and the
        /// result is always true.
        /// </summary>
        public bool ban()
        {
            logMsg("user is baned", "red");
            eventSend(eventBan, this, 0);
            return true;
        }

        /// <summary>
        /// Block, kill and drop follow one sequence. Each records its own fixed failure code, sends
        /// its event, and then asks the state machine to start the close path. The result is false
        /// only when pathBegin refuses to start that path.
        /// </summary>
        public bool block()
        {
            logMsg("user is blocked", "red");
            // pathFail runs before both eventSend and pathBegin. Every failure entry point in this
            // class keeps that order.
            m_state.pathFail(11011);
            eventSend(eventBlock, this, 0);
            if (!m_state.pathBegin(m_ptClose))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Same sequence as block, with its own failure code and eventKill.
        /// </summary>
        public bool kill()
        {
            logMsg("user is killed", "red");
            m_state.pathFail(11012);
            eventSend(eventKill, this, 0);
            if (!m_state.pathBegin(m_ptClose))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Same sequence as block, with its own failure code and eventDrop.
        /// </summary>
        public bool drop()
        {
            logMsg("user is droped", "red");
            m_state.pathFail(11013);
            eventSend(eventDrop, this, 0);
            if (!m_state.pathBegin(m_ptClose))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// freeze selects only the log text. The failure code, eventTimeout and the close path are
        /// identical for a freeze and a plain timeout.
        /// </summary>
        public bool timeout(bool freeze)
        {
            m_state.pathFail(11014);
            if (freeze)
            {
                logMsg("user is freezed", "red");
            }
            else
            {
                logMsg("user is timeouted", "red");
            }

            eventSend(eventTimeout, this, 0);
            if (!m_state.pathBegin(m_ptClose))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Forwards an incoming message by sending eventMessage with the message itself as sender,
        /// not this session. It changes no state and always returns true.
        /// </summary>
        public bool message(LGData message)
        {
            eventSend(eventMessage, message, 0);
            return true;
        }

        /// <summary>
        /// Uses 3 as the default failure code, the same default the parameterless interrupt uses.
        /// </summary>
        public bool lost()
        {
            return lost(3);
        }

        /// <summary>
        /// Unlike the close-bound entry points, this one starts m_ptLost. The lost end handler
        /// starts closing only when that path finishes with an error.
        /// </summary>
        public bool lost(long error)
        {
            logMsg("session is lost", "red");
            // The long code is narrowed to int for pathFail, so only values within int range reach
            // it unchanged.
            m_state.pathFail((int)error);

            // Listeners always receive LGError.errorSessionLost whatever code was passed in. The
            // caller's code reaches only pathFail.
            eventSend(eventLost, this, LGError.errorSessionLost);
            if (!m_state.pathBegin(m_ptLost))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Parameterless form: failure code 3, no events, straight to the close path.
        /// </summary>
        public bool interrupt()
        {
            return interrupt(3);
        }

        /// <summary>
        /// Silent form: records the code and starts the close path without sending any event.
        /// </summary>
        public bool interrupt(long error)
        {
            m_state.pathFail((int)error);
            if (!m_state.pathBegin(m_ptClose))
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// event1 receives the full long code, while pathFail receives the int-narrowed copy. The
        /// close path starts only after the event is sent.
        /// </summary>
        public bool interrupt(long error, string event1)
        {
            m_state.pathFail((int)error);
            eventSend(event1, this, error);
            if (!m_state.pathBegin(m_ptClose))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Two-event form used by the end handlers below, for example eventCreate then eventOpen
        /// after a failed logon, or eventSleep then eventExpire after a failed sleep. Both events
        /// carry the same code and are sent in argument order before the close path starts.
        /// </summary>
        public bool interrupt(long error, string event1, string event2)
        {
            m_state.pathFail((int)error);
            eventSend(event1, this, error);
            eventSend(event2, this, error);
            if (!m_state.pathBegin(m_ptClose))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Reads the m_open flag directly and does not consult the state machine's current state.
        /// </summary>
        public bool isOpen()
        {
            return m_open;
        }

        /// <summary>
        /// All three must hold: the open flag, a logged-on user and m_valid. For example, an open
        /// session whose m_user is 0 is not valid.
        /// </summary>
        public bool isValid()
        {
            return isOpen() && isLogon() && m_valid == true;
        }

        /// <summary>
        /// Logon is judged by the user id alone. Any id above zero counts, so both zero and
        /// negative ids mean logged out.
        /// </summary>
        public bool isLogon()
        {
            return m_user > 0;
        }

        public bool isGuest()
        {
            return m_guest;
        }

        /// <summary>
        /// Active means the state machine's current state is m_stOpen. This is tracked separately
        /// from the m_open flag that isOpen reports.
        /// </summary>
        public bool isActive()
        {
            return m_state.stateIsCurrent(m_stOpen);
        }

        /// <summary>
        /// With no socket the session counts as disconnected. Otherwise the socket's own isConnect
        /// decides.
        /// </summary>
        public bool isConnect()
        {
            if (m_socket == null)
            {
                return false;
            }

            return m_socket.isConnect();
        }

        public bool isSleep()
        {
            return m_state.stateIsCurrent(m_stSleep);
        }

        /// <summary>
        /// Expired when the session is closed, has no logged-on user, or has slept longer than
        /// m_sleepTimeout. A m_sleepTime of zero or less turns the time test off. Example: with
        /// m_sleepTime 1000 and m_sleepTimeout 300, at now 1300 the gap is 300 and the session is
        /// not expired. At 1301 the gap is 301 and it is expired, because the comparison is strict.
        /// </summary>
        public bool isExpire()
        {
            if (!isOpen())
            {
                return true;
            }

            if (!isLogon())
            {
                return true;
            }

            if (m_sleepTime > 0 && ((LGCommon.now() - m_sleepTime) > m_sleepTimeout))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// These flags and the period are read straight from fields. Nothing here recomputes them.
        /// </summary>
        public bool isEmergency()
        {
            return m_emergencyShow;
        }

        public bool isAnnounce()
        {
            return m_announceShow;
        }

        public long announcePeriod()
        {
            return m_announcePeriod;
        }



        // ==================================================================
        // PROXY LOGIC METHODS : BEGIN
        // ==================================================================
        protected long proxySelect()
        {
            // With no HTTP URLs the selection is cleared to -1. Storing it, not only returning it,
            // makes proxyUrlHttp and proxyUrlSock return empty strings and isProxySelect return
            // false afterwards.
            if (m_proxyUrlHttp.Count == 0)
            {
                m_proxyId = -1;
                logMsg("proxy selected id = '" + m_proxyId.ToString() + "'");
                return m_proxyId;
            }

            // A random choice needs at least two HTTP URLs and a socket URL for each one. With a
            // single URL, or lists of unequal length, the index falls back to 0.
            if ((m_proxyUrlHttp.Count > 1)
                && (m_proxyUrlHttp.Count == m_proxyUrlSock.Count))
            {
                int proxy_next_id = -1;

                // Up to 20 draws are made. The loop stops at the first index that is in range and
                // differs from the current m_proxyId.
                for (int i = 0; i < 20; i++)
                {
                    // The upper bound passed is Count. The range test that follows rejects a draw
                    // equal to Count in case that bound is inclusive.
                    proxy_next_id = LGCommon.getRnd(0, m_proxyUrlHttp.Count);

                    if ((proxy_next_id != m_proxyId)
                        && (proxy_next_id >= 0)
                        && (proxy_next_id < m_proxyUrlHttp.Count))
                    {
                        break;
                    }
                }

                // The last draw is assigned even when all 20 were rejected, so it may equal the
                // old index or lie out of range. The clamp below catches the out-of-range case.
                m_proxyId = proxy_next_id;
            }
            else
            {
                m_proxyId = 0;
            }

            // Final clamp: an index outside either list becomes 0. After this point the result is
            // 0 or more whenever the HTTP list is non-empty.
            if ((m_proxyId >= m_proxyUrlHttp.Count)
                || (m_proxyId >= m_proxyUrlSock.Count)
                || (m_proxyId < 0))
            {
                m_proxyId = 0;
            }

            logMsg("proxy selected id = '" + m_proxyId.ToString() + "' name = " + m_proxyUrlHttp[m_proxyId].Substring(8, 3));

            return m_proxyId;
        }

        /// <summary>
        /// Returns -1 at once for an empty HTTP list. Otherwise it returns whichever index remains
        /// after the retries below.
        /// </summary>
        protected long proxySelectNotCurrent()
        {
            if (m_proxyUrlHttp.Count == 0)
            {
                m_proxyId = -1;
                logMsg("proxy selected id = '" + m_proxyId.ToString() + "'");
                return m_proxyId;
            }

            // Keeps calling proxySelect until the index differs from the one held at entry, giving
            // up after 20 calls. With one URL, proxySelect always yields 0, so all 20 calls run
            // and the same index is returned.
            for (int previous = m_proxyId, tryy = 0;
                (tryy < 20) && (m_proxyId == previous);
                tryy++)
            {
                proxySelect();
            }

            return m_proxyId;
        }

        /// <summary>
        /// Selects the proxy whose HTTP and socket URLs both equal the given pair. It returns that
        /// index, or -1 when the configuration is empty or no pair matches.
        /// </summary>
        protected long proxySelect(string proxyUrlHttp, string proxyUrlSock)
        {
            logMsg("proxy selecting '" + proxyUrlHttp + "' and '" + proxyUrlSock + "'");

            if (m_proxyUrlHttp.Count == 0)
            {
                m_proxyId = -1;
                logMsg("cant select proxy - no proxy urls in config");
                return m_proxyId;
            }

            // Only indexes present in both lists are compared, and the first matching pair wins if
            // the lists hold duplicates. The == comparison on strings is exact and case-sensitive.
            for (int iter = 0; ((iter < m_proxyUrlHttp.Count) && (iter < m_proxyUrlSock.Count)); iter++)
            {
                if ((m_proxyUrlHttp[iter] == proxyUrlHttp)
                    && (m_proxyUrlSock[iter] == proxyUrlSock))
                {
                    m_proxyId = iter;
                    logMsg("proxy selected id = '" + m_proxyId.ToString() + "'");
                    return m_proxyId;
                }
            }

            // A failed lookup clears the selection to -1 rather than leaving the previous proxy
            // selected.
            m_proxyId = -1;
            logMsg("cant select proxy - no appropriate urls");
            return m_proxyId;
        }

        /// <summary>
        /// Returns the empty string, not null, when the index is negative or past the end of the
        /// HTTP list. Only this list's bounds are checked.
        /// </summary>
        protected string proxyUrlHttp()
        {
            if ((m_proxyId < 0)
                || (m_proxyId >= m_proxyUrlHttp.Count))
            {
                return "";
            }

            return m_proxyUrlHttp[m_proxyId];
        }

        /// <summary>
        /// Socket counterpart of proxyUrlHttp. It returns an empty string when the index is outside
        /// the socket list.
        /// </summary>
        protected string proxyUrlSock()
        {
            if ((m_proxyId < 0)
                || (m_proxyId >= m_proxyUrlSock.Count))
            {
                return "";
            }

            return m_proxyUrlSock[m_proxyId];
        }

        /// <summary>
        /// True only when m_proxyId indexes both lists. This is stricter than either URL getter,
        /// each of which checks only its own list.
        /// </summary>
        protected bool isProxySelect()
        {
            if (m_proxyId < 0)
            {
                return false;
            }

            if ((m_proxyId >= m_proxyUrlHttp.Count)
                || (m_proxyId >= m_proxyUrlSock.Count))
            {
                return false;
            }

            return true;
        }
        // ==================================================================
        // PROXY LOGIC METHODS : END
        // ==================================================================



        // ==================================================================
        // SESSION CLOSE : BEGIN
        // ==================================================================
        protected void onEventCloseBegin(LGEvent e)
        {
            // The cast needs the event to come from the state machine. Any other sender type
            // throws InvalidCastException before anything is logged.
            var stateMachine = (LGStateMachine2)e.m_sender;
            // Log format shared by every handler: current state, current path and next state,
            // followed by the name of the event that caused the call.
            logMsg("STATEMACHINE("+stateMachine.stateCurrent()+")--("+stateMachine.pathCurrent()+")--("+stateMachine.stateNext()+")-> " + e.m_name);
            // The close handlers only poll pathIsRun and discard its result. Unlike the other
            // paths, they send no Try event and start nothing further.
            stateMachine.pathIsRun(m_ptClose);
        }
        /// <summary>
        /// Mirror of the close begin handler. The close end likewise sends no outcome event.
        /// </summary>
        protected void onEventCloseEnd(LGEvent e)
        {
            var stateMachine = (LGStateMachine2)e.m_sender;
            logMsg("STATEMACHINE("+stateMachine.stateCurrent()+")--("+stateMachine.pathCurrent()+")--("+stateMachine.stateNext()+")-> " + e.m_name);
            stateMachine.pathIsRun(m_ptClose);
        }



        // ==================================================================
        // SESSION LIFELINE LAST : BEGIN
        // ==================================================================
        /// <summary>
        ///     Call on sessionLost.
        /// </summary>
        protected void onEventLastBegin(LGEvent e)
        {
            var stateMachine = (LGStateMachine2)e.m_sender;
            logMsg("STATEMACHINE("+stateMachine.stateCurrent()+")--("+stateMachine.pathCurrent()+")--("+stateMachine.stateNext()+")-> " + e.m_name);
            // As in every begin handler, the Try event is sent only if pathIsRun reports this
            // handler's path as running.
            if (!stateMachine.pathIsRun(m_ptLast))
            {
                return;
            }

            eventSend(eventLastTry, this, 0);
        }

        /// <summary>
        ///     Call on event FINISH inside FLOW LAST.
        /// </summary>
        protected void onEventLastEnd(LGEvent e)
        {
            var stateMachine = (LGStateMachine2)e.m_sender;
            logMsg("STATEMACHINE("+stateMachine.stateCurrent()+")--("+stateMachine.pathCurrent()+")--("+stateMachine.stateNext()+")-> " + e.m_name);
            // End handlers invert the begin test: while the path still runs they do nothing, and
            // only after it stops do they act on the outcome.
            if (stateMachine.pathIsRun(m_ptLast))
            {
                return;
            }

            // eventLast is sent only on error and with a null sender. The close path then starts
            // whether the last attempt failed or succeeded.
            if (e.isError())
            {
                eventSend(eventLast, null, e.m_error);
            }
            m_state.pathBegin(m_ptClose);
        }



        // ==================================================================
        // SESSION LIFELINE REMIND : BEGIN
        // ==================================================================
        /// <summary>
        ///     Call on event REMIND inside FLOW OPEN.
        /// </summary>
        protected void onEventRemindBegin(LGEvent e)
        {
            var stateMachine = (LGStateMachine2)e.m_sender;
            logMsg("STATEMACHINE("+stateMachine.stateCurrent()+")--("+stateMachine.pathCurrent()+")--("+stateMachine.stateNext()+")-> " + e.m_name);
            if (!stateMachine.pathIsRun(m_ptRemind))
            {
                return;
            }

            // eventRemindTry is the only signal this handler gives. What happens during the remind
            // flow is left to its listeners.
            eventSend(eventRemindTry, this, 0);
        }

        /// <summary>
        ///     Call on event FINISH inside FLOW REMIND.
        /// </summary>
        protected void onEventRemindEnd(LGEvent e)
        {
            var stateMachine = (LGStateMachine2)e.m_sender;
            logMsg("STATEMACHINE("+stateMachine.stateCurrent()+")--("+stateMachine.pathCurrent()+")--("+stateMachine.stateNext()+")-> " + e.m_name);
            if (stateMachine.pathIsRun(m_ptRemind))
            {
                return;
            }

            // Remind always reports its result, carrying e.m_error, and always closes afterwards.
            // Success and failure differ only in the code the event carries.
            eventSend(eventRemind, this, e.m_error);
            m_state.pathBegin(m_ptClose);
        }



        // ==================================================================
        // SESSION LIFELINE SECRET : BEGIN
        // ==================================================================
        /// <summary>
        ///     Call on event SECRET inside FLOW OPEN.
        /// </summary>
        protected void onEventSecretBegin(LGEvent e)
        {
            var stateMachine = (LGStateMachine2)e.m_sender;
            logMsg("STATEMACHINE("+stateMachine.stateCurrent()+")--("+stateMachine.pathCurrent()+")--("+stateMachine.stateNext()+")-> " + e.m_name);
            if (!stateMachine.pathIsRun(m_ptSecret))
            {
                return;
            }

            eventSend(eventSecretTry, this, 0);
        }

        /// <summary>
        ///     Call on event FINISH inside FLOW SECRET.
        /// </summary>
        protected void onEventSecretEnd(LGEvent e)
        {
            var stateMachine = (LGStateMachine2)e.m_sender;
            logMsg("STATEMACHINE("+stateMachine.stateCurrent()+")--("+stateMachine.pathCurrent()+")--("+stateMachine.stateNext()+")-> " + e.m_name);
            if (stateMachine.pathIsRun(m_ptSecret))
            {
                return;
            }

            // Same ending as remind: an outcome event with the error code, then the close path in
            // every case.
            eventSend(eventSecret, this, e.m_error);
            m_state.pathBegin(m_ptClose);
        }



        // ==================================================================
        // SESSION LIFELINE REGISTER : BEGIN
        // ==================================================================
        /// <summary>
        ///     Call on event REGISTER inside FLOW OPEN.
        /// </summary>
        protected void onEventRegisterBegin(LGEvent e)
        {
            var stateMachine = (LGStateMachine2)e.m_sender;
            logMsg("STATEMACHINE("+stateMachine.stateCurrent()+")--("+stateMachine.pathCurrent()+")--("+stateMachine.stateNext()+")-> " + e.m_name);
            if (!stateMachine.pathIsRun(m_ptRegister))
            {
                return;
            }

            // Registration sends eventCreateTry, the same Try event every logon variant below
            // sends. The event name alone does not show which flow started it.
            eventSend(eventCreateTry, this, 0);
        }

        /// <summary>
        ///     Call on event FINISH inside FLOW REGISTER.
        /// </summary>
        protected void onEventRegisterEnd(LGEvent e)
        {
            var stateMachine = (LGStateMachine2)e.m_sender;
            logMsg("STATEMACHINE("+stateMachine.stateCurrent()+")--("+stateMachine.pathCurrent()+")--("+stateMachine.stateNext()+")-> " + e.m_name);
            if (stateMachine.pathIsRun(m_ptRegister))
            {
                return;
            }

            // Only failure is handled here. interrupt records the code, sends eventCreate then
            // eventOpen with it, and starts the close path. On success this handler does nothing
            // further.
            if (e.isError())
            {
                interrupt(e.m_error, eventCreate, eventOpen);
            }
        }



        // ==================================================================
        // SESSION LIFELINE LOGON GUEST : BEGIN
        // ==================================================================
        /// <summary>
        ///     Call on event LOGON__GUEST inside FLOW OPEN.
        /// </summary>
        protected void onEventLogonGuestBegin(LGEvent e)
        {
            var stateMachine = (LGStateMachine2)e.m_sender;
            logMsg("STATEMACHINE("+stateMachine.stateCurrent()+")--("+stateMachine.pathCurrent()+")--("+stateMachine.stateNext()+")-> " + e.m_name);
            if (!stateMachine.pathIsRun(m_ptLogonGuest))
            {
                return;
            }

            // The guest logon also begins with eventCreateTry.
            eventSend(eventCreateTry, this, 0);
        }

        /// <summary>
        ///     Call on event FINISH inside FLOW LOGON__GUEST.
        /// </summary>
        protected void onEventLogonGuestEnd(LGEvent e)
        {
            var stateMachine = (LGStateMachine2)e.m_sender;
            logMsg("STATEMACHINE("+stateMachine.stateCurrent()+")--("+stateMachine.pathCurrent()+")--("+stateMachine.stateNext()+")-> " + e.m_name);
            if (stateMachine.pathIsRun(m_ptLogonGuest))
            {
                return;
            }

            if (e.isError())
            {
                // A failed guest logon ends the open attempt exactly as a failed registration
                // does.
                interrupt(e.m_error, eventCreate, eventOpen);
            }
        }



        // ==================================================================
        // SESSION LIFELINE LOGON QUICK : BEGIN
        // ==================================================================
        /// <summary>
        ///     Call on event LOGON__QUICK inside FLOW OPEN.
        /// </summary>
        protected void onEventLogonQuickBegin(LGEvent e)
        {
            var stateMachine = (LGStateMachine2)e.m_sender;
            logMsg("STATEMACHINE("+stateMachine.stateCurrent()+")--("+stateMachine.pathCurrent()+")--("+stateMachine.stateNext()+")-> " + e.m_name);
            if (!stateMachine.pathIsRun(m_ptLogonQuick))
            {
                return;
            }

            // The quick logon follows the same begin pattern as registration.
            eventSend(eventCreateTry, this, 0);
        }

        /// <summary>
        ///     Call on event FINISH inside FLOW LOGON__QUICK.
        /// </summary>
        protected void onEventLogonQuickEnd(LGEvent e)
        {
            var stateMachine = (LGStateMachine2)e.m_sender;
            logMsg("STATEMACHINE("+stateMachine.stateCurrent()+")--("+stateMachine.pathCurrent()+")--("+stateMachine.stateNext()+")-> " + e.m_name);
            if (stateMachine.pathIsRun(m_ptLogonQuick))
            {
                return;
            }

            if (e.isError())
            {
                // e.m_error goes to pathFail narrowed to int, and unchanged to both eventCreate
                // and eventOpen.
                interrupt(e.m_error, eventCreate, eventOpen);
            }
        }



        // ==================================================================
        // SESSION LIFELINE LOGON EXTERNAL : BEGIN
        // ==================================================================
        /// <summary>
        ///     Call on event LOGON__EXTERNAL inside FLOW OPEN.
        /// </summary>
        protected void onEventLogonExternalBegin(LGEvent e)
        {
            var stateMachine = (LGStateMachine2)e.m_sender;
            logMsg("STATEMACHINE("+stateMachine.stateCurrent()+")--("+stateMachine.pathCurrent()+")--("+stateMachine.stateNext()+")-> " + e.m_name);
            if (!stateMachine.pathIsRun(m_ptLogonExternal))
            {
                return;
            }

            eventSend(eventCreateTry, this, 0);
        }

        /// <summary>
        ///     Call on event FINISH inside FLOW LOGON__EXTERNAL.
        /// </summary>
        protected void onEventLogonExternalEnd(LGEvent e)
        {
            var stateMachine = (LGStateMachine2)e.m_sender;
            logMsg("STATEMACHINE("+stateMachine.stateCurrent()+")--("+stateMachine.pathCurrent()+")--("+stateMachine.stateNext()+")-> " + e.m_name);
            if (stateMachine.pathIsRun(m_ptLogonExternal))
            {
                return;
            }

            // A successful external logon needs no action in this handler, which reacts to failure
            // only.
            if (e.isError())
            {
                interrupt(e.m_error, eventCreate, eventOpen);
            }
        }



        // ==================================================================
        // SESSION LIFELINE LOGON SECRET : BEGIN
        // ==================================================================
        /// <summary>
        ///     Call on event LOGON__SECRET inside FLOW OPEN.
        /// </summary>
        protected void onEventLogonSecretBegin(LGEvent e)
        {
            var stateMachine = (LGStateMachine2)e.m_sender;
            logMsg("STATEMACHINE("+stateMachine.stateCurrent()+")--("+stateMachine.pathCurrent()+")--("+stateMachine.stateNext()+")-> " + e.m_name);
            if (!stateMachine.pathIsRun(m_ptLogonSecret))
            {
                return;
            }

            eventSend(eventCreateTry, this, 0);
        }

        /// <summary>
        ///     Call on event FINISH inside FLOW LOGON__SECRET.
        /// </summary>
        protected void onEventLogonSecretEnd(LGEvent e)
        {
            var stateMachine = (LGStateMachine2)e.m_sender;
            logMsg("STATEMACHINE("+stateMachine.stateCurrent()+")--("+stateMachine.pathCurrent()+")--("+stateMachine.stateNext()+")-> " + e.m_name);
            if (stateMachine.pathIsRun(m_ptLogonSecret))
            {
                return;
            }

            if (e.isError())
            {
                // A failed secret logon closes the session the same way as the other logon flows.
                interrupt(e.m_error, eventCreate, eventOpen);
            }
        }



        // ==================================================================
        // SESSION LIFELINE LOGON SESSION : BEGIN
        // ==================================================================
        /// <summary>
        ///     Call on event LOGON__SESSION inside FLOW OPEN.
        /// </summary>
        protected void onEventLogonSessionBegin(LGEvent e)
        {
            var stateMachine = (LGStateMachine2)e.m_sender;
            logMsg("STATEMACHINE("+stateMachine.stateCurrent()+")--("+stateMachine.pathCurrent()+")--("+stateMachine.stateNext()+")-> " + e.m_name);
            if (!stateMachine.pathIsRun(m_ptLogonSession))
            {
                return;
            }

            // Restoring by session also starts with the shared eventCreateTry.
            eventSend(eventCreateTry, this, 0);
        }

        /// <summary>
        ///     Call on event FINISH inside FLOW LOGON__SESSION.
        /// </summary>
        protected void onEventLogonSessionEnd(LGEvent e)
        {
            var stateMachine = (LGStateMachine2)e.m_sender;
            logMsg("STATEMACHINE("+stateMachine.stateCurrent()+")--("+stateMachine.pathCurrent()+")--("+stateMachine.stateNext()+")-> " + e.m_name);
            if (stateMachine.pathIsRun(m_ptLogonSession))
            {
                return;
            }

            if (e.isError())
            {
                // The logon-by-session failure uses the same event pair and close path as the
                // other logon flows.
                interrupt(e.m_error, eventCreate, eventOpen);
            }
        }



        // ==================================================================
        // SESSION LIFELINE LOGON LIVEGAMES : BEGIN
        // ==================================================================
        /// <summary>
        ///     Call on event LOGON__LIVEGAMES inside FLOW OPEN.
        /// </summary>
        protected void onEventLogonGalviraBegin(LGEvent e)
        {
            var stateMachine = (LGStateMachine2)e.m_sender;
            logMsg("STATEMACHINE("+stateMachine.stateCurrent()+")--("+stateMachine.pathCurrent()+")--("+stateMachine.stateNext()+")-> " + e.m_name);
            if (!stateMachine.pathIsRun(m_ptLogonGalvira))
            {
                return;
            }

            // This logon flow sends the same Try event as every other logon variant.
            eventSend(eventCreateTry, this, 0);
        }

        /// <summary>
        ///     Call on event FINISH inside FLOW LOGON__LIVEGAMES.
        /// </summary>
        protected void onEventLogonGalviraEnd(LGEvent e)
        {
            var stateMachine = (LGStateMachine2)e.m_sender;
            logMsg("STATEMACHINE("+stateMachine.stateCurrent()+")--("+stateMachine.pathCurrent()+")--("+stateMachine.stateNext()+")-> " + e.m_name);
            if (stateMachine.pathIsRun(m_ptLogonGalvira))
            {
                return;
            }

            if (e.isError())
            {
                // Failure here also goes through the two-event interrupt, with the flow's own
                // error code.
                interrupt(e.m_error, eventCreate, eventOpen);
            }
        }



        // ==================================================================
        // SESSION LIFELINE LOGON GAMECENTER : BEGIN
        // ==================================================================
        /// <summary>
        ///     Call on event LOGON__GAMECENTER inside FLOW OPEN.
        /// </summary>
        protected void onEventLogonGamecenterBegin(LGEvent e)
        {
            var stateMachine = (LGStateMachine2)e.m_sender;
            logMsg("STATEMACHINE("+stateMachine.stateCurrent()+")--("+stateMachine.pathCurrent()+")--("+stateMachine.stateNext()+")-> " + e.m_name);
            if (!stateMachine.pathIsRun(m_ptLogonGamecenter))
            {
                return;
            }

            eventSend(eventCreateTry, this, 0);
        }

        /// <summary>
        ///     Call on event FINISH inside FLOW LOGON__GAMECENTER.
        /// </summary>
        protected void onEventLogonGamecenterEnd(LGEvent e)
        {
            var stateMachine = (LGStateMachine2)e.m_sender;
            logMsg("STATEMACHINE("+stateMachine.stateCurrent()+")--("+stateMachine.pathCurrent()+")--("+stateMachine.stateNext()+")-> " + e.m_name);
            if (stateMachine.pathIsRun(m_ptLogonGamecenter))
            {
                return;
            }

            if (e.isError())
            {
                // Game-center logon failures are handled identically to the other logon flows.
                interrupt(e.m_error, eventCreate, eventOpen);
            }
        }



        // ==================================================================
        // SESSION LIFELINE LOGON LAST : BEGIN
        // ==================================================================
        /// <summary>
        ///     Call on event LOGON__LAST inside FLOW OPEN.
        /// </summary>
        protected void onEventLogonLastBegin(LGEvent e)
        {
            var stateMachine = (LGStateMachine2)e.m_sender;
            logMsg("STATEMACHINE("+stateMachine.stateCurrent()+")--("+stateMachine.pathCurrent()+")--("+stateMachine.stateNext()+")-> " + e.m_name);
            if (!stateMachine.pathIsRun(m_ptLogonLast))
            {
                return;
            }

            // The logon-last flow starts with eventCreateTry like the others.
            eventSend(eventCreateTry, this, 0);
        }

        /// <summary>
        ///     Call on event FINISH inside FLOW LOGON__LAST.
        /// </summary>
        protected void onEventLogonLastEnd(LGEvent e)
        {
            var stateMachine = (LGStateMachine2)e.m_sender;
            logMsg("STATEMACHINE("+stateMachine.stateCurrent()+")--("+stateMachine.pathCurrent()+")--("+stateMachine.stateNext()+")-> " + e.m_name);
            if (stateMachine.pathIsRun(m_ptLogonLast))
            {
                return;
            }

            if (e.isError())
            {
                // Failure closes the session with eventCreate and eventOpen carrying the flow's
                // error code.
                interrupt(e.m_error, eventCreate, eventOpen);
            }
        }



        // ==================================================================
        // SESSION LIFELINE SHUTDOWN : BEGIN
        // ==================================================================
        /// <summary>
        ///     Call on event SHUTDOWN inside FLOW OPEN.
        /// </summary>
        protected void onEventShutdownBegin(LGEvent e)
        {
            var stateMachine = (LGStateMachine2)e.m_sender;
            logMsg("STATEMACHINE("+stateMachine.stateCurrent()+")--("+stateMachine.pathCurrent()+")--("+stateMachine.stateNext()+")-> " + e.m_name);
            if (!stateMachine.pathIsRun(m_ptShutdown))
            {
                return;
            }

            // eventShutdownTry asks listeners to carry out the shutdown flow.
            eventSend(eventShutdownTry, this, 0);
        }

        /// <summary>
        ///     Call on event FINISH inside FLOW SHUTDOWN.
        /// </summary>
        protected void onEventShutdownEnd(LGEvent e)
        {
            var stateMachine = (LGStateMachine2)e.m_sender;
            logMsg("STATEMACHINE("+stateMachine.stateCurrent()+")--("+stateMachine.pathCurrent()+")--("+stateMachine.stateNext()+")-> " + e.m_name);
            if (stateMachine.pathIsRun(m_ptShutdown))
            {
                return;
            }

            // eventShutdown is sent on success and failure alike, carrying e.m_error. Only a
            // failure goes on to lost, which passes that code to pathFail and starts the lost path
            // instead of the close path.
            eventSend(eventShutdown, this, e.m_error);
            if (e.isError())
            {
                lost(e.m_error);
            }
        }
        // ==================================================================
        // SESSION LIFELINE : END
        // ==================================================================



        // ==================================================================
        // SESSION CYCLE SLEEP : BEGIN
        // ==================================================================
        /// <summary>
        ///     Call on event SLEEP inside FLOW OPEN.
        /// </summary>
        protected void onEventSleepBegin(LGEvent e)
        {
            var stateMachine = (LGStateMachine2)e.m_sender;
            logMsg("STATEMACHINE("+stateMachine.stateCurrent()+")--("+stateMachine.pathCurrent()+")--("+stateMachine.stateNext()+")-> " + e.m_name);
            if (!stateMachine.pathIsRun(m_ptSleep))
            {
                return;
            }

            // eventSleepTry is the same Try event that the continue-sleep flow sends.
            eventSend(eventSleepTry, this, 0);
        }

        /// <summary>
        ///     Call on event FINISH inside FLOW SLEEP.
        /// </summary>
        protected void onEventSleepEnd(LGEvent e)
        {
            var stateMachine = (LGStateMachine2)e.m_sender;
            logMsg("STATEMACHINE("+stateMachine.stateCurrent()+")--("+stateMachine.pathCurrent()+")--("+stateMachine.stateNext()+")-> " + e.m_name);
            if (stateMachine.pathIsRun(m_ptSleep))
            {
                return;
            }

            if (e.isError())
            {
                // The fixed code LGError.errorSessionSleep replaces e.m_error here. Listeners get
                // eventSleep then eventExpire before the close path starts.
                interrupt(LGError.errorSessionSleep, eventSleep, eventExpire);
            }
        }



        // ==================================================================
        // SESSION CYCLE SLEEP_CONTINUE : BEGIN
        // ==================================================================
        /// <summary>
        ///     Call on event SLEEP_CONTINUE inside FLOW OPEN.
        /// </summary>
        protected void onEventSleepContinueBegin(LGEvent e)
        {
            var stateMachine = (LGStateMachine2)e.m_sender;
            logMsg("STATEMACHINE("+stateMachine.stateCurrent()+")--("+stateMachine.pathCurrent()+")--("+stateMachine.stateNext()+")-> " + e.m_name);
            if (!stateMachine.pathIsRun(m_ptSleepContinue))
            {
                return;
            }

            // A continued sleep reuses eventSleepTry, so the same listeners handle the first sleep
            // and its continuation.
            eventSend(eventSleepTry, this, 0);
        }

        /// <summary>
        ///     Call on event FINISH inside FLOW SLEEP_CONTINUE.
        /// </summary>
        protected void onEventSleepContinueEnd(LGEvent e)
        {
            var stateMachine = (LGStateMachine2)e.m_sender;
            logMsg("STATEMACHINE("+stateMachine.stateCurrent()+")--("+stateMachine.pathCurrent()+")--("+stateMachine.stateNext()+")-> " + e.m_name);
            if (stateMachine.pathIsRun(m_ptSleepContinue))
            {
                return;
            }

            if (e.isError())
            {
                // Fails exactly like the first sleep, with the same fixed code and the same two
                // events.
                interrupt(LGError.errorSessionSleep, eventSleep, eventExpire);
            }
        }



        // ==================================================================
        // SESSION CYCLE WAKE : BEGIN
        // ==================================================================
        /// <summary>
        ///     Call on event WAKE inside FLOW OPEN.
        /// </summary>
        protected void onEventWakeBegin(LGEvent e)
        {
            var stateMachine = (LGStateMachine2)e.m_sender;
            logMsg("STATEMACHINE("+stateMachine.stateCurrent()+")--("+stateMachine.pathCurrent()+")--("+stateMachine.stateNext()+")-> " + e.m_name);
            if (!stateMachine.pathIsRun(m_ptWake))
            {
                return;
            }

            // eventWakeTry starts the wake flow.
            eventSend(eventWakeTry, this, 0);
        }

        /// <summary>
        ///     Call on event FINISH inside FLOW WAKE.
        /// </summary>
        protected void onEventWakeEnd(LGEvent e)
        {
            var stateMachine = (LGStateMachine2)e.m_sender;
            logMsg("STATEMACHINE("+stateMachine.stateCurrent()+")--("+stateMachine.pathCurrent()+")--("+stateMachine.stateNext()+")-> " + e.m_name);
            if (stateMachine.pathIsRun(m_ptWake))
            {
                return;
            }

            if (e.isError())
            {
                // errorSessionSleepWhileWake is the one wake failure that does not end the
                // session. It is passed on through eventWake and no path is started. Any other
                // wake failure becomes errorSessionWake with eventWake and eventExpire, followed
                // by the close path.
                if (e.m_error == LGError.errorSessionSleepWhileWake)
                {
                    eventSend(eventWake, this, LGError.errorSessionSleepWhileWake);
                }
                else
                {
                    interrupt(LGError.errorSessionWake, eventWake, eventExpire);
                }
            }
        }



        // ==================================================================
        // SESSION CYCLE DISCONNECT : BEGIN
        // ==================================================================
        /// <summary>
        ///     Call on event DISCONNECT inside FLOW OPEN.
        /// </summary>
        protected void onEventDisconnectBegin(LGEvent e)
        {
            var stateMachine = (LGStateMachine2)e.m_sender;
            logMsg("STATEMACHINE("+stateMachine.stateCurrent()+")--("+stateMachine.pathCurrent()+")--("+stateMachine.stateNext()+")-> " + e.m_name);
            if (!stateMachine.pathIsRun(m_ptDisconnect))
            {
                return;
            }

            // eventDisconnectTry starts the disconnect flow.
            eventSend(eventDisconnectTry, this, 0);
        }

        /// <summary>
        ///     Call on event FINISH inside FLOW DISCONNECT.
        /// </summary>
        protected void onEventDisconnectEnd(LGEvent e)
        {
            var stateMachine = (LGStateMachine2)e.m_sender;
            logMsg("STATEMACHINE("+stateMachine.stateCurrent()+")--("+stateMachine.pathCurrent()+")--("+stateMachine.stateNext()+")-> " + e.m_name);
            if (stateMachine.pathIsRun(m_ptDisconnect))
            {
                return;
            }

            // eventDisconnect always carries 0, even after a failed flow. The outcome shows only
            // in which path starts next: close on error, reconnect on success.
            eventSend(eventDisconnect, this, 0);
            if (e.isError())
            {
                m_state.pathBegin(m_ptClose);
            }
            else
            {
                m_state.pathBegin(m_ptReconnect);
            }
        }



        // ==================================================================
        // SESSION CYCLE RECONNECT : BEGIN
        // ==================================================================
        /// <summary>
        ///     Call on event RECONNECT inside FLOW OPEN.
        /// </summary>
        protected void onEventReconnectBegin(LGEvent e)
        {
            var stateMachine = (LGStateMachine2)e.m_sender;
            logMsg("STATEMACHINE("+stateMachine.stateCurrent()+")--("+stateMachine.pathCurrent()+")--("+stateMachine.stateNext()+")-> " + e.m_name);
            if (!stateMachine.pathIsRun(m_ptReconnect))
            {
                return;
            }

            // eventReconnectTry starts the reconnect flow.
            eventSend(eventReconnectTry, this, 0);
        }

        /// <summary>
        ///     Call on event FINISH inside FLOW RECONNECT.
        /// </summary>
        protected void onEventReconnectEnd(LGEvent e)
        {
            var stateMachine = (LGStateMachine2)e.m_sender;
            logMsg("STATEMACHINE("+stateMachine.stateCurrent()+")--("+stateMachine.pathCurrent()+")--("+stateMachine.stateNext()+")-> " + e.m_name);
            if (stateMachine.pathIsRun(m_ptReconnect))
            {
                return;
            }

            // Listeners learn the outcome from the error code on eventReconnect. A failure then
            // calls lost with the default code 3, which sends eventLost and starts the lost path.
            // If that path also fails, its end handler starts close, completing the chain from
            // disconnect through reconnect and lost to close.
            eventSend(eventReconnect, this, e.m_error);
            if (e.isError())
            {
                lost();
            }
        }
        // ==================================================================
        // SESSION CYCLE : END
        // ==================================================================



        // ==================================================================
        // SESSION LOST : BEGIN
        // ==================================================================
        /// <summary>
        ///     Call on event LOST inside FLOW LOST.
        /// </summary>
        protected void onEventLostBegin(LGEvent e)
        {
            var stateMachine = (LGStateMachine2)e.m_sender;
            logMsg("STATEMACHINE("+stateMachine.stateCurrent()+")--("+stateMachine.pathCurrent()+")--("+stateMachine.stateNext()+")-> " + e.m_name);
            // Like close, the lost begin handler sends no Try event and ignores the result of
            // pathIsRun.
            stateMachine.pathIsRun(m_ptLost);
        }

        /// <summary>
        ///     Call on event FINISH inside FLOW LOST.
        /// </summary>
        protected void onEventLostEnd(LGEvent e)
        {
            var stateMachine = (LGStateMachine2)e.m_sender;
            logMsg("STATEMACHINE("+stateMachine.stateCurrent()+")--("+stateMachine.pathCurrent()+")--("+stateMachine.stateNext()+")-> " + e.m_name);
            if (stateMachine.pathIsRun(m_ptLost))
            {
                return;
            }

            // Only a failed lost path closes the session. On success this handler leaves the state
            // machine as it is.
            if (e.isError())
            {
                m_state.pathBegin(m_ptClose);
            }
        }
        // ==================================================================
        // SESSION LOST : END
        // ==================================================================




        // ==================================================================
        // CONDITIONAL ACTIONS
        // ==================================================================
        protected void onEventSessionOpen(LGEvent e)
        {
            // Condition handlers gate on conditionIsRun rather than pathIsRun. When the condition
            // holds, they call the matching session action directly instead of sending an event.
            var stateMachine = (LGStateMachine2)e.m_sender;
            logMsg("STATEMACHINE("+stateMachine.stateCurrent()+")--("+stateMachine.pathCurrent()+")--("+stateMachine.stateNext()+")-> " + e.m_name);
            if (!stateMachine.conditionIsRun(m_ctSessionOpen))
            {
                return;
            }

            sessionOpen();
        }

        protected void onEventSessionCreate(LGEvent e)
        {
            var stateMachine = (LGStateMachine2)e.m_sender;
            logMsg("STATEMACHINE("+stateMachine.stateCurrent()+")--("+stateMachine.pathCurrent()+")--("+stateMachine.stateNext()+")-> " + e.m_name);
            if (!stateMachine.conditionIsRun(m_ctSessionCreate))
            {
                return;
            }

            // Runs only when m_ctSessionCreate is reported as running.
            sessionCreate();
        }

        protected void onEventSessionReady(LGEvent e)
        {
            var stateMachine = (LGStateMachine2)e.m_sender;
            logMsg("STATEMACHINE("+stateMachine.stateCurrent()+")--("+stateMachine.pathCurrent()+")--("+stateMachine.stateNext()+")-> " + e.m_name);
            if (!stateMachine.conditionIsRun(m_ctSessionReady))
            {
                return;
            }

            sessionReady();
        }

        protected void onEventSessionRestore(LGEvent e)
        {
            var stateMachine = (LGStateMachine2)e.m_sender;
            logMsg("STATEMACHINE("+stateMachine.stateCurrent()+")--("+stateMachine.pathCurrent()+")--("+stateMachine.stateNext()+")-> " + e.m_name);
            if (!stateMachine.conditionIsRun(m_ctSessionRestore))
            {
                return;
            }

            // Restoration is gated by its own condition, m_ctSessionRestore, separate from
            // creation and readiness.
            sessionRestore();
        }

        protected void onEventSessionSleep(LGEvent e)
        {
            var stateMachine = (LGStateMachine2)e.m_sender;
            logMsg("STATEMACHINE("+stateMachine.stateCurrent()+")--("+stateMachine.pathCurrent()+")--("+stateMachine.stateNext()+")-> " + e.m_name);
            if (!stateMachine.conditionIsRun(m_ctSessionSleep))
            {
                return;
            }

            sessionSleep();
        }

        protected void onEventSessionWake(LGEvent e)
        {
            var stateMachine = (LGStateMachine2)e.m_sender;
            logMsg("STATEMACHINE("+stateMachine.stateCurrent()+")--("+stateMachine.pathCurrent()+")--("+stateMachine.stateNext()+")-> " + e.m_name);
            if (!stateMachine.conditionIsRun(m_ctSessionWake))
            {
                return;
            }

            // sessionWake runs only under m_ctSessionWake. It is separate from the wake path,
            // which sends eventWakeTry.
            sessionWake();
        }

        protected void onEventSessionShutdown(LGEvent e)
        {
            var stateMachine = (LGStateMachine2)e.m_sender;
            logMsg("STATEMACHINE("+stateMachine.stateCurrent()+")--("+stateMachine.pathCurrent()+")--("+stateMachine.stateNext()+")-> " + e.m_name);
            if (!stateMachine.conditionIsRun(m_ctSessionShutdown))
            {
                return;
            }

            sessionShutdown();
        }

        protected void onEventSessionLost(LGEvent e)
        {
            var stateMachine = (LGStateMachine2)e.m_sender;
            logMsg("STATEMACHINE("+stateMachine.stateCurrent()+")--("+stateMachine.pathCurrent()+")--("+stateMachine.stateNext()+")-> " + e.m_name);
            if (!stateMachine.conditionIsRun(m_ctSessionLost))
            {
                return;
            }

            // sessionLost is the action bound to this condition. It is distinct from lost(), which
            // records a code and starts the lost path.
            sessionLost();
        }

        protected void onEventSessionClose(LGEvent e)
        {
            var stateMachine = (LGStateMachine2)e.m_sender;
            logMsg("STATEMACHINE("+stateMachine.stateCurrent()+")--("+stateMachine.pathCurrent()+")--("+stateMachine.stateNext()+")-> " + e.m_name);
            if (!stateMachine.conditionIsRun(m_ctSessionClose))
            {
                return;
            }

            // sessionClose runs only when m_ctSessionClose holds. The close path handlers above
            // never call it themselves.
            sessionClose();
        }

        protected void onEventGlobalQuery(LGEvent e)
        {
            var stateMachine = (LGStateMachine2)e.m_sender;
            logMsg("STATEMACHINE("+stateMachine.stateCurrent()+")--("+stateMachine.pathCurrent()+")--("+stateMachine.stateNext()+")-> " + e.m_name);
            // Unlike the other condition handlers, this one names its condition with the literal
            // ctGlobalQuery rather than a field.
            if (!stateMachine.conditionIsRun("ctGlobalQuery"))
            {
                return;
            }

            globalQuery();
        }
    }
}
