// Part of the game server stand-in (see Program.cs): not the real server; it answers the client from what it keeps in memory.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.WebSockets;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;
using System.Xml.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using static StandInServer.X;

namespace StandInServer
{
    // The real-time ("nodejs") server of the external games (Yahtzee), where the locator's urls nodejs=
    // points: wss://<https host>/node/<handle>/, LGExternalConnection's packs with cmd_cts requests
    // (start, game_join, turn_make, context, pong, table_leave, game_end, player_to_watcher), msg_stc
    // answers and cmd_stc pushes (game_begin, round_begin, turn_offer, turn_make, round_end). It follows
    // the lobby's table: once the lobby runs the game it announces round_begin there with the log id the
    // seats join with. Yahtzee's scoring is the one rule it keeps, to answer a throw or a category; after the last
    // category it ends the lobby's game (game_end) with the stakes moved to the best total.
    public partial class World
    {
        public class ExConn
        {
            public readonly WebSocket m_ws;
            public readonly Channel<XElement> m_out = Channel.CreateUnbounded<XElement>();
            public User m_user;
            public ExConn(WebSocket ws) { m_ws = ws; }
            public void send(XElement node) { m_out.Writer.TryWrite(node); }
        }

        public class ExSeat
        {
            public int m_place, m_user, m_throws = 3, m_total;
            public int[] m_dice = new int[5];
            public Dictionary<string, int> m_score = new Dictionary<string, int>();
            public ExConn m_conn;
        }

        // A table's game on the real-time server: its log id, the joined seats and the seat on turn.
        public class ExGame
        {
            public int m_log, m_turn;
            public string m_path;
            public bool m_begun;
            public SortedDictionary<int, ExSeat> m_seats = new SortedDictionary<int, ExSeat>();
        }

        static readonly string[] s_categories = { "aces", "twos", "threes", "fours", "fives", "sixes", "three", "four", "fullhouse",
            "smallstraight", "largestraight", "yahtzee", "chance" };
        readonly Dictionary<Table, ExGame> m_exGames = new Dictionary<Table, ExGame>();
        readonly List<ExConn> m_exConns = new List<ExConn>();
        List<(ExConn, XElement)> m_exPushes;   // a command's pushes, sent after its answer
        int m_exLogNext;

        public static void mapExternal(WebApplication app, World world)
        {
            app.MapGet("/node/{handle}", async (HttpContext c) =>
            {
                if (!c.WebSockets.IsWebSocketRequest) { c.Response.StatusCode = 400; return; }
                await world.exRun(new ExConn(await c.WebSockets.AcceptWebSocketAsync()));
            });
        }

        async Task exRun(ExConn conn)
        {
            using CancellationTokenSource done = new CancellationTokenSource();
            lock (m_lock) m_exConns.Add(conn);
            Task writer = exWrite(conn), watch = exWatch(conn, done.Token);
            var buf = new List<byte>();
            byte[] chunk = new byte[16384];
            try
            {
                while (conn.m_ws.State == WebSocketState.Open)
                {
                    WebSocketReceiveResult r = await conn.m_ws.ReceiveAsync(chunk, CancellationToken.None);
                    if (r.MessageType == WebSocketMessageType.Close)
                        break;
                    buf.AddRange(new ArraySegment<byte>(chunk, 0, r.Count));
                    foreach (XElement pack in Unpack(buf))
                        foreach (XElement cmd in pack.Elements())
                            exHandle(conn, cmd);
                }
            }
            catch (Exception e) { log("node socket: " + e.Message); }
            done.Cancel();
            lock (m_lock)
            {
                m_exConns.Remove(conn);
                foreach (ExGame g in m_exGames.Values)
                    foreach (ExSeat s in g.m_seats.Values.Where(s => s.m_conn == conn)) s.m_conn = null;
            }
            conn.m_out.Writer.TryComplete();
            await writer;
            await watch.ContinueWith(t => { });
            if (conn.m_ws.State == WebSocketState.Open || conn.m_ws.State == WebSocketState.CloseReceived)
                await conn.m_ws.CloseAsync(WebSocketCloseStatus.NormalClosure, "", CancellationToken.None).ContinueWith(t => { });
        }

        // One pack per frame: the client reads one pack out of each message.
        async Task exWrite(ExConn conn)
        {
            int seq = 0;
            await foreach (XElement node in conn.m_out.Reader.ReadAllAsync())
            {
                try { await conn.m_ws.SendAsync(Pack(new[] { node }, ++seq, null, null, null), WebSocketMessageType.Binary, true, CancellationToken.None); }
                catch (Exception) { return; }
            }
        }

        // Watches the lobby table of the signed-on user: the round is announced there when the lobby runs
        // the game, and the table's game here is dropped when the lobby stops it.
        async Task exWatch(ExConn conn, CancellationToken done)
        {
            while (!done.IsCancellationRequested)
            {
                await Task.Delay(100, done);
                lock (m_lock)
                {
                    Table t = conn.m_user == null ? null : m_tables.FirstOrDefault(x => x.everyone.Contains(conn.m_user.m_id) && isExternal(x.m_handle));
                    if (t == null) continue;
                    if (t.m_state != "round_run") { m_exGames.Remove(t); continue; }
                    if (m_exGames.ContainsKey(t)) continue;
                    ExGame g = m_exGames[t] = new ExGame { m_log = ++m_exLogNext, m_path = t.path };
                    tablePush(t, "round_begin", t.everyone, E("game", E("external", At("log_id", g.m_log))),
                        E("users", t.m_seats.Select(s => E("user", At("id", s.Value), At("place", s.Key)))));
                }
            }
        }

        // The handles LGConfig marks as external games.
        static bool isExternal(string handle) { return handle == "yahtzee"; }

        void exHandle(ExConn conn, XElement cmd)
        {
            if (cmd.Name.LocalName != "cmd_cts") return;
            string path = cmd.A("path"), id = cmd.A("id");
            XElement ok;
            var pushes = new List<(ExConn, XElement)>();
            lock (m_lock)
            {
                m_exPushes = pushes;
                try { ok = exCommand(conn, cmd, path); }
                catch (Exception e)
                {
                    int code = e is Fail f ? f.m_code : 1;
                    log("node " + path + " -> error " + code + (e is Fail ? "" : " " + e));
                    conn.send(E("msg_stc", At("id", id), At("path", path), At("error", code), E("error", At("code", code))));
                    return;
                }
                finally { m_exPushes = null; }
            }
            log("node " + path + " ok");
            XElement msg = E("msg_stc", At("id", id), At("path", path), ok?.Elements());
            conn.send(msg);
            // The answer goes first: taking it closes the client's turn offer, which a new offer reopens.
            foreach (var (c, push) in pushes) c.send(push);
        }

        XElement exCommand(ExConn conn, XElement cmd, string path)
        {
            Match m = s_tablePath.Match(path);
            if (!m.Success) throw new Fail(1);
            string what = m.Groups[4].Value;
            if (what == "start")
            {
                User u = user(cmd.I("data.user_id"));
                if (u == null || u.m_key == null || u.m_key != cmd.A("data.session_key")) throw new Fail(1001);
                conn.m_user = u;
                return E("ok");
            }
            User me = conn.m_user ?? throw new Fail(1001);
            Table t = m_tables.FirstOrDefault(x => x.m_handle == m.Groups[1].Value && x.m_room == int.Parse(m.Groups[2].Value) && x.m_id == int.Parse(m.Groups[3].Value));
            ExGame g = t == null ? null : m_exGames.GetValueOrDefault(t);
            switch (what)
            {
                case "pong":
                    return E("ok", E("timer", At("late", Environment.TickCount64 - cmd.L("timer.value"))));
                case "table_leave":
                case "player_to_watcher":
                    if (g != null) foreach (ExSeat s in g.m_seats.Values.Where(s => s.m_user == me.m_id).ToList()) g.m_seats.Remove(s.m_place);
                    return E("ok");
                case "game_end":
                    return E("ok");
            }
            if (t == null || g == null) throw new Fail(20002);
            switch (what)
            {
                case "game_join":
                {
                    int place = cmd.I("game.place_id");
                    if (cmd.I("game.log_id") != g.m_log || t.m_seats.GetValueOrDefault(place) != me.m_id) throw new Fail(20003);
                    if (!g.m_seats.TryGetValue(place, out ExSeat seat))
                        g.m_seats[place] = seat = new ExSeat { m_place = place, m_user = me.m_id };
                    seat.m_conn = conn;
                    if (g.m_begun)
                        exSend(g, seat, "game_begin");
                    else if (t.m_seats.Keys.All(g.m_seats.ContainsKey))
                    {
                        g.m_begun = true;
                        g.m_turn = g.m_seats.Keys.First();
                        exPush(t, g, "game_begin");
                        exPush(t, g, "round_begin", E("places", g.m_seats.Values.Select(s => exPlace(t, s))), E("game", At("log_id", g.m_log)));
                        exOffer(t, g);
                    }
                    return E("ok");
                }
                case "context":
                    return E("ok", E("places", g.m_seats.Values.Select(s => exPlace(t, s, E("state", At("dices", string.Join(",", s.m_dice)),
                        At("moving_score", exScores(s)), At("moving_state", exStates(s)), At("score_total", s.m_total))))), E("game", At("log_id", g.m_log)));
                case "turn_make":
                {
                    ExSeat seat = g.m_seats.GetValueOrDefault(g.m_turn);
                    XElement turn = cmd.Element("turn");
                    if (seat == null || seat.m_user != me.m_id || turn == null) throw new Fail(20003);
                    string action = turn.A("action");
                    XElement made;
                    if (action == "throw" && seat.m_throws > 0)
                    {
                        int[] thrown = turn.A("dices").Split(',', StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).Where(i => i >= 0 && i < 5).Distinct().ToArray();
                        if (seat.m_throws == 3) thrown = new[] { 0, 1, 2, 3, 4 };
                        foreach (int i in thrown) seat.m_dice[i] = RandomNumberGenerator.GetInt32(1, 7);
                        seat.m_throws--;
                        made = E("turn", At("action", "throw"), At("throw", string.Join(",", thrown)), At("dices", string.Join(",", seat.m_dice)),
                            At("throws", seat.m_throws), At("moving_score", exScores(seat)), At("moving_state", exStates(seat)));
                    }
                    else if (action == "category" && seat.m_throws < 3 && s_categories.Contains(turn.A("category")) && !seat.m_score.ContainsKey(turn.A("category")))
                    {
                        string c = turn.A("category");
                        int score = points(c, seat.m_dice);
                        seat.m_score[c] = score;
                        seat.m_total += score;
                        seat.m_throws = 3;
                        made = E("turn", At("action", "category"), At("category", c), At("score", score), At("score_total", seat.m_total),
                            At("moving_score", exScores(seat)), At("moving_state", exStates(seat)));
                        int[] order = g.m_seats.Keys.ToArray();
                        g.m_turn = order[(Array.IndexOf(order, g.m_turn) + 1) % order.Length];
                    }
                    else throw new Fail(20003);
                    exPush(t, g, "turn_make", E("places", exPlace(t, seat, made)));
                    if (g.m_seats.Values.All(s => s.m_score.Count == s_categories.Length))
                    {
                        exPush(t, g, "round_end", E("places", g.m_seats.Values.Select(s => exPlace(t, s, E("result", At("score", s.m_total))))), E("game", At("log_id", g.m_log)));
                        exGameEnd(t, g);
                    }
                    else
                        exOffer(t, g);
                    return E("ok");
                }
            }
            throw new Fail(1);
        }

        // The lobby ends the game: the best total wins the others' stakes (the convention's bet each; equal bests share
        // them, all equal is a draw), or the seats still at the table share the stake of one who left; the cash moves and
        // every user at the table gets game_end with the results.
        void exGameEnd(Table t, ExGame g, int leaver = 0)
        {
            long stake = t.convInt("bet");
            int best = g.m_seats.Values.Max(s => s.m_total);
            var winners = leaver != 0 ? t.m_seats.Values.Distinct().ToList() : g.m_seats.Values.Where(s => s.m_total == best).Select(s => s.m_user).Distinct().ToList();
            var losers = leaver != 0 ? new List<int> { leaver } : g.m_seats.Values.Select(s => s.m_user).Distinct().Except(winners).ToList();
            var cash = new Dictionary<int, long>();
            foreach (int uid in losers) cash[uid] = -stake;
            foreach (int uid in winners) cash[uid] = losers.Count * stake / winners.Count;
            foreach (var c in cash.Where(c => c.Value != 0)) balanceChange(user(c.Key), c.Value);
            tablePush(t, "game_end", t.everyone, E("users", cash.Select(c => E("user", At("id", c.Key), E("result", At("cash", c.Value),
                At("result", losers.Count == 0 ? (winners.Count > 1 ? "draw" : "finish") : winners.Contains(c.Key) ? "win" : "lose"),
                At("rate_before", user(c.Key)?.m_rating ?? 0), At("rate_after", user(c.Key)?.m_rating ?? 0))))));
            roomUpdate(t, "table_upd");
            gameNext(t);
        }

        // The seat on turn is offered a throw, then (after one) a category, while throws are left.
        void exOffer(Table t, ExGame g)
        {
            ExSeat s = g.m_seats[g.m_turn];
            string actions = s.m_throws == 3 ? "throw" : s.m_throws > 0 ? "throw,category" : "category";
            exPush(t, g, "turn_offer", E("places", exPlace(t, s, E("turn", At("actions", actions), At("throws", s.m_throws),
                At("categories", string.Join(",", s_categories.Where(c => !s.m_score.ContainsKey(c))))))));
        }

        XElement exPlace(Table t, ExSeat s, params object[] content)
        {
            return E("place", At("id", s.m_place), At("user_id", s.m_user),
                E("timer", At("turntime", t.convInt("turntime", "ttm") * 1000), At("roundtime", t.convInt("roundtime", "rtm") * 1000)), content);
        }

        void exPush(Table t, ExGame g, string what, params object[] content)
        {
            foreach (ExSeat s in g.m_seats.Values)
                exSend(g, s, what, content);
        }

        void exSend(ExGame g, ExSeat s, string what, params object[] content)
        {
            XElement push = E("cmd_stc", At("id", 0), At("path", g.m_path + "/" + what), content);
            if (s.m_conn != null && m_exPushes != null) m_exPushes.Add((s.m_conn, push));
            else s.m_conn?.send(push);
        }

        // "category,points;..." of what each category gives with the dice now (its score once taken),
        // and "category,0|1;..." of which are taken.
        static string exScores(ExSeat s)
        {
            return string.Join(";", s_categories.Select(c => c + "," + (s.m_score.TryGetValue(c, out int v) ? v : s.m_throws < 3 ? points(c, s.m_dice) : 0)));
        }

        static string exStates(ExSeat s) { return string.Join(";", s_categories.Select(c => c + "," + (s.m_score.ContainsKey(c) ? 1 : 0))); }

        static int points(string category, int[] dice)
        {
            int[] n = new int[7];
            foreach (int d in dice) n[d]++;
            int sum = dice.Sum(), most = n.Skip(1).Max();
            bool run(int len) => Enumerable.Range(1, 7 - len).Any(a => Enumerable.Range(a, len).All(v => n[v] > 0));
            switch (category)
            {
                case "three": return most >= 3 ? sum : 0;
                case "four": return most >= 4 ? sum : 0;
                case "fullhouse": return n.Contains(3) && n.Contains(2) ? 25 : 0;
                case "smallstraight": return run(4) ? 30 : 0;
                case "largestraight": return run(5) ? 40 : 0;
                case "yahtzee": return most == 5 ? 50 : 0;
                case "chance": return sum;
            }
            int face = Array.IndexOf(s_categories, category) + 1;
            return face >= 1 && face <= 6 ? n[face] * face : 0;
        }
    }
}
