/*
 * Keeps the "data.game.board" node of the game data in m_dataBilliards; the two-argument
 * constructor hands table and data to the inherited load, and doLoad reads that node.
 */
using SELSALIO.Common;
using SELSALIO.Game.Common.Context;
using SELSALIO.Models;

namespace SELSALIO.Game.Billiards.Context {
    public class VELDETOBilliardsContext : VELDETOGameContext {
        public LGData m_dataBilliards;

        public VELDETOBilliardsContext() {
            m_dataBilliards = null;
        }

        public VELDETOBilliardsContext(VELDETOTable table, LGData data) {
            m_dataBilliards = null;
            load(table, data);
        }

        protected sealed override void doLoad(VELDETOTable table, LGData data) {
            m_dataBilliards = data.node("data.game.board");
        }
    }
}
