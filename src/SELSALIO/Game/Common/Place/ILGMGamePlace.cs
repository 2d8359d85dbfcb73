/*
 * Base seat model: id, user, game, round and order scores, state and light, plus occupancy,
 * own-seat and turn queries.
 */
using SELSALIO.Game.Common.Card;

namespace SELSALIO.Game.Common.Place {
	public interface ILGMGamePlace {
		int m_id { get; set; }
		VELDETOGameUser m_user { get; set; }
		int m_scoreGame { get; set; }
		int m_scoreRound { get; set; }
		int m_scoreOrder { get; set; }

		VELDETOGamePlace.VELDETOGamePlaceState m_state { get; set; }
		VELDETOGamePlace.VELDETOGamePlaceLight m_light { get; set; }

		bool isOccupy ();
		bool isMyPlace ();
		bool isTurn ();
	}
}
