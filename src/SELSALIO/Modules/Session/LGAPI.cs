/*
 * Implements the session protocol layer. Server notifications update session state, requests are
 * wrapped in signed packs, and packs travel over a socket as length-prefixed XML. The LGSession
 * handlers act only while the session is open with no path in progress, and they turn a failed
 * notification into lost(). LGSessionPack collects LGSessionRequest objects and numbers their
 * commands from the session counters. It serialises them with len, seq, hsh and sgn, either as one
 * XML pack for the socket or as one command body plus headers for HTTP. LGSocketPack binds after
 * connecting, sends packs, and cuts the incoming byte stream into packs that it queues for
 * receive().
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Networking;

using BestHTTP;

using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Common.Sockets;
using SELSALIO.Models;


namespace SELSALIO.Modules.Session
{
	public partial class LGSession : LGObjectUpdate
	{
		/// <summary>
		/// バランスのイベント通知
		/// </summary>
		protected void onBalanceUpdate(LGEvent e)
		{
			// Each handler below uses this guard: a notification is ignored unless the state
			// machine is at m_stOpen and no path is current.
			if(!m_state.stateIsCurrent(m_stOpen) || m_state.pathCurrent() != null)
				return;
			logMsg("balance update notification");
			
			LGSessionRequest request = (LGSessionRequest)e.m_data;
			long before = m_balance;
			if(request.isOk())
			{
				// The balance arrives encoded and is decoded with the session key m_key.
				m_balance = LGCommon.balanceDecode(request.cmd().attrStr("user.balance"), m_key);
				logMsg("balance = "+m_balance);
			}
			else
			{
				lost();
				return;
			}
			
			eventSend(eventBalance, this, request.error());
			// The sender is this only when the balance rose; an unchanged or lower balance sends
			// null. For example, before 100 and after 80 gives -20, so null is sent.
			eventSend(eventBalance2, ((m_balance-before)>0)?this:null, request.error()); //減算時はnullにして送信
		}

		/// <summary>
		/// ステータスのイベント通知
		/// </summary>
		protected void onStatusUpdate(LGEvent e)
		{
			if(!m_state.stateIsCurrent(m_stOpen) || m_state.pathCurrent() != null)
				return;
			logMsg("status update notification");
			
			LGSessionRequest request = (LGSessionRequest)e.m_data;
			if(request.isOk())
			{
				LGData data = request.cmd().node("status");
				VELDETOUser me = VELDETOUser.lgMe();
				string statusCode = data.attrStr("code");
				int statusId = data.attrInt("id");
				// Either branch stores the numeric id from the status node, and that value is then
				// copied to the current user.
				if( statusId == me.statusIdFromName(statusCode) )
					m_status = me.statusIdFromName(statusCode);
				else
					m_status = statusId;
				me.m_status = m_status;
			}
			else
			{
				lost();
				return;
			}
			
			eventSend(eventStatus, this, request.error());
		}

		/// <summary>
		/// レートのイベント通知
		/// </summary>
		protected void onRatingUpdate(LGEvent e)
		{
			if(!m_state.stateIsCurrent(m_stOpen) || m_state.pathCurrent() != null)
				return;
			logMsg("rating update notification");

			LGSessionRequest request = (LGSessionRequest)e.m_data;
			if(request.isOk())
			{
				LGData data = request.cmd().node("user");
				// The user node goes to the shared user stat object, which updates itself from it.
				VELDETOUserStat.lgStat().update(data);
			}
			else
			{
				lost();
				return;
			}
			
			eventSend(eventRating, this, request.error());
		}
		
		/// <summary>
		/// トップページのイベント通知
		/// </summary>
		protected void onTopUpdate(LGEvent e)
		{
			// Unlike the other handlers, this one has no open-state guard and sends no event; a
			// failed request only reports lost().
			if(!((LGSessionRequest)e.m_data).isOk())
				lost();
			return;
		}

		/// <summary>
		/// アバターのリフレッシュイベント通知.
		/// </summary>
		protected void onAvatarRefresh(LGEvent e)
		{
			if(!m_state.stateIsCurrent(m_stOpen) || m_state.pathCurrent() != null)
				return;
			logMsg("avatar refresh notification", "blue");

			LGSessionRequest request = (LGSessionRequest)e.m_data;
			// The avatar changes only when the command carries that attribute. The refresh event
			// is still sent whenever the guard passes, with the request's error code.
			if(request.cmd().isAttr("ok.user.avatar"))
			{
				int setAvatar = request.cmd().attrInt("ok.user.avatar");
				VELDETOUser me = VELDETOUser.lgMe();
				m_avatar = setAvatar;
				me.m_avatar = m_avatar;
			}
			eventSend(eventAvatarRefresh, this, request.error());
		}

		/// <summary>
		/// ユーザのBAN/UNBANイベントを通知
		/// </summary>
		protected void onBan(LGEvent e)
		{
			if(!m_state.stateIsCurrent(m_stOpen) || m_state.pathCurrent() != null)
				return;
			logMsg("user ban/unban notification");

			// isError is the negation of isOk, so this is the same failure test the other handlers
			// use.
			if(((LGSessionRequest)e.m_data).isError())
			{
				lost();
				return;
			}
			
			ban();
		}

		/// <summary>
		/// ユーザのBLOCK/UNBLOCKイベントを通知
		/// </summary>
		protected void onBlock(LGEvent e)
		{
			if(!m_state.stateIsCurrent(m_stOpen) || m_state.pathCurrent() != null)
				return;
			logMsg("user block/unblock notification");
			
			if(!((LGSessionRequest)e.m_data).isOk())
			{
				lost();
				return;
			}

			block();
		}
		
		/// <summary>
		/// セッションのKILLイベントを通知
		/// </summary>
		protected void onKill(LGEvent e)
		{
			if(!m_state.stateIsCurrent(m_stOpen) || m_state.pathCurrent() != null)
				return;
			logMsg("user kill notification");
			
			if(!((LGSessionRequest)e.m_data).isOk())
			{
				lost();
				return;
			}
			
			kill();
		}
		
		/// <summary>
		/// セッションのDROPイベントを通知
		/// </summary>
		protected void onDrop(LGEvent e)
		{
			if(!m_state.stateIsCurrent(m_stOpen) || m_state.pathCurrent() != null)
				return;
			logMsg("user drop notification");
			
			if(!((LGSessionRequest)e.m_data).isOk())
			{
				lost();
				// ドロップ失敗はweb socketの誤検知かのう
				// そのままにしておくと、以後どのページにいってもアクセスできないので
				// RELOAD時にもう一度試みるための細工（connectしてなくてもやっちゃう）
				if(LGApplication.app().webBridge() != null)
				{
					LGApplication.app().webBridge().shutdownSession();
				}
				return;
			}
			
			drop();
		}
		
		/// <summary>
		/// セッションのタイムアウトイベントを通知
		/// </summary>
		protected void onTimeout(LGEvent e)
		{
			if(!m_state.stateIsCurrent(m_stOpen) || m_state.pathCurrent() != null)
				return;
			logMsg("user timeout notification");
			
			if(!((LGSessionRequest)e.m_data).isOk())
			{
				lost();
				return;
			}
			
			timeout(false);
		}
			
		/// <summary>
		/// セッションからのメッセージを通知
		/// </summary>
		protected void onMessage(LGEvent e)
		{
			if(!m_state.stateIsCurrent(m_stOpen) || m_state.pathCurrent() != null)
				return;
			logMsg("global message notification");
			
			LGSessionRequest request = (LGSessionRequest)e.m_data;
			if(!request.isOk())
			{
				lost();
				return;
			}
			
			// The command data of the request, not the request itself, is passed to message().
			message(request.cmd());
		}
		
		//================================================================
		// 静的

		static protected string s_globalConfig     = "<d><gs>"
			+"<g u=\""+LGCommon.urlEncode("https://img.portal.example/locator/locator.xml")      +"\"/>"
				+"</gs><ls>"
			+"<l u=\""+LGCommon.urlEncode("https://info.portal.example/tools/locator.php")  +"\"/>"
			+"</ls></d>";
	}
}

namespace SELSALIO.Modules.Session
{
	/// <summary>
	/// A numbered group of requests sent or received together; m_id is the pack sequence number
	/// written as seq.
	/// </summary>
	public class LGSessionPack : VELDETOObject
	{
		protected    LGSession  m_session; // セッション本体
		protected    ArrayList  m_request; // コマンドのリスト(ArrayList<LGSessionRequest>)
		
		public static LGSessionPack lgPack()
		{
			// Outgoing packs are numbered from session().seq(true), while packs built from
			// received XML take their number from its seq attribute.
			return new LGSessionPack(LGApplication.app().session(), LGApplication.app().session().seq(true));
		}
		public static LGSessionPack lgPack(LGData data)
		{
			return new LGSessionPack(LGApplication.app().session(), data);
		}
		/// <summary>
		/// Returns sixteen '0' characters when sid or key is null, seq is negative, sid is not
		/// exactly 8 characters or key is not exactly 128. Otherwise it mixes the 8 sid characters
		/// by XOR with the length digits, the sequence digits and the key, and prints the result as
		/// 16 hex digits.
		/// </summary>
		public static string signMake(int len, int seq, string sid, string key)
		{
			// 署名
			if(sid==null || key==null)
				return "0000000000000000";
			if(seq<0 || sid.Length!=8 || key.Length!=128)
				return "0000000000000000";
			
			// Only the first cLen (8) slots are used, because every write index is taken modulo
			// cLen.
			int [] sign = new int[16];
			string sLen = len.ToString("00000000");
			string sSeq = seq.ToString("00000000");
			int cLen = sid.Length;
			int cSLen = sLen.Length;
			int cSSeq = sSeq.Length;
			int cKey = key.Length;
			
			// 最初にsidによる基本署名作成(S0*C0とか抑えるだけ。meps言語はcharをintにキャストできない)
			int index, slen;
			// Each slot is seeded with its sid character XOR the last sequence digit. For example,
			// seq 42 formats as '00000042', so by is the character '2'.
			int by = sSeq[cSSeq-1];
			for(index=0; index<cLen; index++)
				sign[index] = sid[index] ^ by;
			
			// LEN
			if(cSLen>0)
			{
				// Each loop runs over the longer of the two strings and wraps the shorter one. The
				// 8 length digits map one to each slot, while the 128-character key below folds 16
				// characters into every slot.
				slen = (cSLen>cLen) ? cSLen : cLen;
				for(index=0; index<slen; index++)
					sign[index%cLen] ^= sLen[index%cSLen];
			}
			
			// SEQ
			if(cSSeq>0)
			{
				slen = (cSSeq>cLen) ? cSSeq : cLen;
				for(index=0; index<slen; index++)
					sign[index%cLen] ^= sSeq[index%cSSeq];
			}
			
			// KEY
			if(cKey>0)
			{
				slen = (cKey>cLen) ? cKey : cLen;
				for(index=0; index<slen; index++)
					sign[index%cLen] ^= key[index%cKey];
			}
			
			string signStr = "";
			for(index=0; index<cLen; index++)
			{
				by = sign[index];
				// Values below 16 get a leading zero, so each slot prints as two hex digits and 8
				// slots give 16 characters.
				signStr += ((by<16)?"0":"")+by.ToString("X");
			}
			return signStr.ToUpper();
		}
		public static bool signCheck(int len, int seq, string sid, string key, string sign)
		{
			// Recomputes the signature and compares it as an exact, case-sensitive string.
			return (signMake(len, seq, sid, key)==sign);
		}
		
		/// <summary>
		/// Both constructors reject a null session, because requestAdd and the serialisers read
		/// counters, sid, key and hsh from it.
		/// </summary>
		protected LGSessionPack(LGSession session, int id)
		{
			m_session = session;
			if(m_session == null)
				throw new Exception("LGSessionPack has no session");
			m_id = id;
			m_request = new ArrayList();
		}
		protected LGSessionPack(LGSession session, LGData data)
		{
			m_session = session;
			if(m_session == null)
				throw new Exception("LGSessionPack has no session");
			if(data == null)
				throw new Exception("LGSessionPack has no data");
			m_request = new ArrayList();
			m_id = data.attrInt("seq");
			// Each child node becomes a request, and requestAdd gives a new id to any command
			// among them whose id is not positive.
			for(int i=0; i<data.nodeCount(); i++)
			{
				LGSessionRequest cmd = LGSessionRequest.lgRequest(data.node(i));
				requestAdd(cmd);
			}
		}

		//================================================================
		// 操作
		
		public int requestCount()
		{
			return m_request.Count;
		}
		public LGSessionRequest request()
		{
			// Returns the first request, or null when the pack is empty.
			if(m_request.Count <= 0)
				return null;
			return (LGSessionRequest)m_request[0];
		}
		public LGSessionRequest request(int i)
		{
			if(i<0 || i>=m_request.Count)
				return null;
			return (LGSessionRequest)m_request[i];
		}
		public void requestAdd(LGSessionRequest request)
		{
			m_request.Add(request);
			// Only command requests with id 0 or below are numbered, so an id set earlier is kept.
			// Server commands draw from cmdServer and all others from cmdProxy.
			if(request.isCmd() && request.m_id<=0)
			{
				request.m_id = request.isServer() ?
					m_session.cmdServer(true) :
					m_session.cmdProxy(true);
			}
		}
		
		//================================================================
		// 作成
		
		public bool toSocket(out Hashtable hash, out byte[] data)
		{
			//マップ領域からソケットデータを作る
			hash = null;
			data = null;
			// An empty pack produces nothing and returns false.
			if(m_request.Count < 1)
				return false;

			// XMLにしてからのバイト長を取得（XMLを作るためバイト作成後に埋め直し）
			LGData pack = new LGData("pack");
			// The placeholders already have the final widths (8 digits, and 16 characters for
			// sgn). The byte length measured with them therefore equals the length after the real
			// values are set, as long as the length and seq fit in 8 digits. That measured length
			// is what gets signed and written into len.
			pack.attrAdd("len", "00000000");
			pack.attrAdd("seq", "00000000");
			pack.attrAdd("hsh", "00000000");
			pack.attrAdd("sgn", "0000000000000000");
			for(int i=0; i<m_request.Count; i++)
			{
				LGSessionRequest req = (LGSessionRequest)m_request[i];
				pack.nodeAdd(req.cmd());
			}
			int byteLen = pack.toBytes().Length;
			
			string sLen = byteLen.ToString("00000000");
			string sSeq = m_id.ToString("00000000");
			// A missing hsh, or one not exactly 8 characters long, is replaced by eight zeros to
			// keep the width.
			string sHsh = (m_session.hsh()!=null && m_session.hsh().Length==8) ? m_session.hsh() : "00000000";
			string sSgn = signMake(byteLen, m_id, m_session.sid(), m_session.key());
			
			// The same four values are returned in hash for the caller and also written into the
			// pack attributes.
			hash = new Hashtable();
			hash.Add("len", sLen);
			hash.Add("seq", sSeq);
			hash.Add("hsh", sHsh);
			hash.Add("sgn", sSgn);
			
			pack.attrSet("len", sLen);
			pack.attrSet("seq", sSeq);
			pack.attrSet("hsh", sHsh);
			pack.attrSet("sgn", sSgn);
			
			data = pack.toBytes();
			return true;
		}
		public bool toHttp(out Hashtable hash, out byte[] data)
		{
			//マップ領域からソケットデータ（KEY無し）を作る
			hash = null;
			data = null;
			// The HTTP form carries exactly one request; zero or several return false.
			if(m_request.Count != 1)
				return false;

			LGSessionRequest request = (LGSessionRequest)m_request[0];
			// Here the signed length is that of the command body alone, with no pack wrapper, and
			// the values travel as x-mepspack headers rather than attributes.
			data = request.cmd().toBytes();
			if(data==null)
				return false;
			string sLen = data.Length.ToString("00000000");
			string sSeq = m_id.ToString("00000000");
			string sHsh = (m_session.hsh()!=null && m_session.hsh().Length==8) ? m_session.hsh() : "00000000";
			string sSgn = signMake(data.Length, m_id, m_session.sid(), m_session.key());
			
			hash = new Hashtable();
			// Content-Length uses the plain number while x-mepspacklen uses the zero-padded form;
			// for example, 63 bytes gives '63' and '00000063'.
			hash.Add("Content-Length", data.Length.ToString());
			hash.Add("Content-Type", "text/xml");
			hash.Add("X-Meps", "0x5FC3");
			hash.Add("x-mepspacklen", sLen);
			hash.Add("x-mepspackseq", sSeq);
			hash.Add("x-mepspackhsh", sHsh);
			hash.Add("x-mepspacksgn", sSgn);
			// 拡張
			LGSessionRequest req = (LGSessionRequest)m_request[0];
			hash.Add("x-mepscmd", req.name());
			hash.Add("x-mepscmdid", req.m_id.ToString());
			hash.Add("x-mepscmdpath", req.path());
			return true;
		}
	}
}

namespace SELSALIO.Modules.Session
{
	/// <summary>
	/// One command or message. m_name selects the kind (see isCmd, isMsg, isServer and isProxy),
	/// and outgoing command data is kept apart from received data.
	/// </summary>
	public class LGSessionRequest : VELDETOObject
	{
		protected    LGCallback m_cb;      // コマンドに対応した応答を呼ぶためのコールバック
		protected    int       m_error;    // コマンドのエラー
		protected    string    m_name;     // コマンドの種類名(cmd_cts,cmd_stc,cmd_ctp,cmd_cts,msg_ptc,msg_rtc)
		protected    string    m_path;     // コマンドパス(/session/user/bind等)
		protected    LGData    m_cmd;      // 送信用、失敗時の表示用なコマンドデータ
		protected    LGData    m_msg;      // 受信用、実データ
		protected    string    m_cmdStr;   // 送信用、cmd未設定時にここに入れる（テンポラリ）
		protected    string    m_msgStr;   // 受信用、msg未設定時にここに入れる（テンポラリ）
		protected    bool      m_complete; // 送信したか、受信できたか
		public       long      m_timeCmd;  //送信時刻[time]
		public       long      m_timeMsg;  //受信時刻[time]

		/// <summary>
		/// 遅延ロード用の先生（名前とパスだけ決めておく。
		/// </summary>
		public static LGSessionRequest lgRequest(string name, string path, string data)
		{
			// m_cmd is left null and the raw string is kept in m_cmdStr.
			return new LGSessionRequest(0, name, path, data);
		}
		
		/// <summary>
		/// XMLから上書きロードして要求を記録するためのコンストラクタ
		/// </summary>
		public static LGSessionRequest lgRequest(LGData data)
		{
			return new LGSessionRequest(0, data);
		}

		/// <summary>
		/// LGSessionRequestを先に作る場合に使うコンストラクタ
		/// </summary>
		public static LGSessionRequest lgRequest(string name, string path)
		{
			return new LGSessionRequest(0, name, path, null, null);
		}
		public static LGSessionRequest lgRequest(string name, string path, LGData cmd)
		{
			return new LGSessionRequest(0, name, path, cmd, null);
		}
		public static LGSessionRequest lgRequest(string name, string path, LGData cmd, LGData msg)
		{
			return new LGSessionRequest(0, name, path, cmd, msg);
		}
		
		protected LGSessionRequest(int id, string name, string path, string data)
		{
			m_cb       = null;
			m_id       = id;
			m_error    = 0;
			m_name     = name;
			m_path     = path;
			m_cmd      = null;
			m_msg      = null;
			m_cmdStr   = data;
			m_msgStr   = null;
			m_complete = false;
			m_timeCmd  = 0;
			m_timeMsg  = 0;
			
			// 遅延読込は記録だけ
		}
		protected LGSessionRequest(int id, string name, string path, LGData cmd, LGData msg)
		{
			m_cb       = null;
			m_id       = id;
			m_error    = 0;
			m_name     = name;
			m_path     = path;
			m_cmd      = null;
			m_msg      = null;
			m_cmdStr   = null;
			m_msgStr   = null;
			m_complete = false;
			m_timeCmd  = 0;
			m_timeMsg  = 0;
			
			// コマンド情報
			if(cmd == null)
			{
				// In both branches m_cmd is a new node named m_name that carries id and path. A
				// supplied cmd contributes only its child nodes, not its attributes.
				m_cmd = LGData.lgData(m_name);
				m_cmd.attrAddInt("id",  m_id);
				m_cmd.attrAddStr("path",m_path);
			}
			else
			{
				m_cmd = LGData.lgData(m_name);
				m_cmd.attrAddInt("id",  m_id);
				m_cmd.attrAddStr("path",m_path);
				for(int i=0; i<cmd.nodeCount(); i++)
					m_cmd.nodeAdd(cmd.node(i));
			}
			
			// 結果情報
			m_msg = msg;
			// A supplied message marks the request complete and copies the message's error code
			// unless one is already set.
			if(m_msg != null)
			{
				m_complete = true;
				if(!isError() && m_msg.isError())
				{
					m_error = m_msg.error();
				}
			}
			else
			{
				m_complete = false;
			}
		}
		protected LGSessionRequest(int id, LGData data)
		{
			if(data == null)
				throw new Exception("LGSessionRequest has no data");
			
			m_cb       = null;
			m_id       = id;
			// error, name and path are read from the node first; an id attribute then overrides
			// the id argument.
			m_error    = data.attrInt("error");
			m_name     = data.name();
			m_path     = data.attrStr("path");
			m_cmd      = null;
			m_msg      = null;
			m_cmdStr   = null;
			m_msgStr   = null;
			m_complete = false;
			m_timeCmd  = 0;
			m_timeMsg  = 0;
			
			if(data.isAttr("id"))
				m_id = data.attrInt("id");
			
			// The node name decides the role. A command name builds m_cmd from the node's
			// children; any other name builds m_msg with id, path when present, and error.
			if(isCmd())
			{
				// コマンド情報
				m_cmd = LGData.lgData(m_name);
				m_cmd.attrAddInt("id",  m_id);
				m_cmd.attrAddStr("path",m_path);
				for(int i=0; i<data.nodeCount(); i++)
					m_cmd.nodeAdd(data.node(i));
			}
			else
			{
				//結果情報
				if(!isError() && data.isError())
				{
					m_error = data.error();
				}
				m_msg = LGData.lgData(m_name);
				m_msg.attrAddInt("id",  m_id);
				if(m_path != null)
					m_msg.attrAddStr("path",m_path);
				m_msg.attrAddInt("error",m_error);
				for(int i=0; i<data.nodeCount(); i++)
				{
					m_msg.nodeAdd(data.node(i));
				}
			}
		}
		/// <summary>
		/// Sets the id attribute of the command and message nodes to m_id, adding the attribute
		/// where it is missing.
		/// </summary>
		protected override void onIndexChange()
		{
			if(m_cmd!=null)
			{
				if(m_cmd.isAttr("id"))
					m_cmd.attrSet("id", m_id);
				else
					m_cmd.attrAdd("id", m_id);
			}
			if(m_msg!=null)
			{
				if(m_msg.isAttr("id"))
					m_msg.attrSet("id", m_id);
				else
					m_msg.attrAdd("id", m_id);
			}
		}

		//================================================================
		// アクセス
		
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
		/// <summary>
		/// 送信してからのタイムアウト値
		/// </summary>
		public long timeout(long now)
		{
			// Returns 0 until a send time is recorded; after that it returns the time elapsed
			// since sending, in the units of now.
			if(m_timeCmd < 1)
				return 0;
			return now - m_timeCmd;
		}
		public LGCallback cb()
		{
			return m_cb;
		}
		/// <summary>
		/// A non-null callback gets a back-reference to this request in its m_data.
		/// </summary>
		public void cb(LGCallback cb)
		{
			m_cb = cb;
			if(m_cb != null)
				m_cb.m_data = this;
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
			if(m_name == "cmd_cts" || m_name == "cmd_stc" ||
				m_name == "msg_cts" || m_name == "msg_stc")
				return true;
			return false;
		}
		public bool isProxy()
		{
			if(m_name == "cmd_ctr" || m_name == "cmd_ctp" ||
				m_name == "msg_ptc" || m_name == "msg_rtc")
				return true;
			return false;
		}
		public bool isScript()
		{
			if(m_name == "data")
				return true;
			return false;
		}
		public bool isCmd()
		{
			// Names starting with 'cmd', plus the name 'data', count as commands; names shorter
			// than three characters are checked only against 'data'.
			if((m_name.Length >= 3 && m_name.Substring(0,3) == "cmd") || m_name=="data")
				return true;
			return false;
		}
		public bool isMsg()
		{
			if((m_name.Length >= 3 && m_name.Substring(0,3) == "msg") || m_name=="ok" || m_name=="error")
				return true;
			return false;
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
		/// <summary>
		/// For a successful proxy request that has both a command and a message, this returns the
		/// message's ok child node instead of the whole message. msg(true) returns the stored
		/// message unchanged.
		/// </summary>
		public LGData msg()
		{
			// 注意！通知系は状態通知を返す
			if(isProxy() && isOk() && m_cmd!=null && m_msg!=null)
				return m_msg.node("ok");
			return m_msg;
		}
		public LGData msg(bool justget)
		{
			if(!justget)
				return msg();
			return m_msg;
		}
		/// <summary>
		/// Besides storing the node, replaces id, name and path with the node's own attributes.
		/// </summary>
		public bool cmdSet(LGData cmd)
		{
			//便利のためにケアしておく
			m_id = cmd.attrInt("id");
			m_name = cmd.name();
			m_path = cmd.attrStr("path");
			m_cmd = cmd;
			return true;
		}
		/// <summary>
		/// A message named error takes its code attribute as the error. Otherwise a child error
		/// node sets the code, or 1 when it has no code attribute. Any other message clears the
		/// error to 0.
		/// </summary>
		public bool msgSet(LGData msg)
		{
			//便利のためにケアしておく
			m_error = msg.isName("error") ? msg.attrInt("code") : 0;
			if(m_error == 0)
			{
				LGData data = msg.node("error");
				if(data!=null)
					m_error = data.isAttr("code") ? data.attrInt("code") : 1;
			}
			m_msg = msg;
			return true;
		}
	}
}

namespace SELSALIO.Modules.Session
{
	/// <summary>
	/// Socket transport for session packs. m_state is 1 when open, 2 while binding and 4 after an
	/// error, and received packs are queued only in state 1.
	/// </summary>
	public class LGSocketPack : LGSocketBasePack
	{
		private bool bind()
		{
			logMsg("bind...");
			
			m_state = 2; // BIND状態
			
			LGSessionPack  pack = LGSessionPack.lgPack();
			LGSessionRequest cmd = LGSessionRequest.lgRequest("cmd_ctp", "/session/user/bind");
			pack.requestAdd(cmd);
			// The bind goes out with pack seq 0 and command id 0, overwriting the ids that lgPack
			// and requestAdd assigned.
			pack.m_id=0;    //「仕様」
			cmd.m_id=0;
			if(!send(pack))
			{
				// A failed send reports the failure through eventConnect with error 1 and closes
				// the socket.
				logMsg("bind failed");
				m_state = 4; // ERROR状態
				m_error = 1;
				eventSend(eventConnect, this, m_error);
				close();
				return false;
			}
			return true;
		}
		
		protected override void onConnect(LGEvent e)
		{
			// 接続成功時の動作
			if(e.isError())
			{
				m_state = 4; // ERROR状態
				m_error = 1;
				logMsg("connect/reconnect error");
				eventSend(eventConnect, this, m_error);
				return;
			}
			m_state = 1; // OPEN状態
			m_error = 0;
			logMsg("connect ok");
			
			start(1L);
			// Every new connection starts with an empty receive buffer and queue, so bytes or
			// packs from an earlier connection are not mixed in.
			m_response = new byte[0];
			m_queue.Clear();
			eventSend(eventConnect, this, 0);
		}
		
		/// <summary>
		/// Called from onReceive when the bind reply arrives in state 2. Listeners therefore get
		/// eventConnect with 0 both on connect and after bind.
		/// </summary>
		protected void onBind()
		{
			// バインド成功時
			logMsg("bind ok");
			logMsg("connection ready");
			m_state = 1; // OPEN状態
			m_error = 0;
			eventSend(eventConnect, this, 0);
		}

		//================================================================
		// アクセス

		public bool send(LGSessionPack pack)
		{
			// Returns false without sending when the socket is not connected or the pack is empty.
			// Otherwise the text is kept in m_request and the bytes are written as one
			// LGSocketData.
			if(!m_socket.isConnect())
				return false;
			Hashtable hash;
			byte[] data;
			if(!pack.toSocket(out hash, out data))
				return false;
			string str = LGCommon.bytesToString(data);
			// 対話用に保持
			m_request = str;
			// ログ表示(バイト長とテキスト)
			logMsg("pack sent: "+str.Length+"b", "yellow");
			logMsg("pack sent:"+str);
			LGSocketData p = new LGSocketData();
			p.loadBytes(data);
			m_socket.write(p);
			return true;
		}
		public LGSessionPack receive()
		{
			// Returns the oldest pack queued by onReceive.
			return (LGSessionPack)m_queue.Dequeue();
		}
		protected override void onReceive(byte[] data)
		{
			//ここまでに、受信データはpackで区切られて、
			//メモリ上の受信データに結合されていて、pack単位のデータがXMLを持つのです。
			//ここでは、メモリ上の受信データを解析して、XMLを解析して、
			//メモリ上の受信データを切り詰めていきます。
			string str = LGCommon.bytesToString(data);
			// New bytes are appended to m_response, which may still hold the unfinished tail of a
			// pack from earlier calls.
			int i = m_response.Length;
			Array.Resize<byte>(ref m_response, m_response.Length+data.Length);
			data.CopyTo(m_response, i);
			string mem = LGCommon.bytesToString(m_response);
			
			// At least 22 bytes must be buffered before the header can be read; a shorter buffer
			// waits for more data.
			while(m_response.Length > 21)
			{
				// 先頭は'<pack len="着"で始まるはず
				if(mem.Substring(0, 10) != "<pack len=")
				{
					// Any other start ends parsing and reports the connection lost.
					logMsg("pack is invalid");
					lost();
					return;
				}

				// パック区切りを見つける
				// "00000063" decimal value
				int len = LGCommon.stringToInt(mem.Substring(11, 8));
				// len is the 8 digits after '<pack len="' (characters 11 to 18) and counts the
				// whole pack. Until that many bytes are buffered, the loop returns and waits.
				if(m_response.Length < len)
					return;
				
				// パック区切りが見つかった(xmlData)
				str = LGCommon.bytesToString(m_response, len);
				
				// 解析する
				LGData xml = LGData.lgDataFromString(str);
				// Unparsable XML is handled the same way, with lost() and a stop.
				if(xml==null)
				{
					logMsg("pack is not xml "+str);
					lost();
					return;
				}
				
				// PACKはここでハンドルせずにキューに詰める。
				if(m_state == 2)
				{
					// Only a msg_ptc node with the bind path counts as the bind reply. Because
					// onBind switches m_state to 1, the pack that carried the reply is also queued
					// by the check below.
					for(int k=0; k<xml.nodeCount(); k++)
					{
						LGData node = xml.node(k);
						if(node.name() == "msg_ptc" && node.attrStr("path") == "/session/user/bind")
						{
							//bind OK/NG
							onBind();
						}
					}
				}
				// A pack that arrives while m_state is not 1 is parsed but not queued.
				if(m_state == 1)
				{
					LGSessionPack pack = LGSessionPack.lgPack(xml);
					m_queue.Enqueue(pack);
				}

				// m_responseは、今回コンストラクトしたpackを後ろに詰め込んで
				// m_queueにペイロードを入れて、
				// その後でm_responseの前にコンストラクトしたpackを除去します。
				// 余ったデータ(len-lenSend)が残る。ほとんどのケースではlenStrLeft=0
				if(m_response.Length-1 > len)
				{
					// Removes len+1 bytes, the pack plus the one byte after it, and keeps the rest
					// for the next pass. For example, 150 buffered bytes with len 100 leave 49.
					Array.Copy(m_response, len+1, m_response, 0, m_response.Length-len-1);
					Array.Resize<byte>(ref m_response, m_response.Length-len-1);
				}
				else
				{
					// When nothing is left beyond that byte, the buffer is emptied.
					m_response = new byte[0];
				}
				// mem is rebuilt so the next header check reads the remaining bytes.
				mem = LGCommon.bytesToString(m_response);
			}
		}
	}
}
