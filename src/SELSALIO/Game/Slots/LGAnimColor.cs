/*
 * Pulses the colour of the Image on the same object between m_color1 and m_color2, moving a fixed
 * step every frame. initAnimcolor, run from Awake, caches both colours' channels, turns m_procent
 * into a per-frame step for each channel and sets the starting colour. updateAnimColor, run from
 * Update, moves the colour one step in the direction held by m_dec. Once the colour reaches or
 * passes the end colour, it snaps to that colour and reverses. The red channel decides when to
 * reverse, and alpha decides only when the red step is zero.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SELSALIO.Game.Slots
{
public class LGAnimColor : MonoBehaviour
{
	protected Image m_image;
    public Color m_color1 = new Color(1.0f, 1.0f, 1.0f, 0.4f);
    public Color m_color2 = new Color(1.0f, 1.0f, 1.0f, 1.0f);
    /// <summary>
    /// Percent of the colour difference moved per frame; initAnimcolor caps it at 50, so each leg
    /// takes at least two frames.
    /// </summary>
    public int m_procent = 5;
    private float m_color1r, m_color1g, m_color1b, m_color1a;
    private float m_color2r, m_color2g, m_color2b, m_color2a;
    private float m_stepr, m_stepg, m_stepb, m_stepa;
    /// <summary>
    /// True while moving from m_color2 toward m_color1, false while moving back toward m_color2.
    /// </summary>
    protected bool m_dec;

	void Awake ()
	{
        initAnimcolor();
	}

    public virtual void initAnimcolor()
    {
        m_image = GetComponent<Image>();

        // There is only an upper cap; with 0 every step is 0, so the colour never changes after
        // the start.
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

        // With the defaults the alpha step is (1.0 - 0.4) * 5 / 100 = 0.03 and the red step is 0,
        // so alpha drives the pulse and each leg takes about 20 frames.
        m_stepa = ((m_color2a - m_color1a) * m_procent) / 100.0f;
        m_stepr = ((m_color2r - m_color1r) * m_procent) / 100.0f;
        m_stepg = ((m_color2g - m_color1g) * m_procent) / 100.0f;
        m_stepb = ((m_color2b - m_color1b) * m_procent) / 100.0f;

        m_dec = true;

        // A positive red step means m_color2 is redder, so the pulse starts there and decreases.
        // Otherwise it starts at m_color1, and with the defaults the first update already passes
        // it (0.4 - 0.03) and sets m_dec to false.
        if (m_stepr > 0.0f)
        {
            m_image.color = new UnityEngine.Color(m_color2r, m_color2g, m_color2b, m_color2a);
        }
        else
        {
            m_image.color = new UnityEngine.Color(m_color1r, m_color1g, m_color1b, m_color1a);
        }
    }
    
	void OnEnable()
	{
	}

	// Update is called once per frame
	void Update ()
	{
        updateAnimColor();
    }

    public void updateAnimColor()
    {
        // If the object has no Image, GetComponent returned null and the update does nothing.
        if (m_image != null)
        {
            UnityEngine.Color c = m_image.color;

            if (m_dec)
            {
                m_image.color = new UnityEngine.Color(c.r - m_stepr, c.g - m_stepg, c.b - m_stepb, c.a - m_stepa);

                // Both signs are checked because the step is a signed difference, so a decreasing
                // leg can make a channel value rise.
                if (m_stepr != 0.0f)
                {
                    if ((m_stepr > 0.0f) && (m_image.color.r <= m_color1r))
                    {
                        m_dec = false;
                        m_image.color = new UnityEngine.Color(m_color1r, m_color1g, m_color1b, m_color1a);

                    }
                    if ((m_stepr < 0.0f) && (m_image.color.r >= m_color1r))
                    {
                        m_dec = false;
                        m_image.color = new UnityEngine.Color(m_color1r, m_color1g, m_color1b, m_color1a);
                    }
                }
                else
                {
                    if ((m_stepa > 0.0f) && (m_image.color.a <= m_color1a))
                    {
                        m_dec = false;
                        m_image.color = new UnityEngine.Color(m_color1r, m_color1g, m_color1b, m_color1a);

                    }
                    if ((m_stepa < 0.0f) && (m_image.color.a >= m_color1a))
                    {
                        m_dec = false;
                        m_image.color = new UnityEngine.Color(m_color1r, m_color1g, m_color1b, m_color1a);
                    }
                }
            }
            else
            {
                m_image.color = new UnityEngine.Color(c.r + m_stepr, c.g + m_stepg, c.b + m_stepb, c.a + m_stepa);

                if (m_stepr != 0.0f)
                {
                    if ((m_stepr > 0.0f) && (m_image.color.r >= m_color2r))
                    {
                        m_dec = true;
                        m_image.color = new UnityEngine.Color(m_color2r, m_color2g, m_color2b, m_color2a);

                    }
                    if ((m_stepr < 0.0f) && (m_image.color.r <= m_color2r))
                    {
                        m_dec = true;
                        m_image.color = new UnityEngine.Color(m_color2r, m_color2g, m_color2b, m_color2a);
                    }
                }
                else
                {
                    if ((m_stepa > 0.0f) && (m_image.color.a >= m_color2a))
                    {
                        m_dec = true;
                        m_image.color = new UnityEngine.Color(m_color2r, m_color2g, m_color2b, m_color2a);

                    }
                    if ((m_stepa < 0.0f) && (m_image.color.a <= m_color2a))
                    {
                        m_dec = true;
                        m_image.color = new UnityEngine.Color(m_color2r, m_color2g, m_color2b, m_color2a);
                    }
                }
            }
        }
    }
}
}
