/*
 * Wraps one LGExternalWebSocket with a small state machine and a framing layer for packs. connect
 * and reconnect are allowed only from the none, lost or disconnected states. Websocket events,
 * filtered by sender id, move the state and are re-raised as connect, disconnect or lost events
 * for LGExternalConnection. Once connected, a timer drives onUpdate, which reads incoming chunks
 * into a byte buffer. onReceive splits that buffer into pack elements and queues them as
 * LGExternalPack objects for receive(). Outgoing packs go through send, which serializes them with
 * the key learned from the server.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SELSALIO.Common;
using SELSALIO.Common.Sockets;
using SELSALIO.Common.Events;

namespace SELSALIO.Game
{
  // socket pack class

  public class LGExternalSocketPack: LGObjectUpdate
  {
    // states

    public const int stateNone = 0;
    /// <summary>
    /// Set both while a connect is in progress and after it succeeds; isConnected reports this
    /// state.
    /// </summary>
    public const int stateConnect = 1;
    public const int stateBind = 2;
    public const int stateRun = 3;
    public const int stateLost = 4;
    public const int stateDisconnect = 5;
    public const int stateReconnect = 6;

    // error

    public const int errorNone = 0;
    public const int errorUnknown = 1;

    // events
    public const string eventConnect = "/event/external/socketpack/connect";
    public const string eventDisconnect = "/event/external/socketpack/disconnect";
    public const string eventLost = "/event/external/socketpack/lost";
    public const string eventMessage = "/event/external/socketpack/message";
    public const string eventPackSend = "/event/external/socketpack/send";
    
    // members
    
    protected Queue m_queue;
    protected string m_request;
    /// <summary>
    /// Received bytes not yet parsed, which may hold part of a pack or several packs.
    /// </summary>
    protected byte[] m_response;
    
    protected int m_state;
    protected LGExternalWebSocket m_socket;
    protected LGExternalConnection m_connection;

    protected int m_error;
    /// <summary>
    /// Key read from the first received pack that carries a key attribute; it is then added to
    /// every pack sent.
    /// </summary>
    protected string m_key;

    // constructor

    public LGExternalSocketPack(): base()
    {
      m_queue = new Queue();
      m_socket = new LGExternalWebSocket();
      m_request = null;
      m_response = null;
      m_connection = null;
      m_key = null;
      
      m_state = stateNone;
      m_error = errorNone;
    }

    // events

    protected override bool onCreate()
    {
      if (!base.onCreate()) return false;
      if (!m_socket.create()) return false;
      
      // Clearing old subscriptions first means a repeated create does not handle each socket event
      // twice.
      eventUnsignAll();
      eventSign("/event/external/socket/connect", onConnect);
      eventSign("/event/external/socket/disconnect", onDisconnect);

      return true;
    }
    protected override void onDestroy()
    {
      this.close();
      m_socket.destroy();
      base.onDestroy();
    }

    // NB handle connect/reconnect method
    // NB handle disconnect/lost method

    public bool connect(LGExternalConnection connection, string url)
    {
      // NB check socket

      if (m_state != stateNone && m_state != stateLost && m_state != stateDisconnect) return false;
      
      // connect to nodejs

      m_connection = connection;
      m_state = stateConnect;
      m_error = errorNone;

      logMsg("try to connect...");
      
      // The websocket is disconnected first so connect starts from a closed socket.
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
    public bool reconnect()
    {
      // NB check socket
      
      if (m_state != stateNone && m_state != stateLost && m_state != stateDisconnect) return false;

      // reconnect to nodejs

      logMsg("try to reconnect...");
      
      m_state = stateReconnect;
      m_error = errorNone;

      // If the websocket is still open, it is disconnected instead, and onDisconnect, seeing
      // stateReconnect, starts the reconnect.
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

    protected virtual void onDisconnect(LGEvent e)
    {
      // Socket events are subscribed by path, so events from other websockets are ignored by
      // comparing unique ids.
      if ((e.m_sender as LGObject).uniqueId() != m_socket.uniqueId()) return;
      
      // NB disconnect/reconnect process

      if (m_state == stateReconnect)
      {
        // NB try to reconnect

        m_state = stateConnect;
        m_error = errorNone;

        logMsg("connection close, reconnect...");
      
        // On a failed reconnect the state falls to lost, and the branch below raises eventLost.
        if (m_socket.reconnect()) return;

        logMsg("connection reconnect failed");
        m_state = stateLost;
        m_error = errorUnknown;
      }
      
      if (m_state == stateLost)
      {
        logMsg("connection close");
        
        // NB lost event

        m_state = stateLost;
        m_error = e.isError() ? errorUnknown : errorUnknown;
        eventSend(eventLost, this, e.m_error);
        return;
      }

      // Any other state ends here, including a close started by disconnect(): a clean close raises
      // eventDisconnect and an error close raises eventLost.
      logMsg("connection lost");
      
      // NB disconnect event

      m_state = stateDisconnect;
      m_error = e.isError() ? errorUnknown : errorNone;
      if (m_error == errorNone)
      {
        eventSend(eventDisconnect, this, e.m_error);
        return;
      }

      eventSend(eventLost, this, e.m_error);
    }

    // sending

    public bool sendStr(string str)
    {
      if (!m_socket.isConnect()) return false;

      m_request = str; // NB store request
      logMsg("pack sent -\n" + str);

      // eventPackSend carries the sent string as its sender.
      eventSend(eventPackSend, str, 0);

      // pack message and sendStr
      var data = new LGSocketData();
      data.loadBytes(LGCommon.stringToBytes(str));
      
      m_socket.write(data);
      
      return true;
    }
    public string receiveStr()
    {
      return (string)m_queue.Dequeue();
    }

    public void close()
    {
      this.disconnect();
    }
    public void disconnect()
    {
      // NB wait for disconnect completed

      m_state = stateDisconnect;
      m_error = errorNone;

      logMsg("disconnect...");

      // The state is already stateDisconnect, so the close event from this call takes the
      // disconnect branch of onDisconnect.
      if (m_socket.isConnect()) m_socket.disconnect();
    }
    public void clean()
    {
      m_state = stateNone;
      m_error = errorNone;

      m_request = null;
      m_response = null;
      m_key = null;

      this.stop(); // stop timer 
      m_queue.Clear();
    }

    // properties
    
    public bool isConnect()
    {
      return m_socket.isConnect();
    }
    public bool hasMessages()
    {
      return m_queue.Count == 0 ? false : true;
    }
    public bool error()
    {
      return m_error == errorNone ? false : true;
    }
    public bool isConnected()
    {
      return m_state == stateConnect;
    }
    public void lost()
    {
      logMsg("looks like connection lost");
      // With the state at lost, the disconnect below makes onDisconnect raise eventLost.
      m_state = stateLost;
      m_error = errorUnknown;

      m_socket.disconnect();
    }

    // timer & socket read

    protected override void onUpdate(long now)
    {
      if (m_socket == null) return;
      if (!m_socket.isConnect()) return;
      // A socket that is open but no longer alive is closed through disconnect.
      if (!m_socket.isAlive()) 
      {
        this.disconnect();
        return;
      }
      if (!m_socket.isRead()) return;
        
      // check receive
      
      LGSocketData data = m_socket.read();
      // Every available chunk is read on this tick.
      while(data != null)
      {
        this.onReceive(data.m_data);
        data = m_socket.read();
      }
    }

    // read method

    protected void onConnect(LGEvent e)
    {
      if ((e.m_sender as LGObject).uniqueId() != m_socket.uniqueId()) return;
      if (e.isError())
      {
        m_state = stateLost;
        m_error = errorUnknown;
        logMsg("connect/reconnect error");

        eventSend(eventConnect, this, m_error);
      }
      else
      {
        m_state = stateConnect;
        m_error = errorNone;
        logMsg("connect ok");

        this.start(1); // NB timer

        // pack reader

        m_response = new byte[0];
        // The buffer and queue are reset, so nothing left from an earlier connection is parsed or
        // delivered.
        m_queue.Clear();

        // response

        eventSend(eventConnect, this, errorNone);
      }
    }

    // NB server data command

    public bool send(LGExternalPack pack)
    {
      if (!m_socket.isConnect()) return false;
      
      byte[] data = null;
      // Fails for an empty pack; the key, once received, is added as an attribute.
      if (!pack.toSocket(out data, m_key)) return false;

      string str = LGCommon.bytesToString(data);
      
      m_request = str;
      logMsg("pack sent: " + str.Length.ToString() + "b", "yellow");
      logMsg("pack sent:" + str);
      
      eventSend(eventPackSend, str, 0);
      
      var newdata = new LGSocketData();
      newdata.loadBytes(data);
      
      m_socket.write(newdata);
      return true;
    }
    public LGExternalPack receive()
    {
      // Queue.Dequeue throws on an empty queue, so callers check hasMessages first, as
      // LGExternalConnection.onUpdate does.
      return (LGExternalPack)m_queue.Dequeue();
    }
    protected void onReceive(byte[] data)
    {
      string str = LGCommon.bytesToString(data);
      
      // NB revert pack within huge data

      int pos = m_response.Length;
      // New bytes are appended, since one read may carry part of a pack or several packs.
      System.Array.Resize(ref m_response, m_response.Length + data.Length);
      data.CopyTo(m_response, pos);
      str = LGCommon.bytesToString(m_response);

      // loop for parsing
      
      while (m_response.Length > 21)
      {
        // check packet invalid

        if (str.Substring(0,5) != "<pack")
        {
          logMsg("pack is invalid");
          this.lost();
          return;
        }
        
        // NB read length pack

        int packLength = LGCommon.stringToInt(str.Substring(11,8));
        
        // The length is read at offset 11, the value of the first attribute len as toSocket writes
        // it; the 21-byte loop limit keeps both substrings inside the buffer, and an incomplete
        // pack waits for more data.
        if (m_response.Length < packLength) 
        {
          return;
        }

        // NB save content

        str = LGCommon.bytesToString(m_response, packLength);

        // import data

        LGData xml = LGData.lgDataFromString(str);
        if (xml == null)
        {
          logMsg("pack is not xml " + str);
          this.lost();
          return;
        }

        // NB get key

        if (m_key == null && xml.isAttr("key")) m_key = xml.attrStr("key");

        // enqueue

        if (m_state == stateConnect)
        {
          // Packs are queued only in stateConnect; in other states they are parsed and dropped.
          LGExternalPack pack = LGExternalPack.lgPack(m_connection, xml);
          m_queue.Enqueue(pack);
        }
        
        // check response too long

        if (m_response.Length - 1 > packLength)
        {
          // One byte after each pack is skipped as a separator: with 120 buffered bytes and
          // packLength 100, restLength is 19 and bytes 101 to 119 move to the front.
          int restLength = m_response.Length - packLength - 1;
          System.Array.Copy(m_response, packLength + 1, m_response, 0, restLength); // NB shif on one character
          System.Array.Resize(ref m_response, restLength);
        }
        else 
        {
          // A buffer of exactly packLength or packLength + 1 bytes is emptied.
          m_response = new byte[0];
        }
        str = LGCommon.bytesToString(m_response);
      }
    }
  }
}
