/*
 * Drives the look of a UI Toggle through its outline, shadow, checkmark tint and an LGAnimColor
 * child, based on whether it is on, hovered or disabled. Awake finds the parts, wires the
 * value-changed listener and applies the resting state. enable() greys the Background and
 * Checkmark images and stores m_isEnable, which the pointer handlers check first. The outline
 * alpha encodes state: 0.7 when resting on, 1.0 when on and just changed or hovered, 0.2 when off
 * and hovered or just changed. A resting off toggle has its outline disabled.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace SELSALIO.Game.Slots
{
    public class LGGameToggle : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        protected Toggle    m_toggle;
        [HideInInspector]
        public Image        m_back;
        [HideInInspector]
        public Image        m_check;
        protected Outline   m_outline;
        protected Shadow    m_shadow;
        protected Color     m_outlineColor;
        [HideInInspector]
        public GameObject   m_anim;

        protected bool      m_isEnable;

        private void Awake()
        {
            // Children named exactly "Background" and "Checkmark" under it must exist; otherwise
            // Find returns null and reading gameObject throws.
            GameObject back = transform.Find("Background").gameObject;
            m_back = back.GetComponent<Image>();
            GameObject check = back.transform.Find("Checkmark").gameObject;
            m_check = check.GetComponent<Image>();
            // Outline derives from Shadow in Unity UI, so the later Shadow lookup can find the
            // same kind of component.
            m_outline = GetComponentInChildren<Outline>();
            // Only the RGB is kept; every later alpha is set explicitly from this base colour.
            if (m_outline != null) m_outlineColor = new Color(m_outline.effectColor.r, m_outline.effectColor.g, m_outline.effectColor.b, 1.0f);
            m_isEnable = true;

            m_toggle = GetComponent<Toggle>();

            // The listener ignores the bool it receives and reads m_toggle.isOn inside
            // onToggleValueChanged.
            m_toggle.onValueChanged.AddListener((bool a) => {
                onToggleValueChanged( m_toggle );
                });

            m_shadow = GetComponentInChildren<Shadow>();
            Text label = GetComponentInChildren<Text>();
            // When the label carries its own Shadow, m_shadow is dropped, so this component never
            // switches any shadow.
            if (label != null && label.GetComponent<Shadow>() != null) m_shadow = null;

            LGAnimColor anim = GetComponentInChildren<LGAnimColor>();
            if (anim != null) m_anim = anim.gameObject;

            // This is the resting state, matching OnPointerExit: on means an outline at alpha 0.7
            // and the animation shown, off means no outline and no animation.
            if (m_toggle.isOn)
            {
                if (m_shadow != null) m_shadow.enabled = true;
                if (m_outline != null) m_outline.effectColor = new Color(m_outlineColor.r, m_outlineColor.g, m_outlineColor.b, 0.7f);
                if (m_anim != null)
                {
                    m_anim.SetActive(true);
                }
            }
            else
            {
                if (m_shadow != null) m_shadow.enabled = false;
                if (m_outline != null) m_outline.enabled = false;
                if (m_anim != null)
                {
                    m_anim.SetActive(false);
                }
            }
        }

        public void enable(bool b)
        {
            m_isEnable = b;
            m_toggle.interactable = b;
            if (b)
            {
                if (m_back != null) m_back.color = new Color(1.0f, 1.0f, 1.0f);
                if (m_check != null) m_check.color = new Color(1.0f, 1.0f, 1.0f);
            }
            else
            {
                if (m_back != null) m_back.color = new Color(0.6f, 0.6f, 0.6f);
                if (m_check != null) m_check.color = new Color(0.6f, 0.6f, 0.6f);
            }
        }

        /// <summary>
        /// Each access searches for the first child Text; with none, get returns "" and set does
        /// nothing.
        /// </summary>
        public string text
        {
            get {
                Text text = GetComponentInChildren<Text>();
                if (text != null) return text.text;
                return "";
            }
            set {
                Text text = GetComponentInChildren<Text>();
                if (text != null) text.text = value;
            }
        }

        public bool isOn
        {
            get {
                if (m_toggle != null) return m_toggle.isOn;
                return false;
            }
            // Changing isOn through the Toggle raises onValueChanged, so onToggleValueChanged runs
            // and updates the visuals.
            set {
                if (m_toggle != null) m_toggle.isOn = value;
            }
        }

        // Update is called once per frame
        void Update()
        {
        }

        /// <summary>
        /// The outline is enabled even when switching off, at alpha 0.2, and stays so until the
        /// pointer leaves.
        /// </summary>
        public void onToggleValueChanged( Toggle toggle )
        {
            if (m_outline != null) m_outline.enabled = true;

            if (m_toggle.isOn)
            {
                if (m_shadow != null) m_shadow.enabled = true;
                if (m_outline != null) m_outline.effectColor = new Color(m_outlineColor.r, m_outlineColor.g, m_outlineColor.b, 1.0f);

                if (m_anim != null)
                {
                    m_anim.SetActive(true);
                }
            }
            else
            {
                if (m_shadow != null) m_shadow.enabled = false;
                if (m_outline != null) m_outline.effectColor = new Color(m_outlineColor.r, m_outlineColor.g, m_outlineColor.b, 0.2f);
                if (m_anim != null)
                {
                    m_anim.SetActive(false);
                }
            }
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            if (!m_isEnable)
                return;

            if (m_outline != null) m_outline.enabled = true;

            if (m_toggle.isOn)
            {
                if (m_shadow != null) m_shadow.enabled = true;
                if (m_outline != null) m_outline.effectColor = new Color(m_outlineColor.r, m_outlineColor.g, m_outlineColor.b, 1.0f);
            }
            else
            {
                if (m_shadow != null) m_shadow.enabled = false;
                if (m_outline != null) m_outline.effectColor = new Color(m_outlineColor.r, m_outlineColor.g, m_outlineColor.b, 0.2f);
            }

            if (m_anim != null)
            {
                m_anim.SetActive(false);
            }
            // The animation is hidden on hover, and checkAnim shows it again after 0.5 seconds if
            // the toggle is still enabled and on. Each enter queues another delayed call.
            Invoke("checkAnim", 0.5f);
        }

        protected void checkAnim()
        {
            if (!m_isEnable)
                return;

            if (m_toggle.isOn && m_anim != null)
            {
                m_anim.SetActive(true);
            }
        }

        /// <summary>
        /// Restores the same resting look that Awake applies for the current on or off value.
        /// </summary>
        public void OnPointerExit(PointerEventData eventData)
        {
            if (!m_isEnable)
                return;

            if (m_toggle.isOn)
            {
                if (m_shadow != null) m_shadow.enabled = true;
                if (m_outline != null) m_outline.enabled = true;
                if (m_outline != null) m_outline.effectColor = new Color(m_outlineColor.r, m_outlineColor.g, m_outlineColor.b, 0.7f);
                if (m_anim != null)
                {
                    m_anim.SetActive(true);
                }
            }
            else
            {
                if (m_outline != null) m_outline.enabled = false;
                if (m_shadow != null) m_shadow.enabled = false;

                if (m_anim != null)
                {
                    m_anim.SetActive(false);
                }
            }
        }
    }
}
