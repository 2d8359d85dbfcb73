/*
 * Adds a refresh, a replace start with trump and own card, combo declaration and a delayed bella
 * to ILGVGamePlace.
 */
using SELSALIO.Game.Common.Card;

public interface ILGVDebertzPlace : ILGVGamePlace {
    void updateDebertz();
    void replaceBegin(VELDETOCard trump, VELDETOCard my);
    void declareCombo(int combo, string card);
    void declareBella(float delay);
}
