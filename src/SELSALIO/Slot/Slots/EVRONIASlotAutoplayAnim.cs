/*
 * Runs a backlight effect on an autoplay toggle. While the parent Toggle is on, each frame
 * advances the inherited backlight animation. When the toggle turns off, the image goes fully
 * transparent.
 */
using SELSALIO.Game.Slots;
using SELSALIO.Slot;
using UnityEngine.UI;
using UnityEngine;

namespace SELSALIO.Slot.Slots
{
    /** EVRONIASlotAutoplayAnim
     */
    public class EVRONIASlotAutoplayAnim : LGBacklight
    {
        // member
        protected Toggle m_toggle = null;
        public bool m_isAnim = false;

        public override void initBackLight()
        {
            base.initBackLight();
            m_toggle = GetComponentInParent<Toggle>();
            // The image starts invisible (alpha 0) until the toggle is switched on.
            m_image.color = new Color(1.00f, 1.00f, 1.00f, 0.00f);
        }

        void Update()
        {
            if(m_isAnim)
            {
                updateBackLight();
            }

            // The animation starts on the frame after the toggle turns on, because updateBackLight
            // runs before this check.
            if(m_toggle.isOn == true && m_isAnim == false)
            {
                m_isAnim = true;
            }

            if(m_toggle.isOn == false && m_isAnim == true)
            {
                m_isAnim = false;
                m_image.color = new Color(1.00f, 1.00f, 1.00f, 0.00f);
            }
        }
    }
}
