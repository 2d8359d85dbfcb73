/*
 * Handles logon and registration replies and the life cycle of the session's socket. Each public
 * logon method packs its arguments into an LGData node named after the logon kind and starts a
 * state-machine path with it. logonQuery turns such a node into a "data" request with a session
 * section and a user section, puts the matching query condition into work and sends the request to
 * the proxy with onLogonQuery as the reply handler. onLogonQuery and onRegistrationQuery either
 * replace server error codes with client codes and fail the condition, or copy the returned
 * session keys, profile and location into session fields, the stored "me" user and the app's
 * last-logon record, then close the condition and send profile and balance events. The socket
 * methods open, connect, reconnect, disconnect and close an LGSocketPack, each guarded by its own
 * condition in m_state; onSocketConnect completes a pending connect or reconnect when the socket
 * reports back.
 */
using System;
using UnityEngine;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Models;

namespace SELSALIO.Modules.Session
{
    public partial class LGSession : LGObjectUpdate
    {

        /// <summary>
        /// Reply handler for a registration request. On error it replaces the server code and fails
        /// m_ctRegisterQuery without touching any session field. On success it fills the session
        /// and the "me" user the same way onLogonQuery does, then completes the condition.
        /// </summary>
        protected void onRegistrationQuery(LGEvent e)
        {
            // The event payload must be the request object that was sent; a payload of any other
            // type makes the cast throw.
            LGSessionRequest req = (LGSessionRequest)e.m_data;

            logMsg("registration error=" + req.error());

            // error
            if (req.isError())
            {
                // Server codes 1001, 1002 and 1003 are replaced by client codes, and any other
                // code passes through unchanged. For example, 1002 becomes 10018, the same code
                // the logon_galvira and logon_last replies use for their 1002.
                if (req.error() == 1001)
                {
                    req.error(10004);
                }

                else if (req.error() == 1002)
                {
                    req.error(10018);
                }
                
                else if (req.error() == 1003)
                {
                    req.error(11011);
                }

                // The tracker receives the code after replacement, so analytics and event
                // listeners see the same number.
                LGApplication.app().tracker().trackEvent("auth", "registration_galvira", "", req.error());
                
        		// The failure event goes out before the condition is failed, and the early return
        		// leaves every session field holding its previous value.
        		eventSend(eventRegister, this, req.error());
                
        		m_state.conditionFail(m_ctRegisterQuery, req.error());
                
                return;
			}

            LGData msg = req.msg();

			// version
			m_version = msg.attrStr("project.version");
			
            // session
            m_hsh = msg.attrStr("session.hsh");
			// The session hsh, sid and key and the user id identify this logon. m_key must be
			// assigned before balanceDecode below, which takes it as its key.
			m_sid = msg.attrStr("session.sid");
			m_key = msg.attrStr("session.key");
			m_user = msg.attrInt("user.id");
			
            // Registration sets m_guest to false unconditionally, whereas onLogonQuery takes the
            // flag from whether the sent command carried user.guest.
            m_guest = false;
			// The balance arrives encoded and is decoded with the session key stored just above,
			// so the order of these assignments matters.
			m_balance = LGCommon.balanceDecode(msg.attrStr("user.balance"), m_key);
            
            logMsg("logon ok, user=" + m_user + " balance=" + m_balance);
            
            // user
            m_regdate = msg.attrStr("user.register");
			// m_regtime keeps the register string from its twelfth character onward. A register
			// string shorter than 11 characters makes Substring throw ArgumentOutOfRangeException,
			// and the rest of the handler does not run.
			m_regtime = m_regdate.Substring(11);
			
            // Login and password come back URL-encoded, matching the urlEncode that logonQuery
            // applies when it builds the request.
            m_login  = LGCommon.urlDecode(msg.attrStr("user.login"));
            m_password  = LGCommon.urlDecode(msg.attrStr("user.password"));
			
            // fields
			m_nick = LGCommon.urlDecode(msg.attrStr("user.nick"));
			m_gender = msg.attrInt("user.gender");
			m_birthday = msg.attrStr("user.birthday");
			m_language = msg.attrInt("user.language");
			m_country = msg.attrInt("user.country");
			m_avatar = msg.attrInt("user.avatar");
			m_color = msg.attrStr("user.color");
			m_status = msg.attrInt("user.status");
			m_rating = msg.attrInt("user.rating");
            
            // location
            m_localLanguage = req.msg().attrInt("user.place_language");
            // These place values are what logonQuery sends as session.language, session.country
            // and session.city on the next logon.
            m_localCountry = req.msg().attrInt("user.place_country");
            m_localCity = req.msg().attrInt("user.place_city");
            
            // me
            VELDETOUser me = LGApplication.app().storage().me();

            // The same reply fields are copied again onto the shared "me" user from storage, so
            // code that reads the user model sees the new profile without going through the
            // session.
            me.m_login = LGCommon.urlDecode(req.msg().attrStr("user.login"));
            me.m_password = LGCommon.urlDecode(req.msg().attrStr("user.password"));
            me.m_nick = LGCommon.urlDecode(req.msg().attrStr("user.nick"));
            // m_enterFirst comes from the server's register time, while m_enterLast is stamped
            // with the local clock at the moment this reply is handled.
            me.m_enterFirst = LGCommon.localDateTime(req.msg().attrStr("user.register"));
            me.m_enterLast = LGCommon.nowDateTime();
            me.m_gender = req.msg().attrInt("user.gender");
            me.m_birthday = req.msg().attrStr("user.birthday");
            me.m_avatar = req.msg().attrInt("user.avatar");
            me.m_color = req.msg().attrStr("user.color");
            me.m_status = req.msg().attrInt("user.status");
            me.m_rating = req.msg().attrInt("user.rating");
            me.m_language = req.msg().attrInt("user.language");
            me.m_languageGeo = req.msg().attrInt("user.place_language");
            me.m_country = req.msg().attrInt("user.country");
            me.m_countryGeo = req.msg().attrInt("user.place_country");
            // user.place_city is read twice: as a string into m_city and as an integer into
            // m_cityGeo.
            me.m_city = req.msg().attrStr("user.place_city");
            me.m_cityGeo = req.msg().attrInt("user.place_city");
            // The city display name depends on the localizer language: the ru field is used when
            // the language is ru, and the en field for every other language.
            me.m_cityGeoName = LGLocalizator.isLanguage("ru") ? LGCommon.urlDecode(req.msg().attrStr("user.place_city_ru")) : LGCommon.urlDecode(req.msg().attrStr("user.place_city_en"));
            me.m_online = true;
            
            // me.m_id is not assigned in this handler, so the id checked and stored here is the
            // one the storage user already carried. If it differs from the saved last user, the
            // saved record is cleared first so fields from two accounts are not mixed.
            if (!LGApplication.app().isLast(me.m_id))
                LGApplication.app().lastClear();
            
            // The last-logon record is refilled field by field and saved with one lastSave call.
            // The avatar stored is the big download URL already held on the user.
            LGApplication.app().lastId(me.m_id);
            LGApplication.app().lastLogin(me.m_login);
            LGApplication.app().lastPassword(me.m_password);
            LGApplication.app().lastNick(me.m_nick);
            LGApplication.app().lastAvatar(me.m_avatarUrlDownloadBig);
            LGApplication.app().lastDate(me.m_enterLast);
            LGApplication.app().lastSave();

            // location
            string locationHandle = msg.attrStr("location.handle");
			string locationRoom = msg.attrStr("location.room");
			string locationTable = msg.attrStr("location.table");
			
            // m_location is rebuilt from scratch as a path of up to three levels, and a level is
            // added only when every level above it is non-empty. For handle "h", an empty room and
            // table "t", the result is "/h": the table is dropped because the room is empty.
            m_location = "";
            
            if (locationHandle != null && locationHandle.Length > 0)
            {
    			m_location = "/" + locationHandle;
    			
    			if (locationRoom != null && locationRoom.Length > 0)
    			{
    				m_location += "/" + locationRoom;
    				if (locationTable != null && locationTable.Length > 0)
    					m_location += "/" + locationTable;
    			}
            }
			
            // Success is tracked with value 0, under the action name register_galvira rather than
            // the registration_galvira name used for failures.
            LGApplication.app().tracker().trackEvent("auth", "register_galvira", "", 0);
			
    		// The register condition is completed before the profile and balance events are sent.
    		// Each pair sends the load event first, then the plain event.
    		m_state.conditionDone(m_ctRegisterQuery);

    		eventSend(eventProfileLoad, this, LGError.None);
    		eventSend(eventProfile, this, LGError.None);

    		eventSend(eventBalanceLoad, this, LGError.None);
    		eventSend(eventBalance, this, LGError.None);
        }
		
		/// <summary>
		/// Starts the guest path with a logon_guest node, the name that logonQuery's guest branch
		/// matches. It returns false only when m_state refuses to begin the path.
		/// </summary>
		public bool logonGuest()
		{
			LGData logon = LGData.lgData("logon_guest");
            // Only the presence of the guest attribute matters later: onLogonQuery sets m_guest
            // from cmd.isAttr("user.guest"), not from any value.
            logon.attrAddStr("guest", "guest");

			if (!m_state.pathBegin(m_ptLogonGuest, logon))
				return false;
				
            return true;
		}

        /// <summary>
        /// Unlike logonLast and logonGalvira, this method does not check the quick value for null
        /// or empty before the path starts.
        /// </summary>
        public bool logonQuick(string quick)
        {
            LGData logon = LGData.lgData("logon_quick");
            logon.attrAddStr("quick", quick);

            if (!m_state.pathBegin(m_ptLogonQuick, logon))
                return false;
                
            return true;
        }

        /// <summary>
        /// Both the quick token and gcid are stored on the node, because logonQuery later uses
        /// quick as the key when it encodes gcid.
        /// </summary>
        public bool logonGameCenter(string quick, string gcid)
        {
            LGData logon = LGData.lgData("logon_gamecenter");
            logon.attrAddStr("quick", quick);
            logon.attrAddStr("gcid", gcid);

            if (!m_state.pathBegin(m_ptLogonGamecenter, logon))
                return false;
                
            return true;
        }

        /// <summary>
        /// Starts the m_ptLogonSecret path with a node named logon_external that carries the social
        /// name, the token and the social id.
        /// </summary>
        public bool logonSecret(string social, string token, string socid)
        {
            LGData logon = LGData.lgData("logon_external");
            logon.attrAddStr("social", social);
            logon.attrAddStr("token", token);
            logon.attrAddStr("socid", socid);

            if (!m_state.pathBegin(m_ptLogonSecret, logon))
                return false;
                
            return true;
        }

        /// <summary>
        /// Starts m_ptLogonExternal with a logon_external node holding a single secret attribute.
        /// </summary>
        public bool logonExternal(string secret)
        {
            LGData logon = LGData.lgData("logon_external");
            logon.attrAddStr("secret", secret);

            if (!m_state.pathBegin(m_ptLogonExternal, logon))
                return false;
                
            return true;
        }

        /// <summary>
        /// Resumes an existing session. The proxy URLs are stored next to the user id, key, sid and
        /// hsh so that logonQuery can require the current proxy to match them. An optional locator
        /// node is attached as a child when given; a null locator is skipped.
        /// </summary>
        public bool logonSession(string proxyUrlHttp, string proxyUrlSock, string user, string key, string sid, string hsh, LGData locator)
        {
            LGData logon = LGData.lgData("logon_session");
            logon.attrAddStr("http", proxyUrlHttp);
            logon.attrAddStr("sock", proxyUrlSock);
            logon.attrAddStr("id", user);
            logon.attrAddStr("key", key);
            logon.attrAddStr("sid", sid);
            logon.attrAddStr("hsh", hsh);

            if (locator != null)
                logon.nodeAdd(locator);

            if (!m_state.pathBegin(m_ptLogonSession, logon))
                return false;
                
            return true;
        }

        /// <summary>
        /// Rejects a null or empty login or password before any state change and returns false
        /// without starting the path. For example, login "a" with an empty password returns false.
        /// </summary>
        public bool logonLast(string login, string password)
        {
            if (login == null || password == null)
                return false;
                
            if (login.Length < 1 || password.Length < 1)
                return false;
                
            LGData logon = LGData.lgData("logon_last");
            logon.attrAddStr("login", login);
            logon.attrAddStr("password", password);

            if (!m_state.pathBegin(m_ptLogonLast, logon))
                return false;
                
            return true;
        }
        
        /// <summary>
        /// Applies the same checks as logonLast; only the node name and the path differ.
        /// </summary>
        public bool logonGalvira(string login, string password)
        {
            if (login == null || password == null)
                return false;
                
            if (login.Length < 1 || password.Length < 1)
                return false;
                
            LGData logon = LGData.lgData("logon_galvira");
            logon.attrAddStr("login", login);
            logon.attrAddStr("password", password);

            if (!m_state.pathBegin(m_ptLogonGalvira, logon))
                return false;
                
            return true;
        }

        /// <summary>
        /// Turns a logon node into the server request: a "data" node with a session section that
        /// describes the app, device and stored location, and a user section whose fields depend on
        /// the node name. The matching branch puts its query condition into work and sends the try
        /// events, and only then is the request sent. It returns false for an unknown node name,
        /// when the condition cannot start, or when a session logon targets a different proxy.
        /// </summary>
        public bool logonQuery(LGData logon)
        {
            LGData data = LGData.lgData("data");
            data.nodeAdd("session");
            data.attrAddStr("session.url", "");
            data.attrAddStr("session.code", LGApplication.app().code());
            data.attrAddStr("session.device", LGApplication.app().system(true, false));
            data.attrAddStr("session.partner", LGApplication.app().partner());
            data.attrAddStr("session.friend", LGApplication.app().friend());
            data.attrAddStr("session.project", LGApplication.app().projectId());
            data.attrAddStr("session.name", LGApplication.app().projectName());
            data.attrAddStr("session.version", LGApplication.app().version());
            // The location longs are the place values kept from the last successful logon or
            // registration reply.
            data.attrAddLong("session.language", m_localLanguage);
            data.attrAddLong("session.country", m_localCountry);
            data.attrAddLong("session.city", m_localCity);

            // The user section starts empty and is filled by the branch that matches the node
            // name. Every branch writes user.action, which onLogonQuery reads back to find the
            // condition to finish.
            data.nodeAdd("user");

            if (logon.isName("logon_galvira"))
            {
                logMsg("logon galvira query '" + logon.attrStr("login") + "'");
				
                data.attrAddStr("user.login", LGCommon.urlEncode(logon.attrStr("login")));
                data.attrAddStr("user.password", LGCommon.urlEncode(logon.attrStr("password")));
                data.attrAddStr("user.action", logon.name());
                
    			// Attributes are added before conditionWork is tried, so a refused condition
    			// returns false with the request built but never sent.
    			if (!m_state.conditionWork(m_ctLogonGalviraQuery))
    				return false;				
                
                eventSend(eventLogonTry, this, LGError.None);
                eventSend(eventLogonGalviraTry, this, LGError.None);
            }
            else if (logon.isName("logon_last"))
            {
                logMsg("logon last query '" + logon.attrStr("login") + "'");
				
                data.attrAddStr("user.login", LGCommon.urlEncode(logon.attrStr("login")));
                data.attrAddStr("user.password", LGCommon.urlEncode(logon.attrStr("password")));
                data.attrAddStr("user.action", logon.name());
                
    			if (!m_state.conditionWork(m_ctLogonLastQuery))
    				return false;				
                
                eventSend(eventLogonTry, this, LGError.None);
                eventSend(eventLogonLastTry, this, LGError.None);
            }
            else if (logon.isName("logon_gamecenter"))
            {
                logMsg("logon query gamecenter '" + logon.attrStr("quick") + "'='" + logon.attrStr("gcid") + "'");
				
                data.attrAddStr("user.quick", LGCommon.urlEncode(logon.attrStr("quick")));
                // gcid is passed through xorEncode3, keyed by the quick token, before URL
                // encoding, while the quick token is sent alongside it in user.quick.
                data.attrAddStr("user.gcid", LGCommon.urlEncode(LGCommon.xorEncode3(logon.attrStr("gcid"), logon.attrStr("quick"), 4)));
                data.attrAddStr("user.action", logon.name());
                
                if (!m_state.conditionWork(m_ctLogonGamecenterQuery))
                    return false;               
                
                eventSend(eventLogonTry, this, LGError.None);
                eventSend(eventLogonGamecenterTry, this, LGError.None);
            }
            else if (logon.isName("logon_quick"))
            {
                logMsg("logon query quick '" + logon.attrStr("quick") + "'");
                
                data.attrAddStr("user.quick", LGCommon.urlEncode(logon.attrStr("quick")));
                data.attrAddStr("user.action", logon.name());
                
                if (!m_state.conditionWork(m_ctLogonQuickQuery))
                    return false;               
                
                eventSend(eventLogonTry, this, LGError.None);
                eventSend(eventLogonQuickTry, this, LGError.None);
            }
            else if (logon.isName("logon_external"))
            {
                logMsg("logon query secret");
                
                // This branch reads only the secret attribute of the node.
                data.attrAddStr("user.secret", LGCommon.urlEncode(logon.attrStr("secret")));
                data.attrAddStr("user.action", logon.name());
                
                if (!m_state.conditionWork(m_ctLogonExternalQuery))
                    return false;               
                
                eventSend(eventLogonTry, this, LGError.None);
                eventSend(eventLogonExternalTry, this, LGError.None);
            }
            else if (logon.isName("logon_session"))
            {
                logMsg("logon query sid '" + logon.attrStr("sid") + "' hsh '" + logon.attrStr("hsh") + "'");

                // The caller's proxy URLs are not sent to the server; they are only compared with
                // the session's current proxy below.
                string needUrlHttp = logon.attrStr("http");
                string needUrlSock = logon.attrStr("sock");

                data.attrAddStr("user.id", LGCommon.urlEncode(logon.attrStr("id")));
                data.attrAddStr("user.key", LGCommon.urlEncode(logon.attrStr("key")));
                data.attrAddStr("user.sid", LGCommon.urlEncode(logon.attrStr("sid")));
                data.attrAddStr("user.hsh", LGCommon.urlEncode(logon.attrStr("hsh")));
                data.attrAddStr("user.action", logon.name());
                
                if (!m_state.conditionWork(m_ctLogonSessionQuery))
                    return false;               
                
                // A session logon must run on the proxy it names. If either URL differs, the
                // condition that was put into work just above is failed with 10019, and nothing is
                // sent. The comparison uses string ==, so a null URL and an empty URL count as
                // different.
                if (proxyUrlHttp() != needUrlHttp || proxyUrlSock() != needUrlSock)
                {
                    logMsg("invalid proxy '" + proxyUrlHttp() + "' / '" + proxyUrlSock() + "'\n need '" + needUrlHttp + "' / '" + needUrlSock + "'");
        
                    m_state.conditionFail(m_ctLogonSessionQuery, 10019);
                    
                    return false;
                }
                
                eventSend(eventLogonTry, this, LGError.None);
                eventSend(eventLogonSessionTry, this, LGError.None);
            }
            else if (logon.isName("logon_guest"))
            {
                logMsg("logon guest query 'guest'");

                data.attrAddStr("user.guest", LGCommon.urlEncode(""));
                data.attrAddStr("user.action", logon.name());
                
                if (!m_state.conditionWork(m_ctLogonGuestQuery))
                    return false;               
                
                eventSend(eventLogonTry, this, LGError.None);
                eventSend(eventLogonGuestTry, this, LGError.None);
            }
            else
            {
                // Any other node name returns false before any condition is put into work.
                return false;
            }

            // All logon kinds share one route and one reply handler; only user.action and the
            // fields specific to each branch differ.
            sendProxy("cmd_ctr", "/session/user/logon", data, this, onLogonQuery, true);
            
			return true;
        }
        
		/// <summary>
		/// Reply handler for logonQuery. It finds the logon kind from the user.action attribute of
		/// the sent command and drops the reply unless that kind's query condition is still in
		/// work, so late or repeated replies are ignored. Errors are replaced per kind and fail the
		/// condition. On success it fills the session and the user model, closes the condition,
		/// loads stats, awards and gifts, and sends the profile and balance events.
		/// </summary>
		public void onLogonQuery(LGEvent e)
		{
            LGSessionRequest req  = (LGSessionRequest)e.m_data;

            logMsg("logon error=" + e.m_error, "blue");

    		LGData cmd = req.cmd();
    		LGData msg = req.msg();
			
            // Each action is checked against its own condition, and an unknown action returns
            // without any effect.
            if (cmd.attrStr("user.action") == "logon_guest")
            {
		        if (!m_state.conditionIsWork(m_ctLogonGuestQuery))
	            	return;
            }
                
            else if (cmd.attrStr("user.action") == "logon_quick")
            {
		        if (!m_state.conditionIsWork(m_ctLogonQuickQuery))
		        	return;
            }

            else if (cmd.attrStr("user.action") == "logon_gamecenter")
            {
                if (!m_state.conditionIsWork(m_ctLogonGamecenterQuery))
                    return;
            }

            else if (cmd.attrStr("user.action") == "logon_galvira")
            {
		        if (!m_state.conditionIsWork(m_ctLogonGalviraQuery))
		            return;
            }

            else if (cmd.attrStr("user.action") == "logon_last")
            {
		        if (!m_state.conditionIsWork(m_ctLogonLastQuery))
		            return;
            }

            else if (cmd.attrStr("user.action") == "logon_external")
            {
		        if (!m_state.conditionIsWork(m_ctLogonExternalQuery))
		            return;
            }

            else if (cmd.attrStr("user.action") == "logon_session")
            {
		        if (!m_state.conditionIsWork(m_ctLogonSessionQuery))
		            return;
            }
            else
            {
                return;
            }

			if (e.m_error == LGError.None)
            {
			    // A reply without errors must still carry a non-empty hsh, sid and key and a
			    // positive user id; otherwise error 1 sends it down the failure path below. For
			    // example, user.id 0 with all three strings present still fails.
			    if (msg.attrStr("session.hsh").Length < 1 || 
                    msg.attrStr("session.sid").Length < 1 || 
                    msg.attrStr("session.key").Length < 1 || 
                    msg.attrInt("user.id") < 1)
                {
                    e.m_error = 1;
                }
            }
			
            if (e.m_error != LGError.None)
			{

                // Within each kind, server codes 1001 to 1003 in req are swapped for codes
                // specific to that kind, and req's code replaces e.m_error only when req reports
                // an error. If only the check above set e.m_error to 1 and req has no error, 1 is
                // the code that gets tracked, sent and failed with.
                if (cmd.attrStr("user.action") == "logon_guest")
                {
		            // For guest logons, all three server codes become 10012.
		            if (req.error() == 1001)
					{
						req.error(10012);
					}
					
                    else if (req.error() == 1002)
					{
						req.error(10012);
					}
					
                    else if (req.error() == 1003)
					{
						req.error(10012);
					}

                    if (req.isError())
                        e.m_error = req.error();

                    LGApplication.app().tracker().trackEvent("auth", "login_guest", "", e.m_error);
					
        		    eventSend(eventLogonGuest, this, (int)e.m_error);
        		    eventSend(eventLogon, this, (int)e.m_error);

                    m_state.conditionFail(m_ctLogonGuestQuery, (int)e.m_error);
                    
                    return;
                }

                else if (cmd.attrStr("user.action") == "logon_quick")
                {
		            // For quick logons, 1001 and 1002 become 10013 and 1003 becomes 11011.
		            if (req.error() == 1001)
					{
						req.error(10013);
					}
					
					else if (req.error() == 1002)
					{
						req.error(10013);
					}
					
					else if (req.error() == 1003)
					{
						req.error(11011);
					}

                    if (req.isError())
                        e.m_error = req.error();

                    LGApplication.app().tracker().trackEvent("auth", "login_quick", "", e.m_error);
					
        		    eventSend(eventLogonQuick, this, (int)e.m_error);
        		    eventSend(eventLogon, this, (int)e.m_error);

                    m_state.conditionFail(m_ctLogonQuickQuery, (int)e.m_error);
                    
                    return;
                }

                else if (cmd.attrStr("user.action") == "logon_gamecenter")
                {
		            if (req.error() == 1001)
					{
						req.error(10014);
					}
					
                    else if (req.error() == 1002)
					{
						req.error(10014);
					}
					
                    else if (req.error() == 1003)
					{
						req.error(11011);
					}

                    if (req.isError())
                        e.m_error = req.error();

                    LGApplication.app().tracker().trackEvent("auth", "login_gamecenter", "", e.m_error);
                    
                    eventSend(eventLogonGamecenter, this, (int)e.m_error);
                    eventSend(eventLogon, this, (int)e.m_error);
                    
                    m_state.conditionFail(m_ctLogonGamecenterQuery, (int)e.m_error);
                    
                    return;
                }
                
                else if (cmd.attrStr("user.action") == "logon_galvira")
                {
		            // For galvira logons, 1001 becomes 10015 and 1002 becomes 10018, the same
		            // replacement registration uses.
		            if (req.error() == 1001)
					{
						req.error(10015);
					}
					
                    else if (req.error() == 1002)
					{
						req.error(10018);
					}
					
					else if (req.error() == 1003)
					{
						req.error(11011);
					}

                    if (req.isError())
                        e.m_error = req.error();

                    LGApplication.app().tracker().trackEvent("auth", "login_galvira", "", e.m_error);
					
        		    eventSend(eventLogonGalvira, this, (int)e.m_error);
        		    eventSend(eventLogon, this, (int)e.m_error);

                    m_state.conditionFail(m_ctLogonGalviraQuery, (int)e.m_error);

                    return;
                }

                else if (cmd.attrStr("user.action") == "logon_last")
                {
		            if (req.error() == 1001)
					{
						req.error(10016);
					}
					
					else if (req.error() == 1002)
					{
						req.error(10018);
					}
					
					else if (req.error() == 1003)
					{
						req.error(11011);
					}

                    if (req.isError())
                        e.m_error = req.error();

                    LGApplication.app().tracker().trackEvent("auth", "login_last", "", e.m_error);
					
        		    eventSend(eventLogonLast, this, (int)e.m_error);
        		    eventSend(eventLogon, this, (int)e.m_error);

                    m_state.conditionFail(m_ctLogonLastQuery, (int)e.m_error);

                    return;
                }

                else if (cmd.attrStr("user.action") == "logon_external")
                {
		            if (req.error() == 1001)
					{
						req.error(10017);
					}
					
                    else if (req.error() == 1002)
					{
						req.error(10017);
					}
					
                    else if (req.error() == 1003)
					{
						req.error(11011);
					}

                    if (req.isError())
                        e.m_error = req.error();

                    LGApplication.app().tracker().trackEvent("auth", "logon_external", "", e.m_error);
					
        		    eventSend(eventLogonExternal, this, (int)e.m_error);
        		    eventSend(eventLogon, this, (int)e.m_error);

                    m_state.conditionFail(m_ctLogonExternalQuery, (int)e.m_error);
                    
                    return;
                }

                else if (cmd.attrStr("user.action") == "logon_session")
                {
		            // logon_session uses the same replacement codes as logon_external.
		            if (req.error() == 1001)
					{
						req.error(10017);
					}
					
                    else if (req.error() == 1002)
					{
						req.error(10017);
					}
					
                    else if (req.error() == 1003)
					{
						req.error(11011);
					}

                    if (req.isError())
                        e.m_error = req.error();

                    LGApplication.app().tracker().trackEvent("auth", "logon_session", "", e.m_error);
					
        		    eventSend(eventLogonSession, this, (int)e.m_error);
        		    eventSend(eventLogon, this, (int)e.m_error);

                    m_state.conditionFail(m_ctLogonSessionQuery, (int)e.m_error);
                    
                    return;
                }
				
				// Each action that reaches this point matched one of the branches above, and each
				// of those branches returns, so this return is a fallback.
				return;
			}
			
            // version
            m_version = msg.attrStr("project.version");
			
    		// session
    		m_hsh = msg.attrStr("session.hsh");
    		m_sid = msg.attrStr("session.sid");
    		m_key = msg.attrStr("session.key");
    		m_user = msg.attrInt("user.id");
    		
            // m_guest is true exactly when the sent command carried user.guest, which only the
            // logon_guest branch of logonQuery adds.
            m_guest = cmd.isAttr("user.guest");
    		// As in registration, m_key is assigned before it is used as the key for decoding the
    		// balance.
    		m_balance = LGCommon.balanceDecode(msg.attrStr("user.balance"), m_key);
            
            logMsg("logon ok, user=" + m_user + " balance=" + m_balance);
            
            // user
            m_regdate = msg.attrStr("user.register");
			// The same rule applies as in registration: a register string shorter than 11
			// characters makes Substring throw here.
			m_regtime = m_regdate.Substring(11);
			
            m_login  = LGCommon.urlDecode(msg.attrStr("user.login"));
            m_password  = LGCommon.urlDecode(msg.attrStr("user.password"));
			
            // fields
			m_nick = LGCommon.urlDecode(msg.attrStr("user.nick"));
			m_gender = msg.attrInt("user.gender");
			m_birthday = msg.attrStr("user.birthday");
			m_language = msg.attrInt("user.language");
			m_country = msg.attrInt("user.country");
			m_avatar = msg.attrInt("user.avatar");
			m_color = msg.attrStr("user.color");
			m_status = msg.attrInt("user.status");
			m_rating = msg.attrInt("user.rating");
            
            // location
            m_localLanguage = req.msg().attrInt("user.place_language");
            m_localCountry = req.msg().attrInt("user.place_country");
            m_localCity = req.msg().attrInt("user.place_city");
            
            // me
            VELDETOUser me = LGApplication.app().storage().me();

            me.m_login = LGCommon.urlDecode(req.msg().attrStr("user.login"));
            me.m_password = LGCommon.urlDecode(req.msg().attrStr("user.password"));
            me.m_nick = LGCommon.urlDecode(req.msg().attrStr("user.nick"));
            me.m_enterFirst = LGCommon.localDateTime(req.msg().attrStr("user.register"));
            me.m_enterLast = LGCommon.nowDateTime();
            me.m_gender = req.msg().attrInt("user.gender");
            me.m_birthday = req.msg().attrStr("user.birthday");
            me.m_avatar = req.msg().attrInt("user.avatar");
            me.m_color = req.msg().attrStr("user.color");
            me.m_status = req.msg().attrInt("user.status");
            me.m_rating = req.msg().attrInt("user.rating");
            me.m_language = req.msg().attrInt("user.language");
            me.m_languageGeo = req.msg().attrInt("user.place_language");
            me.m_country = req.msg().attrInt("user.country");
            me.m_countryGeo = req.msg().attrInt("user.place_country");
            me.m_city = req.msg().attrStr("user.place_city");
            me.m_cityGeo = req.msg().attrInt("user.place_city");
            me.m_cityGeoName = LGLocalizator.isLanguage("ru") ? LGCommon.urlDecode(req.msg().attrStr("user.place_city_ru")) : LGCommon.urlDecode(req.msg().attrStr("user.place_city_en"));
            me.m_online = true;
            
            // The last-logon record is refreshed as in registration, and it is cleared first when
            // the stored user id differs from the saved one.
            if (!LGApplication.app().isLast(me.m_id))
                LGApplication.app().lastClear();
            
            LGApplication.app().lastId(me.m_id);
            LGApplication.app().lastLogin(me.m_login);
            LGApplication.app().lastPassword(me.m_password);
            LGApplication.app().lastNick(me.m_nick);
            LGApplication.app().lastAvatar(me.m_avatarUrlDownloadBig);
            LGApplication.app().lastDate(me.m_enterLast);
            LGApplication.app().lastSave();
            
            // secret
            if (m_secret != null && m_secret.Length > 0)
            {
                LGApplication.writeString("external.secret.user_" + m_user, m_secret);
            }

            // location
            string locationHandle = msg.attrStr("location.handle");
			string locationRoom = msg.attrStr("location.room");
			string locationTable = msg.attrStr("location.table");
			
            m_location = "";
            
            if (locationHandle != null && locationHandle.Length > 0)
            {
    			m_location = "/" + locationHandle;
    			
    			if (locationRoom != null && locationRoom.Length > 0)
    			{
    				m_location += "/" + locationRoom;
    				if (locationTable != null && locationTable.Length > 0)
    					m_location += "/" + locationTable;
    			}
            }
            
            // Success is reported per kind. Tracker names do not always match the failure names:
            // guest uses login_guest for both outcomes, while quick success uses logon_quick and
            // quick failure uses login_quick.
            if (cmd.attrStr("user.action") == "logon_guest")
            {
                LGApplication.app().tracker().trackEvent("auth", "login_guest", "", LGError.None);
              
                eventSend(eventLogonGuest, this, LGError.None);
                eventSend(eventLogon, this, LGError.None);

    		    m_state.conditionDone(m_ctLogonGuestQuery);
            }

            else if (cmd.attrStr("user.action") == "logon_quick")
            {
                LGApplication.app().tracker().trackEvent("auth", "logon_quick", "", LGError.None);
                
                eventSend(eventLogonQuick, this, LGError.None);
                eventSend(eventLogon, this, LGError.None);
                
    		    m_state.conditionDone(m_ctLogonQuickQuery);
            }

            else if (cmd.attrStr("user.action") == "logon_gamecenter")
            {
                LGApplication.app().tracker().trackEvent("auth", "logon_gamecenter", "", LGError.None);
                
                eventSend(eventLogonGamecenter, this, LGError.None);
                eventSend(eventLogon, this, LGError.None);
                
                m_state.conditionDone(m_ctLogonGamecenterQuery);
            }

            else if (cmd.attrStr("user.action") == "logon_galvira")
            {
                LGApplication.app().tracker().trackEvent("auth", "logon_galvira", "", LGError.None);
                
                eventSend(eventLogonGalvira, this, LGError.None);
                eventSend(eventLogon, this, LGError.None);

    		    m_state.conditionDone(m_ctLogonGalviraQuery);
            }

            else if (cmd.attrStr("user.action") == "logon_last")
            {
                LGApplication.app().tracker().trackEvent("auth", "logon_last", "", LGError.None);
                
                eventSend(eventLogonLast, this, LGError.None);
                eventSend(eventLogon, this, LGError.None);
                
                m_state.conditionDone(m_ctLogonLastQuery);
            }

            else if (cmd.attrStr("user.action") == "logon_external")
            {
                LGApplication.app().tracker().trackEvent("auth", "logon_external", "", LGError.None);
                
                eventSend(eventLogonExternal, this, LGError.None);
                eventSend(eventLogon, this, LGError.None);
                
                m_state.conditionDone(m_ctLogonExternalQuery);
            }

            else if (cmd.attrStr("user.action") == "logon_session")
            {
                LGApplication.app().tracker().trackEvent("auth", "logon_session", "", LGError.None);
                
                eventSend(eventLogonSession, this, LGError.None);
                eventSend(eventLogon, this, LGError.None);
				
                m_state.conditionDone(m_ctLogonSessionQuery);
            }

            else
            {
                LGApplication.app().tracker().trackEvent("auth", "login_unknown", "", 1L);
                
                eventSend(eventLogon, this, 1L);

                m_state.conditionFail(m_ctLogonExternalQuery, 1);
                
                return;
            }

            // stat
            LGData rates = msg.node("rates");
            me.setStat(rates);

            // awards
            LGData awards = msg.node("awards");
            me.setAwards(awards);

            // gifts
            LGData gifts = msg.node("gifts");
            me.setGifts(gifts);

    		eventSend(eventProfileLoad, this, LGError.None);
    		eventSend(eventProfile, this, LGError.None);

    		eventSend(eventBalanceLoad, this, LGError.None);
    		eventSend(eventBalance, this, LGError.None);
		}
		
        /// <summary>
        /// Creates the socket object for this open. An existing m_socket and a failed create both
        /// fail m_ctSocketOpen with 10001. On success it subscribes the three socketpack events
        /// that drive onSocketConnect, onSocketDisconnect and onSocketLost, then completes the
        /// condition.
        /// </summary>
        protected void socketOpen()
        {
            if (!m_state.conditionWork(m_ctSocketOpen))
                return;
                
            if (m_socket != null)
            {
                m_state.conditionFail(m_ctSocketOpen, 10001);
                    
                return;
            }

            // The new socket stays in m_socket even when create fails, so later socketOpen calls
            // fail on the non-null check until socketClose clears the field.
            m_socket = new LGSocketPack();

			if (!m_socket.create())
			{
                m_state.conditionFail(m_ctSocketOpen, 10001);
                    
				return;
			}

            eventSign("/event/socketpack/connect", onSocketConnect);
            eventSign("/event/socketpack/disconnect", onSocketDisconnect);
            eventSign("/event/socketpack/lost", onSocketLost);
			
			logMsg("socket open ok");
			
    		m_state.conditionDone(m_ctSocketOpen);
        }

        /// <summary>
        /// Requests a connection to the proxy's socket URL. On success this method does not
        /// complete the condition; onSocketConnect does that when the connect event arrives, so
        /// only an immediate refusal from m_socket.connect fails the condition here.
        /// </summary>
        protected void socketConnect()
        {
            if (!m_state.conditionWork(m_ctSocketConnect))
                return;
                
            // For registration and new logons, a proxy is chosen when none is selected yet, and a
            // new one is chosen on every retry where the attempt count is above zero.
            // logon_session is not in this list, so it keeps the current proxy, which logonQuery
            // requires to match.
            if (m_state.pathCurrent().Equals(m_ptRegister) || 
                m_state.pathCurrent().Equals(m_ptLogonExternal) || 
                m_state.pathCurrent().Equals(m_ptLogonGamecenter) || 
                m_state.pathCurrent().Equals(m_ptLogonGuest) || 
                m_state.pathCurrent().Equals(m_ptLogonLast) || 
                m_state.pathCurrent().Equals(m_ptLogonGalvira) || 
                m_state.pathCurrent().Equals(m_ptLogonQuick) || 
                m_state.pathCurrent().Equals(m_ptLogonSecret))
            {
                // On a first attempt with a proxy already selected, nothing changes; on any later
                // attempt, proxySelect runs again.
                if (!isProxySelect() || m_state.conditionAttemptsCurrent(m_ctSocketConnect) > 0)
                {
                    proxySelect();
                }
            }
            
			logMsg("socket connect to '" + proxyUrlSock() + "' try...", "green");
			
  			eventSend(eventSocketConnectTry, this, LGError.None);

			// This call relies on socketOpen having already created m_socket.
			if (!m_socket.connect(proxyUrlSock()))
            {
                eventSend(eventSocketConnect, this, LGError.errorSessionConnection);
                
                m_state.conditionFail(m_ctSocketConnect, 10001);
                
				return;
			}
        }

        /// <summary>
        /// clean() runs before the reconnect attempt. As in socketConnect, only a refused start
        /// fails the condition here; otherwise the outcome arrives in onSocketConnect while
        /// m_ctSocketReconnect is in work.
        /// </summary>
        protected void socketReconnect()
        {
            if (!m_state.conditionWork(m_ctSocketReconnect))
                return;
                
            logMsg("socket reconnect try...");
            
            clean();
			
  			eventSend(eventSocketReconnectTry, this, LGError.None);

			if (!m_socket.reconnect())
            {
				logMsg("socket reconnect failed");
				
  				eventSend(eventSocketReconnect, this, LGError.errorSessionConnection);
				
                m_state.conditionFail(m_ctSocketReconnect, 10001);
                
				return;
			}
        }

        protected void socketDisconnect()
        {
            // This condition is named by the string literal "ctSocketDisconnect" rather than by a
            // field, so the same literal must be used in conditionDone below.
            if (!m_state.conditionWork("ctSocketDisconnect"))
                return;
            
            logMsg("socket disconnected");

  			// The disconnect event always carries errorSessionConnection, while the tracker
  			// records the disconnect with no error.
  			eventSend(eventSocketDisconnect, this, LGError.errorSessionConnection);
            LGApplication.app().tracker().trackEvent("connection", "disconnect", "", LGError.None);
			
  			m_state.conditionDone("ctSocketDisconnect");
        }

        /// <summary>
        /// Destroys and drops the socket if there is one. When no socket exists, it still sends the
        /// close event and completes the condition, so a second close only repeats the event.
        /// </summary>
        protected void socketClose()
        {
            if (!m_state.conditionWork(m_ctSocketClose))
                return;
                
			if (m_socket != null)
			{
				m_socket.destroy();
				m_socket = null;
			}

			logMsg("socket close ok");
			
  			eventSend(eventSocketClose, this, LGError.None);
			
            m_state.conditionDone(m_ctSocketClose);
        }

        /// <summary>
        /// Serves both connect and reconnect: the condition that is in work decides the outcome,
        /// and connect is checked first if both are in work. The event is ignored when neither
        /// condition is in work.
        /// </summary>
        protected void onSocketConnect(LGEvent e)
        {
            bool workConnect = m_state.conditionIsWork(m_ctSocketConnect);
            bool workReconnect = m_state.conditionIsWork(m_ctSocketReconnect);
            
            if (!workConnect && !workReconnect)
                return;
            
            // Any socket error is reported as errorSessionConnection and fails the condition with
            // 10001; the socket's own code is only logged.
            if (e.m_error != LGError.None)
            {
                if (workConnect)
                {
                    logMsg("socket connect failed, error=" + e.m_error);

                    eventSend(eventSocketConnect, this, LGError.errorSessionConnection);
				    
                    m_state.conditionFail(m_ctSocketConnect, 10001);
                }
                else if (workReconnect)
                {
                    logMsg("socket reconnect failed, error=" + e.m_error);

                    eventSend(eventSocketReconnect, this, LGError.errorSessionConnection);                    
				    
                    m_state.conditionFail(m_ctSocketReconnect, 10001);
                }
            }
            else
            {
                if (workConnect)
                {
                    logMsg("socket connect ok");
                    LGApplication.app().tracker().trackEvent("connection", "connect", "", LGError.None);

                    eventSend(eventSocketConnect, this, LGError.None);
    				
                    m_state.conditionDone(m_ctSocketConnect);
                }
                else if (workReconnect)
                {
                    logMsg("socket reconnect ok");
                    LGApplication.app().tracker().trackEvent("connection", "reconnect", "", LGError.None);

                    eventSend(eventSocketReconnect, this, LGError.None);
                    
                    m_state.conditionDone(m_ctSocketReconnect);
                }
            }
        }

        /// <summary>
        /// This handler only logs and changes no state.
        /// </summary>
        protected void onSocketDisconnect(LGEvent e)
        {
            logMsg("socket disconnect");
        }

        /// <summary>
        /// When the session is in the open state and no path is running, a lost connection starts
        /// the disconnect path. While a path is running, or in any other state, lost() handles it
        /// instead.
        /// </summary>
        protected void onSocketLost(LGEvent e)
        {
            logMsg("socket connection lost");
            
            if (m_state.stateIsCurrent(m_stOpen) && m_state.pathCurrent() == null)
            {
                m_state.pathBegin(m_ptDisconnect);
            }
            else
            {
                lost();
            }
        }
    }
}
