// Stand-in for the Unity engine (UnityEngine): Application, Time, Screen, Input, SystemInfo, Debug and their enums, as a desktop player with no input. Not the real engine.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityStandIn;

namespace UnityEngine
{
    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, PS3 = 9, XBOX360 = 10, Android = 11,
        LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17, WSAPlayerX86 = 18, WSAPlayerX64 = 19, WSAPlayerARM = 20,
    }
    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese, Finnish, French,
        German, Greek, Hebrew, Hungarian, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese,
        Romanian, Russian, SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown,
    }
    public enum ApplicationSandboxType { Unknown = 0, NotSandboxed = 1, Sandboxed = 2, SandboxBroken = 3 }
    public enum ScreenOrientation { Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5 }
    public static class SleepTimeout { public const int NeverSleep = -1; public const int SystemSetting = -2; }
    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }
    public enum DeviceType { Unknown = 0, Handheld = 1, Console = 2, Desktop = 3 }
    public enum OperatingSystemFamily { Other = 0, MacOSX = 1, Windows = 2, Linux = 3 }
    public enum BatteryStatus { Unknown = 0, Charging = 1, Discharging = 2, NotCharging = 3, Full = 4 }
    [Flags] public enum CopyTextureSupport { None = 0, Basic = 1, Copy3D = 2, DifferentTypes = 4, TextureToRT = 8, RTToTexture = 16 }
    [Flags] public enum FoveatedRenderingCaps { None = 0, FoveationImage = 1, NonUniformRaster = 2, ModeChangeOnlyBeforeRenderTargetSet = 4 }
    [Flags] public enum HDRDisplaySupportFlags { None = 0, Supported = 1, RuntimeSwitchable = 2, AutomaticTonemapping = 4 }
    public enum NPOTSupport { None = 0, Restricted = 1, Full = 2 }
    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32, Quote = 39, Comma = 44, Period = 46, Semicolon = 59,
        LeftBracket = 91, RightBracket = 93, A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127, Home = 278, PageDown = 281, LeftShift = 304, LeftControl = 306, LeftAlt = 308, Mouse0 = 323,
    }

    public static class Application
    {
        static string s_persistent;
        /// <summary>
        /// This is a fixed value, whatever the host operating system, whereas Unity reports the
        /// platform the player actually runs on.
        /// </summary>
        public static RuntimePlatform platform => RuntimePlatform.WindowsPlayer;
        public static bool isEditor => false;
        public static bool isMobilePlatform => false;
        public static string absoluteURL => "";
        public static int targetFrameRate { get; set; } = -1;
        public static bool runInBackground { get; set; }
        public static ApplicationSandboxType sandboxType => ApplicationSandboxType.NotSandboxed;
        /// <summary>
        /// Unity reads the version and identifier from the player settings; this stub takes them
        /// from environment variables and falls back to fixed strings.
        /// </summary>
        public static string version => Environment.GetEnvironmentVariable("UNITY_APPLICATION_VERSION") ?? "1.0";
        public static string identifier => Environment.GetEnvironmentVariable("UNITY_APPLICATION_IDENTIFIER") ?? "com.standin.player";
        public static string persistentDataPath
        {
            get
            {
                if (s_persistent != null) return s_persistent;
                var p = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
                // Unlike Unity's folder named after company and product, the fallback is one fixed
                // folder under the user profile, created on first access and then cached.
                if (string.IsNullOrEmpty(p)) p = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "unity-standin");
                Directory.CreateDirectory(p);
                return s_persistent = p;
            }
        }
        public static SystemLanguage systemLanguage
        {
            get
            {
                var c = CultureInfo.CurrentUICulture;
                if (c.TwoLetterISOLanguageName == "zh") return c.Name.Contains("Hant") || c.Name.EndsWith("TW") || c.Name.EndsWith("HK") ? SystemLanguage.ChineseTraditional : SystemLanguage.ChineseSimplified;
                while (!c.IsNeutralCulture && !Equals(c.Parent, CultureInfo.InvariantCulture) && !Equals(c, CultureInfo.InvariantCulture)) c = c.Parent;
                return Enum.TryParse(c.EnglishName.Split(' ')[0], out SystemLanguage l) ? l : SystemLanguage.Unknown;
            }
        }
        /// <summary>
        /// Both calls only write a log line here, whereas Unity opens the address or calls into the
        /// hosting page.
        /// </summary>
        public static void OpenURL(string url) => Debug.Log("OpenURL: " + url);
        public static void ExternalCall(string functionName, params object[] args) => Debug.Log("ExternalCall: " + functionName + "(" + string.Join(", ", args) + ")");
        public static void Quit() => StandInPlayer.RequestQuit();
    }

    public static class Time
    {
        public static float deltaTime => Clock.s_inFixed ? Clock.s_fixedDeltaTime : Clock.s_deltaTime;
        public static float time => Clock.s_inFixed ? (float)Clock.s_fixedTime : (float)Clock.s_time;
        public static double timeAsDouble => Clock.s_inFixed ? Clock.s_fixedTime : Clock.s_time;
        public static float unscaledTime => (float)Clock.s_unscaledTime;
        public static float unscaledDeltaTime => Clock.s_unscaledDeltaTime;
        public static float realtimeSinceStartup => (float)Clock.s_watch.Elapsed.TotalSeconds;
        public static double realtimeSinceStartupAsDouble => Clock.s_watch.Elapsed.TotalSeconds;
        public static float fixedDeltaTime { get => Clock.s_fixedDeltaTime; set => Clock.s_fixedDeltaTime = Math.Max(0.0001f, value); }
        public static float fixedTime => (float)Clock.s_fixedTime;
        public static float timeScale { get => Clock.s_timeScale; set => Clock.s_timeScale = Math.Max(0f, value); }
        public static float maximumDeltaTime { get => Clock.s_maximumDeltaTime; set => Clock.s_maximumDeltaTime = value; }
        public static int frameCount => Clock.s_frameCount;
    }

    public static class Screen
    {
        static int s_width = 1920, s_height = 1080;
        public static int width => s_width;
        public static int height => s_height;
        /// <summary>
        /// A fixed 96 in this stub, while Unity reports the display's real density, or 0 when
        /// unknown.
        /// </summary>
        public static float dpi { get; private set; } = 96f;
        /// <summary>
        /// The fullscreen argument is ignored, and the new size takes effect immediately, whereas
        /// Unity applies a resolution change when the current frame finishes.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen) { s_width = width; s_height = height; }
        public static Rect safeArea => new Rect(0, 0, s_width, s_height);
        public static Rect[] cutouts => new Rect[0];
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
        public static bool autorotateToLandscapeLeft { get; set; } = true;
        public static bool autorotateToLandscapeRight { get; set; } = true;
        public static bool autorotateToPortrait { get; set; } = true;
        public static bool autorotateToPortraitUpsideDown { get; set; } = true;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
    }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
    }

    // A player without keyboard, mouse or touch.
    public static class Input
    {
        public static bool multiTouchEnabled { get; set; } = true;
        public static Vector3 mousePosition => Vector3.zero;
        public static int touchCount => 0;
        public static Touch GetTouch(int index) => throw new ArgumentException("Index out of bounds.");
        public static bool GetKey(KeyCode key) => false;
        public static bool GetKeyDown(KeyCode key) => false;
        public static bool GetKeyUp(KeyCode key) => false;
        public static bool GetMouseButton(int button) => false;
        public static bool GetMouseButtonDown(int button) => false;
        public static bool GetMouseButtonUp(int button) => false;
    }

    public static class Debug
    {
        public static bool isDebugBuild => false;
        /// <summary>
        /// Every overload here writes a prefixed line to standard output and ignores any context
        /// object, where Unity writes to the player log.
        /// </summary>
        public static void Log(object message) => Console.WriteLine("[log] " + (message ?? "Null"));
        public static void Log(object message, Object context) => Log(message);
        public static void LogWarning(object message) => Console.WriteLine("[warn] " + (message ?? "Null"));
        public static void LogWarning(object message, Object context) => LogWarning(message);
        public static void LogError(object message) => Console.WriteLine("[error] " + (message ?? "Null"));
        public static void LogError(object message, Object context) => LogError(message);
        public static void LogException(Exception exception) => Console.WriteLine("[error] " + exception);
        public static void LogException(Exception exception, Object context) => LogException(exception);
    }

    public static class GUIUtility
    {
        /// <summary>
        /// This stub keeps only an in-memory string, unlike Unity, which reads and writes the
        /// operating system clipboard.
        /// </summary>
        public static string systemCopyBuffer { get; set; } = "";
    }

    // Immediate-mode GUI is never drawn here (OnGUI is not called by the stand-in player).
    public static class GUI
    {
        public static void Label(Rect position, string text) { }
    }

    public struct Hash128 : IEquatable<Hash128>
    {
        readonly ulong m_u0, m_u1;
        public Hash128(ulong u0, ulong u1) { m_u0 = u0; m_u1 = u1; }
        public bool Equals(Hash128 o) => m_u0 == o.m_u0 && m_u1 == o.m_u1;
        public override bool Equals(object o) => o is Hash128 h && Equals(h);
        public override int GetHashCode() => m_u0.GetHashCode() ^ m_u1.GetHashCode();
        public override string ToString() => m_u0.ToString("x16") + m_u1.ToString("x16");
        public static bool operator ==(Hash128 a, Hash128 b) => a.Equals(b);
        public static bool operator !=(Hash128 a, Hash128 b) => !a.Equals(b);
    }

    // The asset-bundle cache: always ready, and nothing is cached in the stand-in.
    public static class Caching
    {
        public static bool ready => true;
        public static void GetCachedVersions(string assetBundleName, List<Hash128> outCachedVersions) => outCachedVersions.Clear();
    }
}

namespace UnityEngine.Rendering
{
    public enum GraphicsDeviceType { Null = 4 }
    public enum RenderingThreadingMode { Direct = 0, SingleThreaded = 1, MultiThreaded = 2 }
}

namespace UnityEngine
{
    // The machine the stand-in runs on; it has no GPU, so graphics capabilities are absent (false/0).
    public static class SystemInfo
    {
        public const string unsupportedIdentifier = "n/a";
        static string s_id;
        public static string deviceUniqueIdentifier
        {
            get
            {
                if (s_id != null) return s_id;
                string seed = Environment.MachineName + "|" + Environment.UserName;
                try { if (File.Exists("/etc/machine-id")) seed = File.ReadAllText("/etc/machine-id").Trim(); } catch (IOException) { } catch (UnauthorizedAccessException) { }
                using var sha = System.Security.Cryptography.SHA1.Create();
                return s_id = BitConverter.ToString(sha.ComputeHash(System.Text.Encoding.UTF8.GetBytes(seed))).Replace("-", "").ToLowerInvariant();
            }
        }
        public static string deviceName => Environment.MachineName;
        public static string deviceModel => System.Runtime.InteropServices.RuntimeInformation.OSArchitecture + " PC";
        public static DeviceType deviceType => DeviceType.Desktop;
        public static string operatingSystem => System.Runtime.InteropServices.RuntimeInformation.OSDescription;
        public static OperatingSystemFamily operatingSystemFamily =>
            OperatingSystem.IsWindows() ? OperatingSystemFamily.Windows : OperatingSystem.IsMacOS() ? OperatingSystemFamily.MacOSX : OperatingSystem.IsLinux() ? OperatingSystemFamily.Linux : OperatingSystemFamily.Other;
        public static int processorCount => Environment.ProcessorCount;
        /// <summary>
        /// Unity reports the processor frequency in MHz; this stub always returns 0.
        /// </summary>
        public static int processorFrequency => 0;
        public static string processorType => System.Runtime.InteropServices.RuntimeInformation.ProcessArchitecture.ToString();
        /// <summary>
        /// Unity reports installed physical memory in megabytes; here the figure is the memory the
        /// .NET garbage collector sees as available, which can be smaller.
        /// </summary>
        public static int systemMemorySize => (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024));
        public static float batteryLevel => -1f;
        public static BatteryStatus batteryStatus => BatteryStatus.Unknown;
        public static bool supportsAudio => true;
        public static bool supportsAccelerometer => false;
        public static bool supportsGyroscope => false;
        public static bool supportsLocationService => false;
        public static bool supportsVibration => false;

        public static string graphicsDeviceName => "Null Device";
        public static string graphicsDeviceVendor => "";
        public static string graphicsDeviceVersion => "NULL 1.0 [1.0]";
        public static int graphicsDeviceID => 0;
        public static int graphicsDeviceVendorID => 0;
        public static Rendering.GraphicsDeviceType graphicsDeviceType => Rendering.GraphicsDeviceType.Null;
        public static int graphicsMemorySize => 0;
        public static bool graphicsMultiThreaded => false;
        public static int graphicsShaderLevel => 0;
        public static bool graphicsUVStartsAtTop => false;
        public static Rendering.RenderingThreadingMode renderingThreadingMode => Rendering.RenderingThreadingMode.Direct;
        public static CopyTextureSupport copyTextureSupport => CopyTextureSupport.None;
        public static FoveatedRenderingCaps foveatedRenderingCaps => FoveatedRenderingCaps.None;
        public static HDRDisplaySupportFlags hdrDisplaySupportFlags => HDRDisplaySupportFlags.None;
        public static NPOTSupport npotSupport => NPOTSupport.None;
        public static int computeSubGroupSize => 0;
        public static int constantBufferOffsetAlignment => 0;
        public static int maxComputeBufferInputsCompute => 0;
        public static int maxComputeBufferInputsDomain => 0;
        public static int maxComputeBufferInputsFragment => 0;
        public static int maxComputeBufferInputsGeometry => 0;
        public static int maxComputeBufferInputsHull => 0;
        public static int maxComputeBufferInputsVertex => 0;
        public static int maxComputeWorkGroupSize => 0;
        public static int maxComputeWorkGroupSizeX => 0;
        public static int maxComputeWorkGroupSizeY => 0;
        public static int maxComputeWorkGroupSizeZ => 0;
        public static int maxConstantBufferSize => 0;
        public static int maxCubemapSize => 0;
        public static long maxGraphicsBufferSize => 0;
        public static int maxTexture3DSize => 0;
        public static int maxTextureArraySlices => 0;
        public static int maxTextureSize => 0;
        public static int supportedRandomWriteTargetCount => 0;
        public static int supportedRenderTargetCount => 0;
        public static bool hasDynamicUniformArrayIndexingInFragmentShaders => false;
        public static bool hasHiddenSurfaceRemovalOnGPU => false;
        public static bool hasMipMaxLevel => false;
        public static bool supports2DArrayTextures => false;
        public static bool supports32bitsIndexBuffer => false;
        public static bool supports3DRenderTextures => false;
        public static bool supports3DTextures => false;
        public static bool supportsAsyncCompute => false;
        public static bool supportsAsyncGPUReadback => false;
        public static bool supportsCompressed3DTextures => false;
        public static bool supportsComputeShaders => false;
        public static bool supportsConservativeRaster => false;
        public static bool supportsCubemapArrayTextures => false;
        public static bool supportsGeometryShaders => false;
        public static bool supportsGpuRecorder => false;
        public static bool supportsGraphicsFence => false;
        public static bool supportsHardwareQuadTopology => false;
        public static bool supportsIndirectArgumentsBuffer => false;
        public static bool supportsInstancing => false;
        public static bool supportsMipStreaming => false;
        public static bool supportsMotionVectors => false;
        public static bool supportsMultisampleAutoResolve => false;
        public static bool supportsMultisampleResolveDepth => false;
        public static bool supportsMultisampleResolveStencil => false;
        public static bool supportsMultisampled2DArrayTextures => false;
        public static int supportsMultisampledTextures => 0;
        public static bool supportsMultiview => false;
        public static bool supportsRawShadowDepthSampling => false;
        public static bool supportsRayTracing => false;
        public static bool supportsRenderTargetArrayIndexFromVertexShader => false;
        public static bool supportsSeparatedRenderTargetsBlend => false;
        public static bool supportsSetConstantBuffer => false;
        public static bool supportsShadows => false;
        public static bool supportsSparseTextures => false;
        public static bool supportsStoreAndResolveAction => false;
        public static bool supportsTessellationShaders => false;
        public static bool supportsTextureWrapMirrorOnce => false;
        public static bool usesLoadStoreActions => false;
        public static bool usesReversedZBuffer => false;
    }
}
