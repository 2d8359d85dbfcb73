/*
 * Defines the nardy table filters: one on mars, one on stakes whose stake list follows the mars
 * choice, and ones on maximum score and on type. The mars filter reads m_expandCustom, and the
 * others compare an m_customs2 entry with the selected content value as text. The stake filter
 * builds three stake lists once and swaps m_content between them, remapping the selected index so
 * the chosen stake survives a change of mars state where it can.
 */
namespace SELSALIO.Models
{
    public class LGPMFilterNardidMars : LGPMFilter
    {

        public LGPMFilterNardidMars(int[] content) : base(content)
        {
        }

        public LGPMFilterNardidMars() : base()
        {
        }

        override public string getName()
        {
            if (m_currentStateOfTheContent == 0)
                m_name = localizable("filters.FilterNardidMarsAll");
            else if (m_currentStateOfTheContent == 1)
                m_name = localizable("filters.FilterNardidWithMars");
            else if (m_currentStateOfTheContent == 2)
                m_name = localizable("filters.FilterNardidWithoutMars");
            return m_name;
        }

        /// <summary>
        /// State 1 keeps tables marked "M" and state 2 those marked "-"; any other m_expandCustom
        /// value matches only in state 0 or states above 2.
        /// </summary>
        override public bool isSatisfy(VELDETOTable table)
        {
            if (m_currentStateOfTheContent == 0)
                return true;
            else if (m_currentStateOfTheContent == 1)
                return table.m_expandCustom == "M";
            else if (m_currentStateOfTheContent == 2)
                return table.m_expandCustom == "-";

            return true;
        }
    }

    public class LGPMFilterNardidBets : LGPMFilterBets
    {
        /// <summary>
        /// Stake lists for the three mars states; changeBetContent points m_content at one of them,
        /// so the lists are shared by reference.
        /// </summary>
        private System.Collections.ArrayList m_contentWithoutMars;
        private System.Collections.ArrayList m_contentWithMars;
        private System.Collections.ArrayList m_contentAll;

        public LGPMFilterNardidBets(int[] content) : base(content)
        {
            m_contentWithoutMars = new System.Collections.ArrayList();
            m_contentWithMars = new System.Collections.ArrayList();
            m_contentAll = new System.Collections.ArrayList();

            // With content {10, 20}: without-mars becomes {10, 20}, with-mars {20, 40}, and all
            // {10, 20, 40}, since 20 is added to it only once.
            for (int i = 0; i < m_content.Count; i++)
            {
                int stake = (int)m_content[i];
                m_contentWithoutMars.Add(stake);
                if (!m_contentAll.Contains(stake))
                    m_contentAll.Add(stake);
                stake = stake * 2;
                m_contentWithMars.Add(stake);
                if (!m_contentAll.Contains(stake))
                    m_contentAll.Add(stake);
            }

        }

        public void changeBetContent(int state)
        {
            if (state == 0)
                m_content = m_contentAll;
            else if (state == 1)
                m_content = m_contentWithMars;
            else if (state == 2)
                m_content = m_contentWithoutMars;
        }

        public void changeBetStateWhenMoveFromPreviousStateToCurrentState(int pstate, int cstate)
        {
            // Between states 1 and 2 the index is kept as it is: both lists hold one entry per
            // content value in the same order, so index i pairs a stake s with 2s.
            if ((pstate == 1 || pstate == 2) && (cstate == 1 || cstate == 2))
                return;

            // Reads the bet from the list of the previous state, so this must run before
            // changeBetContent switches m_content to the new list.
            int bet = (int)m_content[m_currentStateOfTheContent];
            int idx = 0;

            if (cstate == 0)
            {
                idx = m_contentAll.IndexOf(bet);
                if (idx < 0)
                    idx = 0;
            }
            else if (cstate == 1)
            {
                int twiceBet = bet * 2;
                // A stake already in the with-mars list is kept; otherwise its double is tried,
                // e.g. 10 becomes 20 at index 0, and a stake found in neither falls back to index
                // 0.
                idx = m_contentWithMars.IndexOf(bet);
                if (idx < 0)
                {
                    idx = m_contentWithMars.IndexOf(twiceBet);
                    if (idx < 0)
                        idx = 0;
                }
            }
            else if (cstate == 2)
            {
                // Integer division, so an odd stake such as 15 halves to 7, which matches only if
                // 7 is a base stake; e.g. 40 halves to 20 at index 1.
                int halfBet = bet / 2;
                idx = m_contentWithoutMars.IndexOf(bet);
                if (idx < 0)
                {
                    idx = m_contentWithoutMars.IndexOf(halfBet);
                    if (idx < 0)
                        idx = 0;
                }
            }

            // Only the index changes here; m_content still needs changeBetContent to move to the
            // new list.
            m_currentStateOfTheContent = idx;
        }
    }

    public class LGPMFilterNardikMaxScore : LGPMFilter
    {
        public LGPMFilterNardikMaxScore(int[] content) : base(content)
        {
        }

        public LGPMFilterNardikMaxScore() : base()
        {
        }

        override public string getName()
        {
            if (m_currentStateOfTheContent == 0)
                m_name = localizable("filters.FilterNardikMaxScoreAll");
            else
                m_name = localizable("filters.FilterNardikMaxScore") + m_content[m_currentStateOfTheContent];
            return m_name;
        }

        public override bool isSatisfy(VELDETOTable table)
        {
            if (m_currentStateOfTheContent == 0)
                return true;
            return (table.m_customs2[0] == m_content[m_currentStateOfTheContent].ToString());
        }
    }

    public class LGPMFilterNardikType : LGPMFilter
    {
        public LGPMFilterNardikType(int[] content) : base(content)
        {
        }

        public LGPMFilterNardikType() : base()
        {
        }

        /// <summary>
        /// Only state 2 gets the "on" label; state 1 and every state above 2 get the "off" label.
        /// </summary>
        override public string getName()
        {
            if (m_currentStateOfTheContent == 0)
                m_name = localizable("filters.FilterNardikTypeAll");
            else if (m_currentStateOfTheContent == 2)
                m_name = localizable("filters.FilterNardikTypeOn");
            else
                m_name = localizable("filters.FilterNardikTypeOff");
            return m_name;
        }

        public override bool isSatisfy(VELDETOTable table)
        {
            if (m_currentStateOfTheContent == 0)
                return true;
            else if (m_currentStateOfTheContent > 2) 
            {
                m_currentStateOfTheContent = 0;
                return true;
            }
            // Unlike the other filters here, this compares the third m_customs2 entry.
            return (table.m_customs2[2] == m_content[m_currentStateOfTheContent].ToString());
        }
    }
}
