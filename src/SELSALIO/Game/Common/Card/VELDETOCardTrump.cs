namespace SELSALIO.Game.Common.Card
{
    /// <summary>
    /// The trump marker: a card whose id names the trump card, or only the suit when m_suit is set
    /// alone (e.g. the aces "suit" of Tysacha).
    /// </summary>
    public class VELDETOCardTrump : VELDETOCard
    {
        // Set by a place that shows its trump open (false) or hidden.
        public bool m_nullify;

        public static VELDETOCardTrump trump()
        {
            return trump(0);
        }

        public static VELDETOCardTrump trump(int id)
        {
            VELDETOCardTrump trump = new VELDETOCardTrump();
            trump.m_id = id;
            return trump;
        }

        // No trump: the view shows nothing.
        public void clean()
        {
            m_id = 0;
            if (m_view is ILGVCardTrump)
            {
                (m_view as ILGVCardTrump).update();
            }
        }
    }
}
