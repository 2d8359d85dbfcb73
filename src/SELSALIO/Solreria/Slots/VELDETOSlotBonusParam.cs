/*
 * Describes one bonus or gamble round. Its id decides the kind through the slot model's id checks.
 * The "info" attribute of the bound data is kept as a comma-separated string, which the size
 * getters split and parse again on every call.
 */
using System.Collections.Generic;
using SELSALIO.Common;

namespace SELSALIO.Solreria.Slots {
public class VELDETOSlotBonusParam {
    private int             m_id;
    private string          m_info;
    private LGData          m_data;
    private List<int>       m_combs;
    private bool            m_isAccum;

    /// <summary>
    /// The constructor reads "info" from the data directly, while dataSet replaces it only when the
    /// attribute is present.
    /// </summary>
    public VELDETOSlotBonusParam(int bonusId, LGData data, List<int> combs, bool accum = false) {
        m_id   = bonusId;
        m_data = data;
        m_info = data.attrStr("info");
        m_combs = combs;
        m_isAccum = accum;
    }
    /// <summary>
    /// New data without an "info" attribute keeps the previous string, so steps, width, height and
    /// colors go on answering from the old values.
    /// </summary>
    public void dataSet(LGData data) {
        m_data = data;
        if (m_data.isAttr("info")) {
            m_info = m_data.attrStr("info");
        }
    }
    public LGData data() {
        return m_data;
    }
    public bool isBonusMatch3() {
        return m_id == VELDETOSlotModel.BONUS_TYPE_MATCH3;
    }
    public bool isGambleMatch3() {
        return m_id == VELDETOSlotModel.GAMBLE_TYPE_MATCH3;
    }
    public bool isBonus() {
        return VELDETOSlotModel.isBonusID(m_id);
    }
    public bool isGamble() {
        return VELDETOSlotModel.isGambleID(m_id);
    }
    public int id() {
        return m_id;
    }
    public string info() {
        return m_info;
    }
    public List<int> combs() {
        return m_combs;
    }
    public bool isAccum() {
        return m_isAccum;
    }
    /// <summary>
    /// Field positions are 0 width, 1 height, 2 colors, 3 steps; for "8,18,10,30" this gives width
    /// 8, height 18, colors 10, steps 30, and for "8,18,10" steps is 0 while the sizes still parse.
    /// A non-integer part makes int.Parse throw.
    /// </summary>
    public int steps() {
        string[] parts = m_info.Split(',');
        if (parts.Length >= 4) {
            return int.Parse(parts[3]);
        }
        return 0;
    }
    /// <summary>
    /// With fewer than three parts width, height and colors each return 1.
    /// </summary>
    public int width() {
        string[] parts = m_info.Split(',');
        if (parts.Length >= 3) {
            return int.Parse(parts[0]);
        }
        return 1;
    }
    public int height() {
        string[] parts = m_info.Split(',');
        if (parts.Length >= 3) {
            return int.Parse(parts[1]);
        }
        return 1;
    }
    public int colors() {
        string[] parts = m_info.Split(',');
        if (parts.Length >= 3) {
        return int.Parse(parts[2]);
        }
        return 1;
    }
}
}
