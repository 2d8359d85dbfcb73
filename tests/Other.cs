using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.WebSockets;
using System.Threading;
using System.Xml.Linq;
using UnityEngine;
using static StandInServer.X;

// A socket of the server stand-in at that path (the app.global.config TestApp.open writes names it): it sends commands,
// reads their replies and keeps what the stand-in pushes.
public abstract class StandInSocket : IDisposable
{
	readonly ClientWebSocket m_ws = new ClientWebSocket();
	readonly List<byte> m_in = new List<byte>();
	public readonly List<XElement> m_got = new List<XElement>();
	readonly byte[] m_chunk = new byte[65536];
	System.Threading.Tasks.Task<WebSocketReceiveResult> m_read;
	int m_seq;

	protected bool m_open => m_ws.State == WebSocketState.Open;

	protected StandInSocket(string path)
	{
		m_ws.ConnectAsync(new Uri("ws" + WebUtility.UrlDecode((string)XElement.Parse(File.ReadAllText(Path.Combine(Application.persistentDataPath, "app.global.config")))
			.Element("gs").Element("g").Attribute("u")).Substring(4).Replace("/global", path)), CancellationToken.None).Wait();
	}

	public XElement send(string path, params XElement[] data)
	{
		int id = ++m_seq;
		m_ws.SendAsync(Pack(new[] { E("cmd_cts", At("id", id), At("path", path), data) }, id, null, null, null), WebSocketMessageType.Binary, true, CancellationToken.None).Wait();
		return wait(m => m.Name.LocalName == "msg_stc" && m.I("id") == id);
	}

	// The first message come so far that fits, or null; it reads what has arrived without waiting.
	public XElement got(Func<XElement, bool> which)
	{
		for (XElement m; (m = m_got.FirstOrDefault(which)) == null; m_read = null)
		{
			m_read ??= m_ws.ReceiveAsync(m_chunk, CancellationToken.None);
			if (!m_read.IsCompleted)
				return null;
			m_in.AddRange(m_chunk.Take(m_read.Result.Count));
			m_got.AddRange(Unpack(m_in).SelectMany(p => p.Elements()));
		}
		return m_got.First(which);
	}

	public XElement wait(Func<XElement, bool> which)
	{
		XElement m = null;
		SpinWait.SpinUntil(() => (m = got(which)) != null, 20000);
		return m;
	}

	public virtual void Dispose() { m_ws.Abort(); }
}

// Another user at the server stand-in, on its own socket: it registers with a nick, sends commands, reads their
// replies and keeps what the stand-in pushes.
public sealed class Other : StandInSocket
{
	readonly XElement m_session;
	public readonly int m_id;
	public readonly string m_nick = "Other" + Guid.NewGuid().ToString("N").Substring(0, 8);
	public string m_login => m_nick + "@example.org";
	public string m_key => m_session.A("session.key");   // its session's key, as a real-time server's start asks it

	public Other() : base("/sock")
	{
		m_session = send("/session/user/register", E("user", At("login", m_login), At("password", "secret"), At("nick", m_nick)));
		m_id = m_session.I("user.id");
	}

	// Opens a table of that handle in room 1 and sits at place 1 (of two unless the convention says), as a client's window and adapter do.
	public int table(string handle, params XAttribute[] convention)
	{
		int t = send("/lobby/table_create", E("table", At("handle", handle), At("room", 1))).I("table.id");
		sit(handle, t, 1, convention.Length > 0 ? convention : new[] { At("places", 2) });   // the room lists a table once its convention is set
		return t;
	}

	public void sit(string handle, int t, int pid, params XAttribute[] convention)
	{
		string path = "/" + handle + "/1/" + t + "/";
		send("/lobby/table_join", E("table", At("id", t), At("handle", handle), At("room", 1), At("watch", "no")));
		send(path + "client_ready");
		if (convention.Length > 0)
			send(path + "apply_convention", E("convention", convention.Any(a => a.Name == "places") ? null : At("places", 2), convention));
		send(path + "waiter_to_player", E("place", At("pid", pid)));
	}

	// Spends all but 1000 of its points on a gift to itself.
	public void spend()
	{
		send("/gift/buy", E("gift", At("gift", 1), At("period", 86400L * (StandInServer.World.startBalance - 1000) / 1000), At("user_from", m_id), At("user_to", m_id), At("info", "")));
	}

	// A push of that path, while the program runs on.
	public XElement push(string path)
	{
		XElement m = null;
		TestApp.run(() => (m = got(x => x.A("path") == path)) != null, 20);
		return m;
	}

	public override void Dispose()
	{
		if (!m_open)
			return;
		// logging out leaves its tables, so the next test's rooms start empty
		send("/session/user/logout", E("user", At("id", m_id)), E("session", At("key", m_session.A("session.key")), At("sid", m_session.A("session.sid"))));
		base.Dispose();
	}
}
