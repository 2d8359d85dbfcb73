/*
 * Keeps one client link to a nodejs server and tracks server requests through three queues.
 * sendServer numbers each request, indexes it and puts it on the wait queue. nextServerSend
 * batches every waiting request into one sequenced pack, sends it through LGExternalSocketPack and
 * moves the requests to the query queue. On each timer tick, onUpdate reads incoming packs and
 * matches answers to requests by index. It moves completed requests from the head of the query
 * queue to the ready queue in order, fires their callbacks or events, and sends whatever is
 * waiting. A query head left unanswered past the command timeout ends the update with a timeout or
 * lost event.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SELSALIO.Common;
using SELSALIO.Common.Sockets;
using SELSALIO.Common.Events;
using SELSALIO.Modules.Session;

namespace SELSALIO.Game
{
  // NB external connection class

  public class LGExternalConnection: LGObjectUpdate 
  {
    // errors

    public const long errorNone = 0;
    public const long errorUnknown = 1;
    public const long errorLost = 3;
    
    // events

    public const string eventLost = "/event/external/connection/lost";
    /// <summary>
    /// Raised by timeout() when the query head times out while the freeze flags are set.
    /// </summary>
    public const string eventTimeout = "/event/external/connection/user/timeout";

    public const string eventSocketConnectTry = "/event/external/connection/socket/connect/try";
    public const string eventSocketConnect = "/event/external/connection/socket/connect";
    public const string eventSocketReconnectTry = "/event/external/connection/socket/reconnect/try";
    public const string eventSocketReconnect = "/event/external/connection/socket/reconnect";
    public const string eventSocketDisconnect = "/event/external/connection/socket/disconnect";
    public const string eventSocketClose = "/event/external/connection/socket/close";
    
    // static instance

    static private LGExternalConnection s_connection = null;
    
    // general parameters

    protected LGExternalSocketPack m_socket;
    
    // server request
    
    protected Hashtable m_srvRequest;
    /// <summary>
    /// Requests accepted by sendServer but not yet packed and sent.
    /// </summary>
    protected Queue m_srvRequestWait;
    /// <summary>
    /// Sent requests awaiting an answer, in send order; only the head is checked for timeout.
    /// </summary>
    protected Queue m_srvRequestQuery;
    /// <summary>
    /// Completed requests waiting for their callback or event on the next onUpdate.
    /// </summary>
    protected Queue m_srvRequestReady;
    /// <summary>
    /// Id counter shared by sendServer, httpSendCmd and cmdServer, so ids handed out by these paths
    /// keep rising.
    /// </summary>
    protected int m_srvRequestCount;

    // user
    
    protected int m_seq;
    /// <summary>
    /// Set to now on each tick where the inherited m_timeLastPeriod exceeds m_freezeTimeout; starts
    /// at 0.
    /// </summary>
    protected long m_freezeTime;
    protected long m_freezeTimeout;
    /// <summary>
    /// Length of the window after m_freezeTime during which the link counts as frozen.
    /// </summary>
    protected long m_freezePeriod;
    protected long m_requestTimeout;
    /// <summary>
    /// Age at which an unanswered query head is treated as timed out, measured by
    /// LGExternalRequest.timeout.
    /// </summary>
    protected long m_commandTimeout;
    protected long m_pingTime;
    protected long m_pingTimeout;
    protected string m_handle;
    
    // constructor
    
    public LGExternalConnection(string handle)
    {
      m_srvRequest = new Hashtable();
      m_srvRequestWait = new Queue();
      m_srvRequestQuery = new Queue();
      m_srvRequestReady = new Queue();
      m_srvRequestCount = 0;

      m_seq = 0;
      m_freezeTimeout = 10000;
      m_freezePeriod = 2500;
      m_freezeTime = 0;
      m_requestTimeout = 50000;
      m_commandTimeout = 35000;
      m_handle = handle;
     
      // Each constructed connection overwrites the static instance.
      s_connection = this;
      
      // onTimer calls update() on each scheduled tick of this event.
      eventSign("external_connection_timer", onTimer);
      eventSchedule("external_connection_timer", 0, 100, 100, this);
    }

    protected override void onDestroy()
    {
      // Drops the timer and event subscriptions before destroying the socket pack.
      eventUnsignAll();
      eventUnscheduleAll();

      if (m_socket != null) m_socket.destroy();
    }

    // timer

    protected void onTimer(LGEvent data)
    {
      // check request

      update();
    }
    
    // NB socket

    public void socketOpen(string url = null)
    {
      // isConnect asks the websocket whether it is open, while isConnected is true in
      // stateConnect, which also covers a connect still in progress; in either case no second
      // socket is opened.
      if (m_socket != null && m_socket.isConnect()) return;
      if (m_socket != null && m_socket.isConnected()) return; // try to connect 
      
      // nodejs connect

      m_socket = new LGExternalSocketPack();
      if (!m_socket.create()) 
      {
        logMsg("nodejs socket create error"); 
        return;
      }
      eventSign("/event/external/socketpack/connect", onSocketConnect);
      eventSign("/event/external/socketpack/disconnect", onSocketDisconnect);
      eventSign("/event/external/socketpack/lost", onSocketLost);
      
      if (!m_socket.connect(this, url != null ? url : "wss://" + LGSession.getUrlNodejs() + m_handle + "/")) 
      {
        logMsg("nodejs socket connect error"); 
        return;
      }
    }
    protected void onSocketConnect(LGEvent e)
    {
      if (e.m_error != 0) 
      {
        // Failures are reported as errorUnknown + 10000, which is 10001.
        eventSend(eventSocketConnect, this, errorUnknown + 10000);
        return;
      }

      eventSend(eventSocketConnect, this, errorNone);
    }
    protected void onSocketDisconnect(LGEvent e)
    {     
      // write pack to handle

      logMsg("socket disconnect");
    }
    protected void onSocketLost(LGEvent e)
    {     
      // lost pack to handle
      
      logMsg("socket lost"); 
    }
    public void socketClose()
    {
      if (m_socket != null)
      {
        m_socket.destroy(); // NB disconnect
        m_socket = null;
      }

      logMsg("nodejs socket close ok"); 
      eventSend(eventSocketClose, this, 0);
    }
    
    // request

    // NB send command to server 

    public bool sendServer(string path, LGData data, object receiver, System.Action<LGEvent> method)
    {
      // Plain commands go out as cmd_cts requests.
      return sendServer("cmd_cts", path, data, receiver, method);
    }
    public bool sendServer(string type, string path, LGData data, object receiver, System.Action<LGEvent> method)
    {
      LGExternalRequest r = LGExternalRequest.lgRequest(type, path, data);
      // The callback receives the request as its data through LGExternalRequest.cb.
      r.cb(LGCallback.lgCallback(receiver, method));
      return sendServer(r);
    }
    public bool sendServer(LGExternalRequest r, bool now = true)
    {
      // The request is indexed by m_index so an incoming answer can find it in onServerRecv.
      r.m_id = ++m_srvRequestCount;
      m_srvRequest[r.m_index] = r;
      m_srvRequestWait.Enqueue(r);

      if (now) 
      {
        // nextServerSend empties the whole wait queue into one pack, so this loop runs at most
        // once; with now false the request goes out on the next onUpdate.
        while (m_srvRequestWait.Count > 0)
          if (!nextServerSend()) break;
      }
      return true;
    }
    public bool httpSendCmd(string path, LGData data, System.Action<LGEvent> cb)
    {
      // Wraps the caller's child nodes in a cmd_cts element with an id from the shared counter;
      // attributes of data are not copied.
      LGData newData = LGData.lgData("cmd_cts");
      newData.attrAddInt("id", ++m_srvRequestCount);
      newData.attrAddStr("path", path);
      for (int i = 0; i < data.nodeCount(); i++) newData.nodeAdd(data.node(i));

      string url = "https://nodeproxy.example/" + m_handle + "/";
      Debug.Log("httpSendCmd url=" + url);
      Debug.Log("httpSendCmd cmdData=" + newData.toString());
      LGApplication.app().session().httpSend(url, newData, cb);
      return true;
    }
    public bool httpSend(LGData data, System.Action<LGEvent> cb)
    {
      string url = "https://" + LGSession.getUrlNodejs() + m_handle + "/";
      LGApplication.app().session().httpSend(url, data, cb);
      return true;
    }
    
    // NB send string to handle (sync)
    
    public void sendStr(string str)
    {
      m_socket.sendStr(str);
    }

    // NB clean

    protected void clean()
    {
      // Drops pending queries only; the wait and ready queues and the request table keep their
      // entries.
      m_srvRequestQuery.Clear();
    }
    
    // update

    protected override void onUpdate(long now) 
    {
      // NB socket update

      if (m_socket != null) m_socket.update();

      // NB period
            
      bool lost = m_timeLastPeriod > m_freezeTimeout ? true : false;
      // When the inherited m_timeLastPeriod exceeds m_freezeTimeout (10000), the freeze window
      // restarts at now.
      if (lost) m_freezeTime = now;
      
      // freeze stays true for m_freezePeriod after that mark: with m_freezeTime 1000 and now 3000,
      // 2000 < 2500 gives true; at now 3600 it is false.
      bool freeze = now - m_freezeTime < m_freezePeriod ? true : false;

      // NB receive pack

      if (this.isConnect())
      {
        // Only requests named cmd_cts, cmd_stc, msg_cts or msg_stc are handled; data and other
        // names in a pack are skipped.
        while (m_socket.hasMessages())
        {
          LGExternalPack p = m_socket.receive();
          if (p == null) continue;
          
          for (int i = 0; i < p.requestCount(); i++)
          {
            LGExternalRequest r = p.request(i);
            if (r.isServer()) this.onServerRecv(LGEvent.lgEvent("", r.error(), this, r));
          }
        }
      }
      
      // NB check server request

      while (m_srvRequestQuery.Count > 0)
      {
        // Only the head is examined, so results are delivered in send order and one slow request
        // holds back later completed ones.
        LGExternalRequest r = (LGExternalRequest)m_srvRequestQuery.Peek();
        if (!r.complete())
        {
          // NB check request timeout
          
          if (r.timeout(now) >= m_commandTimeout)
          {
            logMsg("timeout server " + r.path()); 
            
            // A timeout during or just after a freeze is reported as a user timeout, otherwise as
            // a lost link; either way the rest of this update, sending included, is skipped.
            if (lost || freeze) 
            {
              this.timeout(true);
              return;
            }
            else 
            {
              this.lost(10006);
              return;
            }
          }

          break;
        }
        
        m_srvRequestQuery.Dequeue();
        m_srvRequestReady.Enqueue(r);
      }

      // NB send answers

      while(m_srvRequestReady.Count > 0) 
      {
        LGExternalRequest r = (LGExternalRequest)m_srvRequestReady.Dequeue();
        // Once removed from the table, a later answer with the same index reaches onServerMsg as
        // null and is only logged.
        m_srvRequest.Remove(r.m_index);

        if (r.cb() == null)
        {
          // Without a callback, the result is broadcast on the request path plus /ex, e.g.
          // /game/turn becomes /game/turn/ex, with the error code as the value.
          eventSend(r.path() + "/ex", r, r.error());
        }
        else 
        {
          r.cb().execute(LGEvent.lgEvent("", r.error(), this, r));
        }
      }

      // NB send requests

      while (m_srvRequestWait.Count > 0) 
      {
        if (!nextServerSend()) break;
      }
    }

    // NB wait -> query

    protected bool nextServerSend()
    {
      if (m_srvRequestWait.Count < 1) return false;

      // NB send all wait request

      LGExternalPack p = null;
      while(m_srvRequestWait.Count > 0) 
      {
        LGExternalRequest r = (LGExternalRequest)m_srvRequestWait.Dequeue();
        if (r == null) continue;

        // The pack and its seq are created only when a non-null request is found.
        if (p == null) p = LGExternalPack.lgPack(this, this.seq(true));
        // Requests move to the query queue before the socket check below, so with no socket they
        // stay pending until the command timeout.
        r.m_timeCmd = LGCommon.now();
        m_srvRequestQuery.Enqueue(r);
        p.requestAdd(r);
      }

      if (p == null) return false;
      if (p.requestCount() < 1) return false;

      if (m_socket == null) return false;

      return m_socket.send(p);
    }

    // NB lost

    public bool lost(long error)
    {
      logMsg("external is lost", "red");

      eventSend(eventLost, this, 10006);
      return true;
    }
    public bool timeout(bool freeze)
    {
      // freeze only changes the log text; eventTimeout is raised the same way.
      if (freeze) logMsg("user is freezed", "red");
      else logMsg("user is timeouted", "red");

      eventSend(eventTimeout, this, 0);
      return true;
    }

    // NB on server command

    protected void onServerRecv(LGEvent e)
    {
      Debug.Log("onServerRecv");
      LGExternalRequest r = (LGExternalRequest)e.m_data;
      // Server-initiated commands are stamped as sent and answered at once, then handled by
      // onServerCmd.
      if (r.isCmd()) {
        r.m_timeCmd = r.m_timeMsg = LGCommon.now();
        onServerCmd(r);
      } else if (r.isMsg()) {
        // Answers are matched to the waiting request by index; an unknown index is passed on as
        // null and only logged.
        LGExternalRequest q = (LGExternalRequest)m_srvRequest[r.m_index]; // NB find by index
        if (q == null) { onServerMsg(null); return; }
        q.msgSet(r.msg()); // NB set msg to request

        q.m_timeMsg = LGCommon.now();
        onServerMsg(q);
      }
    }
    protected void onServerCmd(LGExternalRequest r)
    {
      if (r == null) 
      {
        logMsg("server command failed - invalid server request");
        this.lost(errorUnknown);
        return;
      }

      // turn_make_test commands get a callback; all others have none, so onUpdate broadcasts them
      // as path plus /ex events.
      if (r.path().Contains("turn_make_test")) {
        r.cb(LGCallback.lgCallback(this, onTurnMakeTest));
      } else {
        r.cb(null);
      }
       
      // Server commands skip the query queue and go straight to ready, so pending client requests
      // do not hold them back.
      r.complete(true);
      m_srvRequestReady.Enqueue(r);
    }
    protected void onTurnMakeTest(LGEvent e) 
    {
      Debug.Log("onTurnMakeTest");
    }
    protected void onServerMsg(LGExternalRequest r)
    {
      if (r == null) 
      {
        logMsg("nodejs server answer failed - invalid server answer");
        return;
      }
      
      r.complete(true);

      // client request ready

      while (m_srvRequestQuery.Count > 0)
      {
        // Completed requests move from the head in order: with 1, 2 and 3 queued and 2 answered
        // first, nothing moves until 1 completes, then 1 and 2 move together.
        LGExternalRequest q = (LGExternalRequest)m_srvRequestQuery.Peek();
        if (!q.complete()) break;
        
        m_srvRequestQuery.Dequeue();
        m_srvRequestReady.Enqueue(q);
      }
    }

    // NB user

    public int seq(bool next = false)
    {
      // Pre-increment: the first pack built by nextServerSend gets seq 1.
      return next ? ++m_seq : m_seq;
    }
    public string hsh()
    {
      return LGApplication.app().session().hsh();
    }
    public string sid()
    {
      return LGApplication.app().session().sid();
    }
    public string key()
    {
      return LGApplication.app().session().key();
    }

    // NB properties
    
    public bool isConnect()
    {
      if (m_socket == null) return false;
      return m_socket.isConnect();
    }

    // NB commands

    public int cmdServer(bool next = false)
    {
      // Shares m_srvRequestCount with sendServer, so ids assigned in LGExternalPack.requestAdd
      // continue the same series.
      return next ? ++m_srvRequestCount : m_srvRequestCount;
    }
  }
}
