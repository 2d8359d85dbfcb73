/*
 * Holds the session object's fixed names and its shared fields. These are numeric error codes,
 * event path strings, state, path and component names, and pattern strings that list component
 * names in order. Each pattern sets the step order for one path: a guest logon opens the session,
 * queries the global and locator services, opens and connects the socket, sends the guest logon
 * query and the top stars query, then marks the session ready and created. Instance fields hold
 * HTTP and proxy lists, request queues, timing values, identity and profile data, while static URL
 * strings are shared by all instances and read through static getters. The helper methods build
 * image and upload URLs from the image host and compare the client version with the update
 * version.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Security;
using System.Net.Sockets;
using SELSALIO.Common;
using SELSALIO.Common.Http;

namespace SELSALIO.Modules.Session
{
	public partial class LGSession : LGObjectUpdate
	{
		#region ERROR

		/// <summary>
		/// Error codes are long values running from 0 to 3, and errorNone takes 0, so any nonzero
		/// code is one of the three named failure kinds.
		/// </summary>
		public const long errorNone		= 0;
		public const long errorUnknown	= 1;
		public const long errorConfig	= 2;
		public const long errorLost		= 3;

		#endregion

		#region Event

		/// <summary>
		/// Event names are slash-separated path strings, mostly in pairs where the name ending in
		/// /try marks the attempt and the bare name the outcome. Being const, their values are
		/// compiled into every assembly that references them, so changing one needs those
		/// assemblies rebuilt.
		/// </summary>
		public const String eventRemindTry				= "/event/session/remind/try";
		public const String eventRemind					= "/event/session/remind";

		public const String eventSecretTry				= "/event/session/secret/try";
		public const String eventSecret					= "/event/session/secret";

		public const String eventGlobalTry				= "/event/session/global/try";
		public const String eventGlobal					= "/event/session/global";

		public const String eventLocatorTry				= "/event/session/locator/try";
		public const String eventLocator				= "/event/session/locator";

		public const String eventLastTry				= "/event/session/last/try";
		public const String eventLast					= "/event/session/last";

		public const String eventCreateTry				= "/event/session/create/try";
		public const String eventCreate					= "/event/session/create";

		public const String eventRestoreTry				= "/event/session/restore/try";
		public const String eventRestore				= "/event/session/restore";

		public const String eventRegisterTry			= "/event/session/register/try";
		public const String eventRegister				= "/event/session/register";

		public const String eventLogonTry				= "/event/session/logon/try";
		public const String eventLogon					= "/event/session/logon";

		public const String eventLogonGalviraTry		= "/event/session/logon/galvira/try";
		public const String eventLogonGalvira			= "/event/session/logon/galvira";

		public const String eventLogonExternalTry		= "/event/session/logon/external/try";
		public const String eventLogonExternal			= "/event/session/logon/external";

		public const String eventLogonSessionTry		= "/event/session/logon/session/try";
		public const String eventLogonSession			= "/event/session/logon/session";

		public const String eventLogonGuestTry			= "/event/session/logon/guest/try";
		public const String eventLogonGuest				= "/event/session/logon/guest";

		public const String eventLogonQuickTry			= "/event/session/logon/quick/try";
		public const String eventLogonQuick				= "/event/session/logon/quick";

		public const String eventLogonGamecenterTry		= "/event/session/logon/gamecenter/try";
		public const String eventLogonGamecenter		= "/event/session/logon/gamecenter";

		public const String eventLogonSocialTry			= "/event/session/logon/social/try";
		public const String eventLogonSocial			= "/event/session/logon/social";

		public const String eventLogonLastTry			= "/event/session/logon/last/try";
		public const String eventLogonLast				= "/event/session/logon/last";

		public const String eventShutdownTry			= "/event/session/shutdown/try";
		public const String eventShutdown				= "/event/session/shutdown";

		public const String eventQueryTry				= "/event/session/query/try";
		public const String eventQuery					= "/event/session/query";

		/// <summary>
		/// Sleep and wake declare the outcome before the /try name, the reverse of the other pairs;
		/// declaration order has no effect on the values.
		/// </summary>
		public const String eventSleep					= "/event/session/sleep";
		public const String eventSleepTry				= "/event/session/sleep/try";
		public const String eventWake					= "/event/session/wake";
		public const String eventWakeTry				= "/event/session/wake/try";

		/// <summary>
		/// Balance has two update names besides its load pair; eventBalance2 differs from
		/// eventBalance only by the trailing 2.
		/// </summary>
		public const String eventBalanceLoadTry			= "/event/session/balance/load/try";
		public const String eventBalanceLoad			= "/event/session/balance/load";
		public const String eventBalance				= "/event/session/balance/update";
		public const String eventBalance2				= "/event/session/balance/update2";

		public const String eventRatingLoadTry			= "/event/session/rating/load/try";
		public const String eventRatingLoad				= "/event/session/rating/load";
		public const String eventRating					= "/event/session/rating/update";

		public const String eventStatusLoadTry			= "/event/session/status/load/try";
		public const String eventStatusLoad				= "/event/session/status/load";
		public const String eventStatus					= "/event/session/status/update";

		public const String eventProfileLoadTry			= "/event/session/profile/load/try";
		public const String eventProfileLoad			= "/event/session/profile/load";
		public const String eventProfileSaveTry			= "/event/session/profile/save/try";
		public const String eventProfileSave			= "/event/session/profile/save";
		public const String eventProfile				= "/event/session/profile/update";

		/// <summary>
		/// Avatar change and refresh have no /try counterpart.
		/// </summary>
		public const String eventAvatarChange			= "/event/session/avatar/change";
		public const String eventAvatarRefresh			= "/event/session/avatar/refresh";

		public const String eventDisconnectTry			= "/event/session/disconnect/try";
		public const String eventDisconnect				= "/event/session/disconnect";

		public const String eventReconnectTry			= "/event/session/reconnect/try";
		public const String eventReconnect				= "/event/session/reconnect";

		public const String eventLogoutTry				= "/event/session/logout/try";
		public const String eventLogout					= "/event/session/logout";

		public const String eventSocketConnectTry		= "/event/session/socket/connect/try";
		public const String eventSocketConnect			= "/event/session/socket/connect";

		public const String eventSocketReconnectTry		= "/event/session/socket/reconnect/try";
		public const String eventSocketReconnect		= "/event/session/socket/reconnect";

		/// <summary>
		/// Socket disconnect and close have outcome names only, unlike socket connect and reconnect
		/// above.
		/// </summary>
		public const String eventSocketDisconnect		= "/event/session/socket/disconnect";
		public const String eventSocketClose			= "/event/session/socket/close";

		public const String eventOpen					= "/event/session/open";
		public const String eventLost					= "/event/session/lost";
		public const String eventClose					= "/event/session/close";

		public const String eventLocation				= "/event/session/location";

		public const String eventMessage				= "/event/session/message";

		/// <summary>
		/// None of these has a /try name; ban, drop, kill and timeout sit under /user/ while expire
		/// and block do not.
		/// </summary>
		public const String eventExpire					= "/event/session/expire";
		public const String eventBan					= "/event/session/user/ban";
		public const String eventBlock					= "/event/session/block";
		public const String eventDrop					= "/event/session/user/drop";
		public const String eventKill					= "/event/session/user/kill";
		public const String eventTimeout				= "/event/session/user/timeout";

		public const String eventConfig					= "/event/session/config";

		#endregion

		#region State

		/// <summary>
		/// Each state value equals its constant name without the m_ prefix, so m_stOpen holds
		/// "stOpen".
		/// </summary>
		protected const String m_stClose				= "stClose";
		protected const String m_stOpen					= "stOpen";
		protected const String m_stSleep				= "stSleep";
		protected const String m_stDisconnect			= "stDisconnect";
		protected const String m_stReconnect			= "stReconnect";

		#endregion

		#region Path

		/// <summary>
		/// There are 21 path names, and each shares its suffix with one m_ps pattern, for example
		/// m_ptLogonGuest and m_psLogonGuest.
		/// </summary>
		protected const String m_ptClose				= "ptClose";
		protected const String m_ptGlobal				= "ptGlobal";
		protected const String m_ptLast					= "ptLast";
		protected const String m_ptRemind				= "ptRemind";
		protected const String m_ptSecret				= "ptSecret";
		protected const String m_ptRegister				= "ptRegister";
		protected const String m_ptLogonGuest			= "ptLogonGuest";
		protected const String m_ptLogonGalvira		= "ptLogonGalvira";
		protected const String m_ptLogonQuick			= "ptLogonQuick";
		protected const String m_ptLogonGamecenter		= "ptLogonGamecenter";
		protected const String m_ptLogonSecret			= "ptLogonSecret";
		protected const String m_ptLogonExternal		= "ptLogonExternal";
		protected const String m_ptLogonSession			= "ptLogonSession";
		protected const String m_ptLogonLast			= "ptLogonLast";
		protected const String m_ptShutdown				= "ptShutdown";
		protected const String m_ptSleep				= "ptSleep";
		protected const String m_ptSleepContinue		= "ptSleepContinue";
		protected const String m_ptWake					= "ptWake";
		protected const String m_ptDisconnect			= "ptDisconnect";
		protected const String m_ptReconnect			= "ptReconnect";
		protected const String m_ptLost					= "ptLost";

		#endregion

		#region Component

		/// <summary>
		/// Component values are the exact tokens written inside the pattern strings below, so
		/// renaming a value also means editing every pattern that contains the old text.
		/// </summary>
		protected const String m_ctSessionOpen			= "ctSessionOpen";
		protected const String m_ctSessionCreate		= "ctSessionCreate";
		protected const String m_ctSessionReady			= "ctSessionReady";
		protected const String m_ctSessionRestore		= "ctSessionRestore";
		protected const String m_ctSessionSleep			= "ctSessionSleep";
		protected const String m_ctSessionWake			= "ctSessionWake";
		protected const String m_ctSessionShutdown		= "ctSessionShutdown";
		protected const String m_ctSessionLost			= "ctSessionLost";
		protected const String m_ctSessionClose			= "ctSessionClose";

		/// <summary>
		/// Query components, one per request kind; several appear in more than one pattern, such as
		/// ctGlobalQuery and ctTopStarsQuery.
		/// </summary>
		protected const String m_ctGlobalQuery			= "ctGlobalQuery";
		protected const String m_ctLocatorQuery			= "ctLocatorQuery";
		protected const String m_ctLastQuery			= "ctLastQuery";
		protected const String m_ctRemindQuery			= "ctRemindQuery";
		protected const String m_ctSecretQuery			= "ctSecretQuery";
		protected const String m_ctRegisterQuery		= "ctRegisterQuery";
		protected const String m_ctLogonGuestQuery		= "ctLogonGuestQuery";
		protected const String m_ctLogonGalviraQuery	= "ctLogonGalviraQuery";
		protected const String m_ctLogonQuickQuery		= "ctLogonQuickQuery";
		protected const String m_ctLogonGamecenterQuery	= "ctLogonGamecenterQuery";
		protected const String m_ctLogonExternalQuery	= "ctLogonExternalQuery";
		protected const String m_ctLogonSessionQuery	= "ctLogonSessionQuery";
		protected const String m_ctLogonLastQuery		= "ctLogonLastQuery";
		protected const String m_ctBalanceQuery			= "ctBalanceQuery";
		protected const String m_ctProfileQuery			= "ctProfileQuery";
		protected const String m_ctTopStarsQuery		= "ctTopStarsQuery";
		protected const String m_ctLogoutQuery			= "ctLogoutQuery";
		protected const String m_ctSleepQuery			= "ctSleepQuery";
		protected const String m_ctWakeQuery			= "ctWakeQuery";
		protected const String m_ctRestoreQuery			= "ctRestoreQuery";

		/// <summary>
		/// Socket components; patterns use open plus connect for a fresh link and reconnect on its
		/// own for the reconnect path.
		/// </summary>
		protected const String m_ctSocketOpen			= "ctSocketOpen";
		protected const String m_ctSocketConnect		= "ctSocketConnect";
		protected const String m_ctSocketDisconnect		= "ctSocketDisconnect";
		protected const String m_ctSocketReconnect		= "ctSocketReconnect";
		protected const String m_ctSocketClose			= "ctSocketClose";

		#endregion

		#region Pattern

		/// <summary>
		/// A pattern is a list of tokens split by ';', each a component name optionally followed by
		/// a suffix starting with '+', such as +5:5000 or +5:5000*500. Close lists the socket close
		/// before the session close.
		/// </summary>
		protected const String m_psClose				= "ctSocketClose;ctSessionClose";

		/// <summary>
		/// The global pattern is a single token with no suffix.
		/// </summary>
		protected const String m_psGlobal				= "ctGlobalQuery";
		/// <summary>
		/// Last, Remind and Secret differ only in their final query token and include no session or
		/// socket steps.
		/// </summary>
		protected const String m_psLast					= "ctGlobalQuery+5:5000;ctLocatorQuery+5:5000;ctLastQuery+1:10000";
		protected const String m_psRemind				= "ctGlobalQuery+5:5000;ctLocatorQuery+5:5000;ctRemindQuery+1:10000";
		protected const String m_psSecret				= "ctGlobalQuery+5:5000;ctLocatorQuery+5:5000;ctSecretQuery+1:10000";

		/// <summary>
		/// Register and the logon patterns share one shape of nine tokens, with the path's own
		/// query in sixth place, between the socket connect and ctTopStarsQuery.
		/// </summary>
		protected const String m_psRegister				= "ctSessionOpen;ctGlobalQuery+5:5000;ctLocatorQuery+5:5000;ctSocketOpen;ctSocketConnect+5:5000*500;ctRegisterQuery;ctTopStarsQuery;ctSessionReady;ctSessionCreate";
		protected const String m_psLogonGuest			= "ctSessionOpen;ctGlobalQuery+5:5000;ctLocatorQuery+5:5000;ctSocketOpen;ctSocketConnect+5:5000*500;ctLogonGuestQuery;ctTopStarsQuery;ctSessionReady;ctSessionCreate";
		protected const String m_psLogonGalvira		= "ctSessionOpen;ctGlobalQuery+5:5000;ctLocatorQuery+5:5000;ctSocketOpen;ctSocketConnect+5:5000*500;ctLogonGalviraQuery;ctTopStarsQuery;ctSessionReady;ctSessionCreate";
		protected const String m_psLogonQuick			= "ctSessionOpen;ctGlobalQuery+5:5000;ctLocatorQuery+5:5000;ctSocketOpen;ctSocketConnect+5:5000*500;ctLogonQuickQuery;ctTopStarsQuery;ctSessionReady;ctSessionCreate";
		protected const String m_psLogonGamecenter		= "ctSessionOpen;ctGlobalQuery+5:5000;ctLocatorQuery+5:5000;ctSocketOpen;ctSocketConnect+5:5000*500;ctLogonGamecenterQuery;ctTopStarsQuery;ctSessionReady;ctSessionCreate";
		/// <summary>
		/// LogonSecret is the one logon pattern with ten tokens: it inserts ctSecretQuery after the
		/// locator step and then sends ctLogonExternalQuery, so no component of its own names a
		/// secret logon.
		/// </summary>
		protected const String m_psLogonSecret			= "ctSessionOpen;ctGlobalQuery+5:5000;ctLocatorQuery+5:5000;ctSecretQuery+1:15000;ctSocketOpen;ctSocketConnect+5:5000*500;ctLogonExternalQuery;ctTopStarsQuery;ctSessionReady;ctSessionCreate";
		/// <summary>
		/// External, Session and Last carry 15000 on the global and locator tokens where the other
		/// logon patterns carry 5000.
		/// </summary>
		protected const String m_psLogonExternal		= "ctSessionOpen;ctGlobalQuery+5:15000;ctLocatorQuery+5:15000;ctSocketOpen;ctSocketConnect+5:5000*500;ctLogonExternalQuery;ctTopStarsQuery;ctSessionReady;ctSessionCreate";
		protected const String m_psLogonSession			= "ctSessionOpen;ctGlobalQuery+5:15000;ctLocatorQuery+5:15000;ctSocketOpen;ctSocketConnect+5:5000*500;ctLogonSessionQuery;ctTopStarsQuery;ctSessionReady;ctSessionCreate";
		protected const String m_psLogonLast			= "ctSessionOpen;ctGlobalQuery+5:15000;ctLocatorQuery+5:15000;ctSocketOpen;ctSocketConnect+5:5000*500;ctLogonLastQuery;ctTopStarsQuery;ctSessionReady;ctSessionCreate";

		/// <summary>
		/// Shutdown sends the logout query before closing the socket, then shuts down and closes
		/// the session.
		/// </summary>
		protected const String m_psShutdown				= "ctLogoutQuery;ctSocketClose;ctSessionShutdown;ctSessionClose";

		/// <summary>
		/// Sleep and SleepContinue differ only in the leading ctSleepQuery, which SleepContinue
		/// leaves out.
		/// </summary>
		protected const String m_psSleep				= "ctSleepQuery;ctSocketClose;ctSessionSleep";
		protected const String m_psSleepContinue		= "ctSocketClose;ctSessionSleep";
		/// <summary>
		/// Wake reconnects with open and connect like a logon but with *1000 instead of *500, then
		/// runs the wake, profile and balance queries before ready.
		/// </summary>
		protected const String m_psWake					= "ctSocketOpen;ctSocketConnect+5:5000*1000;ctWakeQuery;ctProfileQuery;ctBalanceQuery;ctSessionReady;ctSessionWake";

		/// <summary>
		/// Disconnect is a single socket step and touches no session component.
		/// </summary>
		protected const String m_psDisconnect			= "ctSocketDisconnect";
		/// <summary>
		/// Reconnect starts with ctSocketReconnect, whose suffix also has a '.' part, and ends with
		/// ctSessionRestore rather than ctSessionCreate.
		/// </summary>
		protected const String m_psReconnect			= "ctSocketReconnect+6:17000.1000*2500;ctRestoreQuery;ctSessionReady;ctSessionRestore";

		/// <summary>
		/// Lost closes the socket, runs the lost step, then closes the session, mirroring the close
		/// pattern with one step in between.
		/// </summary>
		protected const String m_psLost					= "ctSocketClose;ctSessionLost;ctSessionClose";

		#endregion

        #region Const

		protected LGStateMachine2 m_state;

		/// <summary>
		/// HTTP objects and proxy packs are each held in a busy and a free list of the same element
		/// type.
		/// </summary>
		protected List<LGHttp> m_buzyHttp;
		protected List<LGHttp> m_freeHttp;
		protected List<LGHttpPack> m_buzyProxy;
		protected List<LGHttpPack> m_freeProxy;

		/// <summary>
		/// Hashtable and Queue are non-generic, so entries are stored as object and need a cast
		/// when read back; the proxy and server sides each have one table, three queues and a
		/// count.
		/// </summary>
		protected Hashtable m_prxRequest;
		protected Queue m_prxRequestWait;
		protected Queue m_prxRequestQuery;
		protected Queue m_prxRequestReady;
		protected Int32 m_prxRequestCount;

		protected Hashtable m_srvRequest;
		protected Queue m_srvRequestWait;
		protected Queue m_srvRequestQuery;
		protected Queue m_srvRequestReady;
		protected Int32 m_srvRequestCount;

		/// <summary>
		/// Timing and counter fields are Int64 here, while the sequence and id counters further
		/// down are Int32.
		/// </summary>
		protected Int64 m_queryWait;
		protected Int64 m_querySend;
		protected Int64 m_queryRecv;
		protected Int64 m_queryPeriod;

		protected Int32 m_cmd;
		protected Int32 m_proxyId;

		protected List<String> m_proxyUrlHttp;
		protected List<String> m_proxyUrlSock;

		/// <summary>
		/// Global and locator services each keep a URL list with a time, a timeout and an error
		/// value; only the locator also keeps an LGData.
		/// </summary>
		protected List<String> m_globalUrl;
		protected Int64 m_globalTime;
		protected Int64 m_globalTimeout;
		protected Int64 m_globalError;

		protected List<String> m_locatorUrl;
		protected Int64 m_locatorTime;
		protected Int64 m_locatorTimeout;
		protected Int64 m_locatorError;
		protected LGData m_locatorData;

		protected Boolean m_announceShow;
		protected Int64 m_announcePeriod;

		protected Boolean m_emergencyShow;

		protected const String m_hshDefault				= "00000000";
		protected const String m_lenDefault				= "00000000";
		protected const String m_seqDefault				= "00000000";
		protected const String m_sgnDefault				= "0000000000000000";
		protected const String m_sidDefault				= "00000000";
		protected const String m_keyDefault				= "00000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000000";

		/// <summary>
		/// Header names are lowercase with an x- prefix, the form of custom HTTP header names,
		/// which HTTP compares without regard to case.
		/// </summary>
		protected const String m_hshHeadDefault			= "x-mepspackhsh";
		protected const String m_lenHeadDefault			= "x-mepspacklen";
		protected const String m_seqHeadDefault			= "x-mepspackseq";
		protected const String m_sgnHeadDefault			= "x-mepspacksgn";
		protected const String m_cidHeadDefault			= "x-mepscmdid";
		protected const String m_cptHeadDefault			= "x-mepscmdpath";
		protected const String m_ctpHeadDefault			= "x-mepscmd";

		#endregion

		#region Data

		/// <summary>
		/// The data fields are per instance; only the s_url fields below are shared by every
		/// session object.
		/// </summary>
		protected Boolean m_open;
		protected Boolean m_valid;

		protected Int64 m_requestTimeout;
		protected Int64 m_commandTimeout;

		protected Int64 m_pingTime;
		protected Int64 m_pingTimeout;

		protected Int64 m_sleepTime;
		protected Int64 m_sleepTimeout;

		protected Int64 m_freezeTime;
		protected Int64 m_freezeTimeout;
		protected Int64 m_freezePeriod;

		protected Int32 m_seq;
		protected Int32 m_unique;

    protected LGSocketPack m_socket;

		protected String m_location;
		protected String m_localIp;
		protected Int32 m_localCountry;
		protected Int32 m_localCity;
		protected Int32 m_localLanguage;
		protected String m_localGeo;
		protected String m_localGui;

		protected String m_hsh;
		protected String m_sid;
		protected String m_key;
		protected String m_version;
		protected String m_versionClient;
		protected String m_versionUpdate;

		protected String m_email;
		protected Int32 m_user;

    protected Boolean m_guest;
    protected String m_authdate;
    protected String m_authtime;
    protected String m_regdate;
    protected String m_regtime;

    protected String m_secret;
    protected String m_quick;
    protected String m_gcid;
    protected String m_login;
    protected String m_password;

    protected String m_nick;
    protected Int32 m_gender;
    protected String m_birthday;
    protected Int32 m_language;
    protected Int32 m_country;
    protected Int32 m_avatar;
    protected String m_color;

    protected Int32 m_status;
    protected Int32 m_rating;
    protected Int32 m_level;
    protected Int32 m_levelNext;
    protected Int32 m_levelNextProgress;

    protected Int64 m_balance;


		/// <summary>
		/// Static URL strings are shared across all instances and stay null until assigned.
		/// </summary>
		protected static String s_urlAuth;
		protected static String s_urlCgi;
		protected static String s_urlImg;
		protected static String s_urlPs;
		protected static String s_urlSingle;
		protected static String s_urlNodejs;

		#endregion

		#region Method

		#region Static

		/// <summary>
		/// Each getter returns its static field unchanged, with no default, so callers see null
		/// before assignment.
		/// </summary>
		public static String getUrlAuth()
		{
			return s_urlAuth;
		}

		public static String getUrlCgi()
		{
			return s_urlCgi;
		}

		public static String getUrlImg()
		{
			return s_urlImg;
		}

		public static String getUrlPs()
		{
			return s_urlPs;
		}

		public static String getUrlSingle()
		{
			return s_urlSingle;
		}

		public static String getUrlNodejs()
		{
			return s_urlNodejs;
		}

		public static String getDefaultPhotoUrlUpload(String key)
		{
			// The key goes into the query string as given, after the AddUserpic flag, with type
			// fixed at 0. If s_urlImg is null, C# concatenation treats it as empty and the host
			// segment comes out blank.
			return "https://" + getUrlImg() + "/tools/adduserpic.php?AddUserpic&key=" + key + "&type=0";
		}

		public static String getDefaultPhotoUrlDel(String key, String images)
		{
			// The images value comes before the key in this query, the reverse of the upload URL's
			// parameter order.
			return "https://" + getUrlImg() + "/tools/adduserpic.php?DelUserpic&images=" + images + "&key=" + key;
		}

		#endregion

		public String urlAward(Int32 aid)
		{
			// Any device that isn't a phone takes the ipad folder and 240 size; a phone takes the
			// iphone folder and 120 size.
			if (!LGApplication.app().isPhone())
			{
				// The cast to Int64 leaves the digits as they are; on a phone an aid of 7 gives a
				// path ending in award/iphone/award_7_120.png? and the trailing '?' opens an empty
				// query.
				return "https://" + getUrlImg() + "/apple/award/ipad/award_" + ((Int64)aid).ToString() + "_240.png?";
			}
			else
			{
				return "https://" + getUrlImg() + "/apple/award/iphone/award_" + ((Int64)aid).ToString() + "_120.png?";
			}
		}

		public String urlGift(Int32 gid)
		{
			if (!LGApplication.app().isPhone())
			{
				// Same layout as urlAward with a gift folder and gift_ prefix, so a gid of 12 on a
				// non-phone ends in gift/ipad/gift_12_240.png?.
				return "https://" + getUrlImg() + "/apple/gift/ipad/gift_" + ((Int64)gid).ToString() + "_240.png?";
			}
			else
			{
				return "https://" + getUrlImg() + "/apple/gift/iphone/gift_" + ((Int64)gid).ToString() + "_120.png?";
			}
		}

		public String urlUpdate()
		{
			// Returns m_urlUpdate exactly as stored, with no scheme or host added.
			return m_urlUpdate;
		}

		/// <summary>
		/// Returns true when the client version is equal to or later than the update version, and
		/// false as soon as one part of the client is lower.
		/// </summary>
		public Boolean versionUpToDate()
		{
			// The versions are compared part by part between the dots, as numbers where both parts
			// are numeric, so "1.10" counts as later than "1.9". A missing part counts as "0". A null
			// m_versionUpdate always counts as up to date. A null m_versionClient throws
			// NullReferenceException.
			String[] client = m_versionClient.Split('.');
			// The client split runs before this check, so a null client throws even when the
			// update version is null.
			if (m_versionUpdate == null)
				return true;
			String[] update = m_versionUpdate.Split('.');
			// Count covers the longer list: client "2.0" against update "2.0.1" gives count 3, and
			// at i = 2 the client's missing part becomes "0" against "1", so the result is false.
			Int32 count = Math.Max(client.Length, update.Length);
			for (Int32 i = 0; i < count; i++)
			{
				String c = i < client.Length ? client[i] : "0";
				String u = i < update.Length ? update[i] : "0";
				Int64 cn, un;
				// If either part is not a number, both fall back to culture-sensitive string
				// comparison. "10" against "9b" then compares as text, and "10" sorts first, so
				// the client counts as older.
				Int32 r = (Int64.TryParse(c, out cn) && Int64.TryParse(u, out un)) ? cn.CompareTo(un) : c.CompareTo(u);
				if (r != 0)
					return r > 0;
			}
			// Reached only when every part compares equal, so "1.0" against "1" returns true.
			return true;
		}

		#endregion
	}
}
