/*
 * Makes a white UI Image's alpha breathe. It starts at m_start, drops by m_step per frame to 0,
 * then climbs until it passes m_max and falls again. Awake and every OnEnable restart the cycle
 * from m_start, fading down.
 */
using SELSALIO.Common;

using UnityEngine;
using UnityEngine.UI;



namespace SELSALIO.Game.Match3
{
    public class LGBacklight : MonoBehaviour
    {
        protected Image m_image;

        public float m_step = 0.04f;
        public float m_max = 0.75f;
        public float m_start = 1.0f;

        protected float m_alpha;

        protected bool m_dec;

        void Awake()
        {
            initBackLight();
        }

        public virtual void initBackLight()
        {
            m_image = this.GetComponent<Image>();
            m_alpha = m_start;
            m_dec = true;
        }

        void OnEnable()
        {
            // Restarting here means each time the object is shown again, the pulse begins from
            // m_start rather than where it stopped.
            m_alpha = m_start;
            m_dec = true;
        }

        void Update()
        {
            updateBackLight();
        }

        public void updateBackLight()
        {
            if (m_image != null)
            {
                // The colour is written before alpha changes, so each frame shows last frame's
                // value. With the defaults the climb goes 0, 0.04, … 0.76, and 0.76 is shown once
                // before the fall, because the top is not clamped.
                m_image.color = new Color(1.0f, 1.0f, 1.0f, m_alpha);

                if (m_dec)
                {
                    m_alpha -= m_step;
                    if (m_alpha < 0.0f)
                    {
                        m_alpha = 0.0f;
                        m_dec = false;
                    }
                }
                else
                {
                    m_alpha += m_step;
                    if (m_alpha > m_max)
                    {
                        m_dec = true;
                    }
                }
            }
        }
    }
}
