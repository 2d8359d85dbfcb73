/*
 * Keeps the board part of loaded game data: doLoad stores the "data.game.board" node of the given
 * data in m_dataNardi, which starts out null.
 */
using SELSALIO.Common;
using SELSALIO.Game.Common.Context;
using SELSALIO.Models;
using SELSALIO.Game.Nardi.Place;

namespace SELSALIO.Game.Nardi.Data {
public class VELDETONardiContext : VELDETOGameContext
{
    public LGData m_dataNardi;
    
    public VELDETONardiContext() {
        m_dataNardi = null;
	}

	public VELDETONardiContext(VELDETOTable table, LGData data) {
        m_dataNardi = null;
        load(table, data);
	}

	override protected sealed void doLoad(VELDETOTable table, LGData data) {
	    m_dataNardi = data.node("data.game.board");
	}
};
}
