// Stand-in for Best HTTP/2 (BestHTTP, an Asset Store package): real HTTP over HttpClient and WebSockets over ClientWebSocket, with callbacks on the player loop as the real one does. Not the real package.
// Setting: UNITY_STANDIN_HOSTS="auth.accounts.example=127.0.0.1:5001;other.example=127.0.0.1:5000" points host names at this
// machine: a request to such a host connects to the loopback address:port given (TLS still names the host), so no test reaches
// an outside host. Only loopback targets are taken.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.WebSockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityStandIn;

namespace BestHTTP
{
    public enum HTTPMethods { Get, Head, Post, Put, Delete, Patch, Merge, Options, Connect }

    public enum HTTPRequestStates { Initial, Queued, Processing, Finished, Error, Aborted, ConnectionTimedOut, TimedOut }

    public delegate void OnRequestFinishedDelegate(HTTPRequest originalRequest, HTTPResponse response);

    public sealed class HTTPProxy
    {
        public HTTPProxy(Uri address, NetworkCredential credentials, bool isTransparent)
        {
            Address = address;
            Credentials = credentials;
            IsTransparent = isTransparent;
        }
        public Uri Address { get; set; }
        public NetworkCredential Credentials { get; set; }
        public bool IsTransparent { get; set; }
        internal IWebProxy ToWebProxy() { return new WebProxy(Address) { Credentials = Credentials }; }
    }

    public static class HTTPManager
    {
        public static HTTPProxy Proxy { get; set; }
        public static TimeSpan RequestTimeout { get; set; } = TimeSpan.FromSeconds(60);
        public static TimeSpan ConnectTimeout { get; set; } = TimeSpan.FromSeconds(20);
    }

    public sealed class HTTPResponse : IDisposable
    {
        internal HTTPResponse(int statusCode, string message, byte[] data)
        {
            StatusCode = statusCode;
            Message = message;
            Data = data;
        }
        public int StatusCode { get; }
        public string Message { get; }
        public byte[] Data { get; private set; }
        public string DataAsText => Data == null ? null : Encoding.UTF8.GetString(Data);
        public bool IsSuccess => (StatusCode >= 200 && StatusCode < 300) || StatusCode == 304;
        public void Dispose() { Data = null; }
    }

    public sealed class HTTPRequest
    {
        static readonly Dictionary<string, HttpClient> s_Clients = new Dictionary<string, HttpClient>();

        readonly List<KeyValuePair<string, string>> m_Headers = new List<KeyValuePair<string, string>>();
        readonly OnRequestFinishedDelegate m_Callback;
        CancellationTokenSource m_Cancel;
        volatile bool m_Aborted;

        public HTTPRequest(Uri uri, HTTPMethods methodType, OnRequestFinishedDelegate callback)
        {
            Uri = uri;
            MethodType = methodType;
            m_Callback = callback;
            Timeout = HTTPManager.RequestTimeout;
            ConnectTimeout = HTTPManager.ConnectTimeout;
            Proxy = HTTPManager.Proxy;
        }

        public Uri Uri { get; }
        public HTTPMethods MethodType { get; }
        public byte[] RawData { get; set; }
        public TimeSpan Timeout { get; set; }
        public TimeSpan ConnectTimeout { get; set; }
        public bool DisableCache { get; set; }
        public bool IsKeepAlive { get; set; } = true;
        /// <summary>
        /// This stub never resends a request, whatever MaxRetries holds; Best HTTP retries a failed
        /// request up to that many times.
        /// </summary>
        public int MaxRetries { get; set; } = 1;
        public HTTPProxy Proxy { get; set; }
        public HTTPRequestStates State { get; private set; }
        internal IEnumerable<KeyValuePair<string, string>> Headers => m_Headers;

        public void AddHeader(string name, string value) { m_Headers.Add(new KeyValuePair<string, string>(name, value)); }

        // Drops the headers and the body, so the request can be set up again.
        public void Clear()
        {
            m_Headers.Clear();
            RawData = null;
        }

        public void Abort()
        {
            if (State >= HTTPRequestStates.Finished) return;
            m_Aborted = true;
            m_Cancel?.Cancel();
        }

        // Starts the transfer; the callback runs on the player loop with the response, or with null when none came.
        public HTTPRequest Send()
        {
            State = HTTPRequestStates.Queued;
            m_Cancel = new CancellationTokenSource();
            if (Timeout > TimeSpan.Zero) m_Cancel.CancelAfter(Timeout);
            // Each request starts on the thread pool at once in this stub, whereas Best HTTP
            // queues requests and caps the connections it opens per server.
            Task.Run(Transfer);
            return this;
        }

        async Task Transfer()
        {
            HTTPResponse response = null;
            HTTPRequestStates state;
            try
            {
                State = HTTPRequestStates.Processing;
                using var message = new HttpRequestMessage(new HttpMethod(MethodType.ToString().ToUpperInvariant()), Uri);
                if (RawData != null) message.Content = new ByteArrayContent(RawData);
                foreach (var h in m_Headers)
                {
                    if (string.Equals(h.Key, "Content-Length", StringComparison.OrdinalIgnoreCase)) continue;
                    if (string.Equals(h.Key, "Content-Type", StringComparison.OrdinalIgnoreCase))
                    {
                        message.Content?.Headers.TryAddWithoutValidation(h.Key, h.Value);
                        continue;
                    }
                    message.Headers.TryAddWithoutValidation(h.Key, h.Value);
                }
                // DisableCache only adds a no-cache header to the request here; in Best HTTP it
                // keeps the request from reading or writing the library's own response cache.
                if (DisableCache) message.Headers.CacheControl = new System.Net.Http.Headers.CacheControlHeaderValue { NoCache = true };
                message.Headers.ConnectionClose = !IsKeepAlive;
                using var answer = await Client(ConnectTimeout, Proxy).SendAsync(message, m_Cancel.Token);
                byte[] data = await answer.Content.ReadAsByteArrayAsync(m_Cancel.Token);
                response = new HTTPResponse((int)answer.StatusCode, answer.ReasonPhrase, data);
                state = HTTPRequestStates.Finished;
            }
            catch (Exception e)
            {
                // A failed connect is reported as TimedOut or Error here and never as
                // ConnectionTimedOut, which Best HTTP sets when the connect timeout runs out.
                state = m_Aborted ? HTTPRequestStates.Aborted
                    : e is OperationCanceledException ? HTTPRequestStates.TimedOut
                    : HTTPRequestStates.Error;
            }
            Runtime.Post(() =>
            {
                State = state;
                m_Callback?.Invoke(this, response);
            });
        }

        // The loopback address:port UNITY_STANDIN_HOSTS gives a host name, else null.
        static IPEndPoint Mapped(string host)
        {
            foreach (string pair in (Environment.GetEnvironmentVariable("UNITY_STANDIN_HOSTS") ?? "").Split(';', StringSplitOptions.RemoveEmptyEntries))
            {
                string[] hp = pair.Split('=', 2);
                if (hp.Length == 2 && string.Equals(hp[0].Trim(), host, StringComparison.OrdinalIgnoreCase) && IPEndPoint.TryParse(hp[1].Trim(), out var to) && IPAddress.IsLoopback(to.Address))
                    return to;
            }
            return null;
        }

        // One client per connect timeout and proxy, kept for reuse.
        static HttpClient Client(TimeSpan connectTimeout, HTTPProxy proxy)
        {
            string key = connectTimeout.Ticks + "|" + proxy?.Address;
            lock (s_Clients)
            {
                if (!s_Clients.TryGetValue(key, out var client))
                {
                    var handler = new SocketsHttpHandler { AutomaticDecompression = DecompressionMethods.All };
                    // the server stand-in serves HTTPS on loopback with a self-signed certificate
                    handler.SslOptions.RemoteCertificateValidationCallback = (sn, c, ch, e) => e == System.Net.Security.SslPolicyErrors.None
                        || ((System.Net.Security.SslStream)sn).TargetHostName is string h && (h == "localhost" || Mapped(h) != null || (IPAddress.TryParse(h, out var ip) && IPAddress.IsLoopback(ip)));
                    handler.ConnectCallback = async (ctx, ct) =>
                    {
                        var socket = new System.Net.Sockets.Socket(System.Net.Sockets.SocketType.Stream, System.Net.Sockets.ProtocolType.Tcp) { NoDelay = true };
                        try
                        {
                            if (Mapped(ctx.DnsEndPoint.Host) is IPEndPoint to) await socket.ConnectAsync(to, ct);
                            else await socket.ConnectAsync(ctx.DnsEndPoint, ct);
                            return new System.Net.Sockets.NetworkStream(socket, true);
                        }
                        catch { socket.Dispose(); throw; }
                    };
                    if (connectTimeout > TimeSpan.Zero) handler.ConnectTimeout = connectTimeout;
                    if (proxy != null) { handler.Proxy = proxy.ToWebProxy(); handler.UseProxy = true; }
                    client = new HttpClient(handler) { Timeout = System.Threading.Timeout.InfiniteTimeSpan };
                    s_Clients[key] = client;
                }
                return client;
            }
        }
    }
}

namespace BestHTTP.Caching
{
    /// <summary>
    /// Best HTTP's BeginClear deletes its stored cache entries in the background; this stub's call
    /// returns without effect.
    /// </summary>
    public static class HTTPCacheService
    {
        // The stand-in keeps no response cache, so there is nothing to clear.
        public static void BeginClear() { }
    }
}

namespace BestHTTP.Extensions
{
    public static class Extensions
    {
        // Lowercase hex MD5 of the string's ASCII bytes (characters above 0x7F count as '?').
        public static string CalculateMD5Hash(this string input)
        {
            var bytes = new byte[input.Length];
            for (int i = 0; i < input.Length; i++) bytes[i] = (byte)(input[i] < 0x80 ? input[i] : '?');
            return Convert.ToHexString(MD5.HashData(bytes)).ToLowerInvariant();
        }

        public static int ToInt32(this string str, int defaultValue = 0)
        {
            return int.TryParse(str, out int v) ? v : defaultValue;
        }
    }
}

namespace BestHTTP.WebSocket
{
    public delegate void OnWebSocketOpenDelegate(WebSocket webSocket);
    public delegate void OnWebSocketMessageDelegate(WebSocket webSocket, string message);
    public delegate void OnWebSocketBinaryDelegate(WebSocket webSocket, byte[] data);
    public delegate void OnWebSocketClosedDelegate(WebSocket webSocket, ushort code, string message);
    public delegate void OnWebSocketErrorDelegate(WebSocket webSocket, string reason);

    // Events are raised on the player loop in the order the socket produced them.
    public sealed class WebSocket
    {
        readonly ClientWebSocket m_Socket = new ClientWebSocket();
        readonly CancellationTokenSource m_Cancel = new CancellationTokenSource();
        readonly object m_SendLock = new object();
        Task m_Sending = Task.CompletedTask;
        volatile bool m_Closing;

        public WebSocket(Uri uri)
        {
            Uri = uri;
            InternalRequest = new HTTPRequest(uri, HTTPMethods.Get, null);
        }

        public Uri Uri { get; }
        public HTTPRequest InternalRequest { get; }
        public bool StartPingThread { get; set; }
        public int PingFrequency { get; set; } = 1000;
        public bool IsOpen => m_Socket.State == WebSocketState.Open && !m_Closing;

        public OnWebSocketOpenDelegate OnOpen;
        public OnWebSocketMessageDelegate OnMessage;
        public OnWebSocketBinaryDelegate OnBinary;
        public OnWebSocketClosedDelegate OnClosed;
        public OnWebSocketErrorDelegate OnError;

        public void Open()
        {
            foreach (var h in InternalRequest.Headers) m_Socket.Options.SetRequestHeader(h.Key, h.Value);
            if (InternalRequest.Proxy != null) m_Socket.Options.Proxy = InternalRequest.Proxy.ToWebProxy();
            // as for HTTPS: the server stand-in's wss:// on loopback has a self-signed certificate
            m_Socket.Options.RemoteCertificateValidationCallback = (sn, c, ch, e) => e == System.Net.Security.SslPolicyErrors.None || Uri.IsLoopback;
            // The ping thread becomes the socket's own keep-alive pings.
            m_Socket.Options.KeepAliveInterval = StartPingThread ? TimeSpan.FromMilliseconds(PingFrequency) : TimeSpan.Zero;
            Task.Run(Run);
        }

        async Task Run()
        {
            try
            {
                using (var connect = CancellationTokenSource.CreateLinkedTokenSource(m_Cancel.Token))
                {
                    if (InternalRequest.ConnectTimeout > TimeSpan.Zero) connect.CancelAfter(InternalRequest.ConnectTimeout);
                    await m_Socket.ConnectAsync(Uri, connect.Token);
                }
                Runtime.Post(() => OnOpen?.Invoke(this));
                var buffer = new byte[16384];
                var message = new MemoryStream();
                while (true)
                {
                    var r = await m_Socket.ReceiveAsync(new ArraySegment<byte>(buffer), m_Cancel.Token);
                    if (r.MessageType == WebSocketMessageType.Close)
                    {
                        if (m_Socket.State == WebSocketState.CloseReceived)
                            await m_Socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None);
                        ushort code = (ushort)(m_Socket.CloseStatus ?? WebSocketCloseStatus.Empty);
                        string text = m_Socket.CloseStatusDescription ?? "";
                        Runtime.Post(() => OnClosed?.Invoke(this, code, text));
                        return;
                    }
                    message.Write(buffer, 0, r.Count);
                    if (!r.EndOfMessage) continue;
                    byte[] data = message.ToArray();
                    message.SetLength(0);
                    if (r.MessageType == WebSocketMessageType.Text)
                    {
                        string text = Encoding.UTF8.GetString(data);
                        Runtime.Post(() => OnMessage?.Invoke(this, text));
                    }
                    else Runtime.Post(() => OnBinary?.Invoke(this, data));
                }
            }
            catch (Exception e)
            {
                if (m_Closing) Runtime.Post(() => OnClosed?.Invoke(this, 1000, "Bye!"));
                else
                {
                    string reason = e.GetBaseException().Message;
                    Runtime.Post(() => OnError?.Invoke(this, reason));
                }
            }
        }

        // Frames go out one after another, in the order they were sent.
        public void Send(byte[] buffer)
        {
            if (!IsOpen) return;
            lock (m_SendLock)
                m_Sending = m_Sending.ContinueWith(_ => m_Socket.SendAsync(new ArraySegment<byte>(buffer), WebSocketMessageType.Binary, true, m_Cancel.Token)).Unwrap();
        }

        public void Close()
        {
            if (m_Closing) return;
            m_Closing = true;
            if (m_Socket.State != WebSocketState.Open) { m_Cancel.Cancel(); return; }
            lock (m_SendLock)
                m_Sending = m_Sending.ContinueWith(_ => m_Socket.CloseOutputAsync(WebSocketCloseStatus.NormalClosure, "Bye!", CancellationToken.None)).Unwrap()
                    .ContinueWith(t => { if (t.IsFaulted) m_Cancel.Cancel(); });
        }
    }
}
