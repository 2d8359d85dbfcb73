/*
 * Pulses the alpha of a white UI Image every frame: down by m_step from m_start to 0, then up
 * until it passes m_max, then down again. OnEnable restarts the pulse from m_start.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SELSALIO.Game.Roulette.Common
{
    public class LGBacklight : MonoBehaviour
    {
        public float m_step = 0.04f;
        public float m_max = 0.75f;
        public float m_start = 1f;
        protected Image m_image;
        protected float m_alpha;
        protected bool m_dec;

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

        private void Update()
        {
            updateBackLight();
        }

        public void updateBackLight()
        {
            if (m_image != null)
            {
                // The color is written before the step, so the image shows the alpha from the
                // previous frame. With the defaults, alpha falls from 1 to 0 in 25 frames and
                // rises from 0 to 0.76 in 19 frames before turning.
                m_image.color = new Color (1f, 1f, 1f, m_alpha);
                if (m_dec)
                {
                    m_alpha -= m_step;
                    if (m_alpha < 0)
                    {
                        m_alpha = 0;
                        m_dec = false;
                        return;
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
