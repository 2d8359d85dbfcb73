/*
 * Makes a field of cards interactive: pressing one of its cards enlarges it, and moving the
 * pointer either drags the card toward an available target card or marks a swipe. Releasing
 * reports the drop to the owning game or sends the card back. Raw touches arrive through the
 * Vector2 overloads, which pass each one to the swipe recognizer first and then to the card being
 * handled; the overloads that take the touched object run the press, move and release logic.
 * m_currentCard, m_interfaceState and m_correct carry state between those steps and are reset on
 * release or cancel, so a new raw press is ignored until the previous card has been let go.
 */
using System.Collections.Generic;

using UnityEngine;

using SELSALIO.Game.Common.Card;

namespace SELSALIO.Game.Common.Card { 
	public class EVRONIACardFieldActive : EVRONIACardField {
		public bool m_swiping;
		public bool m_dragging;
		/// <summary>
		/// Created in fieldA with m_isRound set, the owner game and this field as its target; every
		/// raw touch reaches it before the card logic runs.
		/// </summary>
		private EVRONIASvipeGestureRecognizer m_recognizer;
		protected EVRONIACard m_currentCard;
		/// <summary>
		/// Card position at press time; drag positions are this plus the pointer offset, and a
		/// release that hits no target moves the card back here.
		/// </summary>
		protected Vector2 m_currentOld;
		/// <summary>
		/// Pointer position at press time, the origin for both the drag threshold and the drag
		/// offsets.
		/// </summary>
		protected Vector2 m_targetOld;
		/// <summary>
		/// True while the dragged card sits over an available target; it stops the snap tweens from
		/// restarting on every move and chooses between onDrag and the send-back on release.
		/// </summary>
		protected bool m_correct;
		protected int m_correctPlace;
		protected bool m_currentIsSelected;
		protected bool m_willSwipe;
		/// <summary>
		/// 0 is idle, 1 is pressed but not yet moved past the threshold, 2 is moving.
		/// </summary>
		protected int m_interfaceState;
		/// <summary>
		/// Held true while touchesMoved re-sends end and begin to the card, so the scale tweens
		/// guarded by it are skipped during that re-press.
		/// </summary>
		protected bool m_scale;

		public static EVRONIACardFieldActive fieldA(VELDETOCardField f, EVRONIAGame parent, string templateName, int resizeType, Dictionary<string, int> props) {
			GameObject g = EVRONIACardSpriteStorage.current.FieldActivePrefab.instantiate();
			EVRONIACardFieldActive v = g.GetComponent<EVRONIACardFieldActive>();
			v.m_owner = parent;
			// The named template must have a child called card; its rect is the resting card size
			// that later scale tweens return to.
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
				// Only m_swiping, m_dragging and m_straight are read, each set when its value is
				// above zero; other keys are ignored, and a null map leaves the flags unchanged.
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
			v.m_owner.m_activeObjects.Add(v);
			if (f.cards().Count != 0) {
				v.restore();
			}
			v.m_recognizer = new EVRONIASvipeGestureRecognizer();
			v.m_recognizer.m_isRound = true;
			v.m_recognizer.m_owner = v.m_owner;
			v.m_recognizer.m_target = v;
			return v;
		}
		public override List<EVRONIACard> placeCards(List<EVRONIACard> pieceArray) {
			// A new layout forgets the card under the finger before the base class positions the
			// cards.
			if (m_currentCard != null) {
				m_currentCard = null;
			}
			return base.placeCards(pieceArray);
		}
		public override void swipeUp() {
			if (m_currentCard == null) {
				return;
			}
			// The card's collection is recorded before onSwipe is called with code 2 (down uses 1,
			// left 3, right 4). If the card ends up in another collection it is forgotten;
			// otherwise restore() is called on it.
			VELDETOCardCollection c = m_currentCard.m_model.location();
			m_owner.onSwipe(m_currentCard, 2);
			// Each swipe handler checks again, because onSwipe can clear
			// m_currentCard by re-laying out this field.
			if (m_currentCard == null) {
				return;
			}
			if (m_currentCard.m_model.location() != c) {
				m_currentCard = null;
				return;
			}
			m_currentCard.restore();
		}
		public override void swipeDown() {
			if (m_currentCard == null) {
				return;
			}
			VELDETOCardCollection c = m_currentCard.m_model.location();
			m_owner.onSwipe(m_currentCard, 1);
			if (m_currentCard == null) {
				return;
			}
			if (m_currentCard.m_model.location() != c) {
				m_currentCard = null;
				return;
			}
			m_currentCard.restore();
		}
		public override void swipeLeft() {
			if (m_currentCard == null) {
				return;
			}
			VELDETOCardCollection c = m_currentCard.m_model.location();
			m_owner.onSwipe(m_currentCard, 3);
			if (m_currentCard == null) {
				return;
			}
			if (m_currentCard.m_model.location() != c) {
				m_currentCard = null;
				return;
			}
			m_currentCard.restore();
		}
		public override void swipeRight() {
			if (m_currentCard == null) {
				return;
			}
			VELDETOCardCollection c = m_currentCard.m_model.location();
			m_owner.onSwipe(m_currentCard, 4);
			if (m_currentCard == null) {
				return;
			}
			if (m_currentCard.m_model.location() != c) {
				m_currentCard = null;
				return;
			}
			m_currentCard.restore();
		}

		public override void touchesBegan(EVRONIAActiveObject obj, Vector2 coords) {
			EVRONIACard c = obj as EVRONIACard;
			// Touches on objects that are not cards of this field are ignored.
			if (!m_cards.Contains(c)) {
				return;
			}
			m_currentCard = c;
			m_interfaceState = 1;
			// setAvailablePlaces decides whether this card is handled as a swipe. When it returns
			// false, the recognizer is told the touch ended at once, and later movement drags the
			// card instead, provided m_dragging is set.
			m_willSwipe = m_owner.setAvailablePlaces(m_currentCard.m_model.m_id);
			if (!m_willSwipe) {
				m_recognizer.touchesEnded(new Vector3(coords.x, coords.y, -1f));
			}
			m_correct = false;
			m_targetOld = coords;
			m_currentIsSelected = true;
			// Skipped during the re-press from touchesMoved, so the card is not enlarged again.
			if (!m_scale){
			 	m_currentCard.scaleTo(1.460f, 1.470f, 0.35f, 0, EVRONIATweenBase.Method.EaseInOut);
			}
			m_currentOld = new Vector2(m_currentCard.x(), m_currentCard.y());
		}
		public override void touchesMoved(EVRONIAActiveObject obj, Vector2 coords) {
			EVRONIACard c = obj as EVRONIACard;
			if (!m_currentIsSelected) {
				return;
			}
			if (m_interfaceState == 0) {
				return;
			}
			if (m_interfaceState == 1) {
				// Squared distance against height squared over 16 means a move beyond a quarter of
				// the card height. Example: height 200, so the pointer must move more than 50
				// units before state 2 starts.
				if ((m_targetOld.y - coords.y) * (m_targetOld.y - coords.y) + (m_targetOld.x - coords.x) * (m_targetOld.x - coords.x) > c.GetComponent<RectTransform>().rect.height * c.GetComponent<RectTransform>().rect.height / 16) {
					m_interfaceState = 2;
					if (m_dragging && !m_willSwipe) {
						m_currentCard.moveTo(m_currentOld.x - (m_targetOld.x - coords.x), m_currentOld.y - (m_targetOld.y - coords.y));
					} else {
						m_recognizer.m_newSwipe = true;
					}
				}
				return;
			}
			// Once moving, a pointer that has gone below its start point while staying within half
			// a card width horizontally restarts the press on the card.
			if (coords.y - m_targetOld.y < 0) {
				float f = Mathf.Abs(m_targetOld.x - coords.x);
				if (f < c.GetComponent<RectTransform>().rect.width / 2f) {
					m_scale = true;
					c.touchesEnded(coords);
					c.touchesBegan(coords);
					m_scale = false;
				}
			}
			if (!m_dragging || m_willSwipe) {
				return;
			}
			// Hit-tests the pointer against each available target; the first target containing it
			// wins.
			for (int i = 0; i < m_availCards.Count; i++)
			{
				EVRONIACard target = m_availCards[i];
				if (target != null)
				{ 
					// Shifts the pointer to the owner's centre so it matches the relative bounds.
					// Example: owner 1024x768 and touch (600,400) give point (88,16).
					Vector2 point = new Vector2(coords.x - ((RectTransform) m_owner.transform).rect.width / 2, coords.y - ((RectTransform) m_owner.transform).rect.height / 2);
					Bounds targetBounds = RectTransformUtility.CalculateRelativeRectTransformBounds(m_owner.transform, target.transform);
					if (Mathf.Abs( (point.x -targetBounds.center.x)) < target.GetComponent<RectTransform>().rect.width *0.5 )
					{
						if (Mathf.Abs( (point.y-targetBounds.center.y)) < target.GetComponent<RectTransform>().rect.height *0.5 )
						{
							m_correctPlace = target.m_index;
							// Only the first move into a target starts the rotate, resize and move
							// tweens that snap the card onto the target's centre.
							if (!m_correct) {
								m_currentCard.rotateTo(target.rotation(), 0.35f, 0,EVRONIATweenBase.Method.EaseInOut);
								m_currentCard.scaleTo(m_cardTemplate.rect.width / m_currentCard.GetComponent<RectTransform>().rect.width, m_cardTemplate.rect.height / m_currentCard.GetComponent<RectTransform>().rect.height,0.35f,0, EVRONIATweenBase.Method.EaseInOut);
								var targetBounds1 = RectTransformUtility.CalculateRelativeRectTransformBounds(this.transform, target.transform);
								m_currentCard.moveTo(targetBounds1.center.x,targetBounds1.center.y, 0.35f,0,EVRONIATweenBase.Method.EaseInOut );
							}
							m_correct = true;
							return;
						}
					}
				}
			}
			// Moving off every target undoes the snap by rotating back to 0 and restoring the
			// enlarged scale.
			if (m_correct) {
				m_currentCard.rotateTo(0, 0.35f, 0,EVRONIATweenBase.Method.EaseInOut);
				m_currentCard.scaleTo(1.460f,1.470f);
			}
			m_correct = false;
			// Example: start (100,50), press (300,300), pointer (320,290) place the card at
			// (120,40).
			m_currentCard.moveTo(m_currentOld.x - (m_targetOld.x - coords.x), m_currentOld.y - (m_targetOld.y - coords.y));
		}
		public override void touchesEnded(EVRONIAActiveObject obj, Vector2 coords) {
			m_availCards.Clear();
			// Without dragging, or when no card was pressed, the card and field are restored at
			// once. Only an unpressed release stops here; a non-dragging release still runs the
			// send-back below.
			if (!m_dragging || !m_currentIsSelected) {
				if (m_currentCard != null) {
					m_currentCard.restore();
					m_owner.restoreField();
				}
				if (!m_currentIsSelected) {
					m_currentCard = null;
					return;
				}
			}
			// Unless the card is over a target, it shrinks back to the template size and returns
			// to its press position over half a second.
			if (!m_scale) { if (!m_correct) {
					m_currentCard.scaleTo(m_cardTemplate.rect.width / m_currentCard.GetComponent<RectTransform>().rect.width, m_cardTemplate.rect.height / m_currentCard.GetComponent<RectTransform>().rect.height,0.5f,0, EVRONIATweenBase.Method.EaseInOut);
					if (!m_correct || !m_dragging) {
						m_currentCard.moveTo(m_currentOld.x, m_currentOld.y, 0.5f,0,EVRONIATweenBase.Method.EaseInOut);
					}
				}
			}
			// Only a drag that ended over a target reports onDrag with that target's index;
			// otherwise the stacking order is rebuilt and the field restored.
			if (m_correct && m_dragging) {
				m_owner.restoreField();
				m_owner.onDrag(m_currentCard, m_correctPlace);
			} else {
				arrange();
				m_owner.restoreField();
			}

			// Returning to idle here is what lets touchesBegan accept the next raw press.
			m_currentIsSelected = false;
			m_currentCard = null;
			m_interfaceState = 0;
		}
		public override void touchesCancelled(EVRONIAActiveObject obj, Vector2 coords) {
			m_availCards.Clear();
			// A cancel never calls onDrag; it only shrinks the card back when it is not sitting on
			// a target.
			if (!m_scale && !m_correct && m_currentCard!=null) {
				m_currentCard.scaleTo(m_cardTemplate.rect.width / m_currentCard.GetComponent<RectTransform>().rect.width, m_cardTemplate.rect.height / m_currentCard.GetComponent<RectTransform>().rect.height, 0.5f, 0,EVRONIATweenBase.Method.EaseInOut);
			}
			m_interfaceState = 0;
			m_currentIsSelected = false;
			m_currentCard = null;
		}

		/// <summary>
		/// The recognizer sees the press even when a card is already held or touches are blocked.
		/// </summary>
		public override void touchesBegan(Vector2 touch) { 
			Vector3 p = new Vector3(touch.x, touch.y, 0);
			m_recognizer.touchesBegan(p);
			if (m_currentCard != null || !m_owner.isTouchesAvailable()) {
				return;
			}
			logMsg("EVRONIACardHandActive Touches began" + touch);
			// Only a hit on one of this field's own cards is passed on to that card.
			EVRONIACard card = m_owner.hitTest(touch) as EVRONIACard;

			if (card != null && m_cards.Contains(card)) {
				card.touchesBegan(touch);
			}
		}
		public override void touchesMoved(Vector2 touch) { 
			Vector3 p = new Vector3(touch.x, touch.y, 0);
			m_recognizer.touchesMoved(p);
			if (m_currentCard != null) {
				m_currentCard.touchesMoved(touch);
			}
		}

		public override void touchesEnded(Vector2 touch) { 
			Vector3 p = new Vector3(touch.x, touch.y, 0);
			m_recognizer.touchesEnded(p);
			if (m_currentCard != null) {
				m_currentCard.touchesEnded(touch);
			}
		}
		public override void touchesCancelled(Vector2 touch) { 
			Vector3 p = new Vector3(touch.x, touch.y, 0);
			m_recognizer.touchesEnded(p);
			if (m_currentCard != null) {
				m_currentCard.touchesEnded(touch);
			}
		}
		public override void destroy() {
			// The field is removed from the owner's active objects before the base teardown runs.
			m_owner.m_activeObjects.Remove(this);
			m_recognizer = null;
			base.destroy();
		}
		/// <summary>
		/// Brings each card to the front in list order, so the last card in m_cards ends up on top.
		/// </summary>
		public void arrange() {
			for (int i = 0; i < m_cards.Count; i++)
			{
				EVRONIACard card = m_cards[i] as EVRONIACard;
				if (card != null)
				{
					m_owner.bringSubviewToFront(card);
				}
			}
		}
	}
}
