/*
 * Styles a UI Toggle according to its on state and pointer hover. It uses an Outline, a Shadow and
 * a child LGAnimColor object, each optional, and can grey itself out when disabled. Awake locates
 * the Background and Checkmark images, records the outline color with alpha forced to 1, and
 * applies the initial look. The value-change and pointer handlers then vary only that color's
 * alpha, the shadow, and whether the animation object is active. While disabled through
 * enable(false), hover events are ignored.
 */
using SELSALIO.Common.Events;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace SELSALIO.Game.Roulette.Common
{
    public class LGGameToggle : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        protected UnityEngine.UI.Toggle m_toggle;
        protected UnityEngine.UI.Outline m_outline;
        protected UnityEngine.UI.Shadow m_shadow;
        /// <summary>
        /// Outline color with alpha 1. Every state builds its color from this: alpha 1 after a
        /// change to on or on hover, 0.7 when on and idle, 0.2 when off after a change or hover.
        /// </summary>
        protected Color m_outlineColor;
        protected bool m_isEnable;
        [HideInInspector] public UnityEngine.UI.Image m_back;
        [HideInInspector] public UnityEngine.UI.Image m_check;
        [HideInInspector] public GameObject m_anim;
        void Awake()
        {
            // Requires a child named Background containing a Checkmark; if either is absent,
            // .gameObject is read on null.
            GameObject backObj = transform.Find("Background").gameObject;
            m_back = backObj.GetComponent<UnityEngine.UI.Image>();
            GameObject checkObj = backObj.transform.Find("Checkmark").gameObject;
            m_check = checkObj.GetComponent<UnityEngine.UI.Image>();

            // GetComponentInChildren also searches this object and, by default, skips inactive
            // children. An LGAnimColor that starts inactive is therefore not found, and m_anim
            // stays null.
            m_outline = GetComponentInChildren<UnityEngine.UI.Outline>();
            if(m_outline != null)
            {
                m_outlineColor = new Color(m_outline.effectColor.r, m_outline.effectColor.g, m_outline.effectColor.b, 1);
            }
            
            m_isEnable = true;
            m_toggle = GetComponent<UnityEngine.UI.Toggle>();
            // The listener ignores the bool argument and reads m_toggle.isOn inside
            // onToggleValueChanged.
            m_toggle.onValueChanged.AddListener
            (
                (bool a) =>
                {
                    onToggleValueChanged(m_toggle);
                }
            );

            m_shadow = GetComponentInChildren<UnityEngine.UI.Shadow>();

            LGAnimColor an = GetComponentInChildren<LGAnimColor>();
            if(an != null)
            {
                m_anim = an.gameObject;
            }

            if (m_toggle.isOn)
            {
                if (m_shadow != null)
                {
                    m_shadow.enabled = true;
                }

                if (m_outline != null)
                {
                    m_outline.effectColor = new Color(m_outlineColor.r, m_outlineColor.g, m_outlineColor.b, 0.7f);
                }

                if(m_anim != null)
                {
                    m_anim.SetActive(true);
                }
            }
            else
            {
                if (m_shadow != null)
                {
                    m_shadow.enabled = false;
                }

                if (m_outline != null)
                {
                    m_outline.enabled = false;
                }

                if (m_anim != null)
                {
                    m_anim.SetActive(false);
                }
            }
        }
        
        /// <summary>
        /// Besides switching interactable, it tints Background and Checkmark to 0.6 grey when
        /// disabled and back to white when enabled. Hover handlers check m_isEnable.
        /// </summary>
        public void enable(bool b)
        {
            m_isEnable = b;
            m_toggle.interactable = b;

            if (b)
            {
                if (m_back != null)
                {
                    m_back.color = new Color(1, 1, 1);

                }

                if (m_check != null)
                {
                    m_check.color = new Color(1, 1, 1);
                }
            }
            else
            {
                if (m_back != null)
                {
                    m_back.color = new Color(0.6f, 0.6f, 0.6f);

                }

                if (m_check != null)
                {
                    m_check.color = new Color(0.6f, 0.6f, 0.6f);
                }
            }
        }

        /// <summary>
        /// Reads and writes the first Text found in this object or its children, returning "" when
        /// there is none.
        /// </summary>
        public string text
        {
            get
            {
                UnityEngine.UI.Text t = GetComponentInChildren<UnityEngine.UI.Text>();
                if(t != null)
                {
                    return t.text;
                }

                return "";
            }
            set
            {
                UnityEngine.UI.Text t = GetComponentInChildren<UnityEngine.UI.Text>();
                if(t != null)
                {
                    t.text = value;
                }
            }
        }

        /// <summary>
        /// Returns false, and ignores writes, before Awake has cached the toggle.
        /// </summary>
        public bool isOn
        {
            get
            {
                if(m_toggle == null)
                {
                    return false;
                }

                return m_toggle.isOn;
            }
            set
            {
                if (m_toggle != null)
                {
                    m_toggle.isOn = value;
                }
            }
        }

        private void Update()
        {
           
        }

        /// <summary>
        /// Turning on gives the outline alpha 1, the hover strength. Turning off leaves the outline
        /// enabled at alpha 0.2 until OnPointerExit disables it.
        /// </summary>
        public void onToggleValueChanged(UnityEngine.UI.Toggle toggle)
        {
            if (m_outline != null)
            {
                m_outline.enabled = true;
            }

            if (m_toggle.isOn)
            {
                if (m_shadow != null)
                {
                    m_shadow.enabled = true;
                }

                if (m_outline != null)
                {
                    m_outline.effectColor = new Color(m_outlineColor.r, m_outlineColor.g, m_outlineColor.b, 1);
                }

                if (m_anim != null)
                {
                    m_anim.SetActive(true);
                }
            }
            else
            {
                if (m_shadow != null)
                {
                    m_shadow.enabled = false;
                }

                if (m_outline != null)
                {
                    m_outline.effectColor = new Color(m_outlineColor.r, m_outlineColor.g, m_outlineColor.b, 0.2f);
                }

                if (m_anim != null)
                {
                    m_anim.SetActive(false);
                }
            }
        }

        /// <summary>
        /// Hides the animation object on every hover, then schedules checkAnim in 0.5 s to bring it
        /// back if the toggle is still on.
        /// </summary>
        public void OnPointerEnter(PointerEventData eventData)
        {
            if (!m_isEnable)
            {
                return;
            }

            if (m_outline != null)
            {
                m_outline.enabled = true;
            }

            if (m_toggle.isOn)
            {
                if (m_shadow != null)
                {
                    m_shadow.enabled = true;
                }

                if (m_outline != null)
                {
                    m_outline.effectColor = new Color(m_outlineColor.r, m_outlineColor.g, m_outlineColor.b, 1);
                }
            }
            else
            {
                if (m_shadow != null)
                {
                    m_shadow.enabled = false;
                }

                if (m_outline != null)
                {
                    m_outline.effectColor = new Color(m_outlineColor.r, m_outlineColor.g, m_outlineColor.b, 0.2f);
                }
            }

            if (m_anim != null)
            {
                m_anim.SetActive(false);
            }

            // Invoke looks the method up by its name string, so renaming checkAnim breaks the call
            // without a compile error.
            Invoke("checkAnim", 0.5f);
        }

        protected void checkAnim()
        {
            if (!m_isEnable)
            {
                return;
            }

            if (m_toggle.isOn)
            {
                if (m_anim != null)
                {
                    m_anim.SetActive(true);
                }
            }       
        }

        /// <summary>
        /// Returns to the idle look: when on, outline alpha 0.7 with shadow and animation active;
        /// when off, outline, shadow and animation are all off.
        /// </summary>
        public void OnPointerExit(PointerEventData eventData)
        {
            if (!m_isEnable)
            {
                return;
            }

            if (m_toggle.isOn)
            {
                if (m_shadow != null)
                {
                    m_shadow.enabled = true;
                }

                if (m_outline != null)
                {
                    m_outline.enabled = true;
                }

                if (m_outline != null)
                {
                    m_outline.effectColor = new Color(m_outlineColor.r, m_outlineColor.g, m_outlineColor.b, 0.7f);
                }

                if (m_anim != null)
                {
                    m_anim.SetActive(true);
                }
            }
            else
            {
                if (m_outline != null)
                {
                    m_outline.enabled = false;
                }

                if (m_shadow != null)
                {
                    m_shadow.enabled = false;
                }

                if (m_anim != null)
                {
                    m_anim.SetActive(false);
                }
            }
        }
    }
}
