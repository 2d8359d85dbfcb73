// Part of the game server stand-in (see Program.cs): not the real server; it answers the client from what it keeps in memory.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.WebSockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;
using System.Xml.Linq;

namespace StandInServer
{
    // An error reply: the client reads it from an <error code=".."/> child.
    public class Fail : Exception
    {
        public readonly int m_code;
        public Fail(int code) : base("error " + code) { m_code = code; }
    }

    // The client's XML and encodings, as LGData, LGCommon and LGSessionPack write and read them.
    public static class X
    {
        // A dotted path as LGData reads it: "user.id" is attribute id of the first child user; "" when missing.
        public static string A(this XElement e, string path)
        {
            string[] parts = path.Split('.');
            for (int i = 0; e != null && i < parts.Length - 1; i++)
                e = e.Element(parts[i]);
            return (string)e?.Attribute(parts[parts.Length - 1]) ?? "";
        }

        public static int I(this XElement e, string path)
        {
            int v;
            return int.TryParse(e.A(path), out v) ? v : 0;
        }

        public static long L(this XElement e, string path)
        {
            long v;
            return long.TryParse(e.A(path), out v) ? v : 0;
        }

        // Like A, but url-decoded (the client url-encodes free text).
        public static string U(this XElement e, string path) { return WebUtility.UrlDecode(e.A(path)); }

        public static XElement E(string name, params object[] content) { return new XElement(name, content.Where(c => c != null)); }

        public static XAttribute At(string name, object value) { return new XAttribute(name, value ?? ""); }

        public static string Enc(string s) { return s == null ? "" : Uri.EscapeDataString(s); }

        public static string Xml(this XElement e) { return e.ToString(SaveOptions.DisableFormatting); }

        public static string Hex(int chars)
        {
            return Convert.ToHexString(RandomNumberGenerator.GetBytes((chars + 1) / 2)).Substring(0, chars);
        }

        // base64(n, n salt bytes, utf8(text)[i] ^ key[i % key] ^ salt[i % n]) — LGCommon.xorEncode3.
        public static string XorEncode3(string text, string key, int n)
        {
            byte[] salt = RandomNumberGenerator.GetBytes(n);
            byte[] data = Encoding.UTF8.GetBytes(text);
            Xor(data, key, salt);
            return Convert.ToBase64String(new[] { (byte)n }.Concat(salt).Concat(data).ToArray());
        }

        public static string XorDecode3(string text, string key)
        {
            try
            {
                byte[] res = Convert.FromBase64String(text);
                int n = res[0];
                byte[] data = res.Skip(1 + n).ToArray();
                Xor(data, key, res.Skip(1).Take(n).ToArray());
                return Encoding.UTF8.GetString(data);
            }
            catch (Exception) { return null; }
        }

        static void Xor(byte[] data, string key, byte[] salt)
        {
            byte[] k = Encoding.UTF8.GetBytes(key ?? "");
            for (int i = 0; i < data.Length; i++)
            {
                if (k.Length > 0) data[i] ^= k[i % k.Length];
                if (salt.Length > 0) data[i] ^= salt[i % salt.Length];
            }
        }

        // LGSessionPack.signMake: sid xor the last seq digit, then len, seq and key folded onto 8 places.
        public static string Sign(int len, int seq, string sid, string key)
        {
            if (sid == null || key == null || seq < 0 || sid.Length != 8 || key.Length != 128)
                return "0000000000000000";
            string l = len.ToString("00000000"), s = seq.ToString("00000000");
            int[] sign = new int[8];
            for (int i = 0; i < 8; i++) sign[i] = sid[i] ^ s[7];
            for (int i = 0; i < 8; i++) sign[i] ^= l[i];
            for (int i = 0; i < 8; i++) sign[i] ^= s[i];
            for (int i = 0; i < key.Length; i++) sign[i % 8] ^= key[i];
            return string.Concat(sign.Select(b => b.ToString("X2")));
        }

        // A socket pack as LGSocketPack reads it: <pack len seq hsh sgn> with len the whole length, then one separator byte.
        public static byte[] Pack(IEnumerable<XElement> nodes, int seq, string hsh, string sid, string key)
        {
            string inner = string.Concat(nodes.Select(n => n.Xml()));
            if (hsh == null || hsh.Length != 8) hsh = "00000000";
            int len = Encoding.UTF8.GetByteCount("<pack len=\"00000000\" seq=\"00000000\" hsh=\"00000000\" sgn=\"0000000000000000\"></pack>" + inner);
            string xml = "<pack len=\"" + len.ToString("00000000") + "\" seq=\"" + seq.ToString("00000000") + "\" hsh=\"" + hsh
                + "\" sgn=\"" + Sign(len, seq, sid, key) + "\">" + inner + "</pack>";
            byte[] bytes = Encoding.UTF8.GetBytes(xml);
            Array.Resize(ref bytes, bytes.Length + 1);
            return bytes;
        }

        // Cuts whole packs off the front of buf; a pack's len covers its XML, a separator byte may follow.
        public static List<XElement> Unpack(List<byte> buf)
        {
            var packs = new List<XElement>();
            while (buf.Count >= 19)
            {
                int len;
                string head = Encoding.ASCII.GetString(buf.GetRange(0, 19).ToArray());
                if (!head.StartsWith("<pack len=\"") || !int.TryParse(head.Substring(11, 8), out len) || len < 19)
                    throw new InvalidDataException("not a pack: " + head);
                if (buf.Count < len)
                    break;
                packs.Add(XElement.Parse(Encoding.UTF8.GetString(buf.GetRange(0, len).ToArray())));
                buf.RemoveRange(0, len < buf.Count && buf[len] == 0 ? len + 1 : len);
            }
            return packs;
        }
    }

    // One client socket: packs in, packs out in order; the signed-on user once logon or wake names it.
    public class Conn
    {
        readonly WebSocket m_ws;
        readonly Channel<XElement> m_out = Channel.CreateUnbounded<XElement>();
        int m_seq;
        public World.User m_user;

        public Conn(WebSocket ws) { m_ws = ws; }

        public void send(XElement node) { m_out.Writer.TryWrite(node); }

        public void abort() { m_ws.Abort(); }

        public async Task run(World world)
        {
            Task writer = write();
            var buf = new List<byte>();
            byte[] chunk = new byte[16384];
            try
            {
                while (m_ws.State == WebSocketState.Open)
                {
                    WebSocketReceiveResult r = await m_ws.ReceiveAsync(chunk, CancellationToken.None);
                    if (r.MessageType == WebSocketMessageType.Close)
                        break;
                    buf.AddRange(new ArraySegment<byte>(chunk, 0, r.Count));
                    foreach (XElement pack in X.Unpack(buf))
                        foreach (XElement node in pack.Elements())
                            world.handle(this, node);
                }
            }
            catch (Exception e)
            {
                world.log("socket: " + e.Message);
            }
            world.closed(this);
            m_out.Writer.TryComplete();
            await writer;
            if (m_ws.State == WebSocketState.Open || m_ws.State == WebSocketState.CloseReceived)
                await m_ws.CloseAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None).ContinueWith(t => { });
        }

        async Task write()
        {
            await foreach (XElement node in m_out.Reader.ReadAllAsync())
            {
                World.User u = m_user;
                byte[] bytes = X.Pack(new[] { node }, ++m_seq, u?.m_hsh, u?.m_sid, u?.m_key);
                try { await m_ws.SendAsync(bytes, WebSocketMessageType.Binary, true, CancellationToken.None); }
                catch (Exception) { return; }
            }
        }
    }
}
