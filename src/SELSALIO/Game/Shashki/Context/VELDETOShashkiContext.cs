/*
 * Game context that keeps the "data.game.shashki" node of the loaded data in m_dataShashki. The
 * two-argument constructor clears that field before passing the table and data to the inherited
 * load.
 */
namespace SELSALIO.Game.Shashki.Context
{
    using SELSALIO.Common;
    using SELSALIO.Models;
    using SELSALIO.Game.Common.Context;

    public class VELDETOShashkiContext : VELDETOGameContext
    {

        public LGData m_dataShashki;
        
        public VELDETOShashkiContext() 
        {
            m_dataShashki = null;
        }

        public VELDETOShashkiContext(VELDETOTable table, LGData data)
        {
            m_dataShashki = null;
            load(table, data);
        }

        override protected sealed void doLoad(VELDETOTable table, LGData data) 
        {
            m_dataShashki = data.node("data.game.shashki");
        }
    }
}
