/*
 * Filters tables by whether they have free places: state 0 shows all tables, and any other state
 * keeps only tables with at least one free place. The no-argument constructor gives content {0,
 * 1}, so changeFilter toggles between the two states.
 */
using SELSALIO.Common;

namespace SELSALIO.Models
{
    /// <summary>
    /// Визуальное представление фильтра столов, за которые пользователь может сесть.
    /// </summary>
    public class LGPMFilterSuitable : LGPMFilter
    {
        public LGPMFilterSuitable(int[] content) : base(content)
        {
        }
  
        public LGPMFilterSuitable()
        {
        }

        public override string getName()
        {
            if (m_currentStateOfTheContent == 0)
            {
                m_name = localizable("filters.FilterSuitableAll", "");
            }
            else
            {
                m_name = localizable("filters.FilterSuitableSuitable", "");
            }
            return m_name;
        }

        /// <summary>
        /// Удовлетворяет ли стол условиям по данному фильтру.
        /// </summary>
        public override bool isSatisfy(VELDETOTable table)
        {
            if (m_currentStateOfTheContent == 0)
            {
                return true;
            }
            long yourBalance = LGApplication.app().session().balance();
            // Tables whose m_placeFree is 0 or below are rejected.
            return (table.m_placeFree > 0);
        }
    }
}
