/*
 * Defines numeric error codes as long constants grouped by range, and wraps one code in an object
 * whose id is that code. The constructors store the code through the inherited m_id property,
 * which also sets the string index to the code's digits, so an LGError can be keyed like any
 * VELDETOObject. isError and isNone test the stored id against zero. The static knownError tests a
 * raw code against a fixed list. Inside a group, declaration order does not always follow numeric
 * order.
 */
namespace SELSALIO.Common {
    public class LGError: VELDETOObject {
        /// <summary>
        /// Zero is the only code treated as no error: isError and isNone compare the stored id with
        /// the literal 0, not with a named constant.
        /// </summary>
        public const long  errorNone							= 0;
        /// <summary>
        /// Alias of errorNone with the same value, so either name can be compared against an id.
        /// </summary>
        public const long  None								= errorNone;
        public const long  errorUnknown							= 1;

        /// <summary>
        /// Session codes fill 10001 to 10020 in declaration order. Of these, knownError accepts
        /// only errorSessionConnection, errorSessionEmergency and errorSessionVersion.
        /// </summary>
        public const long  errorSessionConnection				= 10001;
        public const long  errorSessionCreate					= 10002;
        public const long  errorSessionRestore					= 10003;
        public const long  errorSessionRegister					= 10004;
        public const long  errorSessionLogon					= 10005;
        public const long  errorSessionLost						= 10006;
        public const long  errorSessionEmergency				= 10007;
        public const long  errorSessionVersion					= 10008;
        public const long  errorSessionSleep					= 10009;
        public const long  errorSessionSleepWhileWake			= 10010;
        public const long  errorSessionWake						= 10011;
        public const long  errorSessionLogonGuest				= 10012;
        public const long  errorSessionLogonQuick               = 10013;
        public const long  errorSessionLogonGamecenter			= 10014;
        public const long  errorSessionLogonGalvira           = 10015;
        public const long  errorSessionLogonLast                = 10016;
        public const long  errorSessionLogonExternal            = 10017;
        public const long  errorSessionLoginPassword            = 10018;
        public const long  errorSessionLogonKey                 = 10019;
        public const long  errorSessionNetwork					= 10020;

        /// <summary>
        /// A single code in the 10500s, outside the session range and absent from knownError's
        /// list.
        /// </summary>
        public const long  errorLocalizator						= 10501;

        /// <summary>
        /// User codes fill 11001 to 11015, and knownError accepts every one of them. It also
        /// accepts 11016, which has no named constant here.
        /// </summary>
        public const long  errorUserPasswordRemind				= 11001;
        public const long  errorUserLogon						= 11002;
        public const long  errorUserLogout						= 11003;
        public const long  errorUserRegister					= 11004;
        public const long  errorUserBalanceLoad					= 11005;
        public const long  errorUserProfileLoad					= 11006;
        public const long  errorUserProfileSave					= 11007;
        public const long  errorUserAvatarChange				= 11008;
        public const long  errorUserPermission					= 11009;
        public const long  errorUserChatBan						= 11010;
        public const long  errorUserBlock						= 11011;
        public const long  errorUserKill						= 11012;
        public const long  errorUserDrop						= 11013;
        public const long  errorUserTimeout						= 11014;
        public const long  errorUserPhotoUpload					= 11015;

        /// <summary>
        /// Both bank codes are in knownError's list, along with 12003, which is not named here.
        /// </summary>
        public const long  errorBankgetList						= 12001;
        public const long  errorBankgetListOffline				= 12002;

        /// <summary>
        /// Not in knownError's list, so knownError(errorTargetShowFailed) returns false.
        /// </summary>
        public const long  errorTargetShowFailed				= 13001;


    	/// <summary>
    	/// This group runs from 15000 to 15010, and none of its codes is in knownError's list.
    	/// </summary>
    	public const long  errorGameCenterUnknown				= 15000;
    	public const long  errorGameCenterUserCancel			= 15001;
    	public const long  errorGameCenterDeviceCancel			= 15002;
    	public const long  errorGameCenterItunesCancel			= 15003;
    	public const long  errorGameCenterNoPhoto				= 15004;
    	public const long  errorGameCenterNoFriends				= 15005;
    	public const long  errorGameCenterForbidden				= 15006;
    	public const long  errorGameCenterScoreNotSent			= 15007;
    	public const long  errorGameCenterAchievementNotSent		= 15008;
    	public const long  errorGameCenterNoLeaderBoards			= 15009;
    	public const long  errorGameCenterNoAchievements			= 15010;

        /// <summary>
        /// Table codes share the 20000s with the version and game-support codes. knownError accepts
        /// the whole run 20001 to 20008, counting 20003, 20004, 20006 and 20007, which have no
        /// names here.
        /// </summary>
        public const long  errorTableCreate						= 20001;
        public const long  errorTableJoin						= 20002;
        public const long  errorServerVersionMismatch			= 20005;
        public const long  errorNotImplementedGame				= 20008;
        /// <summary>
        /// Declared with the table codes but numerically far outside the 20000s, so a check on that
        /// range would miss it; knownError does not list it.
        /// </summary>
        public const long  errorTableQuick						= 101128;

        /// <summary>
        /// The only code in the 30000s; knownError does not list it.
        /// </summary>
        public const long  errorStateMachineTimeout				= 30001;


	// Games...
        // common
        public const long  errorGameUnknown						= 9001001;
        /// <summary>
        /// Common game codes run from 9001001, errorGameUnknown declared just above, to 9001028. Of
        /// these, knownError accepts only errorGameNotEnoughMoney, 9001005.
        /// </summary>
        public const long  errorGameNotImplemented				= 9001002;
        public const long  errorGameUnknownCommand				= 9001003;
        public const long  errorGamePlayerNull					= 9001004;
        public const long  errorGameNotEnoughMoney				= 9001005;
        public const long  errorGameIncorrectGameLogId			= 9001006;
        public const long  errorGameGameResultSave				= 9001007;
        public const long  errorGameTurnMakeCommand				= 9001008;
        public const long  errorGameInitMakeCommand				= 9001009;
        public const long  errorGameIncorrectReplaceUser		= 9001010;
        public const long  errorGamePlaceCommand				= 9001011;
        public const long  errorGameNoEmptyPlaces				= 9001012;
        public const long  errorGameOccupiedPlace				= 9001013;
        public const long  errorGameIncorrectPlaceId			= 9001014;
        public const long  errorGameLeaveWrongPlace				= 9001015;
        public const long  errorGameNonOccupiedPlace			= 9001016;
        public const long  errorGameCantLeaveSinglePlace		= 9001017;
        public const long  errorGameNotYourPlace				= 9001018;
        public const long  errorGameIncorrectOptions			= 9001019;
        public const long  errorGameIncorrectConvention			= 9001020;
        public const long  errorGameWaiterToPlayer				= 9001021;
        public const long  errorGameWaiterToWatcher				= 9001022;
        public const long  errorGamePlayerToWatcher				= 9001023;
        public const long  errorGameWatcherToPlayer				= 9001024;
        public const long  errorGameNoUsers						= 9001025;
        public const long  errorGameIncorrectSaveData			= 9001026;
        public const long  errorGameIncorrectCommand			= 9001027;
        public const long  errorGameIncorrectVersion			= 9001028;

        // game process
        public const long  errorGameNotUserWait					= 9002002;
        /// <summary>
        /// Game-process codes span 9002002 to 9002031. knownError also accepts 9002032, one past
        /// the last named code, which has no constant.
        /// </summary>
        public const long  errorGameNotGameWait					= 9002003;
        public const long  errorGameGameIsNotRunning			= 9002004;
        public const long  errorGameNotRoundWait				= 9002005;
        public const long  errorGameNotRoundInit				= 9002006;
        public const long  errorGameNotRoundRun					= 9002007;
        public const long  errorGameNotYourTurn					= 9002025;
        public const long  errorGameRemakeTurn					= 9002026;
        public const long  errorGameOneActionPerTurn			= 9002027;
        public const long  errorGameTurnCanceled				= 9002028;
        public const long  errorGameTurnNonTimely				= 9002029;
        public const long  errorGameConventionAlreadyApplied    = 9002030;
        /// <summary>
        /// The offer codes from here to errorGameSelfDecline take 9002008 to 9002024, numerically
        /// before the turn codes declared above them. All comparisons use values, so declaration
        /// order has no effect.
        /// </summary>
        public const long  errorGameNotSurrenderOffer			= 9002008;
        public const long  errorGameMultipleSurrender			= 9002009;
        public const long  errorGameSurrenderExpired			= 9002010;
        public const long  errorGameSurrenderForbidden			= 9002011;
        public const long  errorGameNotDrawOffer				= 9002012;
        public const long  errorGameMultipleDraw				= 9002013;
        public const long  errorGameDrawExpired					= 9002014;
        public const long  errorGameDrawForbidden				= 9002015;
        public const long  errorGameNotExitOffer				= 9002016;
        public const long  errorGameMultipleExit				= 9002017;
        public const long  errorGameExitExpired					= 9002018;
        public const long  errorGameExitForbidden				= 9002019;
        public const long  errorGameNotFinishOffer				= 9002020;
        public const long  errorGameMultipleFinish				= 9002021;
        public const long  errorGameFinishExpired				= 9002022;
        public const long  errorGameFinishForbidden				= 9002023;
        public const long  errorGameSelfDecline					= 9002024;
        public const long  errorGameCantVote                    = 9002031;

        // voting
        public const long  errorGameVotingIncorrectSuggestion	= 9011001;
        /// <summary>
        /// Voting codes, starting with errorGameVotingIncorrectSuggestion above, run 9011001 to
        /// 9011010 and are absent from knownError's list.
        /// </summary>
        public const long  errorGameVotingIncorrectSubject		= 9011002;
        public const long  errorGameVotingAlreadyActivated		= 9011003;
        public const long  errorGameVotingNotActivated			= 9011004;
        public const long  errorGameVotingNotInvolved			= 9011005;
        public const long  errorGameVotingAlreadyVoted			= 9011006;
        public const long  errorGameVotingTimeIsUp				= 9011007;
        public const long  errorGameVotingIncorrectVotingType	= 9011008;
        public const long  errorGameVotingAlreadyClosed			= 9011009;
        public const long  errorGameVotingNotCreator			= 9011010;

    	/// <summary>
    	/// Codes in the 9100000s; neither is in knownError's list.
    	/// </summary>
    	public const long  errorGameCantBeginGame				= 9100001;
    	public const long  errorGameCantBeginRound				= 9100002;


        /// <summary>
        /// The base constructor runs first and sets id 0 and then key "", which leaves the index
        /// empty. Setting m_id here again rewrites the index to "0".
        /// </summary>
        public LGError() {
            m_id = 0;
        }

        /// <summary>
        /// Stores the code through m_id, so new LGError(10006) gets id 10006 and index "10006".
        /// </summary>
        public LGError(int eid) {
            m_id = eid;
        }

        /// <summary>
        /// Narrows the code to int before storing it. Every code declared in this class fits in
        /// int; the largest is 9100002.
        /// </summary>
        public LGError(long eid) {
            m_id = (int)eid;
        }

        /// <summary>
        /// True for any nonzero id, including negative values and codes with no named constant.
        /// </summary>
        public bool isError() {
            return m_id != 0 ? true : false;
        }

        /// <summary>
        /// Exact complement of isError: true only when the id is 0.
        /// </summary>
        public bool isNone() {
            return m_id == 0 ? true : false;
        }

        /// <summary>
        /// Tests membership in a fixed list rather than in ranges. For example, errorUserTimeout
        /// (11014) returns true, errorSessionLost (10006) returns false, and errorNone returns
        /// false. It takes a raw long, so it can be called on a code before any LGError is built
        /// from it.
        /// </summary>
        public static bool knownError(long error) {
            return  error == errorSessionConnection ||
                    error == errorSessionEmergency ||
                    error == errorSessionVersion ||
                    error == errorUserPasswordRemind ||
                    error == errorUserLogon ||
                    error == errorUserLogout ||
                    error == errorUserRegister ||
                    error == errorUserBalanceLoad ||
                    error == errorUserProfileLoad ||
                    error == errorUserProfileSave ||
                    error == errorUserAvatarChange ||
                    error == errorUserPermission ||
                    error == errorUserChatBan ||
                    error == errorUserBlock ||
                    error == errorUserKill ||
                    error == errorUserDrop ||
                    error == errorUserTimeout ||
                    error == errorUserPhotoUpload ||
                    error == 11016 ||
                    error == errorBankgetList ||
                    error == errorBankgetListOffline ||
                    error == 12003 ||
                    error == errorTableCreate ||
                    error == errorTableJoin ||	
                    error == 20003 ||
                    error == 20004 ||	
                    error == errorServerVersionMismatch ||
                    error == 20006 ||
                    error == 20007 ||	
                    error == errorNotImplementedGame ||
                    error == errorGameNotEnoughMoney ||
                    error == 9002032 
            ? true : false;
        }
    }
}
