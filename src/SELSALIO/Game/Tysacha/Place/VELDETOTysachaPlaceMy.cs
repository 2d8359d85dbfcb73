/*
 * Holds one seat's state in a three-seat card game: its hand, vzatka pile and trump marker, plus
 * round and game counters that refresh the seat view when one is attached. The action methods
 * first check the game's m_stage and where the cards currently are. They then move cards between
 * the game's deck, field and the seats' hands, and play sounds. When their turn argument is true,
 * they also build a "turn" LGData packet and pass it to the game's adapter. Several actions reset
 * flags and lights on the two other seats, which are found by wrapping this seat's id within 1..3.
 * onClear keeps round data while a round runs and game totals while a game runs.
 */
using UnityEngine;
using SELSALIO.Common;
using SELSALIO.Models;
using SELSALIO.Game.Common;
using SELSALIO.Game.Common.Card;
using SELSALIO.Game.Common.Place;
using SELSALIO.Game.Tysacha;

namespace SELSALIO.Game.Tysacha.Place
{
	/// <summary>
	/// Seat model exposed to other seats through ILGMTysachaPlace; the other seats reach it via
	/// placeById when an action changes their flags, lights or hands.
	/// </summary>
	public class VELDETOTysachaPlaceMy : VELDETOGamePlaceMy, ILGMTysachaPlace
	{
		public VELDETOTysachaPlaceMy()
			: base()
		{

		}

		public VELDETOTysachaPlaceMy(int id, VELDETOPlace place, VELDETOUser user)
			: base(id, place, user)
		{

		}

		/// <summary>
		/// Set in onCreate by casting m_game; every action method reads m_stage, m_field or m_deck
		/// from it.
		/// </summary>
		public VELDETOTysacha m_gameTysacha;
		/// <summary>
		/// Stays null until onSetView receives a view of this type; the property setters skip the
		/// refresh while it is null.
		/// </summary>
		public EVRONIATysachaPlaceMy m_placeTysacha;

		/// <summary>
		/// Created in onCreate with id m_id * 1000 + 1; other seats read it through hand() when
		/// giveCards and hitCard run.
		/// </summary>
		private VELDETOCardHand m_hand;

		public VELDETOCardHand hand()
		{
			return m_hand;
		}

		private VELDETOCardTrick m_trick;

		public VELDETOCardTrick trick()
		{
			return m_trick;
		}

		private VELDETOCardTrump m_trump;

		public VELDETOCardTrump trump()
		{
			return m_trump;
		}

		private int _m_gamePalka = 0;

		/// <summary>
		/// Each counter and flag from here through m_bidPasser calls updateTysacha on every
		/// assignment, even if the value is unchanged; the flags from m_lastVzatka onward do not
		/// refresh the view.
		/// </summary>
		public int m_gamePalka
		{
			get { return _m_gamePalka; }
			set { _m_gamePalka = value; if (m_placeTysacha != null) m_placeTysacha.updateTysacha(); }
		}

		private int _m_gameBochka = 0;

		public int m_gameBochka
		{
			get { return _m_gameBochka; }
			set { _m_gameBochka = value; if (m_placeTysacha != null) m_placeTysacha.updateTysacha(); }
		}

		private int _m_roundVzatka = 0;

		public int m_roundVzatka
		{
			get { return _m_roundVzatka; }
			set { _m_roundVzatka = value; if (m_placeTysacha != null) m_placeTysacha.updateTysacha(); }
		}

		private int _m_roundBochka = 0;

		public int m_roundBochka
		{
			get { return _m_roundBochka; }
			set { _m_roundBochka = value; if (m_placeTysacha != null) m_placeTysacha.updateTysacha(); }
		}

		private bool _m_roundSamosval = false;

		public bool m_roundSamosval
		{
			get { return _m_roundSamosval; }
			set { _m_roundSamosval = value; if (m_placeTysacha != null) m_placeTysacha.updateTysacha(); }
		}

		private bool _m_bidWinner = false;

		public bool m_bidWinner
		{
			get { return _m_bidWinner; }
			set { _m_bidWinner = value; if (m_placeTysacha != null) m_placeTysacha.updateTysacha(); }
		}

		private bool _m_bidPasser = false;

		public bool m_bidPasser
		{
			get { return _m_bidPasser; }
			set { _m_bidPasser = value; if (m_placeTysacha != null) m_placeTysacha.updateTysacha(); }
		}

		private bool _m_lastVzatka = false;

		/// <summary>
		/// Marks the seat that took the latest vzatka; onTimerUpdate uses it to light this seat
		/// blue during stageKon.
		/// </summary>
		public bool m_lastVzatka
		{
			get { return _m_lastVzatka; }
			set { _m_lastVzatka = value; }
		}
		
		private bool _m_mayPeresdat = false;
		
		public bool m_mayPeresdat
		{
			get { return _m_mayPeresdat; }
			set { _m_mayPeresdat = value; }
		}

		private bool _m_mayRaspisat = false;
		
		public bool m_mayRaspisat
		{
			get { return _m_mayRaspisat; }
			set { _m_mayRaspisat = value; }
		}

		private bool _m_raspisal = false;
		
		public bool m_raspisal
		{
			get { return _m_raspisal; }
			set { _m_raspisal = value; }
		}

		private bool _m_peresdal = false;
		
		public bool m_peresdal
		{
			get { return _m_peresdal; }
			set { _m_peresdal = value; }
		}

		/// <summary>
		/// The base call runs first because it sets m_view, which the cast then reads; a refresh
		/// follows at once so the counters show when the view attaches.
		/// </summary>
		protected override void onSetView(ILGVGamePlace view)
		{
			base.onSetView(view);
			m_placeTysacha = m_view as EVRONIATysachaPlaceMy;
			if (m_placeTysacha != null) m_placeTysacha.updateTysacha();
		}

		protected override bool onCreate()
		{
			// Creating the seat puts it straight into the occupied state.
			m_state = VELDETOGamePlaceState.VELDETOGamePlaceStateOccupy;

			m_gameTysacha = m_game as VELDETOTysacha;

			m_hand = VELDETOCardHand.hand();
			m_hand.m_nullify = false;
			// The ids come from the seat id: for seat 2, the hand is 2001 and the trick is 2002,
			// while the trump always gets 0.
			m_hand.m_id = m_id * 1000 + 1;

			// Card ordering is set on the card class rather than on this seat's sets, and the call
			// repeats each time a seat is created.
			VELDETOCard.setSuitsOrder("1,2,3,4");
			VELDETOCard.setValuesOrder("9,J,Q,K,10,A");

			m_trick = VELDETOCardTrick.trick();
			m_trick.m_id = m_id * 1000 + 2;

			m_trump = VELDETOCardTrump.trump();
			m_trump.m_nullify = false;
			m_trump.m_id = 0;

			clear();

			return true;
		}

		protected override void onDestroy()
		{
			clear();
		}

		protected override void onClear()
		{
			// Cards are emptied and the hand's trump suit cleared only when no round is running,
			// so a clear during a round keeps the cards on the table.
			if (!m_game.isRoundRun())
			{
				m_hand.clean();
				m_hand.setTrump(LGCardSuit.LGCardSuitNone);
				m_trick.clean();
				m_trump.clean();
			}

			// Same condition as above: round scores, bids and per-round flags survive any clear
			// made while a round runs.
			if (!m_game.isRoundRun())
			{
				m_scoreRound = 0;
				m_scoreOrder = 0;
				m_roundVzatka = 0;
				m_roundBochka = 0;
				m_roundSamosval = false;
				m_bidWinner = false;
				m_bidPasser = false;
				m_lastVzatka = false;
				m_mayPeresdat = false;
				m_mayRaspisat = false;
				m_raspisal = false;
				m_peresdal = false;
			}

			// Game totals reset only outside a running game, so clears between rounds keep
			// m_scoreGame, m_gamePalka and m_gameBochka.
			if (!m_game.isGameRun())
			{
				m_scoreGame = 0;
				m_gamePalka = 0;
				m_gameBochka = 0;
			}
		}

		protected override void onEnterAsCreator() { }
		protected override void onLeaveAsCreator() { }

		protected override void onEnterAsWaiter() { }
		protected override void onLeaveAsWaiter() { }

		protected override void onEnterAsPlayer() { }
		protected override void onLeaveAsPlayer() { }

		protected override void onEnterAsWatcher() { }
		protected override void onLeaveAsWatcher() { }

		protected override void onPlayerEnter(VELDETOGameUser user)
		{
			// Clears with 0 when a player enters; a leave passes 0.1, and game end and round end
			// pass 1.5.
			clear(0);
		}

		protected override void onPlayerLeave(VELDETOGameUser user)
		{
			clear(0.1f);
		}
		
		protected override void onGameBeginOffer()
		{

		}

		protected override void onGameBeginVote(bool vote)
		{

		}

		protected override void onGameBegin(bool begin)
		{
		}

		protected override void onGameEnd()
		{
			clear(1.5f);
		}
		
		protected override void onRoundBeginOffer()
		{
			
		}
		
		protected override void onRoundBeginVote(bool vote)
		{

		}

		protected override void onRoundBegin(bool begin)
		{

		}

		protected override void onRoundEnd()
		{
			clear(1.5f);
		}
		
		protected override void onSurrenderOffer()
		{

		}

		protected override void onSurrenderVote(bool vote)
		{

		}

		protected override void onSurrender(bool surrender)
		{

		}

		protected override void onDrawOffer()
		{

		}

		protected override void onDrawVote(bool vote)
		{

		}

		protected override void onDraw(bool draw)
		{

		}

		protected override void onTimerUpdate()
		{
			base.onTimerUpdate();

			// During stageTorg, stagePrikup and stageStavka, the bid winner is lit blue; other
			// seats are lit green if m_place.m_running, otherwise unlit.
			if (m_gameTysacha.m_stage == VELDETOTysacha.stageTorg || m_gameTysacha.m_stage == VELDETOTysacha.stagePrikup || m_gameTysacha.m_stage == VELDETOTysacha.stageStavka)
			{
				if (m_bidWinner) m_light = VELDETOGamePlaceLight.VELDETOGamePlaceLightBlue;
				else m_light = m_place.m_running ? VELDETOGamePlaceLight.VELDETOGamePlaceLightGreen : VELDETOGamePlaceLight.VELDETOGamePlaceLightNone;
			}
			else if (m_gameTysacha.m_stage == VELDETOTysacha.stageKon)
			{
				// During stageKon, the blue light follows m_lastVzatka instead; in any other stage
				// the light is left as it was.
				if (m_lastVzatka) m_light = VELDETOGamePlaceLight.VELDETOGamePlaceLightBlue;
				else m_light = m_place.m_running ? VELDETOGamePlaceLight.VELDETOGamePlaceLightGreen : VELDETOGamePlaceLight.VELDETOGamePlaceLightNone;
			}
		}
		
		protected override void onTurnOffer()
		{

		}

		protected override void onTurnOffer(VELDETOGamePlace place)
		{

		}

		protected override void onTurnMake(bool make)
		{

		}

		protected override void onTurnMake(bool make, VELDETOGamePlace place)
		{

		}
		
		// particular game actions

		public void getCards(float delay, VELDETOCardSet cards)
		{
			// Dealing only happens during stageTorg; cards go from the game deck into this hand,
			// then the hand is made inactive with a null selection.
			if (m_gameTysacha.m_stage != VELDETOTysacha.stageTorg) return;

			cards.move(m_gameTysacha.m_deck, m_hand, delay);
			m_hand.m_view.cardsPropertyActive(null, false, false);
		}

		public void setBet(float delay, int bet)
		{
			// Fallback used by pass and makeBet outside stageTorg: a positive bet makes this seat
			// the winner, while zero or a negative bet marks it as a passer with m_scoreOrder 0.
			if (bet > 0) { m_scoreOrder = bet; m_bidWinner = true; m_bidPasser = false; }
			else { m_scoreOrder = 0; m_bidWinner = false; m_bidPasser = true; }
		}

		public void pass(float delay)
		{
			pass(delay, false);
		}
		
		public void pass(float delay, bool turn)
		{
			// Outside stageTorg, a pass only records a zero bet, changing no lights and sending no
			// packet.
			if (m_gameTysacha.m_stage != VELDETOTysacha.stageTorg) { setBet(delay, 0); return; }

			m_bidWinner = false;
			m_bidPasser = true;
			m_scoreRound = 0;
			m_roundVzatka = 0;
			m_scoreOrder = 0;
			m_light = VELDETOGamePlaceLight.VELDETOGamePlaceLightWhite;
			
			// make turn

			if (!turn) return;

			// The packet carries type "bidding" and pass 1, and the adapter is reached by casting
			// m_adapterHelper to LGATysacha.
			LGData data = LGData.lgData("turn");
			data.attrAddStr("type", "bidding");
			data.attrAddInt("pass", 1);

			((m_game.m_adapterHelper as LGATysacha)).gameTurnMake(data);
		}

		public void makeBet(float delay, int bet)
		{
			makeBet(delay, bet, false);
		}
		
		public void makeBet(float delay, int bet, bool turn)
		{
			// Outside stageTorg, the bet is only recorded through setBet.
			if (m_gameTysacha.m_stage != VELDETOTysacha.stageTorg) { setBet(delay, bet); return; }

			m_scoreOrder = bet;
			m_bidWinner = true;
			m_bidPasser = false;
			m_light = VELDETOGamePlaceLight.VELDETOGamePlaceLightBlue;

			// The next seat wraps from 3 to 1 and the previous one from 1 to 3; for seat 2 these
			// are seats 3 and 1, for seat 3 they are seats 1 and 2.
			int k = (m_id + 1 > 3) ? 1 : m_id + 1;

			ILGMTysachaPlace place = m_gameTysacha.placeById(k) as ILGMTysachaPlace;

			// Only m_bidWinner and the light change on the other seats here; their m_bidPasser is
			// left as it was, unlike in changeBet.
			place.m_bidWinner = false;
			place.m_light = VELDETOGamePlaceLight.VELDETOGamePlaceLightWhite;

			k = (m_id - 1 < 1) ? 3 : m_id - 1;

			place = m_gameTysacha.placeById(k) as ILGMTysachaPlace;

			place.m_bidWinner = false;
			place.m_light = VELDETOGamePlaceLight.VELDETOGamePlaceLightWhite;

			// make turn

			if (!turn) return;

			LGData data = LGData.lgData("turn");
			data.attrAddStr("type", "bidding");
			data.attrAddInt("bet", bet);

			((m_game.m_adapterHelper as LGATysacha)).gameTurnMake(data);
		}

		public void turnPass(float delay)
		{
			// Shows the pass control only in stageTorg and only when the game view exists.
			if (m_gameTysacha.m_stage != VELDETOTysacha.stageTorg) return;
			
			if (m_gameTysacha.m_view != null)
			{
				(m_gameTysacha.m_view as EVRONIATysacha).showPass(this);
			}
		}
		
		public void turnBet(float delay, int betMin, int betMax, int betStep)
		{
			// The same range is shown as a new bet during stageTorg and as a bet change during
			// stageStavka; other stages do nothing.
			if (m_gameTysacha.m_stage != VELDETOTysacha.stageTorg && m_gameTysacha.m_stage != VELDETOTysacha.stageStavka) return;

			if (m_gameTysacha.m_view != null)
			{
				EVRONIATysacha view = m_gameTysacha.m_view as EVRONIATysacha;
				
				if (m_gameTysacha.m_stage == VELDETOTysacha.stageTorg)
				{
					view.showBetMake(this, betMin, betMax, betStep);
				}
				else if (m_gameTysacha.m_stage == VELDETOTysacha.stageStavka)
				{
					view.showBetChange(this, betMin, betMax, betStep);
				}
			}
		}
		
		public void turnRedeal(float delay)
		{
			// The same redeal control is shown in each of the three allowed stages.
			if (m_gameTysacha.m_stage != VELDETOTysacha.stageTorg && m_gameTysacha.m_stage != VELDETOTysacha.stagePrikup && m_gameTysacha.m_stage != VELDETOTysacha.stageStavka) return;

			if (m_gameTysacha.m_view != null)
			{
				EVRONIATysacha view = m_gameTysacha.m_view as EVRONIATysacha;
				
				if (m_gameTysacha.m_stage == VELDETOTysacha.stageTorg)
				{
					view.showRedeal(this);
				}
				else if (m_gameTysacha.m_stage == VELDETOTysacha.stagePrikup)
				{
					view.showRedeal(this);
				}
				else if (m_gameTysacha.m_stage == VELDETOTysacha.stageStavka)
				{
					view.showRedeal(this);
				}
			}
		}

		public void openTalon(float delay, VELDETOCardSet cards)
		{
			if (m_gameTysacha.m_stage != VELDETOTysacha.stagePrikup) return;

			// Requires exactly three cards that are still in the deck; they go to the field with a
			// fixed 0.01 delay, and the caller's delay applies only to the later move into the
			// hand.
			if (cards.cardCountNoGap() != 3) return;
			if (m_gameTysacha.m_deck.cardsFind(cards.toString()) == null) return;

			cards.move(m_gameTysacha.m_field, 0.01f);
			LGApplication.app().sounds().playCardPrikup(0, 1);

			// The three field cards are taken again from the field and handed to getTalon, which
			// checks them once more before moving them.
			VELDETOCardSet talon = m_gameTysacha.m_field.cardsUseCount(3);

			getTalon(delay, talon);
		}

		public void getTalon(float delay, VELDETOCardSet cards)
		{
			if (m_gameTysacha.m_stage != VELDETOTysacha.stagePrikup) return;

			if (cards.cardCountNoGap() != 3) return;
			// The cards must be on the field, so getTalon after openTalon moves the same three
			// cards into the hand and makes the hand active for picking cards.
			if (m_gameTysacha.m_field.cardsFind(cards.toString()) == null) return;

			cards.move(m_hand, delay);
			LGApplication.app().sounds().playCardTrick(delay, 1);
			m_hand.m_view.cardsPropertyActive(null, true, false, delay);
		}

		public void raspisat(float delay, bool rasp)
		{
			raspisat(delay, rasp, false);
		}

		/// <summary>
		/// Valid only in stagePrikup or stageStavka when m_mayRaspisat is set; m_raspisal becomes
		/// true even when raspisat or turn is false, but the packet is sent only when both are
		/// true.
		/// </summary>
		public void raspisat(float delay, bool raspisat, bool turn)
		{
			if (m_gameTysacha.m_stage != VELDETOTysacha.stagePrikup && m_gameTysacha.m_stage != VELDETOTysacha.stageStavka) return;
			if (!m_mayRaspisat) return;

			m_raspisal = true;
			
			if (!turn || !raspisat) return;	

			LGData data = LGData.lgData("turn");
			data.attrAddStr("type", "changebet");
			data.attrAddInt("raspisat", 1);
			
			((m_game.m_adapterHelper as LGATysacha)).gameTurnMake(data);
			m_hand.m_view.cardsPropertyActive(null, false, false);
		}
		
		public void peresdat(float delay, bool redeal)
		{
			peresdat(delay, redeal, false);
		}
		
		/// <summary>
		/// m_peresdal is set whenever the stage and m_mayPeresdat allow it; the packet's "nah"
		/// value is 1 or 0 from redeal, and it is sent only when turn is true.
		/// </summary>
		public void peresdat(float delay, bool redeal, bool turn)
		{
			if (m_gameTysacha.m_stage != VELDETOTysacha.stageTorg && m_gameTysacha.m_stage != VELDETOTysacha.stagePrikup && m_gameTysacha.m_stage != VELDETOTysacha.stageStavka) return;
			if (!m_mayPeresdat) return;
			
			m_peresdal = true;

			if (!turn) return;	

			LGData data = LGData.lgData("turn");
			data.attrAddStr("type", "redeal");
			data.attrAddInt("nah", redeal ? 1 : 0);
			
			((m_game.m_adapterHelper as LGATysacha)).gameTurnMake(data);
			m_hand.m_view.cardsPropertyActive(null, false, false);
		}

		public void forvCard(float delay, VELDETOCard card)
		{
			if (m_gameTysacha.m_stage != VELDETOTysacha.stagePrikup) return;
			// At most two cards can be put on the field; when a move makes the count 2 (for
			// example from 1 to 2), the hand becomes inactive so no third card can be chosen.
			if (m_gameTysacha.m_field.cardCountNoGap() >= 2) return;
			if (m_hand.cardFind(card.m_id) == null) return;

			card.move(m_gameTysacha.m_field, delay);

			if (m_gameTysacha.m_field.cardCountNoGap() >= 2) m_hand.m_view.cardsPropertyActive(null, false, false);

			LGApplication.app().sounds().playCardPut(delay, 1);
		}

		public void backCard(float delay, VELDETOCard card)
		{
			if (m_gameTysacha.m_stage != VELDETOTysacha.stagePrikup) return;
			// A card can come back only while the field holds at most two cards, and the hand
			// becomes active again afterwards.
			if (m_gameTysacha.m_field.cardCountNoGap() > 2) return;
			if (m_gameTysacha.m_field.cardFind(card.m_id) == null) return;
			
			card.move(m_hand, delay);

			m_hand.m_view.cardsPropertyActive(null, true, false);
		}

		public void giveCards(float delay, VELDETOCardSet cards)
		{
			giveCards(delay, cards, false);
		}

		public void giveCards(float delay, VELDETOCardSet cards, bool turn)
		{
			if (m_gameTysacha.m_stage != VELDETOTysacha.stagePrikup) return;

			// Checks only that the cards are on the field, not how many there are; the first card
			// goes to the next seat and the second to the previous seat.
			if (m_gameTysacha.m_field.cardsFind(cards.toString()) == null) return;

			int k = (m_id + 1 > 3) ? 1 : m_id + 1;

			ILGMTysachaPlace place1 = m_gameTysacha.placeById(k) as ILGMTysachaPlace;

			k = (m_id - 1 < 1) ? 3 : m_id - 1;

			ILGMTysachaPlace place2 = m_gameTysacha.placeById(k) as ILGMTysachaPlace;

			// The card string is read before the moves, and the packet sends that string.
			string talon = cards.toString();

			cards.cardAt(0).move(place1.hand(), delay);
			cards.cardAt(1).move(place2.hand(), delay);

			LGApplication.app().sounds().playCardTrick(delay, 1);
			
			if (!turn) return;

			LGData data = LGData.lgData("turn");
			data.attrAddStr("type", "talon");
			data.attrAddStr("cards", talon);

			((m_game.m_adapterHelper as LGATysacha)).gameTurnMake(data);
			m_hand.m_view.cardsPropertyActive(null, false, false);
		}

		public void changeBet(float delay, int bet)
		{
			changeBet(delay, bet, false);
		}

		public void changeBet(float delay, int bet, bool turn)
		{
			// Valid only in stageStavka: this seat becomes the winner and the two other seats
			// become passers with white lights.
			if (m_gameTysacha.m_stage != VELDETOTysacha.stageStavka) return;

			m_scoreOrder = bet;
			m_bidPasser = false;
			// Setting m_lastVzatka here means that once play reaches stageKon, onTimerUpdate
			// lights this seat blue until another seat takes a vzatka.
			m_bidWinner = m_lastVzatka = true;
			m_light = VELDETOGamePlaceLight.VELDETOGamePlaceLightBlue;

			int k = (m_id + 1 > 3) ? 1 : m_id + 1;

			ILGMTysachaPlace place = m_gameTysacha.placeById(k) as ILGMTysachaPlace;

			place.m_bidPasser = true;
			place.m_bidWinner = false;
			place.m_light = VELDETOGamePlaceLight.VELDETOGamePlaceLightWhite;

			k = (m_id - 1 < 1) ? 3 : m_id - 1;

			place = m_gameTysacha.placeById(k) as ILGMTysachaPlace;

			place.m_bidPasser = true;
			place.m_bidWinner = false;
			place.m_light = VELDETOGamePlaceLight.VELDETOGamePlaceLightWhite;

			// make turn

			if (!turn) return;

			LGData data = LGData.lgData("turn");
			data.attrAddStr("type", "changebet");
			data.attrAddInt("bet", bet);

			((m_game.m_adapterHelper as LGATysacha)).gameTurnMake(data);
		}

		public void turnCards(float delay, VELDETOCardSet cards)
		{
			if (m_gameTysacha.m_stage != VELDETOTysacha.stageKon) return;

			// If all the given cards are in this hand, only those are made active and unshadowed;
			// otherwise the whole hand is made inactive and unshadowed.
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

		public void hitCard(float delay, VELDETOCard card)
		{
			hitCard(delay, card, false);
		}
		
		public void hitCard(float delay, VELDETOCard card, bool turn)
		{
			if (m_gameTysacha.m_stage != VELDETOTysacha.stageKon) return;
			if (m_hand.cardFind(card.m_id) == null) return;
			// A card is refused once the field holds three cards.
			if (m_gameTysacha.m_field.cardCountNoGap() >= 3) return;

			int i = m_id + 1 > 3 ? 1 : m_id + 1;
			int j = m_id - 1 < 1 ? 3 : m_id - 1;

			ILGMTysachaPlace place1 = m_gameTysacha.placeById(i) as ILGMTysachaPlace;
			ILGMTysachaPlace place2 = m_gameTysacha.placeById(j) as ILGMTysachaPlace;

			// A play is refused when this hand holds fewer cards than both other hands: with 5
			// against 6 and 6 it returns, and with 6 against 6 and 5 it goes ahead.
			if (m_hand.cardCountNoGap() < place1.hand().cardCountNoGap() && m_hand.cardCountNoGap() < place2.hand().cardCountNoGap()) return;

			// The card lands in the field slot m_id - 1, so seat 1 fills slot 0 and seat 3 fills
			// slot 2.
			card.move(m_gameTysacha.m_field, m_id - 1, delay);
			LGApplication.app().sounds().playCardPut(delay, 1);
			
			if (!turn) return;

			LGData data = LGData.lgData("turn");
			data.attrAddStr("type", "kon");
			data.attrAddInt("card", card.m_id);

			((m_game.m_adapterHelper as LGATysacha)).gameTurnMake(data);

			if (m_hand.m_view != null)
			{
				m_hand.m_view.cardsPropertyActive(null, false, true);
				m_hand.m_view.cardsPropertyShadowed(null, false, true);
			}
		}

		public void declareMarriage(float delay, LGCardSuit suit)
		{
			if (m_gameTysacha.m_stage != VELDETOTysacha.stageKon) return;
			
			// The trump suit is cleared on every seat first, so after this call only this seat's
			// trump holds the suit, and the game trump is set to match.
			foreach (var place in m_gameTysacha.m_places) { (place as ILGMTysachaPlace).trump().m_suit = LGCardSuit.LGCardSuitNone; }

			m_trump.m_suit = suit;
			m_gameTysacha.m_trump.m_suit = m_trump.m_suit;
			m_hand.setTrump(suit);

			LGApplication.app().sounds().playCardMaryazhMy(0.3f, 1);
		}
		
		public void getVzatka(float delay, VELDETOCardSet cards)
		{
			if (m_gameTysacha.m_stage != VELDETOTysacha.stageKon) return;

			// Needs at least three cards that are all on the field; this seat is then marked as
			// the last taker and lit blue, while the other two are unmarked and lit white.
			if (cards.cardCountNoGap() < 3) return;
			if (m_gameTysacha.m_field.cardsFind(cards.toString()) == null) return;

			m_lastVzatka = true;
			m_light = VELDETOGamePlaceLight.VELDETOGamePlaceLightBlue;

			int k = (m_id + 1 > 3) ? 1 : m_id + 1;
			
			ILGMTysachaPlace place = m_gameTysacha.placeById(k) as ILGMTysachaPlace;
			
			place.m_lastVzatka = false;
			place.m_light = VELDETOGamePlaceLight.VELDETOGamePlaceLightWhite;

			k = (m_id - 1 < 1) ? 3 : m_id - 1;

			place = m_gameTysacha.placeById(k) as ILGMTysachaPlace;
			
			place.m_lastVzatka = false;
			place.m_light = VELDETOGamePlaceLight.VELDETOGamePlaceLightWhite;

			// The cards then move into this seat's vzatka pile, which onClear empties once no
			// round is running.
			cards.move(m_trick, delay);

			LGApplication.app().sounds().playCardTrick(delay, 1);
		}

	}
}
