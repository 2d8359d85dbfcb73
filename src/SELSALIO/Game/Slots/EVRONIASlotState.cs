/*
 * Tracks the slot's current phase by listening to spin, animation and gamble events, and offers
 * query methods for it. The last constructed instance becomes the static one returned by state(),
 * and constructing another first drops the earlier one's subscriptions. A spin enters Stopping
 * only once both the spin result and the result-wait event have arrived, in either order, and
 * eStopping is then announced at the end of the frame. Win or lose stops, the passive animation,
 * and the start and end of a gamble each set the phase directly.
 */
using System.Collections;
using UnityEngine;
using SELSALIO.Common;
using SELSALIO.Common.Events;

//---------------------------------------------------------

namespace SELSALIO.Game.Slots
{
//---------------------------------------------------------
public class EVRONIASlotState: EVRONIAObject {
 /// <summary>
 /// Phases of a spin cycle. The phase is None until the first spin, and AfterGambleOrBonus after a
 /// gamble end or a match-three gamble result.
 /// </summary>
 public enum State {
  None,
  Spin,
  Stopping,
  AnimActive,
  AnimPassive,
  WinNone,
  Gamble,
  AfterGambleOrBonus
 }
 public State        m_state;
 protected static    EVRONIASlotState m_this;

public        EVRONIASlotState() {
              // Removes the old instance's handlers so that two instances never react to the same
              // events.
              if(m_this!=null) {
               m_this.clear();
              }
              m_state = State.None;
              m_this = this;
              m_isStopping = false;
              m_isSpinResult = false;
              }

public        static EVRONIASlotState state() {return m_this;}



//----------------------------
protected override void  onCreate()
                         {
                         eventSign(LGES.eSpinStart, onSpinStart);
                         eventSign(LGES.eSpinResultWait, onResultWait);
                         eventSign(LGES.eSpinResult, onSpinResult);
                         eventSign(LGES.eSpinStopWin, onSpinStopWin);
                         eventSign(LGES.eSpinStopLose, onSpinStopLose);
                         eventSign(LGES.eAnimPassive, onAnimPassive);
                         eventSign(LGES.eGambleStart, onGambleStart);
                         eventSign(LGES.eGambleEnd, onGambleEnd);
                         // A match-three gamble result ends a gamble the same way eGambleEnd does.
                         eventSign(LGES.eMatch3GambleResult, onGambleEnd);
                         }

public         void     clear() {
                        eventUnsign(LGES.eSpinStart, onSpinStart);
                        eventUnsign(LGES.eSpinResultWait, onResultWait);
                        eventUnsign(LGES.eSpinResult, onSpinResult);
                        eventUnsign(LGES.eSpinStopWin, onSpinStopWin);
                        eventUnsign(LGES.eSpinStopLose, onSpinStopLose);
                        eventUnsign(LGES.eAnimPassive, onAnimPassive);
                        eventUnsign(LGES.eGambleStart, onGambleStart);
                        eventUnsign(LGES.eGambleEnd, onGambleEnd);
                        eventUnsign(LGES.eMatch3GambleResult, onGambleEnd);
                        }
//----------------------------
protected void onSpinStart(LGEvent e)
                         {
                         // Both flags are reset so that events from an earlier spin can't trigger
                         // stopping.
                         m_isStopping = false;
                         m_isSpinResult = false;
                         m_state = State.Spin;
                         }

protected bool  m_isSpinResult;
protected void onSpinResult(LGEvent e)
                         {
                         m_isSpinResult = true;
                         // Whichever of the two events arrives second starts the coroutine; the
                         // first one only sets its own flag.
                         if( m_isStopping ) StartCoroutine(stoppingCoroutine());
                         }

public IEnumerator stoppingCoroutine()
                         {
                         // The state change and eStopping happen at the end of the frame, not
                         // inside the event handler.
                         yield return new WaitForEndOfFrame();
                         m_state = State.Stopping;
                         eventSend(LGES.eStopping, true, 0);
                         }

protected bool  m_isStopping;
protected void onResultWait(LGEvent e)
                         {
                         m_isStopping = true;
                         if( m_isSpinResult ) StartCoroutine(stoppingCoroutine());
                         }

protected void onSpinStopWin(LGEvent e)
                         {
                         m_state = State.AnimActive;
                         }

protected void onSpinStopLose(LGEvent e)
                         {
                         m_state = State.WinNone;
                         }

protected void onAnimPassive(LGEvent e)
                         {
                         m_state = State.AnimPassive;
                         }

protected void onGambleStart(LGEvent e)
                         {
                         m_state = State.Gamble;                          
                         }
 
protected void onGambleEnd(LGEvent e)
                         {
                         m_state = State.AfterGambleOrBonus;                          
                         }


public         bool      isSpin() {return m_state==State.Spin;}
public         bool      isStopping() {return m_state==State.Stopping;}
/// <summary>
/// True in either of the two phases while the reels are still moving.
/// </summary>
public         bool      isSpinOrStopping() {return m_state == State.Spin || m_state == State.Stopping;}
public         bool      isAnimActive() {return m_state==State.AnimActive;}
public         bool      isAnimPassive() {return m_state==State.AnimPassive;}
public         bool      isWinNone() {return m_state==State.WinNone;}
public         bool      isNone() {return m_state==State.None;}
public         bool      isGamble() {return m_state==State.Gamble;}
public         bool      isAfterGambleOrBonus() {return m_state==State.AfterGambleOrBonus;}
}
//---------------------------------------------------------
}
