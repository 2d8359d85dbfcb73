/*
 * Animates the slot's balance text when the session balance changes or the server asks for the
 * balance to be shown. It gets the slot from its context, reads the text field from it, and
 * subscribes to its two events only when that text exists. Both paths pick an animator clip and
 * start a tween chain on the text: shrink and fade, then restore, then grow while the new balance
 * is written, then settle. m_prevBalance holds the balance seen at the last server show, so later
 * rises and drops can be told apart.
 */
using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Common;
using SELSALIO.Common.Events;

namespace SELSALIO.Game.Slots
{
  public class EVRONIASlotBalance: EVRONIAObject
  {
    Animator m_animator;
    Text m_txtBalance;
    EVRONIAObject m_txtBalanceObj;
    LGWSlotBase m_slot;
    long m_prevBalance;
    protected override void onCreate()
    {
      base.onCreate();
      m_animator = GetComponent<Animator>();
      m_slot = m_context as LGWSlotBase;
      m_prevBalance = 0;
      m_txtBalance = m_slot.m_txtBalance;
      m_txtBalanceObj = m_txtBalance != null ? m_txtBalance.GetComponent<EVRONIAObject>() : null;
      if (m_txtBalance != null)
      {
        eventSign(LGES.eBalanceFromServerShow, onBalanceFromServerShow);
        eventSign("/event/session/balance/update", onBalance);
      }
    }

    protected override void onRetire()
    {
      eventUnsign(LGES.eBalanceFromServerShow, onBalanceFromServerShow);
      eventUnsign("/event/session/balance/update", onBalance);
      base.onRetire();
    }

    protected void onBalance(LGEvent e)
    {
      // Reacts only when no spin, gamble or win animation is under way, and only when the balance
      // is above the last stored value; this handler does not update that value.
      if( m_slot.m_state.isNone() || m_slot.m_state.isAnimPassive()  || m_slot.m_state.isAfterGambleOrBonus()) {
       if( LGApplication.app().session().balance()>m_prevBalance) {
        m_animator.Play("big", -1, 0);
        if( m_txtBalanceObj != null)
         {
          m_txtBalanceObj.scaleTo(0.7f,0.7f,0.2f,0.2f, EVRONIATweenBase.Method.EaseInOut);
          m_txtBalanceObj.alphaTo(0.5f, 0.2f, 0.2f);
          m_txtBalanceObj.onScaleEnd=onDecreaseEnd;
         }
       }
      }
    }

    protected void onBalanceFromServerShow(LGEvent e)
    {
     string size = e.m_data as string;
     if( size==null) size="";
     balanceUpadate(size);
    }

    protected void balanceUpadate(string size="")
    {
      // Three-way choice. With a bet of 100, a win of 350 beats 300 and plays big, and a win of
      // 200 plays small. With no win, a balance below a positive earlier value just rewrites the
      // text.
      if( m_slot.win()>m_slot.betCurrent()*3f || size=="big")
       {
        m_animator.Play("big", -1, 0);
       }
      else if( m_slot.win()>0 || size=="small")
       {
        m_animator.Play("small", -1, 0);
       }
      else if( m_prevBalance>0 && m_prevBalance>LGApplication.app().session().balance() ) {
        // Integer division by 100 drops the last two digits, so 12345 shows as 123.
        m_txtBalance.text = VELDETOSlotUtil.points(LGApplication.app().session().balance()/100, true);
      }


      if (m_txtBalanceObj != null && m_slot.win()>0) {
        m_txtBalanceObj.scaleTo(0.7f,0.7f,0.2f,0.2f, EVRONIATweenBase.Method.EaseInOut);
        m_txtBalanceObj.alphaTo(0.5f, 0.2f, 0.2f);
        m_txtBalanceObj.onScaleEnd=onDecreaseEnd;
      } else if( m_txtBalanceObj != null ){
        if( size=="big" || size=="small") {
         m_txtBalanceObj.scaleTo(0.7f,0.7f,0.2f,0.2f, EVRONIATweenBase.Method.EaseInOut);
         m_txtBalanceObj.alphaTo(0.5f, 0.2f, 0.2f);
         m_txtBalanceObj.onScaleEnd=onDecreaseEnd;
        }
      }
      m_prevBalance = LGApplication.app().session().balance();
    }

    protected void onDecreaseEnd(MonoBehaviour ob)
    {
      // Second step of the chain: the text returns to full size. Each step hands over to the next
      // through onScaleEnd.
      m_txtBalanceObj.scaleTo(1,1,0.2f,0, EVRONIATweenBase.Method.EaseInOut);
      m_txtBalanceObj.alphaTo(0.1f, 0.2f, 0.2f);
      m_txtBalanceObj.onScaleEnd=onIncreaseEnd1;
    }

    protected void onIncreaseEnd1(MonoBehaviour ob)
    {
      m_txtBalanceObj.scaleTo(1.2f, 1.2f, 0.2f, 0, EVRONIATweenBase.Method.EaseInOut);
      m_txtBalanceObj.alphaTo(0.6f, 0.2f, 0.2f);
      m_txtBalanceObj.onScaleEnd = onIncreaseEnd2;
      // The new value is written while the text is small and faded, before the final grow.
      m_txtBalance.text = VELDETOSlotUtil.points(LGApplication.app().session().balance()/100, true);
    }

    protected void onIncreaseEnd2(MonoBehaviour ob)
    {
      m_txtBalanceObj.alphaTo(1.0f, 0.2f, 0);
      m_txtBalanceObj.scaleTo(1,1,0.2f,0, EVRONIATweenBase.Method.EaseInOut);
    }

  }
}
