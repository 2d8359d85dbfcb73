/*
 * Replaces dragging and swiping with tap selection. Tapping one of the field's cards selects and
 * enlarges it, tapping a different card moves the selection, and tapping the selected card again
 * swipes it up when swiping is offered for that card. A press that lands on a card in m_availCards
 * records that card's index as the target, and the following release deselects the selected card
 * and reports onDrag to the owner. No swipe recognizer is created, and none of the raw touch
 * overrides use one.
 */
using System.Collections.Generic;

using SELSALIO.Game.Common.Place;

using UnityEngine;

using SELSALIO.Game.Common.Card;

namespace SELSALIO.Game.Common.Card { 
	public class EVRONIACardFieldActiveClick : EVRONIACardFieldActive {
		protected EVRONIACard m_selectedCard;

		public new static EVRONIACardFieldActiveClick fieldA(VELDETOCardField f, EVRONIAGame parent, string templateName, int resizeType, Dictionary<string, int> props) {
			GameObject g = EVRONIACardSpriteStorage.current.FieldActivePrefab.instantiate();
			EVRONIACardFieldActiveClick v = g.GetComponent<EVRONIACardFieldActiveClick>();
			v.m_owner = parent;
			RectTransform rt = parent.find<RectTransform>(templateName);
			g.transform.SetParent(rt, false);
			v.m_cardTemplate = rt.transform.Find("card").GetComponent<RectTransform>();
			v.m_cardPrefab = EVRONIACardSpriteStorage.current.CardPrefab;
			v.m_model = f;
			f.m_view = v;
			v.m_rows = f.m_rows;
			v.m_resizeType = resizeType;
			v.m_availCards = new List<EVRONIACard>();
			v.m_view = rt.GetComponent<RectTransform>();
			v.m_owner.m_fieldObjects.Add(v);
			if (f.cards().Count != 0) {
				v.restore();
			}
			if (props != null) {
				foreach (string key in props.Keys) {
					if (key == "m_swiping") {
						v.m_swiping = props[key] > 0;
						continue;
					}
					if (key == "m_dragging") {
						v.m_dragging = props[key] > 0;
						continue;
					}
					if (key == "m_straight") {
						v.m_straight = props[key] > 0;
						continue;
					}
				}
			}
			v.m_availCards = new List<EVRONIACard>();
			// Both flags are forced off after the props are read, so a props entry cannot turn
			// them back on.
			v.m_dragging = false;
			v.m_swiping = false;
			v.m_owner.m_activeObjects.Add(v);
			if (f.cards().Count != 0) {
				v.restore();
			}
			return v;
		}
		/// <summary>
		/// A press only remembers the card; selection changes on release.
		/// </summary>
		public override void touchesBegan(EVRONIAActiveObject obj, Vector2 coords) {
			EVRONIACard c = obj as EVRONIACard;
			if (!m_cards.Contains(c)) {
				return;
			}
			m_currentCard = c;
		}
		public override void touchesMoved(EVRONIAActiveObject obj, Vector2 coords) {
		}
		public override void touchesEnded(EVRONIAActiveObject obj, Vector2 coords) {
			// Releases on any other object are ignored. Re-tapping the selected card when
			// m_willSwipe is false changes nothing.
			if (obj == m_currentCard) {
				if (m_selectedCard == null) {
					selectCard(m_currentCard);
				} else if (m_selectedCard != m_currentCard) {
					deselectCard(m_selectedCard);
					selectCard(m_currentCard);
				} else if (m_willSwipe) {
					swipeUp();
					deselectCard(m_selectedCard);
				}
				m_currentCard = null;
				return;
			}
		}
		/// <summary>
		/// m_currentCard must be set when this runs, because the available places are looked up
		/// from its id rather than from c.
		/// </summary>
		protected void selectCard(EVRONIACard c) {
			// select
			m_selectedCard = c;
			// Resetting m_correct here means a target only counts if it is tapped after this
			// selection.
			m_willSwipe = m_owner.setAvailablePlaces(m_currentCard.m_model.m_id);
			m_correct = false;
			m_currentIsSelected = true;
			if (!m_scale){
				m_selectedCard.scaleTo(1.460f,1.470f,0.35f,0,EVRONIATweenBase.Method.EaseInOut );
			}
		}
		protected void deselectCard(EVRONIACard c) {
			// deselect
			m_availCards.Clear();
			// With no selection active, the card and field are restored and nothing is reported.
			if (!m_currentIsSelected) {
				if (m_selectedCard != null) {
					m_selectedCard.restore();
					m_owner.restoreField();
				}
				if (!m_currentIsSelected) {
					m_selectedCard = null;
					return;
				}
			}
			if (!m_scale) { if (!m_correct) {
					m_selectedCard.scaleTo(m_cardTemplate.rect.width / m_selectedCard.GetComponent<RectTransform>().rect.width, m_cardTemplate.rect.height / m_selectedCard.GetComponent<RectTransform>().rect.height, 0.5f, 0, EVRONIATweenBase.Method.EaseInOut);
				}
			}
			// A target recorded since selection turns the deselect into an onDrag for that place.
			if (m_correct) {
				m_owner.onDrag(m_selectedCard, m_correctPlace);
			} else {
				arrange();
			}
			m_owner.restoreField();
			m_currentIsSelected = false;
			m_selectedCard = null;
		}
		public override void touchesBegan(Vector2 touch) { 
			// No new press is handled while a tapped card is still pending release or while the
			// owner blocks touches.
			if (m_currentCard != null || !m_owner.isTouchesAvailable()) {
				return;
			}
			
			logMsg("EVRONIACardHandActiveClick Touches began" + touch);


			EVRONIACard card = m_owner.hitTest(touch) as EVRONIACard;

			if (card != null && m_cards.Contains(card)) {
				card.touchesBegan(touch);
				return;
			}
			// A press on an available target only records it; the release that follows performs
			// the drop.
			if (card != null && m_availCards.Contains(card)) {
				m_correctPlace = card.m_index;
				m_correct = true;
			}
		}
		public override void touchesMoved(Vector2 touch) {
			EVRONIACard card = m_owner.hitTest(touch) as EVRONIACard;

			if (card != null && m_cards.Contains(card)) {
				card.touchesMoved(touch);
			}
		}

		public override void touchesEnded(Vector2 touch) {
			EVRONIACard card = m_owner.hitTest(touch) as EVRONIACard;

			// A release over one of this field's cards goes to that card; a release anywhere else
			// ends the current selection.
			if (card != null && m_cards.Contains(card)) {
				card.touchesEnded(touch);
				m_currentCard = null;
				return;
			}
			m_currentCard = null;
			if (m_selectedCard != null) {
				deselectCard(m_selectedCard);
			}
		}
		public override void touchesCancelled(Vector2 touch) {
			EVRONIACard card = m_owner.hitTest(touch) as EVRONIACard;

			if (card != null && m_cards.Contains(card)) {
				card.touchesEnded(touch);
				m_currentCard = null;
				return;
			}
			m_currentCard = null;
			if (m_selectedCard != null) {
				deselectCard(m_selectedCard);
			}
		}
	}
}
