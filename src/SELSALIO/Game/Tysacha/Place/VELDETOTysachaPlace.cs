/*
 * Models one seat of a three-seat Tysacha card game: its hand, trick and trump card sets, its
 * bidding flags and its round and game counters. The game calls the action methods, which check
 * m_gameTysacha.m_stage and then move cards between this seat's sets and the game's deck and
 * field. Several of them also rewrite the two neighbouring seats, whose ids wrap within 1..3. Most
 * counter and bid-flag setters refresh the attached view on each write. onCreate must run before
 * any action because it builds the card sets, and onClear resets round data only outside a round
 * and game totals only outside a game.
 */
using SELSALIO.Common;
using SELSALIO.Game.Common.Card;
using SELSALIO.Game.Common.Place;
using SELSALIO.Models;

namespace SELSALIO.Game.Tysacha.Place
{
    // Tysacha model game place class
    public class VELDETOTysachaPlace : VELDETOGamePlace, ILGMTysachaPlace
    {
        // Public members
        public VELDETOTysacha m_gameTysacha;        // Game
        /// <summary>
        /// Set in onSetView by casting m_view; it stays null when the view is of another type, and
        /// every notifying setter then skips the refresh.
        /// </summary>
        public EVRONIATysachaPlace MPlacePlayerTysacha;   // This place view
        // Private members
        private VELDETOCardHand m_hand;             // Hand cards
        private VELDETOCardTrick m_trick;           // Trick cards
        private VELDETOCardTrump m_trump;           // Trump cards
        /// <summary>
        /// Backing fields, written only through the properties below so that the scoring ones can
        /// refresh the view.
        /// </summary>
        private int _m_gamePalka;        // Number of palka abroads
        private int _m_gameBochka;       // Number of bochka abroads
        private int _m_roundVzatka;      // Players round score
        private int _m_roundBochka;      // Players round bochka score
        private bool _m_roundSamosval;   // Players lost
        private bool _m_bidWinner;       // Players bet winner
        private bool _m_bidPasser;       // Players bet passer
        private bool _m_lastVzatka;      // Last vzatka pergament flag
        private bool _m_mayPeresdat;     // Optioanl redeal
        private bool _m_mayRaspisat;     // Optioanl rospis
        private bool _m_raspisal;        // Rospisal
        private bool _m_peresdal;        // Peresdal

        //
        // M-methods ...
        //
        public VELDETOCardHand hand() { return m_hand; }
        public VELDETOCardTrick trick() { return m_trick; }
        public VELDETOCardTrump trump() { return m_trump; }
        /// <summary>
        /// Each setter stores the value first and then calls updateTysacha, so the view reads the
        /// new value; the null check lets the model run before a view is attached.
        /// </summary>
        public int m_gamePalka { get { return _m_gamePalka; } set { _m_gamePalka = value; if (MPlacePlayerTysacha != null) MPlacePlayerTysacha.updateTysacha(); } }
        public int m_gameBochka { get { return _m_gameBochka; } set { _m_gameBochka = value; if (MPlacePlayerTysacha != null) MPlacePlayerTysacha.updateTysacha(); } }
        public int m_roundVzatka { get { return _m_roundVzatka; } set { _m_roundVzatka = value; if (MPlacePlayerTysacha != null) MPlacePlayerTysacha.updateTysacha(); } }
        public int m_roundBochka { get { return _m_roundBochka; } set { _m_roundBochka = value; if (MPlacePlayerTysacha != null) MPlacePlayerTysacha.updateTysacha(); } }
        public bool m_roundSamosval { get { return _m_roundSamosval; } set { _m_roundSamosval = value; if (MPlacePlayerTysacha != null) MPlacePlayerTysacha.updateTysacha(); } }
        public bool m_bidWinner { get { return _m_bidWinner; } set { _m_bidWinner = value; if (MPlacePlayerTysacha != null) MPlacePlayerTysacha.updateTysacha(); } }
        public bool m_bidPasser { get { return _m_bidPasser; } set { _m_bidPasser = value; if (MPlacePlayerTysacha != null) MPlacePlayerTysacha.updateTysacha(); } }
        /// <summary>
        /// These five flags store without refreshing the view, so a change shows only after a
        /// notifying setter runs or onSetView is called again.
        /// </summary>
        public bool m_lastVzatka { get { return _m_lastVzatka; } set { _m_lastVzatka = value; } }
        public bool m_mayPeresdat { get { return _m_mayPeresdat; } set { _m_mayPeresdat = value; } }
        public bool m_mayRaspisat { get { return _m_mayRaspisat; } set { _m_mayRaspisat = value; } }
        public bool m_raspisal { get { return _m_raspisal; } set { _m_raspisal = value; } }
        public bool m_peresdal { get { return _m_peresdal; } set { _m_peresdal = value; } }
        //
        // Construct
        //
        public VELDETOTysachaPlace(int id, VELDETOPlace place, VELDETOUser user) : base(id, place, user) { }

        //
        // Common game place methods ...
        //
        protected sealed override void onSetView(ILGVGamePlace view)
        {
            // The cast below reads m_view after the base handler has run.
            base.onSetView(view);
            MPlacePlayerTysacha = m_view as EVRONIATysachaPlace;
            // Immediate refresh so a newly attached view shows the current counters without
            // waiting for the next write.
            if (MPlacePlayerTysacha != null) MPlacePlayerTysacha.updateTysacha();
        }
        protected override bool onCreate()
        {
            // The game must be an VELDETOTysacha. Stage checks throughout read m_gameTysacha without a
            // null check.
            m_gameTysacha = m_game as VELDETOTysacha;
            // Setup hand
            m_hand = VELDETOCardHand.hand();
            m_hand.m_nullify = true;    // The cards in hand are visible only to player
            // Card-set ids come from the seat id: seat 2 gets hand 2001 and trick 2002, so sets of
            // different seats don't share an id.
            m_hand.m_id = (m_id * 1000) + 1;
            // Setup trick
            m_trick = VELDETOCardTrick.trick();
            m_trick.m_id = (m_id * 1000) + 2;
            // Setup trump
            m_trump = VELDETOCardTrump.trump();
            // Every seat's trump set gets id 0, unlike the hand and trick.
            m_trump.m_id = 0;
            // Clear rounds
            clear();
            return true;
        }
        protected override void onDestroy()
        {
            // Clear all
            clear();
        }
        protected override void onClear()
        {
            // Round data is reset only while no round runs, so a clear requested mid-round keeps
            // the hand, trick, bid flags and round counters intact.
            if (!m_game.isRoundRun())
            {
                m_hand.clean();
                m_trick.clean();
                m_trump.clean();
                // Round score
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
            // Game totals survive between rounds and are zeroed only once no game is running.
            if (!m_game.isGameRun())
            {
                m_scoreGame = 0;
                m_roundBochka = 0;
                // Game score
                m_gamePalka = 0;
                m_gameBochka = 0;
            }
        }
        protected override void onEnterAsCreator()
        {
        }
        protected override void onLeaveAsCreator()
        {
        }
        protected override void onEnterAsWaiter()
        {
        }
        protected override void onLeaveAsWaiter()
        {
        }
        protected override void onEnterAsPlayer()
        {
        }
        protected override void onLeaveAsPlayer()
        {
        }
        protected override void onEnterAsWatcher()
        {
        }
        protected override void onLeaveAsWatcher()
        {
        }
        protected override void onPlayerEnter(VELDETOGameUser user)
        {
            // A player entering or leaving triggers a clear with a different argument (0.0 here,
            // 0.1 on leave); the guards in onClear decide what is actually reset.
            clear(0.0f);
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
            // Game end and round end both pass 1.5; which fields go back to zero still depends on
            // isRoundRun and isGameRun at that point.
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
            // In the bidding stages (Torg, Prikup, Stavka) the bid winner is lit blue and other
            // seats green when running, otherwise white; in Kon the last trick taker is blue
            // instead; any other stage leaves m_light as it is.
            if (m_gameTysacha.m_stage == VELDETOTysacha.stageTorg || m_gameTysacha.m_stage == VELDETOTysacha.stagePrikup || m_gameTysacha.m_stage == VELDETOTysacha.stageStavka)
            {
                if (m_bidWinner) m_light = VELDETOGamePlaceLight.VELDETOGamePlaceLightBlue;
                else m_light = (m_place.m_running ? VELDETOGamePlaceLight.VELDETOGamePlaceLightGreen : VELDETOGamePlaceLight.VELDETOGamePlaceLightWhite);
            }
            else if (m_gameTysacha.m_stage == VELDETOTysacha.stageKon)
            {
                if (m_lastVzatka) m_light = VELDETOGamePlaceLight.VELDETOGamePlaceLightBlue;
                else m_light = (m_place.m_running ? VELDETOGamePlaceLight.VELDETOGamePlaceLightGreen : VELDETOGamePlaceLight.VELDETOGamePlaceLightWhite);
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
        //
        // Game ...
        //
        public void getCards(float delay, VELDETOCardSet cards)
        {
            // Dealing is accepted only in Torg; the given cards move from the game deck into this
            // hand after the delay.
            if (m_gameTysacha.m_stage != VELDETOTysacha.stageTorg) return;
            cards.move(m_gameTysacha.m_deck, m_hand, delay);
        }
        public void setBet(float delay, int bet)
        {
            // A positive bet makes this seat the winner with order equal to the bet, for example
            // 120 gives order 120; zero or a negative bet marks a passer with order 0. The
            // neighbours and the light are left unchanged.
            if (bet > 0)
            {
                m_scoreOrder = bet;
                m_bidWinner = true;
                m_bidPasser = false;
            }
            else
            {
                m_scoreOrder = 0;
                m_bidWinner = false;
                m_bidPasser = true;
            }
        }
        public void pass(float delay)
        {
            // @cond STAGE1
            if (m_gameTysacha.m_stage != VELDETOTysacha.stageTorg) { setBet(delay, 0); return; }
            // Outside Torg this falls back to setBet with 0. In Torg it also zeroes the round
            // score, order and vzatka count and turns the light white.
            m_bidWinner = false;
            m_bidPasser = true;
            m_scoreRound = 0;
            m_scoreOrder = 0;
            m_roundVzatka = 0;
            m_light = VELDETOGamePlaceLight.VELDETOGamePlaceLightWhite;
            // @endcond
        }
        public void makeBet(float delay, int bet)
        {
            // @cond STAGE1
            if (m_gameTysacha.m_stage != VELDETOTysacha.stageTorg) { setBet(delay, bet); return; }
            // Outside Torg this only records the bet through setBet. In Torg the seat takes the
            // bid and turns blue, and both neighbours lose the winner flag and turn white.
            m_scoreOrder = bet;
            m_bidWinner = true;
            m_bidPasser = false;
            m_light = VELDETOGamePlaceLight.VELDETOGamePlaceLightBlue;
            // Neighbour ids wrap over seats 1..3: seat 3 has left neighbour 1, seat 1 has right
            // neighbour 3, and seat 2 has left 3 and right 1.
            int p1Id = ((m_id + 1) > 3 ? 1 : m_id + 1);                             // Left player place id
            ILGMTysachaPlace p1 = m_gameTysacha.placeById(p1Id) as ILGMTysachaPlace;  // Left player place
            p1.m_bidWinner = false;
            p1.m_light = VELDETOGamePlaceLight.VELDETOGamePlaceLightWhite;
            int p2Id = ((m_id - 1) < 1 ? 3 : m_id - 1);                             // Right player place id
            ILGMTysachaPlace p2 = m_gameTysacha.placeById(p2Id) as ILGMTysachaPlace;  // Right player place
            p2.m_bidWinner = false;
            p2.m_light = VELDETOGamePlaceLight.VELDETOGamePlaceLightWhite;
            // @endcond
        }
        public void openTalon(float delay, VELDETOCardSet cards)
        {
            // @cond STAGE2
            if (m_gameTysacha.m_stage != VELDETOTysacha.stagePrikup) return;
            // Accepted only in Prikup and only when the deck lookup finds the given cards; they
            // move from the deck to the field with a sound at the same delay.
            if (m_gameTysacha.m_deck.cardsFind(cards.toString()) == null) return;
            cards.move(m_gameTysacha.m_field, delay);
            LGApplication.app().sounds().playCardPrikup(delay, 1.0f);
            // @endcond
        }
        public void getTalon(float delay, VELDETOCardSet cards)
        {
            // @cond STAGE2
            if (m_gameTysacha.m_stage != VELDETOTysacha.stagePrikup) return;
            // The reverse step: talon cards found on the field move into this hand.
            if (m_gameTysacha.m_field.cardsFind(cards.toString()) == null) return;
            cards.move(m_hand, delay);
            LGApplication.app().sounds().playCardPrikup(delay, 1.0f);
            // @endcond
        }
        public void raspisat(float delay, bool raspisat)
        {
            // Only sets the flag, and only in Prikup or Stavka; the flag goes back to false when
            // onClear resets the round.
            if (m_gameTysacha.m_stage != VELDETOTysacha.stagePrikup && m_gameTysacha.m_stage != VELDETOTysacha.stageStavka) return;
            m_raspisal = true;
        }
        public void peresdat(float delay, bool redeal)
        {
            // Sets the flag in any of the three bidding stages and is ignored during Kon.
            if (m_gameTysacha.m_stage != VELDETOTysacha.stageTorg && m_gameTysacha.m_stage != VELDETOTysacha.stagePrikup && m_gameTysacha.m_stage != VELDETOTysacha.stageStavka) return;
            m_peresdal = true;
        }
        public void forvCard(float delay, VELDETOCard card)
        {
            // @cond STAGE2
            if (m_gameTysacha.m_stage != VELDETOTysacha.stagePrikup || m_hand.cardFind(card.m_id) == null) return;
            // In Prikup, a card that is in this hand moves to the game field.
            card.move(m_gameTysacha.m_field, delay);
            LGApplication.app().sounds().playCardPut(delay, 1.0f);
            // @endcond
        }
        public void backCard(float delay, VELDETOCard card)
        {
            // @cond STAGE2
            if (m_gameTysacha.m_field.cardFind(card.m_id) == null) return;
            card.move(m_hand, delay);
            // @endcond
        }
        public void giveCards(float delay, VELDETOCardSet cards)
        {
            // @cond STAGE2
            if (m_gameTysacha.m_stage != VELDETOTysacha.stagePrikup) return;
            // The set must be found in this hand; its first two cards are then routed to the two
            // neighbours' hands.
            if (m_hand.cardsFind(cards.toString()) == null) return;
            VELDETOCard c1 = cards.cardAt(0);
            VELDETOCard c2 = cards.cardAt(1);
            int p1Id = ((m_id + 1) > 3 ? 1 : m_id + 1);                             // Left player place id
            ILGMTysachaPlace p1 = m_gameTysacha.placeById(p1Id) as ILGMTysachaPlace;  // Left player place
            int p2Id = ((m_id - 1) < 1 ? 3 : m_id - 1);                             // Right player place id
            ILGMTysachaPlace p2 = m_gameTysacha.placeById(p2Id) as ILGMTysachaPlace;  // Right player place
            // With a local seat present, the routing depends on whether c1.m_id is positive and on
            // which neighbour is local. For example, with c1.m_id positive and the right neighbour
            // local, the left neighbour gets c2 and the right gets c1.
            if (m_gameTysacha.placeMy() != null)
            {
                if (p1.isMyPlace())
                {
                    if (c1.m_id > 0) c1.move(p1.hand(), delay); else c2.move(p1.hand(), delay);
                }
                else
                {
                    if (c1.m_id > 0 && p2.isMyPlace()) c2.move(p1.hand(), delay); else c1.move(p1.hand(), delay);
                }
                if (p2.isMyPlace())
                {
                    if (c1.m_id > 0) c1.move(p2.hand(), delay); else c2.move(p2.hand(), delay);
                }
                else
                {
                    if (c1.m_id > 0) c2.move(p2.hand(), delay); else c1.move(p2.hand(), delay);
                }
                LGApplication.app().sounds().playCardTrick(delay, 1.0f);
            }
            else
            {
                // With no local seat, the first card always goes left and the second right.
                c1.move(p1.hand(), delay);
                c2.move(p2.hand(), delay);
                LGApplication.app().sounds().playCardTrick(delay, 1.0f);
            }
            // @endcond
        }
        public void changeBet(float delay, int bet)
        {
            // Accepted only in Stavka. It fixes the order at the new bet and sets m_lastVzatka, so
            // this seat is the one lit blue when Kon starts; both neighbours become passers and
            // turn white.
            if (m_gameTysacha.m_stage != VELDETOTysacha.stageStavka) return;
            m_scoreOrder = bet;
            m_bidPasser = false;
            m_bidWinner = m_lastVzatka = true;
            m_light = VELDETOGamePlaceLight.VELDETOGamePlaceLightBlue;
            int p1Id = ((m_id + 1) > 3 ? 1 : m_id + 1);                             // Left player place id
            ILGMTysachaPlace p1 = m_gameTysacha.placeById(p1Id) as ILGMTysachaPlace;  // Left player place
            p1.m_bidPasser = true;
            p1.m_bidWinner = false;
            p1.m_light = VELDETOGamePlaceLight.VELDETOGamePlaceLightWhite;
            int p2Id = ((m_id - 1) < 1 ? 3 : m_id - 1);                             // Right player place id
            ILGMTysachaPlace p2 = m_gameTysacha.placeById(p2Id) as ILGMTysachaPlace;  // Right player place
            p2.m_bidPasser = true;
            p2.m_bidWinner = false;
            p2.m_light = VELDETOGamePlaceLight.VELDETOGamePlaceLightWhite;
        }
        public void hitCard(float delay, VELDETOCard card)
        {
            // @cond STAGE4
            if (m_gameTysacha.m_stage != VELDETOTysacha.stageKon || m_hand.cardFind(card.m_id) == null) return;
            // The field holds at most three played cards, so a fourth play is refused until the
            // trick is taken.
            if (m_gameTysacha.m_field.cardCountNoGap() >= 3) return;
            int p1Id = ((m_id + 1) > 3 ? 1 : m_id + 1);                             // Left player place id
            ILGMTysachaPlace p1 = m_gameTysacha.placeById(p1Id) as ILGMTysachaPlace;  // Left player place
            int p2Id = ((m_id - 1) < 1 ? 3 : m_id - 1);                             // Right player place id
            ILGMTysachaPlace p2 = m_gameTysacha.placeById(p2Id) as ILGMTysachaPlace;  // Right player place
            // A play is refused when this hand holds fewer cards than both neighbours, because
            // that seat has already played in this trick. With counts 6, 7, 7 it is refused; with
            // 7, 7, 6 it is accepted.
            if (m_hand.cardCountNoGap() < p1.hand().cardCountNoGap() && m_hand.cardCountNoGap() < p2.hand().cardCountNoGap()) return;
            // The card goes into field slot m_id - 1, so seat 1 fills slot 0 and seat 3 fills slot
            // 2.
            card.move(m_gameTysacha.m_field, m_id - 1, delay);
            LGApplication.app().sounds().playCardPut(delay, 1.0f);
            // @endcond
        }
        public void declareMarriage(float delay, LGCardSuit suit)
        {
            // Only in Kon. Every seat's trump suit is cleared first, so only this seat holds the
            // suit afterwards, and the game trump and this hand are set to it too.
            if (m_gameTysacha.m_stage != VELDETOTysacha.stageKon) return;
            // Clean all trump suit
            foreach (ILGMTysachaPlace o in m_gameTysacha.m_places) o.trump().m_suit = LGCardSuit.LGCardSuitNone;
            // Set player trump suit
            m_trump.m_suit = suit; m_gameTysacha.m_trump.m_suit = suit;
            m_hand.setTrump(suit);
            // The sound uses a fixed 0.3 rather than the delay argument.
            LGApplication.app().sounds().playCardMaryazhOpponent(0.3f, 1.0f);
        }
        public void getVzatka(float delay, VELDETOCardSet cards)
        {
            // @cond STAGE4
            if (m_gameTysacha.m_stage != VELDETOTysacha.stageKon) return;
            // A trick is taken only as exactly three cards that are all found on the field.
            if (cards.cardCountNoGap() != 3) return;
            if (m_gameTysacha.m_field.cardsFind(cards.toString()) == null) return;
            // The taker becomes the last-trick seat and is lit blue, and both neighbours are reset
            // to white; the cards then move from the field into this seat's trick set.
            m_lastVzatka = true;
            m_light = VELDETOGamePlaceLight.VELDETOGamePlaceLightBlue;
            int p1Id = ((m_id + 1) > 3 ? 1 : m_id + 1);                             // Left player place id
            ILGMTysachaPlace p1 = m_gameTysacha.placeById(p1Id) as ILGMTysachaPlace;  // Left player place
            p1.m_lastVzatka = false;
            p1.m_light = VELDETOGamePlaceLight.VELDETOGamePlaceLightWhite;
            int p2Id = ((m_id - 1) < 1 ? 3 : m_id - 1);                             // Right player place id
            ILGMTysachaPlace p2 = m_gameTysacha.placeById(p2Id) as ILGMTysachaPlace;  // Right player place
            p2.m_lastVzatka = false;
            p2.m_light = VELDETOGamePlaceLight.VELDETOGamePlaceLightWhite;
            cards.move(m_trick, delay);
            LGApplication.app().sounds().playCardTrick(delay, 1.0f);
            // @endcond 
        }
    };
};
