using SELSALIO.Common;

namespace SELSALIO.Game.Common.Board
{
    /// <summary>
    /// A piece: its colour (LGCommon.ShashkiColor), king flag, the cell it stands on, and whether
    /// it may be picked (m_active) or is picked (m_select).
    /// </summary>
    public class VELDETOShashka : VELDETOGameObject
    {
        public int m_color;
        public bool m_king;
        public bool m_active;
        public bool m_select;
        public VELDETOBoardCell m_cell;
        public VELDETOBoard m_board;

        private ILGVShashka _m_view;

        public ILGVShashka m_view
        {
            get { return _m_view; }
            set
            {
                if (_m_view == value) return;
                ILGVShashka old = _m_view;
                _m_view = value;
                if (old != null && old.m_model == this) old.m_model = null;
                if (_m_view != null && _m_view.m_model != this) _m_view.m_model = this;
            }
        }

        public VELDETOShashka(int sid, int color) : base()
        {
            m_id = sid;
            m_color = color;
        }

        public bool isWhite()
        {
            return m_color == (int)LGCommon.ShashkiColor.WHITE;
        }

        public bool isBlack()
        {
            return m_color == (int)LGCommon.ShashkiColor.BLACK;
        }

        public bool isEmpty()
        {
            return !isWhite() && !isBlack();
        }

        public bool isKing()
        {
            return m_king;
        }

        public void setCell(VELDETOBoardCell cell)
        {
            m_cell = cell;
            if (cell == null) return;
            m_board = cell.m_board;
            onSetCell(cell);
        }

        /// <summary>
        /// A piece is known by the cell it stands on; pieces whose id means something else
        /// (a chess figure type) override this.
        /// </summary>
        protected virtual void onSetCell(VELDETOBoardCell cell)
        {
            m_id = cell.m_id;
        }
    }
}
