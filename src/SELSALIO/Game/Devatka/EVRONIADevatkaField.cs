/*
 * Lays out the cards of a Devatka table field as columns of m_rows cards and controls their tint
 * and stacking. fieldD swaps the prefab's generic field component for this class and links it both
 * ways to the model field. displayCards rebuilds the list of card views, tints views that have no
 * model as placeholders in m_availCards, and hands the list to placeCards either at once or after
 * a scheduled delay. placeCards tweens each card into its slot, and arrange decides which cards
 * draw on top and which are shadowed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Game.Common;
using SELSALIO.Game.Common.Card;

namespace SELSALIO.Game.Devatka {
    public class EVRONIADevatkaField : EVRONIACardField {
        /// <summary>
        /// Static, so the names of delayed layout events stay distinct across all field instances.
        /// </summary>
        private static int g_fieldCtr1;

        public static EVRONIACardField fieldD(VELDETOCardField f, EVRONIAGame parent, string templateName) {
            GameObject obj = EVRONIACardSpriteStorage.current.FieldPrefab.instantiate();
            EVRONIADevatkaField field = obj.AddComponent<EVRONIADevatkaField>();
            // Destroy is deferred to the end of the frame, so the prefab's own EVRONIACardField is
            // still attached while this method runs.
            UnityEngine.Object.Destroy(obj.GetComponent<EVRONIACardField>());
            field.m_owner = parent;
            RectTransform template = parent.find<RectTransform>(templateName);
            obj.transform.SetParent(template, false);
            field.m_cardTemplate = template.transform.Find("card").GetComponent<RectTransform>();
            field.m_cardPrefab = EVRONIACardSpriteStorage.current.CardPrefab;
            field.m_model = f;
            f.m_view = field;
            // Resize type 1 lets the column step shrink to 1 pixel, and m_straight makes
            // placeCards turn every card upright.
            field.m_rows = f.m_rows;
            field.m_resizeType = 1;
            field.m_straight = true;
            field.m_availCards = new List<EVRONIACard>();
            // m_view is the template rectangle, and placeCards uses its size as the field area.
            field.m_view = template.GetComponent<RectTransform>();
            field.m_owner.m_fieldObjects.Add(field);
            // A model that already holds cards is shown at once rather than waiting for a later
            // display pass.
            if (f.cards().Count != 0)
                field.restore();
            return field;
        }

        public override List<EVRONIACard> placeCards(List<EVRONIACard> pieceArray) {
            // Entries are read column by column, m_rows per column. Entries left over after the
            // integer division are not placed, and fewer than m_rows entries means nothing is laid
            // out.
            int columns = pieceArray.Count / m_rows;
            if (columns < 1) {
                logMsg("no cards");
                return pieceArray;
            }
            // Treating the longer template side as height and the shorter as width gives the same
            // layout for portrait and landscape templates.
            int cardHeight = (int)Mathf.Max(m_cardTemplate.rect.width, m_cardTemplate.rect.height);
            int cardWidth = (int)Mathf.Min(m_cardTemplate.rect.width, m_cardTemplate.rect.height);
            bool callbackSet = false;
            int maxStep = cardWidth + 2;
            int minStep = cardWidth;
            if (m_resizeType == 1)
                minStep = 1;
            int fieldWidth = (int)m_view.rect.width;
            int fieldHeight = (int)m_view.rect.height;
            int originX = 0;
            int originY = 0;
            int perRow;
            // When all columns don't fit at the minimum step, perRow becomes the number that do.
            // With fieldWidth 300, cardWidth 60 and minStep 30 that is 240 / 30 + 1 = 9.
            if (fieldWidth < cardWidth + (columns - 1) * minStep)
                perRow = (int)Mathf.Floor((fieldWidth - cardWidth) / minStep) + 1;
            else
                perRow = columns;
            int stepX;
            if (perRow < 2) {
                stepX = minStep;
            }
            else {
                // The spare width is shared among the gaps and capped at maxStep. With fieldWidth
                // 500, cardWidth 60 and 10 columns, the step is 440 / 9 = 48, which is below the
                // cap of 62.
                stepX = (fieldWidth - cardWidth) / (perRow - 1);
                if (stepX > maxStep)
                    stepX = maxStep;
            }
            int remaining = columns;
            int stepY = 120;
            if (m_rows > 1) {
                // With resize type 1 the rows spread over the full height. Otherwise the row step
                // is clamped between 15 and 120.
                if (m_resizeType == 1)
                    stepY = (fieldHeight - cardHeight) / (m_rows - 1);
                else
                    stepY = Mathf.Max(Mathf.Min((fieldHeight - cardHeight) / (m_rows - 1), stepY), 15);
            }
            else {
                stepY = 0;
            }
            int index = 0;
            while (remaining > 0) {
                int inRow = Mathf.Min(perRow, remaining);
                // Starting half the group width left of the origin centers each group of up to
                // perRow columns on the field.
                int x = originX - stepX * (inRow - 1) / 2;
                while (inRow > 0) {
                    // The top row starts half the stack height above the origin, and each later
                    // row sits stepY lower, so rows are centered vertically. y restarts for every
                    // column.
                    int y = originY + (m_rows - 1) * stepY / 2;
                    for (int row = 0; row < m_rows; row++) {
                        EVRONIACard card = pieceArray[index];
                        // A null entry still uses up its slot, because index and y advance either
                        // way.
                        if (card != null) {
                            RectTransform rt = card.find<RectTransform>();
                            float duration = m_immediate ? 0f : card.m_animationDuration;
                            if (m_straight) {
                                // Only the first card that moves gets onArrange as its move-end
                                // callback, so one layout triggers one callback.
                                if (!callbackSet) {
                                    card.onMoveEnd = onArrange;
                                    callbackSet = true;
                                }
                                card.rotateTo(0f, duration, 0f, EVRONIATweenBase.Method.EaseInOut);
                                card.scaleTo(cardWidth / rt.rect.width, cardHeight / rt.rect.height, duration, 0f, EVRONIATweenBase.Method.EaseInOut);
                                card.moveTo(x, y, duration, 0f, EVRONIATweenBase.Method.EaseInOut);
                                card.alphaTo(1f, duration, 0f);
                            }
                            else if (card.transform.localPosition.x != x || card.transform.localPosition.y != y) {
                                if (!callbackSet) {
                                    card.onMoveEnd = onArrange;
                                    callbackSet = true;
                                }
                                if (!m_availCards.Contains(card)) {
                                    // Non-placeholder cards animate with a small random tilt
                                    // around zero. Placeholders in m_availCards snap at once to
                                    // the template's rotation.
                                    float angle = LGCommon.getRnd(0, 10) - 5;
                                    card.rotateTo(angle, duration, 0f, EVRONIATweenBase.Method.EaseInOut);
                                    card.scaleTo(cardWidth / rt.rect.width, cardHeight / rt.rect.height, duration, 0f, EVRONIATweenBase.Method.EaseInOut);
                                    card.moveTo(x, y, duration, 0f, EVRONIATweenBase.Method.EaseInOut);
                                    card.alphaTo(1f, duration, 0f);
                                }
                                else {
                                    card.rotateTo(m_rotationTemplate.rotation());
                                    card.scaleTo(cardWidth / rt.rect.width, cardHeight / rt.rect.height);
                                    card.moveTo(x, y);
                                    card.alphaTo(1f, 0f, 0f);
                                }
                            }
                            card.placed = true;
                        }
                        index++;
                        y -= stepY;
                    }
                    remaining--;
                    inRow--;
                    x += stepX;
                }
            }
            // Stacking is recomputed over all of m_cards once every position is set.
            arrange(m_cards);
            return pieceArray;
        }

        public override void displayCards(float delay) {
            List<EVRONIACard> cards = new List<EVRONIACard>();
            List<EVRONIACard> destroyed = new List<EVRONIACard>();
            // Placeholders from the previous pass are destroyed first. The destroyed list keeps
            // them from being collected again below.
            if (m_availCards.Count > 0) {
                foreach (EVRONIACard avail in m_availCards) {
                    if (!destroyed.Contains(avail)) {
                        avail.destroy();
                        destroyed.Add(avail);
                    }
                    else if (avail != null) {
                        avail.destroy();
                    }
                }
                m_availCards.Clear();
            }
            int i = 0;
            // Each model card gets one entry. A missing or null view becomes a null slot. A view
            // with no model becomes a placeholder: white in the first row of its column (i %
            // m_rows == 0), yellow in the other rows.
            for (; i < m_model.cards().Count; i++) {
                if (i >= m_cards.Count) {
                    cards.Add(null);
                    continue;
                }
                EVRONIACard card = m_cards[i] as EVRONIACard;
                if (card == null) {
                    cards.Add(null);
                }
                else if (card.m_model == null && !destroyed.Contains(card)) {
                    m_availCards.Add(card);
                    if (i % m_rows != 0) {
                        logMsg("yellow");
                        card.setYellow();
                    }
                    else {
                        logMsg("white");
                        card.setWhite();
                    }
                    cards.Add(card);
                }
                else {
                    cards.Add(card);
                }
            }
            // Views beyond the model's card count are kept only if they are placeholders, and each
            // one is followed by a null entry.
            for (; i < m_cards.Count; i++) {
                EVRONIACard card = m_cards[i] as EVRONIACard;
                if (card != null && card.m_model == null && !destroyed.Contains(card)) {
                    m_availCards.Add(card);
                    if (i % m_rows != 0) {
                        logMsg("yellow");
                        card.setYellow();
                    }
                    else {
                        logMsg("white");
                        card.setWhite();
                    }
                    cards.Add(card);
                    cards.Add(null);
                }
            }
            destroyed.Clear();
            // With a zero delay, the list is laid out immediately through Animate.
            if (delay == 0f) {
                LGEvent ev = LGEvent.lgEvent("", 0L, this, cards);
                Animate(ev);
                return;
            }
            // Otherwise a uniquely named event is registered and scheduled after the delay in
            // milliseconds, so 0.5 seconds becomes 500.
            g_fieldCtr1 = g_fieldCtr1 + 1;
            string name = "placeCardsField_" + g_fieldCtr1.ToString();
            eventSign(name, Animate1);
            eventSchedule(name, 1L, 0L, (long)(delay * 1000f), cards);
        }

        public void Animate1(LGEvent e) {
            if (e.m_name != "")
                eventUnsign(e.m_name, Animate);
            // Only cards that have a model are touched: each is marked not disclosed, and any that
            // is fully transparent fades in over one second. The list then goes to placeCards.
            List<EVRONIACard> cards = e.m_data as List<EVRONIACard>;
            for (int i = 0; i < cards.Count; i++) {
                EVRONIACard card = cards[i];
                if (card == null || card.m_model == null)
                    continue;
                card.disclosed = false;
                if (EVRONIARectTransformAlphaExtension.getAlpha(card.find<RectTransform>()) == 0f)
                    card.alphaTo(1f, 1f, 0f);
            }
            placeCards(cards);
        }

        /// <summary>
        /// Only the argument's count is checked; the loops read m_cards. Stacking applies only to
        /// 4-row layouts with 9, 10 or 13 columns.
        /// </summary>
        public override void arrange(List<ILGVCard> cards) {
            if (cards.Count == 0 || m_cards == null || m_cards.Count == 0)
                return;
            int columns = m_cards.Count / 4;
            if (columns != 9 && columns != 10 && columns != 13)
                return;
            // Each layout is split at a middle column. With 9 columns, lastColumn is 8 and
            // middleColumn is 3, so the right part covers columns 8 down to 4 and the left part
            // covers 0 to 3.
            int lastColumn = columns == 10 ? 9 : (columns == 9 ? 8 : 12);
            int middleColumn = columns == 10 ? 4 : (columns == 9 ? 3 : 6);
            // The right part is raised from the outer edge inward, so columns nearer the middle
            // end up on top. Within a column, index column*4+3-slot walks rows 3 down to 0. Null,
            // modelless and gap cards are skipped.
            for (int column = lastColumn; column > middleColumn; column--) {
                for (int slot = 0; slot < 4; slot++) {
                    EVRONIACard card = m_cards[column * 4 + 3 - slot] as EVRONIACard;
                    if (card == null || card.m_model == null || card.m_model.m_gap)
                        continue;
                    card.bringToFront();
                    // A right-part card is shadowed if it is in the last column or if the same row
                    // of the next column holds a view.
                    card.shadowed = column == lastColumn || m_cards[column * 4 + 7 - slot] != null;
                }
            }
            // The left part is raised from column 0 toward the middle, so the middle column draws
            // over everything raised before it.
            for (int column = 0; column <= middleColumn; column++) {
                for (int slot = 0; slot < 4; slot++) {
                    EVRONIACard card = m_cards[column * 4 + slot] as EVRONIACard;
                    if (card == null || card.m_model == null || card.m_model.m_gap)
                        continue;
                    card.bringToFront();
                    // A left-part card is shadowed if it is in column 0, or, outside the middle
                    // column, if the same row of the previous column holds a view.
                    card.shadowed = column == 0 || (column != middleColumn && m_cards[column * 4 - 4 + slot] != null);
                }
            }
        }
    }
}
