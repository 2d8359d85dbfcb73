/*
 * Draws a horizontal strength gauge that follows hit-strength events but takes no input. On
 * creation it reads the allowed strength range from m_context, draws the gauge at the minimum, and
 * subscribes to three billiards events, which onRetire unsubscribes again. Strength events resize
 * the bg and scale bars as a percentage of m_size: the local value is drawn at full opacity and
 * the other side's value at 0.4 alpha. A ball-move event dims the bars a tenth of a second later.
 */
using SELSALIO.Common;
using SELSALIO.Common.Events;
using UnityEngine;

namespace SELSALIO.Game.Billiards
{
    public class EVRONIAKiyIndicator : EVRONIAObject
    {
        [Space]
        [Header("offset of zero point relative to edge of image in %")]
        [SerializeField]
        private float m_offset = 1f;
        [SerializeField]
        protected RectTransform m_bg;
        [SerializeField]
        protected RectTransform m_scale;
        [SerializeField]
        protected RectTransform m_min;
        [SerializeField]
        protected UnityEngine.UI.Image m_max;
        [Space]
        protected int m_strengthMin = 6;
        protected int m_strengthMax = 100;
        [SerializeField]
        protected RectTransform m_kiy;
        [SerializeField]
        protected float m_size;

        protected override void onCreate()
        {
            base.onCreate();

            // m_context must hold a boxed Vector2Int whose x is the minimum strength and y the
            // maximum; any other value throws on the unboxing cast.
            m_strengthMin = ((Vector2Int)m_context).x;
            m_strengthMax = ((Vector2Int)m_context).y;

            hitSetMin();

            eventSign("/event/billiards/strength/set", onStrengthSet);
            eventSign("/event/billiards/strength/set/other", onStrengthSetOther);
            eventSign("/event/billiards/draw/ball/move", onBallMoveStart);
        }

        /// <summary>
        /// Removes the event subscriptions made in onCreate.
        /// </summary>
        protected override void onRetire()
        {
            eventUnsign("/event/billiards/strength/set", onStrengthSet);
            eventUnsign("/event/billiards/strength/set/other", onStrengthSetOther);
            eventUnsign("/event/billiards/draw/ball/move", onBallMoveStart);
        }

        protected void hitSet(int hit = -1, bool history = false)
        {
            if (hit >= 0)
            {
                // Width is m_size * (hit + m_offset) / 100. For example, m_size 400, m_offset 1
                // and hit 49 give 400 * 50 / 100 = 200. A negative hit keeps the current width.
                m_bg.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, m_size * (hit + m_offset) / 100);
                m_scale.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, m_size * (hit + m_offset) / 100);
            }

            if (history)
            {
                m_bg.GetComponent<UnityEngine.UI.Image>().setAlpha(0.4f);
                m_scale.GetComponent<UnityEngine.UI.Image>().setAlpha(0.4f);
            }
            else
            {
                m_bg.GetComponent<UnityEngine.UI.Image>().setAlpha(1f);
                m_scale.GetComponent<UnityEngine.UI.Image>().setAlpha(1f);
            }

            // For m_size 400, m_offset 1 and hit 49 this is 400 * (1 - 0.48) = 208.
            m_kiy.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, m_size * (1f - (hit - m_offset) / 100));
        }

        protected void hitSetMin(bool history = false)
        {
            // One below the minimum is the value drawn as no strength. With a minimum of 6 the
            // bars get hit 5, which is 400 * 6 / 100 = 24 wide, matching m_min.
            hitSet(m_strengthMin - 1, history);
            m_min.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, m_size * (m_strengthMin + m_offset - 1f) / 100);
            // The unusable top of the range is filled, and hidden entirely at 100. For example, a
            // maximum of 80 gives a fill of 0.2.
            m_max.fillAmount = 1f - (m_strengthMax / 100f);
            m_max.gameObject.SetActive(m_strengthMax < 100);
        }

        protected void onStrengthSet(LGEvent e)
        {
            // e.m_data must be a boxed int.
            int hit = (int)e.m_data;
            hitSet(hit);
        }

        protected void onStrengthSetOther(LGEvent e)
        {
            int hit = (int)e.m_data;
            hitSet(hit, true);
        }

        protected void afterHit()
        {
            hitSet(-1, true);
        }

        protected void onBallMoveStart(LGEvent e)
        {
            // Invoke finds afterHit by its name string, so renaming that method stops the delayed
            // dimming without a compile error.
            Invoke("afterHit", 0.1f);
        }
    }
}
