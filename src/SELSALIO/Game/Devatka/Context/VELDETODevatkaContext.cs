/*
 * Holds the game-specific part of a loaded context: doLoad keeps only the "data.game" node of the
 * given data in m_dataDevatka, which both constructors first set to null.
 */
using SELSALIO.Game.Common.Context;
using SELSALIO.Models;
using SELSALIO.Common;

namespace SELSALIO.Game.Devatka.Context {
    public class VELDETODevatkaContext : VELDETOGameContext {
        public LGData m_dataDevatka;

        public VELDETODevatkaContext() {
            m_dataDevatka = null;
        }

        public VELDETODevatkaContext(VELDETOTable table, LGData data) {
            m_dataDevatka = null;
            load(table, data);
        }

        protected sealed override void doLoad(VELDETOTable table, LGData data) {
            this.m_dataDevatka = data.node("data.game");
        }
    }
}
