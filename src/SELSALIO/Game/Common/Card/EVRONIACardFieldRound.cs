/*
 * Lays a field's cards out in rounds of one card per place, sending each card to an anchor rect
 * chosen from its place's alignment. setDirection runs once in field, after the anchors are
 * collected, and turns each place's alignment into an anchor index and a direction code.
 * placeCards then reads the anchor indices to move, scale, rotate and fade each card into
 * position. In straight mode every card is laid flat; otherwise cards that move get a small random
 * tilt.
 */
using System.Collections.Generic;

using SELSALIO.Common;

using SELSALIO.Game.Common.Place;

using UnityEngine;

using SELSALIO.Game.Common.Card;

namespace SELSALIO.Game.Common.Card { 
	public class EVRONIACardFieldRound : EVRONIACardField {
		// PLACE_ROUND
		private const int PLACE_ROUND_BOTTOM_LEFT = 1;
		private const int PLACE_ROUND_BOTTOM_CENTER = 2;
		private const int PLACE_ROUND_BOTTOM_RIGHT = 3;
		private const int PLACE_ROUND_DOWN_LEFT = 4;
		private const int PLACE_ROUND_DOWN_RIGHT = 6;
		private const int PLACE_ROUND_CENTER_LEFT = 7;
		private const int PLACE_ROUND_CENTER_CENTER = 8;
		private const int PLACE_ROUND_CENTER_RIGHT = 9;
		private const int PLACE_ROUND_UP_LEFT = 10;
		private const int PLACE_ROUND_UP_RIGHT = 12;
		private const int PLACE_ROUND_TOP_LEFT = 13;
		private const int PLACE_ROUND_TOP_CENTER = 14;
		private const int PLACE_ROUND_TOP_RIGHT = 15;

		private List<int> m_directions;
		/// <summary>
		/// For each place index, which entry of m_placers its cards go to (0 to 3).
		/// </summary>
		private List<int> m_directionsPlacers;
		private List<RectTransform> m_placers;

		public static EVRONIACardField field(VELDETOCardField f, EVRONIAGame parent, string templateName, int resizeType = 1) {
			GameObject g = EVRONIACardSpriteStorage.current.FieldRoundPrefab.instantiate();
			var v = g.GetComponent<EVRONIACardFieldRound>();
			v.m_owner = parent;
			RectTransform rt = parent.find<RectTransform>(templateName);
			g.transform.SetParent(rt, false);
			v.m_cardTemplate = rt.transform.Find("card").GetComponent<RectTransform>();
			v.m_cardPrefab = EVRONIACardSpriteStorage.current.CardPrefab;
			v.m_model = f;
			v.m_model.m_view = v;
			v.m_rows = f.m_rows;
			v.m_resizeType = resizeType;
			v.m_availCards = new List<EVRONIACard>();
			v.m_placers = new List<RectTransform>();
			// Anchors are the template children card (1) to card (4), added only if present.
			// Example: if card (2) is missing, card (3) takes index 1.
			for (int i = 1; i < 5; i++) {
				if (rt.transform.Find("card (" + i.ToString() + ")")) {
					v.m_placers.Add(rt.transform.Find("card (" + i.ToString() + ")").GetComponent<RectTransform>());
				}
			}
			v.m_view = rt.GetComponent<RectTransform>();
			v.m_owner.m_fieldObjects.Add(v);
			v.setDirection();
			if (f.cards().Count != 0) {
				v.restore();
			}
			return v;
		}
		protected override void onAwake() {
			base.onAwake();
		}
		public void setDirection() {
			m_directions = new List<int>();
			// Both lists hold six entries, one per place index, and start at 0.
			for (int i = 0; i < 6; i++) {
				m_directions.Add(0);
			}
			m_directionsPlacers = new List<int>();
			for (int i = 0; i < 6; i++) {
				m_directionsPlacers.Add(0);
			}
			EVRONIAGame g = m_owner;
			int s = 0;
			int l = m_owner.m_model.m_places.Count;
			EVRONIAGamePlace p = null;
			// s advances with i, so each pass reads the place with the same index.
			for (int i = 0; i < l; s++, s %= l, i++) {
				p = g.m_model.placeAt(s).m_view as EVRONIAGamePlace;
				int place = 0;
				if (p != null) {
					if (p.m_align == "DC") {
						place = PLACE_ROUND_BOTTOM_CENTER;
					}
					if (p.m_align == "DR") {
						place = PLACE_ROUND_BOTTOM_RIGHT;
					}
					// An empty alignment is treated the same as DL and MY.
					if (p.m_align == "DL" || p.m_align == "MY" || p.m_align == "") {
						place = PLACE_ROUND_BOTTOM_LEFT;
					}
					if (p.m_align == "UR") {
						place = PLACE_ROUND_TOP_RIGHT;
					}
					if (p.m_align == "UC") {
						place = PLACE_ROUND_TOP_CENTER;
					}
					if (p.m_align == "UL") {
						place = PLACE_ROUND_TOP_LEFT;
					}
				}
				// An alignment that matches none of the strings, or a view that is not an
				// EVRONIAGamePlace, leaves place at 0; no case matches, so both entries stay 0.
				switch (place) {
				case PLACE_ROUND_TOP_LEFT:
					m_directionsPlacers[i] = 1;
					// With three places the direction is always TOP_LEFT; otherwise a UC next
					// place turns it into UP_LEFT.
					if (l == 3) {
						m_directions[i] = PLACE_ROUND_TOP_LEFT;
						break;
					}
					p = g.m_model.placeAt((s + 1) % l).m_view as EVRONIAGamePlace;
					if (p.m_align == "UC") {
						m_directions[i] = PLACE_ROUND_UP_LEFT;
						break;
					}
					m_directions[i] = PLACE_ROUND_TOP_LEFT;
					break;
				case PLACE_ROUND_TOP_CENTER:
					m_directions[i] = PLACE_ROUND_TOP_CENTER;
					break;
				case PLACE_ROUND_TOP_RIGHT:
					m_directionsPlacers[i] = 2;
					if (l == 3) {
						m_directions[i] = PLACE_ROUND_TOP_RIGHT;
						break;
					}
					// Mirrors the top-left case, but checks the previous place, wrapping from
					// index 0 to the last one.
					p = g.m_model.placeAt((s - 1 + l) % l).m_view as EVRONIAGamePlace;
					if (p.m_align == "UC") {
						m_directions[i] = PLACE_ROUND_UP_RIGHT;
						break;
					}
					m_directions[i] = PLACE_ROUND_TOP_RIGHT;
					break;
				case PLACE_ROUND_BOTTOM_LEFT:
					m_directionsPlacers[i] = 0;
					// Example: with four places, a previous place aligned DR gives BOTTOM_LEFT,
					// and any other alignment gives CENTER_CENTER; fewer than four places always
					// give CENTER_CENTER.
					if (l == 6) {
						m_directions[i] = PLACE_ROUND_DOWN_LEFT;
					} else if ((l < 4) || ((l == 4) && (!(g.m_model.placeAt((s - 1 + l) % l).m_view.m_align == "DR")))) {
						m_directions[i] = PLACE_ROUND_CENTER_CENTER;
					} else {
						m_directions[i] = PLACE_ROUND_BOTTOM_LEFT;
					}
					break;
				case PLACE_ROUND_BOTTOM_CENTER:
					m_directions[i] = PLACE_ROUND_BOTTOM_CENTER;
					break;
				case PLACE_ROUND_BOTTOM_RIGHT:
					m_directionsPlacers[i] = 3;
					if (l == 6) {
						m_directions[i] = PLACE_ROUND_DOWN_RIGHT;
					} else {
						m_directions[i] = PLACE_ROUND_BOTTOM_RIGHT;
					}
					break;
				}
			}
		}
		public override List<EVRONIACard> placeCards(List<EVRONIACard> pieceArray) {
			if (pieceArray.Count < 1) {
				return pieceArray;
			}
			// w is the longer template side and h the shorter, so each card is scaled to an
			// upright shape. Example: a 120x180 template and a 60x90 card give scale 2,2.
			var w = (int) Mathf.Max(m_cardTemplate.rect.width, m_cardTemplate.rect.height);
			var h = (int) Mathf.Min(m_cardTemplate.rect.width, m_cardTemplate.rect.height);
			bool corner = false;
			int currentx = 0;
			int currenty = 0;
			int itemCount = pieceArray.Count;
			int x = 0;
			int y = 0;
			int row = 0;
			int rowsCount = LGApplication.app().isPhone() ? 3 : 6;
			int fromIndex = 0;
			int cc = m_owner.m_model.m_places.Count;
			// Cards are dealt in rounds the size of the place count. Example: 4 places and 10
			// cards give rounds of 4, 4 and 2, and the card at index 5 uses place 1's anchor.
			// currentx and currenty stay 0, so every round stacks on the same anchors.
			while (itemCount > 0) {
				int c = Mathf.Min(cc, itemCount);
				for (int i = 0; i < c; i++) {
					// A null entry is skipped but still uses up its slot in the round.
					if (pieceArray[fromIndex] != null) {
						x = currentx + (int) m_placers[m_directionsPlacers[i]].localPosition.x;
						y = currenty + (int) m_placers[m_directionsPlacers[i]].localPosition.y;
						EVRONIACard card = pieceArray[fromIndex];
						RectTransform cardRect = card.find<RectTransform>();
						if (m_straight) {
							// Only the first card tweened in a layout gets onArrange as its
							// move-end callback.
							if (!corner) {
								card.onMoveEnd = new System.Action<MonoBehaviour>(onArrange);
								corner = true;
							}
							card.rotateTo(0f, m_immediate ? 0 : card.m_animationDuration);
							card.scaleTo(cast_float(h) / cardRect.rect.width, cast_float(w) / cardRect.rect.height, m_immediate ? 0 : card.m_animationDuration);
							card.moveTo(x, y, m_immediate ? 0 : card.m_animationDuration);
							card.alphaTo(1f, m_immediate ? 0 : card.m_animationDuration);
						} else {
							// Outside straight mode, cards already at their anchor are not
							// touched.
							if ((card.transform.localPosition.x != x) || (card.transform.localPosition.y != y)) {
								if (!m_availCards.Contains(card)) {
									if (!corner) {
										card.onMoveEnd = new System.Action<MonoBehaviour>(onArrange);
										corner = true;
									}
									// The tilt is LGCommon.getRnd(0, PLACE_ROUND_UP_LEFT) minus 5,
									// and PLACE_ROUND_UP_LEFT is 10.
									float r = cast_float(LGCommon.getRnd(0, PLACE_ROUND_UP_LEFT) - 5);
									card.rotateTo(r, m_immediate ? 0 : card.m_animationDuration);
									card.scaleTo(cast_float(h) / cardRect.rect.width, cast_float(w) / cardRect.rect.height, m_immediate ? 0 : card.m_animationDuration);
									card.moveTo(x, y, m_immediate ? 0 : card.m_animationDuration);
									card.alphaTo(1f, m_immediate ? 0 : card.m_animationDuration);
									m_owner.bringSubviewToFront(card);
								} else {
									// Cards listed in m_availCards jump straight to the template
									// rotation and full opacity with no animation.
									if (!corner) {
										card.onMoveEnd = new System.Action<MonoBehaviour>(onArrange);
										corner = true;
									}
									card.rotateTo(m_rotationTemplate.rotation());
									card.scaleTo(cast_float(h) / cardRect.rect.width, cast_float(w) / cardRect.rect.height);
									card.moveTo(x, y);
									card.alphaTo(1f, 0f);
									m_owner.bringSubviewToFront(card);
								}
							}
						}

						// Every non-null card is marked placed and not inverted, even when it did
						// not move.
						card.placed = (true);
						card.setInverted(false);
					}
					fromIndex++;
				}
				itemCount -= c;
				row += rowsCount;
			}
			return pieceArray;
		}
	}
}
