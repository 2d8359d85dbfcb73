/*
 * Match3 field view: setup and clearing, cell size and access by x and y, clicks, swapping two
 * cells, a swap counter and its window.
 */
namespace SELSALIO.Slot.Match3 {
	public interface ILGVMatch3Field {
		void initField ();
		void clear ();

		LGWMatch3 match3Window ();
		void click (int x, int y);
		float cellWidth ();
		float cellHeight ();
		void setCell (EVRONIAMatch3Cell cell, int x, int y);
		void nbSwapIncrement ();
		int nbSwaps ();
		EVRONIAMatch3Cell getCell (int x, int y);
		void normal ();
		void swapCells (int fx, int fy, int sx, int sy);
	}
}
