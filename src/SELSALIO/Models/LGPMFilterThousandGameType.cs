/*
 * Selects tables by one of two flags in m_customs2 rather than by content values: state 1 requires
 * the first flag to be "1", state 2 the second, and state 0 matches all tables.
 */
namespace SELSALIO.Models
{
    public class LGPMFilterThousandGameType : LGPMFilter
    {
        public LGPMFilterThousandGameType(int[] content) : base(content)
        {
        }

        public LGPMFilterThousandGameType() : base()
        {
        }

        override public string getName()
        {
            if (m_currentStateOfTheContent == 0)
                m_name = localizable("filters.FilterThousandGameTypeAll");
            else if (m_currentStateOfTheContent == 1)
                m_name = localizable("filters.FilterThousandGameTypeShtraf");
            else if (m_currentStateOfTheContent == 2)
                m_name = localizable("filters.FilterThousandGameTypeZolotoy");
            return m_name;
        }

        public override bool isSatisfy(VELDETOTable table)
        {
            if (m_currentStateOfTheContent == 0)
                return true;
            if (m_currentStateOfTheContent == 1)
                return (table.m_customs2[0] == "1");
            if (m_currentStateOfTheContent == 2)
                return (table.m_customs2[1] == "1");
            // A state above 2 has no flag to check and matches every table, like state 0, while
            // getName leaves the earlier label in place for it.
            return true;
        }
    }
}
