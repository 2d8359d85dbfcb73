/*
 * Parses a reel definition into an id, a window size and a comma-separated symbol strip, and reads
 * symbols with wrap-around past either end of the strip.
 */
using System.Collections.Generic;
using SELSALIO.Common;

namespace SELSALIO.Slot.Slots 
{
    public class VELDETOSlotReel
    {
        private int m_id;
        private int m_window;
        private List<int> m_symbols;

        public VELDETOSlotReel(LGData data) {
            m_id = data.attrInt("id");
            m_window = data.attrInt("window");

            string symbols = data.attrStr("symbols");
            string[] s = symbols.Split(',');

            m_symbols = new List<int>();

            for (int i = 0; i < s.Length; i++) {
                m_symbols.Add(int.Parse(s[i]));
            }
        }

        public int id() { return m_id; }
        public int window() { return m_window; }

        /// <summary>
        /// Wraps by only one strip length. With 10 symbols, symbol(10) reads index 0 and symbol(-1)
        /// reads index 9, but symbol(20) and symbol(-11) fall outside the list and throw.
        /// </summary>
        public int symbol(int i) {
            if (i >= m_symbols.Count) {
                return m_symbols[i - m_symbols.Count];
            }
            else
            if (i < 0) {
                return m_symbols[m_symbols.Count + i];
            }
            return m_symbols[i];
        }

        public int symbolCount() { return m_symbols.Count; }
    }
}
