// Part of the game server stand-in (see Program.cs): not the real server; it answers the client from what it keeps in memory.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Xml.Linq;
using static StandInServer.X;

namespace StandInServer
{
    // Rooms and tables: who waits, plays and watches where; the table flow up to game_begin and, for the
    // games whose rules run in the client (Durak, Bura), the relay of their packets, random, shuffle, save and load
    // (their votings are in Rounds.Relay.cs).
    public partial class World
    {
        public class Table
        {
            public int m_id, m_room, m_places = 2, m_saveId;
            public string m_handle, m_state = "user_wait";
            public XElement m_convention, m_saved;
            public SortedDictionary<int, int> m_seats = new SortedDictionary<int, int>();   // place -> user
            public List<int> m_waiters = new List<int>(), m_watchers = new List<int>();
            public Dictionary<int, int> m_intention = new Dictionary<int, int>();
            public HashSet<int> m_ready = new HashSet<int>(), m_accepted = new HashSet<int>();
            public string path { get { return "/" + m_handle + "/" + m_room + "/" + m_id; } }
            public string conv(params string[] keys)
            {
                foreach (string k in keys)
                    if (m_convention?.Attribute(k) != null) return (string)m_convention.Attribute(k);
                return "";
            }
            public int convInt(params string[] keys) { int v; return int.TryParse(conv(keys), out v) ? v : 0; }
            public IEnumerable<int> everyone { get { return m_seats.Values.Concat(m_waiters).Concat(m_watchers).Distinct(); } }
        }

        public class Room
        {
            public string m_handle;
            public int m_id;
            public HashSet<int> m_users = new HashSet<int>();
            public string path { get { return "/" + m_handle + "/" + m_id; } }
        }

        // The rounds of the games whose rules this stand-in plays (the Rounds files), by handle prefix: a table command
        // past the common flow, and "game_begin" once every player has accepted; null when the command is not theirs.
        readonly Dictionary<string, Func<Conn, Table, string, XElement, XElement>> m_rounds = new Dictionary<string, Func<Conn, Table, string, XElement, XElement>>();

        Func<Conn, Table, string, XElement, XElement> rounds(string handle) { return m_rounds.FirstOrDefault(r => handle.StartsWith(r.Key)).Value; }

        readonly List<Room> m_rooms = new List<Room>();
        readonly List<Table> m_tables = new List<Table>();
        int m_tableNext = 1;

        // The ids LGConfig gives the table games; game_id in client_ready.
        static readonly Dictionary<string, int> s_gameIds = new Dictionary<string, int>
        {
            ["durak2_podkidnoy"] = 1, ["durak2_perevodnoy"] = 2, ["durak2_dozavala"] = 3, ["durak2_teams"] = 4, ["durak2_teams_p"] = 5,
            ["nardik"] = 6, ["nardid"] = 7, ["bura"] = 8, ["debertz"] = 9, ["devatka"] = 10, ["joker"] = 11, ["preference"] = 12,
            ["thousand"] = 13, ["domino_classical"] = 14, ["domino_kozel"] = 15, ["domino_osel"] = 17, ["shahmati"] = 18,
            ["shashki"] = 19, ["poddavki"] = 20, ["ugolki"] = 39, ["pokers_texas"] = 21, ["roulette_europe"] = 22,
            ["blackjack_sixdeck"] = 23, ["pool_8"] = 24, ["pool_9"] = 25, ["snooker"] = 26, ["piramida_amer"] = 27, ["yahtzee"] = 28,
        };

        void lobbyHandlers()
        {
            m_handlers["/lobby/point_info"] = pointInfo;
            m_handlers["/lobby/room_enter"] = (c, cmd) => { Room r = room(cmd.A("room.handle"), cmd.I("room.id")); r.m_users.Add(me(c).m_id); return E("ok", tables(r)); };
            m_handlers["/lobby/room_info2"] = (c, cmd) => E("ok", E("room", At("id", cmd.I("room.id")), At("handle", cmd.A("room.handle")), tables(room(cmd.A("room.handle"), cmd.I("room.id")))));
            m_handlers["/lobby/room_leave"] = (c, cmd) => { room(cmd.A("room.handle"), cmd.I("room.id")).m_users.Remove(me(c).m_id); return E("ok"); };
            m_handlers["/lobby/lobby_return"] = (c, cmd) => { foreach (Room r in m_rooms) r.m_users.Remove(me(c).m_id); return E("ok"); };
            m_handlers["/lobby/table_info2"] = (c, cmd) => E("ok", tableXml(table(cmd, "table.id")));
            m_handlers["/lobby/table_status"] = (c, cmd) => E("ok", E("table", At("id", table(cmd, "table.id").m_id), At("status", "0")));
            m_handlers["/lobby/table_create"] = (c, cmd) => E("ok", E("table", At("id", tableNew(cmd.A("table.handle"), cmd.I("table.room"), null, me(c), 1).m_id)));
            m_handlers["/lobby/table_join"] = tableJoin;
            m_handlers["/lobby/table_quick"] = tableQuick;
            m_handlers["/lobby/table_best"] = tableBest;
            m_handlers["/lobby/table_leave"] = (c, cmd) => { Table t = m_tables.FirstOrDefault(x => x.m_id == cmd.I("table.id")); if (t != null) tableLeave(t, me(c).m_id); return E("ok"); };
            m_handlers["/lobby/user_find"] = (c, cmd) =>
            {
                User u = user(cmd.I("user.id"));
                Table t = u == null ? null : tableOf(u);
                if (u == null) throw new Fail(1001);   // a user at no table has an empty location: the info screens show it without an error
                return E("ok", E("user", At("id", u.m_id), E("location", At("handle", t?.m_handle), At("room", t?.m_room), At("table", t?.m_id))));
            };
        }

        Room room(string handle, int id)
        {
            Room r = m_rooms.FirstOrDefault(x => x.m_handle == handle && x.m_id == id);
            if (r == null) m_rooms.Add(r = new Room { m_handle = handle, m_id = id });
            return r;
        }

        Table table(XElement cmd, string idPath)
        {
            return m_tables.FirstOrDefault(x => x.m_id == cmd.I(idPath)) ?? throw new Fail(20002);
        }

        Table tableOf(User u) { return m_tables.FirstOrDefault(t => t.m_seats.ContainsValue(u.m_id)); }

        // "handle.room:users;..." for the paths asked; "contact" counts who is signed on.
        XElement pointInfo(Conn c, XElement cmd)
        {
            var info = cmd.A("point.path").Split(';').Where(p => p.Length > 0).Select(p =>
            {
                if (p == "contact") return p + ":" + m_users.Count(u => u.m_conn != null);
                string[] hp = p.Split('.');
                int id = hp.Length > 1 ? int.Parse("0" + hp[1]) : 0;
                var users = new HashSet<int>(m_rooms.Where(r => r.m_handle == hp[0] && (hp.Length < 2 || r.m_id == id)).SelectMany(r => r.m_users));
                users.UnionWith(m_tables.Where(t => t.m_handle == hp[0] && (hp.Length < 2 || t.m_room == id)).SelectMany(t => t.everyone));
                return p + ":" + users.Count;
            });
            return E("ok", E("point", At("path", cmd.A("point.path")), At("info", string.Join(";", info))));
        }

        XElement tables(Room r)
        {
            return E("tables", m_tables.Where(t => t.m_handle == r.m_handle && t.m_room == r.m_id && t.m_convention != null).Select(tableRow));
        }

        // A row of the room list as VELDETOTable.updateTableModelByStringData reads "desc" (17 fields).
        XElement tableRow(Table t)
        {
            var players = t.m_seats.Values.ToList();
            string desc = string.Join(";", new[]
            {
                string.Join(",", t.m_waiters), t.m_places.ToString(), players.Count.ToString(), string.Join(",", players), "",
                string.Join(",", t.m_watchers), t.convInt("bet").ToString(), t.convInt("chpr").ToString(), t.convInt("chcn").ToString(),
                isPrivate(t) ? "1" : "0", t.conv("observe") == "0" ? "0" : "1", t.convInt("turntime", "ttm").ToString(),
                t.convInt("roundtime", "rtm").ToString(), string.Join(",", players.Select(p => user(p)?.m_rating ?? 0)), "",
                string.Join(",", players.Select(p => 0)), custom(t),
            });
            return E("table", At("id", t.m_id), At("desc", desc), At("status", "0"));
        }

        static bool casino(string handle) { return handle.StartsWith("pokers") || handle.StartsWith("roulette") || handle.StartsWith("blackjack"); }

        static bool isPrivate(Table t) { return t.conv("private") == "1" || t.conv("key", "password").Length > 0; }

        // The table as VELDETOTable.updateTableModelByXmlData reads it (context, moves, table_info2).
        XElement tableXml(Table t, User forUser = null)
        {
            var info = t.m_convention?.Attributes().Where(a => !a.Name.LocalName.Contains(':') && !a.Name.LocalName.Contains('='))
                .Select(a => a.Name.LocalName + "=" + a.Value.Replace(":", "").Replace("=", ""));
            XElement x = E("table", At("id", t.m_id), At("places", t.m_places), At("players", t.m_seats.Count), At("bet", t.convInt("bet")),
                At("chpr", t.convInt("chpr")), At("chcn", t.convInt("chcn")), At("fee", t.convInt("fee")), At("private", isPrivate(t) ? 1 : 0),
                At("observe", t.conv("observe") == "0" ? 0 : 1), At("ttm", t.convInt("turntime", "ttm")), At("rtm", t.convInt("roundtime", "rtm")),
                At("custom", custom(t)), info == null ? null : At("info", string.Join(":", info)),
                E("users", t.m_seats.GroupBy(s => s.Value).Select(g => seatXml(t, g.Key))),
                E("watchers", t.m_watchers.Select(w => E("user", At("id", w)))),
                E("game", At("state", t.m_state), E("exit"), casinoGame(t)), t.m_saved == null ? null : new XElement(t.m_saved));
            if (forUser != null && (t.m_seats.ContainsValue(forUser.m_id) || t.m_watchers.Contains(forUser.m_id)) && t.m_intention.GetValueOrDefault(forUser.m_id) == 0)
                x.Add(At("replace", 1));
            return x;
        }

        XElement seatXml(Table t, int uid)
        {
            User u = user(uid);
            return E("user", At("id", uid), At("places", string.Join(",", t.m_seats.Where(s => s.Value == uid).Select(s => s.Key))),
                At("rating_total", u?.m_rating ?? 0), At("rating_game", 0), At("nick", Enc(u?.m_nick)), casino(t.m_handle)
                ? t.m_seats.Where(s => s.Value == uid).Select(s => E("place", At("id", s.Key), timer(t), casinoSeat(t, s.Key))) : timer(t),   // a casino seat has its own clock and game
                seatGame(t, uid));
        }

        // The convention's summary a table row shows, as the client's table list reads it per game (VELDETOConvention): the
        // convention's own custom, else the fields that game's summary is made of, a flag as 1 or 0.
        static readonly Dictionary<string, string[]> s_customs = new Dictionary<string, string[]>
        {
            ["domino"] = new[] { "dobor", "max_score" }, ["nardid"] = new[] { "mars" }, ["nardik"] = new[] { "maxscore", "upstake", "type" },
        };

        static string custom(Table t)
        {
            string[] fields = s_customs.FirstOrDefault(c => t.m_handle.StartsWith(c.Key)).Value;
            if (t.conv("custom").Length > 0 || fields == null) return t.conv("custom");
            return string.Join(",", fields.Select(f => t.conv(f) == "true" ? "1" : t.conv(f) == "false" || t.conv(f).Length == 0 ? "0" : t.conv(f)));
        }

        static XElement timer(Table t)
        {
            return E("timer", At("turntime", t.convInt("turntime", "ttm")), At("roundtime", t.convInt("roundtime", "rtm")));
        }

        Table tableNew(string handle, int roomId, XElement convention, User creator, int intention)
        {
            if (handle.Length < 1) throw new Fail(20001);
            Table t = new Table { m_id = m_tableNext++, m_handle = handle, m_room = roomId };
            m_tables.Add(t);
            t.m_intention[creator.m_id] = intention;
            if (convention != null) applyConvention(t, convention);
            return t;
        }

        // A table is announced to its room once its convention, and so its place count, is set.
        void applyConvention(Table t, XElement convention)
        {
            t.m_convention = new XElement("convention", convention.Attributes(), convention.Elements());
            int places = t.convInt("places");
            if (places > 0) t.m_places = places;
            roomUpdate(t, "table_add");
        }

        void roomUpdate(Table t, string what)
        {
            if (t.m_convention == null) return;
            XElement row = what == "table_del" ? E("table", At("id", t.m_id)) : tableRow(t);
            Room r = room(t.m_handle, t.m_room);
            foreach (int uid in r.m_users.ToList())
                push(user(uid), r.path + "/room_update", E(what, row));
        }

        void tablePush(Table t, string what, IEnumerable<int> to, params object[] content)
        {
            foreach (int uid in to.ToList())
                push(user(uid), t.path + "/" + what, content);
        }

        // A server-run game's end: each seat's cash moves in its balance after the reply's pushes, and the table waits
        // for its next game.
        void gameSettle(Table t, int[] users, long[] cash)
        {
            for (int i = 0; i < users.Length; i++)
            {
                User u = user(users[i]);
                long delta = cash[i];
                afterReply(() => balanceChange(u, delta));
            }
            gameNext(t);
            afterReply(() => roomUpdate(t, "table_upd"));
        }

        // A seat that surrenders a server-run game, or leaves it while it runs, loses it.
        void surrender(Table t, int uid)
        {
            if (m_boards.TryGetValue(t.m_id, out Board b)) b.end(b.other(uid));
            else if (m_billiards.TryGetValue(t.m_id, out Billiards pool) && !pool.m_over) pool.end(1 - Array.IndexOf(pool.m_users, uid));
            else if (m_cardRounds.TryGetValue(t.m_id, out CardRound round) && !round.m_over) round.surrender(Array.IndexOf(round.m_users, uid));
            else if (m_exGames.TryGetValue(t, out ExGame g) && g.m_begun) exGameEnd(t, g, uid);
        }

        // The table after a game: one still full is offered the next game after the game's pushes (the result dialog's
        // play again accepts it), else it waits for players (those seated stay ready).
        void gameNext(Table t)
        {
            t.m_state = t.m_seats.Count == t.m_places ? "game_wait" : "user_wait";
            t.m_accepted.Clear();
            if (t.m_state == "game_wait") afterReply(() => tablePush(t, "game_offer", t.m_seats.Values.Distinct()));
        }

        XElement tableJoin(Conn c, XElement cmd)
        {
            Table t = table(cmd, "table.id");
            bool watch = cmd.A("table.watch") == "yes";
            if (watch && t.conv("observe") == "0") throw new Fail(20002);
            string key = t.conv("key", "password");
            if (!watch && key.Length > 0 && key != cmd.A("table.key") && key != cmd.U("table.key")) throw new Fail(20002);
            if (!watch && t.m_seats.Count >= t.m_places && !t.m_seats.ContainsValue(me(c).m_id)) throw new Fail(20002);
            t.m_intention[me(c).m_id] = watch ? 2 : 1;
            return E("ok", E("table", At("id", t.m_id)));
        }

        bool matches(Table t, XElement conditions, User u)
        {
            if (t.m_seats.Count >= t.m_places || t.m_state != "user_wait" || isPrivate(t) || t.m_seats.ContainsValue(u.m_id)) return false;
            if (conditions == null) return true;
            if (conditions.Attribute("id") != null && conditions.I("id") == t.m_id) return false;
            XElement want = conditions.Elements().FirstOrDefault();
            if (want == null || t.m_convention == null) return true;
            return want.Attributes().All(a => t.m_convention.Attribute(a.Name) == null || (string)t.m_convention.Attribute(a.Name) == a.Value);
        }

        // table_quick: a free table of that room that fits the conditions' convention, or a new one with it.
        XElement tableQuick(Conn c, XElement cmd)
        {
            User u = me(c);
            XElement cond = cmd.Element("table")?.Element("conditions");
            string handle = cmd.A("table.handle");
            int roomId = cmd.I("table.room");
            Table t = m_tables.Where(x => x.m_handle == handle && x.m_room == roomId && matches(x, cond, u)).OrderByDescending(x => x.m_seats.Count).FirstOrDefault();
            if (t != null) t.m_intention[u.m_id] = 1;
            else t = tableNew(handle, roomId, cond?.Elements().FirstOrDefault(), u, 1);
            return E("ok", E("table", At("id", t.m_id)));
        }

        // table_best: the fullest other table that still has a place for the user.
        XElement tableBest(Conn c, XElement cmd)
        {
            User u = me(c);
            XElement cond = cmd.Element("table")?.Elements().FirstOrDefault();
            Table t = m_tables.Where(x => x.m_handle == cmd.A("table.handle") && x.m_room == cmd.I("table.room") && matches(x, cond, u))
                .OrderByDescending(x => x.m_seats.Count).FirstOrDefault() ?? throw new Fail(20002);
            t.m_intention[u.m_id] = 1;
            return E("ok", E("table", At("id", t.m_id)));
        }

        void tableLeave(Table t, int uid)
        {
            if (relayLeave(t, uid)) return;   // a player of a running Durak or Bura game stays in it (Rounds.Relay.cs)
            bool running = t.m_state == "round_run" && t.m_seats.ContainsValue(uid);
            var others = t.everyone.Where(x => x != uid).ToList();
            casinoLeave(t, uid);
            foreach (int place in t.m_seats.Where(s => s.Value == uid).Select(s => s.Key).ToList())
            {
                t.m_seats.Remove(place);
                tablePush(t, "table_update", others, E("player_del", E("user", At("id", uid))));
                if (t.m_state != "user_wait") t.m_state = "user_wait";
            }
            if (t.m_waiters.Remove(uid)) tablePush(t, "table_update", others, E("waiter_del", E("user", At("id", uid))));
            if (t.m_watchers.Remove(uid)) tablePush(t, "table_update", others, E("watcher_del", E("user", At("id", uid))));
            t.m_intention.Remove(uid);
            t.m_ready.Remove(uid);
            t.m_accepted.Clear();
            if (running) surrender(t, uid);   // the others get game_end and the bet once the seat is free
            if (!t.everyone.Any())
            {
                m_tables.Remove(t);
                roomUpdate(t, "table_del");
            }
            else
                roomUpdate(t, "table_upd");
        }

        // logout leaves every table; a dropped socket only leaves rooms and the places not yet taken.
        void leaveLobby(User u, bool all)
        {
            foreach (Room r in m_rooms) r.m_users.Remove(u.m_id);
            foreach (Table t in m_tables.ToList())
            {
                if (all || !t.m_seats.ContainsValue(u.m_id)) { if (t.everyone.Contains(u.m_id)) tableLeave(t, u.m_id); }
            }
            foreach (User o in m_users.Where(o => o.m_contacts.ContainsKey(u.m_id) && u.m_contactOnline))
                push(o, "/contact/offline", E("contact", At("guid", ""), At("user", u.m_id)));
            u.m_contactOnline = false;
        }

        XElement tableCommand(Conn c, XElement cmd, string handle, int roomId, int tableId, string what)
        {
            User u = me(c);
            Table t = m_tables.FirstOrDefault(x => x.m_id == tableId && x.m_handle == handle && x.m_room == roomId) ?? throw new Fail(20002);
            int uid = u.m_id;
            var others = t.everyone.Where(x => x != uid).ToList();
            XElement data = cmd.Element("data");
            switch (what)
            {
                case "client_ready":
                {
                    bool back = t.m_seats.ContainsValue(uid) || t.m_watchers.Contains(uid);   // back at the table after a reconnect
                    if (!back && !t.m_waiters.Contains(uid))
                    {
                        t.m_waiters.Add(uid);
                        tablePush(t, "table_update", others, E("waiter_add", E("user", At("id", uid))));
                        roomUpdate(t, "table_upd");
                    }
                    int intention = back ? 0 : t.m_intention.GetValueOrDefault(uid, 1);
                    t.m_intention[uid] = intention;
                    return E("ok", E("user", At("id", uid), At("game_id", s_gameIds.GetValueOrDefault(handle)), At("intention", intention),
                        At("game_version", "1.2")), t.m_convention == null ? null : new XElement(t.m_convention));
                }
                case "apply_convention":
                    if (t.m_convention == null && cmd.Elements().Any())
                        applyConvention(t, cmd.Elements().First());
                    if (t.m_convention == null) throw new Fail(20004);
                    return E("ok", new XElement(t.m_convention));
                case "context":
                    return E("ok", tableXml(t, u));
                case "waiter_to_player":
                case "watcher_to_player":
                {
                    int want = what == "waiter_to_player" ? cmd.I("place.pid") : cmd.I("place.id");
                    int place = want > 0 ? want : Enumerable.Range(1, t.m_places).FirstOrDefault(p => !t.m_seats.ContainsKey(p));
                    if (place < 1 || place > t.m_places || t.m_seats.ContainsKey(place) || t.m_seats.ContainsValue(uid)) throw new Fail(20003);
                    t.m_waiters.Remove(uid);
                    t.m_watchers.Remove(uid);
                    t.m_seats[place] = uid;
                    t.m_intention[uid] = 0;
                    if (slot(handle)) t.m_state = "round_run";   // a slot plays as soon as its one player sits
                    tablePush(t, "table_update", what == "waiter_to_player" ? t.everyone : others, E("player_add", seatXml(t, uid)));
                    roomUpdate(t, "table_upd");
                    return what == "waiter_to_player" && !casino(handle) && !slot(handle) ? E("ok", seatXml(t, uid)) : E("ok", tableXml(t));   // LGAdapterCasino and LGAdapterSlot read the table
                }
                case "waiter_to_watcher":
                    if (t.conv("observe") == "0") throw new Fail(20002);
                    t.m_waiters.Remove(uid);
                    t.m_watchers.Add(uid);
                    t.m_intention[uid] = 0;
                    tablePush(t, "table_update", others, E("waiter_del", E("user", At("id", uid))), E("watcher_add", E("user", At("id", uid))));
                    return E("ok", tableXml(t));
                case "player_to_watcher":
                    casinoLeave(t, uid);
                    foreach (int p in t.m_seats.Where(s => s.Value == uid).Select(s => s.Key).ToList()) t.m_seats.Remove(p);
                    t.m_watchers.Add(uid);
                    t.m_ready.Clear();
                    t.m_accepted.Clear();
                    t.m_state = "user_wait";
                    tablePush(t, "table_update", others, E("player_del", E("user", At("id", uid))), E("watcher_add", E("user", At("id", uid))));
                    roomUpdate(t, "table_upd");
                    return E("ok", tableXml(t));
                case "game_ready":
                    if (!t.m_seats.ContainsValue(uid)) throw new Fail(20003);
                    if (slot(handle)) return rounds(handle)(c, t, what, cmd);   // a slot offers its turns, not a game
                    t.m_ready.Add(uid);
                    if (casino(handle)) return rounds(handle)?.Invoke(c, t, what, cmd) ?? E("ok");   // a casino table deals to whoever is ready, with no offer
                    if (t.m_state == "user_wait" && t.m_seats.Count == t.m_places && t.m_seats.Values.All(t.m_ready.Contains))
                    {
                        t.m_state = "game_wait";
                        t.m_accepted.Clear();
                        tablePush(t, "game_offer", t.m_seats.Values.Distinct());
                    }
                    return E("ok");
                case "game_accept":
                    if (t.m_state != "game_wait" || !t.m_seats.ContainsValue(uid)) throw new Fail(20003);
                    t.m_accepted.Add(uid);
                    tablePush(t, "game_accept", others, E("user", At("id", uid)));
                    if (t.m_seats.Values.All(t.m_accepted.Contains))
                    {
                        t.m_state = "round_run";
                        t.m_saved = null;
                        tablePush(t, "game_begin", t.everyone);
                        roomUpdate(t, "table_upd");
                        rounds(handle)?.Invoke(c, t, "game_begin", cmd);
                    }
                    return E("ok");
                case "game":
                    if (data == null) throw new Fail(1);
                    tablePush(t, "game", t.everyone, E("data", At("id", uid), data.Elements()));   // the sender applies its own packet when it comes back
                    return E("ok");
                case "random":
                {
                    int size = Math.Clamp(data.I("size"), 0, 10000), max = Math.Max(1, data.I("max"));
                    return E("ok", E("data", At("array", string.Join(",", Enumerable.Range(0, size).Select(i => RandomNumberGenerator.GetInt32(max))))));
                }
                case "shuffle":
                {
                    int[] deck = Enumerable.Range(0, Math.Clamp(data.I("size"), 0, 10000)).ToArray();
                    RandomNumberGenerator.Shuffle<int>(deck);
                    return E("ok", E("data", At("array", string.Join(",", deck))));
                }
                case "save":
                    if (data == null) throw new Fail(1);
                    t.m_saved = new XElement("data", At("id", ++t.m_saveId), data.Elements());
                    tablePush(t, "save", others, E("data", At("id", t.m_saveId)));
                    return E("ok", E("data", At("id", t.m_saveId)));
                case "load":
                    if (t.m_saved == null) throw new Fail(20005);
                    return E("ok", new XElement(t.m_saved));
            }
            return rounds(handle)?.Invoke(c, t, what, cmd) ?? throw new Fail(1);
        }
    }
}
