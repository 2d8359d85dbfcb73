/*
 * Turns vertical drags into small aiming changes on the cue and tracks whether the local player
 * holds the turn. onCreate subscribes to four billiards events and onRetire unsubscribes from the
 * same four. A turn offer stores the turn data and sets m_isMyTurn. Sending the turn or ending the
 * game clears both again. onDrawHitEnd uses that pair as its guard.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using SELSALIO.Common.Events;
using SELSALIO.Game.Common;
using SELSALIO.Common;

using Debug = SELSALIO.Common.LGDebug;

namespace SELSALIO.Game.Billiards
{
    public class EVRONIAAngleRegulator : EVRONIAObject, IDragHandler, IBeginDragHandler, IEndDragHandler
    {
        private Vector2 m_pos;

        [SerializeField]
        protected EVRONIAKiy m_kiy;

        [SerializeField]
        protected EVRONIABallMovement m_ballMovement;

        protected CanvasScaler m_canvasScaler;

        protected bool m_isMyTurn = false;
        protected LGData m_turn = null;


        protected override void onCreate()
        {
            base.onCreate();

            eventSign("/event/billiards/turn/offer/my", onTurnOfferMy);
            eventSign("/event/billiards/turn/send", onTurnSend);
            eventSign("/event/billiards/draw/hit/end", onDrawHitEnd);
            eventSign("/event/billiards/game/end", onGameEnd);
        }

        protected override void onRetire()
        {
            eventUnsign("/event/billiards/turn/offer/my", onTurnOfferMy);
            eventUnsign("/event/billiards/turn/send", onTurnSend);
            eventUnsign("/event/billiards/draw/hit/end", onDrawHitEnd);
            eventUnsign("/event/billiards/game/end", onGameEnd);
        }

        protected void onTurnOfferMy(LGEvent e)
        {
            m_turn = e.m_data as LGData;
            m_isMyTurn = true;

            if (m_ballMovement.m_isDrawHitAnKiy == false)
            {
                int nBall = m_turn.attrInt("id");
            }
        }

        protected void onTurnSend(LGEvent e)
        {
            m_isMyTurn = false;
            m_turn = null;
        }

        protected void onGameEnd(LGEvent e)
        {
            m_isMyTurn = false;
            m_turn = null;
        }

        // ボールの移動停止
        protected void onDrawHitEnd(LGEvent e)
        {
            // Returns unless a turn offer has arrived and neither a turn send nor a game end has
            // cleared it since; m_turn is read just below.
            if (m_isMyTurn == false || m_turn == null)
            {
                return;
            }
            int nBall = m_turn.attrInt("id");
        }



        /// <summary>
        /// Takes the CanvasScaler of the first Canvas in the FindObjectsOfType result, so the scene
        /// needs at least one loaded Canvas for the [0] index to succeed.
        /// </summary>
        private void Start()
        {
            // キャンバススケーラー取得
            Canvas can = Canvas.FindObjectsOfType(typeof(Canvas))[0] as Canvas;
            m_canvasScaler = can.GetComponent<CanvasScaler>();
        }

        // Canvasの倍率を取得
        protected float canvasScale()
        {
            // Returns the larger of the reference-to-screen ratios on the two axes, or 1 until
            // Start has found a scaler. Example: reference 1920x1080 on a 1280x800 screen gives
            // 1.5 and 1.35, so 1.5.
            if (m_canvasScaler == null)
            {
                return 1.0f;
            }
            float width = m_canvasScaler.referenceResolution.x;
            float height = m_canvasScaler.referenceResolution.y;

            float scale1 = width / Screen.width;
            float scale2 = height / Screen.height;

            return Mathf.Max(scale1, scale2);
        }

        public void OnDrag(PointerEventData eventData)
        {
            // Only vertical motion counts. Moves under 0.4 px per event are dropped, and larger
            // ones keep their sign and are scaled by 0.0007, so a 10 px drag passes 0.007 to
            // sightChange.
            float dy = eventData.delta.y;
            if (Mathf.Abs(dy) < 0.4f)
            {
                return;
            }
            m_kiy.sightChange(dy * 0.0007f);
        }

        public void OnBeginDrag(PointerEventData eventData)
        {

        }

        public void OnEndDrag(PointerEventData eventData)
        {

        }
    }
}
