using SELSALIO.Slot.Match3;
namespace SELSALIO.Game.Match3 {
	// Also the slot field interface, so the shared EVRONIAMatch3Cell finds this field; the game has no slot window.
	public interface ILGVMatch3Field : SELSALIO.Slot.Match3.ILGVMatch3Field {
		SELSALIO.Slot.Match3.LGWMatch3 SELSALIO.Slot.Match3.ILGVMatch3Field.match3Window () { return null; }
		void SELSALIO.Slot.Match3.ILGVMatch3Field.nbSwapIncrement () { nbSwapIncrement (false); }

		void initField ();
		void clear ();
		void fallDownAll ();

		LGWMatch3 match3Window ();
		void click (int x, int y);
		float cellWidth ();
		float cellHeight ();
		void setCell (EVRONIAMatch3Cell cell, int x, int y);
		
		/// <summary>
		/// unswap defaults to false; the slot namespace variant takes no argument.
		/// </summary>
		void nbSwapIncrement (bool unswap = false);
		int nbSwaps ();
		EVRONIAMatch3Cell getCell (int x, int y);
		void normal ();
		void shadowField ();

		void swapCells (int fx, int fy, int sx, int sy);
	}
}
