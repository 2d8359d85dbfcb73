/*
 * Context for the Joker game. doLoad keeps only the node at path data.game.joker from the supplied
 * data. The two-argument constructor clears that field and then calls the base load with the table
 * and data.
 */
using SELSALIO.Common;
using SELSALIO.Game.Common.Context;
using SELSALIO.Models;

namespace SELSALIO.Game.Joker.Context
{
    public class VELDETOJokerContext : VELDETOGameContext
    {
        public LGData m_dataJoker;

        public VELDETOJokerContext()
        {
            m_dataJoker = null;
        }

        public VELDETOJokerContext(VELDETOTable table, LGData data)
        {
            m_dataJoker = null;
            load(table, data);
        }

        protected override void doLoad(VELDETOTable table, LGData data)
        {
            // The table argument is not used here.
            m_dataJoker = data.node("data.game.joker");
        }
    }
}
