/*
 * Builds a coin entry from a data node: integer id and price attributes, plus a comma-separated
 * count attribute parsed into a list of ints. toString joins these for display.
 */
using System.Collections.Generic;
using SELSALIO.Common;

namespace SELSALIO.Solreria.Slots {
public class VELDETOSlotCoin {
    private int                 m_id;
    private string              m_code;
    private int                 m_price;
    private List<int>           m_count;
    public VELDETOSlotCoin(LGData data) {
        m_id        = data.attrInt("id");
        m_price     = data.attrInt("price");
        // "1,5,10" becomes the list 1, 5, 10; any part that is not an integer makes int.Parse
        // throw, so the whole constructor fails.
        string[] counts = data.attrStr("count").Split(',');
        m_count = new List<int>();
        for(int i = 0; i < counts.Length; ++i) {
            m_count.Add(int.Parse(counts[i]));
        }
    }
    public int id() {
        return m_id;
    }
    public int price() {
        return m_price;
    }
    public List<int> count() {
        return m_count;
    }
    public string toString() {
        return "Coin" +
            " id:" + m_id.ToString() + 
            " price:" + m_price.ToString() +
            " count:" + string.Join(",", m_count);
    }
}
}
