namespace SELSALIO.Solreria.Triplets {
/// <summary>
/// One board cell of the Triplets bonus: colour (0 is empty), position and the player's selection.
/// </summary>
public class VELDETOTripletsCell {
    int  m_color;
    int  m_x;
    int  m_y;
    bool m_isSelect;

    public VELDETOTripletsCell(int color, int x, int y) {
        m_color = color;
        m_x = x;
        m_y = y;
        m_isSelect = false;
    }
    public int color() { return m_color; }
    public int x() { return m_x; }
    public int y() { return m_y; }
    public bool isSelect() { return m_isSelect; }
    public void setSelect(bool select) { m_isSelect = select; }
    /// <summary>
    /// A used cell keeps its place but takes colour 0, so it can no longer be selected.
    /// </summary>
    public void clear() {
        m_color = 0;
        m_isSelect = false;
    }
}
}
