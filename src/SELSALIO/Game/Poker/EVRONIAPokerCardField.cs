/*
 * Lays out poker cards inside a field view as centered columns, one column for each group of
 * m_rows cards. fieldPoker builds the component on the shared field prefab and links it to the
 * VELDETOCardField model both ways. It then registers the field with the owning game and restores
 * any cards the model already holds. placeCards works out card size, column spacing and row
 * spacing from the card template and the field rect, then tweens each card to its slot.
 * cardsPropertyHighlighted sets the highlight flag on the cards chosen by a card set.
 */
using System.Collections.Generic;
using UnityEngine;

using System;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Game;
using SELSALIO.Game.Common;
using SELSALIO.Game.Common.Card;
using SELSALIO.Game.Poker;
using SELSALIO.Game.Poker.Convention;
using UnityEngine.UI;

namespace SELSALIO.Game.Poker
{
	public class EVRONIAPokerCardField : EVRONIACardField
    {
        /// <summary>
        /// Added to the short card side to get the largest column step; a negative value makes
        /// neighbouring cards overlap. Example: 60-wide cards with -16 are at most 44 apart.
        /// </summary>
        public int      m_maxGap = -16;

        /// <summary>
        /// Builds the poker field on the shared field prefab. The prefab's own EVRONIACardField is
        /// destroyed before this subclass is added, so only one field component ends up on it.
        /// </summary>
        public static EVRONIAPokerCardField fieldPoker(VELDETOCardField f, EVRONIAGame parent, string templateName, int resizeType = 1)
        {
            // object itself

            GameObject go = EVRONIACardSpriteStorage.current.FieldPrefab.instantiate();

            // Unity's Destroy is deferred to the end of the frame, so the old component still
            // exists until then.
            EVRONIACardField old_card_field =
                go.GetComponent<EVRONIACardField>();
            if (old_card_field != null)
            {
                GameObject.Destroy(old_card_field);
            }

            go.AddComponent<EVRONIAPokerCardField>();

            EVRONIAPokerCardField card_field =
                go.GetComponent<EVRONIAPokerCardField>();
            card_field.m_owner = parent;
            // A straight field makes placeCards animate every card back to zero rotation on each
            // call.
            card_field.m_straight = true;

            // view init

            RectTransform template =
                parent.find<RectTransform>(templateName);
            go.transform.SetParent(template, false);

            // The template must have a child named "card", and its rect sets the card size in
            // placeCards.
            card_field.m_cardTemplate =
               template.transform.Find("card").GetComponent<RectTransform>();
            card_field.m_cardPrefab =
                EVRONIACardSpriteStorage.current.CardPrefab;

            // model init

            card_field.m_model = f;
            // The model and the view point to each other.
            f.m_view = card_field;

            card_field.m_rows = f.m_rows;
            card_field.m_resizeType = resizeType;
                        
            // local init

            card_field.m_availCards = new List<EVRONIACard>();
            // m_view is the template's RectTransform, not the new object's, and placeCards takes
            // the available width and height from it.
            card_field.m_view = template.GetComponent<RectTransform>();

            // field registry
            card_field.m_owner.m_fieldObjects.Add(card_field);

            // restore if needed
            if (f.cards().Count != 0)
            {
                // Views are rebuilt only when the model already holds cards.
                card_field.restore();
            }

            return card_field;
        }

        /// <summary>
        /// Cards are taken column by column: index i goes to column i / m_rows and row i % m_rows.
        /// Only cards_count_per_row * m_rows entries are placed, so with 7 cards and 2 rows the
        /// last card is left untouched. Returns the same list.
        /// </summary>
        public override List<EVRONIACard> placeCards(List<EVRONIACard> pieceArray)
        {
            int cards_count_per_row = pieceArray.Count/m_rows;

            logMsg("!!! EVRONIAPokerCardField::placeCards pieceArray.Count=" + pieceArray.Count);

            // check if no cards
            if (cards_count_per_row < 1)
            {
                logMsg("no cards");
                return pieceArray;
            }

            int x0, y0;
            int x, y;
            int x_step, y_step;
            int x_visible;
            bool is_sender_not_set = false;

            // x holds the longer side and y the shorter, so the layout is the same whether the
            // template is upright or turned.
            Vector2 card_size = new Vector2(
                Mathf.Max(
                    m_cardTemplate.rect.width,
                    m_cardTemplate.rect.height
                ),
                Mathf.Min(
                    m_cardTemplate.rect.width,
                    m_cardTemplate.rect.height
                )
            );

            // size_x is the short side (card width) and size_y is the long side (card height).
            int size_x = (int)card_size.y;
            int size_y = (int)card_size.x;
            int delta_x = size_x + m_maxGap;
            int delta_x_max = delta_x;
            // delta_y is the spacing used to test how many columns fit; with m_resizeType 1 it is
            // 1, so columns can squeeze down to one unit apart before any wrap.
            int delta_y = size_x;

            if (m_resizeType == 1)
            {
                delta_y = 1;
            }

            int full_x = (int)m_view.rect.width;
            int full_y = (int)m_view.rect.height;

            // x, y - center position
            x0 = 0; y0 = 0;

            // min size (x, y), avail size (x_max, y_max)
            if (full_x < (size_x + (cards_count_per_row - 1) * delta_y))
            {
                x_visible = Mathf.Max((int)Mathf.Floor(
                    (full_x - size_x) / delta_y
                ) + 1, 1);
            }
            else
            {
                x_visible = cards_count_per_row;
            }

            if (x_visible < 2)
            {
                x_step = delta_y;
            }
            else
            {
                // Spreads the visible columns over the free width, but never wider than
                // delta_x_max. Continuing the example: (300 - 60) / 4 = 60 is capped to 44.
                x_step = (full_x - size_x)/(x_visible - 1);

                if (x_step > delta_x_max)
                {
                    x_step = delta_x_max;
                }
            }

            int col = cards_count_per_row;

            const int y_step_max = 120;

            // The row step is the free height split between the rows, kept between 15 and 120; a
            // single row gets no vertical offset.
            if (m_rows > 1)
            {
                if (m_resizeType == 1)
                {
                    y_step = Mathf.Max(
                        Mathf.Min((full_y - size_y)/(m_rows - 1), y_step_max),
                        15
                    );
                }
                else
                {
                    y_step = Mathf.Max(
                        Mathf.Min((full_y - size_y)/(m_rows - 1), y_step_max),
                        15
                    );
                }
            }
            else
            {
                y_step = 0;
            }

            int ii = 0;
            //
            while (col > 0)
            {
                // When there are more columns than x_visible, the next group restarts at the same
                // centered x, so later groups lie over earlier ones.
                int cols = Mathf.Min(x_visible, col);
                // Centers the group on x0. Example: 5 columns 44 apart start at -88 and end at 88.
                x = x0 - x_step * (Mathf.Min(x_visible, col) - 1) / 2;

                //
                while (cols > 0)
                {
                    // Rows start above the center and step down, so row 0 is the top.
                    y = y0 + (m_rows - 1) * y_step / 2;
                    //
                    for (int row_i = 0; row_i < m_rows; row_i++)
                    {
                        // Null entries keep their slot, and ii still advances.
                        if (pieceArray[ii] != null)
                        {
                            EVRONIACard piece = pieceArray[ii];
                            RectTransform piece_template = piece.find<RectTransform>();

                            // A straight field re-tweens every card on each call; otherwise only
                            // cards whose local position differs from the slot are touched.
                            if (m_straight)
                            {
                                // onArrange is attached only to the first non-null card placed in
                                // this call.
                                if (!is_sender_not_set)
                                {
                                    piece.onMoveEnd = onArrange;
                                    is_sender_not_set = true;
                                }

                                // With m_immediate set, each tween gets a zero duration.
                                piece.rotateTo(
                                    0,
                                    m_immediate ? 0 : piece.m_animationDuration,
                                    0, EVRONIATweenBase.Method.EaseInOut
                                );

                                piece.scaleTo(
                                   size_x / piece_template.rect.width,
                                   size_y / piece_template.rect.height,
                                    m_immediate ? 0 : piece.m_animationDuration,
                                    0, EVRONIATweenBase.Method.EaseInOut
                                );

                                piece.moveTo(
                                    x, y,
                                    m_immediate ? 0 : piece.m_animationDuration,
                                    0, EVRONIATweenBase.Method.EaseInOut
                                );

                                piece.alphaTo(
                                    1,
                                    m_immediate ? 0 : piece.m_animationDuration,
                                    0
                                );

                            }
                            else
                            if (
                                (
                                    piece.transform.localPosition.x != x
                                    || piece.transform.localPosition.y != y
                                )
                            )
                            {
                                // new card or visible changed

                                if (!m_availCards.Contains(piece))
                                {
                                    if (!is_sender_not_set)
                                    {
                                        piece.onMoveEnd = onArrange;
                                        is_sender_not_set = true;
                                    }

                                    // A card new to m_availCards gets a tilt of getRnd(0, 10)
                                    // minus 5 and animates in.
                                    float rot = LGCommon.getRnd(0, 10) - 5;

                                    piece.rotateTo(
                                        rot,
                                        m_immediate ? 0 : piece.m_animationDuration,
                                        0, EVRONIATweenBase.Method.EaseInOut
                                    );

                                    piece.scaleTo(
                                        size_x / piece_template.rect.width,
                                        size_y / piece_template.rect.height,
                                        m_immediate ? 0 : piece.m_animationDuration,
                                        0, EVRONIATweenBase.Method.EaseInOut
                                    );

                                    piece.moveTo(
                                        x, y,
                                        m_immediate ? 0 : piece.m_animationDuration,
                                        0, EVRONIATweenBase.Method.EaseInOut
                                    );

                                    piece.alphaTo(
                                        1,
                                        m_immediate ? 0 : piece.m_animationDuration,
                                        0
                                    );

                                    // places in field for animated cards on top
                                    m_owner.bringSubviewToFront(piece);

                                }
                                else
                                {
                                    // A known card that moved is applied without duration values
                                    // and rotated to m_rotationTemplate.
                                    if (!is_sender_not_set)
                                    {
                                        piece.onMoveEnd = onArrange;
                                        is_sender_not_set = true;
                                    }

                                    piece.rotateTo(m_rotationTemplate.rotation());

                                    piece.scaleTo(
                                       size_x / piece_template.rect.width,
                                       size_y / piece_template.rect.height
                                    );

                                    piece.moveTo(x, y);

                                    piece.alphaTo(1, 0, 0);

                                    // places in field for animated cards on top
                                    m_owner.bringSubviewToFront(piece);

                                }
                            }//card

                            // Set for every non-null card in range, whichever branch ran.
                            piece.placed = true;

                        }//not empty card
                        //
                        ii++;

                        y -= y_step;
                    }//rows

                    col--;
                    cols--;

                    x += x_step;


                }//visible cols

            }//all cols
            //

            return pieceArray;

        }

        /// <summary>
        /// A null set highlights or unhighlights every card through the single-argument overload.
        /// </summary>
        public override void cardsPropertyHighlighted(VELDETOCardSet cards, bool highlighted, bool modify)
        {
            if (cards == null)
            {
                cardsPropertyHighlighted(highlighted);
                return;
            }

            // modify rewrites every card: set members get the given value, all other cards the
            // opposite, and gap cards are skipped. Example: highlighted true over a five-card
            // field with two set members lights those two and unlights the other three.
            if (modify)
            {
                foreach (EVRONIACard card in m_cards)
                {
                    if (card == null) continue;
                    if (card.m_model  == null) continue;

                    if (card.m_model.m_gap) continue;

                    if (cards.cards().Contains(card.m_model))
                    {
                        card.highlighted = highlighted;
                        card.bringToFront();
                    }
                    else
                    {
                        card.highlighted = !highlighted;
                    }

                }//iter m_cards

            }
            else
            {
                // Without modify, only set members that are on this field change; every other card
                // keeps its state.
                foreach (VELDETOCard c in cards.cards())
                {
                    if (m_cards.Contains(c.m_view))
                    {
                        EVRONIACard card = c.m_view as EVRONIACard;
                        card.highlighted = highlighted;

                        // Highlighted cards are raised above their neighbours.
                        card.bringToFront();
                    }

                }//iter cards

            }

        }//cards_property_highlighted

	}
}
