/*
 * Mouse input for the web build: hovering aims the cue, and dragging sets the shot strength, which
 * is fired on release. Update points the cue at the mouse while it is sighting, no left or right
 * button is held and the mouse has moved. During a drag, the code measures in server coordinates
 * how far the pointer moved from its start point along the line toward the cue ball. It maps that
 * distance to a strength between the context's minimum and maximum and keeps it in m_hitLast.
 * OnEndDrag calls hit only if that strength reached the minimum.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using SELSALIO.Game.Common;

using Debug = SELSALIO.Common.LGDebug;

namespace SELSALIO.Game.Billiards
{
    public class EVRONIAAngleTableForWeb : IAngleTable, IDragHandler, IBeginDragHandler, IEndDragHandler
    {
        private Vector2 m_pos;
        private Vector2 m_posBeginDragServer;
        private float b;
        private float m_angleKiy;
        protected int m_strengthMin = 6;
        protected int m_strengthMax = 100;


        [SerializeField]
        protected EVRONIAKiy m_kiy;

        [SerializeField]
        protected EVRONIABallMovement m_ballMovement;

        protected bool m_isDrag = false;

        protected float m_timeUp = 0;
        protected float m_timeUpBetween = 0;
        protected float m_timeDown = 0;
        protected float m_timeDownBetween = 0;

        protected int m_hitLast = 0;


        protected override void onCreate()
        {
            base.onCreate();

            // m_context must hold a boxed Vector2Int, or the unboxing cast throws. x becomes the
            // minimum strength and y the maximum, replacing the defaults 6 and 100.
            Vector2Int ctxt = (Vector2Int)m_context;
            m_strengthMin = ctxt.x;
            m_strengthMax = ctxt.y;

        }

        private void Update()
        {
            if (m_kiy == null)
            {
                return;
            }
            if (m_kiy.m_isSight == false)
            {
                return;
            }
            // 左クリック
            if (Input.GetMouseButton(0))
            {
                return;
            }
            // 右クリック
            if (Input.GetMouseButton(1))
            {
                return;
            }

            // マウスの位置
            Vector2 curPos = Input.mousePosition;
            // Moves under 1 px on both axes are ignored. m_pos is shared with OnBeginDrag, which
            // overwrites it with the drag start.
            if (Mathf.Abs(m_pos.x - curPos.x) < 1.0f && Mathf.Abs(m_pos.y - curPos.y) < 1.0f)
            {
                return;
            }
            m_pos = curPos;

            // クッションを含むテーブルの幅
            float tableCushionSpace = m_ballMovement.tableWidthInScreenPx();
            // Aiming stops once the mouse is right of the table's maximum x by more than 8.2% of
            // the table's on-screen width including cushions.
            if (m_pos.x > m_ballMovement.tablePointMax().x + 0.082f * tableCushionSpace)
            {
                return;
            }
            m_kiy.angleToPos(m_pos, true);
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
            Vector2 curPos = Input.mousePosition;
            Vector2 curPosServer = m_ballMovement.screenToServerPoint(curPos.x, curPos.y);

            // Ball ids start at 1, so the cue ball sits at index id − 1 in m_balls.
            EVRONIABall cue = m_ballMovement.m_balls[m_kiy.m_idCueBall - 1];
            Vector2 cuePos = new Vector2(cue.x, cue.y);

            // キユー球と参照点と現在点の距離
            float a = Vector2.Distance(m_posBeginDragServer, curPosServer);
            float b = Vector2.Distance(curPosServer, cuePos);
            float c = Vector2.Distance(cuePos, m_posBeginDragServer);
            float s = (c + a + b) / 2;
            // a, b and c are the sides of the triangle formed by the start point, the current
            // point and the cue ball. By Heron's formula, 4·s(s−a)(s−b)(s−c)/c² is the squared
            // distance of the current point from the line through the start and the cue. S is
            // therefore the part of the drag that runs along that line.
            float S = Mathf.Sqrt(a * a - 4 * s * (s - c) * (s - a) * (s - b) / c / c);

            float cosC = (c * c + a * a - b * b) / (2 * c * a);
            // C is the angle at the start point, in degrees, between the directions to the cue
            // ball and to the pointer. Above 90° the drag points away from the cue ball, so
            // strength and m_hitLast drop to 0.
            float C = Mathf.Acos(cosC) * Mathf.Rad2Deg;

            if (Mathf.Abs(C) > 90)
            {
                m_hitLast = 0;
                m_kiy.strengthSet(0);
                return;
            }
            // Example with minimum 6 and maximum 100: S = 10 rounds to 16, plus 5 gives 21. S =
            // 0.2 rounds to 0 and stays 0. Any nonzero result is lifted by minimum − 1 and clamped
            // to [6, 100].
            int strength = (int)Mathf.Round(S * 1.6f);
            if (strength > 0)
            {
                strength = strength + m_strengthMin - 1;
            }
            if (strength > 0 && strength < m_strengthMin)
            {
                strength = m_strengthMin;
            }
            if (strength > m_strengthMax)
            {
                strength = m_strengthMax;
            }
            if (strength < 0)
            {
                strength = 0;
            }

            // m_hitLast keeps the value so that OnEndDrag can decide whether to shoot; a zero
            // strength is also sent to the cue.
            m_hitLast = strength;
            if (strength <= 0)
            {
                m_kiy.strengthSet(0);
                return;
            }
            else if (strength < m_strengthMin)
            {
                return;
            }
            m_kiy.strengthSet(strength);
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            if (m_kiy.m_isSight)
            {
                m_pos = eventData.pointerCurrentRaycast.screenPosition;
                // The start is kept in both screen and server coordinates; OnDrag measures against
                // the server one.
                m_posBeginDragServer = m_ballMovement.screenToServerPoint(m_pos.x, m_pos.y);
                m_angleKiy = m_kiy.m_angle;
                m_isDrag = true;
                m_timeDown = 0;
            }
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            m_isDrag = false;
            // Releasing after a zero or below-minimum strength ends the drag without a shot.
            if (m_hitLast >= m_strengthMin)
            {
                m_kiy.hit();
            }
        }
    }
}
