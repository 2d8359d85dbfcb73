using System;
using UnityEngine;
using SELSALIO.Common;
using SELSALIO.Common.File;
using SELSALIO.Common.Asset;
using SELSALIO.Common.Events;
using SELSALIO.Common.Threads;
using SELSALIO.Config;

namespace SELSALIO.Common
{
    public abstract class LGApplication : LGObjectUpdate
    {
        protected LGStateMachine2 m_state;
        protected bool m_sleepDisable;

        protected const string m_stClose = "stClose";
        protected const string m_stOpen = "stOpen";

        protected const string m_ptOpen = "ptOpen";
        protected const string m_ptClose = "ptClose";

        protected const string m_ctInitAssetStorage = "ctInitAssetStorage";
        protected const string m_ctInitLocalizator = "ctInitLocalizator";
        protected const string m_ctInitWebBridge = "ctInitWebBridge";
        protected const string m_ctInitGameCenter = "ctInitGameCenter";
        protected const string m_ctInitGooglePlay = "ctInitGooglePlay";
        protected const string m_ctInitSocial = "ctInitSocial";
        protected const string m_ctInitTracker = "ctInitTracker";
        protected const string m_ctShutdown = "ctShutdown";

        protected const string m_psOpen = "" +
            m_ctInitAssetStorage + "+1:15000;" +
            m_ctInitLocalizator + "+1:15000;" +
            m_ctInitWebBridge + "+1:15000;" +
            m_ctInitGameCenter + "+1:15000;" +
            m_ctInitGooglePlay + "+1:15000;" +
            m_ctInitSocial + "+1:15000;" +
            m_ctInitTracker + "+1:15000" +
            "";

        protected const string m_psClose = "" +
            m_ctShutdown + "+1:5000" +
            "";

        public const int logsUndefined = 0;
        public const int logsEnabled = 1;
        public const int logsDisabled = 2;

        protected static int s_logs = logsEnabled;
        protected static bool m_pathToImgReady = false;
        protected static string m_pathToImgPart1;
        protected static string m_pathToImgPart2;
        protected static string m_pathToImgPart3;

        public const string eventScreen = "/event/application/screen";
        public const string eventWake = "/event/application/wake";
        public const string eventSleep = "/event/application/sleep";
        public const string eventCrash = "/event/application/crash";
        public const string eventOpenTry = "/event/application/open/try";
        public const string eventOpen = "/event/application/open";
        public const string eventCloseTry = "/event/application/close/try";
        public const string eventClose = "/event/application/close";
        public const string platformAnd = "and";
        public const string platformIos = "ios";
        public const string platformWin = "win";
        public const string platformWeb = "web";
        public const string platformOsx = "osx";

        protected bool m_remember = true;
        protected bool m_sound = true;
        protected bool m_option = true;
        protected long m_timeButtonHardBackPress;
        protected long m_timeButtonHardBackDoublePress;

        protected String m_localIp;
        protected String m_localCountry;
        protected String m_localCity;
        protected String m_localLanguage;

        protected bool m_active = false;
        protected String m_friend = null;
        protected String m_info = null;
        protected String m_device = null;
        protected String m_os = null;
        protected String m_cpu = null;
        protected String m_gpu = null;
        protected String m_display = null;
        protected String m_unique = null;
        protected String m_code = null;
        protected String m_projectName = null;
        protected String m_projectId = null;
        protected String m_projectUpdateUrl = null;
        protected String m_partner = null;
        protected String m_platform = null;
        protected String m_version = null;
        protected String m_hash = null;
        protected int m_launchCount;
        protected bool m_lockBackButton = false;
        protected Sound.ISounds m_sounds = null;
        protected bool m_isSocial = false;
        private LGApplicationUpdator m_updator = null;
        protected Events.LGEventManager m_manager = null;
        protected Asset.LGAssetStorage m_assets = null;
        protected LGWebBridge m_webBridge = null;
        protected LGLocalizator m_localizator = null;
        protected LGGameCenter m_gameCenter = null;
        protected LGSocial m_social = null;
        protected LGTracker m_tracker = null;
        protected LGThread m_thread = null;

        private static LGApplication s_application = null;
        private static EVRONIARoot s_root = null;

        protected int m_lastId = 0;
        protected String m_lastLogin = null;
        protected String m_lastPassword = null;
        protected String m_lastNick = null;
        protected String m_lastAvatar = null;
        protected LGImage m_lastImage = null;
        protected String m_lastDate = null;

        public abstract Modules.Storage.LGStorage storage();
        public abstract Modules.Chat.LGContact contact();
        public abstract Modules.Session.LGSession session();
        public abstract Modules.Bank.LGBank bank();
        public abstract Modules.News.LGNews news();
        public abstract Modules.Navigator.EVRONIANavigator navigator();
        public abstract Modules.Modal.EVRONIAModalManager modalmanager();

        //-----------------------------------------------------------------

        public static string md5hash(string input, int outputLength = 0)
        {
            var hash = BestHTTP.Extensions.Extensions.CalculateMD5Hash(input);
            if (outputLength <= 0 || outputLength >= hash.Length)
                return hash;
            return hash.Substring(0, outputLength);
        }

        public static LGApplication appCreate(String targetName)
        {
            LGCommon.log("LGApplication", "constructing...");

            if (s_application != null)
            {
                LGCommon.log("LGApplication", "constructed ok - alredy constructed");
                return null;
            }

            if (targetName == null)
            {
                LGCommon.log("LGApplication", "target name is null");
                return null;
            }

            String assemblyName = typeof(LGApplication).Assembly.FullName;
            if (assemblyName == null)
            {
                LGCommon.log("LGApplication", "assembly name is null for target '" + targetName + "'");
                return null;
            }

            String typeName = LGConfig.application(targetName);
            if (typeName == null)
            {
                LGCommon.log("LGApplication", "type name is null for target '" + targetName + "'");
                return null;
            }
            
            String fullName = typeName + ", " + assemblyName;
            Type type = Type.GetType(fullName);
            if (type == null)
            {
                LGCommon.log("LGApplication", "constructing failed - app type undefined for target '" + targetName + "', full name '" + fullName + "'");
                return null;
            }

            LGApplication app = Activator.CreateInstance(type) as LGApplication;
            if (app == null)
            {
                LGCommon.log("LGApplication", "constructing failed - can't create app");
                return null;
            }

            return app;
        }

        public static void appDestroy()
        {
            LGCommon.log("LGApplication", "destroying...");

            if (s_application == null)
            {
                LGCommon.log("LGApplication", "destroyed ok - alredy destroyed");
                return;
            }

            app().stop();
            app().destroy();
            s_application = null;

            LGCommon.log("LGApplication", "destroyed ok");
        }

        public static LGApplication app()
        {
            return s_application;
        }

        public static EVRONIARoot root()
        {
            return s_root;
        }

        public String companyPrefix {
            get {
                if (projectId() == "46")
                    return "org.dalroto";
                else if (projectId() == "47")
                    return "ru.galvira.lg";
                return "ru.galvira";
            }
        }

        public static bool isLogs()
        {
            return s_logs == logsEnabled;
        }

        public static void setLogs(bool logs)
        {
            s_logs = logs ? logsEnabled : logsDisabled;
        }

        protected static void loadPathParts()
        {
            m_pathToImgPart1 = "phone";
            m_pathToImgPart2 = "sd";
            m_pathToImgPart3 = "";

            if (LGApplication.app().isPhone())
            {
                m_pathToImgPart1 = "phone";
                if (app().isLD())
                    m_pathToImgPart2 = "sd";
                else if (app().isSD())
                    m_pathToImgPart2 = "sd";
                else if (app().isHD())
                    m_pathToImgPart2 = "sd";
            }
            else if (LGApplication.app().isPad())
            {
                m_pathToImgPart1 = "tablet";
                m_pathToImgPart3 = "_tab";
                if (app().isLD())
                    m_pathToImgPart2 = "sd";
                else if (app().isSD())
                    m_pathToImgPart2 = "sd";
                else if (app().isHD())
                    m_pathToImgPart2 = "sd";
            }
            else if (LGApplication.app().isPc())
            {
                m_pathToImgPart1 = "phone";
                m_pathToImgPart2 = "sd";
                m_pathToImgPart3 = "";
            }
            m_pathToImgReady = true;
        }

        public static string getPathToAtlas()
        {
            if (!m_pathToImgReady)
                loadPathParts();
            return "Skins/" + m_pathToImgPart1 + "/" + m_pathToImgPart2 + "/atlas/common_" + m_pathToImgPart2 + "_atlas" + m_pathToImgPart3;
        }

        public static string getPathToAtlas2()
        {
            if (!m_pathToImgReady)
                loadPathParts();
            return "Skins/" + m_pathToImgPart1 + "/" + m_pathToImgPart2 + "/atlas/common2_" + m_pathToImgPart2 + "_atlas" + m_pathToImgPart3;
        }

        public static string getPathToAtlas3()
        {
            if (!m_pathToImgReady)
                loadPathParts();
            return "Skins/" + m_pathToImgPart1 + "/" + m_pathToImgPart2 + "/atlas/common3_" + m_pathToImgPart2 + "_atlas" + m_pathToImgPart3;
        }

        public static string getPathToNardiAtlas()
        {
            if (!m_pathToImgReady)
                loadPathParts();
            return "Skins/" + m_pathToImgPart1 + "/" + m_pathToImgPart2 + "/atlas/nardi_" + m_pathToImgPart2 + "_atlas" + m_pathToImgPart3;
        }

        public static string getPathToRusDeckAtlas()
        {
            if (!m_pathToImgReady)
                loadPathParts();
            return "Skins/" + m_pathToImgPart1 + "/" + m_pathToImgPart2 + "/atlas/rus_deck_" + m_pathToImgPart2 + "_atlas" + m_pathToImgPart3;
        }

        public static string getPathToGameAtlas()
        {
            if (!m_pathToImgReady)
                loadPathParts();
            return "Skins/" + m_pathToImgPart1 + "/" + m_pathToImgPart2 + "/atlas/game_" + m_pathToImgPart2 + "_atlas" + m_pathToImgPart3;
        }

        public static string getPathToBgAtlas()
        {
            if (!m_pathToImgReady)
                loadPathParts();
            return "Skins/" + m_pathToImgPart1 + "/" + m_pathToImgPart2 + "/atlas/common_" + m_pathToImgPart2 + "_bg_atlas" + m_pathToImgPart3;
        }

        public static string getPathToSliceAtlas()
        {
            if (!m_pathToImgReady)
                loadPathParts();
            return "Skins/" + m_pathToImgPart1 + "/" + m_pathToImgPart2 + "/atlas/common_slice_" + m_pathToImgPart2 + "_atlas" + m_pathToImgPart3;
        }

        public static string getPathToImg(String name)
        {
            if (!m_pathToImgReady)
                loadPathParts();
            return "Skins/" + m_pathToImgPart1 + "/" + m_pathToImgPart2 + "/img/" + name;
        }

        public static string getPathToUniImg(String name)
        {
            if (!m_pathToImgReady)
                loadPathParts();
            return "Skins/tablet/sd/img/" + name;
        }

        public static string getPathToProjectsImg(String name)
        {
            return getPathToImg("projects/" + name);
        }

        public static string getPathToFlag(String name)
        {
            return getPathToImg("flags/" + name);
        }

        public static string getPathToPrefab(String name)
        {
            String path = "Prefab/";
            if (LGApplication.app().isPhone())
            {
                path = path + "phone/";
                if (app().isLong())
                    path = path + "long/";
                else
                    path = path + "wide/";
            }
            else if (LGApplication.app().isPad())
            {
                path = path + "tablet/";
                if (app().isLong())
                    path = path + "long/";
                else
                    path = path + "wide/";
            }
            else if (LGApplication.app().isPc())
            {
                path = path + "phone/long/";
            }
            return path + name;
        }

        public static String readString(String path)
        {
            LGFileString f = new LGFileString();
            if (!f.load(path))
            {
                return null;
            }
            return f.contentString();
        }

        public static Boolean writeString(String path, String data)
        {
            LGFileString f = new LGFileString();
            f.contentStringSet(data);
            if (!f.save(path))
            {
                return false;
            }
            return true;
        }

        public LGApplication()
        {
            m_active = false;
            m_friend = null;
            m_info = null;
            m_device = null;
            m_os = null;
            m_cpu = null;
            m_gpu = null;
            m_display = null;
            m_unique = null;
            m_code = null;
            m_hash = null;
            m_projectName = null;
            m_projectId = null;
            m_projectUpdateUrl = null;
            m_partner = null;
            m_platform = null;
            m_version = null;
            m_localizator = null;
            m_updator = null;
            m_manager = null;
            m_assets = null;
            m_webBridge = null;
            m_gameCenter = null;
            m_social = null;

            m_lastId = 0;
            m_lastLogin = null;
            m_lastPassword = null;
            m_lastNick = null;
            m_lastAvatar = null;
            m_lastImage = null;
            m_lastDate = null;

            if (app() != null)
                throw new Exception();
            m_state = null;

            md5hash("zzzz2", 8);

            s_application = this;
            if (root() != null)
                throw new Exception();
            s_root = EVRONIARoot.current;
        }

        public static bool isEditor()
        {
#if UNITY_EDITOR
            return true;
#else
            return false;
#endif
        }

        public bool isOpen()
        {
            return m_state.stateIsCurrent(m_stOpen);
        }

        public bool isClose()
        {
            return !m_state.stateIsCurrent(m_stOpen);
        }

        public bool isActive()
        {
            return m_active;
        }

        public bool isEmulator()
        {
            if (m_device.Contains("Desktop"))
            {
                return true;
            }
            else if (m_os.Contains("OS X") || m_os.Contains("Windows"))
            {
                return true;
            }
            return false;
        }

        public bool isWeb()
        {
            if (webBridge() == null)
            {
                return false;
            }
            return webBridge().isWeb();
        }
        
        public bool isTest()
        {
            if (!isWeb())
                return true;
            return webBridge().isTest();
        }

        public String friend()
        {
            return m_friend;
        }

        public String info()
        {
            return m_info;
        }

        public String localIP()
        {
            if (m_localIp == null)
                return "";
            return m_localIp;
        }
        public void localIP(String ip)
        {
            m_localIp = ip != null ? ip : null;
        }
        public String localCountry()
        {
            if (m_localCountry == null)
                return "";
            return m_localCountry;
        }
        public void localCountry(String country)
        {
            m_localCountry = country != null ? country : null;
        }
        public String localCity()
        {
            if (m_localCity == null)
                return "";
            return m_localCity;
        }
        public void localCity(String city)
        {
            m_localCity = city != null ? city : null;
        }
        public String localLanguage()
        {
            if (m_localLanguage == null)
                return "";
            return m_localLanguage;
        }
        public void localLanguage(String language)
        {
            m_localLanguage = language != null ? language : null;
        }
        public String local()
        {
            return "[" + localIP() + "].[" + localCountry() + "].[" + localCity() + "].[" + localLanguage() + "]";
        }
        public String device()
        {
            return m_device;
        }

        public String os()
        {
            return m_os;
        }

        public String cpu()
        {
            return m_cpu;
        }

        public String gpu()
        {
            return m_gpu;
        }

        public String display()
        {
            return m_display;
        }

        public String unique()
        {
            return m_unique;
        }

        public String code()
        {
            return m_code;
        }

        public String hash()
        {
            return m_hash;
        }
        public String projectName()
        {
            return m_projectName;
        }

        public String projectId()
        {
            return m_projectId;
        }

        public String projectUpdateUrl()
        {
            return m_projectUpdateUrl;
        }
        public void projectUpdateUrl(String projectUpdateUrl)
        {
            m_projectUpdateUrl = projectUpdateUrl;
        }
        public String partner()
        {
            return m_partner;
        }

        public String targetName()
        {
            return root().m_targetName;
        }

        public String platform()
        {
            return m_platform;
        }

        public bool platformIsAndroid()
        {
            return m_platform == platformAnd;
        }

        public bool platformIsHuawei()
        {
            return (m_platform == platformAnd && Application.identifier.Contains("HUAWEI".ToLower()));
        }

        public bool platformIsRus()
        {
            return false;
        }

        public bool platformIsIos()
        {
            return m_platform == platformIos;
        }


        public bool platformIsMac()
        {
            return m_platform == platformOsx;
        }


        public bool platformIsWeb()
        {
            return m_platform == platformWeb;
        }


        public bool platformIsWindows()
        {
            return m_platform == platformWin;
        }

        public String version()
        {
            return m_version;
        }

        public String system(Boolean encode, Boolean json = false)
        {
            String s;

            if (json)
            {
                s = "{" +
                    "\"project_code\": \"" + app().projectName() + "\"" +
                    ",\"project_id\": \"" + app().projectId() + "\"" +
                    ",\"target_name\": \"" + app().targetName() + "\"" +
                    ",\"version\": \"" + app().version() + "\"" +
                    ",\"device_id\": \"" + app().code() + "\"" +
                    ",\"partner\": \"" + app().partner() + "\"" +
                    ",\"platform\": \"" + app().platform() + "\"" +
                    ",\"language\": \"" + app().languageSystem() + "/" + app().languageDefault() + "," + app().locale() + "\"" +
                    ",\"screen_size\": \"" + app().width().ToString() + "x" + app().height().ToString() + "\"" +
                    ",\"screen_dpi\": \"" + app().dpi().ToString() + "\"" +
                    ",\"device\": \"" + app().device() + "\"" +
                    ",\"os\": \"" + app().os() + "\"" +
                    ",\"cpu\": \"" + app().cpu() + "\"" +
                    ",\"gpu\": \"" + app().gpu() + "\"" + "}";
                return encode ? LGCommon.urlEncode(s) : s;
            }

            s = "[" + app().projectName() + "," + app().projectId() + "]" +
                ".[" + app().targetName() + "," + app().version() + "]" +
                ".[" + app().code() + "]" +
                ".[" + app().partner() + "]" +
                ".[" + app().platform() + "," + app().languageSystem() + "/" + app().languageDefault() + "," + app().locale() + "]" +
                ".[" + app().device() + "]" +
                ".[" + app().os() + "]" +
                ".[" + app().cpu() + "]" +
                ".[" + app().gpu() + "]" +
                ".[" + app().width().ToString() + "x" + app().height().ToString() + "," + app().dpi().ToString() + "]";

            return encode ? LGCommon.urlEncode(s) : s;
        }

        public String description()
        {
            return "project: [" + app().projectName() + "(" + app().projectId() + ")].[target '" + app().targetName() + "'].[ver " +
                app().version() + "]\nplatform: [" + app().platform() + "].[language '" +
                app().languageSystem() + "/" + app().languageDefault() + "']\n" + "screen: [" +
                app().width().ToString() + "x" + app().height().ToString() + "].[dpi " + app().dpi().ToString() + "]\n" +
                "device: " + app().device() + "\n" + "system: " + app().os() + "\n" + "cpu: " + app().cpu() + "\n" + "gpu: " +
                app().gpu() + "\n";
        }

        public int launchCount()
        {
            return m_launchCount;
        }

        //-----------------------------------------------------------------

        public String language()
        {
            return LGLocalizator.language();
        }

        public String languageSystem()
        {
            return LGLocalizator.languageSystem();
        }

        public String languageDefault()
        {
            return LGLocalizator.languageDefault();
        }

        public String locale()
        {
            return LGLocalizator.locale();
        }

        //-----------------------------------------------------------------

        public EVRONIARoot.LGTType type()
        {
            return root().type();
        }
        public Boolean isPhone()
        {
            return root().isPhone();
        }

        public Boolean isPad()
        {
            return root().isPad();
        }

        public Boolean isMobile()
        {
            return !root().isPc();
        }

        public Boolean isPc()
        {
            return root().isPc();
        }

        public bool isSocial()
        {
            return m_isSocial;
        }

        public void setSocial()
        {
            m_isSocial = true;
        }

        public EVRONIARoot.LGTOrientation orientation()
        {
            return root().orientation();
        }
        public Boolean isUniversal()
        {
            return root().isUniversal();
        }
        public Boolean isPortrait()
        {
            return root().isPortrait();
        }

        public Boolean isLandscape()
        {
            return root().isLandscape();
        }

        public float scale()
        {
            return root().scale();
        }

        public bool isLD()
        {
            return root().isLD();
        }

        public bool isSD()
        {
            return root().isSD();
        }

        public bool isHD()
        {
            return root().isHD();
        }

        public EVRONIARoot.LGTScreen screen()
        {
            return root().screen();
        }

        public bool isOrdinary()
        {
            return root().isOrdinary();
        }

        public bool isLong()
        {
            return root().isLong();
        }

        public bool isWide()
        {
            return root().isWide();
        }

        public int dpi()
        {
            return (int)root().dpi();
        }

        public float width()
        {
            return root().widthLogical();
        }

        public float height()
        {
            return root().heightLogical();
        }

        public LGAssetStorage assets()
        {
            return m_assets;
        }

        public LGWebBridge webBridge()
        {
            return m_webBridge;
        }

        public LGLocalizator localizator()
        {
            return m_localizator;
        }

        public LGEventManager manager()
        {
            return m_manager;
        }

        public LGGameCenter gameCenter()
        {
            return m_gameCenter;
        }

        public LGSocial social()
        {
            return m_social;
        }

        public LGTracker tracker()
        {
            return m_tracker;
        }

        //-----------------------------------------------------------------

        public void lockBackButton()
        {
            m_lockBackButton = true;
        }

        public void unlockBackButton()
        {
            m_lockBackButton = false;
        }

        public bool isBackButtonLock()
        {
            return m_lockBackButton;
        }

        //-----------------------------------------------------------------

        private void initMachine()
        {
            if (m_state != null)
            {
                m_state.destroy();
                m_state = null;
            }

            m_state = new LGStateMachine2("LGApplication.Open");

            // states

            m_state.stateDefault(m_stClose);
            m_state.stateNew(m_stOpen);

            // conditions

            m_state.defaultTimeout(25000);

            m_state.conditionNew(m_ctInitAssetStorage);
            m_state.conditionNew(m_ctInitLocalizator);
            m_state.conditionNew(m_ctInitWebBridge);
            m_state.conditionNew(m_ctInitGameCenter);
            m_state.conditionNew(m_ctInitGooglePlay);
            m_state.conditionNew(m_ctInitSocial);
            m_state.conditionNew(m_ctInitTracker);
            m_state.conditionNew(m_ctShutdown);

            eventSign(m_state.conditionEvent(m_ctInitAssetStorage), onEventInitAssetStorage);
            eventSign(m_state.conditionEvent(m_ctInitLocalizator), onEventInitLocalizator);
            eventSign(m_state.conditionEvent(m_ctInitWebBridge), onEventInitWebBridge);
            eventSign(m_state.conditionEvent(m_ctInitGameCenter), onEventInitGameCenter);
            eventSign(m_state.conditionEvent(m_ctInitGooglePlay), onEventInitGooglePlay);
            eventSign(m_state.conditionEvent(m_ctInitSocial), onEventInitSocial);
            eventSign(m_state.conditionEvent(m_ctInitTracker), onEventInitTracker);
            eventSign(m_state.conditionEvent(m_ctShutdown), onEventShutdown);

            // paths

            m_state.pathNew(m_ptClose, m_psClose, "", "", 15000);

            m_state.pathNew(m_ptOpen, m_psOpen, "", "", 35000);

            m_state.pathAdd(m_ptOpen, m_stClose, m_stOpen);
            m_state.pathAdd(m_ptClose, m_stOpen, m_stClose);

            // signals

            eventSign(m_state.pathEventBegin(m_ptClose), onEventCloseBegin);
            eventSign(m_state.pathEventEnd(m_ptClose), onEventCloseEnd);

            eventSign(m_state.pathEventBegin(m_ptOpen), onEventOpenBegin);
            eventSign(m_state.pathEventEnd(m_ptOpen), onEventOpenEnd);
        }

        //-----------------------------------------------------------------

        protected override bool onCreate()
        {
            if (app() != this || root() != EVRONIARoot.current)
            {
                logMsg("application alredy created");
                return false;
            }

            m_manager = new Events.LGEventManager();
            if (!m_manager.create())
            {
                logMsg("create event manager failed");
                return false;
            }

            initMachine();

            // updator

            m_updator = new LGApplicationUpdator();
            if (!m_updator.create())
            {
                logMsg("create app updator failed");
                return false;
            }

            // asset storage

            m_assets = new LGAssetStorage();
            if (!m_assets.create())
            {
                logMsg("Asset storage failed");
                return false;
            }
            eventSign("event/assetstorage/init", onEventAssetStorage);

            m_webBridge = LGWebBridge.webBridge();
            if (m_webBridge != null)
                logMsg("WebBridge created");
            else
                logMsg("WebBridge is not supported");

            // localization

            m_localizator = new LGLocalizator();
            if (!m_localizator.create())
            {
                logMsg("localizator failed");
                return false;
            }
            eventSign("/event/localizator/init", onEventLocalizator);

            // game center

            m_gameCenter = new LGGameCenter();
            if (!m_gameCenter.create())
            {
                logMsg("create gamecenter failed");
                return false;
            }

            m_social = new LGSocial();

            if (!m_social.create())
            {
                logMsg("create social failed");
                return false;
            }
            m_tracker = new LGTracker();

            if (!m_tracker.create())
            {
                logMsg("create tracker failed");
                return false;
            }

            lastLoad();

            return true;
        }

        protected override void onDestroy()
        {
            eventUnsignAll();

            if (m_tracker != null)
            {
                m_tracker.destroy();
                m_tracker = null;
            }

            if (m_social != null)
            {
                m_social.destroy();
                m_social = null;
            }

            if (m_gameCenter != null)
            {
                m_gameCenter.destroy();
                m_gameCenter = null;
            }

            if (m_localizator != null)
            {
                m_localizator.destroy();
                m_localizator = null;
            }

            if (m_assets != null)
            {
                m_assets.destroy();
                m_assets = null;
            }

            if (m_webBridge != null)
            {
                m_webBridge = null;
            }


            if (m_updator != null)
            {
                m_updator.destroy();
                m_updator = null;
            }

            if (m_manager != null)
            {
                m_manager.destroy();
                m_manager = null;
            }

            s_application = null;
            s_root = null;

            base.onDestroy();
        }

        protected override bool onStart()
        {
            if (!base.onStart())
                return false;

            LGFile.deleteDir("avatars/");

            UnityEngine.Screen.sleepTimeout = SleepTimeout.NeverSleep;

            m_friend = "";
            m_info = "";
            m_info = m_info + "Application.platform=[" + Application.platform + "],";
            m_info = m_info + "Application.sandboxType=[" + Application.sandboxType + "],";
            m_info = m_info + "Application.systemLanguage=[" + Application.systemLanguage + "],";
            m_info = m_info + "Application.version=[" + Application.version + "],";
            m_info = m_info + "Screen.Width=[" + UnityEngine.Screen.width + "],";
            m_info = m_info + "Screen.Height=[" + UnityEngine.Screen.height + "],";
            m_info = m_info + "Screen.Dpi=[" + UnityEngine.Screen.dpi + "],";
            m_info = m_info + "Screen.Orientation=[" + UnityEngine.Screen.orientation + "],";
            m_info = m_info + "SystemInfo.batteryLevel=[" + SystemInfo.batteryLevel + "],";
            m_info = m_info + "SystemInfo.batteryStatus=[" + SystemInfo.batteryStatus + "],";
            m_info = m_info + "SystemInfo.computeSubGroupSize=[" + SystemInfo.computeSubGroupSize + "],";
            m_info = m_info + "SystemInfo.constantBufferOffsetAlignment=[" + SystemInfo.constantBufferOffsetAlignment + "],";
            m_info = m_info + "SystemInfo.copyTextureSupport=[" + SystemInfo.copyTextureSupport + "],";
            m_info = m_info + "SystemInfo.deviceModel=[" + SystemInfo.deviceModel + "],";
            m_info = m_info + "SystemInfo.deviceName=[" + SystemInfo.deviceName + "],";
            m_info = m_info + "SystemInfo.deviceType=[" + SystemInfo.deviceType + "],";
            m_info = m_info + "SystemInfo.deviceUniqueIdentifier=[" + SystemInfo.deviceUniqueIdentifier + "],";
            m_info = m_info + "SystemInfo.foveatedRenderingCaps=[" + SystemInfo.foveatedRenderingCaps + "],";
            m_info = m_info + "SystemInfo.graphicsDeviceID=[" + SystemInfo.graphicsDeviceID + "],";
            m_info = m_info + "SystemInfo.graphicsDeviceName=[" + SystemInfo.graphicsDeviceName + "],";
            m_info = m_info + "SystemInfo.graphicsDeviceType=[" + SystemInfo.graphicsDeviceType + "],";
            m_info = m_info + "SystemInfo.graphicsDeviceVendor=[" + SystemInfo.graphicsDeviceVendor + "],";
            m_info = m_info + "SystemInfo.graphicsDeviceVendorID=[" + SystemInfo.graphicsDeviceVendorID + "],";
            m_info = m_info + "SystemInfo.graphicsDeviceVersion=[" + SystemInfo.graphicsDeviceVersion + "],";
            m_info = m_info + "SystemInfo.graphicsMemorySize=[" + SystemInfo.graphicsMemorySize + "],";
            m_info = m_info + "SystemInfo.graphicsMultiThreaded=[" + SystemInfo.graphicsMultiThreaded + "],";
            m_info = m_info + "SystemInfo.graphicsShaderLevel=[" + SystemInfo.graphicsShaderLevel + "],";
            m_info = m_info + "SystemInfo.graphicsUVStartsAtTop=[" + SystemInfo.graphicsUVStartsAtTop + "],";
            m_info = m_info + "SystemInfo.hasDynamicUniformArrayIndexingInFragmentShaders=[" + SystemInfo.hasDynamicUniformArrayIndexingInFragmentShaders + "],";
            m_info = m_info + "SystemInfo.hasHiddenSurfaceRemovalOnGPU=[" + SystemInfo.hasHiddenSurfaceRemovalOnGPU + "],";
            m_info = m_info + "SystemInfo.hasMipMaxLevel=[" + SystemInfo.hasMipMaxLevel + "],";
            m_info = m_info + "SystemInfo.hdrDisplaySupportFlags=[" + SystemInfo.hdrDisplaySupportFlags + "],";
            m_info = m_info + "SystemInfo.maxComputeBufferInputsCompute=[" + SystemInfo.maxComputeBufferInputsCompute + "],";
            m_info = m_info + "SystemInfo.maxComputeBufferInputsDomain=[" + SystemInfo.maxComputeBufferInputsDomain + "],";
            m_info = m_info + "SystemInfo.maxComputeBufferInputsFragment=[" + SystemInfo.maxComputeBufferInputsFragment + "],";
            m_info = m_info + "SystemInfo.maxComputeBufferInputsGeometry=[" + SystemInfo.maxComputeBufferInputsGeometry + "],";
            m_info = m_info + "SystemInfo.maxComputeBufferInputsHull=[" + SystemInfo.maxComputeBufferInputsHull + "],";
            m_info = m_info + "SystemInfo.maxComputeBufferInputsVertex=[" + SystemInfo.maxComputeBufferInputsVertex + "],";
            m_info = m_info + "SystemInfo.maxComputeWorkGroupSize=[" + SystemInfo.maxComputeWorkGroupSize + "],";
            m_info = m_info + "SystemInfo.maxComputeWorkGroupSizeX=[" + SystemInfo.maxComputeWorkGroupSizeX + "],";
            m_info = m_info + "SystemInfo.maxComputeWorkGroupSizeY=[" + SystemInfo.maxComputeWorkGroupSizeY + "],";
            m_info = m_info + "SystemInfo.maxComputeWorkGroupSizeZ=[" + SystemInfo.maxComputeWorkGroupSizeZ + "],";
            m_info = m_info + "SystemInfo.maxConstantBufferSize=[" + SystemInfo.maxConstantBufferSize + "],";
            m_info = m_info + "SystemInfo.maxCubemapSize=[" + SystemInfo.maxCubemapSize + "],";
            m_info = m_info + "SystemInfo.maxGraphicsBufferSize=[" + SystemInfo.maxGraphicsBufferSize + "],";
            m_info = m_info + "SystemInfo.maxTexture3DSize=[" + SystemInfo.maxTexture3DSize + "],";
            m_info = m_info + "SystemInfo.maxTextureArraySlices=[" + SystemInfo.maxTextureArraySlices + "],";
            m_info = m_info + "SystemInfo.maxTextureSize=[" + SystemInfo.maxTextureSize + "],";
            m_info = m_info + "SystemInfo.npotSupport=[" + SystemInfo.npotSupport + "],";
            m_info = m_info + "SystemInfo.operatingSystem=[" + SystemInfo.operatingSystem + "],";
            m_info = m_info + "SystemInfo.operatingSystemFamily=[" + SystemInfo.operatingSystemFamily + "],";
            m_info = m_info + "SystemInfo.processorCount=[" + SystemInfo.processorCount + "],";
            m_info = m_info + "SystemInfo.processorFrequency=[" + SystemInfo.processorFrequency + "],";
            m_info = m_info + "SystemInfo.processorType=[" + SystemInfo.processorType + "],";
            m_info = m_info + "SystemInfo.renderingThreadingMode=[" + SystemInfo.renderingThreadingMode + "],";
            m_info = m_info + "SystemInfo.supportedRandomWriteTargetCount=[" + SystemInfo.supportedRandomWriteTargetCount + "],";
            m_info = m_info + "SystemInfo.supportedRenderTargetCount=[" + SystemInfo.supportedRenderTargetCount + "],";
            m_info = m_info + "SystemInfo.supports2DArrayTextures=[" + SystemInfo.supports2DArrayTextures + "],";
            m_info = m_info + "SystemInfo.supports32bitsIndexBuffer=[" + SystemInfo.supports32bitsIndexBuffer + "],";
            m_info = m_info + "SystemInfo.supports3DRenderTextures=[" + SystemInfo.supports3DRenderTextures + "],";
            m_info = m_info + "SystemInfo.supports3DTextures=[" + SystemInfo.supports3DTextures + "],";
            m_info = m_info + "SystemInfo.supportsAccelerometer=[" + SystemInfo.supportsAccelerometer + "],";
            m_info = m_info + "SystemInfo.supportsAsyncCompute=[" + SystemInfo.supportsAsyncCompute + "],";
            m_info = m_info + "SystemInfo.supportsAsyncGPUReadback=[" + SystemInfo.supportsAsyncGPUReadback + "],";
            m_info = m_info + "SystemInfo.supportsAudio=[" + SystemInfo.supportsAudio + "],";
            m_info = m_info + "SystemInfo.supportsCompressed3DTextures=[" + SystemInfo.supportsCompressed3DTextures + "],";
            m_info = m_info + "SystemInfo.supportsComputeShaders=[" + SystemInfo.supportsComputeShaders + "],";
            m_info = m_info + "SystemInfo.supportsConservativeRaster=[" + SystemInfo.supportsConservativeRaster + "],";
            m_info = m_info + "SystemInfo.supportsCubemapArrayTextures=[" + SystemInfo.supportsCubemapArrayTextures + "],";
            m_info = m_info + "SystemInfo.supportsGeometryShaders=[" + SystemInfo.supportsGeometryShaders + "],";
            m_info = m_info + "SystemInfo.supportsGpuRecorder=[" + SystemInfo.supportsGpuRecorder + "],";
            m_info = m_info + "SystemInfo.supportsGraphicsFence=[" + SystemInfo.supportsGraphicsFence + "],";
            m_info = m_info + "SystemInfo.supportsGyroscope=[" + SystemInfo.supportsGyroscope + "],";
            m_info = m_info + "SystemInfo.supportsHardwareQuadTopology=[" + SystemInfo.supportsHardwareQuadTopology + "],";
            m_info = m_info + "SystemInfo.supportsIndirectArgumentsBuffer=[" + SystemInfo.supportsIndirectArgumentsBuffer + "],";
            m_info = m_info + "SystemInfo.supportsInstancing=[" + SystemInfo.supportsInstancing + "],";
            m_info = m_info + "SystemInfo.supportsLocationService=[" + SystemInfo.supportsLocationService + "],";
            m_info = m_info + "SystemInfo.supportsMipStreaming=[" + SystemInfo.supportsMipStreaming + "],";
            m_info = m_info + "SystemInfo.supportsMotionVectors=[" + SystemInfo.supportsMotionVectors + "],";
            m_info = m_info + "SystemInfo.supportsMultisampleAutoResolve=[" + SystemInfo.supportsMultisampleAutoResolve + "],";
            m_info = m_info + "SystemInfo.supportsMultisampled2DArrayTextures=[" + SystemInfo.supportsMultisampled2DArrayTextures + "],";
            m_info = m_info + "SystemInfo.supportsMultisampledTextures=[" + SystemInfo.supportsMultisampledTextures + "],";
            m_info = m_info + "SystemInfo.supportsMultisampleResolveDepth=[" + SystemInfo.supportsMultisampleResolveDepth + "],";
            m_info = m_info + "SystemInfo.supportsMultisampleResolveStencil=[" + SystemInfo.supportsMultisampleResolveStencil + "],";
            m_info = m_info + "SystemInfo.supportsMultiview=[" + SystemInfo.supportsMultiview + "],";
            m_info = m_info + "SystemInfo.supportsRawShadowDepthSampling=[" + SystemInfo.supportsRawShadowDepthSampling + "],";
            m_info = m_info + "SystemInfo.supportsRayTracing=[" + SystemInfo.supportsRayTracing + "],";
            m_info = m_info + "SystemInfo.supportsRenderTargetArrayIndexFromVertexShader=[" + SystemInfo.supportsRenderTargetArrayIndexFromVertexShader + "],";
            m_info = m_info + "SystemInfo.supportsSeparatedRenderTargetsBlend=[" + SystemInfo.supportsSeparatedRenderTargetsBlend + "],";
            m_info = m_info + "SystemInfo.supportsSetConstantBuffer=[" + SystemInfo.supportsSetConstantBuffer + "],";
            m_info = m_info + "SystemInfo.supportsShadows=[" + SystemInfo.supportsShadows + "],";
            m_info = m_info + "SystemInfo.supportsSparseTextures=[" + SystemInfo.supportsSparseTextures + "],";
            m_info = m_info + "SystemInfo.supportsStoreAndResolveAction=[" + SystemInfo.supportsStoreAndResolveAction + "],";
            m_info = m_info + "SystemInfo.supportsTessellationShaders=[" + SystemInfo.supportsTessellationShaders + "],";
            m_info = m_info + "SystemInfo.supportsTextureWrapMirrorOnce=[" + SystemInfo.supportsTextureWrapMirrorOnce + "],";
            m_info = m_info + "SystemInfo.supportsVibration=[" + SystemInfo.supportsVibration + "],";
            m_info = m_info + "SystemInfo.systemMemorySize=[" + SystemInfo.systemMemorySize + "],";
            m_info = m_info + "SystemInfo.unsupportedIdentifier=[" + "n/a" + "],";
            m_info = m_info + "SystemInfo.usesLoadStoreActions=[" + SystemInfo.usesLoadStoreActions + "],";
            m_info = m_info + "SystemInfo.usesReversedZBuffer=[" + SystemInfo.usesReversedZBuffer + "],";

            m_device = "[" + SystemInfo.deviceType + "]" +
                ".[" + SystemInfo.deviceModel + "]" +
                ".[" + SystemInfo.deviceName + "]" +
                ".[" + Application.platform + "]" +
                ".[" + Application.systemLanguage + "]" +
                ".[" + UnityEngine.Screen.dpi + " DPP]";

            m_os = "[" + SystemInfo.operatingSystemFamily + "]" +
                ".[" + SystemInfo.operatingSystem + "]";

            m_cpu = "[" + SystemInfo.processorType + "]" +
                ".[" + SystemInfo.processorCount + " CORES]" +
                ".[" + SystemInfo.processorFrequency + " GHZ]" +
                ".[" + SystemInfo.systemMemorySize + " MB]";

            m_gpu = "[" + SystemInfo.graphicsDeviceName + "]" +
                ".[" + SystemInfo.graphicsDeviceType + "]" +
                ".[" + SystemInfo.graphicsDeviceID + "]" +
                ".[" + SystemInfo.graphicsDeviceVendor + "]" +
                ".[" + SystemInfo.graphicsDeviceVendorID + "]" +
                ".[" + SystemInfo.graphicsDeviceVersion + "]" +
                ".[" + SystemInfo.graphicsMultiThreaded + "]" +
                ".[" + SystemInfo.graphicsShaderLevel + "]" +
                ".[" + SystemInfo.maxCubemapSize + "]" +
                ".[" + SystemInfo.maxTextureSize + "]" +
                ".[" + SystemInfo.supportedRenderTargetCount + "]" +
                ".[" + SystemInfo.graphicsMemorySize + " MB]";

            m_display = "[" + UnityEngine.Screen.width + "x" + UnityEngine.Screen.height +
                "d" + UnityEngine.Screen.dpi + "." + UnityEngine.Screen.orientation + "]";

            m_version = LGConfig.versionByTarget(root().m_targetName);

            m_platform = platformWin;

            m_projectName = LGConfig.projectNameByTarget(root().m_targetName);
            m_projectId = LGConfig.projectIdByTarget(root().m_targetName);

            m_code = "";
            m_partner = "";

            if (m_projectName.Length < 1 || m_projectId.Length < 1)
            {
                logErr("invalid project name or project id");
                return false;
            }

            m_projectUpdateUrl = "https://play.galvira.example/faq.html?lang=" + language();

            LGFileString fu = new LGFileString();

            if (fu.load("device/unique"))
            {
                m_unique = fu.contentString();
            }
            else
            {
                m_unique = "";
            }

            if (m_unique.Length < 16)
            {
                m_unique =
                    LGCommon.getRndWord(8) + "-" +
                    LGCommon.getRndWord(4) + "-" +
                    LGCommon.getRndWord(4) + "-" +
                    LGCommon.getRndWord(4) + "-" +
                    LGCommon.getRndWord(12) + "-" +
                    LGCommon.getRndWord(4);

                logMsg("unique generated");

                LGFileString fu2 = new LGFileString();

                fu2.contentStringSet(m_unique);

                fu2.save("device/unique");
            }
            else
            {
                logMsg("unique loaded");
            }

            bool codeSupport = false;

            LGFileString f = new LGFileString();

            if (f.load("device/code"))
            {
                m_code = f.contentString();
            }
            else
            {
                m_code = "";
            }

            if (m_code.Length < 16)
            {
                m_code = SystemInfo.deviceUniqueIdentifier;

                codeSupport = m_code.Length >= 16;

                LGFileString f2 = new LGFileString();

                f2.contentStringSet(m_code);

                f2.save("device/code");

                logMsg("code generated " + m_code.Length.ToString() + "b");
            }
            else
            {
                codeSupport = true;

                logMsg("code loaded " + m_code.Length.ToString() + "b");
            }

            logMsg("make hash");

            if (codeSupport)
            {
                m_hash = md5hash(m_device + "." + m_os + "." + m_cpu + "." + m_gpu, 8) + md5hash(m_unique, 12) + md5hash(m_code, 12);

                logMsg("hash with code ganerated " + m_hash.Length.ToString() + "b");
            }
            else
            {
                m_hash = md5hash(m_device + "." + m_os + "." + m_cpu + "." + m_gpu, 8) + md5hash(m_unique, 24);

                logMsg("hash with random ganerated " + m_hash.Length.ToString() + "b");
            }

            m_hash = m_hash.ToUpper();
            for (int i = 8; i < m_hash.Length && i <= 24; i += 5)
                m_hash = m_hash.Insert(i, "-");

            if (codeSupport)
            {
                logMsg("use existing code, " + m_code.Length.ToString() + "b");
            }
            else
            {
                m_code = m_hash;

                codeSupport = true;

                LGFileString f3 = new LGFileString();

                f3.contentStringSet(m_code);

                f3.save("device/code");

                logMsg("assigned code as hash, " + m_hash.Length.ToString() + "b");
            }


            var info = "about application";

            info += "\ntarget: " + targetName();
            info += "\nversion: " + m_version;
            info += "\nproject: " + m_projectName + "/" + m_projectId;
            info += "\ncode: " + m_code;
            info += "\npartner: " + m_partner;
            info += "\ndevice: " + m_device;
            info += "\nos: " + m_os;
            info += "\ncpu: " + m_cpu;
            info += "\ngpu: " + m_gpu;
            info += "\nlanguage: " + LGLocalizator.languageSystem() + "/" + LGLocalizator.languageDefault();

            info += "\nplatform: ";
            if (isPhone())
                info += "phone";
            else if (isPad())
                info += "pad";
            else if (isPc())
                info += "pc";
            else
                info += "unknown";

            info += "\norientation: ";
            if (isUniversal())
                info += "universal";
            else if (isPortrait())
                info += "portrait";
            else if (isLandscape())
                info += "landscape";

            info += "\nquality: ";
            if (isLD())
                info += "lo";
            else if (isSD())
                info += "sd";
            else if (isHD())
                info += "hd";

            info += "\nscreen: ";
            if (isLong())
                info += "long";
            else if (isWide())
                info += "wide";
            else
                info += "ordinary";
            info += " " + width().ToString() + "x" + height().ToString() + " dpi " + dpi().ToString();

            logMsg(info, "blue");

            m_lockBackButton = false;

            m_manager.start(15);

            m_updator.start(500, 500);
            m_assets.start(50, 500);

            m_active = true;

            m_social.initSocial();
            m_gameCenter.initGameCenter();

            eventSign("escape", escape);

            return true;
        }

        protected override void onStop()
        {
            eventUnsign("escape", escape);

            m_active = false;

            m_assets.stop();
            m_updator.stop();
            m_manager.stop();

            logMsg("stop ok");
        }

        public bool open()
        {
            if (!m_state.stateIsCurrent(m_stClose) || m_state.pathCurrent() != null)
                return false;

            if (!m_state.pathBegin(m_ptOpen, this))
                return false;

            return true;
        }

        public void close()
        {
            m_state.pathFail(0);
            m_state.pathBegin(m_ptClose);
        }

        //-----------------------------------------------------------------

        protected void onEventInitAssetStorage(LGEvent e)
        {
            LGStateMachine2 machine = (LGStateMachine2)e.m_sender;
            logMsg("onEventInitAssetStorage STATEMACHINE" +
                "(" + machine.stateCurrent() + ")" +
                "--(" + machine.pathCurrent() + ")" +
                "--(" + machine.stateNext() + ")->" +
                " " + e.m_name
                );

            if (!machine.conditionIsRun(m_ctInitAssetStorage))
                return;

            if (!machine.conditionWork(m_ctInitAssetStorage))
                return;

            assets().init();
        }

        protected void onEventInitLocalizator(LGEvent e)
        {
            LGStateMachine2 machine = (LGStateMachine2)e.m_sender;
            logMsg("onEventInitLocalizator STATEMACHINE" +
                "(" + machine.stateCurrent() + ")" +
                "--(" + machine.pathCurrent() + ")" +
                "--(" + machine.stateNext() + ")->" +
                " " + e.m_name
                );

            if (!machine.conditionIsRun(m_ctInitLocalizator))
                return;

            if (!machine.conditionWork(m_ctInitLocalizator))
                return;

            localizator().init();
        }

        protected void onEventInitWebBridge(LGEvent e)
        {
            LGStateMachine2 machine = (LGStateMachine2)e.m_sender;
            logMsg("onEventInitWebBridge STATEMACHINE" +
                "(" + machine.stateCurrent() + ")" +
                "--(" + machine.pathCurrent() + ")" +
                "--(" + machine.stateNext() + ")->" +
                " " + e.m_name
                );

            if (!machine.conditionIsRun(m_ctInitWebBridge))
                return;

            if (!machine.conditionWork(m_ctInitWebBridge))
                return;

            machine.conditionDone(m_ctInitWebBridge);
        }

        protected void onEventInitGameCenter(LGEvent e)
        {
            LGStateMachine2 machine = (LGStateMachine2)e.m_sender;
            logMsg("onEventInitGameCenter STATEMACHINE" +
                "(" + machine.stateCurrent() + ")" +
                "--(" + machine.pathCurrent() + ")" +
                "--(" + machine.stateNext() + ")->" +
                " " + e.m_name
                );

            if (!machine.conditionIsRun(m_ctInitGameCenter))
                return;

            if (!machine.conditionWork(m_ctInitGameCenter))
                return;

            if (gameCenter().isAuthOk() || gameCenter().isAuthError())
            {
                machine.conditionDone(m_ctInitGameCenter);
            }
        }

        protected void onEventInitGooglePlay(LGEvent e)
        {
            LGStateMachine2 machine = (LGStateMachine2)e.m_sender;
            logMsg("onEventInitGooglePlay STATEMACHINE" +
                "(" + machine.stateCurrent() + ")" +
                "--(" + machine.pathCurrent() + ")" +
                "--(" + machine.stateNext() + ")->" +
                " " + e.m_name
                );

            if (!machine.conditionIsRun(m_ctInitGooglePlay))
                return;

            if (!machine.conditionWork(m_ctInitGooglePlay))
                return;

            machine.conditionDone(m_ctInitGooglePlay);
        }

        protected void onEventInitSocial(LGEvent e)
        {
            LGStateMachine2 machine = (LGStateMachine2)e.m_sender;
            logMsg("onEventInitSocial STATEMACHINE" +
                "(" + machine.stateCurrent() + ")" +
                "--(" + machine.pathCurrent() + ")" +
                "--(" + machine.stateNext() + ")->" +
                " " + e.m_name
                );

            if (!machine.conditionIsRun(m_ctInitSocial))
                return;

            if (!machine.conditionWork(m_ctInitSocial))
                return;

            machine.conditionDone(m_ctInitSocial);
        }

        protected void onEventInitTracker(LGEvent e)
        {
            LGStateMachine2 machine = (LGStateMachine2)e.m_sender;
            logMsg("onEventInitTracker STATEMACHINE" +
                "(" + machine.stateCurrent() + ")" +
                "--(" + machine.pathCurrent() + ")" +
                "--(" + machine.stateNext() + ")->" +
                " " + e.m_name
                );

            if (!machine.conditionIsRun(m_ctInitTracker))
                return;

            if (!machine.conditionWork(m_ctInitTracker))
                return;

            machine.conditionDone(m_ctInitTracker);
        }

        protected void onEventShutdown(LGEvent e)
        {
            LGStateMachine2 machine = (LGStateMachine2)e.m_sender;
            logMsg("onEventShutdown STATEMACHINE" +
                "(" + machine.stateCurrent() + ")" +
                "--(" + machine.pathCurrent() + ")" +
                "--(" + machine.stateNext() + ")->" +
                " " + e.m_name
                );

            if (!machine.conditionIsRun(m_ctShutdown))
                return;

            if (!machine.conditionWork(m_ctShutdown))
                return;

            machine.conditionDone(m_ctShutdown);
        }

        protected void onEventOpenBegin(LGEvent e)
        {
            LGStateMachine2 machine = (LGStateMachine2)e.m_sender;
            logMsg("onEventOpenBegin STATEMACHINE" +
                "(" + machine.stateCurrent() + ")" +
                "--(" + machine.pathCurrent() + ")" +
                "--(" + machine.stateNext() + ")->" +
                " " + e.m_name
                );

            if (!machine.pathIsRun(m_ptOpen))
                return;

            eventSend(eventOpenTry, this);
        }

        protected void onEventOpenEnd(LGEvent e)
        {
            LGStateMachine2 machine = (LGStateMachine2)e.m_sender;

            logMsg("onEventOpenEnd STATEMACHINE" +
                "(" + machine.stateCurrent() + ")" +
                "--(" + machine.pathCurrent() + ")" +
                "--(" + machine.stateNext() + ")->" +
                " " + e.m_name + " " +
                (machine.historyConditionFailed() != null ? machine.historyConditionFailed() + " - failed, " : "") +
                (machine.historyConditionError() != 0 ? machine.historyConditionError().ToString() + " - error, " : "") +
                (machine.historyConditionTimeout() != null ? machine.historyConditionTimeout() + " - timeout " : "")
                );

            if (machine.pathIsRun(m_ptOpen))
                return;

            eventDelay(eventOpen, this, e.m_error);
        }

        protected void onEventCloseBegin(LGEvent e)
        {
            LGStateMachine2 machine = (LGStateMachine2)e.m_sender;
            logMsg("onEventCloseBegin STATEMACHINE" +
                "(" + machine.stateCurrent() + ")" +
                "--(" + machine.pathCurrent() + ")" +
                "--(" + machine.stateNext() + ")->" +
                " " + e.m_name
                );

            if (!machine.pathIsRun(m_ptClose))
                return;

            eventSend(eventCloseTry, this);
        }

        protected void onEventCloseEnd(LGEvent e)
        {
            LGStateMachine2 machine = (LGStateMachine2)e.m_sender;

            logMsg("onEventCloseEnd STATEMACHINE" +
                "(" + machine.stateCurrent() + ")" +
                "--(" + machine.pathCurrent() + ")" +
                "--(" + machine.stateNext() + ")->" +
                " " + e.m_name
                );

            if (machine.pathIsRun(m_ptClose))
                return;

            eventSend(eventClose, null, e.m_error);
        }

        protected void onEventAssetStorage(LGEvent e)
        {
            if (!m_state.conditionIsWork(m_ctInitAssetStorage))
                return;

            if (e.isOk())
            {
                m_state.conditionDone(m_ctInitAssetStorage);
            }
            else
            {
                m_state.conditionFail(m_ctInitAssetStorage, (int)e.m_error);
            }
        }

        protected void onEventLocalizator(LGEvent e)
        {
            if (!m_state.conditionIsWork(m_ctInitLocalizator))
                return;

            if (e.isOk())
            {
                m_state.conditionDone(m_ctInitLocalizator);
            }
            else
            {
                m_state.conditionFail(m_ctInitLocalizator, (int)e.m_error);
            }
        }

        public void escape(LGEvent e)
        {
            long now = LGCommon.now();
            if (now - m_timeButtonHardBackPress < 500 && m_timeButtonHardBackDoublePress == 0)
                m_timeButtonHardBackDoublePress = now;
            else
                m_timeButtonHardBackDoublePress = 0;
            m_timeButtonHardBackPress = now;
            onEscape(m_timeButtonHardBackPress == now, m_timeButtonHardBackDoublePress == now);
        }
        protected virtual void onEscape(bool buttonHardBackPress, bool buttonHardBackDoublePress)
        {
        }

        private void onGameCenterAuth(LGEvent e)
        {
            if (m_state.conditionIsWork(m_ctInitGameCenter))
            {
                m_state.conditionDone(m_ctInitGameCenter);
            }
            eventUnsign("/event/gamecenter/auth", onGameCenterAuth);
        }

        //-----------------------------------------------------------------

        public void sleepEnable()
        {
            m_sleepDisable = false;
        }

        public void sleepDisable()
        {
            m_sleepDisable = true;
        }

        public void wake()
        {
            logMsg("wake...");

            if (m_sleepDisable)
                return;

            BestHTTP.Caching.HTTPCacheService.BeginClear ();

            m_active = true;

            resume();

            onWake();

            eventSign("/event/gamecenter/auth", onGameCenterAuth);
            m_gameCenter.wake();
            eventSend(eventWake, this);

            logMsg("wake ok");
        }

        public virtual void onWake()
        {
        }

        public void sleep()
        {
            if (m_sleepDisable)
                return;

            logMsg("sleep...");

            m_tracker.trackShutdown();

            eventSend(eventSleep, this);

            m_active = false;

            onSleep();

            pause();

            m_gameCenter.sleep();

            logMsg("sleep ok");
        }

        public virtual void onSleep()
        {
        }
        
        public String gcId()
        {
            if (gameCenter() == null)
                return "";
            if (!gameCenter().isInit())
                return "";
            return gameCenter().playerId();
        }

        protected override void onUpdate(long now)
        {
            if (!isActive() || !isCreate())
            {
                LGCommon.logFlush();
                return;
            }

            m_updator.update();
            m_manager.update();
            m_assets.update();
            LGCommon.logFlush();
        }

        //-------------------------------------------------------

        public bool remember()
        {
            return m_remember;
        }

        public void setRemember(bool r)
        {
            m_remember = r;
        }

        //-------------------------------------------------------

        public bool sound()
        {
            readUser();
            return m_sound;
        }

        public void setSound(bool r)
        {
            m_sound = r;
            saveUser();
        }

        public void setSounds(Sound.ISounds sounds)
        {
            m_sounds = sounds;
        }

        //-------------------------------------------------------

        public Sound.ISounds sounds()
        {
            return m_sounds;
        }

        //-------------------------------------------------------

        public virtual void readUser()
        {
        }

        //-------------------------------------------------------

        public virtual void saveUser()
        {
        }

        //---------------------------------------------------------

        public virtual bool option()
        {
            return m_option;
        }

        //---------------------------------------------------------

        public virtual void setOption(bool o)
        {
            m_option = o;
        }

        //-----------------------------------------------------

        public bool isLast()
        {
            if (m_lastId < 1)
                return false;
            if (m_lastLogin == null)
                return false;
            if (m_lastPassword == null)
                return false;
            if (m_lastNick == null)
                return false;
            if (m_lastAvatar == null)
                return false;
            if (m_lastDate == null)
                return false;
            if (m_lastLogin.Length < 1)
                return false;
            if (m_lastPassword.Length < 1)
                return false;
            if (m_lastNick.Length < 1)
                return false;
            if (m_lastAvatar.Length < 1)
                return false;
            if (m_lastDate.Length < 0)
                return false;

            return true;
        }

        public bool isLast(int uid)
        {
            if (!isLast())
                return false;

            if (m_lastId != uid)
                return false;

            return true;
        }

        //-----------------------------------------------------

        public bool lastLoad()
        {
            // login

            lastIdLoad();
            lastLoginLoad();
            lastPasswordLoad();
            lastNickLoad();
            lastAvatarLoad();
            lastImageLoad();
            lastDateLoad();

            if (isLast())
            {
                // loaded state is correct

                return true;
            }

            lastId(0);
            lastLogin("");
            lastPassword("");
            lastNick("");
            lastAvatar("");
            lastDate("");
            lastSave();

            return false;
        }

        public void lastClear()
        {
            lastId(0);
            lastLogin("");
            lastPassword("");
            lastNick("");
            lastAvatar("");
            lastImage(null);
            lastDate("");

            lastIdSave();
            lastLoginSave();
            lastPasswordSave();
            lastNickSave();
            lastAvatarSave();
            lastImageSave();
            lastDateSave();
        }

        public bool lastSave()
        {
            if (!isLast())
            {
                lastClear();
                return false;
            }

            lastId(lastId());
            lastLogin(lastLogin());
            lastPassword(lastPassword());
            lastNick(lastNick());
            lastAvatar(lastAvatar());
            lastDate(lastDate());

            lastIdSave();
            lastLoginSave();
            lastPasswordSave();
            lastNickSave();
            lastAvatarSave();
            lastDateSave();

            return true;
        }

        //-----------------------------------------------------

        public int lastId()
        {
            return m_lastId;
        }

        public void lastId(int lastId)
        {
            m_lastId = lastId;
        }

        public int lastIdLoad()
        {
            LGFileString f = new LGFileString();
            if (f.load("userData/uid"))
                m_lastId = BestHTTP.Extensions.Extensions.ToInt32(f.contentString(), 0);
            return m_lastId;
        }

        public void lastIdSave()
        {
            m_lastId = m_lastId > 0 ? m_lastId : 0;
            LGFileString f = new LGFileString();
            f.contentStringSet(m_lastId.ToString());
            f.save("userData/uid");
        }


        //-----------------------------------------------------

        public String lastLogin()
        {
            return m_lastLogin;
        }

        public void lastLogin(String lastLogin)
        {
            m_lastLogin = lastLogin;
        }

        public String lastLoginLoad()
        {
            LGFileString f = new LGFileString();
            if (f.load("userData/login"))
                m_lastLogin = f.contentString();
            return m_lastLogin;
        }

        public void lastLoginSave()
        {
            m_lastLogin = m_lastLogin != null ? m_lastLogin : "";
            LGFileString f = new LGFileString();
            f.contentStringSet(m_lastLogin);
            f.save("userData/login");
        }

        //-----------------------------------------------------

        public String lastPassword()
        {
            return m_lastPassword;
        }

        public void lastPassword(String lastPassword)
        {
            m_lastPassword = lastPassword;
        }

        public String lastPasswordLoad()
        {
            LGFileString f = new LGFileString();
            if (f.load("userData/password"))
                m_lastPassword = f.contentString();
            return m_lastPassword;
        }

        public void lastPasswordSave()
        {
            m_lastPassword = m_lastPassword != null ? m_lastPassword : "";
            LGFileString f = new LGFileString();
            f.contentStringSet(m_lastPassword);
            f.save("userData/password");
        }

        //-----------------------------------------------------

        public String lastNick()
        {
            return m_lastNick;
        }

        public void lastNick(String lastNick)
        {
            m_lastNick = lastNick;
        }

        public String lastNickLoad()
        {
            LGFileString f = new LGFileString();
            if (f.load("userData/nick"))
                m_lastNick = f.contentString();
            return m_lastNick;
        }

        public void lastNickSave()
        {
            m_lastNick = m_lastNick != null ? m_lastNick : "";
            LGFileString f = new LGFileString();
            f.contentStringSet(m_lastNick);
            f.save("userData/nick");
        }

        //-----------------------------------------------------

        public String lastAvatar()
        {
            return m_lastAvatar;
        }

        public void lastAvatar(String lastAvatar)
        {
            m_lastAvatar = lastAvatar;
        }

        public String lastAvatarLoad()
        {
            LGFileString f = new LGFileString();
            if (f.load("userData/avatar"))
                m_lastAvatar = f.contentString();
            return m_lastAvatar;
        }

        public void lastAvatarSave()
        {
            m_lastAvatar = m_lastAvatar != null ? m_lastAvatar : "";
            LGFileString f = new LGFileString();
            f.contentStringSet(m_lastAvatar);
            f.save("userData/avatar");
        }

        //-----------------------------------------------------

        public LGImage lastImage()
        {
            if (m_lastImage == null)
                return null;
            if (m_lastImage.image() == null)
                return null;
            return m_lastImage;
        }

        public void lastImage(LGImage image)
        {
            m_lastImage = image;
        }

        public LGImage lastImageLoad()
        {
            LGFileImage f = new LGFileImage();
            if (!f.load("userData/avatar.png"))
                return m_lastImage;
            if (f.contentImage() == null)
                return m_lastImage;
            if (m_lastImage == null)
                m_lastImage = new LGImage();
            m_lastImage.imageSet(f.contentImage());
            return m_lastImage;
        }

        public void lastImageSave()
        {
            LGFileImage f = new LGFileImage();
            if (m_lastImage == null)
            {
                f.remove("userData/avatar.png");
                return;
            }
            if (m_lastImage.image() == null)
            {
                f.remove("userData/avatar.png");
                return;
            }
            f.contentImageSet(m_lastImage.image());
            f.save("userData/avatar.png");
        }

        public void lastImageSave(LGImage lastImage)
        {
            if (lastImage == null)
                return;

            if (lastImage.image() == null)
                return;

            LGFileImage f = new LGFileImage();
            f.contentImageSet(lastImage.image());
            f.save("userData/avatar.png");
            lastImageLoad();
        }

        //-----------------------------------------------------

        public String lastDate()
        {
            return m_lastDate;
        }

        public void lastDate(String lastDate)
        {
            m_lastDate = lastDate;
        }

        public String lastDateLoad()
        {
            LGFileString f = new LGFileString();
            if (f.load("userData/date"))
                m_lastDate = f.contentString();
            return m_lastDate;
        }

        public void lastDateSave()
        {
            m_lastDate = m_lastDate != null ? m_lastDate : "";
            LGFileString f = new LGFileString();
            f.contentStringSet(m_lastDate);
            f.save("userData/date");
        }
    }
}
