// Part of the game server stand-in (see Program.cs): not the real server; it answers the client from what it keeps in memory.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using static StandInServer.X;

namespace StandInServer
{
    // Profiles, finding users, tops, gifts and awards, chat rooms, contacts and the news (the store is in Economy.cs).
    public partial class World
    {
        // What can be given: (id, price per unit, unit in seconds); gifts and awards share the list. The last costs more than a new account holds.
        static readonly (int id, int price, int unit)[] s_catalog = { (1, 1000, 86400), (2, 5000, 86400), (3, 25000, 86400), (4, 2000000, 86400) };
        readonly Dictionary<string, HashSet<int>> m_chat = new Dictionary<string, HashSet<int>>();
        int m_itemNext = 1;
        public readonly List<(int id, string name, DateTime time, string text)> m_news = new List<(int, string, DateTime, string)>
        {
            (1, "Stand-in server", DateTime.UtcNow, "This game server is a local stand-in: accounts, rooms and tables live in its memory until it stops."),
        };

        void socialHandlers()
        {
            foreach (string p in new[] { "/user/info/short", "/user/info/list", "/user/info/common", "/user/info/stat", "/user/info/personal",
                "/user/info/game", "/user/info/game/stat", "/user/info/game/personal" })
                m_handlers[p] = (c, cmd) => usersInfo(c, cmd.A("user.about"));
            foreach (string p in new[] { "/user/award/list", "/user/gift/list" })
                m_handlers[p] = (c, cmd) => usersInfo(c, cmd.A("users.about"));
            m_handlers["/user/award/stat"] = (c, cmd) => ownedStat(c, cmd.A("users.about"), "award", "game_id");
            m_handlers["/user/gift/stat"] = (c, cmd) => ownedStat(c, cmd.A("users.about"), "gift", "user_id");
            m_handlers["/user/find"] = find;
            m_handlers["/top/userrich"] = (c, cmd) => top(u => u.m_balance, "rate");
            m_handlers["/top/userrate"] = (c, cmd) => top(u => u.m_rating, "rate");
            m_handlers["/top/userrategame"] = (c, cmd) => top(u => u.m_rating, "rate");
            m_handlers["/top/userwingame"] = (c, cmd) => top(u => 0, "total_win");
            m_handlers["/user/award/info"] = (c, cmd) => E("ok", E("awards", owned(cmd.A("awards.about"), u => u.m_awards)));
            m_handlers["/user/gift/info"] = (c, cmd) => E("ok", E("gifts", owned(cmd.A("gifts.about"), u => u.m_gifts)));
            m_handlers["/award/info"] = (c, cmd) => E("ok", E("awards", catalog(cmd.A("awards.about"), "award")));
            m_handlers["/gift/info"] = (c, cmd) => E("ok", E("gifts", catalog(cmd.A("gifts.about"), "gift")));
            m_handlers["/gift/list"] = (c, cmd) => E("ok", E("gifts", s_catalog.Select(i => E("gift", At("id", i.id)))));
            m_handlers["/user/gift/buy"] = (c, cmd) => buy(c, cmd, "gift");
            m_handlers["/gift/buy"] = (c, cmd) => buy(c, cmd, "gift");
            m_handlers["/award/buy"] = (c, cmd) => buy(c, cmd, "award");
            m_handlers["/user/gift/drop"] = (c, cmd) => drop(c, cmd, "gift");
            m_handlers["/user/award/drop"] = (c, cmd) => drop(c, cmd, "award");
            m_handlers["/chat/user_add"] = (c, cmd) => chatEnter(c, cmd, true);
            m_handlers["/chat/room_info"] = (c, cmd) => chatEnter(c, cmd, false);
            m_handlers["/chat/user_del"] = chatLeave;
            foreach (string p in new[] { "/chat/room_message", "/chat/room_gift", "/chat/user_message", "/chat/user_gift" })
                m_handlers[p] = (c, cmd) => chatSay(c, cmd, p);
            m_handlers["/contact/online"] = (c, cmd) => contactOnline(c, true);
            m_handlers["/contact/offline"] = (c, cmd) => contactOnline(c, false);
            m_handlers["/contact/obtain"] = contactObtain;
            m_handlers["/contact/send"] = contactSend;
            foreach (string p in new[] { "/contact/add", "/contact/change", "/contact/del" })
                m_handlers[p] = (c, cmd) => contactSet(c, cmd, p);
            m_handlers["/gamer/competition_info"] = competitionInfo;
            m_handlers["/gamer/competition_result"] = competitionResult;
        }

        // A game's "win" and "rate" competitions run an hour each; whoever looks at one takes part, with no score yet. The others
        // taking part hear of a newcomer (competition_update); one asked for after its hour ends (competition_end) and the next runs.
        readonly Dictionary<string, (int id, DateTime start, List<int> users)> m_competitions = new Dictionary<string, (int, DateTime, List<int>)>();
        readonly Dictionary<int, List<int>> m_ended = new Dictionary<int, List<int>>();

        XElement competitionInfo(Conn c, XElement cmd)
        {
            User u = me(c);
            int game = cmd.I("competition.game");
            string name = cmd.A("competition.name"), key = game + "." + name;
            bool had = m_competitions.TryGetValue(key, out var contest);
            if (!had || DateTime.UtcNow > contest.start.AddHours(1))
            {
                var ended = contest;
                if (had) m_ended[ended.id] = ended.users;
                m_competitions[key] = contest = (m_itemNext++, DateTime.UtcNow, new List<int>());
                foreach (User o in had ? ended.users.Select(user) : Enumerable.Empty<User>())
                {
                    push(o, "/gamer/competition_end", E("competition", At("id", ended.id), At("game", game), At("name", name)));
                    push(o, "/gamer/competition_run", competition(contest, game, name, o));
                }
            }
            if (!contest.users.Contains(u.m_id))
            {
                contest.users.Add(u.m_id);
                foreach (User o in contest.users.Where(o => o != u.m_id).Select(user))
                    push(o, "/gamer/competition_update", competition(contest, game, name, o));
            }
            return E("ok", competition(contest, game, name, u));
        }

        // An ended competition's places; one still running has none yet.
        XElement competitionResult(Conn c, XElement cmd)
        {
            User u = me(c);
            List<int> users = m_ended.GetValueOrDefault(cmd.I("competition.id")) ?? new List<int>();
            return E("ok", E("competition", At("id", cmd.I("competition.id")), At("game", cmd.I("competition.game")), At("name", cmd.A("competition.name")),
                At("chart", string.Join(";", users.Select((id, i) => (i + 1) + ":" + id + ":0:0"))), At("user_value", 0), At("user_place", users.IndexOf(u.m_id) + 1), At("prize", 0)));
        }

        // A competition as one taking part sees it: the contest's progress is "complete" in an info reply and "progress" in a push.
        XElement competition((int id, DateTime start, List<int> users) contest, int game, string name, User u)
        {
            return E("competition", At("id", contest.id), At("game", game), At("name", name), At("status", "run"), At("chart", ""),
                At("list", string.Join(";", contest.users.Select((id, i) => (i + 1) + ":" + id + ":0:0:10"))), At("user_value", 0), At("user_progress", "0:10:0"),
                At("progress", "0:10"), At("complete", "0:10"), At("duration", (long)(DateTime.UtcNow - contest.start).TotalMilliseconds + ":3600000"),
                At("place", contest.users.IndexOf(u.m_id) + 1), At("prize", 0));
        }

        IEnumerable<User> usersAbout(string about)
        {
            return about.Split(',').Select(s => int.TryParse(s.Split(':')[0], out int v) ? v : 0).Distinct().Select(user).Where(u => u != null);
        }

        // One <user> per id asked, with all profile fields the info screens read and the lists kept here.
        XElement usersInfo(Conn c, string about)
        {
            me(c);
            return E("ok", E("users", usersAbout(about).Select(u => E("user", At("id", u.m_id), At("nick", Enc(u.m_nick)),
                At("avatar", u.m_avatar), At("country", u.m_country), At("place_country", u.m_country), At("language", u.m_language),
                At("place_language", u.m_language), At("birthday", u.m_birthday), At("gender", u.m_gender), At("status", u.m_status),
                At("online", u.m_conn != null ? 1 : 0), At("rating", u.m_rating), At("rate_fun", u.m_rating), At("color", u.m_color),
                At("register", u.m_register.ToString("yyyy-MM-dd HH:mm:ss")), At("last_enter", u.m_enter.ToString("yyyy-MM-dd HH:mm:ss")),
                At("reg_project", 0), At("auth_project", 0), At("place_city", 0), At("award_count", u.m_awards.Count),
                At("gift_count", u.m_gifts.Count), At("photo_count", 0), At("game_count", 0), At("stat_count", 0),
                At("name", ""), At("address", ""), At("hobby", ""), At("credo", ""), At("meet", ""),
                E("games"), E("opponents"), E("awards", u.m_awards), E("gifts", u.m_gifts), E("photos")))));
        }

        // A user's awards counted per award (of game 0), or gifts per gift and giver, with when the last came.
        XElement ownedStat(Conn c, string about, string kind, string by)
        {
            me(c);
            return E("ok", E("users", usersAbout(about).Select(u => E("user", At("id", u.m_id), E(kind + "s", (kind == "gift" ? u.m_gifts : u.m_awards)
                .GroupBy(x => (x.A(kind), kind == "gift" ? x.A("user_from") : "0")).Select(g => E(kind, At("id", g.Key.Item1), At(by, g.Key.Item2),
                At("count", g.Count()), At("weight", 0), At("last", g.Max(x => x.A("own_from"))))))))));
        }

        XElement find(Conn c, XElement cmd)
        {
            me(c);
            string nick = cmd.U("user.nick");
            int gender = cmd.I("user.gender"), country = cmd.I("user.country");
            var found = m_users.Where(u => !u.m_guest && (nick.Length == 0 || u.m_nick.Contains(nick, StringComparison.OrdinalIgnoreCase))
                && (gender == 0 || u.m_gender == gender) && (country == 0 || u.m_country == country) && (cmd.A("user.presence") != "1" || u.m_conn != null));
            return E("ok", E("users", found.Take(100).Select(u => E("user", At("id", u.m_id)))));
        }

        // Ties go to who signed on last.
        XElement top(Func<User, long> by, string field)
        {
            int place = 0;
            return E("ok", E("users", m_users.Where(u => !u.m_guest).OrderByDescending(by).ThenByDescending(u => u.m_enter).Take(100)
                .Select(u => E("user", At("id", u.m_id), At("top", ++place), At("move", 0), At(field, by(u))))));
        }

        IEnumerable<XElement> owned(string about, Func<User, List<XElement>> list)
        {
            var ids = about.Split(',');
            return m_users.SelectMany(list).Where(x => ids.Contains(x.A("id")));
        }

        IEnumerable<XElement> catalog(string about, string name)
        {
            var ids = about.Split(',');
            return s_catalog.Where(i => ids.Contains(i.id.ToString())).Select(i => E(name, At("id", i.id), At("avl_from", 0), At("avl_user", 0),
                At("avl_till", 0), At("exs_from", 0), At("exs_till", 0), At("unit", i.unit), At("unit_def", 1), At("unit_max", 30),
                At("unit_min", 1), At("unit_price", i.price)));
        }

        // A gift or award bought with game points: the giver pays per unit of the period, the receiver keeps it.
        XElement buy(Conn c, XElement cmd, string kind)
        {
            User from = me(c), to = user(cmd.I(kind + ".user_to")) ?? throw new Fail(1001);
            var item = s_catalog.FirstOrDefault(i => i.id == cmd.I(kind + "." + kind));
            if (item.id == 0) throw new Fail(1);
            long units = Math.Max(1, cmd.I(kind + ".period") / item.unit), price = units * item.price;
            if (from.m_balance < price) throw new Fail(12003);
            DateTime now = DateTime.UtcNow;
            XElement owned = E(kind, At("id", m_itemNext++), At("user_from", from.m_id), At("user_to", to.m_id), At(kind, item.id),
                At("action", 0), At("price", price), At("info", cmd.A(kind + ".info")), At("own_from", now.ToString("yyyy-MM-dd HH:mm:ss")),
                At("own_till", now.AddSeconds(units * item.unit).ToString("yyyy-MM-dd HH:mm:ss")));
            (kind == "gift" ? to.m_gifts : to.m_awards).Insert(0, owned);
            balanceChange(from, -price);
            push(to, "/contact/message_" + kind, E("contact", At("guid", ""), At("userFrom", from.m_id), At("userTo", to.m_id), At("message", owned.A("id"))));
            return E("ok", new XElement(owned));
        }

        XElement drop(Conn c, XElement cmd, string kind)
        {
            User u = me(c);
            if (cmd.I(kind + ".user") != u.m_id) throw new Fail(11009);
            List<XElement> list = kind == "gift" ? u.m_gifts : u.m_awards;
            if (list.RemoveAll(x => x.A("id") == cmd.A(kind + ".id")) == 0) throw new Fail(1);
            return E("ok");
        }

        HashSet<int> chatRoom(string id)
        {
            HashSet<int> r;
            if (!m_chat.TryGetValue(id, out r)) m_chat[id] = r = new HashSet<int>();
            return r;
        }

        XElement chatEnter(Conn c, XElement cmd, bool enter)
        {
            User u = me(c);
            string id = cmd.A("room.id");
            HashSet<int> r = chatRoom(id);
            if (enter && r.Add(u.m_id))
                foreach (int o in r.Where(o => o != u.m_id)) push(user(o), "/chat/user_add", E("user", At("room_id", id), At("id", u.m_id)));
            return E("ok", E("room", At("id", id), E("users", r.Select(o => E("user", At("id", o))))));
        }

        XElement chatLeave(Conn c, XElement cmd)
        {
            User u = me(c);
            string id = cmd.A("room.id");
            HashSet<int> r = chatRoom(id);
            if (r.Remove(u.m_id))
                foreach (int o in r) push(user(o), "/chat/user_del", E("user", At("room_id", id), At("id", u.m_id)));
            return E("ok", E("room", At("id", id)));
        }

        // Room messages go to everyone in the room, personal ones to their receiver; the sender hears its own too, which is how its chat shows it.
        XElement chatSay(Conn c, XElement cmd, string path)
        {
            User u = me(c);
            XElement m = cmd.Element("message") ?? throw new Fail(1);
            if (m.I("user_from_id") != u.m_id) throw new Fail(11009);
            HashSet<int> r = chatRoom(m.A("room_id"));
            if (!r.Contains(u.m_id)) throw new Fail(11010);
            XElement sent = new XElement(m);
            sent.SetAttributeValue("gift", m.A("gift_id"));
            sent.SetAttributeValue("date", DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss"));
            var to = path.Contains("/user_") ? new[] { m.I("user_to_id"), u.m_id }.Distinct().ToArray() : r.ToArray();
            foreach (int o in to) push(user(o), path, sent);
            return E("ok", sent);
        }

        XElement contactOnline(Conn c, bool online)
        {
            User u = me(c);
            u.m_contactOnline = online;
            foreach (User o in m_users.Where(o => o.m_contacts.ContainsKey(u.m_id)))
                push(o, online ? "/contact/online" : "/contact/offline", E("contact", At("guid", ""), At("user", u.m_id)));
            return E("ok", E("contact", At("id", u.m_id), At("guid", "")));
        }

        XElement contactObtain(Conn c, XElement cmd)
        {
            User u = me(c);
            Func<string, XElement> list = type => E(type == "enemy" ? "enemies" : type + "s", u.m_contacts.Where(p => p.Value == type)
                .Select(p => E(type, At("user", p.Key), At("state", user(p.Key)?.m_contactOnline == true ? "online" : "offline"))));
            return E("ok", E("contact", At("id", u.m_id), At("guid", ""), list("friend"), list("neutral"), list("enemy")));
        }

        XElement contactSend(Conn c, XElement cmd)
        {
            User u = me(c), to = user(cmd.I("contact.user")) ?? throw new Fail(1001);
            if (to.m_contacts.GetValueOrDefault(u.m_id) == "ignore") throw new Fail(11009);
            push(to, "/contact/message", E("contact", At("guid", ""), At("userFrom", u.m_id), At("userTo", to.m_id), At("message", cmd.A("contact.message")),
                At("context", cmd.A("contact.context")), At("message_date", DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss")), At("message_new", 1)));
            return E("ok", E("contact", At("id", u.m_id), At("user", to.m_id), At("message", cmd.A("contact.message")), At("context", cmd.A("contact.context")),
                At("type", u.m_contacts.GetValueOrDefault(to.m_id, "neutral"))));
        }

        XElement contactSet(Conn c, XElement cmd, string path)
        {
            User u = me(c), to = user(cmd.I("contact.user")) ?? throw new Fail(1001);
            string type = cmd.A("contact.type");
            if (path.EndsWith("/del")) u.m_contacts.Remove(to.m_id);
            else u.m_contacts[to.m_id] = type.Length > 0 ? type : "friend";
            // the owner's sessions hear of it as a push too: that is what changes the relation the client keeps
            XElement contact = E("contact", At("id", u.m_id), At("guid", ""), At("user", to.m_id), At("type", type), At("state", to.m_contactOnline ? "online" : "offline"));
            push(u, path, contact);
            return E("ok", contact);
        }

        // The news list LGNEWS splits at '>': one self-closed element per item, no root; an item's page is its text.
        public string news(string file)
        {
            lock (m_lock)
            {
                int id;
                if (int.TryParse(file, out id))
                    return Enc(m_news.FirstOrDefault(n => n.id == id).text ?? "");
                return string.Concat(m_news.Select(n => E("news", At("id", n.id), At("name", Enc(n.name)), At("time", Enc(n.time.ToString("yyyy-MM-dd HH:mm:ss")))).Xml()));
            }
        }

        // promotion.php: the gifts and awards a user received, the stat awards the client grants itself.
        public string promotion(XElement data)
        {
            lock (m_lock)
            {
                User u = byKey(data.A("notify.key"));
                if (u == null) return E("error", At("code", 1001)).Xml();
                string cm = data.A("notify.cm");
                if (cm == "list_mobile")
                    return E("ok", E("notify", E("awards", u.m_awards), E("gifts", u.m_gifts))).Xml();
                if (cm == "add_award")
                {
                    var ids = data.A("notify.award.ids").Split(',').Where(s => s.Length > 0).ToList();
                    var have = u.m_awards.Select(a => a.A("award")).ToList();
                    DateTime now = DateTime.UtcNow;
                    foreach (string id in ids.Except(have))
                        u.m_awards.Add(E("award", At("id", m_itemNext++), At("user_from", 0), At("user_to", u.m_id), At("award", id), At("action", 0),
                            At("price", 0), At("info", ""), At("own_from", now.ToString("yyyy-MM-dd HH:mm:ss")), At("own_till", "")));
                    return E("ok", E("notify", E("awards", At("add", string.Join(",", ids.Except(have))), At("skip", string.Join(",", ids.Intersect(have))), At("error", "")))).Xml();
                }
                return E("ok").Xml();
            }
        }
    }
}
