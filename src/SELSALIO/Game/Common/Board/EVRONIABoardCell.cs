/*
 * Cell view on a board: cell() builds it from a prefab under the board and starts an empty piece
 * list, the m_model setter keeps the model's view pointing back at it, and onFrame runs each frame
 * only while a model is attached.
 */
using System;
using System.Collections;
using UnityEngine;

namespace SELSALIO.Game.Common.Board
{
    /// <summary>
    /// Cell view: keeps the piece views standing on it (m_shashkas) and places them at
    /// shashkaRect.
    /// </summary>
    public class EVRONIABoardCell : EVRONIAActiveObject, ILGVBoardCell
    {
        [NonSerialized] public EVRONIABoard m_board;

        public ArrayList m_shashkas { get; set; }

        [NonSerialized] private VELDETOBoardCell _m_model;

        public VELDETOBoardCell m_model
        {
            get { return _m_model; }
            set
            {
                // The early return also ends the loop with the model's m_view setter, which sets
                // this view's m_model back to the same model.
                if (_m_model == value) return;
                VELDETOBoardCell old = _m_model;
                _m_model = value;
                // The old model is unlinked only if it still points here, so a model already moved
                // to another view keeps that view.
                if (old != null && old.m_view == (ILGVBoardCell)this) old.m_view = null;
                if (_m_model != null) _m_model.m_view = this;
            }
        }

        public static EVRONIABoardCell cell(GameObject prefab, EVRONIABoard board, EVRONIAGame game)
        {
            GameObject o = Instantiate(prefab);
            o.transform.SetParent(board.transform, false);
            EVRONIABoardCell c = o.GetComponent<EVRONIABoardCell>();
            if (c == null) return null;
            c.m_board = board;
            c.m_owner = game;
            c.m_active = true;
            c.m_shashkas = new ArrayList();
            return c;
        }

        void Update()
        {
            if (m_model != null) onFrame();
        }

        protected virtual void onFrame() { }

        public void update()
        {
            // Covers cells not made by cell(), whose piece list was never created.
            if (m_shashkas == null) m_shashkas = new ArrayList();
            if (m_model != null) onFrame();
        }

        /// <summary>
        /// Where the next piece stands, relative to the cell; the centre unless a game says
        /// otherwise.
        /// </summary>
        public virtual Vector3 shashkaRect()
        {
            return Vector3.zero;
        }
    }
}
