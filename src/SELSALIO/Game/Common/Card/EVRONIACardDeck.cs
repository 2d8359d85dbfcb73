/*
 * Shows a deck as a small stack of card images whose visible count follows how many cards remain
 * in the linked model, and animates cards leaving and rejoining it. The deck method builds and
 * links the view. onDrawCard creates a view for a drawn card, onReturnCard drops a card's view,
 * and placeCard fades a view back onto the deck. When a delay is set, those steps are scheduled as
 * named events; Animate1 and Animate2 handle them and unsubscribe themselves.
 */
using UnityEngine;
using System.Collections.Generic;
using SELSALIO.Common.Events;

namespace SELSALIO.Game.Common.Card
{
public class EVRONIACardDeck : EVRONIACardCollection, ILGVCardDeck
{
	public RectTransform cardsPlace;
	public int cardsCount = 3;
	[HideInInspector]
	public List<EVRONIACard> m_cardViews;

	float m_delay;
	/// <summary>
	/// Builds the deck under the parent's child named templateName, whose child "card" gives the
	/// size and spot every card view is scaled and moved to. Model and view are linked before
	/// setImage, which does nothing without a model.
	/// </summary>
	public static EVRONIACardDeck deck(VELDETOCardDeck d, EVRONIAGame parent, string templateName)
	{
		GameObject go = EVRONIACardSpriteStorage.current.DeckPrefab.instantiate();
		EVRONIACardDeck deck = go.GetComponent<EVRONIACardDeck>();
		deck.m_owner = parent;
		RectTransform t = parent.find<RectTransform>(templateName);
		go.transform.SetParent(t, false);
		deck.m_cardTemplate = t.transform.Find("card").GetComponent<RectTransform>();
		deck.m_model = d;
		d.m_view = deck;
		deck.m_cardPrefab = EVRONIACardSpriteStorage.current.CardPrefab;
		deck.m_cardViews = new List<EVRONIACard>(); 
		// Each back image is shifted right by a 25th of the template width, so a 100-wide template
		// puts three of them at 0, 4 and 8.
		for (int i = 0; i < deck.cardsCount; ++i) {
			GameObject cardObject = deck.m_cardPrefab.instantiate();
			cardObject.transform.SetParent(deck.cardsPlace, false);
		 	EVRONIACard c = cardObject.GetComponent<EVRONIACard>();
		 	deck.m_cardViews.Add(c);
			c.setCard(0);
		   RectTransform rt = cardObject.transform as RectTransform;
		   rt.localPosition = new Vector3(deck.m_cardTemplate.rect.width/25.0f * i, 0.0f, 0.0f);
		   c.scaleTo(deck.m_cardTemplate.rect.width/rt.rect.width, 
					 deck.m_cardTemplate.rect.height/rt.rect.height);
		}
		deck.setImage();
		return deck;
	}

	protected override void onStart()
	{
		base.onStart();
		m_name = "deck";
		setImage();
	}

	/// <summary>
	/// Shared by all decks, so every scheduled event name is unique and each handler unsubscribes
	/// only its own event.
	/// </summary>
	static int g_deckCtr = 0;
	/// <summary>
	/// With three images and one card left, only the first image stays active; with no cards left,
	/// all are hidden.
	/// </summary>
	public void setImage()
	{
		if (m_model == null) {
			return;
		}
		VELDETOCardDeck m = m_model as VELDETOCardDeck;
		int cardsLeft = m.cards().Count;
		for (int i = 0; i < cardsLeft && i < m_cardViews.Count; ++i) {
			m_cardViews[i].gameObject.SetActive(true);
		}
		for (int i = cardsLeft; i < m_cardViews.Count; ++i) {
			m_cardViews[i].gameObject.SetActive(false);
		}
	}

	public void onReturnCard(VELDETOCard card)
	{
		if (card.m_view != null) {
			m_owner.removeChild(card.m_view as EVRONIAObject); 
			card.m_view = null;
		}
		setImage();
	}

	/// <summary>
	/// Without a delay, the new view is brought to front and the stack updates now. With a delay,
	/// the view waits at the template and Animate1 does both later; the delay in seconds becomes
	/// milliseconds, so 0.5 gives 500.
	/// </summary>
	public void onDrawCard(VELDETOCard card)
	{
		EVRONIACard c = EVRONIACard.card(m_cardPrefab, m_owner);
		c.m_model = card;
		card.m_view = c;
		if (m_delay == 0.0f) {
			m_owner.bringSubviewToFront(c);
		} else {
			c.scaleTo(m_cardTemplate.rect.width/c.GetComponent<RectTransform>().rect.width, 
				 		 m_cardTemplate.rect.height/c.GetComponent<RectTransform>().rect.height);
			c.transform.SetParent(this.transform);
			c.transform.position = m_cardTemplate.transform.position;
			string s = "drawCardDeck_" + (++g_deckCtr);
			eventSign(s, Animate1);
			eventSchedule(s, 1, 0, (long)((m_delay) * 1000.0f), c);
			return;
 		}
		c.scaleTo(m_cardTemplate.rect.width/c.GetComponent<RectTransform>().rect.width, 
			 		 m_cardTemplate.rect.height/c.GetComponent<RectTransform>().rect.height);
		c.transform.SetParent(this.transform);
		c.transform.position = m_cardTemplate.transform.position;
		setImage();
	}

	public void onShuffle()
	{
		setImage();
	}
	
	public override void setDelay(float delay)
	{
		m_delay = delay;
	}

	public void Animate1(LGEvent e)
	{
		eventUnsign(e.m_name, Animate1);

		EVRONIACard c = e.m_data as EVRONIACard;
		// The card may have been destroyed before the event fires, so it is checked, while the
		// stack refreshes either way.
		if (c != null && c.gameObject != null) {
			m_owner.bringSubviewToFront(c);
			c.disclosed = true;
			c.scaleTo(m_cardTemplate.rect.width/c.GetComponent<RectTransform>().rect.width, 
				 		 m_cardTemplate.rect.height/c.GetComponent<RectTransform>().rect.height);
			c.transform.position = m_cardTemplate.transform.position;
		}
		setImage();
	}

	/// <summary>
	/// The view slides and scales to the template while fading to 0, and onDestroyCard runs when
	/// the fade ends.
	/// </summary>
	public override void placeCard(ILGVCard card, int pos)
	{
		EVRONIACard c = card as EVRONIACard;
		if (m_delay == 0.0f) {
			c.highlighted = false;
			c.onAlphaEnd = onDestroyCard;
			c.transform.SetParent(this.transform);
			c.moveTo(m_cardTemplate.transform.localPosition.x,
					 m_cardTemplate.transform.localPosition.y,
					 c.m_animationDuration,
					 0.0f,
					 EVRONIATweenBase.Method.EaseInOut);
			c.scaleTo(m_cardTemplate.rect.width/c.GetComponent<RectTransform>().rect.width, 
				   m_cardTemplate.rect.height/c.GetComponent<RectTransform>().rect.height,
				   	c.m_animationDuration,
				    0.0f,
					EVRONIATweenBase.Method.EaseInOut);
			c.alphaTo(0.0f, 
					 c.m_animationDuration,
					 0.0f);
		} else {
			string s = "placeCardDeck_" + (++g_deckCtr);
			eventSign(s, Animate2);
			eventSchedule(s, 1, 0, (long)((m_delay) * 1000.0f), card);
		}
	}

	public void Animate2(LGEvent e)
	{
		eventUnsign(e.m_name, Animate2);
		EVRONIACard c = e.m_data as EVRONIACard;
		c.highlighted = false;
		c.onAlphaEnd = onDestroyCard;
		c.transform.SetParent(this.transform);
		c.moveTo(m_cardTemplate.transform.localPosition.x,
				 m_cardTemplate.transform.localPosition.y,
				 c.m_animationDuration,
				 0.0f,
				 EVRONIATweenBase.Method.EaseInOut);
		c.scaleTo(m_cardTemplate.rect.width/c.GetComponent<RectTransform>().rect.width, 
				 		 m_cardTemplate.rect.height/c.GetComponent<RectTransform>().rect.height,
				   	c.m_animationDuration,
				    0.0f,
					EVRONIATweenBase.Method.EaseInOut);
		c.alphaTo(0.0f, 
				 c.m_animationDuration,
				 0.0f);
	}

    public override void destroy()
    {
		m_owner.removeChild(this);
		m_cardTemplate = null;
    }

	/// <summary>
	/// Unlinks the model so it no longer points at the removed view.
	/// </summary>
	public void onDestroyCard(EVRONIAObject card)
	{
		EVRONIACard c = card as EVRONIACard;
		if (m_owner != null) {
			m_owner.removeChild(c);
		}
		if (c.m_model != null) { 
			c.m_model.m_view = null;
		}
		c.m_model = null;
		setImage();
	}

	public override void clean()
	{
		base.clean();
		setImage();
	}
}
}
