namespace SELSALIO.Game.Common.Board
{
    /// <summary>
    /// Queued removal of the top piece of a cell (a taken piece).
    /// </summary>
    public class VELDETOShashkaDel : VELDETOBoardMove
    {
        public VELDETOShashkaDel(VELDETOBoardCell cell) : base()
        {
            m_cellFrom = cell;
        }

        public override void execute()
        {
            m_begin = true;
            VELDETOShashka s = m_cellFrom != null ? m_cellFrom.shashka() : null;
            if (s != null)
            {
                m_cellFrom.shashkaDel(s);
                s.m_active = false;
                s.m_select = false;
                if (m_cellFrom.m_view != null) m_cellFrom.m_view.update();
            }
            m_end = true;
        }
    }
}
