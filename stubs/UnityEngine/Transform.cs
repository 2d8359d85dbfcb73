// Stand-in for the Unity engine (UnityEngine): Transform hierarchy with real TRS math, RectTransform layout rects and RectTransformUtility. Not the real engine.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityStandIn;

namespace UnityEngine
{
    public enum Space { World = 0, Self = 1 }

    public class Transform : Component, IEnumerable
    {
        [NonSerialized] internal Transform m_parent;
        [NonSerialized] internal List<Transform> m_children = new List<Transform>();
        internal Vector3 m_localPosition;
        internal Quaternion m_localRotation = Quaternion.identity;
        internal Vector3 m_localScale = Vector3.one;

        protected internal Transform() { }

        public Transform parent { get => m_parent; set => SetParent(value, true); }
        public Transform root { get { var t = this; while (t.m_parent != null) t = t.m_parent; return t; } }
        public int childCount => m_children.Count;
        public Transform GetChild(int index)
        {
            if (index < 0 || index >= m_children.Count) throw new UnityException("Transform child out of bounds");
            return m_children[index];
        }
        public IEnumerator GetEnumerator() { for (int i = 0; i < m_children.Count; i++) yield return m_children[i]; }

        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (ReferenceEquals(p, m_parent)) return;
            for (var t = p; t != null; t = t.m_parent)
                if (t == this) { Debug.LogError("Cannot make a transform its own ancestor: " + name); return; }
            Vector3 wp = position, ws = lossyScale; Quaternion wr = rotation;
            Siblings.Remove(this);
            m_parent = p;
            Siblings.Add(this);
            if (worldPositionStays)
            {
                Vector3 ps = p != null ? p.lossyScale : Vector3.one;
                m_localScale = new Vector3(Div(ws.x, ps.x), Div(ws.y, ps.y), Div(ws.z, ps.z));
                rotation = wr;
                position = wp;
            }
            if (m_gameObject != null) Runtime.RefreshTree(m_gameObject);
        }
        static float Div(float a, float b) => b == 0 ? a : a / b;
        internal List<Transform> Siblings => m_parent != null ? m_parent.m_children : Runtime.s_roots;

        public int GetSiblingIndex() => Siblings.IndexOf(this);
        public void SetSiblingIndex(int index)
        {
            var s = Siblings; s.Remove(this);
            s.Insert(Math.Max(0, Math.Min(index, s.Count)), this);
        }
        public void SetAsFirstSibling() => SetSiblingIndex(0);
        public void SetAsLastSibling() => SetSiblingIndex(int.MaxValue);
        public void DetachChildren() { foreach (var c in m_children.ToArray()) c.SetParent(null, true); }

        public Transform Find(string n)
        {
            Transform cur = this;
            foreach (var part in n.Split('/'))
            {
                if (part.Length == 0) continue;
                Transform next = null;
                foreach (var c in cur.m_children) if (c.name == part) { next = c; break; }
                if (next == null) return null;
                cur = next;
            }
            return cur == this ? null : cur;
        }

        internal virtual Vector3 GetLocalPosition() => m_localPosition;
        internal virtual void SetLocalPosition(Vector3 v) => m_localPosition = v;

        public Vector3 localPosition { get => GetLocalPosition(); set => SetLocalPosition(value); }
        public Quaternion localRotation { get => m_localRotation; set => m_localRotation = Quaternion.Normalize(value); }
        public Vector3 localScale { get => m_localScale; set => m_localScale = value; }
        public Vector3 localEulerAngles { get => m_localRotation.eulerAngles; set => m_localRotation = Quaternion.Euler(value); }
        public Vector3 position
        {
            get => m_parent == null ? GetLocalPosition() : m_parent.localToWorldMatrix.MultiplyPoint3x4(GetLocalPosition());
            set => SetLocalPosition(m_parent == null ? value : m_parent.worldToLocalMatrix.MultiplyPoint3x4(value));
        }
        public Quaternion rotation
        {
            get => m_parent == null ? m_localRotation : m_parent.rotation * m_localRotation;
            set => localRotation = m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value;
        }
        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }
        /// <summary>
        /// The stub multiplies the local scales of the chain axis by axis and leaves rotations out.
        /// Unity derives lossyScale from the combined rotation and scale, so the two differ under a
        /// rotated, non-uniformly scaled parent.
        /// </summary>
        public Vector3 lossyScale { get { var s = m_localScale; for (var t = m_parent; t != null; t = t.m_parent) s = Vector3.Scale(s, t.m_localScale); return s; } }
        public Vector3 forward => rotation * Vector3.forward;
        public Vector3 right => rotation * Vector3.right;
        public Vector3 up => rotation * Vector3.up;

        public Matrix4x4 localToWorldMatrix
        {
            get
            {
                var m = Matrix4x4.TRS(GetLocalPosition(), m_localRotation, m_localScale);
                return m_parent == null ? m : m_parent.localToWorldMatrix * m;
            }
        }
        public Matrix4x4 worldToLocalMatrix => localToWorldMatrix.inverse;
        public Vector3 TransformPoint(Vector3 p) => localToWorldMatrix.MultiplyPoint3x4(p);
        public Vector3 TransformPoint(float x, float y, float z) => TransformPoint(new Vector3(x, y, z));
        public Vector3 InverseTransformPoint(Vector3 p) => worldToLocalMatrix.MultiplyPoint3x4(p);

        public void Rotate(Vector3 eulers, Space relativeTo = Space.Self)
        {
            var q = Quaternion.Euler(eulers);
            if (relativeTo == Space.Self) localRotation = m_localRotation * q;
            else rotation = q * rotation;
        }
        public void Rotate(float x, float y, float z, Space relativeTo = Space.Self) => Rotate(new Vector3(x, y, z), relativeTo);
        public void Rotate(Vector3 axis, float angle, Space relativeTo = Space.Self)
        {
            if (relativeTo == Space.Self) localRotation = m_localRotation * Quaternion.AngleAxis(angle, axis);
            else rotation = Quaternion.AngleAxis(angle, axis) * rotation;
        }
        public void RotateAround(Vector3 point, Vector3 axis, float angle)
        {
            var q = Quaternion.AngleAxis(angle, axis);
            position = point + q * (position - point);
            rotation = q * rotation;
        }
    }

    public sealed class RectTransform : Transform
    {
        public enum Axis { Horizontal = 0, Vertical = 1 }

        Vector2 m_anchorMin = new Vector2(0.5f, 0.5f), m_anchorMax = new Vector2(0.5f, 0.5f);
        Vector2 m_anchoredPosition, m_sizeDelta = new Vector2(100f, 100f), m_pivot = new Vector2(0.5f, 0.5f);

        internal RectTransform() { }

        public Vector2 anchorMin { get { SyncRootCanvas(); return m_anchorMin; } set => m_anchorMin = value; }
        public Vector2 anchorMax { get { SyncRootCanvas(); return m_anchorMax; } set => m_anchorMax = value; }
        public Vector2 anchoredPosition { get { SyncRootCanvas(); return m_anchoredPosition; } set => m_anchoredPosition = value; }
        public Vector2 sizeDelta { get { SyncRootCanvas(); return m_sizeDelta; } set => m_sizeDelta = value; }
        public Vector2 pivot { get { SyncRootCanvas(); return m_pivot; } set => m_pivot = value; }
        public Vector2 offsetMin
        {
            get => anchoredPosition - Vector2.Scale(m_sizeDelta, m_pivot);
            set { var off = value - offsetMin; m_sizeDelta -= off; m_anchoredPosition += Vector2.Scale(off, Vector2.one - m_pivot); }
        }
        public Vector2 offsetMax
        {
            get => anchoredPosition + Vector2.Scale(m_sizeDelta, Vector2.one - m_pivot);
            set { var off = value - offsetMax; m_sizeDelta += off; m_anchoredPosition += Vector2.Scale(off, m_pivot); }
        }

        Rect ParentRect => m_parent is RectTransform p ? p.rect : new Rect(0, 0, 0, 0);
        Vector2 Size(Rect pr) => new Vector2(pr.width * (m_anchorMax.x - m_anchorMin.x) + m_sizeDelta.x, pr.height * (m_anchorMax.y - m_anchorMin.y) + m_sizeDelta.y);
        public Rect rect
        {
            get
            {
                SyncRootCanvas();
                var s = Size(ParentRect);
                return new Rect(-m_pivot.x * s.x, -m_pivot.y * s.y, s.x, s.y);
            }
        }
        Vector2 AnchorReference()
        {
            SyncRootCanvas();
            var pr = ParentRect;
            return new Vector2(pr.x + pr.width * (m_anchorMin.x + (m_anchorMax.x - m_anchorMin.x) * m_pivot.x),
                pr.y + pr.height * (m_anchorMin.y + (m_anchorMax.y - m_anchorMin.y) * m_pivot.y));
        }
        internal override Vector3 GetLocalPosition() { var r = AnchorReference(); return new Vector3(r.x + m_anchoredPosition.x, r.y + m_anchoredPosition.y, m_localPosition.z); }
        internal override void SetLocalPosition(Vector3 v) { var r = AnchorReference(); m_anchoredPosition = new Vector2(v.x - r.x, v.y - r.y); m_localPosition.z = v.z; }

        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            int i = (int)axis;
            var pr = ParentRect;
            float parentSize = i == 0 ? pr.width : pr.height;
            var sd = m_sizeDelta;
            sd[i] = size - parentSize * (m_anchorMax[i] - m_anchorMin[i]);
            m_sizeDelta = sd;
        }
        void GetLocalCorners(Vector3[] corners)
        {
            var r = rect;
            corners[0] = new Vector3(r.xMin, r.yMin, 0); corners[1] = new Vector3(r.xMin, r.yMax, 0);
            corners[2] = new Vector3(r.xMax, r.yMax, 0); corners[3] = new Vector3(r.xMax, r.yMin, 0);
        }
        /// <summary>
        /// A null array, or one with fewer than four elements, throws here. Unity logs an error and
        /// returns without writing any corners.
        /// </summary>
        public void GetWorldCorners(Vector3[] corners)
        {
            GetLocalCorners(corners);
            var m = localToWorldMatrix;
            for (int i = 0; i < 4; i++) corners[i] = m.MultiplyPoint3x4(corners[i]);
        }

        // A root screen-space Canvas covers the screen, as Unity lays it out.
        void SyncRootCanvas()
        {
            // A root Screen Space - Camera canvas is laid out here in screen pixels, the same as
            // an overlay canvas. Unity instead places it in front of its camera at the plane
            // distance.
            if (m_parent != null || m_gameObject == null) return;
            var cv = m_gameObject.GetComponent<Canvas>();
            if (ReferenceEquals(cv, null) || cv.renderMode == RenderMode.WorldSpace) return;
            float s = cv.scaleFactor > 0 ? cv.scaleFactor : 1f;
            m_anchorMin = m_anchorMax = Vector2.zero;
            m_pivot = new Vector2(0.5f, 0.5f);
            m_sizeDelta = new Vector2(Screen.width / s, Screen.height / s);
            m_anchoredPosition = new Vector2(Screen.width * 0.5f, Screen.height * 0.5f);
            m_localScale = new Vector3(s, s, s);
            m_localRotation = Quaternion.identity;
        }
    }

    public static class RectTransformUtility
    {
        public static Bounds CalculateRelativeRectTransformBounds(Transform root, Transform child)
        {
            var rects = child.GetComponentsInChildren<RectTransform>(false);
            if (rects.Length == 0) return new Bounds(Vector3.zero, Vector3.zero);
            var corners = new Vector3[4];
            var toLocal = root.worldToLocalMatrix;
            Vector3 lo = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue), hi = -lo;
            foreach (var r in rects)
            {
                r.GetWorldCorners(corners);
                foreach (var c in corners)
                {
                    var p = toLocal.MultiplyPoint3x4(c);
                    lo = new Vector3(Math.Min(lo.x, p.x), Math.Min(lo.y, p.y), Math.Min(lo.z, p.z));
                    hi = new Vector3(Math.Max(hi.x, p.x), Math.Max(hi.y, p.y), Math.Max(hi.z, p.z));
                }
            }
            return new Bounds((lo + hi) * 0.5f, hi - lo);
        }
        public static Bounds CalculateRelativeRectTransformBounds(Transform trans) => CalculateRelativeRectTransformBounds(trans, trans);

        // UI coordinates are screen pixels here (overlay layout), so the camera only matters for world-space canvases.
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            Vector3 world = screenPoint;
            // The point is taken at the depth of the rect's pivot along the camera's forward axis.
            // It therefore lies on the rectangle only when the rectangle faces the camera
            // squarely; Unity intersects the camera ray with the rectangle's plane.
            if (cam != null && rect.GetComponentInParent<Canvas>() is Canvas cv && cv.renderMode == RenderMode.WorldSpace)
                world = cam.ScreenToWorldPoint(new Vector3(screenPoint.x, screenPoint.y, Vector3.Dot(rect.position - cam.transform.position, cam.transform.forward)));
            localPoint = rect.InverseTransformPoint(world);
            // This stub always returns true. Unity returns false when the ray from the camera does
            // not meet the rectangle's plane.
            return true;
        }
    }
}
