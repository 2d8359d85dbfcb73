/*
 * Board view that its factory enrolls in the game's active objects, so the game's touch calls
 * reach it. m_model keeps a two-way link with a VELDETOBoard. A touch that begins on one of this
 * board's cells or pieces is remembered in m_touched, and that touch's move, end and cancel calls
 * go to the same object. destroy drops the enrolment and the link.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SELSALIO.Game.Common.Board
{
    /// <summary>
    /// Board view: holds the cell views built by the game's board, turns with m_rotate, and passes
    /// the game's touches to the cell or piece view under them.
    /// </summary>
    public class EVRONIABoard : EVRONIAGameObject, ILGVBoard
    {
        [NonSerialized] public EVRONIAGame m_game;
        [NonSerialized] public List<EVRONIABoardCell> m_cells = new List<EVRONIABoardCell>();

        public bool m_rotate { get; set; }

        [NonSerialized] private VELDETOBoard _m_model;
        [NonSerialized] protected EVRONIAActiveObject m_touched;

        public VELDETOBoard m_model
        {
            get { return _m_model; }
            set
            {
                // The early return on an unchanged value ends the loop with the model's m_view
                // setter, which sets m_model back. The old model is unlinked only while it still
                // points at this view.
                if (_m_model == value) return;
                VELDETOBoard old = _m_model;
                _m_model = value;
                if (old != null && old.m_view == (ILGVBoard)this) old.m_view = null;
                if (_m_model != null) _m_model.m_view = this;
            }
        }

        public static EVRONIABoard board(EVRONIAObject prefab, EVRONIAGame game, RectTransform parent)
        {
            EVRONIABoard b = prefab.instantiate<EVRONIABoard>(parent);
            b.m_game = game;
            // game must not be null; being in m_activeObjects is what lets touches reach this
            // board.
            game.m_activeObjects.Add(b);
            return b;
        }

        void Update()
        {
            onFrame();
        }

        protected virtual void onFrame() { }
        protected virtual void onDestroy() { }

        public virtual void showRazmetka() { }

        public void update()
        {
            foreach (EVRONIABoardCell c in m_cells)
            {
                if (c != null) c.update();
            }
        }

        public virtual void destroy()
        {
            // The hook runs while the model and cells are still set, and removal from the game's
            // list ends touch delivery.
            onDestroy();
            if (m_game != null && m_game.m_activeObjects != null) m_game.m_activeObjects.Remove(this);
            m_model = null;
            m_cells.Clear();
            Destroy(gameObject);
        }

        // Touches reach the board through the game's active objects; the hit cell or piece of this
        // board takes them as its own.
        public override void touchesBegan(Vector2 touch)
        {
            if (m_game == null || !m_game.isTouchesAvailable()) return;
            EVRONIAActiveObject o = m_game.hitTest(touch) as EVRONIAActiveObject;
            // Hits outside this board's own hierarchy are left alone, so one board does not take a
            // touch meant for another.
            if (o == null || !isMine(o.transform)) return;
            m_touched = o;
            o.touchesBegan(touch);
        }

        private bool isMine(Transform t)
        {
            for (; t != null; t = t.parent)
            {
                if (t == transform) return true;
            }
            return false;
        }

        public override void touchesMoved(Vector2 touch)
        {
            if (m_touched != null) m_touched.touchesMoved(touch);
        }

        public override void touchesEnded(Vector2 touch)
        {
            // m_touched is cleared before forwarding, so a touch begun from inside the callback is
            // not wiped afterwards.
            EVRONIAActiveObject o = m_touched;
            m_touched = null;
            if (o != null) o.touchesEnded(touch);
        }

        public override void touchesCancelled(Vector2 touch)
        {
            EVRONIAActiveObject o = m_touched;
            m_touched = null;
            if (o != null) o.touchesCancelled(touch);
        }
    }
}
