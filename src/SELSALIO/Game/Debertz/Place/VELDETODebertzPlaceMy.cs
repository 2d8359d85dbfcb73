/*
 * Handles traffic with the server for the local seat. The offer methods, each guarded by the game
 * state, open the bet, pass or replace dialog on the game view or mark cards in the hand view. The
 * player's answers come back through bet, pass, replace and turnWithCard. Each builds an LGData
 * "turn" record with an "action" attribute and hands it to gameTurnMake on the game's adapter.
 * m_replace links the two sides: offerReplace stores it and replace reads it, so replace does
 * nothing until an offer has set it.
 */
using System.Collections.Generic;
using SELSALIO.Models;
using SELSALIO.Common;
using SELSALIO.Game.Common.Card;
using SELSALIO.Game.Common.Place;

namespace SELSALIO.Game.Debertz.Place {
	/// <summary>
	/// Seat model for the local player. It mirrors VELDETODebertzPlace and also sends bids, swaps and
	/// plays to the server and shows the matching dialogs.
	/// </summary>
	public class VELDETODebertzPlaceMy : VELDETOGamePlaceMy, ILGMDebertzPlace {

		public VELDETODebertz m_gameDebertz;
		/// <summary>
		/// Null when the attached view is not an EVRONIADebertzPlaceMy. Every use below checks it
		/// first.
		/// </summary>
		public EVRONIADebertzPlaceMy m_placeDebertz;

		private VELDETOCardHand m_hand;
		private VELDETOCardTrick m_trick;
		private VELDETOCardTrump m_trump;
		private bool _m_bidWinner = false;
		private bool _m_bidPasser = false;
		private bool _m_vist = false;
		private bool _m_play = false;
		private bool _m_turn = false;
		private bool _m_lastVzatka = false;
		private int _m_replace = 0;
		private List<string> _m_combo = new List<string>();
		private bool _m_comboSaid = false;

		public VELDETODebertzPlaceMy() {
		}

		public VELDETOCardHand hand() { return m_hand; }
		public VELDETOCardTrick trick() { return m_trick; }
		public VELDETOCardTrump trump() { return m_trump; }
		public bool m_bidWinner { get { return _m_bidWinner; } set { _m_bidWinner = value; } }
		public bool m_bidPasser { get { return _m_bidPasser; } set { _m_bidPasser = value; } }
		public bool m_vist { get { return _m_vist; } set { _m_vist = value; } }
		public bool m_play { get { return _m_play; } set { _m_play = value; } }
		public bool m_turn { get { return _m_turn; } set { _m_turn = value; } }
		public bool m_lastVzatka { get { return _m_lastVzatka; } set { _m_lastVzatka = value; } }
		public int m_replace { get { return _m_replace; } set { _m_replace = value; } }
		public List<string> m_combo { get { return _m_combo; } set { _m_combo = value; } }
		public bool m_comboSaid { get { return _m_comboSaid; } set { _m_comboSaid = value; } }

		public VELDETODebertzPlaceMy(int id, VELDETOPlace place, VELDETOUser user) : base(id, place, user) {
		}

		protected override void onSetView(ILGVGamePlace view) {
			base.onSetView(view);
			m_placeDebertz = m_view as EVRONIADebertzPlaceMy;
			if (m_placeDebertz != null)
				m_placeDebertz.updateDebertz();
		}

		/// <summary>
		/// The seat is marked occupied at creation. The suit and value orders are set on the
		/// VELDETOCard type rather than on this hand. The value order places 10 between K and A.
		/// Hand and trick ids follow the same seat-based scheme as the other seats, e.g. seat 1
		/// gets 1001 and 1002.
		/// </summary>
		protected override bool onCreate() {
			m_state = VELDETOGamePlaceState.VELDETOGamePlaceStateOccupy;

			m_gameDebertz = m_game as VELDETODebertz;

			m_hand = VELDETODebertzHand.handDebertz();
			m_hand.m_nullify = false;
			m_hand.m_id = m_id * 1000 + 1;
			VELDETOCard.setSuitsOrder("1,2,3,4");
			VELDETOCard.setValuesOrder("6,7,8,9,J,Q,K,10,A");

			m_trick = VELDETOCardTrick.trick();
			m_trick.m_id = m_id * 1000 + 2;

			m_trump = VELDETOCardTrump.trump();
			m_trump.m_id = 0;

			m_combo = new List<string>();
			m_comboSaid = false;

			clear();

			return true;
		}

		protected override void onDestroy() {
			clear();
		}

		/// <summary>
		/// Same reset rules as VELDETODebertzPlace: round state is wiped only when no round runs,
		/// and the game score only when no game runs.
		/// </summary>
		protected override void onClear() {
			if (m_game.isRoundRun() == false) {
				m_hand.clean();
				m_hand.setTrump(LGCardSuit.LGCardSuitNone);
				m_trick.clean();
				m_trump.clean();
				m_scoreRound = 0;
				m_scoreOrder = 0;

				m_bidWinner = false;
				m_bidPasser = false;
				m_vist = false;
				m_play = false;
				m_turn = false;
				m_replace = 0;
				m_lastVzatka = false;

				m_combo = new List<string>();
				m_comboSaid = false;
			}
			if (m_game.isGameRun() == false) {
				m_scoreGame = 0;
			}
		}

		protected override void onEnterAsCreator() {
		}

		protected override void onLeaveAsCreator() {
		}

		protected override void onEnterAsWaiter() {
		}

		protected override void onLeaveAsWaiter() {
		}

		protected override void onEnterAsPlayer() {
		}

		protected override void onLeaveAsPlayer() {
		}

		protected override void onEnterAsWatcher() {
		}

		protected override void onLeaveAsWatcher() {
		}

		protected override void onPlayerEnter(VELDETOGameUser user) {
			clear(0.0f);
		}

		protected override void onPlayerLeave(VELDETOGameUser user) {
			clear(0.1f);
		}

		protected override void onGameBeginOffer() {
		}

		protected override void onGameBeginVote(bool vote) {
		}

		protected override void onGameBegin(bool begin) {
		}

		protected override void onGameEnd() {
			clear(1.5f);
		}

		protected override void onRoundBeginOffer() {
		}

		protected override void onRoundBeginVote(bool vote) {
		}

		protected override void onRoundBegin(bool begin) {
		}

		protected override void onRoundEnd() {
			m_bidPasser = false;
			m_bidWinner = false;
			m_vist = false;
			m_play = false;
			m_combo.Clear();
			m_comboSaid = false;
			clear(1.5f);
		}

		protected override void onSurrenderOffer() {
		}

		protected override void onSurrenderVote(bool vote) {
		}

		protected override void onSurrender(bool surrender) {
		}

		protected override void onDrawOffer() {
		}

		protected override void onDrawVote(bool vote) {
		}

		protected override void onDraw(bool draw) {
		}

		/// <summary>
		/// Same light rules as the other seats. The refresh goes to the local seat view.
		/// </summary>
		protected override void onTimerUpdate() {
			base.onTimerUpdate();
			if (m_gameDebertz.m_state == VELDETODebertz.stateTrump) {
				if (m_bidWinner)
					m_light = VELDETOGamePlaceLight.VELDETOGamePlaceLightBlue;
				else
					m_light = m_place.m_running ? VELDETOGamePlaceLight.VELDETOGamePlaceLightGreen : VELDETOGamePlaceLight.VELDETOGamePlaceLightNone;
			}
			else if (m_gameDebertz.m_state == VELDETODebertz.stateDrawing) {
				if (m_lastVzatka)
					m_light = VELDETOGamePlaceLight.VELDETOGamePlaceLightBlue;
				else
					m_light = m_place.m_running ? VELDETOGamePlaceLight.VELDETOGamePlaceLightGreen : VELDETOGamePlaceLight.VELDETOGamePlaceLightNone;
			}
			
			if (m_placeDebertz != null)
				m_placeDebertz.updateDebertz();
		}

		protected override void onTurnOffer() {
		}

		protected override void onTurnOffer(VELDETOGamePlace place) {
		}

		protected override void onTurnMake(bool make) {
		}

		protected override void onTurnMake(bool make, VELDETOGamePlace place) {
		}

		/// <summary>
		/// Combos and terz markers are cleared before the deal moves cards from the deck into the
		/// hand.
		/// </summary>
		public void getCards(float delay, VELDETOCardSet cards) {
			m_combo.Clear();
			m_comboSaid = false;
			if (m_placeDebertz != null) {
				m_placeDebertz.m_terz1.gameObject.SetActive(false);
				m_placeDebertz.m_terz2.gameObject.SetActive(false);
				m_placeDebertz.m_terz3.gameObject.SetActive(false);
			}
			cards.move(m_gameDebertz.m_deck, m_hand, delay);
			m_hand.m_view.cardsPropertyActive(null, false, false);
		}

		/// <summary>
		/// Used by turnWithCard for the player's own play. Unlike turnCardN it keeps collected
		/// combos. Afterwards the hand view gets the same null-set calls that offerCards makes when
		/// no offered card is in the hand.
		/// </summary>
		public void turnCard(float delay, VELDETOCard card) {
			if (m_gameDebertz.m_state != VELDETODebertz.stateDrawing) return;
			card.move(m_gameDebertz.m_field, m_id - 1, delay);
			LGApplication.app().sounds().playCardPut(delay);
			if (m_hand.m_view != null) {
				m_hand.m_view.cardsPropertyActive(null, false, true);				
				m_hand.m_view.cardsPropertyShadowed(null, false, true);
			}
		}

		/// <summary>
		/// Drops unsaid combos first, even outside trick play, then moves the card exactly as
		/// turnCard does.
		/// </summary>
		public void turnCardN(float delay, VELDETOCard card) {
			if ((m_comboSaid == false) && (m_combo.Count > 0)) {
				m_combo.Clear();
				m_comboSaid = false;
				if (m_placeDebertz != null) {
					m_placeDebertz.m_terz1.gameObject.SetActive(false);
					m_placeDebertz.m_terz2.gameObject.SetActive(false);
					m_placeDebertz.m_terz3.gameObject.SetActive(false);
				}
			}
			if (m_gameDebertz.m_state != VELDETODebertz.stateDrawing) return;
			card.move(m_gameDebertz.m_field, m_id - 1, delay);
			LGApplication.app().sounds().playCardPut(delay);
			if (m_hand.m_view != null) {
				m_hand.m_view.cardsPropertyActive(null, false, true);				
				m_hand.m_view.cardsPropertyShadowed(null, false, true);
			}
		}

		/// <summary>
		/// The view receives the old and the new card before the trump card's id is zeroed, and the
		/// new card then joins the hand.
		/// </summary>
		public void turnReplace(int seven) {
			VELDETOCard card = m_hand.cardUse(seven);
			VELDETOCard replace = VELDETOCard.card(m_gameDebertz.m_trumpCard.m_id);
			m_combo.Clear();
			m_comboSaid = false;
			if (m_placeDebertz != null) {
				m_placeDebertz.replaceBegin(replace, card);
			}
			m_gameDebertz.m_trumpCard.m_id = 0;
			replace.move(m_hand);
			LGApplication.app().sounds().playCardPrikup(0.0f);
		}

		public void declareCombo(int combo, string card) {
			if (m_placeDebertz != null) {
				m_placeDebertz.declareCombo(combo, card);
			}
		}

		public void declareBella(float delay) {
			if (m_placeDebertz != null) {
				m_placeDebertz.declareBella(delay);
			}
		}

		public void winTrick(float delay, VELDETOCardSet cards) {
			if (m_gameDebertz.m_state != VELDETODebertz.stateDrawing) return;
			m_lastVzatka = true;
			m_light = VELDETOGamePlaceLight.VELDETOGamePlaceLightBlue;
			cards.move(m_trick, delay);
			LGApplication.app().sounds().playCardTrick(delay);
		}

		public void loseTrick() {
			if (m_gameDebertz.m_state != VELDETODebertz.stateDrawing) return;
			m_lastVzatka = false;
			m_light = VELDETOGamePlaceLight.VELDETOGamePlaceLightWhite;
		}

		/// <summary>
		/// A "suit" action with suit 0 is the pass. bet sends the same record with the chosen suit
		/// number.
		/// </summary>
		public void pass(float delay) {
			LGData data = LGData.lgData("turn");
			data.attrAddStr("action", "suit");
			data.attrAddInt("suit", 0);
			(m_game.m_adapterHelper as LGADebertz).gameTurnMake(data);
		}

		public void bet(float delay, int bet) {
			LGData data = LGData.lgData("turn");
			data.attrAddStr("action", "suit");
			data.attrAddInt("suit", bet);
			(m_game.m_adapterHelper as LGADebertz).gameTurnMake(data);
		}

		/// <summary>
		/// Needs trick play and a pending swap from offerReplace. The swap is shown locally through
		/// turnReplace before the record goes out. Then the hand view is called with a null set and
		/// false.
		/// </summary>
		public void replace(float delay) {
			if (m_gameDebertz.m_state != VELDETODebertz.stateDrawing) return;
			if (m_replace == 0) return;
			turnReplace(m_replace);
			LGData data = LGData.lgData("turn");
			data.attrAddStr("action", "replace");
			data.attrAddInt("replace", m_replace);
			(m_game.m_adapterHelper as LGADebertz).gameTurnMake(data);
			m_hand.m_view.cardsPropertyActive(null, false, false);
		}

		/// <summary>
		/// The card moves locally at once, then its id is sent as set_card.
		/// </summary>
		public void turnWithCard(VELDETOCard card) {
			turnCard(0.0f, card);
			LGData data = LGData.lgData("turn");
			data.attrAddStr("action", "set_card");
			data.attrAddInt("set_card", card.m_id);
			(m_game.m_adapterHelper as LGADebertz).gameTurnMake(data);
		}

		/// <summary>
		/// Sends 0, the trump card's suit and 0. For values like these, EVRONIADebertzBet.update
		/// hides the outer buttons and presets the middle suit.
		/// </summary>
		public void offerPass(float delay) {
			if (m_gameDebertz.m_state != VELDETODebertz.stateTrump) return;
			if (m_gameDebertz.m_view != null)
				(m_gameDebertz.m_view as EVRONIADebertz).showBetPass(this, 0, (int)m_gameDebertz.m_trumpCard.m_suit, 0);
		}

		/// <summary>
		/// Opens the pass variant of the bet dialog with up to three suits, where 0 stands for no
		/// suit.
		/// </summary>
		public void offerPassBet(float delay, int s1, int s2, int s3) {
			if (m_gameDebertz.m_state != VELDETODebertz.stateTrump) return;
			if (m_gameDebertz.m_view != null)
				(m_gameDebertz.m_view as EVRONIADebertz).showBetPass(this, s1, s2, s3);
		}

		/// <summary>
		/// Same as offerPassBet but opens the dialog through showBetMake.
		/// </summary>
		public void offerBet(float delay, int s1, int s2, int s3) {
			if (m_gameDebertz.m_state != VELDETODebertz.stateTrump) return;
			if (m_gameDebertz.m_view != null)
				(m_gameDebertz.m_view as EVRONIADebertz).showBetMake(this, s1, s2, s3);
		}

		/// <summary>
		/// m_replace is stored before the dialog opens, so the dialog's Replace button, which calls
		/// replace(0), finds it. It stays set even when there is no view.
		/// </summary>
		public void offerReplace(float delay, int replace) {
			if (m_gameDebertz.m_state != VELDETODebertz.stateDrawing) return;
			m_replace = replace;
			if (m_gameDebertz.m_view != null)
				(m_gameDebertz.m_view as EVRONIADebertz).showReplace(this);
		}

		/// <summary>
		/// The offered cards are looked up in the hand by their string form. If found, they are
		/// marked active and not shadowed. Otherwise the whole hand view gets null-set calls with
		/// false.
		/// </summary>
		public void offerCards(float delay, VELDETOCardSet cards) {
			if (m_gameDebertz.m_state != VELDETODebertz.stateDrawing) return;
			if (m_hand.cardsFind(cards.toString()) != null)
			{
				if (m_hand.m_view != null)
				{
					m_hand.m_view.cardsPropertyActive(cards, true, true);				
					m_hand.m_view.cardsPropertyShadowed(cards, false, true);
				}
			}
			else
			{
				if (m_hand.m_view != null)
				{
					m_hand.m_view.cardsPropertyActive(null, false, false);
					m_hand.m_view.cardsPropertyShadowed(null, false, false);
				}
			}
		}
	}
}
