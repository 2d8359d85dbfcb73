/*
 * Side panel model showing which colour sits on each side and which side is selected. The two
 * colour setters keep the sides opposite. After either selection setter runs, exactly one side is
 * selected, and clean clears both. Every change refreshes the attached view.
 */
using SELSALIO.Common.Events;
using SELSALIO.Game.Common;

namespace SELSALIO.Game.Shashki
{
    public class VELDETOShashkiPanel : VELDETOGameObject
    {
        private ILGVShashkiPanel _m_view;

        public VELDETOShashki m_shashki;
        private int _m_colorLeft;
        private int _m_colorRight;
        private bool _m_selectLeft;
        private bool _m_selectRight;

        public VELDETOShashkiPanel()
        {
            m_shashki = null;
            m_view = null;
            m_colorLeft = 0;
            m_colorRight = 0;
            m_selectLeft = false;
            m_selectRight = false;
        }

        /// <summary>
        /// Swapping views detaches the old view only if it still points at this panel, then
        /// refreshes the new one.
        /// </summary>
        public ILGVShashkiPanel m_view
        {
            get { return _m_view; }
            set
            {
                if (_m_view == value) return;
                ILGVShashkiPanel oldView = m_view;
                _m_view = value;
                if (oldView != null && oldView.m_model == this)
                {
                    oldView.m_model = null;
                    oldView.update();
                }
                if (m_view != null)
                    m_view.update();
            }
        }

        /// <summary>
        /// Setting NONE or the current value is ignored. WHITES puts blacks on the right; any other
        /// value is forced to blacks on the left with whites on the right.
        /// </summary>
        public int m_colorLeft
        {
            get { return _m_colorLeft; }
            set
            {
                if (_m_colorLeft == value || value == (int)LGEventShashki.eStatus.NONE) return;

                _m_colorLeft = value;

                if (_m_colorLeft == (int)LGEventShashki.eStatus.WHITES)
                {
                    _m_colorRight = (int)LGEventShashki.eStatus.BLACKS;
                }
                else
                {
                    _m_colorLeft = (int)LGEventShashki.eStatus.BLACKS;
                    _m_colorRight = (int)LGEventShashki.eStatus.WHITES;
                }

                if (m_view != null)
                    m_view.update();
            }
        }

        /// <summary>
        /// Mirrors m_colorLeft: WHITES on the right puts blacks on the left, and any other value
        /// makes the right side blacks and the left side whites.
        /// </summary>
        public int m_colorRight
        {
            get { return _m_colorRight; }
            set
            {
                if (_m_colorRight == value || value == (int)LGEventShashki.eStatus.NONE) return;

                _m_colorRight = value;

                if (_m_colorRight == (int)LGEventShashki.eStatus.WHITES)
                {
                    _m_colorLeft = (int)LGEventShashki.eStatus.BLACKS;
                }
                else
                {
                    _m_colorLeft = (int)LGEventShashki.eStatus.WHITES;
                    _m_colorRight = (int)LGEventShashki.eStatus.BLACKS;
                }

                if (m_view != null) m_view.update();
            }
        }

        /// <summary>
        /// Selecting one side deselects the other, and deselecting one side selects the other.
        /// </summary>
        public bool m_selectLeft { get { return _m_selectLeft; } set
            {
                if (_m_selectLeft == value) return;
                _m_selectLeft = value;
                _m_selectRight = !value;

                if (m_view != null) m_view.update();
            }
        }

        public bool m_selectRight { get { return _m_selectRight; } set
            {
                if (_m_selectRight == value) return;
                _m_selectLeft = !value;
                _m_selectRight = value;

                if (m_view != null) m_view.update();
            }
        }

        public override bool create()
        { return true; }

        /// <summary>
        /// Releases the view, clearing its model link only if it still points at this panel.
        /// </summary>
        public override void destroy()
        {
            if (m_view != null)
            {
                if (m_view.m_model == this) m_view.m_model = null;
                m_view = null;
            }
        }

        /// <summary>
        /// Both selections are cleared through their fields, because each setter flips the other
        /// side.
        /// </summary>
        public void clean()
        {
            _m_selectLeft = false;
            _m_selectRight = false;

            if (m_view != null) m_view.update();
        }
    }
}
