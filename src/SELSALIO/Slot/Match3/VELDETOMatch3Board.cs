/*
 * Holds a grid of match-3 cells in one flat list, row by row, so cell (x, y) sits at index y *
 * width + x. The constructor either deep-copies a list of the right size or fills the grid with
 * empty cells, and writes the size into the static WIDTH and HEIGHT read by the combination code.
 * Reads outside the grid return a fresh not-a-cell object, and setters write through get, changing
 * the stored cell in place.
 */
using System.Collections.Generic;

namespace SELSALIO.Slot.Match3 {
  public class VELDETOMatch3Board {
    /// <summary>
    /// Shared by every board and overwritten by each constructor call, clone included, so the last
    /// board built sets them.
    /// </summary>
    public static int WIDTH;
    public static int HEIGHT;

    private int m_width = 6;
    private int m_height = 6;
    private List< VELDETOMatch3Cell > m_cells;

    public VELDETOMatch3Board( int w, int h, List< VELDETOMatch3Cell > cells = null ) {
      m_width = w;
      m_height = h;
      WIDTH = m_width;
      HEIGHT = m_height;

      m_cells = new List< VELDETOMatch3Cell >();

      // A list of any other size, or null, is ignored and the grid starts empty; a 6 by 6 board
      // needs exactly 36 cells.
      if ( cells != null && cells.Count == ( m_width * m_height ) ) {
        for( int y = 0; y < m_height; ++y ) {
          for( int x = 0; x < m_width; ++x ) {
            VELDETOMatch3Cell c = cells[ y * m_width + x ];
            m_cells.Add( c.clone() );
          }
        }
      } else {
        for( int y = 0; y < m_height; ++y ) {
          for( int x = 0; x < m_width; ++x ) {
            m_cells.Add( VELDETOMatch3Cell.NEW_EMPTY_CELL() );
          }
        }
      }
    }

    public int width() {
      return m_width;
    }

    public int height() {
      return m_height;
    }

    /// <summary>
    /// Off the grid, get yields a not-a-cell sentinel that is not empty, so occupied returns true
    /// and empty false there.
    /// </summary>
    public bool occupied( int x, int y ) {
      return !get( x, y ).isEmpty();
    }

    public bool empty( int x, int y ) {
      return get( x, y ).isEmpty();
    }

    public VELDETOMatch3Cell get( int x, int y ) {
      if ( x >= m_width || y >= m_height || x < 0 || y < 0 ) {
        return VELDETOMatch3Cell.NEW_NOT_CELL();
      }

      return m_cells[ y * m_width + x ];
    }

    /// <summary>
    /// Takes a one-based index: coord 1 reads list entry 0, and coord 0 falls outside the list.
    /// </summary>
    public VELDETOMatch3Cell get( int coord ) {
      return m_cells[ coord - 1 ];
    }

    public void clear() {
      for( int i = 0; i < m_cells.Count; ++i ) {
        m_cells[ i ].clear();
      }
    }

    public VELDETOMatch3Board clone() {
      return new VELDETOMatch3Board( m_width, m_height, m_cells );
    }

    /// <summary>
    /// Only the upper bounds are checked; a negative coordinate reaches get, which hands back a new
    /// sentinel, so the write is lost.
    /// </summary>
    public void setCell( int x, int y, int color, int feature = 0 ) {
      if ( x >= m_width || y >= m_height ) {
        return;
      }

      get( x, y ).setColor( color );
      get( x, y ).setFeature( feature );
    }

    public void erase( int x, int y ) {
      if ( x >= m_width || y >= m_height ) {
        return;
      }

      setCell( x, y, 0, 0 );
    }

    public bool containsColor( int x, int y, int color ) {
      return get( x, y ).color() == color;
    }
    
    public void swap( int fx, int fy, int sx, int sy ) {
      if ( fx >= m_width || fy >= m_height || sx >= m_width || sy >= m_height ) {
        return;
      }

      // The first cell's values are saved before it is overwritten; without them both cells would
      // end up with the second cell's values.
      int tc = get( fx, fy ).color();
      int tf = get( fx, fy ).feature();

      VELDETOMatch3Cell c = get( sx, sy );
      setCell( fx, fy, c.color(), c.feature() );
      setCell( sx, sy, tc, tf );
    }

    /// <summary>
    /// A value with exactly one zero digit, not its last, is read as colour, zero, feature: 304
    /// gives colour 3, feature 4. Any other value (10 too) is taken as a plain colour with no
    /// feature.
    /// </summary>
    public void setColumn( int x, int[] col ) {
      int tc = 0;
      int tf = 0;
      for( int i = 0; i < col.Length; ++i ) {
        // Trace: 30 splits into "3" and an empty part, so it stays colour 30; 3004 splits into
        // three parts and also stays a plain colour.
        if (col[ i ].ToString().Split('0').Length == 2 && col[ i ].ToString().Split('0')[ 1 ].Length > 0)
        {
          tc = int.Parse(col[ i ].ToString().Split('0')[ 0 ]);
          tf = int.Parse(col[ i ].ToString().Split('0')[ 1 ]);
        } else
        {
          tc = col[ i ];
          tf = 0;
        }
        setCell( x, i, tc, tf );
      }
    }

    /// <summary>
    /// Same digit rule as setColumn, but entry i goes to column i of row y.
    /// </summary>
    public void setRow( int y, int[] col ) {
      int tc = 0;
      int tf = 0;
      for( int i = 0; i < col.Length; ++i ) {
        if (col[ i ].ToString().Split('0').Length == 2 && col[ i ].ToString().Split('0')[ 1 ].Length > 0)
        {
          tc = int.Parse(col[ i ].ToString().Split('0')[ 0 ]);
          tf = int.Parse(col[ i ].ToString().Split('0')[ 1 ]);
        } else
        {
          tc = col[ i ];
          tf = 0;
        }
        setCell( i, y, tc, tf );
      }
    }
  }
}
