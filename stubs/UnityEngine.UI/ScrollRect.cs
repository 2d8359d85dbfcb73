// Stand-in for Unity UI (UnityEngine.UI) ScrollRect: dragging, inertia and elastic or clamped bounds move the content as the real one does. Not the real package.
using System;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [DisallowMultipleComponent, RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public enum MovementType { Unrestricted, Elastic, Clamped }

        [SerializeField] RectTransform m_Content;
        [SerializeField] RectTransform m_Viewport;
        [SerializeField] bool m_Horizontal = true;
        [SerializeField] bool m_Vertical = true;
        [SerializeField] MovementType m_MovementType = MovementType.Elastic;
        [SerializeField] float m_Elasticity = 0.1f;
        [SerializeField] bool m_Inertia = true;
        [SerializeField] float m_DecelerationRate = 0.135f;
        [SerializeField] float m_ScrollSensitivity = 1f;
        Vector2 m_Velocity, m_PointerStartLocalCursor, m_ContentStartPosition, m_PrevPosition;
        bool m_Dragging;
        // View and content bounds in the view's local space: x0, y0 (min) and x1, y1 (max).
        (float x0, float y0, float x1, float y1) m_View, m_Bounds;
        static readonly Vector3[] s_Corners = new Vector3[4];

        public RectTransform content { get { return m_Content; } set { m_Content = value; } }
        public RectTransform viewport { get { return m_Viewport; } set { m_Viewport = value; } }
        public bool horizontal { get { return m_Horizontal; } set { m_Horizontal = value; } }
        public bool vertical { get { return m_Vertical; } set { m_Vertical = value; } }
        public MovementType movementType { get { return m_MovementType; } set { m_MovementType = value; } }
        public float elasticity { get { return m_Elasticity; } set { m_Elasticity = value; } }
        public bool inertia { get { return m_Inertia; } set { m_Inertia = value; } }
        public float decelerationRate { get { return m_DecelerationRate; } set { m_DecelerationRate = value; } }
        public float scrollSensitivity { get { return m_ScrollSensitivity; } set { m_ScrollSensitivity = value; } }
        public Vector2 velocity { get { return m_Velocity; } set { m_Velocity = value; } }
        protected RectTransform viewRect => m_Viewport != null ? m_Viewport : (RectTransform)transform;

        // 0 shows the bottom of the content, 1 its top.
        public float verticalNormalizedPosition
        {
            set
            {
                UpdateBounds();
                float hidden = (m_Bounds.y1 - m_Bounds.y0) - (m_View.y1 - m_View.y0);
                Vector2 pos = m_Content.anchoredPosition;
                float y = pos.y + (m_View.y0 - value * hidden) - m_Bounds.y0;
                if (Mathf.Abs(pos.y - y) <= 0.01f) return;
                m_Content.anchoredPosition = new Vector2(pos.x, y);
                m_Velocity = new Vector2(m_Velocity.x, 0);
            }
        }

        protected override void OnDisable()
        {
            m_Dragging = false;
            m_Velocity = Vector2.zero;
            base.OnDisable();
        }

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || m_Content == null) return;
            m_PointerStartLocalCursor = Vector2.zero;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(viewRect, eventData.position, eventData.pressEventCamera, out m_PointerStartLocalCursor);
            m_ContentStartPosition = m_Content.anchoredPosition;
            m_Dragging = true;
        }

        public virtual void OnEndDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            m_Dragging = false;
        }

        // The content follows the pointer; past the bounds an elastic view gives less and less.
        public virtual void OnDrag(PointerEventData eventData)
        {
            if (!m_Dragging || eventData.button != PointerEventData.InputButton.Left || !IsActive()) return;
            Vector2 cursor;
            if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(viewRect, eventData.position, eventData.pressEventCamera, out cursor)) return;
            Vector2 position = m_ContentStartPosition + (cursor - m_PointerStartLocalCursor);
            Vector2 offset = CalculateOffset(position - m_Content.anchoredPosition);
            position = position + offset;
            if (m_MovementType == MovementType.Elastic)
            {
                if (offset.x != 0) position.x -= RubberDelta(offset.x, m_View.x1 - m_View.x0);
                if (offset.y != 0) position.y -= RubberDelta(offset.y, m_View.y1 - m_View.y0);
            }
            SetContentAnchoredPosition(position);
        }

        // Released content glides with decaying velocity and springs back inside the bounds.
        protected virtual void LateUpdate()
        {
            if (m_Content == null) return;
            float dt = Time.unscaledDeltaTime;
            Vector2 offset = CalculateOffset(Vector2.zero);
            if (!m_Dragging && (offset != Vector2.zero || m_Velocity != Vector2.zero))
            {
                Vector2 position = m_Content.anchoredPosition;
                float vx = m_Velocity.x, vy = m_Velocity.y;
                position.x = Step(position.x, ref vx, offset.x, dt);
                position.y = Step(position.y, ref vy, offset.y, dt);
                m_Velocity = new Vector2(vx, vy);
                if (m_MovementType == MovementType.Clamped) position = position + CalculateOffset(position - m_Content.anchoredPosition);
                SetContentAnchoredPosition(position);
            }
            if (m_Dragging && m_Inertia && dt > 0)
            {
                Vector2 v = (m_Content.anchoredPosition - m_PrevPosition) / dt;
                float k = Mathf.Clamp(dt * 10, 0f, 1f);
                m_Velocity = m_Velocity + (v - m_Velocity) * k;
            }
            m_PrevPosition = m_Content.anchoredPosition;
        }

        float Step(float pos, ref float vel, float offset, float dt)
        {
            if (m_MovementType == MovementType.Elastic && offset != 0)
            {
                float speed = vel;
                pos = Mathf.SmoothDamp(pos, pos + offset, ref speed, m_Elasticity, Mathf.Infinity, dt);
                vel = Mathf.Abs(speed) < 1 ? 0 : speed;
            }
            else if (m_Inertia)
            {
                vel *= Mathf.Pow(m_DecelerationRate, dt);
                if (Mathf.Abs(vel) < 1) vel = 0;
                pos += vel * dt;
            }
            else vel = 0;
            return pos;
        }

        void SetContentAnchoredPosition(Vector2 position)
        {
            Vector2 now = m_Content.anchoredPosition;
            if (!m_Horizontal) position.x = now.x;
            if (!m_Vertical) position.y = now.y;
            if (position != now) m_Content.anchoredPosition = position;
        }

        static float RubberDelta(float overStretching, float viewSize)
        {
            return (1 - (1 / ((Mathf.Abs(overStretching) * 0.55f / viewSize) + 1))) * viewSize * Mathf.Sign(overStretching);
        }

        // The move that brings content shifted by delta back inside the view.
        Vector2 CalculateOffset(Vector2 delta)
        {
            if (m_MovementType == MovementType.Unrestricted) return Vector2.zero;
            UpdateBounds();
            float ox = 0, oy = 0;
            if (m_Horizontal)
            {
                float minOffset = m_View.x0 - (m_Bounds.x0 + delta.x), maxOffset = m_View.x1 - (m_Bounds.x1 + delta.x);
                if (minOffset < -0.001f) ox = minOffset; else if (maxOffset > 0.001f) ox = maxOffset;
            }
            if (m_Vertical)
            {
                float minOffset = m_View.y0 - (m_Bounds.y0 + delta.y), maxOffset = m_View.y1 - (m_Bounds.y1 + delta.y);
                if (maxOffset > 0.001f) oy = maxOffset; else if (minOffset < -0.001f) oy = minOffset;
            }
            return new Vector2(ox, oy);
        }

        // Content smaller than the view counts as view-sized, placed by its pivot.
        void UpdateBounds()
        {
            RectTransform view = viewRect;
            Rect r = view.rect;
            m_View = (r.x, r.y, r.x + r.width, r.y + r.height);
            if (m_Content == null) { m_Bounds = m_View; return; }
            m_Content.GetWorldCorners(s_Corners);
            float x0 = float.MaxValue, y0 = float.MaxValue, x1 = float.MinValue, y1 = float.MinValue;
            foreach (var corner in s_Corners)
            {
                Vector3 p = view.InverseTransformPoint(corner);
                x0 = Math.Min(x0, p.x); y0 = Math.Min(y0, p.y); x1 = Math.Max(x1, p.x); y1 = Math.Max(y1, p.y);
            }
            Vector2 pivot = m_Content.pivot;
            float excessX = (m_View.x1 - m_View.x0) - (x1 - x0), excessY = (m_View.y1 - m_View.y0) - (y1 - y0);
            if (excessX > 0) { float c = (x0 + x1) / 2 - excessX * (pivot.x - 0.5f), h = (m_View.x1 - m_View.x0) / 2; x0 = c - h; x1 = c + h; }
            if (excessY > 0) { float c = (y0 + y1) / 2 - excessY * (pivot.y - 0.5f), h = (m_View.y1 - m_View.y0) / 2; y0 = c - h; y1 = c + h; }
            m_Bounds = (x0, y0, x1, y1);
        }
    }
}
