/*
 * Describes one matched group: a TYPE, a list of distinct cell coordinates, an optional row or
 * column, flags, and an id that selects the score multiplier. score takes the base value from
 * SCORES by type, doubles it for a combo, multiplies it by the truncated multiplier, and for
 * lightning multiplies again by the number of cells minus one. rowSet and columnSet fill
 * coordinates from the static board size, so they match only the board built most recently. A
 * cascade result sets the back-reference when it is constructed.
 */
using System.Collections.Generic;

namespace SELSALIO.Game.Match3
{
    public class VELDETOMatch3Combination
    {
        /// <summary>
        /// Indexed by TYPE value (1 to 9); index 0 matches no type.
        /// </summary>
        public static int[]     SCORES_ = new int[] { 0, 0, 2, 3, 4, 5, 6, 6, 8, 2};
        public static int[]     SCORES {get {return SCORES_;} }

        /// <summary>
        /// Twenty entries. multi and MULTI truncate to int, so 1.25 and 1.75 both give 1, and 2.2
        /// gives 2.
        /// </summary>
        public static float[]   MULTIES = new float[] {1,1.25f,1.5f,1.75f,2,2.2f,2.4f,2.6f,2.8f,3,3.2f,3.4f,3.6f,3.8f,4,4.2f,4.4f,4.6f,4.8f,5f};

        /// <summary>
        /// Replaces the whole table. A list shorter than 10 makes score throw for the types beyond
        /// its end.
        /// </summary>
        public static void setScores(List<int> scoresList)
        {
            SCORES_ = scoresList.ToArray();
        }

        /// <summary>
        /// ONE_CELL is 1 and each later value adds 1, up to LIGHTNING at 9. These values index
        /// SCORES, and their order drives isType1 and isType2.
        /// </summary>
        public enum TYPE {ONE_CELL = 1, TRIPLET, QUARTET, QUINTET, TL, HOR_LINE, VERT_LINE, BOMB, LIGHTNING };

        public VELDETOMatch3Combination(int id, VELDETOMatch3Combination.TYPE type, bool isSwap = false, bool isDouble = false)
        {
            m_coords = new List<int>();
            m_type = type;
            m_row = -1;
            m_column = -1;
            m_isSwap = isSwap;
            m_isDouble = isDouble;
            m_id = id;
        }

        private TYPE            m_type;
        private List<int>       m_coords = null;
        private int             m_row;
        private int             m_column;
        private bool            m_isSwap;
        /// <summary>
        /// Not set by the constructor, so it is false until comboSet.
        /// </summary>
        private bool            m_isCombo;
        private bool            m_isDouble;
        private int             m_id;

        private VELDETOMatch3CascadeResult m_cascade;

        public void cascadeResultSet(VELDETOMatch3CascadeResult cr)
        {
            m_cascade = cr;
        }
        public VELDETOMatch3CascadeResult cascadeResult()
        {
            return m_cascade;
        }

        /// <summary>
        /// Skips coordinates already present, by a linear search.
        /// </summary>
        public void coordAdd(int coord)
        {
            if(m_coords.IndexOf(coord) < 0)
            {
                m_coords.Add(coord);
            }
        }
        public void coordSort()
        {
            m_coords.Sort();
        }
        /// <summary>
        /// Replaces any earlier coordinates with the whole row, 0-based. With WIDTH 8, rowSet(2)
        /// gives 16 to 23.
        /// </summary>
        public void rowSet(int y)
        {
            m_row = y;
            m_coords = new List<int>();
            for(int i=0; i<VELDETOMatch3Board.WIDTH; i++)
            {
                m_coords.Add(y * VELDETOMatch3Board.WIDTH + i);
            }
        }
        /// <summary>
        /// With WIDTH 8 and HEIGHT 8, columnSet(3) gives 3, 11, ..., 59.
        /// </summary>
        public void columnSet(int x)
        {
            m_column = x;
            m_coords = new List<int>();
            for(int i=0; i<VELDETOMatch3Board.HEIGHT; i++)
            {
                int coord = i * VELDETOMatch3Board.WIDTH + x;
                m_coords.Add(coord);
            }
        }

        public int row()
        {
            return m_row;
        }
        public int column()
        {
            return m_column;
        }

        public bool contains(int coord)
        {
            return (m_coords.IndexOf(coord) >= 0);
        }

        public int type()
        {
            return (int)m_type;
        }
        /// <summary>
        /// Example: TRIPLET (2) gives SCORES[2] = 2, a combo doubles it to 4, and id 3 gives
        /// MULTIES[3] = 1.75, truncated to 1, so the score is 4. LIGHTNING with id 0 and 5 cells
        /// gives (5 - 1) * 2 = 8.
        /// </summary>
        public int score()
        {
            int ret_score = m_isCombo ? SCORES[(int)m_type] * 2 : SCORES[(int)m_type];
            ret_score *= multi();
            if (m_type == TYPE.LIGHTNING)
                ret_score = (m_coords.Count - 1) * ret_score;
            return (ret_score);
        }
        /// <summary>
        /// Clamps at the last entry, so MULTI(25) returns 5. A negative count throws.
        /// </summary>
        public static int MULTI(int count)
        {
            if (count >= MULTIES.Length)
            {
                return (int)MULTIES[(MULTIES.Length - 1)];
            }
            return (int)MULTIES[count];
        }
        /// <summary>
        /// Uses the id as the index, clamped like MULTI; a negative id throws.
        /// </summary>
        public int multi()
        {
            if(m_id >= MULTIES.Length)
            {
                return (int)MULTIES[(MULTIES.Length - 1)];
            }
            return (int)MULTIES[m_id];
        }
        /// <summary>
        /// Same lookup as multi but keeps the fraction, so id 1 gives 1.25.
        /// </summary>
        public float multiAsFloat()
        {
            if(m_id >= MULTIES.Length)
            {
                return MULTIES[(MULTIES.Length - 1)];
            }
            return MULTIES[m_id];
        }
        public int id()
        {
            return m_id;
        }
        public void idSet(int id)
        {
            m_id = id;
        }

        public bool isSwap()
        {
            return m_isSwap;
        }
        public bool isDouble()
        {
            return m_isDouble;
        }
        public void comboSet()
        {
            m_isCombo = true;
        }
        public bool isCombo()
        {
            return m_isCombo;
        }
        /// <summary>
        /// True for ONE_CELL through TL.
        /// </summary>
        public bool isType1()
        {
            return m_type < TYPE.HOR_LINE;
        }
        /// <summary>
        /// True for HOR_LINE through LIGHTNING, the complement of isType1.
        /// </summary>
        public bool isType2()
        {
            return m_type >= TYPE.HOR_LINE;
        }
        public bool isTypeOneCell()
        {
            return (m_type == TYPE.ONE_CELL);
        }
        public bool isTypeHorLine()
        {
            return (m_type == TYPE.HOR_LINE);
        }
        public bool isTypeVertLine()
        {
            return (m_type == TYPE.VERT_LINE);
        }
        public bool isTypeLine()
        {
            return ((m_type == TYPE.HOR_LINE) || (m_type == TYPE.VERT_LINE));
        }
        public bool isTypeBomb()
        {
            return (m_type == TYPE.BOMB);
        }
        public bool isTypeLightning()
        {
            return (m_type == TYPE.LIGHTNING);
        }

        public int count()
        {
            return m_coords.Count;
        }
        public int coord(int index)
        {
            return m_coords[index];
        }

        public string toString()
        {
            return ("{ type:" + m_type.ToString() + "coord:" + m_coords + " }");
        }
    }
}
