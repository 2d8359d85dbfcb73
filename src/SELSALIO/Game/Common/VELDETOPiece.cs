namespace SELSALIO.Game.Common
{
    /// <summary>
    /// A piece that lies in one collection C at a time (a card, a bone). Id 0 is a piece whose face
    /// is not known; a gap only keeps a slot.
    /// </summary>
    public class VELDETOPiece<C> : VELDETOActiveObject where C : class
    {
        public bool m_gap;

        protected C m_location;

        /// <summary>
        /// The collection that holds this piece, or null for a piece that was never moved.
        /// </summary>
        public C location()
        {
            return m_location;
        }

        internal void locate(C location)
        {
            m_location = location;
        }
    }
}
