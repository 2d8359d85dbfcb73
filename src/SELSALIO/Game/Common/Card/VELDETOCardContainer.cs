/*
 * Holds an ordered list of cards where empty slots are kept as gap cards, so positions stay fixed
 * when a card is placed past the end. Lookups by index, first or last hide gaps and return null
 * for them. The count, position, text and removal methods all work on the same list. Cards
 * round-trip as comma-separated ids: toString writes only the ids of non-gap cards, and fromString
 * appends one card per id to whatever the container already holds.
 */
namespace SELSALIO.Game.Common.Card
{
    using System;
    using System.Collections.Generic;

    public class VELDETOCardContainer : VELDETOGameObject
    {
        /// <summary>
        /// Ordered slots that may hold gap cards inserted by cardSet, so the list size can exceed
        /// the number of real cards.
        /// </summary>
        protected List<VELDETOCard> m_cards;
        public VELDETOCardContainer()
        {
            m_cards = new List<VELDETOCard>();
        }

        //---------------------------------------------------------
        public static VELDETOCardContainer container()
        {
            return new VELDETOCardContainer();
        }

        public static VELDETOCardContainer container(string cards)
        {
            VELDETOCardContainer container = new VELDETOCardContainer();
            container.fromString(cards);
            return container;
        }

        //-------------------------------------------------------------
        public virtual int cardCount()
        {
            // Gap slots are counted too; cardCountNoGap counts real cards only.
            return m_cards.Count;
        }

        public virtual int cardCountNoGap()
        {
            int count = 0;
            foreach (VELDETOCard card in m_cards)
            {
                if (card.m_gap == false)
                {
                    ++count;
                }
            }
            return count;
        }

        public virtual VELDETOCard cardAt(int i)
        {
            // An out-of-range index is logged and gives null instead of throwing; a gap or null
            // slot also gives null, so the result alone can't tell these cases apart.
            if (i < 0 || m_cards.Count <= i)
            {
                logMsg("!ERROR! cardAt index out of bounds" + i.ToString() + " " + m_cards.Count.ToString());
                return null;
            }
            VELDETOCard card = m_cards[i];
            if (card == null)
            {
                return null;
            }
            if (card.m_gap)
            {
                return null;
            }
            return card;
        }

        public virtual VELDETOCard cardFirst()
        {
            if (m_cards.Count == 0)
            {
                logMsg("!ERROR! cardFirst index out of bounds");
                return null;
            }
            VELDETOCard card = m_cards[0];
            if (card == null)
            {
                return null;
            }
            if (card.m_gap)
            {
                return null;
            }
            return card;
        }

        public virtual VELDETOCard cardLast()
        {
            if (m_cards.Count == 0)
            {
                logMsg("!ERROR! cardLast index out of bounds");
                return null;
            }
            VELDETOCard card = m_cards[m_cards.Count - 1];
            if (card == null)
            {
                return null;
            }
            if (card.m_gap)
            {
                return null;
            }
            return card;
        }

        public virtual int cardPos(VELDETOCard card)
        {
            // Gaps count as positions here, and a card that isn't held gives -1.
            return m_cards.IndexOf(card);
        }

        public virtual void cardAdd(VELDETOCard card)
        {
            m_cards.Add(card);
        }

        public virtual void cardDel(VELDETOCard card)
        {
            m_cards.Remove(card);
        }

        public virtual void cardSet(VELDETOCard card, int pos)
        {
            // A position equal to the count appends directly, a position past the end is padded
            // with gaps first, and one below the count overwrites that slot. For example, with 2
            // cards and pos 4, gaps go into slots 2 and 3 and the card lands at 4.
            if (pos == m_cards.Count)
            {
                m_cards.Add(card);
                return;
            }
            if (pos >= m_cards.Count)
            {
                while (pos > m_cards.Count)
                {
                    m_cards.Add(VELDETOCard.gap());
                }
                m_cards.Add(card);
                return;
            }
            m_cards[pos] = card;
        }

        public List<VELDETOCard> cards()
        {
            // Returns the live list, so changes the caller makes affect this container.
            return m_cards;
        }

        public string toString()
        {
            string cards = "";
            foreach (VELDETOCard card in m_cards)
            {
                if (card.m_gap == false)
                {
                    // Checks the text built so far instead of the loop index, so leading gaps add
                    // no stray comma; gap, 7, 9 gives "7,9".
                    if(cards.Length > 0)
                    {
                        cards += "," + card.m_id.ToString();
                    }
                    else
                    {
                        cards += card.m_id.ToString();
                    }
                }
            }
            return cards;
        }

        public VELDETOCardContainer fromString(string cards)
        {
            // A null string adds nothing, and existing cards are kept because each id is appended
            // through the overridable cardAdd.
            string[] words = cards != null ? cards.Split(',') : new string[0];
            foreach (string word in words)
            {
                VELDETOCard card = VELDETOCard.card(SELSALIO.Common.LGCommon.stringToInt(word));
                this.cardAdd(card);
            }
            return this;
        }
    }
}
