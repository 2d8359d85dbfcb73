/*
 * Describes one symbol type from data: its id and name, per-bet probabilities (five entries of 5
 * when the attribute is absent), the symbol ids it can replace, and pay values by match count. The
 * scatter and bonus flags and the sum list are not read from data; callers set them through
 * scatterSet, bonusSet and sumSet. A symbol with a non-empty replace list counts as a wild in line
 * matching.
 */
using System.Collections.Generic;
using SELSALIO.Common;

namespace SELSALIO.Slot.Slots
{
    public class VELDETOSlotSymbol
    {
        private int m_id;
        private List<double> m_prob;
        private List<double> m_sum;
        private string m_name;
        private List<int> m_replace;
        private bool m_isScatter;
        private bool m_isBonus;
        private List<int> m_pays;

        //-------------------------------------------------------

        public VELDETOSlotSymbol(LGData data) {
            m_id = data.attrInt("id");
            m_name = data.attrStr("name");

            string prob = "5,5,5,5,5";
            if (data.isAttr("prob")) {
                prob = data.attrStr("prob");
            }

            string[] slotProbs = prob.Split(',');

            m_pays = new List<int>(); 
            // Starts with five zeroed pay slots; paySet grows the list for higher counts.
            for (int j = 0; j < 5; j++) {
                m_pays.Add(0);
            }
            m_prob = new List<double>();
            for (int j = 0; j < slotProbs.Length; j++) {
                m_prob.Add(LGCommon.stringToDouble(slotProbs[j]));
            }

            m_sum = new List<double>();

            m_replace = new List<int>();
            // An empty replace attribute is skipped, because splitting it would give an item that
            // int.Parse rejects.
            if (data.isAttr("replace") && data.attrStr("replace").Length > 0) {
                string[] rs = data.attrStr("replace").Split(',');
                for (int j = 0; j < rs.Length; j++) {
                    m_replace.Add(int.Parse(rs[j]));
                }
            }

            // dynamic setup
            m_isScatter = false;
        }

        public bool isScatter() {
            return m_isScatter;
        }

        public bool isBonus() {
            return m_isBonus;
        }

        public bool isWild() {
            return m_replace.Count>0;
        }

        public bool isReplace(int id) {
            return m_replace.IndexOf(id)>=0;
        }

        public List<int> replace() {
            return m_replace;
        }

        public int id() {
            return m_id;
        }

        public double prob(int idBet) {
            // idBet is 1-based, and values at or beyond the list length fall back to the last
            // entry. Example with 5 entries: prob(2) reads index 1, while prob(5) and prob(9) both
            // read index 4.
            if (idBet < m_prob.Count) {
                return m_prob[idBet - 1];
            }
            return m_prob[m_prob.Count - 1];
        }

        public void paySet(int count, int pay) {
            // count is 1-based; paySet(7, 50) first pads the list to seven entries, then stores 50
            // at index 6.
            while(count > m_pays.Count) {
                m_pays.Add(0);
            }

            m_pays[count - 1] = pay;
        }

        public int pay(int count) {
            // Throws for a count above payCount() or below 1.
            return m_pays[count - 1];
        }

        public int payCount() {
            return m_pays.Count;
        }

        public double probCount() {
            return m_prob.Count;
        }

        public double sum(int idBet) {
            // Uses the same 1-based rule as prob, but throws while m_sum is still empty before
            // sumSet has run.
            if (idBet < m_sum.Count) {
                return m_sum[idBet - 1];
            }
            return m_sum[m_sum.Count - 1];
        }

        public double sumCount() {
            return m_sum.Count ;
        }

        public string name() {
            return m_name;
        }

        public void scatterSet(bool b) { 
            m_isScatter = b; 
        }

        public void bonusSet(bool b) {
            m_isBonus = b;
        }

        public void sumSet(List<double> s) {
            // GetRange copies the list, so later changes to the caller's list don't reach this
            // symbol.
            m_sum = s.GetRange(0,s.Count);
        }
    }
}
