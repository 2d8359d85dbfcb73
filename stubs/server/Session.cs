// Part of the game server stand-in (see Program.cs): not the real server; it answers the client from what it keeps in memory.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using static StandInServer.X;

namespace StandInServer
{
    // The server's memory: users and their sessions, the command table, sign-in, profile, balance and ping.
    public partial class World
    {
        public class User
        {
            public int m_id;
            public string m_login, m_password, m_nick, m_birthday = "", m_color = "FFFFFF", m_email = "";
            public int m_gender, m_language, m_country, m_avatar, m_status, m_rating;
            public long m_balance = startBalance;
            public bool m_guest;
            public DateTime m_register = DateTime.UtcNow, m_enter = DateTime.UtcNow;
            public string m_quick, m_gcid, m_hsh, m_sid, m_key;
            public Conn m_conn;
            public bool m_contactOnline;
            public Dictionary<int, string> m_contacts = new Dictionary<int, string>();
            public List<XElement> m_awards = new List<XElement>(), m_gifts = new List<XElement>();
        }

        public const long startBalance = 1000000;
        public readonly object m_lock = new object();
        public Action<string> log = s => { };
        public string m_version = "1.0";
        readonly List<User> m_users = new List<User>();
        readonly List<Conn> m_conns = new List<Conn>();
        readonly Dictionary<string, Func<Conn, XElement, XElement>> m_handlers = new Dictionary<string, Func<Conn, XElement, XElement>>();
        static readonly Regex s_tablePath = new Regex(@"^/([^/]+)/(\d+)/(\d+)/(\w+)$");

        public World()
        {
            m_handlers["/session/user/logon"] = logon;
            m_handlers["/session/user/register"] = register;
            m_handlers["/session/user/last"] = last;
            m_handlers["/session/user/wake"] = wake;
            m_handlers["/session/user/link"] = link;
            m_handlers["/session/user/logout"] = logout;
            m_handlers["/session/user/profile/common/load"] = (c, cmd) => E("ok", profile(me(c)));
            m_handlers["/session/user/profile/common/save"] = profileSave;
            m_handlers["/bankerfun/balance_get"] = (c, cmd) => E("ok", E("user", At("id", me(c).m_id), At("balance", balanceOf(me(c)))));
            m_handlers["/gamer/top_stars"] = (c, cmd) => E("ok", E("games"));
            m_handlers["/lobby/pong"] = (c, cmd) => E("ok", E("timer", At("late", Environment.TickCount64 - cmd.L("timer.value"))));
            lobbyHandlers();
            socialHandlers();
            profileHandlers();
            relayRounds();
            cardRounds();
            boardRounds();
            casinoRounds();
            billiardsRounds();
            slotRounds();
        }

        partial void relayRounds();
        partial void cardRounds();
        partial void boardRounds();
        partial void casinoRounds();
        partial void billiardsRounds();
        partial void slotRounds();

        // One command from a socket (conn set) or the proxy HTTP URL (conn null); the reply goes back
        // as the client matches it: msg_stc with the payload inline for cmd_cts, msg_rtc/msg_ptc with <ok> otherwise.
        public XElement handle(Conn conn, XElement cmd)
        {
            string name = cmd.Name.LocalName, path = cmd.A("path"), id = cmd.A("id");
            if (!name.StartsWith("cmd_"))
                return null;
            XElement ok;
            List<Action> after = new List<Action>();
            lock (m_lock)
            {
                m_afterReply = after;
                try
                {
                    Func<Conn, XElement, XElement> h;
                    Match m = s_tablePath.Match(path);
                    if (m_handlers.TryGetValue(path, out h)) ok = h(conn, cmd);
                    else if (m.Success) ok = tableCommand(conn, cmd, m.Groups[1].Value, int.Parse(m.Groups[2].Value), int.Parse(m.Groups[3].Value), m.Groups[4].Value);
                    else throw new Fail(1);
                }
                catch (Exception e)
                {
                    after.Clear();
                    int code = e is Fail f ? f.m_code : 1;
                    log(path + " -> error " + code + (e is Fail ? "" : " " + e));
                    XElement err = E(name == "cmd_cts" ? "msg_stc" : name == "cmd_ctr" ? "msg_rtc" : "msg_ptc", At("id", id), At("path", path),
                        At("error", code), E("error", At("code", code), At("id", code)));   // a game's turn error is read from error.id
                    conn?.send(err);
                    return conn == null ? E("error", At("code", code)) : err;
                }
                finally { m_afterReply = null; }
            }
            log(path + " ok");
            XElement msg = name == "cmd_cts" ? E("msg_stc", At("id", id), At("path", path), ok.Elements())
                : E(name == "cmd_ctr" ? "msg_rtc" : "msg_ptc", At("id", id), At("path", path), ok);
            conn?.send(msg);
            if (after.Count > 0)
                lock (m_lock) after.ForEach(a => a());
            return conn == null ? ok : msg;
        }

        // What a command sends once its reply has gone (a new turn offer: the client closes its offer when the turn's reply
        // comes); null outside a command, where afterReply sends at once.
        List<Action> m_afterReply;

        void afterReply(Action send)
        {
            if (m_afterReply != null) m_afterReply.Add(send);
            else send();
        }

        // A server push; id 0 never matches a request the client waits for.
        public static void push(User u, string path, params object[] content)
        {
            u?.m_conn?.send(E("cmd_stc", At("id", 0), At("path", path), content));
        }

        public void opened(Conn c) { lock (m_lock) m_conns.Add(c); }

        public void stop()
        {
            lock (m_lock)
                foreach (Conn c in m_conns) c.abort();
        }

        public void closed(Conn c)
        {
            lock (m_lock)
            {
                m_conns.Remove(c);
                if (c.m_user != null && c.m_user.m_conn == c)
                {
                    c.m_user.m_conn = null;
                    leaveLobby(c.m_user, false);
                }
            }
        }

        // The ping the client must see within 120 s, else it drops the session: every GameServer.s_pingSeconds.
        public void ping()
        {
            lock (m_lock)
            {
                if ((DateTime.UtcNow - m_pinged).TotalSeconds < GameServer.s_pingSeconds) return;
                m_pinged = DateTime.UtcNow;
                foreach (Conn c in m_conns.Where(c => c.m_user != null))
                    push(c.m_user, "/lobby/ping", E("timer", At("value", Environment.TickCount64)));
            }
        }

        DateTime m_pinged = DateTime.UtcNow;

        User me(Conn c)
        {
            if (c?.m_user == null) throw new Fail(1);
            return c.m_user;
        }

        User user(int id) { return m_users.FirstOrDefault(u => u.m_id == id); }

        User byLogin(string login) { return m_users.FirstOrDefault(u => !u.m_guest && string.Equals(u.m_login, login, StringComparison.OrdinalIgnoreCase)); }

        User create(string login, string password, string nick, bool guest)
        {
            User u = new User { m_id = m_users.Select(x => x.m_id).DefaultIfEmpty(1000).Max() + 1, m_guest = guest, m_password = password ?? Hex(8), m_balance = startBalance };
            u.m_login = login ?? (guest ? "guest" : "player") + u.m_id;
            u.m_nick = string.IsNullOrEmpty(nick) ? (login != null && !login.Contains("@") ? login : (guest ? "Guest" : "Player") + u.m_id) : nick;
            if (u.m_login.Contains("@")) u.m_email = u.m_login;
            m_users.Add(u);
            return u;
        }

        // An account the stand-in starts with, "login:password" as --user names it.
        public void account(string loginPassword)
        {
            string[] lp = loginPassword.Split(':', 2);
            if (lp.Length < 2 || lp[0].Length < 3 || lp[1].Length < 1 || byLogin(lp[0]) != null)
                throw new ArgumentException("--user wants <login>:<password> of a new account, not '" + loginPassword + "'");
            lock (m_lock) create(lp[0], lp[1], null, false);
        }

        string balanceOf(User u) { return XorEncode3(u.m_balance.ToString(), u.m_key, 4); }

        public void balanceChange(User u, long delta)
        {
            u.m_balance += delta;
            push(u, "/bankerfun/balance_update", E("user", At("id", u.m_id), At("balance", balanceOf(u))));
        }

        XElement profile(User u)
        {
            return E("user", At("id", u.m_id), At("register", u.m_register.ToString("yyyy-MM-dd HH:mm:ss")), At("login", Enc(u.m_login)),
                At("password", Enc(u.m_password)), At("nick", Enc(u.m_nick)), At("gender", u.m_gender), At("birthday", u.m_birthday),
                At("language", u.m_language), At("country", u.m_country), At("avatar", u.m_avatar), At("color", u.m_color),
                At("status", u.m_status), At("rating", u.m_rating), At("place_language", u.m_language), At("place_country", u.m_country),
                At("place_city", 0), At("place_city_ru", ""), At("place_city_en", ""));
        }

        // Sign-in in each form LGSession.logonQuery sends; 1001 unknown account, 1002 wrong password.
        XElement logon(Conn c, XElement cmd)
        {
            string action = cmd.A("user.action");
            User u;
            if (action == "logon_galvira" || action == "logon_last")
            {
                u = byLogin(cmd.U("user.login"));
                if (u == null) throw new Fail(1001);
                if (u.m_password != cmd.U("user.password")) throw new Fail(1002);
            }
            else if (action == "logon_quick")
            {
                string quick = cmd.U("user.quick");
                if (quick.Length < 1) throw new Fail(1001);
                u = m_users.FirstOrDefault(x => x.m_quick == quick) ?? create(null, null, null, false);
                u.m_quick = quick;
            }
            else if (action == "logon_gamecenter")
            {
                string quick = cmd.U("user.quick"), gcid = XorDecode3(cmd.U("user.gcid"), quick);
                if (string.IsNullOrEmpty(gcid)) throw new Fail(1001);
                u = m_users.FirstOrDefault(x => x.m_gcid == gcid) ?? create(null, null, null, false);
                u.m_gcid = gcid;
            }
            else if (action == "logon_session")
            {
                u = user(cmd.I("user.id"));
                if (u == null || u.m_key != cmd.U("user.key") || u.m_sid != cmd.U("user.sid")) throw new Fail(1001);
                return signedOn(c, u, false);
            }
            else if (action == "logon_guest")
                u = create(null, null, null, true);
            else
                throw new Fail(1001);   // logon_external: no social network stands behind this server
            return signedOn(c, u, true);
        }

        XElement register(Conn c, XElement cmd)
        {
            string login = cmd.U("user.login"), password = cmd.U("user.password");
            if (login.Length < 3 || password.Length < 1) throw new Fail(1002);
            if (byLogin(login) != null) throw new Fail(1001);
            return signedOn(c, create(login, password, cmd.U("user.nick"), false), true);
        }

        XElement signedOn(Conn c, User u, bool fresh)
        {
            if (fresh)
            {
                u.m_hsh = Hex(8);
                u.m_sid = Hex(8);
                u.m_key = Hex(128);
            }
            u.m_enter = DateTime.UtcNow;
            attach(c, u);
            XElement ok = E("ok", E("session", At("hsh", u.m_hsh), At("sid", u.m_sid), At("key", u.m_key)), profile(u),
                E("project", At("version", m_version)), E("rates"), E("awards", u.m_awards), E("gifts", u.m_gifts));
            ok.Element("user").Add(At("balance", balanceOf(u)));
            Table t = tableOf(u);
            if (t != null)
                ok.Add(E("location", At("handle", t.m_handle), At("room", t.m_room), At("table", t.m_id)));
            return ok;
        }

        void attach(Conn c, User u)
        {
            if (c == null) return;
            if (u.m_conn != null && u.m_conn != c) u.m_conn.m_user = null;
            u.m_conn = c;
            c.m_user = u;
        }

        User bySession(XElement cmd)
        {
            User u = user(cmd.I("user.id"));
            if (u == null || u.m_key == null || u.m_key != cmd.A("session.key") || u.m_sid != cmd.A("session.sid")) throw new Fail(1001);
            return u;
        }

        // The account linked to this device, as the sign-in menu offers it (proxy HTTP URL).
        XElement last(Conn c, XElement cmd)
        {
            string quick = cmd.U("user.quick"), gcid = cmd.A("user.gcid").Length > 0 ? XorDecode3(cmd.U("user.gcid"), quick) : null;
            User u = m_users.FirstOrDefault(x => !x.m_guest && (gcid != null ? x.m_gcid == gcid : x.m_quick == quick));
            if (u == null || quick.Length < 1) throw new Fail(1001);
            return E("ok", E("user", At("id", u.m_id), At("login", Enc(u.m_login)), At("password", Enc(u.m_password)), At("nick", Enc(u.m_nick)), At("avatar", u.m_avatar)));
        }

        XElement wake(Conn c, XElement cmd)
        {
            User u = bySession(cmd);
            attach(c, u);
            return E("ok", E("user", At("id", u.m_id)));
        }

        XElement link(Conn c, XElement cmd)
        {
            User u = me(c);
            string quick = cmd.U("user.quick");
            if (quick.Length < 1) throw new Fail(1);
            if (cmd.A("user.gcid").Length > 0)
                u.m_gcid = XorDecode3(cmd.U("user.gcid"), quick) ?? throw new Fail(1);
            else
            {
                foreach (User other in m_users.Where(x => x.m_quick == quick)) other.m_quick = null;
                u.m_quick = quick;
            }
            return E("ok", E("user", At("id", u.m_id)));
        }

        XElement logout(Conn c, XElement cmd)
        {
            User u = bySession(cmd);
            leaveLobby(u, true);
            u.m_key = u.m_sid = u.m_hsh = null;
            if (u.m_conn != null) u.m_conn.m_user = null;
            u.m_conn = null;
            return E("ok");
        }

        XElement profileSave(Conn c, XElement cmd)
        {
            User u = me(c);
            string login = cmd.U("user.login");
            if (login.Length < 3 || cmd.U("user.password").Length < 1 || cmd.U("user.nick").Length < 1) throw new Fail(1002);
            User other = byLogin(login);
            if (other != null && other != u) throw new Fail(1001);
            u.m_login = login;
            u.m_password = cmd.U("user.password");
            u.m_nick = cmd.U("user.nick");
            u.m_gender = cmd.I("user.gender");
            u.m_birthday = cmd.A("user.birthday");
            u.m_language = cmd.I("user.language");
            u.m_country = cmd.I("user.country");
            u.m_avatar = cmd.I("user.avatar");
            u.m_color = cmd.A("user.color");
            return E("ok", profile(u));
        }

        // passremind.php?RemindPasswd&email=: known when an account has that login or address.
        public string remind(string email)
        {
            lock (m_lock)
                return m_users.Any(u => !u.m_guest && (string.Equals(u.m_login, email, StringComparison.OrdinalIgnoreCase) || string.Equals(u.m_email, email, StringComparison.OrdinalIgnoreCase)))
                    ? E("ok", E("remind", At("email", Enc(email)))).Xml() : E("error", At("code", 11001)).Xml();
        }

        User byKey(string key) { return key.Length > 0 ? m_users.FirstOrDefault(u => u.m_key == key) : null; }
    }
}
