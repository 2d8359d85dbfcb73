/*
 * Chess piece whose id is the figure kind, with the colour passed to the base piece.
 * shahmata(type, color) is the factory used when boards are filled, and change rewrites both
 * values on the same object, so cells and steps that hold the piece see the new figure.
 */
using SELSALIO.Common;
using SELSALIO.Game.Common.Board;

namespace SELSALIO.Game.Shahmati
{
    public class VELDETOShahmatiShahmata : Common.Board.VELDETOShashka
    {
        //--------------------------------------------------------------------------
        public VELDETOShahmatiShahmata(int sid, int color) : base(sid, color)
        {
            m_id = sid;
        }
        //--------------------------------------------------------------------------
        public static VELDETOShahmatiShahmata shahmata(int type, int color)
        {
            return new VELDETOShahmatiShahmata(type, color);
        }
        //--------------------------------------------------------------------------
        protected override void onSetCell(VELDETOBoardCell cell)
        {
        }
        //--------------------------------------------------------------------------
        public void change(int sid, int color)
        {
            m_id = sid;
            m_color = color;
        }
    }
}
