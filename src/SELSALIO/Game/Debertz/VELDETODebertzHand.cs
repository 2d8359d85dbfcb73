/*
 * Keeps a player's cards in display order for Debertz and remembers the trump suit. setTrump
 * stores the suit in m_debertzTrump and also passes it to the base hand. sortCards builds a rank
 * for each suit, from VELDETOCard.suitsOrder() or from a fixed table per trump suit. It then
 * bubble-sorts m_cards with compareDebertz, which orders by suit rank, then by position in
 * VELDETOCard.valuesOrder(), then by card id.
 */
using System;
using SELSALIO.Common;
using SELSALIO.Game.Common;
using SELSALIO.Game.Common.Card;

namespace SELSALIO.Game.Debertz {
    public class VELDETODebertzHand : VELDETOCardHand {

        /// <summary>
        /// Set by setTrump; compareDebertz tests the first card's suit against it, while sortCards
        /// reads the base m_trump.
        /// </summary>
        public LGCardSuit m_debertzTrump;
        
        public static VELDETODebertzHand handDebertz() {
            return new VELDETODebertzHand();
        }

        public static VELDETODebertzHand handDebertz(string cards) {
            VELDETODebertzHand hand = handDebertz();
            hand.fromString(cards);
            return hand;
        }

        public override void setTrump(LGCardSuit trump) {
            m_debertzTrump = trump;
            base.setTrump(trump);
        }
        
        public override void sortCards() {

            // A trump code outside 0 to 6 leaves the hand unsorted.
            if ((int) m_trump < 0 || (int) m_trump > 6) {
                return;
            }
            
            int[] trumps = new int[] {
                0, 0, 0, 0
            };
            // weights is indexed by one-based suit code minus one and holds that suit's sort
            // position; all zeros means every suit ties and only values decide.
            int[] weights = new int[] {
                0, 0, 0, 0
            };
            
            // The default suit order comes from VELDETOCard.suitsOrder(), used only when it lists
            // exactly four suits; each value is a one-based suit code.
            if (VELDETOCard.suitsOrder() != null) {
                string[] suits = VELDETOCard.suitsOrder().Split(',');
                if (suits.Length == 4) {
                    for (int i=0; i<4; i++) {
                        weights[LGCommon.stringToInt(suits[i]) - 1] = i;
                    }
                }
            }
            
            // Each table lists suit codes in the order they are laid out for that trump.
            switch (m_trump) {
                case LGCardSuit.LGCardSuitSpades:
                    trumps = new int[] { 3, 2, 4, 1 };
                    break;
                case LGCardSuit.LGCardSuitDiamonds:
                    trumps = new int[] { 2, 4, 1, 3 };
                    break;
                case LGCardSuit.LGCardSuitClubs:
                    trumps = new int[] { 4, 1, 3, 2 };
                    break;
                case LGCardSuit.LGCardSuitHearts:
                    trumps = new int[] { 1, 3, 2, 4 };
                    break;
            }

            // For a trump code from 1 to 4 the chosen table replaces the order. Example for
            // hearts, { 1, 3, 2, 4 }: suit code 1 gets position 0, code 3 position 1, code 2
            // position 2 and code 4 position 3.
            if ((int) m_trump > 0 && (int) m_trump < 5) {
                for (int i=0; i<4; i++) {
                    weights[trumps[i] - 1] = i;
                }
            }
            
            bool done;
            do {
                // compareDebertz returning true means the first card belongs after the second, so
                // it moves one place right. Passes repeat until one makes no move, and m_change
                // records that the order changed.
                done = false;

                for (int i = 0; i < m_cards.Count - 1; i++) {
                    if (compareDebertz(m_cards[i], m_cards[i + 1], weights, (int) m_trump)) {
                        VELDETOCard card = m_cards[i];
                        m_cards.RemoveAt(i);
                        m_cards.Insert(i + 1, card);

                        done = true;
                        m_change = true;
                    }
                }
            } while (done);
        }

        public bool compareDebertz(VELDETOCard first, VELDETOCard second, int[] weights, int trump) {
            // Cards with id 0 never move, and neither do two cards with the same id.
            if (first.m_id == 0 || second.m_id == 0) {
                return false;
            }
            
            if (first.m_id == second.m_id) {
                return false;
            }

            // Suit codes are one-based, so each code minus one indexes weights; the lower weight
            // sorts first.
            int firstValue = (int)first.m_suit - 1;
            int secondValue = (int)second.m_suit - 1;
            
            int firstSuit = weights[firstValue];
            int secondSuit = weights[secondValue];
            
            if (firstSuit > secondSuit) {
                return true;
            }

            if (secondSuit > firstSuit) {
                return false;
            }
            
            firstValue = (int)first.m_value;
            secondValue = (int)second.m_value;
            // When valuesOrder() is set, each value becomes its index in that comma list; a value
            // missing from the list keeps its raw number.
            if (VELDETOCard.valuesOrder() != null) {
                string[] values = VELDETOCard.valuesOrder().Split(',');
                
                for (int i=0; i<values.Length; i++) {
                    if (values[i] == firstValue.ToString()) {
                        firstValue = i;
                        break;
                    }
                }
                
                for (int i=0; i<values.Length; i++) {
                    if (values[i] == secondValue.ToString()) {
                        secondValue = i;
                        break;
                    }
                }
            }
            
            // Only when the first card is of m_debertzTrump are positions 3 and 4 raised by 10 for
            // both cards. Example: positions 4 and 7 become 14 and 7, so the card at position 4
            // goes after.
            if (first.m_suit == m_debertzTrump) {
                if (firstValue == 3 || firstValue == 4) {
                    firstValue += 10;
                }
                if (secondValue == 3 || secondValue == 4) {
                    secondValue += 10;
                }
            }

            if (firstValue > secondValue) {
                return true;
            }

            if (secondValue > firstValue) {
                return false;
            }

            // Equal values fall back to the id, and the larger id goes after.
            if (first.m_id > second.m_id) {
                return true;
            }
            return false;
        }
    }
}
