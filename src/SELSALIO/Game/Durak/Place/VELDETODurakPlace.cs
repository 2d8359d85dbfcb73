/*
 * Model side of a Durak seat: it owns a card hand created in onCreate, resets its game score at
 * game begin and end, and refills the hand from recovery data.
 */
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Models;
using SELSALIO.Game.Common;
using SELSALIO.Game.Common.Card;
using SELSALIO.Game.Common.Place;

namespace SELSALIO.Game.Durak.Place
{
	public class	VELDETODurakPlace: VELDETOGamePlace
	{
		public				VELDETOCardHand	m_hand;

		public				VELDETODurakPlace():					base()									{}
		public				VELDETODurakPlace(int id, VELDETOPlace place, VELDETOUser user): base(id,place, user)	{}

		protected override sealed void			onSetView		(ILGVGamePlace view)						
		{
			base.onSetView(view);
		}
		protected override sealed bool			onCreate		()											{m_hand	= VELDETOCardHand.hand(); return true;}
		protected override sealed void 			onGameBegin		(bool begin)								{m_scoreGame	= 0;}
		protected override sealed void			onGameEnd		()											
		{
			m_hand.clean();
			// Occupied if someone sits here; otherwise empty and joinable if canEnter() allows, or
			// else plain empty.
			m_state		= isOccupy()? VELDETOGamePlaceState.VELDETOGamePlaceStateOccupy : canEnter()? VELDETOGamePlaceState.VELDETOGamePlaceStateEmptyJoin : VELDETOGamePlaceState.VELDETOGamePlaceStateEmpty;
			m_scoreGame	= 0;
		}

		protected override sealed void			onLoadRecoverData(LGData data, bool immediate)				
		{
			if (data==null || data.node("RecoverData")==null || data.node("RecoverData").node("gameInfo")==null)
			{
				return;
			}
			// The trump suit comes from the card id in deckInfo's kozyr attribute.
			LGCardSuit suit =  VELDETOCard.card(data.node("RecoverData").node("gameInfo").node("deckInfo").attrInt("kozyr")).m_suit;
		    m_hand.cleanImmediate();
			m_hand.m_trump  = suit;
			// Seat ids map to user nodes one lower, so seat 1 reads user0; when that node is
			// absent, the hand has already been cleared and given the trump.
			LGData u = data.node("RecoverData").node("gameInfo").node("user"+(m_id-1).ToString());
			if (u==null){return;}
            // Cards are read from c0 upward, and the loop stops at the first missing index.
            for (int i=0; u.isAttr("c"+i.ToString());++i)
            {
				VELDETOCard.card(u.attrInt("c"+i.ToString())).move(m_hand);
			}
		}
	}
}
