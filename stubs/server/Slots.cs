// Stand-in for the slot scripts the client posts <data><user act=.. handle=../></data> to, at the locator's nodejs
// host (https://<nodejs><handle>/): the Solreria slots' script (info, spin, jackpot, bonus steps) and the match-3
// script (init, start, bet_add, step, round, finish, ping). A spin is drawn plainly from the slot's model file (the
// client's Resources/xml/slots/<handle>_model.xml): a random stop on each reel strip and the win of the lines the
// request plays (pay x betline, hundredths as the client sends them). No other slot rule is rebuilt: no free games,
// bonuses, jackpots or match-3 boards (those replies are plain and empty).
using System;
using System.Collections.Generic;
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
            switch (user.A("act"))
            {
                case "info":
                    return E("data", E("info", At("state", "spin"), At("bet", 0), At("freeround", 0), At("allround", 0), At("winround", 0), At("multiplicator", 1))).Xml();
                case "spin":
                case "freespin":
                    return slotSpin(handle, user.I("betline"), user.I("lines"))?.Xml() ?? E("error", At("id", 1)).Xml();
                case "jackpot":
                    return E("data", E("info", At("jackpot_lite", 0), At("jackpot_mega", 0))).Xml();
                case "bonus":
                    return E("data", E("info", At("board", ""), At("win", 0))).Xml();
                case "init":
                    return E("data", E("info", At("state", "new"))).Xml();
                case "start":
                case "bet_add":
                    return E("data", E("info", At("board", ""), At("cached_colors", ""), At("variants", ""))).Xml();
                case "round":
                    return E("data", E("info", At("finish", user.A("finish") == "1" ? 1 : 0))).Xml();
            }
            return E("data", At("ok", 1)).Xml();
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

        XElement slotSpin(string handle, int betline, int lines)
        {
            XElement model = slotModel(handle);
            if (model == null) return null;
            List<XElement> drums = model.Element("drums").Elements().ToList();
            int rows = (int)drums[0].Attribute("window");
            // window[pos - 1], pos = reel + row * reels with row 0 on top, as the client numbers the cells
            int[] window = new int[drums.Count * rows];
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

            var combs = model.Element("combinations").Elements().Select(c => new
            {
                pay = int.Parse(c.A("pay").Split(':')[0]),
                symbols = c.A("symbols").Split(';').SelectMany(p => Enumerable.Repeat(int.Parse(p.Split(':')[0]), int.Parse(p.Split(':')[1]))).ToList(),
                lines = c.A("positions").StartsWith("except") ? positions.Keys.Where(id => !ints(c.A("positions").Split(':')[1]).Contains(id)).ToList() : ints(c.A("positions")),
                type = c.A("type"),
            }).OrderByDescending(c => c.pay).ToList();
            // A scatter pays where its symbols show anywhere; a line pays its best combination read from the left or the right.
            Func<int, int, bool, bool> fits = (cell, s, wild) => cell == s || wild && replace.TryGetValue(cell, out List<int> r) && r.Contains(s);
            int win = 0;
            foreach (var c in combs.Where(c => c.lines.Count == 1 && positions[c.lines[0]].Count == window.Length))
                if (window.Count(s => c.symbols.Contains(s)) == c.symbols.Count) win += c.pay * betline;
            foreach (int line in played)
            {
                List<int> cells = positions[line];
                var c = combs.FirstOrDefault(x => x.lines.Contains(line) && cells.Count >= x.symbols.Count &&
                    (x.type.Contains("left") && x.symbols.Select((s, k) => fits(window[cells[k] - 1], s, x.type.Contains("replace"))).All(b => b) ||
                     x.type.Contains("right") && x.symbols.Select((s, k) => fits(window[cells[cells.Count - 1 - k] - 1], s, x.type.Contains("replace"))).All(b => b)));
                if (c != null) win += c.pay * betline;
            }
            return E("data", E("action", At("name", "spin"), At("state", "spin"), At("betline", betline), At("lines", played.Count),
                At("window", string.Join(",", window)), At("win", win), At("freeround", 0), At("allround", 0), At("winround", 0), At("multiplicator", 1)));
        }
    }
}
