/*
 * Makes a white UI Image blink by sweeping its alpha from m_start down to 0, then up past m_max,
 * and back again, by m_step each frame. OnEnable restarts the sweep from m_start, heading down.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SELSALIO.Game.Blackjack.Common
{
    /// <summary>
    /// Animate image alpha parameter in range 0 - m_max
    /// </summary>
    public class LGBacklight : MonoBehaviour
    {

        protected Image m_image;
        public float m_step = 0.04f;
        public float m_max = 0.75f;
        public float m_start = 1.0f;
        protected float m_alpha;
        protected bool m_dec;

        // Use this for initialization
        void Awake()
        {
            initBackLight();
        }

        public virtual void initBackLight()
        {
            m_image = GetComponent<Image>();
            m_alpha = m_start;
            m_dec = true;
        }

        void OnEnable()
        {
            m_alpha = m_start;
            m_dec = true;
        }

        // Animate
        void Update()
        {
            updateBackLight();
        }

        public void updateBackLight()
        {
            if (m_image != null)
            {
                // The color is applied before the step, so the image shows the previous frame's
                // alpha.
                m_image.color = new Color(1.0f, 1.0f, 1.0f, m_alpha);
                if (m_dec)
                {
                    m_alpha = m_alpha - m_step;
                    if (m_alpha < 0.0f)
                    {
                        m_alpha = 0;
                        m_dec = false;
                    }
                }
                else
                {
                    m_alpha = m_alpha + m_step;
                    // Rising stops only after alpha exceeds m_max, so the peak can sit up to one
                    // step above it. With the defaults 0.04 and 0.75, the peak is 0.76.
                    if (m_alpha > m_max)
                        m_dec = true;
                }
            }
        }
    }

}
