/*
 * Runs the network queries that a logon session depends on: a global config fetch, a locator fetch
 * that loads client, proxy and URL settings, and the last-user, password-remind, social secret-key
 * and registration requests. Each is a condition of the m_state state machine. Starters such as
 * lastQuick, remind and secret only begin a path with an LGData context. The query methods mark
 * their condition as working, send an HTTP request and return, and the matching on* callback marks
 * the condition done or failed, first dropping replies for a condition that is no longer working.
 * Global and locator results are cached with timestamps until they expire, and a running
 * logon-session path can supply a saved locator response instead of a new request.
 */
using System;
using System.Security.Cryptography;
using SELSALIO.Models;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Common.Http;
using UnityEngine;
using UnityEngine.Networking;


namespace SELSALIO.Modules.Session {
    public partial class LGSession : LGObjectUpdate
    {
        /// <summary>
        /// Starts the ctGlobalQuery condition and either fetches the global config or completes at
        /// once from the cached one. Returns false only when the condition cannot be started. True
        /// means a request is in flight or the condition is already done, and the outcome is
        /// reported through eventGlobal.
        /// </summary>
        protected bool globalQuery() {
            logMsg("global query...");
            if(!m_state.conditionWork("ctGlobalQuery"))
                return(false);
            string      vurl = null;
            eventSend(eventGlobalTry,this,0);
            // While the logon-session path runs, nothing is fetched. An unexpired cache completes
            // as is, and an expired one is restamped with the current time in the last branch and
            // treated as fresh.
            if(m_state.pathIsRun(m_ptLogonSession))
                vurl = null;
            else
            if(isGlobalExpire()) {
                // If globalUrl() yields null here, vurl stays null and the last branch completes
                // the condition with a fresh timestamp instead of sending a request.
                m_globalTime = 0;
                m_globalError = 0;
                vurl = globalUrl();
            }
            if(vurl!=null)
                httpSend(vurl,new Action<LGEvent>(onGlobalQuery));
            else
            if(!isGlobalExpire()) {
                eventSend(eventGlobal,this,0);
                m_state.conditionDone("ctGlobalQuery");
            }
            else {
                m_globalTime = LGCommon.now();
                m_globalError = 0;
                eventSend(eventGlobal,this,0);
                m_state.conditionDone("ctGlobalQuery");
            }
            return(true);
        }

        /// <summary>
        /// Handles the global config response. Three cases count as errors: a failed download, a
        /// config that globalConfigUpdate rejects, and a config that leaves globalUrl or locatorUrl
        /// empty. Only the missing-URL case fails the condition. Otherwise the condition still
        /// completes using the earlier URLs with a zero timestamp, so the next globalQuery sees the
        /// cache as expired.
        /// </summary>
        protected void onGlobalQuery(LGEvent e) {
            LGHttpData  hd = e.m_data as LGHttpData;
            // Replies that arrive after the condition has stopped working are ignored.
            if(!m_state.conditionIsWork("ctGlobalQuery"))
                return;
            string      data = hd.responseString();
            long        error = (hd.isError()?1:0);
            logMsg("global query, error="+error.ToString());
            if(error==0) {
                if(globalConfigUpdate(data,false)==true)
                    error = 0;
                else
                    error = LGError.errorSessionEmergency;
            }
            if(error==0) {
                if(globalUrl()==null||locatorUrl()==null)
                    error = LGError.errorSessionEmergency;
            }
            if(error!=0) {
                if(globalUrl()==null||locatorUrl()==null) {
                m_globalTime = 0;
                m_globalError = (error>0?error:LGError.errorSessionEmergency);
                LGApplication.app().tracker().trackEvent("app","global","",m_globalError);
                eventSend(eventGlobal,this,m_globalError);
                m_state.conditionFail("ctGlobalQuery",(int)error);
                return;
                }
            }
            // Reached on success or on an error that left both URLs set. m_globalError is cleared
            // and eventGlobal carries code 0 in both cases.
            m_globalTime = (error!=0?0:LGCommon.now());
            m_globalError = 0;
            LGApplication.app().tracker().trackEvent("app","global","",0);
            eventSend(eventGlobal,this,0);
            m_state.conditionDone("ctGlobalQuery");
        }

        /// <summary>
        /// The locator URL in use is always the head of m_locatorUrl; locatorReconfig rotates the
        /// list to move to the next one.
        /// </summary>
        protected string locatorUrl() {
            return(locatorCurrent());
        }

        /// <summary>
        /// Linear search returning the index of the first entry equal to locator, or -1 when none
        /// matches. Null entries are skipped, and the loop stops at the first hit because its
        /// condition tests result&lt;0.
        /// </summary>
        protected int locatorFind(string locator) {
            int     result = -1;
            for(int ix=0;result<0&&ix!=m_locatorUrl.Count;++ix) {
                string      url = m_locatorUrl[ix];
                if(url==null)
                    continue;
                if(url==locator)
                    result = ix;
            }
            return(result);
        }

        /// <summary>
        /// Returns null for an empty list, which makes locatorQuery skip its request.
        /// </summary>
        protected string locatorCurrent() {
            if(m_locatorUrl.Count<1)
                return(null);
            return(m_locatorUrl[0]);
        }

        /// <summary>
        /// True once more than m_locatorTimeout has passed since m_locatorTime. Callers reset
        /// m_locatorTime to 0 on failure, so the elapsed time becomes the whole of LGCommon.now().
        /// </summary>
        protected bool isLocatorExpire() {
            return(LGCommon.now() - m_locatorTime>m_locatorTimeout);
        }

        /// <summary>
        /// Applies a locator response whose root is named ok. It covers client identity and locale,
        /// update version, announce and emergency flags, proxy endpoints, service URLs and tracker
        /// settings, and pushes the client values into LGApplication. Returns false only for a null
        /// or non-ok root. Proxy URLs are appended to m_proxyUrlHttp and m_proxyUrlSock rather than
        /// replacing them; locatorQuery clears both lists before a fresh request.
        /// </summary>
        protected bool locatorConfig(LGData data) {
            if(data==null)
                return(false);
            if(!data.isName("ok"))
                return(false);
            if(data.isNode("apps")==true)
                LGApplication.app().navigator().dataOtherSet(data.node("apps"));
            LGData      client = data.node("client");
            m_versionClient =  client.attrStr("version");
            m_localIp = client.attrStr("ip");
            m_localCountry = client.attrInt("country");
            m_localCity = client.attrInt("city");
            m_localLanguage = client.attrInt("language");
            m_localGeo = client.attrStr("geo");
            m_localGui = client.attrStr("gui");
            // Only ru and en switch the system language; any other gui value leaves it unchanged.
            if(m_localGui=="ru")
                LGLocalizator.languageSystemSet("ru");
            if(m_localGui=="en")
                LGLocalizator.languageSystemSet("en");
            if(m_localGeo=="no"||m_localGeo=="0")
                EVRONIAFlag.disable();
            LGApplication.app().localIP(m_localIp);
            LGApplication.app().localCountry(LGCommon.countryById(m_localCountry));
            LGApplication.app().localCity(m_localCity.ToString());
            LGApplication.app().localLanguage(LGCommon.languageById(m_localLanguage));
            LGData      config = data.node("config");
            // Without a version node, the update version falls back to the client version from the
            // same response, and m_urlUpdate keeps its previous value.
            if(config.isNode("version")) {
                LGData      version = config.node("version");
                m_versionUpdate = version.attrStr("v");
                m_urlUpdate = version.attrStr("content");
            }
            else {
                m_versionUpdate = client.attrStr("version");
            }
            m_announceShow = (config.attrStr("show.announce")=="yes");
            m_announcePeriod = config.attrInt("show.announce_period");
            m_emergencyShow = config.attrStr("show.emergency")=="yes";
            // Per-project overrides use the same keys suffixed with projectId, so show.announce
            // with project id 12 becomes show.announce12. A missing or empty override keeps the
            // general value read above; a non-empty one replaces it.
            string      announce = config.attrStr("show.announce"+LGApplication.app().projectId());
            if(announce!=null)
                m_announceShow = (announce.Length>0?announce=="yes":m_announceShow);
            string      announcePeriod = config.attrStr("show.announce_period"+LGApplication.app().projectId());
            if(announcePeriod!=null)
                m_announcePeriod = (announcePeriod.Length>0?LGCommon.stringToInt(announcePeriod):m_announcePeriod);
            string      emergency = config.attrStr("show.emergency"+LGApplication.app().projectId());
            if(emergency!=null)
                m_emergencyShow = (emergency.Length>0?emergency=="yes":m_emergencyShow);
            if(config.isNode("connect")) {
                LGData      connect = config.node("connect");
                for(int ix=0;ix!=connect.nodeCount();++ix) {
                    LGData      node = connect.node(ix);
                    // Only child nodes named proxy are used. Their cgi and sock values are added
                    // as a pair, so both lists keep matching indexes.
                    if(!node.isName("proxy"))
                        continue;
                    string      http = node.attrStr("cgi");
                    string      sock = node.attrStr("sock");
                    m_proxyUrlHttp.Add(http);
                    m_proxyUrlSock.Add(sock);
                }
            }
            logMsg("locator ip="+m_localIp+" country="+m_localCountry.ToString()+" city="+m_localCity.ToString()+" language="+m_localLanguage.ToString());
            LGData      urls = config.node("urls");
            if(urls!=null) {
                // auth, cgi, img and ps are replaced only when all five keys, single included, are
                // present. Each is replaced only if its new value has at least 4 characters;
                // shorter values keep the current static URL. single and nodejs are checked on
                // their own below.
                if(urls.isAttr("auth")&&urls.isAttr("cgi")&&urls.isAttr("img")&&urls.isAttr("ps")&&urls.isAttr("single")) {
                    s_urlAuth = (urls.attrStr("auth").Length>=4?urls.attrStr("auth"):s_urlAuth);
                    s_urlCgi = (urls.attrStr("cgi").Length>=4?urls.attrStr("cgi"):s_urlCgi);
                    s_urlImg = (urls.attrStr("img").Length>=4?urls.attrStr("img"):s_urlImg);
                    s_urlPs = (urls.attrStr("ps").Length>=4?urls.attrStr("ps"):s_urlPs);
                }
                if(urls.isAttr("single"))
                    s_urlSingle = (urls.attrStr("single").Length>=4?urls.attrStr("single"):s_urlSingle);
                if(urls.isAttr("nodejs"))
                    s_urlNodejs = (urls.attrStr("nodejs").Length>=4?urls.attrStr("nodejs"):s_urlNodejs);
            }
            // Tracker and support settings come from the same config. Install and launch are
            // tracked on every successful call, including when locatorQuery replays a saved
            // locator response.
            LGApplication.app().tracker().trackConfigure(config.node("tracker"));
            LGApplication.app().tracker().supportConfigure(config.node("support"));
            LGApplication.app().tracker().trackInstall();
            LGApplication.app().tracker().trackLaunch();
            return(true);
        }

        /// <summary>
        /// Rotates to the next locator URL by moving the head to the end. An empty list returns
        /// false, and a single entry is left as is. The old head is re-added only while fewer than
        /// 5 remain after removing it, so longer lists shrink: [a,b,c] becomes [b,c,a], while a
        /// list of six drops its head and keeps five.
        /// </summary>
        protected bool locatorReconfig() {
            if(m_locatorUrl.Count<=0)
                return(false);
            if(m_locatorUrl.Count==1)
                return(true);
            string      url = m_locatorUrl[0];
            m_locatorUrl.RemoveAt(0);
            if(m_locatorUrl.Count<5)
                m_locatorUrl.Add(url);
            return(true);
        }

        protected bool locator() {
            if(!locatorQuery())
                return(false);
            return(true);
        }

        /// <summary>
        /// Starts the locator condition. During a logon-session path it first tries the locator
        /// response saved in the path context and applies it without a request. Otherwise an
        /// expired cache is wiped and a request goes to locatorCurrent. A valid or replayed result
        /// completes at once after a proxy is ensured. Returns false if the condition cannot start
        /// or no proxy can be chosen.
        /// </summary>
        protected bool locatorQuery() {
            logMsg("locator query...");
            if(!m_state.conditionWork(m_ctLocatorQuery))
                return(false);
            string      vurl = null;
            eventSend(eventLocatorTry,this,0);
            bool        mime = false;
            if(m_state.pathIsRun(m_ptLogonSession)) {
                // The context is read as a logon_session node carrying a locator node in the
                // reqv/resp layout that onLocatorQuery stores in m_locatorData, plus http and sock
                // values passed to proxySelect.
                LGData          context = m_state.pathContext(m_state.pathCurrent()) as LGData;
                if(context!=null) {
                    logMsg("session context is\n"+context.toString()+"\n");
                    if(context.isName("logon_session")) {
                        // mime marks that a saved response was found; it suppresses the reset and
                        // request below even when the cache has expired.
                        mime = context.isNode("locator.resp.ok");
                        if(mime) {
                            if(!locatorConfig(context.node("locator.resp.ok"))) {
                                eventSend(eventLocator,this,LGError.errorSessionEmergency);
                                m_state.conditionFail(m_ctLocatorQuery,10007);
                                return(false);
                            }
                            string http = context.attrStr("http");
                            string sock = context.attrStr("sock");
                            if(proxySelect(http,sock)<0) {
                                eventSend(eventLocator,this,LGError.errorSessionEmergency);
                                m_state.conditionFail(m_ctLocatorQuery,10007);
                                return(false);
                            }
                            m_locatorData = context.node("locator").clone();
                            logMsg("locator data = \n"+m_locatorData.toString());
                        }
                    }
                }
            }
            // The reset clears every value locatorConfig fills again, including the proxy lists it
            // appends to, so a new response never mixes with the old one.
            if(isLocatorExpire()&&!mime) {
                m_locatorTime = 0;
                m_locatorError = 0;
                m_locatorData = new LGData("locator");
                m_localIp = "0.0.0.0";
                m_localCountry = 0;
                m_localCity = 0;
                m_localLanguage = 0;
                m_announceShow = false;
                m_announcePeriod = 0;
                m_emergencyShow = false;
                m_proxyUrlHttp.Clear();
                m_proxyUrlSock.Clear();
                vurl = locatorUrl();
            }
            // vurl is null when the cache is still valid, when a saved response was used, or when
            // m_locatorUrl is empty.
            if(vurl!=null) {
                LGData        hd = LGData.lgData("data");
                hd.nodeAdd("client");
                // The request describes the client: device string, code, partner, project, version
                // and interface language, with an empty url attribute.
                hd.attrAddStr("client.url","");
                hd.attrAddStr("client.device",LGApplication.app().system(true,false));
                hd.attrAddStr("client.code",LGApplication.app().code());
                hd.attrAddStr("client.partner",LGApplication.app().partner());
                hd.attrAddStr("client.project",LGApplication.app().projectId());
                hd.attrAddStr("client.version",LGApplication.app().version());
                hd.attrAddStr("client.interface",LGLocalizator.language());
                httpSend(vurl,hd,new Action<LGEvent>(onLocatorQuery));
            }
            else
            if(!isLocatorExpire()) {
                if(!isProxySelect()) {
                    if(proxySelect()<0) {
                        eventSend(eventLocator,this,LGError.errorSessionEmergency);
                        m_state.conditionFail(m_ctLocatorQuery,10007);
                        return(false);
                    }
                }
                eventSend(eventLocator,this,0);
                m_state.conditionDone(m_ctLocatorQuery);
            }
            else {
                if(!isProxySelect()) {
                    if(proxySelect()<0) {
                        eventSend(eventLocator,this,LGError.errorSessionEmergency);
                        m_state.conditionFail(m_ctLocatorQuery,10007);
                        return(false);
                    }
                }
                m_locatorTime = LGCommon.now();
                m_locatorError = 0;
                eventSend(eventLocator,this,0);
                m_state.conditionDone(m_ctLocatorQuery);
            }
            return(true);
        }

        /// <summary>
        /// Handles the locator response. Four cases become error codes: a transport failure, a root
        /// that is neither ok nor error, a config that locatorConfig rejects, and a proxy that
        /// cannot be selected. On success the request and response are cached and the condition
        /// completes.
        /// </summary>
        protected void onLocatorQuery(LGEvent e) {
            LGHttpData  hd = e.m_data as LGHttpData;
            LGData      req = hd.requestData();
            LGData      data = hd.responseData();
            long        error = (hd.isError()?1:0);
            logMsg("locator query, error="+error.ToString());
            if(!m_state.conditionIsWork(m_ctLocatorQuery))
                return;
            if(error==0) {
                // An update URL in the response is applied before the root is examined, so it
                // takes effect even when the rest of the reply fails.
                if(data.isAttr("config.update.url")) {
                    string      url = LGCommon.urlDecode(data.attrStr("config.update.url"));
                    if(url!=null&&url.Length>0)
                        LGApplication.app().projectUpdateUrl(url);
                }
                if(data.isName("ok")) {
                    if(!locatorConfig(data)) {
                        error = data.error();
                        if(error<=0)
                            error = LGError.errorSessionEmergency;
                    }
                    // Inside a logon-session path, the proxy must come from the context's http and
                    // sock, and a missing or differently named context is itself an error. Outside
                    // that path, the parameterless proxySelect() is used.
                    if(m_state.pathIsRun(m_ptLogonSession)) {
                        LGData      context = m_state.pathContext(m_state.pathCurrent()) as LGData;
                        if(context!=null) {
                            logMsg("session context is\n"+context.toString()+"\n");
                            if(context.isName("logon_session")) {
                                string http = context.attrStr("http");
                                string sock = context.attrStr("sock");
                                if(proxySelect(http,sock)<0)
                                    error = LGError.errorSessionEmergency;
                            }
                            else
                                error = LGError.errorSessionEmergency;
                        }
                        else
                            error = LGError.errorSessionEmergency;
                    }
                    else
                    if(proxySelect()<0)
                        error = LGError.errorSessionEmergency;						
                }
				else
				if(data.isName("error")) {
					// A server error root carries its own code; non-positive codes are treated as
					// emergency.
					error = data.error();
					if(error<=0)
					error = LGError.errorSessionEmergency;
				}
				else
                    error = LGError.errorSessionNetwork;
            }
            // m_locatorTime is zeroed so the cache reads as expired on the next locatorQuery.
            if(error!=0) {
                m_locatorTime = 0;
                m_locatorError = (error>0?error:LGError.errorSessionConnection);
                LGApplication.app().tracker().trackEvent("app","locator","",m_locatorError);
                eventSend(eventLocator,this,error);
                // Emergency and version errors fail the whole path instead of only this condition.
                if(error==LGError.errorSessionEmergency||error==LGError.errorSessionVersion) {
                    m_state.pathFail((int)error);
                    return;
                }
                // A network error on the last attempt is escalated. With 0 attempts left,
                // errorSessionNetwork reaches conditionFail as errorSessionEmergency, while the
                // locator event and m_locatorError above keep the original code.
                if(error==LGError.errorSessionNetwork&&m_state.conditionAttemptsLeft(m_ctLocatorQuery)==0)
                    error = LGError.errorSessionEmergency;
                m_state.conditionFail(m_ctLocatorQuery,(int)error);
                return;
            }
            m_locatorTime = LGCommon.now();
            m_locatorError = 0;
            // The cache keeps clones of the request and the ok response under reqv and resp, the
            // layout locatorQuery reads back as locator.resp.ok from a logon_session context.
            m_locatorData = new LGData("locator");
            m_locatorData.nodeAdd("reqv").nodeAdd(req.clone());
            m_locatorData.nodeAdd("resp").nodeAdd(data.clone());
            logMsg("locator data = \n"+m_locatorData.toString());
            LGApplication.app().tracker().trackEvent("app","locator","",0);
            eventSend(eventLocator,this,0);
            m_state.conditionDone(m_ctLocatorQuery);
        }

        /// <summary>
        /// Starts the m_ptLast path with a last_quick context. Like lastGcid, remind and secret, it
        /// refuses unless the session is in the close state with no path running.
        /// </summary>
        public bool lastQuick(string quick) {
            if(!m_state.stateIsCurrent(m_stClose)||m_state.pathCurrent()!=null)
                return(false);
            LGData      la = LGData.lgData("last_quick");
            la.attrAddStr("quick",quick);
            if(!m_state.pathBegin(m_ptLast,la))
                return(false);
            return(true);
        }

        public bool lastGcid(string quick,string gcid) {
            if(!m_state.stateIsCurrent(m_stClose)||m_state.pathCurrent()!=null)
                return(false);
            LGData      la = LGData.lgData("last_gcid");
            la.attrAddStr("quick",quick);
            la.attrAddStr("gcid",gcid);
            if(!m_state.pathBegin(m_ptLast,la))
                return(false);
            return(true);
        }

        /// <summary>
        /// Dispatches to lastGcidQuery with quick and an optional gcid from the context. Returns
        /// false only when quick is absent, and true otherwise, even if the query fails to start.
        /// </summary>
        public bool lastQuery(LGData data) {
            if(data.isAttr("quick")&&data.isAttr("gcid"))
                lastGcidQuery(data.attrStr("quick"),data.attrStr("gcid"));
            else
            if(data.isAttr("quick"))
                lastGcidQuery(data.attrStr("quick"),null);
            else
                return(false);
            return(true);
        }

        /// <summary>
        /// Starts the last-user lookup through the current proxy. A null or empty quick, or a
        /// failing proxySelect(), fails the condition at once with code 1 and returns false.
        /// </summary>
        public bool lastGcidQuery(string quick,string gcid) {
            if(!m_state.conditionWork(m_ctLastQuery))
                return(false);
            if(quick==null) {
                m_state.conditionFail(m_ctLastQuery,1);
                return(false);
            }
            if(quick.Length==0) {
                m_state.conditionFail(m_ctLastQuery,1);
                return(false);
            }
            if(proxySelect()<0) {
                m_state.conditionFail(m_ctLastQuery,1);
                return(false);
            }
            m_quick = quick;
            m_gcid = gcid;
            logMsg("last quick/gcid "+quick+"/"+gcid);
            LGData      hd = LGData.lgData("data");
            hd.nodeAdd("user");
            hd.attrAddStr("user.quick",LGCommon.urlEncode(quick));
            // gcid is sent only when given, passed through LGCommon.xorEncode3 with quick and 4,
            // then URL-encoded.
            if(gcid!=null)
                hd.attrAddStr("user.gcid",LGCommon.urlEncode(LGCommon.xorEncode3(gcid,quick,4)));
            // A random 8-character word is added to the query string, so each request URL differs.
            string      url = proxyUrlHttp()+"?rndwrd="+LGCommon.getRndWord(8)+"&";
            // The body goes as a single cmd_ctr request for /session/user/last inside a session
            // pack, and the reply arrives in onLastGcid.
            LGSessionRequest req = LGSessionRequest.lgRequest("cmd_ctr","/session/user/last",hd);
            LGSessionPack   sp = LGSessionPack.lgPack();
            sp.requestAdd(req);
            LGHttpPack      pack = new LGHttpPack();
            pack.headerAddStandart();
            pack.queryPack(url,sp,onLastGcid);
            return(true);
        }

        /// <summary>
        /// Handles the last-user reply. The request is stamped and marked complete before the
        /// condition check, so it is completed even when the reply is ignored. Every failure, from
        /// a transport error to missing user fields, fails the condition with code 1.
        /// </summary>
        protected void onLastGcid(LGEvent e) {
            LGSessionRequest    sr = (LGSessionRequest)e.m_data;
            sr.m_timeMsg = LGCommon.now();
            sr.complete(true);
            if(!m_state.conditionIsWork(m_ctLastQuery))
                return;
            logMsg("last error="+sr.error().ToString());
            if(sr.isError()) {
                m_state.conditionFail(m_ctLastQuery,1);
                return;
            }
            LGData          data=sr.msg(true);
            if(data==null) {
                m_state.conditionFail(m_ctLastQuery,1);
                return;
            }
            if(data.isError()) {
                logMsg("last not found");
                m_state.conditionFail(m_ctLastQuery,1);
                return;
            }
            VELDETOUser la = VELDETOUser.lgUser();
            if(la==null) {
                logMsg("last not found");
                m_state.conditionFail(m_ctLastQuery,1);
                return;
            }
            la.m_id = data.attrInt("user.id");
            la.m_login = LGCommon.urlDecode(data.attrStr("user.login"));
            la.m_password = LGCommon.urlDecode(data.attrStr("user.password"));
            la.m_nick = LGCommon.urlDecode(data.attrStr("user.nick"));
            la.m_avatar = data.attrInt("user.avatar");
            la.m_enterLast = "";
            // All of id, login, password and nick must be set; an id of 0 or an empty nick, for
            // example, rejects the reply.
            if(la.m_id<1||la.m_login.Length<1||la.m_password.Length<1||la.m_nick.Length<1) {
                logMsg("last not found");
                m_state.conditionFail(m_ctLastQuery,1);
                return;
            }
            logMsg("last uid="+la.m_id.ToString()+" nick="+la.m_nick);
            // Saved last-user data is cleared when it belongs to a different id; then the new
            // values are stored and saved. lastDate receives the empty m_enterLast set above.
            if(!LGApplication.app().isLast(la.m_id))
                LGApplication.app().lastClear();
            LGApplication.app().lastId(la.m_id);
            LGApplication.app().lastLogin(la.m_login);
            LGApplication.app().lastPassword(la.m_password);
            LGApplication.app().lastNick(la.m_nick);
            LGApplication.app().lastAvatar(la.m_avatarUrlDownloadBig);
            LGApplication.app().lastDate(la.m_enterLast);
            LGApplication.app().lastSave();
            // The condition completes before eventLast is sent with the user object as sender.
            m_state.conditionDone(m_ctLastQuery);
            eventSend(eventLast,la,0);
        }

        /// <summary>
        /// Starts the m_ptRemind path with the email in a remind context, under the same
        /// close-state, no-path guard.
        /// </summary>
        public bool remind(string email) {
            if(!m_state.stateIsCurrent(m_stClose)||m_state.pathCurrent()!=null)
                return(false);
            LGData      remind = LGData.lgData("remind");
            remind.attrAddStr("email",email);
            if(!m_state.pathBegin(m_ptRemind,remind))
                return(false);
            return(true);
        }

        /// <summary>
        /// Sends the password reminder for the context's email. A null context or a null or empty
        /// email fails the condition with code 1. The email goes URL-encoded both in the query
        /// string and in the body.
        /// </summary>
        protected bool remindQuery(LGData remind) {
            if(!m_state.conditionWork(m_ctRemindQuery))
                return(false);
            if(remind==null) {
                m_state.conditionFail(m_ctRemindQuery,1);
                return(false);
            }
            string      email = remind.attrStr("email");
            if(email==null) {
                m_state.conditionFail(m_ctRemindQuery,1);
                return(false);
            }
            if(email.Length<1) {
                m_state.conditionFail(m_ctRemindQuery,1);
                return(false);
            }
            logMsg("remind password query...");
            LGData      hd = LGData.lgData("data");
            hd.attrAddStr("email",LGCommon.urlEncode(email));
            string      vurl = "https://"+getUrlCgi()+"/passremind.php?RemindPasswd"+"&email="+LGCommon.urlEncode(email);
            httpSend(vurl,hd,new Action<LGEvent>(onRemindQuery));
            return(true);
        }

        /// <summary>
        /// Only a transport error or a root named error fails the condition; any other response
        /// counts as success.
        /// </summary>
        protected void onRemindQuery(LGEvent e) {
            LGHttpData  hd = (LGHttpData)e.m_data;
            if(!m_state.conditionIsWork(m_ctRemindQuery))
                return;
            if(hd.isError()) {
                logMsg("remind password failed, error="+1L.ToString());
                m_state.conditionFail(m_ctRemindQuery,1);
                return;
            }
            if(hd.responseData().isName("error")) {
                logMsg("remind password failed");
                m_state.conditionFail(m_ctRemindQuery,1);
                return;
            }
            logMsg("remind password ok");
            m_state.conditionDone(m_ctRemindQuery);
        }

        /// <summary>
        /// Starts the m_ptSecret path with social, token and socid in a secret context.
        /// </summary>
        public bool secret(string social,string token,string socid) {
            if(!m_state.stateIsCurrent(m_stClose)||m_state.pathCurrent()!=null)
                return(false);
            LGData      secret = LGData.lgData("secret");
            secret.attrAddStr("social",social);
            secret.attrAddStr("token",token);
            secret.attrAddStr("socid",socid);
            if(!m_state.pathBegin(m_ptSecret,secret))
                return(false);
            return(true);
        }

        /// <summary>
        /// Exchanges a social token for a secret key at the auth service. Each of social, token and
        /// socid must be non-empty, or the condition fails with code 1. Returns whatever httpSend
        /// returns.
        /// </summary>
        protected bool secretQuery(LGData secret) {
            if(!m_state.conditionWork(m_ctSecretQuery))
                return(false);
            if(secret==null) {
                m_state.conditionFail(m_ctSecretQuery,1);
                return(false);
            }
            string      social = secret.attrStr("social");
            if(social==null) {
                m_state.conditionFail(m_ctSecretQuery,1);
                return(false);
            }
            if(social.Length<1) {
                m_state.conditionFail(m_ctSecretQuery,1);
                return(false);
            }
            string      token = secret.attrStr("token");
            if(token==null) {
                m_state.conditionFail(m_ctSecretQuery,1);
                return(false);
            }
            if(token.Length<1) {
                m_state.conditionFail(m_ctSecretQuery,1);
                return(false);
            }
            string      socid = secret.attrStr("socid");
            if(socid==null) {
                m_state.conditionFail(m_ctSecretQuery,1);
                return(false);
            }
            if(socid.Length<1) {
                m_state.conditionFail(m_ctSecretQuery,1);
                return(false);
            }
            logMsg("secret key query for "+social+"/"+socid+" ...");
            eventSend(eventSecretTry,this,0);
            LGData      hd = LGData.lgData("data");
            hd.nodeAdd("user");
            hd.attrAddStr("user.social",social);
            hd.attrAddStr("user.token",token);
            hd.attrAddStr("user.socid",socid);
            hd.attrAddStr("user.project",LGApplication.app().projectId());
            string      vurl = "https://"+getUrlAuth()+"/auth/index.php";
            return(httpSend(vurl,hd,new Action<LGEvent>(onSecretQuery)));
        }

        /// <summary>
        /// Handles the secret key reply. The login_&lt;social&gt;_error tracker event is sent only
        /// for transport errors. A non-ok root or a missing or empty user.external_key fails with
        /// code 1 without a tracker event. On success login_&lt;social&gt; is tracked.
        /// </summary>
        protected void onSecretQuery(LGEvent e) {
            LGHttpData  hd = (LGHttpData)e.m_data;
            if(!m_state.conditionIsWork(m_ctSecretQuery))
                return;
            string      key = "";
            string      social = hd.requestData().attrStr("user.social");
            string      trackKey = "login_"+social+"_"+"error";
            if(hd.isError()) {
                logErr("secret key error="+((hd.isError()?1:0).ToString()));
                LGApplication.app().tracker().trackEvent("auth",trackKey,"",1);
                m_state.conditionFail(m_ctSecretQuery,1);
                return;
            }
            LGData      data = hd.responseData();
            if(!data.isName("ok")) {
                logErr("secret key error="+0L.ToString());
                m_state.conditionFail(m_ctSecretQuery,1);
                return;
            }
            key = data.attrStr("user.external_key");
            if(key==null) {
                logErr("secret key not found");
                m_state.conditionFail(m_ctSecretQuery,1);
                return;
            }
            if(key.Length<1) {
                logMsg("secret key not found");
                m_state.conditionFail(m_ctSecretQuery,1);
                return;
            }
            trackKey = "login_"+social;
            LGApplication.app().tracker().trackEvent("auth",trackKey,"",0);
            logMsg("secret key ok");
            // If the current path context is a logon_external node, its social, token and socid
            // are replaced by the secret key and the context is written back, so it holds secret
            // from then on.
            if(m_state.pathContext(m_state.pathCurrent())!=null) {
                LGData      context = m_state.pathContext(m_state.pathCurrent()) as LGData;
                if(context!=null&&context.isName("logon_external")) {
                    context.attrDel("social");
                    context.attrDel("token");
                    context.attrDel("socid");
                    context.attrAddStr("secret",key);
                    m_state.pathContext(m_state.pathCurrent(),context);
                }
            }
            m_state.conditionDone(m_ctSecretQuery);
        }

        /// <summary>
        /// Starts the m_ptRegister path with login, password and nick, where a null nick becomes
        /// empty. Unlike the starters above, it checks only that login and password are non-empty,
        /// not the session state.
        /// </summary>
        public bool registrationGalvira(string login,string password,string nick) {
            if(login==null||password==null)
                return(false);
            if(login.Length<1||password.Length<1)
                return(false);
            LGData      la = LGData.lgData("registration_galvira");
            la.attrAddStr("login",login);
            la.attrAddStr("password",password);
            la.attrAddStr("nick",nick!=null?nick:"");
            if(!m_state.pathBegin(m_ptRegister,la))
                return(false);
            return(true);
        }

        /// <summary>
        /// Sends the registration through sendProxy. A context not named registration_galvira
        /// returns false before the condition is started, so no condition failure is recorded.
        /// </summary>
        protected bool registrationQuery(LGData registration) {
            if(!registration.isName("registration_galvira"))
                return(false);
            logMsg("registration query "+registration.attrStr("login")+" "+registration.attrStr("nick"));
            if(!m_state.conditionWork(m_ctRegisterQuery))
                return(false);
            eventSend(eventRegisterTry,this,0);
            LGData      hd = LGData.lgData("data");
            hd.nodeAdd("session");
            hd.attrAddStr("session.url","");
            hd.attrAddStr("session.code",LGApplication.app().code());
            hd.attrAddStr("session.device",LGApplication.app().system(true,false));
            hd.attrAddStr("session.partner",LGApplication.app().partner());
            hd.attrAddStr("session.friend",LGApplication.app().friend());
            hd.attrAddStr("session.project",LGApplication.app().projectId());
            hd.attrAddStr("session.name",LGApplication.app().projectName());
            hd.attrAddStr("session.version",LGApplication.app().version());
            // Language, country and city come from the last locator response and are 0 after a
            // locator reset.
            hd.attrAddLong("session.language",m_localLanguage);
            hd.attrAddLong("session.country",m_localCountry);
            hd.attrAddLong("session.city",m_localCity);
            hd.nodeAdd("user");
            hd.attrAdd("user.login",LGCommon.urlEncode(registration.attrStr("login")));
            hd.attrAdd("user.password",LGCommon.urlEncode(registration.attrStr("password")));
            hd.attrAdd("user.nick",LGCommon.urlEncode(registration.attrStr("nick")));
            // The code node is sent with fixed zero values for check, value and hash.
            hd.nodeAdd("code");
            hd.attrAddStr("code.check","0");
            hd.attrAddStr("code.value",0.ToString());
            hd.attrAddStr("code.hash","0");
            sendProxy("cmd_ctr","/session/user/register",hd,this,onRegistrationQuery,true);
            return(true);
        }
    }
}
