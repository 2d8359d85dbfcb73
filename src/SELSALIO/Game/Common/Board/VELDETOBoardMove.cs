using UnityEngine;

namespace SELSALIO.Game.Common.Board
{
    /// <summary>
    /// One queued step: moves a piece from m_cellFrom to m_cellTo. Without a piece the top piece
    /// of m_cellFrom moves when the step runs. m_begin/m_end tell the board's queue where it is.
    /// </summary>
    public class VELDETOBoardMove : VELDETOGameObject
    {
        public static float s_duration = 0.4f;

        public VELDETOShashka m_shashka;
        public VELDETOBoardCell m_cellFrom;
        public VELDETOBoardCell m_cellTo;
        public bool m_begin;
        public bool m_end;

        public VELDETOBoardMove() : this(null) { }

        public VELDETOBoardMove(VELDETOShashka shashka)
        {
            m_shashka = shashka;
        }

        /// <summary>
        /// The model moves at once; a piece with a view ends the step when its animation ends.
        /// </summary>
        public virtual void execute()
        {
            m_begin = true;
            VELDETOShashka s = m_shashka ?? (m_cellFrom != null ? m_cellFrom.shashka() : null);
            if (s == null || m_cellTo == null)
            {
                logMsg("execute: nothing to move");
                m_end = true;
                return;
            }

            ILGVShashka v = s.m_view;
            if (v != null) v.onStepBegin();
            m_cellTo.shashkaAdd(s);

            ILGVBoardCell from = m_cellFrom != null ? m_cellFrom.m_view : null;
            ILGVBoardCell to = m_cellTo.m_view;
            if (v == null || to == null)
            {
                m_end = true;
                return;
            }
            if (from != null && from.m_shashkas != null) from.m_shashkas.Remove(v);
            if (to.m_shashkas != null && !to.m_shashkas.Contains(v)) to.m_shashkas.Add(v);

            v.onStepGo();
            Vector3 r = to.shashkaRect();
            v.performMove(o => { v.onStepEnd(); m_end = true; }, to.transform, r.x, to.y() + r.y, s_duration, 0f);
        }
    }
}
