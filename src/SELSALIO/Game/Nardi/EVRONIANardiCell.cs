/*
 * Draws one nardi board cell. Each frame it keeps a stack of checker views in step with the cell's
 * model list, shows the stack size on the top checker, and switches a highlight state and skin
 * when the cell is active for the board's selected checker. onFrame rebuilds the views only when
 * the count or the id order differs from the model; onScreen rebuilds them on every screen event.
 * shashkaRect gives the next stack slot from the current view count and row, and the highlight
 * skin is placed relative to that slot. Touches on an active, highlighted cell advance the board's
 * move path, and hitTest and touchRect shape the touch area.
 */
using System.Collections;
using UnityEngine;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Game.Common.Board;

namespace SELSALIO.Game.Nardi
{
    public class EVRONIANardiCell : EVRONIABoardCell
    {
        /// <summary>
        /// Prefab cloned once per checker in the model list; the clones are parented to this cell
        /// and destroyed on every rebuild.
        /// </summary>
        [SerializeField]
        protected EVRONIAObject shashkaPrefab;

        /// <summary>
        /// Text found among the cell's children in onAwake and cleared there; the count numbers are
        /// written to the checker views' own texts, not to this one.
        /// </summary>
        protected UnityEngine.UI.Text m_text;

        /// <summary>
        /// Registers the three state names that onFrame and onTouch compare against, ties each
        /// active state to a skin key, and starts in "none".
        /// </summary>
        protected override void onAwake()
        {
            base.onAwake();
            m_name = "nardi_cell";
            stateAdd("none");
            stateAdd("active_white");
            stateAdd("active_black");
            skinFind("skin_active_white", "XWhite");        
            skinFind("skin_active_black", "XRed");        
            // These skin keys are the ones fitSkin positions in onFrame, so renaming one here
            // means renaming it there too.
            skinAdd("skin_active_white", "active_white");
            skinAdd("skin_active_black", "active_black");
            m_text = find<UnityEngine.UI.Text>();
            m_text.text = "";
            stateChange("none");
        }

        protected override void onStart()
        {
            base.onStart();
            // onScreen rebuilds the whole stack on every screen event, without the equality test
            // that onFrame applies.
            eventSign("/event/application/screen", onScreen);
        }

        /// <summary>
        /// Works in two parts: first it syncs the checker views with the model list, then it sets
        /// the highlight from the board's selected checker and this cell's m_active flag.
        /// </summary>
        protected override void onFrame()
        {
            if(m_shashkas == null)
                m_shashkas = new ArrayList();

            /* pokraiv shashkas  */
            if(m_model.m_shashkas == null || m_model.m_shashkas.Count == 0)
            {
                foreach(EVRONIANardiShashka item in m_shashkas)
                    item.destroy();
                m_shashkas.Clear();
            }
            else
            {
                // The count test runs first, so equalsTwoShashkasArray, which indexes the model
                // list by view index, only runs when both lists have the same length.
                bool equals = m_model.m_shashkas.Count == m_shashkas.Count;
                if(equals)
                    equals = equalsTwoShashkasArray();
                if(!equals)
                {
                    // The old views are destroyed before their references are dropped.
                    foreach(EVRONIANardiShashka item in m_shashkas)
                        item.destroy();
                    m_shashkas.Clear();
                    for(int i = 0; i < m_model.m_shashkas.Count; i++)
                    {
                        VELDETONardiShashka model = m_model.m_shashkas[i] as VELDETONardiShashka;
                        // The cast relies on the prefab producing an EVRONIANardiShashka;
                        // view.m_model is then set before the view is added and positioned.
                        EVRONIANardiShashka view = EVRONIAShashka.shashka(shashkaPrefab, m_owner) as EVRONIANardiShashka;
                        view.m_model = model;
                        m_shashkas.Add(view);
                        RectTransform rect = view.transform as RectTransform;
                        rect.SetParent(transform as RectTransform);
                        // A zero sizeDelta makes the view's size equal to its anchor area inside
                        // the cell.
                        rect.sizeDelta = Vector2.zero;
                        // shashkaRect reads m_shashkas.Count, which grows on each pass. So each
                        // new view lands one step (spacing) further along the stack.
                        Vector3 pos = shashkaRect();
                        view.moveTo(pos.x, y() + pos.y);
                    }
                }

                int count = m_model.m_shashkas.Count;
                // The model's top checker shows the count through its view. For example, five
                // checkers put "5" on the top view.
                VELDETONardiShashka shashka = m_model.shashka() as VELDETONardiShashka;
                EVRONIANardiShashka v = shashka.m_view as EVRONIANardiShashka;
                if(count >= 2)
                {
                    v.m_text.text = count.ToString();
                    if(shashka.isWhite())
                        v.m_text.color = new Color(255f/255f, 255f/255f, 255f/255f);
                    else
                        v.m_text.color = new Color(255f/255f, 255f/255f, 255f/255f);    
                    // On a rotated board the labelled checker is set to angle 0.
                    if(m_model.m_board.m_view.m_rotate)
                        v.rotateTo(0f);                
                    // With three or more checkers, the view under the top one is blanked so that
                    // only one count shows.
                    if(count >= 3)
                    {
                        shashka = m_model.prevShashka() as VELDETONardiShashka;
                        v = shashka.m_view as EVRONIANardiShashka;
                        v.m_text.text = "";
                    }
                }
                else
                    v.m_text.text = "";
            }

            // The highlight follows the board's currently selected checker. If none is selected,
            // the cell falls back to "none" and the skin code is skipped.
            VELDETONardiShashka boardShashka = m_model.m_board.m_shashka as VELDETONardiShashka;
            if(boardShashka == null)
            {
                stateChange("none");
                return;
            }

            // The state colour comes from the selected checker, not from the checkers already on
            // this cell.
            if(m_model.m_active)
            {
                if(boardShashka.isWhite())
                    stateChange("active_white");
                else if (boardShashka.isBlack())
                    stateChange("active_black");
                else
                    stateChange("none");

                /* calculate rect for skins */             
                Vector3 shashkaRectNow = shashkaRect();
                if(m_model.m_shashkas != null && m_model.m_shashkas.Count > 0)
                {
                    if((m_model as VELDETONardiCell).isBearOff())
                    {
                        float cellWidth = find<RectTransform>().rect.width;
                        if(bearOffColumn() > 0)
                            shashkaRectNow.y -= cellWidth;
                        else
                            shashkaRectNow.y += cellWidth*(m_model.m_board.m_view.m_rotate?-1:1);
                    }
                    else
                    {
                        float cellWidth = find<RectTransform>().rect.width;
                        if(row() != 0)
                            shashkaRectNow.y += cellWidth;
                        else
                            shashkaRectNow.y -= cellWidth;
                    }

                }
                else if((m_model as VELDETONardiCell).isBearOff())
                {
                    float size = 0;
                    if(bearOffColumn() > 0)
                        shashkaRectNow.y -= size;
                    else
                        shashkaRectNow.x += size*(m_model.m_board.m_view.m_rotate?-1:1);

                }

                if(boardShashka.isWhite())
                    fitSkin("skin_active_white", shashkaRectNow);
                else if(boardShashka.isBlack())
                    fitSkin("skin_active_black", shashkaRectNow);
            }
            else
            {
                stateChange("none");
            }
        }
                
        /// <summary>
        /// Rebuilds every checker view from the model and reapplies the count label. It returns
        /// early while there is no model or no model list.
        /// </summary>
        protected void onScreen(LGEvent e)
        {
            if(m_model == null ||m_model.m_shashkas == null)
                return;

            if(m_shashkas == null)
                m_shashkas = new ArrayList();
            
            foreach(EVRONIANardiShashka item in m_shashkas)
                item.destroy();
            m_shashkas.Clear();
            for(int i = 0; i < m_model.m_shashkas.Count; i++)
            {
                VELDETONardiShashka model = m_model.m_shashkas[i] as VELDETONardiShashka;
                EVRONIANardiShashka view = EVRONIAShashka.shashka(shashkaPrefab, m_owner) as EVRONIANardiShashka;
                view.m_model = model;
                // As in onFrame, the Add must come before shashkaRect, because the slot is
                // computed from m_shashkas.Count.
                m_shashkas.Add(view);
                RectTransform rect = view.transform as RectTransform;
                rect.SetParent(transform as RectTransform);
                rect.sizeDelta = Vector2.zero;
                Vector3 pos = shashkaRect();
                view.moveTo(pos.x, y() + pos.y);
            }

            int count = m_model.m_shashkas.Count;
            if(count >= 2)
            {
                VELDETONardiShashka shashka = m_model.shashka() as VELDETONardiShashka;
                EVRONIANardiShashka v = shashka.m_view as EVRONIANardiShashka;
                v.m_text.text = count.ToString();                

                
                if(shashka.isWhite())
                    v.m_text.color = new Color(255f/255f, 255f/255f, 255f/255f);
                else
                    v.m_text.color = new Color(255f/255f, 255f/255f, 255f/255f);    

                if(m_model.m_board.m_view.m_rotate)
                {
                    logMsg("!!!!!!!!!!ROTATE!!!!!!!!!!!!");
                    v.rotateTo(0f);
                }

                if(count >= 3)
                {
                    shashka = m_model.prevShashka() as VELDETONardiShashka;
                    v = shashka.m_view as EVRONIANardiShashka;
                    v.m_text.text = "";
                }
            }
        }

        /// <summary>
        /// This is true only when each view id equals the model id at the same index. Any
        /// difference gives false and forces a rebuild.
        /// </summary>
        private bool equalsTwoShashkasArray()
        {
            for(int i = 0; i < m_shashkas.Count; i++)
            {
                EVRONIAShashka view = m_shashkas[i] as EVRONIAShashka;
                VELDETOShashka model = m_model.m_shashkas[i];
                // A null model on either side also counts as a mismatch, so a view without a model
                // always leads to a rebuild.
                if(view.m_model == null || model == null)
                    return false;
                if(view.m_model.m_id != model.m_id)
                    return false;
            }

            return true;
        }

        /// <summary>
        /// After the base switches state, every checker view is brought to the front so the
        /// checkers stay above the state's skin.
        /// </summary>
        public override void stateChange(string name)
        {
            base.stateChange(name);
            if(m_shashkas != null && m_shashkas.Count > 0)
            {
                foreach(EVRONIANardiShashka view in m_shashkas)
                    view.bringToFront();
            }
        }

        /// <summary>
        /// A touch on an inactive cell drops the board's current path. On an active cell it acts
        /// only while a highlight state is showing, which needs a selected white or black checker.
        /// It then steps to this cell's id and ends the step.
        /// </summary>
        protected override void onTouch()
        {
            if(!m_model.m_active)
            {
                m_model.m_board.dropPath();
                return;
            }
            if(stateCurrent() == "active_white" || stateCurrent() == "active_black")
            {
                m_model.m_board.stepNextCell(m_model.m_id);
                m_model.m_board.stepEnd();
            }
        }

        /// <summary>
        /// Returns 1 only for the bear-off cell of the colour opposite to the board's isWhite()
        /// answer, and 0 otherwise. For example, when the board reports white, the black bear-off
        /// gives 1 and the white bear-off gives 0.
        /// </summary>
        private int bearOffColumn()
        {
            VELDETONardiCell model = m_model as VELDETONardiCell;
            if(!model.isBearOff())
                return 0;
            if(model.m_board.isWhite())
            {
                if(!model.isBlackBearOff())
                    return 0;
                return 1;
            }
            else
            {
                if(!model.isWhiteBearOff())
                    return 0;
                return 1;
            }
            
        }

        /// <summary>
        /// Computes the cell-local slot for the current number of views. The height loses one
        /// width, and spacing splits what is left after one more width into 14. For example, width
        /// 40 and height 400 give height 360 and spacing (360-40)/14 ≈ 22.9. A normal cell starts
        /// at -height/2 for row 1 and +height/2 for row 0, and moves one spacing inward per extra
        /// view. With three views in row 1, y = -180 + 2·22.9 ≈ -134.3.
        /// </summary>
        public override Vector3 shashkaRect()
        {   
            Vector3 defaultPos = new Vector3();
            float height = find<RectTransform>().rect.height;
            VELDETONardiCell model = m_model as VELDETONardiCell;
            float width = find<RectTransform>().rect.width;
            height -= width;
            float spacing = width;
            spacing = (height - width)/14f;
            float x = defaultPos.x;
            float y = defaultPos.y;
            if(model.isBearOff())
            {
        
                // In the non-long variant with the convention's m_dave set, two widths are
                // reserved instead of one, which shrinks the spacing.
                if(!((m_model.m_board.m_model as VELDETONardi).isLong()) && ((m_model.m_board.m_model.m_convention as Convention.VELDETONardiConvention).m_dave))
                {
                    spacing = (height - 2f*width)/14f;
                }
                // The white bear-off starts at -height/2, or at 3·height/2 when rotated, and the
                // black one at +height/2. Rotation also reverses the direction of each extra step.
                y = (model.isWhiteBearOff() ? (m_model.m_board.m_view.m_rotate?3:-1) : 1)*height/2;
                if(m_shashkas.Count > 1)
                    y += (m_shashkas.Count-1)*spacing*(m_model.m_board.m_view.m_rotate?-1:1);
                if(bearOffColumn() > 0)
                {
                    // The opposite-colour column is mirrored as height − y. With height 360, a
                    // black start of 180 stays at 180, but one extra checker moves the slot to
                    // 157.1 instead of 202.9.
                    y = height+2*defaultPos.y-y;
                }
            }
            else
            {
                if(row() != 0)
                {
                    y = -height/2f;
                    if(m_shashkas.Count > 1)
                        y += (m_shashkas.Count-1)*spacing;
                }
                else
                {
                    y = height/2;
                    if(m_shashkas.Count > 1)
                        y -= (m_shashkas.Count-1)*spacing;
                }
            }

            return new Vector3(x, y, 0f);
        }

        /// <summary>
        /// Puts the cell in row 1 when its id is at most half the playable columns. For example, a
        /// long board with m_length 28 has 26 columns, so ids 1 to 13 are row 1. The bear-off,
        /// white bar and black bar checks then override in that order, so a bar result wins.
        /// </summary>
        public int row()
        {
            int columns = m_model.m_board.m_length - 2;         // shave off bar
            if(!((m_model.m_board.m_model as VELDETONardi).isLong()))
                columns -= 2;                                   // if backgammon shave off bear off

            int id = m_model.m_id;
            int row = 0;                                        // bottom
            if(id <= columns/2)
                row = 1;                                        // top

            if((m_model as VELDETONardiCell).isBearOff())
                row = 0;                                        // bottom

            if((m_model as VELDETONardiCell).isWhiteBar())
                row = 0;                                        // bottom

            if((m_model as VELDETONardiCell).isBlackBar())
                row = 1;                                        // top

            return row;
        }

        /// <summary>
        /// Scales the point by the app scale and converts it to local space, then shifts it by the
        /// touch rect's origin. It accepts points within ±width and ±height of that rect, whose
        /// size is half the cell's, so the base area spans the full cell. Inactive cells and cells
        /// without a RectTransform never hit.
        /// </summary>
        public override bool hitTest(Vector3 pos)
        {
            if(!m_active)
                return false;
            if(GetComponent<RectTransform>() == null)
                return false;
            
            Vector3 point = transform.worldToLocalMatrix.MultiplyPoint(pos*LGApplication.app().scale());
            Rect rect = touchRect();
            float width = rect.width;
            float height = rect.height;
            // Adding xMin moves the accepted area the other way: a positive xMin shifts it toward
            // negative local x.
            point.x += rect.xMin;
            point.y += rect.yMin;
            
            if(point.x >= -width && point.x <= width && point.y >= -height && point.y <= height)
                return true;
            
            return false;
        }

        /// <summary>
        /// Starts from a box of half the cell size at the origin. Bear-off cells keep it. Other
        /// cells get 6% more height, which accepts ±0.53 of the cell height, and ids 1, 24, 12 and
        /// 13 are also widened and shifted.
        /// </summary>
        private Rect touchRect()
        {
            RectTransform rect = GetComponent<RectTransform>();
            Rect out0 = new Rect(0f, 0f, rect.rect.width/2, rect.rect.height/2);               // central
            Rect out1 = new Rect(0f, 0f, rect.rect.width/2, rect.rect.height/2);               // central
            if((m_model as VELDETONardiCell).isBearOff())
                return out0;            // cell BearOff

            //4 cell above, 4 cell bottom + 1 wide on each bottom cell
            //1, 24, 12, 13 - bottom cells
            out0.height = out1.height*1.06f;

            if(m_model.m_id == 1 || m_model.m_id == 24)
            {
                out0.width = out1.width*1.5f;
                // Setting Rect.xMin keeps xMax fixed, so the width changes as well. For a cell
                // width W, ids 1 and 24 end with xMin 0.125W and width 0.625W, which hitTest turns
                // into accepted x from −0.75W to 0.5W.
                out0.xMin += (out0.width-out1.width)/2;
            }
            else if(m_model.m_id == 12 || m_model.m_id == 13)
            {
                out0.width = out1.width*1.5f;
                out0.xMin -= (out0.width-out1.width)/2;
            }

            return out0;
        }
    }
}
