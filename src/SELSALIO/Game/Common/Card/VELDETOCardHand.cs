namespace SELSALIO.Game.Common.Card
{
    using SELSALIO.Common;

    /// <summary>
    /// A player's hand. Unless told not to, it keeps its cards sorted: by suit in the suits order
    /// (or, once a trump is set, in the order that puts the trump last), then by the values order.
    /// </summary>
    public class VELDETOCardHand : VELDETOCardCollection
    {
        public enum CardSort
        {
            CardSortNone = 0,
            CardSortSuit,
        }

        public CardSort m_sort = CardSort.CardSortSuit;
        public LGCardSuit m_trump;
        // Set when sorting changed the order of the cards.
        public bool m_change;

        public static VELDETOCardHand hand()
        {
            return new VELDETOCardHand();
        }

        public virtual void setTrump(LGCardSuit trump)
        {
            m_trump = trump;
            m_change = false;
            if (m_sort != CardSort.CardSortNone)
            {
                sortCards();
            }
            if (m_change && m_view != null)
            {
                m_view.restore();
            }
        }

        public virtual void sortCards()
        {
            int[] weights = suitWeights(m_trump);
            bool swapped;
            do
            {
                swapped = false;
                for (int i = 0; i < m_cards.Count - 1; i++)
                {
                    if (compare(m_cards[i], m_cards[i + 1], weights, (int)m_trump))
                    {
                        VELDETOCard card = m_cards[i];
                        m_cards[i] = m_cards[i + 1];
                        m_cards[i + 1] = card;
                        swapped = true;
                        m_change = true;
                    }
                }
            }
            while (swapped);
        }

        protected override void onCardsIn()
        {
            if (m_sort != CardSort.CardSortNone)
            {
                sortCards();
            }
        }

        /// <summary>
        /// True when first ranks above second: a trump above any other suit, then the higher suit
        /// weight (weights[suit - 1]), then the later value in the values order (the natural value
        /// without one), and equal ranks by id. Unknown cards never rank above another, so a bubble
        /// sort on it leaves them where they are. Durak's beat check orders the open attacks with it.
        /// </summary>
        public static bool compare(VELDETOCard first, VELDETOCard second, int[] weights, int trump)
        {
            if (first.m_id == 0 || second.m_id == 0 || first.m_id == second.m_id)
            {
                return false;
            }
            bool firstTrump = (int)first.m_suit == trump;
            if (firstTrump != ((int)second.m_suit == trump))
            {
                return firstTrump;
            }
            int firstSuit = suitWeight(first.m_suit, weights);
            int secondSuit = suitWeight(second.m_suit, weights);
            if (firstSuit != secondSuit)
            {
                return firstSuit > secondSuit;
            }
            int firstValue = valueRank(first.m_value);
            int secondValue = valueRank(second.m_value);
            if (firstValue != secondValue)
            {
                return firstValue > secondValue;
            }
            return first.m_id > second.m_id;
        }

        // Weight of each suit (index suit - 1): the suits order, or for a trump of the four suits
        // the order that alternates colours and ends with the trump.
        private static int[] suitWeights(LGCardSuit trump)
        {
            int[] weights = new int[] { 0, 1, 2, 3 };
            string order = VELDETOCard.suitsOrder();
            string[] suits = order != null ? order.Split(',') : new string[0];
            if (suits.Length == 4)
            {
                for (int i = 0; i < 4; i++)
                {
                    int suit = LGCommon.stringToInt(suits[i]);
                    if (suit >= 1 && suit <= 4)
                    {
                        weights[suit - 1] = i;
                    }
                }
            }
            int[] table = null;
            switch (trump)
            {
                case LGCardSuit.LGCardSuitSpades: table = new int[] { 3, 2, 4, 1 }; break;
                case LGCardSuit.LGCardSuitDiamonds: table = new int[] { 2, 4, 1, 3 }; break;
                case LGCardSuit.LGCardSuitClubs: table = new int[] { 4, 1, 3, 2 }; break;
                case LGCardSuit.LGCardSuitHearts: table = new int[] { 1, 3, 2, 4 }; break;
            }
            if (table != null)
            {
                for (int i = 0; i < 4; i++)
                {
                    weights[table[i] - 1] = i;
                }
            }
            return weights;
        }

        // Jokers and other suits past the four rank after them.
        private static int suitWeight(LGCardSuit suit, int[] weights)
        {
            int index = (int)suit - 1;
            return (index >= 0 && index < weights.Length) ? weights[index] : weights.Length + index;
        }

        // Index in the values order ("6,7,8,9,J,Q,K,10,A"); a value the order leaves out ranks
        // below the listed ones.
        private static int valueRank(LGCardValue value)
        {
            string order = VELDETOCard.valuesOrder();
            if (order == null)
            {
                return (int)value;
            }
            string label = VELDETOCard.valueLabel(value);
            string[] values = order.Split(',');
            for (int i = 0; i < values.Length; i++)
            {
                if (values[i].Trim() == label)
                {
                    return i;
                }
            }
            return -1;
        }
    }
}
