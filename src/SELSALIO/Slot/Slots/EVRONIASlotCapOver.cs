/*
 * Handles pointer input over one payline cap inside the parent EVRONIASlotLines. Entering the cap
 * previews its line unless the slot is spinning or stopping, and leaving clears the previews. Caps
 * 13 and 14 also toggle the static LGWSlot.m_isBot flag. Holding cap 14 for more than 4 and less
 * than 10 real-time seconds sets the flag, and a release on cap 13 clears it. Each change plays
 * the reel-stop sound when sounds exist.
 */
using SELSALIO.Game.Slots;
using SELSALIO.Slot;
using UnityEngine;
using UnityEngine.EventSystems;

namespace SELSALIO.Slot.Slots
{
    public class EVRONIASlotCapOver : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        protected EVRONIASlotLines m_lines;
        protected int m_id;
        protected float m_time;
        protected LGWSlot m_slot;

        void Start()
        {
            m_lines = GetComponentInParent<EVRONIASlotLines>();
            m_slot = m_lines.m_slot;
            m_time = 0.00f;
        }

        /// <summary>
        /// The id must be set before use, since it picks the line to preview and the cap-specific
        /// behaviour.
        /// </summary>
        public void idSet(int id)
        {
            m_id = id;
        }

        public void onPointerEnter()
        {
            if(m_slot != null)
            {
                if(m_slot.m_state.isSpinOrStopping())
                {
                    return;
                }
            }

            m_lines.showLineNormal(m_id);
        }

        public void onPointerExit()
        {
            m_lines.deleteLinesNormal();
        }

        public void OnPointerDown(UnityEngine.EventSystems.PointerEventData eventData)
        {
            if (m_id == 14)
            {
                // Real time is used so that the hold measurement ignores Time.timeScale.
                m_time = Time.realtimeSinceStartup;
            }
        }

        public void OnPointerUp(UnityEngine.EventSystems.PointerEventData eventData)
        {
            if (m_id == 14)
            {
                float validTime = Time.realtimeSinceStartup - m_time;
                if (validTime > 4.00f && validTime < 10.00f)
                {
                    LGWSlot.m_isBot = true;
                    if(m_slot.m_sounds != null)
                    {
                        m_slot.m_sounds.playReelStop();
                    }
                }
            }

            if(m_id == 13 && LGWSlot.m_isBot == true)
            {
                LGWSlot.m_isBot = false;
                if(m_slot.m_sounds != null)
                {
                    m_slot.m_sounds.playReelStop();
                }
            }
        }
    }
}
