/*
 * Wraps a BestHTTP WebSocket as a connection with three states and events published by path.
 * connect creates the socket and registers handlers; the state goes from none to connecting and,
 * in OnConnect, to connected, which posts eventConnect. Incoming text or binary frames become
 * LGSocketData, are broadcast as eventRead and are queued for read(). Failures while connecting
 * call clean() and post eventConnect with an error; failures once connected go through
 * disconnect(), which posts eventDisconnect. The queue is always accessed under its SyncRoot lock.
 */
using System.Collections;
using BestHTTP;
using BestHTTP.WebSocket;
using SELSALIO.Common;
using SELSALIO.Common.Sockets;

namespace SELSALIO.Game {
    public class LGExternalWebSocket : LGObject {
        public const string eventConnect = "/event/external/socket/connect";
        public const string eventDisconnect = "/event/external/socket/disconnect";
        public const string eventRead = "/event/external/socket/read";
        /// <summary>
        /// Values of m_error and of the error argument posted with events.
        /// </summary>
        public const long errorNone = 0;
        public const long errorUnknown = 1;
        /// <summary>
        /// Values of m_state; the shown code uses none, connecting and connected.
        /// </summary>
        public const int stateNone = 0;
        public const int stateConnecting = 2;
        public const int stateConnected = 3;

        protected int m_state;
        protected WebSocket m_socket;
        /// <summary>
        /// Holds LGSocketData frames until read() takes them; cleared when the socket closes.
        /// </summary>
        protected Queue m_readQueue;
        protected string m_host;
        protected long m_error;

        public LGExternalWebSocket() : base() {
            m_state = stateNone;
            m_socket = null;
            m_readQueue = new Queue();
            m_host = null;
            m_error = errorNone;
        }

        /// <summary>
        /// Drops every event subscription when the object is created.
        /// </summary>
        protected override bool onCreate()   {
            if (!base.onCreate()) {
                return false;
            }

            eventUnsignAll();
            return true;
        }

        /// <summary>
        /// Disconnecting here posts eventDisconnect if a connection was in progress or open.
        /// </summary>
        protected override void onDestroy() {
            disconnect();

            base.onDestroy();
        }

        public string host() { 
            return m_host; 
        }

        public int state() {
            return m_state;
        }

        /// <summary>
        /// Returns false without posting an event for a null host or a state other than none. If
        /// socket setup or Open throws, it cleans up, posts eventConnect with errorUnknown and
        /// returns false. True only means opening has started; the result arrives later as
        /// eventConnect.
        /// </summary>
        public bool connect(string host) {
            logMsg("connect...", "blue");

            if (host == null) {
                logMsg("connect failed: invalid host", "blue");
                return false;
            }

            if (m_state != stateNone) {
                logMsg("connect failed: busy", "blue");
                return false;
            }

            m_state = stateConnecting;
            m_error = errorNone;
            m_host = host;

            string path = host;
            try {
                m_socket = new WebSocket(new System.Uri(path));

                m_socket.InternalRequest.DisableCache = true;
                // MaxRetries 0 stops the request from retrying, so a failed attempt reaches the
                // handlers once.
                m_socket.InternalRequest.MaxRetries = 0;   
                m_socket.InternalRequest.IsKeepAlive = true;

                // Pings every 2000 ms on a ping thread, which clean() stops.
                m_socket.PingFrequency = 2000;
                m_socket.StartPingThread = true;
            }
            catch (System.Exception e) {
                logMsg("connect failed" + e.Message, "blue");

                clean();

                m_error = errorUnknown;
                eventDelay(eventConnect, this, m_error);
                return false;
            }

            // Copies any global HTTP proxy onto this socket's request.
            if (HTTPManager.Proxy != null) {
                m_socket.InternalRequest.Proxy = new HTTPProxy(HTTPManager.Proxy.Address, HTTPManager.Proxy.Credentials, false);
            }

            m_socket.OnOpen += OnConnect;
            m_socket.OnMessage += OnMessage;            
            m_socket.OnBinary += OnBinary;        
            m_socket.OnClosed += OnDisconnect;
            m_socket.OnError += OnError;     

            try {
                m_socket.Open();
            }
            catch (System.Exception e) {
                logMsg("connect failed" + e.Message, "blue");

                clean();

                m_error = errorUnknown;
                eventDelay(eventConnect, this, m_error);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Reuses the stored host. Like connect, it fails while the state is not none.
        /// </summary>
        public bool reconnect() {
            logMsg("try to reconnect "+m_host, "blue");
            return connect(m_host);
        }

        /// <summary>
        /// clean() resets m_error, so the value is saved and restored. Listeners of eventDisconnect
        /// and isLost then still see the cause; for example, a write error leaves state none with
        /// error 1, and isLost returns true.
        /// </summary>
        public void disconnect() {
            if (m_state == stateNone) {
                return;
            }
            logMsg("disconnect...", "blue");


            long error = m_error;
            clean();
            m_error = error;

            logMsg("disconnected ok", "blue");
            eventDelay(eventDisconnect, this, m_error);
        }

        /// <summary>
        /// Like disconnect, but it first forces errorUnknown, so the loss always counts as an
        /// error.
        /// </summary>
        public void lost() {
            if (m_state == stateNone) {
                return;
            }

            m_error = errorUnknown;
            logMsg("lost...", "blue");

            long error = m_error;
            clean();
            m_error = error;

            logMsg("lost ok");

            eventDelay(eventDisconnect, this, m_error);
        }

        /// <summary>
        /// Handlers are detached before Close, so closing here does not run OnDisconnect. State and
        /// error return to none even when Close throws.
        /// </summary>
        protected void clean() {
            if (m_socket != null) {
                try {
                    m_socket.StartPingThread = false;

                    m_socket.OnOpen -= OnConnect;
                    m_socket.OnMessage -= OnMessage;
                    m_socket.OnBinary -= OnBinary;
                    m_socket.OnClosed -= OnDisconnect;
                    m_socket.OnError -= OnError;

                    m_socket.Close();
                    logMsg("cleaned ok", "blue");
                }
                catch (System.Exception e) {
                    logMsg("cleaned failed" + e.Message);
                }
                m_socket = null;
            }

            m_state = stateNone;
            m_error = errorNone;
        }

        /// <summary>
        /// Returns null when loading fails. The third load argument is false for reads and true in
        /// makeWriteData.
        /// </summary>
        protected virtual LGSocketData makeReadData(byte[] buffer, int length) {
            LGSocketData data = new LGSocketData();
            if (!data.load(buffer, length, false)) {
                return null;
            }

            return data;
        }

        protected virtual LGSocketData makeWriteData(byte[] buffer, int length) {
            LGSocketData data = new LGSocketData();
            if (!data.load(buffer, length, true)) {
                return null;
            }

            return data;
        }

        private void OnConnect(WebSocket ws) {
            // An open callback that does not arrive while connecting is ignored.
            if (m_state != stateConnecting) {
                logMsg("connect with unknown state, ignored", "blue");                
                return;
            }

            if (!m_socket.IsOpen) {
                logMsg("connect failed", "blue");

                clean();

                m_error = errorUnknown;
                eventDelay(eventConnect, this, m_error);
                return;
            }
            
            m_error = errorNone;
            m_state = stateConnected;
            logMsg("connect ok", "blue");
            eventDelay(eventConnect, this, errorNone);
        }

        private void OnMessage(WebSocket ws, string message) {
            // Text frames are turned into bytes and follow the binary path.
            byte[] buffer = LGCommon.stringToBytes(message);
            OnBinary(ws, buffer);
        }

        /// <summary>
        /// Frames are dropped unless connected. Any exception, including from a null result of
        /// makeReadData, sets errorUnknown and disconnects.
        /// </summary>
        private void OnBinary(WebSocket ws, byte[] message) {
            if (!isConnect()) {
                logMsg("OnMessage: not connected", "blue");
                return;
            }

            try {
                LGSocketData data = makeReadData(message, message.Length);
                lock (m_readQueue.SyncRoot) {
                    var text = LGCommon.bytesToString(data.m_data, data.m_data.Length);
                    logMsg("read " + text.Length+ "b", "yellow");
                    logMsg("read: " + text);

                    // Listeners get the decoded text at once; the LGSocketData copy waits in the
                    // queue for read().
                    eventSend(eventRead, text, errorNone);
                    m_readQueue.Enqueue(data);
                }
            }
            catch (System.Exception e) {
                m_error = errorUnknown;
                logMsg("read error - " + e.Message);

                disconnect();
            }
        }
        
        /// <summary>
        /// Clears queued frames, logs the close code, then acts by state. A close while connecting
        /// becomes a failed eventConnect; a close while connected disconnects, marked as an error
        /// unless the code is 1000.
        /// </summary>
        private void OnDisconnect(WebSocket ws, ushort code, string message) {
            lock (m_readQueue.SyncRoot) {
                m_readQueue.Clear();
            }

            if (code == 1000)  // Normal closure; the connection successfully completed whatever purpose for which it was created.
                logMsg("disconnect - NormalClosure - '" + message + "'");
            else if (code == 1001) // The endpoint is going away, either because of a server failure or because the browser is navigating away from the page that opened the connection.   
                logMsg("disconnect - GoingAway - '" + message + "'");
            else if (code == 1002) // The endpoint is terminating the connection due to a protocol error.
                logMsg("disconnect - ProtocolError - '" + message + "'");
            else if (code == 1004) // Reserved. The specific meaning might be defined in the future.
                logMsg("disconnect - Reserved - '" + message + "'");
            else if (code == 1005) // No status code was actually present.
                logMsg("disconnect - NoStatusCode - '" + message + "'");
            else if (code == 1006) // The connection was closed abnormally, e.g., without sending or receiving a Close control frame
                logMsg("disconnect - ClosedAbnormally - '" + message + "'");
            else if (code == 1007) // The endpoint is terminating the connection because a message was received that contained inconsistent data (e.g., non-UTF-8 data within a text message).
                logMsg("disconnect - DataError - '" + message + "'");
            else if (code == 1008) // The endpoint is terminating the connection because it received a message that violates its policy. 
                logMsg("disconnect - PolicyError - '" + message + "'");
            else if (code == 1009) // The endpoint is terminating the connection because a data frame was received that is too large.
                logMsg("disconnect - TooBigMessage - '" + message + "'");
            else if (code == 1010) // The client is terminating the connection because it expected the server to negotiate one or more extension, but the server didn't.
                logMsg("disconnect - ExtensionExpected - '" + message + "'");
            else if (code == 1011) // The server is terminating the connection because it encountered an unexpected condition that prevented it from fulfilling the request.
                logMsg("disconnect - WrongRequest - '" + message + "'");
            else if (code == 1015) // The connection was closed due to a failure to perform a TLS handshake (e.g., the server certificate can't be verified).
                logMsg("disconnect - TLSHandshakeError - '" + message + "'");

            if (m_state == stateConnecting) {
                logMsg("connect failed", "blue");

                clean();

                m_error = errorUnknown;
                eventDelay(eventConnect, this, m_error);
                return;
            }

            if (m_state == stateConnected) {
                if (code != 1000) {
                    m_error = errorUnknown;
                }

                disconnect();
                return;
            }
        }

        /// <summary>
        /// Same state handling as OnDisconnect, except that any error while connected is recorded
        /// as errorUnknown.
        /// </summary>
        private void OnError(WebSocket ws, string reason) {
            if (m_state == stateConnecting) {
                logMsg("connect failed - '" + reason + "'", "blue");

                clean();

                m_error = errorUnknown;
                eventDelay(eventConnect, this, m_error);
                return;
            }

            if (m_state == stateConnected) {
                logMsg("error - '" + reason + "'", "blue");
                m_error = errorUnknown;
                disconnect();
                return;
            }
        }

        /// <summary>
        /// Same handling as OnError, with a description string in place of the reason.
        /// </summary>
        private void OnErrorDesc(WebSocket ws, string desc) {
            if (m_state == stateConnecting) {
                logMsg("connect failed - '" + desc + "'", "blue");

                clean();

                m_error = errorUnknown;
                eventDelay(eventConnect, this, m_error);
                return;
            }

            if (m_state == stateConnected) {
                logMsg("error - '" + desc + "'", "blue");
                m_error = errorUnknown;
                disconnect();
                return;
            }
        }

        /// <summary>
        /// Returns null when the queue is empty; onRead runs in either case, possibly with null.
        /// </summary>
        public LGSocketData read() {
            LGSocketData data = null;

            lock (m_readQueue.SyncRoot) {
                if (m_readQueue.Count > 0)
                {
                    data = (LGSocketData)m_readQueue.Dequeue();
                }
            }

            onRead(data);
            return data;
        }

        protected virtual void onRead(LGSocketData data) {

        }

        public bool isRead() {
            bool read = false;

            lock (m_readQueue.SyncRoot) {
                read = m_readQueue.Count > 0;
            }
            return read;
        }

        /// <summary>
        /// onWrite runs before the connection check, so it sees data even when nothing is sent. A
        /// send exception sets errorUnknown and disconnects.
        /// </summary>
        public void write(LGSocketData data) {
            onWrite(data);

            if (!isConnect()) {
                return;
            }

            try {
                m_socket.Send(data.m_data);
            }
            catch (System.Exception e) {
                m_error = errorUnknown;
                logMsg("write error - " + e.Message, "blue");

                disconnect();
            }
        }

        protected virtual void onWrite(LGSocketData data) {

        }

        public bool isDisconnect() {
            return m_state == stateNone;
        }

        public bool isConnect() {
            return m_state == stateConnected;
        }

        public bool isConnecting() {
            return m_state == stateConnecting;
        }

        public bool isAlive() {
            if (m_state != stateConnected) {
                return false;
            }

            return true;
        }

        public bool isError() {
            return m_error != errorNone;
        }

        /// <summary>
        /// True after a disconnect that kept an error code, as set by lost() or the error paths.
        /// </summary>
        public bool isLost() {
            return isDisconnect() && isError();
        }

        /// <summary>
        /// Always returns null; the connection is held only as m_socket.
        /// </summary>
        public System.Net.Sockets.Socket getSocket() {
            return null;
        }
    }
}
