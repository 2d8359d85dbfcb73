/*
 * The model for one Bura seat: its hand, its trick pile and the m_used list. It resets scores and
 * card holders at game and round boundaries and rebuilds its hand, scores and trump suit from a
 * recovery data tree.
 */
using SELSALIO.Common;
using SELSALIO;
using SELSALIO.Models;
using SELSALIO.Game.Common;
using SELSALIO.Game.Common.Card;
using SELSALIO.Game.Common.Place;
using System.Collections.Generic;

namespace SELSALIO.Game.Bura.Place
{
	public class VELDETOBuraPlace: VELDETOGamePlace
	{
		public VELDETOCardHand m_hand;
		public VELDETOCardTrick m_trick;
		/// <summary>
		/// Cleared at each round start, round end and game end.
		/// </summary>
		public List<object> m_used = new List<object>();

		public VELDETOBuraPlace()
		{
		}
	
		public VELDETOBuraPlace(int id, VELDETOPlace place, VELDETOUser user): base(id, place, user)
		{
		}
	
		protected sealed override void onSetView(ILGVGamePlace view)
		{
			base.onSetView(view);
		}
	
		protected sealed override bool onCreate()
		{
			m_hand = VELDETOCardHand.hand();
			m_trick = new VELDETOCardTrick();
			return true;
		}
	
		protected sealed override void onGameBegin(bool begin)
		{
			m_scoreGame = 0;
			m_scoreRound = 0;
			m_scoreOrder = 0;
		}
	
		protected sealed override void onRoundBegin(bool begin)
		{
			m_scoreRound = 0;
			m_scoreOrder = 0;
			m_used.Clear();
			m_trick.clean();
		}
	
		protected sealed override void onGameEnd()
		{
			m_hand.clean();
			m_used.Clear();
			m_trick.clean();
			// After a game the seat becomes occupied, empty but joinable, or empty, depending on
			// isOccupy and canEnter.
			m_state = (isOccupy()) ? VELDETOGamePlaceState.VELDETOGamePlaceStateOccupy : ((canEnter()) ? VELDETOGamePlaceState.VELDETOGamePlaceStateEmptyJoin : VELDETOGamePlaceState.VELDETOGamePlaceStateEmpty);
			m_scoreGame = 0;
			m_scoreRound = 0;
			m_scoreOrder = 0;
		}
	
		protected sealed override void onRoundEnd()
		{
			m_hand.clean();
			m_used.Clear();
			m_trick.clean();
		}
	
		/// <summary>
		/// Returns without changes when the RecoverData or gameInfo node is missing. The trump suit
		/// comes from the card whose ID is in the deckInfo "kozyr" attribute. Seat m_id reads the
		/// node "user"+(m_id-1), so seat 1 reads "user0".
		/// </summary>
		protected sealed override void onLoadRecoverData(LGData data, bool immediate)
		{
			if (data == null || data.node("RecoverData") == null || data.node("RecoverData").node("gameInfo") == null) {
				return;
			}
			LGCardSuit suit = VELDETOCard.card(data.node("RecoverData").node("gameInfo").node("deckInfo").attrInt("kozyr")).m_suit;
			m_hand.cleanImmediate();
			m_hand.m_trump = suit;
			LGData dataUser = data.node("RecoverData").node("gameInfo").node("user"+(m_id-1).ToString());
			if (dataUser == null) {
				return;
			}
			// Scores come from the "player" node whose place matches m_id; if several match, the
			// last one wins.
			for (int i=0; i<data.node("RecoverData").nodeCount(); i++) {
				if (data.node("RecoverData").node(i).name() != "player") {
					continue;
				}
				if (data.node("RecoverData").node(i).attrInt("place") != m_id) {
					continue;
				}
				m_scoreGame = data.node("RecoverData").node(i).attrInt("score");
				m_scoreRound = data.node("RecoverData").node(i).attrInt("points");
			}
			
			// Cards are read from attributes c0, c1 and so on, stopping at the first index that is
			// missing.
			for (int i=0; dataUser.isAttr("c"+i.ToString()); i++) {
				VELDETOCard.card(dataUser.attrInt("c"+i.ToString())).move(m_hand);
			}
		}
	}
}
