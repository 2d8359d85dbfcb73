/*
 * Filters tables by one exact bet chosen from an int list, and state 0 shows all tables. The
 * values are kept in the same units as table.m_bet and are shown divided by 100, so a value of
 * 5000 matches bet 5000 and is labeled as 50.
 */
using SELSALIO.Common;

namespace SELSALIO.Models
{
    /// <summary>
    /// Визуальная презинтация фильтра столов по ставкам.
    /// </summary>
    public class LGPMFilterBets : LGPMFilter
    {
        public LGPMFilterBets(int[] content) : base(content)
        {
        }

        public LGPMFilterBets()
        {
        }

        public override string getName()
        {
            if (m_currentStateOfTheContent == 0)
            {
                m_name = localizable("filters.FilterBetsAll", "");
            }
            else
            {
                // Integer division by 100 drops any remainder, so a value of 12550 is labeled as
                // 125.
                int content = (int)m_content[m_currentStateOfTheContent] / 100;
                m_name = localizable("filters.FilterBets", "") + LGCommon.moneyFormatted(content);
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
            int content = (int)m_content[m_currentStateOfTheContent];
            return (table.m_bet == content);
        }
    }
}
