/*
 * Slot queries for the handle, the ids, bet, fee and run state, plus commands to apply a
 * convention, take a seat, watch, make a turn and drop.
 */
using SELSALIO.Game.Common.Convention;

namespace SELSALIO.Game {
	public interface ILGGameSlotCentralized2 {
		string gameHandle ();
		int roomId ();
		int gameId ();
		int gameTable ();
		int gameBet ();
		int gameFee ();
		bool isGameRun ();
		void gameApplyConvention (VELDETOGameConvention convention);
		void gamePlayerEnterToPlace ();
		void gamePlayerEnterToPlace (int pid);
		void gameWatcherEnter ();
		void gameTurnMake (SELSALIO.Common.LGData data);
		void gameDrop ();
	}
}
