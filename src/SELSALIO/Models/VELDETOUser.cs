/*
 * Client-side cache of one user's profile: scalar fields, avatar image, award, gift and photo
 * lists, and per-game statistics, each with a freshness record. Instances come from lgMe and
 * lgUser, which keep one registered object per id in the application storage, so reference
 * comparisons against lgMe() are meaningful. Every tracked property setter stamps m_update for its
 * data type with LGCommon.now(), and isValid and isExpire compare that stamp plus the lifetime in
 * m_life with the current time to decide whether a query method must ask the storage again.
 * Changes are announced through eventSend on event names built from the user id. The avatar is
 * downloaded and uploaded asynchronously, and callbacks store the resulting image and fire the
 * matching event.
 */
using UnityEngine;
using System.Collections.Generic;

using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Common.File;
using SELSALIO.Config;
using SELSALIO.Modules.Session;
using SELSALIO.Modules.Storage;

namespace SELSALIO.Models
{
	public class VELDETOUser : VELDETOObject
	{
		/// <summary>
		/// Values held in m_relation; isNobody, isNeutral, isFriend and isEnemy compare against
		/// them, and m_relationWeighted swaps relationMe and relationEnemy.
		/// </summary>
		public const int relationNobody = 0;
		public const int relationMe = 1;
		public const int relationNeutral = 2;
		public const int relationFriend = 3;
		public const int relationEnemy = 4;
		
		// user data type
		public const int			dataAvatar = 1;
		/// <summary>
		/// Event names are read-only strings built per user; for id 42 the avatar-downloaded name
		/// ends in /42, and assigning to any of these properties throws.
		/// </summary>
		public string eventAvatarDownloaded { get { return "/event/user/avatar/downloaded/" + m_id.ToString(); } set { throw new System.Exception("try to set constant"); } }
		public const int			dataAvatarImage = 2;
		public string eventAvatarUploaded { get { return "/event/user/avatar/uploaded/" + m_id.ToString(); } set { throw new System.Exception("try to set constant"); } }
		/// <summary>
		/// Each data constant is an index into both m_life and m_update, so a new type needs a slot
		/// in both lists and a value below dataCount.
		/// </summary>
		public const int			dataAwardCount = 3;
		public const int			dataAwardList = 4;
		public const int			dataAwardStat = 5;
		public const int			dataBirthday = 6;
		public const int			dataCity = 7;
		public const int			dataCityGeo = 8;
		public const int			dataCredo = 9;
		public const int			dataColor = 10;
		public const int			dataCountry = 11;
		public const int			dataCountryGeo = 12;
		public const int			dataEnterFirst = 13;
		public const int			dataEnterLast = 14;
		public const int			dataGameCount = 15;
		public const int			dataGameList = 16;
		public const int			dataGender = 17;
		public const int			dataGiftCount = 18;
		public const int			dataGiftList = 19;
		public const int			dataGiftStat = 20;
		public const int			dataHobby = 21;
		public const int			dataLanguage = 22;
		public const int			dataLanguageGeo = 23;
		public const int			dataLocation = 24;
		public const int			dataLogin = 25;
		public const int			dataMeet = 26;
		public const int			dataName = 27;
		public const int			dataNick = 28;
		public const int			dataNotify = 29;
		public const int			dataOnline = 30;
		public const int			dataPassword = 31;
		public const int			dataPhotoCount = 32;
		public const int			dataPhotoList = 33;
		public const int			dataPresentCount = 34;
		public const int			dataPresentList = 35;
		public const int			dataPriseCount = 36;
		public const int			dataPriseList = 37;
		public const int			dataProjectAuth = 38;
		public const int			dataProjectReg = 39;
		public const int			dataRating = 40;
		public const int			dataRelation = 41;
		public const int			dataStatCount = 42;
		public const int			dataStatList = 43;
		public const int			dataGameStatList = 44;
		public const int			dataStatus = 45;
		/// <summary>
		/// These four name groups of fields rather than single values; isValid checks them through
		/// their member fields and a firstXLoaded flag, and their own m_update slots are left at 0
		/// by the constructor.
		/// </summary>
		public const int			dataShort = 46;
		public const int			dataMinimal = 47;
		public const int			dataCommon = 48;
		public const int			dataPersonal = 49;
		public const int			dataHistory = 50;
		public const int			dataGamePersonal = 51;
		/// <summary>
		/// One past the largest index (51); it sizes m_life and m_update, which leaves index 0
		/// unused, and is not itself a data type.
		/// </summary>
		public const int			dataCount = 52;
		
		/// <summary>
		/// Per-user event names for data groups and lists, read-only in the same way as the avatar
		/// events above.
		/// </summary>
		public string eventUpdate { get { return "/event/user/update/" + m_id.ToString(); } set { throw new System.Exception("try to set constant"); } }
		public string eventPostUpdate { get { return "/event/user/post_update/" + m_id.ToString(); } set { throw new System.Exception("try to set constant"); } }
		public string eventShort { get { return "/event/user/short/" + m_id.ToString(); } set { throw new System.Exception("try to set constant"); } }
		public string eventMinimal { get { return "/event/user/minimal/" + m_id.ToString(); } set { throw new System.Exception("try to set constant"); } }
		public string eventCommon { get { return "/event/user/common/" + m_id.ToString(); } set { throw new System.Exception("try to set constant"); } }
		public string eventPersonal { get { return "/event/user/personal/" + m_id.ToString(); } set { throw new System.Exception("try to set constant"); } }
		public string eventLocation { get { return "/event/user/location/" + m_id.ToString(); } set { throw new System.Exception("try to set constant"); } }
		public string eventRelation { get { return "/event/user/relation/" + m_id.ToString(); } set { throw new System.Exception("try to set constant"); } }
		public string eventPresentList { get { return "/event/user/present/list/" + m_id.ToString(); } set { throw new System.Exception("try to set constant"); } }
		public string eventPresent { get { return "/event/user/present/" + m_id.ToString(); } set { throw new System.Exception("try to set constant"); } }
		public string eventPhotoList { get { return "/event/user/photo/list/" + m_id.ToString(); } set { throw new System.Exception("try to set constant"); } }
		public string eventPhoto { get { return "/event/user/photo/" + m_id.ToString(); } set { throw new System.Exception("try to set constant"); } }
		public string eventAwardList { get { return "/event/user/award/list/" + m_id.ToString(); } set { throw new System.Exception("try to set constant"); } }
		public string eventAwardStat { get { return "/event/user/award/stat/" + m_id.ToString(); } set { throw new System.Exception("try to set constant"); } }
		public string eventAward { get { return "/event/user/award/" + m_id.ToString(); } set { throw new System.Exception("try to set constant"); } }
		public string eventGiftList { get { return "/event/user/gift/list/" + m_id.ToString(); } set { throw new System.Exception("try to set constant"); } }
		public string eventGiftStat { get { return "/event/user/gift/stat/" + m_id.ToString(); } set { throw new System.Exception("try to set constant"); } }
		public string eventGift { get { return "/event/user/gift/" + m_id.ToString(); } set { throw new System.Exception("try to set constant"); } }
		public string eventStat { get { return "/event/user/stat/" + m_id.ToString(); } set { throw new System.Exception("try to set constant"); } }
		public string eventGameStat { get { return "/event/user/game/stat/" + m_id.ToString(); } set { throw new System.Exception("try to set constant"); } }
		public string eventGamePersonal { get { return "/event/user/game/personal/" + m_id.ToString(); } set { throw new System.Exception("try to set constant"); } }
		public string eventHistory { get { return "/event/user/game/history/" + m_id.ToString(); } set { throw new System.Exception("try to set constant"); } }
		public string eventRating { get { return "/event/user/rating/" + m_id.ToString(); } set { throw new System.Exception("try to set constant"); } }
		
		/// <summary>
		/// Storage this user was registered in; set by the factory methods right after
		/// construction, and returned by storage().
		/// </summary>
		protected LGStorage			m_storage;
		/// <summary>
		/// Lifetime per data type, in the same units as LGCommon.now(); isValid treats a stamp plus
		/// this lifetime as the expiry point, and a negative value in the generic branch means
		/// never expiring.
		/// </summary>
		protected List<long>		m_life;
		/// <summary>
		/// Last-set time per data type: -1 means never loaded, 0 means explicitly reset
		/// (avatarExpire, giftExpire, an avatar change), and a positive value is the LGCommon.now()
		/// of the last setter call.
		/// </summary>
		protected List<long>		m_update;
		
		/// <summary>
		/// These start false and nothing in this class sets them, so whatever fills a data group
		/// must set its flag, or isValid reports that group invalid forever.
		/// </summary>
		public bool					firstShortLoaded = false;
		public bool					firstMinimalLoaded = false;
		public bool					firstCommonLoaded = false;
		public bool					firstPersonalLoaded = false;
		
		
		/// <summary>
		/// Backing fields for the same-named properties below; writing them directly skips the
		/// m_update stamp and any side effects such as file saving or event sending.
		/// </summary>
		protected string _m_enterFirst = null;
		protected string _m_enterLast = null;
		protected string _m_login = null;
		protected string _m_password = null;
		protected string _m_nick = null;
		protected string _m_color = null;
		protected int _m_avatar = 0;
		protected string _m_avatarUrlDownloadBig = null;
		protected string _m_avatarUrlDownloadSmall = null;
		protected string _m_avatarUrlUpload = null;
		/// <summary>
		/// Public, while the m_avatarImage property setter throws; besides direct writes here, the
		/// image is replaced only by the download and upload callbacks.
		/// </summary>
		public LGImage	_m_avatarImage = null;
		protected int _m_relation = 0;
		protected bool _m_ignore = false;
		protected bool _m_notify = false;
		protected int _m_status = 0;
		protected string _m_statusName = null;
		protected bool _m_online = false;
		protected int _m_rating = 0;
		protected int _m_level = 0;
		protected int _m_levelNext = 0;
		protected int _m_levelNextProgress = 0;
		protected int _m_gender = 0;
		protected string _m_birthday = null;
		protected int _m_language = 0;
		protected int _m_languageGeo = 0;
		protected int _m_country = 0;
		protected int _m_countryGeo = 0;
		protected int _m_cityGeo = 0;
		protected string _m_cityGeoName = null;
		protected int _m_projectReg = 0;
		protected int _m_projectAuth = 0;
		protected int _m_awardCount = 0;
		protected int _m_gameCount = 0;
		protected int _m_giftCount = 0;
		protected int _m_photoCount = 0;
		protected int _m_statCount = 0;
		protected string _m_name = null;
		protected string _m_city = null;
		protected string _m_hobby = null;
		protected string _m_credo = null;
		protected string _m_meet = null;
		protected string _m_location = null;
		/// <summary>
		/// Collections start null; most are created lazily by their property getters, but the award
		/// and gift lists stay null until assigned or until the first awardAdd or giftAdd.
		/// </summary>
		protected List<VELDETOUserAward> 				_m_awardList = null;
		protected Dictionary<int, VELDETOUserAwardStat> _m_awardStat = null;
		protected List<VELDETOUserGift> 				_m_giftList = null;
		protected Dictionary<int, VELDETOUserGiftStat> 	_m_giftStat = null;
		protected List<VELDETOGift>	 					_m_presentList = null;
		protected List<VELDETOUserPhoto> 				_m_photoList = null;
		protected Dictionary<int, VELDETOUserStat> 		_m_statList = null;
		protected Dictionary<int, VELDETOUserGameStat> 	_m_gameStat = null;
		protected Dictionary<int, VELDETOUserHistory> 	_m_historyList = null;
		protected Dictionary<int, VELDETOUserHistory> 	_m_gamePersonalList = null;
		
		
		/// <summary>
		/// Returns the user for the current session id, creating and registering it in storage on
		/// first use so every later call yields the same instance.
		/// </summary>
		public	static VELDETOUser	lgMe( )
		{	VELDETOUser user = LGApplication.app().storage().userFind(LGApplication.app().session().id());
			if (user != null) {
				return user;
			}
			user = new VELDETOUser(LGApplication.app().session().id());
			user.m_storage = LGApplication.app().storage();
			user.m_storage.userAdd(user);
			return user;
		}
		
		/// <summary>
		/// Creates an unregistered placeholder with id 0; it is not added to storage, so lgUser(0)
		/// will not find it.
		/// </summary>
		public static VELDETOUser	lgUser( )
		{	return new VELDETOUser(0) { m_storage = LGApplication.app().storage() };
		}
		
		/// <summary>
		/// Find-or-create by id: an existing registered instance is returned, otherwise a new one
		/// is built, bound to storage and registered, keeping one object per id.
		/// </summary>
		public	static VELDETOUser	lgUser( int id )
		{	VELDETOUser user = LGApplication.app().storage().userFind(id);
			if (user != null) {
				return user;
			}
			user = new VELDETOUser(id);
			user.m_storage = LGApplication.app().storage();
			user.m_storage.userAdd(user);
			return user;
		}
		
		/// <summary>
		/// Builds the per-type lifetime and stamp tables; isMe() here compares the id with the
		/// session id, so the local user gets different lifetimes from other users.
		/// </summary>
		protected VELDETOUser( int id ) :
			base(id)
		{	m_life = new List<long>(dataCount);
			for (int i = 0; i < dataCount; i++) {
				m_life.Add(0);
			}
			m_life[dataAvatar] = isMe() ? 300000 : 300000;
			m_life[dataAvatarImage] = isMe() ? 300000 : 300000;
			
			// For the local user most lifetimes are 0: any single-field check of those types
			// reports stale as soon as now passes the stamp, while the composite groups in isValid
			// return true early for the local user.
			m_life[dataAwardCount] = isMe() ? 0 : 300000;
			m_life[dataAwardList] = isMe() ? 0 : 300000;
			m_life[dataAwardStat] = isMe() ? 0 : 300000;
			
			m_life[dataBirthday] = isMe() ? 0 : 300000;
			
			m_life[dataCity] = isMe() ? 0 : 300000;
			m_life[dataCityGeo] = isMe() ? 0 : 300000;
			
			m_life[dataCredo] = isMe() ? 0 : 300000;
			
			m_life[dataColor] = isMe() ? 0 : 300000;
			
			m_life[dataCountry] = isMe() ? 0 : 300000;
			
			m_life[dataCountryGeo] = isMe() ? 0 : 300000;
			
			m_life[dataEnterFirst] = isMe() ? 0 : 300000;
			
			m_life[dataEnterLast] = isMe() ? 0 : 300000;
			
			m_life[dataGameCount] = isMe() ? 0 : 300000;
			m_life[dataGameList] = isMe() ? 0 : 300000;
			
			m_life[dataHobby] = isMe() ? 0 : 300000;
			
			m_life[dataGender] = isMe() ? 0 : 300000;
			
			m_life[dataGiftCount] = isMe() ? 0 : 300000;
			m_life[dataGiftList] = isMe() ? 0 : 300000;
			m_life[dataGiftStat] = isMe() ? 0 : 300000;
			
			m_life[dataHobby] = isMe() ? 0 : 300000;
			
			m_life[dataLanguage] = isMe() ? 0 : 300000;
			
			m_life[dataLanguageGeo] = isMe() ? 0 : 300000;
			
			// Location uses a much shorter lifetime than the other fields of other users: with a
			// stamp of 1000 it is valid until now reaches 11000, against 301000 for the 300000
			// fields.
			m_life[dataLocation] = isMe() ? 0 : 10000;
			
			m_life[dataMeet] = isMe() ? 0 : 300000;
			
			m_life[dataName] = isMe() ? 0 : 300000;
			
			m_life[dataNick] = isMe() ? 0 : 300000;
			
			m_life[dataNotify] = isMe() ? 0 : 300000;
			
			m_life[dataOnline] = isMe() ? 0 : 300000;
			
			m_life[dataPassword] = isMe() ? 0 : 300000;
			
			m_life[dataPhotoCount] = isMe() ? 300000 : 300000;
			m_life[dataPhotoList] = isMe() ? 300000 : 300000;
			
			m_life[dataPresentCount] = isMe() ? 0 : 300000;
			m_life[dataPresentList] = isMe() ? 0 : 300000;
			
			m_life[dataPriseCount] = isMe() ? 0 : 300000;
			m_life[dataPriseList] = isMe() ? 0 : 300000;
			
			m_life[dataProjectAuth] = isMe() ? 0 : 300000;
			
			m_life[dataProjectReg] = isMe() ? 0 : 300000;
			
			m_life[dataRating] = isMe() ? 0 : 300000;
			
			m_life[dataRelation] = isMe() ? 0 : 300000;
			
			m_life[dataStatCount] = isMe() ? 0 : 300000;
			
			// Stat list, game stat list and history use 300000 for every user, including the local
			// one.
			m_life[dataStatList] = 300000;
			
			m_life[dataGameStatList] = 300000;
			
			m_life[dataStatus] = isMe() ? 0 : 300000;
			
			m_life[dataHistory] = 300000;
			
			m_life[dataGamePersonal] = isMe() ? 0 : 300000;
			

			
			// Every tracked type starts at -1 so isFirst reports it as never loaded and isExpire
			// reports it as not expired.
			m_update = new List<long>(dataCount);
			for (int i = 0; i < dataCount; i++) {
				m_update.Add(0);
			}
			m_update[dataAvatar] = -1;
			m_update[dataAvatarImage] = -1;
			m_update[dataAwardCount] = -1;
			m_update[dataAwardList] = -1;
			m_update[dataAwardStat] = -1;
			m_update[dataBirthday] = -1;
			m_update[dataCity] = -1;
			m_update[dataCityGeo] = -1;
			m_update[dataCredo] = -1;
			m_update[dataColor] = -1;
			m_update[dataCountry] = -1;
			m_update[dataCountryGeo] = -1;
			m_update[dataEnterFirst] = -1;
			m_update[dataEnterLast] = -1;
			m_update[dataGameCount] = -1;
			m_update[dataGameList] = -1;
			m_update[dataGender] = -1;
			m_update[dataGiftCount] = -1;
			m_update[dataGiftList] = -1;
			m_update[dataGiftStat] = -1;
			m_update[dataHobby] = -1;
			m_update[dataLanguage] = -1;
			m_update[dataLanguageGeo] = -1;
			m_update[dataLocation] = -1;
			m_update[dataMeet] = -1;
			m_update[dataName] = -1;
			m_update[dataNick] = -1;
			m_update[dataNotify] = -1;
			m_update[dataOnline] = -1;
			m_update[dataPassword] = -1;
			m_update[dataPhotoCount] = -1;
			m_update[dataPhotoList] = -1;
			m_update[dataPresentCount] = -1;
			m_update[dataPresentList] = -1;
			m_update[dataPriseCount] = -1;
			m_update[dataPriseList] = -1;
			m_update[dataProjectAuth] = -1;
			m_update[dataProjectReg] = -1;
			m_update[dataRating] = -1;
			m_update[dataRelation] = -1;
			m_update[dataStatCount] = -1;
			m_update[dataStatList] = -1;
			m_update[dataGameStatList] = -1;
			m_update[dataStatus] = -1;
			m_update[dataHistory] = -1;
			m_update[dataGamePersonal] = -1;
		}
		
		public LGStorage		storage( )
		{	return m_storage;
		}
		
		/// <summary>
		/// Reference comparison with lgMe(), which may create and register the local user; isMe
		/// below compares ids instead.
		/// </summary>
		public bool				isSelf( )
		{	return this == lgMe();
		}
		
		public bool				isAdmin( )
		{	return false;
		}
		
		public bool				isNobody( )
		{	return m_relation == relationNobody;
		}
		
		public bool				isMe( )
		{	return m_id == LGApplication.app().session().id();
		}
		
		public bool				isNeutral( )
		{	return m_relation == relationNeutral;
		}
		
		public bool				isFriend( )
		{	return m_relation == relationFriend;
		}
		
		public bool				isEnemy( )
		{	return m_relation == relationEnemy;
		}
		
		public int				level( )
		{	return m_level;
		}
		
		/// <summary>
		/// Maps level ranges to 0..6 stars: 1 gives 1, 2 gives 2, 3 to 4 give 3, 5 to 9 give 4, 10
		/// to 14 give 5, 15 and above give 6, and 0 or negative gives 0; the upper bound reuses
		/// dataGameCount, which is 15.
		/// </summary>
		public int				levelStar( )
		{	int level = this.level();
			if (level >= 1 && level < 2) {
				return 1;
			}
			if (level >= 2 && level < 3) {
				return 2;
			}
			if (level >= 3 && level < 5) {
				return 3;
			}
			if (level >= 5 && level < 10) {
				return 4;
			}
			if (level >= 10 && level < dataGameCount) {
				return 5;
			}
			if (level >= dataGameCount) {
				return 6;
			}
			return 0;
		}
		
		/// <summary>
		/// stat returns null for a gameId below 1, so callers pass a game id of at least 1.
		/// </summary>
		public double			rate( int gameId )
		{	return stat(gameId).m_rate;
		}
		
		/// <summary>
		/// Thresholds come from the local user's stat for the game, while the rate is this user's;
		/// for example silver {1:10,2:20,3:30}, gold {1:40,2:50,3:60} and rate 45 give 4 stars, and
		/// a rate below 10 gives 0.
		/// </summary>
		public int				rateStar( int gameId )
		{	VELDETOUserStat stat = LGApplication.app().storage().me().stat(gameId);
			double rate = this.rate(gameId);
			// m_silver and m_gold are read by keys 1 to 3 as filled by setStars; the star ladder
			// is only evaluated when both hold exactly three entries.
			if (stat.m_silver.Count == 3 && stat.m_gold.Count == 3)
			{	if (rate >= stat.m_silver[1] && rate < stat.m_silver[2]) {
					return 1;
				}
				if (rate >= stat.m_silver[2] && rate < stat.m_silver[3]) {
					return 2;
				}
				if (rate >= stat.m_silver[3] && rate < stat.m_gold[1]) {
					return 3;
				}
				if (rate >= stat.m_gold[1] && rate < stat.m_gold[2]) {
					return 4;
				}
				if (rate >= stat.m_gold[2] && rate < stat.m_gold[3]) {
					return 5;
				}
				if (rate >= stat.m_gold[3]) {
					return 6;
				}
			}
			return 0;
		}
		
		/// <summary>
		/// Returns the cached stat for the game or creates it with VELDETOUserStat.lgStat and
		/// caches it; adding here does not stamp dataStatList.
		/// </summary>
		public VELDETOUserStat		stat( int gameId )
		{	if (gameId < 1) {
				return null;
			}
			VELDETOUserStat stat;
			if (!m_statList.ContainsKey(gameId)) {
				stat = VELDETOUserStat.lgStat(m_id, gameId);
				m_statList.Add(gameId, stat);
			} else {
				stat = m_statList[gameId];
			}
			return stat;
		}
		
		public VELDETOUserGameStatElement	gameStat( int gameId )
		{	return null;
		}
		
		public VELDETOUserGameStatElement	gamePersonal( int gameId )
		{	return null;
		}
		
		/// <summary>
		/// Same find-or-create cache as stat, keyed by game id in m_historyList, without a lower
		/// bound on the id.
		/// </summary>
		public VELDETOUserHistory	history( int gameId )
		{	VELDETOUserHistory stat;
			if (!m_historyList.ContainsKey(gameId)) {
				stat = VELDETOUserHistory.lgHistory(m_id, gameId);
				m_historyList.Add(gameId, stat);
			} else {
				stat = m_historyList[gameId];
			}
			return stat;
		}
		
		
		/// <summary>
		/// True only while the stamp is still the constructor's -1; a reset to 0 does not count as
		/// first.
		/// </summary>
		public bool				isFirst( int dataType )
		{
			return m_update[dataType] < 0;
		}
		
		/// <summary>
		/// Convenience overload that evaluates validity at LGCommon.now().
		/// </summary>
		public bool				isValid( int dataType )
		{	return isValid(dataType, LGCommon.now());
		}
		
		/// <summary>
		/// Composite groups require their first-loaded flag, then treat the local user as always
		/// valid, otherwise fail on the first member field whose stamp plus lifetime lies before
		/// now; single-field types below use the same test on their own slot.
		/// </summary>
		public bool				isValid( int dataType, long now )
		{	if (dataType == dataShort) {
				if (!firstShortLoaded) {
					return false;
				}
				// The local user short-circuits here, which is what makes its 0 lifetimes harmless
				// for composite checks.
				if (this == lgMe()) {
					return true;
				}
				// The test uses strict less-than, so a field stamped at 1000 with lifetime 300000
				// is still valid when now is exactly 301000 and stale at 301001.
				if (m_update[dataNick] + m_life[dataNick] < now) {
					return false;
				}
				if (m_update[dataGameCount] + m_life[dataGameCount] < now) {
					return false;
				}
				if (m_update[dataStatCount] + m_life[dataStatCount] < now) {
					return false;
				}
				if (m_update[dataPhotoCount] + m_life[dataPhotoCount] < now) {
					return false;
				}
				if (m_update[dataGiftCount] + m_life[dataGiftCount] < now) {
					return false;
				}
				if (m_update[dataAwardCount] + m_life[dataAwardCount] < now) {
					return false;
				}
				return true;
			}
			if (dataType == dataMinimal) {
				if (!firstMinimalLoaded) {
					return false;
				}
				if (this == lgMe()) {
					return true;
				}
				if (m_update[dataNick] + m_life[dataNick] < now) {
					return false;
				}
				if (m_update[dataStatus] + m_life[dataStatus] < now) {
					return false;
				}
				if (m_update[dataAvatar] + m_life[dataAvatar] < now) {
					return false;
				}
				if (m_update[dataGender] + m_life[dataGender] < now) {
					return false;
				}
				if (m_update[dataOnline] + m_life[dataOnline] < now) {
					return false;
				}
				if (m_update[dataBirthday] + m_life[dataBirthday] < now) {
					return false;
				}
				if (m_update[dataColor] + m_life[dataColor] < now) {
					return false;
				}
				if (m_update[dataCountry] + m_life[dataCountry] < now) {
					return false;
				}
				if (m_update[dataCountryGeo] + m_life[dataCountryGeo] < now) {
					return false;
				}
				if (m_update[dataLanguage] + m_life[dataLanguage] < now) {
					return false;
				}
				if (m_update[dataLanguageGeo] + m_life[dataLanguageGeo] < now) {
					return false;
				}
				if (m_update[dataProjectAuth] + m_life[dataProjectAuth] < now) {
					return false;
				}
				if (m_update[dataRating] + m_life[dataRating] < now) {
					return false;
				}
				return true;
			}
			if (dataType == dataCommon) {
				if (!firstCommonLoaded) {
					return false;
				}
				if (this == lgMe()) {
					return true;
				}
				if (m_update[dataNick] + m_life[dataNick] < now) {
					return false;
				}
				if (m_update[dataStatus] + m_life[dataStatus] < now) {
					return false;
				}
				if (m_update[dataAvatar] + m_life[dataAvatar] < now) {
					return false;
				}
				if (m_update[dataGender] + m_life[dataGender] < now) {
					return false;
				}
				if (m_update[dataOnline] + m_life[dataOnline] < now) {
					return false;
				}
				if (m_update[dataBirthday] + m_life[dataBirthday] < now) {
					return false;
				}
				if (m_update[dataCountry] + m_life[dataCountry] < now) {
					return false;
				}
				if (m_update[dataCountryGeo] + m_life[dataCountryGeo] < now) {
					return false;
				}
				if (m_update[dataCityGeo] + m_life[dataCityGeo] < now) {
					return false;
				}
				if (m_update[dataLanguage] + m_life[dataLanguage] < now) {
					return false;
				}
				if (m_update[dataLanguageGeo] + m_life[dataLanguageGeo] < now) {
					return false;
				}
				if (m_update[dataProjectAuth] + m_life[dataProjectAuth] < now) {
					return false;
				}
				if (m_update[dataRating] + m_life[dataRating] < now) {
					return false;
				}
				if (m_update[dataRelation] + m_life[dataRelation] < now) {
					return false;
				}
				if (m_update[dataEnterFirst] + m_life[dataEnterFirst] < now) {
					return false;
				}
				if (m_update[dataEnterLast] + m_life[dataEnterLast] < now) {
					return false;
				}
				return true;
			}
			if (dataType == dataPersonal) {
				if (!firstPersonalLoaded) {
					return false;
				}
				if (this == lgMe()) {
					return true;
				}
				if (m_update[dataName] + m_life[dataName] < now) {
					return false;
				}
				if (m_update[dataCity] + m_life[dataCity] < now) {
					return false;
				}
				if (m_update[dataHobby] + m_life[dataHobby] < now) {
					return false;
				}
				if (m_update[dataCredo] + m_life[dataCredo] < now) {
					return false;
				}
				if (m_update[dataMeet] + m_life[dataMeet] < now) {
					return false;
				}
				return true;
			}
			// Each named single type checks only its own slot; a never-loaded stamp of -1 gives -1
			// + lifetime, which is stale once now exceeds lifetime - 1.
			if (dataType == dataPriseList) {
				if (m_update[dataPriseList] + m_life[dataPriseList] < now) {
					return false;
				}
				return true;
			}
			if (dataType == dataPresentList) {
				if (m_update[dataPresentList] + m_life[dataPresentList] < now) {
					return false;
				}
				return true;
			}
			if (dataType == dataAwardList) {
				if (m_update[dataAwardList] + m_life[dataAwardList] < now) {
					return false;
				}
				return true;
			}
			if (dataType == dataAwardStat) {
				if (m_update[dataAwardStat] + m_life[dataAwardStat] < now) {
					return false;
				}
				return true;
			}
			if (dataType == dataGiftList) {
				if (m_update[dataGiftList] + m_life[dataGiftList] < now) {
					return false;
				}
				return true;
			}
			if (dataType == dataGiftStat) {
				if (m_update[dataGiftStat] + m_life[dataGiftStat] < now) {
					return false;
				}
				return true;
			}
			if (dataType == dataPhotoList) {
				if (m_update[dataPhotoList] + m_life[dataPhotoList] < now) {
					return false;
				}
				return true;
			}
			if (dataType == dataStatList) {
				if (m_update[dataStatList] + m_life[dataStatList] < now) {
					return false;
				}
				return true;
			}
			if (dataType == dataHistory) {
				if (m_update[dataHistory] + m_life[dataHistory] < now) {
					return false;
				}
				return true;
			}
			if (dataType == dataGamePersonal) {
				if (m_update[dataGamePersonal] + m_life[dataGamePersonal] < now) {
					return false;
				}
				return true;
			}
			if (dataType == dataGameStatList) {
				if (m_update[dataGameStatList] + m_life[dataGameStatList] < now) {
					return false;
				}
				return true;
			}
			if (dataType == dataLocation) {
				if (m_update[dataLocation] + m_life[dataLocation] < now) {
					return false;
				}
				return true;
			}
			
			// Generic rule for all other types, including dataAvatarImage: a stamp of 0 or -1 is
			// always invalid, a negative lifetime never expires, and otherwise validity needs
			// stamp + life strictly greater than now.
			long update = m_update[dataType];
			long life = m_life[dataType];
			if (update <= 0) {
				return false;
			}
			if (life < 0) {
				return true;
			}
			return update + life > now;
		}
		
		// if data has update and not valid now then expire is true, otherwise false
		public bool				isExpire( int dataType )
		{	if (isValid(dataType)) {
				return false;
			}
			// A stamp of 0 or -1 yields false even though the data is invalid, so callers can tell
			// stale data from data that was never loaded or was reset.
			if (m_update[dataType] <= 0) {
				return false;
			}
			return true;
		}
		
		/// <summary>
		/// Same rule as the overload above, evaluated at the caller's now so several checks can
		/// share one time value.
		/// </summary>
		public bool				isExpire( int dataType, long now )
		{	if (isValid(dataType, now)) {
				return false;
			}
			if (m_update[dataType] <= 0) {
				return false;
			}
			return true;
		}
		
		
		/// <summary>
		/// Inserts at position i, which must lie between 0 and the current count; the
		/// back-reference m_userTo is set even when the award is already present.
		/// </summary>
		public void				awardAdd( VELDETOUserAward award, int i, bool list )
		{	award.m_userTo = this;
			// Creates the list through the backing field, so the dataAwardList stamp stays -1 and
			// the m_awardList setter later merges these locally added items.
			if (m_awardList == null) {
				_m_awardList = new List<VELDETOUserAward>();
			}
			// Contains uses the list's equality check, so adding the same award twice is a no-op
			// without an event.
			if (m_awardList.Contains(award)) {
				return;
			}
			m_awardList.Insert(i, award);
			// Assigning through m_awardCount also stamps dataAwardCount.
			m_awardCount = m_awardList.Count;
			// list is true during bulk loading to suppress one event per item; single additions
			// announce eventAwardList.
			if (!list) {
				eventSend(eventAwardList, this);
			}
		}
		
		public void				awardAdd( VELDETOUserAward award, bool list )
		{	award.m_userTo = this;
			if (m_awardList == null) {
				_m_awardList = new List<VELDETOUserAward>();
			}
			if (m_awardList.Contains(award)) {
				return;
			}
			m_awardList.Add(award);
			m_awardCount = m_awardList.Count;
			if (!list) {
				eventSend(eventAwardList, this);
			}
		}
		
		/// <summary>
		/// Removes silently: the count is updated but no event is sent.
		/// </summary>
		public void				awardDel( VELDETOUserAward award )
		{	if (m_awardList == null) {
				return;
			}
			if (!m_awardList.Contains(award)) {
				return;
			}
			m_awardList.Remove(award);
			m_awardCount = m_awardList.Count;
		}
		
		/// <summary>
		/// Gift counterpart of awardAdd with insertion at position at, duplicate skipping and an
		/// eventGiftList notification unless list is true.
		/// </summary>
		public void				giftAdd( VELDETOUserGift g, int at, bool list )
		{	g.m_userTo = this;
			if (m_giftList == null) {
				_m_giftList = new List<VELDETOUserGift>();
			}
			if (m_giftList.Contains(g)) {
				return;
			}
			m_giftList.Insert(at, g);
			m_giftCount = m_giftList.Count;
			if (!list) {
				eventSend(eventGiftList, this);
			}
		}
		
		/// <summary>
		/// Removes a gift and refreshes the count without sending an event.
		/// </summary>
		public void				giftDel( VELDETOUserGift g )
		{	if (m_giftList == null) {
				return;
			}
			if (!m_giftList.Contains(g)) {
				return;
			}
			m_giftList.Remove(g);
			m_giftCount = m_giftList.Count;
		}
		
		/// <summary>
		/// Photo changes are announced on this name, not on eventPhotoList.
		/// </summary>
		public string eventAlbumName() {
			return "user/info/photo_list/" + m_id.ToString();
		}
		
		/// <summary>
		/// Appends through the lazily created photo list; unlike the indexed overload it does not
		/// stamp dataPhotoList, and it sends an event only when list is false.
		/// </summary>
		public VELDETOUserPhoto		photoAdd( VELDETOUserPhoto photo, bool list )
		{	photo.m_user = this;
			if (!m_photoList.Contains(photo)) {
				m_photoList.Add(photo);
				m_photoCount = m_photoList.Count;
				if (!list) {
					eventSend(eventAlbumName(),
						this);
				}
			}
			return photo;
		}
		
		/// <summary>
		/// Inserts at position i, stamps the photo list and always sends the album event; an
		/// existing photo is left unchanged.
		/// </summary>
		public VELDETOUserPhoto		photoAdd( VELDETOUserPhoto photo, int i )
		{	photo.m_user = this;
			if (!m_photoList.Contains(photo)) {
				m_photoList.Insert(i, photo);
				m_photoCount = m_photoList.Count;
				m_update[dataPhotoList] = LGCommon.now();
				eventSend(eventAlbumName(),
					this);
			}
			return photo;
		}
		
		/// <summary>
		/// Returns the argument whether or not it was in the list; the stamp and event happen only
		/// on an actual removal.
		/// </summary>
		public VELDETOUserPhoto		photoDel( VELDETOUserPhoto photo )
		{	if (m_photoList.Contains(photo) ) {
				m_photoList.Remove(photo);
				m_photoCount = m_photoList.Count;
				m_update[dataPhotoList] = LGCommon.now();
				eventSend(eventAlbumName(),
					this);
			}
			return photo;
		}
		
		/// <summary>
		/// Only the upper bound is checked, so callers pass a non-negative index; an index at or
		/// past the count returns null with no change.
		/// </summary>
		public VELDETOUserPhoto		photoDel( int i )
		{	if (m_photoList.Count > i) {
				VELDETOUserPhoto photo = m_photoList[i];
				m_photoList.RemoveAt(i);
				m_photoCount = m_photoList.Count;
				m_update[dataPhotoList] = LGCommon.now();
				eventSend(eventAlbumName(),
					this);
				return photo;
			}
			return null;
		}
		
		/// <summary>
		/// Like most setters below, this records LGCommon.now() in its m_update slot before storing
		/// the value, which is what isValid reads.
		/// </summary>
		public string m_enterFirst { get { return _m_enterFirst; }
			set { 
				m_update[dataEnterFirst] = LGCommon.now();
				_m_enterFirst = value;
			} }
		
		public string m_enterLast { get { return _m_enterLast; }
			set { 
				m_update[dataEnterLast] = LGCommon.now();
				_m_enterLast = value;
				// For the local user the value is also written to a local file, so it can be read
				// back from that file later.
				if (m_id == VELDETOUser.lgMe().m_id) {
					LGFileString file = new LGFileString();
					file.contentStringSet(_m_enterLast);
					file.save("userData/last");
				}
			} }
		
		/// <summary>
		/// Login, password and nick follow the same pattern: stamp, store, then write the value to
		/// its own file when this is the local user.
		/// </summary>
		public string m_login { get { return _m_login; }
			set { 
				m_update[dataLogin] = LGCommon.now();
				_m_login = value;
				if (m_id == VELDETOUser.lgMe().m_id) {
					LGFileString file = new LGFileString();
					file.contentStringSet(_m_login);
					file.save("userData/login");
				}
			} }
		
		public string m_password { get { return _m_password; }
			set { 
				m_update[dataPassword] = LGCommon.now();
				_m_password = value;
				if (m_id == VELDETOUser.lgMe().m_id) {
					LGFileString file = new LGFileString();
					file.contentStringSet(_m_password);
					file.save("userData/password");
				}
			} }
		
		public string m_nick { get { return _m_nick; }
			set { 
				m_update[dataNick] = LGCommon.now();
				_m_nick = value;
				if (m_id == VELDETOUser.lgMe().m_id) {
					LGFileString file = new LGFileString();
					file.contentStringSet(_m_nick);
					file.save("userData/nick");
				}
			} }
		
		public string m_color { get { return _m_color; }
			set { 
				m_update[dataColor] = LGCommon.now();
				_m_color = value;
			} }
		
		/// <summary>
		/// Changing the avatar id, or setting it while the cached image is not valid, drops the
		/// cached image and resets its stamp to 0 so the next avatarDownload fetches again.
		/// </summary>
		public int m_avatar { get { return _m_avatar; }
			set { 
				m_update[dataAvatar] = LGCommon.now();
				if (_m_avatar != value || !isValid(dataAvatarImage)) {
					if (_m_avatarImage != null) {
						_m_avatarImage.destroy();
						_m_avatarImage = null;
					}
					m_update[dataAvatarImage] = 0;
				}
				// _m_avatar must be stored before the URL properties are assigned, because their
				// setters ignore the assigned value and rebuild the URL from m_avatar and m_id.
				_m_avatar = value;
				logMsg("avatar is changing user id=" + m_id.ToString() );
				m_avatarUrlUpload = _m_avatar.ToString();
				m_avatarUrlDownloadBig = _m_avatar.ToString();
				m_avatarUrlDownloadSmall = _m_avatar.ToString();
			} }
		
		/// <summary>
		/// With a nonzero avatar id the URL points to a device-specific picture chosen by
		/// isPhone(); with 0 it is derived from the user id.
		/// </summary>
		public string m_avatarUrlDownloadBig {
			get { return _m_avatarUrlDownloadBig; }
			set {
				string url = "";
				if (m_avatar != 0) {
					url = LGApplication.app().isPhone() ?
						"https://" + LGSession.getUrlImg() + "/apple/avatar/iphone@2x/a" + m_avatar.ToString() + "@2x~iphone.png?" : //iphone
						"https://" + LGSession.getUrlImg() + "/apple/avatar/ipad@2x/a" + m_avatar.ToString() + "@2x~ipad.png?"; //ipad
				} else {
					// For id 12345 the folder is 12345 % 100 = 45, formatted as two digits, and
					// the file name is 012345, the id padded to at least six digits.
					int i1 = m_id % 100;
					int i2 = m_id;
					// Only the big URL gets an 8-character random word in the query string, so
					// each rebuild yields a different URL.
					url = "https://" + LGSession.getUrlImg() + "/avatar_big/" + i1.ToString("00") + "/" + i2.ToString("000000") + ".jpg?" + LGCommon.getRndWord(8);
				}
				_m_avatarUrlDownloadBig = url;
			}
		}
		
		public string m_avatarUrlDownloadSmall {
			get { return _m_avatarUrlDownloadSmall; }
			set {
				string url = "";
				if (m_avatar != 0) {
					url = LGApplication.app().isPhone() ?
						"https://" + LGSession.getUrlImg() + "/apple/avatar/iphone@2x/a" + m_avatar.ToString() + "@2x~iphone.png?" : //iphone
						"https://" + LGSession.getUrlImg() + "/apple/avatar/ipad@2x/a" + m_avatar.ToString() + "@2x~ipad.png?"; //ipad
				} else {
					int i1 = m_id % 100;
					int i2 = m_id;
					// Same id-based path as the big URL under the small-avatar folder, without the
					// random query word.
					url = "https://" + LGSession.getUrlImg() + "/avatar_small/" + i1.ToString("00") + "/" + i2.ToString("000000") + ".jpg?";
				}
				
				_m_avatarUrlDownloadSmall = url;
			}
		}
		
		/// <summary>
		/// Only the local user gets an upload URL, which carries the session key; for others it is
		/// empty, and avatarUpload reports failure for an empty URL.
		/// </summary>
		public string m_avatarUrlUpload {
			get { return _m_avatarUrlUpload; }
			set {
				string url = "";
				if (isMe()) {
					url = "https://" + LGSession.getUrlImg() + "/tools/avatarset.php?key=" + LGApplication.app().session().key();
				} else {
					url = "";
				}
				_m_avatarUrlUpload = url;
			}
		}
		
		public LGImage m_avatarImage { get { return _m_avatarImage; }
			set { throw new System.Exception("try to set avatar image"); } }
		
		/// <summary>
		/// Destroys and drops the cached image and sets its stamp to 0, making dataAvatarImage
		/// invalid but not expired until a new download lands.
		/// </summary>
		public void avatarExpire( )
		{	if (_m_avatarImage != null) {
				_m_avatarImage.destroy();
				_m_avatarImage = null;
			}
			m_update[dataAvatarImage] = 0;
		}
		
		/// <summary>
		/// Resets only the gift stat stamp to 0; the gift stat data itself is kept.
		/// </summary>
		public void giftExpire( )
		{	m_update[dataGiftStat] = 0;
		}
		
		public void avatarDownload( )
		{	avatarDownload(false);
		}
		
		/// <summary>
		/// Without force a cached valid image is announced immediately with no network work;
		/// otherwise the image is fetched over HTTP, the big URL when forced and the small one
		/// otherwise.
		/// </summary>
		public void avatarDownload( bool force )
		{	if (!force && _m_avatarImage != null && isValid(dataAvatarImage)) {
				eventSend(eventAvatarDownloaded,
					this);
				return;
			}
			LGImage image = new LGImage();
			image.create();
			image.fromHttp(
				force ? m_avatarUrlDownloadBig : m_avatarUrlDownloadSmall, 
				new System.Action<LGEvent>(onAvatarDownload));
		}
		
		/// <summary>
		/// Callback for avatarDownload; the fetched image arrives in e.m_data, and on error or a
		/// missing image the download event carries e.m_error and the cached image stays as it was.
		/// </summary>
		void	onAvatarDownload( LGEvent e )
		{	LGImage image = (e.m_data as LGImage);
			if (e.isError() || image == null) {
				eventSend(eventAvatarDownloaded,
					this, e.m_error);
				return;
			}
			// The stamp is set before the old image is destroyed and replaced, so listeners of the
			// event see a valid dataAvatarImage.
			m_update[dataAvatarImage] = LGCommon.now();
			if (_m_avatarImage != null) {
				_m_avatarImage.destroy();
				_m_avatarImage = null;
			}
			_m_avatarImage = image;
			// The local user's avatar is also handed to lastImageSave.
			if (isMe()) {
				LGApplication.app().lastImageSave(_m_avatarImage);
			}
			eventSend(eventAvatarDownloaded,
				this);
		}
		
		/// <summary>
		/// Only the local user can upload; an empty upload URL or a null image sends the uploaded
		/// event with error 1 and stops.
		/// </summary>
		public void avatarUpload( LGImage image )
		{	if (!isMe()) {
				return;
			}
			logMsg("avatar try upload user id=" + m_id.ToString() );
			if (m_avatarUrlUpload.Length < 1) {
				logMsg("avatar upload failed user id=" + m_id.ToString() );
				eventSend(eventAvatarUploaded,
					this, 1);
				return;
			}
			if (image == null) {
				logMsg("avatar upload failed user id=" + m_id.ToString() );
				eventSend(eventAvatarUploaded,
					this, 1);
				return;
			}
			// The pixels are copied into a fresh LGImage, and that copy is what is sent.
			LGImage image2 = new LGImage();
			image2.create();
			image2.imageSet(image.image());
			image2.toHttp(m_avatarUrlUpload, new System.Action<LGEvent>(onAvatarUpload), false);
		}
		
		/// <summary>
		/// Callback for avatarUpload; on success the image returned in e.m_data becomes the cached
		/// avatar, is stamped and saved, and the uploaded event fires without an error.
		/// </summary>
		void	onAvatarUpload( LGEvent e )
		{	if (!isMe()) {
				return;
			}
			LGImage image = (e.m_data as LGImage);
			if (e.isError() || image == null) {
				logMsg("avatar upload failed user id=" + m_id.ToString() );
				eventSend(eventAvatarUploaded,
					this, e.m_error);
				return;
			}
			m_update[dataAvatarImage] = LGCommon.now();
			if (_m_avatarImage != null) {
				_m_avatarImage.destroy();
				_m_avatarImage = null;
			}
			_m_avatarImage = image;
			logMsg("avatar upload ok user id=" + m_id.ToString() );
			LGApplication.app().lastImageSave(_m_avatarImage);
			eventSend(eventAvatarUploaded,
				this);
		}
		
		public int m_relation { get { return _m_relation; }
			set { 
				m_update[dataRelation] = LGCommon.now();
				_m_relation = value;
			} }
		
		/// <summary>
		/// Swaps relationEnemy (4) and relationMe (1) and leaves the rest unchanged, so enemy
		/// yields 1, me yields 4 and friend stays 3.
		/// </summary>
		public int m_relationWeighted { get { return _m_relation == relationEnemy ? relationMe : _m_relation == relationMe ? relationEnemy : _m_relation; } }
		
		/// <summary>
		/// Setting to true logs a warning; this setter does not stamp any m_update slot.
		/// </summary>
		public bool m_ignore { get { return _m_ignore; }
			set {
				if (value) {
					Debug.LogWarning("ignore");
				}
				_m_ignore = value;
			} }
		
		public bool m_notify { get { return _m_notify; }
			set { 
				m_update[dataNotify] = LGCommon.now();
				_m_notify = value;
			} }
		
		/// <summary>
		/// _m_status must be stored first, because the m_statusName setter ignores its value and
		/// localizes the label from _m_status.
		/// </summary>
		public int m_status { get { return _m_status; }
			set {
				m_update[dataStatus] = LGCommon.now();
				_m_status = value;
				m_statusName = value.ToString();
			} }
		public const int statusNone = 0;
		public const int statusOrdinary = 1;
		public const int statusPriveledge = 2;
		public const int statusVip = 3;
		public const int statusBlock = 4;
		public const int statusClub = 5;
		public const int statusUnknown = 6;
		public const int statusVipEu = 7;
		public const int statusClubEu = 8;
		public const int statusGold = 9;
		public const int statusPlatinum = 10;
		
		public bool isStatusOrdinary( ) { return _m_status == statusOrdinary || _m_status == statusNone; }
		public bool isStatusPriveledge( ) { return _m_status == statusPriveledge; }
		public bool isStatusClub( ) { return _m_status == statusClub || _m_status == statusClubEu; }
		public bool isStatusVip( ) { return _m_status == statusVip || _m_status == statusVipEu; }
		public bool isStatusGold( ) { return _m_status == statusGold; }
		public bool isStatusPlatinum( ) { return _m_status == statusPlatinum; }
		
		/// <summary>
		/// statusUnknown and any unlisted value fall back to the ordinary label, and the EU
		/// variants share the label of their base status.
		/// </summary>
		public string m_statusName { get { return _m_statusName; } set {
				switch (_m_status) {
				case statusNone: _m_statusName = localizable("user.status.ordinary"); break;
				case statusOrdinary: _m_statusName = localizable("user.status.ordinary"); break;
				case statusPriveledge: _m_statusName = localizable("user.status.priveledge"); break;
				case statusVip: _m_statusName = localizable("user.status.vip"); break;
				case statusBlock: _m_statusName = localizable("user.status.block"); break;
				case statusClub: _m_statusName = localizable("user.status.club"); break;
				case statusVipEu: _m_statusName = localizable("user.status.vip"); break;
				case statusClubEu: _m_statusName = localizable("user.status.club"); break;
				case statusGold: _m_statusName = localizable("user.status.gold"); break;
				case statusPlatinum: _m_statusName = localizable("user.status.platinum"); break;
				case statusUnknown:
				default: _m_statusName = localizable("user.status.ordinary"); break;
				}
			} }
		
		/// <summary>
		/// Maps server status names to constants: an empty name gives statusNone, both vip_gold and
		/// gold give statusGold, both vip_platinum and platinum give statusPlatinum, and an
		/// unrecognized name gives statusOrdinary.
		/// </summary>
		public int statusIdFromName(string name)
		{	if (name == "") { return statusNone; }
			if (name == "ordinary") { return statusOrdinary; }
			if (name == "preferred") { return statusPriveledge; }
			if (name == "vip") { return statusVip; }
			if (name == "blocked") { return statusBlock; }
			if (name == "club") { return statusClub; }
			if (name == "vip_eu") { return statusVipEu; }
			if (name == "club_eu") { return statusClubEu; }
			if (name == "vip_gold") { return statusGold; }
			if (name == "vip_platinum") { return statusPlatinum; }
			if (name == "gold") { return statusGold; }
			if (name == "platinum") { return statusPlatinum; }
			return statusOrdinary;
		}
		
		public bool m_online { get { return _m_online; }
			set { 
				m_update[dataOnline] = LGCommon.now();
				_m_online = value;
			} }
		
		/// <summary>
		/// Recomputes level, next level and progress from the threshold table on every set, but
		/// fires eventRating only when the value actually changed.
		/// </summary>
		public int m_rating { get { return _m_rating; }
			set {
				m_update[dataRating] = LGCommon.now();
				bool send = _m_rating != value;
				_m_rating = value;
				// Level thresholds: index i is the minimum rating for level i, with 38 entries for
				// levels 0 to 37.
				int[] l = new int[] 
				{	0, //0
					30, 
					200, 500, 1000, 5000, 10000, 20000, 50000, 100000, 150000, 200000, //11
					250000, 300000, 350000, 400000, 450000, 500000, 550000, 600000, 650000, 700000, //21
					750000, 800000, 850000, 900000, 950000, 1000000, 1200000, 1400000, 1600000, 1800000, //31
					2000000, 2200000, 2400000, 2600000, 2800000, 3000000 //37
				};
				_m_level = 0;
				_m_levelNext = 0;
				_m_levelNextProgress = 0;
				// Scans downward from index 37 (dataPriseList) and stops at the first threshold
				// the rating reaches; a negative rating matches nothing and keeps level 0.
				for (int i = dataPriseList; i >= 0; i--) {
					if (_m_rating >= l[i]) {
						_m_level = i;
						_m_levelNext = _m_level < dataPriseList ? _m_level + 1 : _m_level;
						if (i + 1 <= dataPriseList) {
							// Rating 300 falls in level 2 (200..500), giving next level 3 and
							// progress 100 - 100*(500-300)/(500-200) = 100 - 66 = 34 with integer
							// division; the top level gets progress 0.
							_m_levelNextProgress = 100 - 100 * (l[i + 1] - _m_rating) / (l[i + 1] - l[i]);
						} else {
							_m_levelNextProgress = 0;
						}
						break;
					}
				}
				if (send) {
					eventSend(eventRating,
						this);
				}
			} }
		
		/// <summary>
		/// These setters discard their value; level data changes only through m_rating.
		/// </summary>
		public int m_level { get { return _m_level; }
			set { } }
		
		public int m_levelNext { get { return _m_levelNext; }
			set { } }
		
		public int m_levelNextProgress { get { return _m_levelNextProgress; }
			set { } }
		
		public int m_gender { get { return _m_gender; }
			set { 
				m_update[dataGender] = LGCommon.now();
				// Values outside 1 to 3 are stored as 3, so 0 or 5 both become 3.
				_m_gender = value < 1 || value > 3 ? 3 : value;
			} }
		
		public string m_birthday { get { return _m_birthday; }
			set {
				m_update[dataBirthday] = LGCommon.now();
				_m_birthday = value;
			} }
		
		public int m_language { get { return _m_language; }
			set { 
				m_update[dataLanguage] = LGCommon.now();
				_m_language = value;
			} }
		
		public int m_languageGeo { get { return _m_languageGeo; }
			set { 
				m_update[dataLanguageGeo] = LGCommon.now();
				_m_languageGeo = value;
			} }
		
		public int m_country { get { return _m_country; }
			set { 
				m_update[dataCountry] = LGCommon.now();
				_m_country = value;
			} }
		
		public int m_countryGeo { get { return _m_countryGeo; }
			set { 
				m_update[dataCountryGeo] = LGCommon.now();
				_m_countryGeo = value;
			} }
		
		public int m_cityGeo { get { return _m_cityGeo; }
			set { 
				m_update[dataCityGeo] = LGCommon.now();
				_m_cityGeo = value;
			} }
		
		/// <summary>
		/// Not tracked: this setter stamps no m_update slot.
		/// </summary>
		public string m_cityGeoName { get { return _m_cityGeoName; }
			set { 
				_m_cityGeoName = value;
			} }
		
		public int m_projectReg { get { return _m_projectReg; }
			set { 
				m_update[dataProjectReg] = LGCommon.now();
				_m_projectReg = value;
			} }
		
		public int m_projectAuth { get { return _m_projectAuth; }
			set { 
				m_update[dataProjectAuth] = LGCommon.now();
				_m_projectAuth = value;
			} }
		
		public int m_awardCount { get { return _m_awardCount; }
			set { 
				m_update[dataAwardCount] = LGCommon.now();
				_m_awardCount = value;
			} }
		
		public int m_gameCount { get { return _m_gameCount; }
			set { 
				m_update[dataGameCount] = LGCommon.now();
				_m_gameCount = value;
			} }
		
		public int m_giftCount { get { return _m_giftCount; }
			set {
				m_update[dataGiftCount] = LGCommon.now();
				_m_giftCount = value;
			} }
		
		/// <summary>
		/// Besides the stamp, this setter calls VELDETOUser.lgMe(), which registers the local user
		/// in storage if it is not there yet.
		/// </summary>
		public int m_photoCount { get { return _m_photoCount; }
			set { 
				m_update[dataPhotoCount] = LGCommon.now();
				_m_photoCount = value;
				VELDETOUser user1 = this;
				VELDETOUser user2 = VELDETOUser.lgMe();
			} }
		
		public int m_statCount { get { return _m_statCount; }
			set { 
				m_update[dataStatCount] = LGCommon.now();
				_m_statCount = value;
			} }
		
		public string m_name { get { return _m_name; }
			set { 
				m_update[dataName] = LGCommon.now();
				_m_name = value;
			} }
		
		public string m_city { get { return _m_city; }
			set { 
				m_update[dataCity] = LGCommon.now();
				_m_city = value;
			} }
		
		public string m_hobby { get { return _m_hobby; }
			set { 
				m_update[dataHobby] = LGCommon.now();
				_m_hobby = value;
			} }
		
		public string m_credo { get { return _m_credo; }
			set { 
				m_update[dataCredo] = LGCommon.now();
				_m_credo = value;
			} }
		
		public string m_meet { get { return _m_meet; }
			set { 
				m_update[dataMeet] = LGCommon.now();
				_m_meet = value;
			} }
		
		public string m_location { get { return _m_location; }
			set { 
				m_update[dataLocation] = LGCommon.now();
				_m_location = value;
			} }
		
		/// <summary>
		/// Assigning a list stamps dataAwardList and the award count; the list is stored by
		/// reference, so the value must be non-null.
		/// </summary>
		public List<VELDETOUserAward> 		m_awardList { get { return _m_awardList; }
			set {
				// The previous list is kept for merging only if the list was never loaded (stamp
				// -1), which is the case when awards were added locally through awardAdd before
				// the first full list arrived.
				List<VELDETOUserAward> before = m_update[dataAwardList] < 0 && _m_awardList != null ?
					_m_awardList : null;
				m_update[dataAwardList] = LGCommon.now();
				_m_awardList = value;
				if (before != null) {
					for (int i = 0; i < before.Count; i++) {
						VELDETOUserAward awardBefore = before[i];
						// An earlier award is dropped from the merge as soon as an award with the
						// same m_id appears in the new list.
						for (int j = 0; j < _m_awardList.Count && awardBefore != null; j++) {
							if (awardBefore.m_id == _m_awardList[j].m_id) {
								awardBefore = null;
							}
						}
						if (awardBefore != null) {
							// Earlier awards missing from the new list are inserted at the front
							// of the assigned list itself, so the caller's list object is
							// modified.
							_m_awardList.Insert(0, awardBefore);
						}
					}
				}
				m_update[dataAwardList] = LGCommon.now();
				_m_awardList = value;
				m_awardCount = _m_awardList.Count;
			} }
		
		/// <summary>
		/// Comma-joined award ids in list order, for example 3,7,12; empty when the list is null or
		/// empty.
		/// </summary>
		public string	awards( )
		{	if (m_awardList == null) {
				return "";
			}
			string s = "";
			for (int i = 0; i < m_awardList.Count; i++) {
				if (s.Length > 0) {
					s += ",";
				}
				s += m_awardList[i].m_id.ToString();
			}
			return s;
		}
		
		/// <summary>
		/// Builds awards from each child node and assigns them through m_awardList, so the merge,
		/// stamp and count update all apply.
		/// </summary>
		public void		setAwards( LGData asn )
		{	List<VELDETOUserAward> l = new List<VELDETOUserAward>(asn.nodeCount());
			for (int i = 0; i < asn.nodeCount(); i++) {
				VELDETOUserAward a = VELDETOUserAward.awardFromData(asn.node(i));
				l.Add(a);
			}
			m_awardList = l;
		}
		
		/// <summary>
		/// Created on first read, so lookups never see null; assigning a dictionary stamps
		/// dataAwardStat.
		/// </summary>
		public Dictionary<int, VELDETOUserAwardStat> 		m_awardStat { get { if (_m_awardStat == null) { _m_awardStat =
						new Dictionary<int, VELDETOUserAwardStat>(); } return _m_awardStat; }
			set {
				m_update[dataAwardStat] = LGCommon.now();
				_m_awardStat = value;
			} }
		
		/// <summary>
		/// Marks the award stats as freshly loaded without replacing the dictionary, for data
		/// updated in place.
		/// </summary>
		public void		awardStatUpdate( )
		{	m_update[dataAwardStat] = LGCommon.now();
		}
		
		/// <summary>
		/// Find-or-create by award id; negative ids return null, and new entries come from
		/// VELDETOUserAwardStat.lgAward and are stored.
		/// </summary>
		public VELDETOUserAwardStat		userAward( int id )
		{	if (id < 0) {
				return null;
			}
			VELDETOUserAwardStat stat = userAwardFind(id);
			if (stat == null) {
				stat = VELDETOUserAwardStat.lgAward(this, id);
				m_awardStat[id] = stat;
			}
			return stat;
		}
		
		public VELDETOUserAwardStat		userAwardFind( int id )
		{	if (!m_awardStat.ContainsKey(id)) {
				return null;
			}
			return m_awardStat[id];
		}
		
		/// <summary>
		/// When the id is already present the stored instance wins and is returned; the argument is
		/// returned only if it was added.
		/// </summary>
		public VELDETOUserAwardStat		userAwardAdd( VELDETOUserAwardStat a )
		{	if (!m_awardStat.ContainsKey(a.m_id)) {
				m_awardStat.Add(a.m_id, a);
			} else {
				return m_awardStat[a.m_id];
			}
			return a;
		}
		
		/// <summary>
		/// Calls clear on every stored stat but keeps the entries, so ids stay cached.
		/// </summary>
		public void		awardsClean( )
		{	foreach (int age in m_awardStat.Keys) {
				m_awardStat[age].clear();
			}
		}
		
		// the returning list is sorted from pride to shame
		public List<VELDETOUserAwardStat>	awardStats( )
		{	List<VELDETOUserAwardStat> l = new List<VELDETOUserAwardStat>();
			foreach (int age in m_awardStat.Keys) {
				if (m_awardStat[age].m_count != 0) {
					l.Add(m_awardStat[age]);
					m_awardStat[age].awardsAdded();
				}
			}
			l.Sort (delegate(VELDETOUserAwardStat x, VELDETOUserAwardStat y){
				return VELDETOUserAwardStat.Compare(x, y);
			});
			return l;
		}
		
		/// <summary>
		/// Same merge as m_awardList: gifts held before the first load that are missing by id from
		/// the new list are put at the front, then the count is refreshed; unlike the award setter
		/// there is no second assignment afterwards.
		/// </summary>
		public List<VELDETOUserGift> 		m_giftList { get { return _m_giftList; }
			set {
				List<VELDETOUserGift> before = m_update[dataGiftList] < 0 && _m_giftList != null ?
					_m_giftList : null;
				m_update[dataGiftList] = LGCommon.now();
				_m_giftList = value;
				if (before != null) {
					for (int i = 0; i < before.Count; i++) {
						VELDETOUserGift giftBefore = before[i];
						for (int j = 0; j < _m_giftList.Count && giftBefore != null; j++) {
							if (giftBefore.m_id == _m_giftList[j].m_id) {
								giftBefore = null;
							}
						}
						if (giftBefore != null) {
							_m_giftList.Insert(0, giftBefore);
						}
					}
				}
				m_giftCount = _m_giftList.Count;
			} }
		
		/// <summary>
		/// Comma-joined gift ids in list order, or empty when there is no list.
		/// </summary>
		public string	gifts( )
		{	if (m_giftList == null) {
				return "";
			}
			string s = "";
			for (int i = 0; i < m_giftList.Count; i++) {
				if (s.Length > 0) {
					s += ",";
				}
				s += m_giftList[i].m_id.ToString();
			}
			return s;
		}
		
		/// <summary>
		/// Builds gifts from each child node via giftFromData and assigns them through m_giftList
		/// so merging, stamping and counting apply.
		/// </summary>
		public void		setGifts( LGData gsn )
		{	List<VELDETOUserGift> l = new List<VELDETOUserGift>(gsn.nodeCount());
			for (int i = 0; i < gsn.nodeCount(); i++) {
				VELDETOUserGift g = VELDETOUserGift.giftFromData(gsn.node(i));
				l.Add(g);
			}
			m_giftList = l;
		}
		
		/// <summary>
		/// Lazily created like m_awardStat; assignment stamps dataGiftStat.
		/// </summary>
		public Dictionary<int, VELDETOUserGiftStat> 		m_giftStat { get { if (_m_giftStat == null) { _m_giftStat =
						new Dictionary<int, VELDETOUserGiftStat>(); } return _m_giftStat; }
			set {
				m_update[dataGiftStat] = LGCommon.now();
				_m_giftStat = value;
			} }
				
		public void		giftStatUpdate( )
		{	m_update[dataGiftStat] = LGCommon.now();
		}
		
		/// <summary>
		/// Unlike userAward, ids below 1 return null, so gift id 0 is never cached.
		/// </summary>
		public VELDETOUserGiftStat		userGift( int id )
		{	if (id < 1) {
				return null;
			}
			VELDETOUserGiftStat stat = userGiftFind(id);
			if (stat == null) {
				stat = VELDETOUserGiftStat.lgGift(this, id);
				m_giftStat[id] = stat;
			}
			return stat;
		}
		
		public VELDETOUserGiftStat		userGiftFind( int id )
		{	if (!m_giftStat.ContainsKey(id)) {
				return null;
			}
			return m_giftStat[id];
		}
		
		/// <summary>
		/// Keeps the first instance stored for an id and returns it; only a new id adds the
		/// argument.
		/// </summary>
		public VELDETOUserGiftStat		userGiftAdd( VELDETOUserGiftStat a )
		{	if (!m_giftStat.ContainsKey(a.m_id)) {
				m_giftStat.Add(a.m_id, a); // add the stat of gifts
			} else {
				return m_giftStat[a.m_id];
			}
			return a;
		}
		
		
		// reset counts out of all gifts
		public void		giftsClean( )
		{	foreach (int age in m_giftStat.Keys) {
				m_giftStat[age].clear();
			}
		}
		
		// the returning list is sorted from pride to shame
		public List<VELDETOUserGiftStat>	giftStats( )
		{	List<VELDETOUserGiftStat> l = new List<VELDETOUserGiftStat>();
			foreach (int age in m_giftStat.Keys) {
				if (m_giftStat[age].m_count != 0) {
					l.Add(m_giftStat[age]);
					m_giftStat[age].giftsAdded();
				}
			}
			l.Sort (delegate(VELDETOUserGiftStat x, VELDETOUserGiftStat y){
				return VELDETOUserGiftStat.Compare(x, y);
			});
			return l;
		}
		
		
		
		
		
		
		/// <summary>
		/// Plain replacement with a stamp; the present list is not created lazily and may be null.
		/// </summary>
		public List<VELDETOGift> 		m_presentList { get { return _m_presentList; }
			set {
				m_update[dataPresentList] = LGCommon.now();
				_m_presentList = value;
			} }
		
		/// <summary>
		/// Created empty on first read, which is why the photo methods can use it without null
		/// checks; assigning requires a non-null list because its count is read.
		/// </summary>
		public List<VELDETOUserPhoto> 	m_photoList { get { if (_m_photoList == null) { _m_photoList = new List<VELDETOUserPhoto>(); } return _m_photoList; }
			set {
				m_update[dataPhotoList] = LGCommon.now();
				_m_photoList = value;
				m_photoCount = _m_photoList.Count;
			} }
		
		/// <summary>
		/// Lazily created per-game stat cache used by stat(); assigning a dictionary stamps
		/// dataStatList.
		/// </summary>
		public Dictionary<int, VELDETOUserStat> 		m_statList { get { if (_m_statList == null) {
						_m_statList = new Dictionary<int, VELDETOUserStat>(); } return _m_statList; }
			set {
				m_update[dataStatList] = LGCommon.now();
				_m_statList = value;
			} }
		
		/// <summary>
		/// Builds a fresh dictionary: first a stat for every game name known to LGStorage, skipping
		/// those whose id maps to 0, then values from each data node, which replace or add by game
		/// id.
		/// </summary>
		public void	setStat( LGData games )
		{	Dictionary<int, VELDETOUserStat> sl = new Dictionary<int, VELDETOUserStat>();
			foreach (string g in LGStorage.games()) {
				VELDETOUserStat stat = VELDETOUserStat.lgStat(m_id, LGConfig.gameId(g));
				if (stat.m_gameId != 0) {
					sl.Add(stat.m_gameId, stat);
				}
			}
			for (int i = 0; i < games.nodeCount(); i++) {
				LGData sln = games.node(i);
				VELDETOUserStat stat = VELDETOUserStat.lgStat(m_id, sln.attrInt("game"));
				// The fun attribute feeds m_rate, which rate() and rateStar read.
				stat.m_rate = sln.attrDouble("fun");
				stat.m_exp = sln.attrDouble("exp");
				stat.m_profit = sln.attrDouble("profit");
				stat.m_win = sln.attrInt("win");
				stat.m_draw = sln.attrInt("draw");
				stat.m_lose = sln.attrInt("loss");
				if (sl.ContainsKey(stat.m_gameId)) {
					sl[stat.m_gameId] = stat;
				} else {
					sl.Add(stat.m_gameId, stat);
				}
			}
			// Assigning through the property stamps dataStatList; the old dictionary is dropped.
			m_statList = sl;
		}
		
		/// <summary>
		/// Lazily created game stat dictionary; assignment stamps dataGameStatList, and
		/// gameStatUpdate stamps it without replacing the dictionary.
		/// </summary>
		public Dictionary<int, VELDETOUserGameStat> 		m_gameStat { get { if (_m_gameStat == null) { _m_gameStat =
						new Dictionary<int, VELDETOUserGameStat>(); } return _m_gameStat; }
			set {
				m_update[dataGameStatList] = LGCommon.now();
				_m_gameStat = value;
			} }
		
		public void		gameStatUpdate( )
		{	m_update[dataGameStatList] = LGCommon.now();
		}
		
		/// <summary>
		/// Find-or-create by id with VELDETOUserGameStat.lgGame; negative ids return null.
		/// </summary>
		public VELDETOUserGameStat	userGame( int id )
		{	if (id < 0) {
				return null;
			}
			VELDETOUserGameStat stat = userGameFind(id);
			if (stat == null) {
				stat = VELDETOUserGameStat.lgGame(this, id);
				m_gameStat[id] = stat;
			}
			return stat;
		}
		
		public VELDETOUserGameStat	userGameFind( int id )
		{	if (!m_gameStat.ContainsKey(id)) {
				return null;
			}
			return m_gameStat[id];
		}
		
		/// <summary>
		/// Returns the stored instance when the id exists, otherwise adds and returns the argument.
		/// </summary>
		public VELDETOUserGameStat	userGameAdd( VELDETOUserGameStat a )
		{	if (!m_gameStat.ContainsKey(a.m_id)) {
				m_gameStat.Add(a.m_id, a);
			} else {
				return m_gameStat[a.m_id];
			}
			return a;
		}
		
		// reset counts of all games
		public void	gamesClean()
		{	foreach (int id in m_gameStat.Keys) {
				m_gameStat[id].clear();
			}
		}
		
		// the returning list is sorted from pride to shame
		public List<VELDETOUserGameStat>	gameStats( int gameid )
		{	List<VELDETOUserGameStat> l = new List<VELDETOUserGameStat>();
			foreach (int id in m_gameStat.Keys) {
				l.Add(m_gameStat[id]);
			}
			l.Sort (delegate(VELDETOUserGameStat x, VELDETOUserGameStat y){
				return VELDETOUserGameStat.Compare(x, y, gameid);
			});
			return l;
		}
		
		/// <summary>
		/// Lazily created per-game history cache filled by history(); assigning stamps dataHistory.
		/// </summary>
		public Dictionary<int, VELDETOUserHistory> 		m_historyList { get { if (_m_historyList == null) {
						_m_historyList = new Dictionary<int, VELDETOUserHistory>(); } return _m_historyList; }
			set {
				m_update[dataHistory] = LGCommon.now();
				_m_historyList = value;
			} }
		
		/// <summary>
		/// Lazily created like the history list; assigning stamps dataGamePersonal.
		/// </summary>
		public Dictionary<int, VELDETOUserHistory> 		m_gamePersonalList { get { if (_m_gamePersonalList == null) {
						_m_gamePersonalList = new Dictionary<int, VELDETOUserHistory>(); } return _m_gamePersonalList; }
			set {
				m_update[dataGamePersonal] = LGCommon.now();
				_m_gamePersonalList = value;
			} }
		
		/// <summary>
		/// Goes through the m_rating setter, so level data is recomputed and eventRating fires on a
		/// change.
		/// </summary>
		public void setRating( int rating )
		{	m_rating = rating;
		}
		
		/// <summary>
		/// Forwards the result to this game's cached stat with 0.0 as the third argument; the game
		/// id must be at least 1 for stat to return a value.
		/// </summary>
		public void setGameResult( int gameId, int gameResult, double gameRating )
		{	stat(gameId).update(gameResult, gameRating, 0.0);
		}
		
		/// <summary>
		/// Reads star thresholds from child nodes named game; other nodes are skipped.
		/// </summary>
		public void setStars( LGData data )
		{	for (int i = 0; i < data.nodeCount(); i++) {
				LGData	dataNode = data.node(i);
				if (dataNode.name() != "game") {
					continue;
				}
				int gameId = dataNode.attrInt("id");
				VELDETOUserStat stat = this.stat(gameId);
				// Thresholds are filled only while the silver dictionary is empty, so the first
				// data received for a game is kept and later calls leave it alone.
				if (stat.m_silver.Count == 0) {
					if (dataNode.isAttr("silver")) {
						// The attribute holds key:value pairs separated by semicolons, for example
						// 1:10;2:20;3:30 gives keys 1 to 3; pieces without exactly one colon are
						// skipped.
						string[] ss = dataNode.attrStr("silver").Split(';');
						foreach (string s in ss) {
							string[] sss = s.Split(':');
							if (sss.Length != 2) {
								continue;
							}
							stat.m_silver.Add(LGCommon.stringToInt(sss[0]), LGCommon.stringToDouble(sss[1]));
						}
					}
					if (dataNode.isAttr("gold")) {
						string[] ss = dataNode.attrStr("gold").Split(';');
						foreach (string s in ss) {
							string[] sss = s.Split(':');
							if (sss.Length != 2) {
								continue;
							}
							stat.m_gold.Add(LGCommon.stringToInt(sss[0]), LGCommon.stringToDouble(sss[1]));
						}
					}
					// The top value is updated only in the same first-fill case as the thresholds.
					stat.m_top = dataNode.attrStr("top");
				}
			}
		}
		
		/// <summary>
		/// Each query method forwards this user's id to the storage request of the matching kind;
		/// this class only starts the request.
		/// </summary>
		public void queryMinimal()
		{
			LGApplication.app().storage().userMinimal(m_id);
		}
		
		public void queryShort()
		{
			LGApplication.app().storage().userShort(m_id);
		}
		
		public void queryCommon()
		{
			LGApplication.app().storage().userCommon(m_id);
		}
		
		public void queryStat()
		{
			LGApplication.app().storage().userStat(m_id);
		}
		
		public void queryGameStat()
		{
			LGApplication.app().storage().userGameStat(m_id);
		}
		
		public void queryGamePersonal()
		{
			LGApplication.app().storage().userGamePersonal(m_id);
		}
		
		public void queryHistory()
		{
			LGApplication.app().storage().userHistory(m_id);
		}
		
		public void queryLocation()
		{
			LGApplication.app().storage().userLocation(m_id);
		}
		
		public void queryAwards()
		{
			LGApplication.app().storage().userAwardList(m_id);
		}
		
		public void queryAwardStat()
		{
			LGApplication.app().storage().userAwardStat(m_id);
		}
		
		public void queryGifts()
		{
			LGApplication.app().storage().userGiftList(m_id);
		}
		
		public void queryGiftStat()
		{
			LGApplication.app().storage().userGiftStat(m_id);
		}
		
		public void queryAlbum()
		{
			LGApplication.app().storage().userPhotoList(m_id);
		}
	}
}
