/*
 * Roulette seat that caches its typed game and view on creation, updates bet and win figures from
 * incoming data while occupied during a running game, and clears its view on clear.
 */
using SELSALIO.Models;
using SELSALIO.Common;
using UnityEngine;
using SELSALIO.Game.Common.Place;
using SELSALIO.Game.Roulette;
using SELSALIO.Game.Roulette.Place;

public class VELDETORoulettePlace : VELDETOGamePlace {

	public VELDETORoulette m_roulette;

	protected EVRONIARoulettePlace m_placeRoulette;
	public int m_bet;
	public int m_win;

	public int m_lastBet;
	public int m_lastWin;

	public VELDETORoulettePlace() {
	}

	public VELDETORoulettePlace(int id, VELDETOPlace place, VELDETOUser user) : base(id, place, user) {
	}

	/// <summary>
	/// Both casts give null when the game or view has a different type.
	/// </summary>
	protected sealed override bool onCreate() {
		m_roulette = m_game as VELDETORoulette;
		m_placeRoulette = m_view as EVRONIARoulettePlace;
		return true;
	}


	/// <summary>
	/// The state is first taken from the roulette's bet-stop or spin-stop state, and a "turn.state"
	/// attribute overrides it. The current bet and win always come from the "game" node. A bet stop
	/// also records the last bet, and a spin stop records both the last bet and the last win. Any
	/// other state updates only the current figures.
	/// </summary>
	public void updatePlaceModelByXmlData(LGData data) {
		if (!isOccupy()) {
			return;
		}
		if (!m_roulette.isGameRun()) {
			return;
		}
		string state = "";
		if (m_roulette.m_state == VELDETORoulette.LGRouletteState.LGRouletteStateBetStop) {
			state = "bet_stop";
		}
		else if (m_roulette.m_state == VELDETORoulette.LGRouletteState.LGRouletteStateSpinStop) {
			state = "spin_stop";
		}

		if (data.isAttr("turn.state")) {
			state = data.attrStr("turn.state");
		}



		if (data.isNode("game")) {
			LGData game = data.node("game");
			m_bet = game.attrInt("bet");
			m_win = game.attrInt("win");

			if (state == "bet_stop") {
				m_lastBet = game.attrInt("bet");
			}
			else if (state == "spin_stop") {
				m_lastBet = game.attrInt("bet");
				m_lastWin = game.attrInt("win");
			}
		}
	}

	protected sealed override void onClear() {
		Debug.LogWarning("onClear m_placeRoulette=" + m_placeRoulette);
		if (m_placeRoulette != null) {
			m_placeRoulette.clear();
		}
	}
}
