using System.Collections.Generic;
using SELSALIO.Common;
using SELSALIO.Game.Common;
using SELSALIO.Game.Common.Card;
using SELSALIO.Game.Common.Context;
using SELSALIO.Game.Common.Place;
using SELSALIO.Game.Common.Result;
using SELSALIO.Game.Pref.Context;
using SELSALIO.Game.Pref.Place;
using SELSALIO.Models;

namespace SELSALIO.Game.Pref
{
    /// <summary>
    /// Model for one Preferans table (three seats): the deck, the widow line, the open widow card
    /// of an all-pass game, the trick field and the trash, the stage of the deal and the contract.
    /// The server runs the game; the model keeps what it sends and does the bid arithmetic.
    /// </summary>
    public class VELDETOPref : VELDETOGame
    {
        /// <summary>
        /// Stages of a deal as the server numbers them ("gamestate"). The order matters: bidding,
        /// widow, contract, whist, open or closed, misere whist, play.
        /// </summary>
        public enum LGPrefState
        {
            LGPrefStateNone = 0,
            LGPrefStateTorgovlya = 1,
            LGPrefStateSnos = 2,
            LGPrefStateZakaz = 3,
            LGPrefStateWhist = 4,
            LGPrefStateOpenOrClose = 5,
            LGPrefStateMisereSelect = 6,
            LGPrefStateGame = 7,
            LGPrefStateSelfGame = 8
        }

        /// <summary>
        /// Bids and answers. Answers are below None. Suited bids are named by level (1 is six
        /// tricks, 5 is ten) and run spades, clubs, diamonds, hearts, no trump; misere sits under
        /// the nines and misere without widow under the tens, each no-widow bid above its no trump.
        /// </summary>
        public enum LGPrefOrder
        {
            LGPrefOrderExitWithout3 = -4,
            LGPrefOrderHalfWhist = -3,
            LGPrefOrderWhist = -2,
            LGPrefOrderPass = -1,
            LGPrefOrderNone = 0,
            LGPrefOrder1Spades = 1, LGPrefOrder1Clubs, LGPrefOrder1Diamonds, LGPrefOrder1Hearts, LGPrefOrder1NoTrump,
            LGPrefOrder2Spades, LGPrefOrder2Clubs, LGPrefOrder2Diamonds, LGPrefOrder2Hearts, LGPrefOrder2NoTrump,
            LGPrefOrder3Spades, LGPrefOrder3Clubs, LGPrefOrder3Diamonds, LGPrefOrder3Hearts, LGPrefOrder3NoTrump,
            LGPrefOrderMisere,
            LGPrefOrder4Spades, LGPrefOrder4Clubs, LGPrefOrder4Diamonds, LGPrefOrder4Hearts, LGPrefOrder4NoTrump,
            LGPrefOrder9NoPrikup,
            LGPrefOrderMisereNoPrikup,
            LGPrefOrder5Spades, LGPrefOrder5Clubs, LGPrefOrder5Diamonds, LGPrefOrder5Hearts, LGPrefOrder5NoTrump,
            LGPrefOrder10NoPrikup
        }

        /// <summary>
        /// How the deal is played: closed, open (defenders lay their cards open), misere, or all pass.
        /// </summary>
        public enum LGPrefGameType
        {
            LGPrefGameTypeClose = 0,
            LGPrefGameTypeOpen = 1,
            LGPrefGameTypeMisere = 2,
            LGPrefGameTypeRaspasy = 3
        }

        /// <summary>
        /// A defender's answer to a misere ("set" in the misere whist stage).
        /// </summary>
        public enum LGPrefAnswer
        {
            LGPrefAnswerWhist = 1,
            LGPrefAnswerPass = 2
        }

        public LGPrefState m_state;
        public LGPrefGameType m_gameType;
        public LGPrefOrder m_order;
        public int m_countRaspasyRound;

        public VELDETOCardDeck m_deck;
        public VELDETOCardField m_lineField;
        public VELDETOCardField m_roundField;
        public VELDETOCardField m_prikup;
        public VELDETOCardTrash m_trash;

        /// <summary>
        /// Card ids of the last trick taken, in the order they lay on the field.
        /// </summary>
        public List<int> m_lastVzyatka = new List<int>();

        public VELDETOPref()
        {
            m_state = LGPrefState.LGPrefStateNone;
            m_gameType = LGPrefGameType.LGPrefGameTypeClose;
            m_order = LGPrefOrder.LGPrefOrderNone;
        }

        public override VELDETOGamePlace placeNew(VELDETOPlace place)
        {
            VELDETOGamePlace gamePlace;
            if (place == null)
                gamePlace = new VELDETOPrefPlace(0, place, null);
            else if (place.isMyPlace())
                gamePlace = new VELDETOPrefPlaceMy(place.m_id, place, place.m_user);
            else
                gamePlace = new VELDETOPrefPlace(place.m_id, place, place.m_user);

            gamePlace.m_game = this;
            return gamePlace;
        }

        protected override bool onCreate()
        {
            m_lineField = VELDETOCardField.field();
            m_lineField.m_id = 10001;
            m_lineField.m_rows = 1;

            m_deck = VELDETOCardDeck.deck(32);
            m_deck.m_id = 10002;
            m_deck.m_nullify = true;

            // One slot per seat: a seat plays its card to slot id - 1.
            m_roundField = VELDETOCardField.field();
            m_roundField.m_id = 10003;
            m_roundField.m_rows = 1;

            m_prikup = VELDETOCardField.field();
            m_prikup.m_id = 10004;
            m_prikup.m_rows = 1;

            m_trash = VELDETOCardTrash.trash();
            m_trash.m_id = 10005;

            clear();
            return true;
        }

        /// <summary>
        /// On entering a running deal the seats are restored from their user nodes and the stage
        /// from the seat whose turn it is.
        /// </summary>
        protected override void onContext(VELDETOGameContext context)
        {
            VELDETOPrefContext prefContext = context as VELDETOPrefContext;
            if (prefContext != null && prefContext.m_dataPref != null)
                m_countRaspasyRound = prefContext.m_dataPref.attrInt("passround");

            if (!isRoundRun())
                return;

            m_deck.clean();
            foreach (VELDETOGamePlace place in m_places)
            {
                LGData dataUser = null;
                if (!context.m_dataUsers.TryGetValue(place.m_id, out dataUser))
                    continue;
                if (dataUser.isNode("turn"))
                    m_state = (LGPrefState)dataUser.attrInt("turn.gamestate");
                ILGMPrefPlace prefPlace = place as ILGMPrefPlace;
                prefPlace.updatePlaceModelByXmlData(dataUser);
                prefPlace.getCardsFromDeckWithDelay(0.0f);
                if (prefPlace.m_order > m_order)
                    m_order = prefPlace.m_order;
            }
        }

        protected override void onDestroy()
        {
            clear();
        }

        protected override void onClear()
        {
            // A running deal is never wiped by a delayed clear.
            if (isRoundRun())
                return;

            m_state = LGPrefState.LGPrefStateNone;
            m_gameType = LGPrefGameType.LGPrefGameTypeClose;
            m_order = LGPrefOrder.LGPrefOrderNone;
            m_lastVzyatka.Clear();

            m_lineField.clean();
            m_roundField.clean();
            m_prikup.clean();
            m_trash.clean();
            m_deck.clean();
            m_deck.fill(32);
        }

        protected override void onRoundEnd(VELDETOGameRoundResult result)
        {
            // Matches the delay before the round result dialog.
            clear(1.5f);
        }

        protected override void onGameEnd(VELDETOGameResult result)
        {
            clear(1.5f);
        }

        // seats

        private ILGMPrefPlace placeWhere(System.Predicate<ILGMPrefPlace> match)
        {
            foreach (VELDETOGamePlace place in m_places)
            {
                ILGMPrefPlace prefPlace = place as ILGMPrefPlace;
                if (prefPlace != null && match(prefPlace))
                    return prefPlace;
            }
            return null;
        }

        public ILGMPrefPlace getDeclarerPlace()
        {
            return placeWhere(p => p.m_declarer);
        }

        public ILGMPrefPlace getWhistPlace()
        {
            return placeWhere(p => !p.m_declarer && (p.m_whist || p.m_halfWhist));
        }

        /// <summary>
        /// The defender who passed; in an open game the whister plays his cards.
        /// </summary>
        public ILGMPrefPlace getPassPlace()
        {
            return placeWhere(p => !p.m_declarer && p.m_pass);
        }

        public ILGMPrefPlace getTurnPlace()
        {
            return placeWhere(p => p.m_myTurn);
        }

        // widow

        public void openPrikupCardsWithDelay(VELDETOCardSet cards, float delay)
        {
            cards.move(m_deck, m_lineField, delay);
        }

        /// <summary>
        /// In an all-pass deal the widow cards are opened one per trick.
        /// </summary>
        public void openRaspasyPrikupCardWithDelay(VELDETOCard card, float delay)
        {
            card.move(m_prikup, delay);
        }

        public void clearRaspasyPrikup()
        {
            if (m_prikup.cardCountNoGap() > 0)
                m_prikup.cardsUse().move(m_trash, 1.2f);
        }

        public void saveLastVzyatka(List<int> cards)
        {
            m_lastVzyatka = new List<int>(cards);
        }

        // bid arithmetic

        /// <summary>
        /// Index of a suited or no-trump bid inside its level: 0 spades … 3 hearts, 4 no trump;
        /// -1 for misere, no-widow bids and answers.
        /// </summary>
        private static int levelOf(LGPrefOrder bid, out int step)
        {
            int v = (int)bid;
            step = -1;
            if (v >= (int)LGPrefOrder.LGPrefOrder1Spades && v <= (int)LGPrefOrder.LGPrefOrder3NoTrump)
            {
                step = (v - 1) % 5;
                return (v - 1) / 5;
            }
            if (v >= (int)LGPrefOrder.LGPrefOrder4Spades && v <= (int)LGPrefOrder.LGPrefOrder4NoTrump)
            {
                step = v - (int)LGPrefOrder.LGPrefOrder4Spades;
                return 3;
            }
            if (v >= (int)LGPrefOrder.LGPrefOrder5Spades && v <= (int)LGPrefOrder.LGPrefOrder5NoTrump)
            {
                step = v - (int)LGPrefOrder.LGPrefOrder5Spades;
                return 4;
            }
            return -1;
        }

        /// <summary>
        /// Tricks the bid asks for, 6 to 10; no value for misere and answers.
        /// </summary>
        public LGCardValue rangOfTheBid(LGPrefOrder bid)
        {
            if (bid == LGPrefOrder.LGPrefOrder9NoPrikup)
                return LGCardValue.LGCardValue9;
            if (bid == LGPrefOrder.LGPrefOrder10NoPrikup)
                return LGCardValue.LGCardValue10;
            int step;
            int level = levelOf(bid, out step);
            if (level < 0)
                return LGCardValue.LGCardValueNone;
            return LGCardValue.LGCardValue6 + level;
        }

        /// <summary>
        /// Trump of the bid; none for no trump, no-widow bids, misere and answers.
        /// </summary>
        public LGCardSuit suitOfTheBid(LGPrefOrder bid)
        {
            int step;
            if (levelOf(bid, out step) < 0 || step == 4)
                return LGCardSuit.LGCardSuitNone;
            return LGCardSuit.LGCardSuitSpades + step;
        }

        public bool isTherePrikupInTheBid(LGPrefOrder bid)
        {
            return bid != LGPrefOrder.LGPrefOrder9NoPrikup && bid != LGPrefOrder.LGPrefOrder10NoPrikup && bid != LGPrefOrder.LGPrefOrderMisereNoPrikup;
        }

        /// <summary>
        /// The bid of a level, trump and widow flag. Without widow only nine and ten exist, so a
        /// lower level keeps the widow. A rank outside 6 to 10 gives None.
        /// </summary>
        public LGPrefOrder valueOfTheBidByRangAndBySuitWithPrikup(LGCardValue rang, LGCardSuit suit, bool prikup)
        {
            if (rang < LGCardValue.LGCardValue6 || rang > LGCardValue.LGCardValue10)
                return LGPrefOrder.LGPrefOrderNone;
            if (!prikup && rang == LGCardValue.LGCardValue9)
                return LGPrefOrder.LGPrefOrder9NoPrikup;
            if (!prikup && rang == LGCardValue.LGCardValue10)
                return LGPrefOrder.LGPrefOrder10NoPrikup;

            int step = suit == LGCardSuit.LGCardSuitNone ? 4 : (int)suit - (int)LGCardSuit.LGCardSuitSpades;
            if (step < 0 || step > 4)
                step = 4;
            if (rang == LGCardValue.LGCardValue9)
                return LGPrefOrder.LGPrefOrder4Spades + step;
            if (rang == LGCardValue.LGCardValue10)
                return LGPrefOrder.LGPrefOrder5Spades + step;
            return LGPrefOrder.LGPrefOrder1Spades + ((int)rang - (int)LGCardValue.LGCardValue6) * 5 + step;
        }
    }
}
