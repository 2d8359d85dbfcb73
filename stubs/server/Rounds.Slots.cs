// Part of the game server stand-in (see Program.cs): not the real server; it answers the client from what it keeps in memory.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using static StandInServer.X;

namespace StandInServer
{
    // The slot tables: one player, who plays as soon as he sits (no game offer). Each round is offered as the client's engine
    // plays it. A Solreria reel slot and a match-3: turn_offer "start", the client's start turn (a match-3 one takes the bet
    // of its coin, a one-step one at each move instead), turn_offer "finish" with the round's log id; the slot script
    // (Slots.cs) draws the spin or deals the board; the client's finish turn gets turn_make "finish" with the round's win
    // and the script's reply, the win is paid and the next round is offered. The older reel engine: turn_offer "bet"; its
    // bet turn is drawn here from the model file and answered with <game win bet/><turn><window/>, and the win is paid at once.
    public partial class World
    {
        public class SlotRound
        {
            public string m_handle, m_state = "spin";
            public int m_log, m_bonus, m_betline, m_lines, m_boardLog;
            public long m_bet, m_win;
            public bool m_drawn, m_double;
            public XElement m_reply;
            public int[] m_board;
        }

        readonly Dictionary<int, SlotRound> m_slotRounds = new Dictionary<int, SlotRound>();
        int m_slotLogNext = 1000;

        // The handles the Solreria engine plays and the match-3 ones; the other slots are the older reel engine's (SELSALIO.Slot).
        static readonly string[] s_solreria = { "slots_m3aladdin", "slots_m3modern", "slots_m3xmas", "slots_m3elixir", "slots_m3forest" };
        static readonly string[] s_match3 = { "slots_m3goldbag", "slots_m3goldbag2", "slots_m3dragon" };

        static bool slot(string handle) { return handle.StartsWith("slots_"); }

        static bool olderSlot(string handle) { return slot(handle) && !s_solreria.Contains(handle) && !s_match3.Contains(handle); }

        static bool oneStep(string handle) { return handle == "slots_m3dragon"; }

        partial void slotRounds()
        {
            m_rounds["slots_"] = slotRound;
        }

        XElement slotRound(Conn c, Table t, string what, XElement cmd)
        {
            User u = me(c);
            if (!t.m_seats.ContainsValue(u.m_id)) throw new Fail(20003);
            if (what == "game_ready")
            {
                m_slotRounds[u.m_id] = new SlotRound { m_handle = t.m_handle };
                slotOffer(t, u);
                return E("ok");
            }
            if (what != "turn_make") return null;
            SlotRound r = m_slotRounds.GetValueOrDefault(u.m_id);
            XElement turn = cmd.Element("data")?.Element("turn") ?? cmd.Element("turn");
            if (r == null || r.m_handle != t.m_handle || turn == null) throw new Fail(20006);
            string action = turn.A("action");
            if (olderSlot(t.m_handle))
            {
                if (action != "bet") throw new Fail(20006);
                return olderBet(t, u, r, turn.A("coins"));
            }
            if (action == "start" && r.m_log == 0)
            {
                if (s_match3.Contains(t.m_handle))
                {
                    // the coin's bet, twice for a double game; refused above the balance. A one-step game takes it each move.
                    int coin = int.TryParse(turn.A("coins"), out int k) ? k : 0;
                    if (coin < 1 || coin > s_match3Bets.Length) throw new Fail(20006);
                    r.m_double = turn.A("double") == "1";
                    long bet = s_match3Bets[coin - 1] * (r.m_double ? 2 : 1);
                    if (bet > u.m_balance) throw new Fail(20007);
                    r.m_bet = bet;
                    if (!oneStep(t.m_handle))
                        balanceChange(u, -bet);
                }
                r.m_log = ++m_slotLogNext;
                slotTurn(t, u, r, E("turn", At("action", "start"), At("log_id", r.m_log), r.m_double ? At("double", 1) : null));
                slotOfferPush(t, u, E("turn", At("actions", "finish"), At("log_id", r.m_log), At("bet", r.m_bet)));
                return E("ok");
            }
            // The finish closes the round: a spin must have been drawn; a bonus it started must have been played.
            if (action != "finish" || r.m_log == 0 || !r.m_drawn) throw new Fail(20006);
            if (r.m_state == "bonus")
            {
                // the spin's result comes now; the round stays open for its bonus
                slotTurn(t, u, r, E("turn", At("action", "finish"), At("log_id", r.m_log), At("win", r.m_win), At("context", Uri.EscapeDataString(r.m_reply.Xml()))));
                slotOfferPush(t, u, E("turn", At("actions", "finish"), At("log_id", r.m_log), At("bet", 0)));
                return E("ok");
            }
            long win = r.m_win;
            slotTurn(t, u, r, E("turn", At("action", "finish"), At("log_id", r.m_log), At("win", win),
                r.m_reply == null ? null : At("context", Uri.EscapeDataString(r.m_reply.Xml()))));
            afterReply(() => balanceChange(u, win));
            m_slotRounds[u.m_id] = new SlotRound { m_handle = t.m_handle };
            slotOffer(t, u);
            return E("ok");
        }

        // The first offer of a round: "start", or the older engine's "bet" with the last win and bet.
        void slotOffer(Table t, User u, long win = 0, long bet = 0)
        {
            if (olderSlot(t.m_handle))
                slotOfferPush(t, u, E("game", At("win", win), At("bet", bet), At("freeround", 0), At("allround", 0), At("mult", 1)), E("turn", At("actions", "bet")));
            else
                slotOfferPush(t, u, E("turn", At("actions", "start")));
        }

        void slotOfferPush(Table t, User u, params XElement[] offer)
        {
            double rating = s_match3.Contains(t.m_handle) ? match3Rating(u, t.m_handle).m_rating : 0;
            afterReply(() => tablePush(t, "turn_offer", new[] { u.m_id }, E("users", E("user", At("id", u.m_id), At("rating_game", rating), slotPlace(t, u, offer)))));
        }

        void slotTurn(Table t, User u, SlotRound r, XElement turn, XElement game = null)
        {
            XElement user = E("user", At("id", u.m_id), slotPlace(t, u, game ?? E("game", At("win", r.m_win), At("bet", r.m_bet)), turn));
            afterReply(() => tablePush(t, "turn_make", new[] { u.m_id }, user));
        }

        XElement slotPlace(Table t, User u, params XElement[] content)
        {
            return E("place", At("id", t.m_seats.First(s => s.Value == u.m_id).Key), E("timer", At("turntime", 0), At("roundtime", 0)), content);
        }

        // The older engine's bet turn: coins="<coin id>,1:<lines>"; the coin's price is the line bet (points). The bet leaves
        // the balance, the spin is drawn from the model, its win is paid, and the turn comes back with the window and its
        // winning combinations; then the next bet is offered.
        XElement olderBet(Table t, User u, SlotRound r, string coins)
        {
            XElement model = slotModel(t.m_handle);
            string[] cl = coins.Split(',');
            if (model == null || cl.Length != 2 || !int.TryParse(cl[0], out int coin) || !int.TryParse(cl[1].Split(':').Last(), out int lines) || lines <= 0)
                throw new Fail(20006);
            XElement price = model.Element("coins").Elements().FirstOrDefault(x => x.I("id") == coin) ?? throw new Fail(20006);
            int betline = price.I("price");
            long bet = (long)betline * lines;
            if (bet * 100 > u.m_balance) throw new Fail(20007);
            SlotDraw draw = slotDraw(t.m_handle, betline, lines);
            u.m_balance -= bet * 100;
            afterReply(() => balanceChange(u, 0));
            XElement turn = E("turn", E("window", At("cells", string.Join(",", draw.m_window.Select((s, i) => (i + 1) + ":" + s)))),
                E("rounds", E("round", E("combinations", draw.m_wins.Select(w => E("comb", At("id", w.id), At("position", w.line),
                    At("cells", string.Join(",", w.cells)), At("bet", betline), At("win", w.win)))))));
            slotTurn(t, u, r, turn, E("game", At("win", draw.win), At("bet", bet)));
            afterReply(() => balanceChange(u, (long)draw.win * 100));
            slotOffer(t, u, draw.win, bet);
            return E("ok");
        }
    }
}
