/*
 * Debertz seat model on top of the base seat: hand, trick and trump accessors, bidding and play
 * flags, an int m_replace, string combos with a said flag, and actions for getting cards, turning
 * a card, declaring combos and bella, and winning or losing a trick, several of which take a float
 * delay first.
 */
using System.Collections.Generic;
using SELSALIO.Game.Common.Card;
using SELSALIO.Game.Common.Place;

namespace SELSALIO.Game.Debertz.Place {
	public interface ILGMDebertzPlace : ILGMGamePlace {
		VELDETOCardHand hand ();
		VELDETOCardTrick trick ();
		VELDETOCardTrump trump ();

		bool m_bidWinner { get; set; }
		bool m_bidPasser { get; set; }
		bool m_vist { get; set; }
		bool m_play { get; set; }
		bool m_turn { get; set; }
		bool m_lastVzatka { get; set; }
		int m_replace { get; set; }
		List<string> m_combo { get; set; }
		bool m_comboSaid { get; set; }

		void getCards (float delay, VELDETOCardSet cards);
		void turnCard (float delay, VELDETOCard card);
		void turnReplace (int seven);
		void declareCombo (int combo, string card);
		void declareBella (float delay);
		void winTrick (float delay, VELDETOCardSet cards);
		void loseTrick ();
	}
}
