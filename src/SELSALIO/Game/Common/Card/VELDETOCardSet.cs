namespace SELSALIO.Game.Common.Card
{
    using System.Collections.Generic;

    /// <summary>
    /// A group of cards picked out of the collections they lie in, to be moved or marked together.
    /// The cards keep their own location. A set laid out with cardSet puts each card at its slot
    /// in the collection it moves to; any other set appends its cards there.
    /// </summary>
    public class VELDETOCardSet : VELDETOCardCollection
    {
        private bool m_positioned;

        public static VELDETOCardSet set()
        {
            return new VELDETOCardSet();
        }

        /// <summary>
        /// New cards for a comma list of ids.
        /// </summary>
        public static VELDETOCardSet set(string ids)
        {
            VELDETOCardSet set = new VELDETOCardSet();
            foreach (VELDETOCard card in VELDETOCard.cards(ids))
            {
                set.cardAdd(card);
            }
            return set;
        }

        public override void cardSet(VELDETOCard card, int pos)
        {
            m_positioned = true;
            base.cardSet(card, pos);
        }

        /// <summary>
        /// Where the card lies in the collection that holds it (its slot here for a card that lies
        /// nowhere).
        /// </summary>
        public int position(VELDETOCard card)
        {
            VELDETOCardCollection location = card.location();
            return location != null ? location.cardPos(card) : cardPos(card);
        }

        public void move(VELDETOCardCollection to)
        {
            move(null, to, 0);
        }

        public void move(VELDETOCardCollection to, float delay)
        {
            move(null, to, delay);
        }

        public void move(VELDETOCardCollection from, VELDETOCardCollection to)
        {
            move(from, to, 0);
        }

        public void move(VELDETOCardCollection from, VELDETOCardCollection to, float delay)
        {
            List<int> positions = new List<int>();
            for (int i = 0; i < m_cards.Count; ++i)
            {
                positions.Add(m_positioned ? i : -1);
            }
            transfer(new List<VELDETOCard>(m_cards), positions, from, to, delay);
        }
    }
}
