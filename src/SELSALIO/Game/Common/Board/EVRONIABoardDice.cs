/*
 * One die view, placed over a given rect by its factory. rollTo sets a face at once and stops a
 * running roll without landing it. animationRollTo starts a roll whose event calls onRoll, which
 * shows random tilted faces until m_rolls runs out, and then rollStop lands the die. START goes
 * out when a roll begins, and STOP goes out whenever a running roll is stopped: by landing,
 * rollTo, Hide or destroy.
 */
using System;
using SELSALIO.Common.Events;
using UnityEngine;
using UnityEngine.UI;

namespace SELSALIO.Game.Common.Board
{
    /// <summary>
    /// One die. animationRollTo shows random faces for a moment and lands on the value, sending
    /// LG_EVENT_ROLL_DICE_START and LG_EVENT_ROLL_DICE_STOP with the die's number around it.
    /// </summary>
    public class EVRONIABoardDice : EVRONIAGameObject
    {
        public Image m_image;
        public Sprite[] m_faces;                 // faces 1..6

        [NonSerialized] public EVRONIAObject m_owner;
        [NonSerialized] public int m_number;
        [NonSerialized] public int m_value;

        private int m_rolls;
        private string m_rollEvent;

        public static EVRONIABoardDice dice(EVRONIAObject prefab, RectTransform parent, EVRONIAObject owner, RectTransform rect, int number)
        {
            EVRONIABoardDice d = prefab.instantiate<EVRONIABoardDice>(parent);
            if (d == null) return null;
            d.m_owner = owner;
            d.m_number = number;
            // Stands where rect is and takes its size, whatever the parent.
            RectTransform rt = d.transform as RectTransform;
            if (rt != null && rect != null)
            {
                // With both anchors at the centre, sizeDelta is the full size, so the die takes
                // rect's size; position is copied in world space.
                rt.anchorMin = rt.anchorMax = new Vector2(0.5f, 0.5f);
                rt.sizeDelta = rect.rect.size;
                rt.position = rect.position;
            }
            return d;
        }

        public void rollTo(int value)
        {
            rollStop(false);
            show();
            face(value);
        }

        public void Hide()
        {
            rollStop(true);
            hide();
        }

        public void animationRollTo(int value)
        {
            m_value = value;
            // While a roll runs, no second roll and no second START event begin.
            if (m_rollEvent != null) return;
            show();
            // Later dice roll longer: die 0 gets 8 steps, and die 2 gets 8 + 2 * 2 = 12.
            m_rolls = 8 + 2 * m_number;
            m_rollEvent = uniqueEvent("roll");
            eventSign(m_rollEvent, onRoll);
            eventSend("LG_EVENT_ROLL_DICE_START", m_number);
            eventSchedule(m_rollEvent, m_rolls, 70, 0, null);
        }

        private void onRoll(LGEvent e)
        {
            if (--m_rolls > 0)
            {
                // Range with int bounds excludes the top value, so the faces are 1 to 6.
                face(UnityEngine.Random.Range(1, 7));
                rotateTo(UnityEngine.Random.Range(-25f, 25f), 0.06f);
                return;
            }
            rollStop(true);
        }

        // A roll in progress lands on m_value and reports its end.
        private void rollStop(bool land)
        {
            // Does nothing when no roll runs, so STOP is sent once per roll.
            if (m_rollEvent == null) return;
            eventUnschedule(m_rollEvent);
            eventUnsign(m_rollEvent, onRoll);
            m_rollEvent = null;
            rotateTo(0f);
            if (land) face(m_value);
            eventSend("LG_EVENT_ROLL_DICE_STOP", m_number);
        }

        private void face(int value)
        {
            m_value = value;
            if (m_image == null) return;
            // Values outside 1..m_faces.Length hide the image instead of indexing past the array;
            // value 3 shows m_faces[2].
            bool known = m_faces != null && value >= 1 && value <= m_faces.Length;
            m_image.enabled = known;
            if (known) m_image.sprite = m_faces[value - 1];
        }

        public void destroy()
        {
            rollStop(false);
            Destroy(gameObject);
        }
    }
}
