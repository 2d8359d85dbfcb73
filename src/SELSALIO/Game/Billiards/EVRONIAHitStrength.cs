/*
 * Drives the shot-strength slider for the billiards cue: the creation context sets the allowed
 * strength range, turn events decide when the slider takes input, and slider changes go to m_kiy
 * as a strength and trigger its hit. The slider rests at one below the minimum, which counts as
 * not ready. A drag picks a clamped strength and fires on release, while a quick tap fires at
 * once, first raising the value to the minimum if needed.
 */
using UnityEngine;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using UnityEngine.UI;

namespace SELSALIO.Game.Billiards
{
    public class EVRONIAHitStrength: EVRONIAObject
    {   
        public Text m_text;
        public EVRONIAKiy m_kiy;
        public EVRONIABallMovement m_ballMovement;
        public RectTransform m_limitMin;
        public RectTransform m_limitMax;
        
        //충격량 조절 슬라이더
        public EVRONIAHitStrengthSlider m_slider;
        /// <summary>
        /// Defaults only; onCreate overwrites both from the context.
        /// </summary>
        protected int m_strengthMin = 6;
        protected int m_strengthMax = 100;

        //턴을 가지고 있으면 true, 타임 아웃 등으로 턴을 잃으면 false
        protected bool m_isTurn = false;

        /// <summary>
        /// Turn data from the latest offer; its "id" must be above zero for the slider to be
        /// enabled, and it is cleared when the turn is sent.
        /// </summary>
        protected LGData m_turn;
        

        void Awake()
        {
            m_isTurn = false;
            m_text.text = "";
        }

        protected override void onCreate()
        {
            base.onCreate();
            eventSign("/event/billiards/turn/offer/my", onTurnOfferMy);
            eventSign("/event/billiards/turn/send", onTurnSend);
            eventSign("/event/billiards/draw/hit/end", onDrawHitEnd);   // 샷 연출이 끝났다는 신실 받음
            // The context must be a boxed Vector2Int (x = minimum, y = maximum), or the cast
            // throws before the slider is set up.
            Vector2Int limit = (Vector2Int)m_context;
            m_strengthMin = limit.x;
            m_strengthMax = limit.y;
            initSlider();
        }
        protected override void onRetire()
        {
            eventUnsign("/event/billiards/turn/offer/my", onTurnOfferMy);
            eventUnsign("/event/billiards/turn/send", onTurnSend);
            eventUnsign("/event/billiards/draw/hit/end", onDrawHitEnd);
            Debug.LogWarning("EVRONIAHitStrength onRetire");
            logMsg("EVRONIAHitStrength onRetire");
        }

        protected void initSlider()
        {
            // A maximum of 100 leaves no blocked range at the top, so its marker is hidden.
            if(m_strengthMax == 100)
            {
                m_limitMax.gameObject.SetActive(false);
            }
            float height = (m_slider.transform as RectTransform).rect.height;
            // Marker sizes are percentages of the slider height; e.g. min 6, max 90 and height 200
            // give h1 = 5/100*200 = 10 and h2 = 9/100*200 = 18.
            float h1 = (m_strengthMin - 1) /100.0f * height;
            float h2 = (100 - m_strengthMax - 1) /100.0f * height;
            m_limitMin.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, h1);
            m_limitMax.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, h2);
            m_slider.SetValueWithoutNotify(m_strengthMin - 1);
            m_slider.onValueChanged.AddListener((float a) => { onValue(); });
            m_slider.onEndDrag.AddListener(() => { onEndDrag(); });
            m_slider.onClick.AddListener(() => { onClick(); });
            m_slider.wholeNumbers = true;
            // Starts enabled only if a turn is already held, which after Awake is false until an
            // offer arrives.
            m_slider.enabled = m_isTurn;
        }

        #region OnEvent        
        protected void onTurnOfferMy(LGEvent e)
        {
            m_turn = (e.m_data as LGData);
            m_isTurn = true;            
            
            
            // While the previous shot is still being drawn the slider stays disabled, and
            // onDrawHitEnd enables it later if the turn is still held.
            if(!m_ballMovement.m_isDrawHitAnKiy && m_turn.attrInt("id")>0){
                m_slider.enabled = true;
                m_slider.SetValueWithoutNotify(m_strengthMin - 1);
                m_text.text = (m_strengthMin - 1).ToString();
            }
        }

        protected void onTurnSend(LGEvent e)
        {
            m_isTurn = false;
            m_turn = null;
            m_slider.enabled = false;           
        }

        protected void onDrawHitEnd(LGEvent e) // 샷 연출 끝났을 때 턴이 있으면 슬라이더 활성
        {            
            logMsg("EVRONIAHitStrength onDrawHitEnd");
            // A held turn whose id is not above zero matches neither branch and leaves the slider
            // unchanged.
            if (m_isTurn && null != m_turn)
            {
                if (m_turn.attrInt("id") > 0)
                {
                    m_slider.enabled = true;    
                    m_slider.SetValueWithoutNotify(m_strengthMin - 1);
                    m_text.text = (m_strengthMin - 1).ToString();
                }
            }
            else
            {
                m_slider.SetValueWithoutNotify(m_strengthMin - 1);
                m_text.text = "";
            }
        }
        #endregion

        #region Respond UI
        void onValue()
        {
            // Values below the minimum snap to min - 1, the not-ready value; e.g. with min 6,
            // dragging to 3 gives 5, which is shown and passed to strengthSet.
            if(m_slider.value < m_strengthMin)
            {
                m_slider.SetValueWithoutNotify(m_strengthMin - 1) ;
            }
            if(m_slider.value > m_strengthMax)
            {
                m_slider.SetValueWithoutNotify(m_strengthMax);
            }
            m_text.text = m_slider.value.ToString();
            m_kiy.strengthSet((int)m_slider.value);
        }

        public void onEndDrag()
        {
            Debug.LogWarning("!!!Slider OnEndDrag!!!");
            // Releasing at the not-ready value fires nothing, so dragging back below the minimum
            // cancels the shot.
            if (m_slider.value >= m_strengthMin){
                m_kiy.hit();
            }
        }

        public void onClick()
        {
            Debug.LogWarning("!!!Slider onClick!!!");
            if (m_slider.value >= m_strengthMin)
            {
                m_kiy.hit();
                return;
            }

            // A tap below the minimum sets the strength to exactly the minimum before hitting, so
            // a tap never fires a weaker shot.
            if (m_slider.value < m_strengthMin){
                //최소 충격량으로 키우고 당구큐 쏨
                m_slider.SetValueWithoutNotify(m_strengthMin);
                m_kiy.strengthSet(m_strengthMin);
                m_text.text = m_strengthMin.ToString();
                m_kiy.hit();
            }
            
        }

        #endregion
    }


}
