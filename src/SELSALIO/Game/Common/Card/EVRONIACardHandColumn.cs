/*
 * Builds a hand view that lays out a hand's cards in one or more overlapping columns and animates
 * each card to its slot. The static hand() factory creates the view from a prefab and sizes it to
 * a named template. It links the view and the hand model to each other and applies optional
 * integer properties before any cards are restored. placeCards() then runs two passes over the
 * same list. The first sets the stacking order through the owner's bringSubviewToFront. The second
 * computes the step between cards and the per-column offsets from the template sizes and the flag
 * fields.
 */
using System;
using System.Collections.Generic;
using SELSALIO.Common;
using SELSALIO.Game.Common.Place;
using UnityEngine;
using UnityEngine.UI;

namespace SELSALIO.Game.Common.Card
{
    public class EVRONIACardHandColumn : EVRONIACardHand
    {
        /// <summary>
        /// Default column capacity that hand() copies into m_maxCardInColumn unless the props
        /// override it.
        /// </summary>
        public static int HandMaxCardsInColumn = 13;
        
        /// <summary>
        /// Bit flags for m_nextCardInColumnPosition, combined with | and tested with &amp;.
        /// placeCards only tests DOWN, which makes cards run from the top down, and UNDER, which
        /// reverses the stacking and inverts the cards; UP appears only in the default value.
        /// </summary>
        public static int NEXT_CARD_UP = 1;
        public static int NEXT_CARD_DOWN = 2;
        public static int NEXT_CARD_ABOVE = 4;
        public static int NEXT_CARD_UNDER = 8;
        /// <summary>
        /// These reuse the same bit values as the card flags but belong to m_nextColumnPosition, so
        /// the two sets must not be mixed in one field. placeCards only tests LEFT and ABOVE.
        /// </summary>
        public static int NEXT_COLUMN_LEFT = 1;
        public static int NEXT_COLUMN_RIGHT = 2;
        public static int NEXT_COLUMN_ABOVE = 4;
        public static int NEXT_COLUMN_UNDER = 8;
        
        public bool m_straight;
        public bool m_groupSuits;
        /// <summary>
        /// When positive, each column's start is shifted so that the column's span is centred on
        /// this offset along the column.
        /// </summary>
        public int m_centerOffset;
        /// <summary>
        /// Percentage of the card's long side that caps the step between cards; 0 selects the
        /// built-in cap of two thirds plus 3.
        /// </summary>
        public int m_maxOffset;
        /// <summary>
        /// Percentage of the card's long side that sets the minimum step; 0 selects a 3-unit
        /// minimum.
        /// </summary>
        public int m_minOffset;
        public int m_nextCardInColumnPosition;
        public int m_nextColumnPosition;
        public int m_maxCardInColumn;
        /// <summary>
        /// Used only when m_straight is set; otherwise each card gets a random tilt.
        /// </summary>
        public float m_cardAngleInDegrees;
        /// <summary>
        /// When set, placeCards raises the player place's parent object above the cards once they
        /// are laid out.
        /// </summary>
        public bool m_avatarTopmost;
        
        /// <summary>
        /// Instantiates the view under the template found by name near place, and scales it so that
        /// its rect matches the template's rect. Each direction is scaled separately, so a template
        /// twice as wide as the prefab doubles only the x scale.
        /// </summary>
        public static EVRONIACardHandColumn hand(VELDETOCardHand f, EVRONIAGame parent, EVRONIAGamePlace place, String templateName, Dictionary<String, int> props)
        {
            GameObject g = EVRONIACardSpriteStorage.current.HandLinePrefab.instantiate();
            RectTransform templateRect = place.findInParent<RectTransform>(templateName);
            g.transform.SetParent(templateRect, false);
    
            EVRONIACardHandColumn h = g.GetComponent<EVRONIACardHandColumn>();
            h.m_owner = parent;
            h.m_player = place;
            h.scaleTo(templateRect.rect.width / h.GetComponent<RectTransform>().rect.width,  templateRect.rect.height / h.GetComponent<RectTransform>().rect.height);
            // The template must have a child named "card"; its rect gives the card size used by
            // every layout.
            h.m_cardTemplate = templateRect.transform.Find("card").GetComponent<RectTransform>();
            h.m_cardPrefab = EVRONIACardSpriteStorage.current.CardPrefab;
            // The model and the view point at each other from here on.
            h.m_model = f;
            f.m_view = h;
    
            h.m_view = templateRect.GetComponent<RectTransform>();
            // Defaults are set before the props loop so that any prop can replace them.
            h.m_nextCardInColumnPosition = EVRONIACardHandColumn.NEXT_CARD_UP | EVRONIACardHandColumn.NEXT_CARD_UNDER;
            h.m_nextColumnPosition =       EVRONIACardHandColumn.NEXT_COLUMN_RIGHT | EVRONIACardHandColumn.NEXT_COLUMN_ABOVE; 
            h.m_maxCardInColumn = EVRONIACardHandColumn.HandMaxCardsInColumn;
            h.m_centerOffset = 0;
            
            // Keys must match the field names exactly, and unknown keys are ignored. Flags become
            // true for any value above 0. The angle arrives as an int, so only whole degrees can
            // be given.
            if (props != null)
            {
                foreach (String k in props.Keys)
                {
                    if (k == "m_groupSuits")
                    {
                        h.m_groupSuits = props[k] > 0;
                    }
                    else if (k == "m_straight")
                    {
                        h.m_straight = props[k] > 0;
                    }
                    else if (k == "m_centerOffset")
                    {
                        h.m_centerOffset = props[k];
                    }
                    else if (k == "m_minOffset")
                    {
                        h.m_minOffset = props[k];
                    }
                    else if (k == "m_maxOffset")
                    {
                        h.m_maxOffset = props[k];
                    }
                    else if (k == "m_nextCardInColumnPosition")
                    {
                        h.m_nextCardInColumnPosition = props[k];
                    }
                    else if (k == "m_nextColumnPosition")
                    {
                        h.m_nextColumnPosition = props[k];
                    }
                    else if (k == "m_maxCardInColumn")
                    {
                        h.m_maxCardInColumn = props[k];
                    } else if (k == "m_cardAngleInDegrees") 
                    {
                        h.m_cardAngleInDegrees = props[k];
                    } else if (k == "m_avatarTopmost")
                    {
                        h.m_avatarTopmost = props[k] > 0;
                    }
                }
            }
            // Restores only a model that already holds cards; an empty hand is left for later
            // placement.
            if (f.cards().Count != 0) {
                h.restore();
            }
            h.m_active = false;
            return h;
        }
        
        /// <summary>
        /// Returns the same list it receives. An empty list is only logged.
        /// </summary>
        public override List<EVRONIACard> placeCards(List<EVRONIACard> pieceArray)
        {
            int cardCount = pieceArray.Count;
            if (cardCount < 1) {
                logMsg("no cards");
                return pieceArray;
            }
            logMsg("bringSubviewToFront " + cardCount);
            int i;
            EVRONIACard card;
            // Walking backwards leaves card 0 on top of the stack.
            for (i = cardCount - 1; i > -1; i--)
            {
                card = pieceArray[i];
                m_owner.bringSubviewToFront(card);
            }
            // With UNDER, a forward pass is run again, so the last card ends up on top instead.
            if ((m_nextCardInColumnPosition & EVRONIACardHandColumn.NEXT_CARD_UNDER) > 0)
            {
                for (i = 0; i < cardCount; i++)
                {
                    card = pieceArray[i];
                    m_owner.bringSubviewToFront(card);
                }
            }
            if (cardCount > m_maxCardInColumn)
            {
                if ((m_nextColumnPosition & EVRONIACardHandColumn.NEXT_COLUMN_LEFT) > 0)
                {
                    for (i = m_maxCardInColumn - 1; i > -1; i--)
                    {
                        card = pieceArray[i];
                        m_owner.bringSubviewToFront(card);
                    }
                }
                // After the last card of each full column, that is when i+1 is a multiple of the
                // capacity, the next column's cards are raised from its end back to its start, so
                // each column's first card is on top. For example, with capacity 13 and 20 cards,
                // i=12 raises cards 19 down to 13. For every other i, j and k stay 0 and the inner
                // loop does nothing.
                if ((m_nextColumnPosition & EVRONIACardHandColumn.NEXT_COLUMN_ABOVE) > 0)
                {
                    for (i = 0; i < cardCount; i++)
                    {
                        int j = 0;
                        int k = 0;
                        if ((i + 1) % m_maxCardInColumn == 0)
                        {
                            j = i;
                            k = j + m_maxCardInColumn;
                            if (k >= cardCount)
                            {
                                k = cardCount - 1;
                            }
                        }
                        for (int l = k; l > j; l--)
                        {
                            card = pieceArray[l];
                            m_owner.bringSubviewToFront(card);
                        }
                    }
                }
            }

            // Sizes follow the template: w and h are its longer side and tw and hh its shorter
            // side, whatever its orientation.
            int th = (int)m_view.rect.height;
            int w = (int)Mathf.Max(m_cardTemplate.rect.width, m_cardTemplate.rect.height);
            int tw = (int)Mathf.Min(m_cardTemplate.rect.width, m_cardTemplate.rect.height);
            int h = w;
            int hh = tw;
            
            int dx = 0;
            // The first card starts half the spare height (th-h) below the centre. DOWN moves it
            // the same amount above the centre.
            int dy = -(th - h) / 2;
            if ((m_nextCardInColumnPosition & EVRONIACardHandColumn.NEXT_CARD_DOWN) > 0)
            {
                dy += th - h;
            }
            // Each new column shifts by half the card's short side: to the right by default, to
            // the left with COLUMN_LEFT, because positionX -= fw.
            int fw = (((m_nextColumnPosition & EVRONIACardHandColumn.NEXT_COLUMN_LEFT) > 0) ? 1 : -1) * hh / 2;
            int picturesInAColumn;
            // The step is computed for a full first column, or for all cards when they fit in one
            // column.
            if (cardCount > m_maxCardInColumn)
            {
                picturesInAColumn = m_maxCardInColumn;
            }
            else
            {
                picturesInAColumn = cardCount;
            }
            int delta;
            if (picturesInAColumn < 2)
            {
                delta = 0;
            }
            else
            {
                // Every change of suit adds one extra step, so the spare height is split into
                // (cards-1) normal gaps plus (suits-1) suit gaps. For example, th-h=400 with 10
                // cards in 3 suits gives 400/11=36.
                if (m_groupSuits)
                {
                    bool hasSpades = false;
                    bool hasHearts = false;
                    bool hasClubs = false;
                    bool hasDiamonds = false;
                    
                    int suitCount = 0;

                    foreach (EVRONIACard cl in pieceArray)
                    {
                        if (cl.m_model.m_suit == LGCardSuit.LGCardSuitClubs) {
                            hasClubs = true;
                        }
                        if (cl.m_model.m_suit == LGCardSuit.LGCardSuitSpades) {
                            hasSpades = true;
                        }
                        if (cl.m_model.m_suit == LGCardSuit.LGCardSuitHearts) {
                            hasHearts = true;
                        }
                        if (cl.m_model.m_suit == LGCardSuit.LGCardSuitDiamonds) {
                            hasDiamonds = true;
                        }
                    }
                    if (hasSpades)
                    {
                        suitCount++;
                    }
                    if (hasHearts)
                    {
                        suitCount++;
                    }
                    if (hasDiamonds)
                    {
                        suitCount++;
                    }
                    if (hasClubs)
                    {
                        suitCount++;
                    }
                    delta = (th - h) / (picturesInAColumn - 2 + suitCount);
                }
                else
                {
                    // For example, th-h=400 over 10 cards gives 400/9=44.
                    delta = (th - h) / (picturesInAColumn - 1);
                }

                int maxDif;
                if (m_maxOffset > 0)
                {
                    maxDif = h * m_maxOffset / 100;
                }
                else
                {
                    // For example, h=100 with no m_maxOffset caps the step at 100*2/3+3=69.
                    maxDif = h * 2 / 3 + 3;
                }
                if (delta > maxDif)
                {
                    delta = maxDif;
                }

                int minDif;
                if (m_minOffset > 0)
                {
                    minDif = h * m_minOffset / 100;
                }
                else
                {
                    minDif = 3;
                }
                if (delta < minDif)
                {
                    delta = minDif;
                }
            }

            int cardInStack = cardCount;
            int cardIndex = 0;
            int positionX = 0;
            int cardDelta = 0;
            // A negative step makes the cards run downward from the top start.
            if ((m_nextCardInColumnPosition & EVRONIACardHandColumn.NEXT_CARD_DOWN) > 0)
            {
                delta *= -1;
            }
            // The outer loop handles one column at a time until every card has a slot.
            while (cardInStack > 0)
            {
                cardDelta = 0;
                if (m_centerOffset > 0)
                {
                    // For example, centre 250, step 44, 10 cards and w=100 gives
                    // 250-(44*9+100)/2=2. A negative result is clamped to 0.
                    cardDelta = m_centerOffset - (delta * (Mathf.Min(picturesInAColumn, cardInStack) - 1) + w) / 2;
                    if (cardDelta < 0)
                    {
                        cardDelta = 0;
                    }
                }
                
                int j = 0;
                while(j < picturesInAColumn) {
                    EVRONIACard c = pieceArray[cardIndex];
                    // The suit gap compares each card with the one before it in the list,
                    // including across a column break, so the list should already be ordered by
                    // suit.
                    if (m_groupSuits && cardIndex > 0)
                    {
                        EVRONIACard prev = pieceArray[cardIndex - 1];
                        if (c.m_model.m_suit != prev.m_model.m_suit)
                        {
                            cardDelta += delta;
                        }
                    }
                    cardIndex++;
                    // Frozen cards keep their current transform but still use up a slot.
                    if (!c.freezed)
                    {
                        RectTransform t = c.find<RectTransform>();

                        // A card already at its target only gets its scale and alpha refreshed,
                        // which avoids re-running the rotation and move tweens.
                        if (c.transform.localPosition.x == dx + positionX && c.transform.localPosition.y == dy + cardDelta)
                        {
                            // The scale makes the card's own rect match the template's short by
                            // long size.
                            c.scaleTo(tw/t.rect.width,  w/t.rect.height, m_immediate ? 0.0f : c.m_animationDuration, 0.0f, EVRONIATweenBase.Method.EaseInOut);
                            c.alphaTo(1f, m_immediate ? 0.0f : c.m_animationDuration, 0.0f);
                        } else {
                            if (m_straight)
                            {
                                // The rotation always uses the animation duration, even when
                                // m_immediate is set.
                                c.rotateTo(m_cardAngleInDegrees, c.m_animationDuration, 0.0f, EVRONIATweenBase.Method.EaseInOut);
                                c.scaleTo(tw/t.rect.width,  w/t.rect.height, m_immediate ? 0.0f : c.m_animationDuration, 0.0f, EVRONIATweenBase.Method.EaseInOut);
                                c.moveTo(dx + positionX, dy + cardDelta, m_immediate ? 0.0f : c.m_animationDuration, 0.0f, EVRONIATweenBase.Method.EaseInOut);
                                c.alphaTo(1f, m_immediate ? 0.0f : c.m_animationDuration, 0.0f); 
                            } else
                            {
                                // A random tilt from LGCommon.getRnd(0, 5) gives unstraight hands
                                // an uneven look.
                                float rot = LGCommon.getRnd(0, 5);
                                c.rotateTo(rot, c.m_animationDuration, 0.0f, EVRONIATweenBase.Method.EaseInOut);
                                c.scaleTo(tw/t.rect.width,  w/t.rect.height, m_immediate ? 0.0f : c.m_animationDuration, 0.0f, EVRONIATweenBase.Method.EaseInOut);
                                c.moveTo(dx + positionX, dy + cardDelta, m_immediate ? 0.0f : c.m_animationDuration, 0.0f, EVRONIATweenBase.Method.EaseInOut);
                                c.alphaTo(1f, m_immediate ? 0.0f : c.m_animationDuration, 0.0f);
                            }
                        }
                        c.placed = true;
                        // Cards are inverted here and never set back to upright within this
                        // method.
                        if ((m_nextCardInColumnPosition & EVRONIACardHandColumn.NEXT_CARD_UNDER) > 0)
                        {
                            c.setInverted(true);
                        }
                    }

                    j++;
                    cardInStack--;
                    cardDelta += delta;
                }

                positionX -= fw;

                // Once fewer cards remain than a full column, the last column holds only those
                // cards.
                if (picturesInAColumn > cardInStack)
                {
                    picturesInAColumn = cardInStack;
                }

            }

            // This runs after every card is raised, so the avatar ends up above the whole hand.
            if (m_avatarTopmost)
            {
                m_owner.bringSubviewToFront(m_player.transform.parent.gameObject);
            }

            return pieceArray;
        }
    }
}
