/*
 * Adds chip, card, label and highlight steps to ILGVGame, such as moving cards from the deck to
 * places or field and drawing winners.
 */
using SELSALIO.Game.Common.Place;

public interface ILGVPoker : ILGVGame {
    void cleanChips();
    void cleanChipsAnimated();
    void cleanTableLabels();
    void cleanTableHighlights();
    void buttonMove();
    void getCardsFromDeckToPlaces();
    void getCardsFromDeckToField();
    void openCardsOnPlaces();
    void cardsPropertyShadowedOnFinish();
    void tipsHide();
    void moveChipsToField();
    /// <summary>
    /// chips is a long amount and delay defaults to 0f.
    /// </summary>
    void placeChipsOnFieldWithDelay(long chips, float delay = 0f);
    void placeChipsOnField();
    void drawWinPlace(object place);
    void drawWinEnd(object winners);
}
