/*
 * Joker seat model: the base seat plus hand, trick and trump accessors and an m_lastVzatka flag.
 */
using SELSALIO.Game.Common.Card;
using SELSALIO.Game.Common.Place;

namespace SELSALIO.Game.Joker.Place {
	public interface ILGMJokerPlace : ILGMGamePlace {
		VELDETOCardHand hand ();
		VELDETOCardTrick trick ();
		VELDETOCardTrump trump ();

		bool m_lastVzatka { get; set; }
	}
}
