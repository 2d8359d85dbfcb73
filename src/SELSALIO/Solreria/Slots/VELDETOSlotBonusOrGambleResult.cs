/*
 * Holds the outcome of a bonus or gamble round: the round id, the win as a long and an optional
 * untyped payload that defaults to null.
 */
using SELSALIO.Common;

namespace SELSALIO.Solreria.Slots {
public class VELDETOSlotBonusOrGambleResult : LGObject {
    private int     m_id;
    private long    m_win;
    private object  m_data;
    public VELDETOSlotBonusOrGambleResult(int id, long win, object data = null) {
        m_id   = id;
        m_win  = win;
        m_data = data;
    }
    public int id() {
        return m_id;
    }
    public long win() {
        return m_win;
    }
    public object data() {
        return m_data;
    }
}
}
