/*
 * Gives a UI Toggle its visual states, built from the child objects Background,
 * Background/Checkmark and an optional Label, plus an Outline, a Shadow and an LGAnimColor object
 * found in the children. Awake wires these up, subscribes to the Toggle's value change and sets
 * the starting look. The value-change handler and the pointer handlers then vary only the shadow,
 * whether the outline is on, and the outline's alpha. The animation object is hidden on hover and
 * brought back half a second later by checkAnim. m_isEnable, set through enable, decides whether
 * hover has any effect.
 */
using SELSALIO.Common;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;


namespace SELSALIO.Game.Match3
{
    public class LGGameToggle : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        [HideInInspector]
        public Image m_back = null;
        [HideInInspector]
        public Image m_check = null;
        [HideInInspector]
        public Text m_txt = null;
        [HideInInspector]
        public GameObject m_anim = null;
        protected Toggle m_toggle = null;

        protected Outline m_outline = null;
        protected Shadow m_shadow = null;
        protected Color m_outlineColor;
        protected bool m_isEnable;

        protected Color m_txtColor;

        void Awake()
        {
            // Background and Background/Checkmark must exist. Calling .gameObject on the null that
            // Find returns for a missing child throws a NullReferenceException. Label is optional.
            GameObject background = this.transform.Find("Background").gameObject;
            m_back = background.GetComponent<Image>();
            GameObject checkmark = background.transform.Find("Checkmark").gameObject;
            m_check = checkmark.GetComponent<Image>();

            GameObject label = null;
            if (this.transform.Find("Label") != null)
                label = this.transform.Find("Label").gameObject;
            if (label != null)
            {
                m_txt = label.GetComponent<Text>();
                // The original label colour is kept so enable(true) can restore it and
                // enable(false) can darken it from it.
                m_txtColor = m_txt.color;
            }

            m_outline = this.GetComponentInChildren<Outline>();
            if (m_outline != null)
            {
                // Only the outline's RGB is kept, with alpha forced to 1. Every state below reuses
                // this RGB with its own alpha: 1.0 after a change or on hover when checked, 0.7
                // checked at rest, 0.2 unchecked.
                m_outlineColor = new Color(m_outline.effectColor.r, m_outline.effectColor.g, m_outline.effectColor.b, 1.0f);
            }

            m_isEnable = true;


            m_toggle = GetComponent<Toggle>();
            // The listener runs for every change of isOn, whether it comes from a click or from
            // the isOn setter.
            m_toggle.onValueChanged.AddListener(delegate
            {
                onToggleValueChanged(m_toggle);
            });


            m_shadow = this.GetComponentInChildren<Shadow>();
            LGAnimColor animColor = this.GetComponentInChildren<LGAnimColor>();
            if (animColor != null)
                m_anim = animColor.gameObject;
            // Starting look: checked shows the shadow, the outline at 0.7 alpha and the animation.
            // Unchecked turns the outline and shadow off and hides the animation.
            if (m_toggle.isOn)
            {
                if (m_shadow != null)
                    m_shadow.enabled = true;
                if (m_outline != null)
                    m_outline.effectColor = new Color(m_outlineColor.r, m_outlineColor.g, m_outlineColor.b, 0.7f);
                if (m_anim != null)
                    m_anim.SetActive(true);
            }
            else
            {
                if (m_shadow != null)
                    m_shadow.enabled = false;
                if (m_outline != null)
                    m_outline.enabled = false;
                if (m_anim != null)
                    m_anim.SetActive(false);
            }
        }

        public bool isEnable()
        {
            return m_isEnable;
        }

        /// <summary>
        /// Greys the background to 0.65 and the checkmark to 0.7. The label is darkened 0.3 per
        /// channel from its stored colour, so a white label becomes 0.7 grey with alpha 1. Outline,
        /// shadow and animation are left as they are.
        /// </summary>
        public void enable(bool b)
        {
            m_isEnable = b;
            m_toggle.interactable = b;
            if (b == true)
            {
                if (m_back != null)
                    m_back.color = new Color(1.0f, 1.0f, 1.0f);
                if (m_check != null)
                    m_check.color = new Color(1.0f, 1.0f, 1.0f);

                if (m_txt != null)
                    m_txt.color = m_txtColor;
            }
            else
            {
                if (m_back != null)
                    m_back.color = new Color(0.65f, 0.65f, 0.65f);
                if (m_check != null)
                    m_check.color = new Color(0.7f, 0.7f, 0.7f);
                if (m_txt != null)
                    m_txt.color = new Color(m_txtColor.r - 0.3f, m_txtColor.g - 0.3f, m_txtColor.b - 0.3f);
            }
        }

        /// <summary>
        /// Looks up the first Text in the children on each access, not m_txt, and reads as an empty
        /// string when there is none.
        /// </summary>
        public string text
        {
            get
            {
                Text txt = this.GetComponentInChildren<Text>();
                if (txt != null)
                {
                    return txt.text;
                }
                else
                {
                    return "";
                }
            }

            set
            {
                Text txt = this.GetComponentInChildren<Text>();
                if (txt != null)
                {
                    txt.text = value;
                }
            }
        }

        /// <summary>
        /// Reads false and ignores writes until Awake has found the Toggle.
        /// </summary>
        public bool isOn
        {
            get
            {
                if (m_toggle != null)
                    return m_toggle.isOn;
                return false;
            }

            set
            {
                if (m_toggle != null)
                    m_toggle.isOn = value;
            }
        }

        void Update()
        {

        }

        /// <summary>
        /// Runs whether the toggle is enabled or not. It always switches the outline on, at full
        /// alpha when checked and at 0.2 when unchecked.
        /// </summary>
        public void onToggleValueChanged(Toggle toggle)
        {

            if (m_outline != null)
            {
                m_outline.enabled = true;
            }

            if (m_toggle.isOn)
            {
                
                if (m_shadow != null)
                    m_shadow.enabled = true;
                if (m_outline != null)
                    m_outline.effectColor = new Color(m_outlineColor.r, m_outlineColor.g, m_outlineColor.b, 1.0f);
                if (m_anim != null)
                    m_anim.SetActive(true);
            }
            else
            {
                if (m_shadow != null)
                    m_shadow.enabled = false;
                if (m_outline != null)
                    m_outline.effectColor = new Color(m_outlineColor.r, m_outlineColor.g, m_outlineColor.b, 0.2f);
                if (m_anim != null)
                    m_anim.SetActive(false);
            }
        }


        public void OnPointerEnter(PointerEventData eventData)
        {
            
            // Hover changes nothing while the toggle is disabled.
            if (!m_isEnable)
                return;

            if (m_outline != null)
            {
                m_outline.enabled = true;
            }

            if (m_toggle.isOn)
            {
                
                if (m_shadow != null)
                    m_shadow.enabled = true;
                if (m_outline != null)
                    m_outline.effectColor = new Color(m_outlineColor.r, m_outlineColor.g, m_outlineColor.b, 1.0f);
            }
            else
            {
                if (m_shadow != null)
                    m_shadow.enabled = false;
                if (m_outline != null)
                    m_outline.effectColor = new Color(m_outlineColor.r, m_outlineColor.g, m_outlineColor.b, 0.2f);
            }

            // Hiding the animation here and restoring it through the delayed checkAnim gives a
            // short pause in the pulse on each hover.
            if (m_anim != null)
                m_anim.SetActive(false);
            Invoke("checkAnim", 0.5f);
        }

        /// <summary>
        /// Called by Invoke by name, so renaming it breaks the delayed call. It shows the animation
        /// again only if the toggle is still enabled and checked.
        /// </summary>
        protected void checkAnim()
        {
            if (!m_isEnable)
                return;

            if (m_toggle.isOn && m_anim != null)
                m_anim.SetActive(true);
        }
        
       

        /// <summary>
        /// Returns to the same resting look Awake sets: checked keeps the outline at 0.7 with the
        /// shadow and animation, unchecked turns all three off.
        /// </summary>
        public void OnPointerExit(PointerEventData eventData)
        {
            if (!m_isEnable)
                return;

            if (m_toggle.isOn)
            {
                if (m_shadow != null)
                    m_shadow.enabled = true;
                if (m_outline != null)
                    m_outline.enabled = true;
                if (m_outline != null)
                    m_outline.effectColor = new Color(m_outlineColor.r, m_outlineColor.g, m_outlineColor.b, 0.7f);
                if (m_anim != null)
                    m_anim.SetActive(true);
            }
            else
            {
                if (m_outline != null)
                    m_outline.enabled = false;
                if (m_shadow != null)
                    m_shadow.enabled = false;
                if (m_anim != null)
                    m_anim.SetActive(false);
            }
        }
          
    }
}
