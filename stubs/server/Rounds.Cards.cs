// Part of the game server stand-in (see Program.cs): not the real server; it answers the client from what it keeps in memory.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Xml.Linq;
using static StandInServer.X;

namespace StandInServer
{
    // The rounds of the card games whose rules the server keeps (Debertz, Devatka, Joker, Preference, Thousand), each in its
    // plainest form: a deal from a shuffled deck, the bidding or trump step, turn offers holding what a seat may do, its move
    // checked, applied and pushed to all, the tricks taken and the round scored; a game is that one round, and its end moves
    // the bets in the balance. There are no clocks: a seat moves when it will.
    public partial class World
    {
        readonly Dictionary<int, CardRound> m_cardRounds = new Dictionary<int, CardRound>();   // by table

        partial void cardRounds()
        {
            var games = new (string handle, Func<CardRound> round)[]
            {
                ("debertz", () => new Debertz()), ("devatka", () => new Devatka()), ("thousand", () => new Thousand()), ("joker", () => new Joker()), ("preference", () => new Preference()),
            };
            foreach (var (handle, round) in games)
                m_rounds[handle] = (c, t, what, cmd) => cardRound(c, t, what, cmd, round);
        }

        XElement cardRound(Conn c, Table t, string what, XElement cmd, Func<CardRound> make)
        {
            if (what == "game_begin")
            {
                CardRound r = m_cardRounds[t.m_id] = make();
                r.begin(this, t);
                return E("ok");
            }
            if (what != "turn_make")
                return null;
            if (!m_cardRounds.TryGetValue(t.m_id, out CardRound round) || round.m_over)
                throw new Fail(9002007);   // no round runs
            int seat = Array.IndexOf(round.m_users, me(c).m_id);
            if (seat < 0 || seat != round.m_turn)
                throw new Fail(9002025);   // not this seat's turn
            round.move(seat, cmd.Element("turn") ?? throw new Fail(9001027));
            return E("ok");
        }

        // A round at a table: its seats (users in place order), their hands, the seat offered a move and the trick on the table.
        abstract class CardRound
        {
            protected World m_world;
            protected Table m_table;
            public int[] m_users;
            public int m_turn = -1;
            public bool m_over;
            protected List<int>[] m_hands;
            protected readonly List<(int seat, int card)> m_trick = new List<(int, int)>();
            protected int[] m_tricks;
            protected int n => m_users.Length;

            public void begin(World world, Table t)
            {
                m_world = world;
                m_table = t;
                m_users = t.m_seats.Values.ToArray();
                m_hands = m_users.Select(u => new List<int>()).ToArray();
                m_tricks = new int[n];
                deal();
            }

            protected abstract void deal();

            // A seat's move, the seat being the one offered; throws Fail when the move is not one it was offered.
            public abstract void move(int seat, XElement turn);

            // Standard card ids as the client numbers them: (suit - 1) * 13 + value - 1, suits spades, clubs, diamonds,
            // hearts (1..4), values 2..14 (ace).
            protected static int card(int suit, int value) { return (suit - 1) * 13 + value - 1; }
            protected static int suit(int card) { return (card - 1) / 13 + 1; }
            protected static int value(int card) { return (card - 1) % 13 + 2; }
            // The rank where the ten goes between the king and the ace.
            protected static int tenHigh(int card) { return value(card) == 10 ? 13 : value(card) is 11 or 12 or 13 ? value(card) - 1 : value(card); }
            protected static List<int> deck(params int[] values) { return (from s in Enumerable.Range(1, 4) from v in values select card(s, v)).ToList(); }
            protected static int[] from(int lowest) { return Enumerable.Range(lowest, 15 - lowest).ToArray(); }

            protected static List<int> shuffled(List<int> cards)
            {
                int[] deck = cards.ToArray();
                RandomNumberGenerator.Shuffle<int>(deck);
                return deck.ToList();
            }

            // Deals count cards to each seat, one at a time, from the top of the deck; what stays is returned.
            protected List<int> deal(List<int> deck, int count)
            {
                for (int i = 0; i < count * n; i++)
                    m_hands[i % n].Add(deck[i]);
                return deck.Skip(count * n).ToList();
            }

            protected static string ids(IEnumerable<int> cards) { return string.Join(",", cards); }
            protected static List<int> parse(string list) { return list.Split(',', StringSplitOptions.RemoveEmptyEntries).Select(int.Parse).ToList(); }
            protected static string hidden(int count) { return string.Join(",", Enumerable.Repeat(0, count)); }
            protected int next(int seat) { return (seat + 1) % n; }

            // A seat's node in a push: its user, its clocks and what the game says of it.
            protected XElement user(int seat, params object[] content) { return E("user", At("id", m_users[seat]), timer(m_table), content); }

            // Pushes to everyone at the table once the command's reply is out, each recipient's content built for its
            // seat (-1 for a watcher or a waiter, who sees what the players hide).
            protected void push(string what, Func<int, object[]> content)
            {
                foreach (int uid in m_table.everyone.ToList())
                {
                    object[] c = content(Array.IndexOf(m_users, uid));
                    m_world.afterReply(() => World.push(m_world.user(uid), m_table.path + "/" + what, c));
                }
            }

            // The seats' nodes in place order, as turn_make and the round's pushes list them.
            protected object[] users(Func<int, object[]> content) { return Enumerable.Range(0, n).Select(s => (object)user(s, content(s))).ToArray(); }

            // The cards of the seat's hand a trick lets it lay: the led suit when it has it, else its trumps, else any.
            protected List<int> follow(int seat, int trump)
            {
                List<int> hand = m_hands[seat];
                if (m_trick.Count == 0)
                    return hand.ToList();
                int led = suit(m_trick[0].card);
                List<int> same = hand.Where(c => suit(c) == led).ToList();
                if (same.Count > 0)
                    return same;
                List<int> trumps = hand.Where(c => suit(c) == trump).ToList();
                return trumps.Count > 0 ? trumps : hand.ToList();
            }

            // The seat whose card takes the trick: the highest trump, else the highest of the led suit, by the game's rank.
            protected int winner(int trump, Func<int, int> rank)
            {
                int led = suit(m_trick[0].card);
                return m_trick.OrderByDescending(p => suit(p.card) == trump ? 2 : suit(p.card) == led ? 1 : 0).ThenByDescending(p => rank(p.card)).First().seat;
            }

            // The round's end and the game's: round_end with each seat's node (none when a seat left), then game_end, the
            // highest score winning the others' bets, which move in the balance; the table waits for its next game.
            protected void end(Func<int, object[]> round, int[] score)
            {
                m_over = true;
                m_turn = -1;
                if (round != null) push("round_end", s => new object[] { E("users", users(round)) });
                int best = score.Max();
                int[] winners = Enumerable.Range(0, n).Where(s => score[s] == best).ToArray();
                long bet = m_table.convInt("bet"), pot = winners.Length == n ? 0 : bet * (n - winners.Length);
                long[] cash = Enumerable.Range(0, n).Select(s => winners.Length == n ? 0 : winners.Contains(s) ? pot / winners.Length : -bet).ToArray();
                push("game_end", s => new object[] { E("users", Enumerable.Range(0, n).Select(i => E("user", At("id", m_users[i]),
                    E("result", At("cash", cash[i]), At("result", winners.Length == n ? "draw" : winners.Contains(i) ? "win" : "lose"), At("rate_before", 0), At("rate_after", 0))))) });
                m_world.gameSettle(m_table, m_users, cash);
            }

            // A seat that leaves loses the game: the others share its bet.
            public void surrender(int seat) { end(null, Enumerable.Range(0, n).Select(s => s == seat ? 0 : 1).ToArray()); }
        }

        // Debertz: six cards each and the next card turned up; in turn each seat may take its suit for trump or pass, then,
        // when all passed, name another suit or pass, the last seat having to name one. The one who named trump plays, the
        // others defend; three more cards each, and the tricks: follow the led suit, else trump, else any. The cards taken
        // score (trump jack 20, nine 14, ace 11, ten 10, king 4, queen 3, jack 2) and the last trick 10; a player who scores
        // no more than a defender gives them all his points. 36 cards in the Kharkov rules, else 32.
        class Debertz : CardRound
        {
            int m_open, m_trump, m_player = -1, m_passes;
            readonly int[] m_points = new int[4];
            readonly string[] m_stat = { "choice", "choice", "choice", "choice" };   // a seat's part in the bidding
            List<int> m_deck;

            protected override void deal()
            {
                m_deck = deal(shuffled(deck(from(m_table.convInt("kharkov") == 1 ? 6 : 7))), 6);
                m_open = m_deck[0];
                push("round_begin", me => new object[] { E("users", users(s => new object[] { E("cards", At("deal", s == me ? ids(m_hands[s]) : hidden(6))),
                    E("game", At("scoreparty", 0)) })), E("game", E("debertz", At("card_open", m_open))) });
                offer(0);
            }

            // The suits a seat is offered: the turned-up one or a pass in the first circle, then another or a pass, the last
            // seat of the second circle without the pass.
            string suits()
            {
                if (m_passes < n)
                    return "0," + suit(m_open);
                string others = ids(Enumerable.Range(1, 4).Where(x => x != suit(m_open)));
                return m_passes < 2 * n - 1 ? "0," + others : others;
            }

            void offer(int seat)
            {
                m_turn = seat;
                XElement turn = m_player < 0 ? E("turn", At("suit", suits())) : E("turn", At("set_card", ids(follow(seat, m_trump))));
                push("turn_offer", me => new object[] { user(seat, me == seat ? turn : null) });
            }

            int rank(int c) { return suit(c) == m_trump && value(c) == 11 ? 20 : suit(c) == m_trump && value(c) == 9 ? 19 : tenHigh(c); }   // the trump jack and nine on top

            int points(int c)
            {
                if (suit(c) == m_trump && (value(c) == 11 || value(c) == 9))
                    return value(c) == 11 ? 20 : 14;
                return value(c) switch { 14 => 11, 10 => 10, 13 => 4, 12 => 3, 11 => 2, _ => 0 };
            }

            // A seat's node in a turn_make: its score and its part in the round, the next seat's turn, the trick's winner.
            object[] node(int s, int next, int bank, XElement cards, XElement turn = null)
            {
                return new object[] { turn, cards ?? E("cards"), E("game", At("scoreparty", m_points[s]), At("scoreround", m_points[s]), At("turn", s == next ? 1 : 0),
                    At("stat", m_player < 0 ? m_stat[s] : s == m_player ? "game" : "vist"), s == bank ? At("bank", 1) : null) };
            }

            public override void move(int seat, XElement turn)
            {
                if (m_player < 0)
                    bid(seat, turn);
                else
                    lay(seat, turn);
            }

            void bid(int seat, XElement turn)
            {
                int chosen = turn.I("suit");
                if (turn.A("action") != "suit" || !suits().Split(',').Contains(chosen.ToString()))
                    throw new Fail(9001008);
                if (chosen == 0)
                {
                    m_passes++;
                    m_stat[seat] = "pass";
                    push("turn_make", me => users(s => node(s, next(seat), -1, null, s == seat ? E("turn", At("action", "suit"), At("suit", 0)) : null)));
                    offer(next(seat));
                    return;
                }
                // trump named: the turned-up card goes beside it and three more cards each
                m_trump = chosen;
                m_player = seat;
                deal(m_deck.Skip(1).ToList(), 3);
                push("turn_make", me => users(s => node(s, 0, -1, E("cards", At("deal", s == me ? ids(m_hands[s]) : hidden(9))),
                    s == seat ? E("turn", At("action", "suit"), At("suit", chosen), At("card_fres", m_open)) : null)));
                offer(0);
            }

            void lay(int seat, XElement turn)
            {
                int c = turn.I("set_card");
                if (turn.A("action") != "set_card" || !follow(seat, m_trump).Contains(c))
                    throw new Fail(9001008);
                m_hands[seat].Remove(c);
                m_trick.Add((seat, c));
                int bank = -1, to = next(seat);
                if (m_trick.Count == n)
                {
                    bank = to = winner(m_trump, rank);
                    m_points[bank] += m_trick.Sum(p => points(p.card)) + (m_hands[seat].Count == 0 ? 10 : 0);
                    m_trick.Clear();
                }
                push("turn_make", me => users(s => node(s, to, bank, null, s == seat ? E("turn", At("action", "set_card"), At("set_card", c)) : null)));
                if (m_hands[seat].Count > 0 || bank < 0)
                {
                    offer(to);
                    return;
                }
                // a player who scores no more than a defender gives them his points
                int[] party = m_points.Take(n).ToArray();
                if (Enumerable.Range(0, n).Any(s => s != m_player && party[s] >= party[m_player]))
                {
                    int lost = party[m_player];
                    party[m_player] = 0;
                    for (int s = 0; s < n; s++)
                        if (s != m_player)
                            party[s] += lost / (n - 1);
                }
                end(s => new object[] { E("game", At("scoreparty", party[s]), At("scoreround", party[s])) }, party);
            }
        }

        // Devatka (sevens): the whole deck dealt; the nine of diamonds (the seven in 52 cards, the five in the 40-card deck)
        // opens, then a seat lays another card of that rank or one next in rank to its suit's row on the field; a seat that
        // can't is passed by. The first to lay its last card wins the round.
        class Devatka : CardRound
        {
            int[] m_ranks;   // the deck's values, low to high
            int m_start;   // the value that opens a suit's row
            readonly Dictionary<int, (int low, int high)> m_rows = new Dictionary<int, (int, int)>();   // suit -> its row's ends (rank indexes)

            int rank(int card) { return Array.IndexOf(m_ranks, value(card)); }

            protected override void deal()
            {
                int code = m_table.convInt("deck");
                m_ranks = code == 1 ? new[] { 14, 2, 3, 4, 5, 6, 7, 8, 9, 10, 11, 12, 13 } : code == 2 ? new[] { 14, 2, 3, 4, 5, 6, 7, 11, 12, 13 } : from(6);
                m_start = code == 1 ? 7 : code == 2 ? 5 : 9;
                List<int> cards = shuffled(deck(m_ranks));
                for (int i = 0; i < cards.Count; i++)
                    m_hands[i % n].Add(cards[i]);
                push("round_begin", me => new object[] { E("users", users(s => new object[] { E("cards", At("deal", s == me ? ids(m_hands[s]) : hidden(m_hands[s].Count))) })), E("game") });
                offer(Enumerable.Range(0, n).First(s => m_hands[s].Contains(card(3, m_start))));
            }

            List<int> layable(int seat)
            {
                if (m_rows.Count == 0)
                    return m_hands[seat].Where(c => c == card(3, m_start)).ToList();
                return m_hands[seat].Where(c => m_rows.TryGetValue(suit(c), out var row) ? rank(c) == row.low - 1 || rank(c) == row.high + 1 : value(c) == m_start).ToList();
            }

            void offer(int seat)
            {
                m_turn = seat;
                string set = ids(layable(seat));
                push("turn_offer", me => new object[] { user(seat, me == seat ? E("turn", At("set", set)) : null) });
            }

            public override void move(int seat, XElement turn)
            {
                int c = turn.I("set");
                if (!layable(seat).Contains(c))
                    throw new Fail(9001008);
                m_hands[seat].Remove(c);
                m_rows[suit(c)] = m_rows.TryGetValue(suit(c), out var row) ? (Math.Min(row.low, rank(c)), Math.Max(row.high, rank(c))) : (rank(c), rank(c));
                push("turn_make", me => users(s => new object[] { s == seat ? E("turn", At("set", c)) : null }));
                if (m_hands[seat].Count == 0)
                {
                    // the cards left in hand are each seat's round score; the one with none takes the bets
                    end(s => new object[] { E("game", At("scoreround", m_hands[s].Count)) }, Enumerable.Range(0, n).Select(s => -m_hands[s].Count).ToArray());
                    return;
                }
                int to = next(seat);
                while (layable(to).Count == 0)
                    to = next(to);
                offer(to);
            }
        }

        // Thousand of three: 24 cards, seven each and three in the talon. The seat after the dealer bids 100; in turn the
        // others raise by 5 or pass (no more than 120 without a marriage in hand) until two have passed. The talon is shown
        // and taken by the bidder, who gives a card to each other seat and may raise his bid; then eight tricks: follow the
        // led suit, else trump, else any. A king or queen led with its partner in hand, once the seat has taken a trick,
        // declares a marriage: its suit is trump from then and it scores (spades 40, clubs 60, diamonds 80, hearts 100).
        // The cards taken score (ace 11, ten 10, king 4, queen 3, jack 2), rounded to 5; the bidder scores his bid, or
        // loses it when short of it.
        class Thousand : CardRound
        {
            const int s_first = 100, s_step = 5;
            int m_bid = s_first, m_bidder, m_trump;
            List<int> m_talon;
            readonly bool[] m_passed = new bool[3];
            readonly int[] m_points = new int[3], m_score = new int[3];
            string m_stage = "bidding";

            static int marriage(int suit) { return new[] { 0, 40, 60, 80, 100 }[suit]; }
            int married(int seat) { return Enumerable.Range(1, 4).Where(x => m_hands[seat].Contains(card(x, 12)) && m_hands[seat].Contains(card(x, 13))).Sum(marriage); }
            int most(int seat) { return 120 + married(seat); }
            static int points(int c) { return value(c) switch { 14 => 11, 10 => 10, 13 => 4, 12 => 3, 11 => 2, _ => 0 }; }

            protected override void deal()
            {
                m_talon = deal(shuffled(deck(from(9))), 7);
                push("round_begin", me => new object[] { E("users", users(s => new object[] { E("cards", At("onhands", s == me ? ids(m_hands[s]) : hidden(7))),
                    E("game", s == 0 ? At("bidding_winner", 1) : null), E("points", At("bochka_attempt", 0)) })), E("game", E("thousand", At("bet", s_first), At("golden_kon", 0))) });
                offer(1);
            }

            XElement tally(int seat, int take = -1) { return E("points", At("partiya", m_score[seat]), At("krug", m_points[seat]), At("palka", 0), At("tricks", m_tricks[seat]), At("bochka", 0), seat == take ? At("get_trick", 1) : null); }

            // The offer of the stage to the seat: its node for itself, and for the others the stage's node without what only it may know.
            void offer(int seat)
            {
                m_turn = seat;
                XElement mine, theirs;
                if (m_stage == "bidding")
                {
                    mine = m_bid + s_step > most(seat) ? E("bidding", At("pass", 1)) : E("bidding", At("min_bet", m_bid + s_step), At("max_bet", most(seat)), At("step_bet", s_step));
                    theirs = E("bidding");
                }
                else if (m_stage == "talon")
                    mine = theirs = E("talon", At("cards", ids(m_talon)));
                else if (m_stage == "changebet")
                {
                    mine = E("changebet", At("raspisat", 0), At("min_bet", m_bid), At("max_bet", Math.Max(m_bid, most(seat))), At("step_bet", s_step));
                    theirs = E("changebet");
                }
                else
                {
                    mine = E("turn", At("cards", ids(follow(seat, m_trump))));
                    theirs = null;
                }
                push("turn_offer", me => new object[] { user(seat, me == seat ? mine : theirs, tally(seat)) });
            }

            public override void move(int seat, XElement turn)
            {
                if (turn.A("type") != (m_stage == "play" ? "kon" : m_stage))
                    throw new Fail(9001008);
                if (m_stage == "bidding")
                    bid(seat, turn);
                else if (m_stage == "talon")
                    give(seat, turn);
                else if (m_stage == "changebet")
                {
                    int bet = turn.I("bet");
                    if (bet < m_bid || bet > Math.Max(m_bid, most(seat)) || bet % s_step != 0)
                        throw new Fail(9001008);
                    m_bid = bet;
                    m_stage = "play";
                    push("turn_make", me => users(s => new object[] { s == seat ? E("turn", At("type", "changebet"), At("bet", bet)) : null, tally(s) }));
                    offer(seat);
                }
                else
                    lay(seat, turn);
            }

            void bid(int seat, XElement turn)
            {
                bool pass = turn.I("pass") == 1;
                int bet = turn.I("bet");
                if (!pass && (bet < m_bid + s_step || bet > most(seat) || bet % s_step != 0))
                    throw new Fail(9001008);
                if (pass)
                    m_passed[seat] = true;
                else
                {
                    m_bid = bet;
                    m_bidder = seat;
                }
                push("turn_make", me => users(s => new object[] { s == seat ? E("turn", At("type", "bidding"), pass ? At("pass", 1) : At("bet", bet)) : null, tally(s) }));
                if (m_passed.Count(p => p) < 2)
                {
                    int to = next(seat);
                    while (m_passed[to])
                        to = next(to);
                    offer(to);
                    return;
                }
                // the one left takes the talon, shown to all
                m_bidder = Array.IndexOf(m_passed, false);
                m_hands[m_bidder].AddRange(m_talon);
                m_stage = "talon";
                offer(m_bidder);
            }

            // The bidder gives the first card to the next seat, the second to the one before; each sees only its own.
            void give(int seat, XElement turn)
            {
                List<int> two = parse(turn.A("cards"));
                if (two.Count != 2 || two[0] == two[1] || !two.All(m_hands[seat].Contains))
                    throw new Fail(9001008);
                int[] to = { next(seat), (seat + n - 1) % n };
                for (int i = 0; i < 2; i++)
                {
                    m_hands[seat].Remove(two[i]);
                    m_hands[to[i]].Add(two[i]);
                }
                push("turn_make", me => users(s => new object[] { s == seat ? E("turn", At("type", "talon"), At("cards", me == seat ? ids(two)
                    : (me == to[0] ? two[0] : 0) + "," + (me == to[1] ? two[1] : 0))) : null, tally(s) }));
                m_stage = "changebet";
                offer(seat);
            }

            void lay(int seat, XElement turn)
            {
                int c = turn.I("card");
                if (!follow(seat, m_trump).Contains(c))
                    throw new Fail(9001008);
                bool marriage = m_trick.Count == 0 && m_tricks[seat] > 0 && (value(c) == 12 || value(c) == 13) && m_hands[seat].Contains(card(suit(c), 25 - value(c)));
                if (marriage)
                {
                    m_trump = suit(c);
                    m_points[seat] += Thousand.marriage(m_trump);
                }
                m_hands[seat].Remove(c);
                m_trick.Add((seat, c));
                string table = ids(m_trick.Select(p => p.card));
                int take = -1, to = next(seat);
                if (m_trick.Count == n)
                {
                    take = to = winner(m_trump, tenHigh);
                    m_tricks[take]++;
                    m_points[take] += m_trick.Sum(p => points(p.card));
                    m_trick.Clear();
                }
                push("turn_make", me => users(s => new object[] { s == seat ? E("turn", At("type", "kon"), At("table_cards", table), marriage ? At("marriage", 1) : null) : null, tally(s, take) }));
                if (m_hands[seat].Count > 0 || take < 0)
                {
                    offer(to);
                    return;
                }
                for (int s = 0; s < n; s++)
                    m_score[s] = s != m_bidder ? (m_points[s] + 2) / 5 * 5 : m_points[s] >= m_bid ? m_bid : -m_bid;
                end(s => new object[] { tally(s) }, m_score);
            }
        }

        // Joker: 36 cards numbered as its server does, 1..36 suit by suit from six to ace; the black sixes (1 and 10) are the
        // jokers. The game's first deal: one card each in the full game, nine in the short one. With fewer than nine the
        // next card is turned up for trump (a joker: no trump); with nine the first seat names it, or none, having seen
        // three. Each seat bids its tricks, the last one not so that the bids add up to the cards dealt. The tricks: follow
        // the led suit, else trump, else any, a joker always; a joker led asks for the highest of a suit (11..14, spades to
        // hearts) or takes with it (21..24), one that follows takes the trick (1) or gives it (2). A bid made scores 50 a
        // trick (50 for none), more tricks 10 each, none of a bid -200, fewer 10 each.
        class Joker : CardRound
        {
            int m_count, m_trump, m_state = 3;
            readonly Dictionary<int, int> m_bids = new Dictionary<int, int>(), m_codes = new Dictionary<int, int>();   // seat -> bid; card -> joker code

            static bool joker(int c) { return c == 1 || c == 10; }
            static int jsuit(int c) { return (c - 1) / 9 + 1; }
            static int jvalue(int c) { return (c - 1) % 9 + 6; }
            int led { get { int c = m_trick[0].card; return joker(c) ? m_codes[c] % 10 : jsuit(c); } }   // a joker led names its suit

            protected override void deal()
            {
                m_count = m_table.convInt("type_game") == 7 ? 9 : 1;
                List<int> rest = deal(shuffled(Enumerable.Range(1, 36).ToList()), m_count);
                bool choose = m_count == 9;
                m_trump = choose || joker(rest[0]) ? 0 : jsuit(rest[0]);
                push("round_begin", me => new object[] { E("users", users(s => new object[] { E("cards", s == me ? At("items", ids(m_hands[s])) : At("count", m_count)) })),
                    E("game", E("joker", At("state", 2), At("need_trump", choose ? 1 : 0), At("trump", choose ? 0 : rest[0]))) });
                m_state = choose ? 2 : 3;
                offer(0);
            }

            // The bids a seat may make: none to all the cards, the last seat not the one that makes them add up.
            List<int> bids(int seat)
            {
                var all = Enumerable.Range(0, m_count + 1).ToList();
                if (m_bids.Count == n - 1)
                    all.Remove(m_count - m_bids.Values.Sum());
                return all;
            }

            // The cards a seat may lay: a joker always; after a joker that asks for the highest of a suit, the highest it
            // holds of that suit; else the led suit, else trump, else any.
            List<int> layable(int seat)
            {
                List<int> hand = m_hands[seat];
                if (m_trick.Count == 0)
                    return hand.ToList();
                List<int> cards = hand.Where(c => !joker(c) && jsuit(c) == led).ToList();
                if (cards.Count > 0 && joker(m_trick[0].card) && m_codes[m_trick[0].card] < 20)
                    cards = new List<int> { cards.Max() };
                if (cards.Count == 0)
                    cards = hand.Where(c => !joker(c) && jsuit(c) == m_trump).ToList();
                if (cards.Count == 0)
                    return hand.ToList();
                return cards.Concat(hand.Where(joker)).ToList();
            }

            void offer(int seat)
            {
                m_turn = seat;
                XElement turn = m_state == 2 ? E("turn") : m_state == 3 ? E("turn", At("bids", ids(bids(seat)))) : E("turn", At("cards", ids(layable(seat))));
                push("turn_offer", me => new object[] { user(seat, E("state", At("on", m_state)), me == seat ? turn : null) });
            }

            object[] place(int s, int winner = -1)
            {
                return new object[] { E("place", At("trick", m_tricks[s]), m_bids.ContainsKey(s) ? At("bid", m_bids[s]) : null, winner < 0 ? null : At("is_loop_winner", s == winner ? 1 : 0)) };
            }

            public override void move(int seat, XElement turn)
            {
                if (turn.I("state") != m_state)
                    throw new Fail(9001008);
                if (m_state == 2)
                {
                    // a suit, or none (0): the echo shows its ace, or a joker for none, and the hands are dealt in full
                    int suit = turn.I("suit");
                    if (suit < 0 || suit > 4)
                        throw new Fail(9001008);
                    m_trump = suit;
                    m_state = 3;
                    push("turn_make", me => users(s => new object[] { s == seat ? E("turn", At("trump", suit == 0 ? 1 : (suit - 1) * 9 + 9)) : null }.Concat(place(s)).ToArray()));
                    offer(0);
                    return;
                }
                if (m_state == 3)
                {
                    int bid = turn.I("bid");
                    if (!bids(seat).Contains(bid))
                        throw new Fail(9001008);
                    m_bids[seat] = bid;
                    push("turn_make", me => users(s => new object[] { s == seat ? E("turn", At("bid", bid)) : null }.Concat(place(s)).ToArray()));
                    if (m_bids.Count == n)
                        m_state = 4;
                    offer(next(seat));
                    return;
                }
                lay(seat, turn);
            }

            void lay(int seat, XElement turn)
            {
                int c = turn.I("card"), code = turn.I("bid");
                bool lead = m_trick.Count == 0;
                if (!layable(seat).Contains(c) || joker(c) && !(lead ? code is > 10 and < 15 or > 20 and < 25 : code is 1 or 2))
                    throw new Fail(9001008);
                if (joker(c))
                    m_codes[c] = code;
                m_hands[seat].Remove(c);
                m_trick.Add((seat, c));
                int take = -1, to = next(seat);
                if (m_trick.Count == n)
                {
                    take = to = taker();
                    m_tricks[take]++;
                    m_trick.Clear();
                }
                push("turn_make", me => users(s => new object[] { s == seat ? E("turn", At("card", c), joker(c) ? At("bid", code) : null) : null }.Concat(place(s, take)).ToArray()));
                if (m_hands[seat].Count > 0 || take < 0)
                {
                    offer(to);
                    return;
                }
                int[] score = Enumerable.Range(0, n).Select(s => m_tricks[s] == m_bids[s] ? Math.Max(50, 50 * m_bids[s]) : m_tricks[s] == 0 ? -200 : 10 * m_tricks[s]).ToArray();
                end(s => new object[] { E("scores", At("items", m_bids[s] + "," + score[s])) }.Concat(place(s)).ToArray(), score);
            }

            // Who takes the trick: the last joker that takes, else the highest trump, else a joker led that asks for the
            // highest, else the highest of the led suit.
            int taker()
            {
                var high = m_trick.Where(p => joker(p.card) && p != m_trick[0] && m_codes[p.card] == 1).ToList();
                if (high.Count > 0)
                    return high.Last().seat;
                var trumps = m_trick.Where(p => !joker(p.card) && jsuit(p.card) == m_trump).ToList();
                if (trumps.Count > 0)
                    return trumps.OrderBy(p => jvalue(p.card)).Last().seat;
                if (joker(m_trick[0].card) && m_codes[m_trick[0].card] < 20)
                    return m_trick[0].seat;
                var suited = m_trick.Where(p => !joker(p.card) && jsuit(p.card) == led).ToList();
                return suited.Count > 0 ? suited.OrderBy(p => jvalue(p.card)).Last().seat : m_trick[0].seat;
            }
        }

        // Preference of three: 32 cards, ten each and two in the widow. From the first hand the seats bid (six spades to ten
        // no trump, as the client numbers the bids: 1..15 six to eight, 17..21 nine, 24..28 ten) or pass until two have
        // passed; the widow is shown and taken by the declarer, who lays two cards away and names his contract, no lower
        // than his bid. Each defender whists or passes; with no whist the declarer has his game unplayed, else all three
        // play their own cards, closed: follow the led suit, else trump, else any. All passing plays it out with no trump,
        // each trick a point lost. The contract costs 2 (six) to 10 (ten): made, the declarer scores ten times it, else loses
        // it for each trick short; a whister scores it for each trick he takes.
        class Preference : CardRound
        {
            const int s_misere = 16;
            int m_bid, m_declarer = -1, m_contract, m_trump, m_clear = -1;
            bool m_raspasy;
            List<int> m_widow;
            readonly Dictionary<int, int> m_bids = new Dictionary<int, int>();   // seat -> its last bid, -1 a pass
            readonly Dictionary<int, int> m_whists = new Dictionary<int, int>();   // defender -> -2 whist, -1 pass
            readonly int[] m_score = new int[3], m_round = new int[3], m_bullet = new int[3], m_mount = new int[3];
            int m_state = 1;

            static int level(int order) { return order < s_misere ? (order - 1) / 5 + 6 : order < 22 ? 9 : 10; }
            static int trumpOf(int order) { int step = order < s_misere ? (order - 1) % 5 : order < 22 ? order - 17 : order - 24; return step == 4 ? 0 : step + 1; }
            static bool plain(int order) { return order >= 1 && order <= 28 && order != s_misere && order != 22 && order != 23; }
            static int cost(int order) { return 2 * (level(order) - 5); }
            static int above(int order) { int o = order + 1; while (o <= 28 && !plain(o)) o++; return o; }

            protected override void deal()
            {
                m_widow = deal(shuffled(deck(from(7))), 10);
                push("round_begin", me => new object[] { E("users", users(s => node(s, me))), E("game", E("board", At("passround", 0))) });
                offer(0);
            }

            // A seat's node: its hand (hidden from the others) and its game: scores, first hand, its bid or part, whose turn.
            object[] node(int s, int me)
            {
                string type = m_declarer < 0 ? null : s == m_declarer ? "order" : m_whists.GetValueOrDefault(s) == -2 ? "vist" : "pass";
                return new object[] { E("cards", At("onhands", s == me ? ids(m_hands[s]) : hidden(m_hands[s].Count))), E("game", At("score", m_score[s]), At("scoreround", m_round[s]),
                    At("bullet", m_bullet[s]), At("mount", m_mount[s]), At("vistleft", 0), At("vistright", 0), s == 0 ? At("firsthand", 1) : null,
                    m_bids.GetValueOrDefault(s) > 0 ? At("oldanswer", m_bids[s]) : null, type == null ? null : At("type", type), At("typeplay", m_raspasy ? 3 : 0),
                    s == m_turn ? At("turn", 1) : null, s == m_clear ? At("clear", 1) : null) };
            }

            List<int> layable(int seat) { return follow(seat, m_trump); }

            void offer(int seat)
            {
                m_turn = seat;
                XElement turn = m_state switch
                {
                    1 => E("turn", At("gamestate", 1), At("min_order", m_bid == 0 ? 1 : above(m_bid)), At("lockmin", 1)),
                    2 => E("turn", At("gamestate", 2), At("pulling", 1)),
                    3 => E("turn", At("gamestate", 3), At("min_order", m_bid), At("lockmin", 1)),
                    4 => E("turn", At("gamestate", 4), At("variant", "-2,-1")),
                    _ => E("turn", At("gamestate", 7), At("set", ids(layable(seat)))),
                };
                push("turn_offer", me => new object[] { user(seat, node(seat, me), me == seat ? turn : E("turn", At("gamestate", m_state))) });
            }

            // The move pushed to all, the mover's node with its turn; newstate when the stage changes with it.
            void made(int seat, Func<int, XElement> turn)
            {
                push("turn_make", me => users(s => s == seat ? node(s, me).Append(turn(me)).ToArray() : node(s, me)));
            }

            public override void move(int seat, XElement turn)
            {
                if (turn.I("gamestate") != m_state)
                    throw new Fail(9001008);
                int set = turn.I("set");
                switch (m_state)
                {
                    case 1:
                        if (set != -1 && (!plain(set) || set < (m_bid == 0 ? 1 : above(m_bid))))
                            throw new Fail(9001008);   // below the least bid, or one this stand-in does not play
                        bid(seat, set);
                        break;
                    case 2:
                    {
                        List<int> away = parse(turn.A("set"));
                        if (away.Count != 2 || away[0] == away[1] || !away.All(m_hands[seat].Contains))
                            throw new Fail(9001008);
                        foreach (int c in away)
                            m_hands[seat].Remove(c);
                        m_state = 3;
                        made(seat, me => E("turn", At("gamestate", 2), At("pulling", 1), At("set", me == seat ? ids(away) : hidden(2)), At("newstate", 3)));
                        offer(seat);
                        break;
                    }
                    case 3:
                        if (!plain(set) || set < m_bid)
                            throw new Fail(9001008);
                        m_contract = set;
                        m_trump = trumpOf(set);
                        m_state = 4;
                        made(seat, me => E("turn", At("gamestate", 3), At("set", set), At("newstate", 4)));
                        offer(next(seat));
                        break;
                    case 4:
                        if (set != -2 && set != -1)
                            throw new Fail(9001008);
                        m_whists[seat] = set;
                        bool last = m_whists.Count == 2;
                        if (last && !m_whists.ContainsValue(-2))
                        {
                            // no whist: the declarer has his game without play
                            made(seat, me => E("turn", At("gamestate", 4), At("set", set)));
                            finish();
                            break;
                        }
                        if (last)
                            m_state = 7;
                        made(seat, me => E("turn", At("gamestate", 4), At("set", set), last ? At("newstate", 7) : null));
                        offer(last ? 0 : next(seat));
                        break;
                    default:
                        lay(seat, set);
                        break;
                }
            }

            void bid(int seat, int set)
            {
                m_bids[seat] = set;
                if (set > 0)
                    m_bid = set;
                int passed = m_bids.Values.Count(b => b == -1);
                bool over = passed == 2 && m_bid > 0 || passed == 3;
                if (!over)
                {
                    int to = next(seat);
                    while (m_bids.GetValueOrDefault(to) == -1)
                        to = next(to);
                    made(seat, me => E("turn", At("gamestate", 1), At("set", set)));
                    offer(to);
                    return;
                }
                if (passed == 3)
                {
                    // all passed: played out with no trump
                    m_raspasy = true;
                    m_state = 7;
                    made(seat, me => E("turn", At("gamestate", 1), At("set", set), At("newstate", 7)));
                    offer(0);
                    return;
                }
                // the widow shown and taken by the declarer
                m_declarer = m_bids.First(b => b.Value > 0 && b.Value == m_bid).Key;
                m_hands[m_declarer].AddRange(m_widow);
                m_state = 2;
                made(seat, me => E("turn", At("gamestate", 1), At("set", set), At("newstate", 2), At("widow", ids(m_widow))));
                offer(m_declarer);
            }

            void lay(int seat, int c)
            {
                if (!layable(seat).Contains(c))
                    throw new Fail(9001008);
                m_hands[seat].Remove(c);
                m_trick.Add((seat, c));
                m_clear = -1;
                int to = next(seat);
                if (m_trick.Count == n)
                {
                    m_clear = to = winner(m_trump, value);
                    m_tricks[m_clear]++;
                    m_trick.Clear();
                }
                made(seat, me => E("turn", At("gamestate", 7), At("set", c)));
                m_clear = -1;
                if (m_hands.All(h => h.Count == 0))
                    finish();
                else
                    offer(to);
            }

            // The round's scores, and the game's end.
            void finish()
            {
                for (int s = 0; s < n; s++)
                {
                    if (m_raspasy)
                        m_round[s] = -m_tricks[s];
                    else if (s == m_declarer)
                        m_round[s] = m_tricks[s] >= level(m_contract) || !m_whists.ContainsValue(-2) ? 10 * cost(m_contract) : -cost(m_contract) * (level(m_contract) - m_tricks[s]);
                    else
                        m_round[s] = m_whists.GetValueOrDefault(s) == -2 ? cost(m_contract) * m_tricks[s] : 0;
                    m_score[s] += m_round[s];
                    if (m_round[s] > 0 && s == m_declarer)
                        m_bullet[s] += cost(m_contract);
                    else if (m_round[s] < 0)
                        m_mount[s] -= m_round[s];
                }
                m_turn = -1;
                end(s => node(s, -1), m_score);
            }
        }
    }
}
