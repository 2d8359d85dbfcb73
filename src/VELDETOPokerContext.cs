/*
 * Game context that, when loaded, keeps the "data.game.pokers" node of the supplied data in
 * m_dataPoker; it stays null until load runs doLoad.
 */
using SELSALIO.Models;
using SELSALIO.Common;
using SELSALIO.Game.Common.Context;
using UnityEngine;

public class VELDETOPokerContext : VELDETOCasinoGameContext {

	public LGData m_dataPoker;

	public VELDETOPokerContext() {
		m_dataPoker = null;
	}

	public VELDETOPokerContext(VELDETOTable table, LGData data) {
		m_dataPoker = null;
		load(table, data);
	}

	protected sealed override void doLoad(VELDETOTable table, LGData data)
    {
		m_dataPoker = data.node("data.game.pokers");
	}
}
