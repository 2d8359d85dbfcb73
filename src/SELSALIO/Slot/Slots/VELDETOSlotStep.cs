/*
 * Parses a step definition into an id, a name and a comma-separated list of freezing integers,
 * which stays empty when the attribute has no characters.
 */
using System.Collections.Generic;
using SELSALIO.Common;
using UnityEngine;

namespace SELSALIO.Slot.Slots 
{
    public class VELDETOSlotStep
    {
        private int m_id;
        private string m_name;
        private List<int> m_freezing;

        public VELDETOSlotStep(LGData data) {
            m_id = data.attrInt("id");
            m_name = data.attrStr("name");
            string f = data.attrStr("freezing");
            // Logs the raw freezing attribute each time a step is constructed.
            Debug.Log("frz = "+f+ " frz.Length=" + f.Length.ToString());
            m_freezing = new List<int>();
            // Splitting an empty string would give one empty item that int.Parse rejects, hence
            // the length check.
            if (f.Length > 0) {
                string[] fs = f.Split(',');
                for (int i = 0; i < fs.Length; i++) {
                    m_freezing.Add(int.Parse(fs[i]));
                }
            }
        }

        //----------------------------
        // getter
        //----------------------------

        public int id() { 
            return m_id; 
        }

        public string name() { 
            return m_name; 
        }

        public int freezing(int i) {
            // Throws for i outside 0 to freezingCount()-1.
            return m_freezing[i];
        }

        public int freezingCount() {
            return m_freezing.Count;
        }

    }

}
