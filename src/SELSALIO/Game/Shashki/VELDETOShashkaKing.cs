/*
 * A board step that promotes a piece. When executed, it marks the piece as a king and flags itself
 * as both begun and ended at once.
 */
using SELSALIO.Common;
using SELSALIO.Game.Common.Board;

namespace SELSALIO.Game.Shashki
{
    public class VELDETOShashkaKing : VELDETOBoardMove
    {
        public VELDETOBoardCell m_cell;

        public VELDETOShashkaKing() 
        { }

        public VELDETOShashkaKing(VELDETOShashka shashka)
        {
            m_shashka = shashka;
        }

        public override void execute()
        {
			m_begin = true;
			m_shashka.m_king = true;
			m_end = true;
		}
    }
}
