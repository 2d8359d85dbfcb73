// Part of the game server stand-in (see Program.cs): not the real server; it answers the client from what it keeps in memory.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using static StandInServer.X;

namespace StandInServer
{
    // The games whose rules run in the client (Durak, Bura): the server relays their packets (Lobby.cs) and holds
    // their votings. A peer asks for one (the game's end with its results, a round's end, a finished or dropped
    // player's leave), the other players check it by their own rules and accept or decline; the server closes
    // it and does what it decides: pays the results out of the players' bets and ends the game, or asks every
    // player to begin the next round.
    public partial class World
    {
        class Voting
        {
            public string m_subject;
            public XElement m_data;
            public HashSet<int> m_voters, m_yes = new HashSet<int>();
        }

        // A game of such a table: who plays it, the pot their bets make and who has been paid out.
        class RelayGame
        {
            public List<int> m_players;
            public long m_bet;
            public Dictionary<int, long> m_paid = new Dictionary<int, long>();
            public HashSet<int> m_left = new HashSet<int>();   // who left the table while the game ran
            public Voting m_voting;
        }

        readonly Dictionary<Table, RelayGame> m_relayGames = new Dictionary<Table, RelayGame>();

        static readonly string[] s_subjects = { "finish", "surrender", "draw", "voting_miss", "player_drop", "place_drop", "round_end" };

        partial void relayRounds()
        {
            m_rounds["durak2"] = relayRound;
            m_rounds["bura"] = relayRound;
        }

        XElement relayRound(Conn c, Table t, string what, XElement cmd)
        {
            if (what == "game_begin")
            {
                m_relayGames[t] = new RelayGame { m_players = t.m_seats.Values.Distinct().ToList(), m_bet = t.convInt("bet") };
                return E("ok");
            }
            if (!what.StartsWith("voting_"))
                return null;
            int uid = me(c).m_id;
            RelayGame g = t.m_state == "round_run" ? m_relayGames.GetValueOrDefault(t) : null;
            if (g == null || !g.m_players.Contains(uid) || !t.m_seats.ContainsValue(uid)) throw new Fail(9002031);   // errorGameCantVote
            Voting v = g.m_voting;
            var others = t.everyone.Where(x => x != uid).ToList();
            switch (what)
            {
                case "voting_request":
                {
                    if (v != null) throw new Fail(9011003);   // errorGameVotingAlreadyActivated
                    XElement data = cmd.Element("data");
                    string subject = data?.A("subject") ?? "";
                    if (!s_subjects.Contains(subject)) throw new Fail(9011002);   // errorGameVotingIncorrectSubject
                    if (subject != "round_end" && subject != "place_drop" && !payable(g, data.Elements().FirstOrDefault())) throw new Fail(9011001);   // errorGameVotingIncorrectSuggestion
                    g.m_voting = new Voting { m_subject = subject, m_data = data, m_voters = new HashSet<int>(g.m_players.Where(p => p != uid && !g.m_left.Contains(p))) };
                    tablePush(t, "voting_request", g.m_voting.m_voters, E("user", At("id", uid), new XElement(data), E("votes")));
                    if (g.m_voting.m_voters.Count == 0)
                        votingClose(t, g, true);   // no one left to ask
                    return E("ok");
                }
                case "voting_accept":
                    if (v == null) throw new Fail(9011004);   // errorGameVotingNotActivated
                    if (!v.m_voters.Contains(uid)) throw new Fail(9011005);   // errorGameVotingNotInvolved
                    if (!v.m_yes.Add(uid)) throw new Fail(9011006);   // errorGameVotingAlreadyVoted
                    tablePush(t, "voting_accept", others, E("user", At("id", uid)));
                    if (v.m_voters.All(v.m_yes.Contains))
                        votingClose(t, g, true);
                    return E("ok");
                case "voting_decline":
                    if (v == null) throw new Fail(9011004);
                    if (!v.m_voters.Contains(uid)) throw new Fail(9011005);
                    tablePush(t, "voting_decline", others, E("user", At("id", uid)));
                    votingClose(t, g, false);
                    return E("ok");
                case "voting_drop":
                    if (v == null) throw new Fail(9011004);
                    g.m_voting = null;
                    tablePush(t, "voting_drop", others, E("user", At("id", uid)));
                    return E("ok");
            }
            return null;
        }

        // Results a peer may ask for: one user node (a player leaving) or a result of user nodes, each a player of
        // this game not yet paid, whose wins are not below nothing and all together not above the pot.
        static bool payable(RelayGame g, XElement results)
        {
            if (results == null) return false;
            var users = results.Name == "user" ? new List<XElement> { results } : results.Elements("user").ToList();
            long pot = g.m_bet * g.m_players.Count - g.m_paid.Values.Sum(cash => cash + g.m_bet);
            return users.Count > 0 && users.All(u => g.m_players.Contains(u.I("id")) && u.L("win") >= 0)
                && users.Where(u => !g.m_paid.ContainsKey(u.I("id"))).Sum(u => u.L("win")) <= pot;
        }

        void votingClose(Table t, RelayGame g, bool yes)
        {
            Voting v = g.m_voting;
            g.m_voting = null;
            tablePush(t, "voting_close", t.everyone, E("data", At("result", yes ? 1 : 0)));
            if (!yes)
                return;
            XElement results = v.m_data.Elements().FirstOrDefault();
            switch (v.m_subject)
            {
                case "voting_miss":
                    // a player out before the game's end, one who finished, gets his win now
                    pay(g, results);
                    break;
                case "player_drop":
                {
                    // one whose clock ran out gets his win now; with one player left the game ends, the rest of the pot his
                    pay(g, results);
                    g.m_left.Add(results.I("id"));
                    var staying = g.m_players.Where(p => !g.m_paid.ContainsKey(p)).ToList();
                    if (staying.Count > 1)
                        break;
                    foreach (int p in staying)
                        pay(g, E("user", At("id", p), At("win", g.m_bet * g.m_players.Count - g.m_paid.Values.Sum(cash => cash + g.m_bet))));
                    gameEnd(t, g);
                    break;
                }
                case "round_end":
                {
                    // the server asks every player for the next round
                    var players = g.m_players.Where(t.m_seats.ContainsValue).ToList();
                    g.m_voting = new Voting { m_subject = "round_begin", m_data = E("data", At("subject", "round_begin")), m_voters = new HashSet<int>(players) };
                    tablePush(t, "voting_request", players, E("server", new XElement(g.m_voting.m_data), E("votes")));
                    break;
                }
                case "finish":
                case "surrender":
                case "draw":
                    foreach (XElement u in results.Elements("user"))
                        pay(g, u);
                    gameEnd(t, g);
                    break;
            }
        }

        // A player who leaves the table while its game runs keeps his place in the game until it ends: the
        // others' clocks and rules still count him (his clock runs out, they vote him out).
        bool relayLeave(Table t, int uid)
        {
            RelayGame g = t.m_state == "round_run" ? m_relayGames.GetValueOrDefault(t) : null;
            if (g == null || !g.m_players.Contains(uid) || g.m_paid.ContainsKey(uid) || !t.m_seats.ContainsValue(uid))
                return false;
            g.m_left.Add(uid);
            if (g.m_voting != null && g.m_voting.m_voters.Remove(uid) && g.m_voting.m_voters.All(g.m_voting.m_yes.Contains))
                votingClose(t, g, true);
            return true;
        }

        // A player's win out of the pot: his bet goes, the win comes.
        void pay(RelayGame g, XElement result)
        {
            int uid = result.I("id");
            if (g.m_paid.ContainsKey(uid)) return;
            long cash = result.L("win") - g.m_bet;
            g.m_paid[uid] = cash;
            User u = user(uid);
            if (u != null) balanceChange(u, cash);
        }

        // game_end as LGAdapterStandard reads it: each player's result; a table still full is offered the next game.
        void gameEnd(Table t, RelayGame g)
        {
            m_relayGames.Remove(t);
            tablePush(t, "game_end", t.everyone, E("users", g.m_players.Select(uid =>
            {
                long cash = g.m_paid.GetValueOrDefault(uid);
                int rating = user(uid)?.m_rating ?? 0;
                return E("user", At("id", uid), At("rating_total", rating), At("rating_game", 0),
                    E("result", At("cash", cash), At("result", cash > 0 ? "win" : cash < 0 ? "lose" : "draw"), At("rate_before", rating), At("rate_after", rating)));
            })));
            t.m_state = "user_wait";
            foreach (int uid in g.m_left.Where(t.m_seats.ContainsValue).ToList())
                tableLeave(t, uid);
            gameNext(t);
            roomUpdate(t, "table_upd");
        }
    }
}
