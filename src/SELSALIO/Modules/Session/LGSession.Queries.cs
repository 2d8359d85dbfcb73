/*
 * Runs the session's server queries and the handlers that apply their replies: balance, session
 * lifecycle steps, sleep, wake and restore, push token, logout, account links, polling, ping, and
 * profile load and save. Most lifecycle steps follow one pattern. A step claims its condition on
 * m_state with conditionWork, does its work or sends a request, and later settles the condition
 * with conditionDone or conditionFail. Several requests can also be sent outside their condition;
 * a failed reply to such a request calls lost(). sessionQuery bundles requests waiting in
 * m_srvRequestWait into one poll, and onSessionQuery hands each reply node to onServerRecv.
 */
using UnityEngine;
using System;
using System.IO;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Common.Http;
using SELSALIO.Models;

namespace SELSALIO.Modules.Session {
    public partial class LGSession: SELSALIO.Common.LGObjectUpdate {
        #region Balance Queryies

        /// <summary>
        /// Refuses only when the balance condition is running and cannot be claimed. Outside that
        /// condition, for example from balance(true), the request is sent anyway and the reply is
        /// handled as a standalone query.
        /// </summary>
        protected bool balanceQuery() {
            if(m_state.conditionIsRun(m_ctBalanceQuery) && (!m_state.conditionWork(m_ctBalanceQuery))) return false;
            eventSend(eventBalanceLoadTry,this);
            logMsg("balance query");
            LGData cmd=LGData.lgData("data");
            cmd.nodeAdd("user");
            cmd.attrAddInt("user.id",m_user);
            // The reply arrives in onBalanceQuery, with the LGSessionRequest carried in e.m_data.
            sendServer("/bankerfun/balance_get",cmd,this,onBalanceQuery);
            return true;
        }
        
        protected void onBalanceQuery(LGEvent e) {
            m_state.conditionIsWork(m_ctBalanceQuery);
            LGSessionRequest request=(LGSessionRequest)e.m_data;
            if(request.isOk()) {
                // The balance string from the reply is decoded with the session key m_key, so it
                // must be called only after a logon has set that key.
                m_balance=LGCommon.balanceDecode(request.msg().attrStr("user.balance"),m_key);
                eventSend(eventBalanceLoad,this);
                eventSend(eventBalance,this);
                logMsg("balance query ok = "+m_balance);
                if(m_state.conditionIsWork(m_ctBalanceQuery)) {
                    m_state.conditionDone(m_ctBalanceQuery);
                }
            } else {
                eventSend(eventBalanceLoad,this,request.error());
                eventSend(eventBalance,this,request.error());
                logMsg("open session failed - balance query error = "+request.error());
                // A failure inside the balance condition fails it with code 1. A failure of a
                // standalone query, when no condition is in work, drops the session through
                // lost().
                if(m_state.conditionIsWork(m_ctBalanceQuery)) {
                    m_state.conditionFail(m_ctBalanceQuery,1);
                } else {
                    lost();
                }
            }
        }
        
        public long balance() {
            return(m_balance);
        }
        
        /// <summary>
        /// With query true, a new request is sent but the value returned is still the cached one.
        /// The refreshed balance comes later, through eventBalance.
        /// </summary>
        public long balance(bool query) {
            if(query) balanceQuery();
            return(m_balance);
        }
        
        /// <summary>
        /// Compares the cached balance, so it reflects the last successful reply. For example, 4999
        /// counts as low and 5000 does not.
        /// </summary>
        public bool isBalanceLow() {
            return(m_balance<5000);
        }
        #endregion
        #region Session Commands
        
        /// <summary>
        /// Opening twice is harmless: if m_open is already set, the condition is marked done and
        /// false is returned without restarting updates. m_valid stays false until sessionReady
        /// completes.
        /// </summary>
        protected bool sessionOpen() {
            if(!m_state.conditionWork(m_ctSessionOpen)) return false;
            if(m_open) {m_state.conditionDone(m_ctSessionOpen);return false;}
            // If the update loop fails to start, the condition is left in work and m_open stays
            // false.
            if(!start(20L,0)) {logMsg("start updates failed");return false;}
            m_open=true;
            m_valid=false;
            m_state.conditionDone(m_ctSessionOpen);
            return true;
        }
        
        protected bool sessionCreate() {
            if(!m_state.conditionWork(m_ctSessionCreate)) return false;
            logMsg("create ok for user "+m_user);
            // Once a user is created, the push token and both account links are sent. Each of
            // these returns early on its own if its inputs are missing.
            tokenQuery();
            linkQuickQuery(LGApplication.app().code());
            linkGcidQuery(LGApplication.app().code(),LGApplication.app().gcId());
            eventSend(eventCreate,this);
            m_state.conditionDone(m_ctSessionCreate);
            return true;
        }
        
        protected bool sessionRestore() {
            if(!m_state.conditionWork(m_ctSessionRestore)) return false;
            logMsg("restore ok for user "+m_user);
            eventSend(eventRestore,this);
            LGApplication.app().tracker().trackEvent("connection","restore","",0);
            m_state.conditionDone(m_ctSessionRestore);
            return true;
        }
        
        protected bool sessionSleep() {
            if(!m_state.conditionWork(m_ctSessionSleep)) return false;
            logMsg("sleep ok for user "+m_user);
            // Updates are stopped and cleaned before the sleep time is stored. wakeQuery reads
            // m_sleepTime to reject a wake after m_sleepTimeout and restarts updates itself.
            stop();clean();
            m_sleepTime= LGCommon.now();
            eventSend(eventSleep,this);
            LGApplication.app().tracker().trackEvent("app","sleep","",0);
            m_state.conditionDone(m_ctSessionSleep);
            return true;
        }
        
        protected bool sessionWake() {
            if(!m_state.conditionWork(m_ctSessionWake)) return false;
            logMsg("wake ok for user "+m_user);
            // Resetting m_sleepTime to zero disables the timeout check in wakeQuery until the next
            // sleep.
            m_sleepTime=0;
            eventSend(eventWake,this);
            m_state.conditionDone(m_ctSessionWake);
            LGApplication.app().tracker().trackEvent("app","wake","",0);
            return true;
        }
        
        protected bool sessionReady() {
            if(!m_state.conditionWork(m_ctSessionReady)) return false;
            // The logon method reported to the web bridge is derived from whichever condition
            // completed. A finished register query takes precedence and reports "galvira" as a
            // registration. Otherwise the logon conditions are checked in the fixed order below
            // and the first one done wins. If none is done, the label stays "logon".
            string logon_by="unknown";
            bool reg=false;
            if(m_state.conditionIsDone(m_ctRegisterQuery)) {reg=true;logon_by="galvira";}
            else {
                reg=false;
                logon_by="logon";
                if(m_state.conditionIsDone(m_ctLogonGuestQuery)) logon_by="guest";
                else if(m_state.conditionIsDone(m_ctLogonGalviraQuery)) logon_by="galvira";
                else if(m_state.conditionIsDone(m_ctLogonQuickQuery)) logon_by="quick";
                else if(m_state.conditionIsDone(m_ctLogonGamecenterQuery)) logon_by="gamecenter";
                else if(m_state.conditionIsDone(m_ctLogonExternalQuery)) logon_by="external";
                else if(m_state.conditionIsDone(m_ctLogonSessionQuery)) logon_by="session";
                else if(m_state.conditionIsDone(m_ctLogonLastQuery)) logon_by="last";
            }
            // Pinging starts from the moment the session is ready; onPing updates m_pingTime
            // later.
            m_pingTime=LGCommon.now();
            m_state.conditionDone(m_ctSessionReady);
            m_valid=true;
            logMsg("ready for user "+m_user);
            // The pending location is taken and cleared before eventOpen is sent, so it is
            // delivered once, as eventLocation after eventOpen, and is not replayed on a later
            // ready.
            string l=m_location;m_location=null;
            eventSend(eventOpen,this);
            if(l!=null) eventSend(eventLocation,l);
            LGApplication.app().tracker().trackEvent("app","enter","",0);
            // Only on the web platform is the page told about the user, with the registration or
            // the logon call chosen by reg.
            if(LGApplication.app().isWeb()) {
                if(reg) LGApplication.app().webBridge().jsRegisterUser(m_user,m_key,logon_by);
                else LGApplication.app().webBridge().jsLogonUser(m_user,m_key,logon_by);
            }
            return true;
        }
        
        protected bool sessionShutdown() {
            if(!m_state.conditionWork(m_ctSessionShutdown)) return false;
            m_state.conditionDone(m_ctSessionShutdown);
            return true;
        }
        
        protected bool sessionLost() {
            if(!m_state.conditionWork(m_ctSessionLost)) return false;
            m_state.conditionDone(m_ctSessionLost);
            return true;
        }
        
        protected bool sessionClose() {
            if(!m_state.conditionWork(m_ctSessionClose)) return false;
            // Closing a session that never opened just completes the condition; clear() runs only
            // when m_open is set.
            if(!m_open) {m_state.conditionDone(m_ctSessionClose);return true;}
            clear();
            m_state.conditionDone(m_ctSessionClose);
            return true;
        }
        #endregion
        #region Shutdown Path
        
        /// <summary>
        /// Calls pathFail with code 1 before beginning the shutdown path, and returns whether
        /// pathBegin accepted it.
        /// </summary>
        public bool shutdown() {
            m_state.pathFail(1);
            return m_state.pathBegin(m_ptShutdown);
        }
        
        /// <summary>
        /// Same ordering as shutdown, for the close path; the result of pathBegin is not reported.
        /// </summary>
        protected void close() {
            m_state.pathFail(1);
            m_state.pathBegin(m_ptClose);
        }
        #endregion
        #region Sleep Path
        
        protected void onSleep(LGEvent e) {
            logMsg("sleep event receved");
            // A sleep event always counts as neither active nor in the foreground, so it always
            // takes the sleep branch below.
            sleep(false,false);
        }
        
        /// <summary>
        /// Acts only when both a and f are false. If the sleep path cannot begin and some path
        /// other than sleep is current, the outcome depends on that path. A running wake path is
        /// failed with 10010 and replaced by sleep-continue when the state is already sleep, or by
        /// sleep otherwise. Any other running path gets an interrupt. If no path is current, or
        /// sleep is already running, nothing more happens.
        /// </summary>
        protected void sleep(bool a,bool f) {
            logMsg("sleep active="+(a?"yes":"no")+" foreground="+(f?"yes":"no"));
            if((!a)&&(!f)) {
                if(!m_state.pathBegin(m_ptSleep)) {
                    if(m_state.pathCurrent()!=null && !m_state.pathIsRun(m_ptSleep)) {
                        if(m_state.pathIsRun(m_ptWake)) {
                            m_state.pathFail(10010);
                            if(m_state.stateIsCurrent(m_stSleep)) {
                                if(!m_state.pathBegin(m_ptSleepContinue)) {interrupt(LGError.errorSessionSleep,eventSleep);return;}
                            } else {
                                if(!m_state.pathBegin(m_ptSleep)) {interrupt(LGError.errorSessionSleep,eventSleep);return;}
                            }
                        } else {
                            interrupt(LGError.errorSessionSleep,eventSleep);
                        }
                    }
                }
            }
        }
        
        /// <summary>
        /// Does not contact the server. The condition is completed right away by calling
        /// onSleepQuery with a null event, so onSleepQuery must never read its argument.
        /// </summary>
        protected bool sleepQuery() {
            if(!m_state.conditionWork(m_ctSleepQuery)) return false;
            logMsg("sleep query...");
            LGData cmd=LGData.lgData("data");
            cmd.nodeAdd("session");
            cmd.attrAddStr("session.hsh",m_hsh);
            cmd.attrAddStr("session.sid",m_sid);
            cmd.attrAddStr("session.key",m_key);
            cmd.nodeAdd("user");
            cmd.attrAddInt("user.id",m_user);
            onSleepQuery(null);
            return true;
        }
        
        protected void onSleepQuery(LGEvent e) {
            // The guard makes a second call harmless once the condition has been settled.
            if(!m_state.conditionIsWork(m_ctSleepQuery)) return;
            logMsg("sleep error="+0);
                m_state.conditionDone(m_ctSleepQuery);
        }
        #endregion
        #region Wake Path
        
        protected void onWake(LGEvent e) {
            logMsg("wake event receved");
            // A wake event passes true for both flags, which is the only combination wake acts on.
            wake(true,true);
        }
        
        protected void wake(bool a,bool f) {
            logMsg("wake active="+(a?"yes":"no")+" foreground="+(f?"yes":"no"));
            if(a && f) {
                    m_state.pathBegin(m_ptWake);
            }
        }
        
        protected void wakeQuery() {
            if(!m_state.conditionWork(m_ctWakeQuery)) return;
            // Rejects a wake when the app slept longer than m_sleepTimeout. For example, with
            // m_sleepTime 1000, timeout 300 and now 1400, the gap of 400 exceeds 300, so the
            // condition fails with 10011. A zero m_sleepTime skips this check.
            if((m_sleepTime>0)&&((LGCommon.now()-m_sleepTime)>m_sleepTimeout)) {
                m_state.conditionFail(m_ctWakeQuery,10011);
                return;
            }
            logMsg("wake query...");
            clean();
            // sessionSleep stopped the update loop, so it is restarted before sending. Without
            // this, the proxy reply would have nothing to deliver it.
            if(!this.isRun()) {
                if(!start(20L,0)) {m_state.conditionFail(m_ctWakeQuery,10011);return;}
            }
            LGData cmd=LGData.lgData("data");
            cmd.nodeAdd("session");
            cmd.attrAddStr("session.hsh",m_hsh);
            cmd.attrAddStr("session.sid",m_sid);
            cmd.attrAddStr("session.key",m_key);
            cmd.nodeAdd("user");
            cmd.attrAddInt("user.id",m_user);
            sendProxy("cmd_ctr","/session/user/wake",cmd,this,onWakeQuery,true);
        }
        
        protected void onWakeQuery(LGEvent e) {
            if(!m_state.conditionIsWork(m_ctWakeQuery)) return;
            LGSessionRequest request=(LGSessionRequest)e.m_data;
            logMsg("wake error="+e.m_error);
            // Any error in the reply fails the wake condition with 10011; a success lets the path
            // continue.
            if(request.isError()) {
                m_state.conditionFail(m_ctWakeQuery,10011);
            } else {
                m_state.conditionDone(m_ctWakeQuery);
            }
        }
        
        /// <summary>
        /// Sends to the same server command as wakeQuery but under its own condition. It does not
        /// check the sleep timeout or restart updates, and its failure code is 10003.
        /// </summary>
        protected void restoreQuery() {
            if(!m_state.conditionWork(m_ctRestoreQuery)) return;
            logMsg("restore query...");
            clean();
            LGData cmd=LGData.lgData("data");
            cmd.nodeAdd("session");
            cmd.attrAddStr("session.hsh",m_hsh);
            cmd.attrAddStr("session.sid",m_sid);
            cmd.attrAddStr("session.key",m_key);
            cmd.nodeAdd("user");
            cmd.attrAddInt("user.id",m_user);
            sendProxy("cmd_ctr","/session/user/wake",cmd,this,onRestoreQuery,true);
        }
        
        protected void onRestoreQuery(LGEvent e) {
            if(!m_state.conditionIsWork(m_ctRestoreQuery)) return;
            LGSessionRequest request=(LGSessionRequest)e.m_data;
            logMsg("restore error="+e.m_error);
            if(request.isError()) {
                m_state.conditionFail(m_ctRestoreQuery,10003);
            } else {
                m_state.conditionDone(m_ctRestoreQuery);
            }
        }
        #endregion
        #region Social Commands
        
        /// <summary>
        /// Public alias that forwards to tokenQuery.
        /// </summary>
        public bool token() {
            return tokenQuery();
        }
        public bool tokenQuery() {
            string token=LGPush.m_token;
            // Without a push token from LGPush there is nothing to register, so false is returned
            // and no request is made.
            if((token==null)||(token.Length==0)) {
                logMsg("token query failed - no token");
                return false;
            }
            logMsg("token query...");
            LGData cmd=new LGData("data");
            cmd.nodeAdd("session");
            cmd.attrAddStr("session.hsh",m_hsh);
            cmd.attrAddStr("session.sid",m_sid);
            cmd.attrAddStr("session.key",m_key);
            cmd.nodeAdd("user");
            cmd.attrAddInt("user.id",m_user);
            cmd.attrAddStr("user.guest","0");
            cmd.attrAddStr("user.project",LGApplication.app().projectId());
            cmd.attrAddStr("user.code",LGApplication.app().code());
            cmd.attrAddStr("user.partner",LGApplication.app().partner());
            cmd.attrAddStr("user.language",LGLocalizator.language());
            cmd.attrAddStr("user.token",LGCommon.urlEncode(token));
            // The referrer is sent only when it has more than one character.
            if((LGPush.m_refUrl!=null)&&(LGPush.m_refUrl.Length>1)) cmd.attrAddStr("user.ref_url",LGCommon.urlEncode(LGPush.m_refUrl));
            // Goes through plain HTTP to the auth host rather than the session proxy. The return
            // value is whatever httpSend reports; the reply only gets logged.
            return httpSend("https://"+getUrlAuth()+"/social/push.php",cmd,onTokenQuery);
    }
        protected void onTokenQuery(LGEvent e) {
            LGHttpData http=(LGHttpData)e.m_data;
            // On a connection error the HTTP object is cancelled before returning, and no session
            // state changes on either outcome.
            if(e.isError()) {http.cancel();logMsg("token query failed - connection error");return;}
            LGData data=http.responseData();
            logMsg("token query complete: "+data.toString());
        }
        
        protected bool logoutQuery() {
            if(!m_state.conditionWork(m_ctLogoutQuery)) return false;
            logMsg("logout user = "+m_user+"...");
            eventSend(eventLogoutTry,this);
            LGData cmd=LGData.lgData("data");
            cmd.nodeAdd("session");
            cmd.attrAddStr("session.hsh",m_hsh);
            cmd.attrAddStr("session.sid",m_sid);
            cmd.attrAddStr("session.key",m_key);
            cmd.nodeAdd("user");
            cmd.attrAddInt("user.id",m_user);
            // The logout request is built by hand so that onLogoutQuery can be attached as its
            // callback before sending.
            LGSessionRequest request=LGSessionRequest.lgRequest("cmd_ctr","/session/user/logout",cmd);
            request.cb(LGCallback.lgCallback(this,onLogoutQuery));
            return sendProxy(request,false);
        }
        
        protected void onLogoutQuery(LGEvent e) {
            if(!m_state.conditionIsWork(m_ctLogoutQuery)) return;
            logMsg("logout error="+e.m_error);
            // The event's error code is passed to the tracker as the value of the leave event, so
            // failed and successful logouts are both recorded. The condition completes either way.
            LGApplication.app().tracker().trackEvent("app","leave","", e.m_error);
            m_state.conditionDone(m_ctLogoutQuery);
            eventSend(eventLogout,this);
        }
        
        protected bool linkQuick(string quick) {
            return linkQuickQuery(quick);
        }
        /// <summary>
        /// A per-device counter is stored under a key built from the encoded quick value. On first
        /// use nothing is stored, so -10 is written and the link request is sent. Later calls with
        /// a negative value add one and return false without sending, and calls with a value of
        /// zero or more return true. So "-10" becomes "-9" with no request, and after a successful
        /// link the stored user id makes later calls return true. An empty stored string skips this
        /// branch and resends.
        /// </summary>
        protected bool linkQuickQuery(string quick) {
            if(!isLogon()) return false;
            if(quick==null) return false;
            if(quick.Length<1) return false;
            logMsg("link quick "+quick);
            string s="user.link.quick."+LGCommon.urlEncode(quick);
            string v=LGApplication.readString(s);
            if(v==null) {v=(-10).ToString();LGApplication.writeString(s,v);}
            else if(v.Length>0) {
                int i=LGCommon.stringToInt(v);
                if(i>=0) return true;
                else if(i<0) {v=(i+1).ToString();LGApplication.writeString(s,v);return false;}
            }
            LGData cmd=LGData.lgData("data");
            cmd.nodeAdd("session");
            cmd.attrAddStr("session.hsh",m_hsh);
            cmd.attrAddStr("session.sid",m_sid);
            cmd.attrAddStr("session.key",m_key);
            cmd.nodeAdd("user");
            cmd.attrAddInt("user.id",m_user);
            cmd.attrAddStr("user.quick",LGCommon.urlEncode(quick));
            // The request carries quick URL-encoded, and onLinkQuick decodes it to find the
            // storage key again.
            sendProxy("/session/user/link",cmd,this,onLinkQuick,true);
            return true;
        }
        /// <summary>
        /// The storage key is rebuilt from the quick value carried in the sent command, decoded and
        /// then encoded again as in linkQuickQuery. An error adds one to a negative counter. A
        /// success replaces the counter with the user id the command carried.
        /// </summary>
        protected void onLinkQuick(LGEvent e) {
            LGSessionRequest request=(LGSessionRequest)e.m_data;
            LGData cmd=request.cmd();
            string id=cmd.attrStr("user.id");
            string quick=LGCommon.urlDecode(cmd.attrStr("user.quick"));
            string s="user.link.quick."+LGCommon.urlEncode(quick);
            logMsg("link quick "+quick+" error="+request.error());
            if(request.isError()) {
                string v=LGApplication.readString(s);
                int i=LGCommon.stringToInt(v);
                if(i<0) {v=(i+1).ToString();LGApplication.writeString(s,v);}
            } else {
                LGApplication.writeString(s,id);
            }
        }
        
        /// <summary>
        /// Public alias that forwards to linkGcidQuery.
        /// </summary>
        public bool linkGcid(string quick,string gcid) {
            return linkGcidQuery(quick,gcid);
        }
        /// <summary>
        /// Keeps the same counter scheme as linkQuickQuery, but keyed by the encoded gcid, and both
        /// quick and gcid must be non-empty.
        /// </summary>
        public bool linkGcidQuery(string quick,string gcid) {
            if(!isLogon()) return false;
            if(quick==null) return false;
            if(quick.Length<1) return false;
            if(gcid==null) return false;
            if(gcid.Length<1) return false;
            logMsg("link quick/gcid "+quick+"/"+gcid);
            string s="user.link.gcid."+LGCommon.urlEncode(gcid);
            string v=LGApplication.readString(s);
            if(v==null) {v=(-10).ToString();LGApplication.writeString(s,v);}
            else if(v.Length>0) {
                int i=LGCommon.stringToInt(v);
                if(i>=0) return true;
                else if(i<0) {v=(i+1).ToString();LGApplication.writeString(s,v);return false;}
            }
            LGData cmd=LGData.lgData("data");
            cmd.nodeAdd("session");
            cmd.attrAddStr("session.hsh",m_hsh);
            cmd.attrAddStr("session.sid",m_sid);
            cmd.attrAddStr("session.key",m_key);
            cmd.nodeAdd("user");
            cmd.attrAddInt("user.id",m_user);
            // The gcid is sent encoded with xorEncode3 using quick and 4. onLinkGcid reverses it
            // with xorDecode3 and the same quick to find the storage key.
            string g=LGCommon.xorEncode3(gcid,quick,4);
            cmd.attrAdd("user.quick",LGCommon.urlEncode(quick));
            cmd.attrAdd("user.gcid",LGCommon.urlEncode(g));
            sendProxy("cmd_ctp","/session/user/link",cmd,this,onLinkGcid,true);
            return true;
        }
        /// <summary>
        /// Recovers the gcid from the sent command by URL-decoding it and then applying xorDecode3
        /// with the decoded quick. It then updates the counter or stores the user id, exactly as
        /// onLinkQuick does.
        /// </summary>
        protected void onLinkGcid(LGEvent e) {
            LGSessionRequest request=(LGSessionRequest)e.m_data;
            LGData cmd=request.cmd();
            string id=cmd.attrStr("user.id");
            string quick=LGCommon.urlDecode(cmd.attrStr("user.quick"));
            string g=LGCommon.urlDecode(cmd.attrStr("user.gcid"));
                   g=LGCommon.xorDecode3(g,quick);
            string s="user.link.gcid."+LGCommon.urlEncode(g);
            logMsg("link gcid "+g+" error="+request.error());
            if(request.isError()) {
                string v=LGApplication.readString(s);
                int i=LGCommon.stringToInt(v);
                if(i<0) {v=(i+1).ToString();LGApplication.writeString(s,v);}
            } else {
                LGApplication.writeString(s,id);
            }
        }
        #endregion
        #region Query Action
        
        /// <summary>
        /// Polls only in the open state, and returns true when no poll is due. A poll is due in
        /// three cases: on the very first call, when both timestamps are zero; when requests are
        /// waiting and at least m_queryWait has passed since the last reply; or when m_queryPeriod
        /// has elapsed since the last reply. For example, with m_queryRecv 1000 and period 500, no
        /// poll is sent at 1400 and one is sent at 1500.
        /// </summary>
        protected bool sessionQuery() {
            if(!m_state.stateIsCurrent(m_stOpen)) return false;
            long now=LGCommon.now();
            bool query=false;
            if(((m_querySend<1)&&(m_queryRecv<1))
              || ((m_srvRequestWait.Count>0)&&(m_queryRecv>0)&&(now-m_queryRecv>=m_queryWait))
              || ((m_queryRecv>0)&&((m_queryRecv+m_queryPeriod)<=now))
              ) query=true;
            if(!query) return true;
            eventSend(eventQueryTry,this);
            // Zeroing m_queryRecv while m_querySend is set makes all three conditions false until
            // the reply arrives, so only one poll is in flight at a time.
            m_querySend=LGCommon.now();m_queryRecv=0;
            LGData cmd=LGData.lgData("data");
            LGData query_node=cmd.nodeAdd("query");
            query_node.attrAdd("wait",m_queryWait);
            // Waiting requests move into m_srvRequestQuery in their original order, and their
            // commands become child nodes of the query node.
            while(m_srvRequestWait.Count>0) {
                LGSessionRequest wait=(LGSessionRequest)m_srvRequestWait.Dequeue();
                m_srvRequestQuery.Enqueue(wait);
                query_node.nodeAdd(wait.cmd());
            }
            LGSessionRequest request=LGSessionRequest.lgRequest("cmd_ctp","/session/query",cmd);
            request.cb(LGCallback.lgCallback(this,onSessionQuery));
            return sendProxy(request,false);
        }
        
        protected void onSessionQuery(LGEvent e) {
            // The receive time is set before any check, so the next poll is timed from this reply
            // even when it failed.
            m_queryRecv=LGCommon.now();
            if(e.isError()) {
                logMsg("query failed - unknown error");
                eventSend(eventQuery,this,LGError.errorSessionLost);
                lost();
                return;
            }
            LGSessionRequest request=(LGSessionRequest)e.m_data;
            // Any reply not named "ok" is treated as a lost session, like a transport error.
            if(request.msg().name()!="ok") {
                logMsg("query failed - answer error");
                eventSend(eventQuery,this,LGError.errorSessionLost);
                lost();
                return;
            }
            eventSend(eventQuery,this,request.error());
            LGData data=request.msg();
            int i;
            // Each child node of the reply is wrapped as its own request and dispatched through
            // onServerRecv, all sharing the outer request's error code.
            for(i=0;i<data.nodeCount();i++) {
                onServerRecv(LGEvent.lgEvent("",request.error(),this,LGSessionRequest.lgRequest(data.node(i))));
            }
        }
        #endregion
        #region Query Commands
        
        protected void onPing(LGEvent e) {
            LGSessionRequest request=(LGSessionRequest)e.m_data;
            // The timer value from the server is echoed back unchanged through pong, and
            // m_pingTime records when the ping arrived.
            long value=request.cmd().attrLong("timer.value");
            pong(value);
            m_pingTime=LGCommon.now();
        }
        
        protected void pong(long value) {
            LGData cmd=LGData.lgData("data");
            cmd.nodeAdd("timer");
            cmd.attrAddLong("timer.value",value);
            sendServer("/lobby/pong",cmd,this,onPong);
        }
        
        protected void onPong(LGEvent e) {
            LGSessionRequest request=(LGSessionRequest)e.m_data;
            // The reply's timer.late is only logged and does not change any session state.
            long late=request.msg().attrLong("timer.late");
            logMsg("ping latency="+late+"ms");
        }
        
        protected void onLog(LGEvent e) {
            LGSessionRequest request=(LGSessionRequest)e.m_data;
            // The requested line count is only logged; the whole log is sent to support
            // regardless.
            string l=request.cmd().attrStr("track.log.lines");
            logMsg("tracklog requested '"+l+"' log lines");
            LGApplication.app().tracker().trackEvent("log","tracklog","",0);
            LGApplication.app().tracker().sendLogToSupport("all",null);
        }
        #endregion
        #region Profile Commands

        public bool profileLoad() {
            if(!isLogon()) return false;
            // Same guard as balanceQuery: refused only while the profile condition is running and
            // cannot be claimed.
            if(m_state.conditionIsRun(m_ctProfileQuery) && (!m_state.conditionWork(m_ctProfileQuery))) return false;
            logMsg("profile load...");
            LGData cmd=LGData.lgData("data");
            cmd.nodeAdd("user");
            cmd.attrAddInt("user.id",m_user);
            LGSessionRequest request=LGSessionRequest.lgRequest("cmd_ctp","/session/user/profile/common/load",cmd);
            request.cb(LGCallback.lgCallback(this,onProfileLoad));
            eventSend(eventProfileLoadTry,this);
            return sendProxy(request,true);
        }
        private void onProfileLoad(LGEvent e) {
            LGSessionRequest request=(LGSessionRequest)e.m_data;
            logMsg("profile load error="+request.error());
            if(request.isOk()) {
                logMsg("profile load ok");
                m_regdate=request.msg().attrStr("user.register");
                // The register value must be at least 11 characters long, or Substring throws
                // before any other field is set.
                m_regtime=m_regdate.Substring(11);
                m_login=LGCommon.urlDecode(request.msg().attrStr("user.login"));
                m_password=LGCommon.urlDecode(request.msg().attrStr("user.password"));
                m_nick=LGCommon.urlDecode(request.msg().attrStr("user.nick"));
                m_gender=request.msg().attrInt("user.gender");
                m_birthday=request.msg().attrStr("user.birthday");
                m_language=request.msg().attrInt("user.language");
                m_country=request.msg().attrInt("user.country");
                m_avatar=request.msg().attrInt("user.avatar");
                m_color=request.msg().attrStr("user.color");
                m_status=request.msg().attrInt("user.status");
                m_rating=request.msg().attrInt("user.rating");
                m_localLanguage=request.msg().attrInt("user.place_language");
                m_localCountry=request.msg().attrInt("user.place_country");
                m_localCity=request.msg().attrInt("user.place_city");
                // The same reply fields are copied into the stored user record. City is kept both
                // as the raw string and as a number, and the city name is taken in Russian or
                // English depending on the current language.
                VELDETOUser me=LGApplication.app().storage().me();
                        me.m_login=LGCommon.urlDecode(request.msg().attrStr("user.login"));
                        me.m_password=LGCommon.urlDecode(request.msg().attrStr("user.password"));
                        me.m_nick=LGCommon.urlDecode(request.msg().attrStr("user.nick"));
                        me.m_enterFirst=LGCommon.localDateTime(request.msg().attrStr("user.register"));
                        me.m_enterLast=LGCommon.nowDateTime();
                        me.m_gender=request.msg().attrInt("user.gender");
                        me.m_birthday=request.msg().attrStr("user.birthday");
                        me.m_avatar=request.msg().attrInt("user.avatar");
                        me.m_color=request.msg().attrStr("user.color");
                        me.m_status=request.msg().attrInt("user.status");
                        me.m_rating=request.msg().attrInt("user.rating");
                        me.m_language=request.msg().attrInt("user.language");
                        me.m_languageGeo=request.msg().attrInt("user.place_language");
                        me.m_country=request.msg().attrInt("user.country");
                        me.m_countryGeo=request.msg().attrInt("user.place_country");
                        me.m_city=request.msg().attrStr("user.place_city");
                        me.m_cityGeo=request.msg().attrInt("user.place_city");
                        me.m_cityGeoName=(LGLocalizator.isLanguage("ru")) ? LGCommon.urlDecode(request.msg().attrStr("user.place_city_ru")) : LGCommon.urlDecode(request.msg().attrStr("user.place_city_en"));
                        me.m_online=true;
            }
            eventSend(eventProfileLoad,this,request.error());
            eventSend(eventProfile,this,request.error());
            // Errors fail the profile condition when it is in work, and otherwise drop the session
            // through lost(). Both events are sent first, whatever the outcome.
            if(request.isError()) {
                if(m_state.conditionIsWork(m_ctProfileQuery)) m_state.conditionFail(m_ctProfileQuery,request.error());
                else lost();
            } else {
                if(m_state.conditionIsWork(m_ctProfileQuery)) m_state.conditionDone(m_ctProfileQuery);
            }
        }
        
        /// <summary>
        /// Null strings and out-of-range numbers keep the stored user's values. Gender must be 1 to
        /// 3, language and country must be above 0, and avatar must not be negative. A missing
        /// color falls back to the stored one, or to "FFFFFF". Non-null values are still checked: a
        /// login under 3 characters, or an empty password or nick, rejects the call. For example,
        /// (null,null,"Bob",0,null,0,0,-1,null) changes only the nick.
        /// </summary>
        public bool profileSave(string login,string password,string nick,int gender,string birthday,int language,int country,int avatar,string color) {
            if(!isLogon()) return false;
            if((login!=null)&&(login.Length<3)) return false;
            if((password!=null)&&(password.Length<1)) return false;
            if((nick!=null)&&(nick.Length<1)) return false;
            VELDETOUser me=LGApplication.app().storage().me();
            logMsg("profile save...");
            LGData cmd=LGData.lgData("data");
            cmd.nodeAdd("user");
            cmd.attrAddStr("user.login",(login==null)?LGCommon.urlEncode(me.m_login):LGCommon.urlEncode(login));
            cmd.attrAddStr("user.password",(password==null)?LGCommon.urlEncode(me.m_password):LGCommon.urlEncode(password));
            cmd.attrAddStr("user.nick",(nick==null)?LGCommon.urlEncode(me.m_nick):LGCommon.urlEncode(nick));
            cmd.attrAddInt("user.gender",((gender<1)||(gender>3))?me.m_gender:gender);
            cmd.attrAddStr("user.birthday",(birthday==null)?me.m_birthday:birthday);
            cmd.attrAddInt("user.language",(language<=0)?me.m_language:language);
            cmd.attrAddInt("user.country",(country<=0)?me.m_country:country);
            cmd.attrAddInt("user.avatar",(avatar<0)?me.m_avatar:avatar);
            cmd.attrAddStr("user.color",(color==null)?((me.m_color==null)?"FFFFFF":me.m_color):color);
            LGSessionRequest request=LGSessionRequest.lgRequest("cmd_ctp","/session/user/profile/common/save",cmd);
            request.cb(LGCallback.lgCallback(this,onProfileSave));
            eventSend(eventProfileSaveTry,this);
            return sendProxy(request,true);
        }
        private void onProfileSave(LGEvent e) {
            LGSessionRequest request=(LGSessionRequest)e.m_data;
            // Values are taken from the command that was sent, not from the reply. They are
            // applied only if there was no error and the user is still logged on.
            if(!request.isError() && isLogon()) {
                m_login=LGCommon.urlDecode(request.cmd().attrStr("user.login"));
                m_password=LGCommon.urlDecode(request.cmd().attrStr("user.password"));
                m_nick=LGCommon.urlDecode(request.cmd().attrStr("user.nick"));
                VELDETOUser me=LGApplication.app().storage().me();
                        me.m_login=LGCommon.urlDecode(request.cmd().attrStr("user.login"));
                        me.m_password=LGCommon.urlDecode(request.cmd().attrStr("user.password"));
                        me.m_nick=LGCommon.urlDecode(request.cmd().attrStr("user.nick"));
                        me.m_gender=request.cmd().attrInt("user.gender");
                        me.m_birthday=request.cmd().attrStr("user.birthday");
                        me.m_language=request.cmd().attrInt("user.language");
                        me.m_country=request.cmd().attrInt("user.country");
                        me.m_avatar=request.cmd().attrInt("user.avatar");
                        me.m_color=request.cmd().attrStr("user.color");
            }
            eventSend(eventProfileSave,this,request.error());
            eventSend(eventProfile,this,request.error());
        }
        #endregion
        #region Misk Commands

        public bool topStarsQuery() {
            if(m_state.conditionIsRun(m_ctTopStarsQuery) && (!m_state.conditionWork(m_ctTopStarsQuery))) return false;
            logMsg("top stars query...");
            LGData cmd=LGData.lgData("data");
            cmd.nodeAdd("top");
            // Asks for game 0 and lets onTopStarsQuery settle the condition.
            cmd.attrAddInt("top.game",0);
            return sendServer("/gamer/top_stars",cmd,this,onTopStarsQuery);
        }
        
        private void onTopStarsQuery(LGEvent e) {
            m_state.conditionIsWork(m_ctTopStarsQuery);
            LGSessionRequest request=(LGSessionRequest)e.m_data;
            if(request.isOk()) {
                // The "games" node of the reply is handed whole to the stored user's setStars.
                LGData top=request.msg().node("games");
                LGApplication.app().storage().me().setStars(top);
                logMsg("top stars query ok = " + top.nodeCount()+" games loaded");
                if(m_state.conditionIsWork(m_ctTopStarsQuery)) {
                    m_state.conditionDone(m_ctTopStarsQuery);
                }
            } else {
                logMsg("top stars query failed - error = " + request.error());
                // Mirrors onBalanceQuery: inside the condition a failure fails it with code 1, and
                // otherwise the session is dropped through lost().
                if(m_state.conditionIsWork(m_ctTopStarsQuery)) {
                    m_state.conditionFail(m_ctTopStarsQuery,1);
                } else {
                    lost();
                }
            }
        }
        #endregion
    }
}
