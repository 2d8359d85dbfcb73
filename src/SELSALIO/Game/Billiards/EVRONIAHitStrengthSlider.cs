/*
 * Extends the UI Slider with extra events for the hit-strength control: onEndDrag fires when a
 * drag is released, and onClick fires when a press is released within 0.35 seconds without
 * dragging, timed from the pointer-down and pointer-up handlers. Awake finds child images named
 * BarBack, BarFront and Handle. Enabling or disabling the component tints them white or grey, so
 * the bar shows whether it takes input.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace SELSALIO.Game.Billiards
{
    public class EVRONIAHitStrengthSlider: Slider,IEndDragHandler
    {
        public UnityEvent onEndDrag = new UnityEvent();
        public UnityEvent onDoubleClick = new UnityEvent();
        public UnityEvent onClick = new UnityEvent();
        [SerializeField] protected Image m_back;
        [SerializeField] protected Image m_front;
        [SerializeField] protected Image m_handle;

        /// <summary>
        /// Time.time stamps of the last press and release, compared in OnPointerUp to tell a tap
        /// from a hold.
        /// </summary>
        protected float m_timeUp;
        protected float m_timeDown;

        /// <summary>
        /// Raised on every drag release whatever the value; the listener decides whether the value
        /// is high enough to hit.
        /// </summary>
        public void OnEndDrag(PointerEventData eventData)
        {
            onEndDrag.Invoke();
        }

        public override void OnPointerDown(PointerEventData eventData)
        {
            base.OnPointerDown(eventData);
            m_timeDown = Time.time;
        }

        public override void OnPointerUp(PointerEventData eventData)
        {
            base.OnPointerUp(eventData);
            m_timeUp = Time.time;

            // A press shorter than 0.35 seconds counts as a tap, unless it was a drag, which
            // reports through its own release instead.
            if (!eventData.dragging && m_timeUp - m_timeDown < 0.35f)
            {
                onClick.Invoke();
            }
        }


        protected override void Awake()
        {
            base.Awake();
            m_timeUp = 0f;
            m_timeDown = 1f;
            // A missing child keeps whatever image was assigned in the inspector, and the tinting
            // below skips any that stay null.
            if (null != transform.Find("BarBack"))
            {
                m_back = transform.Find("BarBack").GetComponent<Image>();
            }
            if (null != transform.Find("BarFront"))
            {
                m_front = transform.Find("BarFront").GetComponent<Image>();
            }
            if (null != transform.Find("Handle"))
            {
                m_handle = transform.Find("Handle").GetComponent<Image>();
            }
        }

        protected override void OnDestroy()
        {
            Debug.LogWarning("EVRONIAHitStrengthSlider OnDestroy");
            base.OnDestroy();
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            if(null != m_back)
            {
                m_back.color = Color.white;
            }
            if (null != m_front)
            {
                m_front.color = Color.white;
            }
            if (null != m_handle)
            {
                m_handle.color = Color.white;
            }
        }

        /// <summary>
        /// A 0.7 grey marks the bar as inactive, e.g. while the player does not hold the turn.
        /// </summary>
        protected override void OnDisable()
        {
            base.OnDisable();
            if (null != m_back)
            {
                m_back.color = new Color(0.7f, 0.7f, 0.7f);
            }
            if (null != m_front)
            {
                m_front.color = new Color(0.7f, 0.7f, 0.7f);
            }
            if (null != m_handle)
            {
                m_handle.color = new Color(0.7f, 0.7f, 0.7f);
            }
        }
    }
}
