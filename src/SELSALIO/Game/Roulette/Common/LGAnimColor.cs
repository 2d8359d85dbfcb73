/*
 * Makes a UI Image blink by stepping its color every frame from one color to the other and back.
 * initAnimcolor, called from Awake, sets up a fixed step per frame that covers a share of the gap
 * between the two colors. updateAnimColor, called from Update, applies the step and turns around
 * at each end. The red channel decides when an end is reached, or the alpha channel when red does
 * not change. Derived classes can override initAnimcolor and share m_image and m_dec.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SELSALIO.Game.Roulette.Common
{
    public class LGAnimColor : MonoBehaviour
    {
        public Color m_color1 = new Color(1f, 1f, 1f, 0.4f); // normal+gray
        public Color m_color2 = new Color(1f, 1f, 1f, 1f); // hight+red
        /// <summary>
        /// Percent of the color gap covered per frame; initAnimcolor caps it at 50, so each half of
        /// the blink takes at least two frames.
        /// </summary>
        public int m_procent = 5; // x procent (total 100/procent). smooth blink
        
        protected Image m_image;
        private float m_color1r;
        private float m_color1g;
        private float m_color1b;
        private float m_color1a;
        private float m_color2r;
        private float m_color2g;
        private float m_color2b;
        private float m_color2a;
        private float m_stepr;
        private float m_stepg;
        private float m_stepb;
        private float m_stepa;
        protected bool m_dec;

        void Awake()
        {
            initAnimcolor();
        }

        public virtual void initAnimcolor()
        {
            m_image = GetComponent<Image>();
            if(m_procent > 50) m_procent = 50;
            m_color1a = m_color1.a;
            m_color1r = m_color1.r;
            m_color1g = m_color1.g;
            m_color1b = m_color1.b;
            
            m_color2a = m_color2.a;
            m_color2r = m_color2.r;
            m_color2g = m_color2.g;
            m_color2b = m_color2.b;
            
            // Per-frame steps: alpha 0.4 to 1 at 5 percent gives (1 - 0.4) * 5 / 100 = 0.03, so
            // one direction takes 20 frames. Red, green and blue are 1 in both default colors, so
            // their steps are 0.
            m_stepa = (m_color2a - m_color1a) * m_procent / 100;
            m_stepr = (m_color2r - m_color1r) * m_procent / 100;
            m_stepg = (m_color2g - m_color1g) * m_procent / 100;
            m_stepb = (m_color2b - m_color1b) * m_procent / 100;
            
            // The blink starts by falling toward color1. If red rises toward color2, it begins at
            // color2; otherwise it begins at color1, and the first update steps past color1, snaps
            // back to it and turns around.
            m_dec = true;
            if(m_stepr > 0) m_image.color = new Color (m_color2r, m_color2g, m_color2b, m_color2a);
            else m_image.color = new Color(m_color1r, m_color1g, m_color1b, m_color1a);
        } 

        void OnEnable()
        {
        }

        private void Update()
        {
            updateAnimColor();
        }

        public void updateAnimColor()
        {
            // Nothing happens until initAnimcolor has found an Image. Steps are per frame and not
            // scaled by time, so the blink speed follows the frame rate.
            if (m_image != null)
            {
                Color c = m_image.color;
                if (m_dec)
                {
                    // Step toward color1. Only red, or alpha when red does not change, is checked
                    // against the end; on reaching it the whole color snaps to color1, so the
                    // unchecked channels land exactly.
                    m_image.color = new Color(c.r - m_stepr, c.g - m_stepg, c.b - m_stepb, c.a - m_stepa);
                    
                    if(m_stepr != 0)
                    {
                        if (m_stepr > 0 && m_image.color.r <= m_color1r) // color1 < color2
                        {
                            m_dec = false;
                            m_image.color = new Color(m_color1r, m_color1g, m_color1b, m_color1a);
                        }
                        if (m_stepr < 0 && m_image.color.r >= m_color1r) // color1 > color2
                        {
                            m_dec = false;
                            m_image.color = new Color(m_color1r, m_color1g, m_color1b, m_color1a);
                        }
                    }
                    else
                    {
                        // With the defaults (red step 0, alpha step 0.03) this branch runs. For
                        // example 0.43 - 0.03 = 0.40 is <= 0.4, so the image snaps to color1 and
                        // starts rising.
                        if (m_stepa > 0 && m_image.color.a <= m_color1a) // color1 < color2
                        {
                            m_dec = false;
                            m_image.color = new Color(m_color1r, m_color1g, m_color1b, m_color1a);
                        }
                        if (m_stepa < 0 && m_image.color.a >= m_color1a) // color1 > color2
                        {
                            m_dec = false;
                            m_image.color = new Color(m_color1r, m_color1g, m_color1b, m_color1a);
                        }
                    }
                }
                else
                {
                    // Mirror of the falling half: step toward color2 and, once red (or alpha)
                    // passes it, snap to color2 and turn around.
                    m_image.color = new Color(c.r + m_stepr, c.g + m_stepg, c.b + m_stepb, c.a + m_stepa);
                    
                    if(m_stepr != 0)
                    {
                        if (m_stepr > 0 && m_image.color.r >= m_color2r) // color1 < color2
                        {
                            m_dec = true;
                            m_image.color = new Color(m_color2r, m_color2g, m_color2b, m_color2a);
                        }
                        if (m_stepr < 0 && m_image.color.r <= m_color2r) // color1 > color2
                        {
                            m_dec = true; 
                            m_image.color = new Color(m_color2r, m_color2g, m_color2b, m_color2a);
                        }
                    }
                    else
                    {
                        if (m_stepa > 0 && m_image.color.a >= m_color2a) // color1 < color2
                        {
                            m_dec = true;
                            m_image.color = new Color(m_color2r, m_color2g, m_color2b, m_color2a);
                        }
                        if (m_stepa < 0 && m_image.color.a <= m_color2a) // color1 > color2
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
