/*
 * Runs the client side of a Tysacha table. It creates the model and game view, then turns server
 * LGData nodes into changes on the model's places, deck and field. Every handler reads the shared
 * state through m_model cast to VELDETOTysacha, so onCreate must have run first. Round start
 * refills a 24-card deck and deals the hands. Turn offers and turn results go to a local-player
 * handler (VELDETOTysachaPlaceMy) or an other-seat handler (VELDETOTysachaPlace); each copies the
 * score attributes, sets m_stage from the node kind and starts the card or bet action. Round
 * results compare each place's old and new game score to choose its label keys.
 */
using System.Collections.Generic;
using UnityEngine;
using SELSALIO.Game;
using SELSALIO.Game.Common.Card;
using SELSALIO.Game.Common.Context;
using SELSALIO.Game.Common.Convention;
using SELSALIO.Game.Common.Result;
using SELSALIO.Game.Common.Place;
using SELSALIO.Game.Tysacha.Context;
using SELSALIO.Game.Tysacha.Convention;
using SELSALIO.Game.Tysacha.Place;
using SELSALIO.Common;
using SELSALIO.Models;

namespace SELSALIO.Game.Tysacha
{
    /// <summary>
    /// Game controller for one Tysacha table, built on the centralized base controller; most
    /// lifecycle hooks are empty overrides, and the card and score logic is in the round and turn
    /// handlers below.
    /// </summary>
    public class LGATysacha : LGGameCentralizedBase
    {
        public int m_state = 0;
        
        /// <summary>
        /// Clears any leftover view or model before building new ones, so a repeated create does
        /// not leave an old view or model behind.
        /// </summary>
        protected override bool onCreate()
        {
            if (m_view != null)
            {
                logErr("onCreate% view is not null", "red");
                window.destroyGameView();
                m_view = null;
            }

            if (m_model != null)
            {
                logErr("onCreate% model is not null", "red");
                m_model.destroy();
                m_model = null;
            }

            // The model and view are assigned before the base create runs, and a false result from
            // the base aborts creation with them already in place.
            m_model = new VELDETOTysacha();
            // The window must be an EVRONIAGameWindow; with any other type the as-cast gives null
            // and this call throws.
            m_view = (window as EVRONIAGameWindow).LoadGameView();

            if (!base.onCreate())
            {
                return false;
            }            

            return true;
        }

        protected override void onDestroy()
        {
            base.onDestroy();
        }

        /// <summary>
        /// Builds the Tysacha convention bound to this game's handle and fills it from the received
        /// data before it is returned to the base.
        /// </summary>
        protected override VELDETOGameConvention onConventionReceive(LGData data) {
            VELDETOTysachaConvention convention = new VELDETOTysachaConvention(gameHandle());
            convention.loadConvention(data);
            return convention;
        }

        /// <summary>
        /// The context is built from the data alone, with null as the first constructor argument.
        /// </summary>
        protected override VELDETOGameContext onContextReceive(LGData data) {
            return new VELDETOTysachaContext(null, data);
        }
        
        protected override void onAnalyseTableData(LGData data) {
            base.onAnalyseTableData(data);
        }

        protected override int onIntention(int intention) {
            return base.onIntention(intention);
        }

        protected override void onEnterAsCreator(LGError error, VELDETOTable table, LGData data) {
            base.onEnterAsCreator(error, table, data);
        }

        protected override void onLeaveAsCreator(LGError error) {
            base.onLeaveAsCreator(error);
        }

        protected override void onEnterAsWaiter(LGError error, VELDETOTable table, LGData data) {
        }

        protected override void onLeaveAsWaiter(LGError error) {
        }

        protected override void onEnterAsPlayer(LGError error, VELDETOTable table, LGData data) {
        }

        protected override void onLeaveAsPlayer(LGError error) {
        }

        protected override void onEnterAsWatcher(LGError error, VELDETOTable table, LGData data) {
        }

        protected override void onLeaveAsWatcher(LGError error) {
        }	

        protected override void onWaiterEnter(LGError error, VELDETOUser user) {
        }

        protected override void onWaiterLeave(LGError error, VELDETOUser user) {
        }

        protected override void onPlayerEnter(LGError error, VELDETOUser user, VELDETOPlace place) {
        }

        protected override void onPlayerLeave(LGError error, VELDETOUser user, VELDETOPlace place) {
        }

        protected override void onWatcherEnter(LGError error, VELDETOUser user) {
        }

        protected override void onWatcherLeave(LGError error, VELDETOUser user) {
        }

        protected override void onGameBeginOffer(LGError error) {
        }

        protected override void onGameBeginVote(LGError error, VELDETOPlace place, bool vote) {
        }

        protected override void onGameBegin(LGError error, LGData data) {
        }

        protected override void onGameEnd(LGError error, LGData data) {
        }

        protected override VELDETOGameResult onGameResultReceive(LGData data) {
            return base.onGameResultReceive(data);
        }

        protected override void onRoundBeginOffer(LGError error) {
        }

        protected override void onRoundBeginVote(LGError error, VELDETOPlace place, bool vote) {
        }

        /// <summary>
        /// Sets up a new round from the server snapshot: resets the stage to stageTorg, refills the
        /// deck, deals each listed hand from it and restores bets and bochka attempts; an error
        /// skips all of it.
        /// </summary>
        protected override void onRoundBegin(LGError error, LGData data)
        {
            if (error != null)
            {
                return;
            }

            VELDETOTysacha gameState = m_model as VELDETOTysacha;
            LGData dataGame = data.node("game");

            gameState.m_stage = VELDETOTysacha.stageTorg;

            // The deck is emptied before being filled with 24 cards, so cards left over from the
            // last round cannot be dealt twice.
            gameState.m_deck.clean();
            gameState.m_deck.fill(24);
            
            LGData dataUsers = data.node("users");

            // Child index u is used directly as the seat index for placeAt, so the server must
            // list users in seat order; a child node not named "user" is skipped but still uses up
            // an index.
            for (int u=0; u<dataUsers.nodeCount(); u++)
            {
                LGData userData = dataUsers.node(u);
                if (userData.isName("user"))
                {
                    VELDETOGamePlace place = gameState.placeAt(u);
                    int id = place.m_user.m_id;
                    int uId = userData.attrInt("id");

                    if (place.isMyPlace())
                    {
                        VELDETOTysachaPlaceMy placeMy = place as VELDETOTysachaPlaceMy;

                        // A place that is on the bochka shows its attempt number one-based:
                        // points.bochka_attempt 0 becomes m_roundBochka 1. Otherwise the value is
                        // reset to 0 so the previous round's count does not carry over.
                        if (userData.attrInt("game.bochka") > 0)
                        {
                            placeMy.m_roundBochka = userData.attrInt("points.bochka_attempt") + 1;
                        }
                        else
                        {
                            placeMy.m_roundBochka = 0;
                        }

                        // The hand string names cards that are taken out of the deck, so the deck
                        // keeps only the cards not dealt to any hand.
                        VELDETOCardSet cards = gameState.m_deck.cardsUse(userData.attrStr("cards.onhands"));
                        placeMy.getCards(0.01f, cards);

                        // The round bet from the game node is shown both for the bidding winner
                        // and for any place on the bochka.
                        if (userData.attrInt("game.bidding_winner") == 1 || userData.attrInt("game.bochka") > 0)
                        {
                            placeMy.makeBet(0.01f, dataGame.attrInt("thousand.bet"), false);
                        }

                    }
                    else
                    {
                        VELDETOTysachaPlace placeEne = place as VELDETOTysachaPlace;

                        if (userData.attrInt("game.bochka") > 0)
                        {
                            placeEne.m_roundBochka = userData.attrInt("points.bochka_attempt") + 1;
                        }
                        else
                        {
                            placeEne.m_roundBochka = 0;
                        }

                        // Same dealing as the local branch; the only difference is that makeBet
                        // below is called without the extra false argument.
                        VELDETOCardSet cards = gameState.m_deck.cardsUse(userData.attrStr("cards.onhands"));
                        placeEne.getCards(0.01f, cards);

                        if (userData.attrInt("game.bidding_winner") == 1 || userData.attrInt("game.bochka") > 0)
                        {
                            placeEne.makeBet(0.01f, dataGame.attrInt("thousand.bet"));
                        }
                    }
                }
            } // for u

            // The golden kon flag is read once per round from the game node, after every hand has
            // been dealt.
            gameState.m_goldenKon = (dataGame.attrInt("thousand.golden_kon") == 1);
            LGApplication.app().sounds().playCardDeal(0.0f, 1.0f);
        }

        /// <summary>
        /// Cancels every scheduled event when the round ends, so delayed actions queued during the
        /// round do not run afterwards.
        /// </summary>
        protected override void onRoundEnd(LGError error, LGData data)
        {
            eventUnscheduleAll();
        }

        /// <summary>
        /// Builds the round result: for each place it saves the old scores, copies the new ones
        /// from the server, then picks a round label key and an optional game label key from how
        /// the game score moved.
        /// </summary>
        protected override VELDETOGameRoundResult onRoundResultReceive(LGData data)
        {
            VELDETOTysacha gameState = m_model as VELDETOTysacha;

            VELDETOGameRoundResult result = VELDETOGameRoundResult.result();

            LGData dataUsers = data.node("users");
            // These arrays are indexed by place m_id; the labelling loop only reads ids 1 to 3, so
            // index 0 stays unused and ids must stay below 4.
            int[] arrRoundScore = new int[4];
            int[] arrGameScore = new int[4];
            int[] newGameScore = new int[4];
            bool[] arrLoser = { false, false, false, false };
            bool[] arrWinner = { false, false, false, false };

            int winnerScore = 0;
            int loserDelta = 0;
            // 0 means no place found yet, which relies on place ids never being 0.
            int raspisat = 0;
            int peresdat = 0;
            
            for (int u = 0; u < dataUsers.nodeCount(); u++)
            {
                LGData userData = dataUsers.node(u);
                if (userData.isName("user"))
                {
                    ILGMTysachaPlace place = gameState.placeAt(u) as ILGMTysachaPlace;

                    // Only the first place flagged with m_raspisal or m_peresdal is recorded;
                    // later flagged places are ignored.
                    if (raspisat == 0 && place.m_raspisal)
                    {
                        raspisat = place.m_id;
                    }

                    if (peresdat == 0 && place.m_peresdal)
                    {
                        peresdat = place.m_id;
                    }

                    int id = place.m_user.m_id;
                    int uId = userData.attrInt("id");

                    // The old game and round scores are saved before the server values overwrite
                    // them, because every label below compares old against new.
                    arrGameScore[place.m_id] = place.m_scoreGame;
                    arrRoundScore[place.m_id] = place.m_scoreRound;

                    place.m_scoreGame = userData.attrInt("points.partiya");
                    place.m_scoreRound = userData.attrInt("points.krug");
                    place.m_gamePalka = userData.attrInt("points.palka");
                    place.m_roundVzatka = userData.attrInt("points.tricks");
                    place.m_gameBochka = userData.attrInt("points.bochka");
                    place.m_roundBochka = userData.attrInt("points.bochka_attempt");
                    place.m_roundSamosval = (userData.attrInt("points.triple_five_nullify") == 1);
                    
                    newGameScore[place.m_id] = place.m_scoreGame;

                    // winnerScore ends as the highest new game score among all places.
                    if (winnerScore < newGameScore[place.m_id])
                    {
                        winnerScore = newGameScore[place.m_id];
                    }

                    // loserDelta ends as the largest game-score gain this round. Example: old 300,
                    // 400, 500 and new 360, 400, 620 give gains 60, 0, 120, so loserDelta is 120.
                    if (loserDelta < (newGameScore[place.m_id] - arrGameScore[place.m_id]))
                    {
                        loserDelta = (newGameScore[place.m_id] - arrGameScore[place.m_id]);
                    }
                }
            }

            // With the example above, place 3 (gain 120, score 620) is marked in both arrays; tied
            // places are all marked because the checks use >=. A value of 0 marks no one.
            for (int i = 1; i <= 3; i++)
            {
                if (loserDelta > 0 && (newGameScore[i] - arrGameScore[i]) >= loserDelta)
                {
                    arrLoser[i] = true;
                }

                if (winnerScore > 0 && newGameScore[i] >= winnerScore)
                {
                    arrWinner[i] = true;
                }
            }

            // Exactly one label branch applies to each place, and the first match wins. The second
            // argument is always the game-score change, so 880 to 760 reports -120. The last
            // argument is the game label, which is "game_vyigryvaet" whenever the place has the
            // top score, except in the branch for scores above 880.
            for (int u = 1; u <= 3; u++)
            {
                ILGMTysachaPlace place = gameState.placeById(u) as ILGMTysachaPlace;

                // The raspisal and peresdal places get their own labels before any score check,
                // even if their score also crossed 880.
                if (place.m_id == raspisat)
                {
                    result.add(place.m_user.m_user, newGameScore[place.m_id] - arrGameScore[place.m_id], "tysacha.game.round_raspisal", newGameScore[place.m_id], (arrWinner[place.m_id]) ? "tysacha.game.game_vyigryvaet" : "");
                }
                else if (place.m_id == peresdat)
                {
                    result.add(place.m_user.m_user, newGameScore[place.m_id] - arrGameScore[place.m_id], "tysacha.game.round_peresdal", newGameScore[place.m_id], (arrWinner[place.m_id]) ? "tysacha.game.game_vyigryvaet" : "");
                }
                else if (newGameScore[place.m_id] > 880)
                {
                    result.add(place.m_user.m_user, newGameScore[place.m_id] - arrGameScore[place.m_id], "tysacha.game.round_vyigral", newGameScore[place.m_id], (arrWinner[place.m_id]) ? "tysacha.game.game_vyigral" : "");
                }
                else if (newGameScore[place.m_id] == 880 && arrGameScore[place.m_id] < 880)
                {
                    result.add(place.m_user.m_user, newGameScore[place.m_id] - arrGameScore[place.m_id], "tysacha.game.round_zalez", newGameScore[place.m_id], (arrWinner[place.m_id]) ? "tysacha.game.game_vyigryvaet" : "");
                }
                else if (newGameScore[place.m_id] == 880 && arrGameScore[place.m_id] == 880)
                {
                    result.add(place.m_user.m_user, newGameScore[place.m_id] - arrGameScore[place.m_id], "tysacha.game.round_bochka", newGameScore[place.m_id], (arrWinner[place.m_id]) ? "tysacha.game.game_vyigryvaet" : "");
                }
                else if (arrGameScore[place.m_id] == 880 && newGameScore[place.m_id] > 0)
                {
                    result.add(place.m_user.m_user, newGameScore[place.m_id] - arrGameScore[place.m_id], "tysacha.game.round_sletel", newGameScore[place.m_id], (arrWinner[place.m_id]) ? "tysacha.game.game_vyigryvaet" : "");
                }
                else if (arrGameScore[place.m_id] == 880 && newGameScore[place.m_id] == 0)
                {
                    result.add(place.m_user.m_user, newGameScore[place.m_id] - arrGameScore[place.m_id], "tysacha.game.round_shtraf", newGameScore[place.m_id], (arrWinner[place.m_id]) ? "tysacha.game.game_vyigryvaet" : "");
                }
                else if (place.m_roundSamosval || ((arrGameScore[place.m_id] + arrRoundScore[place.m_id] == 555) && newGameScore[place.m_id] == 0))
                {
                    result.add(place.m_user.m_user, newGameScore[place.m_id] - arrGameScore[place.m_id], "tysacha.game.round_samosval", newGameScore[place.m_id], (arrWinner[place.m_id]) ? "tysacha.game.game_vyigryvaet" : "");
                }
                else if ((arrGameScore[place.m_id] - newGameScore[place.m_id] == 120) && arrRoundScore[place.m_id] == 0)
                {
                    result.add(place.m_user.m_user, newGameScore[place.m_id] - arrGameScore[place.m_id], "tysacha.game.round_shtraf", newGameScore[place.m_id], (arrWinner[place.m_id]) ? "tysacha.game.game_vyigryvaet" : "");
                }
                else
                {
                    // The fallback gives "round_vyigral" only to the places with the largest gain,
                    // and only when nobody raspisal or peresdal; every other place gets an empty
                    // round label.
                    result.add(place.m_user.m_user, newGameScore[place.m_id] - arrGameScore[place.m_id], (arrLoser[place.m_id]) && peresdat==0 && raspisat==0 ? "tysacha.game.round_vyigral" : "", newGameScore[place.m_id], (arrWinner[place.m_id]) ? "tysacha.game.game_vyigryvaet" : "");
                }
            }


            return result;
        }

        protected override void onSurrenderOffer(LGError error) {
        }

        protected override void onSurrenderVote(LGError error, VELDETOPlace place, bool vote) {
        }

        protected override void onSurrender(LGError error) {
        }

        protected override void onDrawOffer(LGError error, VELDETOPlace place) {
        }

        protected override void onDrawVote(LGError error, VELDETOPlace place, bool vote) {
        }

        protected override void onDraw(LGError error) {
        }

        protected override void onTurnOffers(LGError error, LGData data, List<VELDETOPlace> places) {
        }

        /// <summary>
        /// Looks the offered place up in the model by id and passes the node's user child to the
        /// local or other-seat offer handler; an unknown place id does nothing.
        /// </summary>
        protected override void onTurnOffer(LGError error, LGData data, VELDETOPlace place)
        {
            LGData dataUser = data.node("user");
            VELDETOGamePlace gamePlace = m_model.placeById(place.m_id);
            if (gamePlace == null)
            {
                return;
            }

            if (gamePlace.isMyPlace())
            {
                turnOfferUserMy(dataUser, gamePlace as VELDETOTysachaPlaceMy);
            }
            else
            {
                turnOfferUser(dataUser, gamePlace as VELDETOTysachaPlace);
            }
        }	

        protected override void onTurnOfferCancel(LGError error, VELDETOPlace place) {
        }

        protected override void onTurnMake(LGError error, LGData data) {
        }

        /// <summary>
        /// Applies a finished turn in two passes. The first handles the acting place, whose user
        /// node carries a turn child. The second handles every other place's node without one,
        /// refreshing scores and collecting the trick. The acting pass must run first, so the card
        /// it plays is on the field before an echo takes three cards from it. Node index u maps to
        /// seat index as in onRoundBegin.
        /// </summary>
        protected override void onTurnMake(LGError error, LGData data, VELDETOPlace place) {
            for (int u = 0; u < data.nodeCount(); u++)
            {
                LGData userData = data.node(u);
                if (userData.isName("user") && userData.node("turn") != null)
                {
                    VELDETOGamePlace gamePlace = m_model.placeAt(u);
                    if (gamePlace == null || gamePlace.m_id != place.m_id)
                    {
                        continue;
                    }

                    // clicked by user
                    if (gamePlace.m_user.m_id != userData.attrInt("id"))
                    {
                        return;
                    }

                    if (gamePlace.isMyPlace())
                    {
                        turnMakeUserMy(userData, gamePlace as VELDETOTysachaPlaceMy);
                    }
                    else
                    {
                        turnMakeUser(userData, gamePlace as VELDETOTysachaPlace);
                    }
                }
            }

            for (int u = 0; u < data.nodeCount(); u++)
            {
                LGData userData = data.node(u);
                if (userData.isName("user") && userData.node("turn") == null)
                {
                    VELDETOGamePlace gamePlace = m_model.placeAt(u);
                    if (gamePlace == null || gamePlace.m_id == place.m_id)
                    {
                        continue;
                    }

                    // not clicked by user
                    if (gamePlace.m_user.m_id != userData.attrInt("id"))
                    {
                        return;
                    }

                    if (gamePlace.isMyPlace())
                    {
                        turnMakeEchoMy(userData, gamePlace as VELDETOTysachaPlaceMy);
                    }
                    else
                    {
                        turnMakeEcho(userData, gamePlace as VELDETOTysachaPlace);
                    }
                }
            }
        }

        /// <summary>
        /// Offer seen from another seat: copies the five score attributes, then picks the stage
        /// from the first child node present, checked in the order bidding, talon, redeal,
        /// changebet, with any other node meaning stageKon.
        /// </summary>
        protected void turnOfferUser(LGData data, VELDETOTysachaPlace placePlayer)
        {
            placePlayer.m_scoreGame = data.attrInt("points.partiya");
            placePlayer.m_scoreRound = data.attrInt("points.krug");
            placePlayer.m_gamePalka = data.attrInt("points.palka");
            placePlayer.m_roundVzatka = data.attrInt("points.tricks");
            placePlayer.m_gameBochka = data.attrInt("points.bochka");

            VELDETOTysacha gameState = m_model as VELDETOTysacha;

            if (data.isNode("bidding"))
            {
                gameState.m_stage = VELDETOTysacha.stageTorg;
            }
            else if (data.isNode("talon"))
            {
                gameState.m_stage = VELDETOTysacha.stagePrikup;

                // The talon is opened from the deck only while the deck still holds cards, so a
                // repeated offer after the talon has left the deck does not open it again.
                if (data.isAttr("talon.cards") && gameState.m_deck.cardCountNoGap()>0)
                {
                    VELDETOCardSet cards = gameState.m_deck.cardsUse(data.attrStr("talon.cards"));
                    placePlayer.openTalon(0.01f, cards);
                }
            }
            else if (data.isNode("redeal"))
            {
                // A redeal offer puts the table in stagePrikup, the same stage as the talon.
                gameState.m_stage = VELDETOTysacha.stagePrikup;
            }
            else if (data.isNode("changebet"))
            {
                gameState.m_stage = VELDETOTysacha.stageStavka;
            }
            else
            {
                // An offer of a kon turn to another seat passes an empty card set to the local
                // place's turnCards; this is skipped when the model has no local place.
                gameState.m_stage = VELDETOTysacha.stageKon;

                if (gameState.placeMy() != null)
                {
                    (gameState.placeMy() as VELDETOTysachaPlaceMy).turnCards(0.01f, VELDETOCardSet.set());
                }
            }
        }

        /// <summary>
        /// Offer to the local player: copies the scores, then sets the stage and starts the
        /// matching input (bet or pass, talon, redeal, bet change, card play). A node of any other
        /// kind changes only the scores.
        /// </summary>
        protected void turnOfferUserMy(LGData data, VELDETOTysachaPlaceMy place)
        {
            place.m_scoreGame = data.attrInt("points.partiya");
            place.m_scoreRound = data.attrInt("points.krug");
            place.m_gamePalka = data.attrInt("points.palka");
            place.m_roundVzatka = data.attrInt("points.tricks");
            place.m_gameBochka = data.attrInt("points.bochka");

            VELDETOTysacha gameState = m_model as VELDETOTysacha;

            if (data.isNode("bidding"))
            {
                gameState.m_stage = VELDETOTysacha.stageTorg;

                // When the pass attribute is present, only passing is offered; otherwise a bet
                // range is offered using the server's min, max and step values.
                if (data.isAttr("bidding.pass"))
                {
                    place.turnPass(0.01f);
                }
                else
                {
                    place.turnBet(0.01f, data.attrInt("bidding.min_bet"), data.attrInt("bidding.max_bet"), data.attrInt("bidding.step_bet"));
                }
            }
            else if (data.isNode("talon"))
            {
                gameState.m_stage = VELDETOTysacha.stagePrikup;

                // The talon source depends on where its cards are: cards still in the deck are
                // opened from there, and if the deck is empty and the field holds exactly three
                // cards, those three are taken into the hand. Each case returns after its 2.5
                // second action.
                if (data.isAttr("talon.cards"))
                {
                    if (gameState.m_deck.cardCountNoGap() > 0)
                    {
                        VELDETOCardSet cards = gameState.m_deck.cardsUse(data.attrStr("talon.cards"));
                        place.openTalon(2.5f, cards);
                        return;
                    }
                    else if (gameState.m_field.cardCountNoGap() == 3)
                    {
                        VELDETOCardSet cards = gameState.m_field.cardsUse(data.attrStr("talon.cards"));
                        place.getTalon(2.5f, cards);
                        return;
                    }
                }
            }
            else if (data.isNode("redeal"))
            {
                gameState.m_stage = VELDETOTysacha.stagePrikup;

                // The permission flag is set before turnRedeal, so the redeal input can read it.
                place.m_mayPeresdat = true;
                place.turnRedeal(0.01f);
            }
            else if (data.isNode("changebet"))
            {
                gameState.m_stage = VELDETOTysacha.stageStavka;

                // Whether raspisat is allowed must be set before the bet input opens; the bet
                // limits come from the changebet node, not from bidding.
                place.m_mayRaspisat = (data.attrInt("changebet.raspisat") == 1);
                place.turnBet(0.01f, data.attrInt("changebet.min_bet"), data.attrInt("changebet.max_bet"), data.attrInt("changebet.step_bet"));
            }
            else if (data.isNode("turn"))
            {
                gameState.m_stage = VELDETOTysacha.stageKon;

                // The playable cards are taken from the local hand using the server's card list.
                VELDETOCardSet cards = place.hand().cardsUse(data.attrStr("turn.cards"));
                place.turnCards(0.01f, cards);
            }
        }

        /// <summary>
        /// Copies only the five score attributes; it changes no stage and no cards.
        /// </summary>
        protected void turnOfferEcho(LGData data, VELDETOTysachaPlace placePlayer)
        {
            placePlayer.m_scoreGame = data.attrInt("points.partiya");
            placePlayer.m_scoreRound = data.attrInt("points.krug");
            placePlayer.m_gamePalka = data.attrInt("points.palka");
            placePlayer.m_roundVzatka = data.attrInt("points.tricks");
            placePlayer.m_gameBochka = data.attrInt("points.bochka");
        }

        /// <summary>
        /// Local-player version of the score-only copy above.
        /// </summary>
        protected void turnOfferEchoMy(LGData data, VELDETOTysachaPlaceMy place)
        {
            place.m_scoreGame = data.attrInt("points.partiya");
            place.m_scoreRound = data.attrInt("points.krug");
            place.m_gamePalka = data.attrInt("points.palka");
            place.m_roundVzatka = data.attrInt("points.tricks");
            place.m_gameBochka = data.attrInt("points.bochka");
        }

        /// <summary>
        /// Plays back another seat's finished turn: copies the scores, then acts on the string
        /// turn.type. Bidding shows a bet or a pass, talon moves the field's three cards to the
        /// hand and gives away cards, changebet applies raspisat or a new bet, redeal applies
        /// peresdat, and kon plays cards and may collect the trick.
        /// </summary>
        protected void turnMakeUser(LGData data, VELDETOTysachaPlace placePlayer)
        {
            VELDETOTysacha gameState = m_model as VELDETOTysacha;

            placePlayer.m_scoreGame = data.attrInt("points.partiya");
            placePlayer.m_scoreRound = data.attrInt("points.krug");
            placePlayer.m_gamePalka = data.attrInt("points.palka");
            placePlayer.m_roundVzatka = data.attrInt("points.tricks");
            placePlayer.m_gameBochka = data.attrInt("points.bochka");
            
            if (data.attrStr("turn.type") == "bidding")
            {
                gameState.m_stage = VELDETOTysacha.stageTorg;
                if (data.isAttr("turn.bet"))
                {
                    placePlayer.makeBet(0.01f, data.attrInt("turn.bet"));
                }
                else if (data.isAttr("turn.pass"))
                {
                    placePlayer.pass(0.01f);
                }
            }
            else if (data.attrStr("turn.type") == "talon")
            {
                gameState.m_stage = VELDETOTysacha.stagePrikup;

                // The three talon cards are taken from the field only when at least three are
                // there. The cards are given away only once the hand holds 10, after a 0.85 second
                // delay.
                if (gameState.m_field.cardCountNoGap() >= 3)
                {
                    VELDETOCardSet talon = gameState.m_field.cardsUseCount(3);
                    placePlayer.getTalon(0.01f, talon);
                }

                if (placePlayer.hand().cardCountNoGap() == 10)
                {
                    VELDETOCardSet cards = placePlayer.hand().cardsUse(data.attrStr("turn.cards"));
                    placePlayer.giveCards(0.85f, cards);
                }
            }
            else if (data.attrStr("turn.type") == "changebet")
            {
                gameState.m_stage = VELDETOTysacha.stageStavka;

                // raspisat takes precedence over a bet; a bet of 0 or a missing bet does nothing.
                if (data.attrInt("turn.raspisat") == 1)
                {
                    placePlayer.raspisat(0.01f, true);
                }
                else if (data.attrInt("turn.bet") > 0)
                {
                    placePlayer.changeBet(0.01f, data.attrInt("turn.bet"));
                }
            }
            else if (data.attrStr("turn.type") == "redeal")
            {
                // Unlike the offer handlers, a made redeal sets stageStavka, not stagePrikup.
                gameState.m_stage = VELDETOTysacha.stageStavka;

                placePlayer.peresdat(0.01f, (data.attrInt("turn.nah") == 1));
            }
            else if (data.attrStr("turn.type") == "kon")
            {
                gameState.m_stage = VELDETOTysacha.stageKon;

                // table_cards lists every card now on the table; only cards not yet on the field
                // are played from the hand. Example: field holds A, list is A,B, so only B is
                // played.
                VELDETOCardSet cards = VELDETOCardSet.set(data.attrStr("turn.table_cards"));
                for (int c=0; c<cards.cardCount(); c++)
                {
                    VELDETOCard card = cards.cardAt(c);
                    if (gameState.m_field.cardFind(card.m_id) == null)
                    {
                        placePlayer.hitCard(0.01f, placePlayer.hand().cardUse(card.m_id));
                    }
                }

                // The marriage suit is taken from the first card in table_cards; an ace marriage
                // uses the ace suit value instead.
                if (data.attrInt("turn.marriage") == 1)
                {
                    placePlayer.declareMarriage(0.01f, cards.cardAt(0).m_suit);
                }
                else if (data.attrInt("turn.ace_marriage") == 1)
                {
                    placePlayer.declareMarriage(0.01f, LGCardSuit.LGCardSuitAce);
                }

                // The trick is collected after the cards are played, so the field already holds
                // the three cards taken here, after a 1.2 second delay.
                if (data.attrInt("points.get_trick") == 1)
                {
                    placePlayer.getVzatka(1.2f, gameState.m_field.cardsUseCount(3));
                }
            }
        }

        /// <summary>
        /// Local-player version of turnMakeUser with the same branches and delays; makeBet, pass,
        /// giveCards and hitCard get an extra false argument here.
        /// </summary>
        protected void turnMakeUserMy(LGData data, VELDETOTysachaPlaceMy place)
        {
            VELDETOTysacha gameState = m_model as VELDETOTysacha;

            place.m_scoreGame = data.attrInt("points.partiya");
            place.m_scoreRound = data.attrInt("points.krug");
            place.m_gamePalka = data.attrInt("points.palka");
            place.m_roundVzatka = data.attrInt("points.tricks");
            place.m_gameBochka = data.attrInt("points.bochka");

            if (data.attrStr("turn.type") == "bidding")
            {
                gameState.m_stage = VELDETOTysacha.stageTorg;
                if (data.isAttr("turn.bet"))
                {
                    place.makeBet(0.01f, data.attrInt("turn.bet"), false);
                }
                else if (data.isAttr("turn.pass"))
                {
                    place.pass(0.01f, false);
                }
            }
            else if (data.attrStr("turn.type") == "talon")
            {
                gameState.m_stage = VELDETOTysacha.stagePrikup;

                if (gameState.m_field.cardCountNoGap() >= 3)
                {
                    VELDETOCardSet talon = gameState.m_field.cardsUseCount(3);
                    place.getTalon(0.01f, talon);
                }

                if (place.hand().cardCountNoGap() == 10)
                {
                    VELDETOCardSet cards = place.hand().cardsUse(data.attrStr("turn.cards"));
                    place.giveCards(0.85f, cards, false);
                }
            }
            else if (data.attrStr("turn.type") == "changebet")
            {
                gameState.m_stage = VELDETOTysacha.stageStavka;

                if (data.attrInt("turn.raspisat") == 1)
                {
                    place.raspisat(0.01f, true);
                }
                else if (data.attrInt("turn.bet") > 0)
                {
                    place.changeBet(0.01f, data.attrInt("turn.bet"));
                }
            }
            else if (data.attrStr("turn.type") == "redeal")
            {
                gameState.m_stage = VELDETOTysacha.stageStavka;

                place.peresdat(0.01f, (data.attrInt("turn.nah") == 1));
            }
            else if (data.attrStr("turn.type") == "kon")
            {
                gameState.m_stage = VELDETOTysacha.stageKon;

                // The same diff against the field as for other seats: only cards not yet on the
                // field leave the hand.
                VELDETOCardSet cards = VELDETOCardSet.set(data.attrStr("turn.table_cards"));
                for (int c = 0; c < cards.cardCount(); c++)
                {
                    VELDETOCard card = cards.cardAt(c);
                    if (gameState.m_field.cardFind(card.m_id) == null)
                    {
                        place.hitCard(0.01f, place.hand().cardUse(card.m_id), false);
                    }
                }

                if (data.attrInt("turn.marriage") == 1)
                {
                    place.declareMarriage(0.01f, cards.cardAt(0).m_suit);
                }
                else if (data.attrInt("turn.ace_marriage") == 1)
                {
                    place.declareMarriage(0.01f, LGCardSuit.LGCardSuitAce);
                }

                if (data.attrInt("points.get_trick") == 1)
                {
                    place.getVzatka(1.2f, gameState.m_field.cardsUseCount(3));
                }
            }
        }

        /// <summary>
        /// Echo for a seat that did not act: refreshes its scores and, only in stageKon, collects
        /// the three field cards when the server marks it as taking the trick.
        /// </summary>
        protected void turnMakeEcho(LGData data, VELDETOTysachaPlace placePlayer)
        {
            VELDETOTysacha gameState = m_model as VELDETOTysacha;

            placePlayer.m_scoreGame = data.attrInt("points.partiya");
            placePlayer.m_scoreRound = data.attrInt("points.krug");
            placePlayer.m_gamePalka = data.attrInt("points.palka");
            placePlayer.m_roundVzatka = data.attrInt("points.tricks");
            placePlayer.m_gameBochka = data.attrInt("points.bochka");

            if (gameState.m_stage==VELDETOTysacha.stageKon && data.attrInt("points.get_trick") == 1)
            {
                placePlayer.getVzatka(1.2f, gameState.m_field.cardsUseCount(3));
            }
        }

        /// <summary>
        /// Local-player version of the echo; it collects the trick under the same stage check.
        /// </summary>
        protected void turnMakeEchoMy(LGData data, VELDETOTysachaPlaceMy place)
        {
            VELDETOTysacha gameState = m_model as VELDETOTysacha;

            place.m_scoreGame = data.attrInt("points.partiya");
            place.m_scoreRound = data.attrInt("points.krug");
            place.m_gamePalka = data.attrInt("points.palka");
            place.m_roundVzatka = data.attrInt("points.tricks");
            place.m_gameBochka = data.attrInt("points.bochka");

            if (gameState.m_stage == VELDETOTysacha.stageKon && data.attrInt("points.get_trick") == 1)
            {
                place.getVzatka(1.2f, gameState.m_field.cardsUseCount(3));
            }
        }
    }
}
