/*
 * Aims the cue from pointer input on the table while the cue is in sighting mode
 * (m_kiy.m_isSight). A short tap inside the table's horizontal bounds points the cue at the tapped
 * spot through angleToPos. A drag rotates the cue step by step. OnBeginDrag records the start
 * point and angle, and each OnDrag turns the cue by the angle the pointer swept around it and then
 * moves the reference point. OnEndDrag stops the drag.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace SELSALIO.Game.Billiards
{
    public class EVRONIAAngleTable : IAngleTable, IDragHandler, IBeginDragHandler, IEndDragHandler, IPointerUpHandler, IPointerDownHandler
    {
        private Vector2 m_pos;
        private float b;
        private float m_angleKiy;

        [SerializeField]
        protected EVRONIAKiy m_kiy;

        [SerializeField]
        protected EVRONIABallMovement m_ballMovement;

        protected bool m_isDrag = false;

        protected float m_timeUp = 0;
        protected float m_timeUpBetween = 0;
        protected float m_timeDown = 0;
        protected float m_timeDownBetween = 0;


        public void OnPointerDown(PointerEventData eventData)
        {
            if (m_kiy.m_isSight == false)
            {
                return;
            }
            // m_timeDown is the press time that OnPointerUp measures a tap against; the Between
            // fields hold the gap since the previous press or release.
            m_timeDownBetween = Time.time - m_timeDown;
            m_timeDown = Time.time;
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            if (m_kiy.m_isSight == false)
            {
                return;
            }
            m_timeUpBetween = Time.time - m_timeUp;
            m_timeUp = Time.time;
            // A press released within 0.35 s counts as a tap. After a drag this test fails once
            // play has run past 0.35 s: OnBeginDrag set m_timeDown to 0, so the difference is the
            // whole Time.time.
            if (m_timeUp - m_timeDown < 0.35f)
            {
                Debug.LogWarning("down up  time=" + (m_timeUp - m_timeDown).ToString());
                Vector2 curPos = eventData.pointerCurrentRaycast.screenPosition;
                // Taps left of the table's minimum x or right of its maximum x do not move the
                // cue.
                if (curPos.x < m_ballMovement.tablePointMin().x)
                {
                    return;
                }
                if (curPos.x > m_ballMovement.tablePointMax().x)
                {
                    return;
                }
                m_kiy.angleToPos(curPos, true);
            }
        }

        public void OnDrag(PointerEventData eventData)
        {
            if (m_kiy.m_isSight == false)
            {
                return;
            }
            if (m_isDrag == false)
            {
                return;
            }
            Vector2 curPos = eventData.pointerCurrentRaycast.screenPosition;
            // 参照点と現在点の距離
            float L0 = curPos.y - m_pos.y;
            float L1 = curPos.x - m_pos.x;
            // L2L2 is the squared distance the pointer moved since the last step, the side facing
            // the cue in the triangle formed by the cue, the reference point and the current
            // point.
            float L2L2 = L1 * L1 + L0 * L0;

            // キユーと現在点の距離
            float LKmx = curPos.x - m_kiy.transform.position.x;
            float LKmy = curPos.y - m_kiy.transform.position.y;
            float LKm = Mathf.Sqrt(LKmx * LKmx + LKmy * LKmy);
            // キユーと参照点の距離
            float L0x = m_pos.x - m_kiy.transform.position.x;
            float L0y = m_pos.y - m_kiy.transform.position.y;
            b = Mathf.Sqrt(L0x * L0x + L0y * L0y);
            // Either distance being zero would divide by zero in the cosine below, so such steps
            // are skipped.
            if (b == 0)
            {
                return;
            }
            if (LKm == 0)
            {
                return;
            }

            // 角度を求める
            float cosC = (b * b + LKm * LKm - L2L2) / (2 * b * LKm);
            // The law of cosines gives the angle at the cue between the two pointer positions.
            // Rounding can push cosC past ±1, where Acos has no real result. Example: cue (0,0),
            // previous (100,0), current (100,10): cosC ≈ 20000/20100 ≈ 0.995, so c ≈ 0.0997 rad.
            if (Mathf.Abs(cosC) > 1)
            {
                return;
            }
            float c = Mathf.Acos(cosC);

            // 角度の変化に合わせて回転方向を決める
            // 画面上で横方向に動いている場合
            if (Mathf.Abs(L1) > Mathf.Abs(L0))
            {
                // The sign depends on the dominant axis of motion and on which side of the cue the
                // pointer is. In the example the move is vertical, LKmx is 100 > 0 and L0 is +10,
                // so c stays positive.
                c *= Mathf.Sign(LKmy > 0 ? -L1 : L1);
            }
            // 画面上で縦方向に動いている場合
            else
            {
                c *= Mathf.Sign(LKmx > 0 ? L0 : -L0);
            }

            float curAngle = m_angleKiy + c;
            m_kiy.angleSet(curAngle, true);
            // The angle is read back from the cue, so the next step starts from whatever angle
            // angleSet left. m_pos advances so that each step measures only the new movement.
            m_angleKiy = m_kiy.m_angle;
            m_pos = curPos;
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            if (m_kiy.m_isSight)
            {
                m_pos = eventData.pointerCurrentRaycast.screenPosition;
                // A drag starting left of the table's minimum x leaves m_isDrag false, so OnDrag
                // does nothing for it.
                if (m_pos.x < m_ballMovement.tablePointMin().x)
                {
                    return;
                }
                m_angleKiy = m_kiy.m_angle;
                m_isDrag = true;
                m_timeDown = 0;
            }
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            m_isDrag = false;
        }
    }
}
