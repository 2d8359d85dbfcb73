/*
 * Model for a two-sided panel that holds a left and a right colour and a left and a right
 * selection. After any colour setter one side is 1 and the other 2, and after any selection setter
 * the two selections differ. Every real change calls update on the attached view. Switching views
 * detaches the old view only if its model still points at this panel. VELDETOShahmati sets the
 * left colour from the board colour and calls clean between rounds.
 */
namespace SELSALIO.Game.Shahmati
{
    public class VELDETOShahmatiPanel : Common.VELDETOGameObject
    {
        public VELDETOShahmati m_shahmati;
        //--------------------------------------------------------------------------
        private ILGVShahmatiPanel _m_view; private int _m_colorLeft; private int _m_colorRight; private bool _m_selectLeft; private bool _m_selectRight;
        //--------------------------------------------------------------------------
        public VELDETOShahmatiPanel()
        {
            // These go through the setters, but each value equals the default or is 0, so every
            // setter returns at once; both colours stay 0 until set and no view is updated.
            m_shahmati = null;
            m_view = null;
            m_colorLeft = 0;
            m_colorRight = 0;
            m_selectLeft = false;
            m_selectRight = false;
        }
        //--------------------------------------------------------------------------
        public ILGVShahmatiPanel m_view
        {
            get { return _m_view; }
            set
            {
                // The old view is cleared and refreshed only if its model is still this panel; the
                // new view's m_model is not assigned here.
                if (_m_view == value) return;
                ILGVShahmatiPanel oldView = m_view;
                _m_view = value;
                if (oldView != null && oldView.m_model == this) { oldView.m_model = null; oldView.update(); }
                if (m_view != null) { m_view.update(); }
            }
        }
        //--------------------------------------------------------------------------
        public int m_colorLeft
        {
            get { return _m_colorLeft; }
            set
            {
                // 0 and the current value are ignored. A value of 1 makes the right side 2, and
                // any other value forces left 2 and right 1, so setting 3 gives left 2 and right
                // 1.
                if ((_m_colorLeft == value) || (value == 0)) return;
                _m_colorLeft = value;
                if (_m_colorLeft == 1)
                {
                    _m_colorRight = 2;
                }
                else
                {
                    _m_colorLeft = 2;
                    _m_colorRight = 1;
                }
                if (m_view != null) m_view.update();
            }
        }
        //--------------------------------------------------------------------------
        public int m_colorRight
        {
            get { return _m_colorRight; }
            set
            {
                // Mirror of m_colorLeft: 1 makes the left side 2, and any other non-zero value
                // gives left 1 and right 2.
                if ((_m_colorRight == value) || (value == 0)) return;
                _m_colorRight = value;
                if (_m_colorRight == 1)
                {
                    _m_colorLeft = 2;
                }
                else
                {
                    _m_colorLeft = 1;
                    _m_colorRight = 2;
                }
                if (m_view != null) m_view.update();
            }
        }
        //--------------------------------------------------------------------------
        public bool m_selectLeft
        {
            get { return _m_selectLeft; }
            set
            {
                if (_m_selectLeft == value) return;
                // Setting the left selection to false turns the right one on, so the two always
                // differ after this setter.
                _m_selectLeft = value; _m_selectRight = !value;
                if (m_view != null) m_view.update();
            }
        }
        //--------------------------------------------------------------------------
        public bool m_selectRight
        {
            get { return _m_selectRight; }
            set
            {
                if (_m_selectRight == value) return;
                _m_selectLeft = !value; _m_selectRight = value;
                if (m_view != null) m_view.update();
            }
        }
        //--------------------------------------------------------------------------
        public override bool create() { return true; }
        //--------------------------------------------------------------------------
        public override void destroy()
        {
            if (m_view != null)
            {
                // The model link is dropped before m_view is nulled, so the setter finds no link
                // back to this panel and does not update the old view.
                if (m_view.m_model == this) m_view.m_model = null;
                m_view = null;
            }
        }
        //--------------------------------------------------------------------------
        public void clean()
        {
            // Because of that pairing, both selections are cleared through their fields directly,
            // so neither setter turns the other back on.
            _m_selectLeft = false; _m_selectRight = false;
            if (m_view != null) m_view.update();
        }
        //--------------------------------------------------------------------------
    }
}
