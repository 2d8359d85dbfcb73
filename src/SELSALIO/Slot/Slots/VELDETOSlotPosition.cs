/*
 * Parses one line position from data: its id, a totalbet flag and a comma-separated list of window
 * coordinates. The list is kept in order for reading from the start and is read backwards through
 * coordInverse. Five fixed three-cell coordinate strings mark a position as one used for double
 * and triple symbols.
 */
using System.Collections.Generic;
using SELSALIO.Common;

namespace SELSALIO.Slot.Slots 
{
    public class VELDETOSlotPosition 
    {
        private LGData m_data;
        private int m_id;
        private bool m_isTotalbet;
        private List<int> m_coords;
        private bool m_isMultiSymbol;

        public VELDETOSlotPosition(LGData data) {
            m_data = data;
            m_id = m_data.attrInt("id");
            m_isTotalbet = m_data.attrStr("totalbet") == "yes";
            m_coords = new List<int>();

            string coord = m_data.attrStr("coords");
            string[] c = coord.Split(',');
            
            for (int i = 0; i < c.Length; i++) {
                string s = c[i];
                // int.Parse throws on an empty or non-numeric item, so a value such as "1,,2"
                // fails construction.
                m_coords.Add(int.Parse(s));
            }

            m_isMultiSymbol = false;

            // position for double,tripple symbols
            if (c.Length == 3) {
                // The test compares the raw attribute string, so a variant with spaces such as
                // "11, 6, 1" does not match.
                if( 
                    coord == "11,6,1"   ||
                    coord == "12,7,2"   ||
                    coord == "13,8,3"   ||
                    coord == "14,9,4"   ||
                    coord == "15,10,5"  ) 
                {
                    m_isMultiSymbol = true;
                }
            }
        }

        public bool forMultiSymbol() {
            return m_isMultiSymbol;
        }

        public List<int> coords() {
            return m_coords;
        }

        public int coordCount() {
            return m_coords.Count;
        }

        public int coord(int i) {
            return m_coords[i];
        }

        public int coordInverse(int i) {
            // Counts from the end: with coords 11,6,1, coordInverse(0) is 1 and coordInverse(2) is
            // 11.
            return m_coords[(m_coords.Count - 1) - i];
        }

        public int id() {
            return m_id;
        }

        public bool isTotalBet() {
            return m_isTotalbet;
        }
    }
}
