/*
 * Tysacha seat model on top of the base seat. It has hand, trick and trump accessors, game and
 * round int counters, bid and m_lastVzatka flags, and may/did flag pairs for raspisat and
 * peresdat. Each action takes a float delay first, covering dealing, bets, the talon, passing
 * cards forward or back, hits, marriages by LGCardSuit and taking a vzatka.
 */
using SELSALIO.Game.Common.Card;
using SELSALIO.Game.Common.Place;

namespace SELSALIO.Game.Tysacha.Place {
	public interface ILGMTysachaPlace : ILGMGamePlace {
		VELDETOCardHand hand ();
		VELDETOCardTrick trick ();
		VELDETOCardTrump trump ();

		int m_gamePalka { get; set; }
		int m_gameBochka { get; set; }

		int m_roundVzatka { get; set; }
		int m_roundBochka { get; set; }
		bool m_roundSamosval { get; set; }

		bool m_bidWinner { get; set; }
		bool m_bidPasser { get; set; }
		bool m_lastVzatka { get; set; }

		/// <summary>
		/// These permission flags pair with m_raspisal and m_peresdal below, which the raspisat and
		/// peresdat actions correspond to.
		/// </summary>
		bool m_mayPeresdat { get; set; }
		bool m_mayRaspisat { get; set; }

		bool m_raspisal { get; set; }
		bool m_peresdal { get; set; }

		void getCards (float delay, VELDETOCardSet cards);
		void setBet (float delay, int bet);
		void pass (float delay);
		void makeBet (float delay, int bet);
		void openTalon (float delay, VELDETOCardSet cards);
		void getTalon (float delay, VELDETOCardSet cards);
		void raspisat (float delay, bool raspisat);
		void peresdat (float delay, bool redeal);
		void forvCard (float delay, VELDETOCard card);
		void backCard (float delay, VELDETOCard card);
		void giveCards (float delay, VELDETOCardSet cards);
		void changeBet (float delay, int bet);
		void hitCard (float delay, VELDETOCard card);
		void declareMarriage (float delay, LGCardSuit suit);
		void getVzatka (float delay, VELDETOCardSet cards);
	}
}
