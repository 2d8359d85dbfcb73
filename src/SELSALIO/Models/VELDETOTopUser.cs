/*
 * Records one user's entry in a ranking: the user, the owning top, a place, a move and a rate. The
 * base object is keyed by the user's m_id.
 */
using SELSALIO.Common;
using SELSALIO.Modules.Storage;

namespace SELSALIO.Models
{
    public class VELDETOTopUser : VELDETOObject
    {
        public VELDETOUser  m_user;
        public VELDETOTop   m_top;
        public int      m_place;
        public int      m_move;
        public double   m_rate;

        public static VELDETOTopUser lgTopUser( VELDETOUser user, VELDETOTop top, int place, int move, double rate )
        {
            return new VELDETOTopUser( user, top, place, move, rate );
        }

        /// <summary>
        /// user.m_id is read in the base call, so a null user throws before the body runs.
        /// </summary>
        public VELDETOTopUser( VELDETOUser user, VELDETOTop top, int place, int move, double rate ) : base( user.m_id )
        {
            m_user = user;
            m_top = top;
            m_place = place;
            m_move = move;
            m_rate = rate;
        }
    }
}
