using System.Collections.Generic;
using SELSALIO.Game.Nardi.Place;

namespace SELSALIO.Game.Nardi {
	/// <summary>
	/// Nardi view extending ILGVGame. Each window call has one variant for an VELDETONardiPlace and
	/// another for an VELDETONardiPlaceMy.
	/// </summary>
	public interface ILGVNardi : ILGVGame {
		void firstDiceWindowOfferToThePlace (VELDETONardiPlace place);
		void showMessageWindowWithDoubledStakesData (List<object> data);

		void firstDiceWindowOfferToTheMyPlace (VELDETONardiPlaceMy place);
		void showVoteWindowWithRequestDoubledStakesOrRollForPlace (VELDETONardiPlaceMy place);
		void showVoteWindowWithOfferDoubledStakesForPlace (List<object> data);

		// MARK : dices
		void rollDices (int dices);
		void firstDiceWindowTurnToThePlaceWithRetry (int value, VELDETONardiPlace place, bool retry);
		void firstDiceWindowTurnToTheMyPlaceWithRetry (int value, VELDETONardiPlaceMy place, bool retry);
		void hideDices ();

		// MARK : cube
		void updateDoublingCube ();
		void hideDoubligCube ();
	}
}
