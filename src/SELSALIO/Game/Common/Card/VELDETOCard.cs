namespace SELSALIO.Game.Common.Card
{
    using System.Collections.Generic;
    using SELSALIO.Common;

    /// <summary>
    /// One card. Ids run 1..52 in blocks of 13 per suit (spades, clubs, diamonds, hearts), each
    /// block from 2 up to the ace: suit = (id-1)/13+1, value = (id-1)%13+2. 53 and 54 fall in the
    /// joker block. Id 0 is a card whose face is not known; a gap only keeps a slot.
    /// </summary>
    public class VELDETOCard : VELDETOActiveObject
    {
        public const int piecesInSuit = 13;

        // Comma lists set by the games: suit codes ("3,2,4,1") and value labels ("6,7,8,9,J,Q,K,10,A").
        private static string s_suitsOrder;
        private static string s_valuesOrder;

        public LGCardSuit m_suit;
        public LGCardValue m_value;
        public bool m_gap;
        public ILGVCard m_view;

        protected VELDETOCardCollection m_location;

        public static VELDETOCard card(int id)
        {
            VELDETOCard card = new VELDETOCard();
            card.m_id = id;
            return card;
        }

        public static VELDETOCard gap()
        {
            VELDETOCard card = new VELDETOCard();
            card.m_gap = true;
            return card;
        }

        /// <summary>
        /// New cards for a comma list of ids, e.g. "1,14,27"; null or "" gives none.
        /// </summary>
        public static List<VELDETOCard> cards(string ids)
        {
            List<VELDETOCard> list = new List<VELDETOCard>();
            if (string.IsNullOrEmpty(ids))
            {
                return list;
            }
            foreach (string word in ids.Split(','))
            {
                list.Add(card(LGCommon.stringToInt(word)));
            }
            return list;
        }

        public static void setSuitsOrder(string order)
        {
            s_suitsOrder = order;
        }

        public static string suitsOrder()
        {
            return s_suitsOrder;
        }

        public static void setValuesOrder(string order)
        {
            s_valuesOrder = order;
        }

        public static string valuesOrder()
        {
            return s_valuesOrder;
        }

        /// <summary>
        /// The label of a value as the values order writes it: 2..10, J, Q, K, A.
        /// </summary>
        internal static string valueLabel(LGCardValue value)
        {
            switch (value)
            {
                case LGCardValue.LGCardValueJ: return "J";
                case LGCardValue.LGCardValueQ: return "Q";
                case LGCardValue.LGCardValueK: return "K";
                case LGCardValue.LGCardValueA: return "A";
            }
            return ((int)value).ToString();
        }

        // Suit and value follow every change of the id.
        protected override void onIndexChange()
        {
            int id = m_id;
            if (id <= 0)
            {
                m_suit = LGCardSuit.LGCardSuitNone;
                m_value = 0;
                return;
            }
            m_suit = (LGCardSuit)((id - 1) / piecesInSuit + 1);
            m_value = (LGCardValue)((id - 1) % piecesInSuit + 2);
        }

        /// <summary>
        /// The collection that holds this card, or null for a card that was never moved.
        /// </summary>
        public VELDETOCardCollection location()
        {
            return m_location;
        }

        internal void locate(VELDETOCardCollection location)
        {
            m_location = location;
        }

        public void move(VELDETOCardCollection to)
        {
            move(null, to, -1, 0);
        }

        public void move(VELDETOCardCollection to, int pos)
        {
            move(null, to, pos, 0);
        }

        public void move(VELDETOCardCollection to, float delay)
        {
            move(null, to, -1, delay);
        }

        public void move(VELDETOCardCollection to, int pos, float delay)
        {
            move(null, to, pos, delay);
        }

        public void move(VELDETOCardCollection from, VELDETOCardCollection to)
        {
            move(from, to, -1, 0);
        }

        public void move(VELDETOCardCollection from, VELDETOCardCollection to, int pos)
        {
            move(from, to, pos, 0);
        }

        public void move(VELDETOCardCollection from, VELDETOCardCollection to, float delay)
        {
            move(from, to, -1, delay);
        }

        /// <summary>
        /// Takes the card out of its collection and puts it into to, at pos or (pos &lt; 0) at the
        /// end. from names where the card comes from on screen when it differs from its location,
        /// e.g. a new card dealt out of the deck.
        /// </summary>
        public void move(VELDETOCardCollection from, VELDETOCardCollection to, int pos, float delay)
        {
            VELDETOCardCollection.transfer(new List<VELDETOCard> { this }, new List<int> { pos }, from, to, delay);
        }
    }
}
