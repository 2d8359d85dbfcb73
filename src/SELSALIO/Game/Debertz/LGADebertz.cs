/*
 * Turns server messages for a Debertz table, which arrive as LGData trees, into changes on the
 * game model, its places and their views. onCreate builds the model and view. onRoundBegin deals
 * cards and shows the open trump card. onTurnOffer passes offers to the local seat. onTurnMake
 * splits each turn message into the acting seat (turnMakeUser/turnMakeUserMy) and the other seats
 * (turnMakeEcho/turnMakeEchoMy). onRoundResultReceive compares each place's score before and after
 * the round to build the results table. The field m_vzatka carries trick state from one turn
 * handler to the next within a single onTurnMake call.
 */
using SELSALIO.Common;
using SELSALIO.Game.Common.Card;
using SELSALIO.Game.Common.Context;
using SELSALIO.Game.Common.Convention;
using SELSALIO.Game.Common.Place;
using SELSALIO.Game.Common.Result;
using SELSALIO.Game.Debertz.Context;
using SELSALIO.Game.Debertz.Convention;
using SELSALIO.Game.Debertz.Place;
using SELSALIO.Models;
using System.Collections.Generic;

namespace SELSALIO.Game.Debertz
{

    /// <summary>
    /// Only the creation, convention, context, round and turn events change state. The other role,
    /// vote, surrender and draw events either defer to the base class or do nothing.
    /// </summary>
    public class LGADebertz : LGGameCentralizedBase
    {
        /// <summary>
        /// Reset to false at both the start and end of onTurnMake. A turn handler sets it when it
        /// calls winTrick. While the model is in the drawing state, this flag makes the handlers
        /// that run after it in the same message enter the trick branch too, even when the field is
        /// not full.
        /// </summary>
        public bool m_vzatka;
        /// <summary>
        /// Any model or view left over from an earlier run is logged and torn down before new ones
        /// are made. The view goes through window.destroyGameView, the model through destroy. Both
        /// new objects exist before base.onCreate runs, and a false result from the base is passed
        /// on.
        /// </summary>
        protected override bool onCreate()
        {
            if (m_view != null) { logErr("onCreate% view is not null", "red"); window.destroyGameView(); m_view = null; }
            if (m_model != null) { logErr("onCreate% model is not null", "red"); m_model.destroy(); m_model = null; }

            m_model = new VELDETODebertz();
            // The 'as' cast yields null if the window is some other type, and the method call on
            // it then throws NullReferenceException.
            m_view = (window as EVRONIAGameWindow).LoadGameView();
            if (!base.onCreate()) { return false; }
            return true;
        }
        protected override void onDestroy() { base.onDestroy(); }

        #region Convention
        protected override VELDETOGameConvention onConventionReceive(LGData data)
        {
            // The convention is bound to this game's handle and filled from the received data
            // before it is returned.
            VELDETODebertzConvention convention = new VELDETODebertzConvention(gameHandle());
            convention.loadConvention(data);
            return convention;
        }
        #endregion //Convention

        #region context
        protected override VELDETOGameContext onContextReceive(LGData data)
        {
            // The Debertz context is built straight from the data, with null as its first
            // argument.
            return new VELDETODebertzContext(null, data);
        }
        protected override void onAnalyseTableData(LGData data) { base.onAnalyseTableData(data); }
        protected override int onIntention(int intention) { return base.onIntention(intention); }

        protected override void onEnterAsCreator(LGError error, VELDETOTable table, LGData data) { base.onEnterAsCreator(error, table, data); }
        protected override void onLeaveAsCreator(LGError error) { base.onLeaveAsCreator(error); }
        /// <summary>
        /// Entering or leaving as waiter, player or watcher, and other users joining or leaving,
        /// are deliberately ignored here.
        /// </summary>
        protected override void onEnterAsWaiter(LGError error, VELDETOTable table, LGData data) { }
        protected override void onLeaveAsWaiter(LGError error) { }
        protected override void onEnterAsPlayer(LGError error, VELDETOTable table, LGData data) { }
        protected override void onLeaveAsPlayer(LGError error) { }
        protected override void onEnterAsWatcher(LGError error, VELDETOTable table, LGData data) { }
        protected override void onLeaveAsWatcher(LGError error) { }

        protected override void onWaiterEnter(LGError error, VELDETOUser user) { }
        protected override void onWaiterLeave(LGError error, VELDETOUser user) { }
        protected override void onPlayerEnter(LGError error, VELDETOUser user, VELDETOPlace place) { }
        protected override void onPlayerLeave(LGError error, VELDETOUser user, VELDETOPlace place) { }
        protected override void onWatcherEnter(LGError error, VELDETOUser user) { }
        protected override void onWatcherLeave(LGError error, VELDETOUser user) { }

        protected override void onGameBeginOffer(LGError error) { }
        protected override void onGameBeginVote(LGError error, VELDETOPlace place, bool vote) { }
        protected override void onGameBegin(LGError error, LGData data) { }
        protected override void onGameEnd(LGError error, LGData data) { }
        protected override VELDETOGameResult onGameResultReceive(LGData data) { return base.onGameResultReceive(data); }

        protected override void onRoundBeginOffer(LGError error) { }
        protected override void onRoundBeginVote(LGError error, VELDETOPlace place, bool vote) { }
        /// <summary>
        /// Starts a round by putting the model back into the trump stage, rebuilding the deck and
        /// giving each seat its dealt cards and party score.
        /// </summary>
        protected override void onRoundBegin(LGError error, LGData data)
        {
            // A round-begin error leaves the model untouched.
            if (error != null) { return; }

            VELDETODebertz model = m_model as VELDETODebertz;
            LGData game = data.node("game");
            model.m_state = VELDETODebertz.stateTrump;
            // The deck is cleaned and refilled before any seat takes cards, because cardsUse draws
            // the listed cards from this deck.
            model.m_deck.clean();
            model.m_deck.fill(36);
            LGData users = data.node("users");
            // Users are matched to seats by position: the i-th child node goes to placeAt(i), so
            // the server's node order must match the model's seat order. Nodes not named "user"
            // are skipped but still use up an index.
            for (int i = 0; i < users.nodeCount(); i++)
            {
                LGData user = users.node(i);
                if (!user.isName("user")) { continue; }
                VELDETOGamePlace place = model.placeAt(i);
                int userId = place.m_user.m_id;
                int user_id = user.attrInt("id");
                if (place.isMyPlace())
                {
                    VELDETODebertzPlaceMy placeMy = place as VELDETODebertzPlaceMy;
                    // cards.deal is a comma-separated list of card ids that cardsUse takes out of
                    // the deck. Apart from the place type, the local and remote branches do the
                    // same thing.
                    VELDETOCardSet cards = model.m_deck.cardsUse(user.attrStr("cards.deal"));
                    placeMy.getCards(0.01f, cards);
                    // The party score comes from the server and the round score starts again at
                    // zero. onRoundResultReceive later reads m_scoreGame as the round's starting
                    // score.
                    placeMy.m_scoreGame = user.attrInt("game.scoreparty");
                    placeMy.m_scoreRound = 0;
                }
                else
                {
                    VELDETODebertzPlace placePlayer = place as VELDETODebertzPlace;
                    VELDETOCardSet cards = model.m_deck.cardsUse(user.attrStr("cards.deal"));
                    placePlayer.getCards(0.01f, cards);
                    placePlayer.m_scoreGame = user.attrInt("game.scoreparty");
                    placePlayer.m_scoreRound = 0;
                }
            }
            LGApplication.app().sounds().playCardDeal(0f, 1f);
            // The open card is set by id only. Its view is refreshed only if one has already been
            // attached.
            model.m_trumpCard.m_id = game.attrInt("debertz.card_open");
            if (model.m_trumpCard.m_view != null) { (model.m_trumpCard.m_view as ILGVCardTrump).update(); }
        }
        protected override void onRoundEnd(LGError error, LGData data)
        {
            // Any events still scheduled for this round are dropped when it ends.
            eventUnscheduleAll();
        }
        /// <summary>
        /// Builds the round results by comparing each place's party score before and after the
        /// server's update. For example, start scores 100, 50, 80 for ids 1 to 3 and end scores
        /// 100, 90, 130 give gains 0, 40 and 50. Then maxScoreWin is 50 and maxScoreParty is 130,
        /// so id 3 gets both winGame and outOfParty.
        /// </summary>
        protected override VELDETOGameRoundResult onRoundResultReceive(LGData data)
        {
            VELDETODebertz model = m_model as VELDETODebertz;
            VELDETOGameRoundResult result = VELDETOGameRoundResult.result();

            LGData users = data.node("users");
            // The arrays are indexed by place.m_id and have four slots, so any id of 4 or more
            // would throw IndexOutOfRangeException.
            int[] roundScore = new int[4] { 0, 0, 0, 0 };
            int[] gameScoreBeg = new int[4] { 0, 0, 0, 0 };
            int[] gameScoreEnd = new int[4] { 0, 0, 0, 0 };
            bool[] outOfParty = new bool[4] { false, false, false, false };
            bool[] winGame = new bool[4] { false, false, false, false };
            int maxScoreParty = 0;
            int maxScoreWin = 0;
            bool isPlayOne = false;

            for (int i = 0; i < users.nodeCount(); i++)
            {
                LGData user = users.node(i);
                if (!user.isName("user")) { continue; }

                ILGMDebertzPlace place = model.placeAt(i) as ILGMDebertzPlace;
                int userId = place.m_user.m_id;
                int user_id = user.attrInt("id");

                // The old scores must be saved before the server values overwrite the place's
                // fields. Otherwise the gain would always come out as zero.
                gameScoreBeg[place.m_id] = place.m_scoreGame;
                roundScore[place.m_id] = place.m_scoreRound;
                place.m_scoreGame = user.attrInt("game.scoreparty");
                place.m_scoreRound = user.attrInt("game.scoreround");
                gameScoreEnd[place.m_id] = place.m_scoreGame;//parties end score

                // isPlayOne becomes true when a place with m_play ended the round with the same
                // party score it started with.
                if (place.m_play && gameScoreEnd[place.m_id] == gameScoreBeg[place.m_id]) { isPlayOne = true; }
                if (maxScoreParty < gameScoreEnd[place.m_id]) { maxScoreParty = gameScoreEnd[place.m_id]; }
                // These maxima are compared against zero later, so if nobody gained or scored, no
                // place is flagged.
                if (maxScoreWin < (gameScoreEnd[place.m_id] - gameScoreBeg[place.m_id])) { maxScoreWin = gameScoreEnd[place.m_id] - gameScoreBeg[place.m_id]; }
            }

            // Only ids 1 to 3 are checked. Every place that ties the maximum is flagged, so more
            // than one place can win.
            for (int i = 1; i <= 3; i++)
            {
                if (maxScoreWin > 0 && gameScoreEnd[i] - gameScoreBeg[i] >= maxScoreWin) { winGame[i] = true; }
                if (maxScoreParty > 0 && gameScoreEnd[i] >= maxScoreParty) { outOfParty[i] = true; }
            }

            for (int i = 1; i <= model.placeCount(); i++)
            {
                ILGMDebertzPlace place = model.placeById(i) as ILGMDebertzPlace;
                string status = "";
                // Since && binds tighter than ||, this reads as winGame and (m_vist && isPlayOne,
                // or m_play). A top-gaining m_vist place wins only when the m_play place gained
                // nothing. An m_play place that is not a top gainer gets the round_bayd key, and
                // any other place gets an empty status.
                if (winGame[place.m_id] && (place.m_vist && isPlayOne || place.m_play)) { status = "debertz.game.round_vyigral"; }
                else if (place.m_play) { status = "debertz.game.round_bayd"; }
                string statusParty = outOfParty[place.m_id] ? "debertz.game.game_vyigryvaet" : "";


                // Each row holds the user, the gain, the round status key, the final party score
                // and the party status key.
                result.add(place.m_user.m_user, gameScoreEnd[place.m_id] - gameScoreBeg[place.m_id], status, gameScoreEnd[place.m_id], statusParty);
            }
            return result;
        }

        protected override void onSurrenderOffer(LGError error) { }
        protected override void onSurrenderVote(LGError error, VELDETOPlace place, bool vote) { }
        protected override void onSurrender(LGError error) { }

        protected override void onDrawOffer(LGError error, VELDETOPlace place) { }
        protected override void onDrawVote(LGError error, VELDETOPlace place, bool vote) { }
        protected override void onDraw(LGError error) { }

        protected override void onTurnOffers(LGError error, LGData data, List<VELDETOPlace> places) { }
        /// <summary>
        /// Looks up the offered seat in the model and ignores ids it does not know. Only the local
        /// seat acts on an offer, since turnOfferUser has no body.
        /// </summary>
        protected override void onTurnOffer(LGError error, LGData data, VELDETOPlace place)
        {
            LGData user = data.node("user");
            VELDETOGamePlace player = m_model.placeById(place.m_id);
            if (player == null) { return; }
            if (player.isMyPlace()) { turnOfferUserMy(user, player as VELDETODebertzPlaceMy); return; }
            turnOfferUser(user, player as VELDETODebertzPlace);
            return;
        }
        protected override void onTurnOfferCancel(LGError error, VELDETOPlace place) { }

        protected override void onTurnMake(LGError error, LGData data) { }
        /// <summary>
        /// Two passes run over the user nodes. The first handles only the node that has a "turn"
        /// child and sits at the acting seat. The second handles the nodes without one at every
        /// other seat. The acting seat must go first, because a winTrick there sets m_vzatka, and
        /// the echo handlers then use it to resolve the same trick.
        /// </summary>
        protected override void onTurnMake(LGError error, LGData data, VELDETOPlace place)
        {
            m_vzatka = false;

            for (int i = 0; i < data.nodeCount(); i++)
            {
                LGData user = data.node(i);
                if (!user.isName("user")) { continue; }
                if (user.node("turn") == null) { continue; }

                VELDETOGamePlace player = m_model.placeAt(i);
                if (player == null || player.m_id != place.m_id) { continue; }
                // If the seat's user id differs from the node's id, the method returns at once and
                // leaves all later nodes unprocessed.
                if (player.m_user.m_id != user.attrInt("id")) { return; }
                if (player.isMyPlace()) { turnMakeUserMy(user, player as VELDETODebertzPlaceMy); }
                else { turnMakeUser(user, player as VELDETODebertzPlace); }
            }
            for (int i = 0; i < data.nodeCount(); i++)
            {
                LGData user = data.node(i);
                if (!user.isName("user")) { continue; }
                if (user.node("turn") != null) { continue; }

                VELDETOGamePlace player = m_model.placeAt(i);
                if (player == null || player.m_id == place.m_id) { continue; }
                if (player.m_user.m_id != user.attrInt("id")) { return; }
                if (player.isMyPlace()) { turnMakeEchoMy(user, player as VELDETODebertzPlaceMy); }
                else { turnMakeEcho(user, player as VELDETODebertzPlace); }
            }
            m_vzatka = false;
            return;
        }

        protected void turnOfferUser(LGData data, VELDETODebertzPlace placePlayer)
        {
        }

        /// <summary>
        /// Does nothing unless a "turn" node is present. set_card, replace and suit are checked in
        /// turn, so one message can make several offers.
        /// </summary>
        protected void turnOfferUserMy(LGData data, VELDETODebertzPlaceMy place)
        {
            if (!data.isNode("turn")) { return; }
            if (data.isAttr("turn.set_card"))
            {
                VELDETOCardSet cards = place.hand().cardsUse(data.attrStr("turn.set_card"));
                place.offerCards(0f, cards);
            }

            if (data.isAttr("turn.replace"))
            {
                place.offerReplace(0f, data.attrInt("turn.replace"));
            }
            if (data.isAttr("turn.suit"))
            {
                // The number of comma-separated parts picks the offer. Two parts give only a pass.
                // Four parts give a pass-bet built from parts 1 to 3. Three parts give a bet built
                // from parts 0 to 2, so "a,b,c" becomes offerBet(a,b,c). Any other count offers
                // nothing.
                string[] suits = data.attrStr("turn.suit").Split(',');
                if (suits.Length == 2)
                {
                    place.offerPass(0f);
                    return;
                }
                if (suits.Length == 4)
                {
                    place.offerPassBet(0f, LGCommon.stringToInt(suits[1]), LGCommon.stringToInt(suits[2]), LGCommon.stringToInt(suits[3]));
                    return;
                }
                if (suits.Length == 3)
                {
                    place.offerBet(0f, LGCommon.stringToInt(suits[0]), LGCommon.stringToInt(suits[1]), LGCommon.stringToInt(suits[2]));
                    return;
                }
            }
        }
        /// <summary>
        /// Applies a remote seat's own turn. Its flags are cleared and set again from game.stat,
        /// then the action (suit, replace or set_card) is applied, then any extra dealt cards,
        /// combos and the trick outcome. A game.stat of "choice", or any unknown value, leaves all
        /// four flags false.
        /// </summary>
        protected void turnMakeUser(LGData data, VELDETODebertzPlace placePlayer)
        {
            VELDETODebertz model = (m_model as VELDETODebertz);
            placePlayer.m_scoreGame = data.attrInt("game.scoreparty");
            placePlayer.m_scoreRound = data.attrInt("game.scoreround");
            if (data.attrInt("game.turn") == 1) { placePlayer.m_turn = true; }
            else { placePlayer.m_turn = false; }
            placePlayer.m_replace = 0;
            placePlayer.m_vist = false;
            placePlayer.m_play = false;
            placePlayer.m_bidWinner = false;
            placePlayer.m_bidPasser = false;

            if (data.attrStr("game.stat") == "game") { placePlayer.m_play = true; }
            else if (data.attrStr("game.stat") == "vist") { placePlayer.m_vist = true; }
            else if (data.attrStr("game.stat") == "pass") { placePlayer.m_bidPasser = true; }
            else if (data.attrStr("game.stat") == "choice") { }
            if (data.attrStr("turn.action") == "suit")
            {
                int suit = data.attrInt("turn.suit");
                // A suit of 0 keeps the model in the trump stage. Any other value is cast to
                // LGCardSuit and switches to drawing. The trump is then stored on the model and
                // this place and applied to the local hand if one exists, and the card named by
                // turn.card_fres moves to m_fres after 0.3 s.
                if (suit == 0) { model.m_state = VELDETODebertz.stateTrump; }
                else
                {
                    model.m_state = VELDETODebertz.stateDrawing;
                    placePlayer.m_lastVzatka = true;
                    model.m_trumpSuit.m_suit = (LGCardSuit)suit;

                    placePlayer.trump().m_suit = (LGCardSuit)suit;
                    VELDETODebertzPlaceMy placeMy = model.placeMy() as VELDETODebertzPlaceMy;
                    if (placeMy != null) { placeMy.hand().setTrump((LGCardSuit)suit); }

                    model.m_deck.cardUse(data.attrInt("turn.card_fres")).move(model.m_fres, 0.3f);
                    LGApplication.app().sounds().playCardDeal(0.3f, 1f);
                }
            }
            else if (data.attrStr("turn.action") == "replace")
            {
                int replace = data.attrInt("turn.replace");
                placePlayer.turnReplace(replace);
            }
            else if (data.attrStr("turn.action") == "set_card")
            {
                // The card is taken from this seat's hand by id. A bella declaration follows 0.3 s
                // after the card is played.
                VELDETOCard card = placePlayer.hand().cardUse(data.attrInt("turn.set_card"));
                placePlayer.turnCard(0f, card);
                if (data.isAttr("turn.bella"))
                { placePlayer.declareBella(0.3f); }
            }
            // Extra cards are given only when the hand holds exactly 6 and cards.deal lists 9 ids.
            // The last three are then taken, so "1,2,3,4,5,6,7,8,9" deals "7,8,9". An empty string
            // splits into one part and deals nothing.
            string[] cardsCenter = data.attrStr("cards.deal").Split(',');
            if (placePlayer.hand().cardCount() == 6 && cardsCenter.Length == 9)
            {
                VELDETOCardSet cardsDeal = model.m_deck.cardsUse(cardsCenter[6] + "," + cardsCenter[7] + "," + cardsCenter[8]);
                placePlayer.getCards(0f, cardsDeal);
            }
            // Combos are declared once per place, while m_combo is still empty, and only when the
            // "cards" node has more than one attribute. That node must exist, or the attribute
            // call throws. Each comb_fifty entry is declared with code 1 and each comb_tres entry
            // with code 2.
            if (data.node("cards").attrCount() > 1 && placePlayer.m_combo.Count == 0)
            {
                if (data.node("cards").isAttr("comb_fifty"))
                {
                    string[] getFifty = data.node("cards").attrStr("comb_fifty").Split(',');
                    for (int i = 0; i < getFifty.Length; i++)
                    {
                        placePlayer.m_combo.Add("comb_fifty=" + getFifty[i]);
                        placePlayer.declareCombo(1, getFifty[i]);
                    }
                }
                if (data.node("cards").isAttr("comb_tres"))
                {
                    string[] getTres = data.node("cards").attrStr("comb_tres").Split(',');
                    for (int i = 0; i < getTres.Length; i++)
                    {
                        placePlayer.m_combo.Add("comb_tres=" + getTres[i]);
                        placePlayer.declareCombo(2, getTres[i]);
                    }
                }
            }

            // This parses as (drawing && m_vzatka) || the field is full. The trick is settled when
            // every place has a card on the field, or after an earlier handler in this message
            // already took it. When game.bank is 1, this seat takes placeCount field cards after
            // 1.2 s. Every other seat calls loseTrick.
            if (model.m_state == VELDETODebertz.stateDrawing && m_vzatka || model.m_field.cardCountNoGap() == model.placeCount())
            {
                if (data.attrInt("game.bank") == 1)
                {
                    m_vzatka = true;
                    placePlayer.winTrick(1.2f, model.m_field.cardsUseCount(model.placeCount()));
                }
                else { placePlayer.loseTrick(); }
            }
        }
        /// <summary>
        /// Same steps as turnMakeUser, but for the local seat. Here a replace action changes
        /// nothing, and a played card goes through turnCardN only if the hand finds it. Trump is
        /// also set directly on this hand.
        /// </summary>
        protected void turnMakeUserMy(LGData data, VELDETODebertzPlaceMy place)
        {
            VELDETODebertz model = (m_model as VELDETODebertz);
            place.m_scoreGame = data.attrInt("game.scoreparty");
            place.m_scoreRound = data.attrInt("game.scoreround");
            if (data.attrInt("game.turn") == 1) { place.m_turn = true; }
            else { place.m_turn = false; }
            place.m_replace = 0;
            place.m_vist = false;
            place.m_play = false;
            place.m_bidWinner = false;
            place.m_bidPasser = false;

            if (data.attrStr("game.stat") == "game") { place.m_play = true; }
            else if (data.attrStr("game.stat") == "vist") { place.m_vist = true; }
            else if (data.attrStr("game.stat") == "pass") { place.m_bidPasser = true; }
            else if (data.attrStr("game.stat") == "choice") { }
            if (data.attrStr("turn.action") == "suit")
            {
                int suit = data.attrInt("turn.suit");
                if (suit == 0) { model.m_state = VELDETODebertz.stateTrump; }
                else
                {
                    model.m_state = VELDETODebertz.stateDrawing;
                    place.m_lastVzatka = true;
                    model.m_trumpSuit.m_suit = (LGCardSuit)suit;

                    place.trump().m_suit = (LGCardSuit)suit;
                    place.hand().setTrump((LGCardSuit)suit);
                    model.m_deck.cardUse(data.attrInt("turn.card_fres")).move(model.m_fres, 0.3f);
                    LGApplication.app().sounds().playCardDeal(0.3f, 1f);
                }
            }
            else if (data.attrStr("turn.action") == "replace")
            {
            } else if (data.attrStr("turn.action") == "set_card")
            {
                VELDETOCard card = place.hand().cardUse(data.attrInt("turn.set_card"));
                if (card != null) { place.turnCardN(0f, card); }
                if (data.isAttr("turn.bella"))
                { place.declareBella(0.3f); }
            }
            string[] cardsCenter = data.attrStr("cards.deal").Split(',');
            if (place.hand().cardCount() == 6 && cardsCenter.Length == 9)
            {
                VELDETOCardSet cardsDeal = model.m_deck.cardsUse(cardsCenter[6] + "," + cardsCenter[7] + "," + cardsCenter[8]);
                place.getCards(0f, cardsDeal);
            }
            if (data.node("cards").attrCount() > 1 && place.m_combo.Count == 0)
            {
                if (data.node("cards").isAttr("comb_fifty"))
                {
                    string[] getFifty = data.node("cards").attrStr("comb_fifty").Split(',');
                    for (int i = 0; i < getFifty.Length; i++)
                    {
                        place.m_combo.Add("comb_fifty=" + getFifty[i]);
                        place.declareCombo(1, getFifty[i]);
                    }
                }
                if (data.node("cards").isAttr("comb_tres"))
                {
                    string[] getTres = data.node("cards").attrStr("comb_tres").Split(',');
                    for (int i = 0; i < getTres.Length; i++)
                    {
                        place.m_combo.Add("comb_tres=" + getTres[i]);
                        place.declareCombo(2, getTres[i]);
                    }
                }
            }
            if (model.m_state == VELDETODebertz.stateDrawing && m_vzatka || model.m_field.cardCountNoGap() == model.placeCount())
            {
                if (data.attrInt("game.bank") == 1)
                {
                    m_vzatka = true;
                    place.winTrick(1.2f, model.m_field.cardsUseCount(model.placeCount()));
                }
                else { place.loseTrick(); }
            }
        }
        /// <summary>
        /// Updates a remote seat that did not act in this message. Its flags, extra cards, combos
        /// and trick outcome are refreshed the same way as for the acting seat, but no action is
        /// applied.
        /// </summary>
        protected void turnMakeEcho(LGData data, VELDETODebertzPlace placePlayer)
        {
            VELDETODebertz model = (m_model as VELDETODebertz);
            placePlayer.m_scoreGame = data.attrInt("game.scoreparty");
            placePlayer.m_scoreRound = data.attrInt("game.scoreround");
            if (data.attrInt("game.turn") == 1) { placePlayer.m_turn = true; }
            else { placePlayer.m_turn = false; }
            placePlayer.m_replace = 0;
            placePlayer.m_vist = false;
            placePlayer.m_play = false;
            placePlayer.m_bidWinner = false;
            placePlayer.m_bidPasser = false;
            if (data.attrStr("game.stat") == "game") { placePlayer.m_play = true; }
            else if (data.attrStr("game.stat") == "vist") { placePlayer.m_vist = true; }
            else if (data.attrStr("game.stat") == "pass") { placePlayer.m_bidPasser = true; }
            else if (data.attrStr("game.stat") == "choice") { }
            string[] cardsCenter = data.attrStr("cards.deal").Split(',');
            if (placePlayer.hand().cardCount() == 6 && cardsCenter.Length == 9)            {
                VELDETOCardSet cardsDeal = model.m_deck.cardsUse(cardsCenter[6] + "," + cardsCenter[7] + "," + cardsCenter[8]);
                placePlayer.getCards(0f, cardsDeal);
            }
            if (data.node("cards").attrCount() > 1 && placePlayer.m_combo.Count == 0)
            {
                if (data.node("cards").isAttr("comb_fifty"))
                {
                    string[] getFifty = data.node("cards").attrStr("comb_fifty").Split(',');
                    for (int i = 0; i < getFifty.Length; i++)
                    {
                        placePlayer.m_combo.Add("comb_fifty=" + getFifty[i]);
                        placePlayer.declareCombo(1, getFifty[i]);
                    }
                }
                if (data.node("cards").isAttr("comb_tres"))
                {
                    string[] getTres = data.node("cards").attrStr("comb_tres").Split(',');
                    for (int i = 0; i < getTres.Length; i++)
                    {
                        placePlayer.m_combo.Add("comb_tres=" + getTres[i]);
                        placePlayer.declareCombo(2, getTres[i]);
                    }
                }
            }
            if (model.m_state == VELDETODebertz.stateDrawing && m_vzatka || model.m_field.cardCountNoGap() == model.placeCount())
            {
                if (data.attrInt("game.bank") == 1)
                {
                    m_vzatka = true;
                    placePlayer.winTrick(1.2f, model.m_field.cardsUseCount(model.placeCount()));
                }
                else { placePlayer.loseTrick(); }
            }
        }
        /// <summary>
        /// Does the same as turnMakeEcho for the local seat. The trick branch here depends on
        /// m_vzatka having been set by the acting seat's handler earlier in the same message.
        /// </summary>
        protected void turnMakeEchoMy(LGData data, VELDETODebertzPlaceMy place)
        {
            VELDETODebertz model = (m_model as VELDETODebertz);
            place.m_scoreGame = data.attrInt("game.scoreparty");
            place.m_scoreRound = data.attrInt("game.scoreround");
            if (data.attrInt("game.turn") == 1) { place.m_turn = true; }
            else { place.m_turn = false; }
            place.m_replace = 0;
            place.m_vist = false;
            place.m_play = false;
            place.m_bidWinner = false;
            place.m_bidPasser = false;
            if (data.attrStr("game.stat") == "game") { place.m_play = true; }
            else if (data.attrStr("game.stat") == "vist") { place.m_vist = true; }
            else if (data.attrStr("game.stat") == "pass") { place.m_bidPasser = true; }
            else if (data.attrStr("game.stat") == "choice") { }
            string[] cardsCenter = data.attrStr("cards.deal").Split(',');
            if (place.hand().cardCount() == 6 && cardsCenter.Length == 9)
            {
                VELDETOCardSet cardsDeal = model.m_deck.cardsUse(cardsCenter[6] + "," + cardsCenter[7] + "," + cardsCenter[8]);
                place.getCards(0f, cardsDeal);
            }

            if (data.node("cards").attrCount() > 1 && place.m_combo.Count == 0)
            {
                if (data.node("cards").isAttr("comb_fifty"))
                {
                    string[] getFifty = data.node("cards").attrStr("comb_fifty").Split(',');
                    for (int i = 0; i < getFifty.Length; i++)
                    {
                        place.m_combo.Add("comb_fifty=" + getFifty[i]);
                        place.declareCombo(1, getFifty[i]);
                    }
                }
                if (data.node("cards").isAttr("comb_tres"))
                {
                    string[] getTres = data.node("cards").attrStr("comb_tres").Split(',');
                    for (int i = 0; i < getTres.Length; i++)
                    {
                        place.m_combo.Add("comb_tres=" + getTres[i]);
                        place.declareCombo(2, getTres[i]);
                    }
                }
            }

            if (model.m_state == VELDETODebertz.stateDrawing && m_vzatka || model.m_field.cardCountNoGap() == model.placeCount())
            {
                if (data.attrInt("game.bank") == 1)
                {
                    m_vzatka = true;
                    place.winTrick(1.2f, model.m_field.cardsUseCount(model.placeCount()));
                }
                else { place.loseTrick(); }
            }
        }
        #endregion //event
    }
}
