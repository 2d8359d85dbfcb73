/*
 * Selects tables by game time: state 0 matches all tables, and other states match tables whose
 * m_gameTime equals the content value at that index, labelled as a formatted time.
 */
namespace SELSALIO.Models
{
    public class LGPMFilterShashkiTimes : LGPMFilter
    {

        public LGPMFilterShashkiTimes(int[] content) : base(content)
        {
        }

        public LGPMFilterShashkiTimes() : base()
        {
        }

        override public string getName()
        {
            // Puts an index past the last content entry back to 0, so the content lookups below
            // stay in range.
            if (m_currentStateOfTheContent > (m_content.Count - 1))
                m_currentStateOfTheContent = 0;

            if (m_currentStateOfTheContent == 0)
                m_name = localizable("filters.FilterShashkiTimesAll");
            else
                m_name = SELSALIO.Common.LGCommon.timeFormatted((int)m_content[m_currentStateOfTheContent], true);
            return m_name;
        }

        public override bool isSatisfy(VELDETOTable table)
        {
            if (m_currentStateOfTheContent == 0)
                return true;
            return (table.m_gameTime == (int)(m_content[m_currentStateOfTheContent]));
        }
    }
}
