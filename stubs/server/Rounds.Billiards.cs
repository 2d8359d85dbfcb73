// Part of the game server stand-in (see Program.cs): not the real server; it answers the client from what it keeps in memory.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Security.Cryptography;
using System.Xml.Linq;
using Jitter2;
using Jitter2.Collision.Shapes;
using Jitter2.Dynamics;
using Jitter2.LinearMath;
using static StandInServer.X;

namespace StandInServer
{
    // The billiards rounds: eight-ball and nine-ball (pool_8, pool_9), snooker and the American pyramid (piramida_amer).
    // The client sends only its cue's angle and speed; the server rolls the balls and sends back what they did as the
    // timeline EVRONIABallMovement draws: "t=entries;..." where an entry is "id,x,y" for a ball struck by a ball,
    // "c,id,x,y" off a cushion, "a,id,x,y" where it stops and "p,id,x,y,-n" into pocket n. The balls roll in a Jitter2
    // world: spheres on the cloth's plane (no gravity, no friction between them) inside four static boxes for the
    // cushions; each millisecond the server slows every ball by the cloth's rolling resistance, takes a ball whose
    // velocity the step changed as struck, and a ball near a pocket's mouth as pocketed. Each game is the plainest of its
    // rules: the first seat breaks, a foul (the cue ball pocketed or no ball hit; in nine-ball and snooker also the wrong
    // ball first, in snooker a ball not on pocketed) passes the turn, a legal pot keeps it, a pocketed cue ball is
    // spotted again; the game ends when the balls that decide it are down, or by a surrender, and the stake moves to the
    // winner. There is no ball in hand and no clock.
    public partial class World
    {
        readonly Dictionary<int, Billiards> m_billiards = new Dictionary<int, Billiards>();   // by table

        partial void billiardsRounds()
        {
            m_rounds["pool_8"] = (c, t, what, cmd) => billiardsRound(c, t, what, cmd, () => new Pool8());
            m_rounds["snooker"] = (c, t, what, cmd) => billiardsRound(c, t, what, cmd, () => new Snooker());
            m_rounds["pool_9"] = (c, t, what, cmd) => billiardsRound(c, t, what, cmd, () => new Pool9());
            m_rounds["piramida_amer"] = (c, t, what, cmd) => billiardsRound(c, t, what, cmd, () => new Pyramid());
        }

        XElement billiardsRound(Conn c, Table t, string what, XElement cmd, Func<Billiards> make)
        {
            if (what == "game_begin")
            {
                Billiards b = m_billiards[t.m_id] = make();
                b.begin(this, t);
                return E("ok");
            }
            if (what != "turn_make" && what != "surrender_request2")
                return null;
            if (!m_billiards.TryGetValue(t.m_id, out Billiards round) || round.m_over)
                throw new Fail(9002007);   // no round runs
            int seat = Array.IndexOf(round.m_users, me(c).m_id);
            if (seat < 0 || (what == "turn_make" && seat != round.m_turn))
                throw new Fail(9002025);   // not this seat's turn
            if (what == "surrender_request2")
                surrender(t, me(c).m_id);
            else
                round.shot(seat, cmd.Element("turn") ?? cmd.Element("data")?.Element("turn") ?? throw new Fail(9001027));
            return E("ok");
        }

        // A game at a billiards table: its two seats (users in place order), the balls on the cloth and the seat to shoot.
        abstract class Billiards
        {
            World m_world;
            Table m_table;
            public int[] m_users;
            public int m_turn;
            public bool m_over;
            protected readonly int[] m_score = new int[2];
            protected readonly Dictionary<int, (float x, float y)> m_balls = new Dictionary<int, (float, float)>();
            protected readonly List<string> m_spotted = new List<string>();   // "id,x,y" of the balls put back after a shot
            protected float m_width, m_height, m_radius;
            protected int m_cue;
            protected (float x, float y) m_cueSpot;

            public void begin(World world, Table t)
            {
                m_world = world;
                m_table = t;
                m_users = t.m_seats.Values.ToArray();
                rack();
                m_balls[m_cue] = m_cueSpot;
                push("round_begin", E("users", Enumerable.Range(0, 2).Select(s => user(s))),
                    E("game", E("board", At("data", string.Join(";", m_balls.Select(b => b.Key + "," + F(b.Value.x) + "," + F(b.Value.y)))))));
                offer(0);
            }

            // The balls' places at the break, the cue ball's spot and the table's size.
            protected abstract void rack();

            // What the rules make of a shot: the fault node of a foul (null when legal), the seat to shoot next (-1 when
            // the game is over), and the winner then (-1 a draw).
            protected abstract (XElement fault, int next, int winner) judge(int seat, Shot shot);

            protected virtual IEnumerable<XAttribute> info(int seat) { yield return At("score", m_score[seat]); }

            protected virtual XElement turn() { return E("turn", At("id", m_cue), At("cue_ball_in_hand", 0)); }

            // A seat's node in a push: its user, clocks and score.
            XElement user(int seat, params object[] content) { return E("user", At("id", m_users[seat]), timer(m_table), E("info", info(seat)), content); }

            void push(string what, params object[] content)
            {
                foreach (int uid in m_table.everyone.ToList())
                    m_world.afterReply(() => World.push(m_world.user(uid), m_table.path + "/" + what, content));
            }

            void offer(int seat)
            {
                m_turn = seat;
                push("turn_offer", user(seat, turn()));
            }

            public void shot(int seat, XElement turn)
            {
                float speed = float.Parse("0" + turn.A("velocity"), CultureInfo.InvariantCulture), angle;
                if (turn.I("id") != m_cue || speed <= 0 || speed > 500 || !float.TryParse(turn.A("angle"), NumberStyles.Float, CultureInfo.InvariantCulture, out angle))
                    throw new Fail(9001027);   // only a stroke of the cue ball is offered
                m_spotted.Clear();
                Shot s = roll(m_balls, m_cue, angle, speed, m_width, m_height, m_radius);
                if (!m_balls.ContainsKey(m_cue))
                    spot(m_cue, m_cueSpot);
                (XElement fault, int next, int winner) = judge(seat, s);
                XElement collision = E("collision", At("data0", s.m_timeline), fault);
                push("turn_make", Enumerable.Range(0, 2).Select(i => i != seat ? user(i) : user(i, E("turn",
                    E("cue", At("data", turn.A("angle") + "," + F(speed))), collision), tableOpen(), m_spotted.Count == 0 ? null : E("spotting", At("colors", string.Join(",", m_spotted))))));
                if (next < 0)
                    end(winner);
                else
                    offer(next);
            }

            // Eight-ball says whether the groups are still to be chosen.
            protected virtual XElement tableOpen() { return null; }

            // Puts a ball back on its spot, or beside it along the table's length when a ball stands there.
            protected void spot(int id, (float x, float y) at)
            {
                float step = at.x < m_width / 2 ? 1 : -1;
                while (m_balls.Any(b => b.Key != id && Math.Pow(b.Value.x - at.x, 2) + Math.Pow(b.Value.y - at.y, 2) < 4 * m_radius * m_radius))
                    at.x += step;
                m_balls[id] = at;
                m_spotted.Add(id + "," + F(at.x) + "," + F(at.y));
            }

            // The game's end: round_end (none once a seat has left), then game_end with the stake moved from the loser to the
            // winner; the table waits for its next game.
            public void end(int winner)
            {
                m_over = true;
                m_turn = -1;
                if (m_users.All(m_table.m_seats.ContainsValue)) push("round_end", E("users", Enumerable.Range(0, 2).Select(s => user(s))));
                long bet = m_table.convInt("bet");
                long[] cash = Enumerable.Range(0, 2).Select(s => winner < 0 ? 0 : s == winner ? bet : -bet).ToArray();
                push("game_end", E("users", Enumerable.Range(0, 2).Select(s => E("user", At("id", m_users[s]),
                    E("result", At("cash", cash[s]), At("result", winner < 0 ? "draw" : s == winner ? "win" : "lose"), At("rate_before", 0), At("rate_after", 0))))));
                m_world.gameSettle(m_table, m_users, cash);
            }

            // The table's cloth and balls: its size, the balls' radius and the cue ball on its spot four fifths down the table.
            protected void table(float width, float height, float radius, int cue)
            {
                m_width = width;
                m_height = height;
                m_radius = radius;
                m_cue = cue;
                m_cueSpot = (width * 0.8f, height / 2);
            }

            // A foul of that reason, with the penalty that goes to the other seat.
            protected static XElement foul(int reason, int penalty) { return E("fault", At("reason", reason), At("data", penalty), At("snooker", 0), At("place", "")); }

            // A triangle of balls with its apex at x, y and its rows toward the top cushion (x = 0).
            protected void triangle(float x, float y, int[] ids)
            {
                float d = 2 * m_radius + 0.01f;
                for (int row = 0, n = 0; n < ids.Length; row++)
                    for (int i = 0; i <= row && n < ids.Length; i++)
                        m_balls[ids[n++]] = (x - row * d * (float)Math.Sqrt(0.75), y + (i - row / 2f) * d);
            }

            protected static int[] shuffled(params int[] ids)
            {
                RandomNumberGenerator.Shuffle<int>(ids);
                return ids;
            }
        }

        // What a shot did: the timeline the client draws, the first ball the cue ball struck (0 none) and the balls
        // pocketed, in order.
        sealed class Shot
        {
            public string m_timeline;
            public int m_first;
            public readonly List<int> m_pocketed = new List<int>();
        }

        static string F(float v) { return v.ToString("F3", CultureInfo.InvariantCulture); }

        const float s_rolling = 26.895f;   // the cloth's deceleration, cm/s², as the client's cue guide (EVRONIAKiy.acc) reckons it
        const float s_step = 0.001f;

        // Rolls the cue ball at speed (cm/s) along angle (degrees; 0 toward x, 90 toward y = 0) among the balls, which
        // are left where they stop (a pocketed ball is taken off).
        static Shot roll(Dictionary<int, (float x, float y)> balls, int cue, float angle, float speed, float width, float height, float r)
        {
            Shot shot = new Shot();
            using Jitter2.World w = new Jitter2.World { Gravity = JVector.Zero, AllowDeactivation = false };
            var bodies = new Dictionary<int, RigidBody>();
            foreach (var (id, at) in balls)
                bodies[id] = body(w, new SphereShape(r), at.x, at.y, MotionType.Dynamic);
            foreach (var (x, y, sx, sy) in new[] { (-10f, height / 2, 20f, height + 40), (width + 10, height / 2, 20f, height + 40), (width / 2, -10f, width + 40, 20f), (width / 2, height + 10, width + 40, 20f) })
                body(w, new BoxShape(sx, 4 * r, sy), x, y, MotionType.Static);
            double a = angle * Math.PI / 180;
            bodies[cue].Velocity = new JVector((float)(speed * Math.Cos(a)), 0, (float)(-speed * Math.Sin(a)));
            (float x, float y)[] pockets = { (0, 0), (width / 2, 0), (width, 0), (width, height), (width / 2, height), (0, height) };
            var steps = new List<string> { "0.000=" + cue + "," + F(balls[cue].x) + "," + F(balls[cue].y) };
            for (int i = 1; i < 60000 && bodies.Values.Any(b => b.Velocity.LengthSquared() > 0); i++)
            {
                var before = bodies.ToDictionary(b => b.Key, b => b.Value.Velocity);
                var was = bodies.ToDictionary(b => b.Key, b => b.Value.Position);
                w.Step(s_step, false);
                var events = new List<string>();
                foreach (var (id, b) in bodies.ToList())
                {
                    // a ball stays on the cloth: the solver's lift would carry it over a cushion
                    b.Position = new JVector(b.Position.X, 0, b.Position.Z);
                    b.Velocity = new JVector(b.Velocity.X, 0, b.Velocity.Z);
                    if (before[id].LengthSquared() == 0 && b.Velocity.Length() < 2)
                    {
                        // a ball at rest stays so: the solver's nudges between balls in touch are no strokes
                        b.Position = was[id];
                        b.Velocity = JVector.Zero;
                        continue;
                    }
                    float x = b.Position.X, y = b.Position.Z;
                    string at = id + "," + F(x) + "," + F(y);
                    int pocket = before[id].LengthSquared() > 0 ? Array.FindIndex(pockets, p => Math.Pow(p.x - x, 2) + Math.Pow(p.y - y, 2) < Math.Pow((p.x == width / 2 ? 2f : 2.3f) * r, 2)) : -1;
                    if (pocket >= 0)
                    {
                        events.Add("p," + at + ",-" + (pocket + 1));
                        shot.m_pocketed.Add(id);
                        w.Remove(b);
                        bodies.Remove(id);
                        continue;
                    }
                    if ((b.Velocity - before[id]).Length() > 0.5f)
                    {
                        // struck: by the nearest ball in touch (or parted from it by this step), else by a cushion
                        int by = bodies.Where(o => o.Key != id && (o.Value.Position - b.Position).Length() < 2 * r + 0.25f + (o.Value.Velocity - b.Velocity).Length() * s_step)
                            .OrderBy(o => (o.Value.Position - b.Position).Length()).Select(o => o.Key).FirstOrDefault();
                        events.Add(by == 0 ? "c," + at : at);
                        if (shot.m_first == 0 && by != 0 && (id == cue || by == cue))
                            shot.m_first = id == cue ? by : id;
                    }
                    float v = b.Velocity.Length();
                    if (v > 0)
                    {
                        b.Velocity *= Math.Max(0, v - s_rolling * s_step) / v;
                        if (b.Velocity.LengthSquared() == 0)
                            events.Add("a," + at);
                    }
                }
                if (events.Count > 0)
                    steps.Add((i * s_step).ToString("F3", CultureInfo.InvariantCulture) + "=" + string.Join(",", events));
            }
            balls.Clear();
            foreach (var (id, b) in bodies)
                balls[id] = (b.Position.X, b.Position.Z);
            shot.m_timeline = string.Join(";", steps);
            return shot;
        }

        // A body of the table's world at x, y of the cloth: a ball or a cushion.
        static RigidBody body(Jitter2.World w, RigidBodyShape shape, float x, float y, MotionType motion)
        {
            RigidBody b = w.CreateRigidBody();
            b.AddShape(shape);
            b.Position = new JVector(x, 0, y);
            b.MotionType = motion;
            b.AffectedByGravity = false;
            b.Friction = 0;
            b.Restitution = 0.9f;
            b.Damping = (0, 0);
            return b;
        }

        // Eight-ball on the client's table (233.68 x 116.84): solids 1-7, stripes 9-15, the 8 and the cue ball 16. The
        // first seat to pocket a ball legally on the open table takes its group; the 8 ends the game, won by the seat
        // that pockets it legally with its group cleared, lost by a seat that pockets it otherwise.
        class Pool8 : Billiards
        {
            readonly int[] m_group = new int[2];   // 0 not chosen, 1 solids, 2 stripes
            readonly List<int> m_down = new List<int>();

            static int group(int id) { return id < 8 ? 1 : id > 8 && id < 16 ? 2 : 0; }

            protected override void rack()
            {
                table(233.68f, 116.84f, 3.7973f, 16);
                int[] others = shuffled(2, 3, 4, 5, 6, 7, 9, 10, 11, 12, 13, 14, 15);
                triangle(m_width / 4, m_height / 2, new[] { 1 }.Concat(others.Take(3)).Append(8).Concat(others.Skip(3)).ToArray());
            }

            protected override IEnumerable<XAttribute> info(int seat)
            {
                List<int> mine = m_down.Where(id => m_group[seat] != 0 && group(id) == m_group[seat]).ToList();
                yield return At("score", mine.Count);
                if (mine.Count > 0)
                    yield return At(m_group[seat] == 1 ? "solids" : "stripes", string.Join(",", mine));
            }

            protected override XElement tableOpen() { return E("table", At("open", m_group[0] == 0 ? 1 : 0)); }

            protected override (XElement fault, int next, int winner) judge(int seat, Shot shot)
            {
                int reason = shot.m_pocketed.Contains(m_cue) ? 21 : shot.m_first == 0 ? 22 : 0;
                List<int> objects = shot.m_pocketed.Where(id => id != m_cue).ToList();
                m_down.AddRange(objects.Where(id => id != 8));
                XElement fault = reason == 0 ? null : foul(reason, 0);
                if (objects.Contains(8))
                {
                    bool cleared = m_group[seat] != 0 && !m_balls.Keys.Any(id => group(id) == m_group[seat]);
                    return (fault, -1, reason == 0 && cleared ? seat : 1 - seat);
                }
                if (reason != 0)
                    return (fault, 1 - seat, -1);
                if (m_group[seat] == 0 && objects.Count > 0)
                {
                    m_group[seat] = group(objects[0]);
                    m_group[1 - seat] = 3 - m_group[seat];
                }
                return (null, objects.Any(id => group(id) == m_group[seat]) ? seat : 1 - seat, -1);
            }
        }

        // Nine-ball on eight-ball's table: the balls 1-9 in a diamond (the 1 at its apex, the 9 in its middle) and the cue
        // ball 16. The cue ball must strike the lowest ball on the table first, else the shot is a foul (24, the wrong
        // ball); the 9 pocketed by a legal shot wins the game, by a foul it goes back on its spot.
        class Pool9 : Billiards
        {
            protected override void rack()
            {
                table(233.68f, 116.84f, 3.7973f, 16);
                int[] others = shuffled(2, 3, 4, 5, 6, 7, 8);
                int[] ids = new[] { 1 }.Concat(others.Take(3)).Append(9).Concat(others.Skip(3)).ToArray();
                float d = 2 * m_radius + 0.01f;
                for (int row = 0, n = 0; row < 5; row++)
                    for (int i = 0, size = 3 - Math.Abs(row - 2); i < size; i++)
                        m_balls[ids[n++]] = (m_width / 4 - row * d * (float)Math.Sqrt(0.75), m_height / 2 + (i - (size - 1) / 2f) * d);
            }

            protected override (XElement fault, int next, int winner) judge(int seat, Shot shot)
            {
                int lowest = m_balls.Keys.Concat(shot.m_pocketed).Where(id => id != m_cue).Min();
                int reason = shot.m_pocketed.Contains(m_cue) ? 21 : shot.m_first == 0 ? 22 : shot.m_first != lowest ? 24 : 0;
                List<int> objects = shot.m_pocketed.Where(id => id != m_cue).ToList();
                XElement fault = reason == 0 ? null : foul(reason, 0);
                if (objects.Contains(9) && reason == 0)
                    return (null, -1, seat);
                if (objects.Contains(9))
                    spot(9, (m_width / 4, m_height / 2));
                return (fault, reason == 0 && objects.Count > 0 ? seat : 1 - seat, -1);
            }
        }

        // The American pyramid on snooker's table with 68 mm balls: 15 balls 1-15 in a triangle and the cue ball 16. Any
        // ball may be struck and pocketed; a seat's legal pots count to its score, and the first seat to pocket 8 wins. The
        // balls pocketed by a foul go back on the apex's spot.
        class Pyramid : Billiards
        {
            protected override void rack()
            {
                table(356.9f, 177.8f, 5.78f, 16);
                triangle(m_width / 4, m_height / 2, Enumerable.Range(1, 15).ToArray());
            }

            protected override (XElement fault, int next, int winner) judge(int seat, Shot shot)
            {
                int reason = shot.m_pocketed.Contains(m_cue) ? 21 : shot.m_first == 0 ? 22 : 0;
                List<int> objects = shot.m_pocketed.Where(id => id != m_cue).ToList();
                if (reason != 0)
                {
                    foreach (int id in objects)
                        spot(id, (m_width / 4, m_height / 2));
                    return (foul(reason, 0), 1 - seat, -1);
                }
                m_score[seat] += objects.Count;
                return (null, m_score[seat] >= 8 ? -1 : objects.Count > 0 ? seat : 1 - seat, seat);
            }
        }

        // Snooker on the client's table (356.9 x 177.8): reds 1-15, the colours 16-21 (yellow 2 points to black 7) and the
        // cue ball 22. The ball on is a red, then any colour (8), and once the reds are gone the colours in turn (2 for
        // yellow to 7 for black); a pot of the ball on scores its value and keeps the turn, a colour going back on its
        // spot while reds remain. A foul gives the other seat the value of the ball on or of the wrong ball, at least 4.
        // The game ends with the black potted in the clearance, the higher score winning.
        class Snooker : Billiards
        {
            int m_on = 1;
            readonly Dictionary<int, (float x, float y)> m_spots = new Dictionary<int, (float, float)>();

            static int value(int id) { return id <= 15 ? 1 : id - 14; }

            bool on(int id) { return m_on == 1 ? id <= 15 : m_on == 8 ? id > 15 && id < 22 : id == m_on + 14; }

            protected override void rack()
            {
                table(356.9f, 177.8f, 4.4625f, 22);
                m_cueSpot = (m_width * 0.8f + 15, m_height / 2 + 12);   // in the D
                float baulk = m_width * 0.8f, d = m_height / 6;
                m_spots[16] = (baulk, m_height / 2 - d);
                m_spots[17] = (baulk, m_height / 2 + d);
                m_spots[18] = (baulk, m_height / 2);
                m_spots[19] = (m_width / 2, m_height / 2);
                m_spots[20] = (m_width / 4, m_height / 2);
                m_spots[21] = (32.446f, m_height / 2);
                foreach (var (id, at) in m_spots)
                    m_balls[id] = at;
                triangle(m_width / 4 - 2 * m_radius - 1, m_height / 2, Enumerable.Range(1, 15).ToArray());
            }

            protected override XElement turn() { return E("turn", At("id", m_cue), At("cue_ball_in_hand", 0), At("ball_on", m_on)); }

            protected override (XElement fault, int next, int winner) judge(int seat, Shot shot)
            {
                List<int> objects = shot.m_pocketed.Where(id => id != m_cue).ToList();
                int reason = shot.m_pocketed.Contains(m_cue) ? 41 : shot.m_first == 0 ? 42 : !on(shot.m_first) ? 44
                    : objects.Any(id => !on(id) || (m_on == 8 && id != shot.m_first)) ? 43 : 0;
                bool reds = m_balls.Keys.Any(id => id <= 15);
                bool black = objects.Contains(21) && m_on == 7;
                XElement fault = null;
                int next = seat;
                if (reason != 0)
                {
                    int penalty = new[] { 4, m_on is > 1 and < 8 ? m_on : 0, shot.m_first > 0 ? value(shot.m_first) : 0 }.Concat(objects.Select(value)).Max();
                    m_score[1 - seat] += penalty;
                    fault = foul(reason, penalty);
                    next = 1 - seat;
                }
                else if (objects.Count == 0)
                    next = 1 - seat;
                else
                    m_score[seat] += objects.Sum(value);
                // colours go back on their spots while reds remain, after a foul, or when not the ball on in the clearance
                foreach (int id in objects.Where(id => id > 15 && !black && (reds || reason != 0 || m_on == 8)))
                    spot(id, m_spots[id]);
                if (black)
                    return (fault, -1, m_score[0] == m_score[1] ? -1 : m_score[0] > m_score[1] ? 0 : 1);
                reds = m_balls.Keys.Any(id => id <= 15);
                if (next == seat && m_on == 1)
                    m_on = 8;
                else if (reds)
                    m_on = 1;
                else if (next == seat || m_on == 1 || m_on == 8)
                    m_on = Enumerable.Range(16, 6).First(m_balls.ContainsKey) - 14;   // the lowest colour left
                return (fault, next, -1);
            }
        }
    }
}
