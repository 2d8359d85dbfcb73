/*
 * Holds the string names of the slot events used with eventSign and eventSend, plus a small
 * logger. Names are path-like. Two constants, eAnimStart and eAnimStartBubble, share the same
 * string, so a handler on either one gets both. Log writes only in the editor or the WebGL player,
 * prefixes the time since startup and gathers every line in m_log. It copies that log to the
 * system clipboard at set points so the session log can be pasted.
 */
using UnityEngine;
using SELSALIO.Common;

namespace SELSALIO.Game.Slots
{
public class LGES
{
  public const string eBetChange = "/event/slot/bet/Change";
  public const string eBetLineChange = "/event/slot/bet/line/Change";

  public const string ePayTableShow = "/event/slot/paytable/show";
  public const string ePayTableHide = "/event/slot/paytable/hide";

  public const string eShowTextInfo = "/event/slot/show/text/info";

  public const string eJackpotLiteChange = "/event/slot/jackpot/lite/change";
  public const string eJackpotMegaChange = "/event/slot/jackpot/mega/change";
  public const string eJackpotChangeStop = "/event/slot/jackpot/change/stop";
  public const string eJackpotChangeContinue = "/event/slot/jackpot/change/continue";
  public const string eBalanceLessBet = "/event/slot/balance/less/bet";
  /// <summary>
  /// Sent with an optional string payload of "big" or "small", which the balance widget reads to
  /// choose its animation.
  /// </summary>
  public const string eBalanceFromServerShow = "/event/balance/server/show";
  public const string eBalanceMinusBet = "/event/balance/minus/bet";

  public const string eFreespinFirst = "/event/slot/freespin/first";
  public const string eFreespinResult = "/event/slot/freespin/result";


  /// <summary>
  /// Spin cycle events. EVRONIASlotState listens for eSpinStart, eSpinResultWait, eSpinResult,
  /// eSpinStopWin and eSpinStopLose, and it sends eStopping.
  /// </summary>
  public const string eSpinStart = "/event/slot/spin/Start";
  public const string ePlayReelSpin = "/event/slot/play/reel/spin";
  public const string eSpin = "/event/slot/spin/";
  public const string eSpinResult = "/event/slot/spin/rResult";
  public const string eSpinBetMinus = "/event/slot/spin/bet/minus";
  public const string eSpinWinPlus = "/event/slot/spin/win/plus";
  public const string eSpinResultWait = "/event/slot/spin/result/wait";
  public const string eStoppingDelay = "/event/slot/stopping/delay";
  public const string eStopping = "/event/slot/stopping";
  public const string eReelStop = "/event/slot/reel/stop";
  public const string eSpinStop = "/event/slot/spin/Stop";
  public const string eSpinStopWin = "/event/slot/spin/Stop/win";
  public const string eSpinStopLose = "/event/slot/spin/Stop/lose";
  public const string eAnimActive = "/event/slot/anim/active";
  public const string eAnimStart = "/event/slot/anim/start";
  public const string eAnimStartBubble = "/event/slot/anim/start";
  public const string eAnimStop = "/event/slot/anim/stop";
  public const string eAnimBigwin = "/event/slot/anim/bigwin";
  public const string eAnimBigwinEnd = "/event/slot/anim/bigwin/end";
  public const string eAnimPassive = "/event/slot/anim/passive";
  public const string eShowShadow = "/event/slot/anim/shadow";
  public const string eShowExpanding = "/event/slot/anim/expanding";
  public const string eLinesChange = "/event/slot/eLinesChange";
  public const string ePopupFreespinResult = "/event/slot/popup/feature/win";
  public const string ePopupBonusResult = "/event/slot/popup/bonus/win";
  public const string eBoosterAddAnim = "/event/slot/booster/add/anim";

  public const string eBonusTurnSend = "/event/slot/bonus/turn/send";
  public const string eBonusTurnOffer = "/event/slot/bonus/turn/offer";
  public const string eBonusTurnMake = "/event/slot/bonus/turn/make";
  public const string eTripletsCalcCount = "/event/slot/triplets/calc/count";
  public const string eFreeze = "/event/slot/bonus/freeze";
  public const string eFreezeOther = "/event/slot/bonus/freeze/other";
  public const string eFreezeEnd = "/event/slot/bonus/freeze/end";
  public const string eBonusReplaceAttempt = "/event/slot/bonus/replace/attempt";
  public const string eTurnOfferEnd = "/event/slot/turn/offer/end";
  public const string eBonusDataUpdate = "/event/slot/bonus/data/update";
  public const string eBonusStart = "/event/slot/bonus/start";
  /// <summary>
  /// EVRONIASlotState moves to Gamble on eGambleStart, and to AfterGambleOrBonus on eGambleEnd or
  /// eMatch3GambleResult.
  /// </summary>
  public const string eGambleStart = "/event/slot/gamble/start";
  public const string eMatch3BonusStart = "/event/slot/match3/bonus/start";
  public const string eBonusOrGambleInit = "/event/slot/bonus/gamble/init";
  public const string eBonusReplace = "/event/slot/bonus/replace";
  public const string eGambleReplace = "/event/slot/gamble/replace";
  public const string eGambleDiceVariant = "/event/slot/gamble/dice/variant";
  public const string eMatch3InitEnd = "/event/match3/match3/init";
  public const string eMatch3GambleResult = "/event/slot/match3/gamble/result";
  public const string eMatch3BonusResult = "/event/slot/match3/bonus/result";
  public const string eTurnMakeAfterBonusOrGamble = "/event/slot/turn_make/after/bonus/game";
  public const string eGambleEnd = "/event/slot/gamble/end";
  public const string eBonusEnd = "/event/slot/bonus/end";
  public const string eModelInitEnd = "/event/slot/model/init/end";
  public const string eScriptInitEnd = "/event/slot/script/init/end";
  public const string eBetSetFromServer = "/event/slot/bet/set/server";
  public const string eModelTriplet = "/event/slot/model/triplet";

  public const string eBonusAccumShow = "/event/slot/bonus/accum/show";
  public const string eBonusAccumUpdate = "/event/slot/bonus/accum/update";

  public const string eLevelSet = "/event/slot/level/set";
  public const string eLevelResult = "/event/slot/level/result";

  public const string eGreenGlowStart = "/event/slot/green/glow/start";
  public const string eRedGlowStart = "/event/slot/red/glow/start";
  public const string eBowlerBubblesBigStart = "/event/slot/bowler/buubles/big/start";



  /// <summary>
  /// Writes the editor flag, the debug-build flag and the platform to the log, and the last line
  /// shows whether the platform is WebGL.
  /// </summary>
  public static  void    LogTest()
                         {
                         LGCommon.log("LGES", "Application.isEditor="+Application.isEditor);
                         LGCommon.log("LGES", "Debug.isDebugBuild="+Debug.isDebugBuild);
                         LGCommon.log("LGES", "Application.platform="+Application.platform);
                         LGCommon.log("LGES", (Application.platform == RuntimePlatform.WebGLPlayer).ToString());
                         }
  /// <summary>
  /// Shared text of all lines that Log and LogWarning have written since startup.
  /// </summary>
  public static string m_log="";
  public static int    m_count=0;
  /// <summary>
  /// With copyInBuffer set, every call copies the log. Otherwise a copy happens on every tenth call
  /// or on any turn_offer or turn_make line.
  /// </summary>
  public static void Log(string str, bool copyInBuffer=false) {
    if (Application.isEditor || Application.platform == RuntimePlatform.WebGLPlayer) {
     str = Time.realtimeSinceStartup + "\t" + str;
     LGCommon.log("LGES", str);
     
     // Each line is added after a newline, so m_log starts with an empty line.
     m_log += "\n" + str;
     m_count++;
     // m_count counts all logged lines. The 10th, 20th and 30th calls copy, as does any call whose
     // text holds <turn_offer> or <turn_make>.
     if( copyInBuffer==false && (m_count%10 == 0 || (str.IndexOf("<turn_offer>") >= 0 || str.IndexOf("<turn_make>") >= 0)) )
      GUIUtility.systemCopyBuffer = m_log;
     if( copyInBuffer )
      GUIUtility.systemCopyBuffer = m_log;
    }
  }

  public static void LogWarning(string str) {
    // Runs only in the editor, not in WebGL, and copies the whole log to the clipboard on every
    // warning.
    if (Application.isEditor ) {
      str = Time.realtimeSinceStartup + "\t" + str;
      Debug.LogWarning(str);
      m_log += "\n" + str;
      GUIUtility.systemCopyBuffer = m_log;
    }
  }
}
}
