// Stand-in for UnityEngine.Networking: UnityWebRequest does real transfers over HttpClient (and reads file:// URLs from disk); its operation finishes when the transfer ends. Not the real engine.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class UnityWebRequest
    {
        public enum Result { InProgress, Success, ConnectionError, ProtocolError, DataProcessingError }

        static readonly HttpClient s_Client = new HttpClient(new HttpClientHandler { AutomaticDecompression = DecompressionMethods.All,
            // the server stand-in serves HTTPS on loopback with a self-signed certificate
            ServerCertificateCustomValidationCallback = (m, c, ch, e) => e == System.Net.Security.SslPolicyErrors.None || m.RequestUri.IsLoopback })
        { Timeout = Timeout.InfiniteTimeSpan };

        readonly Dictionary<string, string> m_ResponseHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        UnityWebRequestAsyncOperation m_Operation;

        public UnityWebRequest(string url, string method, DownloadHandler downloadHandler)
        {
            this.url = url;
            this.method = method;
            this.downloadHandler = downloadHandler;
        }

        public string url { get; set; }
        public string method { get; set; }
        public DownloadHandler downloadHandler { get; set; }
        public Result result { get; private set; }
        public string error { get; private set; }

        public static UnityWebRequest Get(string uri) { return new UnityWebRequest(uri, "GET", new DownloadHandlerBuffer()); }
        public static UnityWebRequest Head(string uri) { return new UnityWebRequest(uri, "HEAD", null); }

        public string GetResponseHeader(string name)
        {
            lock (m_ResponseHeaders) return m_ResponseHeaders.TryGetValue(name, out var v) ? v : null;
        }

        // Starts the transfer once; the operation's isDone turns true when it has ended either way.
        public UnityWebRequestAsyncOperation SendWebRequest()
        {
            // A second call hands back the operation already started, unlike Unity, whose
            // UnityWebRequest throws an InvalidOperationException when a request that has already
            // been sent is sent again.
            if (m_Operation != null) return m_Operation;
            m_Operation = new UnityWebRequestAsyncOperation { webRequest = this };
            Task.Run(Transfer);
            return m_Operation;
        }

        async Task Transfer()
        {
            byte[] data = null;
            try
            {
                var uri = new Uri(url);
                if (uri.IsFile) data = await File.ReadAllBytesAsync(uri.LocalPath);
                else
                {
                    using var request = new HttpRequestMessage(new HttpMethod(method), uri);
                    using var response = await s_Client.SendAsync(request, HttpCompletionOption.ResponseHeadersRead);
                    lock (m_ResponseHeaders)
                        foreach (var h in System.Linq.Enumerable.Concat(response.Headers, response.Content.Headers))
                            m_ResponseHeaders[h.Key] = string.Join(", ", h.Value);
                    data = await Read(response);
                    int code = (int)response.StatusCode;
                    if (code >= 400)
                    {
                        result = Result.ProtocolError;
                        error = "HTTP/1.1 " + code + " " + response.ReasonPhrase;
                    }
                }
            }
            catch (Exception e)
            {
                result = Result.ConnectionError;
                error = e.GetBaseException().Message;
            }
            if (result == Result.InProgress || result == Result.ProtocolError)
            {
                string failure = downloadHandler?.Receive(data ?? Array.Empty<byte>());
                if (result == Result.InProgress)
                {
                    if (failure != null) { result = Result.DataProcessingError; error = failure; }
                    else result = Result.Success;
                }
            }
            m_Operation.Finish();
        }

        // Reads the body in pieces so the operation's progress follows the download.
        async Task<byte[]> Read(HttpResponseMessage response)
        {
            long total = response.Content.Headers.ContentLength ?? -1;
            using var stream = await response.Content.ReadAsStreamAsync();
            var buffer = new MemoryStream();
            var chunk = new byte[81920];
            int n;
            while ((n = await stream.ReadAsync(chunk, 0, chunk.Length)) > 0)
            {
                buffer.Write(chunk, 0, n);
                if (total > 0) m_Operation.SetProgress(Math.Min(0.99f, (float)buffer.Length / total));
            }
            return buffer.ToArray();
        }
    }

    public class UnityWebRequestAsyncOperation : AsyncOperation
    {
        public UnityWebRequest webRequest { get; internal set; }
    }

    public class DownloadHandler
    {
        byte[] m_Data;
        public byte[] data => m_Data;
        public string text => m_Data == null ? null : Encoding.UTF8.GetString(m_Data);

        // Takes the received body; returns an error text when it can't be used.
        internal virtual string Receive(byte[] data) { m_Data = data; return null; }
    }

    /// <summary>
    /// Internal here, so scripts get this buffer handler only through UnityWebRequest.Get, unlike
    /// Unity, where DownloadHandlerBuffer is a public class that can be constructed and assigned
    /// directly.
    /// </summary>
    internal sealed class DownloadHandlerBuffer : DownloadHandler { }

    // The image is decoded on the main thread the first time the texture is asked for; undecodable data gives null.
    public sealed class DownloadHandlerTexture : DownloadHandler
    {
        Texture2D m_Texture;
        bool m_Decoded;

        /// <summary>
        /// The readable argument is ignored in this stub, unlike Unity, where it decides whether
        /// the downloaded texture's pixel data stays readable from scripts.
        /// </summary>
        public DownloadHandlerTexture(bool readable) { }

        public Texture2D texture
        {
            get
            {
                if (m_Decoded || data == null || data.Length == 0) return m_Texture;
                m_Decoded = true;
                var t = new Texture2D(2, 2, TextureFormat.RGBA32, false);
                if (ImageConversion.LoadImage(t, data)) m_Texture = t;
                return m_Texture;
            }
        }
    }

    // Unity's asset bundle format can't be read here, so a received bundle ends as a data processing error.
    public sealed class DownloadHandlerAssetBundle : DownloadHandler
    {
        public DownloadHandlerAssetBundle(string url, uint version, uint crc) { }
        internal override string Receive(byte[] data)
        {
            base.Receive(data);
            return "The AssetBundle can't be loaded: the stand-in doesn't read Unity's bundle format.";
        }

        // No bundle is ever loaded, so there is none to give.
        public static AssetBundle GetContent(UnityWebRequest www) { return null; }
    }

    public static class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri) { return new UnityWebRequest(uri, "GET", new DownloadHandlerTexture(true)); }
    }

    public static class UnityWebRequestAssetBundle
    {
        public static UnityWebRequest GetAssetBundle(string uri, uint version, uint crc)
        {
            return new UnityWebRequest(uri, "GET", new DownloadHandlerAssetBundle(uri, version, crc));
        }
    }
}
