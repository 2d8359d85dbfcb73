using System.Collections.Generic;
using SELSALIO.Common;

namespace SELSALIO.Models
{
    /// <summary>
    /// Per-user, per-game counters of wins, draws and losses with the current rating and
    /// accumulated profit.
    /// </summary>
    public class VELDETOUserStat : VELDETOObject
    {
        public int m_userId;
        public int m_gameId;
    
        public double m_rate;   // Rating if game_id != 0, otherwise mtt_rating
        public double m_exp;    // Not used
        public double m_profit; // Win money
    
        public int m_win;
        public int m_draw;
        public int m_lose;
    
        public Dictionary<int, double> m_silver;
        public Dictionary<int, double> m_gold;
        
        public string m_top;
       
        public bool m_change;

        // Const
        public static int resultWin  = 1;
        public static int resultDraw = 2;
        public static int resultLose = 3;

        /// <summary>
        /// Statistics with user id and game id both 0.
        /// </summary>
        public static VELDETOUserStat lgStat()
        {
            return new VELDETOUserStat(0, 0);
        }
        
        public static VELDETOUserStat lgStat(int userId, int gameId)
        {
            return new VELDETOUserStat(userId, gameId);
        }
        
        /// <summary>
        /// Every counter starts at zero and the dictionaries are empty, so callers can increment
        /// and look up without null checks.
        /// </summary>
        protected VELDETOUserStat(int userId, int gameId)
        {
            m_userId = userId;
            m_gameId = gameId;
            m_rate = 0;
            m_exp = 0;
            m_profit = 0;
            m_win = 0;
            m_draw = 0;
            m_lose = 0;
            m_silver = new Dictionary<int, double>();
            m_gold = new Dictionary<int, double>();
            m_top = "";
            m_change = false;
        }
        
        // result - result of game: negative for lose, zero for draw, positive for win
        // rate - rating
        // profit - win money (optional)
        public void update(int result, double rate, double profit = 0)
        {
            // Only the sign of result counts here, unlike update(LGData), which expects the codes
            // 1, 2 and 3.
            if (result < 0)
            {
                m_lose++;
            }
            else if (result == 0)
            {
                m_draw++;
            }
            else if (result > 0)
            {
                m_win++;
            }
            
            // Rating is replaced, while profit accumulates across calls.
            m_rate = rate;
            m_profit += profit;
            
            // Если в местах, куда могло встретиться данное значение, оно действительно встретилось.
            m_change = true;
        
            // m_change is set just above, so the stat event is always sent from this overload.
            if (m_change)
            {
                // Показываем, что пользователь что-то поменял в сохраняемых свойствах.
                VELDETOUser user = VELDETOUser.lgUser(m_userId);
                user.eventSend(user.eventStat, user, 0);
            }
        }

        // Update from server
        public void update(LGData data)
        {
            // Check game id
            if (!data.isAttr("game_id"))
            {
                return;
            }
            
            int gameId = data.attrInt("game_id");
            // Ignores data for another game once m_gameId is set, and any game id below 1.
            if (((m_gameId > 0) && (gameId > 0) && (m_gameId != gameId)) || gameId < 1)
            {
                return;
            }

            // Obtain win/draw/lose info
            int result = data.attrInt("result");
            if (result == resultWin)
            {
                m_win++;
                m_change = true;
            }
            else if (result == resultDraw)
            {
                m_draw++;
                m_change = true;
            }
            else if (result == resultLose)
            {
                m_lose++;
                m_change = true;
            }

            // Obtain rating
            double rate = data.attrDouble("rating_user");
            if (rate != m_rate)
            {
                m_change = true;
            }
            m_rate = rate;

            if (m_change)
            {
                // Показываем, что пользователь что-то поменял в сохраняемых свойствах.
                VELDETOUser user = VELDETOUser.lgUser(m_userId);
                user.eventSend(user.eventStat, user, 0);
            }
        }
    }
}
