/*
 * Filters tables by a bet range written as a string such as "200-5000" or "5000+", and state 0
 * shows all tables. The chosen string is used as the label as it stands, and its bounds are
 * multiplied by 100 to match table.m_bet.
 */
using System;
using SELSALIO.Common;

namespace SELSALIO.Models
{
    public class LGPMFilterRangeBets : LGPMFilter
    {
        public LGPMFilterRangeBets(string[] content) : base(content)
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
                string content = (string)m_content[m_currentStateOfTheContent];
                m_name = content;
            }
            return m_name;
        }

        public override bool isSatisfy(VELDETOTable table)
        {
            if (m_currentStateOfTheContent == 0)
            {
                return true;
            }
            string content = (string)m_content[m_currentStateOfTheContent];
            // "200-5000" splits into two parts and matches 20000 <= bet < 500000. The exclusive
            // upper end keeps a bet of 20000 out of "0-200".
            string[] splinted = content.Split('-');

            if (splinted.Length == 2)
            {
                int lOfBet = LGCommon.stringToInt(splinted[0]) * 100;
                int rOfBet = LGCommon.stringToInt(splinted[1]) * 100;
                
                return (table.m_bet >= lOfBet) && (table.m_bet < rOfBet);
            }
            
            // A string without '-', such as "5000+", gives one part. The text before '+' becomes
            // an open lower bound, here bet >= 500000.
            int lowerOfBet = LGCommon.stringToInt(content.Split('+')[0]) * 100;          
            return (table.m_bet >= lowerOfBet);
        }
    }
}
