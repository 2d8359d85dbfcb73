/*
 * Runs the client session's lifecycle. The constructor registers a state machine with five states
 * (close, open, sleep, disconnect and reconnect), along with its conditions and transition paths,
 * signs a handler to each, and sets the session fields to their starting values. onCreate fills
 * pools of HTTP objects and proxy packs and loads global configuration; onDestroy closes the
 * session and then destroys those pools. Each onUpdate tick pumps the socket and routes received
 * requests to onServerRecv. It then checks the HTTP, proxy and server queues for timeouts,
 * delivers finished requests in queue order, sends waiting ones, and checks the ping deadline
 * while open. clear and clean reset identity and request bookkeeping, and signMake/signCheck build
 * and compare a hex signature from length, sequence, session id and key.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Common.Http;

namespace SELSALIO.Modules.Session {
public partial class LGSession:LGObjectUpdate {
    //! server urls
    protected string                m_urlAuth = "auth.host.example";
    protected string                m_urlCgi = "cgi.host.example";
    protected string                m_urlImg = "img.host.example";
    protected string                m_urlPs = "ps.host.example";
    /// <summary>
    /// Unlike the four host-only fields above it, this one carries a scheme and a path.
    /// </summary>
    protected string                m_urlUpdate = "https://update.host.example/latest";
    
    /// <summary>
    /// States, conditions and paths are all registered on m_state before any handler is signed to
    /// the events m_state returns for them. Adding a condition or path means adding both its
    /// registration line and a matching eventSign line.
    /// </summary>
    public LGSession() {
        
        m_state = new LGStateMachine2("LGSession.machine");
        
        // Paths below pass their own timeout as the last pathNew argument; this value is the
        // machine-wide default.
        m_state.defaultTimeout(25000);
        
        // The session starts in m_stClose, and the path table below makes it the only state from
        // which register and logon paths begin.
        m_state.stateDefault(m_stClose);
        m_state.stateNew(m_stOpen);
        m_state.stateNew(m_stSleep);
        m_state.stateNew(m_stDisconnect);
        m_state.stateNew(m_stReconnect);
        
        m_state.conditionNew(m_ctSessionOpen);
        m_state.conditionNew(m_ctSessionCreate);
        m_state.conditionNew(m_ctSessionRestore);
        m_state.conditionNew(m_ctSessionSleep);
        m_state.conditionNew(m_ctSessionWake);
        m_state.conditionNew(m_ctSessionReady);
        m_state.conditionNew(m_ctSessionShutdown);
        m_state.conditionNew(m_ctSessionLost);
        m_state.conditionNew(m_ctSessionClose);
        // This condition is named by a literal, so the same literal used with conditionEvent must
        // stay identical to it.
        m_state.conditionNew("ctGlobalQuery");
        m_state.conditionNew(m_ctLocatorQuery);
        m_state.conditionNew(m_ctLastQuery);
        m_state.conditionNew(m_ctRemindQuery);
        m_state.conditionNew(m_ctSecretQuery);
        m_state.conditionNew(m_ctRegisterQuery);
        m_state.conditionNew(m_ctLogonGuestQuery);
        m_state.conditionNew(m_ctLogonGalviraQuery);
        m_state.conditionNew(m_ctLogonQuickQuery);
        m_state.conditionNew(m_ctLogonGamecenterQuery);
        m_state.conditionNew(m_ctLogonExternalQuery);
        m_state.conditionNew(m_ctLogonSessionQuery);
        m_state.conditionNew(m_ctLogonLastQuery);
        m_state.conditionNew(m_ctBalanceQuery);
        m_state.conditionNew(m_ctTopStarsQuery);
        m_state.conditionNew(m_ctProfileQuery);
        m_state.conditionNew(m_ctLogoutQuery);
        m_state.conditionNew(m_ctSleepQuery);
        m_state.conditionNew(m_ctWakeQuery);
        m_state.conditionNew(m_ctRestoreQuery);
        m_state.conditionNew(m_ctSocketOpen);
        m_state.conditionNew(m_ctSocketConnect);
        // Also a literal. It reappears in the conditionEvent call and as the second argument of
        // the m_ptDisconnect path, and all three must match.
        m_state.conditionNew("ctSocketDisconnect");
        m_state.conditionNew(m_ctSocketReconnect);
        m_state.conditionNew(m_ctSocketClose);
        
        // Each condition's event is signed to exactly one onEvent…Query, Session or Socket
        // handler; there are 34 pairs, one for each conditionNew above.
        eventSign(m_state.conditionEvent(m_ctSessionOpen),        onEventSessionOpen);
        eventSign(m_state.conditionEvent(m_ctSessionCreate),      onEventSessionCreate);
        eventSign(m_state.conditionEvent(m_ctSessionRestore),     onEventSessionRestore);
        eventSign(m_state.conditionEvent(m_ctSessionSleep),       onEventSessionSleep);
        eventSign(m_state.conditionEvent(m_ctSessionWake),        onEventSessionWake);
        eventSign(m_state.conditionEvent(m_ctSessionReady),       onEventSessionReady);
        eventSign(m_state.conditionEvent(m_ctSessionShutdown),    onEventSessionShutdown);
        eventSign(m_state.conditionEvent(m_ctSessionLost),        onEventSessionLost);
        eventSign(m_state.conditionEvent(m_ctSessionClose),       onEventSessionClose);
        eventSign(m_state.conditionEvent("ctGlobalQuery"),        onEventGlobalQuery);
        eventSign(m_state.conditionEvent(m_ctLocatorQuery),       onEventLocatorQuery);
        eventSign(m_state.conditionEvent(m_ctLastQuery),          onEventLastQuery);
        eventSign(m_state.conditionEvent(m_ctRemindQuery),        onEventRemindQuery);
        eventSign(m_state.conditionEvent(m_ctSecretQuery),        onEventSecretQuery);
        eventSign(m_state.conditionEvent(m_ctRegisterQuery),      onEventRegisterQuery);
        eventSign(m_state.conditionEvent(m_ctLogonGuestQuery),    onEventLogonGuestQuery);
        eventSign(m_state.conditionEvent(m_ctLogonGalviraQuery), onEventLogonGalviraQuery);
        eventSign(m_state.conditionEvent(m_ctLogonQuickQuery),    onEventLogonQuickQuery);
        eventSign(m_state.conditionEvent(m_ctLogonGamecenterQuery), onEventLogonGamecenterQuery);
        eventSign(m_state.conditionEvent(m_ctLogonExternalQuery), onEventLogonExternalQuery);
        eventSign(m_state.conditionEvent(m_ctLogonSessionQuery),  onEventLogonSessionQuery);
        eventSign(m_state.conditionEvent(m_ctLogonLastQuery),     onEventLogonLastQuery);
        eventSign(m_state.conditionEvent(m_ctBalanceQuery),       onEventBalanceQuery);
        eventSign(m_state.conditionEvent(m_ctTopStarsQuery),        onEventTopStarsQuery);
        eventSign(m_state.conditionEvent(m_ctProfileQuery),        onEventProfileQuery);
        eventSign(m_state.conditionEvent(m_ctLogoutQuery),        onEventLogoutQuery);
        eventSign(m_state.conditionEvent(m_ctSleepQuery),         onEventSleepQuery);
        eventSign(m_state.conditionEvent(m_ctWakeQuery),          onEventWakeQuery);
        eventSign(m_state.conditionEvent(m_ctRestoreQuery),       onEventRestoreQuery);
        eventSign(m_state.conditionEvent(m_ctSocketOpen),         onEventSocketOpen);
        eventSign(m_state.conditionEvent(m_ctSocketConnect),      onEventSocketConnect);
        eventSign(m_state.conditionEvent("ctSocketDisconnect"),   onEventSocketDisconnect);
        eventSign(m_state.conditionEvent(m_ctSocketReconnect),    onEventSocketReconnect);
        eventSign(m_state.conditionEvent(m_ctSocketClose),        onEventSocketClose);
        
        // Timeouts group by kind: 15000 for close, query, shutdown, sleep, wake and lost paths;
        // 35000 for register and logon paths; 25000 for disconnect and reconnect.
        m_state.pathNew(m_ptClose,            m_psClose,            "", "", 15000);
        m_state.pathNew(m_ptLast,             m_psLast,             "", "", 15000);
        m_state.pathNew(m_ptRemind,           m_psRemind,           "", "", 15000);
        m_state.pathNew(m_ptSecret,           m_psSecret,           "", "", 15000);
        m_state.pathNew(m_ptRegister,         m_psRegister,         "", "", 35000);
        m_state.pathNew(m_ptLogonGuest,       m_psLogonGuest,       "", "", 35000);
        m_state.pathNew(m_ptLogonGalvira,   m_psLogonGalvira,   "", "", 35000);
        m_state.pathNew(m_ptLogonQuick,       m_psLogonQuick,       "", "", 35000);
        m_state.pathNew(m_ptLogonGamecenter,  m_psLogonGamecenter,  "", "", 35000);
        m_state.pathNew(m_ptLogonSecret,      m_psLogonSecret,      "", "", 35000);
        m_state.pathNew(m_ptLogonExternal,    m_psLogonExternal,    "", "", 35000);
        m_state.pathNew(m_ptLogonSession,     m_psLogonSession,     "", "", 35000);
        m_state.pathNew(m_ptLogonLast,        m_psLogonLast,        "", "", 35000);
        m_state.pathNew(m_ptShutdown,         m_psShutdown,         "", "", 15000);
        m_state.pathNew(m_ptSleep,            m_psSleep,            "", "", 15000);
        m_state.pathNew(m_ptSleepContinue,    m_psSleepContinue,    "", "", 15000);
        m_state.pathNew(m_ptWake,             m_psWake,             "", "", 15000);
        // Only this path passes a literal rather than an m_ps field as its second argument.
        m_state.pathNew(m_ptDisconnect,       "ctSocketDisconnect", "", "", 25000);
        m_state.pathNew(m_ptReconnect,        m_psReconnect,        "", "", 25000);
        m_state.pathNew(m_ptLost,             m_psLost,             "", "", 15000);
        
        // Each pathAdd reads (path, from, to). Close is allowed from every state, including Close
        // itself, and always ends in Close.
        m_state.pathAdd(m_ptClose,         m_stClose,   m_stClose);
        m_state.pathAdd(m_ptClose,         m_stOpen,    m_stClose);
        m_state.pathAdd(m_ptClose,         m_stSleep,   m_stClose);
        m_state.pathAdd(m_ptClose,         m_stDisconnect, m_stClose);
        m_state.pathAdd(m_ptClose,         m_stReconnect, m_stClose);
        // Lost covers every state except Close and also ends in Close.
        m_state.pathAdd(m_ptLost,          m_stOpen,    m_stClose);
        m_state.pathAdd(m_ptLost,          m_stSleep,   m_stClose);
        m_state.pathAdd(m_ptLost,          m_stDisconnect, m_stClose);
        m_state.pathAdd(m_ptLost,          m_stReconnect, m_stClose);
        // These three queries run only while closed and leave the state unchanged.
        m_state.pathAdd(m_ptLast,          m_stClose,   m_stClose);
        m_state.pathAdd(m_ptRemind,        m_stClose,   m_stClose);
        m_state.pathAdd(m_ptSecret,        m_stClose,   m_stClose);
        // Register and every logon path lead only from Close to Open. No logon path starts in
        // Open, Sleep, Disconnect or Reconnect, so a session must reach Close before another
        // logon.
        m_state.pathAdd(m_ptRegister,      m_stClose,   m_stOpen);
        m_state.pathAdd(m_ptLogonGuest,    m_stClose,   m_stOpen);
        m_state.pathAdd(m_ptLogonQuick,    m_stClose,   m_stOpen);
        m_state.pathAdd(m_ptLogonSecret,   m_stClose,   m_stOpen);
        m_state.pathAdd(m_ptLogonExternal, m_stClose,   m_stOpen);
        m_state.pathAdd(m_ptLogonSession,  m_stClose,   m_stOpen);
        m_state.pathAdd(m_ptLogonGalvira, m_stClose,   m_stOpen);
        m_state.pathAdd(m_ptLogonGamecenter, m_stClose,   m_stOpen);
        m_state.pathAdd(m_ptLogonLast,     m_stClose,   m_stOpen);
        // Shutdown is the orderly Open-to-Close path. Sleep moves Open to Sleep, SleepContinue
        // stays within Sleep, and Wake returns Sleep to Open.
        m_state.pathAdd(m_ptShutdown,      m_stOpen,    m_stClose);
        m_state.pathAdd(m_ptSleep,         m_stOpen,    m_stSleep);
        m_state.pathAdd(m_ptSleepContinue, m_stSleep,   m_stSleep);
        m_state.pathAdd(m_ptWake,          m_stSleep,   m_stOpen);
        // Disconnect leaves only from Open, and Reconnect only returns Disconnect to Open. Other
        // exits from Disconnect or Reconnect go through Close or Lost.
        m_state.pathAdd(m_ptDisconnect,    m_stOpen,    m_stDisconnect);
        m_state.pathAdd(m_ptReconnect,     m_stDisconnect, m_stOpen);
        
        // Every one of the twenty registered paths gets a begin handler and an end handler.
        eventSign(m_state.pathEventBegin(m_ptClose),         onEventCloseBegin);
        eventSign(m_state.pathEventEnd(m_ptClose),           onEventCloseEnd);
        eventSign(m_state.pathEventBegin(m_ptLast),          onEventLastBegin);
        eventSign(m_state.pathEventEnd(m_ptLast),            onEventLastEnd);
        eventSign(m_state.pathEventBegin(m_ptRemind),        onEventRemindBegin);
        eventSign(m_state.pathEventEnd(m_ptRemind),          onEventRemindEnd);
        eventSign(m_state.pathEventBegin(m_ptSecret),        onEventSecretBegin);
        eventSign(m_state.pathEventEnd(m_ptSecret),          onEventSecretEnd);
        eventSign(m_state.pathEventBegin(m_ptRegister),      onEventRegisterBegin);
        eventSign(m_state.pathEventEnd(m_ptRegister),        onEventRegisterEnd);
        eventSign(m_state.pathEventBegin(m_ptLogonGuest),    onEventLogonGuestBegin);
        eventSign(m_state.pathEventEnd(m_ptLogonGuest),      onEventLogonGuestEnd);
        eventSign(m_state.pathEventBegin(m_ptLogonQuick),    onEventLogonQuickBegin);
        eventSign(m_state.pathEventEnd(m_ptLogonQuick),      onEventLogonQuickEnd);
        eventSign(m_state.pathEventBegin(m_ptLogonSecret),   onEventLogonSecretBegin);
        eventSign(m_state.pathEventEnd(m_ptLogonSecret),     onEventLogonSecretEnd);
        eventSign(m_state.pathEventBegin(m_ptLogonExternal), onEventLogonExternalBegin);
        eventSign(m_state.pathEventEnd(m_ptLogonExternal),   onEventLogonExternalEnd);
        eventSign(m_state.pathEventBegin(m_ptLogonSession),  onEventLogonSessionBegin);
        eventSign(m_state.pathEventEnd(m_ptLogonSession),    onEventLogonSessionEnd);
        eventSign(m_state.pathEventBegin(m_ptLogonGalvira), onEventLogonGalviraBegin);
        eventSign(m_state.pathEventEnd(m_ptLogonGalvira),  onEventLogonGalviraEnd);
        eventSign(m_state.pathEventBegin(m_ptLogonGamecenter), onEventLogonGamecenterBegin);
        eventSign(m_state.pathEventEnd(m_ptLogonGamecenter),   onEventLogonGamecenterEnd);
        eventSign(m_state.pathEventBegin(m_ptLogonLast),     onEventLogonLastBegin);
        eventSign(m_state.pathEventEnd(m_ptLogonLast),       onEventLogonLastEnd);
        eventSign(m_state.pathEventBegin(m_ptShutdown),      onEventShutdownBegin);
        eventSign(m_state.pathEventEnd(m_ptShutdown),        onEventShutdownEnd);
        eventSign(m_state.pathEventBegin(m_ptSleep),         onEventSleepBegin);
        eventSign(m_state.pathEventEnd(m_ptSleep),           onEventSleepEnd);
        eventSign(m_state.pathEventBegin(m_ptSleepContinue), onEventSleepContinueBegin);
        eventSign(m_state.pathEventEnd(m_ptSleepContinue),   onEventSleepContinueEnd);
        eventSign(m_state.pathEventBegin(m_ptWake),          onEventWakeBegin);
        eventSign(m_state.pathEventEnd(m_ptWake),            onEventWakeEnd);
        eventSign(m_state.pathEventBegin(m_ptDisconnect),    onEventDisconnectBegin);
        eventSign(m_state.pathEventEnd(m_ptDisconnect),      onEventDisconnectEnd);
        eventSign(m_state.pathEventBegin(m_ptReconnect),     onEventReconnectBegin);
        eventSign(m_state.pathEventEnd(m_ptReconnect),       onEventReconnectEnd);
        eventSign(m_state.pathEventBegin(m_ptLost),          onEventLostBegin);
        eventSign(m_state.pathEventEnd(m_ptLost),            onEventLostEnd);

        m_proxyId = -1;
        m_announceShow = false;
        m_announcePeriod = 0;
        m_emergencyShow = false;
        m_open = false;
        
        // Identity fields start empty. clear() returns most of them to these same values, but
        // m_localIp, m_localCountry, m_localCity and m_localLanguage are set only here.
        m_valid = false;
        m_hsh = null;
        m_sid = null;
        m_key = null;
        m_seq = 0;
        m_unique = 0;
        m_localIp = "0.0.0.0";
        m_localCountry = 0;
        m_localCity = 0;
        m_localLanguage = 0;
        m_user = 0;
        m_guest = false;
        m_quick = null;
        m_gcid = null;
        m_secret = null;
        m_login = null;
        m_password = null;
        m_nick = null;
        m_gender = 0;
        m_birthday = null;
        m_language = 0;
        m_country = 0;
        m_avatar = 0;
        m_color = null;
        m_status = 0;
        m_rating = 0;
        m_level = 0;
        m_levelNext = 0;
        m_levelNextProgress = 0;
        m_location = null;
        m_balance = 0;
        m_authdate = null;
        m_authtime = null;
        m_regdate = null;
        m_regtime = null;
        m_socket = null;
        
        // onUpdate compares m_requestTimeout with each busy HTTP object. It compares
        // m_commandTimeout with the head request of the proxy and server queues.
        m_requestTimeout = 50000;
        m_commandTimeout = 35000;
        
        m_proxyUrlHttp = new List<string>();
        m_proxyUrlSock = new List<string>();
        
        m_globalUrl = new List<string>();
        m_globalTime = 0;
        m_globalTimeout = 30000;
        m_globalError = 0;
        
        m_locatorUrl = new List<string>();
        m_locatorTime = 0;
        m_locatorTimeout = 30000;
        m_locatorError = 0;
        // info() attaches a clone of this node to the user data it returns.
        m_locatorData = new LGData("locator");
        
        // onUpdate uses these values for freeze detection. A gap between updates longer than
        // m_freezeTimeout stamps m_freezeTime, and for m_freezePeriod afterwards, timeouts count
        // as freeze rather than loss.
        m_freezeTimeout = 10000;
        m_freezePeriod = 2500;
        m_freezeTime = 0;
        
        m_sleepTimeout = 120000;
        m_sleepTime = 0;
        // The ping deadline starts equal to the sleep timeout, 120000.
        m_pingTimeout = m_sleepTimeout;
        m_pingTime = 0;
        
        // Each channel keeps a table keyed by the request's m_index, plus wait, query and ready
        // queues that onUpdate drains in order. The counters feed cmdProxy and cmdServer.
        m_prxRequest = new Hashtable();
        m_prxRequestWait = new Queue();
        m_prxRequestQuery = new Queue();
        m_prxRequestReady = new Queue();
        m_prxRequestCount = 0;
        
        m_srvRequest = new Hashtable();
        m_srvRequestWait = new Queue();
        m_srvRequestQuery = new Queue();
        m_srvRequestReady = new Queue();
        m_srvRequestCount = 0;
    }//!< Contructor.
    
    /// <summary>
    /// Builds an 8-slot XOR of the session id, masked by the last sequence digit and folded with
    /// the padded length, the padded sequence and the key. The result is printed as upper-case hex.
    /// </summary>
    public static string signMake(int len, int seq, string sid, string key) {
        
        // With a missing id or key there is nothing to fold, so the fixed m_sgnDefault is returned
        // instead.
        if (sid == null || key == null) {
            return m_sgnDefault;
        }
        
        // Only a non-negative sequence, an 8-character sid and a 128-character key are signed;
        // anything else also yields m_sgnDefault.
        if (seq < 0 || sid.Length != 8 || key.Length != 128) {
            return m_sgnDefault;
        }
        
        // Only the first smax (8) entries are written and read.
        int[] tmps = new int[16];
        // Both numbers are zero-padded to at least 8 digits, e.g. len 120 gives "00000120" and seq
        // 5 gives "00000005".
        string lenp = len.ToString("00000000");
        string seqp = seq.ToString("00000000");
        int smax = sid.Length;
        int lmax = lenp.Length;
        int cmax = seqp.Length;
        int kmax = key.Length;
        
        // The mask is the character code of the last sequence digit, so it lies between 48 ('0')
        // and 57 ('9').
        int mask = seqp[cmax - 1];
        for (int i = 0; i < smax; ++i) {
            tmps[i] = sid[i] ^ mask;
        }
        
        // Each fold runs max(source length, 8) times and wraps onto the 8 slots with i % smax, so
        // a 9-character string would hit slot 0 twice.
        if (lmax > 0) {
            int txt = lmax > smax ? lmax : smax;
            for (int i = 0; i < txt; ++i) {
                tmps[i % smax] ^= lenp[i % lmax];
            }
        }
        
        if (cmax > 0) {
            int txt = cmax > smax ? cmax : smax;
            // Example with seq 5 and len 120: slot 7 starts as sid[7]^'5'. It takes lenp[7]='0'
            // and then seqp[7]='5', which cancels the mask and leaves sid[7]^48 before the key
            // fold.
            for (int i = 0; i < txt; ++i) {
                tmps[i % smax] ^= seqp[i % cmax];
            }
        }
        
        if (kmax > 0) {
            int txt = kmax > smax ? kmax : smax;
            // With a 128-character key, slot j is XORed with key[j], key[j+8], …, key[j+120]:
            // sixteen characters per slot.
            for (int i = 0; i < txt; ++i) {
                tmps[i % smax] ^= key[i % kmax];
            }
        }
        
        string txt2 = "";
        for (int i = 0; i < smax; ++i) {
            int ii = tmps[i];
            // Values below 16 get a leading zero, so for character codes below 256 each slot
            // prints as exactly two hex digits, 16 characters in all.
            txt2 = txt2 + (ii < 16 ? "0" : "") + ii.ToString("X");
        }
        
        return txt2.ToUpper();
    }
    
    /// <summary>
    /// Recomputes the signature and compares it with ordinal string equality, so sign must use the
    /// same upper-case hex that signMake emits.
    /// </summary>
    public static bool signCheck(int len, int seq, string sid, string key, string sign) {
        if (signMake(len, seq, sid, key) != sign) {
            return false;
        }
        return true;
    }

    /// <summary>
    /// Base creation must succeed first. Events, pools and configuration are then set up in order,
    /// and push signing comes last.
    /// </summary>
    protected override bool onCreate() { //!< Do on create.
        logMsg("create...");
        if (!base.onCreate()) {
            logMsg("create failed");
            return false;
        }
        
        logMsg("event signing...");
        // Application-wide wake and sleep events are routed to this session's onWake and onSleep.
        eventSign("/event/application/wake", onWake);
        eventSign("/event/application/sleep", onSleep);
        logMsg("event signed");
        
        logMsg("http pool initing...");
        // The HTTP pool holds 5 string and 5 data objects, ten in all. clean() cancels busy
        // entries and moves them back into these free lists.
        m_buzyHttp = new List<LGHttp>();
        m_freeHttp = new List<LGHttp>();
        
        int max = 5;
        for (int i = 0; i < max; ++i) {
            m_freeHttp.Add(new LGHttpString());
        }
        
        for (int i = 0; i < max; ++i) {
            m_freeHttp.Add(new LGHttpData());
        }
        
        m_buzyProxy = new List<LGHttpPack>();
        m_freeProxy = new List<LGHttpPack>();
        
        max = 10;
        for (int i = 0; i < max; ++i) {
            m_freeProxy.Add(new LGHttpPack());
        }
        logMsg("http pool ok");
        
        logMsg("global url finding...");
        // The global URL is taken from the web bridge only when running on the web and the bridge
        // has a value.
        if (LGApplication.app().isWeb() && LGWebBridge.m_global != null) {
            globalUrl(LGWebBridge.m_global);
        }
        logMsg("global url ok");

		logMsg("global loading...");
		// Configuration loads only after the pools exist.
		globalConfigLoad();
		logMsg("global loaded");
	
        logMsg("create ok");
       
        LGPush.signPush();
        
        return true;
    }

    /// <summary>
    /// close() runs while the pools and event signings still exist. Signings and schedules are then
    /// dropped before the free pool objects are destroyed one by one from the front.
    /// </summary>
    protected override void onDestroy() { //!< Do on destroy.
        logMsg("destroy...");
        
        close();
        eventUnsignAll();
        eventUnscheduleAll();
        
        while(m_freeHttp.Count > 0) {
            m_freeHttp[0].destroy();
            m_freeHttp.RemoveAt(0);
        }
        m_freeHttp = null;
        // Both lists are nulled after the free lists are emptied.
        m_buzyHttp = null;
        
        while(m_freeProxy.Count > 0) {
            m_freeProxy[0].destroy();
            m_freeProxy.RemoveAt(0);
        }
        m_freeProxy = null;
        m_buzyProxy = null;
        
        base.onDestroy();
        logMsg("destroy ok");
    }

    protected override bool onStart() { //!< Do on start.
        logMsg("start...");
        if (!base.onStart()) {
            logMsg("start failed");
            return false;
        }
        logMsg("start ok");
        return true;
    }

    /// <summary>
    /// Base stop runs first; then the locator time is reset to 0.
    /// </summary>
    protected override void onStop() { //!< Do on stop.
        logMsg("stop...");
        base.onStop();
        m_locatorTime = 0;
        logMsg("stop ok");
    }
    
    /// <summary>
    /// An application pause maps to sleep and a resume to wake, with the flag values shown.
    /// </summary>
    protected override void onPause() {
        
        sleep(false, false);
    }
    
    protected override void onResume() {
        
        wake(true, true);
    }
    
    /// <summary>
    /// Per-tick order: socket update, freeze detection, receive, HTTP timeouts, the proxy queues,
    /// the server queues and then the ping. Any timeout calls timeout(true) or lost() and ends the
    /// tick at once, skipping the remaining steps.
    /// </summary>
    protected override void onUpdate(long now) {
        
        if (m_socket != null) {
            m_socket.update();
        }
        
        // Example: if the last period was 12000 and m_freezeTimeout is 10000, m_freezeTime becomes
        // now. freeze then stays true until now passes m_freezeTime + 2500.
        bool freeze_timeout = m_timeLastPeriod > m_freezeTimeout;
        if (freeze_timeout) {
            m_freezeTime = now;
        }
        bool freeze = (now - m_freezeTime) < m_freezePeriod;
        
        // Messages are read only while connected. Within each pack, only requests marked server or
        // proxy are passed to onServerRecv.
        if (isConnect()) {
            while(m_socket.hasMessages()) {
                LGSessionPack pack = m_socket.receive();
                if (pack != null) {
                    for(int i = 0; i < pack.requestCount(); ++i) {
                        LGSessionRequest request = pack.request(i);
                        if (request.isServer() || request.isProxy()) {
                            onServerRecv(LGEvent.lgEvent("", request.error(), this, request));
                        }
                    }
                }
            }
        }
        
        for(int i = 0; i < m_buzyHttp.Count; ++i) {
            LGHttp request = m_buzyHttp[i];
            if (request.isTimeout(m_requestTimeout, now)) {
                logMsg("timeout http " + request.url());
                // During or just after a freeze, a timeout is reported with timeout(true);
                // otherwise the session is treated as lost.
                if (freeze_timeout || freeze) {
                    timeout(true);
                    return;
                } else {
                    lost(LGError.errorSessionLost);
                    return;
                }
            }
        }
        
        // The queue is strictly first-in, first-out. An unfinished head that has not timed out
        // blocks every later request, even ones already complete.
        while(m_prxRequestQuery.Count > 0) {
            LGSessionRequest request = m_prxRequestQuery.Peek() as LGSessionRequest;
            if (!request.complete()) {
                if (request.timeout(now) >= m_commandTimeout) {
                    logMsg("timeout proxy " + request.path());
                    if (freeze_timeout || freeze) {
                        timeout(true);
                        return;
                    } else {
                        lost(LGError.errorSessionLost);
                        return;
                    }
                }
                break;
            }
            m_prxRequestQuery.Dequeue();
            m_prxRequestReady.Enqueue(request);
        }
        // Each request is removed from the table by m_index before its callback runs. Proxy
        // requests are always delivered through cb().
        while(m_prxRequestReady.Count > 0) {
            LGSessionRequest request = m_prxRequestReady.Dequeue() as LGSessionRequest;
            m_prxRequest.Remove(request.m_index);
            request.cb().execute(LGEvent.lgEvent("", request.error(), this, request));
        }
        // Waiting requests are sent until nextProxySend reports it cannot send more.
        while(m_prxRequestWait.Count > 0) {
            if (!nextProxySend()) {
                break;
            }
        }
        
        while(m_srvRequestQuery.Count > 0) {
            LGSessionRequest request = m_srvRequestQuery.Peek() as LGSessionRequest;
            if (!request.complete()) {
                if (request.timeout(now) >= m_commandTimeout) {
                    logMsg("timeout server " + request.path());
                    if (freeze_timeout || freeze) {
                        timeout(true);
                        return;
                    } else {
                        lost(LGError.errorSessionLost);
                        return;
                    }
                }
                break;
            }
            m_srvRequestQuery.Dequeue();
            m_srvRequestReady.Enqueue(request);
        }
        while(m_srvRequestReady.Count > 0) {
            LGSessionRequest request = m_srvRequestReady.Dequeue() as LGSessionRequest;
            m_srvRequest.Remove(request.m_index);
            // A server request without a callback is delivered as an event on its own path,
            // carrying its error code.
            if (request.cb() != null) {
                request.cb().execute(LGEvent.lgEvent("", request.error(), this, request));
            } else {
                eventSend(request.path(), request, request.error());
            }
        }
        while(m_srvRequestWait.Count > 0) {
            if (!nextServerSend()) {
                break;
            }
        }
        
        // The ping deadline is checked only in the Open state. Here only freeze_timeout, not the
        // freeze window, selects timeout(true) over lost().
        if (m_state.stateIsCurrent(m_stOpen)) { //! pinging...

            if (now - m_pingTime > m_pingTimeout) {
                logMsg("timeout ping " + (now - m_pingTime).ToString());
                if (freeze_timeout) {
                    timeout(true);
                    return;
                } else {
                    lost(LGError.errorSessionLost);
                    return;
                }
            }
        }
    }

    /// <summary>
    /// Announces shutdown only if the session was valid, always announces close, then stops and
    /// wipes identity and profile fields.
    /// </summary>
    protected void clear() { //!< Clear.
        
        if (isValid()) {
            // m_valid is cleared before the shutdown event is sent, so listeners already see an
            // invalid session.
            m_valid = false;
            eventSend(eventShutdown, this, 0);
        } else {
            m_valid = false;
        }
        
        eventSend(eventClose, this, 0);
        
        stop();
        
        m_hsh = null;
        m_sid = null;
        m_key = null;
        m_pingTime = 0;
        m_sleepTime = 0;
        m_freezeTime = 0;
        m_seq = 0;
        m_unique = 0;
        m_user = 0;
        m_guest = false;
        m_quick = null;
        m_gcid = null;
        m_secret = null;
        m_login = null;
        m_password = null;
        m_nick = null;
        m_gender = 0;
        m_birthday = null;
        m_language = 0;
        m_country = 0;
        m_avatar = 0;
        m_color = null;
        m_status = 0;
        m_rating = 0;
        m_level = 0;
        m_levelNext = 0;
        m_levelNextProgress = 0;
        m_location = null;
        m_balance = 0;
        m_authdate = null;
        m_authtime = null;
        m_regdate = null;
        m_regtime = null;
        
        // Request bookkeeping and pools are reset next; m_open is cleared last.
        clean();
    
        m_open = false;
    }
    
    /// <summary>
    /// Drops all pending proxy and server requests and their counters, and returns every busy HTTP
    /// object and proxy pack to its free list after cancelling it.
    /// </summary>
    protected void clean() { //!< Cleanup.
        m_prxRequest.Clear();
        m_prxRequestWait.Clear();
        m_prxRequestQuery.Clear();
        m_prxRequestReady.Clear();
        m_prxRequestCount = 0;
        
        m_srvRequest.Clear();
        m_srvRequestWait.Clear();
        m_srvRequestQuery.Clear();
        m_srvRequestReady.Clear();
        m_srvRequestCount = 0;
        
        m_pingTime = 0;
        m_sleepTime = 0;
        m_freezeTime = 0;
        
        // Each busy object is cancelled before it goes back to the free list, so a reused object
        // does not carry an old request.
        while(m_buzyHttp.Count > 0) {
            LGHttp request = m_buzyHttp[0];
            m_buzyHttp.RemoveAt(0);
            request.cancel();
            m_freeHttp.Add(request);
        }
        m_buzyHttp.Clear();
        
        while(m_buzyProxy.Count > 0) {
            LGHttpPack pack = m_buzyProxy[0];
            m_buzyProxy.RemoveAt(0);
            pack.cancel();
            m_freeProxy.Add(pack);
        }
        m_buzyProxy.Clear();
    }

    /// <summary>
    /// This is 0 before logon and after clear().
    /// </summary>
    public int id() {
        return m_user;
    } //!< Get user id.

    /// <summary>
    /// Pre-increments the counter, so the first seq(true) after a reset returns 1. Without the flag
    /// it only reads the value.
    /// </summary>
    public int seq(bool next = false) { //!< Get sequence.
        if (!next) {
            return m_seq;
        }
        return ++m_seq;
    }

    /// <summary>
    /// This counter and the server counter below follow the same read or pre-increment rule, and
    /// clean() resets both to 0.
    /// </summary>
    public int cmdProxy(bool next = false) { //!< Get proxy command count.
        if (!next) {
            return m_prxRequestCount;
        }
        return ++m_prxRequestCount;
    }

    public int cmdServer(bool next = false) { //!< Get server command count.
        if (!next) {
            return m_srvRequestCount;
        }
        return ++m_srvRequestCount;
    }

    public string sid() { //!< Get session id.
        return m_sid;
    }

    public string key() { //!< Get session key.
        return m_key;
    }

    public string hsh() { //!< Get session hash.
        return m_hsh;
    }

    /// <summary>
    /// Returns null unless the session is valid and active and both proxy URLs are present. Null
    /// session strings are written as empty strings.
    /// </summary>
    public LGData info() { //!< Get info.
        if (!isValid() || !isActive()) return null;
        if (proxyUrlHttp() == null || proxyUrlSock() == null) return null;
        LGData node = new LGData("user");
        node.attrAdd("id", m_user);
        node.attrAdd("proxy.http", proxyUrlHttp());
        node.attrAdd("proxy.sock", proxyUrlSock());
        node.attrAdd("session.code", LGApplication.app().code());
        node.attrAdd("session.device", LGApplication.app().system(true, false));
        node.attrAdd("session.partner", LGApplication.app().partner());
        node.attrAdd("session.key", m_key != null ? m_key : "");
        node.attrAdd("session.sid", m_sid != null ? m_sid : "");
        node.attrAdd("session.hsh", m_hsh != null ? m_hsh : "");
        node.nodeAdd(m_locatorData.clone());

        return node;
    }

    /// <summary>
    /// This overload passes null to the one-argument overload.
    /// </summary>
    public string infoUrlParam() {
        
        return infoUrlParam(null);
    }
}
}
