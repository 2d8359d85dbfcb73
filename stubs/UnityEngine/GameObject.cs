// Stand-in for the Unity engine (UnityEngine): GameObject with components, activation and lookup. Not the real engine.
using System;
using System.Collections.Generic;
using UnityStandIn;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> m_components = new List<Component>();
        [NonSerialized] internal Transform m_transform;
        [NonSerialized] internal bool m_activeSelf = true;
        [NonSerialized] internal bool m_asset;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, new Transform()) { Runtime.AddRoot(m_transform); }
        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (var t in components) AddComponent(t);
        }
        internal GameObject(string name, Transform transform)
        {
            m_name = name ?? "";
            m_transform = transform;
            transform.m_gameObject = this;
            m_components.Add(transform);
        }

        public Transform transform => m_transform;
        public GameObject gameObject => this;
        public bool activeSelf => m_activeSelf;
        public bool activeInHierarchy
        {
            get
            {
                for (var t = m_transform; t != null; t = t.m_parent) if (!t.m_gameObject.m_activeSelf) return false;
                return !m_destroyed;
            }
        }
        internal bool isAsset
        {
            get { for (var t = m_transform; t != null; t = t.m_parent) if (t.m_gameObject.m_asset) return true; return false; }
        }

        public void SetActive(bool value)
        {
            if (m_activeSelf == value) return;
            m_activeSelf = value;
            Runtime.RefreshTree(this);
        }

        public T AddComponent<T>() where T : Component => (T)Runtime.AddComponent(this, typeof(T));
        public Component AddComponent(Type componentType) => Runtime.AddComponent(this, componentType);

        public T GetComponent<T>()
        {
            foreach (var c in m_components) if (c is T t) return t;
            return default;
        }
        public Component GetComponent(Type type)
        {
            foreach (var c in m_components) if (type.IsInstanceOfType(c)) return c;
            return null;
        }
        public Component GetComponent(string type)
        {
            foreach (var c in m_components) if (c.GetType().Name == type) return c;
            return null;
        }
        public T[] GetComponents<T>()
        {
            var l = new List<T>();
            foreach (var c in m_components) if (c is T t) l.Add(t);
            return l.ToArray();
        }
        public T GetComponentInChildren<T>(bool includeInactive = false)
        {
            if (!includeInactive && !activeInHierarchy) return default;
            foreach (var c in m_components) if (c is T t) return t;
            foreach (var ch in m_transform.m_children.ToArray())
                if (ch.m_gameObject.TryInChildren(includeInactive, out T r)) return r;
            return default;
        }
        bool TryInChildren<T>(bool includeInactive, out T r)
        {
            r = GetComponentInChildren<T>(includeInactive);
            return r != null;
        }
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var l = new List<T>();
            CollectInChildren(l, includeInactive);
            return l.ToArray();
        }
        void CollectInChildren<T>(List<T> l, bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) return;
            foreach (var c in m_components) if (c is T t) l.Add(t);
            foreach (var ch in m_transform.m_children.ToArray()) ch.m_gameObject.CollectInChildren(l, includeInactive);
        }
        public T GetComponentInParent<T>(bool includeInactive = false)
        {
            for (var tr = m_transform; tr != null; tr = tr.m_parent)
            {
                if (!includeInactive && !tr.m_gameObject.activeInHierarchy) continue;
                foreach (var c in tr.m_gameObject.m_components) if (c is T t) return t;
            }
            return default;
        }

        public static GameObject Find(string name) => Runtime.FindGameObject(name);
    }
}
