/*
 * A 36-card Bura deck. shuffleCheck rebuilds a proposed card order from data, deals three cards
 * from the end to each of four trial hands, and rejects the order if m_model.isInCombo finds a
 * combo in any hand. m_model must be set before shuffleCheck runs.
 */
using SELSALIO.Common;
using System;
using SELSALIO;
using SELSALIO.Models;
using SELSALIO.Game.Common;
using SELSALIO.Game.Common.Card;

namespace SELSALIO.Game.Bura
{
	public class VELDETOBuraDeck: VELDETOCardDeck
	{
		public VELDETOBura m_model;
	
		public static VELDETOBuraDeck deck()
		{
			VELDETOBuraDeck n = new VELDETOBuraDeck();
			n.setDeck36();
			return n;
		}
	
		public override bool shuffleCheck(LGData data)
		{
			int k, i;
			VELDETOCardDeck oc = VELDETOCardDeck.deck(m_deck.Count);
			oc.fillFromNode(data);
			VELDETOCardHand[] hands = new VELDETOCardHand[4];
			// Hand 0 takes the last three cards, hand 1 the three before them, and so on, for 12
			// cards in total.
			for (i=0; i<4; i++) {
				hands[i] = new VELDETOCardHand();
				for (k=0; k<3; k++) {
					oc.cardAt(oc.cardCount()-1).move(hands[i]);
				}
			}
			for (k=0; k<4; k++) {
				if (m_model.isInCombo(hands[k].cards()) != null) {
					return false;
				}
			}
			return true;
		}
	}
}
