/*
 * Turns an LGWebSocket into a string message channel with its own connection state. connect or
 * reconnect drive the socket, whose connect and disconnect events arrive at onConnect and
 * onDisconnect; those handlers update m_state and m_error and re-raise eventConnect,
 * eventDisconnect or eventLost. While the socket is connected, onUpdate drains every received
 * frame into onReceive, which decodes it to a string, queues it and sends eventMessage; callers
 * then pull strings with hasMessages and receiveStr. sendStr goes the other way, encoding a string
 * and writing it to the socket.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using SELSALIO.Common.Events;

namespace SELSALIO.Common.Sockets
{
    public class LGSocketBasePack : LGObjectUpdate
    {
        public const string eventConnect = "/event/socketpack/connect";
        public const string eventDisconnect = "/event/socketpack/disconnect";
        public const string eventLost = "/event/socketpack/lost";
        public const string eventMessage = "/event/socketpack/message";

        public const int stateNone = 0;
        public const int stateConnect = 1;
        public const int stateBind = 2;
        public const int stateRun = 3;
        public const int stateLost = 4;
        public const int stateDisconnect = 5;
        public const int stateReconnect = 6;

        public const int errorNone = 0;
        public const int errorUnknown = 1;

        /// <summary>
        /// Decoded incoming strings, filled by onReceive and emptied by receiveStr, onConnect and
        /// clean.
        /// </summary>
        protected Queue m_queue;
        protected string m_request;
        protected byte[] m_response;

        protected int m_state;

        protected LGWebSocket m_socket;
        protected int m_error;

        public LGSocketBasePack()
        {
            m_queue = new Queue();
            m_socket = new LGWebSocket();

            m_request = null;
            m_response = null;
            m_state = stateNone;

            m_error = errorNone;
        }

        protected override bool onCreate()
        {
            if (!base.onCreate()) { return false; }

            if (!m_socket.create()) { return false; }

            // Clears previous subscriptions before the two socket events are signed.
            eventUnsignAll();

            eventSign(
                LGWebSocket.eventConnect,
                onConnect
            );
            eventSign(
                LGWebSocket.eventDisconnect,
                onDisconnect
            );

            return true;
        }

        protected override void onDestroy()
        {
            close();

            m_socket.destroy();

            base.onDestroy();
        }

        /// <summary>
        /// Allowed only from idle, lost or disconnected states. The socket is disconnected first so
        /// it is back in its idle state, which LGWebSocket.connect requires. A true result means
        /// the attempt started; the outcome arrives later through onConnect.
        /// </summary>
        public bool connect(string url)
        {
            if (m_state != stateNone &&
                m_state != stateLost &&
                m_state != stateDisconnect) { return false; }

            m_state = stateConnect;
            m_error = errorNone;

            logMsg("try to connect...");
            m_socket.disconnect();
            if (!m_socket.connect(url))
            {
                m_state = stateLost;
                m_error = errorUnknown;
                logMsg("connect error");
                return false;
            }

            return true;
        }

        /// <summary>
        /// If the socket is already idle it reconnects at once; otherwise it only disconnects it
        /// and returns true, leaving stateReconnect set so that the resulting disconnect event
        /// makes onDisconnect start the reconnection.
        /// </summary>
        public bool reconnect()
        {
            if (m_state != stateNone &&
                m_state != stateLost &&
                m_state != stateDisconnect) { return false; }

            logMsg("try to reconnect...");
            m_state = stateReconnect;
            m_error = errorNone;
            if (m_socket.isDisconnect())
            {
                if (!m_socket.reconnect())
                {
                    m_state = stateLost;
                    m_error = errorUnknown;
                    logMsg("reconnect error");
                    return false;
                }
                return true;
            }

            logMsg("reconnect failed");
            m_socket.disconnect();
            return true;
        }

        /// <summary>
        /// A failed attempt reports eventConnect with errorUnknown; a successful one resets the
        /// response buffer and drops strings queued from an earlier connection before announcing
        /// success with 0.
        /// </summary>
        protected virtual void onConnect(LGEvent e)
        {
            if  (e.isError()) {
                m_state = stateLost;
                m_error = errorUnknown;
                logMsg("connect/reconnect error");

                eventSend(eventConnect, this, m_error);
                return;
            }

            m_state = stateConnect;
            m_error = errorNone;
            logMsg("connect ok");

            // clean calls stop(), the counterpart of this call.
            start(200L);

            m_response = new byte[0];

            m_queue.Clear();

            eventSend(eventConnect, this, 0L);
        }

        /// <summary>
        /// Chooses the event by the state the pack was in: stateReconnect retries on the socket and
        /// returns if the retry starts, falling into the lost case if it does not; stateLost
        /// reports eventLost; any other state becomes stateDisconnect and reports eventDisconnect
        /// for a clean close, or eventLost when the socket event carries an error.
        /// </summary>
        protected virtual void onDisconnect(LGEvent e)
        {
            if (m_state == stateReconnect)
            {
                m_state = stateConnect;
                m_error = errorNone;

                logMsg("connection close, reconnect...");
                if (m_socket.reconnect())
                {
                    return;
                }

                logMsg("connection reconnect failed");
                m_state = stateLost;
                m_error = errorUnknown;
            }

            if (m_state == stateLost)
            {
                logMsg("connection close");
                m_state = stateLost;
                m_error = errorUnknown;
                eventSend(eventLost, this, e.m_error);
                return;
            }

            logMsg("connection lost");
            m_state = stateDisconnect;
            m_error = e.isError() ? errorUnknown : errorNone;
            if (m_error == errorNone)
            {
                eventSend(eventDisconnect, this, e.m_error);
                return;
            }

            eventSend(eventLost, this, e.m_error);
        }

        /// <summary>
        /// Fails when the socket is not connected. The string is encoded with
        /// LGCommon.stringToBytes, and loadBytes appends a trailing zero byte before the frame is
        /// written.
        /// </summary>
        public bool sendStr(string str)
        {
            if (!m_socket.isConnect()) { return false; }

            m_request = str;
            logMsg("pack sent -\n"+str);

            LGSocketData data = new LGSocketData();
            data.loadBytes(
                LGCommon.stringToBytes(str)
            );
            m_socket.write(data);

            return true;
        }

        /// <summary>
        /// Queue.Dequeue throws on an empty queue, so hasMessages must be checked first.
        /// </summary>
        public string receiveStr()
        {
            return (string) m_queue.Dequeue();
        }

        public void close()
        {
            disconnect();
        }

        /// <summary>
        /// The state is set before the socket is closed so that the resulting disconnect event is
        /// handled as a plain disconnect rather than as a reconnect or a loss.
        /// </summary>
        public void disconnect()
        {
            m_state = stateDisconnect;
            m_error = errorNone;

            logMsg("disconnect...");
            if (m_socket.isConnect()) { m_socket.disconnect(); }
        }

        public void clean()
        {
            m_state = stateNone;
            m_error = errorNone;
            m_request = null;
            m_response = null;
            stop();
            m_queue.Clear();
        }

        public bool isConnect()
        {
            return m_socket.isConnect();
        }

        public bool hasMessages()
        {
            return m_queue.Count != 0;
        }

        public bool error()
        {
            return m_error != errorNone;
        }

        /// <summary>
        /// Reads the pack's own state, unlike isConnect, which asks the socket.
        /// </summary>
        public bool isConnected()
        {
            return m_state == stateConnect;
        }

        /// <summary>
        /// Marks the pack lost before closing the socket, so onDisconnect reports eventLost.
        /// </summary>
        public void lost()
        {
            logMsg("looks like connection lost");
            m_state = stateLost;
            m_error = errorUnknown;
            m_socket.disconnect();
        }

        /// <summary>
        /// Drains all frames the socket has queued in one pass; nothing is read unless the socket
        /// is connected.
        /// </summary>
        protected override void onUpdate(long now)
        {
            if (m_socket == null) { return; }
            if (!m_socket.isConnect()) { return; }

            if (!m_socket.isAlive())
            {
                disconnect();
                return;
            }

            if (!m_socket.isRead()) { return; }

            LGSocketData data = m_socket.read();
            while (data != null)
            {
                onReceive(data.m_data);
                data = m_socket.read();
            }
        }

        /// <summary>
        /// Each frame becomes one queued string and raises one eventMessage carrying the current
        /// error code.
        /// </summary>
        protected virtual void onReceive(byte[] data)
        {
            string str = LGCommon.bytesToString(data);
            m_queue.Enqueue(str);
            logMsg("Pack received:" + str);
            eventSend(eventMessage, this, m_error);
        }
    }
}
