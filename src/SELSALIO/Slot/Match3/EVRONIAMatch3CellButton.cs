/*
 * Turns pointer drags on a cell into swap requests. Each button finds its cell from its own
 * parents and the field starting from its parent's parent. The static m_cellDrag is shared by all
 * buttons, so only one cell is dragged at a time. While MState waits, the cell follows the cursor;
 * once the pointer has moved far enough, swapAttempt picks the neighbor in the dominant direction
 * and asks the field to swap. Otherwise the cell snaps back to where it started.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace SELSALIO.Slot.Match3
{
    public class EVRONIAMatch3CellButton : EventTrigger
    {
        private EVRONIAMatch3Cell           m_cell;
        private ILGVMatch3Field         m_field;
        private Vector2                 m_positionBegin;
        /// <summary>
        /// Public so that another button can snap this cell back when a new drag starts elsewhere.
        /// </summary>
        public Vector3                  m_cellPositionBegin;
        protected LGWMatch3             m_match3;

        private Vector3                 m_screenPoint;
        /// <summary>
        /// Keeps the grab point under the cursor instead of jumping the cell's center to it.
        /// </summary>
        private Vector3                 m_offset;
        static EVRONIAMatch3Cell            m_cellDrag;

        void Start() 
        {
            m_cell = GetComponentInParent<EVRONIAMatch3Cell>();
            m_field = transform.parent.gameObject.GetComponentInParent<ILGVMatch3Field>();
            m_match3 = m_field.match3Window();
        }

        public override void OnBeginDrag(PointerEventData eventData)
        {
            if (!MState.isWait())
            {
                return;
            }

            m_positionBegin = eventData.position;
            m_cellPositionBegin = m_cell.transform.position;

            m_screenPoint = Camera.main.WorldToScreenPoint(m_cell.transform.position);
            // The cursor is converted to world space at the cell's own screen depth,
            // m_screenPoint.z.
            m_offset = m_cell.transform.position - Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, m_screenPoint.z));

            m_cell.bringToFront();

            // A different cell left mid-drag goes back to its start position before this one takes
            // over.
            if (m_cellDrag != null
                && m_cellDrag != m_cell
                )
            {
                EVRONIAMatch3CellButton m_cellDragButton = m_cellDrag.GetComponentInChildren<EVRONIAMatch3CellButton>();
                if (m_cellDragButton != null)
                {
                    m_cellDrag.transform.position = m_cellDragButton.m_cellPositionBegin;
                }
            }

            m_cellDrag = m_cell;
        }

        public override void OnDrag(PointerEventData eventData)
        {
            if (!MState.isWait())
            {
                return;
            }

            // Events are ignored unless this cell is the one being dragged (none is once a swap
            // has started).
            if (m_cellDrag == null
                || m_cell.uniqueName() != m_cellDrag.uniqueName()
                )
            {
                return;
            }

            Vector3 cursorPoint = new Vector3(Input.mousePosition.x, Input.mousePosition.y, m_screenPoint.z);
            Vector3 cursorPosition = Camera.main.ScreenToWorldPoint(cursorPoint) + m_offset;
            m_cell.transform.position = cursorPosition;

            // Distance is the sum of absolute screen-pixel moves: dx 30 and dy -25 give 55, which
            // is over 50, so a swap is tried while still dragging.
            float dx = eventData.position.x - m_positionBegin.x;
            float dy = eventData.position.y - m_positionBegin.y;
            if (Mathf.Abs(dx) + Mathf.Abs(dy) > 50)
            {
                swapAttempt(dx, dy);
            }
        }

        public override void OnEndDrag(PointerEventData eventData)
        {
            if (!MState.isWait())
            {
                return;
            }

            if (m_cellDrag == null || m_cell.uniqueName() != m_cellDrag.uniqueName())
            {
                return;
            }

            float dx = eventData.position.x - m_positionBegin.x;
            float dy = eventData.position.y - m_positionBegin.y;
            // Release uses lower thresholds: over 7 pixels here, over 10 on drop, and shorter
            // moves snap back.
            if (Mathf.Abs(dx) + Mathf.Abs(dy) > 7)
            {
                swapAttempt(dx, dy);
            }
            else
            {
                m_cell.transform.position = m_cellPositionBegin;
            }
        }

        public override void OnDrop(PointerEventData eventData)
        {
            if (!MState.isWait())
            {
                return;
            }

            if (m_cellDrag == null || m_cell.uniqueName() != m_cellDrag.uniqueName())
            {
                return;
            }

            float dx = eventData.position.x - m_positionBegin.x;
            float dy = eventData.position.y - m_positionBegin.y;
            if (Mathf.Abs(dx) + Mathf.Abs(dy) > 10)
            {
                swapAttempt(dx, dy);
            }
            else
            {
                m_cell.transform.position = m_cellPositionBegin;
            }
        }

        /// <summary>
        /// Checks run first: a move of 3 pixels or less, a frozen cell, a missing neighbor or a
        /// frozen neighbor each snap the cell back with no swap.
        /// </summary>
        protected void swapAttempt(float dx, float dy)
        {
            if (Mathf.Abs(dx) + Mathf.Abs(dy) <= 3)
            {
                m_cell.transform.position = m_cellPositionBegin;
                return;
            }

            if (m_cell.isFeatureFreezing())
            {
                m_cell.transform.position = m_cellPositionBegin;
                return;
            }
            else
            {
                // A larger horizontal distance picks a column neighbor; a tie goes vertical.
                if (Mathf.Abs(dx) > Mathf.Abs(dy))
                {
                    int x = dx>0 ? m_cell.posX()+1 : m_cell.posX()-1;
                    int y = m_cell.posY();

                    VELDETOMatch3Cell cell2 = m_match3.model().get(x, y);
                    if (cell2!=null && cell2.isFeatureFreezing())
                    {
                        m_cell.transform.position = m_cellPositionBegin;
                        return;
                    }

                    if (cell2 == null)
                    {
                        m_cell.transform.position = m_cellPositionBegin;
                        return;
                    }

                    // Cleared before swapCells so that later events of the same gesture cannot
                    // start a second swap.
                    m_cellDrag = null;
                    m_field.swapCells(m_cell.posX(), m_cell.posY(), x, y);
                }
                else 
                {
                    int x = m_cell.posX();
                    // Screen y grows upward while grid rows grow downward, so dragging up (dy > 0)
                    // targets posY-1. Example: dx 10 and dy -40 target the row below.
                    int y = dy>0 ? m_cell.posY()-1 : m_cell.posY()+1;

                    VELDETOMatch3Cell cell2 = m_match3.model().get(x, y);
                    if (cell2!=null && cell2.isFeatureFreezing())
                    {
                        m_cell.transform.position = m_cellPositionBegin;
                        return;
                    }

                    if (cell2 == null)
                    {
                        m_cell.transform.position = m_cellPositionBegin;
                        return;
                    }

                    m_cellDrag = null;
                    m_field.swapCells(m_cell.posX(), m_cell.posY(), x, y);
                }
            }
        }
    }
}
