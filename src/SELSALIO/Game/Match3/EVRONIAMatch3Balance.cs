using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Common.Events;

namespace SELSALIO.Game.Match3
{
    /// <summary>
    /// Balance text of the match-3 window. "/event/m3/eBalancePlus" shows a new balance with the
    /// shrink and grow pulse, "/event/m3/eBalanceMinus" writes it at once. Both carry whole units.
    /// </summary>
    public class EVRONIAMatch3Balance : EVRONIAObject
    {
        protected LGWMatch3 m_match3;
        protected Text m_txtBalance;
        protected EVRONIAObject m_txtBalanceObj;
        protected Animator m_animator;
        protected long m_balance;

        protected override void onCreate()
        {
            base.onCreate();
            m_match3 = m_context as LGWMatch3;
            m_txtBalance = m_match3.m_tfBalance;
            m_txtBalanceObj = m_txtBalance != null ? m_txtBalance.GetComponent<EVRONIAObject>() : null;
            m_animator = GetComponent<Animator>();

            eventSign("/event/m3/eBalancePlus", onBalancePlus);
            eventSign("/event/m3/eBalanceMinus", onBalanceNoAnim);
        }

        protected override void onRetire()
        {
            eventUnsign("/event/m3/eBalancePlus", onBalancePlus);
            eventUnsign("/event/m3/eBalanceMinus", onBalanceNoAnim);
            base.onRetire();
        }

        protected void onBalanceNoAnim(LGEvent e)
        {
            m_balance = (long)e.m_data;
            textSet();
        }

        protected void onBalancePlus(LGEvent e)
        {
            m_balance = (long)e.m_data;
            // Without a tween object the value is only written.
            if (m_txtBalanceObj == null)
            {
                textSet();
                return;
            }
            if (m_animator != null)
                m_animator.Play("big", -1, 0);
            m_txtBalanceObj.scaleTo(0.7f, 0.7f, 0.2f, 0.2f, EVRONIATweenBase.Method.EaseInOut);
            m_txtBalanceObj.onScaleEnd = onDecreaseEnd;
        }

        // The new value is written at the smallest scale, then the text grows to 1.2 and settles at 1.
        protected void onDecreaseEnd(MonoBehaviour ob)
        {
            textSet();
            m_txtBalanceObj.scaleTo(1.2f, 1.2f, 0.2f, 0, EVRONIATweenBase.Method.EaseInOut);
            m_txtBalanceObj.onScaleEnd = onIncreaseEnd;
        }

        protected void onIncreaseEnd(MonoBehaviour ob)
        {
            m_txtBalanceObj.scaleTo(1, 1, 0.2f, 0, EVRONIATweenBase.Method.EaseInOut);
            m_txtBalanceObj.onScaleEnd = null;
        }

        protected void textSet()
        {
            if (m_txtBalance != null)
                m_txtBalance.text = m_match3.points(m_balance, true);
        }
    }
}
