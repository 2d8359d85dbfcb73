/*
 * Piece view linked two ways with its VELDETOShashka through m_model, in the same way as the board
 * view. The step hooks raise the piece when its step begins and redraw it when the step ends.
 * performMove reparents the piece and slides it with an eased tween, calling the given callback
 * once at the end.
 */
using System;
using UnityEngine;
using SELSALIO.Common;

namespace SELSALIO.Game.Common.Board
{
    /// <summary>
    /// Piece view; a queued step moves it to its new cell with performMove.
    /// </summary>
    public class EVRONIAShashka : EVRONIAActiveObject, ILGVShashka
    {
        [NonSerialized] private VELDETOShashka _m_model;

        public VELDETOShashka m_model
        {
            get { return _m_model; }
            set
            {
                if (_m_model == value) return;
                VELDETOShashka old = _m_model;
                _m_model = value;
                if (old != null && old.m_view == (ILGVShashka)this) old.m_view = null;
                if (_m_model != null) _m_model.m_view = this;
            }
        }

        public static EVRONIAShashka shashka(EVRONIAObject prefab, EVRONIAGame owner)
        {
            // Returns null when the prefab gives no object or the object lacks this component.
            GameObject o = prefab.instantiate();
            if (o == null) return null;
            EVRONIAShashka s = o.GetComponent<EVRONIAShashka>();
            if (s == null) return null;
            s.m_owner = owner;
            s.m_active = true;
            return s;
        }

        protected LGApplication app()
        {
            return LGApplication.app();
        }

        void Update()
        {
            onFrame();
        }

        protected virtual void onFrame() { }

        public void update()
        {
            onFrame();
        }

        public virtual void onStepBegin()
        {
            bringToFront();
        }

        public virtual void onStepGo() { }

        public virtual void onStepEnd()
        {
            update();
        }

        /// <summary>
        /// Moves under newParent, keeping the place on screen, then slides to (x, y) there.
        /// </summary>
        public void performMove(Action<MonoBehaviour> onMoveEnd, Transform newParent, float x, float y, float duration, float delay)
        {
            // Passing true keeps the world position, so the piece does not jump when it is
            // reparented.
            if (newParent != null) transform.SetParent(newParent, true);
            bringToFront();
            this.onMoveEnd = o =>
            {
                // Clearing the handler first makes the callback fire once, and lets it start
                // another move without that move's handler being wiped.
                this.onMoveEnd = null;
                if (onMoveEnd != null) onMoveEnd(this);
            };
            moveTo(x, y, duration, delay, EVRONIATweenBase.Method.EaseInOut);
        }

        public virtual void destroy()
        {
            // Unlinks the model, whose view would otherwise still point at a destroyed object.
            m_model = null;
            Destroy(gameObject);
        }
    }
}
