/*
 * Wraps a BestHTTP WebSocket in a three-state connection: stateNone, stateConnecting after connect
 * starts opening, and stateConnected once the open callback confirms the socket. The library
 * callbacks OnConnect, OnMessage, OnDisconnect and OnError move between these states and report
 * outcomes through eventDelay, with eventConnect for the success or failure of an attempt and
 * eventDisconnect for the end of a connection, each carrying m_error. Received binary frames are
 * copied into LGSocketData and queued, and read and isRead take them out under the queue's lock.
 * clean releases the library socket and returns to stateNone, and the failure paths go through it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net.Sockets;

using BestHTTP.WebSocket;

using UnityEngine;
using UnityEngine.Networking;

using SELSALIO.Common.Events;

namespace SELSALIO.Common.Sockets
{
    public class LGWebSocket : LGObject
    {
        public const string eventConnect = "/event/socket/connect";
        public const string eventDisconnect = "/event/socket/disconnect";

        public const long errorNone = 0;
        public const long errorUnknown = 1;

        public const int stateNone = 0;
        public const int stateConnecting = 2;
        public const int stateConnected = 3;

        protected int m_state;
        protected WebSocket m_socket;
        /// <summary>
        /// Shared between the library callbacks that enqueue or clear and read/isRead, which
        /// dequeue; every access locks SyncRoot.
        /// </summary>
        protected Queue m_readQueue;
        /// <summary>
        /// Kept after clean so that reconnect can reuse it.
        /// </summary>
        protected string m_host;
        protected long m_error;

        public LGWebSocket()
        {
            m_state = stateNone;
            m_socket = null;
            m_readQueue = new Queue();
            m_host = null;
            m_error = errorNone;
        }

        protected override bool onCreate()
        {
            if (!base.onCreate()) { return false; }

            eventUnsignAll();

            return true;
        }

        protected override void onDestroy()
        {
            disconnect();

            base.onDestroy();
        }

        public string host()
        {
            return m_host;
        }

        public int state()
        {
            return m_state;
        }

        /// <summary>
        /// Starts an attempt only from stateNone with a non-null host; a true result means Open was
        /// called, and the outcome arrives later through OnConnect, OnError or OnDisconnect. A
        /// failure while creating or opening the socket releases it with clean and reports
        /// eventConnect with errorUnknown.
        /// </summary>
        public bool connect(string host)
        {
            logMsg("connect...", "blue");

            if (host == null)
            {
                logMsg("connect failed: invalid host", "blue");
                return false;
            }
            if (m_state != stateNone)
            {
                logMsg("connect failed: busy", "blue");
                return false;
            }

            m_state = stateConnecting;
            m_error = errorNone;
            m_host = host;

            string url = host;
            try
            {
                // new Uri throws on a malformed host, and that exception lands in the catch below.
                m_socket = new WebSocket(new Uri(url));
                // Settings: no caching, no automatic retries, keep-alive, and a ping every 2000 on
                // the library's ping thread.
                m_socket.InternalRequest.DisableCache = true;
                m_socket.InternalRequest.MaxRetries = 0;
                m_socket.InternalRequest.IsKeepAlive = true;
                m_socket.PingFrequency = 2000;
                m_socket.StartPingThread = true;
            }
            catch (Exception e)
            {
                logMsg("connect failed" + e.Message, "blue");
                clean();
                m_error = errorUnknown;
                eventDelay(eventConnect, this, m_error);
                return false;
            }
            // When a global HTTPManager proxy is set, its address and credentials are copied onto
            // this socket's request.
            if (BestHTTP.HTTPManager.Proxy != null)
            {
                m_socket.InternalRequest.Proxy = new BestHTTP.HTTPProxy(
                    BestHTTP.HTTPManager.Proxy.Address,
                    BestHTTP.HTTPManager.Proxy.Credentials,
                    false
                );
            }

            // Handlers are added only after construction succeeded, and clean removes them again.
            m_socket.OnOpen += OnConnect;
            m_socket.OnBinary += OnMessage;
            m_socket.OnClosed += OnDisconnect;
            m_socket.OnError += OnError;

            try
            {
                m_socket.Open();
            }
            catch (Exception e)
            {
                logMsg("connect failed" + e.Message, "blue");
                clean();
                m_error = errorUnknown;
                eventDelay(eventConnect, this, m_error);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Reuses the last host; like connect, it needs stateNone, so the socket must have been
        /// disconnected first.
        /// </summary>
        public bool reconnect()
        {
            logMsg("try to reconnect " + m_host, "blue");

            return connect(
                m_host
            );
        }

        /// <summary>
        /// Does nothing when idle. clean zeroes m_error, so the error is saved first and restored
        /// afterwards; the eventDisconnect then carries the error that caused the close, and isLost
        /// reads as true.
        /// </summary>
        public void disconnect()
        {
            if (m_state == stateNone) { return; }

            logMsg("disconnect...", "blue");
            long error = m_error;
            clean();
            m_error = error;

            logMsg("disconnected ok", "blue");
            eventDelay(eventDisconnect, this, m_error);
        }

        /// <summary>
        /// Same as disconnect, but the close is always reported as an error.
        /// </summary>
        public void lost()
        {
            if (m_state == stateNone) { return; }

            m_error = errorUnknown;

            logMsg("lost...", "blue");
            long error = m_error;
            clean();
            m_error = error;

            logMsg("lost ok");
            eventDelay(eventDisconnect, this, m_error);
        }

        /// <summary>
        /// Stops pinging, unhooks the callbacks so later library callbacks are not delivered here,
        /// and closes the socket; an exception from the library is logged and the reference is
        /// still dropped. Resetting state and error here is why callers set m_error only after
        /// calling it.
        /// </summary>
        protected void clean()
        {
            if (m_socket != null)
            {
                try
                {
                    m_socket.StartPingThread = false;

                    m_socket.OnOpen -= OnConnect;
                    m_socket.OnBinary -= OnMessage;
                    m_socket.OnClosed -= OnDisconnect;
                    m_socket.OnError -= OnError;

                    m_socket.Close();

                    logMsg("cleaned ok", "blue");
                }
                catch (Exception e)
                {
                    logMsg("cleaned failed" + e.Message);
                }
                
                m_socket = null;
            }

            m_state = stateNone;
            m_error = errorNone;
        }

        /// <summary>
        /// Read frames are copied without a terminator. The method returns null when load fails,
        /// e.g. for a zero-length buffer.
        /// </summary>
        protected virtual LGSocketData makeReadData(byte[] buffer, int length)
        {
            LGSocketData data = new LGSocketData();

            if (!data.load(buffer, length, false)) { return null; }

            return data;
        }

        protected virtual LGSocketData makeWriteData(byte[] buffer, int length)
        {
            LGSocketData data = new LGSocketData();

            if (!data.load(buffer, length, true)) { return null; }

            return data;
        }

        /// <summary>
        /// Ignores an open callback outside stateConnecting, e.g. after disconnect has already
        /// reset the state. The IsOpen check treats an open callback on a socket that is not open
        /// as a failed attempt.
        /// </summary>
        void OnConnect(WebSocket ws)
        {
            if (m_state != stateConnecting)
            {
                logMsg("connect with unknown state, ignored", "blue");
                return;
            }

            if (!m_socket.IsOpen)
            {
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

        /// <summary>
        /// Frames are accepted only while connected, and each one is copied and queued. Any
        /// exception while doing so marks an error and disconnects.
        /// </summary>
        void OnMessage(WebSocket ws, byte[] message)
        {
            if (!isConnect())
            {
                logMsg("OnMessage: not connected", "blue");
                return;
            }

            try
            {
                LGSocketData data = makeReadData(message, message.Length);

                lock (m_readQueue.SyncRoot)
                {
                    string str = LGCommon.bytesToString(data.m_data, data.m_data.Length);
                    logMsg("read " + str.Length.ToString() + "b", "yellow");
                    logMsg("read: " + str);

                    m_readQueue.Enqueue(data);
                }
            }
            catch (Exception e)
            {
                m_error = errorUnknown;
                logMsg("read error - " + e.Message);
                disconnect();
            }
        }

        /// <summary>
        /// Queued frames are discarded first, so nothing from the closed connection is read later.
        /// </summary>
        void OnDisconnect(WebSocket ws, ushort code, string message)
        {
            lock (m_readQueue.SyncRoot)
            {
                m_readQueue.Clear();
            }

            // Logs a label for the listed close codes; a code not listed produces no log line.
            if (code == 1000) { logMsg("disconnect - NormalClosure - '" + message + "'"); }
            else if (code == 1001) { logMsg("disconnect - GoingAway - '" + message + "'"); }
            else if (code == 1002) { logMsg("disconnect - ProtocolError - '" + message + "'"); }
            else if (code == 1004) { logMsg("disconnect - Reserved - '" + message + "'"); }
            else if (code == 1005) { logMsg("disconnect - NoStatusCode - '" + message + "'"); }
            else if (code == 1006) { logMsg("disconnect - ClosedAbnormally - '" + message + "'"); }
            else if (code == 1007) { logMsg("disconnect - DataError - '" + message + "'"); }
            else if (code == 1008) { logMsg("disconnect - PolicyError - '" + message + "'"); }
            else if (code == 1009) { logMsg("disconnect - TooBigMessage - '" + message + "'"); }
            else if (code == 1010) { logMsg("disconnect - ExtensionExpected - '" + message + "'"); }
            else if (code == 1011) { logMsg("disconnect - WrongRequest - '" + message + "'"); }
            else if (code == 1015) { logMsg("disconnect - TLSHandshakeError - '" + message + "'"); }

            // A close during stateConnecting is a failed attempt and is reported as eventConnect
            // with errorUnknown.
            if (m_state == stateConnecting)
            {
                logMsg("connect failed", "blue");
                clean();
                m_error = errorUnknown;
                eventDelay(eventConnect, this, m_error);
                return;
            }

            // A close while connected reports eventDisconnect through disconnect, flagged as an
            // error unless the code is 1000. In stateNone, e.g. after clean, the callback does
            // nothing beyond clearing the queue.
            if (m_state == stateConnected)
            {
                if (code != 1000) { m_error = errorUnknown; }
                disconnect();
                return;
            }
        }

        /// <summary>
        /// Same split as OnDisconnect, except that any error while connected is flagged as an
        /// error.
        /// </summary>
        void OnError(WebSocket ws, string reason)
        {
            if (m_state == stateConnecting)
            {
                logMsg("connect failed - '" + reason + "'", "blue");
                clean();
                m_error = errorUnknown;
                eventDelay(eventConnect, this, m_error);
                return;
            }

            if (m_state == stateConnected)
            {
                logMsg("error - '" + reason + "'", "blue");
                m_error = errorUnknown;
                disconnect();
                return;
            }            
        }

        void OnErrorDesc(WebSocket ws, string desc)
        {
            if (m_state == stateConnecting)
            {
                logMsg("connect failed - '" + desc + "'", "blue");
                clean();
                m_error = errorUnknown;
                eventDelay(eventConnect, this, m_error);
                return;
            }

            if (m_state == stateConnected)
            {
                logMsg("error - '" + desc + "'", "blue");
                m_error = errorUnknown;
                disconnect();
                return;
            }
        }

        /// <summary>
        /// Returns null when the queue is empty; onRead is called in both cases, outside the lock.
        /// </summary>
        public LGSocketData read()
        {
            LGSocketData data = null;
            lock (m_readQueue.SyncRoot)
            {
                if (m_readQueue.Count > 0)
                {
                    data = (LGSocketData) m_readQueue.Dequeue();
                }
            }

            onRead(data);

            return data;
        }

        protected virtual void onRead(LGSocketData data)
        {
        }
        
        public bool isRead()
        {
            bool isData = false;
            lock (m_readQueue.SyncRoot)
            {
                isData = m_readQueue.Count > 0;
            }

            return isData;
        }

        /// <summary>
        /// onWrite runs before the connection check, so it also sees frames that are then dropped
        /// while not connected. A send exception marks an error and disconnects.
        /// </summary>
        public void write(LGSocketData data)
        {
            onWrite(data);

            if (!isConnect()) { return; }

            try
            {
                m_socket.Send(data.m_data);
            }
            catch (Exception e)
            {
                m_error = errorUnknown;
                logMsg("write error - " + e.Message, "blue");
                disconnect();
            }
        }

        protected virtual void onWrite(LGSocketData data)
        {
        }

        public bool isDisconnect()
        {
            return m_state == stateNone;
        }

        public bool isConnect()
        {
            return m_state == stateConnected;
        }

        public bool isConnecting()
        {
            return m_state == stateConnecting;
        }

        public bool isAlive()
        {
            if (m_state != stateConnected) { return false; }
            return true;
        }

        public bool isError()
        {
            return m_error != errorNone;
        }

        /// <summary>
        /// True after a close that kept an error: disconnect and lost restore m_error after clean,
        /// so stateNone with a non-zero error means the connection ended with an error.
        /// </summary>
        public bool isLost()
        {
            return isDisconnect() && isError();
        }

        public Socket getSocket()
        {
            return null;
        }
    }
}
