/*
 * A board step that turns an existing piece into another figure. The constructor stores the piece
 * and a packed code, and execute rewrites that piece in place, using the units digit as the figure
 * kind and the tens digit as the colour; for example, 21 gives kind 1 and colour 2.
 */
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Game.Common.Board;

namespace SELSALIO.Game.Shahmati
{
    public class VELDETOShahmataChange : VELDETOBoardMove
    {
        //--------------------------------------------------------------------------
        public VELDETOBoardCell m_cell;
        public int m_newFigureType;

        //--------------------------------------------------------------------------
        public VELDETOShahmataChange() : base()
        {
        }
        //--------------------------------------------------------------------------
        public VELDETOShahmataChange(VELDETOShashka shashka, int type) : base()
        {
            m_newFigureType = type;
            m_shashka = shashka;
        }
        //--------------------------------------------------------------------------
        public override void execute()
        {
            // Both flags are set within the same call, since the change itself takes effect at
            // once; with the parameterless constructor, m_shashka must be assigned first.
            m_begin = true;
            (m_shashka as VELDETOShahmatiShahmata).change(m_newFigureType % 10, m_newFigureType / 10);

            m_end = true;
        }
    }

}
