/*
 * Deck callbacks for a card returned or drawn, a shuffle, and two cleanup forms.
 */
using SELSALIO.Game.Common.Card;

public interface ILGVCardDeck {
    void onReturnCard(VELDETOCard card);
    void onDrawCard(VELDETOCard card);
    void onShuffle();
    void clean();
    void cleanImmediate();
}
