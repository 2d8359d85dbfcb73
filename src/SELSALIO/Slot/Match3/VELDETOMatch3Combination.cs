/*
 * Describes one match on the board: a type, a set of flat cell indices (y * WIDTH + x), an
 * optional row or column, swap and combo flags, and an id that picks a score multiplier. score
 * combines the SCORES entry for the type with the MULTIES entry for the id. rowSet and columnSet
 * fill the indices from the static board size, so a board must be built first. Each combination
 * also holds a back-reference set by the cascade result that contains it.
 */
using System.Collections.Generic;

namespace SELSALIO.Slot.Match3 {
  public class VELDETOMatch3Combination {
    public enum TYPE {
      ONE_CELL = 0,
      TRIPLET = 1,
      QUARTET = 2,
      QUINTET = 3,
      TL = 4,
      HOR_LINE = 5,
      VERT_LINE = 6,
      BOMB = 7,
      LIGHTNING = 8
    }
    /// <summary>
    /// Both tables are indexed directly, SCORES by TYPE value and MULTIES by id, with ids past the
    /// end clamped to the last entry, 5.
    /// </summary>
    public static int[] SCORES = new int[] { 0, 1, 2, 4, 5, 10, 10, 20, 2 };
    public static float[] MULTIES = new float[] { 1f, 1.3f, 1.6f, 2f, 2.3f, 2.6f, 3f, 3.25f, 3.5f, 3.75f, 4f, 4.2f, 4.4f, 4.6f, 4.8f, 5f };

    private TYPE m_type;
    private List< int > m_coords;
    private int m_row;
    private int m_column;
    private bool m_isSwap;
    private bool m_isCombo;
    private int m_id; // multi index
    private VELDETOMatch3CascadeResult m_cascade;

    public VELDETOMatch3Combination( int id, TYPE type, bool isSwap = false ) {
      m_coords = new List<int>();
      m_type = type;
      m_row = -1;
      m_column = -1;
      m_isSwap = isSwap;
      m_id = id;
    }

    public void cascadeResultSet( VELDETOMatch3CascadeResult cr ) {
      m_cascade = cr;
    }

    public VELDETOMatch3CascadeResult cascadeResult() {
      return m_cascade;
    }

    public void coordAdd( int coord ) {
      // Duplicates are dropped, so count is the number of distinct cells.
      if ( m_coords.IndexOf( coord ) < 0 ) m_coords.Add( coord );
    }

    public void coordSort() {
      m_coords.Sort();
    }

    /// <summary>
    /// Replaces any earlier indices with the whole row: on a 6-wide board, row 2 gives 12 through
    /// 17.
    /// </summary>
    public void rowSet( int y ) {
      m_row = y;
      m_coords = new List<int>();
      for ( int i = 0; i < VELDETOMatch3Board.WIDTH; ++i ) {
        m_coords.Add( y * VELDETOMatch3Board.WIDTH + i );
      }
    }

    public void columnSet( int x ) {
      m_column = x;
      m_coords = new List<int>();
      for ( int i = 0; i < VELDETOMatch3Board.HEIGHT; ++i ) {
        int coord = i * VELDETOMatch3Board.WIDTH + x;
        m_coords.Add( coord );
      }
    }

    public int row() {
      return m_row;
    }

    public int column() {
      return m_column;
    }

    public bool contains( int coord ) {
      return m_coords.IndexOf( coord ) >= 0;
    }

    public int type() {
      return (int)m_type;
    }

    public int score() {
      // The multiplier is truncated to int, so 1.3 and 1.6 count as 1. Trace: a combo QUARTET with
      // id 2 gives 2 * 2 = 4, times 1, so 4; a LIGHTNING with id 0 over 5 cells gives 2 * 1 * (5 -
      // 1) = 8.
      int score = m_isCombo ? ( 2 * SCORES[ (int)m_type ] ) : SCORES[ (int)m_type ];
      score *= multi();

      if ( m_type == TYPE.LIGHTNING ) {
        score = ( m_coords.Count - 1 ) * score;
      }

      return score;
    }

    public static int MULTI( int count ) {
      if ( count >= VELDETOMatch3Combination.MULTIES.Length ) {
        return (int) VELDETOMatch3Combination.MULTIES[ VELDETOMatch3Combination.MULTIES.Length - 1 ];
      }

      return (int) VELDETOMatch3Combination.MULTIES[ count ];
    }

    public int multi() {
      if ( m_id >= MULTIES.Length ) {
        return (int)MULTIES[ MULTIES.Length - 1 ];
      }
      
      return (int)MULTIES[ m_id ];
    }

    /// <summary>
    /// Keeps the fraction that multi drops, such as 2.3 for id 4.
    /// </summary>
    public float multiAsFloat() {
      if ( m_id >= MULTIES.Length ) {
        return MULTIES[ MULTIES.Length - 1 ];
      }
      
      return MULTIES[ m_id ];
    }

    public int id() {
      return m_id;
    }

    public void idSet( int id ) {
      m_id = id;
    }

    public bool isSwap() {
      return m_isSwap;
    }

    public void comboSet() {
      m_isCombo = true;
    }

    public bool isCombo() {
      return m_isCombo;
    }

    /// <summary>
    /// Splits the types at HOR_LINE: ONE_CELL through TL return true here, HOR_LINE through
    /// LIGHTNING in isType2.
    /// </summary>
    public bool isType1() {
      return (int)m_type < 5;
    }

    public bool isType2() {
      return (int)m_type >= 5;
    }

    public bool isTypeOneCell() {
      return m_type == TYPE.ONE_CELL;
    }

    public bool isTypeHorLine() {
      return m_type == TYPE.HOR_LINE;
    }

    public bool isTypeVertLine() {
      return m_type == TYPE.VERT_LINE;
    }

    public bool isTypeLine() {
      return m_type == TYPE.HOR_LINE || m_type == TYPE.VERT_LINE;
    }

    public bool isTypeBomb() {
      return m_type == TYPE.BOMB;
    }

    public bool isTypeLightning() {
      return m_type == TYPE.LIGHTNING;
    }

    public int count() {
      return m_coords.Count;
    }

    public int coord( int index ) {
      return m_coords[ index ];
    }

    public string toString() {
      return "{ type:" + m_type.ToString() + "coord:" + m_coords.ToString() + " }";
    }
  }
}
