/*
 * Chess board cell with two special ids: 26 is the white bar and 27 the black bar, the same cells
 * that VELDETOShahmatiBoard.whiteBarCell and blackBarCell return. isBar is true for exactly those
 * two ids and false for every other cell.
 */
using SELSALIO.Common;
using SELSALIO.Game.Common;
using SELSALIO.Game.Common.Board;
using SELSALIO.Game.Common.Place;
using UnityEngine;

namespace SELSALIO.Game.Shahmati
{
    public class VELDETOShahmatiCell : VELDETOBoardCell
    {
        //--------------------------------------------------------------------------
        public VELDETOShahmatiCell() : base() { }
        //--------------------------------------------------------------------------
        public VELDETOShahmatiCell(int id) : base(id) { }
        //--------------------------------------------------------------------------
        public bool isBar()
        {
            return isWhiteBar() || isBlackBar();
        }
        //--------------------------------------------------------------------------
        public bool isWhiteBar()
        {
            return m_id == 26;
        }
        //--------------------------------------------------------------------------
        public bool isBlackBar()
        {
            return m_id == 27;
        }
        //--------------------------------------------------------------------------
    }
}
