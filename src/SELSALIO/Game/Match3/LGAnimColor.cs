/*
 * Pulses a UI Image's colour between m_color1 and m_color2, moving by a fixed share of the colour
 * difference each frame. initAnimcolor reads the Image, works out one step per channel from
 * m_procent and sets the starting colour. Update then calls updateAnimColor. It subtracts the
 * steps while m_dec is true, heading toward m_color1, and adds them while it is false, heading
 * toward m_color2. At each end it snaps to the exact colour and flips m_dec. The end of a leg is
 * detected on the red channel, or on alpha when red does not change.
 */
using SELSALIO.Common;

using UnityEngine;
using UnityEngine.UI;



namespace SELSALIO.Game.Match3
{
    public class LGAnimColor : MonoBehaviour
    {
        /// <summary>
        /// Filled by initAnimcolor; if the GameObject has no Image, updateAnimColor does nothing.
        /// </summary>
        protected Image m_image;

        public Color m_color1 = new Color(1.0f, 1.0f, 1.0f, 0.4f);
        public Color m_color2 = new Color(1.0f, 1.0f, 1.0f, 1.0f);

        float m_color1r;
        float m_color1g;
        float m_color1b;
        float m_color1a;

        float m_color2r;
        float m_color2g;
        float m_color2b;
        float m_color2a;

        float m_stepr;
        float m_stepg;
        float m_stepb;
        float m_stepa;

        /// <summary>
        /// Percentage of the colour difference moved per frame, capped at 50 in initAnimcolor; at
        /// the default 5 a full leg takes 20 frames.
        /// </summary>
        public int m_procent = 5;
        protected bool m_dec;

        void Awake()
        {
            initAnimcolor();
        }

        public virtual void initAnimcolor()
        {
            m_image = this.GetComponent<Image>();
            // The cap keeps one step from covering more than half of the range.
            if (m_procent > 50)
                m_procent = 50;
            m_color1a = m_color1.a;
            m_color1r = m_color1.r;
            m_color1g = m_color1.g;
            m_color1b = m_color1.b;
            m_color2a = m_color2.a;
            m_color2r = m_color2.r;
            m_color2g = m_color2.g;
            m_color2b = m_color2.b;

            // With the default colours, alpha gets a step of (1.0 - 0.4) * 5 / 100 = 0.03 and red
            // gets 0, so alpha alone decides when a leg ends.
            m_stepa = (m_color2a - m_color1a) * m_procent / 100.0f;
            m_stepr = (m_color2r - m_color1r) * m_procent / 100.0f;
            m_stepg = (m_color2g - m_color1g) * m_procent / 100.0f;
            m_stepb = (m_color2b - m_color1b) * m_procent / 100.0f;

            // When red rises toward m_color2, the image starts at m_color2 and fades down.
            // Otherwise it starts at m_color1. With the defaults the first update overshoots below
            // 0.4 alpha, snaps back to m_color1 and turns toward m_color2.
            m_dec = true;
            if (m_stepr > 0)
                m_image.color = new Color(m_color2r, m_color2g, m_color2b, m_color2a);
            else
                m_image.color = new Color(m_color1r, m_color1g, m_color1b, m_color1a);
        }

        void OnEnable()
        {

        }

        void Update()
        {
            updateAnimColor();
        }

        public void updateAnimColor()
        {
            if (m_image != null)
            {
                // Each step builds on the colour currently on the Image, so a colour set on it
                // from elsewhere changes where the next step starts.
                Color cur = m_image.color;
                if (m_dec)
                {
                    
                    m_image.color = new Color(cur.r - m_stepr, cur.g - m_stepg, cur.b - m_stepb, cur.a - m_stepa);

                    // Green and blue are never tested. A leg ends on red when its step is
                    // non-zero, otherwise on alpha. The sign of the step decides which side counts
                    // as reaching the end.
                    if (m_stepr != 0.0f)
                    {
                        if (m_stepr > 0.0f && m_image.color.r <= m_color1r)
                        {
                            m_dec = false;
                            // Snapping to the exact endpoint removes the overshoot of the last
                            // step, so float drift never builds up across cycles.
                            m_image.color = new Color(m_color1r, m_color1g, m_color1b, m_color1a);
                        }
                        if (m_stepr < 0.0f && m_image.color.r >= m_color1r)
                        {
                            m_dec = false;
                            m_image.color = new Color(m_color1r, m_color1g, m_color1b, m_color1a);
                        }
                    }
                    else
                    {
                        if (m_stepa > 0.0f && m_image.color.a <= m_color1a)
                        {
                            m_dec = false;
                            m_image.color = new Color(m_color1r, m_color1g, m_color1b, m_color1a);
                        }
                        if (m_stepa < 0.0f && m_image.color.a >= m_color1a)
                        {
                            m_dec = false;
                            m_image.color = new Color(m_color1r, m_color1g, m_color1b, m_color1a);
                        }
                    }
                }
                else
                {
                    
                    // Increasing leg toward m_color2, mirroring the decreasing branch above with
                    // the comparisons reversed.
                    m_image.color = new Color(cur.r + m_stepr, cur.g + m_stepg, cur.b + m_stepb, cur.a + m_stepa);

                    if (m_stepr != 0.0f)
                    {
                        if (m_stepr > 0.0f && m_image.color.r >= m_color2r)
                        {
                            m_dec = true;
                            m_image.color = new Color(m_color2r, m_color2g, m_color2b, m_color2a);
                        }
                        if (m_stepr < 0.0f && m_image.color.r <= m_color2r)
                        {
                            m_dec = true;
                            m_image.color = new Color(m_color2r, m_color2g, m_color2b, m_color2a);
                        }
                    }
                    else
                    {
                        if (m_stepa > 0.0f && m_image.color.a >= m_color2a)
                        {
                            m_dec = true;
                            m_image.color = new Color(m_color2r, m_color2g, m_color2b, m_color2a);
                        }
                        if (m_stepa < 0.0f && m_image.color.a <= m_color2a)
                        {
                            m_dec = true;
                            m_image.color = new Color(m_color2r, m_color2g, m_color2b, m_color2a);
                        }
                    }
                }

            }
        }
    }
}
