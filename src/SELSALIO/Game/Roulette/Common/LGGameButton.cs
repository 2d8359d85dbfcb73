/*
 * Wraps a UI Button with pointer handling. enable switches several things together: interactivity,
 * a grey tint, the outline highlight and a child blink object, which Awake finds through its
 * LGAnimColor. Pointer enter and exit show the outline and hide the blink only while the button is
 * interactable. Press and release can shrink the button to 95 percent and restore it.
 */
using SELSALIO.Game.Roulette.Common;
using SELSALIO.Common.Events;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace SELSALIO.Game.Roulette.Common
{
    public class LGGameButton : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler, IPointerUpHandler
    {
        [HideInInspector] public GameObject m_anim;
        public Button m_btn;
        public Image m_image;
        public Outline m_highlight;
        public bool m_isClickScale;
        protected bool m_isPointerEnter;

        private void Awake()
        {
            if(m_btn == null) m_btn = GetComponent<Button>();
            if(m_image == null) m_image = GetComponent<Image>();
            
            LGAnimColor anim = GetComponentInChildren<LGAnimColor>();
            if (anim != null) m_anim = anim.gameObject;
            
            if(m_highlight != null) m_highlight.enabled = false;
            m_isPointerEnter = false;
        }
        
        public void enable(bool b, bool tint=true)
        {
            m_btn.interactable = b;
            if (b)
            {
                // Turning the component off and on again makes Unity run its OnDisable and
                // OnEnable again.
                m_btn.enabled = false;
                m_btn.enabled = true;
                if(m_image != null) m_image.color = new Color(1f, 1f, 1f);
            }
            else
            {
                if(m_image != null && tint) m_image.color = new Color(0.5f, 0.5f, 0.5f);
                // With the Button component disabled, OnPointerEnter and OnPointerExit leave the
                // blink object alone, so it stays hidden until enable(true).
                m_btn.enabled = false;
                if(m_highlight != null) m_highlight.enabled = false;
                m_isPointerEnter = false;
            }
            
            if(m_anim != null) m_anim.SetActive(b);
        }

        public void Update()
        {

        }

        /// <summary>
        /// Reports the button's interactable flag, not whether the component is enabled.
        /// </summary>
        public bool isEnable()
        {
            return m_btn.interactable;
        }

        public bool isPointerEnter()
        {
            return m_isPointerEnter;
        }

        public void OnPointerExit(PointerEventData eventData = null)
        {
            if (m_btn.enabled)
            {
                if(m_anim != null) m_anim.SetActive(true);
            }
            
            if (isEnable())
            {
                if(m_highlight != null) m_highlight.enabled = false;
                m_isPointerEnter = false;
            }
        }

        public void OnPointerEnter(PointerEventData eventData = null)
        {
            if (m_btn.enabled && m_anim != null)
            {
                m_anim.SetActive(false);
            }
            
            if (isEnable())
            {
                if(m_highlight != null) m_highlight.enabled = true;
                m_isPointerEnter = true;
            }
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            if (isEnable())
            {
                if (m_isClickScale) transform.localScale = new Vector3(0.95f, 0.95f, 1f);
            }

        }

        public void OnPointerUp(PointerEventData eventData)
        {
            // Scale is reset without checking isEnable, so a button disabled while held down still
            // returns to full size.
            if (m_isClickScale) transform.localScale = new Vector3(1, 1, 1);
        }
        
        public void setActive(bool b)
        {
            m_btn.gameObject.SetActive(b);
        }
    }
}
