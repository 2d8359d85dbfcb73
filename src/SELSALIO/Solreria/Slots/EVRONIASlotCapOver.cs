/*
 * Handles pointer input on one line cap of a slot, whose line number idSet assigns. Hovering shows
 * that payline through the parent EVRONIASlotLines unless the slot is spinning or stopping, and
 * leaving clears the lines. Caps 13 and 14 also form a press gesture on the static LGWSlot.m_isBot
 * flag. Holding cap 14 for between 4 and 10 seconds sets the flag, and releasing cap 13 clears it.
 * Each change plays the reel-stop sound.
 */
using UnityEngine;
using UnityEngine.EventSystems;


namespace SELSALIO.Solreria.Slots
{
    public class EVRONIASlotCapOver : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
    {
        protected EVRONIASlotLines m_lines;
        protected int m_id;
        protected LGWSlot m_slot;

        protected float m_time;

        void Start()
        {
            m_lines = GetComponentInParent<EVRONIASlotLines>();
            // EVRONIASlotLines must be a parent, otherwise this throws at start.
            m_slot = m_lines.m_slot;
            m_time = 0;
        }

        public void idSet(int id)
        {
            m_id = id;
        }

        public void onPointerEnter()
        {
            if( m_slot != null && m_slot.m_state.isSpinOrStopping() ) return;

            m_lines.showLineNormal(m_id);
        }

        public void onPointerExit()
        {
            m_lines.deleteLinesNormal();
        }


		public void OnPointerDown(PointerEventData eventData)
		{
            // Real time is used, so the hold is measured independently of Time.timeScale.
            if(m_id == 14) m_time = Time.realtimeSinceStartup;
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            if(m_id == 14)
            {
                // Example: pressed at 100.0 s and released at 106.5 s gives dt 6.5, inside the
                // window, while a 3 s or 12 s hold does nothing.
                float dt = Time.realtimeSinceStartup - m_time;
                if(dt > 4f && dt < 10f)
                {
                    LGWSlot.m_isBot = true;
                    if(m_slot.m_sounds != null) m_slot.m_sounds.playReelStop();
                }
            }

            if(m_id == 13 && LGWSlot.m_isBot)
            {
                LGWSlot.m_isBot = false;
                if(m_slot.m_sounds != null) m_slot.m_sounds.playReelStop();
            }
        }


    } // EVRONIASlotCapOver
}
