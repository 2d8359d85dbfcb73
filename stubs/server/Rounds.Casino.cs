// Part of the game server stand-in (see Program.cs): not the real server. The plainest rounds of the casino tables
// (LGAdapterCasino: Roulette, Blackjack, Poker), pushed as change_state, turn_offer and turn_make once a seat is ready:
// real shuffles and random numbers, the rules' checks (a move out of turn is refused with 20003) and real balance moves.
// A stake is paid from the balance when it is made; a stake or a raise above the balance (or the seat's chips) is refused
// with error 9001005, as the client's adapters read it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Threading.Tasks;
using System.Xml.Linq;
using static StandInServer.X;

namespace StandInServer
{
    public partial class World
    {
        const int noMoney = 9001005;
        const double spinSeconds = 12;   // from bet_stop to spin_stop: the wheel's turn

        // A casino table's round: its state, the seats' stakes (in chips) and what each seat was offered.
        public class Casino
        {
            public int m_round;
            public string m_state = "";
            public int m_number = -1;
            public List<int> m_history = new List<int>();
            public Dictionary<int, Dictionary<int, int>> m_stakes = new Dictionary<int, Dictionary<int, int>>();   // place -> spot -> chips
            public Dictionary<int, int> m_win = new Dictionary<int, int>();   // place -> chips won
            public HashSet<int> m_done = new HashSet<int>();   // the seats that asked to spin, or that asked for the deal
            // Blackjack: the shoe, the boxes' hands, the dealer's hand and the box on turn.
            public List<int> m_shoe = new List<int>(), m_dealer = new List<int>();
            public Dictionary<int, List<int>> m_hands = new Dictionary<int, List<int>>();
            public int m_turn;
            // Poker: each seat's chips at the table, its bet in this betting round and in the hand, the seats still in
            // the hand, folded or all in, the dealer's button, the board and who acted since the last raise.
            public Dictionary<int, long> m_stack = new Dictionary<int, long>(), m_bet = new Dictionary<int, long>(), m_allBet = new Dictionary<int, long>();
            public List<int> m_inHand = new List<int>(), m_board = new List<int>();
            public HashSet<int> m_folded = new HashSet<int>(), m_allIn = new HashSet<int>(), m_acted = new HashSet<int>();
            public int m_button, m_pokerRound;
            public long m_bank;
        }

        readonly Dictionary<Table, Casino> m_casinos = new Dictionary<Table, Casino>();

        // The roulette's chips (id, price in chip units) and spots: the 37 numbers (spot n + 1 is number n), then the
        // outside bets; a spot pays 36 / its cells, the stake included, as the client's chips fly.
        static readonly int[] s_coins = { 1, 5, 10, 25, 100 };
        static readonly int[] s_red = { 1, 3, 5, 7, 9, 12, 14, 16, 18, 19, 21, 23, 25, 27, 30, 32, 34, 36 };
        static readonly List<int[]> s_spots = Enumerable.Range(0, 37).Select(n => new[] { n })
            .Concat(new[]
            {
                s_red, Enumerable.Range(1, 36).Except(s_red).ToArray(),
                Enumerable.Range(1, 36).Where(n => n % 2 == 0).ToArray(),
                Enumerable.Range(1, 36).Where(n => n % 2 == 1).ToArray(), Enumerable.Range(1, 18).ToArray(), Enumerable.Range(19, 18).ToArray(),
                Enumerable.Range(1, 12).ToArray(), Enumerable.Range(13, 12).ToArray(), Enumerable.Range(25, 12).ToArray(),
                Enumerable.Range(0, 12).Select(i => 3 * i + 1).ToArray(), Enumerable.Range(0, 12).Select(i => 3 * i + 2).ToArray(),
                Enumerable.Range(0, 12).Select(i => 3 * i + 3).ToArray(),
            }).ToList();

        partial void casinoRounds()
        {
            m_rounds["roulette"] = roulette;
            m_rounds["blackjack"] = blackjack;
            m_rounds["pokers"] = poker;
        }

        // A player leaving a poker table takes its chips back to its balance. One leaving the roulette takes its stakes
        // back while bets are taken, and once the wheel turns (the number drawn) its winning stakes are paid.
        void casinoLeave(Table t, int uid)
        {
            if (!m_casinos.TryGetValue(t, out Casino g)) return;
            if (t.m_handle.StartsWith("roulette"))
                foreach (int place in t.m_seats.Where(s => s.Value == uid).Select(s => s.Key))
                    if (g.m_stakes.Remove(place, out var stakes) && (g.m_state == "bet_start" || g.m_state == "bet_stop"))
                        balanceChange(user(uid), Math.Max(1, t.convInt("bet", "chpr")) * (g.m_state == "bet_start" ? stakes.Values.Sum() : rouletteWin(g, stakes)));
            if (!t.m_handle.StartsWith("pokers")) return;
            foreach (int place in t.m_seats.Where(s => s.Value == uid).Select(s => s.Key).ToList())
            {
                if (g.m_stack.GetValueOrDefault(place) > 0) balanceChange(user(uid), g.m_stack[place]);
                g.m_stack.Remove(place);
                g.m_folded.Add(place);
                if (g.m_state == "shop" && g.m_turn == place) afterReply(() => pokerNext(t, g));
            }
        }

        Casino casinoOf(Table t)
        {
            if (!m_casinos.TryGetValue(t, out Casino g))
            {
                m_casinos[t] = g = new Casino();
                // the wheel's last twelve numbers before the table opened, as the board's history shows them
                g.m_history.AddRange(Enumerable.Range(0, 12).Select(i => RandomNumberGenerator.GetInt32(1, 38)));
            }
            return g;
        }

        // The casino game node of the table's context (game.<name>), and a seat's game node.
        XElement casinoGame(Table t)
        {
            if (t.m_handle.StartsWith("pokers")) return pokerGame(t, casinoOf(t));
            if (t.m_handle.StartsWith("blackjack")) return blackjackGame(casinoOf(t));
            return t.m_handle.StartsWith("roulette") ? rouletteGame(casinoOf(t)) : null;
        }

        object casinoSeat(Table t, int place)
        {
            if (!m_casinos.TryGetValue(t, out Casino g)) return E("game", At("stat", "nogame"));
            if (t.m_handle.StartsWith("blackjack")) return blackjackSeat(g, place);
            if (t.m_handle.StartsWith("pokers")) return pokerSeat(g, place, 0);
            return rouletteSeat(g, place);
        }

        // Runs action under the lock after some seconds, while the round is the one it was.
        void later(Table t, Casino g, double seconds, Action action)
        {
            int round = g.m_round;
            Task.Delay(TimeSpan.FromSeconds(seconds)).ContinueWith(_ =>
            {
                lock (m_lock)
                    if (m_casinos.GetValueOrDefault(t) == g && g.m_round == round && m_tables.Contains(t) && t.m_seats.Count > 0) action();
            });
        }

        XElement casinoUsers(Table t, Func<int, object[]> place)
        {
            return E("users", t.m_seats.Select(s => E("user", At("id", s.Value), E("place", At("id", s.Key), timer(t), place(s.Key)))));
        }

        // ---- Roulette: bets while bet_start, a random number at bet_stop, the payout at spin_stop, then the next round.

        XElement rouletteGame(Casino g)
        {
            return E("roulette", At("state", g.m_state.Length > 0 ? g.m_state : "bet_start"), g.m_number >= 0 ? At("number", g.m_number) : null,
                At("history", string.Join(",", g.m_history)),
                s_coins.Select((price, i) => E("coin", At("id", i + 1), At("price", price))),
                s_spots.Select((cells, i) => E("position", At("id", i + 1), At("cells", string.Join(",", cells)), At("pay", 36 / cells.Length - 1),
                    At("min", 1), At("max", cells.Length == 1 ? 100 : 500))));
        }

        static int stakeOf(Casino g, int place) { return g.m_stakes.TryGetValue(place, out var s) ? s.Values.Sum() : 0; }

        XElement rouletteSeat(Casino g, int place, params object[] more)
        {
            var stakes = g.m_stakes.GetValueOrDefault(place) ?? new Dictionary<int, int>();
            return E("game", At("bet", stakes.Values.Sum()), At("win", g.m_win.GetValueOrDefault(place)),
                At("stakes", string.Join(",", stakes.Select(s => s.Key + ":" + s.Value))), more);
        }

        XElement roulette(Conn c, Table t, string what, XElement cmd)
        {
            Casino g = casinoOf(t);
            User u = me(c);
            int place = t.m_seats.FirstOrDefault(s => s.Value == u.m_id).Key;
            if (what == "game_ready")
            {
                if (g.m_state == "") rouletteBets(t, g);
                else if (g.m_state == "bet_start") push(u, t.path + "/turn_offer", rouletteOffer(t, place));
                return E("ok");
            }
            if (what != "turn_make") return null;
            XElement turn = cmd.Element("data")?.Element("turn") ?? cmd.Element("turn");
            if (place == 0 || turn == null || g.m_state != "bet_start") throw new Fail(20003);
            string action = turn.A("action");
            var mine = g.m_stakes.GetValueOrDefault(place) ?? (g.m_stakes[place] = new Dictionary<int, int>());
            var asked = new Dictionary<int, int>();
            foreach (string one in turn.A("stakes").Split(',', StringSplitOptions.RemoveEmptyEntries))
            {
                string[] pv = one.Split(':');
                if (pv.Length != 2 || !int.TryParse(pv[0], out int spot) || !int.TryParse(pv[1], out int chips) || spot < 1 || spot > s_spots.Count || chips < 1)
                    throw new Fail(20003);
                asked[spot] = asked.GetValueOrDefault(spot) + chips;
            }
            long price = Math.Max(1, t.convInt("bet", "chpr"));
            if (action == "add")
            {
                if (asked.Count == 0 || asked.Any(a => mine.GetValueOrDefault(a.Key) + a.Value > (s_spots[a.Key - 1].Length == 1 ? 100 : 500))) throw new Fail(20003);
                long cost = asked.Values.Sum() * price;
                if (cost > u.m_balance) throw new Fail(noMoney);
                foreach (var a in asked) mine[a.Key] = mine.GetValueOrDefault(a.Key) + a.Value;
                balanceChange(u, -cost);
            }
            else if (action == "del" || action == "del_all")
            {
                if (action == "del_all") asked = new Dictionary<int, int>(mine);
                if (asked.Any(a => mine.GetValueOrDefault(a.Key) < a.Value)) throw new Fail(20003);
                foreach (var a in asked) if ((mine[a.Key] -= a.Value) == 0) mine.Remove(a.Key);
                if (asked.Count > 0) balanceChange(u, asked.Values.Sum() * price);
            }
            else if (action == "spin")
                g.m_done.Add(place);
            else throw new Fail(20003);
            tablePush(t, "turn_make", t.everyone, E("user", At("id", u.m_id), E("place", At("id", place), timer(t), rouletteSeat(g, place),
                E("turn", At("action", action), At("stakes", string.Join(",", asked.Select(a => a.Key + ":" + a.Value)))))));
            if (action == "spin" && t.m_seats.Keys.All(g.m_done.Contains))
                rouletteSpin(t, g);
            else if (action != "spin")
                afterReply(() => push(u, t.path + "/turn_offer", rouletteOffer(t, place)));
            return E("ok");
        }

        XElement rouletteOffer(Table t, int place)
        {
            return E("users", E("user", At("id", t.m_seats[place]), E("place", At("id", place), E("turn", At("actions", "add,del,del_all,spin")),
                E("timer", At("roundtime", Math.Max(10, t.convInt("timebet")))))));
        }

        // A new round: no stakes, bets taken until every seat asks to spin or the betting time runs out.
        void rouletteBets(Table t, Casino g)
        {
            g.m_round++;
            g.m_state = "bet_start";
            g.m_stakes.Clear();
            g.m_win.Clear();
            g.m_done.Clear();
            t.m_state = "round_run";
            tablePush(t, "change_state", t.everyone, E("game", rouletteGame(g)), casinoUsers(t, p => new object[] { rouletteSeat(g, p) }));
            foreach (int p in t.m_seats.Keys)
                push(user(t.m_seats[p]), t.path + "/turn_offer", rouletteOffer(t, p));
            later(t, g, Math.Max(10, t.convInt("timebet")), () => rouletteSpin(t, g));
        }

        // The chips a seat's stakes win on the drawn number.
        static int rouletteWin(Casino g, Dictionary<int, int> stakes)
        {
            return stakes.Where(s => s_spots[s.Key - 1].Contains(g.m_number)).Sum(s => s.Value * (36 / s_spots[s.Key - 1].Length));
        }

        // bet_stop draws the number; spin_stop, when the wheel has stopped, pays the winning spots.
        void rouletteSpin(Table t, Casino g)
        {
            g.m_state = "bet_stop";
            g.m_number = RandomNumberGenerator.GetInt32(37);
            g.m_history.Insert(0, g.m_number == 0 ? 37 : g.m_number);   // the history writes zero as 37
            g.m_history.RemoveAt(g.m_history.Count - 1);
            tablePush(t, "change_state", t.everyone, E("game", rouletteGame(g)), casinoUsers(t, p => new object[] { rouletteSeat(g, p) }));
            g.m_round++;   // the betting time's end is past
            later(t, g, spinSeconds, () =>
            {
                g.m_state = "spin_stop";
                foreach (var seat in g.m_stakes)
                    g.m_win[seat.Key] = rouletteWin(g, seat.Value);
                long price = Math.Max(1, t.convInt("bet", "chpr"));
                foreach (var seat in t.m_seats)
                    if (g.m_win.GetValueOrDefault(seat.Key) > 0) balanceChange(user(seat.Value), g.m_win[seat.Key] * price);
                tablePush(t, "change_state", t.everyone, E("game", rouletteGame(g)), casinoUsers(t, p => new object[] { rouletteSeat(g, p) }));
                later(t, g, 5, () => rouletteBets(t, g));
            });
        }

        // ---- Blackjack: bets on the boxes while "bet", the deal when the players ask for it, hit or stand box by box,
        // the dealer's draw to 17 and the payout at "finish", then the next round. Six decks, shuffled when a quarter is left.

        static readonly int[] s_bjCoins = { 1, 5, 100 };

        XElement blackjackGame(Casino g)
        {
            bool shown = g.m_state == "finish";
            return E("blackjack", At("state", g.m_state.Length > 0 ? g.m_state : "bet"), At("deck", g.m_shoe.Count), At("deck_length", 312),
                E("dealer", At("deal", string.Join(",", g.m_dealer.Select((c, i) => i == 0 && !shown ? 0 : c))),
                    At("weights", g.m_dealer.Count == 0 ? "" : weights(shown ? g.m_dealer : g.m_dealer.Skip(1).ToList())),
                    shown && blackjack(g.m_dealer) ? At("blackjack", 1) : null),
                s_bjCoins.Select((price, i) => E("coin", At("id", i + 1), At("price", price))));
        }

        object[] blackjackSeat(Casino g, int place, params object[] more)
        {
            var hand = g.m_hands.GetValueOrDefault(place) ?? new List<int>();
            int bet = stakeOf(g, place);
            return new object[]
            {
                E("game", At("all_bet", bet), At("bet", bet), At("win", g.m_win.GetValueOrDefault(place))),
                E("cards", At("deal", string.Join(",", hand)), At("weights", hand.Count == 0 ? "" : weights(hand)), blackjack(hand) ? At("blackjack", 1) : null),
                g.m_state == "finish" ? E("win", At("bet", g.m_win.GetValueOrDefault(place))) : null,
                more.Length > 0 ? more : E("turn", At("actions", "")),   // a box keeps its offered actions until they are cleared
            };
        }

        // A hand's totals as the box shows them: "7,17" while an ace can count 11, else the one total.
        static int value(int card) { int v = (card - 1) % 13 + 2; return v == 14 ? 1 : Math.Min(v, 10); }
        static int total(List<int> hand) { int hard = hand.Sum(value); return hand.Any(c => value(c) == 1) && hard + 10 <= 21 ? hard + 10 : hard; }
        static string weights(List<int> hand) { int hard = hand.Sum(value), best = total(hand); return best != hard ? hard + "," + best : hard.ToString(); }
        static bool blackjack(List<int> hand) { return hand.Count == 2 && total(hand) == 21; }

        XElement blackjack(Conn c, Table t, string what, XElement cmd)
        {
            Casino g = casinoOf(t);
            User u = me(c);
            if (what == "game_ready")
            {
                if (g.m_state == "") blackjackBets(t, g);
                else if (g.m_state == "bet") blackjackOffer(t, g, u.m_id);
                return E("ok");
            }
            if (what == "place_join" || what == "place_leave")
            {
                // another box for the player, or one given up (never the last: a player keeps a seat)
                int box = (cmd.Element("data")?.Element("place") ?? cmd.Element("place"))?.I("id") ?? 0;
                bool join = what == "place_join";
                if (join ? box < 1 || box > t.m_places || t.m_seats.ContainsKey(box) || !t.m_seats.ContainsValue(u.m_id) : t.m_seats.GetValueOrDefault(box) != u.m_id)
                    throw new Fail(20003);
                if (!join && (t.m_seats.Count(s => s.Value == u.m_id) == 1 || stakeOf(g, box) > 0)) return E("ok");
                if (join) t.m_seats[box] = u.m_id;
                else t.m_seats.Remove(box);
                tablePush(t, what, t.everyone, E("user", At("id", u.m_id), E("place", At("id", box))));
                if (join && g.m_state == "bet") afterReply(() => blackjackOffer(t, g, u.m_id));
                return E("ok");
            }
            if (what != "turn_make") return null;
            XElement turn = cmd.Element("data")?.Element("turn") ?? cmd.Element("turn");
            int place = turn?.I("place") ?? 0;
            if (turn == null || t.m_seats.GetValueOrDefault(place) != u.m_id) throw new Fail(20003);
            string action = turn.A("action");
            long price = Math.Max(1, t.convInt("chpr", "bet"));
            var mine = g.m_stakes.GetValueOrDefault(place) ?? (g.m_stakes[place] = new Dictionary<int, int>());
            int bet = mine.Values.Sum();
            if (g.m_state == "bet" && action == "bet_add")
            {
                int coins = turn.I("coins");
                if (coins < 1 || bet + coins > s_bjCoins.Last()) throw new Fail(20003);
                if (coins * price > u.m_balance) throw new Fail(noMoney);
                mine[0] = bet + coins;
                balanceChange(u, -coins * price);
            }
            else if (g.m_state == "bet" && (action == "bet_del" || action == "clear_bet"))
            {
                int coins = action == "clear_bet" ? bet : turn.I("coins");
                if (coins < 1 || coins > bet) throw new Fail(20003);
                mine[0] = bet - coins;
                balanceChange(u, coins * price);
            }
            else if (g.m_state == "bet" && action == "deal" && bet > 0)
                g.m_done.Add(place);
            else if (g.m_state == "game" && g.m_turn == place && (action == "hit" || action == "stand"))
            {
                if (action == "hit") g.m_hands[place].Add(draw(g));
            }
            else throw new Fail(20003);
            tablePush(t, "turn_make", t.everyone, E("user", At("id", u.m_id), E("place", At("id", place), timer(t), blackjackSeat(g, place, E("turn", At("action", action), At("actions", ""))))));
            if (g.m_state == "bet")
            {
                if (t.m_seats.Keys.All(g.m_done.Contains))
                    blackjackDeal(t, g);
                else
                    afterReply(() => blackjackOffer(t, g, u.m_id));
            }
            else if (action == "stand" || total(g.m_hands[place]) >= 21)
                blackjackNext(t, g);
            else
                afterReply(() => blackjackTurn(t, g));
            return E("ok");
        }

        // The bets: each box of the user is offered its bet actions.
        void blackjackOffer(Table t, Casino g, int uid)
        {
            var boxes = t.m_seats.Where(s => s.Value == uid).Select(s => s.Key).ToList();
            if (boxes.Count == 0) return;
            push(user(uid), t.path + "/turn_offer", E("users", boxes.Select(p => E("user", At("id", uid), E("place", At("id", p), timer(t),
                E("turn", At("actions", stakeOf(g, p) > 0 ? "bet_add,bet_del,clear_bet,deal" : "bet_add")))))));
        }

        void blackjackBets(Table t, Casino g)
        {
            g.m_round++;
            g.m_state = "bet";
            g.m_stakes.Clear();
            g.m_win.Clear();
            g.m_done.Clear();
            g.m_hands.Clear();
            g.m_dealer.Clear();
            g.m_turn = 0;
            t.m_state = "round_run";
            if (g.m_shoe.Count < 78)
            {
                // six decks, shuffled
                int[] shoe = Enumerable.Range(0, 312).Select(i => i % 52 + 1).ToArray();
                RandomNumberGenerator.Shuffle<int>(shoe);
                g.m_shoe = shoe.ToList();
            }
            tablePush(t, "change_state", t.everyone, E("game", blackjackGame(g)), casinoUsers(t, p => blackjackSeat(g, p)));
            foreach (int uid in t.m_seats.Values.Distinct().ToList())
                blackjackOffer(t, g, uid);
            // the deal comes when every box has asked for it, or when the betting time is out for the boxes that bet
            later(t, g, Math.Max(10, t.convInt("timebet")), () =>
            {
                if (g.m_stakes.Values.Any(b => b.Values.Sum() > 0)) blackjackDeal(t, g);
                else blackjackBets(t, g);
            });
        }

        int draw(Casino g)
        {
            int card = g.m_shoe[0];
            g.m_shoe.RemoveAt(0);
            return card;
        }

        // Two cards to each box with a bet and to the dealer (the first face down), then the first box's turn.
        void blackjackDeal(Table t, Casino g)
        {
            g.m_round++;   // the betting time's end is past
            g.m_state = "game";
            var boxes = t.m_seats.Keys.Where(p => stakeOf(g, p) > 0).ToList();
            for (int round = 0; round < 2; round++)
            {
                foreach (int p in boxes) (g.m_hands.GetValueOrDefault(p) ?? (g.m_hands[p] = new List<int>())).Add(draw(g));
                g.m_dealer.Add(draw(g));
            }
            tablePush(t, "change_state", t.everyone, E("game", blackjackGame(g)), casinoUsers(t, p => blackjackSeat(g, p)));
            g.m_turn = 0;
            blackjackNext(t, g);
        }

        // The next box that can still draw gets the turn; when none is left the dealer draws to 17 and the boxes are paid.
        void blackjackNext(Table t, Casino g)
        {
            g.m_turn = g.m_hands.Keys.OrderBy(p => p).FirstOrDefault(p => p > g.m_turn && total(g.m_hands[p]) < 21 && t.m_seats.ContainsKey(p));
            if (g.m_turn > 0)
            {
                afterReply(() => blackjackTurn(t, g));
                return;
            }
            g.m_state = "finish";
            if (g.m_hands.Values.Any(h => total(h) <= 21 && !blackjack(h)))
                while (total(g.m_dealer) < 17) g.m_dealer.Add(draw(g));
            int dealer = total(g.m_dealer);
            long price = Math.Max(1, t.convInt("chpr", "bet"));
            foreach (var box in g.m_hands)
            {
                int bet = stakeOf(g, box.Key), mine = total(box.Value);
                double pays = mine > 21 ? 0 : blackjack(box.Value) ? (blackjack(g.m_dealer) ? 1 : 2.5) : blackjack(g.m_dealer) ? 0
                    : dealer > 21 || mine > dealer ? 2 : mine == dealer ? 1 : 0;
                g.m_win[box.Key] = (int)(bet * pays);
                if (g.m_win[box.Key] > 0 && t.m_seats.TryGetValue(box.Key, out int uid)) balanceChange(user(uid), (long)(bet * pays * price));
            }
            tablePush(t, "change_state", t.everyone, E("game", blackjackGame(g)), casinoUsers(t, p => blackjackSeat(g, p)));
            // the next bets once the client's win show has ended (it refreshes the table's balance only while the round is
            // finished): 0.25 s, the dealer's cards (0.8 s; from three cards on, 0.8 s and 0.3 s for each card after the first), 1.3 s, then 1.5 s for each
            // box it pays (a bet with a hard total of 21 or less), and a second to spare
            int paid = g.m_hands.Values.Count(h => h.Sum(value) <= 21);
            double cards = g.m_dealer.Count > 2 ? 0.8 + 0.3 * (g.m_dealer.Count - 1) : 0.8;
            later(t, g, 0.25 + cards + 1.3 + 1.5 * paid + 1, () => blackjackBets(t, g));
        }

        void blackjackTurn(Table t, Casino g)
        {
            if (g.m_state != "game" || !t.m_seats.TryGetValue(g.m_turn, out int uid)) return;
            tablePush(t, "turn_offer", t.everyone, E("users", E("user", At("id", uid), E("place", At("id", g.m_turn), timer(t), E("turn", At("actions", "hit,stand"))))));
        }

        // ---- Poker (Texas hold'em, no limit): a seat buys chips in from its balance (add_coins); a hand begins when two
        // seats have chips: the button moves, the blinds (a chip and two) are posted, two cards each; four betting rounds
        // (preflop, flop, turn, river) of fold, check, call, bet, raise and all in, the pot to the best hand at the showdown
        // or to the last seat standing; the next hand a few seconds later. A seat's cards are shown to its player only.

        long blind(Table t) { return Math.Max(1, t.convInt("chpr")); }

        XElement pokerGame(Table t, Casino g, bool reveal = false)
        {
            string state = g.m_state.Length > 0 ? g.m_state : "nogame";
            return E("pokers", At("state", state), At("round", g.m_pokerRound), At("bank", g.m_bank), At("pot", g.m_bank + g.m_bet.Values.Sum()),
                g.m_board.Count > 0 ? At("table_cards", string.Join(",", g.m_board)) : null);
        }

        // A seat's game and cards as viewer sees them: its own cards, the others' face down until the showdown.
        object[] pokerSeat(Casino g, int place, int viewer, params object[] more)
        {
            var hand = g.m_hands.GetValueOrDefault(place) ?? new List<int>();
            bool shown = place == viewer || (g.m_state == "finish" && !g.m_folded.Contains(place) && g.m_inHand.Count(p => !g.m_folded.Contains(p)) > 1);
            XElement cards = E("cards", At("deal", hand.Count == 0 ? "" : shown ? string.Join(",", hand) : "0,0"));
            if (shown && g.m_state == "finish" && hand.Count > 0 && g.m_board.Count == 5)   // not for a hand won by folds before the river
            {
                (long score, List<int> best) = bestHand(hand.Concat(g.m_board).ToList());
                int category = (int)((score >> 40) & 0xF);
                // the combination's cards (bc): all five of a straight or a flush, else those of its pairs, three or four of a kind, or the highest
                var comb = category is 1 or 2 or 5 or 6 ? best : best.Where(c => best.Count(d => (d - 1) % 13 == (c - 1) % 13) > 1).DefaultIfEmpty(best.MaxBy(c => (c - 1) % 13));
                cards.Add(At("combs", category > 0 ? category : (int)((score >> 16) & 0xF) + 7),   // a high card: three high (10) .. ace high (21)
                    At("b5", string.Join(",", best)), At("bc", string.Join(",", comb)), At("priority", g.m_win.GetValueOrDefault(place) > 0 ? 1 : 0));
            }
            return new object[] { pokerSeatGame(g, place), cards, more };
        }

        XElement pokerSeatGame(Casino g, int place)
        {
            bool inHand = g.m_state != "nogame" && g.m_state != "" && g.m_inHand.Contains(place);
            string stat = !inHand ? "nogame" : g.m_folded.Contains(place) ? "fold" : g.m_allIn.Contains(place) ? "allin" : "game";
            return E("game", At("stat", stat), At("balance", g.m_stack.GetValueOrDefault(place)), At("bet", g.m_bet.GetValueOrDefault(place)),
                At("allbet", g.m_allBet.GetValueOrDefault(place)), At("win", g.m_win.GetValueOrDefault(place)),
                g.m_button == place && inHand ? At("current", 1) : null, g.m_turn == place && g.m_state == "shop" ? At("turn", 1) : null);
        }

        // Each user gets the table with its own cards.
        void pokerPush(Table t, Casino g, string what, Func<int, object[]> content)
        {
            foreach (int uid in t.everyone.ToList())
            {
                int viewer = t.m_seats.FirstOrDefault(s => s.Value == uid).Key;
                push(user(uid), t.path + "/" + what, content(viewer));
            }
        }

        void pokerState(Table t, Casino g)
        {
            pokerPush(t, g, "change_state", viewer => new object[] { E("game", pokerGame(t, g)),
                E("users", t.m_seats.Select(s => E("user", At("id", s.Value), E("place", At("id", s.Key), timer(t), pokerSeat(g, s.Key, viewer))))) });
        }

        XElement poker(Conn c, Table t, string what, XElement cmd)
        {
            Casino g = casinoOf(t);
            User u = me(c);
            int mine = t.m_seats.FirstOrDefault(s => s.Value == u.m_id).Key;
            if (what == "game_ready")
            {
                t.m_state = "round_run";   // the table runs its game from its first seat on: a new seat plays in it
                if (mine > 0 && g.m_stack.GetValueOrDefault(mine) < 2 * blind(t))
                    push(u, t.path + "/turn_offer", pokerOffer(t, g, mine, "add_coins"));
                return E("ok");
            }
            if (what != "turn_make") return null;
            XElement turn = cmd.Element("data")?.Element("turn") ?? cmd.Element("turn");
            int place = turn?.I("place") ?? 0;
            if (turn == null || place != mine || mine == 0) throw new Fail(20003);
            string action = turn.A("action");
            long coins = turn.L("coins");
            if (action == "add_coins")
            {
                // the buy-in: the chips asked for, else the table's (the convention's bet), from the balance
                long buy = coins > 0 ? coins : Math.Max(2 * blind(t), t.convInt("bet"));
                if (g.m_inHand.Contains(place) && g.m_state == "shop") throw new Fail(20003);
                if (buy > u.m_balance) throw new Fail(noMoney);
                balanceChange(u, -buy);
                g.m_stack[place] = g.m_stack.GetValueOrDefault(place) + buy;
                pokerPush(t, g, "turn_make", viewer => new object[] { E("user", At("id", u.m_id), E("place", At("id", place), timer(t), pokerSeat(g, place, viewer, E("turn", At("action", action), At("coins", buy))))) });
                if (g.m_state == "" || g.m_state == "nogame")
                    afterReply(() => { if (g.m_state != "shop") pokerHand(t, g); });
                return E("ok");
            }
            if (g.m_state != "shop" || g.m_turn != place) throw new Fail(20003);
            long toCall = g.m_bet.Values.DefaultIfEmpty(0).Max() - g.m_bet.GetValueOrDefault(place), stack = g.m_stack[place];
            long put = 0;
            switch (action)
            {
                case "fold": g.m_folded.Add(place); break;
                case "check": if (toCall > 0) throw new Fail(20003); break;
                case "call": put = Math.Min(toCall, stack); break;
                case "all_in": put = stack; break;
                case "bet":
                case "raise":
                    if (action == "bet" ? toCall > 0 : toCall == 0) throw new Fail(20003);   // a bet when nothing is to call, else a raise
                    if (coins > stack) throw new Fail(noMoney);   // more than the seat's chips
                    if (coins < toCall + 2 * blind(t) && coins < stack) throw new Fail(20003);
                    put = coins;
                    break;
                default: throw new Fail(20003);
            }
            if (put > 0)
            {
                g.m_stack[place] -= put;
                g.m_bet[place] = g.m_bet.GetValueOrDefault(place) + put;
                g.m_allBet[place] = g.m_allBet.GetValueOrDefault(place) + put;
                if (g.m_stack[place] == 0) g.m_allIn.Add(place);
                if (put > toCall) g.m_acted.Clear();   // a raise: the others act again
            }
            g.m_acted.Add(place);
            pokerPush(t, g, "turn_make", viewer => new object[] { E("user", At("id", u.m_id), E("place", At("id", place), timer(t), pokerSeat(g, place, viewer, E("turn", At("action", action), At("coins", put))))) });
            afterReply(() => pokerNext(t, g));
            return E("ok");
        }

        XElement pokerOffer(Table t, Casino g, int place, string actions, params XAttribute[] amounts)
        {
            return E("users", E("user", At("id", t.m_seats[place]), E("place", At("id", place), timer(t), pokerSeatGame(g, place), E("turn", At("actions", actions), amounts))));
        }

        // A new hand, when two seats have chips for the big blind.
        void pokerHand(Table t, Casino g)
        {
            var seats = t.m_seats.Keys.Where(p => g.m_stack.GetValueOrDefault(p) >= 2 * blind(t)).ToList();
            if (seats.Count < 2) return;
            g.m_round++;
            g.m_state = "shop";
            g.m_pokerRound = 1;
            g.m_bank = 0;
            g.m_inHand = seats;
            g.m_folded.Clear();
            g.m_allIn.Clear();
            g.m_acted.Clear();
            g.m_bet.Clear();
            g.m_allBet.Clear();
            g.m_win.Clear();
            g.m_hands.Clear();
            g.m_board.Clear();
            t.m_state = "round_run";
            int[] deck = Enumerable.Range(1, 52).ToArray();
            RandomNumberGenerator.Shuffle<int>(deck);
            g.m_shoe = deck.ToList();
            g.m_button = seats.FirstOrDefault(p => p > g.m_button, seats[0]);
            foreach (int p in seats) g.m_hands[p] = new List<int> { draw(g), draw(g) };
            // heads up the button posts the small blind; else the two seats after it
            int small = seats.Count == 2 ? g.m_button : after(seats, g.m_button), big = after(seats, small);
            foreach ((int p, long amount) in new[] { (small, blind(t)), (big, 2 * blind(t)) })
            {
                g.m_bet[p] = g.m_allBet[p] = amount;
                g.m_stack[p] -= amount;
            }
            g.m_turn = after(seats, big);
            pokerState(t, g);
            pokerOfferTurn(t, g);
        }

        static int after(List<int> seats, int place) { return seats.FirstOrDefault(p => p > place, seats[0]); }

        void pokerOfferTurn(Table t, Casino g)
        {
            long top = g.m_bet.Values.DefaultIfEmpty(0).Max(), toCall = top - g.m_bet.GetValueOrDefault(g.m_turn), stack = g.m_stack[g.m_turn];
            string actions = "fold," + (toCall > 0 ? "call" : "check") + (stack > toCall ? (toCall > 0 ? ",raise" : ",bet") : "") + ",all_in";
            tablePush(t, "turn_offer", t.everyone, pokerOffer(t, g, g.m_turn, actions, At("call", Math.Min(toCall, stack)), At("max_raise", stack),
                At("min_bet", 2 * blind(t)), At("max_bet", stack)));
        }

        // After a move: the next seat to act, or the next betting round, or the showdown.
        void pokerNext(Table t, Casino g)
        {
            var live = g.m_inHand.Where(p => !g.m_folded.Contains(p) && t.m_seats.ContainsKey(p)).ToList();
            var acting = live.Where(p => !g.m_allIn.Contains(p)).ToList();
            long top = g.m_bet.Values.DefaultIfEmpty(0).Max();
            if (live.Count > 1)
            {
                int next = acting.FirstOrDefault(p => p > g.m_turn && (!g.m_acted.Contains(p) || g.m_bet.GetValueOrDefault(p) < top), 0);
                if (next == 0) next = acting.FirstOrDefault(p => !g.m_acted.Contains(p) || g.m_bet.GetValueOrDefault(p) < top, 0);
                if (next > 0 && !(acting.Count == 1 && g.m_bet.GetValueOrDefault(next) >= top))
                {
                    g.m_turn = next;
                    pokerOfferTurn(t, g);
                    return;
                }
            }
            // the betting round is over: its bets go to the bank
            g.m_bank += g.m_bet.Values.Sum();
            g.m_bet.Clear();
            g.m_acted.Clear();
            if (live.Count > 1 && g.m_pokerRound < 4)
            {
                g.m_pokerRound++;
                g.m_board.AddRange(Enumerable.Range(0, g.m_pokerRound == 2 ? 3 : 1).Select(i => draw(g)));
                if (acting.Count > 1)
                {
                    g.m_turn = after(acting, g.m_button);
                    pokerState(t, g);
                    pokerOfferTurn(t, g);
                }
                else
                {
                    pokerState(t, g);
                    pokerNext(t, g);
                }
                return;
            }
            pokerShowdown(t, g, live);
        }

        // The bank to the best hand (split on a tie; the odd chip to the first), or to the last seat standing.
        void pokerShowdown(Table t, Casino g, List<int> live)
        {
            while (g.m_board.Count < 5 && live.Count > 1) g.m_board.Add(draw(g));
            var scores = live.ToDictionary(p => p, p => live.Count > 1 ? bestHand(g.m_hands[p].Concat(g.m_board).ToList()).score : 0);
            long best = scores.Values.DefaultIfEmpty(0).Max();
            var winners = live.Where(p => live.Count == 1 || scores[p] == best).ToList();
            for (int i = 0; i < winners.Count; i++)
            {
                long share = g.m_bank / winners.Count + (i == 0 ? g.m_bank % winners.Count : 0);
                g.m_win[winners[i]] = (int)share;
                g.m_stack[winners[i]] += share;
            }
            g.m_state = "finish";
            g.m_turn = 0;
            pokerState(t, g);
            later(t, g, 10, () =>
            {
                g.m_state = "nogame";
                // a seat short of the big blind is offered the buy-in again
                foreach (int p in t.m_seats.Keys.Where(p => g.m_stack.GetValueOrDefault(p) < 2 * blind(t)).ToList())
                    push(user(t.m_seats[p]), t.path + "/turn_offer", pokerOffer(t, g, p, "add_coins"));
                pokerHand(t, g);
            });
        }

        // The best five of seven cards: a score (category 9 pair .. 1 royal flush, 0 high card, in bits 40 and up,
        // then the ranks that break ties) and the five cards.
        static (long score, List<int> best) bestHand(List<int> cards)
        {
            (long score, List<int> best) top = (-1, null);
            for (int a = 0; a < cards.Count; a++)
                for (int b = a + 1; b < cards.Count; b++)
                {
                    var five = cards.Where((c, i) => cards.Count <= 5 || (i != a && i != b)).Take(5).ToList();
                    if (cards.Count > 5 && five.Count < 5) continue;
                    long s = fiveScore(five);
                    if (s > top.score) top = (s, five);
                    if (cards.Count <= 5) return top;
                }
            return top;
        }

        static long fiveScore(List<int> five)
        {
            int rank(int c) => (c - 1) % 13 + 2;
            var ranks = five.Select(rank).OrderByDescending(r => r).ToList();
            bool flush = five.Select(c => (c - 1) / 13).Distinct().Count() == 1;
            var distinct = ranks.Distinct().ToList();
            int high = distinct.Count == 5 && ranks[0] - ranks[4] == 4 ? ranks[0] : distinct.SequenceEqual(new[] { 14, 5, 4, 3, 2 }) ? 5 : 0;
            var groups = ranks.GroupBy(r => r).OrderByDescending(x => x.Count()).ThenByDescending(x => x.Key).ToList();
            // the client's order: 1 royal flush .. 9 one pair; a high card has none (0)
            int category = high > 0 && flush ? (high == 14 ? 1 : 2) : groups[0].Count() == 4 ? 3 : groups[0].Count() == 3 && groups[1].Count() == 2 ? 4
                : flush ? 5 : high > 0 ? 6 : groups[0].Count() == 3 ? 7 : groups[0].Count() == 2 && groups[1].Count() == 2 ? 8 : groups[0].Count() == 2 ? 9 : 0;
            long strength = category == 0 ? 0 : 10 - category;   // higher is better
            long tie = 0;
            foreach (int r in high > 0 ? new[] { high } : groups.Select(x => x.Key)) tie = tie * 16 + r;
            for (int i = high > 0 ? 1 : groups.Count; i < 5; i++) tie *= 16;
            return (strength << 44) | ((long)category << 40) | tie;
        }
    }
}
