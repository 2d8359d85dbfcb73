// Part of the game server stand-in (see Program.cs): not the real server. It plays the rounds of the board games
// whose rules the server runs (Shashki with poddavki and ugolki, Shahmati, Nardi, Domino) in their plainest form:
// after game_begin a round_begin (the players with their clock and colour, the start position or the deal), a
// turn_offer holding the moves the rules allow, a turn_make checked against the offer, applied and pushed to everyone,
// then the next offer; the game ends when a side has won, or by a surrender or an agreed draw, with the bet moved.
// Not rebuilt: the clocks (the convention's times are only shown), Nardi's doubling cube and its rules of using both
// dice and of six blocking points, ugolki's house rule, chess's fifty-move and repetition draws, and Domino's scores
// over rounds (a game is one round).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Xml.Linq;
using static StandInServer.X;

namespace StandInServer
{
    public partial class World
    {
        // The board game running at a table, by table id.
        readonly Dictionary<int, Board> m_boards = new Dictionary<int, Board>();

        partial void boardRounds()
        {
            foreach (string handle in new[] { "shashki", "poddavki", "ugolki" })
                m_rounds[handle] = (c, t, what, cmd) => boardRound(c, t, what, cmd, () => new Checkers(this, t));
            m_rounds["shahmati"] = (c, t, what, cmd) => boardRound(c, t, what, cmd, () => new Chess(this, t));
            m_rounds["nardi"] = (c, t, what, cmd) => boardRound(c, t, what, cmd, () => new Nardi(this, t));
            m_rounds["domino"] = (c, t, what, cmd) => boardRound(c, t, what, cmd, () => new Domino(this, t));
        }

        XElement boardRound(Conn c, Table t, string what, XElement cmd, Func<Board> create)
        {
            int uid = me(c).m_id;
            if (what == "game_begin")
            {
                Board game = m_boards[t.m_id] = create();
                game.begin();
                return E("ok");
            }
            if (!m_boards.TryGetValue(t.m_id, out Board b) || !b.m_users.Contains(uid)) throw new Fail(20003);
            var others = t.everyone.Where(x => x != uid).ToList();
            switch (what)
            {
                case "turn_make":
                    b.turn(uid, cmd.Element("turn") ?? throw new Fail(20003));
                    return E("ok");
                case "surrender_request2":
                    surrender(t, uid);
                    return E("ok");
                case "draw_request":
                    b.m_drawFrom = uid;
                    tablePush(t, "draw_request", others, E("user", At("id", uid)));
                    return E("ok");
                case "draw_accept":
                    if (b.m_drawFrom == 0 || b.m_drawFrom == uid) throw new Fail(20003);   // nothing offered by another to accept
                    tablePush(t, "draw_accept", others, E("user", At("id", uid)));
                    b.end(0);
                    return E("ok");
                case "draw_decline":
                    if (b.m_drawFrom == 0 || b.m_drawFrom == uid) throw new Fail(20003);
                    b.m_drawFrom = 0;
                    tablePush(t, "draw_decline", others, E("user", At("id", uid)));
                    return E("ok");
            }
            return null;
        }

        static readonly string[] s_boardHandles = { "shashki", "poddavki", "ugolki", "shahmati", "nardi", "domino" };

        // What a seat of a board game holds beside the user: its colour in the running game, else 0 (Nardi's seats read it).
        XElement seatGame(Table t, int uid)
        {
            if (!s_boardHandles.Any(h => t.m_handle.StartsWith(h)))
                return null;
            return E("game", At("color", m_boards.TryGetValue(t.m_id, out Board b) && b.m_users.Contains(uid) ? b.color(uid) : 0));
        }

        // The game's end: the winner takes the bet from the other (no one when winner is 0, a draw), everyone gets the result.
        void boardEnd(Table t, Board b, int winner)
        {
            long bet = t.convInt("bet");
            m_boards.Remove(t.m_id);
            afterReply(() =>   // after the last move's pushes
            {
                var users = new List<XElement>();
                foreach (int uid in b.m_users)
                {
                    long cash = winner == 0 ? 0 : uid == winner ? bet : -bet;
                    User u = user(uid);
                    if (u != null && cash != 0) balanceChange(u, cash);
                    users.Add(E("user", At("id", uid), E("result", At("cash", cash), At("result", winner == 0 ? "draw" : uid == winner ? "win" : "lose"),
                        At("rate_after", u?.m_rating ?? 0))));
                }
                tablePush(t, "game_end", t.everyone, E("users", users));
                roomUpdate(t, "table_upd");
            });
            gameNext(t);
        }

        // A board game's round: the players in place order, whose turn it is, the pushes every game sends.
        abstract class Board
        {
            protected readonly World m_world;
            protected readonly Table m_table;
            public readonly List<int> m_users;
            public int m_turn;            // the index of the player to move
            public int m_drawFrom;        // the player who offered a draw, or 0

            protected Board(World world, Table t)
            {
                m_world = world;
                m_table = t;
                m_users = t.m_seats.Values.Distinct().ToList();
            }

            public int mover { get { return m_users[m_turn]; } }
            public int other(int uid) { return m_users.First(u => u != uid); }

            // The creator's seat (the first) plays the convention's colour, the other the other one.
            public virtual int color(int uid)
            {
                int first = m_table.convInt("color") == 2 ? 2 : 1;
                return m_users.IndexOf(uid) == 0 ? first : 3 - first;
            }

            public abstract void begin();
            public abstract void turn(int uid, XElement turn);

            public void end(int winner) { m_world.boardEnd(m_table, this, winner); }

            protected XElement user(int uid, params object[] content)
            {
                return E("user", At("id", uid), timer(m_table), E("game", At("color", color(uid)), At("scoreraund", 0)), content);
            }

            // A push goes out once the command that made it has its reply, as the clients' adapters expect.
            protected void push(string what, params object[] content) { push(m_table.everyone, what, content); }

            protected void push(IEnumerable<int> to, string what, params object[] content)
            {
                var users = to.ToList();
                m_world.afterReply(() => m_world.tablePush(m_table, what, users, content));
            }

            protected void roundBegin(params object[] game) { push("round_begin", E("users", m_users.Select(u => user(u))), E("game", game)); }

            protected void offer(int uid, params object[] content) { push("turn_offer", user(uid, content)); }

            // Every player's node in place order, the mover's with its turn, as the adapters read them by index.
            protected void made(int uid, XElement turn) { push("turn_make", m_users.Select(u => u == uid ? user(u, turn) : user(u))); }

            protected void mine(int uid)
            {
                if (uid != mover) throw new Fail(20003);
            }
        }

        // Checkers on the dark squares of an 8x8 board, cell = row * 8 + column, white (1) from rows 5-7 moving up,
        // black (2) from rows 0-2: Russian rules (a man steps forward and takes both ways, a capture is a must and
        // goes on while it can, a king flies); poddavki with the same moves, won by the side left without one;
        // ugolki with the pieces in opposite corners, a step or a chain of jumps to any side, won by the first side
        // to fill the other's corner.
        class Checkers : Board
        {
            readonly int[] m_cells = new int[64];   // 0 empty, 1/2 a man of that colour, 3/4 a king
            readonly bool m_corners;
            readonly HashSet<int>[] m_home = { new HashSet<int>(), new HashSet<int>() };   // ugolki's start corner of each colour
            List<(List<int> path, List<int> taken)> m_moves;

            public Checkers(World world, Table t) : base(world, t)
            {
                m_corners = t.m_handle == "ugolki";
                if (m_corners)
                {
                    // layout 1: 3x3, 2: 4x3, 3: 4+3+2+1, white in the bottom left corner, black in the top right
                    int layout = t.convInt("config");
                    for (int r = 0; r < 4; r++)
                        for (int c = 0; c < 4; c++)
                            if (layout == 2 ? r < 3 : layout == 3 ? r + c < 4 : r < 3 && c < 3)
                            {
                                m_home[0].Add((7 - r) * 8 + c);
                                m_home[1].Add(r * 8 + 7 - c);
                            }
                    foreach (int cell in m_home[0]) m_cells[cell] = 1;
                    foreach (int cell in m_home[1]) m_cells[cell] = 2;
                }
                else
                    for (int cell = 0; cell < 64; cell++)
                        if ((cell / 8 + cell % 8) % 2 == 1 && (cell / 8 < 3 || cell / 8 > 4))
                            m_cells[cell] = cell / 8 < 3 ? 2 : 1;
            }

            static int side(int piece) { return piece == 0 ? 0 : (piece - 1) % 2 + 1; }

            public override void begin()
            {
                m_turn = m_users.FindIndex(u => color(u) == 1);
                roundBegin(E("board", new[] { 1, 2 }.Select(s => E("chip", At("set", string.Join(",", Enumerable.Range(0, 64).Where(x => side(m_cells[x]) == s))), At("color", s)))));
                offerNext();
            }

            void offerNext()
            {
                int s = color(mover);
                m_moves = m_corners ? cornerMoves(s) : moves(s);
                if (m_corners && m_home[s == 1 ? 0 : 1].All(x => m_cells[x] == 3 - s))
                    end(other(mover));   // the one who just moved has filled this side's corner
                else if (m_moves.Count == 0)
                    end(m_table.m_handle == "poddavki" ? mover : other(mover));
                else if (m_corners)
                    offer(mover, m_moves.GroupBy(m => m.path[0]).Select(g => E("step", At("begin", g.Key), At("end", string.Join(",", g.Select(m => m.path.Last()))))));
                else
                    offer(mover, m_moves.Select(m => m.taken.Count == 0 ? E("step", At("begin", m.path[0]), At("end", m.path[1]))
                        : E("step", At("begin", string.Join(",", m.path.Take(m.path.Count - 1))), At("end", m.path.Last()), At("del", string.Join(",", m.taken)))));
            }

            public override void turn(int uid, XElement turn)
            {
                mine(uid);
                // ugolki names the first and the last cell, the others the whole path
                var move = m_corners ? m_moves.FirstOrDefault(m => m.path[0] == turn.I("begin") && m.path.Last() == turn.I("end") && turn.A("begin").Length > 0)
                    : m_moves.FirstOrDefault(m => string.Join(",", m.path) == turn.A("set"));
                if (move.path == null) throw new Fail(20003);
                int piece = m_cells[move.path[0]];
                m_cells[move.path[0]] = 0;
                foreach (int x in move.taken) m_cells[x] = 0;
                bool crowned = !m_corners && piece < 3 && move.path.Skip(1).Any(x => x / 8 == (piece == 1 ? 0 : 7));
                m_cells[move.path.Last()] = crowned ? piece + 2 : piece;
                XElement echo = E("turn", At("set", string.Join(",", move.path)), move.taken.Count > 0 ? At("beat", string.Join(",", move.taken)) : null, crowned ? At("damka", 1) : null);
                made(uid, echo);
                m_turn = 1 - m_turn;
                offerNext();
            }

            static readonly int[] s_diagonals = { -9, -7, 7, 9 }, s_sides = { -8, -1, 1, 8 };

            // The cell one step from cell in direction d, or -1 off the board.
            static int next(int cell, int d)
            {
                int col = cell % 8 + (d == -9 || d == 7 || d == -1 ? -1 : d == -7 || d == 9 || d == 1 ? 1 : 0), to = cell + d;
                return col < 0 || col > 7 || to < 0 || to > 63 ? -1 : to;
            }

            // The captures if there are any (each run of jumps as long as it can go), else the plain steps.
            List<(List<int>, List<int>)> moves(int s)
            {
                var all = new List<(List<int>, List<int>)>();
                for (int cell = 0; cell < 64; cell++)
                    if (side(m_cells[cell]) == s)
                    {
                        int piece = m_cells[cell];
                        m_cells[cell] = 0;   // the jumping piece leaves its cell
                        jumps(s, piece > 2, new List<int> { cell }, new List<int>(), all);
                        m_cells[cell] = piece;
                    }
                if (all.Count > 0) return all;
                for (int cell = 0; cell < 64; cell++)
                {
                    if (side(m_cells[cell]) != s) continue;
                    bool king = m_cells[cell] > 2;
                    foreach (int d in s_diagonals)
                    {
                        if (!king && (d < 0) != (s == 1)) continue;   // a man steps forward only
                        for (int to = next(cell, d); to >= 0 && m_cells[to] == 0; to = king ? next(to, d) : -1)
                            all.Add((new List<int> { cell, to }, new List<int>()));
                    }
                }
                return all;
            }

            void jumps(int s, bool king, List<int> path, List<int> taken, List<(List<int>, List<int>)> all)
            {
                int at = path.Last();
                foreach (int d in s_diagonals)
                {
                    int over = next(at, d);
                    while (king && over >= 0 && m_cells[over] == 0) over = next(over, d);
                    if (over < 0 || side(m_cells[over]) != 3 - s || taken.Contains(over)) continue;
                    var landings = new List<int>();
                    for (int l = next(over, d); l >= 0 && m_cells[l] == 0 && !taken.Contains(l); l = king ? next(l, d) : -1)
                        landings.Add(l);
                    // of a king's landings only those it can jump on from, when there are such
                    var runs = landings.Select(l =>
                    {
                        var found = new List<(List<int>, List<int>)>();
                        jumps(s, king || l / 8 == (s == 1 ? 0 : 7), path.Append(l).ToList(), taken.Append(over).ToList(), found);
                        return (l, found);
                    }).ToList();
                    bool goOn = runs.Any(r => r.found.Count > 0);
                    foreach (var r in runs)
                    {
                        if (r.found.Count > 0) all.AddRange(r.found);
                        else if (!goOn) all.Add((path.Append(r.l).ToList(), taken.Append(over).ToList()));
                    }
                }
            }

            // Ugolki: a step to a free side cell, or jumps over a side neighbour to the free cell behind it, chained.
            List<(List<int>, List<int>)> cornerMoves(int s)
            {
                var all = new List<(List<int>, List<int>)>();
                for (int cell = 0; cell < 64; cell++)
                {
                    if (m_cells[cell] != s) continue;
                    foreach (int d in s_sides)
                        if (next(cell, d) is int to && to >= 0 && m_cells[to] == 0)
                            all.Add((new List<int> { cell, to }, new List<int>()));
                    m_cells[cell] = 0;   // the piece leaves its cell
                    // every cell the chains of jumps reach, each by the first chain found
                    var reached = new Dictionary<int, List<int>> { [cell] = new List<int> { cell } };
                    var queue = new Queue<int>(new[] { cell });
                    while (queue.Count > 0)
                    {
                        int at = queue.Dequeue();
                        foreach (int d in s_sides)
                        {
                            int over = next(at, d), to = over < 0 ? -1 : next(over, d);
                            if (to < 0 || m_cells[over] == 0 || m_cells[to] != 0 || reached.ContainsKey(to)) continue;
                            reached[to] = reached[at].Append(to).ToList();
                            queue.Enqueue(to);
                            all.Add((reached[to], new List<int>()));
                        }
                    }
                    m_cells[cell] = s;
                }
                return all;
            }
        }

        // Chess, cell = row * 8 + column with black's first rank on row 0, a piece coded colour * 10 + kind (1 pawn,
        // 2 knight, 3 bishop, 4 rook, 5 queen, 6 king): every legal move with castling, en passant and promotion; the
        // game ends at mate (the mater wins) or stalemate (a draw).
        class Chess : Board
        {
            int[] m_cells = new int[64];
            readonly bool[] m_moved = new bool[64];   // a king or rook has left its first cell
            int m_passed = -1;                      // the cell a pawn has just jumped over
            List<Move> m_moves;

            struct Move { public int from, to, taken, rookFrom, rookTo; public bool promotes; }

            public Chess(World world, Table t) : base(world, t)
            {
                int[] rank = { 4, 2, 3, 5, 6, 3, 2, 4 };
                for (int c = 0; c < 8; c++)
                {
                    m_cells[c] = 20 + rank[c];
                    m_cells[8 + c] = 21;
                    m_cells[48 + c] = 11;
                    m_cells[56 + c] = 10 + rank[c];
                }
            }

            public override void begin()
            {
                m_turn = m_users.FindIndex(u => color(u) == 1);
                roundBegin(E("board", At("set", string.Join(";", Enumerable.Range(0, 64).Where(x => m_cells[x] != 0).Select(x => x + "," + m_cells[x])))));
                offerNext();
            }

            void offerNext()
            {
                int s = color(mover);
                m_moves = legal(s);
                if (m_moves.Count == 0)
                {
                    end(attacked(m_cells, Array.IndexOf(m_cells, s * 10 + 6), 3 - s) ? other(mover) : 0);
                    return;
                }
                offer(mover, m_moves.GroupBy(m => m.from).Select(g => E("turn", At("id", g.Key + "," + m_cells[g.Key] + "," + g.Key),
                    At("end", string.Join(";", g.Select(end))), g.Any(m => m.promotes) ? At("change", string.Join(";", new[] { 5, 4, 3, 2 }.Select(k => s * 10 + k))) : null)));
            }

            // "cell,taken" and, for en passant, the cell of the pawn taken beside it.
            string end(Move m)
            {
                return m.taken >= 0 && m.taken != m.to ? m.to + ",0,0," + m.taken : m.to + "," + (m.taken == m.to ? 1 : 0);
            }

            public override void turn(int uid, XElement turn)
            {
                mine(uid);
                Move m = m_moves.FirstOrDefault(x => x.from == turn.I("begin") && x.to == turn.I("end") && turn.A("begin").Length > 0);
                if (m.to == m.from) throw new Fail(20003);
                int s = color(uid), piece = m_cells[m.from], change = turn.I("change");
                if (m.promotes && (change / 10 != s || change % 10 < 2 || change % 10 > 5)) throw new Fail(20003);
                XElement echo = E("turn", At("id", m.from + "," + piece + "," + m.from), At("end", end(m)), m.promotes ? At("change", change) : null,
                    m.rookFrom != m.rookTo ? At("castle", m.rookFrom + "," + m.rookTo) : null);
                m_cells = play(m_cells, m);
                if (m.promotes) m_cells[m.to] = change;
                m_moved[m.from] = m_moved[m.to] = true;
                m_passed = piece % 10 == 1 && Math.Abs(m.to - m.from) == 16 ? (m.from + m.to) / 2 : -1;
                made(uid, echo);
                m_turn = 1 - m_turn;
                offerNext();
            }

            static int[] play(int[] cells, Move m)
            {
                int[] after = (int[])cells.Clone();
                if (m.taken >= 0) after[m.taken] = 0;
                after[m.to] = after[m.from];
                after[m.from] = 0;
                if (m.rookFrom != m.rookTo)
                {
                    after[m.rookTo] = after[m.rookFrom];
                    after[m.rookFrom] = 0;
                }
                return after;
            }

            static int at(int cell, int dr, int dc)
            {
                int r = cell / 8 + dr, c = cell % 8 + dc;
                return r < 0 || r > 7 || c < 0 || c > 7 ? -1 : r * 8 + c;
            }

            static readonly (int, int)[] s_knight = { (1, 2), (2, 1), (-1, 2), (-2, 1), (1, -2), (2, -1), (-1, -2), (-2, -1) },
                s_straight = { (1, 0), (-1, 0), (0, 1), (0, -1) }, s_diagonal = { (1, 1), (1, -1), (-1, 1), (-1, -1) };

            // Whether side s attacks the cell.
            static bool attacked(int[] cells, int cell, int s)
            {
                int up = s == 1 ? 1 : -1;   // a white pawn attacks from the row below
                foreach (int dc in new[] { -1, 1 })
                    if (at(cell, up, dc) is int p && p >= 0 && cells[p] == s * 10 + 1) return true;
                foreach (var (dr, dc) in s_knight)
                    if (at(cell, dr, dc) is int p && p >= 0 && cells[p] == s * 10 + 2) return true;
                foreach (var (dr, dc) in s_straight.Concat(s_diagonal))
                {
                    bool straight = dr == 0 || dc == 0;
                    for (int p = at(cell, dr, dc), n = 1; p >= 0; p = at(p, dr, dc), n++)
                    {
                        if (cells[p] == 0) continue;
                        int k = cells[p] % 10;
                        if (cells[p] / 10 == s && (k == 5 || k == (straight ? 4 : 3) || (k == 6 && n == 1))) return true;
                        break;
                    }
                }
                return false;
            }

            List<Move> legal(int s)
            {
                var all = new List<Move>();
                void add(int from, int to, int taken) { all.Add(new Move { from = from, to = to, taken = taken, promotes = m_cells[from] % 10 == 1 && (to < 8 || to > 55) }); }
                for (int from = 0; from < 64; from++)
                {
                    if (m_cells[from] / 10 != s) continue;
                    int kind = m_cells[from] % 10, ahead = s == 1 ? -1 : 1;
                    if (kind == 1)
                    {
                        int one = at(from, ahead, 0);
                        if (one >= 0 && m_cells[one] == 0)
                        {
                            add(from, one, -1);
                            int two = at(one, ahead, 0);
                            if (from / 8 == (s == 1 ? 6 : 1) && m_cells[two] == 0) add(from, two, -1);
                        }
                        foreach (int dc in new[] { -1, 1 })
                        {
                            int to = at(from, ahead, dc);
                            if (to < 0) continue;
                            if (m_cells[to] / 10 == 3 - s) add(from, to, to);
                            else if (to == m_passed) add(from, to, at(to, -ahead, 0));
                        }
                        continue;
                    }
                    var dirs = kind == 2 ? s_knight : kind == 3 ? s_diagonal : kind == 4 ? s_straight : s_straight.Concat(s_diagonal).ToArray();
                    foreach (var (dr, dc) in dirs)
                        for (int to = at(from, dr, dc); to >= 0; to = kind == 2 || kind == 6 ? -1 : at(to, dr, dc))
                        {
                            if (m_cells[to] / 10 == s) break;
                            add(from, to, m_cells[to] == 0 ? -1 : to);
                            if (m_cells[to] != 0) break;
                        }
                    // castling: king and rook unmoved, the cells between empty, the king not in check nor passing one
                    if (kind == 6 && !m_moved[from] && from == (s == 1 ? 60 : 4) && !attacked(m_cells, from, 3 - s))
                        foreach (int rook in new[] { from - 4, from + 3 })
                        {
                            int dir = rook < from ? -1 : 1;
                            if (m_moved[rook] || m_cells[rook] != s * 10 + 4) continue;
                            if (Enumerable.Range(Math.Min(from, rook) + 1, Math.Abs(rook - from) - 1).Any(x => m_cells[x] != 0)) continue;
                            if (attacked(m_cells, from + dir, 3 - s)) continue;
                            all.Add(new Move { from = from, to = from + 2 * dir, taken = -1, rookFrom = rook, rookTo = from + dir });
                        }
                }
                return all.Where(m => { int[] after = play(m_cells, m); return !attacked(after, Array.IndexOf(after, s * 10 + 6), 3 - s); }).ToList();
            }
        }

        // Nardi, both colours counted along their own way (progress 0-23 from the start, 24 borne off) and shown on the
        // client's points 1-24, white from 24 down to 1: nardik (short, backgammon: black from 1 up to 24, a lone checker
        // is hit to the bar, server cell 25) and nardid (long: black from 12 down to 1 and on from 24 to 13, no
        // hitting, one checker off the head a turn, two on a double of the first turn). First each player rolls a die for the first move, then the mover
        // rolls two, moves a checker a die at a time (each step offered from the dice left, a double four times) and
        // commits when no step is left; the first to bear off all fifteen wins.
        class Nardi : Board
        {
            readonly bool m_long;
            readonly int[][] m_at = { new int[25], new int[25] };   // each colour's checkers by progress, [24] borne off
            readonly int[] m_bar = new int[2];
            readonly int[] m_first = new int[2];                   // the first-move dice, by player index
            readonly List<int> m_dice = new List<int>();
            readonly List<(int from, int to, int die, bool hit)> m_steps = new List<(int, int, int, bool)>();
            readonly int[] m_turns = new int[2];                    // turns played, by colour
            List<(int from, int to, int die, bool hit)> m_moves = new List<(int, int, int, bool)>();

            public Nardi(World world, Table t) : base(world, t)
            {
                m_long = t.m_handle == "nardid";
                foreach (int c in new[] { 0, 1 })
                    if (m_long) m_at[c][0] = 15;
                    else { m_at[c][0] = 2; m_at[c][11] = 5; m_at[c][16] = 3; m_at[c][18] = 5; }
            }

            // The client's point of a colour's progress (0 for borne off, 25 for the bar), and back.
            int point(int c, int progress)
            {
                if (progress >= 24) return 0;
                if (progress < 0) return 25;
                return c == 1 || !m_long ? (c == 1 ? 24 - progress : progress + 1) : ((11 - progress) % 24 + 24) % 24 + 1;
            }

            int progress(int c, int at) { return at == 25 ? -1 : at == 0 ? 24 : Enumerable.Range(0, 24).First(p => point(c, p) == at); }

            // The checkers of colour c on a client point (c 1 white, 2 black).
            int on(int c, int at) { return at < 1 || at > 24 ? 0 : m_at[c - 1][progress(c, at)]; }

            public override void begin()
            {
                roundBegin(E("board", At("stake", 1), At("white", board(1)), At("black", board(2))));
                foreach (int u in m_users) offer(u, E("turn", At("firstbrick", 1)));
            }

            string board(int c)
            {
                return string.Join(",", Enumerable.Range(0, 24).Where(p => m_at[c - 1][p] > 0).Select(p => point(c, p) + ":" + m_at[c - 1][p]));
            }

            static int die() { return RandomNumberGenerator.GetInt32(1, 7); }

            public override void turn(int uid, XElement turn)
            {
                int i = m_users.IndexOf(uid), c = color(uid);
                if (turn.Attribute("firstbrick") != null)
                {
                    if (m_first[i] != 0 || m_dice.Count > 0 || m_turns.Sum() > 0) throw new Fail(20003);
                    m_first[i] = die();
                    bool tie = m_first[1 - i] != 0 && m_first[1 - i] == m_first[i];
                    made(uid, E("turn", At("firstbrick", m_first[i]), tie ? At("retry", 1) : null));
                    if (tie)
                    {
                        m_first[0] = m_first[1] = 0;
                        foreach (int u in m_users) offer(u, E("turn", At("firstbrick", 1)));
                    }
                    else if (m_first[1 - i] != 0)
                    {
                        m_turn = m_first[0] > m_first[1] ? 0 : 1;
                        offer(mover, E("turn", At("brick", 1)));
                    }
                    return;
                }
                mine(uid);
                if (turn.Attribute("brick") != null)
                {
                    if (m_dice.Count > 0 || m_steps.Count > 0) throw new Fail(20003);
                    int d1 = die(), d2 = die();
                    m_dice.AddRange(d1 == d2 ? new[] { d1, d1, d1, d1 } : new[] { d1, d2 });
                    made(uid, E("turn", At("brick", d1 * 10 + d2)));
                    offerSteps(c);
                }
                else if (turn.Attribute("begin") != null)
                {
                    var m = m_moves.FirstOrDefault(x => x.from == turn.I("begin") && x.to == turn.I("end"));
                    if (m.die == 0) throw new Fail(20003);
                    play(c, m.from, m.to, m.hit, 1);
                    m_dice.Remove(m.die);
                    m_steps.Add(m);
                    made(uid, E("turn", At("step", m.from + "," + m.to)));
                    if (m_at[c - 1][24] == 15) end(uid);
                    else offerSteps(c);
                }
                else if (turn.Attribute("commit") != null)
                {
                    if (m_moves.Count > 0 || (m_dice.Count == 0 && m_steps.Count == 0)) throw new Fail(20003);
                    made(uid, E("turn", At("commit", 1), m_steps.Count > 0 ? At("set", string.Join(";", m_steps.Select(x => x.from + "," + x.to))) : null,
                        m_steps.Any(x => x.hit) ? At("del", string.Join(",", m_steps.Where(x => x.hit).Select(x => x.to))) : null));
                    m_steps.Clear();
                    m_dice.Clear();
                    m_turns[c - 1]++;
                    m_turn = 1 - m_turn;
                    offer(mover, E("turn", At("brick", 1)));
                }
                else if ((turn.Attribute("back") != null || turn.Attribute("rollback") != null) && m_steps.Count > 0)
                {
                    // the last step taken back, or all of this turn's: each moves back from where it went, the
                    // checker it hit back off the bar
                    var undone = m_steps.AsEnumerable().Reverse().Take(turn.Attribute("back") != null ? 1 : m_steps.Count).ToList();
                    foreach (var m in undone)
                    {
                        play(c, m.from, m.to, m.hit, -1);
                        m_dice.Add(m.die);
                        m_steps.Remove(m);
                    }
                    made(uid, E("turn", At(turn.Attribute("back") != null ? "back" : "rollback", string.Join(";", undone.Select(m => m.to + "," + m.from + (m_long ? "" : ":" + (m.hit ? 1 : 0)))))));
                    offerSteps(c);
                }
                else
                    throw new Fail(20003);
            }

            // Moves a checker of colour c (by -1: back), a hit checker to its bar and back.
            void play(int c, int from, int to, bool hit, int by)
            {
                int p = progress(c, from), q = progress(c, to);
                if (p < 0) m_bar[c - 1] -= by; else m_at[c - 1][p] -= by;
                m_at[c - 1][Math.Min(q, 24)] += by;
                if (hit)
                {
                    m_at[2 - c][progress(3 - c, to)] -= by;
                    m_bar[2 - c] += by;
                }
            }

            void offerSteps(int c)
            {
                m_moves = moves(c);
                if (m_moves.Count == 0)
                    offer(mover, E("turn", At("nostep", 1)));
                else
                    offer(mover, E("turn", At("step", string.Join(";", m_moves.GroupBy(m => m.from).Select(g => g.Key + "," + string.Join(",",
                        g.Select(m => m_long ? m.to.ToString() : m.to + ":" + (m.hit ? 1 : 0))))))));
            }

            // Each step one die of those left allows: a checker off the bar first (nardik), onto a point the other
            // colour doesn't hold (a lone one it hits, nardik), or off the board once all are home, with a higher die
            // only from the farthest point.
            List<(int, int, int, bool)> moves(int c)
            {
                var all = new List<(int, int, int, bool)>();
                int[] mine = m_at[c - 1];
                bool home = m_bar[c - 1] == 0 && Enumerable.Range(0, 18).All(p => mine[p] == 0);
                int farthest = Enumerable.Range(18, 6).FirstOrDefault(p => mine[p] > 0, 24);
                bool headUsed = m_steps.Count(x => progress(c, x.from) == 0) >= (m_long && m_turns[c - 1] == 0 && m_dice.Concat(m_steps.Select(x => 0)).Count() == 4 ? 2 : 1);
                foreach (int d in m_dice.Distinct())
                    for (int p = -1; p < 24; p++)
                    {
                        if (p < 0 ? m_bar[c - 1] == 0 : mine[p] == 0 || m_bar[c - 1] > 0) continue;
                        if (m_long && p == 0 && headUsed) continue;
                        int q = p + d;
                        if (q >= 24)
                        {
                            if (home && (q == 24 || p == farthest)) all.Add((point(c, p), 0, d, false));
                            continue;
                        }
                        int theirs = on(3 - c, point(c, q));
                        if (theirs == 0 || (!m_long && theirs == 1)) all.Add((point(c, p), point(c, q), d, theirs == 1));
                    }
                // one step a pair of cells (the smaller die first)
                return all.GroupBy(m => (m.Item1, m.Item2)).Select(g => g.OrderBy(m => m.Item3).First()).ToList();
            }
        }

        // Dominoes: 28 bones named by their pips ("06"), seven dealt to each of two players (five to each of more), the
        // rest the stock. The holder of the lowest double begins; a bone goes on an end that shows one of its pips
        // (the first bone's first pip is end 1, its second end 2; in domino_osel a double first makes a cross of
        // four ends); who can't go draws from the stock (when the convention draws) until he can, else passes. The
        // first to lay his last bone wins; when no one can go, the lightest hand.
        class Domino : Board
        {
            readonly Dictionary<int, List<string>> m_hands = new Dictionary<int, List<string>>();
            readonly List<string> m_stock = new List<string>();
            readonly Dictionary<int, int> m_ends = new Dictionary<int, int>();   // end -> the pips it shows (-1 locked)
            readonly bool m_draws;
            int m_passes;

            public Domino(World world, Table t) : base(world, t)
            {
                m_draws = t.m_handle != "domino_classical" || t.convInt("dobor") != 0;
                var bones = new List<string>();
                for (int a = 0; a < 7; a++)
                    for (int b = a; b < 7; b++) bones.Add(a + "" + b);
                string[] deck = bones.ToArray();
                RandomNumberGenerator.Shuffle<string>(deck);
                int each = m_users.Count == 2 ? 7 : 5;
                for (int i = 0; i < m_users.Count; i++) m_hands[m_users[i]] = deck.Skip(i * each).Take(each).ToList();
                m_stock.AddRange(deck.Skip(m_users.Count * each));
            }

            public override int color(int uid) { return 0; }

            static int pips(string bone) { return (bone[0] - '0') + (bone[1] - '0'); }

            public override void begin()
            {
                // each player sees his own bones; the others' are faced down, as many 00s
                foreach (int to in m_table.everyone)
                    push(new[] { to }, "round_begin", E("users", m_users.Select(u => user(u, E("cards", At("deal", string.Join(",", u == to ? m_hands[u] : m_hands[u].Select(b => "00"))))))), E("game"));
                string low = m_hands.Values.SelectMany(h => h).Where(b => b[0] == b[1]).OrderBy(b => b).FirstOrDefault();
                m_turn = low == null ? 0 : m_users.FindIndex(u => m_hands[u].Contains(low));
                offerNext();
            }

            // The ends a bone fits: end -> the pips left open on it.
            Dictionary<int, List<string>> fits(List<string> hand)
            {
                if (m_ends.Count == 0) return new Dictionary<int, List<string>> { [1] = hand.ToList() };
                return m_ends.Where(e => e.Value >= 0).ToDictionary(e => e.Key, e => hand.Where(b => b[0] - '0' == e.Value || b[1] - '0' == e.Value).ToList())
                    .Where(e => e.Value.Count > 0).ToDictionary(e => e.Key, e => e.Value);
            }

            void offerNext()
            {
                List<string> hand = m_hands[mover];
                var drawn = new List<string>();
                while (fits(hand).Count == 0 && m_draws && m_stock.Count > 0)
                {
                    drawn.Add(m_stock[0]);
                    hand.Add(m_stock[0]);
                    m_stock.RemoveAt(0);
                }
                var sets = fits(hand);
                if (sets.Count == 0 && drawn.Count == 0)
                {
                    // nothing to lay and nothing to draw: the turn passes, and when it has gone round, the game is blocked
                    if (++m_passes >= m_users.Count) { blocked(); return; }
                    m_turn = (m_turn + 1) % m_users.Count;
                    offerNext();
                    return;
                }
                foreach (int to in m_table.everyone)
                    push(new[] { to }, "turn_offer", user(mover, to != mover ? E("turn", drawn.Count > 0 ? At("countadd", drawn.Count) : null)
                        : E("turn", drawn.Count > 0 ? At("add", string.Join(",", drawn)) : null, sets.Select(e => At("set" + e.Key, string.Join(",", e.Value))))));
            }

            public override void turn(int uid, XElement turn)
            {
                mine(uid);
                List<string> hand = m_hands[uid];
                var laid = turn.Attributes().Where(a => a.Name.LocalName.StartsWith("end")).ToList();
                if (laid.Count == 0)
                {
                    // a pass, when nothing fits
                    if (fits(hand).Count > 0) throw new Fail(20003);
                    made(uid, E("turn"));
                    if (++m_passes >= m_users.Count) { blocked(); return; }
                    m_turn = (m_turn + 1) % m_users.Count;
                    offerNext();
                    return;
                }
                var sets = fits(hand);
                foreach (XAttribute a in laid)
                {
                    int end = int.Parse(a.Name.LocalName.Substring(3));
                    if (!sets.TryGetValue(end, out List<string> fit) || !fit.Contains(a.Value)) throw new Fail(20003);
                }
                foreach (XAttribute a in laid)
                {
                    int end = int.Parse(a.Name.LocalName.Substring(3));
                    string bone = a.Value;
                    hand.Remove(bone);
                    int x = bone[0] - '0', y = bone[1] - '0';
                    if (m_ends.Count == 0)
                    {
                        m_ends[1] = x;
                        m_ends[2] = y;
                        if (x == y && m_table.m_handle == "domino_osel") m_ends[3] = m_ends[4] = x;
                    }
                    else
                    {
                        m_ends[end] = m_ends[end] == x ? y : x;
                        if (turn.Attribute("cross") != null && x == y && !m_ends.ContainsKey(3)) m_ends[3] = m_ends[4] = x;
                    }
                    if (turn.Attribute("lock" + end) != null) m_ends[end] = -1;
                }
                m_passes = 0;
                made(uid, E("turn", laid.Select(a => new XAttribute(a)), turn.Attributes().Where(a => a.Name.LocalName.StartsWith("lock") || a.Name.LocalName == "cross").Select(a => new XAttribute(a))));
                if (hand.Count == 0) { end(uid); return; }
                m_turn = (m_turn + 1) % m_users.Count;
                offerNext();
            }

            // No one can go: the lightest hand wins, two equally light ones draw.
            void blocked()
            {
                int least = m_users.Min(u => m_hands[u].Sum(pips));
                var lightest = m_users.Where(u => m_hands[u].Sum(pips) == least).ToList();
                end(lightest.Count == 1 ? lightest[0] : 0);
            }
        }
    }
}
