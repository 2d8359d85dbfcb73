/*
 * Holds a match-3 grid of cells in one row-major list, indexed y * width + x. Every constructor
 * also writes the static WIDTH and HEIGHT, which VELDETOMatch3Combination reads to turn rows and
 * columns into coordinates, so those statics always describe the most recently built board, clones
 * included. Reads outside the grid return a fresh NOT_CELL sentinel, so writes through it are
 * lost. setColumn and setRow decode packed colour-feature integers, and toString writes the same
 * packing back out.
 */
using System;
using System.Collections.Generic;

namespace SELSALIO.Game.Match3
{
    public class VELDETOMatch3Board
    {
        /// <summary>
        /// Shared by all boards; the last constructor call wins.
        /// </summary>
        public static int WIDTH;
        public static int HEIGHT;

        private int m_width;
        private int m_height;
        private List<VELDETOMatch3Cell> m_cells = null;

        public VELDETOMatch3Board(int w, int h, List<VELDETOMatch3Cell> cells = null)
        {
            m_width = w;
            m_height = h;
            WIDTH = m_width;
            HEIGHT = m_height;
            m_cells = new List<VELDETOMatch3Cell>();
            // Cells are copied only when the count matches w * h exactly; any other list, or null,
            // gives an all-empty board. Each cell is cloned, so the copy shares no cell objects
            // with the source.
            if(cells != null && cells.Count == (m_width * m_height))
            {
                for(int j=0; j<m_height; j++)
                {
                    for(int i=0; i<m_width; i++)
                    {
                        VELDETOMatch3Cell cell = cells[j*m_width + i];
                        m_cells.Add(cell.clone());
                    }
                }
            }
            else
            {
                for(int j=0; j<m_height; j++)
                {
                    for(int i=0; i<m_width; i++)
                    {
                        m_cells.Add(VELDETOMatch3Cell.NEW_EMPTY_CELL());
                    }
                }
            }
        }

        public int width()
        {
            return m_width;
        }
        public int height()
        {
            return m_height;
        }

        public bool occupied(int x, int y)
        {
            return !get(x, y).isEmpty();
        }
        public bool empty(int x, int y)
        {
            return get(x, y).isEmpty();
        }

        /// <summary>
        /// Returns the stored cell itself, so changes made through it alter the board. Out-of-range
        /// coordinates get a new sentinel on each call.
        /// </summary>
        public VELDETOMatch3Cell get(int x, int y)
        {
            if(x >= m_width || y >= m_height || x < 0 || y < 0)
            {
                return VELDETOMatch3Cell.NEW_NOT_CELL();
            }
            return m_cells[y * m_width + x];
        }
        /// <summary>
        /// Index is 1-based: coord 1 is list index 0. There is no bounds check.
        /// </summary>
        public VELDETOMatch3Cell get(int coord)
        {
            return m_cells[(coord - 1)];
        }

        public void clear()
        {
            for(int i=0; i<m_cells.Count; i++)
            {
                m_cells[i].clear();
            }
        }
        /// <summary>
        /// Deep copy through the constructor; it also resets the statics to this board's size.
        /// </summary>
        public VELDETOMatch3Board clone()
        {
            return (new VELDETOMatch3Board(m_width, m_height, m_cells));
        }

        /// <summary>
        /// Only upper bounds are checked here. A negative x or y reaches get, which returns a
        /// throwaway sentinel, so the write has no effect.
        /// </summary>
        public void setCell(int x, int y, int color, int feature = 0)
        {
            if(x >= m_width || y >= m_height)
            {
                return;
            }
            get(x, y).setColor(color);
            get(x, y).setFeature(feature);
        }
        public void erase(int x, int y)
        {
            if(x >= m_width || y >= m_height)
            {
                return;
            }
            // Colour 0 with feature 0 is the empty state that isEmpty tests.
            setCell(x, y, 0, 0);
        }

        public bool containsColor(int x, int y, int color)
        {
            return (get(x, y).color() == color);
        }

        /// <summary>
        /// The first cell's values are saved before it is overwritten, then written to the second
        /// cell. The artifact is not moved.
        /// </summary>
        public void swap(int fx, int fy, int sx, int sy)
        {
            if(fx >= m_width || fy >= m_height || sx >= m_width || sy >= m_height)
            {
                return;
            }
            int c = get(fx, fy).color();
            int f = get(fx, fy).feature();
            VELDETOMatch3Cell cell = get(sx, sy);
            setCell(fx, fy, cell.color(), cell.feature());
            setCell(sx, sy, c, f);
        }

        /// <summary>
        /// col[j] goes to row j from the top. Entries beyond the height are dropped by setCell.
        /// </summary>
        public void setColumn(int x, int[] col)
        {
            int color   = 0;
            int feature = 0;
            for(int j=0; j<col.Length; j++)
            {
                // Cell codes pack colour, a zero, then feature: 305 means colour 3, feature 5.
                // Codes with no zero, several zeros or a last-digit zero (10) are taken as a plain colour.
                if(col[j].ToString().Split('0').Length == 2 && col[j].ToString().Split('0')[1].Length > 0)
                {
                    color   = int.Parse(col[j].ToString().Split('0')[0]);
                    feature = int.Parse(col[j].ToString().Split('0')[1]);
                }
                else
                {
                    color   = col[j];
                    feature = 0;
                }
                setCell(x, j, color, feature);
            }
        }
        /// <summary>
        /// Same decoding as setColumn, applied along row y from the left.
        /// </summary>
        public void setRow(int y, int[] col)
        {
            int color   = 0;
            int feature = 0;
            for(int i=0; i<col.Length; i++)
            {
                if(col[i].ToString().Split('0').Length == 2 && col[i].ToString().Split('0')[1].Length > 0)
                {
                    color   = int.Parse(col[i].ToString().Split('0')[0]);
                    feature = int.Parse(col[i].ToString().Split('0')[1]);
                }
                else
                {
                    color   = col[i];
                    feature = 0;
                }
                setCell(i, y, color, feature);
            }
        }

        /// <summary>
        /// Cells are separated by "," and rows by ";" (or ";\n" when splitRow is set), with no
        /// trailing separators. A 2x2 board with colour 3 and feature 5 at (0,0) gives "305,0;0,0".
        /// </summary>
        public string toString(bool splitRow = false)
        {
            string str = "";
            for(int j=0; j<m_height; j++)
            {
                for(int i=0; i<m_width; i++)
                {
                    VELDETOMatch3Cell cell = get(i, j);
                    if(cell.feature() > 0)
                    {
                        str += cell.color().ToString() + "0" + cell.feature().ToString();
                    }
                    else
                    {
                        str += cell.color().ToString();
                    }
                    if(i < (m_width - 1)) str += ",";
                }
                if(j < (m_height - 1))
                {
                    if(splitRow)
                    {
                        str += ";\n";
                    }
                    else
                    {
                        str += ";";
                    }
                }
            }
            return str;
        }
    }
}
