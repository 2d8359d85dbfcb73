/*
 * Holds one request or answer of the external protocol. It keeps the name, path and id, the
 * command and answer as LGData trees, an error code, a completion flag, a callback, and send and
 * answer timestamps. The lgRequest helpers build it from a name, a path and optional data, or
 * parse it from a received node, where the name decides whether the node becomes the command or
 * the answer. LGExternalConnection then sets the callback, stamps the times and marks it complete
 * after msgSet stores the matching answer.
 */
using System;
using System.Xml.Serialization;
using SELSALIO.Common;
using SELSALIO.Common.Events;

namespace SELSALIO.Game
{
  // NB client request class

  public class LGExternalRequest: VELDETOObject 
  {
    // error
    
    protected LGCallback m_cb;
    protected int m_error;

    // request
    // NB name = cmd_cts, cmd_stc, msg_cts, msg_stc, data

    protected string m_name;
    protected string m_path;
    protected LGData m_cmd;
    protected LGData m_msg;

    // NB string version

    protected string m_cmdStr;
    protected string m_msgStr;

    // flags

    protected bool m_complete;
    public long m_timeCmd;
    public long m_timeMsg;

    // NB helper/construct

    static public LGExternalRequest lgRequest(string name, string path, string data)
    {
      return new LGExternalRequest(0, name, path, data);
    }
    static public LGExternalRequest lgRequest(LGData data)
    {
      return new LGExternalRequest(0, data);
    }
    static public LGExternalRequest lgRequest(string name, string path)
    {
      return new LGExternalRequest(0, name, path, null, null);
    }
    static public LGExternalRequest lgRequest(string name, string path, LGData cmd)
    {
      return new LGExternalRequest(0, name, path, cmd, null);
    }
    static public LGExternalRequest lgRequest(string name, string path, LGData cmd, LGData msg)
    {
      return new LGExternalRequest(0, name, path, cmd, msg);
    }
		
    // helper protocol
    
    protected LGExternalRequest(int id, string name, string path, string data)
    {
      // command

      m_cb = null;

      m_id = id;
      m_error = 0;
      m_name = name;
      m_path = path;
      m_cmd = null;
      m_msg = null;
      // This form keeps only the raw string; m_cmd stays null, so cmd() returns null for it.
      m_cmdStr = data;
      m_msgStr = null;
      m_complete = false;
      m_timeCmd = 0;
      m_timeMsg = 0;
    }
    
    // construct
	
		protected LGExternalRequest(int id, string name, string path, LGData cmd, LGData msg)
    {
      // command

      m_cb = null;

      m_id = id;
      m_error = 0;
      m_name = name;
      m_path = path;
      m_cmd = null;
      m_msg = null;
      m_cmdStr = null;
      m_msgStr = null;
      m_complete = false;
      m_timeCmd = 0;
      m_timeMsg = 0;

      // default data command

      if (cmd == null)
      {
        // The command is rebuilt under the request's own name with id and path attributes; from a
        // given cmd only child nodes are copied, not its name or attributes.
        m_cmd = LGData.lgData(m_name);
        m_cmd.attrAddInt("id", m_id);
        m_cmd.attrAddStr("path", m_path);
      }
      else 
      {
        m_cmd = LGData.lgData(m_name);
        m_cmd.attrAddInt("id", m_id);
        m_cmd.attrAddStr("path", m_path);
        for (int i = 0; i < cmd.nodeCount(); i++)
          m_cmd.nodeAdd(cmd.node(i));
      }
      
      m_msg = msg;
      // A request built with its answer is complete at once and takes the answer's error unless
      // one is already set.
      if (m_msg != null) 
      {
        m_complete = true;
        if (!isError() && m_msg.isError())
        {
          m_error = m_msg.error();
          return;
        }
      }
      else 
      {
        m_complete = false;
      }
		}
		protected LGExternalRequest(int id, LGData data)
    {
      if (data == null) throw new System.Exception("LGExternalRequest has no data");
      
      // command

      m_cb = null;

      m_id = id;
      m_error = data.attrInt("error");
      m_name = data.name();
      m_path = data.attrStr("path");
      m_cmd = null;
      m_msg = null;
      m_cmdStr = null;
      m_msgStr = null;
      m_complete = false;
      m_timeCmd = 0;
      m_timeMsg = 0;
      
      // NB check id

      if (data.isAttr("id")) m_id = data.attrInt("id");
      
      // request or answer

      if (this.isCmd())
      {
        // Command names (cmd* or data) rebuild the command from the node's children; any other
        // name is treated as an answer.
        m_cmd = LGData.lgData(m_name);
        m_cmd.attrAddInt("id", m_id);
        m_cmd.attrAddStr("path", m_path);
        for (int i = 0; i < data.nodeCount(); i++)
          m_cmd.nodeAdd(data.node(i));

        return;
      }
      
      // answer

      if (!isError() && data.isError()) m_error = data.error();

      // The answer copy always carries id and error attributes, and a path only when the node had
      // one.
      m_msg = LGData.lgData(m_name);
      m_msg.attrAddInt("id", m_id);
      if (m_path != null) m_msg.attrAddStr("path", m_path);
      m_msg.attrAddInt("error", m_error);
      for (int i = 0; i < data.nodeCount(); i++)
        m_msg.nodeAdd(data.node(i));
    }

    // events

    protected override void onIndexChange() 
    {
      // Rewrites the id attribute of both trees from m_id, adding it where absent.
      if (m_cmd != null)
      {
        if (m_cmd.isAttr("id")) m_cmd.attrSet("id", m_id);
        else m_cmd.attrAdd("id", m_id);
      }
      if (m_msg != null)
      {
        if (m_msg.isAttr("id")) m_msg.attrSet("id", m_id);
        else m_msg.attrAdd("id", m_id);
      }
    }

    // commands

    public bool isOk()
    {
      return m_error == 0;
    }
    public bool isError()
    {
      return m_error != 0;
    }
    public int error()
    {
      return m_error;
    }
    public void error(int error)
    {
      m_error = error;
    }
    public long timeout(long now)
    {
      // Zero until m_timeCmd is stamped, so unsent requests never count as timed out; otherwise it
      // is the elapsed time in the units of the given now.
      return m_timeCmd < 1 ? 0 : now - m_timeCmd;
    }
    public LGCallback cb()
    {
      return m_cb;
    }
    public void cb(LGCallback cb)
    {
      m_cb = cb;
      // The callback's data points back at this request, so the handler can read its answer and
      // error.
      if (m_cb != null) m_cb.m_data = this;
    }
		public bool complete()
    {
      return m_complete;
    }
		public void complete(bool complete)
    {
      m_complete = complete;
    }
		public bool isServer()
    {
      // data counts as a command in isCmd but not as a server request here.
      return m_name == "cmd_cts" || m_name == "cmd_stc" || m_name == "msg_cts" || m_name == "msg_stc";
    }
    public bool isScript()
    {
      return m_name == "data";
    }
		public bool isCmd()
    {
      return m_name.StartsWith("cmd", StringComparison.Ordinal) || m_name == "data"; 
    }
    public bool isMsg()
    {
      return m_name.StartsWith("msg", StringComparison.Ordinal) || m_name == "ok" || m_name == "error"; 
    }
		public string name()
    {
      return m_name;
    }
		public string path()
    {
      return m_path;
    }
    public string cmdStr()
    {
      return m_cmdStr;
    }
    public string msgStr()
    {
      return m_msgStr;
    }
    public bool cmdStrSet(string cmdStr)
    {
      m_cmdStr = cmdStr;
      return true;
    }
    public bool msgStrSet(string msgStr)
    {
      m_msgStr = msgStr;
      return true;
    }
    public LGData cmd()
    {
      return m_cmd;
    }
		public LGData msg()
    {
      return m_msg;
    }
    public bool cmdSet(LGData cmd)
    {
      // Takes id, name and path from the given tree and stores that tree itself as the command.
      m_id = cmd.attrInt("id");
      m_name = cmd.name();
      m_path = cmd.attrStr("path");
      m_cmd = cmd;
      return true;
    }
    public bool msgSet(LGData msg)
    {
      // An answer named error takes its code attribute; otherwise a child error node gives its
      // code, or 1 without one, e.g. <ok><error/></ok> yields 1; with neither, the error resets to
      // 0.
      m_error = msg.isName("error") ? msg.attrInt("code") : 0;
      if (m_error == 0) {
        LGData node = msg.node("error");
        if (node != null) {
          m_error = node.isAttr("code") ? node.attrInt("code") : 1;
        }
      }
      m_msg = msg;
      return true;
    }
  }
}
