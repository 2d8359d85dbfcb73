/*
 * Bundles one cascade step: its level, the combinations found, three board snapshots and a list of
 * ints held as insteadSteps. Building it links each combination back to this result.
 */
using System.Collections.Generic;

namespace SELSALIO.Slot.Match3 {
  public class VELDETOMatch3CascadeResult {
    private int m_level = 0;
    private List<VELDETOMatch3Combination> m_combs = null;
    private VELDETOMatch3Board m_boardStart = null;
    private VELDETOMatch3Board m_boardEmptiness = null;
    private VELDETOMatch3Board m_boardFill = null;
    private List<int> m_insteadSteps = null;

    public VELDETOMatch3CascadeResult( int level, List<VELDETOMatch3Combination> combs, VELDETOMatch3Board boardStart, VELDETOMatch3Board boardEmptiness, VELDETOMatch3Board boardFill, List<int> insteadSt = null ) {
      m_level = level;
      // A new list is made, so later changes to the caller's list do not reach this one, but the
      // combination objects and the three boards are shared, not copied.
      m_combs = combs.GetRange( 0, combs.Count );
      m_boardStart = boardStart;
      m_boardEmptiness = boardEmptiness;
      m_boardFill = boardFill;

      for ( int i = 0; i < m_combs.Count; ++i ) {
        m_combs[ i ].cascadeResultSet( this );
      }

      // Null becomes an empty list, so insteadSteps never returns null.
      if ( insteadSt != null ) {
        m_insteadSteps = insteadSt;
      } else {
        m_insteadSteps = new List< int >();
      }
    }

    public int level() {
      return m_level;
    }

    public List<VELDETOMatch3Combination> combinations() {
      return m_combs;
    }

    public VELDETOMatch3Board boardStart() {
      return m_boardStart;
    }

    public VELDETOMatch3Board boardEmptiness() {
      return m_boardEmptiness;
    }

    public VELDETOMatch3Board boardFill() {
      return m_boardFill;
    }

    public List<int> insteadSteps() {
      return m_insteadSteps;
    }
  }
}
