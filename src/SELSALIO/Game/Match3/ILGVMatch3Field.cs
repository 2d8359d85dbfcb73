using SELSALIO.Slot.Match3;
namespace SELSALIO.Game.Match3 {
	public interface ILGVMatch3Field {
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
