/*
 * Keeps process-wide launch settings in public static fields and registers the first started
 * instance as a singleton, which other code reaches through webBridge(). isWeb returns false, so
 * every js method that checks it returns false, null or nothing before doing other work.
 * jsTargetShow and jsTargetLoad do not check it; they log and return null. The paths that do work
 * load an image from a path into a centred square sprite for LGMedia, let Update call the root's
 * onDestroyTouch after a two-flag handshake, and look up theme keys and the device, orientation,
 * release and log settings.
 */
using System;
using System.IO;

using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

namespace SELSALIO.Common {
    public class LGWebBridge: EVRONIAObject {
        /// <summary>
        /// Static settings are shared by all instances and readable before any instance starts.
        /// Most strings default to empty or null. The device and orientation default to "unknown",
        /// which the matching unknown checks report as unknown.
        /// </summary>
        public static   String m_guid = "";
        public static   String m_targetName = "";
        public static   String m_targetPath = "";
        public static   String m_parentName = "";
        public static   String m_parentPath = "";
        public static   String m_projectId = "";
        public static   String m_projectName = "";
        public static   String m_projectContext = "";
        public static   String m_callJS = null;
        public static   String m_sceneName = null;
        public static   String m_sceneContext = null;
        public static   String m_code = "";
        public static   String m_partner = "";
        public static   String m_language = null;
        public static   String m_languageExt = "no";
        public static   String m_global = null;
        public static   String m_tracker = null;
        public static   String m_trackerGA = null;
        public static   String m_path = null;
        /// <summary>
        /// With these defaults a fresh process reports isTest as true and isLogsEnabled as true.
        /// </summary>
        public static   bool   m_release = false;
        public static   bool   m_logs = true;
        public static   string m_device = "unknown";
        public static   string m_orientation = "unknown";

        /// <summary>
        /// Set once, by the first instance whose onStart runs; webBridge() returns null until then.
        /// </summary>
        static LGWebBridge s_webBridge = null;
        string m_target;
        bool m_targetCreated;
        public bool m_targetLoaded;
        /// <summary>
        /// Holds the values read by themeColor, themeArt and themeGradient. It is created in
        /// onCreate, so those lookups need onCreate to have run first.
        /// </summary>
        public Dictionary<String, String> m_targetContext;

        /// <summary>
        /// Update acts only after both of these flags are set, through shutdownSession and
        /// shutdownNavigation.
        /// </summary>
        bool m_shutdownSession;
        bool m_shutdownNavigation;

        public static LGWebBridge webBridge() {
            return s_webBridge;
        }

        /// <summary>
        /// The first instance to start claims the singleton and logs. Any later instance returns
        /// early, stays unregistered, and webBridge() keeps pointing to the first.
        /// </summary>
        protected override void onStart() {
            base.onStart();

            if(s_webBridge != null) {
                return;
            }

            s_webBridge = this;

            logMsg("started ok");
        }

        public bool isWeb() {
            return false;
        }

        public bool isLoaded() {
            return false;
        }



        /// <summary>
        /// Loading runs as a coroutine on this component, so the call returns at once. The sprite
        /// reaches LGMedia.imageUploaded later, or never if the request fails or the image is too
        /// narrow.
        /// </summary>
        public void callOnFileUpload(string path) {
            StartCoroutine(LoadImage(path));
        }
        System.Collections.IEnumerator LoadImage(string url) {
            logMsg("Load image " + url);

            UnityWebRequest www = UnityWebRequestTexture.GetTexture(url);
            yield return www.SendWebRequest();
            // The texture is read only after the request has finished without an error.
            if (!string.IsNullOrEmpty(www.error)) {
                logWrn("Load image failed: " + www.error);
                yield break;
            }
            Texture2D 	tx = ((DownloadHandlerTexture)www.downloadHandler).texture;

            logMsg("Loaded  image  size: " + tx.width + "x" + tx.height);

            // Images narrower than 16 pixels are dropped silently after the size log; height is
            // not checked here.
            if (tx.width < 16) {
                yield break;
            }

            // The square side is the shorter dimension, and the crop offset is half the surplus on
            // the longer axis. For a 200x100 image, min_side is 100, x is (200-100)/2 = 50 and y
            // is 0, which gives the rect 50,0,100,100. A square image gets offset 0,0 and keeps
            // its whole area.
            int min_side = (tx.height < tx.width) ? tx.height : tx.width;

            // The pivot Vector2.zero puts the sprite's origin at its bottom-left corner rather
            // than at its centre.
            Media.LGMedia.imageUploaded(Sprite.Create(tx, new Rect(
                (min_side == tx.height) ? (tx.width-tx.height)/2 : 0,
                (min_side == tx.width)  ? (tx.height-tx.width)/2 : 0,
                min_side,min_side
            ), Vector2.zero));
        }




        
        /// <summary>
        /// Resets both shutdown flags and creates the theme dictionary before the m_targetCreated
        /// check, so they are ready whichever way creation is reported. The remaining steps only
        /// choose which log line to write.
        /// </summary>
        protected override void onCreate() {
            base.onCreate();

            logMsg("creating...");

            m_shutdownSession = false;
            m_shutdownNavigation = false;

            m_targetContext = new Dictionary<String, String>();

            if(!m_targetCreated) {
                logMsg("created failed");
                return;
            }

            // An empty m_guid is still reported as created, with a note that the guid is invalid.
            if(m_guid.Length > 0) {
                logMsg("created ok");
                return;
            }

            logMsg("created ok - but guid is invalid");
        }

        protected override void onRetire() {
            base.onRetire();
        }

        /// <summary>
        /// Raises one half of the shutdown handshake; shutdownNavigation raises the other, and the
        /// order of the two calls does not matter.
        /// </summary>
        public void shutdownSession() {
            m_shutdownSession = true;
        }
        public void shutdownNavigation() {
            m_shutdownNavigation = true;
        }

        /// <summary>
        /// Unity calls this every frame. Once both flags are true, in whichever order or frame they
        /// were set, it calls onDestroyTouch on the current root once and clears both flags, so a
        /// later shutdown needs both calls again.
        /// </summary>
        void Update() {
            if(m_shutdownSession && m_shutdownNavigation) {
                EVRONIARoot.current.onDestroyTouch();
                m_shutdownSession = false;
                m_shutdownNavigation = false;
            }
        }

        public void test(String url) {
            Application.OpenURL(url);
        }

        // Javascript processing callbacks
        //      used by frameworks
        //
        public void jsCall(String context) {
        }

        public void jsLogMsg(String data) {
        }

        public void jsLogMsg(String data, String color) {
        }

        public void jsLogWrn(String data) {
        }

        public void jsLogWrn(String data, String color) {
        }

        public void jsLogErr(String data) {
        }

        public void jsLogErr(String data, String color) {
        }
        
        public String jsTargetShow(String parent, String target, String context) {
            m_target = null;

            if(m_target == null) {
                logWrn("targetShow return guid=\"null\"");
                return null;
            }

            if(m_target.Length < 1) {
                logWrn("targetShow return guid=\"empty\"");
                return null;
            }

            return m_target;
        }

        public String jsTargetLoad() {
            String guid = null;

            if(guid == null) {
                logErr("callTargetLoad failed guid invalid");
            }else if(guid.Length < 1) {
                guid = null;
                logErr("callTargetLoad failed guid invalid");
            }else {
                logErr("callTargetLoad ok guid = '" + guid + "'");
            }

            return guid;
        }

        /// <summary>
        /// Besides passing isWeb, m_guid must be non-null and non-empty; any failing check returns
        /// false.
        /// </summary>
        public bool jsTargetInfo() {
            if(!isWeb()) {
                return false;
            }

            if(m_guid == null) {
                return false;
            }

            if(m_guid.Length < 1) {
                return false;
            }

            return true;
        }

        public bool jsWindowOpen(String path, String caption = null, String captionForward = null, String captionBack = null) {
            if(!isWeb()) {
                return false;
            }

            bool result = false;

            logMsg("jsWindowOpen('" + path + "')");

            return result;
        }

        public String jsModalCreate(String url, bool onlyModal) {
            if(!isWeb()) {
                return null;
            }

            String guid = null;
            String modal = onlyModal ? "yes" : "no";

            logMsg("jsModalCreate('" + url + "', " + modal + ") guid='" + guid + "'");

            return guid;
        }

        public String jsModalUrl(String guid) {
            if(!isWeb()) {
                return null;
            }

            String url = null;

            logMsg("jsModalUrl('" + guid + "') url='" + url + "'");

            return guid;
        }

        public bool jsModalDestroy(String guid) {
            if(!isWeb()) {
                return false;
            }

            String result = null;

            logMsg("jsModalUrl('" + guid + "') result='" + result + "'");

            if (result.Length <= 0) {
                return false;
            }

            return true;
        }

        public bool jsLogonVK(String context) {
            if(!isWeb()) {
                return false;
            }

            String result = null;

            logMsg("jsLogonVK('" + context + "') result='" + result + "'");

            return result == "vk" ? true : false;
        }

        public bool jsLogonFB(String context) {
            if(!isWeb()) {
                return false;
            }

            String result = null;

            logMsg("jsLogonFB('" + context + "') result='" + result + "'");

            return result == "fb" ? true : false;
        }

        public bool jsLogonOK(String context) {
            if(!isWeb()) {
                return false;
            }

            String result = null;

            logMsg("jsLogonOK('" + context + "') result='" + result + "'");

            return result == "ok" ? true : false;
        }

        public bool jsLogonRB(String context) {
            if(!isWeb()) {
                return false;
            }

            String result = null;

            logMsg("jsLogonRB('" + context + "') result='" + result + "'");

            return result == "rb" ? true : false;
        }

        /// <summary>
        /// Success needs the result string to equal the method argument, while the fixed variants
        /// above compare against their own literal codes.
        /// </summary>
        public bool jsLogonSocial(String method, String context) {
            if(!isWeb()) {
                return false;
            }

            String result = null;

            logMsg("jsLogonSocial('" + method + context + "') result='" + result + "'");

            return result == method ? true : false;
        }

        /// <summary>
        /// Once past the isWeb check, it logs the uid and reports success.
        /// </summary>
        public bool jsRegisterUser(int uid, String key, String type) {
            if(!isWeb()) {
                return false;
            }

            logMsg("jsRegisterUser('" + uid + "') ok");
            return true;
        }

        public bool jsLogonUser(int uid, String key, String type) {
            if(!isWeb()) {
                return false;
            }

            logMsg("jsLogonUser('" + uid + "') ok");
            return true;
        }

        public bool jsConfigSave(String context) {
            if(!isWeb()) {
                return false;
            }

            String result = null;

            logMsg("jsConfigSave('" + context + "') result='" + result + "'");

            return result.Length > 0 ? true : false;
        }

        public bool jsFileOpen(String context) {
            if(!isWeb()) {
                return false;
            }

            String result = null;

            logMsg("jsFileOpen('" + context + "') result='" + result + "'");

            return result.Length > 0 ? true : false;
        }

        /// <summary>
        /// Serializes the request as an LGData element named context, holding type image, the event
        /// name, the name and the dimension, then passes that string to jsFileOpen. An empty
        /// serialization or a false from jsFileOpen returns false.
        /// </summary>
        public bool jsFileOpenImage(String name, String evname, int dimension) {
            if(!isWeb()) {
                return false;
            }

            LGData 	data = new LGData("context");
            data.attrAddStr("type", "image");
            data.attrAddStr("event", evname);
            data.attrAddStr("name", name);
            data.attrAddInt("dimension", dimension);

            String context = data.toString();

            if (context.Length < 1) {
                return false;
            }

            if(!jsFileOpen(context)) {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Same flow as jsFileOpenImage, but with type text and a length attribute in place of
        /// dimension.
        /// </summary>
        public bool jsFileOpenText(String name, String evname, int length) {
            if(!isWeb()) {
                return false;
            }

            LGData 	data = new LGData("context");
            data.attrAddStr("type", "text");
            data.attrAddStr("event", evname);
            data.attrAddStr("name", name);
            data.attrAddInt("length", length);

            String context = data.toString();

            if (context.Length < 1) {
                return false;
            }

            if(!jsFileOpen(context)) {
                return false;
            }

            return true;
        }

        /// <summary>
        /// The tracking calls only log after the isWeb check, and none of them returns anything to
        /// say whether the event was sent.
        /// </summary>
        public void jsTrackInstall(String eventData) {
            if(!isWeb()) {
                return;
            }

            logMsg("callTrackInstall('" + eventData + "') ok");
        }

        public void jsTrackRemove(String eventData) {
            if(!isWeb()) {
                return;
            }

            logMsg("jsTrackRemove('" + eventData + "') ok");
        }

        public void jsTrackEvent(String eventCategory, String eventAction, String eventInfo, long error) {
            if(!isWeb()) {
                return;
            }

            logMsg("jsTrackEvent('" + eventCategory + "." + eventAction + "') ok");
        }

        public void jsTrackBuy(String eventCategory, String eventAction, String transID, String name, String purchase, String currency, String cash, String amount, long error) {
            if(!isWeb()) {
                return;
            }

            logMsg("jsTrackBuy('" + eventCategory + "." + eventAction + "') ok");
        }

        public void jsTrackException(String exceptionDescription, bool isFatal) {
            if(!isWeb()) {
                return;
            }

            logMsg("jsTrackException('" + exceptionDescription + "." + (isFatal == true ? "yes" : "no") + "') ok");
        }

        // THEME
        public String themeColor() {
            // Returns null for a missing key instead of letting the indexer throw
            // KeyNotFoundException; themeArt and themeGradient follow the same pattern.
            if(!m_targetContext.ContainsKey("themeColor")) {
                return null;
            }

            return m_targetContext["themeColor"];
        }

        public String themeArt() {
            if(!m_targetContext.ContainsKey("themeArt")) {
                return null;
            }

            return m_targetContext["themeArt"];
        }

        public String themeGradient() {
            if(!m_targetContext.ContainsKey("themeGradient")) {
                return null;
            }

            return m_targetContext["themeGradient"];
        }

        public bool isLogsEnabled() {
            return m_logs;
        }

        public bool isLogsDisabled() {
            return !m_logs;
        }

        public bool isRelease() {
            return m_release;
        }

        public bool isTest() {
            return !m_release;
        }

        /// <summary>
        /// These are exact, case-sensitive matches: "Phone" would not count as a phone and would
        /// fall through to isDeviceUnknown.
        /// </summary>
        public bool isDevicePhone() {
            return m_device.Equals("phone");
        }

        public bool isDevicePad() {
            return m_device.Equals("pad");
        }

        public bool isDeviceDesktop() {
            return m_device.Equals("desktop");
        }

        /// <summary>
        /// True for every value other than the three recognised strings, including the default
        /// "unknown".
        /// </summary>
        public bool isDeviceUnknown() {
            return !(isDevicePhone() || isDevicePad() || isDeviceDesktop());
        }

        public bool isOrientationLandscape() {
            return m_orientation.Equals("landscape");
        }

        public bool isOrientationPortrait() {
            return m_orientation.Equals("portrait");
        }

        /// <summary>
        /// Same rule as isDeviceUnknown: anything other than exactly landscape or portrait, such as
        /// the default, counts as unknown.
        /// </summary>
        public bool isOrientationUnknown() {
            return !(isOrientationLandscape() || isOrientationPortrait());
        }
    }
}
