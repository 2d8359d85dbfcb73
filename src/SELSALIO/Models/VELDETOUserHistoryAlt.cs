/*
 * Holds one user's summary of results: profit, rate, and counts of wins, draws and losses, all
 * starting at zero. The static result codes are 1, 2 and 3. Compare orders summaries by profit
 * alone, highest first: for profits 10 and 4 it returns -1, so the 10 sorts first. Equal profits
 * return 0, whatever the other fields hold.
 */
using SELSALIO.Common;

namespace SELSALIO.Models
{
    public class VELDETOUserHistoryAlt : VELDETOObject
    {
        /// <summary>
        /// Static fields rather than constants, so they can be reassigned at run time.
        /// </summary>
        public static int resultWin = 1;
        public static int resultDraw = 2;
        public static int resultLose = 3;

        public VELDETOUser m_user;
        public double m_profit;
        public double m_rate;
        public int m_win;
        public int m_draw;
        public int m_lose;

        public static VELDETOUserHistoryAlt lgHistory()
        {
            return new VELDETOUserHistoryAlt(null);
        }

        public static VELDETOUserHistoryAlt lgHistory(VELDETOUser user)
        {
            return new VELDETOUserHistoryAlt(user);
        }

        protected VELDETOUserHistoryAlt(VELDETOUser user)
        {
            m_user = user;
            m_profit = 0;
            m_rate = 0;
            m_win = 0;
            m_draw = 0;
            m_lose = 0;
        }

        /// <summary>
        /// Only m_profit is compared; rate and the win, draw and lose counts play no part in the
        /// order.
        /// </summary>
        public static int Compare(VELDETOUserHistoryAlt a, VELDETOUserHistoryAlt b)
        {
            if (a.m_profit < b.m_profit)
            {
                return 1;
            }
            else if (a.m_profit == b.m_profit)
            {
                return 0;
            }
            else
            {
                return -1;
            }
		}

	}
}
