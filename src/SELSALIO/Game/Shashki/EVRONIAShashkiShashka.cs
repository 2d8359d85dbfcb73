/*
 * Shows one piece on the board and turns touches into move selection. onAwake registers nine
 * display states (empty, plus normal, selected, king and selected king for each color) and binds
 * skins to them. onFrame sets the state from the model on each frame, and onTouch reads that state
 * to decide whether to ask the board for the piece's moves or to drop the current path. A static
 * field shared by all pieces remembers the last selected one. The hit tests accept a box centred
 * on the pivot that shrinks to a point for an inactive piece, and the pointer handlers forward
 * events to the owner.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Common;

namespace SELSALIO.Game.Shashki
{
    public class EVRONIAShashkiShashka : Common.Board.EVRONIAShashka
    {
        /// <summary>
        /// Shared by every piece instance, so at most one selection is remembered; it is set when a
        /// piece is chosen and cleared when a selected piece is touched.
        /// </summary>
        protected static EVRONIAShashkiShashka selectedShashka = null;

        // VIEW
        public UnityEngine.UI.Image m_over;                 // Image, indiator backgound
        
        protected override void onAwake()
        {
            // The hover overlay is hidden before the base setup runs and is shown again only by
            // pointerEnter on an active piece.
            m_over.gameObject.SetActive(false);
            base.onAwake();
            m_name = "shashka";
            // These state names must match the strings that onFrame sets and onTouch compares
            // against.
            stateAdd("empty");                 // empty
                                               // white
            stateAdd("white");                 // white
            stateAdd("white_select");          // white selected
                                               // black
            stateAdd("black");                 // black
            stateAdd("black_select");          // black selected
                                               // white king
            stateAdd("white_king");            // white
            stateAdd("white_king_select");     // white selected
                                               // black king
            stateAdd("black_king");            // black
            stateAdd("black_king_select");     // black selected

            // Each skin is looked up under its own name so that the skinAdd calls below can attach
            // it to states.
            skinFind("skin_white_back", "skin_white_back");     // white backgound
            skinFind("skin_black_back", "skin_black_back");     // black backgound

            skinFind("skin_white", "skin_white");               // white
            skinFind("skin_black", "skin_black");               // black

            skinFind("skin_white_king", "skin_white_king");     // white king
            skinFind("skin_black_king", "skin_black_king");     // black king

            // skin_select is the single overlay shared by all four selected states.
            skinFind("skin_select", "skin_select");             // select

            skinFind("skin_white_active", "skin_white_active"); // white active
            skinFind("skin_black_active", "skin_black_active"); // black active

            skinFind("skin_white_king_active", "skin_white_king_active");   // white king active
            skinFind("skin_black_king_active", "skin_black_king_active");   // black king active

            // empty 
            // white
            skinAdd("skin_white", "white");
            // A plain state shows the piece face over its color background, and the empty state
            // gets no skin at all.
            skinAdd("skin_white_back", "white");
            // white selected
            skinAdd("skin_white", "white_select");
            skinAdd("skin_white_back", "white_select");
            // Selected states keep the plain face and background and add the matching active skin
            // plus the select overlay.
            skinAdd("skin_white_active", "white_select");
            skinAdd("skin_select", "white_select");
            // black
            skinAdd("skin_black", "black");
            skinAdd("skin_black_back", "black");
            // black selected
            skinAdd("skin_black", "black_select");
            skinAdd("skin_black_back", "black_select");
            skinAdd("skin_black_active", "black_select");
            skinAdd("skin_select", "black_select");
            // white king
            skinAdd("skin_white_king", "white_king");
            skinAdd("skin_white_back", "white_king");
            // white king selected
            skinAdd("skin_white_king", "white_king_select");
            skinAdd("skin_white_back", "white_king_select");
            skinAdd("skin_white_king_active", "white_king_select");
            skinAdd("skin_select", "white_king_select");
            // black kings
            skinAdd("skin_black_king", "black_king");
            skinAdd("skin_black_back", "black_king");
            // black king selected
            skinAdd("skin_black_king", "black_king_select");
            skinAdd("skin_black_back", "black_king_select");
            skinAdd("skin_black_king_active", "black_king_select");
            skinAdd("skin_select", "black_king_select");
            // Every piece starts empty until onFrame reads its model.
            stateChange("empty");
        }

        protected override void onFrame()
        {
            // No model, or an empty one, shows empty; black is tested before white, and a model
            // that is neither keeps its current state.
            if (m_model == null) 
            {
                stateChange("empty");
                return;
            }
            if (m_model.isEmpty()) 
            {
                stateChange("empty");
                return;
            }
            // black
            if (m_model.isBlack())
            {
                // The selection and king flags pick one of four names, e.g. a selected black king
                // gives black_king_select.
                if (m_model.m_select)
                {
                    stateChange( (m_model.isKing()) ? "black_king_select" : "black_select");
                }
                else
                {
                    stateChange((m_model.isKing()) ? "black_king" : "black");
                }
                return;
            }
            // white
            if (m_model.isWhite())
            {
                if (m_model.m_select)
                {
                    stateChange((m_model.isKing()) ? "white_king_select" : "white_select");
                }
                else
                {
                    stateChange((m_model.isKing()) ? "white_king" : "white");
                }
                return;
            }
        }

        /// <summary>
        /// Branches on the state onFrame last set rather than on the model, so a touch between a
        /// model change and the next frame acts on the earlier state.
        /// </summary>
        protected override void onTouch()
        {
            // With nothing selected, touching an unselected piece asks the board for moves from
            // its cell id, stores it and activates pieces; touching a selected piece drops the
            // path and forgets it.
            if(selectedShashka == null)
            {
                // EMPTY touch -> Nothing
                if (stateCurrent() == "empty") 
                {
                    logMsg("<color=red><b>TOUCH EMPTY!!!!!! doOnRotateEnd</b></color>");
                    return;
                }
                // WHITE touch -> step all possible
                if (stateCurrent() == "white") 
                {
                    // The cell id of this piece tells the board where the move search starts.
                    m_model.m_board.stepNextShashka(m_model.m_cell.m_id);
                    selectedShashka = this;
                    m_model.m_board.activateShashkas();
                    return;
                }
                // WHITE_SELECT touch -> drop path
                if (stateCurrent() == "white_select") 
                {
                    m_model.m_board.dropPath();
                    selectedShashka = null;
                    return;
                }
                // BLACK touch -> step all possible
                if (stateCurrent() == "black") 
                {
                    m_model.m_board.stepNextShashka(m_model.m_cell.m_id);
                    selectedShashka = this;
                    m_model.m_board.activateShashkas();
                    return;
                }
                // BLACK_SELECT touch -> drop path
                if (stateCurrent() == "black_select") 
                {
                    m_model.m_board.dropPath();
                    selectedShashka = null;
                    return;
                }
                // WHITE_KING touch -> step all possible
                if (stateCurrent() == "white_king") 
                {
                    m_model.m_board.stepNextShashka(m_model.m_cell.m_id);
                    selectedShashka = this;
                    m_model.m_board.activateShashkas();
                    return;
                }
                // WHITE_KING_SELECT touch -> drop path
                if (stateCurrent() == "white_king_select") 
                {
                    m_model.m_board.dropPath();
                    selectedShashka = null;
                    return;
                }
                // BLACK_KING touch -> step all possible
                if (stateCurrent() == "black_king") 
                {
                    m_model.m_board.stepNextShashka(m_model.m_cell.m_id);
                    selectedShashka = this;
                    m_model.m_board.activateShashkas();
                    return;
                }
                // BLACK_KING_SELECT touch -> drop path
                if (stateCurrent() == "black_king_select") 
                {
                    m_model.m_board.dropPath();
                    selectedShashka = null;
                    return;
                }

            }
            else
            {
                // EMPTY touch -> Nothing
                if (stateCurrent() == "empty")
                {
                    // Empty cells are never selected; the touch is only logged.
                    logMsg("<color=red><b>TOUCH EMPTY!!!!!! doOnRotateEnd</b></color>");
                    return;
                }
                // WHITE touch -> step all possible
                if (stateCurrent() == "white")
                {
                    // With another piece already selected, dropPath runs first, then this piece is
                    // stored and its moves are requested, before pieces are activated.
                    m_model.m_board.dropPath();
                    selectedShashka = this;
                    m_model.m_board.stepNextShashka(m_model.m_cell.m_id);
                    m_model.m_board.activateShashkas();
                    return;
                }
                // WHITE_SELECT touch -> drop path
                if (stateCurrent() == "white_select")
                {
                    // In both branches, touching a selected piece clears the path and the shared
                    // selection.
                    m_model.m_board.dropPath();
                    selectedShashka = null;
                    return;
                }
                // BLACK touch -> step all possible
                if (stateCurrent() == "black")
                {
                    m_model.m_board.dropPath();
                    selectedShashka = this;
                    m_model.m_board.stepNextShashka(m_model.m_cell.m_id);
                    m_model.m_board.activateShashkas();
                    return;
                }
                // BLACK_SELECT touch -> drop path
                if (stateCurrent() == "black_select")
                {
                    m_model.m_board.dropPath();
                    selectedShashka = null;
                    return;
                }
                // WHITE_KING touch -> step all possible
                if (stateCurrent() == "white_king")
                {
                    m_model.m_board.dropPath();
                    selectedShashka = this;
                    m_model.m_board.stepNextShashka(m_model.m_cell.m_id);
                    m_model.m_board.activateShashkas();
                    return;
                }
                // WHITE_KING_SELECT touch -> drop path
                if (stateCurrent() == "white_king_select")
                {
                    m_model.m_board.dropPath();
                    selectedShashka = null;
                    return;
                }
                // BLACK_KING touch -> step all possible
                if (stateCurrent() == "black_king")
                {
                    m_model.m_board.dropPath();
                    selectedShashka = this;
                    m_model.m_board.stepNextShashka(m_model.m_cell.m_id);
                    m_model.m_board.activateShashkas();
                    return;
                }
                // BLACK_KING_SELECT touch -> drop path
                if (stateCurrent() == "black_king_select")
                {
                    m_model.m_board.dropPath();
                    selectedShashka = null;
                    return;
                }
            }
        }

        /// <summary>
        /// Marks the piece's cell as the start of the move path; the cell view is cast to
        /// EVRONIAShashkiCell, so any other cell view type would give null here.
        /// </summary>
        public override void onStepBegin()
        {
            (m_model.m_cell.m_view as EVRONIAShashkiCell).setPathBegin();
        }

        /// <summary>
        /// Only a sound is played while the piece moves; the path marks are set in onStepBegin and
        /// onStepEnd.
        /// </summary>
        public override void onStepGo()
        {
            LGApplication.app().sounds().playPieceMove(0.5f, 1f);
        }

        /// <summary>
        /// Like onStepBegin, this assumes the cell view is an EVRONIAShashkiCell and marks that
        /// cell as the path end.
        /// </summary>
        public override void onStepEnd()
        {
            (m_model.m_cell.m_view as EVRONIAShashkiCell).setPathEnd();
        }
        
        /// <summary>
        /// Scales the point by the app scale, maps it into local space and accepts it within half
        /// the rect's width and height either side of the pivot; e.g. a 100x80 rect accepts x from
        /// -50 to 50 and y from -40 to 40. The xMin and yMin added are 0 because touchRect builds
        /// its rect at the origin, and without a RectTransform nothing hits.
        /// </summary>
        public override bool hitTest(Vector3 pos)
        {
            if (GetComponent<RectTransform>() == null) 
            {
                return false;
            }

            Vector3 dV = transform.worldToLocalMatrix.MultiplyPoint(pos * LGApplication.app().scale());
            Rect touchArea = touchRect();
            Single w = touchArea.width;
            Single h = touchArea.height;

            dV.x += touchArea.xMin;
            dV.y += touchArea.yMin;
            if (dV.x >= -w && dV.x <= w && dV.y >= -h && dV.y <= h)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Performs the same test as hitTest and returns the same result for the same point.
        /// </summary>
        public override bool hitTestAux(Vector3 pos)
        {
            if (GetComponent<RectTransform>() == null)
            {
                return false;
            }

            Vector3 dV = transform.worldToLocalMatrix.MultiplyPoint(pos * LGApplication.app().scale());
            Rect touchArea = touchRect();
            Single w = touchArea.width;
            Single h = touchArea.height;

            dV.x += touchArea.xMin;
            dV.y += touchArea.yMin;
            if (dV.x >= -w && dV.x <= w && dV.y >= -h && dV.y <= h)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// An inactive model gives a zero rect, so only a point exactly at the pivot passes;
        /// m_model must be set before this is called.
        /// </summary>
        Rect touchRect()
        {
            if (!m_model.m_active)
            {
                return new Rect(0,0,0,0);
            }
            RectTransform rt = GetComponent<RectTransform>();
            return new Rect(0, 0, rt.rect.width/2, rt.rect.height/2);
        }
        
        /// <summary>
        /// The overlay appears only over active pieces, while pointerExit hides it in every case.
        /// </summary>
        public void pointerEnter()
        {
            if (m_model.m_active)
            {
                m_over.gameObject.SetActive(true);
            }
        }
        public void pointerExit()
        {
            m_over.gameObject.SetActive(false);
        }
        /// <summary>
        /// Pointer events are passed unchanged to the owner.
        /// </summary>
        public void onPointerUp(UnityEngine.EventSystems.BaseEventData bed)
        {
            m_owner.onPointerUp(bed);
        }

        public void onPointerDown(UnityEngine.EventSystems.BaseEventData bed)
        {
            m_owner.onPointerDown(bed);
        }
        
        public void onPointerCancel(UnityEngine.EventSystems.BaseEventData bed)
        {
            m_owner.onPointerCancel(bed);
        }

        public void onPointerMove(UnityEngine.EventSystems.BaseEventData bed)
        {
            m_owner.onPointerMove(bed);
        }
    }
}
