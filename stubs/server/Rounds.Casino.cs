// Part of the game server stand-in (see Program.cs): not the real server. The plainest rounds of the casino tables
// (LGAdapterCasino: Roulette, Blackjack, Poker), pushed as change_state, turn_offer and turn_make, and the relay of the
// billiards shots (LGAdapterStandard), whose physics the client computes. A stake is paid from the balance when it is
// made; a stake or a raise above the balance is refused with error 9001005, as the client's adapters read it.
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
        public const int noMoney = 9001005;
        public static double s_spinSeconds = 12;   // from bet_stop to spin_stop: the wheel's turn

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
                Enumerable.Range(1, 18).Where(n => n % 2 == 0).Concat(Enumerable.Range(19, 18).Where(n => n % 2 == 0)).ToArray(),
                Enumerable.Range(1, 36).Where(n => n % 2 == 1).ToArray(), Enumerable.Range(1, 18).ToArray(), Enumerable.Range(19, 18).ToArray(),
                Enumerable.Range(1, 12).ToArray(), Enumerable.Range(13, 12).ToArray(), Enumerable.Range(25, 12).ToArray(),
                Enumerable.Range(0, 12).Select(i => 3 * i + 1).ToArray(), Enumerable.Range(0, 12).Select(i => 3 * i + 2).ToArray(),
                Enumerable.Range(0, 12).Select(i => 3 * i + 3).ToArray(),
            }).ToList();
        public static int spotCount => s_spots.Count;

        partial void casinoRounds()
        {
            m_rounds["roulette"] = roulette;
            m_rounds["blackjack"] = blackjack;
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
            if (t.m_handle.StartsWith("pokers")) return E("pokers", At("state", "nogame"));
            if (t.m_handle.StartsWith("blackjack")) return blackjackGame(casinoOf(t));
            return t.m_handle.StartsWith("roulette") ? rouletteGame(casinoOf(t)) : null;
        }

        object casinoSeat(Table t, int place)
        {
            if (!m_casinos.TryGetValue(t, out Casino g)) return E("game", At("stat", "nogame"));
            if (t.m_handle.StartsWith("blackjack")) return blackjackSeat(g, place);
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

        // bet_stop draws the number; spin_stop, when the wheel has stopped, pays the winning spots.
        void rouletteSpin(Table t, Casino g)
        {
            g.m_state = "bet_stop";
            g.m_number = RandomNumberGenerator.GetInt32(37);
            g.m_history.Insert(0, g.m_number == 0 ? 37 : g.m_number);   // the history writes zero as 37
            g.m_history.RemoveAt(g.m_history.Count - 1);
            tablePush(t, "change_state", t.everyone, E("game", rouletteGame(g)), casinoUsers(t, p => new object[] { rouletteSeat(g, p) }));
            g.m_round++;   // the betting time's end is past
            later(t, g, s_spinSeconds, () =>
            {
                g.m_state = "spin_stop";
                foreach (var seat in g.m_stakes)
                    g.m_win[seat.Key] = seat.Value.Where(s => s_spots[s.Key - 1].Contains(g.m_number)).Sum(s => s.Value * (36 / s_spots[s.Key - 1].Length));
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
                if (g.m_win[box.Key] > 0 && t.m_seats.TryGetValue(box.Key, out int uid)) balanceChange(user(uid), (long)(g.m_win[box.Key] * price));
            }
            tablePush(t, "change_state", t.everyone, E("game", blackjackGame(g)), casinoUsers(t, p => blackjackSeat(g, p)));
            later(t, g, 6, () => blackjackBets(t, g));
        }

        void blackjackTurn(Table t, Casino g)
        {
            if (g.m_state != "game" || !t.m_seats.TryGetValue(g.m_turn, out int uid)) return;
            tablePush(t, "turn_offer", t.everyone, E("users", E("user", At("id", uid), E("place", At("id", g.m_turn), timer(t), E("turn", At("actions", "hit,stand"))))));
        }
    }
}
