/*
 * Lays a field's cards out in a grid of m_rows rows, centring it in the template area and
 * squeezing column spacing when width runs short. The field method builds the view and registers
 * it with the owner. restore builds one view per model card, keeping model gaps as null slots.
 * displayCards collects the views, turns views without a model into yellow or white placeholders,
 * and passes the list to Animate and placeCards, either at once or after a scheduled delay.
 * placeCard and removeCard keep m_cards index-aligned by filling or leaving null slots.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using UnityEngine.UI;

namespace SELSALIO.Game.Common.Card
{
public class EVRONIACardField : EVRONIACardCollection
{
	public int m_rows;
	public int m_resizeType;	// 0 - card size is adjusted to needed positions, 1 - positions are adjusted to card size
	public bool m_straight = false; // force straigt - non rotated, non offsetted card placement
	public List<EVRONIACard> m_availCards;
	public bool m_allowsUserInteraction = false;

	public EVRONIAObject m_rotationTemplate;
	public Image m_background;


	static int g_fieldCtr = 0;
	/// <summary>
	/// Registers in the owner's m_fieldObjects, which destroy undoes, and restores at once if the
	/// model already holds cards.
	/// </summary>
	public static EVRONIACardField field(VELDETOCardField f, EVRONIAGame parent, string templateName, int resizeType = 1)
	{
		GameObject go = EVRONIACardSpriteStorage.current.FieldPrefab.instantiate();
		EVRONIACardField field = go.GetComponent<EVRONIACardField>();
		field.m_owner = parent;
		RectTransform t = parent.find<RectTransform>(templateName);
		go.transform.SetParent(t, false);
		field.m_cardTemplate = t.transform.Find("card").GetComponent<RectTransform>();
		field.m_cardPrefab = EVRONIACardSpriteStorage.current.CardPrefab;
		
		field.m_model = f;
		f.m_view = field;
		field.m_rows = f.m_rows;
		field.m_resizeType = resizeType;
		field.m_availCards = new List<EVRONIACard>();
		field.m_view = t.GetComponent<RectTransform>();
		field.m_owner.m_fieldObjects.Add(field);
		if (f.cards().Count != 0) {
			field.restore();
		}
		return field;
	}

	protected override void onAwake()
	{
		base.onAwake();
		m_background = this.find<Image>("Back");
	}

   

	/// <summary>
	/// Entries are read column by column, m_rows at a time from the top, so cardsPerRow is really
	/// the column count. Entries past the last full column are not placed. Cards are scaled to the
	/// template's shorter side wide and its longer side tall.
	/// </summary>
	public virtual List<EVRONIACard> placeCards(List<EVRONIACard> pieceArray)
	{
		int cardsPerRow = pieceArray.Count/m_rows;
		if (cardsPerRow < 1) {
			logMsg("no cards");
			return pieceArray;
		}
		int x, y, xoff;
		int newHw, newVw;
		int newCardsPerRow;
		int mW = (int) Mathf.Max(m_cardTemplate.rect.width, m_cardTemplate.rect.height);
		int mH = (int) Mathf.Min(m_cardTemplate.rect.width, m_cardTemplate.rect.height);
		bool needsFinish = false;
		int xoffmax = mH;
		int xoffmax1 = xoffmax + 8;
		int xoffmin = xoffmax;
		if (m_resizeType == 1) {
			xoffmin = 1;
		}

		newHw = (int) m_view.rect.width;
		newVw = (int) m_view.rect.height;

		int vStep = 120;

		x = 0;
		y = 0;
		// When the columns don't fit, fewer are used. For example, a width of 150 with mH and the
		// minimum step both 60 gives floor(90/60)+1 = 2 columns.
		if (newHw < xoffmax + (cardsPerRow - 1) * xoffmin) {
			newCardsPerRow = Mathf.Max((int) Mathf.Floor((newHw - xoffmax) / xoffmin) + 1, 1);
		} else {
			newCardsPerRow = cardsPerRow;
		}

		if (newCardsPerRow < 2) {
			xoff = xoffmin;
		} else {
			// A 60x90 template, a width of 400 and five columns give (400-60)/4 = 85, capped to
			// 68; columns then sit centred at -136, -68, 0, 68 and 136.
			xoff = (newHw - xoffmax) / (newCardsPerRow - 1);
			if (xoff > xoffmax1) {
				xoff = xoffmax1;
			}
		}

		int cc = cardsPerRow;
		int pos = 0;
		// Spare height is shared between rows and kept between 15 and 120. A height of 300, a card
		// of 90 and two rows give 210, clamped to 120, so the rows sit at 60 and -60.
		if (m_rows > 1) {
			if (m_resizeType == 1) {
				vStep = Mathf.Max(Mathf.Min(((newVw - mW)/(m_rows - 1)), vStep), 15);
			} else {
				 vStep = Mathf.Max(Mathf.Min(((newVw - mW)/(m_rows - 1)), vStep), 15);
			}
		} else {
			vStep = 0;
		}
		// If fewer columns fit than exist, the next pass restarts at the same x and y, drawing
		// later columns over earlier ones.
		while (cc > 0) {
			int cc1 = Mathf.Min(newCardsPerRow, cc);
			int horOff = x - (xoff * (Mathf.Min(newCardsPerRow, cc) - 1))/2;
			while (cc1 > 0) {
				int ypos = y + ((m_rows  - 1) * vStep)/2;
				for (int i = 0; i < m_rows; ++i) {
					// Null entries still advance pos and ypos, leaving an empty slot.
					if (pieceArray[pos] != null) {
						EVRONIACard card = pieceArray[pos];
						RectTransform cardRect = card.find<RectTransform>();
						// A straight layout re-sends every card. Otherwise a card already at its
						// slot is left alone, placeholders snap to m_rotationTemplate's rotation
						// instantly, and dealt cards animate in with a tilt of getRnd(0, 10) minus
						// 5.
						if (m_straight) {
							// Only the first card sent gets onMoveEnd, so onArrange is hooked once
							// per call.
							if (needsFinish == false) {
								card.onMoveEnd = onArrange;
								needsFinish = true;
							}
							card.rotateTo(0,
										  m_immediate ? 0.0f : card.m_animationDuration,
										  0.0f,
										  EVRONIATweenBase.Method.EaseInOut);

							card.scaleTo(mH/cardRect.rect.width, 
										 mW/cardRect.rect.height,
										 m_immediate ? 0.0f : card.m_animationDuration,
										 0.0f,
										 EVRONIATweenBase.Method.EaseInOut);
							card.moveTo(horOff, ypos,
										m_immediate ? 0.0f : card.m_animationDuration,
										0.0f,
									   	EVRONIATweenBase.Method.EaseInOut);
							card.alphaTo<RectTransform>(1.0f,
														m_immediate ? 0.0f : card.m_animationDuration,
														0.0f);
						} else if (card.transform.localPosition.x != horOff ||
							       card.transform.localPosition.y != ypos) {
							if (!m_availCards.Contains(card)) {
								if (needsFinish == false) {
									card.onMoveEnd = onArrange;
									needsFinish = true;
								}
								float rnd = LGCommon.getRnd(0, 10) - 5;
								card.rotateTo(rnd,
											  m_immediate ? 0.0f : card.m_animationDuration,
											  0.0f,
											  EVRONIATweenBase.Method.EaseInOut);

								card.scaleTo(mH/cardRect.rect.width, 
											 mW/cardRect.rect.height,
											 m_immediate ? 0.0f : card.m_animationDuration,
											 0.0f,
											 EVRONIATweenBase.Method.EaseInOut);
								card.moveTo(horOff, ypos,
											m_immediate ? 0.0f : card.m_animationDuration,
											0.0f,
											  EVRONIATweenBase.Method.EaseInOut);
								card.alphaTo<RectTransform>(1.0f,
														m_immediate ? 0.0f : card.m_animationDuration,
														0.0f);
								m_owner.bringSubviewToFront(card);
							} else {
								if (needsFinish == false) {
									card.onMoveEnd = onArrange;
									needsFinish = true;
								}
								card.rotateTo(m_rotationTemplate.rotation());
								card.scaleTo(mH/cardRect.rect.width,
											 mW/cardRect.rect.height);
								card.moveTo(horOff, ypos);
								card.alphaTo<RectTransform>(1.0f, 0.0f, 0.0f);
								m_owner.bringSubviewToFront(card);
							}
						}
						card.placed = true;
					}
					pos++;
					ypos -= vStep;
				}
				cc -= 1;
				cc1 -= 1;
				horOff += xoff;
			}
		}
		return pieceArray;
	}


	protected void onArrange(MonoBehaviour oo)
	{
		arrange(m_cards);
	}

	public virtual void arrange(List<ILGVCard> cards)
	{}


	/// <summary>
	/// Builds one entry per model card: null where no view exists. Views without a model become
	/// placeholders, yellow unless their index is a multiple of m_rows (a column's top row).
	/// Earlier placeholders are destroyed first.
	/// </summary>
	public override void displayCards(float delay = 0)
	{
		List<EVRONIACard> arr = new List<EVRONIACard>();
		// release all available cards
		List<EVRONIACard> toDispose = new List<EVRONIACard>();
		if (m_availCards.Count > 0) {
			foreach (EVRONIACard c in m_availCards) {
				if (toDispose.Contains(c) == false) {
					c.destroy();
					toDispose.Add(c);
				} else if (c != null) {
					c.destroy();
				}
				
			}
			m_availCards.Clear();
		}

		int i = 0;
		for (i = 0; i < m_model.cards().Count; ++i) {
			if (i >= m_cards.Count) {
				arr.Add(null);
				continue;
			}
			EVRONIACard c = m_cards[i] as EVRONIACard;
			if (c == null) {
				arr.Add(null);
				continue;
			} else {
				if (c.m_model == null && toDispose.Contains(c) == false) {
					m_availCards.Add(c);
					if (i % m_rows != 0) {
						logMsg("yellow");
						c.setYellow();
					} else {
						logMsg("white");
						c.setWhite();
					}
					arr.Add(c);
				} else {
					arr.Add(c);
				}
			}
		}
		// Extra model-less views past the model count are appended as placeholders, each followed
		// by a null slot.
		for (; i < m_cards.Count; ++i) {
			EVRONIACard card = m_cards[i] as EVRONIACard;
			if (card != null && card.m_model == null && toDispose.Contains(card) == false) {
				m_availCards.Add(card);
				if (i % m_rows != 0) {
					logMsg("yellow");
					card.setYellow();
				} else {
					logMsg("white");
					card.setWhite();
				}
				arr.Add(card);
				arr.Add(null);
			}
		}
		toDispose.Clear();
		// The immediate path uses an unnamed event, which is why Animate unsubscribes only named
		// ones.
		if (delay == 0.0f) {
			LGEvent e = LGEvent.lgEvent("", 0, this, arr);
			Animate(e);
		} else {
			string s = "placeCardsField_" + (++g_fieldCtr);
			eventSign(s, Animate);
			eventSchedule(s, 1, 0, (long)((delay) * 1000.0f), arr);
		}
	}

	public void Animate(LGEvent e)
	{
		if (e.m_name != "") {
			eventUnsign(e.m_name, Animate);
		}
		List<EVRONIACard> cards = e.m_data as List<EVRONIACard>;
		for (int i = 0; i < cards.Count; ++i) {
			EVRONIACard c = cards[i];
			if (c == null) {
				continue;
			}
			if (c.m_model != null) {
				c.disclosed = false;
				m_owner.bringSubviewToFront(c);
				if (c.find<RectTransform>().getAlpha() == 0.0f) {
					c.alphaTo<RectTransform>(1.0f, 1.0f, 0.0f);
				}	
			}
		}
		if (m_allowsUserInteraction) {
			placeCards(cards);
		} else {
			placeCards(cards);
		}
	}

	/// <summary>
	/// With two slots and pos 4, slots 2 and 3 become null and the card lands at index 4.
	/// </summary>
	public override void placeCard(ILGVCard card, int pos)
	{
		logMsg("placeCard");
		(card as EVRONIACard).transform.SetParent(this.transform);
		if (pos == m_cards.Count) {
			m_cards.Add(card);
		} else if (pos < m_cards.Count) {
			m_cards[pos] = card;
		} else {
			while (m_cards.Count < pos) {
				m_cards.Add(null);
			}
			m_cards.Add(card);
		}
	}

	
	/// <summary>
	/// The slot is emptied rather than removed so other cards keep their indices. Once no slot
	/// holds a card with a model, the whole list, placeholders included, is cleared.
	/// </summary>
	public override void removeCard(ILGVCard card)
   	{
		m_cards[m_cards.IndexOf(card)] = null;

		bool allEmpty = true;

		foreach (EVRONIACard s in m_cards) {
			if (s != null && s.m_model != null) {
				allEmpty = false;
				break;
			}
		}
		if (allEmpty) {
			m_cards.Clear();
		}
   	}

   	/// <summary>
   	/// Discards current views via clean and rebuilds them from the model at the template's spot,
   	/// then lays them out and displays them.
   	/// </summary>
   	public override void restore()
   	{
   		if (m_model == null) {
   			return;
   		}
   		clean();
   		
		for (int i = 0; i < m_model.cards().Count; ++i) {
			VELDETOCard m = m_model.cards()[i];
			if (m.m_gap) {
				m_cards.Add(null);
			} else {
				EVRONIACard c = EVRONIACard.card(m_cardPrefab, m_owner);
				c.m_model = m;
				m.m_view = c;
				m_owner.bringSubviewToFront(c);
				c.scaleTo(m_cardTemplate.rect.width/c.GetComponent<RectTransform>().rect.width, 
							 		 m_cardTemplate.rect.height/c.GetComponent<RectTransform>().rect.height);
				c.transform.SetParent(this.transform);
				c.transform.position = m_cardTemplate.transform.position;
				m_cards.Add(c);
			}
		}
		List<EVRONIACard> arr = new List<EVRONIACard>();
		if (m_availCards.Count > 0) {
			foreach (EVRONIACard c in m_availCards) {
				c.destroy();
			}
		}
		m_availCards.Clear();
		for (int i = 0; i < m_cards.Count; ++i) {
			EVRONIACard card = m_cards[i] as EVRONIACard;
			if (card == null) {
				arr.Add(null);
			} else {
				if (card.m_model == null) {
					m_availCards.Add(card);
					if (i % m_rows != 0) {
						card.setYellow();
					} else {
						card.setWhite();
					}
					arr.Add(card);
				} else {
					m_owner.bringSubviewToFront(card);
					card.disclosed = false;
					if (m_immediate) {
						card.alphaTo<RectTransform>(0, 0, 0);
					}
					arr.Add(card);
				}
			}
		}

		placeCards(arr);
		displayCards(0.0f);
   	}

	public override void destroy()
    {
		m_owner.m_fieldObjects.Remove(this);
		base.destroy();
    }
}
}
