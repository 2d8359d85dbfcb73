/*
 * Wraps a UI Button with extra visual behaviour. It greys out when disabled, shows an Outline
 * highlight while hovered, and hides an LGAnimColor child during hover. It can also shrink
 * slightly while pressed. Awake collects the parts, using the Inspector fields when set and the
 * same GameObject's components otherwise. The pointer handlers and enable keep m_isPointerEnter,
 * the highlight and the animation object in step.
 */
using SELSALIO.Common;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;


namespace SELSALIO.Game.Match3
{
    public class LGGameButton : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler
    {
        public Button m_btn = null;
        public Image m_image = null;
        public Outline m_highlight = null;
        public bool m_isClickScale = false;
        [HideInInspector]
        public GameObject m_anim = null;

        protected bool m_isPointerEnter;

        void Awake()
        {
            if (m_btn == null)
                m_btn = GetComponent<Button>();
            if (m_image == null)
                m_image = GetComponent<Image>();

            // The first LGAnimColor found on this object or its children becomes m_anim, the
            // object shown or hidden on enable and hover.
            LGAnimColor animColor = this.GetComponentInChildren<LGAnimColor>();
            if (animColor != null)
                m_anim = animColor.gameObject;

            if (m_highlight != null)
                m_highlight.enabled = false;

            m_isPointerEnter = false;
        }


        /// <summary>
        /// Enabling always resets the image to white. Disabling greys it to 0.6 only when tint is
        /// true, and also clears the highlight and the hover flag. The animation object is shown
        /// only while the button is enabled.
        /// </summary>
        public void enable(bool b, bool tint = false)
        {
            m_btn.interactable = b;
            if (b)
            {
                if (m_image != null)
                    m_image.color = new Color(1.0f, 1.0f, 1.0f);
            }
            else
            {
                if (m_image != null && tint)
                    m_image.color = new Color(0.6f, 0.6f, 0.6f);
                if (m_highlight != null)
                    m_highlight.enabled = false;
                m_isPointerEnter = false;
            }

            if (m_anim != null)
                m_anim.SetActive(b);
        }

        public void Update()
        {
        }

        public bool isEnable()
        {
            return m_btn.interactable;
        }

        public bool isPointerEnter()
        {
            return m_isPointerEnter;
        }

        /// <summary>
        /// The null default lets code call the handler directly. The animation comes back whenever
        /// the Button component is enabled, even if it is not interactable. The highlight and hover
        /// flag are cleared only when interactable.
        /// </summary>
        public void OnPointerExit(PointerEventData eventData = null)
        {   
            if (m_btn.enabled)
            {
                if (m_anim != null)
                    m_anim.SetActive(true);
            }

            if (this.isEnable())
            {
                if (m_highlight != null)
                    m_highlight.enabled = false;
                m_isPointerEnter = false;
            }
        }

        /// <summary>
        /// Hiding the animation while hovered stops it from competing with the Outline highlight,
        /// which turns on only for an interactable button.
        /// </summary>
        public void OnPointerEnter(PointerEventData eventData = null)
        {
            if (m_btn.enabled)
            {
                if (m_anim != null)
                    m_anim.SetActive(false);
            }

            if (this.isEnable())
            {
                if (m_highlight != null)
                    m_highlight.enabled = true;
                m_isPointerEnter = true;
            }
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            // Shrinks to 95% only when interactable, while OnPointerUp always restores full scale,
            // so a release never leaves the button small.
            if (isEnable() && m_isClickScale)
                transform.localScale = new Vector3(0.95f, 0.95f, 1.0f);
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            if (m_isClickScale)
                transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
        }

        /// <summary>
        /// Toggles the Button's GameObject, which may be a different object from the one holding
        /// this script.
        /// </summary>
        public void setActive(bool b)
        {
            m_btn.gameObject.SetActive(b);
        }
    }
}
