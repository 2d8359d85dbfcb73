namespace SELSALIO.Game.Common.Card
{
    using System.Collections.Generic;
    using SELSALIO.Common;

    /// <summary>
    /// Card container that is a place on the table: cards are moved into it and out of it, it
    /// mirrors those moves on its view, and a nullified one hides the faces of the cards it takes.
    /// Cards are "used" by id: a card not found by its id is taken from the unknown (id 0) cards and
    /// given that id, which is how a hidden hand or deck reveals the cards the server names.
    /// </summary>
    public class VELDETOCardCollection : VELDETOCardContainer
    {
        public ILGVCardCollection m_view;
        public bool m_nullify;

        public virtual VELDETOCard cardFind(int id)
        {
            foreach (VELDETOCard card in m_cards)
            {
                if (card != null && !card.m_gap && card.m_id == id)
                {
                    return card;
                }
            }
            return null;
        }

        public VELDETOCard cardUse(int id)
        {
            return take(id, null);
        }

        /// <summary>
        /// Every card, gaps left out.
        /// </summary>
        public VELDETOCardSet cardsUse()
        {
            VELDETOCardSet set = VELDETOCardSet.set();
            foreach (VELDETOCard card in m_cards)
            {
                if (card != null && !card.m_gap)
                {
                    set.cardAdd(card);
                }
            }
            return set;
        }

        /// <summary>
        /// The cards of a comma list of ids, unknown cards taking the ids not found; ids that find
        /// no card at all are left out.
        /// </summary>
        public VELDETOCardSet cardsUse(string ids)
        {
            VELDETOCardSet set = VELDETOCardSet.set();
            foreach (int id in parse(ids))
            {
                VELDETOCard card = take(id, set);
                if (card == null)
                {
                    logMsg("cardsUse: no card " + id.ToString() + " in " + toString());
                    continue;
                }
                set.cardAdd(card);
            }
            return set;
        }

        /// <summary>
        /// The last count cards, which is the top of a deck.
        /// </summary>
        public VELDETOCardSet cardsUseCount(int count)
        {
            List<VELDETOCard> cards = cardsUse().cards();
            VELDETOCardSet set = VELDETOCardSet.set();
            for (int i = System.Math.Max(0, cards.Count - count); i < cards.Count; ++i)
            {
                set.cardAdd(cards[i]);
            }
            return set;
        }

        /// <summary>
        /// The cards of a comma list of ids, or null when any of them is missing.
        /// </summary>
        public VELDETOCardSet cardsFind(string ids)
        {
            VELDETOCardSet set = VELDETOCardSet.set();
            foreach (int id in parse(ids))
            {
                VELDETOCard card = cardFind(id);
                if (card == null)
                {
                    return null;
                }
                set.cardAdd(card);
            }
            return set;
        }

        /// <summary>
        /// Those cards of a comma list of ids that are here; never null.
        /// </summary>
        public VELDETOCardSet cardsAnyFind(string ids)
        {
            VELDETOCardSet set = VELDETOCardSet.set();
            foreach (int id in parse(ids))
            {
                VELDETOCard card = cardFind(id);
                if (card != null && !set.cards().Contains(card))
                {
                    set.cardAdd(card);
                }
            }
            return set;
        }

        // The view fades its cards out.
        public virtual void clean()
        {
            release();
            if (m_view != null)
            {
                m_view.clean();
            }
        }

        public virtual void cleanImmediate()
        {
            release();
            if (m_view != null)
            {
                m_view.cleanImmediate();
            }
        }

        //---------------------------------------------------------
        // Empties the list; the cards no longer lie here.
        protected void release()
        {
            foreach (VELDETOCard card in m_cards)
            {
                if (card != null && card.location() == this)
                {
                    card.locate(null);
                }
            }
            m_cards.Clear();
        }

        // A card found by id, else an unknown card that takes the id; cards in skip are passed over.
        private VELDETOCard take(int id, VELDETOCardSet skip)
        {
            VELDETOCard unknown = null;
            foreach (VELDETOCard card in m_cards)
            {
                if (card == null || card.m_gap || (skip != null && skip.cards().Contains(card)))
                {
                    continue;
                }
                if (card.m_id == id)
                {
                    return card;
                }
                if (card.m_id == 0 && unknown == null)
                {
                    unknown = card;
                }
            }
            if (unknown != null)
            {
                unknown.m_id = id;
            }
            return unknown;
        }

        private static List<int> parse(string ids)
        {
            List<int> list = new List<int>();
            if (string.IsNullOrEmpty(ids))
            {
                return list;
            }
            foreach (string word in ids.Split(','))
            {
                if (word.Trim().Length > 0)
                {
                    list.Add(LGCommon.stringToInt(word.Trim()));
                }
            }
            return list;
        }

        // Puts a card at pos: an empty slot there takes it, a card there is pushed on, past the
        // end the slots between are gaps, and pos < 0 appends.
        protected virtual void cardIn(VELDETOCard card, int pos)
        {
            if (pos < 0 || pos == m_cards.Count)
            {
                m_cards.Add(card);
                return;
            }
            if (pos < m_cards.Count && m_cards[pos] != null && !m_cards[pos].m_gap)
            {
                m_cards.Insert(pos, card);
                return;
            }
            cardSet(card, pos);
        }

        protected virtual void cardOut(VELDETOCard card)
        {
            m_cards.Remove(card);
        }

        // Called once after cards came in.
        protected virtual void onCardsIn()
        {
        }

        /// <summary>
        /// Moves cards into to, each at its position (&lt; 0: at the end), first in the models and
        /// then on screen. A card without a view gets one when it leaves a deck view, and one that
        /// still has none only updates a deck it returns to. from, when given, is where the cards
        /// come from on screen.
        /// </summary>
        internal static void transfer(List<VELDETOCard> cards, List<int> positions, VELDETOCardCollection from, VELDETOCardCollection to, float delay)
        {
            List<VELDETOCard> moved = new List<VELDETOCard>();
            List<VELDETOCardCollection> origins = new List<VELDETOCardCollection>();
            for (int i = 0; i < cards.Count; ++i)
            {
                VELDETOCard card = cards[i];
                if (card == null || card.m_gap)
                {
                    continue;
                }
                VELDETOCardCollection origin = card.location();
                if (origin != null)
                {
                    origin.cardOut(card);
                }
                to.cardIn(card, positions[i]);
                card.locate(to);
                if (to.m_nullify)
                {
                    card.m_id = 0;
                }
                moved.Add(card);
                origins.Add(from != null ? from : origin);
            }
            to.onCardsIn();

            for (int i = 0; i < moved.Count; ++i)
            {
                ILGVCardDeck deck = origins[i] != null ? origins[i].m_view as ILGVCardDeck : null;
                if (moved[i].m_view == null && deck != null)
                {
                    origins[i].m_view.setDelay(delay);
                    deck.onDrawCard(moved[i]);
                }
            }

            // The cards that have views go over from each origin view as one set.
            ILGVCardCollection toView = to.m_view;
            Dictionary<ILGVCardCollection, VELDETOCardSet> groups = new Dictionary<ILGVCardCollection, VELDETOCardSet>();
            VELDETOCardSet unplaced = VELDETOCardSet.set();
            for (int i = 0; i < moved.Count; ++i)
            {
                VELDETOCard card = moved[i];
                ILGVCardCollection fromView = origins[i] != null ? origins[i].m_view : null;
                if (card.m_view == null)
                {
                    if (toView is ILGVCardDeck)
                    {
                        (toView as ILGVCardDeck).onReturnCard(card);
                    }
                    continue;
                }
                if (fromView == null)
                {
                    unplaced.cardAdd(card);
                    continue;
                }
                if (!groups.ContainsKey(fromView))
                {
                    groups[fromView] = VELDETOCardSet.set();
                }
                groups[fromView].cardAdd(card);
            }
            foreach (KeyValuePair<ILGVCardCollection, VELDETOCardSet> group in groups)
            {
                if (toView == null)
                {
                    foreach (VELDETOCard card in group.Value.cards())
                    {
                        group.Key.removeCard(card.m_view);
                    }
                    group.Key.displayCards(delay);
                    continue;
                }
                EVRONIACardSet.set(group.Value).move(group.Key, toView, delay);
            }
            if (toView != null && unplaced.cardCount() > 0)
            {
                EVRONIACardSet.set(unplaced).move(null, toView, delay);
            }
        }
    }
}
