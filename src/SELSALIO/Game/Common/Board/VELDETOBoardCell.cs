using System.Collections.Generic;

namespace SELSALIO.Game.Common.Board
{
    /// <summary>
    /// One board cell: the pieces standing on it (the last one on top) and whether it is offered
    /// as the next cell of the path being picked.
    /// </summary>
    public class VELDETOBoardCell : VELDETOGameObject
    {
        public VELDETOBoard m_board;
        public List<VELDETOShashka> m_shashkas;
        public bool m_active;

        private ILGVBoardCell _m_view;

        public ILGVBoardCell m_view
        {
            get { return _m_view; }
            set
            {
                if (_m_view == value) return;
                ILGVBoardCell old = _m_view;
                _m_view = value;
                if (old != null && old.m_model == this) old.m_model = null;
                if (_m_view != null && _m_view.m_model != this) _m_view.m_model = this;
            }
        }

        public VELDETOBoardCell() : this(0) { }

        public VELDETOBoardCell(int id) : base()
        {
            m_id = id;
            m_shashkas = new List<VELDETOShashka>();
        }

        /// <summary>
        /// The top piece, or null on an empty cell.
        /// </summary>
        public VELDETOShashka shashka()
        {
            return m_shashkas.Count > 0 ? m_shashkas[m_shashkas.Count - 1] : null;
        }

        /// <summary>
        /// The piece under the top one, or null.
        /// </summary>
        public VELDETOShashka prevShashka()
        {
            return m_shashkas.Count > 1 ? m_shashkas[m_shashkas.Count - 2] : null;
        }

        public void shashkaAdd(VELDETOShashka shashka)
        {
            if (shashka == null) return;
            if (shashka.m_cell != null && shashka.m_cell != this) shashka.m_cell.shashkaDel(shashka);
            if (!m_shashkas.Contains(shashka)) m_shashkas.Add(shashka);
            shashka.setCell(this);
        }

        public void shashkaDel(VELDETOShashka shashka)
        {
            if (!m_shashkas.Remove(shashka)) return;
            if (shashka.m_cell == this) shashka.setCell(null);
        }

        public void shashkasClear()
        {
            foreach (VELDETOShashka s in m_shashkas.ToArray()) shashkaDel(s);
        }
    }
}
