/*
 * Pulses the inherited backlight while the parent Toggle is on, and clears the image to
 * transparent when the toggle turns off. initBackLight must run before Update, because Update
 * reads the toggle that it finds.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SELSALIO.Solreria.Slots
{
    public class EVRONIASlotAutoplayAnim : Game.Slots.LGBacklight
    {
        protected Toggle m_toggle;
        public bool m_isAnim;

        public override void initBackLight()
        {
            base.initBackLight();
            m_toggle = GetComponentInParent<Toggle>();
            m_image.color = new Color(1f,1f,1f, 0f);
        }

        void Update()
        {
            // This runs before the flag update below, so animation starts on the frame after the
            // toggle turns on.
            if( m_isAnim ) updateBackLight();

            if( m_toggle.isOn && !m_isAnim )  m_isAnim = true;
            if(!m_toggle.isOn &&  m_isAnim )
            {
                m_isAnim = false;
                m_image.color = new Color(1f,1f,1f, 0f);
            }
        }
    } // EVRONIASlotAutoplayAnim
}
