/*
 * Selects tables by board layout: getName maps states 0 to 3 to localized labels, and isSatisfy
 * compares m_customs2[0] with the current content value as text, with state 0 matching all tables.
 */
namespace SELSALIO.Models
{
    public class LGPMFilterUgolkiGameType : LGPMFilter
    {
        public LGPMFilterUgolkiGameType(int[] content) : base(content)
        {
        }

        public LGPMFilterUgolkiGameType() : base()
        {
        }

        override public string getName()
        {
            if (m_currentStateOfTheContent == 0)
                m_name = localizable("filters.FilterUgolkiLayoutTypeAll");
            else if (m_currentStateOfTheContent == 1)
                m_name = localizable("filters.FilterUgolkiLayoutType9");
            else if (m_currentStateOfTheContent == 2)
                m_name = localizable("filters.FilterUgolkiLayoutType12");
            else if (m_currentStateOfTheContent == 3)
                m_name = localizable("filters.FilterUgolkiLayoutType10");
            return m_name;
        }

        public override bool isSatisfy(VELDETOTable table)
        {
            if (m_currentStateOfTheContent == 0)
                return true;
            // The compared value comes from the content array, while the label comes only from the
            // state index, so reordering content changes which label a value is shown under.
            return (table.m_customs2[0] == m_content[m_currentStateOfTheContent].ToString());
        }

    }
}
