// Stand-in for the Unity engine (UnityEngine): the object registry, message dispatch, coroutines, Invoke timers, Instantiate and Destroy. Not the real engine.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;
using Object = UnityEngine.Object;
#pragma warning disable SYSLIB0050 // IsSerializable/IsNotSerialized are the [Serializable]/[NonSerialized] marks Unity's serializer follows

namespace UnityStandIn
{
    internal static class Runtime
    {
        internal static readonly List<Transform> s_roots = new List<Transform>();
        internal static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
        internal static readonly List<Object> s_destroyQueue = new List<Object>();
        internal static readonly List<(Object obj, float at)> s_delayedDestroys = new List<(Object, float)>();
        internal static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
        internal static readonly List<Timer> s_timers = new List<Timer>();
        internal static readonly ConcurrentQueue<Action> s_posted = new ConcurrentQueue<Action>();

        internal sealed class Timer { public MonoBehaviour mb; public string name; public float at, rate; public bool dead; }

        internal static void Reset()
        {
            s_roots.Clear(); s_behaviours.Clear(); s_destroyQueue.Clear(); s_delayedDestroys.Clear();
            s_coroutines.Clear(); s_timers.Clear();
            while (s_posted.TryDequeue(out _)) { }
        }

        internal static void Post(Action a) => s_posted.Enqueue(a);
        internal static void RunPosted()
        {
            int n = s_posted.Count;
            while (n-- > 0 && s_posted.TryDequeue(out var a))
            {
                try { a(); } catch (Exception e) { Debug.LogException(e); }
            }
        }

        // ---- messages found by name, whatever their access ----
        internal sealed class Messages
        {
            public MethodInfo Awake, OnEnable, Start, Update, LateUpdate, FixedUpdate, OnDisable, OnDestroy, OnApplicationQuit, OnApplicationPause, OnApplicationFocus;
        }
        static readonly Dictionary<Type, Messages> s_messages = new Dictionary<Type, Messages>();
        static readonly Dictionary<(Type, string, int), MethodInfo> s_methods = new Dictionary<(Type, string, int), MethodInfo>();

        internal static Messages MessagesOf(Type t)
        {
            if (s_messages.TryGetValue(t, out var m)) return m;
            m = new Messages
            {
                Awake = FindMethod(t, "Awake", 0), OnEnable = FindMethod(t, "OnEnable", 0), Start = FindMethod(t, "Start", 0),
                Update = FindMethod(t, "Update", 0), LateUpdate = FindMethod(t, "LateUpdate", 0), FixedUpdate = FindMethod(t, "FixedUpdate", 0),
                OnDisable = FindMethod(t, "OnDisable", 0), OnDestroy = FindMethod(t, "OnDestroy", 0), OnApplicationQuit = FindMethod(t, "OnApplicationQuit", 0),
                OnApplicationPause = FindMethod(t, "OnApplicationPause", 1), OnApplicationFocus = FindMethod(t, "OnApplicationFocus", 1),
            };
            s_messages[t] = m;
            return m;
        }

        // The most derived declaration wins (a virtual is then dispatched once); argc -1 means any count.
        internal static MethodInfo FindMethod(Type type, string name, int argc)
        {
            var key = (type, name, argc);
            if (s_methods.TryGetValue(key, out var found)) return found;
            for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
            {
                foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (m.Name == name && !m.IsGenericMethodDefinition && (argc < 0 ? m.GetParameters().Length <= 1 : m.GetParameters().Length == argc)) { found = m; break; }
                if (found != null) break;
            }
            s_methods[key] = found;
            return found;
        }

        internal static object Call(MonoBehaviour mb, MethodInfo m, params object[] args)
        {
            if (m == null) return null;
            try { return m.Invoke(mb, args.Length == 0 ? null : args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e, mb); }
            return null;
        }

        // ---- hierarchy and activation ----
        internal static void AddRoot(Transform t) { if (!s_roots.Contains(t)) s_roots.Add(t); }

        internal static Component AddComponent(GameObject go, Type t)
        {
            if (Object.IsNull(go)) throw new NullReferenceException("AddComponent on a destroyed GameObject");
            if (t == null || !typeof(Component).IsAssignableFrom(t) || t.IsAbstract || t.IsInterface)
            {
                Debug.LogError("AddComponent asking for invalid type " + t);
                return null;
            }
            if (t == typeof(Transform)) return null;
            if (t == typeof(RectTransform))
            {
                if (go.m_transform is RectTransform existing) return existing;
                var rt = new RectTransform();
                ReplaceTransform(go, rt);
                return rt;
            }
            foreach (RequireComponent rc in t.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (var req in new[] { rc.m_Type0, rc.m_Type1, rc.m_Type2 })
                    if (req != null && go.GetComponent(req) == null) AddComponent(go, req);
            if (t.IsDefined(typeof(DisallowMultipleComponent), true) && go.GetComponent(t) != null)
            {
                Debug.LogWarning("Can't add component '" + t.Name + "' to " + go.name + " because it doesn't allow multiple instances.");
                return null;
            }
            var c = (Component)Create(t);
            c.m_gameObject = go;
            go.m_components.Add(c);
            if (c is MonoBehaviour mb) RefreshBehaviour(mb);
            return c;
        }

        static object Create(Type t)
        {
            try { return Activator.CreateInstance(t, true); }
            catch (MissingMethodException) { return RuntimeHelpers.GetUninitializedObject(t); }
            catch (TargetInvocationException e) { throw e.InnerException ?? e; }
        }

        static void ReplaceTransform(GameObject go, Transform nt)
        {
            var old = go.m_transform;
            nt.m_gameObject = go;
            nt.m_parent = old.m_parent;
            var sib = old.Siblings;
            int i = sib.IndexOf(old);
            if (i >= 0) sib[i] = nt; else sib.Add(nt);
            nt.m_children = old.m_children;
            foreach (var c in nt.m_children) c.m_parent = nt;
            old.m_children = new List<Transform>();
            nt.m_localRotation = old.m_localRotation;
            nt.m_localScale = old.m_localScale;
            nt.localPosition = old.m_localPosition;
            go.m_components[go.m_components.IndexOf(old)] = nt;
            go.m_transform = nt;
            old.m_destroyed = true;
        }

        static bool IsLive(GameObject go) => !go.m_destroyed && go.activeInHierarchy && !go.isAsset;

        // Brings every behaviour under go in line with its effective state (Awake, OnEnable, OnDisable).
        internal static void RefreshTree(GameObject go)
        {
            if (go.m_destroyed) return;
            foreach (var c in go.m_components.ToArray()) if (c is MonoBehaviour mb) RefreshBehaviour(mb);
            foreach (var ch in go.m_transform.m_children.ToArray()) RefreshTree(ch.m_gameObject);
        }

        internal static void RefreshBehaviour(MonoBehaviour mb)
        {
            var go = mb.m_gameObject;
            if (mb.m_destroyed || go == null) return;
            bool active = IsLive(go);
            if (active && !mb.m_awoken)
            {
                mb.m_awoken = true;
                s_behaviours.Add(mb);
                Call(mb, MessagesOf(mb.GetType()).Awake);
                if (mb.m_destroyed) return;
                active = IsLive(go);
            }
            bool want = active && mb.enabled;
            if (want && !mb.m_live)
            {
                mb.m_live = true;
                Call(mb, MessagesOf(mb.GetType()).OnEnable);
            }
            else if (!want && mb.m_live)
            {
                mb.m_live = false;
                if (!active) StopCoroutines(mb, c => true);
                Call(mb, MessagesOf(mb.GetType()).OnDisable);
            }
        }

        static void Collect(GameObject go, List<GameObject> all)
        {
            all.Add(go);
            foreach (var ch in go.m_transform.m_children) Collect(ch.m_gameObject, all);
        }

        // ---- destroy ----
        internal static void Destroy(Object o, float t)
        {
            if (Object.IsNull(o)) return;
            if (t > 0f) { s_delayedDestroys.Add((o, Time.time + t)); return; }
            if (!s_destroyQueue.Contains(o)) s_destroyQueue.Add(o);
        }

        static readonly HashSet<Object> s_dying = new HashSet<Object>(ReferenceEqualityComparer.Instance);

        internal static void DestroyNow(Object o)
        {
            if (Object.IsNull(o) || !s_dying.Add(o)) return;
            try
            {
                if (o is GameObject go) DestroyGameObject(go);
                else if (o is Transform tr) Debug.LogError("Destroying the transform component is not permitted: " + tr.name);
                else if (o is Component c) DestroyComponent(c);
                else o.m_destroyed = true;
            }
            finally { s_dying.Remove(o); }
        }

        static void DestroyComponent(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                if (mb.m_live) { mb.m_live = false; Call(mb, MessagesOf(mb.GetType()).OnDisable); }
                if (mb.m_awoken && !mb.m_destroyed) Call(mb, MessagesOf(mb.GetType()).OnDestroy);
                Forget(mb);
            }
            c.m_destroyed = true;
            c.m_gameObject?.m_components.Remove(c);
        }

        static void DestroyGameObject(GameObject go)
        {
            var all = new List<GameObject>();
            Collect(go, all);
            foreach (var g in all)
                foreach (var c in g.m_components.ToArray())
                    if (c is MonoBehaviour mb && mb.m_live && !mb.m_destroyed) { mb.m_live = false; Call(mb, MessagesOf(mb.GetType()).OnDisable); }
            foreach (var g in all)
                foreach (var c in g.m_components.ToArray())
                    if (c is MonoBehaviour mb && mb.m_awoken && !mb.m_destroyed) Call(mb, MessagesOf(mb.GetType()).OnDestroy);
            go.m_transform.Siblings.Remove(go.m_transform);
            foreach (var g in all)
            {
                foreach (var c in g.m_components)
                {
                    c.m_destroyed = true;
                    if (c is MonoBehaviour mb) Forget(mb);
                }
                g.m_destroyed = true;
            }
        }

        static void Forget(MonoBehaviour mb)
        {
            mb.m_live = false;
            StopCoroutines(mb, c => true);
            CancelTimers(mb, null);
        }

        internal static void ProcessDestroyQueue()
        {
            for (int i = s_delayedDestroys.Count - 1; i >= 0; i--)
                if (s_delayedDestroys[i].at <= Time.time) { Destroy(s_delayedDestroys[i].obj, 0f); s_delayedDestroys.RemoveAt(i); }
            while (s_destroyQueue.Count > 0)
            {
                var o = s_destroyQueue[0];
                s_destroyQueue.RemoveAt(0);
                DestroyNow(o);
            }
            s_behaviours.RemoveAll(b => b.m_destroyed);
        }

        // ---- find ----
        static IEnumerable<GameObject> SceneObjects(bool activeOnly)
        {
            var stack = new Stack<Transform>();
            for (int i = s_roots.Count - 1; i >= 0; i--) stack.Push(s_roots[i]);
            while (stack.Count > 0)
            {
                var t = stack.Pop();
                var go = t.m_gameObject;
                if (go == null || go.m_destroyed || go.m_asset || (activeOnly && !go.m_activeSelf)) continue;
                yield return go;
                for (int i = t.m_children.Count - 1; i >= 0; i--) stack.Push(t.m_children[i]);
            }
        }

        internal static List<Object> FindObjects(Type type, bool firstOnly)
        {
            var l = new List<Object>();
            foreach (var go in SceneObjects(true))
            {
                if (type.IsInstanceOfType(go)) l.Add(go);
                else foreach (var c in go.m_components) if (type.IsInstanceOfType(c)) l.Add(c);
                if (firstOnly && l.Count > 0) break;
            }
            return l;
        }

        internal static GameObject FindGameObject(string name)
        {
            if (name == null) return null;
            if (name.IndexOf('/') < 0)
            {
                foreach (var go in SceneObjects(true)) if (go.m_name == name) return go;
                return null;
            }
            bool rooted = name.StartsWith("/");
            var parts = name.Trim('/').Split('/');
            foreach (var go in SceneObjects(true))
            {
                if (go.m_name != parts[0] || (rooted && go.m_transform.m_parent != null)) continue;
                var t = go.m_transform.Find(string.Join("/", parts, 1, parts.Length - 1));
                if (parts.Length == 1) return go;
                if (t != null && t.m_gameObject.activeInHierarchy) return t.m_gameObject;
            }
            return null;
        }

        // ---- instantiate ----
        internal static Object Instantiate(Object original, Transform parent, bool worldSpace, (Vector3 pos, Quaternion rot)? pose)
        {
            if (Object.IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcGo = original as GameObject ?? (original as Component)?.m_gameObject;
            if (srcGo == null)
            {
                var copy = original.ShallowCopy();
                copy.m_name = original.m_name + "(Clone)";
                if (copy is Texture2D tex) tex.m_pixels = (Color32[])tex.m_pixels?.Clone();
                return copy;
            }
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            var root = CloneTree(srcGo, map);
            root.m_name = srcGo.m_name + "(Clone)";
            foreach (var kv in map)
                if (kv.Key is Component sc) CopyFields(sc, (Component)kv.Value, map, 0);
            var tr = root.m_transform;
            if (pose.HasValue)
            {
                tr.m_parent = parent; tr.Siblings.Add(tr);
                tr.rotation = pose.Value.rot; tr.position = pose.Value.pos;
            }
            else if (parent == null)
            {
                Vector3 wp = srcGo.m_transform.position; Quaternion wr = srcGo.m_transform.rotation;
                s_roots.Add(tr);
                tr.rotation = wr; tr.position = wp;
            }
            else
            {
                if (worldSpace) { s_roots.Add(tr); tr.SetParent(parent, true); }
                else { tr.m_parent = parent; parent.m_children.Add(tr); }
            }
            RefreshTree(root);
            return map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.m_name, (Transform)Create(src.m_transform.GetType()));
            go.m_activeSelf = src.m_activeSelf;
            map[src] = go;
            map[src.m_transform] = go.m_transform;
            foreach (var c in src.m_components)
            {
                if (c is Transform || c.m_destroyed) continue;
                var nc = (Component)Create(c.GetType());
                nc.m_gameObject = go;
                go.m_components.Add(nc);
                map[c] = nc;
            }
            foreach (var ch in src.m_transform.m_children)
            {
                var cg = CloneTree(ch.m_gameObject, map);
                cg.m_transform.m_parent = go.m_transform;
                go.m_transform.m_children.Add(cg.m_transform);
            }
            return go;
        }

        static readonly Assembly s_standIn = typeof(Runtime).Assembly;
        static readonly object Skip = new object();
        static readonly Dictionary<Type, FieldInfo[]> s_fields = new Dictionary<Type, FieldInfo[]>();

        // Fields Unity would serialize: public or [SerializeField] in game code; every field in the stand-in's own types.
        static FieldInfo[] SerializedFields(Type type)
        {
            if (s_fields.TryGetValue(type, out var fs)) return fs;
            var l = new List<FieldInfo>();
            for (var t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsNotSerialized) continue;
                    if (t.Assembly == s_standIn || f.IsPublic || f.IsDefined(typeof(SerializeField), false)) l.Add(f);
                }
            return s_fields[type] = l.ToArray();
        }

        static void CopyFields(object src, object dst, Dictionary<Object, Object> map, int depth)
        {
            foreach (var f in SerializedFields(src.GetType()))
            {
                bool standIn = f.DeclaringType.Assembly == s_standIn;
                if (!standIn && !UnitySerializable(f.FieldType, true)) continue;
                var v = CloneValue(f.GetValue(src), standIn, map, depth);
                // Unity's serializer never hands back null strings, arrays, lists or plain serializable classes.
                if (v == null && !standIn) v = EmptyValue(f.FieldType, depth);
                if (!ReferenceEquals(v, Skip)) f.SetValue(dst, v);
            }
        }

        static bool IsSystem(Type t) => t.Namespace != null && (t.Namespace == "System" || t.Namespace.StartsWith("System."));

        static bool UnitySerializable(Type t, bool allowCollections)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return allowCollections && t.GetArrayRank() == 1 && UnitySerializable(t.GetElementType(), false);
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return allowCollections && UnitySerializable(t.GetGenericArguments()[0], false);
            if (t.IsInterface || t.IsAbstract || t == typeof(object) || typeof(Delegate).IsAssignableFrom(t) || IsSystem(t)) return false;
            return t.Assembly == s_standIn || t.IsSerializable;
        }

        static object EmptyValue(Type t, int depth)
        {
            if (t == typeof(string)) return "";
            if (t.IsArray) return Array.CreateInstance(t.GetElementType(), 0);
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(t);
            if (t.IsClass && depth < 7 && !typeof(Object).IsAssignableFrom(t) && UnitySerializable(t, false))
            {
                var o = Create(t);
                foreach (var f in SerializedFields(t))
                    if (f.DeclaringType.Assembly != s_standIn && f.GetValue(o) == null && UnitySerializable(f.FieldType, true)) f.SetValue(o, EmptyValue(f.FieldType, depth + 1));
                return o;
            }
            return null;
        }

        static object CloneValue(object v, bool standIn, Dictionary<Object, Object> map, int depth)
        {
            if (v == null) return null;
            if (v is Object uo) return map.TryGetValue(uo, out var m) ? m : uo;
            var t = v.GetType();
            if (t.IsPrimitive || t.IsEnum || v is string || v is decimal) return v;
            if (v is Delegate) return Skip;
            if (depth > 10) return Skip;
            if (t.IsArray)
            {
                var a = (Array)v;
                var n = Array.CreateInstance(t.GetElementType(), a.Length);
                for (int i = 0; i < a.Length; i++)
                {
                    var e = CloneValue(a.GetValue(i), standIn, map, depth + 1);
                    if (ReferenceEquals(e, Skip)) return Skip;
                    n.SetValue(e, i);
                }
                return n;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var n = (IList)Activator.CreateInstance(t);
                foreach (var x in (IList)v)
                {
                    var e = CloneValue(x, standIn, map, depth + 1);
                    if (ReferenceEquals(e, Skip)) return Skip;
                    n.Add(e);
                }
                return n;
            }
            if (IsSystem(t) || !(t.Assembly == s_standIn || t.IsSerializable)) return standIn ? v : Skip;
            if (t.IsValueType)
            {
                if (t.Assembly == s_standIn) return v;
                var boxed = RuntimeHelpers.GetUninitializedObject(t);
                CopyFields(v, boxed, map, depth + 1);
                return boxed;
            }
            var copy = Create(t);
            CopyFields(v, copy, map, depth + 1);
            return copy;
        }

        // ---- coroutines ----
        internal static Coroutine StartCoroutine(MonoBehaviour mb, IEnumerator routine, string methodName)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (Object.IsNull(mb) || mb.m_gameObject == null || !mb.m_gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + (mb?.name ?? "null") + "' is inactive!");
                return null;
            }
            var co = new Coroutine(mb, routine, methodName);
            s_coroutines.Add(co);
            Step(co);
            return co;
        }

        // Runs the coroutine until its next wait.
        static void Step(Coroutine co)
        {
            while (!co.m_done)
            {
                var top = co.m_stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e, co.m_owner); co.m_done = true; break; }
                if (co.m_done) break;
                if (!moved)
                {
                    co.m_stack.Pop();
                    if (co.m_stack.Count == 0) { co.m_done = true; break; }
                    continue;
                }
                var y = top.Current;
                if (y is IEnumerator nested) { co.m_stack.Push(nested); continue; }
                co.m_wait = y;
                co.m_yieldFrame = Time.frameCount;
                if (y is WaitForSeconds ws) co.m_resumeAt = Time.timeAsDouble + ws.m_Seconds;
                return;
            }
            co.m_wait = null;
            s_coroutines.Remove(co);
        }

        static bool Ready(Coroutine co, bool endOfFrame)
        {
            var w = co.m_wait;
            if (w is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame) return false;
            if (w is WaitForSeconds) return Time.timeAsDouble >= co.m_resumeAt && Time.frameCount > co.m_yieldFrame;
            if (w is AsyncOperation op) return op.isDone;
            if (w is Coroutine other) return other.m_done;
            // Any other yielded value resumes on a later frame, after Update, in this stub, and
            // that includes null and a WaitForFixedUpdate; Unity instead resumes a
            // WaitForFixedUpdate after the next FixedUpdate step.
            return Time.frameCount > co.m_yieldFrame;
        }

        internal static void ResumeCoroutines(bool endOfFrame)
        {
            foreach (var co in s_coroutines.ToArray())
            {
                if (co.m_done) continue;
                if (Object.IsNull(co.m_owner) || co.m_owner.m_gameObject == null || !co.m_owner.m_gameObject.activeInHierarchy)
                {
                    co.m_done = true; s_coroutines.Remove(co); continue;
                }
                if (Ready(co, endOfFrame)) Step(co);
            }
        }

        internal static void StopCoroutines(MonoBehaviour mb, Predicate<Coroutine> match)
        {
            foreach (var co in s_coroutines.ToArray())
                if (co.m_owner == (object)mb && match(co)) { co.m_done = true; s_coroutines.Remove(co); }
        }

        // ---- Invoke timers ----
        internal static void AddTimer(MonoBehaviour mb, string name, float delay, float rate)
        {
            if (FindMethod(mb.GetType(), name, 0) == null)
            {
                Debug.LogError("Trying to Invoke method: " + mb.GetType().Name + "." + name + " couldn't be called.");
                return;
            }
            s_timers.Add(new Timer { mb = mb, name = name, at = Time.time + Math.Max(0f, delay), rate = rate });
        }

        internal static void CancelTimers(MonoBehaviour mb, string name)
        {
            foreach (var t in s_timers) if (t.mb == (object)mb && (name == null || t.name == name)) t.dead = true;
            s_timers.RemoveAll(t => t.dead);
        }

        internal static bool IsInvoking(MonoBehaviour mb, string name)
        {
            foreach (var t in s_timers) if (!t.dead && t.mb == (object)mb && (name == null || t.name == name)) return true;
            return false;
        }

        internal static void RunTimers()
        {
            var due = s_timers.FindAll(t => !t.dead && t.at <= Time.time);
            due.Sort((a, b) => a.at.CompareTo(b.at));
            foreach (var t in due)
            {
                if (t.dead) continue;
                if (Object.IsNull(t.mb)) { t.dead = true; continue; }
                if (t.rate > 0f) t.at += t.rate; else t.dead = true;
                Call(t.mb, FindMethod(t.mb.GetType(), t.name, 0));
            }
            s_timers.RemoveAll(t => t.dead);
        }
    }
}
