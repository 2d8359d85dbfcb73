// Part of the game server stand-in (see Program.cs): not the real server; it answers the client from what it keeps in memory.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using static StandInServer.X;

namespace StandInServer
{
    // The store (v3_payment.php, payment.cgi), the support desk (support.php) and the operator's pushes.
    public partial class World
    {
        // Store items as LGBank.onGetItemIdsCvs reads them: group, product id, price in kopecks, currency, amount
        // in hundredths of a point, profit, status and its period and daily points, title. Free points come once an
        // hour while the balance is under s_freeBelow; nothing is ever paid here.
        static readonly (string group, string product, int price, string currency, long amount, long profit, string status, int period, int points, string title)[] s_store =
        {
            ("free.timer", "free.hour", 0, "RUB", 50000, 0, "", 0, 0, "Free points"),
            ("points", "points.100", 9900, "RUB", 1000000, 0, "", 0, 0, "10 000 points"),
            ("points", "points.600", 39900, "RUB", 6000000, 1000000, "", 0, 0, "60 000 points"),
            ("status", "status.vip", 29900, "RUB", 0, 0, "vip", 30, 1000, "VIP status"),
        };
        const long s_freeBelow = 5000000;
        const int s_freeSeconds = 3600;
        readonly Dictionary<int, DateTime> m_freeNext = new Dictionary<int, DateTime>();
        public readonly List<(int user, string kind, string text)> m_support = new List<(int, string, string)>();

        // cm=list (or get_list) gives the store; cm=create claims a free item or answers a paid one unpaid.
        public string store(XElement data, string node = "user")
        {
            lock (m_lock)
            {
                string cm = data.A(node + ".cm");
                User u = byKey(data.A(node + ".key"));
                if (cm == "list" || cm == "get_list")
                    return u == null ? E("error", At("code", 1001)).Xml() : E("ok", s_store.Select(i => storeItem(u, i))).Xml();
                var item = s_store.FirstOrDefault(i => i.product == data.A(node + ".product_id"));
                if (cm != "create" || u == null || item.group != "free.timer")
                    return E("error", At("code", 1), At("status", "unpaid"), At("transaction_id", "")).Xml();
                if (freeLeft(u) > 0 || u.m_balance >= s_freeBelow)
                    return E("error", At("code", 4)).Xml();
                m_freeNext[u.m_id] = DateTime.UtcNow.AddSeconds(s_freeSeconds);
                balanceChange(u, item.amount);
                return E("ok").Xml();
            }
        }

        int freeLeft(User u)
        {
            DateTime next;
            return m_freeNext.TryGetValue(u.m_id, out next) ? Math.Max(0, (int)Math.Ceiling((next - DateTime.UtcNow).TotalSeconds)) : 0;
        }

        XElement storeItem(User u, (string group, string product, int price, string currency, long amount, long profit, string status, int period, int points, string title) i)
        {
            return E("buy", At("group", i.group), At("order", 1), At("product_id", i.product), At("price", i.price), At("currency", i.currency),
                At("amount", i.amount), At("profit", i.profit), At("status", i.status), At("period", i.period), At("period_points", i.points),
                At("date_begin", ""), At("date_end", ""), At("title", Enc(i.title)), At("icon", ""),
                E("systems", i.price > 0 ? E("system", At("id", "yandex_html5"), At("bonus", "")) : null),
                E("info", At("next_buy", i.price > 0 ? 0 : freeLeft(u)), At("min_balance", s_freeBelow)));
        }

        // support.php?cm=log|problem&key=: a log answers its guid; a problem or complaint needs a message; mail is taken.
        public string support(string cm, string key, string body)
        {
            lock (m_lock)
            {
                User u = byKey(key);
                if (cm == "log")
                {
                    m_support.Add((u?.m_id ?? 0, "log", body));
                    return E("ok", At("guid", Hex(16))).Xml();
                }
                if (cm != "problem")
                    return E("ok").Xml();
                XElement data;
                try { data = XElement.Parse(body); }
                catch (System.Xml.XmlException) { return E("error", At("code", 1)).Xml(); }
                XElement report = data.Element("problem") ?? data.Element("complaint");
                if (report == null || report.U("message").Trim().Length == 0)
                    return E("error", At("code", 1)).Xml();
                m_support.Add((u?.m_id ?? 0, report.Name.LocalName, report.U("message")));
                return E("ok", At("guid", report.A("log"))).Xml();
            }
        }

        // The operator's console (loopback only, like the whole stand-in): ban, block, kill or time out a user;
        // error sends the notice as a failed one.
        public string operatorPush(string action, int id, int error = 0)
        {
            string path = action == "timeout" ? "/lobby/lobby_timeout" : "/lobby/user_" + action;
            if (action != "ban" && action != "block" && action != "kill" && action != "timeout")
                return E("error", At("code", 1)).Xml();
            lock (m_lock)
            {
                User u = user(id);
                if (u?.m_conn == null)
                    return E("error", At("code", 1001)).Xml();
                push(u, path, error != 0 ? At("error", error) : null, E("user", At("id", u.m_id)));
                return E("ok").Xml();
            }
        }
    }
}
