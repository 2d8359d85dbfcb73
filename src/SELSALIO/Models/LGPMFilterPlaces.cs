/*
 * Filters tables by an exact seat count taken from an int list, and state 0 shows all tables. The
 * label for a chosen count comes from a localization key that ends in that number.
 */
using SELSALIO.Common;

namespace SELSALIO.Models
{
    /// <summary>
    /// Визуальная презинтация фильтра столов по количеству мест.
    /// </summary>
    public class LGPMFilterPlaces : LGPMFilter
    {
        public LGPMFilterPlaces(int[] content) : base(content)
        {
        }

        public LGPMFilterPlaces()
        {
        }

        public override string getName()
        {
            if (m_currentStateOfTheContent == 0)
            {
                m_name = localizable("filters.FilterPlacesAll", "");
            }
            else
            {
                int content = (int)m_content[m_currentStateOfTheContent];
                // With m_content {0, 4, 6} and state 1, the key is "filters.FilterPlaces4", so
                // every count in the list needs its own localized string.
                m_name = localizable("filters.FilterPlaces" + content.ToString(), "");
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
            // Compares against the number of entries in table.m_places, not against the free or
            // occupied seat counts.
            return (table.m_places.Count == content);
        }
    }
}
