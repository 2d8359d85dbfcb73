namespace SELSALIO.Game.Common.Card
{
    using System.Collections.Generic;
    using SELSALIO.Common;

    /// <summary>
    /// The deck. m_deck lists the ids of a full deck of its size (the top count/4 values of each
    /// suit: 24 from the nine, 32 from the seven, 36 from the six, 52 all). The last card is the
    /// top one, so deals take cardAt(cardCount() - 1). A deck of a distributed game is shuffled by
    /// the server's random permutation (shuffleTry) and sent to every seat as a "ShuffleDeck" node
    /// of ids c0, c1, ..., which each seat deals from in the same way (fillFromNode).
    /// </summary>
    public class VELDETOCardDeck : VELDETOCardCollection
    {
        public List<int> m_deck = new List<int>();

        public static VELDETOCardDeck deck(int count)
        {
            VELDETOCardDeck deck = new VELDETOCardDeck();
            deck.setDeck(count);
            return deck;
        }

        protected void setDeck36()
        {
            setDeck(36);
        }

        private void setDeck(int count)
        {
            m_deck.Clear();
            int values = count / 4;
            for (int suit = 0; suit < 4; ++suit)
            {
                for (int value = 14 - values + 1; value <= 14; ++value)
                {
                    m_deck.Add(suit * VELDETOCard.piecesInSuit + value - 1);
                }
            }
        }

        /// <summary>
        /// The deck holds count cards whose faces are not known.
        /// </summary>
        public void fill(int count)
        {
            release();
            for (int i = 0; i < count; ++i)
            {
                put(VELDETOCard.card(0));
            }
            onShuffle();
        }

        /// <summary>
        /// The deck holds the cards of the node's c0, c1, ... in that order.
        /// </summary>
        public void fillFromNode(LGData data)
        {
            release();
            for (int i = 0; data != null && data.isAttr("c" + i.ToString()); ++i)
            {
                put(VELDETOCard.card(data.attrInt("c" + i.ToString())));
            }
            onShuffle();
        }

        /// <summary>
        /// Lays m_deck out in the order of the server's numbers ("5,0,3,...", a permutation of
        /// 0..n-1 or 1..n): card i is m_deck[number i mod n]. Gives the "ShuffleDeck" node when the
        /// numbers are such a permutation and shuffleCheck accepts the deal, else null (shuffle
        /// again).
        /// </summary>
        public LGData shuffleTry(string data)
        {
            int count = m_deck.Count;
            string[] words = data != null ? data.Split(new char[] { ',', ' ', ';' }, System.StringSplitOptions.RemoveEmptyEntries) : new string[0];
            if (count == 0 || words.Length != count)
            {
                logMsg("shuffleTry: " + words.Length.ToString() + " numbers for " + count.ToString() + " cards");
                return null;
            }
            LGData node = new LGData("ShuffleDeck");
            bool[] used = new bool[count];
            for (int i = 0; i < count; ++i)
            {
                int index = ((LGCommon.stringToInt(words[i]) % count) + count) % count;
                if (used[index])
                {
                    logMsg("shuffleTry: not a permutation: " + data);
                    return null;
                }
                used[index] = true;
                node.attrAddInt("c" + i.ToString(), m_deck[index]);
            }
            return shuffleCheck(node) ? node : null;
        }

        /// <summary>
        /// Whether a game accepts the deal of a shuffled deck; every deal is fine for a plain deck.
        /// </summary>
        public virtual bool shuffleCheck(LGData data)
        {
            return true;
        }

        private void put(VELDETOCard card)
        {
            m_cards.Add(card);
            card.locate(this);
        }

        private void onShuffle()
        {
            if (m_view is ILGVCardDeck)
            {
                (m_view as ILGVCardDeck).onShuffle();
            }
        }
    }
}
