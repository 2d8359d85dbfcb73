// Stand-in for the Unity engine (UnityEngine): textures with real pixel storage (PNG/JPEG encoding; PNG loading, JPEG through the StbImageSharp package), sprites, materials, audio clips, asset bundles and Resources. Not the real engine.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }
    public enum TextureWrapMode { Repeat = 0, Clamp = 1, Mirror = 2 }
    public enum RenderTextureFormat { ARGB32 = 0, Depth = 1, Default = 7 }
    public enum RenderTextureReadWrite { Default = 0, Linear = 1, sRGB = 2 }
    public enum TextAnchor { UpperLeft = 0, UpperCenter = 1, UpperRight = 2, MiddleLeft = 3, MiddleCenter = 4, MiddleRight = 5, LowerLeft = 6, LowerCenter = 7, LowerRight = 8 }

    public class Texture : Object
    {
        internal int m_width, m_height;
        internal Color32[] m_pixels;
        public int width => m_width;
        public int height => m_height;
        public TextureWrapMode wrapMode { get; set; }

        internal Color32 Texel(int x, int y)
        {
            if (m_pixels == null || m_width <= 0 || m_height <= 0) return new Color32(0, 0, 0, 0);
            // Only Repeat wraps the coordinates. Mirror falls into the clamp branch here, while
            // Unity mirrors the texture.
            if (wrapMode == TextureWrapMode.Repeat) { x = ((x % m_width) + m_width) % m_width; y = ((y % m_height) + m_height) % m_height; }
            else { x = Math.Max(0, Math.Min(x, m_width - 1)); y = Math.Max(0, Math.Min(y, m_height - 1)); }
            return m_pixels[y * m_width + x];
        }
    }

    public sealed class Texture2D : Texture
    {
        public TextureFormat format { get; private set; }
        public bool isReadable { get; private set; } = true;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipmap)
        {
            format = textureFormat;
            Reinitialize(width, height);
        }
        internal void Reinitialize(int w, int h)
        {
            m_width = Math.Max(0, w); m_height = Math.Max(0, h);
            m_pixels = new Color32[m_width * m_height];
            // New textures start out grey-white like Unity's default contents.
            for (int i = 0; i < m_pixels.Length; i++) m_pixels[i] = new Color32(205, 205, 205, 205);
        }
        Color32 Store(Color c)
        {
            Color32 p = c;
            if (format == TextureFormat.RGB24) p.a = 255;
            return p;
        }

        /// <summary>
        /// GetPixel reads the pixels even after Apply has made the texture non-readable, whereas
        /// Unity throws a UnityException for a texture without read access.
        /// </summary>
        public Color GetPixel(int x, int y) => Texel(x, y);
        public void SetPixels(Color[] colors) => SetPixels(0, 0, m_width, m_height, colors);
        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
        {
            if (colors == null || colors.Length < blockWidth * blockHeight || x < 0 || y < 0 || x + blockWidth > m_width || y + blockHeight > m_height)
                throw new ArgumentException("Texture2D.SetPixels: the block or the array size is out of range");
            for (int j = 0; j < blockHeight; j++)
                for (int i = 0; i < blockWidth; i++) m_pixels[(y + j) * m_width + x + i] = Store(colors[j * blockWidth + i]);
        }
        public Color GetPixelBilinear(float u, float v)
        {
            float fx = u * m_width - 0.5f, fy = v * m_height - 0.5f;
            int x0 = (int)Math.Floor(fx), y0 = (int)Math.Floor(fy);
            float tx = fx - x0, ty = fy - y0;
            Color a = Color.Lerp(Texel(x0, y0), Texel(x0 + 1, y0), tx), b = Color.Lerp(Texel(x0, y0 + 1), Texel(x0 + 1, y0 + 1), tx);
            return Color.Lerp(a, b, ty);
        }
        // There is no GPU copy to upload to; the pixels stay here.
        public void Apply(bool updateMipmaps = true, bool makeNoLongerReadable = false) { if (makeNoLongerReadable) isReadable = false; }
        public void ReadPixels(Rect source, int destX, int destY)
        {
            var src = RenderTexture.active;
            for (int j = 0; j < (int)source.height; j++)
                for (int i = 0; i < (int)source.width; i++)
                {
                    int dx = destX + i, dy = destY + j;
                    if (dx < 0 || dy < 0 || dx >= m_width || dy >= m_height) continue;
                    m_pixels[dy * m_width + dx] = src != null ? src.Texel((int)source.x + i, (int)source.y + j) : new Color32(0, 0, 0, 255);
                }
        }
    }

    public sealed class RenderTexture : Texture
    {
        public static RenderTexture active { get; set; }
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format, RenderTextureReadWrite readWrite)
        {
            m_width = width; m_height = height;
            m_pixels = new Color32[Math.Max(0, width * height)];
            wrapMode = TextureWrapMode.Clamp;
        }
    }

    public struct WebCamDevice
    {
        public string name { get; internal set; }
        public bool isFrontFacing { get; internal set; }
    }

    // The stand-in player has no cameras attached: devices is empty and a WebCamTexture delivers black frames.
    public sealed class WebCamTexture : Texture
    {
        public static WebCamDevice[] devices => new WebCamDevice[0];
        public string deviceName { get; set; }
        public bool isPlaying { get; private set; }
        public bool didUpdateThisFrame => isPlaying;
        public int videoRotationAngle => 0;
        public WebCamTexture(string deviceName, int requestedWidth, int requestedHeight, int requestedFPS)
        {
            this.deviceName = deviceName;
            m_width = requestedWidth; m_height = requestedHeight;
            m_pixels = new Color32[Math.Max(0, requestedWidth * requestedHeight)];
            for (int i = 0; i < m_pixels.Length; i++) m_pixels[i] = new Color32(0, 0, 0, 255);
        }
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            var r = new Color[blockWidth * blockHeight];
            for (int j = 0; j < blockHeight; j++) for (int i = 0; i < blockWidth; i++) r[j * blockWidth + i] = Texel(x + i, y + j);
            return r;
        }
    }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => Create(texture, rect, pivot, 100f);
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
        {
            if (texture == null) { Debug.LogError("Could not create sprite: the texture is null."); return null; }
            if (rect.x < 0 || rect.y < 0 || rect.xMax > texture.width || rect.yMax > texture.height || rect.width <= 0 || rect.height <= 0)
            {
                Debug.LogError("Could not create sprite (" + rect + ") from a " + texture.width + "x" + texture.height + " texture.");
                return null;
            }
            return new Sprite { texture = texture, rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height), m_name = texture.name };
        }
    }

    public sealed class Shader : Object
    {
        /// <summary>
        /// Any name gives a new Shader here, so the result is never null, unlike Unity, which
        /// returns null for a shader it can't find.
        /// </summary>
        public static Shader Find(string name) => new Shader { m_name = name };
    }

    public class Material : Object
    {
        readonly Dictionary<string, Color> m_colors = new Dictionary<string, Color>();
        readonly Dictionary<string, Texture> m_textures = new Dictionary<string, Texture>();
        public Shader shader { get; set; }
        public Material(Shader shader) { this.shader = shader; m_name = shader != null ? shader.name : ""; }
        public Material(Material source)
        {
            shader = source.shader; m_name = source.m_name;
            m_colors = new Dictionary<string, Color>(source.m_colors);
            m_textures = new Dictionary<string, Texture>(source.m_textures);
        }
        public Color color { get => m_colors.TryGetValue("_Color", out var c) ? c : Color.white; set => SetColor("_Color", value); }
        public Texture mainTexture { get => m_textures.TryGetValue("_MainTex", out var t) ? t : null; set => m_textures["_MainTex"] = value; }
        public void SetColor(string name, Color value) => m_colors[name] = value;
    }

    public sealed class AudioClip : Object
    {
        public int samples { get; private set; }
        public int channels { get; private set; }
        public int frequency { get; private set; }
        public float length => frequency > 0 ? (float)samples / frequency : 0f;
        /// <summary>
        /// Always true here, since the clip holds no audio data to load or unload.
        /// </summary>
        public bool LoadAudioData() => true;
        public bool UnloadAudioData() => true;
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { m_name = name, samples = lengthSamples, channels = channels, frequency = frequency };
    }

    public class TextAsset : Object
    {
        readonly byte[] m_bytes;
        public TextAsset(string text) { m_bytes = System.Text.Encoding.UTF8.GetBytes(text ?? ""); }
        internal TextAsset(byte[] bytes) { m_bytes = bytes; }
        public string text => System.Text.Encoding.UTF8.GetString(m_bytes);
        public byte[] bytes => m_bytes;
        public override string ToString() => text;
    }

    public sealed class AssetBundle : Object
    {
        internal readonly Dictionary<string, Object> m_assets = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);
        public Object LoadAsset(string name)
        {
            if (m_assets.TryGetValue(name, out var o)) return o;
            foreach (var kv in m_assets) if (Path.GetFileNameWithoutExtension(kv.Key).Equals(name, StringComparison.OrdinalIgnoreCase)) return kv.Value;
            return null;
        }
        public T LoadAsset<T>(string name) where T : Object => LoadAsset(name) as T;
        public void Unload(bool unloadAllLoadedObjects)
        {
            if (unloadAllLoadedObjects) foreach (var o in m_assets.Values) Destroy(o);
            m_assets.Clear();
            m_destroyed = true;
        }
    }

    // Resources are the files under <app folder>/Resources (src/Resources copied there by the build): a text asset
    // is <path>.xml, .txt, .bytes or .json; a missing file gives null as in Unity.
    public static class Resources
    {
        static readonly string[] s_textExtensions = { ".xml", ".txt", ".bytes", ".json" };

        public static Object Load(string path) => Load<TextAsset>(path);
        public static T Load<T>(string path) where T : Object
        {
            // Only TextAsset files are looked up. A type a TextAsset can't be assigned to, such as
            // Texture2D or Sprite, gives null here, whereas Unity loads those assets too.
            if (string.IsNullOrEmpty(path) || !typeof(T).IsAssignableFrom(typeof(TextAsset))) return null;
            string root = Path.Combine(AppContext.BaseDirectory, "Resources");
            foreach (string ext in s_textExtensions)
            {
                string file = Path.Combine(root, path.Replace('/', Path.DirectorySeparatorChar) + ext);
                if (File.Exists(file)) return new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileName(path) } as T;
            }
            return null;
        }
    }

    public static class Graphics
    {
        public static void CopyTexture(Texture src, Texture dst)
        {
            if (src.width != dst.width || src.height != dst.height) throw new ArgumentException("Graphics.CopyTexture called with mismatching texture sizes");
            // Copies the stored pixel arrays on the CPU, while Unity copies on the GPU.
            if (src.m_pixels != null && dst.m_pixels != null) Array.Copy(src.m_pixels, dst.m_pixels, Math.Min(src.m_pixels.Length, dst.m_pixels.Length));
        }
    }

    public static class ImageConversion
    {
        // Decodes a PNG or JPEG into the texture (resizing it); data it can't read gives false.
        public static bool LoadImage(this Texture2D tex, byte[] data) => LoadImage(tex, data, false);
        /// <summary>
        /// markNonReadable is ignored, so the texture stays readable after loading, unlike Unity,
        /// which marks it non-readable.
        /// </summary>
        public static bool LoadImage(this Texture2D tex, byte[] data, bool markNonReadable)
        {
            if (tex == null || data == null) return false;
            if (!UnityStandIn.ImageCodec.DecodePng(data, out int w, out int h, out Color32[] px))
            {
                // other formats (JPEG) through StbImageSharp; its rows run top-down, Unity's bottom-up
                StbImageSharp.ImageResult img;
                try { img = StbImageSharp.ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha); }
                catch (Exception) { return false; }
                w = img.Width; h = img.Height; px = new Color32[w * h];
                for (int y = 0, i = 0; y < h; y++)
                    for (int x = 0; x < w; x++, i += 4)
                        px[(h - 1 - y) * w + x] = new Color32(img.Data[i], img.Data[i + 1], img.Data[i + 2], img.Data[i + 3]);
            }
            tex.Reinitialize(w, h);
            tex.m_pixels = px;
            return true;
        }
        public static byte[] EncodeToPNG(this Texture2D tex) => UnityStandIn.ImageCodec.EncodePng(tex.width, tex.height, tex.m_pixels, tex.format != TextureFormat.RGB24);
        public static byte[] EncodeToJPG(this Texture2D tex) => EncodeToJPG(tex, 75);
        public static byte[] EncodeToJPG(this Texture2D tex, int quality) => UnityStandIn.ImageCodec.EncodeJpeg(tex.width, tex.height, tex.m_pixels, quality);
    }

    // Java bridges exist only in Android players.
    public class AndroidJavaObject : IDisposable
    {
        public AndroidJavaObject(string className, params object[] args) { throw new UnityException("AndroidJavaObject (" + className + ") is only available on Android"); }
        internal AndroidJavaObject() { }
        public void CallStatic(string methodName, params object[] args) => throw new UnityException("AndroidJavaObject is only available on Android");
        public T GetStatic<T>(string fieldName) => throw new UnityException("AndroidJavaObject is only available on Android");
        public void Dispose() { }
    }
    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) { throw new UnityException("AndroidJavaClass (" + className + ") is only available on Android"); }
    }
}
