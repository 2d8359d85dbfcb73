/*
 * Wraps a UI Button with game visuals: a grey tint when disabled, an Outline highlight while the
 * pointer is over it, an optional 95% press scale, and a child LGAnimColor pulse that hides under
 * the pointer. Awake fills missing Button and Image references from the same GameObject and finds
 * the pulse object. enable switches all of these together, and the hover handlers change the
 * highlight only while the button is interactable.
 */
using SELSALIO.Modules;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace SELSALIO.Game.Blackjack.Common
{
    public class LGGameButton : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler
    {
        public Button m_btn;
        public Image m_image;
        public Outline m_highlight;

        [HideInInspector]
        public GameObject m_anim;
        public bool m_isClickScale;

        protected bool m_isPointerEnter;

        void Awake()
        {
            if (m_btn == null)
                m_btn = GetComponent<Button>();
            
            if (m_image == null)
                m_image = GetComponent<Image>();

            // GetComponentInChildren also searches this GameObject itself, so the pulse may be
            // found here.
            LGAnimColor anim = GetComponentInChildren<LGAnimColor>();


            if (anim!=null)
                m_anim = anim.gameObject;

            if (m_highlight != null) 
                m_highlight.enabled = false;

            m_isPointerEnter = false;
        }

        public void enable(bool b, bool tint=true)
        {
            m_btn.interactable = b;

            if (b)
            {
                // Cycling the component off and on runs its disable and enable callbacks after
                // interactable is set.
                m_btn.enabled = false;
                m_btn.enabled = true;
                if (m_image != null)
                    m_image.color = new Color(1, 1, 1);
            }
            else
            {
                if (m_image!=null && tint)
                    m_image.color = new Color(0.5f, 0.5f, 0.5f);
                
                // With the Button component disabled, the pointer handlers no longer toggle the
                // pulse object.
                m_btn.enabled = false;

                if (m_highlight!=null)
                    m_highlight.enabled=false;
                m_isPointerEnter=false;
            }

            if (m_anim!=null)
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
        /// The parameters default to null so game code can call these handlers without an event.
        /// </summary>
        public void OnPointerExit(PointerEventData eventData=null) // game button
        {
            if (m_btn.enabled && m_anim != null)
                m_anim.SetActive(true);
            
            if (isEnable())
            {
                if (m_highlight!=null)
                {
                    m_highlight.enabled=false;
                }
                m_isPointerEnter=false;
            }
        }

        public void OnPointerEnter(PointerEventData eventData=null) // game button
        {
            if (m_btn.enabled && m_anim != null)
                m_anim.SetActive(false);

            if (isEnable())
            {
                if (m_highlight!=null)
                {
                    m_highlight.enabled=true;
                }
                m_isPointerEnter=true;
            }
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            if (isEnable() && m_isClickScale)
            {
                transform.localScale = new Vector3(0.95f, 0.95f, 1);
            }
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            // Resets the scale even when the button is not interactable, so a press that began
            // before disabling still restores it.
            if (m_isClickScale)
            {
                transform.localScale = new Vector3(1, 1, 1);
            }
        }

        public void setActive(bool b)
        {
            // Acts on the Button's GameObject, which may not be this component's own GameObject.
            m_btn.gameObject.SetActive(b);
        }
    }
}
