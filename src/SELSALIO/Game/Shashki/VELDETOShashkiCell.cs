/*
 * Board cell for this game. Besides the base cell behaviour, it reports whether its id is 26 or
 * 27, the board's bar cells.
 */
using SELSALIO.Game.Common.Board;

namespace SELSALIO.Game.Shashki
{
    public class VELDETOShashkiCell : VELDETOBoardCell
    {
        public VELDETOShashkiCell() 
        { }

        public VELDETOShashkiCell(int id) : base(id)
        { }

		public bool isBar() {
			return isWhiteBar() || isBlackBar();
		}

		public bool isWhiteBar() {
			return m_id == 26;
		}

		public bool isBlackBar() {
			return m_id == 27;
		}
	}
}
