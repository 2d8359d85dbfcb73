// Stand-in for the slot scripts the client posts <data><user act=.. handle=../></data> to, at the locator's nodejs
// host (https://<nodejs><handle>/): the Solreria slots' script (info, spin, jackpot, the Triplets bonus steps) and the
// match-3 script (init, start, step, round, finish, ping). The user is the one whose session key the request
// carries, in the round its table offers (Rounds.Slots.cs). A spin is drawn plainly from the slot's model file (the
// client's Resources/xml/slots/<handle>_model.xml): a random stop on each reel strip and the win of the lines the request
// plays (pay x betline, hundredths as the client sends them); the bet is taken from the balance, and a combination the
// model ties to a bonus game (its bonus symbols) leaves the round in that bonus. The Triplets bonus deals an 8x18 board of
// ten colours and pays each played triplet its colour's factor x the bet. A match-3 game deals its board, its refill
// colours and variants; a game of steps pays the score its finish reports (score x coin price) once it reaches the win
// line, a one-step game takes its bet and pays each move's score as the move's round comes (the moves are not replayed
// here). No free games, jackpots or gambles.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using static StandInServer.X;

namespace StandInServer
{
    public partial class World
    {
        readonly Dictionary<string, XElement> m_slotModels = new Dictionary<string, XElement>();

        public string slotScript(string handle, XElement data)
        {
            XElement user = data.Element("user") ?? new XElement("user");
            lock (m_lock)
            {
                User u = byKey(user.A("key"));
                SlotRound r = u == null ? null : m_slotRounds.GetValueOrDefault(u.m_id);
                if (r == null || r.m_handle != handle) return E("error", At("id", 1)).Xml();
                switch (user.A("act"))
                {
                    case "info":
                        return E("data", E("info", At("state", r.m_state), At("bet", 0), At("bonus_id", r.m_bonus), At("freeround", 0), At("allround", 0),
                            At("winround", 0), At("multiplicator", 1))).Xml();
                    case "spin":
                        return slotSpin(u, r, user.I("betline"), user.I("lines"))?.Xml() ?? E("error", At("id", 2)).Xml();
                    case "jackpot":
                        return E("data", E("info", At("jackpot_lite", 0), At("jackpot_mega", 0))).Xml();
                    case "bonus":
                        return tripletsStep(u, r, user)?.Xml() ?? E("error", At("id", 3)).Xml();
                    case "init":
                        return E("data", E("info", At("state", "new"), At("bets", string.Join(",", s_match3Bets))), match3Rate(u, handle)).Xml();
                    case "start":
                        return match3Deal(u, r)?.Xml() ?? E("error", At("id", 4)).Xml();
                    case "round":
                        return match3Round(u, r, user)?.Xml() ?? E("error", At("id", 5)).Xml();
                    case "finish":
                        return match3Finish(u, r, user)?.Xml() ?? E("error", At("id", 5)).Xml();
                }
                return E("data", At("ok", 1)).Xml();
            }
        }

        XElement slotModel(string handle)
        {
            lock (m_slotModels)
            {
                if (m_slotModels.TryGetValue(handle, out XElement model)) return model;
                if (!Regex.IsMatch(handle, "^[a-z0-9_]+$")) return null;
                string name = Path.Combine("xml", "slots", handle + "_model.xml");
                for (DirectoryInfo d = new DirectoryInfo(AppContext.BaseDirectory); d != null && model == null; d = d.Parent)
                {
                    foreach (string file in new[] { Path.Combine(d.FullName, "Resources", name), Path.Combine(d.FullName, "src", "Resources", name) })
                        if (model == null && File.Exists(file)) model = XElement.Load(file);
                }
                return m_slotModels[handle] = model;
            }
        }

        static List<int> ints(string s, char sep = ',') { return s.Split(sep).Select(int.Parse).ToList(); }

        // A drawn spin: the window (window[pos - 1], pos = reel + row * reels with row 0 on top, as the clients number the
        // cells), each winning combination (model id, line, window cells, win in the bet's unit) and the bonus game its
        // combinations start (0 for none).
        public class SlotDraw
        {
            public int[] m_window;
            public List<(int id, int line, List<int> cells, int win)> m_wins = new List<(int, int, List<int>, int)>();
            public int m_bonus;
            public int win { get { return m_wins.Sum(w => w.win); } }
        }

        public SlotDraw slotDraw(string handle, int betline, int lines)
        {
            XElement model = slotModel(handle);
            if (model == null) return null;
            List<XElement> drums = model.Element("drums").Elements().ToList();
            int rows = (int)drums[0].Attribute("window");
            SlotDraw draw = new SlotDraw { m_window = new int[drums.Count * rows] };
            int[] window = draw.m_window;
            for (int k = 0; k < drums.Count; k++)
            {
                List<int> strip = ints(drums[k].A("symbols"));
                int stop = RandomNumberGenerator.GetInt32(strip.Count);
                for (int j = 0; j < rows; j++) window[k + (rows - 1 - j) * drums.Count] = strip[(stop + j) % strip.Count];
            }
            Dictionary<int, List<int>> positions = model.Element("positions").Elements().ToDictionary(p => p.I("id"), p => ints(p.A("coords")));
            XElement group = model.Element("groups").Elements().FirstOrDefault(g => ints(g.A("positions")).Count == lines);
            List<int> played = group != null ? ints(group.A("positions")) : positions.Keys.Where(id => id <= lines).ToList();
            Dictionary<int, List<int>> replace = model.Element("symbols").Elements().Where(s => s.A("replace").Length > 0)
                .ToDictionary(s => s.I("id"), s => ints(s.A("replace")));
            // a bonus game names the combinations that start it (<games><game id combinations/>); the gambles' ids are not bonuses
            var bonuses = (model.Element("games")?.Elements() ?? Enumerable.Empty<XElement>()).Where(g => !new[] { 1, 2, 4, 20, 22 }.Contains(g.I("id")))
                .SelectMany(g => ints(g.A("combinations")).Select(c => (comb: c, game: g.I("id")))).ToDictionary(x => x.comb, x => x.game);

            var combs = model.Element("combinations").Elements().Select(c => new
            {
                id = c.I("id"),
                pay = int.Parse(c.A("pay").Split(':')[0]),
                symbols = c.A("symbols").Split(';').SelectMany(p => Enumerable.Repeat(int.Parse(p.Split(':')[0]), int.Parse(p.Split(':')[1]))).ToList(),
                lines = c.A("positions").StartsWith("except") ? positions.Keys.Where(id => !ints(c.A("positions").Split(':')[1]).Contains(id)).ToList() : ints(c.A("positions")),
                type = c.A("type"),
            }).OrderByDescending(c => c.pay).ToList();
            // A scatter pays where its symbols show anywhere; a line pays its best combination read from the left or the right.
            Func<int, int, bool, bool> fits = (cell, s, wild) => cell == s || wild && replace.TryGetValue(cell, out List<int> r) && r.Contains(s);
            foreach (var c in combs.Where(c => c.lines.Count == 1 && positions[c.lines[0]].Count == window.Length))
            {
                List<int> cells = Enumerable.Range(1, window.Length).Where(pos => c.symbols.Contains(window[pos - 1])).ToList();
                if (cells.Count != c.symbols.Count) continue;
                draw.m_wins.Add((c.id, c.lines[0], cells, c.pay * betline));
                if (bonuses.TryGetValue(c.id, out int game)) draw.m_bonus = game;
            }
            foreach (int line in played)
            {
                List<int> cells = positions[line];
                var left = combs.FirstOrDefault(x => x.type.Contains("left") && x.lines.Contains(line) && cells.Count >= x.symbols.Count
                    && x.symbols.Select((s, k) => fits(window[cells[k] - 1], s, x.type.Contains("replace"))).All(b => b));
                var right = combs.FirstOrDefault(x => x.type.Contains("right") && x.lines.Contains(line) && cells.Count >= x.symbols.Count
                    && x.symbols.Select((s, k) => fits(window[cells[cells.Count - 1 - k] - 1], s, x.type.Contains("replace"))).All(b => b));
                if (left != null && (right == null || left.pay >= right.pay))
                    draw.m_wins.Add((left.id, line, cells.Take(left.symbols.Count).ToList(), left.pay * betline));
                else if (right != null)
                    draw.m_wins.Add((right.id, line, cells.Skip(cells.Count - right.symbols.Count).ToList(), right.pay * betline));
            }
            return draw;
        }

        // A Solreria spin (act=spin; the freespins are not drawn): the bet (betline x lines, hundredths) leaves the balance,
        // and the reply is the script's <action> that the finish turn hands back as its context.
        XElement slotSpin(User u, SlotRound r, int betline, int lines)
        {
            if (r.m_log == 0 || r.m_drawn || r.m_state != "spin" || betline <= 0 || lines <= 0) return null;
            long bet = (long)betline * lines;
            if (bet > u.m_balance) return null;
            SlotDraw draw = slotDraw(r.m_handle, betline, lines);
            if (draw == null) return null;
            balanceChange(u, -bet);
            r.m_drawn = true;
            r.m_bet = bet;
            r.m_win += draw.win;
            r.m_state = draw.m_bonus > 0 ? "bonus" : "spin";
            r.m_bonus = draw.m_bonus;
            r.m_betline = betline;
            r.m_lines = lines;
            r.m_reply = E("data", E("action", At("name", "spin"), At("state", r.m_state), draw.m_bonus > 0 ? At("bonus_id", draw.m_bonus) : null,
                At("betline", betline), At("lines", lines), At("window", string.Join(",", draw.m_window)), At("win", draw.win),
                At("freeround", 0), At("allround", 0), At("winround", 0), At("multiplicator", 1)));
            return r.m_reply;
        }

        // The Triplets bonus (bonus_id 21, act=bonus): step=start deals the board, one colour 1..10 a cell, 8 wide and 18 high,
        // each ciphered as VELDETOCachedColors reads it with the round's log id and the user's id; step=end pays each move
        // ("x,y,x,y,x,y;...": three dealt cells of one colour, each cell once) its colour's factor x the spin's bet.
        static readonly double[] s_tripletWins = { 10, 6, 4, 2, 1.5, 1, 0.5, 0.5, 0.5, 0.5 };
        const int s_tripletColors = 10, s_tripletWidth = 8, s_tripletHeight = 18;

        XElement tripletsStep(User u, SlotRound r, XElement user)
        {
            if (r.m_state != "bonus" || r.m_bonus != 21 || user.I("bonus_id") != 21) return null;
            if (user.A("step") == "start")
            {
                r.m_board = Enumerable.Range(0, s_tripletWidth * s_tripletHeight).Select(i => 1 + RandomNumberGenerator.GetInt32(s_tripletColors)).ToArray();
                string key = cryptKey(r.m_boardLog = r.m_log, u.m_id, r.m_board.Length);
                string board = string.Join(",", r.m_board.Select((c, i) => (c + key[i] - '0') % (s_tripletColors + 1)));
                return E("data", E("info", At("board", board)));
            }
            if (user.A("step") != "end" || r.m_board == null) return null;
            int[] remaining = (int[])r.m_board.Clone();
            double score = 0;
            long bet = r.m_betline / 100L * r.m_lines;   // the bet in points, as the slot shows it
            foreach (string move in user.A("moves").Split(';', StringSplitOptions.RemoveEmptyEntries))
            {
                List<int> xy = ints(move);
                if (xy.Count != 6 || xy.Any(v => v < 0)) return null;
                int[] cells = { xy[0] + xy[1] * s_tripletWidth, xy[2] + xy[3] * s_tripletWidth, xy[4] + xy[5] * s_tripletWidth };
                if (cells.Any(c => c >= remaining.Length) || cells.Distinct().Count() != 3) return null;
                int color = remaining[cells[0]];
                if (color == 0 || cells.Any(c => remaining[c] != color)) return null;
                foreach (int c in cells) remaining[c] = 0;
                score += s_tripletWins[color - 1] * bet;
            }
            long win = (long)Math.Round(score * 100);
            r.m_win += win;
            r.m_board = null;
            r.m_state = "spin";
            r.m_bonus = 0;
            r.m_reply = E("data", E("action", At("name", "bonus"), At("state", "spin"), At("bonus_id", 21), At("win", win)));
            return E("data", E("info", At("win", win)));
        }

        // "77398475" + log id + user id + "77398475", doubled until it covers count digits (VELDETOCachedColors.getCryptKey).
        static string cryptKey(int log, int uid, int count)
        {
            string key = "77398475" + log + uid + "77398475";
            do key += key; while (key.Length < count);
            return key;
        }

        // The match-3 games' bets (hundredths), by coin: the client's prices are bet / 100 / 100 points a score point.
        static readonly long[] s_match3Bets = { 5000, 20000, 100000, 500000, 5000000 };
        const int s_match3Size = 7, s_match3Colors = 4;

        // act=start: a 7x7 board of four colours with no line of three and a move that makes one, with its colours.
        XElement match3Deal(User u, SlotRound r)
        {
            if (r.m_log == 0 || r.m_bet == 0 || r.m_drawn) return null;
            r.m_drawn = true;
            int[,] b;
            do
            {
                b = new int[s_match3Size, s_match3Size];
                for (int y = 0; y < s_match3Size; y++)
                    for (int x = 0; x < s_match3Size; x++)
                        do b[y, x] = 1 + RandomNumberGenerator.GetInt32(s_match3Colors);
                        while (x > 1 && b[y, x] == b[y, x - 1] && b[y, x] == b[y, x - 2] || y > 1 && b[y, x] == b[y - 1, x] && b[y, x] == b[y - 2, x]);
            }
            while (!match3Move(b));
            string board = string.Join(";", Enumerable.Range(0, s_match3Size).Select(y => string.Concat(Enumerable.Range(0, s_match3Size).Select(x => b[y, x]))));
            return match3Colors(u, r, E("info", At("board", board), At("bet", r.m_bet), At("log_id", r.m_log)));
        }

        // The colours that fall in after each cascade and the step variants, ciphered with the game's log id and the user's id.
        static XElement match3Colors(User u, SlotRound r, XElement info)
        {
            int[] colors = Enumerable.Range(0, 600).Select(i => 1 + RandomNumberGenerator.GetInt32(s_match3Colors)).ToArray();
            int[] variants = Enumerable.Range(0, 20).Select(i => RandomNumberGenerator.GetInt32(9)).ToArray();
            string ckey = cryptKey(r.m_log, u.m_id, colors.Length), vkey = cryptKey(r.m_log, u.m_id, variants.Length);
            info.Add(At("cached_colors", string.Concat(colors.Select((c, i) => (c + ckey[i] - '0') % 10))),
                At("variants", string.Join(",", variants.Select((v, i) => (v + vkey[i] - '0') % 10))));
            return E("data", info);
        }

        // Whether one swap of neighbours makes a line of three.
        static bool match3Move(int[,] b)
        {
            int n = b.GetLength(0);
            Func<bool> line = () =>
            {
                for (int y = 0; y < n; y++)
                    for (int x = 0; x < n; x++)
                        if (x > 1 && b[y, x] == b[y, x - 1] && b[y, x] == b[y, x - 2] || y > 1 && b[y, x] == b[y - 1, x] && b[y, x] == b[y - 2, x]) return true;
                return false;
            };
            for (int y = 0; y < n; y++)
                for (int x = 0; x < n; x++)
                    foreach ((int dx, int dy) in new[] { (1, 0), (0, 1) })
                    {
                        if (x + dx >= n || y + dy >= n) continue;
                        (b[y, x], b[y + dy, x + dx]) = (b[y + dy, x + dx], b[y, x]);
                        bool made = line();
                        (b[y, x], b[y + dy, x + dx]) = (b[y + dy, x + dx], b[y, x]);
                        if (made) return true;
                    }
            return false;
        }

        // act=round, one move of a one-step game (slots_m3dragon): its bet leaves the balance and its score x the coin's price
        // (bet / 100 points a score point) comes back at once; the reply holds the colours that fall in after the next move.
        // finish=1 (the player chose another bet) ends the game: the client closes it with its finish turn.
        XElement match3Round(User u, SlotRound r, XElement user)
        {
            if (r.m_log == 0 || !r.m_drawn || !oneStep(r.m_handle)) return null;
            if (r.m_bet > u.m_balance) return E("error", At("id", 6));
            int score = Math.Max(0, user.I("score"));
            balanceChange(u, score * r.m_bet / 100 - r.m_bet);
            XElement next = match3Colors(u, r, E("info", At("finish", user.A("finish") == "1" ? 1 : 0)));
            next.Add(match3Rate(u, r.m_handle));
            return next;
        }

        // act=finish, the end of a game of steps (or its escape, score 0): a score that reached the win line (100) wins score x
        // the coin's price, paid with the finish turn (Rounds.Slots.cs).
        XElement match3Finish(User u, SlotRound r, XElement user)
        {
            if (r.m_log == 0 || !r.m_drawn || oneStep(r.m_handle)) return null;
            int score = Math.Max(0, user.I("score"));
            long bet = r.m_bet / (r.m_double ? 2 : 1);
            r.m_win = score >= s_match3PointWin ? score * bet / 100 : 0;
            return E("data", E("info", At("finish", 1), At("win", r.m_win)), match3Rate(u, r.m_handle, score));
        }

        // A player's match-3 rating, which unlocks the higher bets (the client's VELDETOMatch3Rating, 0 to 100000): a new player
        // starts at the client's own starting skill (0.3 of the limit); each game of steps moves it by 100 a score point it
        // made over or under the win line (a one-step game's moves leave it, as the client keeps it only for games of steps).
        // proc_10 and proc_100 are the shares of the last 10 and 100 games that reached the line.
        public class Match3Rating
        {
            public double m_rating = 0.3 * s_match3RatingLimit, m_max = 0.3 * s_match3RatingLimit, m_maxPrev = 0.3 * s_match3RatingLimit;
            public List<bool> m_wins = new List<bool>();
        }
        readonly Dictionary<(int, string), Match3Rating> m_match3Ratings = new Dictionary<(int, string), Match3Rating>();
        const int s_match3RatingLimit = 100000, s_match3PointWin = 100;

        public Match3Rating match3Rating(User u, string handle)
        {
            if (!m_match3Ratings.TryGetValue((u.m_id, handle), out Match3Rating m))
                m_match3Ratings[(u.m_id, handle)] = m = new Match3Rating();
            return m;
        }

        XElement match3Rate(User u, string handle, int? score = null)
        {
            Match3Rating m = match3Rating(u, handle);
            if (score != null)
            {
                m.m_rating = Math.Clamp(m.m_rating + 100.0 * (score.Value - s_match3PointWin), 0, s_match3RatingLimit);
                m.m_maxPrev = m.m_max;
                m.m_max = Math.Max(m.m_max, m.m_rating);
                m.m_wins.Add(score.Value >= s_match3PointWin);
            }
            Func<int, double> share = n => m.m_wins.Count == 0 ? 0 : m.m_wins.TakeLast(n).Count(w => w) / (double)Math.Min(n, m.m_wins.Count);
            return E("rating", At("games", m.m_wins.Count), At("rating", m.m_rating), At("rating_max", m.m_max), At("rating_max_prev", m.m_maxPrev),
                At("proc_10", share(10)), At("proc_100", share(100)), At("skills", m.m_rating));
        }
    }
}
