/*
 * Pref seat model on top of the base seat: hand and trick, first-hand, declarer, whist,
 * half-whist, pass and vzyatka flags, int counters m_pulya, m_mountain, m_whistLeft and
 * m_whistRight, a cards string and turn flags. It also has an update from XML data and actions for
 * dealing, bids, prikup, snesti, order, whisting, opening cards, hitting and taking a vzyatka.
 */
using SELSALIO.Common;
using SELSALIO.Game.Common.Card;
using SELSALIO.Game.Common.Place;
using SELSALIO.Models;

namespace SELSALIO.Game.Pref.Place {
	public interface ILGMPrefPlace : ILGMGamePlace {
		VELDETOCardHand hand ();
		VELDETOCardTrick trick ();

		bool m_firstHand { get; set; }
		/// <summary>
		/// m_order, setBid and setOrder all use the VELDETOPref.LGPrefOrder type.
		/// </summary>
		VELDETOPref.LGPrefOrder m_order { get; set; }
		bool m_declarer { get; set; }
		bool m_whist { get; set; }
		bool m_halfWhist { get; set; }
		bool m_pass { get; set; }
		bool m_vzyatkaChallenger { get; set; }
		bool m_vzyatkaWinner { get; set; }
		int m_pulya { get; set; }
		int m_mountain { get; set; }
		int m_whistLeft { get; set; }
		int m_whistRight { get; set; }
		string m_cards { get; set; }
		bool m_myTurn { get; set; }
		bool m_myTurnPassCard { get; set; }
		bool m_selfGame { get; set; }

		// MARK : ILGGameSlot
		void updatePlaceModelByXmlData (LGData data);

		/// <summary>
		/// Methods suffixed WithDelay take the delay last, unlike the Debertz and Tysacha
		/// contracts, which put it first.
		/// </summary>
		void getCardsFromDeckWithDelay (float delay);
		void setBid (VELDETOPref.LGPrefOrder bid);
		void getPrikupCardsWithDelay (float delay);
		void snestiTwoCardsWithDelay (VELDETOCardSet cards, float delay);
		void setOrder (VELDETOPref.LGPrefOrder order);
		void setExitWithout3 ();

		// MARK : actions
		void whist ();
		void halfWhist ();
		void pass ();
		void openCards (VELDETOCardSet cards);
		VELDETOCard cardToHit (int cid);
		void offerHitCardsWithDelay (VELDETOCardSet cards, float delay);
		void turnHitCardWithDelay (VELDETOCard card, float delay);
		void hitCardWithDelay (VELDETOCard card, float delay);
		void getVzyatkaWithDelay (VELDETOCardSet cards, float delay);
	}
}
