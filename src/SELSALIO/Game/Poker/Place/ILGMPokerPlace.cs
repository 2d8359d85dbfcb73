/*
 * Poker seat model that does not extend the base seat. It exposes its id and links to the place,
 * user, view and poker model, along with the closed and open hands and the trick. It also holds
 * the current action, long money amounts, the combination, the place state and a priority.
 * Game-phase hooks and an update from XML data complete it.
 */
using SELSALIO.Common;
using SELSALIO.Game.Common.Card;
using SELSALIO.Game.Common.Place;
using SELSALIO.Models;

namespace SELSALIO.Game.Poker.Place {
	public interface ILGMPokerPlace {
		int id ();
		VELDETOPlace place ();
		VELDETOGameUser user ();
		bool isMy ();
		ILGVPokerPlace placePoker ();
		VELDETOPoker poker ();

		VELDETOCardHand hand ();
		VELDETOCardHand handOpen ();
		VELDETOCardTrick trick ();

		VELDETOPoker.LGPokerActions action ();
		void actionSet (VELDETOPoker.LGPokerActions action);
		/// <summary>
		/// Money amounts here are long, while the bet methods of ILGVPokerPlace take int.
		/// </summary>
		long gameBalance ();
		long bet ();
		long betPrev ();
		long win ();
		long betAll ();
		VELDETOPoker.LGPokerCombinations combination ();
		string bc ();
		string cards ();

		void placeStateSet (VELDETOPoker.LGPokerPlaceState placeState);
		VELDETOPoker.LGPokerPlaceState placeState ();

		void prioritySet (int priority); // only for onGameEnterCenter
		int priority ();// only for onGameEnterCenter

		bool isOccupy ();
		bool isTurn ();
		bool hasButton ();

		// MARK : place
		void onPokerGameNoGame ();
		void onPokerGameBegin ();
		void onPokerGameShop ();
		void onPokerGameFinish ();

		void updatePlaceModelByXmlData (LGData data);
		void reduceCurrentWaitTimer(int delta);
		VELDETOPoker.LGPokerFinish winReason ();
	}
}
