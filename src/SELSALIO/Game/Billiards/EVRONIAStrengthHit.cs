/*
 * Drives a vertical strength slider that the local player drags to set and play a shot. It draws
 * the same gauge parts as a horizontal indicator, but sizes them in pixels with m_offset added. It
 * also tracks turn state: the my-turn offer sets m_isTurn and m_turn, turn send clears them, and
 * activate tints the parts white or grey. Dragging passes whole strength steps to
 * m_kiyTable.strengthSet. Releasing at or above the minimum calls m_kiyTable.hit and greys the
 * slider.
 */
using UnityEngine;
using SELSALIO.Common.Events;
using UnityEngine.UI;
using SELSALIO.Common;
using UnityEngine.EventSystems;

namespace SELSALIO.Game.Billiards
{
    public class EVRONIAStrengthHit : EVRONIAObject, IDragHandler, IBeginDragHandler, IEndDragHandler
    {
        [Space]
        [UnityEngine.Header("offset of zero point relative to edge of image in pixels")]
        [SerializeField]
        protected float m_offset = 15f;
        [SerializeField]
        protected RectTransform m_bg;
        [SerializeField]
        protected RectTransform m_scale;
        [SerializeField]
        protected RectTransform m_min;
        [SerializeField]
        protected UnityEngine.UI.Image m_max;
        [SerializeField]
        protected RectTransform m_kiy;
        [SerializeField]
        protected float m_size;
        [SerializeField]
        public EVRONIAKiy m_kiyTable;
        [Space]
        [SerializeField]
        protected EVRONIABallMovement m_ballMovement;

        protected int m_strengthMin = 6;
        protected int m_strengthMax = 100;

        /// <summary>
        /// True from a my-turn offer until a turn send; onShowGame and onDrawHitEnd only reactivate
        /// while this is true and m_turn is set.
        /// </summary>
        protected bool m_isTurn;
        protected LGData m_turn;

        /// <summary>
        /// Float accumulator, so small pointer moves add up across drag events before rounding;
        /// m_kiyTable only ever receives whole numbers.
        /// </summary>
        protected float m_hitDrag;

        protected override void onCreate()
        {
            base.onCreate();

            m_strengthMin = ((Vector2Int)m_context).x;
            m_strengthMax = ((Vector2Int)m_context).y;

            hitSetMin();

            // Starts grey until a my-turn offer arrives.
            activate(false);

            eventSign("/event/billiards/strength/set", onStrengthSet);
            eventSign("/event/billiards/strength/set/other", onStrengthSetOther);
            eventSign("/event/billiards/draw/ball/move", onBallMoveStart);

            eventSign("/event/billiards/turn/offer/my", onTurnOfferMy);
            eventSign("/event/billiards/turn/send", onTurnSend);
            eventSign("/event/billiards/draw/hit/end", onDrawHitEnd);

            eventSign("/event/billiards/show/game", onShowGame);
            eventSign("/event/billiards/game/end", onGameEnd);
        }

        protected override void onRetire()
        {
            eventUnsign("/event/billiards/strength/set", onStrengthSet);
            eventUnsign("/event/billiards/strength/set/other", onStrengthSetOther);
            eventUnsign("/event/billiards/draw/ball/move", onBallMoveStart);

            eventUnsign("/event/billiards/turn/offer/my", onTurnOfferMy);
            eventUnsign("/event/billiards/turn/send", onTurnSend);
            eventUnsign("/event/billiards/draw/hit/end", onDrawHitEnd);

            eventUnsign("/event/billiards/show/game", onShowGame);
            eventUnsign("/event/billiards/game/end", onGameEnd);
        }

        /// <summary>
        /// With a true, the kiy part turns white and bg and scale turn white, or half-grey at 0.75
        /// alpha when beforeMyHit is set. With a false, everything turns grey and the kiy part
        /// stays opaque. Each part is null-checked, so unassigned references are skipped.
        /// </summary>
        protected void activate(bool a, bool beforeMyHit = false)
        {
            if (a)
            {
                if (m_kiy && m_kiy.GetComponent<UnityEngine.UI.Image>() != null)
                {
                    m_kiy.GetComponent<UnityEngine.UI.Image>().color = Color.white;
                }
                if (m_bg && m_bg.GetComponent<UnityEngine.UI.Image>() != null)
                {
                    m_bg.GetComponent<UnityEngine.UI.Image>().color = beforeMyHit ? new Color(.5f, .5f, .5f, .75f) : Color.white;
                }
                if (m_scale && m_scale.GetComponent<UnityEngine.UI.Image>() != null)
                {
                    m_scale.GetComponent<UnityEngine.UI.Image>().color = beforeMyHit ? new Color(.5f, .5f, .5f, .75f) : Color.white;
                }
            }
            else
            {
                if (m_kiy && m_kiy.GetComponent<UnityEngine.UI.Image>() != null)
                {
                    m_kiy.GetComponent<UnityEngine.UI.Image>().color = new Color(.5f, .5f, .5f, 1);
                }
                if (m_bg && m_bg.GetComponent<UnityEngine.UI.Image>() != null)
                {
                    m_bg.GetComponent<UnityEngine.UI.Image>().color = new Color(.5f, .5f, .5f, .75f);
                }
                if (m_scale && m_scale.GetComponent<UnityEngine.UI.Image>() != null)
                {
                    m_scale.GetComponent<UnityEngine.UI.Image>().color = new Color(.5f, .5f, .5f, .75f);
                }
            }
        }

        protected void onShowGame(LGEvent e)
        {
            // Restores full white only for a held turn whose id is positive.
            if (m_isTurn && m_turn != null && m_turn.attrInt("id") > 0)
            {
                activate(true);
            }
        }

        protected void onGameEnd(LGEvent e)
        {
            activate(false);
        }

        protected void onTurnOfferMy(LGEvent e)
        {
            // If e.m_data is not LGData, m_turn becomes null and the id check below throws, unless
            // the movement flag is set and the check is skipped.
            m_turn = e.m_data as LGData;
            m_isTurn = true;
            // While this flag is set, activation waits; onDrawHitEnd checks the held turn again
            // and activates then.
            if (!m_ballMovement.m_isDrawHitAnKiy &&
                m_turn.attrInt("id") > 0)
            {
                activate(true, true);
            }
        }

        protected void onTurnSend(LGEvent e)
        {
            m_isTurn = false;
            m_turn = null;
            activate(false);
        }

        protected void onDrawHitEnd(LGEvent e)
        {
            logMsg("EVRONIAStrengthHit onDrawHitEnd");
            // A held turn with id 0 or less leaves the tint unchanged; only having no turn at all
            // forces grey.
            if (m_isTurn && m_turn != null)
            {
                if (m_turn.attrInt("id") > 0)
                {
                    activate(true, true);
                }
            }
            else
            {
                activate(false);
            }
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            m_hitDrag = m_kiyTable.m_hit;
            // The drag starts from the current strength raised to the minimum. For example, a
            // current value of 0 with a minimum of 6 starts the drag at 6.
            if (m_kiyTable.m_hit < m_strengthMin)
            {
                m_hitDrag = m_strengthMin;
            }
        }

        public void OnDrag(PointerEventData eventData)
        {
            // y is negated, so dragging down raises strength, and m_size pixels span 200 units.
            // With m_size 300, a 15-pixel drag down adds 10.
            m_hitDrag += -eventData.delta.y / m_size * 200f;
            if (m_hitDrag < m_strengthMin)
            {
                // Below the minimum the value snaps to minimum - 1, the no-shot value drawn by
                // hitSetMin. A minimum of 6 gives 5. Above the maximum it is clamped to the
                // maximum.
                m_hitDrag = m_strengthMin - 1;
            }
            else if (m_hitDrag > m_strengthMax)
            {
                m_hitDrag = m_strengthMax;
            }

            // Skips strengthSet when the rounded value has not changed.
            if (Mathf.RoundToInt(m_hitDrag) == m_kiyTable.m_hit)
            {
                return;
            }

            m_kiyTable.strengthSet(Mathf.RoundToInt(m_hitDrag));
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            // Releasing at the no-shot value cancels without a hit and leaves the slider active.
            if (m_hitDrag >= m_strengthMin)
            {
                m_kiyTable.hit();

                activate(false);
            }
        }

        protected void hitSet(int hit = -1, bool history = false)
        {
            if (hit >= 0)
            {
                // Height is m_size * hit / 100 + m_offset. For example, m_size 300, hit 50 and
                // m_offset 15 give 165.
                m_bg.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, m_size * hit / 100f + m_offset);
                m_scale.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, m_size * hit / 100f + m_offset);
            }

            if (history)
            {
                m_bg.GetComponent<UnityEngine.UI.Image>().color = new Color(.5f, .5f, .5f, .7f);
                m_scale.GetComponent<UnityEngine.UI.Image>().color = new Color(.5f, .5f, .5f, .7f);
            }
            else
            {
                m_bg.GetComponent<UnityEngine.UI.Image>().color = Color.white;
                m_scale.GetComponent<UnityEngine.UI.Image>().color = Color.white;
            }

            // For the same numbers this is 300 * 0.5 + 15 = 165, so the bar and the kiy part
            // together span m_size + 2 * m_offset.
            m_kiy.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, m_size * (1 - hit / 100f) + m_offset);
        }

        protected void hitSetMin(bool history = false)
        {
            hitSet(m_strengthMin - 1, history);
            m_min.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, m_size * (m_strengthMin - 1) / 100f + m_offset);
            // A maximum of 80 fills 0.2 of the m_max image; at 100 the image is hidden.
            m_max.fillAmount = 1f - (m_strengthMax / 100f);
            m_max.gameObject.SetActive(m_strengthMax < 100);
        }

        protected void onStrengthSet(LGEvent e)
        {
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
            // Invoke finds afterHit by its name string, so renaming that method breaks the delayed
            // dimming silently.
            Invoke("afterHit", 0.1f);
        }
    }
}
