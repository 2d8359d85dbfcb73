/*
 * View of one board cell: it keeps a list of piece views in step with the pieces in its cell
 * model, rebuilding that list whenever the count or the id order changes and again on every screen
 * event. Hover, touch and the two static path markers drive four visual states, each mapped to
 * skins in onAwake. It also works out where pieces stack inside the cell, which of two rows the
 * cell belongs to, and a widened touch area for some cells. Raw pointer events are passed on to
 * the owner.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Collections;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Game.Common;
using SELSALIO.Game.Common.Board;

namespace SELSALIO.Game.Shahmati
{
    public class EVRONIAShahmatiCell : EVRONIABoardCell
    {
        [SerializeField] protected EVRONIAObject shashkaPrefab;

        /// <summary>
        /// Shared by all cell views: one cell at a time is the path begin and one the path end, and
        /// setting a new one returns the previous one to none.
        /// </summary>
        public static EVRONIAShahmatiCell pathBegin = null;
        public static EVRONIAShahmatiCell pathEnd = null;

        protected override void onAwake()
        {
            base.onAwake();

            m_name = "shahmata_cell";

            // none and path are the rest states; the _select variants are their hovered forms,
            // entered by pointerEnter and left by pointerExit.
            stateAdd("none");
            stateAdd("none_select");
            stateAdd("path");
            stateAdd("path_select");

            skinFind("skin_select", "skin_select");

            skinFind("skin_path", "skin_path");
            skinFind("skin_path_select", "skin_path_select");

            // none_select shows the plain and select skins; path shows the path skin, and
            // path_select adds the select skin to it.
            skinAdd("skin", "none_select");
            skinAdd("skin_select", "none_select");

            skinAdd("skin_path", "path");
            skinAdd("skin_path", "path_select");
            skinAdd("skin_select", "path_select");

            stateChange("none");
        }

        protected override void onStart()
        {
            base.onStart();

            eventSign("/event/application/screen", onScreen);
        }

        protected override void onFrame()
        {
            if (m_shashkas == null)
                m_shashkas = new System.Collections.ArrayList();

            // With no pieces in the model, every piece view is destroyed and the list is emptied.
            if (m_model.m_shashkas == null || m_model.m_shashkas.Count == 0)
            {
                foreach (var item in m_shashkas)
                    (item as EVRONIAShahmatiShahmata).destroy();

                m_shashkas.Clear();
                return;
            }

            // The && means equalsTwoShashkasArray runs only when both lists have the same length,
            // since it indexes the model list using the view list's indices.
            if (!(m_model.m_shashkas.Count == m_shashkas.Count && equalsTwoShashkasArray()))
            {
                // The old views are destroyed before the list is cleared.
                foreach (var item in m_shashkas)
                    (item as EVRONIAShahmatiShahmata).destroy();

                m_shashkas.Clear();

                // One new view is made per model piece and stretched to fill the cell at zero
                // rotation.
                for (int i = 0; i < m_model.m_shashkas.Count; i++)
                {
                    VELDETOShahmatiShahmata m = m_model.m_shashkas[i] as VELDETOShahmatiShahmata;
                    EVRONIAShahmatiShahmata v = EVRONIAShashka.shashka(shashkaPrefab, m_owner) as EVRONIAShahmatiShahmata;
                    v.m_model = m;
                    m_shashkas.Add(v);

                    RectTransform p = v.transform as RectTransform;
                    p.SetParent(base.transform as RectTransform);
                    p.sizeDelta = Vector2.zero;
                    Quaternion quat = Quaternion.Euler(0f, 0f, 0f);
                    p.localRotation = quat;
                    p.anchorMin = Vector2.zero;
                    p.anchorMax = Vector2.one;
                    p.sizeDelta = Vector2.zero;
                    p.anchoredPosition = Vector2.zero;
                }
            }
        }

        protected void onScreen(LGEvent e)
        {
            // Unlike onFrame, a screen event always rebuilds the views and places each with moveTo
            // at the shashkaRect offset instead of stretching it; because the new view is already
            // in m_shashkas, the i-th piece is i stacking steps from the edge.
            if (m_model == null || m_model.m_shashkas == null)
                return;

            if (m_shashkas == null)
                m_shashkas = new System.Collections.ArrayList();

            foreach (var item in m_shashkas)
                (item as EVRONIAShahmatiShahmata).destroy();

            m_shashkas.Clear();

            for (int i = 0; i < m_model.m_shashkas.Count; i++)
            {
                VELDETOShahmatiShahmata m = m_model.m_shashkas[i] as VELDETOShahmatiShahmata;
                EVRONIAShahmatiShahmata v = EVRONIAShashka.shashka(shashkaPrefab, m_owner) as EVRONIAShahmatiShahmata;
                v.m_model = m;
                m_shashkas.Add(v);

                RectTransform p = v.transform as RectTransform;
                p.SetParent(base.transform as RectTransform);
                p.sizeDelta = Vector2.zero;
                Quaternion quat = Quaternion.Euler(0f, 0f, 0f);
                p.localRotation = quat;
                v.moveTo(shashkaRect().x, y() + shashkaRect().y);
            }
        }

        /// <summary>
        /// Compares ids pair by pair at equal indices, so the same pieces in a different order also
        /// count as a change.
        /// </summary>
        private bool equalsTwoShashkasArray()
        {
            for (int i = 0; i < m_shashkas.Count; i++)
            {
                EVRONIAShashka s = m_shashkas[i] as EVRONIAShashka;

                VELDETOShashka m = m_model.m_shashkas[i];
                if (s.m_model.m_id != m.m_id)
                    return false;
            }

            return true;
        }

        public override void stateChange(string name)
        {
            base.stateChange(name);
            // Pieces are brought to the front after each state change so they stay above the skins
            // of the new state.
            if (m_shashkas != null && m_shashkas.Count > 0)
            {
                foreach (var item in m_shashkas)
                    (item as EVRONIAShahmatiShahmata).bringToFront();
            }
        }

        protected override void onTouch()
        {
            // Touching an inactive cell drops the board's current path.
            if (!m_model.m_active)
            {
                m_model.m_board.dropPath();
                return;
            }

            // Only a hovered cell responds: the touch steps to this cell's id and ends the step.
            if (stateCurrent() == "path_select" || stateCurrent() == "none_select")
            {
                m_model.m_board.stepNextCell(m_model.m_id);
                m_model.m_board.stepEnd();
            }
        }

        /// <summary>
        /// x stays 0 and y is the offset of the top piece in the stack: h becomes height minus
        /// width, and step is (h − w) / 14. For a height of 300 and a width of 50, h = 250 and step
        /// ≈ 14.29, so with 3 pieces on a row-1 cell y = −125 + 2 × 14.29 ≈ −96.4; on row 0 it
        /// starts at +125 and moves down.
        /// </summary>
        public override Vector3 shashkaRect()
        {
            Vector3 v = new Vector3();

            float h = this.find<RectTransform>().rect.height;
            float w = this.find<RectTransform>().rect.width;
            h -= w;

            float step = w;
            step = (h - w) / 14;

            float x = v.x;
            float y = v.y;

            if (this.row() != 0)
            {
                y = -h / 2;

                if (m_shashkas.Count > 1)
                    y += (m_shashkas.Count - 1) * step;
            }
            else
            {
                y = h / 2;

                if (m_shashkas.Count > 1)
                    y -= (m_shashkas.Count - 1) * step;
            }

            return new Vector3(x, y);
        }

        public int row()
        {
            // n is m_length minus 4, and ids up to n/2 are row 1; then the white bar is forced to
            // row 0 and the black bar to row 1. With an m_length of 28, n = 24, so ids 0 to 12 are
            // row 1 and higher ids are row 0.
            int n = m_model.m_board.m_length - 2;
            n -= 2;

            int id = m_model.m_id;
            int row = 0;

            if (id <= n / 2)
                row = 1;

            if ((m_model as VELDETOShahmatiCell).isWhiteBar())
                row = 0;

            if ((m_model as VELDETOShahmatiCell).isBlackBar())
                row = 1;

            return row;
        }

        public override bool hitTest(Vector3 pos)
        {
            if (m_active == false)
                return false;

            if (GetComponent<RectTransform>() == null)
                return false;


            // The touch point is scaled by the application scale and moved into cell space,
            // shifted by touchRect's xMin and yMin, then checked against ± its width and height.
            // For an ordinary cell that is half the cell size each way, plus 6 percent in height.
            Vector3 point = transform.worldToLocalMatrix.MultiplyPoint(pos * LGApplication.app().scale());
            Rect r = touchRect();
            float w = r.width;
            float h = r.height;

            point.x += r.xMin;
            point.y += r.yMin;

            if (point.x >= -w && point.x <= w && point.y >= -h && point.y <= h)
                return true;

            return false;
        }

        public override bool hitTestAux(Vector3 pos)
        {
            return false;
        }

        /// <summary>
        /// Ids 1 and 24 and ids 12 and 13 get wider areas. Setting xMin keeps xMax, so for a cell
        /// 100 wide, id 1 ends with xMin 12.5 and width 62.5, and hitTest accepts local x from −75
        /// to 50. Ids 12 and 13 get xMin −12.5 and width 87.5, accepting −75 to 100.
        /// </summary>
        private Rect touchRect()
        {
            RectTransform rt = GetComponent<RectTransform>();

            Rect rn = new Rect(0, 0, rt.rect.width / 2, rt.rect.height / 2);
            Rect ro = new Rect(0, 0, rt.rect.width / 2, rt.rect.height / 2);

            rn.height = ro.height * 1.06f; 

            if (m_model.m_id == 1 || m_model.m_id == 24)
            {
                rn.width = ro.width * 1.5f;
                rn.xMin += (rn.width - ro.width) / 2f;
            }
            else if (m_model.m_id == 12 || m_model.m_id == 13)
            {
                rn.width = ro.width * 1.5f;
                rn.xMin -= (rn.width - ro.width) / 2f;
            }
            return rn;
        }

        //----------------------------

        public void pointerEnter()
        {
            // Only an active cell shows hover, while pointerExit clears hover whatever m_active
            // is.
            if (m_model.m_active)
            {
                if (stateCurrent() == "none")
                    stateChange("none_select");
                else if (stateCurrent() == "path")
                    stateChange("path_select");
            }
        }

        public void pointerExit()
        {
            if (stateCurrent() == "none_select")
                stateChange("none");
            else if (stateCurrent() == "path_select")
                stateChange("path");
        }

        public void setPathBegin()
        {
            if (pathBegin != null)
                pathBegin.stateChange("none");

            pathBegin = this;
            stateChange("path");
        }

        public void setPathEnd()
        {
            if (pathEnd != null)
                pathEnd.stateChange("none");

            pathEnd = this;
            stateChange("path");
        }

        public void onPointerUp(BaseEventData bed)
        {
            // Pointer events go straight to the owner without any handling here.
            m_owner.onPointerUp(bed);
        }

        public void onPointerDown(BaseEventData bed)
        {
            m_owner.onPointerDown(bed);
        }

        public void onPointerCancel(BaseEventData bed)
        {
            m_owner.onPointerCancel(bed);
        }

        public void onPointerMove(BaseEventData bed)
        {
            m_owner.onPointerMove(bed);
        }
    }
}
