/*
 * Keeps a pause length as an integer counter that minus lowers; it is built through the base's
 * empty constructor, so play calls nothing.
 */
using UnityEngine;

namespace SELSALIO.Game.Match3
{
    public class VELDETOAnimPause : VELDETOAnim
    {
        protected int m_pause = 0;
        public VELDETOAnimPause(int delay = 1): base()
        {
            m_pause = delay;
        }

        public int pause()
        {
            return m_pause;
        }
        public void minus(int value)
        {
            m_pause -= value;
        }
        public void nothing()
        {
        }
    }
}
