/*
 * Adds selection and hover visuals to a Unity Toggle. Awake finds the Background and Checkmark
 * images, plus an optional Outline, Shadow and LGAnimColor object among the children, and sets
 * them to match the toggle's starting state. After that, value changes and pointer enter or exit
 * switch the shadow, the outline alpha and the animation object, and enable greys out the images
 * and blocks hover effects. m_outlineColor keeps the outline's starting color at full alpha, and
 * later changes only swap its alpha: 1 when on and highlighted, 0.7 when on at rest, and 0.2 when
 * off while the outline is still shown.
 */
using SELSALIO.Common;
using SELSALIO.Common.Events;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace SELSALIO.Game.Blackjack.Common
{
    public class LGGameToggle : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
    {
        protected Toggle m_toggle;
        protected Outline m_outline;
        protected Shadow m_shadow;
        protected Color m_outlineColor;
        protected bool m_isEnable;

        //----------------------------------------------------------------------------------
        [HideInInspector]
        public Image m_back;

        //----------------------------------------------------------------------------------
        [HideInInspector]
        public Image m_check;

        //----------------------------------------------------------------------------------
        [HideInInspector]
        public GameObject m_anim;

        //----------------------------------------------------------------------------------
        private void Awake()
        {
            //--------------------------------------------------------------------------
            //--------------------------------------------------------------------------
            GameObject background = transform.Find("Background").gameObject;
            // A child named "Background" with a "Checkmark" child under it must exist; if either
            // is missing, Find returns null and the .gameObject access throws.
            m_back = background.GetComponent<Image>();
            GameObject checkmark = background.transform.Find("Checkmark").gameObject;
            m_check = checkmark.GetComponent<Image>();
            m_outline = GetComponentInChildren<Outline>();
            if (m_outline != null)
            {
                // The color is copied with alpha forced to 1, so the alphas set later always start
                // from the same base color.
                m_outlineColor = new Color(m_outline.effectColor.r, m_outline.effectColor.g, m_outline.effectColor.b, 1f);
            }
            m_isEnable = true;

            //--------------------------------------------------------------------------
            //--------------------------------------------------------------------------
            m_toggle = GetComponent<Toggle>();
            // The listener ignores the new bool and passes m_toggle, whose isOn already holds the
            // new value.
            m_toggle.onValueChanged.AddListener((a) =>
            {
                onToggleValueChanged(m_toggle);
            });

            //--------------------------------------------------------------------------
            m_shadow = GetComponentInChildren<Shadow>();
            // The first LGAnimColor found on this object or its children becomes the animation
            // object that is shown while the toggle is on.
            LGAnimColor animColor = GetComponentInChildren<LGAnimColor>();
            if (animColor != null)
            {
                m_anim = animColor.gameObject;
            }
            // Starting state: a toggle that is on gets its shadow, the 0.7 outline and the active
            // animation. A toggle that is off has its outline disabled and its shadow and
            // animation off.
            if (m_toggle.isOn == true)
            {
                //-----------------------------------------------------------
                if (m_shadow != null)
                    m_shadow.enabled = true;

                //-----------------------------------------------------------
                if (m_outline != null)
                {
                    m_outline.effectColor = new Color(m_outlineColor.r, m_outlineColor.g, m_outlineColor.b, 0.7f);
                }
                
                //-----------------------------------------------------------
                if (m_anim != null)
                {
                    m_anim.SetActive(true);
                }
            }
            else
            {
                //-----------------------------------------------------------
                if (m_shadow != null)
                    m_shadow.enabled = false;

                //-----------------------------------------------------------
                if (m_outline != null)
                    m_outline.enabled = false;

                //-----------------------------------------------------------
                if (m_anim != null)
                {
                    m_anim.SetActive(false);
                }
            }
        }

        //----------------------------------------------------------------------------------
        public void enable(bool b)
        {
            // Disabling makes the toggle non-interactable, greys both images to 0.6 and makes the
            // hover handlers return early. The shadow and outline keep their current state.
            m_isEnable = b;
            m_toggle.interactable = b;

            if (b)
            {
                if (m_back != null)
                {
                    // A Color built from three values has alpha 1, so enabling restores the images
                    // fully, white and opaque.
                    m_back.color = new Color(1f, 1f, 1f);
                }
                if (m_check != null)
                {
                    m_check.color = new Color(1f, 1f, 1f);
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

        //----------------------------------------------------------------------------------
        public string text
        {
            get
            {
                // Reads the first Text among the children and returns an empty string when there
                // is none. The setter does nothing when there is no label.
                Text label = GetComponentInChildren<Text>();
                if (label != null)
                {
                    return label.text;
                }
                return "";
            }
            set
            {
                Text label = GetComponentInChildren<Text>();
                if (label != null)
                {
                    label.text = value;
                }
            }
        }

        //----------------------------------------------------------------------------------
        public bool isOn
        {
            get
            {
                // Before Awake has found the Toggle, this reads false and the setter does nothing.
                if (m_toggle == null)
                    return false;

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
        // Update is called once per frame
        void Update()
        {

        }
        //----------------------------------------------------------------------------------
        public void onToggleValueChanged(Toggle toggle)
        {
            //---------------------------------------------
            if (m_outline != null)
                m_outline.enabled = true;

            // Any change to isOn, including one made by LGGameToggleGroup, arrives here.
            // m_isEnable is not checked. The outline is always turned on: alpha 1 when on, 0.2
            // when off.
            if (m_toggle.isOn == true)
            {
                if (m_shadow != null)
                    m_shadow.enabled = true;

                //-----------------------------------------------------------
                if (m_outline != null)
                {
                    m_outline.effectColor = new Color(m_outlineColor.r, m_outlineColor.g, m_outlineColor.b, 1f);
                }

                //-------------------------------------------------
                if (m_anim != null)
                {
                    m_anim.SetActive(true);
                }
            }
            else
            {
                if (m_shadow != null)
                    m_shadow.enabled = false;

                //-----------------------------------------------------------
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
        
        //----------------------------------------------------------------------------------
        public void OnPointerEnter(PointerEventData eventData)
        {
            // A disabled toggle shows no hover changes.
            if (m_isEnable == false)
                return;

            //---------------------------------------------
            if (m_outline != null)
                m_outline.enabled = true;

            if (m_toggle.isOn == true)
            {
                if (m_shadow != null)
                    m_shadow.enabled = true;

                //-----------------------------------------------------------
                if (m_outline != null)
                {
                    m_outline.effectColor = new Color(m_outlineColor.r, m_outlineColor.g, m_outlineColor.b, 1f);
                }
            }
            else
            {
                if (m_shadow != null)
                    m_shadow.enabled = false;

                //-----------------------------------------------------------
                if (m_outline != null)
                {
                    m_outline.effectColor = new Color(m_outlineColor.r, m_outlineColor.g, m_outlineColor.b, 0.2f);
                }
            }
            //-------------------------------------------------
            if (m_anim != null)
            {
                // The animation is hidden on enter. checkAnim shows it again 0.5 s later if the
                // toggle is still enabled and on. Invoke finds the method by its name string, so
                // renaming checkAnim stops this without an error.
                m_anim.SetActive(false);
            }

            //---------------------------------------------
            Invoke("checkAnim", 0.5f);
        }

        //----------------------------------------------------------------------------------
        protected void checkAnim()
        {
            if (m_isEnable == false)
                return;

            if (m_toggle.isOn == true)
            {
                //-------------------------------------------------
                if (m_anim != null)
                {
                    m_anim.SetActive(true);
                }
            }
        }
        //----------------------------------------------------------------------------------
        public void OnPointerExit(PointerEventData eventData)
        {
            // Exit returns to the resting look: on gives shadow, the 0.7 outline and the
            // animation; off disables outline and shadow and hides the animation.
            if (m_isEnable == false)
                return;

            if (m_toggle.isOn == true)
            {
                if (m_shadow != null)
                    m_shadow.enabled = true;

                //---------------------------------------------
                if (m_outline != null)
                    m_outline.enabled = true;

                //-----------------------------------------------------------
                if (m_outline != null)
                {
                    m_outline.effectColor = new Color(m_outlineColor.r, m_outlineColor.g, m_outlineColor.b, 0.7f);
                }

                //-------------------------------------------------
                if (m_anim != null)
                {
                    m_anim.SetActive(true);
                }
            }
            else
            {
                //---------------------------------------------
                if (m_outline != null)
                    m_outline.enabled = false;

                if (m_shadow != null)
                    m_shadow.enabled = false;

                //-------------------------------------------------
                if (m_anim != null)
                {
                    m_anim.SetActive(false);
                }
            }
        }
    }
}
