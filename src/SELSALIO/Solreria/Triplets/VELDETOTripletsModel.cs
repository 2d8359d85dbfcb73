using System.Collections.Generic;
using SELSALIO.Common;
using SELSALIO.Common.Events;

namespace SELSALIO.Solreria.Triplets {
/// <summary>
/// Rules of the Triplets bonus: the server's encrypted board, the player picks three cells of one
/// colour, each triplet pays the colour's "wins" factor times the bet and is kept as a move for the
/// end of the round.
/// </summary>
public class VELDETOTripletsModel : VELDETOObject {
    public const int TRIPLET = 3;

    int     m_width;
    int     m_height;
    int     m_colors;
    int     m_time;
    int     m_y;
    int     m_bet;
    double  m_score;
    List<double> m_wins;
    VELDETOTripletsCell[,] m_cells;
    List<string> m_steps;

    /// <summary>
    /// data holds colors, width, height, time, wins and y; board is the server's comma list, one
    /// value per cell row by row, decoded with VELDETOCachedColors.
    /// </summary>
    public VELDETOTripletsModel(LGData data, string board) {
        m_colors = data.attrInt("colors");
        m_width  = data.attrInt("width");
        m_height = data.attrInt("height");
        m_time   = data.attrInt("time");
        m_y      = data.attrInt("y");
        m_bet    = 0;
        m_score  = 0;
        m_steps  = new List<string>();
        m_wins   = new List<double>();
        string[] wins = data.attrStr("wins").Split(',');
        for (int i = 0; i < wins.Length; ++i) {
            m_wins.Add(LGCommon.stringToDouble(wins[i]));
        }

        List<int> colors = (board != null && board.Length > 0) ? VELDETOCachedColors.decryptFromString(board, m_colors) : new List<int>();
        m_cells = new VELDETOTripletsCell[m_width, m_height];
        for (int y = 0; y < m_height; ++y) {
            for (int x = 0; x < m_width; ++x) {
                int i = y * m_width + x;
                m_cells[x, y] = new VELDETOTripletsCell(i < colors.Count ? colors[i] : 0, x, y);
            }
        }
        eventSign("/event/slot/triplets/calc/count", onCalcCount);
    }

    public int width() { return m_width; }
    public int height() { return m_height; }
    public int time() { return m_time; }
    public int y() { return m_y; }
    public double score() { return m_score; }
    public void betSet(int bet) { m_bet = bet; }

    public VELDETOTripletsCell getCell(int x, int y) {
        return m_cells[x, y];
    }

    public void clear() {
        eventUnsign("/event/slot/triplets/calc/count", onCalcCount);
        m_steps.Clear();
    }

    /// <summary>
    /// Moves for the script: one "x,y,x,y,x,y" group per triplet, in the order played, joined by ';'.
    /// </summary>
    public string stepsToString() {
        return string.Join(";", m_steps);
    }

    /// <summary>
    /// Runs after each selection. The view keeps one colour selected, so three selected cells are a
    /// triplet: it is scored and recorded, listeners see the cells while they still hold their
    /// colour, and then the cells are emptied.
    /// </summary>
    protected void onCalcCount(LGEvent e) {
        List<VELDETOTripletsCell> cells = new List<VELDETOTripletsCell>();
        for (int y = 0; y < m_height; ++y) {
            for (int x = 0; x < m_width; ++x) {
                VELDETOTripletsCell c = m_cells[x, y];
                if (c.isSelect() && c.color() > 0) {
                    cells.Add(c);
                }
            }
        }
        if (cells.Count < TRIPLET) {
            return;
        }
        int color = cells[0].color();
        string step = "";
        for (int i = 0; i < cells.Count; ++i) {
            step += (i > 0 ? "," : "") + cells[i].x() + "," + cells[i].y();
        }
        m_steps.Add(step);
        if (color - 1 < m_wins.Count) {
            m_score += m_wins[color - 1] * m_bet;
        }
        eventSend("/event/slot/model/triplet", cells);
        for (int i = 0; i < cells.Count; ++i) {
            cells[i].clear();
        }
    }
}
}
