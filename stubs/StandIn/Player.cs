// Stand-in for the Unity engine (UnityEngine): the player loop Unity runs (frames, Start/Update/LateUpdate, timers, coroutines, deferred Destroy). Not the real engine.
using System;
using System.Diagnostics;
using UnityEngine;

namespace UnityStandIn
{
    internal static class Clock
    {
        internal static readonly Stopwatch s_watch = Stopwatch.StartNew();
        internal static double s_time, s_unscaledTime, s_fixedTime, s_lastReal;
        internal static float s_deltaTime, s_unscaledDeltaTime, s_timeScale = 1f, s_fixedDeltaTime = 0.02f, s_maximumDeltaTime = 1f / 3f;
        internal static int s_frameCount;
        internal static bool s_inFixed;
        internal static void Reset()
        {
            s_time = s_unscaledTime = s_fixedTime = 0; s_lastReal = s_watch.Elapsed.TotalSeconds;
            s_deltaTime = s_unscaledDeltaTime = 0; s_timeScale = 1f; s_fixedDeltaTime = 0.02f; s_frameCount = 0;
        }
    }

    public static class StandInPlayer
    {
        static bool s_quit;
        static bool s_quitMessagesSent;

        public static bool IsQuitting => s_quit;
        internal static void RequestQuit() => s_quit = true;

        /// <summary>Sends OnApplicationPause(paused) to the live behaviours, as Unity does when the app goes to or comes back from the background.</summary>
        public static void Pause(bool paused)
        {
            foreach (var mb in Runtime.s_behaviours.ToArray())
                if (mb.m_live && mb.m_started) Runtime.Call(mb, Runtime.MessagesOf(mb.GetType()).OnApplicationPause, paused);
        }

        /// <summary>Runs one frame of the Unity player loop.</summary>
        public static void Frame()
        {
            double now = Clock.s_watch.Elapsed.TotalSeconds;
            float real = (float)Math.Max(0, now - Clock.s_lastReal);
            Clock.s_lastReal = now;
            if (Clock.s_frameCount == 0) real = 0f;
            Clock.s_unscaledDeltaTime = real;
            Clock.s_unscaledTime += real;
            float dt = Math.Min(real, Clock.s_maximumDeltaTime) * Clock.s_timeScale;
            Clock.s_deltaTime = dt;
            Clock.s_time += dt;
            Clock.s_frameCount++;

            Runtime.RunPosted();
            RunStarts();

            Clock.s_inFixed = true;
            // Only FixedUpdate runs in each step here. Unity also steps physics after it, sends
            // the collision and trigger messages, and resumes WaitForFixedUpdate coroutines; this
            // stub does none of that.
            while (Clock.s_fixedTime + Clock.s_fixedDeltaTime <= Clock.s_time && Clock.s_fixedDeltaTime > 0)
            {
                Clock.s_fixedTime += Clock.s_fixedDeltaTime;
                foreach (var mb in Runtime.s_behaviours.ToArray())
                    if (mb.m_live && mb.m_started) Runtime.Call(mb, Runtime.MessagesOf(mb.GetType()).FixedUpdate);
            }
            Clock.s_inFixed = false;

            foreach (var mb in Runtime.s_behaviours.ToArray())
                if (mb.m_live && mb.m_started) Runtime.Call(mb, Runtime.MessagesOf(mb.GetType()).Update);
            Runtime.RunTimers();
            Runtime.ResumeCoroutines(false);
            foreach (var mb in Runtime.s_behaviours.ToArray())
                if (mb.m_live && mb.m_started) Runtime.Call(mb, Runtime.MessagesOf(mb.GetType()).LateUpdate);
            Canvas.SendWillRenderCanvases();
            Runtime.ResumeCoroutines(true);
            Runtime.ProcessDestroyQueue();
        }

        static void RunStarts()
        {
            bool any = true;
            while (any)
            {
                any = false;
                foreach (var mb in Runtime.s_behaviours.ToArray())
                {
                    if (!mb.m_live || mb.m_started || mb.m_destroyed) continue;
                    mb.m_started = true;
                    any = true;
                    var msgs = Runtime.MessagesOf(mb.GetType());
                    // Unity sends OnApplicationPause(false) as a behaviour starts.
                    Runtime.Call(mb, msgs.OnApplicationPause, false);
                    if (mb.m_live && Runtime.Call(mb, msgs.Start) is System.Collections.IEnumerator e) mb.StartCoroutine(e);
                }
            }
        }

        /// <summary>Loops Frame() at about Application.targetFrameRate until Application.Quit(), until() is true (returns true) or maxSeconds pass.</summary>
        public static bool Run(double maxSeconds = 0, Func<bool> until = null)
        {
            var watch = Stopwatch.StartNew();
            while (true)
            {
                double frameStart = watch.Elapsed.TotalSeconds;
                Frame();
                if (until != null && until()) return true;
                if (s_quit) { SendQuit(); return false; }
                if (maxSeconds > 0 && watch.Elapsed.TotalSeconds >= maxSeconds) return false;
                int fps = Application.targetFrameRate > 0 ? Application.targetFrameRate : 60;
                double wait = 1.0 / fps - (watch.Elapsed.TotalSeconds - frameStart);
                if (wait > 0) System.Threading.Thread.Sleep(TimeSpan.FromSeconds(wait));
            }
        }

        static void SendQuit()
        {
            if (s_quitMessagesSent) return;
            s_quitMessagesSent = true;
            foreach (var mb in Runtime.s_behaviours.ToArray())
                if (!mb.m_destroyed) Runtime.Call(mb, Runtime.MessagesOf(mb.GetType()).OnApplicationQuit);
            // Then the scene is unloaded: every object gets OnDisable and OnDestroy.
            foreach (var root in Runtime.s_roots.ToArray())
                if (root.m_gameObject != null && !root.m_gameObject.m_asset) Runtime.DestroyNow(root.m_gameObject);
        }

        /// <summary>Forgets every live object, queue, timer and coroutine, the clock and the quit flag.</summary>
        public static void Reset()
        {
            Runtime.Reset();
            Clock.Reset();
            s_quit = false;
            s_quitMessagesSent = false;
        }

        /// <summary>Marks a GameObject (and its children) as an asset/prefab outside the scene: no messages, not found by Find.</summary>
        public static void MarkAsset(GameObject go)
        {
            if (go == null) return;
            go.m_asset = true;
            ForgetState(go);
        }

        static void ForgetState(GameObject go)
        {
            foreach (var c in go.m_components)
                if (c is MonoBehaviour mb) { mb.m_live = false; mb.m_awoken = false; mb.m_started = false; Runtime.StopCoroutines(mb, x => true); Runtime.CancelTimers(mb, null); Runtime.s_behaviours.Remove(mb); }
            foreach (var ch in go.m_transform.m_children) ForgetState(ch.m_gameObject);
        }
    }
}
