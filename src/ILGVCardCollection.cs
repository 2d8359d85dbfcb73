/*
 * Contract for a container of ILGVCard views: cards are placed at an index, removed, listed, shown
 * with a delay, and cleaned, cleaned immediately or restored. The property setters act on a whole
 * VELDETOCardSet rather than on single cards, and each takes a modify flag alongside the new
 * value.
 */
using System.Collections.Generic;
using SELSALIO.Game.Common.Card;

public interface ILGVCardCollection {
    void placeCard(ILGVCard card, int pos);
    void removeCard(ILGVCard card);
    void setDelay(float delay);
    /// <summary>
    /// Takes EVRONIAObject so the base view type can report a destroyed card.
    /// </summary>
    void onDestroyCard(EVRONIAObject card);
    List<ILGVCard> cards();
    /// <summary>
    /// The From, To and plain display variants each take the delay as their only argument.
    /// </summary>
    void displayCardsFrom(float delay);
    void displayCardsTo(float delay);
    void displayCards(float delay);
    void cardsPropertyActive(VELDETOCardSet cards, bool active, bool modify);
    void cardsPropertyHighlighted(VELDETOCardSet cards, bool highlighted, bool modify);
    void cardsPropertyShadowed(VELDETOCardSet cards, bool shadowed, bool modify);
    void cardsPropertyDisclosed(VELDETOCardSet cards, bool disclosed, bool modify);
    void cardsPropertyFreezed(VELDETOCardSet cards, bool freezed, bool modify);
    /// <summary>
    /// These delayed overloads match the five property setters above one for one, adding the delay
    /// as the last argument.
    /// </summary>
    void cardsPropertyActive(VELDETOCardSet cards, bool active, bool modify, float delay);
    void cardsPropertyHighlighted(VELDETOCardSet cards, bool highlighted, bool modify, float delay);
    void cardsPropertyShadowed(VELDETOCardSet cards, bool shadowed, bool modify, float delay);
    void cardsPropertyDisclosed(VELDETOCardSet cards, bool disclosed, bool modify, float delay);
    void cardsPropertyFreezed(VELDETOCardSet cards, bool freezed, bool modify, float delay);
    void destroy();
    void clean();
    void cleanImmediate();
    void restore();
}
