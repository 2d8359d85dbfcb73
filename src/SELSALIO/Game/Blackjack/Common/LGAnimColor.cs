/*
 * Pulses a UI Image's color back and forth between m_color1 and m_color2, moving a fixed fraction
 * of the gap each frame. initAnimcolor runs from Awake and can be overridden; it caches both
 * colors' channels, derives per-frame steps from m_procent and picks a starting end. Update then
 * calls updateAnimColor every frame. Each time an end is reached or passed, the color snaps to it
 * and the direction flips, and the cycle length depends on frame rate.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SELSALIO.Game.Blackjack.Common
{
    /// <summary>
    /// Animate image color parameters in range -  m_color1 <-> m_color2
    /// </summary>
    public class LGAnimColor : MonoBehaviour
    {

        protected Image m_image;
        public Color m_color1 = new Color(1, 1, 1, 0.4f);
        public Color m_color2 = new Color(1, 1, 1, 1);

        float m_color1r;
        float m_color1g;
        float m_color1b;
        float m_color1a;

        float m_color2r;
        float m_color2g;
        float m_color2b;
        float m_color2a;
        // step for one frame
        float m_stepr;
        float m_stepg;
        float m_stepb;
        float m_stepa;

        /// <summary>
        /// Percent of the color span moved per frame. initAnimcolor caps it at 50, so one direction
        /// takes at least two frames.
        /// </summary>
        public int m_procent = 5;

        /// <summary>
        /// True while moving toward m_color1, false while moving toward m_color2.
        /// </summary>
        protected bool m_dec;
        // Use this for initialization
        void Awake()
        {
            initAnimcolor();
           
        }

        public virtual void initAnimcolor()
        {
            m_image = GetComponent<Image>();
            if (m_procent > 50)
            {
                m_procent = 50;
            }

            m_color1a = m_color1.a;
            m_color1r = m_color1.r;
            m_color1g = m_color1.g;
            m_color1b = m_color1.b;

            m_color2a = m_color2.a;
            m_color2r = m_color2.r;
            m_color2g = m_color2.g;
            m_color2b = m_color2.b;

            // With the defaults (alpha 0.4 to 1, m_procent 5), m_stepa is 0.6 × 5 / 100 = 0.03 and
            // the RGB steps are 0, so each direction takes 20 frames.
            m_stepa = (m_color2a - m_color1a) * m_procent / 100;
            m_stepr = (m_color2r - m_color1r) * m_procent / 100;
            m_stepg = (m_color2g - m_color1g) * m_procent / 100;
            m_stepb = (m_color2b - m_color1b) * m_procent / 100;
            m_dec = true;

            // Starts at m_color2 only when red rises from color1 to color2. Otherwise, including
            // the default white-to-white case, it starts at m_color1, and the first update snaps
            // there and turns upward.
            if (m_stepr > 0)
                m_image.color = new Color(m_color2r, m_color2g, m_color2b, m_color2a);
            else
                m_image.color = new Color(m_color1r, m_color1g, m_color1b, m_color1a);


        }

        void OnEnable()
        {
        }

        // Animation
        void Update()
        {
            updateAnimColor();
        }
        public void updateAnimColor()
        {
            if (m_image != null)
            {
                Color col = m_image.color;
                if (m_dec)
                {
                    m_image.color = new Color(col.r - m_stepr, col.g - m_stepg, col.b - m_stepb, col.a - m_stepa);
                    // End detection tests red when red changes and falls back to alpha otherwise.
                    // Green and blue are never tested, and if both the red and alpha steps are
                    // zero the direction never flips.
                    if (m_stepr != 0)
                    {
                        // The sign of the step decides which comparison means the end has been
                        // reached or passed.
                        if (m_stepr > 0 && m_image.color.r <= m_color1r)
                        {
                            m_dec = false;
                            // Snapping to the exact end removes the last step's overshoot before
                            // the direction reverses.
                            m_image.color = new Color(m_color1r, m_color1g, m_color1b, m_color1a);

                        }
                        else if (m_stepr < 0 && m_image.color.r >= m_color1r)
                        {
                            m_dec = false;
                            m_image.color = new Color(m_color1r, m_color1g, m_color1b, m_color1a);

                        }
                    }
                    else
                    {
                        if (m_stepa > 0 && m_image.color.a <= m_color1a)
                        {
                            m_dec = false;
                            m_image.color = new Color(m_color1r, m_color1g, m_color1b, m_color1a);
                        }
                        else if (m_stepa < 0 && m_image.color.a >= m_color1a)
                        {
                            m_dec = false;
                            m_image.color = new Color(m_color1r, m_color1g, m_color1b, m_color1a);
                        }
                    }
                }
                else
                {
                    // Mirrors the branch above: it adds the steps and snaps to m_color2 once red,
                    // or alpha when red is constant, reaches it.
                    m_image.color = new Color(col.r + m_stepr, col.g + m_stepg, col.b + m_stepb, col.a + m_stepa);
                    if (m_stepr != 0)
                    {
                        if (m_stepr > 0 && m_image.color.r >= m_color2r)
                        {
                            m_dec = true;
                            m_image.color = new Color(m_color2r, m_color2g, m_color2b, m_color2a);
                        }
                        else if (m_stepr < 0 && m_image.color.r <= m_color2r)
                        {
                            m_dec = true;
                            m_image.color = new Color(m_color2r, m_color2g, m_color2b, m_color2a);
                        }
                    }
                    else
                    {
                        if (m_stepa > 0 && m_image.color.a >= m_color2a)
                        {
                            m_dec = true;
                            m_image.color = new Color(m_color2r, m_color2g, m_color2b, m_color2a);
                        }
                        else if (m_stepa < 0 && m_image.color.a <= m_color2a)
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
