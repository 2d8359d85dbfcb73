/*
 * Builds a card deck view from the sprite storage's prefabs. It places the deck under the named
 * template and links view and model both ways. It then fills the deck with cardsCount card views
 * set to card 0, each sized to the template's "card" child.
 */
using System.Collections.Generic;
using UnityEngine;

using UnityEngine.UI;
using SELSALIO.Common;
using SELSALIO.Game.Common.Card;
using SELSALIO.Common.Events;
using SELSALIO.Game.Common;

namespace SELSALIO.Game.Blackjack {
	public class EVRONIABlackjackDeck : EVRONIACardDeck {

		public static EVRONIACardDeck deckBlackjack(VELDETOCardDeck d, EVRONIAGame parent, string templateName, int cardsCount = 39) {
			// create a deck
			GameObject deckPrefab = EVRONIACardSpriteStorage.current.DeckPrefab.instantiate();
			EVRONIACardDeck deck = deckPrefab.GetComponent<EVRONIACardDeck>();
			deck.cardsCount = cardsCount;
			deck.m_owner = parent;
			// The parent must hold a RectTransform with this name, and that object must have a
			// child named "card".
			RectTransform deckTemplate = parent.find<RectTransform>(templateName);
			deckPrefab.transform.SetParent(deckTemplate, false);
			deck.m_cardTemplate = deckTemplate.transform.Find("card").GetComponent<RectTransform>();
			deck.m_model = d;
			d.m_view = deck;
			deck.m_cardPrefab = EVRONIACardSpriteStorage.current.CardPrefab;
			deck.m_cardViews = new List<EVRONIACard>();
			for (int i = 0; i < deck.cardsCount; i++) {
				GameObject cardPrefab = deck.m_cardPrefab.instantiate();
				cardPrefab.transform.SetParent(deck.cardsPlace, false);
				EVRONIACard card = cardPrefab.GetComponent<EVRONIACard>();
				deck.m_cardViews.Add(card);
				card.setCard(0);
				RectTransform rt = (RectTransform)cardPrefab.transform;
				// Each card sits one twenty-fifth of the template width further right. With a
				// width of 100, card 10 sits at x = 40.
				rt.localPosition = new Vector3(deck.m_cardTemplate.rect.width / 25f * i, 0, 0);
				// Scales each card by the ratio of the template's size to its own rect, so it
				// matches the template at any prefab size.
				@card.scaleTo(deck.m_cardTemplate.rect.width / rt.rect.width, deck.m_cardTemplate.rect.height / rt.rect.height);
			}

			deck.setImage();

			return deck;
		}
	}
}
