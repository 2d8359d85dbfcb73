/*
 * Fades a white Image's alpha by m_step per frame, down from m_start to 0 and then up past m_max,
 * and repeats. Awake and OnEnable both restart from m_start, moving down.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SELSALIO.Game.Slots
{
public class LGBacklight : MonoBehaviour
{
	protected Image m_image;
    public float m_step     = 0.04f;
    public float m_max      = 0.75f;
    public float m_start    = 1.0f;
    protected float m_alpha;
    protected bool m_dec;


	void Awake ()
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

	// Update is called once per frame
	void Update ()
	{
        updateBackLight();
	}

    public void updateBackLight()
    {
        if (m_image != null)
        {
            // The colour is set before stepping, so the shown alpha lags one frame. Rising in
            // steps of 0.04, it turns only after passing 0.75, at about 0.76.
            m_image.color = new UnityEngine.Color(1.0f, 1.0f, 1.0f, m_alpha);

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
