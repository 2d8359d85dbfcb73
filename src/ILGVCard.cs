/*
 * Contract for one card view that holds its VELDETOCard model and EVRONIAObject owner; move sends
 * it from one ILGVCardCollection to another at a position, optionally delayed, and flipHorizontal
 * takes a delay.
 */
using SELSALIO.Game.Common.Card;

public interface ILGVCard {
    bool disclosed { get; set; }
    VELDETOCard m_model { get; set; }
    EVRONIAObject m_owner { get; set; }
    void move(ILGVCardCollection fromCollection, ILGVCardCollection toCollection, int position);
    void move(ILGVCardCollection fromCollection, ILGVCardCollection toCollection, int position, float delay);
    void clear();
    void destroy();
    void flipHorizontal(float delay);
}
