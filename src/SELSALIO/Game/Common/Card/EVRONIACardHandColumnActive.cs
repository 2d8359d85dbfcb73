/*
 * Extends the column hand with touch handling, so a player can pick a card, step through a column
 * by sliding vertically, swipe it or drag it onto a target. handActive() builds the view,
 * registers it with the game's active objects and creates a swipe recognizer that is fed every raw
 * touch. The raw touch methods forward events to the touched card. The per-card overloads keep the
 * shared selection state in m_currentCard, m_interfaceState, m_correct and the saved positions,
 * and report results through the owner's onSwipe, onClick and onDrag. placeCards splits the cards
 * into m_row1 and m_row2 before the base layout runs; vertical stepping between neighbouring cards
 * uses these lists.
 */
using System;
using System.Collections.Generic;
using SELSALIO.Common;
using SELSALIO.Game.Common.Place;
using UnityEngine;
using UnityEngine.UI;

namespace SELSALIO.Game.Common.Card
{
    public class EVRONIACardHandColumnActive : EVRONIACardHandColumn
    {
        /// <summary>
        /// When set, a sideways move drags the card toward the targets in m_availCards, unless
        /// setAvailablePlaces reported that a swipe applies.
        /// </summary>
        public bool m_swiping;
        public bool m_dragging;
        
        private EVRONIASvipeGestureRecognizer m_recognizer;
        /// <summary>
        /// Drop targets checked while dragging. Null entries are skipped, and the list is emptied
        /// whenever a touch ends or is cancelled.
        /// </summary>
        public List<EVRONIACard> m_availCards;
        
        /// <summary>
        /// The card under the finger; null when nothing is selected.
        /// </summary>
        protected EVRONIACard m_currentCard;
        /// <summary>
        /// The card's position when the touch began; the drag offsets and the snap-back after a
        /// release are measured from it.
        /// </summary>
        protected Vector2 m_currentOld;
        /// <summary>
        /// The touch point when the touch began, already multiplied by the application scale.
        /// </summary>
        protected Vector2 m_targetOld;
        /// <summary>
        /// True while the dragged card is snapped onto a target; m_correctPlace then holds that
        /// target's m_index.
        /// </summary>
        protected bool m_correct;
        protected int m_correctPlace;
        protected bool m_currentIsSelected;
        protected bool m_willSwipe;
        /// <summary>
        /// 0 means idle, 1 means a card is pressed and no direction has been chosen, and 2 means
        /// the touch has moved sideways into a swipe or drag.
        /// </summary>
        protected int m_interfaceState;
        /// <summary>
        /// Set only while touchesMoved re-picks the same card, so that its end and begin skip the
        /// scale tweens.
        /// </summary>
        protected bool m_scale;

        /// <summary>
        /// m_row1 holds the first m_maxCardInColumn cards and m_row2 holds all cards after them.
        /// </summary>
        protected List<EVRONIACard> m_row1;
        protected List<EVRONIACard> m_row2;
        
        /// <summary>
        /// Differs from hand(): the template is looked up through the game rather than the place,
        /// the view is not scaled to it, and the default columns grow right and under.
        /// </summary>
        public static EVRONIACardHandColumnActive handActive(VELDETOCardHand f, EVRONIAGame parent, EVRONIAGamePlace place, String templateName, Dictionary<String, int> props)
        {
            GameObject g = EVRONIACardSpriteStorage.current.HandColumnActivePrefab.instantiate();
            EVRONIACardHandColumnActive h = g.GetComponent<EVRONIACardHandColumnActive>();
            h.m_owner = parent;
            h.m_player = place;

            RectTransform templateRect = parent.find<RectTransform>(templateName);
            g.transform.SetParent(templateRect, false);
            h.m_cardTemplate = templateRect.transform.Find("card").GetComponent<RectTransform>();
            h.m_cardPrefab = EVRONIACardSpriteStorage.current.CardPrefab;
            h.m_model = f;
            f.m_view = h;
            h.m_view = templateRect.GetComponent<RectTransform>();
            
            h.m_swiping = true;
            h.m_dragging = false;
            h.m_nextCardInColumnPosition = EVRONIACardHandColumn.NEXT_CARD_UP | EVRONIACardHandColumn.NEXT_CARD_UNDER;
            h.m_nextColumnPosition =       EVRONIACardHandColumn.NEXT_COLUMN_RIGHT | EVRONIACardHandColumn.NEXT_COLUMN_UNDER;
            h.m_maxCardInColumn = EVRONIACardHandColumn.HandMaxCardsInColumn;
            h.m_centerOffset = 0;
            
            // Props are handled as in hand(), with two extra flag keys, m_swiping and m_dragging.
            if ( props != null ) 
            {
                foreach (String k in props.Keys) 
                {
                    if (k == "m_swiping") 
                    {
                        h.m_swiping = props[k] > 0;
                    } 
                    else if (k == "m_dragging") 
                    {
                        h.m_dragging = props[k] > 0;
                    }
                    else if (k == "m_groupSuits")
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
                    } 
                    else if (k == "m_cardAngleInDegrees") 
                    {
                        h.m_cardAngleInDegrees = props[k];
                    } 
                    else if (k == "m_avatarTopmost")
                    {
                        h.m_avatarTopmost = props[k] > 0;
                    }
                }
            }

            // The lists are allocated before restore(), because the placeCards override clears
            // them unconditionally and would fail on null if any placement happens during the
            // restore.
            h.m_row1 = new List<EVRONIACard>();
            h.m_row2 = new List<EVRONIACard>();
            
            h.m_availCards = new List<EVRONIACard>();
            // This registration is undone in destroy(); without it the hand would stay in the
            // game's list after teardown.
            h.m_owner.m_activeObjects.Add(h);

            if (f.cards().Count != 0) {
                h.restore();
            }
            
            h.m_recognizer = new EVRONIASvipeGestureRecognizer();
            h.m_recognizer.m_isRound = true;
            h.m_recognizer.m_owner = h.m_owner;
            h.m_recognizer.m_target = h;
            return h;
        }

        /// <summary>
        /// Drops any selection, marks each card as not disclosed and rebuilds the row lists before
        /// the base layout runs.
        /// </summary>
        public override List<EVRONIACard> placeCards(List<EVRONIACard> pieceArray)
        {
            if (m_currentCard != null)
            {
                m_currentCard = null;
            }

            m_row1.Clear();
            m_row2.Clear();

            for (int i = 0; i < pieceArray.Count; i++)
            {
                EVRONIACard c = pieceArray[i];
                c.disclosed = false;
                if (i < m_maxCardInColumn)
                {
                    m_row1.Add(c);
                }
                else
                {
                    m_row2.Add(c);
                }
            }
            
            return base.placeCards(pieceArray);
        }
        
        /// <summary>
        /// The owner's swipe handler may move the card to another collection or clear the current
        /// card. The saved location tells these cases apart: a moved card ends the selection, while
        /// a card that stayed is restored to its place.
        /// </summary>
        public override void swipeUp()
        {
            if (m_currentCard == null)
            {
                return;
            }
            VELDETOCardCollection prev = m_currentCard.m_model.location();
            m_owner.onSwipe(m_currentCard, (int)LGViewCardSwipeDirection.LGViewCardSwipeGestureTypeUp);
            // The handler can clear m_currentCard or the card's model, so both are checked again
            // before use.
            if (m_currentCard == null || m_currentCard.m_model == null)
            {
                return;
            }

            if (m_currentCard == null)
            {
                return;
            }
            if (m_currentCard.m_model.location() != prev)
            {
                m_currentIsSelected = false;
                m_currentCard = null;
                m_interfaceState = 0;
                return;
            }
            m_currentCard.restore();
        }

        public override void swipeDown()
        {
            if (m_currentCard == null)
            {
                return;
            }
            VELDETOCardCollection prev = m_currentCard.m_model.location();
            m_owner.onSwipe(m_currentCard, (int)LGViewCardSwipeDirection.LGViewCardSwipeGestureTypeDown);
            if (m_currentCard == null || m_currentCard.m_model == null)
            {
                return;
            }

            if (m_currentCard.m_model.location() != prev)
            {
                m_currentIsSelected = false;
                m_currentCard = null;
                m_interfaceState = 0;
                return;
            }
            m_currentCard.restore();
        }

        public override void swipeLeft()
        {
            if (m_currentCard == null)
            {
                return;
            }
            VELDETOCardCollection prev = m_currentCard.m_model.location();
            m_owner.onSwipe(m_currentCard, (int)LGViewCardSwipeDirection.LGViewCardSwipeGestureTypeLeft);
            if (m_currentCard == null || m_currentCard.m_model == null)
            {
                return;
            }
            if (m_currentCard.m_model.location() != prev)
            {
                m_currentIsSelected = false;
                m_currentCard = null;
                m_interfaceState = 0;
                return;
            }
            m_currentCard.restore();
        }

        public override void swipeRight()
        {
            if (m_currentCard == null)
            {
                return;
            }
            VELDETOCardCollection prev = m_currentCard.m_model.location();
            m_owner.onSwipe(m_currentCard, (int)LGViewCardSwipeDirection.LGViewCardSwipeGestureTypeRight);
            if (m_currentCard == null || m_currentCard.m_model == null)
            {
                return;
            }
            if (m_currentCard.m_model.location() != prev)
            {
                m_currentIsSelected = false;
                m_currentCard = null;
                m_interfaceState = 0;
                return;
            }
            m_currentCard.restore();
        }
        
        /// <summary>
        /// Handles a click like a swipe. A card that moved elsewhere only clears m_currentCard and
        /// leaves the selected flag and the state as they were.
        /// </summary>
        public override void click()
        {
            if (m_currentCard == null)
            {
                return;
            }
            VELDETOCardCollection prev = m_currentCard.m_model.location();
            m_owner.onClick(m_currentCard);
            if (m_currentCard == null || m_currentCard.m_model == null)
            {
                return;
            }

            if (m_currentCard == null)
            {
                return;
            }
            if (m_currentCard.m_model.location() != prev)
            {
                m_currentCard = null;
                return;
            }
            m_currentCard.restore();
        }
        
        /// <summary>
        /// Ignores cards that are not in this hand. Otherwise the card becomes current and the
        /// state goes to pressed.
        /// </summary>
        public override void touchesBegan(EVRONIAActiveObject obj, Vector2 coords)
        {
            Vector2 t = coords * LGApplication.app().scale();
            EVRONIACard c = obj as EVRONIACard;
            if (!m_cards.Contains(c))
            {
                return;
            }

            m_currentCard = c;
            m_interfaceState = 1;

            // The owner marks where the card may go; its result decides whether a later sideways
            // move is a swipe.
            m_willSwipe = m_owner.setAvailablePlaces(m_currentCard.m_model.m_id);

            // When no swipe applies, the recognizer is told that the touch has ended.
            if (!m_willSwipe)
            {
                m_recognizer.touchesEnded(new Vector3(coords.x, coords.y, -1));
            }
            
            m_correct = false;
            m_targetOld = t;
            m_currentIsSelected = true;
            // Enlarges the picked card by about 1.46 times, except during a re-pick.
            if (!m_scale)
            {
                m_currentCard.scaleTo(1.46f, 1.47f, 0.35f);
            }
            m_currentOld = new Vector2(m_currentCard.x(), m_currentCard.y());
        }

        /// <summary>
        /// While pressed, a sideways move past half a card width starts a swipe or drag, and a
        /// vertical slide hands the touch to a neighbouring card. Once moving, a drag snaps onto a
        /// target it covers or otherwise follows the finger.
        /// </summary>
        public override void touchesMoved(EVRONIAActiveObject obj, Vector2 coords)
        {
            Vector2 t = coords * LGApplication.app().scale();
            
            EVRONIACard c = obj as EVRONIACard;

            if (!m_currentIsSelected)
            {
                return;
            }
            
            if (m_interfaceState == 0)
            {
                return;
            }
            if (m_interfaceState == 1)
            {
                int pictures = m_row1.Count;
                int delta;

                int h = (int)m_view.rect.height;
                int hh = (int)(c.GetComponent<RectTransform>().rect.height / 2);

                if (pictures < 2)
                {
                    delta = 0;
                }
                else
                {
                    // Uses the same spacing rule as the layout, with hh as half the card height.
                    // For example, h=500, hh=60 and 10 cards give 440/9=48, which is capped at 60.
                    delta = (h - hh) / (pictures - 1);
                    if (delta > hh)
                    {
                        delta = hh;
                    }
                }

                // Only a move to the right (larger x) leaves the pressed state.
                if (t.x - m_targetOld.x > c.GetComponent<RectTransform>().rect.width / 2)
                {
                    m_interfaceState = 2;
                    if (!m_dragging || m_willSwipe)
                    {
                        m_recognizer.m_newSwipe = true;
                    }
                    else
                    {
                        // m_dragging is always true in this branch, so the card starts following
                        // the finger at once.
                        if (m_dragging)
                        {
                            m_currentCard.moveTo(
                                m_currentOld.x - (m_targetOld.x - t.x),
                                m_currentOld.y - (m_targetOld.y - t.y)
                            );    
                        }
                        
                    }
                    return;
                }

                if (Mathf.Abs(m_targetOld.y - t.y) > delta)
                {
                    // The Count>0 checks matter because IndexOf returns -1 for a card that is
                    // missing from a list, and -1 equals Count-1 for an empty list.
                    if ((m_row1.IndexOf(m_currentCard) == m_row1.Count - 1 && m_row1.Count>0) ||
                        (m_row2.IndexOf(m_currentCard) == m_row2.Count - 1 && m_row2.Count>0))
                    {
                        // At the last card of a row, a touch above the card's top edge (y plus
                        // half its height) does not end the touch.
                        if (m_currentCard.y() + m_currentCard.GetComponent<RectTransform>().rect.height/2 < t.y)
                        {
                            return;
                        }
                    }
                    // At the first card of a row, a touch below that same edge does not end the
                    // touch.
                    if ((m_row1.IndexOf(m_currentCard) == 0 || m_row2.IndexOf(m_currentCard) == 0))
                    {
                        if (m_currentCard.y() + m_currentCard.GetComponent<RectTransform>().rect.height/2 > t.y)
                        {
                            return;
                        }
                    }
                    // Ending the card's touch clears m_currentCard, so the raw touchesMoved can
                    // start the neighbour.
                    m_currentCard.touchesEnded(coords);
                }

                return;
            }
            
            // A move back to the left near the start height restarts the touch on the same card,
            // which returns it to the pressed state; m_scale keeps it from shrinking and enlarging
            // again.
            if (t.x - m_targetOld.x < 0)
            {
                if (Mathf.Abs(m_targetOld.y - t.y) < c.GetComponent<RectTransform>().rect.width/2)
                {
                    m_scale = true;
                    c.touchesEnded(coords);
                    c.touchesBegan(coords);
                    m_scale = false;
                }
            }

            // A swipe in progress leaves the movement to the recognizer.
            if (!m_dragging || m_willSwipe)
            {
                return;
            }

            for (int i = 0; i < m_availCards.Count; i++)
            {
                EVRONIACard a = m_availCards[i];
                if (a == null)
                {
                    continue;
                }
                
                // The touch is converted to coordinates centred on the owner so that it can be
                // compared with each target's bounds.
                Vector2 p = new Vector2(t.x - (m_owner.transform as RectTransform).rect.width / 2, t.y - (m_owner.transform as RectTransform).rect.height/2);
                Bounds b =  RectTransformUtility.CalculateRelativeRectTransformBounds(m_owner.transform, a.transform);
                if (Mathf.Abs(p.x + a.GetComponent<RectTransform>().rect.width * 0.5f - b.center.x) < a.GetComponent<RectTransform>().rect.width * 0.5f)
                {
                    if (Mathf.Abs(p.y - b.center.y) < a.GetComponent<RectTransform>().rect.height * 0.5f)
                    {
                        m_correctPlace = a.m_index;
                        // The snap tweens run only on the first frame over a target, so repeated
                        // moves do not restart them.
                        if (!m_correct)
                        {
                            m_currentCard.rotateTo(a.rotation(), 0.35f, 0.0f, EVRONIATweenBase.Method.EaseInOut);
                            m_currentCard.scaleTo(m_cardTemplate.rect.width / m_currentCard.GetComponent<RectTransform>().rect.width, m_cardTemplate.rect.height / m_currentCard.GetComponent<RectTransform>().rect.height, 0.35f, 0, EVRONIATweenBase.Method.EaseInOut);
                            Bounds rb =  RectTransformUtility.CalculateRelativeRectTransformBounds(transform, a.transform);
                            m_currentCard.moveTo(rb.center.x, rb.center.y, 0.35f, 0, EVRONIATweenBase.Method.EaseInOut);
                        }
                        m_correct = true;
                        return;
                    }
                }
            }

            // On leaving a target, the card's rotation and enlargement are reverted before it
            // follows the finger again.
            if (m_correct)
            {
                m_currentCard.rotateTo(0f, 0.35f, 0.0f, EVRONIATweenBase.Method.EaseInOut);
                m_currentCard.scaleTo(1.46f, 1.47f);
            }
            m_correct = false;
            m_currentCard.moveTo(
                m_currentOld.x - (m_targetOld.x - t.x),
                m_currentOld.y - (m_targetOld.y - t.y)
            );
        }
        
        /// <summary>
        /// Finishes a press. A snapped drag is reported to the owner with the target's index. Any
        /// other release shrinks the card back to the template size, returns it to its start and
        /// re-stacks the hand. The selection state is cleared at the end either way.
        /// </summary>
        public override void touchesEnded(EVRONIAActiveObject obj, Vector2 coords)
        {
            m_availCards.Clear();
            // Without dragging, the card and the field are restored first. A touch that was no
            // longer selected stops here.
            if (!m_dragging || !m_currentIsSelected)
            {
                if (m_currentCard != null)
                {
                    m_currentCard.restore();
                    m_owner.restoreField();
                }

                if (!m_currentIsSelected)
                {
                    m_currentCard = null;
                    return;
                }
            }
            
            // Skipped during a re-pick, and skipped while snapped, because onDrag then decides
            // where the card goes.
            if (!m_scale && !m_correct) {
                m_currentCard.scaleTo(
                    m_cardTemplate.rect.width/m_currentCard.GetComponent<RectTransform>().rect.width,
                    m_cardTemplate.rect.height/m_currentCard.GetComponent<RectTransform>().rect.height,
                    0.5f);// animations
                if (!m_correct || !m_dragging)
                {
                    m_currentCard.moveTo(m_currentOld.x, m_currentOld.y, 0.5f);  
                }
            }

            if (m_correct && m_dragging)
            {
                m_owner.restoreField();
                m_owner.onDrag(m_currentCard, m_correctPlace);
            }
            else
            {
                // A release that did not drop the card resets the stacking and restores the field.
                arrange();
                m_owner.restoreField();
            }
            
            m_currentIsSelected = false;
            m_currentCard = null;
            m_interfaceState = 0;
        }
        
        /// <summary>
        /// A cancel only shrinks the card and clears the state. It does not move the card back,
        /// re-stack the hand or notify the owner.
        /// </summary>
        public override void touchesCancelled(EVRONIAActiveObject obj, Vector2 coords)
        {
            m_availCards.Clear();
            if (!m_scale && !m_correct && m_currentCard != null) {
                m_currentCard.scaleTo(
                    m_cardTemplate.rect.width/m_currentCard.GetComponent<RectTransform>().rect.width,
                    m_cardTemplate.rect.height/m_currentCard.GetComponent<RectTransform>().rect.height,
                    0.5f);// animations
            }
            
            m_interfaceState = 0;
            m_currentIsSelected = false;

            m_currentCard = null;
        }
        
    
        /// <summary>
        /// The recognizer sees every touch, even one this method then ignores.
        /// </summary>
        public override void touchesBegan(Vector2 touch)
        {
            Vector3 t = new Vector3(touch.x, touch.y, 0);
            
            m_recognizer.touchesBegan(t);
            
            // A press is ignored while another card is active or while the owner is not accepting
            // touches.
            if (m_currentCard != null)
                return;
            if (!m_owner.isTouchesAvailable())
                return;
            
            logMsg("EVRONIACardHandActive Touches began" + touch);
            EVRONIACard c = m_owner.hitTest(touch) as EVRONIACard;
            if ((c != null) && (m_cards.Contains(c))){
                c.touchesBegan(touch);
            }
        }

        /// <summary>
        /// The touch goes to the recognizer and then to the current card. If that card's handling
        /// ends the selection, the next or previous card in the same row is picked, based on
        /// whether the touch lies above or below the card.
        /// </summary>
        public override void touchesMoved(Vector2 touch)
        {
            Vector3 t = new Vector3(touch.x, touch.y, 0);
            
            m_recognizer.touchesMoved(t);
            
            int index = -1;
            int row = 1;
            if (m_currentCard != null)
            {
                index = m_row1.IndexOf(m_currentCard);
                if (index < 0)
                {
                    row = 2;
                    index = m_row2.IndexOf(m_currentCard);
                }

                // For example, a touch below the card's y picks index-1 and a touch above it picks
                // index+1.
                if (m_currentCard.y() > t.y)
                {
                    index--;
                }
                else
                {
                    index++;
                }
                
                m_currentCard.touchesMoved(touch);
            }
            // index stays -1 unless a card was current before the forward, so a neighbour is
            // chosen only when the selection was just dropped.
            if (m_currentCard == null)
            {
                EVRONIACard above = null;
                if (row == 1 )
                {
                    if (index > -1 && index < m_row1.Count)
                    {
                        above = m_row1[index];
                    }
                }
                else if (index > -1 && index < m_row2.Count)
                {
                    above = m_row2[index];
                }

                if (above != null)
                {
                    // The neighbour starts only when it is within two card heights of the touch.
                    if (Mathf.Abs(above.y() - t.y) < above.GetComponent<RectTransform>().rect.height * 2)
                    {
                        logMsg("New card in sequence began");
                        above.touchesBegan(touch);
                    }
                }
            }
        }

        public override void touchesEnded(Vector2 touch)
        {
            Vector3 t = new Vector3(touch.x, touch.y, 0);
            
            m_recognizer.touchesEnded(t);
            
            if (m_currentCard != null)
            {
                m_currentCard.touchesEnded(touch);
            }
        }

        /// <summary>
        /// A cancel is handled exactly like an end, so the card still runs its normal release.
        /// </summary>
        public override void touchesCancelled(Vector2 touch)
        {
            Vector3 t = new Vector3(touch.x, touch.y, 0);
            
            m_recognizer.touchesEnded(t);
            
            if (m_currentCard != null)
            {
                m_currentCard.touchesEnded(touch);
            }
        }

        public override void destroy()
        {
            m_owner.m_activeObjects.Remove(this);
            m_recognizer = null;
            base.destroy();
        }
        
        /// <summary>
        /// Raises every card in list order, so later cards end up on top. This ignores the UNDER
        /// and column flags that placeCards applies.
        /// </summary>
        public void arrange()
        {
            for (int i = 0; i < m_cards.Count; i++)
            {
                EVRONIACard c = m_cards[i] as EVRONIACard;
                if (c == null)
                    continue;
                m_owner.bringSubviewToFront(c);
            }
        }
    }

    /// <summary>
    /// Adds nothing to EVRONIACardHandColumnActive and behaves exactly as it does.
    /// </summary>
    public class EVRONIACardHandColumnActiveClick : EVRONIACardHandColumnActive
    {
        
    }
}
