/*
 * Groups requests into one numbered pack and turns it into bytes for the socket, or into a body
 * and headers for HTTP. A pack is either built empty with a sequence id and filled by requestAdd,
 * or parsed from a received pack element whose child nodes each become a request. toSocket writes
 * the pack element with eight-digit len and seq attributes. toHttp sends the single command as the
 * body and puts its length, sequence, session hash and a signature from signMake in headers.
 */
using System.Collections;
using System.Xml.Serialization;
using UnityEngine;
using SELSALIO.Common;
using SELSALIO.Common.Sockets;
using SELSALIO.Common.Events;

namespace SELSALIO.Game
{
  // NB XML class

  public class LGExternalPack: VELDETOObject 
  {
    // connection

    protected LGExternalConnection m_connection;
    
		// request queue

		protected ArrayList m_request;
		
		// helper construct
    
    static public LGExternalPack lgPack(LGExternalConnection con, int id)
    {
      return new LGExternalPack(con, id);
    }
    static public LGExternalPack lgPack(LGExternalConnection con, LGData data)
    {
      return new LGExternalPack(con, data);
    }

    // crypt
    
    // NB key = serverkey id session/sessionkey
    // NB length = len data
    // NB id = seq
    // NB sid/sewssion = sid
    // NB key = key

    static public string signMake(int len, int seq, string sid, string key)
    {
      // check data

      if (sid == null || key == null) return "0000000000000000";
      // The mix below expects an 8-character sid and a 128-character key; anything else, or a
      // negative seq, gives sixteen zeros.
      if (seq < 0 || sid.Length != 8 || key.Length != 128) return "0000000000000000";

      int [] r = new int[16];

      // NB const length

      string slen = len.ToString("00000000");
      // Both numbers are zero-padded to eight digits, e.g. seq 5 becomes 00000005; a value over
      // eight digits gives a longer string that the loops fold in the same way.
      string sseq = seq.ToString("00000000");
      
      // NB const length

      int countSid = sid.Length;
      int countLen = slen.Length;
      int countSeq = sseq.Length;
      int countKey = key.Length;

      // NB sid

      int last = sseq[countSeq - 1];
      // Each sid character is XORed with the last seq digit; with seq 5 that is the character 5.
      for(int i = 0; i < countSid; i++)
        r[i] = sid[i] ^ last;

      int max;
      if (countLen > 0)
      {
        max = countLen > countSid ? countLen : countSid;
        // Longer strings wrap over the eight sid slots through i % countSid, so every character
        // lands in one slot; the 128 key characters fold into each slot 16 times.
        for(int i = 0; i < max; i++) r[i % countSid] ^= slen[i % countLen];
      }
      if (countSeq > 0)
      {
        max = countSeq > countSid ? countSeq : countSid;
        // The seq digits are applied again, so the last digit from the first step cancels in slot
        // 7: for seq 5, slot 7 holds sid[7] ^ slen[7] before the key is mixed in.
        for(int i = 0; i < max; i++) r[i % countSid] ^= sseq[i % countSeq];
      }
      if (countKey > 0)
      {
        max = countKey > countSid ? countKey : countSid;
        for(int i = 0; i < max; i++) r[i % countSid] ^= key[i % countKey];
      }

      // convert hexadecimal value
      
      string srep = "";
      // Each slot becomes two uppercase hex digits when its value is below 256, giving a
      // 16-character result; values below 16 get a leading 0.
      for(int i = 0; i < countSid; i++) 
      {
        int c = r[i];
        srep += (c < 16 ? "0" : "") + c.ToString("X");
      }
      
      return srep.ToUpper();
    }
    static public bool signCheck(int len, int seq, string sid, string key, string sign)
    {
      // Recomputes the signature and compares it exactly, case included.
      return LGExternalPack.signMake(len, seq, sid, key) == sign;
    }

    // constructor
		
		protected LGExternalPack(LGExternalConnection connection, int id)
    {
      // session

      m_connection = connection;
      if (m_connection == null) throw new System.Exception("LGExternalPack has no session");
      m_id = id;
      
      // request
      
      m_request = new ArrayList();
    }
    protected LGExternalPack(LGExternalConnection connection, LGData data)
    {
      // session

      m_connection = connection;
      if (m_connection == null) throw new System.Exception("LGExternalPack has no session");
      if (data == null) throw new System.Exception("LGExternalPack has no data");

      // request

			m_request = new ArrayList();

      // The pack's id is read from its seq attribute.
      m_id = data.attrInt("seq"); // NB id = seq

      for (int i = 0; i < data.nodeCount(); i++)
      {
        // Each child node becomes one request; requestAdd may give commands without an id a fresh
        // one.
        LGExternalRequest r = LGExternalRequest.lgRequest(data.node(i));
        requestAdd(r);
      }
		}

    // commands
    
    public int requestCount()
    {
      return m_request.Count;
    }
		public LGExternalRequest request()
    {
      return m_request.Count <= 0 ? null : (LGExternalRequest)m_request[0];
    }
		public LGExternalRequest request(int i)
    {
      if (i < 0 || i >= m_request.Count) return null;
      return (LGExternalRequest)m_request[i];
    }
    public void requestAdd(LGExternalRequest request)
    {
      m_request.Add(request); // NB add request
      // Commands with an id below 1 take the next number from the connection's shared counter;
      // answers keep theirs.
      if (request.isCmd() && request.m_id < 1) 
        request.m_id = m_connection.cmdServer(true);
    }

		// NB pack to xml text

		public bool toSocket(out byte[] data, string key = null)
    {
      data = null;
      if (m_request.Count < 1) return false;

      LGData r = new LGData("pack");

      // The placeholders already have the final eight-digit width, so the length measured below
      // stays correct after they are replaced, as long as it fits in eight digits.
      r.attrAdd("len", "00000000");
      r.attrAdd("seq", "00000000");
      // The key is the one the socket pack read from the server's first pack that carried one.
      if (key != null) r.attrAddStr("key", key); // NB request key

      // create data request

      for (int i = 0; i < m_request.Count; i++)
      {
        LGExternalRequest request = (LGExternalRequest)m_request[i];
        r.nodeAdd(request.cmd());
      }
      
      // calculate length
      
      string len = r.toBytes().Length.ToString("00000000");
      string seq = m_id.ToString("00000000");

      r.attrSet("len", len);
      r.attrSet("seq", seq);

      // NB request string

      data = r.toBytes();
      return true;
    }
    public bool toHttp(out Hashtable hash, out byte[] data)
    {
      hash = null;
      data = null;
      // HTTP carries exactly one request; zero or several make this fail.
      if (m_request.Count != 1) return false;

      LGExternalRequest request = (LGExternalRequest)m_request[0];

      data = request.cmd().toBytes();
      if (data == null) return false;
      
      // NB calculate length
      
      string len = data.Length.ToString("00000000");
      string seq = m_id.ToString("00000000");

      // session/serverkey
      // content-length
      // content-type encoding
      
      string hsh = m_connection.hsh() != null ? (m_connection.hsh().Length == 8 ? m_connection.hsh() : "00000000") : "00000000";
      // The signature covers the body length, this pack's id as seq, and the session's sid and
      // key.
      string sgn = LGExternalPack.signMake(data.Length, m_id, m_connection.sid(), m_connection.key());

      hash = new Hashtable();
      hash.Add("Content-Length", data.Length.ToString());
      hash.Add("Content-Type", "text/xml");
      hash.Add("X-Meps", "0x5FC3");
      hash.Add("x-mepspacklen", len);
      hash.Add("x-mepspackseq", seq);
      hash.Add("x-mepspackhsh", hsh); // NB protocol hash
      hash.Add("x-mepspacksgn", sgn); // NB protocol signature
      LGExternalRequest firstRequest = (LGExternalRequest)m_request[0];
      hash.Add("x-mepscmd", firstRequest.name());
      hash.Add("x-mepscmdid", firstRequest.m_id.ToString());
      hash.Add("x-mepscmdpath", firstRequest.path());

      return true;
    }
  }
}
