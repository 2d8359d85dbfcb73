/*
 * Selects tables by a chosen variant: m_currentStateOfTheContent indexes both a localized label in
 * getName and a content value that isSatisfy compares as text.
 */
namespace SELSALIO.Models
{
	public class LGPMFilterPrefGameType : LGPMFilter
	{
		public LGPMFilterPrefGameType(int[] content) : base(content)
		{
		}

		public LGPMFilterPrefGameType() : base()
		{
		}

		override public string getName()
		{
			if (m_currentStateOfTheContent == 0)
				m_name = localizable("filters.FilterPrefGameTypeAll");
			else if (m_currentStateOfTheContent == 1)
				m_name = localizable("filters.FilterPrefGameTypeSochi");
			else if (m_currentStateOfTheContent == 2)
				m_name = localizable("filters.FilterPrefGameTypePiter");
			else if (m_currentStateOfTheContent == 3)
                m_name = localizable("filters.FilterPrefGameTypeRostov");
			return m_name;
		}

        public override bool isSatisfy(VELDETOTable table)
        {
            if (m_currentStateOfTheContent == 0)
                return true;
            // For example, with content {0, 5, 7} and state 2, only tables whose m_customs2[0] is
            // "7" match.
            return (table.m_customs2[0] == m_content[m_currentStateOfTheContent].ToString());
        }
	}
}
