/*
 * Records one cascade step: its level, the combinations found, three board snapshots (start, after
 * clearing, after refill) and a list of ints. The constructor copies the combination list into a
 * new list of the same objects and points each combination back at this result. The boards and a
 * non-null step list are kept by reference, so later changes to them show up here.
 */
using System.Collections.Generic;

namespace SELSALIO.Game.Match3
{
    public class VELDETOMatch3CascadeResult
    {
        /// <summary>
        /// combs must not be null. GetRange(0, Count) makes a shallow copy, so adding to or
        /// removing from the caller's list does not affect this result.
        /// </summary>
        public VELDETOMatch3CascadeResult(int level, List<VELDETOMatch3Combination> combs, VELDETOMatch3Board boardStart, VELDETOMatch3Board boardEmptiness, VELDETOMatch3Board boardFill, List<int> insteadSt = null)
        {
            m_level = level;
            m_combs = combs.GetRange(0, combs.Count);
            m_boardStart = boardStart;
            m_boardEmptiness = boardEmptiness;
            m_boardFill = boardFill;
            for(int i=0; i<m_combs.Count; i++)
            {
                // This back-reference lets each combination reach the boards and level of its
                // cascade.
                m_combs[i].cascadeResultSet(this);
            }
            // A null argument becomes an empty list, so insteadSteps never returns null.
            if(insteadSt == null)
            {
                m_insteadSteps = new List<int>();
            }
            else
            {
                m_insteadSteps = insteadSt;
            }
        }

        private int m_level;
        private List<VELDETOMatch3Combination> m_combs = null;

        private VELDETOMatch3Board m_boardStart;
        private VELDETOMatch3Board m_boardEmptiness;
        private VELDETOMatch3Board m_boardFill;

        private List<int> m_insteadSteps;

        public int  level()              { return m_level; }
        public List<VELDETOMatch3Combination> combinations()    { return m_combs; }

        public VELDETOMatch3Board boardStart()              { return m_boardStart; }
        public VELDETOMatch3Board boardEmptiness()              { return m_boardEmptiness; }
        public VELDETOMatch3Board boardFill()              { return m_boardFill; }

        public List<int> insteadSteps() { return m_insteadSteps; }
    }
}
