namespace SELSALIO.Game.Common.Card
{
    /// <summary>
    /// The table. Its slots are fixed: a card taken off leaves a gap, and the field empties once
    /// only gaps are left. The view lays the slots out in columns of m_rows.
    /// </summary>
    public class VELDETOCardField : VELDETOCardCollection
    {
        public int m_rows = 1;

        public static VELDETOCardField field()
        {
            return new VELDETOCardField();
        }

        /// <summary>
        /// Starts the field anew with count empty slots.
        /// </summary>
        public void fill(int count)
        {
            cleanImmediate();
            for (int i = 0; i < count; ++i)
            {
                m_cards.Add(VELDETOCard.gap());
            }
        }

        // A card opens its whole column: the slots under it stay gaps until answered (Durak's beat, Bura's reply).
        protected override void cardIn(VELDETOCard card, int pos)
        {
            base.cardIn(card, pos);
            while (m_rows > 1 && m_cards.Count % m_rows != 0)
            {
                m_cards.Add(VELDETOCard.gap());
            }
        }

        protected override void cardOut(VELDETOCard card)
        {
            int pos = m_cards.IndexOf(card);
            if (pos < 0)
            {
                return;
            }
            m_cards[pos] = VELDETOCard.gap();
            if (cardCountNoGap() == 0)
            {
                m_cards.Clear();
            }
        }
    }
}
