// Stand-in for the Unity engine (UnityEngine): built-in components (Camera, Canvas, CanvasGroup, renderers, physics bodies, Animator, Animation, AudioSource) that hold their state. Not the real engine.
using System;
using System.Collections.Generic;
using UnityStandIn;

namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceOverlay = 0, ScreenSpaceCamera = 1, WorldSpace = 2 }
    public enum RigidbodyType2D { Dynamic = 0, Kinematic = 1, Static = 2 }
    public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

    public sealed class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60f;
        public RenderTexture targetTexture { get; set; }
        public int pixelWidth => targetTexture != null ? targetTexture.width : Screen.width;
        public int pixelHeight => targetTexture != null ? targetTexture.height : Screen.height;
        public float aspect => pixelHeight == 0 ? 1f : (float)pixelWidth / pixelHeight;

        // The first enabled camera in an active object (the stand-in has no tags).
        public static Camera main { get { var l = Runtime.FindObjects(typeof(Camera), false); foreach (Camera c in l) if (c.enabled) return c; return null; } }
        // Only set while a camera renders; the stand-in never renders.
        public static Camera current => null;

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var local = transform.InverseTransformPoint(position);
            Vector3 s = transform.lossyScale;
            local = Vector3.Scale(local, s);
            float k = (float)Math.Tan(fieldOfView * Mathf.Deg2Rad * 0.5f);
            float z = local.z == 0 ? 1e-6f : local.z;
            float nx = local.x / (z * k * aspect), ny = local.y / (z * k);
            return new Vector3((nx + 1f) * 0.5f * pixelWidth, (ny + 1f) * 0.5f * pixelHeight, local.z);
        }
        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float k = (float)Math.Tan(fieldOfView * Mathf.Deg2Rad * 0.5f);
            float nx = position.x / pixelWidth * 2f - 1f, ny = position.y / pixelHeight * 2f - 1f;
            var local = new Vector3(nx * position.z * k * aspect, ny * position.z * k, position.z);
            Vector3 s = transform.lossyScale;
            local = new Vector3(local.x / (s.x == 0 ? 1 : s.x), local.y / (s.y == 0 ? 1 : s.y), local.z / (s.z == 0 ? 1 : s.z));
            return transform.TransformPoint(local);
        }
        // Nothing is drawn in the stand-in.
        public void Render() { }
    }

    public sealed class Canvas : Behaviour
    {
        public delegate void WillRenderCanvases();
        public static event WillRenderCanvases willRenderCanvases;
        public RenderMode renderMode { get; set; } = RenderMode.ScreenSpaceOverlay;
        public Camera worldCamera { get; set; }
        public float scaleFactor { get; set; } = 1f;
        public static void ForceUpdateCanvases() => SendWillRenderCanvases();
        internal static void SendWillRenderCanvases()
        {
            try { willRenderCanvases?.Invoke(); } catch (Exception e) { Debug.LogException(e); }
        }
    }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
    }

    public sealed class CanvasRenderer : Component
    {
        float m_alpha = 1f;
        public bool cull { get; set; }
        public void SetAlpha(float alpha) => m_alpha = alpha;
    }

    public class Renderer : Component
    {
        Material m_material;
        public bool enabled { get; set; } = true;
        public Material sharedMaterial { get; set; }
        // Like Unity, reading material gives this renderer its own copy of the shared one.
        public Material material
        {
            get { if (m_material == null && sharedMaterial != null) m_material = new Material(sharedMaterial); return m_material ?? sharedMaterial; }
            set { m_material = value; sharedMaterial = value; }
        }
        public int sortingOrder { get; set; }
    }

    public sealed class MeshRenderer : Renderer { }

    public sealed class LineRenderer : Renderer
    {
        Vector3[] m_positions = new Vector3[2];
        public bool useWorldSpace { get; set; } = true;
        public float widthMultiplier { get; set; } = 1f;
        public int numCornerVertices { get; set; }
        public bool generateLightingData { get; set; }
        public int positionCount { get => m_positions.Length; set => Array.Resize(ref m_positions, Math.Max(0, value)); }
        public void SetPosition(int index, Vector3 position) => m_positions[index] = position;
    }

    public sealed class Light : Behaviour
    {
        public float intensity { get; set; } = 1f;
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
    }
    public sealed class SphereCollider : Collider
    {
        public float radius { get; set; } = 0.5f;
    }

    // Bodies keep their state; the stand-in does not simulate physics.
    public sealed class Rigidbody : Component
    {
        public bool isKinematic { get; set; }
        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        /// <summary>
        /// Velocity changes at once by force times fixedDeltaTime, ignoring mass, whereas Unity
        /// applies the force during the next physics step and divides it by the body's mass.
        /// </summary>
        public void AddForce(Vector3 force) { if (!isKinematic) velocity += force * Time.fixedDeltaTime; }
    }
    public sealed class Rigidbody2D : Component
    {
        public RigidbodyType2D bodyType { get; set; }
        public float gravityScale { get; set; } = 1f;
        public Vector2 velocity { get; set; }
        /// <summary>
        /// As in the 3D body, velocity changes at once by force times fixedDeltaTime, with no mass
        /// and no later physics step, unlike Unity.
        /// </summary>
        public void AddForce(Vector2 force) { if (bodyType == RigidbodyType2D.Dynamic) velocity += force * Time.fixedDeltaTime; }
    }

    public class RuntimeAnimatorController : Object { }

    public struct AnimatorStateInfo
    {
        internal string m_name;
        internal float m_normalizedTime, m_length;
        internal bool m_loop;
        public float normalizedTime => m_normalizedTime;
        public float length => m_length;
        public bool loop => m_loop;
        public bool IsName(string name) => m_name != null && (m_name == name || name.EndsWith("." + m_name));
    }

    // Records the state it was told to play; an empty state lasts one second, as in Unity.
    public class Animator : Behaviour
    {
        readonly Dictionary<string, object> m_params = new Dictionary<string, object>();
        string m_state;
        double m_stateStart;
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }

        public void Play(string stateName) => Play(stateName, -1, float.NegativeInfinity);
        public void Play(string stateName, int layer) => Play(stateName, layer, float.NegativeInfinity);
        public void Play(string stateName, int layer, float normalizedTime)
        {
            if (float.IsNegativeInfinity(normalizedTime)) { if (m_state == stateName) return; normalizedTime = 0f; }
            m_state = stateName;
            m_stateStart = Time.timeAsDouble - normalizedTime;
        }
        /// <summary>
        /// The fixed time is passed on as a normalized time, which gives the same result here only
        /// because every state counts as one second long.
        /// </summary>
        public void PlayInFixedTime(string stateName, int layer, float fixedTime) => Play(stateName, layer, fixedTime);
        public void StopPlayback() { }
        public void SetInteger(string name, int value) => m_params[name] = value;
        public int GetInteger(string name) => m_params.TryGetValue(name, out var v) && v is int i ? i : 0;
        public void SetBool(string name, bool value) => m_params[name] = value;
        public void SetTrigger(string name) => m_params[name] = true;
        public void ResetTrigger(string name) => m_params.Remove(name);
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo
        {
            m_name = m_state, m_length = 1f, m_loop = false,
            m_normalizedTime = m_state == null ? 0f : (float)(Time.timeAsDouble - m_stateStart),
        };
    }

    public sealed class AnimationClip : Object
    {
        public float length { get; set; }
        public WrapMode wrapMode { get; set; }
        // Clips hold no curves in the stand-in, so sampling leaves the object as it is.
        public void SampleAnimation(GameObject go, float time) { }
    }

    public sealed class Animation : Behaviour
    {
        string m_playing;
        double m_started;
        public AnimationClip clip { get; set; }
        public bool isPlaying => m_playing != null && (clip == null || clip.wrapMode == WrapMode.Loop || Time.timeAsDouble - m_started < (clip?.length ?? 0));
        public bool Play() => Play(clip != null ? clip.name : "");
        /// <summary>
        /// Returns true whenever a clip is set, whatever name is passed, while Unity returns false
        /// when no animation of that name exists.
        /// </summary>
        public bool Play(string animation) { m_playing = animation; m_started = Time.timeAsDouble; return clip != null; }
        public void Stop() => m_playing = null;
    }

    public struct Keyframe
    {
        public float time, value, inTangent, outTangent;
        public Keyframe(float time, float value) { this.time = time; this.value = value; inTangent = outTangent = 0f; }
        public Keyframe(float time, float value, float inTangent, float outTangent) { this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent; }
    }

    [Serializable]
    public class AnimationCurve
    {
        public Keyframe[] keys = new Keyframe[0];
        public AnimationCurve() { }
        public AnimationCurve(params Keyframe[] keys) { this.keys = keys ?? new Keyframe[0]; }
        public float Evaluate(float t)
        {
            if (keys.Length == 0) return 0f;
            if (t <= keys[0].time) return keys[0].value;
            if (t >= keys[keys.Length - 1].time) return keys[keys.Length - 1].value;
            int i = 0;
            while (t > keys[i + 1].time) i++;
            Keyframe a = keys[i], b = keys[i + 1];
            float dt = b.time - a.time, s = dt == 0 ? 0 : (t - a.time) / dt, s2 = s * s, s3 = s2 * s;
            return (2 * s3 - 3 * s2 + 1) * a.value + (s3 - 2 * s2 + s) * dt * a.outTangent + (-2 * s3 + 3 * s2) * b.value + (s3 - s2) * dt * b.inTangent;
        }
    }

    // Keeps the playback state; no sound is produced. A clip plays for its length (a clip of unknown length until stopped).
    public sealed class AudioSource : Behaviour
    {
        double m_started = -1, m_delay, m_oneShotEnd = -1;
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public float time
        {
            get => m_started < 0 ? 0f : (float)Math.Max(0, Time.realtimeSinceStartupAsDouble - m_started - m_delay);
            set { if (m_started >= 0) m_started = Time.realtimeSinceStartupAsDouble - m_delay - value; }
        }
        public bool isPlaying
        {
            get
            {
                if (Time.realtimeSinceStartupAsDouble < m_oneShotEnd) return true;
                if (m_started < 0 || clip == null) return false;
                if (loop || clip.length <= 0 || Time.realtimeSinceStartupAsDouble - m_started - m_delay < clip.length) return true;
                m_started = -1;
                return false;
            }
        }
        public void Play() { if (clip != null) { m_started = Time.realtimeSinceStartupAsDouble; m_delay = 0; } }
        public void PlayDelayed(float delay) { if (clip != null) { m_started = Time.realtimeSinceStartupAsDouble; m_delay = delay; } }
        public void PlayOneShot(AudioClip clip) => PlayOneShot(clip, 1f);
        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (clip != null) m_oneShotEnd = Math.Max(m_oneShotEnd, Time.realtimeSinceStartupAsDouble + clip.length);
        }
        public void Stop() { m_started = -1; m_oneShotEnd = -1; }
    }
}
