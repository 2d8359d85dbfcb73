/*
 * Adds to ILGVGame prompts for a VELDETOJokerPlaceMy: a bet with min, max and forbidden values,
 * trump, joker choices, and a tip.
 */
using SELSALIO.Game.Joker.Place;

public interface ILGVJoker : ILGVGame {
    void showBetMake(VELDETOJokerPlaceMy place, int min, int max, int forbidden);
    void showTrump(VELDETOJokerPlaceMy place);
    void showJoker(VELDETOJokerPlaceMy place);
    void showJokerAdd(VELDETOJokerPlaceMy place);
    void showJokerTip(int tip);
    void hideJokerTip();
}
