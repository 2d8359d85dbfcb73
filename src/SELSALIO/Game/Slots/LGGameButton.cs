/*
 * Adds hover and press feedback to a UI Button. When the button is disabled it is greyed out, an
 * Outline highlights it while the pointer is over it, an LGAnimColor child object is hidden during
 * hover, and the button can shrink slightly while pressed. Awake fills in missing references, and
 * enable() switches interactivity and these visuals together. The hover and press handlers act
 * only while the button is interactable, which lets isEnable gate them.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace SELSALIO.Game.Slots
{
    public class LGGameButton : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler
    {
        public Button m_btn;
        public Image m_image;
        public bool m_isTint = true;
        public Outline m_highlight;
        public bool m_isClickScale;
        [HideInInspector]
        public GameObject m_anim;

        protected bool m_isPointerEnter;

        private void Awake()
        { 
            if (m_btn == null) m_btn = GetComponent<Button>();
            if (m_image == null) m_image = GetComponent<Image>();

            // GetComponentInChildren also checks this object itself, so an LGAnimColor here or on
            // a child becomes m_anim.
            LGAnimColor anim = GetComponentInChildren<LGAnimColor>();
            if (anim != null) m_anim = anim.gameObject;
            if (m_highlight != null) m_highlight.enabled = false;
            m_isPointerEnter = false;
        }

        /// <summary>
        /// Disabling clears the hover state and highlight here because OnPointerExit ignores a
        /// disabled button. Enabling resets the colour to white whatever m_isTint is, and it shows
        /// m_anim even if the pointer is still over the button.
        /// </summary>
        public void enable(bool b)
        {
            m_btn.interactable = b;
            if (b)
            {
                if (m_image != null) m_image.color = new Color(1.0f, 1.0f, 1.0f);
            }
            else
            {
                if (m_image != null && m_isTint) m_image.color = new Color(0.6f, 0.6f, 0.6f);

                if (m_highlight != null)
                {
                    m_highlight.enabled = false;

                }
                m_isPointerEnter = false;
            }
            if (m_anim != null)
            {
                m_anim.SetActive(b);
            }
        }

        public void setTint(bool tint)
        {
            m_isTint = tint;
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
        /// The default null argument lets code call the handler directly without an event.
        /// </summary>
        public void OnPointerExit( PointerEventData eventData = null )
        {
            if( isEnable() )
            {
                if (m_anim != null)
                {
                    m_anim.SetActive( true );
                }
                if( m_highlight != null )
                {
                    m_highlight.enabled = false;
                }
                m_isPointerEnter = false;
            }
        }

        public void OnPointerEnter( PointerEventData eventData = null )
        {
            if( isEnable() )
            {
                if( m_anim != null )
                {
                    m_anim.SetActive( false );
                }
                if( m_highlight != null )
                {
                    m_highlight.enabled = true;
                }
                m_isPointerEnter = true;
            }
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            if( isEnable() && m_isClickScale )
            {
                transform.localScale = new Vector3( 0.95f, 0.95f, 1.0f );
            }
        }

        /// <summary>
        /// This is not gated by isEnable, so the scale is restored even if the button was disabled
        /// mid-press.
        /// </summary>
        public void OnPointerUp(PointerEventData eventData)
        {
            if (m_isClickScale)
            {
                transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
            }
        }

        /// <summary>
        /// This acts on m_btn's GameObject, which can differ from the one this component sits on.
        /// </summary>
        public void setActive( bool b )
        {
            m_btn.gameObject.SetActive( b );
        }
    }
}
