/*
 * Game context for domino tables that keeps only the data.game node of the received data in
 * m_dataDomino; doLoad ignores the table argument.
 */
namespace SELSALIO.Game.Domino.Context
{
    using SELSALIO.Game.Common.Context;

    public class VELDETODominoContext : VELDETOGameContext
    {
        public SELSALIO.Common.LGData m_dataDomino = null;

        public VELDETODominoContext() : base()
        {
        }
        public VELDETODominoContext(Models.VELDETOTable table, SELSALIO.Common.LGData data) : base()
        {
            this.load(table, data);
        }
        protected sealed override void doLoad(Models.VELDETOTable table, SELSALIO.Common.LGData data)
        {
            this.m_dataDomino = data.node("data.game");
        }
    }
}
