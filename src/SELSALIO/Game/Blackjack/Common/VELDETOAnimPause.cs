/*
 * A step that holds a pause length as a count. It is built with no callback and no event, so play
 * does nothing and it never waits; minus lowers the count that pause reports.
 */
namespace SELSALIO.Game.Blackjack.Common
{
    public class VELDETOAnimPause : VELDETOAnim
    {
        protected int m_pause;
        //----------------------------------------------------------
        public VELDETOAnimPause(int delay = 1) : base((System.Action<object>)null)
        {
            m_pause = delay;
        }

        //----------------------------------------------------------
        public int pause()
        {
            return m_pause;
        }

        //----------------------------------------------------------------------------
        public void minus(int value)
        {
            // No lower bound is applied, so the count can go below zero.
            m_pause -= value;
        }

        //----------------------------------------------------------------------------
        public void nothing()
        {
        }
    }
}
