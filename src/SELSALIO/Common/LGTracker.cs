/*
 * Reports installs, launches, app events, purchases and logs to a tracker HTTP endpoint, and sends
 * mail, logs, problems and complaints to support endpoints. Install state lives in m_id, which is
 * loaded from and persisted to the stored "device.tracker.id" string. trackInstall must run first,
 * because the track methods return early until m_id holds a non-empty id. Response handlers check
 * the HTTP status and the parsed answer, and most clear m_id on failure, so tracking stops until
 * the next install. Endpoint URLs are static fields filled by trackConfigure, supportConfigure or
 * stored values.
 */
using SELSALIO.Common.Events;
using SELSALIO.Common.Http;
using SELSALIO.Modules.Session;
using UnityEngine;

namespace SELSALIO.Common
{
    public class LGTracker : LGObject
    {
        public const string eventLogSent = "/event/tracker/log/sent";
        public const string eventProblemSent = "/event/tracker/problem/sent";
        public const string eventComplaintSent = "/event/tracker/complaint/sent";

        /// <summary>
        /// Static settings are shared by every tracker instance. trackConfigure sets trackerDisable
        /// from the inverted "enable" flag, and isValid refuses to report while it is true.
        /// </summary>
        public static bool trackerDisable = false;
        /// <summary>
        /// Stays null until trackInstall resolves it or trackConfigure assigns it. Tracker requests
        /// are posted to this URL.
        /// </summary>
        public static string trackerUrl = null;
        /// <summary>
        /// The support endpoints and addresses stay null or empty until supportConfigure fills them
        /// from the server's support node.
        /// </summary>
        public static string supportMailUrl = null;
        public static string supportMailBugReport = "";
        public static string supportMailFromDefault = "";
        public static string supportMailBugReportCC = "";
        public static string supportProblemUrl = null;
        public static string supportComplaintUrl = null;
        public static string supportLogUrl = null;
        public static string chatBanUrl = null;

        /// <summary>
        /// Install id. It is null before loading and after a failed request, empty after a
        /// successful removal, and otherwise the id the server issued. isInstalled treats null and
        /// empty alike as not installed.
        /// </summary>
        protected string m_id = null;
        /// <summary>
        /// Time of the last trackLaunch as returned by LGCommon.now(), or 0 after trackShutdown. A
        /// non-zero value together with an id marks the app as launched.
        /// </summary>
        protected long m_launch = 0;

        private bool isInstalled()
        {
            if(m_id == null) return false;
            if(m_id.Length < 1) return false;
            return true;
        }

        private bool isLaunched()
        {
            if(!isInstalled()) return false;
            return m_launch > 0;
        }

        /// <summary>
        /// Reporting needs tracking enabled, a non-empty tracker URL and an install id. This makes
        /// it stricter than isInstalled, which ignores the configuration.
        /// </summary>
        private bool isValid()
        {
            if(trackerDisable) return false;
            if(trackerUrl == null) return false;
            if(trackerUrl.Length < 1) return false;
            return isInstalled();
        }

        /// <summary>
        /// Returns the session's id, or 0 when there is no session, nobody is logged on or the id
        /// is not positive. Callers add a user node only for values above 0.
        /// </summary>
        public int userId()
        {
            int id = 0;
            if(LGApplication.app().session() != null)
            {
                if(LGApplication.app().session().isLogon())
                {
                    if(LGApplication.app().session().id() > 0)
                    {
                        id = LGApplication.app().session().id();
                    }
                }
            }
            return id;
        }

        /// <summary>
        /// Resolves the tracker URL in order: the static field, then the stored
        /// "device.tracker.url", then a tracker.php address on the session's CGI host. It gives up
        /// when none of these exists.
        /// </summary>
        public void trackInstall()
        {
            if(trackerUrl == null) trackerUrl = LGApplication.readString("device.tracker.url");
            if(trackerUrl == null)
            {
                if(LGSession.getUrlCgi() != null)
                    trackerUrl = "https://" + LGSession.getUrlCgi() + "/tracker.php";
            }

            if(trackerUrl != null) logMsg("url is '" + trackerUrl + "'");
            else
            {
                logMsg("tracker is disabled, url is invalid", "red");
                return;
            }

            logMsg("tracker init...", "green");

            // A stored id that passes isValid means the device registered earlier, so only the URL
            // is persisted and no request is sent.
            m_id = LGApplication.readString("device.tracker.id");

            if(isValid())
            {
                logMsg("tracker init ok", "green");

                LGApplication.writeString("device.tracker.url", trackerUrl);

                return;
            }

            // An id is present but tracking is disabled or the URL is empty, so no install request
            // is sent.
            if(isInstalled()) return;

            // Only devices without a stored id reach here. The install request carries the current
            // null or empty id, the app code, device, project, version and system language, plus
            // the user id when someone is logged on.
            LGData data = LGData.lgData("data");
            data.nodeAdd("track");
            data.attrAddStr("track.id", m_id);
            data.attrAddStr("track.cm", "install");
            data.attrAddStr("track.code", LGApplication.app().code());
            data.attrAddStr("track.device", LGApplication.app().system(true, false));
            data.attrAddStr("track.project", LGApplication.app().projectId());
            data.attrAddStr("track.version", LGApplication.app().version());
            data.attrAddStr("track.interface", LGApplication.app().languageSystem());

            if(userId() > 0)
            {
                data.nodeAdd("user");
                data.attrAddInt("user.id", userId());
            }
            // Web builds also report the install to the page through the JavaScript bridge,
            // separately from the HTTP request.
            if(LGApplication.app().isWeb())
            {
                LGApplication.app().webBridge().jsTrackInstall(LGApplication.app().system(true, false));
            }

            // onTrackInstall receives the answer. Until it succeeds, m_id stays unset and
            // trackEvent, trackBuy, trackRemove and trackLog return early.
            LGApplication.app().session().httpSend(trackerUrl, data, onTrackInstall);
        }

        protected void onTrackInstall(LGEvent ev)
        {
            // An answer is ignored when an id is already set, so a late or duplicate install
            // answer cannot overwrite it.
            if(isInstalled()) return;

            LGHttpData http = ev.m_data as LGHttpData;

            // Any failure (transport error, unfinished request, missing or error answer) leaves
            // m_id null and stores nothing. A later trackInstall then loads no id and sends a new
            // install request.
            if(http.isError() || !http.isFinish())
            {
                m_id = null;
                logMsg("tracker init failed - send install failed", "red");
                return;
            }

            LGData answer = http.responseData();

            if(answer == null)
            {
                m_id = null;
                logMsg("tracker init failed - send install failed", "red");
                return;
            }
            if(answer.isError())
            {
                m_id = null;
                logMsg("tracker init failed - send install failed", "red");
                return;
            }

            // The server issues the id. isValid then rejects an empty one, or a configuration
            // disabled in the meantime.
            m_id = answer.attrStr("track.id");

            if(!isValid())
            {
                m_id = null;
                logMsg("tracker init failed - send install failed", "red");
                return;
            }

            logMsg("tracker init ok", "green");

            // Both values are persisted. The URL is taken from the HTTP object, so the address
            // actually requested is the one stored.
            LGApplication.writeString("device.tracker.id", m_id);
            LGApplication.writeString("device.tracker.url", http.url());
        }

        /// <summary>
        /// Sends a "remove" command with error 0 for an installed device. Web builds also tell the
        /// page through the bridge, and onTrackRemove handles the answer.
        /// </summary>
        public void trackRemove()
        {
            if(!isInstalled()) return;

            LGData data = LGData.lgData("data");
            data.nodeAdd("track");
            data.attrAddStr("track.id", m_id);
            data.attrAddStr("track.cm", "remove");
            data.attrAddLong("track.error", 0L);
            data.attrAddStr("track.code", LGApplication.app().code());
            data.attrAddStr("track.device", LGApplication.app().system(true, false));
            data.attrAddStr("track.project", LGApplication.app().projectId());
            data.attrAddStr("track.version", LGApplication.app().version());
            data.attrAddStr("track.interface", LGApplication.app().languageSystem());

            if(userId() > 0)
            {
                data.nodeAdd("user");
                data.attrAddInt("user.id", userId());
            }
            if(LGApplication.app().isWeb())
            {
                LGApplication.app().webBridge().jsTrackRemove(LGApplication.app().system(true, false));
            }

            LGApplication.app().session().httpSend(trackerUrl, data, new System.Action<LGEvent>(this.onTrackRemove));
        }

        protected void onTrackRemove(LGEvent ev)
        {
            if(!isInstalled()) return;

            LGHttpData http = ev.m_data as LGHttpData;

            if(http.isError() || !http.isFinish())
            {
                m_id = null;
                logMsg("send remove failed", "red");
                return;
            }

            LGData answer = http.responseData();

            if(answer == null)
            {
                m_id = null;
                logMsg("send remove failed", "red");
                return;
            }
            if(answer.isError())
            {
                m_id = null;
                logMsg("send remove failed", "red");
                return;
            }

            // Success sets the id to empty rather than null and stores the empty string, so the
            // next trackInstall finds no id and registers the device again. A failure sets null
            // but leaves the stored id, which trackInstall will load back.
            m_id = "";

            logMsg("send remove ok", "green");

            LGApplication.writeString("device.tracker.id", "");
        }

        /// <summary>
        /// Copies endpoint URLs from the "path" child and addresses from the "email" child into the
        /// static fields. Both nodes must be present.
        /// </summary>
        public void supportConfigure(LGData support)
        {
            LGData path = support.node("path");
            supportMailUrl = path.attrStr("send_email");
            supportProblemUrl = path.attrStr("send_problem");
            supportComplaintUrl = path.attrStr("send_problem");
            supportLogUrl = path.attrStr("send_log");
            chatBanUrl = path.attrStr("chat_ban");

            LGData email = support.node("email");
            supportMailBugReport = email.attrStr("bug_report");
            supportMailFromDefault = email.attrStr("from_default");
            supportMailBugReportCC = email.attrStr("bug_report_cc");

            logMsg("support email url is '" + supportMailUrl + "'", "green");
            logMsg("support problem url is '" + supportProblemUrl + "'", "green");
            logMsg("support complaint url is '" + supportComplaintUrl + "'", "green");
            logMsg("support log url is '" + supportLogUrl + "'", "green");
        }

        /// <summary>
        /// Reads the "lg" child. Tracking is disabled unless "enable" is true, and the URL replaces
        /// any earlier one, including one resolved by trackInstall.
        /// </summary>
        public void trackConfigure(LGData tracker)
        {
            LGData ld = tracker.node("lg");

            trackerDisable = !ld.attrBool("enable");
            trackerUrl = ld.attrStr("url");

            logMsg("reconfig to '" + trackerUrl + "'", "green");
        }

        public void trackLaunch()
        {
            // A second launch while already launched with an id is ignored.
            if(isLaunched()) return;

            long now = LGCommon.now();

            // Without an install id m_launch can stay non-zero, so this window throttles repeats.
            // A launch at 1000 blocks further calls until 1060, in LGCommon.now() units. When
            // m_launch is 0 the difference is now itself, and the check passes.
            if(now - m_launch < 60) return;

            // m_launch is set before trackEvent, which returns when not installed, so a launch is
            // recorded locally even if nothing is sent.
            m_launch = now;

            trackEvent("app", "launch", "", 0L);
        }

        public void trackShutdown()
        {
            // Only a launched tracker reports shutdown. Clearing m_launch lets the next
            // trackLaunch pass its first check.
            if(!isLaunched()) return;

            m_launch = 0;

            trackEvent("app", "shutdown", "", 0L);
        }

        public void trackScreen(string name)
        {
            if(!isInstalled()) return;
        }

        public void trackEvent(string category, string action, string info, long error)
        {
            if(!isInstalled()) return;

            // The command label joins all three parts with dots; for example ("app", "launch", "")
            // gives "app.launch.".
            string label = category + "." + action + "." + info;

            // The web bridge gets the version appended to the action with dots turned into
            // underscores, so version 1.2.3 makes "launch_1_2_3". The error is folded into the
            // info text, giving "error=0" when info is empty.
            if(LGApplication.app().isWeb())
            {
                LGApplication.app().webBridge().jsTrackEvent(category,
                                                             action + "_" + LGApplication.app().version().Replace('.', '_'),
                                                             info.Length>0? info + "; error=" + error.ToString() : "error=" + error.ToString(),
                                                             error
                                                            );
            }

            // Same envelope as the install request, with the label as the command and the caller's
            // error code.
            LGData data = LGData.lgData("data");
            data.nodeAdd("track");
            data.attrAddStr("track.id", m_id);
            data.attrAddStr("track.cm", label);
            data.attrAddLong("track.error", error);
            data.attrAddStr("track.code", LGApplication.app().code());
            data.attrAddStr("track.device", LGApplication.app().system(true, false));
            data.attrAddStr("track.project", LGApplication.app().projectId());
            data.attrAddStr("track.version", LGApplication.app().version());
            data.attrAddStr("track.interface", LGApplication.app().languageSystem());

            if(userId() > 0)
            {
                data.nodeAdd("user");
                data.attrAddInt("user.id", userId());
            }

            LGApplication.app().session().httpSend(trackerUrl, data, new System.Action<LGEvent>(this.onTrackEvent));
        }

        protected void onTrackEvent(LGEvent ev)
        {
            if(!isInstalled()) return;

            LGHttpData http = ev.m_data as LGHttpData;

            // The label is read back from the request, so log lines name the event the answer
            // belongs to.
            string label = http.requestData().attrStr("track.cm");

            if(http.isError() || !http.isFinish())
            {
                m_id = null;
                logMsg("send '" + label + "' event failed", "red");
                return;
            }

            LGData answer = http.responseData();

            if(answer == null)
            {
                m_id = null;
                logMsg("send '" + label + "' event failed", "red");
                return;
            }
            if(answer.isError())
            {
                m_id = null;
                logMsg("send '" + label + "' event failed", "red");
                return;
            }

            // Every successful answer carries the id again and replaces m_id. An empty one, or
            // tracking disabled in the meantime, fails isValid and clears m_id, so later calls
            // stop until the next trackInstall.
            m_id = answer.attrStr("track.id");

            if(!isValid())
            {
                m_id = null;
                logMsg("send '" + label + "' event failed", "red");
                return;
            }

            logMsg("send '" + label + "' event ok", "green");
        }

        /// <summary>
        /// Works like trackEvent, but the command is category.action without info, and a "buy" node
        /// carries the transaction id, purchase, currency, cash and amount as strings. The name
        /// goes only to the web bridge.
        /// </summary>
        public void trackBuy(string category, string action,
                             string trId,     string name,
                             string purchase, string currency,
                             string cash, string amount,  long error)
        {
            if(!isInstalled()) return;

            if(LGApplication.app().isWeb())
            {
                LGApplication.app().webBridge().jsTrackBuy(category, action, trId, name, purchase, currency, cash, amount, error);
            }

            LGData data = LGData.lgData("data");
            data.nodeAdd("track");
            data.attrAddStr("track.id", m_id);
            data.attrAddStr("track.cm", category + "." + action);
            data.attrAddLong("track.error", error);
            data.attrAddStr("track.code", LGApplication.app().code());
            data.attrAddStr("track.device", LGApplication.app().system(true, false));
            data.attrAddStr("track.project", LGApplication.app().projectId());
            data.attrAddStr("track.version", LGApplication.app().version());
            data.attrAddStr("track.interface", LGApplication.app().languageSystem());

            if(userId() > 0)
            {
                data.nodeAdd("user");
                data.attrAddInt("user.id", userId());
            }

            data.nodeAdd("buy");
            data.attrAddStr("buy.tr", trId);
            data.attrAddStr("buy.purchase", purchase);
            data.attrAddStr("buy.currency", currency);
            data.attrAddStr("buy.cash", cash);
            data.attrAddStr("buy.amount", amount);

            LGApplication.app().session().httpSend(trackerUrl, data, new System.Action<LGEvent>(this.onTrackBuy));
        }

        /// <summary>
        /// Handles the answer the same way as onTrackEvent, including replacing m_id with the
        /// returned id.
        /// </summary>
        protected void onTrackBuy(LGEvent ev)
        {
            if(!isInstalled()) return;

            LGHttpData http = ev.m_data as LGHttpData;

            string label = http.requestData().attrStr("track.cm");

            if(http.isError() || !http.isFinish())
            {
                m_id = null;
                logMsg("send '" + label + "' event failed", "red");
                return;
            }

            LGData answer = http.responseData();

            if(answer == null)
            {
                m_id = null;
                logMsg("send '" + label + "' event failed", "red");
                return;
            }
            if(answer.isError())
            {
                m_id = null;
                logMsg("send '" + label + "' event failed", "red");
                return;
            }

            m_id = answer.attrStr("track.id");

            if(!isValid())
            {
                m_id = null;
                logMsg("send '" + label + "' event failed", "red");
                return;
            }

            logMsg("send '" + label + "' event ok", "green");
        }

        /// <summary>
        /// Builds an XML message for the support mail endpoint and posts it with the caller's
        /// callback. cb therefore receives the raw HTTP event, and no answer is parsed here.
        /// </summary>
        public void sendMailToSupport(string name,
                                      string emailFrom,
                                      string emailCc,
                                      string subject,
                                      string description,
                                      string logUrl,
                                      System.Action<LGEvent> cb)
        {
            logMsg("send email to support...");

            if(emailFrom == null)
            {
                emailFrom = supportMailFromDefault;
            }
            else
            {
                if(emailFrom.Length < 6) emailFrom = supportMailFromDefault;
            }

            // An empty description becomes "no description". The log URL is later put in front of
            // it, separated by a blank line.
            if(description.Length < 1) description = "no description";

            // A cc of six or more characters becomes the bug-report address, a comma and the cc.
            // Anything shorter is replaced by the bug-report address alone, or "" when that is
            // null.
            if(emailCc == null)
            {
                emailCc = supportMailBugReport == null? "" : supportMailBugReport;
            }
            else
            {
                if(emailCc.Length > 5) emailCc = supportMailBugReport + "," + emailCc;
                else emailCc = supportMailBugReport == null? "" : supportMailBugReport;
            }

            string deviceParams = LGApplication.app().description();

            string logHistory = LGCommon.logHistory(350, 500000);
            string xml = "";
            xml += "<message>";

            description = logUrl + "\n\n" + description;

            logMsg("send email to support, prepare...");

            // Name, subject, description, device description and log history are URL-encoded
            // before being wrapped in CDATA. The addresses are inserted as they are.
            name        = LGCommon.urlEncodeStd(name);
            subject     = LGCommon.urlEncodeStd(subject);
            description = LGCommon.urlEncodeStd(description);
            deviceParams= LGCommon.urlEncodeStd(deviceParams);
            logHistory  = LGCommon.urlEncodeStd(logHistory);

            logMsg("send email to support, make description...");

            xml += "<email_to><![CDATA[" + supportMailBugReport + "]]></email_to>";
            xml += "<email_from><![CDATA[" + emailFrom + "]]></email_from>";
            xml += "<email_cc><![CDATA[" + emailCc + "]]></email_cc>";
            xml += "<reply_to><![CDATA[" + emailFrom + "]]></reply_to>";
            xml += "<name><![CDATA[" + name + "]]></name>";
            xml += "<subj><![CDATA[" + subject + "]]></subj>";
            xml += "<descr><![CDATA[" + description + "]]></descr>";
            xml += "<info><![CDATA[" + deviceParams + "]]></info>";

            logMsg("send email to support, make report...");

            xml += "<body><![CDATA[" + logHistory + "]]></body>";
            xml += "</message>";

            logMsg("send email to support, sending...");

            var req = new LGHttpString();
            req.headerAddStandart();
            req.queryStr(supportMailUrl, xml, cb);
        }

        /// <summary>
        /// Posts a plain-text report to the log endpoint, with the session key appended to the URL.
        /// The report holds the times, app and device details, user id, the value of local() and
        /// the full log history.
        /// </summary>
        public void sendLogToSupport(string lines, System.Action<LGEvent> cb)
        {
            logMsg("send log to support, sending " + lines + "...");

            string log = "";

            log += "LOG DESCRIPTION:\n\n";
            log += "[UTC:" + LGCommon.nowUtcDateTime() + "].[LOCAL:" + LGCommon.nowDateTime() + "]\n";
            log += "[" + LGApplication.app().targetName() + "].[" + LGApplication.app().projectName() + "].[" + LGApplication.app().version() + "]\n";
            log += "[" + LGApplication.app().platform() + "].[" + LGApplication.app().device() + "]\n";
            log += "[" + LGApplication.app().width().ToString() + "x" + LGApplication.app().height().ToString() + "." + LGApplication.app().dpi().ToString() + "]\n"; 
            log += "[" + LGApplication.app().os() + "]\n\n";
            log += "NAVIGATOR STACK:\n";
            log += "[path=unknown]\n\n"; 
            log += "USER DETAILS:\n";
            log += "[userID=" + userId().ToString() + "]\n";
            log += "[local=" + LGApplication.app().local() + "]\n\n";
            log += "LOG:\n" + "\n";
            log += LGCommon.logHistory() + "\n";

            var req = new LGHttpString();
            
            req.headerAddStandart();

            // onSendLogToSupport handles the answer and reports through the request's m_cbEvent
            // callback, if one is set.
            req.queryStr(supportLogUrl + LGApplication.app().session().key(),
                         log,
                         new System.Action<LGEvent>(this.onSendLogToSupport),
                         cb);
        }

        protected void onSendLogToSupport(LGEvent e)
        {
            // When the event itself reports an error, the method returns without invoking
            // m_cbEvent, so no result event is raised in that case.
            if(e.isError())
            {
                logMsg("send log to support, error");
                return;
            }

            LGHttpString ls = e.m_data as LGHttpString;
            var answerString = ls.responseString();

            string guidLog = "";
            long error = 0;

            // Success needs a finished request without error, a body that parses as LGData, and a
            // root element named "ok". Only then is the "guid" attribute taken as the log id.
            if(ls.isError() || !ls.isFinish())
            {
                logMsg("send log to support error.\nthe answer is '" + answerString + "'");
                error = 1;
            }
            else
            {
                LGData answer = new LGData();
                if(!answer.fromString(answerString))
                {
                    logMsg("send log to support error.\nthe answer is '" + answerString + "'");
                    error = 1;
                }
                else
                {
                    if(!answer.isName("ok"))
                    {
                        logMsg("send log to support error.\nthe answer is '" + answerString + "'");
                        error = 1;
                    }
                    else
                    {
                        logMsg("send log to support ok.\nthe answer is '" + answer.toString() + "'");
                        error = 0;
                        guidLog = answer.attrStr("guid");
                    }
                }
            }

            // The outcome goes out as eventLogSent with error 0 or 1 and the guid as payload. The
            // guid stays empty on any failure.
            if(ls.m_cbEvent != null)
            {
                ls.m_cbEvent(LGEvent.lgEvent(eventLogSent, error, this, guidLog));
            }
        }

        /// <summary>
        /// Posts a serialized LGData with the uid, email, log guid and URL-encoded message to the
        /// complaint endpoint plus the session key. The answer is checked the same way as a log
        /// upload and reported as eventComplaintSent.
        /// </summary>
        public void sendComplaintToSupport(string email, string guidlog, string message, long uid, System.Action<LGEvent> cb)
        {
            logMsg("send complaint to user " + uid.ToString() + " to support, sending problem with log...");

            LGData data = new LGData("data");
            
            data.attrAddLong("complaint.uid", uid);
            data.attrAddStr("complaint.email", email);
            data.attrAddStr("complaint.log", guidlog);
            data.attrAddStr("complaint.message", LGCommon.urlEncodeStd(message));

            var req = new LGHttpString();
            
            req.headerAddStandart();

            req.queryStr(supportComplaintUrl + LGApplication.app().session().key(),
                         data.toString(),
                         new System.Action<LGEvent>(this.onSendComplaintToSupportLog),
                         cb);
        }

        protected void onSendComplaintToSupportLog(LGEvent e)
        {
            if(e.isError())
            {
                logMsg("send complaint to support error");
                return;
            }

            LGHttpString ls = e.m_data as LGHttpString;
            var answerString = ls.responseString();

            string guidLog = "";
            long error = 0;

            if(ls.isError() || !ls.isFinish())
            {
                logMsg("send complaint to support error.\nthe answer is '" + answerString + "'");
                error = 1;
            }
            else
            {
                LGData answer = new LGData();
                if(!answer.fromString(answerString))
                {
                    logMsg("send complaint to support error.\nthe answer is '" + answerString + "'");
                    error = 1;
                }
                else
                {
                    if(!answer.isName("ok"))
                    {
                        logMsg("send complaint to support error.\nthe answer is '" + answerString + "'");
                        error = 1;
                    }
                    else
                    {
                        logMsg("send complaint to support ok.\nthe answer is '" + answer.toString() + "'");
                        error = 0;
                        guidLog = answer.attrStr("guid");
                    }
                }
            }

            if(ls.m_cbEvent != null)
            {
                ls.m_cbEvent(LGEvent.lgEvent(eventComplaintSent, error, this, guidLog));
            }
        }

        /// <summary>
        /// Works like sendComplaintToSupport without the uid. It posts to the problem endpoint and
        /// reports eventProblemSent.
        /// </summary>
        public void sendProblemToSupport(string email, string guidlog, string message, System.Action<LGEvent> cb)
        {
            logMsg("send problem to support, sending problem with log...");

            LGData data = new LGData("data");
            
            data.attrAddStr("problem.email", email);
            data.attrAddStr("problem.log", guidlog);
            data.attrAddStr("problem.message", LGCommon.urlEncodeStd(message));

            var req = new LGHttpString();
            
            req.headerAddStandart();

            req.queryStr(supportProblemUrl + LGApplication.app().session().key(),
                         data.toString(),
                         new System.Action<LGEvent>(this.onSendProblemToSupportLog),
                         cb);
        }

        protected void onSendProblemToSupportLog(LGEvent e)
        {
            if(e.isError())
            {
                logMsg("send problem to support error");
                return;
            }

            LGHttpString ls = e.m_data as LGHttpString;
            var answerString = ls.responseString();

            string guidLog = "";
            long error = 0;

            if(ls.isError() || !ls.isFinish())
            {
                logMsg("send problem to support error.\nthe answer is '" + answerString + "'");
                error = 1;
            }
            else
            {
                LGData answer = new LGData();
                if(!answer.fromString(answerString))
                {
                    logMsg("send problem to support error.\nthe answer is '" + answerString + "'");
                    error = 1;
                }
                else
                {
                    if(!answer.isName("ok"))
                    {
                        logMsg("send problem to support error.\nthe answer is '" + answerString + "'");
                        error = 1;
                    }
                    else
                    {
                        logMsg("send problem to support ok.\nthe answer is '" + answer.toString() + "'");
                        error = 0;
                        guidLog = answer.attrStr("guid");
                    }
                }
            }

            if(ls.m_cbEvent != null)
            {
                ls.m_cbEvent(LGEvent.lgEvent(eventProblemSent, error, this, guidLog));
            }
        }

        /// <summary>
        /// Attaches a short history from LGCommon.logHistory(10, 0), so this overload always sends
        /// a log section.
        /// </summary>
        public void trackLog(string category, string ev, string info)
        {
            string history = LGCommon.logHistory(10, 0);
            trackLog(category, ev, info, history);
        }

        public void trackLog(string category, string ev, string info, string log)
        {
            // Requires isValid, not just an id, because the request goes straight to trackerUrl.
            if(!isValid()) return;

            var uid = userId();

            if(info==null) info = "";
            // Null or empty info becomes "none". With a log, the last scene name is appended, so
            // info "" and scene "Menu" give "none;Menu".
            if(info.Length<1) info = "none";
            string infoExt = info;
            if(log!=null) infoExt = infoExt + ";" + LGApplication.app().navigator().LastSceneInStack().name;
            string payload = infoExt;
            string data = "";

            LGData request = LGData.lgData("data");

            request.nodeAdd("track");
            request.attrAddStr("track.id", m_id);
            request.attrAddStr("track.ct", category);
            request.attrAddStr("track.cm", ev);
            request.attrAddInt("track.error", 0);
            request.attrAddStr("track.code", LGApplication.app().code());
            request.attrAddStr("track.device", LGApplication.app().system(true, false));
            request.attrAddStr("track.app", LGApplication.app().projectName());
            request.attrAddStr("track.project", LGApplication.app().projectId());
            request.attrAddStr("track.version", LGApplication.app().version());
            request.attrAddStr("track.interface", LGApplication.app().languageSystem());
            request.attrAddStr("track.info", payload);

            if(uid > 0)
            {
                request.nodeAdd("user");
                // The user node is added only for a positive user id, and the value written is
                // read from the session again.
                request.attrAddInt("user.id", LGApplication.app().session().id());
            }

            // An empty log element is added as a placeholder and replaced in the serialized text
            // below.
            if(log != null) request.nodeAdd("log");

            data = request.toString();

            if(log != null)
            {
                var hardwareDesc = "LOG DESCRIPTION:\n" + "\n" +
                    "[UTC:" + LGCommon.nowUtcDateTime() + "].[LOCAL:" + LGCommon.nowDateTime() + "]\n" +
                    "[" + LGApplication.app().targetName() + "].[" + LGApplication.app().projectName() + "].[" + LGApplication.app().version() + "]\n" +
                    "[" + LGApplication.app().platform() + "].[" + LGApplication.app().device() + "]\n" +
                    "[" + LGApplication.app().width() + "x" + LGApplication.app().height() + "." + LGApplication.app().dpi() + "]\n" +
                    "[" + LGApplication.app().os() + "]\n" +
                    "NAVIGATOR STACK:\n" + "\n" +
                    "[windowName=]\n\n" +
                    "USER DETAILS:\n" + "\n" +
                    "[userID=" + uid + "]\n" +
                    LGApplication.app().local() + "\n\n" +
                    "LOG:\n" + "\n" + log;

                var contentLog = "<log><![CDATA[" + LGCommon.urlEncodeStd(hardwareDesc) + "]]></log>";
                // The log text is put into an XML attribute with XML escaping.
                var headerLog = "<data log=\"" + System.Security.SecurityElement.Escape(log) + "\">";

                // Both replacements work on plain text, so they only take effect if toString
                // writes exactly "<data>" and "<log/>". Otherwise the request goes out without the
                // log parts.
                data = data.Replace("<data>", headerLog);
                data = data.Replace("<log/>", contentLog);
            }

            // This request is posted directly through LGHttpData rather than the session's
            // httpSend, with onTrackLog as the callback.
            var request2 = new LGHttpData();

            request2.headerAddStandart();

            request2.queryStr(trackerUrl,
                              data,
                              onTrackLog);

        }

        protected void onTrackLog(LGEvent ev)
        {
            LGHttpData http = ev.m_data as LGHttpData;

            string label = http.requestData().attrStr("track.cm");

            // A transport failure raises eventLogSent with error 1 but keeps m_id. The
            // missing-answer and error-answer cases below clear it.
            if(http.isError() || !http.isFinish())
            {
                logMsg("send '" + label + "' event failed");
                eventSend(eventLogSent, this, 1L);
                return;
            }

            LGData answer = http.responseData();

            if(answer == null)
            {
                m_id = null;
                logMsg("send '" + label + "' event failed");
                eventSend(eventLogSent, this, 1L);
                return;
            }
            if(answer.isError())
            {
                m_id = null;
                logMsg("send '" + label + "' event failed", "red");
                eventSend(eventLogSent, this, 1L);
                return;
            }

            string id = answer.attrStr("track.id");

            // The request counts as failed when the returned id differs from the current install id.
            if(id != m_id)
            {
                logMsg("send '" + label + "' event failed", "red");
                eventSend(eventLogSent, this, 1L);
                return;
            }

            // A matching id is not enough; the answer must also carry a track.log_id attribute.
            if(!answer.isAttr("track.log_id"))
            {
                logMsg("send '" + label + "' event failed", "red");
                eventSend(eventLogSent, this, 1L);
                return;
            }

            logMsg("send '" + label + "' event ok", "green");

            // Success sends the track.url string as payload with error 0, while every failure
            // sends this tracker, so listeners must check the payload type.
            string url = answer.attrStr("track.url");

            eventSend(eventLogSent, url, 0L);
        }
    }
}
