/*
 * Wraps a VELDETOCardSet model and moves the views of its cards from one collection view to
 * another. Each card is removed from the source and placed into the destination at the position
 * the model gives it. Both collections are then redrawn, either at once or with a delay.
 */
using SELSALIO.Common;

namespace SELSALIO.Game.Common.Card {
  public class EVRONIACardSet : LGObject {
    public float m_delay;
    public VELDETOCardSet m_model;

    public static EVRONIACardSet set() {
      return new EVRONIACardSet();
    }

    public static EVRONIACardSet set(VELDETOCardSet h) {
      return new EVRONIACardSet {m_model = h};
    }

    /// <summary>
    /// This overload acts only when m_delay is 0 and does nothing otherwise. fromCollection may be
    /// null, and then cards are only placed.
    /// </summary>
    public void move(ILGVCardCollection fromCollection, ILGVCardCollection toCollection) {
      if (m_delay == 0) {
        toCollection.setDelay(0);
        for (var j = 0; j < m_model.cards().Count; j++) {
          fromCollection?.setDelay(0);
          var k = m_model.cards()[j];
          fromCollection?.removeCard(k.m_view);
          toCollection.placeCard(k.m_view, m_model.position(k));
        }

        fromCollection?.displayCards(0);
        toCollection.displayCards(0);
      }
    }

    /// <summary>
    /// The delay is applied to both collections before any card moves, and is passed on again to
    /// displayCards.
    /// </summary>
    public void move(ILGVCardCollection fromCollection, ILGVCardCollection toCollection, float delay) {
      toCollection.setDelay(delay);
      for (var j = 0; j < m_model.cards().Count; j++) {
        fromCollection?.setDelay(delay);
        var k = m_model.cards()[j];
        fromCollection?.removeCard(k.m_view);
        toCollection.placeCard(k.m_view, m_model.position(k));
      }

      fromCollection?.displayCards(delay);
      toCollection.displayCards(delay);
    }
  }
}
