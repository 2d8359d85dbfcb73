/*
 * Model of another player's seat at the Debertz table. It owns the seat's hand, its pile of won
 * tricks and a trump holder, and keeps per-round flags for bidding, trick winning, the swap and
 * combos. The game calls getCards, turnCard, turnReplace, declareCombo, declareBella, winTrick and
 * loseTrick as play goes on. Each moves cards and passes display work to the optional
 * EVRONIADebertzPlace view. onTimerUpdate turns the flags into the seat light.
 */
using System.Collections.Generic;
using SELSALIO.Models;
using SELSALIO.Common;
using SELSALIO.Game.Common.Place;
using SELSALIO.Game.Common.Card;

namespace SELSALIO.Game.Debertz.Place {
	public class VELDETODebertzPlace : VELDETOGamePlace, ILGMDebertzPlace {

		/// <summary>
		/// Set in onCreate from m_game. Its m_state, m_deck, m_field and m_trumpCard drive the card
		/// moves below.
		/// </summary>
		public VELDETODebertz m_gameDebertz;
		/// <summary>
		/// Null when the attached view is not an EVRONIADebertzPlace. Every use below checks it
		/// first.
		/// </summary>
		public EVRONIADebertzPlace m_placeDebertz;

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
		/// <summary>
		/// Combos collected for this seat. turnCard drops them if a card is played while
		/// m_comboSaid is still false.
		/// </summary>
		private List<string> _m_combo = new List<string>();
		private bool _m_comboSaid = false;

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

		public VELDETODebertzPlace(int id, VELDETOPlace place, VELDETOUser user) : base(id, place, user) {
		}

		protected sealed override void onSetView(ILGVGamePlace view) {
			base.onSetView(view);
			m_placeDebertz = m_view as EVRONIADebertzPlace;
			if (m_placeDebertz != null)
				m_placeDebertz.updateDebertz();
		}

		/// <summary>
		/// Ids come from the seat id, so seat 2 gets hand 2001 and trick 2002, while the trump
		/// holder uses 0. clear() runs last so every flag starts reset.
		/// </summary>
		protected override bool onCreate() {
			m_gameDebertz = m_game as VELDETODebertz;

			m_hand = VELDETOCardHand.hand();
			m_hand.m_nullify = false;
			m_hand.m_id = m_id * 1000 + 1;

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
		/// A clear while a round runs keeps the hand, tricks, round scores and flags. They are
		/// wiped only once isRoundRun is false, and the game score only once isGameRun is false.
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

		/// <summary>
		/// Bid and combo state is dropped at once. The hand, tricks and the other flags wait for
		/// clear, which wipes them only when no round is running.
		/// </summary>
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
		/// During bidding the bid winner is blue and the others are green while the place runs.
		/// During trick play the last trick winner is blue. In other states m_light is left
		/// unchanged here.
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
		/// A new deal drops any combo and hides the three terz markers before the cards move from
		/// the deck into the hand.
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
		/// Unsaid combos are dropped before the state check, so they go even when the card does not
		/// move. The card lands in field slot m_id - 1, so seat 3 uses slot 2.
		/// </summary>
		public void turnCard(float delay, VELDETOCard card) {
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
		}

		/// <summary>
		/// The hand card chosen by seven is swapped for a new card carrying the trump card's id.
		/// The view receives both cards before that id is zeroed.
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

		/// <summary>
		/// m_lastVzatka keeps this seat blue in onTimerUpdate until loseTrick or a reset clears it.
		/// The won cards go to m_trick.
		/// </summary>
		public void winTrick(float delay, VELDETOCardSet cards) {
			if (m_gameDebertz.m_state != VELDETODebertz.stateDrawing) return;
			m_lastVzatka = true;
			m_light = VELDETOGamePlaceLight.VELDETOGamePlaceLightBlue;
			cards.move(m_trick, delay);
			LGApplication.app().sounds().playCardTrick(delay);
		}

		/// <summary>
		/// White lasts only until the next onTimerUpdate during trick play, which then sets green
		/// or none.
		/// </summary>
		public void loseTrick() {
			if (m_gameDebertz.m_state != VELDETODebertz.stateDrawing) return;
			m_lastVzatka = false;
			m_light = VELDETOGamePlaceLight.VELDETOGamePlaceLightWhite;
		}
	}
}
