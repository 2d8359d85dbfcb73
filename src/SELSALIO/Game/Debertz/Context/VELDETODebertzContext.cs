/*
 * Game context that keeps only the data.game.debertz sub-node of the loaded data. The field starts
 * null, and doLoad replaces it with that node while ignoring the table.
 */
using SELSALIO.Common;
using SELSALIO.Models;

namespace SELSALIO.Game.Debertz.Context
{
    public class VELDETODebertzContext : Common.Context.VELDETOGameContext
    {
        public LGData m_dataDebertz;

        public VELDETODebertzContext() : base()
        {
            m_dataDebertz = null;
        }

        public VELDETODebertzContext(VELDETOTable table, LGData data) : this()
        {
            load(table, data);
        }

        protected override void doLoad(VELDETOTable table, LGData data)
        {
            m_dataDebertz = data.node("data.game.debertz");
        }
    }
}
