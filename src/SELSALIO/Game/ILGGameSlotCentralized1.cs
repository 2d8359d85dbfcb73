/*
 * Root callback surface for a game slot. Lifecycle calls come first: view, create, sleep, destroy,
 * show, hide, hard button and intention. Table events follow, covering creators, waiters, players
 * and watchers entering and leaving, seat additions and removals with an order map, turn offers
 * and moves, top data and errors. Many of these model callbacks take an LGError as their first
 * argument.
 */
using SELSALIO.Common;
using SELSALIO.Models;

namespace SELSALIO.Game {
	public interface ILGGameSlotCentralized1 {
		// MARK : root
		void rootView (ILGVGameWindow window);
		void rootCreate (ILGAdapterCommon adapter);
		void rootSleep ();
		void rootDestroy (bool down);
		void rootShow ();
		void rootHide ();
		void rootHardButton ();
		void rootIntention (int intention);
		// MARK : root <models>
		void rootCreatorEnter (VELDETOTable t);
		void rootCreatorLeave (LGError e);
		void rootWaiterEnter (LGError error, VELDETOTable table, LGData data);
		void rootWaiterLeave (LGError error);
		void rootPlayerEnter (LGError error, VELDETOTable table, VELDETOPlace place, LGData data);
		void rootPlayerLeave (LGError error);
		void rootWatcherEnter (LGError error, VELDETOTable table, LGData data);
		void rootWatcherLeave (LGError error);
		/// <summary>
		/// The order map is an int-to-int Dictionary, and it is passed with each add and delete
		/// call for a place.
		/// </summary>
		void rootPlayerAdd (LGError error, VELDETOPlace place, System.Collections.Generic.Dictionary<int,int> order);
		void rootPlayerDel (LGError error, VELDETOPlace place, System.Collections.Generic.Dictionary<int,int> order);
		void rootWaiterAdd (VELDETOUser waiter);
		void rootWaiterDel (VELDETOUser waiter);
		void rootPlayerAddToPlace(VELDETOPlace place, System.Collections.Generic.Dictionary<int,int> order );
		void rootPlayerDelFromPlace(VELDETOPlace place, System.Collections.Generic.Dictionary<int,int> order);
		void rootWatcherAdd (VELDETOUser watcher);
		void rootWatcherDel (VELDETOUser watcher);
		void rootTurnOffer (LGData data, VELDETOPlace place);
		/// <summary>
		/// Plural form of rootTurnOffer, taking a list of places that share one data payload.
		/// </summary>
		void rootTurnOffers (LGData data, System.Collections.Generic.List<VELDETOPlace> places);
		void rootTurnMake (LGError error, LGData data, VELDETOPlace place);
		/// <summary>
		/// This overload takes only the turn data, with no error and no place.
		/// </summary>
		void rootTurnMake (LGData data);
		void rootTop (LGError error, LGData top);
		void rootError (LGError error);
	}
}
