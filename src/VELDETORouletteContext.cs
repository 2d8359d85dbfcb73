/*
 * Game context that keeps the "data.game.roulette" node in m_dataRoulette on load, first logging
 * the whole data as a warning; the field stays null until load runs doLoad.
 */
using SELSALIO.Models;
using SELSALIO.Common;
using SELSALIO.Game.Common.Context;
using UnityEngine;

public class VELDETORouletteContext : VELDETOCasinoGameContext {

	public LGData m_dataRoulette;

	public VELDETORouletteContext() {
		m_dataRoulette = null;
	}

	public VELDETORouletteContext(VELDETOTable table, LGData data) {
		m_dataRoulette = null;
		load(table, data);
	}

	protected sealed override void doLoad(VELDETOTable table, LGData data) {
		Debug.LogWarning("VELDETORouletteContext doLoad data=" + data.toString());
		m_dataRoulette = data.node("data.game.roulette");
	}
}
