/*
 * Shows a score text that travels to the m_flyTo object while hopping up and back down. fly()
 * resets the position, hooks flyBegin and flyEnd to the move callbacks, and starts moveTo() with
 * ease-in. Between those callbacks, Update() lifts the text child along a rise-and-fall curve.
 * flyEnd() hides the object and puts it back at its start.
 */
using SELSALIO.Common;
using UnityEngine;
using UnityEngine.UI;

namespace SELSALIO.Game.Slots
{
    public class EVRONIASlotScore : EVRONIAObject
    {
        [Header("Насколько пикселей вверх будут взлетать очки")]
        [SerializeField]
        protected float m_plusY = 400;

        [Header("Local position text must be zero")]
        [SerializeField]
        protected Text m_text;
        [SerializeField]
        protected EVRONIAObject m_flyTo;

        protected bool m_isFly;
        protected float m_duration;
        protected float m_timeBegin;
        
        protected Vector3 m_localPositionStart;

        protected override void onCreate()
        {
            m_text.text = "";
            // The start position is read once at creation, and every fly() begins from it.
            m_localPositionStart = transform.localPosition;
        }

        public void setText(string txt, bool isShow = true)
        {
            if(isShow)
            {
                show();
            }else
            {
                hide();
            }
            m_text.text = txt;
        }

        public void fly(float duration = 1f, float delay=0f)
        {
            show();
            transform.localPosition = m_localPositionStart;
            m_duration = duration;
            onMoveBegin += flyBegin;
            onMoveEnd += flyEnd;
            moveTo(m_flyTo.x(), m_flyTo.y(), duration, delay, EVRONIATweenBase.Method.EaseIn);
        }

        private void Update()
        {
            if (!m_isFly)
            {
                return;
            }
            // For example, with m_plusY 400, y is 100 at a quarter of the duration and 200 at the
            // midpoint. The text therefore peaks at half of m_plusY and falls back to 0 at the
            // end.
            float percent = (Time.time - m_timeBegin) / m_duration;
            if (percent > 1)
            {
                m_isFly = false;
                // Past the end, the text returns to its rest position at zero.
                m_text.transform.localPosition = new Vector3(0,0,0);
                return;
            }
            float y = 0;
            if (percent < 0.5)
            {
                y = percent * m_plusY;
            }
            else
            {
                y = (1 - percent) * m_plusY;
            }

            m_text.transform.localPosition = new Vector3(0, y, 0);
        }


        private void flyBegin(MonoBehaviour oo)
        {
            m_isFly = true;
            // Timing starts when the move actually begins, so the delay passed to fly() is not
            // part of the hop.
            m_timeBegin = Time.time;
        }

        private void flyEnd(MonoBehaviour oo)
        {
            m_isFly = false;
            transform.localPosition = m_localPositionStart;
            hide();
        }

    }
}
