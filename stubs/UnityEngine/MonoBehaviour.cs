// Stand-in for the Unity engine (UnityEngine): MonoBehaviour (coroutines, Invoke by name) and the yield instructions. Not the real engine.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityStandIn;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool m_awoken, m_started, m_live;

        public Coroutine StartCoroutine(IEnumerator routine) => Runtime.StartCoroutine(this, routine, null);
        public Coroutine StartCoroutine(string methodName) => StartCoroutine(methodName, null);
        public Coroutine StartCoroutine(string methodName, object value)
        {
            var m = Runtime.FindMethod(GetType(), methodName, value == null ? -1 : 1);
            if (m == null || !typeof(IEnumerator).IsAssignableFrom(m.ReturnType))
            {
                Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
                return null;
            }
            var args = m.GetParameters().Length == 0 ? null : new[] { value };
            return Runtime.StartCoroutine(this, (IEnumerator)m.Invoke(this, args), methodName);
        }
        public void StopCoroutine(IEnumerator routine) => Runtime.StopCoroutines(this, c => c.m_root == routine && routine != null);
        public void StopCoroutine(Coroutine routine) => Runtime.StopCoroutines(this, c => c == routine && routine != null);
        public void StopCoroutine(string methodName) => Runtime.StopCoroutines(this, c => c.m_methodName == methodName);
        public void StopAllCoroutines() => Runtime.StopCoroutines(this, c => true);

        public void Invoke(string methodName, float time) => Runtime.AddTimer(this, methodName, time, -1f);
        public void InvokeRepeating(string methodName, float time, float repeatRate) => Runtime.AddTimer(this, methodName, time, repeatRate);
        public void CancelInvoke() => Runtime.CancelTimers(this, null);
        public void CancelInvoke(string methodName) => Runtime.CancelTimers(this, methodName);
        public bool IsInvoking() => Runtime.IsInvoking(this, null);
        public bool IsInvoking(string methodName) => Runtime.IsInvoking(this, methodName);
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour m_owner;
        internal readonly IEnumerator m_root;
        internal readonly string m_methodName;
        internal readonly Stack<IEnumerator> m_stack = new Stack<IEnumerator>();
        internal bool m_done;
        internal object m_wait;
        internal double m_resumeAt;
        internal int m_yieldFrame;
        internal Coroutine(MonoBehaviour owner, IEnumerator root, string methodName)
        {
            m_owner = owner; m_root = root; m_methodName = methodName; m_stack.Push(root);
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;
        public WaitForSeconds(float seconds) { m_Seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        double m_until = -1;
        public float waitTime { get; set; }
        public WaitForSecondsRealtime(float time) { waitTime = time; }
        public override bool keepWaiting
        {
            get
            {
                if (m_until < 0) m_until = Time.realtimeSinceStartupAsDouble + waitTime;
                if (Time.realtimeSinceStartupAsDouble < m_until) return true;
                m_until = -1;
                return false;
            }
        }
    }

    // Finish() may be called from any thread; isDone turns true at once, completed is raised on the player loop.
    public class AsyncOperation : YieldInstruction
    {
        volatile bool m_done;
        float m_progress;
        bool m_raised;
        Action<AsyncOperation> m_completed;
        readonly object m_lock = new object();

        public bool isDone => m_done;
        public float progress => m_done ? 1f : m_progress;
        public int priority { get; set; }
        public bool allowSceneActivation { get; set; } = true;
        public event Action<AsyncOperation> completed
        {
            add { bool now; lock (m_lock) { now = m_raised; if (!now) m_completed += value; } if (now) value(this); }
            remove { lock (m_lock) m_completed -= value; }
        }
        internal void SetProgress(float p) => m_progress = p;
        internal void Finish()
        {
            if (m_done) return;
            m_progress = 1f;
            m_done = true;
            Runtime.Post(() =>
            {
                Action<AsyncOperation> c;
                lock (m_lock) { m_raised = true; c = m_completed; m_completed = null; }
                c?.Invoke(this);
            });
        }
    }
}
