/*
 * Models the local player's seat in a three-seat card game with bidding (torgovlya), discarding
 * (snos), contract ordering (zakaz), whist and misère phases. The seat owns two card containers, a
 * hand and a trick, plus flags and scores; some are reset per round, others only between games.
 * Server snapshots restore these through updatePlaceModelByXmlData. User actions follow a pattern:
 * offer* methods open a window through the game view; turn* methods update local state and send an
 * LGData "turn" message, carrying the current game state, through the LGAPref adapter. Almost
 * every method first checks the phase in m_gamePref.m_state. Several methods also read or write
 * the two neighbouring seats, found by seat id through placeById.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using SELSALIO.Common;
using SELSALIO.Models;
using SELSALIO.Game.Common.Card;
using SELSALIO.Game.Common.Place;
using SELSALIO.Game.Pref.Convention;

namespace SELSALIO.Game.Pref.Place
{
    /// <summary>
    /// Neighbouring seats are handled through ILGMPrefPlace, not this concrete type. The bid,
    /// declarer, whist, pass and trick-winner logic can therefore change flags on the other two
    /// seats as well as this one.
    /// </summary>
    public class VELDETOPrefPlaceMy : VELDETOGamePlace, ILGMPrefPlace
    {
        /// <summary>
        /// Set in onCreate by casting m_game. Every phase check and every neighbour lookup goes
        /// through it, so those methods assume the game is a VELDETOPref.
        /// </summary>
        public VELDETOPref m_gamePref;
        /// <summary>
        /// Null until onSetView receives a view of type EVRONIAPrefPlaceMy. The property setters
        /// below refresh the seat view only when this is set.
        /// </summary>
        public EVRONIAPrefPlaceMy m_placePref;
        VELDETOCardHand m_hand;
        VELDETOCardTrick m_trick;
        bool _m_firstHand;
        VELDETOPref.LGPrefOrder _m_order;
        bool _m_declarer;
        bool _m_whist;
        bool _m_halfWhist;
        bool _m_pass;
        bool _m_vzyatkaChallenger;
        bool _m_vzyatkaWinner;
        int _m_pulya;
        int _m_mountain;
        int _m_whistLeft;
        int _m_whistRight;
        /// <summary>
        /// Card string taken from the server's "cards.onhands" attribute. getCardsFromDeckWithDelay
        /// deals from it, and an empty string means there is nothing to deal.
        /// </summary>
        string _m_cards;
        bool _m_myTurn;
        bool _m_myTurnPassCard;
        bool _m_selfGame;
        /// <summary>
        /// Null when no self-game request is pending. mayRequestSelfGameWithDelay fills it, and
        /// cancelRequestSelfGame and onClear reset it to null.
        /// </summary>
        public List<int> m_selfGameVariants;
        public VELDETOPref.LGPrefOrder m_selfGameOrder;

        public VELDETOCardHand hand() { return m_hand; }
        public VELDETOCardTrick trick() { return m_trick; }

        /// <summary>
        /// The six properties from m_firstHand to m_pass call updatePref on every write, even when
        /// the value is unchanged. The properties after them only store the value, so writing those
        /// does not redraw the seat by itself.
        /// </summary>
        public bool m_firstHand { get { return _m_firstHand; } set { _m_firstHand = value; if (m_placePref != null) { m_placePref.updatePref(); } } }
        public VELDETOPref.LGPrefOrder m_order { get { return _m_order; } set { _m_order = value; if (m_placePref != null) { m_placePref.updatePref(); } } }
        public bool m_declarer { get { return _m_declarer; } set { _m_declarer = value; if (m_placePref != null) { m_placePref.updatePref(); } } }
        public bool m_whist { get { return _m_whist; } set { _m_whist = value; if (m_placePref != null) { m_placePref.updatePref(); } } }
        public bool m_halfWhist { get { return _m_halfWhist; } set { _m_halfWhist = value; if (m_placePref != null) { m_placePref.updatePref(); } } }
        public bool m_pass { get { return _m_pass; } set { _m_pass = value; if (m_placePref != null) { m_placePref.updatePref(); } } }
        public bool m_vzyatkaChallenger { get { return _m_vzyatkaChallenger; } set { _m_vzyatkaChallenger = value; } }
        public bool m_vzyatkaWinner { get { return _m_vzyatkaWinner; } set { _m_vzyatkaWinner = value; } }
        public int m_pulya { get { return _m_pulya; } set { _m_pulya = value; } }
        public int m_mountain { get { return _m_mountain; } set { _m_mountain = value; } }

        public int m_whistLeft { get { return _m_whistLeft; } set { _m_whistLeft = value; } }
        public int m_whistRight { get { return _m_whistRight; } set { _m_whistRight = value; } }
        public string m_cards { get { return _m_cards; } set { _m_cards = value; } }
        public bool m_myTurn { get { return _m_myTurn; } set { _m_myTurn = value; } }
        public bool m_myTurnPassCard { get { return _m_myTurnPassCard; } set { _m_myTurnPassCard = value; } }
        public bool m_selfGame { get { return _m_selfGame; } set { _m_selfGame = value; } }

        public VELDETOPrefPlaceMy(int id, VELDETOPlace place, VELDETOUser user) : base(id, place, user)
        {
        }

        /// <summary>
        /// Sealed so derived seats cannot bypass the cast below. The seat is redrawn at once, so
        /// flags set before a view was attached show up immediately.
        /// </summary>
        protected sealed override void onSetView(ILGVGamePlace view)
        {
            base.onSetView(view);

            // The "as" cast yields null for any other view type. In that case the property setters
            // stay silent.
            m_placePref = m_view as EVRONIAPrefPlaceMy;
            if (m_placePref != null)
            {
                m_placePref.updatePref();
            }
        }

        protected sealed override bool onCreate()
        {
            // The seat is marked occupied before any state is built.
            m_state = VELDETOGamePlaceState.VELDETOGamePlaceStateOccupy;

            // Must come before anything that reads m_gamePref, which includes every phase check in
            // this class.
            m_gamePref = m_game as VELDETOPref;

            m_hand = VELDETOCardHand.hand();
            m_hand.m_nullify = false;
            // Ids are derived from the seat id so each seat's containers are unique. For example,
            // seat 2 gets hand 2001 and trick 2002.
            m_hand.m_id = m_id * 1000 + 1;
            // Suit and value order are set globally on VELDETOCard each time a seat is created, so
            // every hand sorts the same way.
            VELDETOCard.setSuitsOrder("1,2,3,4");
            VELDETOCard.setValuesOrder("7,8,9,10,J,Q,K,A");

            m_trick = VELDETOCardTrick.trick();
            m_trick.m_id = m_id * 1000 + 2;

            // Every per-round and per-game field starts from a known value, so a fresh seat
            // matches the state onClear leaves between games.
            m_scoreRound = 0;
            m_order = VELDETOPref.LGPrefOrder.LGPrefOrderNone;
            m_declarer = false;
            m_whist = false;
            m_halfWhist = false;
            m_pass = false;
            m_vzyatkaChallenger = false;
            m_vzyatkaWinner = false;
            m_cards = "";
            m_myTurn = false;
            m_myTurnPassCard = false;
            m_selfGameVariants = null;
            m_selfGameOrder = VELDETOPref.LGPrefOrder.LGPrefOrderNone;
            m_selfGame = false;
            m_firstHand = false;
            m_scoreGame = 0;
            m_pulya = 0;
            m_mountain = 0;
            m_whistLeft = 0;
            m_whistRight = 0;

            clear();

            return true;
        }
        protected override void onDestroy()
        {
            clear();
        }

        protected override void onClear()
        {
            // Общий 
            if (m_game.isRoundRun())
            {
                // While a round is running, nothing is reset. Hand, trick, bids and flags must
                // survive a clear that arrives mid-round.
                return;
            }
            // Round-level reset: cards, round score, bid, declarer, whist and pass flags,
            // trick-winner marks and any pending self-game request.
            m_hand.clean();
            m_trick.clean();

            setScoreRound(0);
            m_order = VELDETOPref.LGPrefOrder.LGPrefOrderNone;
            m_declarer = false;
            m_whist = false;
            m_halfWhist = false;
            m_pass = false;
            m_vzyatkaChallenger = false;
            m_vzyatkaWinner = false;
            m_cards = "";
            m_myTurn = false;
            m_myTurnPassCard = false;
            m_selfGameVariants = null;
            m_selfGameOrder = VELDETOPref.LGPrefOrder.LGPrefOrderNone;
            m_selfGame = false;

            // Общий на игру
            if (m_game.isGameRun())
            {
                // While the game is still running, only round state has been cleared. The game
                // score, pulya, mountain and whist tallies carry over to the next round.
                return;
            }
            m_firstHand = false;
            setScoreGame(0);
            m_pulya = 0;
            m_mountain = 0;
            m_whistLeft = 0;
            m_whistRight = 0;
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
            // A joining player clears the seat with argument 0. A leaving player uses 0.1, and the
            // end of a game or round uses 1.5.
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

        /// <summary>
        /// Recomputes the seat highlight on each timer tick, after the base class has run.
        /// </summary>
        protected override void onTimerUpdate()
        {
            base.onTimerUpdate();

            // During play or self-game, blue marks the seat currently holding the trick
            // (m_vzyatkaChallenger). In all other phases, blue marks the declarer. Any other seat
            // is unlit while its place is running and white otherwise.
            if (m_gamePref.m_state == VELDETOPref.LGPrefState.LGPrefStateGame || m_gamePref.m_state == VELDETOPref.LGPrefState.LGPrefStateSelfGame)
            {
                if (m_vzyatkaChallenger)
                {
                    m_light = VELDETOGamePlaceLight.VELDETOGamePlaceLightBlue;
                }
                else
                {
                    m_light = m_place.m_running ? VELDETOGamePlaceLight.VELDETOGamePlaceLightNone : VELDETOGamePlaceLight.VELDETOGamePlaceLightWhite;
                }
            }
            else
            {
                if (m_declarer)
                {
                    m_light = VELDETOGamePlaceLight.VELDETOGamePlaceLightBlue;
                }
                else
                {
                    m_light = m_place.m_running ? VELDETOGamePlaceLight.VELDETOGamePlaceLightNone : VELDETOGamePlaceLight.VELDETOGamePlaceLightWhite;
                }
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

        /// <summary>
        /// Restores this seat from a server snapshot. Nothing is read unless a game is running, and
        /// round-level fields are read only while a round is running. The bidding state is then
        /// rebuilt according to the current phase.
        /// </summary>
        public void updatePlaceModelByXmlData(LGData data)
        {
            if (!m_gamePref.isGameRun())
            {
                return;
            }

            // All seat attributes come from the "game" child node. The card list is the one value
            // read from the outer node.
            LGData good = data.node("game");

            // Общий на игру
            setScoreGame(good.attrInt("score"));
            setScoreRound(good.attrInt("scoreround"));
            // firsthand is a presence flag: the attribute's existence sets it, and its value is
            // ignored.
            m_firstHand = good.isAttr("firsthand");
            m_pulya = good.attrInt("bullet");
            m_mountain = good.attrInt("mount");

            m_whistLeft = good.attrInt("vistleft");
            m_whistRight = good.attrInt("vistright");

            // Общий 
            if (!m_gamePref.isRoundRun())
            {
                // Between rounds, only the game-wide tallies above are restored.
                return;
            }

            // Presence flags again. "bank" marks the current trick holder and "clear" marks the
            // trick winner.
            m_vzyatkaChallenger = good.isAttr("bank"); 
            m_vzyatkaWinner = good.isAttr("clear");
            m_cards = data.attrStr("cards.onhands");
            // Both turn flags are reset first, so a snapshot without "turn" clears a turn left
            // over from before. "other" counts only when "turn" is present.
            m_myTurn = false; 
            m_myTurnPassCard = false; 
            if (good.isAttr("turn")) 
            { 
                m_myTurn = true; 
                if (good.isAttr("other")) 
                { 
                    m_myTurnPassCard = true; 
                } 
            } 
            // -1 means no earlier answer. Only positive values are applied below.
            int oldanswer = -1;
            if(good.isAttr("oldanswer"))
            {
                oldanswer = good.attrInt("oldanswer");
            }
            string type = "";
            if (good.isAttr("type"))
            {
                type = good.attrStr("type");
            }
            // This writes the game-wide game type, which the branches below and later play checks
            // read.
            if(good.isAttr("typeplay"))
            {
                m_gamePref.m_gameType = (VELDETOPref.LGPrefGameType)good.attrInt("typeplay");
            }
            if(m_gamePref.m_state == VELDETOPref.LGPrefState.LGPrefStateTorgovlya)
            {
                // The earlier answer is cast directly to an order. Because setBid runs doSetBid,
                // the declarer test uses whatever orders the neighbouring seats hold at this
                // moment.
                if(oldanswer > 0)
                {
                    setBid((VELDETOPref.LGPrefOrder)oldanswer);
                }
                // In a raspasy game, every seat is marked as passing.
                if(m_gamePref.m_gameType == VELDETOPref.LGPrefGameType.LGPrefGameTypeRaspasy)
                {
                    m_pass = true;
                }
            }
            else if(m_gamePref.m_state == VELDETOPref.LGPrefState.LGPrefStateSnos)
            {
                // During discard, the seat whose type is "order" takes the game's current order
                // and the others are set to pass. doSetBid then decides who is declarer.
                if(type.Equals("order"))
                {
                    setBid(m_gamePref.m_order);
                }
                else
                {
                    setBid(VELDETOPref.LGPrefOrder.LGPrefOrderPass);
                }
            }
            else if(m_gamePref.m_state == VELDETOPref.LGPrefState.LGPrefStateZakaz)
            {
                if(type.Equals("order"))
                {
                    // The same pattern as snos, but through setOrder, which accepts any phase from
                    // zakaz onward.
                    setOrder(m_gamePref.m_order);
                }
                else
                {
                    setOrder(VELDETOPref.LGPrefOrder.LGPrefOrderPass);
                }
            }
            else if(m_gamePref.m_state == VELDETOPref.LGPrefState.LGPrefStateMisereSelect)
            {
                    // Flags are cleared first so the snapshot fully decides this seat. whist and
                    // pass are then applied both from "type" and from oldanswer, where 1 is whist
                    // and 2 is pass.
                    m_order = VELDETOPref.LGPrefOrder.LGPrefOrderNone;
                    m_whist = false;
                    m_pass = false;
                    if(type.Equals("order"))
                    {
                        setOrder(m_gamePref.m_order);
                    }
                    else if(type.Equals("vist"))
                    {
                        whist();
                    }
                    else if(type.Equals("pass"))
                    {
                        pass();
                    }

                    if(oldanswer > 0)
                    {
                        if(oldanswer == 1)
                        {
                            whist();
                        }
                        else if(oldanswer == 2)
                        {
                            pass();
                        }
                    }
            }
            else
            {
                // From the whist phase on, "type" is replayed. whist and pass do nothing on the
                // declarer's seat, so only the order applies there.
                if(m_gamePref.m_state >= VELDETOPref.LGPrefState.LGPrefStateWhist)
                {
                    if(type.Equals("order"))
                    {
                        setOrder(m_gamePref.m_order);
                    }
                    else if(type.Equals("vist"))
                    {
                        whist();
                    }
                    else if(type.Equals("pass"))
                    {
                        pass();
                    }
                }
                if(m_gamePref.m_state >= VELDETOPref.LGPrefState.LGPrefStateOpenOrClose)
                {
                    // Once open-or-close is reached, a seat with no order (None or below), no
                    // whist and no pass is treated as whisting. whist itself still skips a
                    // declarer.
                    if((m_order <= VELDETOPref.LGPrefOrder.LGPrefOrderNone) && !m_whist && !m_pass)
                    {
                        whist();
                    }
                }
            }
        }
        /// <summary>
        /// A zero delay places the cards at once, built straight from m_cards with no source
        /// container. Any other delay animates them out of the game deck. The empty-string guard
        /// applies only to the zero-delay path.
        /// </summary>
        public void getCardsFromDeckWithDelay(float delay)
        {
            if (delay == 0)
            {
                if (m_cards.Length == 0)
                {
                    return;
                }
                VELDETOCardSet s = VELDETOCardSet.set(m_cards);
                s.move(null, m_hand);
            }
            else
            {
                VELDETOCardSet s = m_gamePref.m_deck.cardsUse(m_cards);
                s.move(m_gamePref.m_deck, m_hand, delay);
            }
            // Dealt cards start inactive, so none can be clicked until a phase activates them.
            if (m_hand.m_view != null)
            {
                m_hand.m_view.cardsPropertyActive(null, false);
            }
        }

        /// <summary>
        /// Shared by setBid, setOrder and doTurnBid. Pass or None clears this seat's order and
        /// declarer status. Any other bid is stored and compared with both neighbours' orders,
        /// relying on the enum's ordering.
        /// </summary>
        void doSetBid(VELDETOPref.LGPrefOrder bid)
        {
            if ((bid == VELDETOPref.LGPrefOrder.LGPrefOrderPass) || (bid == VELDETOPref.LGPrefOrder.LGPrefOrderNone))
            {
                m_order = VELDETOPref.LGPrefOrder.LGPrefOrderNone;
                m_declarer = false;
                m_light = VELDETOGamePlaceLight.VELDETOGamePlaceLightWhite;
            }
            else
            {
                m_order = bid;
                // Seat ids run 1 to 3 and wrap around. Seat 3 has seat 1 on its right and seat 2
                // on its left, while seat 1 has seat 2 on its right and seat 3 on its left.
                int rightId = (m_id + 1) > 3 ? 1 : (m_id + 1);
                ILGMPrefPlace rightPlace = m_gamePref.placeById(rightId) as ILGMPrefPlace;
                VELDETOPref.LGPrefOrder rightBid = rightPlace.m_order;
                int leftId = (m_id - 1) < 1 ? 3 : (m_id - 1);
                ILGMPrefPlace leftPlace = m_gamePref.placeById(leftId) as ILGMPrefPlace;
                VELDETOPref.LGPrefOrder leftBid = leftPlace.m_order;
                // Only a bid strictly above both neighbours makes this seat declarer, and it takes
                // declarer status from them. If the bid ties or falls below either neighbour, this
                // seat is left as non-declarer and the neighbours are untouched.
                if ((bid > rightBid) && (bid > leftBid))
                {
                    rightPlace.m_declarer = false;
                    rightPlace.m_light = VELDETOGamePlaceLight.VELDETOGamePlaceLightWhite;
                    leftPlace.m_declarer = false;
                    leftPlace.m_light = VELDETOGamePlaceLight.VELDETOGamePlaceLightWhite;
                    m_declarer = true;
                    m_light = VELDETOGamePlaceLight.VELDETOGamePlaceLightBlue;
                }
                else
                {
                    m_declarer = false;
                    m_light = VELDETOGamePlaceLight.VELDETOGamePlaceLightWhite;
                }
                // A 10 without prikup also wipes both neighbours' orders, so no earlier bid stays
                // displayed against it.
                if (bid == VELDETOPref.LGPrefOrder.LGPrefOrder10NoPrikup)
                {
                    rightPlace.m_order = VELDETOPref.LGPrefOrder.LGPrefOrderNone;
                    leftPlace.m_order = VELDETOPref.LGPrefOrder.LGPrefOrderNone;
                }
            }
        }
        /// <summary>
        /// Local only, with no server message. It is accepted during bidding and discard, which is
        /// where updatePlaceModelByXmlData calls it.
        /// </summary>
        public void setBid(VELDETOPref.LGPrefOrder bid)
        {
            if ((m_gamePref.m_state != VELDETOPref.LGPrefState.LGPrefStateTorgovlya) && (m_gamePref.m_state != VELDETOPref.LGPrefState.LGPrefStateSnos))
            {
                return;
            }
            doSetBid(bid);
        }

        /// <summary>
        /// Opens the bid window from the given minimum. It does nothing outside bidding or when the
        /// game has no view.
        /// </summary>
        public void offerBidFromMinBidWithMisere(VELDETOPref.LGPrefOrder minBid, int misere)
        {
            if (m_gamePref.m_state != VELDETOPref.LGPrefState.LGPrefStateTorgovlya)
            {
                return;
            }
            if (m_gamePref.m_view == null)
            {
                return;
            }
            ((m_gamePref.m_view as EVRONIAPref)).showBidWindowForPlaceFromMinBidWithMisere(this, minBid, misere);
        }

        /// <summary>
        /// Local state is updated before the turn is sent, so the seat shows its own bid without
        /// waiting for the server. "set" carries the order's integer value.
        /// </summary>
        void doTurnBid(VELDETOPref.LGPrefOrder bid)
        {
            // Устанавливаем значение
            doSetBid(bid);
            LGData sData = LGData.lgData("turn");
            sData.attrAddInt("gamestate", (int)m_gamePref.m_state);
            sData.attrAddInt("set", (int)bid);
            ((m_game.m_adapterHelper as LGAPref)).gameTurnMake(sData);
        }
        /// <summary>
        /// The two misère shortcuts accept only the bidding phase.
        /// </summary>
        public void turnBidMisere()
        {
            if (m_gamePref.m_state != VELDETOPref.LGPrefState.LGPrefStateTorgovlya)
            {
                return;
            }
            doTurnBid(VELDETOPref.LGPrefOrder.LGPrefOrderMisere);
        }
        public void turnBidMisereNoPrikup()
        {
            if (m_gamePref.m_state != VELDETOPref.LGPrefState.LGPrefStateTorgovlya)
            {
                return;
            }
            doTurnBid(VELDETOPref.LGPrefOrder.LGPrefOrderMisereNoPrikup);
        }
        /// <summary>
        /// Allowed in bidding, and in zakaz only for the declarer. In zakaz, doSetBid re-runs the
        /// declarer test against the neighbours' current orders.
        /// </summary>
        public void turnBid(VELDETOPref.LGPrefOrder bid)
        {
            if ((m_gamePref.m_state != VELDETOPref.LGPrefState.LGPrefStateTorgovlya) && (m_gamePref.m_state != VELDETOPref.LGPrefState.LGPrefStateZakaz))
            {
                return;
            }
            // Если заказ - мы не закзывающий, выходим - фигня или читер
            if (m_gamePref.m_state == VELDETOPref.LGPrefState.LGPrefStateZakaz)
            {
                if (!m_declarer)
                {
                    return;
                }
            }
            doTurnBid(bid);
        }
        public void turnBidPass()
        {
            if (m_gamePref.m_state != VELDETOPref.LGPrefState.LGPrefStateTorgovlya)
            {
                return;
            }
            doTurnBid(VELDETOPref.LGPrefOrder.LGPrefOrderPass);
        }

        /// <summary>
        /// Allowed only during discard. The prikup cards are moved from the line field into the
        /// hand, and the hand is then activated so two of its cards can be chosen to discard.
        /// </summary>
        public void getPrikupCardsWithDelay(float delay)
        {
            if (m_gamePref.m_state != VELDETOPref.LGPrefState.LGPrefStateSnos)
            {
                return;
            }
            // When the line field already holds three or more cards, nothing moves.
            if (m_gamePref.m_lineField.cardCountNoGap() >= 3)
            {
                return;
            }
            m_gamePref.m_lineField.cardsUse().move(m_hand, delay);
            LGApplication.app().sounds().playCardPrikup(delay, 1f);
            m_hand.m_view.cardsPropertyActive(null, true);
        }

        /// <summary>
        /// Moves one chosen hand card onto the line field, with at most two allowed there. Starting
        /// from an empty field, the first card brings the count to 1. The second brings it to 2 and
        /// locks the hand. A third call is then refused by the count check.
        /// </summary>
        public void snestiOneCardWithDelay(VELDETOCard card, float delay)
        {
            if (m_gamePref.m_state != VELDETOPref.LGPrefState.LGPrefStateSnos)
            {
                return;
            }
            if (card == null)
            {
                return;
            }
            if (m_gamePref.m_lineField.cardCountNoGap() < 2)
            {
                // A card that is not in this hand is ignored.
                if (m_hand.cardFind(card.m_id) != null)
                {
                    card.move(m_gamePref.m_lineField, delay);
                    if (m_gamePref.m_lineField.cardCountNoGap() >= 2)
                    {
                        m_hand.m_view.cardsPropertyActive(null, false);
                    }
                    LGApplication.app().sounds().playCardPut(delay, 1f);
                }
            }
        }
        /// <summary>
        /// Undoes a discard pick: a card found on the line field goes back to the hand, and the
        /// hand is made clickable again.
        /// </summary>
        public void revertOneCardWithDelay(VELDETOCard card, float delay)
        {
            if (m_gamePref.m_state != VELDETOPref.LGPrefState.LGPrefStateSnos)
            {
                return;
            }
            if (card == null)
            {
                return;
            }
            if (m_gamePref.m_lineField.cardCountNoGap() > 0)
            {
                if (m_gamePref.m_lineField.cardFind(card.m_id) != null)
                {
                    card.move(m_hand, delay);
                    m_hand.m_view.cardsPropertyActive(null, true);
                }
            }
        }

        // Turn

        public void turnSnestiTwoCardsWithDelay(VELDETOCardSet cards, float delay)
        {
            // Confirms the discard. The phase must be snos, the line field must hold at least two
            // cards, those cards must be found there, and the seat must be declarer.
            if (m_gamePref.m_state != VELDETOPref.LGPrefState.LGPrefStateSnos)
            {
                return;
            }
            if (m_gamePref.m_lineField.cardCountNoGap() < 2)
            {
                return;
            }
            if (m_gamePref.m_lineField.cardsFind(cards.toString()) == null)
            {
                return;
            }
            // Если не заказывающий - выходим
            if (!m_declarer)
            {
                return;
            }
            // The text form of the set is taken before the cards move to the trash. That text is
            // what the server receives as "set".
            string str = cards.toString();

            cards.move(m_gamePref.m_trash, delay);
            LGApplication.app().sounds().playCardPut(delay, 1f);
            LGData sData = LGData.lgData("turn");
            sData.attrAddInt("gamestate", (int)m_gamePref.m_state);
            sData.attrAdd("set", str);
            ((m_game.m_adapterHelper as LGAPref)).gameTurnMake(sData);
            // The hand is locked once the discard has been sent.
            m_hand.m_view.cardsPropertyActive(null, false);
        }

        /// <summary>
        /// A local counterpart with no server message. It checks that the cards are in the hand,
        /// not on the line field, and moves them straight to the trash.
        /// </summary>
        public void snestiTwoCardsWithDelay(VELDETOCardSet cards, float delay)
        {
            if (m_gamePref.m_state != VELDETOPref.LGPrefState.LGPrefStateSnos)
            {
                return;
            }
            if (m_hand.cardsFind(cards.toString()) == null)
            {
                return;
            }
            cards.move(m_gamePref.m_trash, delay);
            LGApplication.app().sounds().playCardPut(delay, 1f);
        }

        public void turnReturnSnosTurn()
        {
            // Confirms with the first two cards of the line field and a one-second animation.
            turnSnestiTwoCardsWithDelay(m_gamePref.m_lineField.cardsUseCount(2), 1f);
        }
        public void turnReturnSnosReturn()
        {
            // Both cards are read before either moves. They return half a second apart, so the two
            // animations are staggered.
            VELDETOCard cardFirst = m_gamePref.m_lineField.cardFirst();
            VELDETOCard cardLast = m_gamePref.m_lineField.cardLast();
            revertOneCardWithDelay(cardFirst, 0.01f);
            revertOneCardWithDelay(cardLast, 0.51f);
        }
        /// <summary>
        /// Accepts any phase from zakaz onward, relying on the state enum's ordering. The declarer
        /// test in doSetBid is re-run.
        /// </summary>
        public void setOrder(VELDETOPref.LGPrefOrder order)
        {
            if (m_gamePref.m_state < VELDETOPref.LGPrefState.LGPrefStateZakaz)
            {
                return;
            }
            doSetBid(order);
        }
        /// <summary>
        /// Sets the order locally only. Three conditions must hold: the phase is zakaz, the table
        /// convention allows it, and this seat is declarer.
        /// </summary>
        public void setExitWithout3()
        {
            if (m_gamePref.m_state != VELDETOPref.LGPrefState.LGPrefStateZakaz)
            {
                return;
            }
            if (!(m_gamePref.m_convention as VELDETOPrefConvention).m_exitWithout3)
            {
                return;
            }
            if (!m_declarer)
            {
                return;
            }
            m_order = VELDETOPref.LGPrefOrder.LGPrefOrderExitWithout3;
        }
        /// <summary>
        /// Opens the order window for the declarer during zakaz, starting from the given minimum.
        /// </summary>
        public void offerOrderFromMinOrder(VELDETOPref.LGPrefOrder minOrder)
        {
            if (m_gamePref.m_state != VELDETOPref.LGPrefState.LGPrefStateZakaz)
            {
                return;
            }
            if (m_gamePref.m_view == null)
            {
                return;
            }
            if (!m_declarer)
            {
                return;
            }
            ((m_gamePref.m_view as EVRONIAPref)).showOrderWindowForPlaceFromMinOrder(this, minOrder);
        }
        /// <summary>
        /// The same three guards as setExitWithout3. Unlike doTurnBid, it sends the fixed set value
        /// 200 without changing local state.
        /// </summary>
        public void turnExitWithout3()
        {
            if (m_gamePref.m_state != VELDETOPref.LGPrefState.LGPrefStateZakaz)
            {
                return;
            }
            if (!(m_gamePref.m_convention as VELDETOPrefConvention).m_exitWithout3)
            {
                return;
            }
            if (!m_declarer)
            {
                return;
            }
            LGData sData = LGData.lgData("turn");
            sData.attrAddInt("gamestate", (int)m_gamePref.m_state);
            sData.attrAddInt("set", 200);
            ((m_game.m_adapterHelper as LGAPref)).gameTurnMake(sData);
        }

        /// <summary>
        /// Opens the misère choice window, but only for non-declarers.
        /// </summary>
        public void offerMisereSelect(List<string> variants)
        {
            if (m_gamePref.m_state != VELDETOPref.LGPrefState.LGPrefStateMisereSelect)
            {
                return;
            }
            if (m_gamePref.m_view == null)
            {
                return;
            }
            if (m_declarer)
            {
                return;
            }
            ((m_gamePref.m_view as EVRONIAPref)).showMisereSelectWindowForPlaceWithVariants(this, variants);
        }

        /// <summary>
        /// Sends the chosen variant number as "set". The callers pair 1 with whist and 2 with pass.
        /// </summary>
        void doTurnMisereSelect(int variant)
        {
            LGData sData = LGData.lgData("turn");
            sData.attrAddInt("gamestate", (int)m_gamePref.m_state);
            sData.attrAddInt("set", variant);
            ((m_game.m_adapterHelper as LGAPref)).gameTurnMake(sData);
        }

        public void turnMisereSelectWhist()
        {
            if (m_gamePref.m_state != VELDETOPref.LGPrefState.LGPrefStateMisereSelect)
            {
                return;
            }
            if (m_declarer)
            {
                return;
            }
            // The server is told first, then the local flag is set.
            doTurnMisereSelect(1);
            whist();
        }
        public void turnMisereSelectPass()
        {
            if (m_gamePref.m_state != VELDETOPref.LGPrefState.LGPrefStateMisereSelect)
            {
                return;
            }
            if (m_declarer)
            {
                return;
            }
            doTurnMisereSelect(2);
            pass();
        }
        /// <summary>
        /// Ignored before zakaz and on the declarer's seat. Other methods rely on this skip when
        /// replaying snapshots.
        /// </summary>
        public void whist()
        {
            if (m_gamePref.m_state < VELDETOPref.LGPrefState.LGPrefStateZakaz)
            {
                return;
            }
            if (m_declarer)
            {
                return;
            }
            m_whist = true;
        }
        /// <summary>
        /// Half whist is allowed only in the whist phase. It also clears the pass flag on both
        /// neighbouring seats.
        /// </summary>
        public void halfWhist()
        {
            if (m_gamePref.m_state != VELDETOPref.LGPrefState.LGPrefStateWhist)
            {
                return;
            }
            if (m_declarer)
            {
                return;
            }
            m_halfWhist = true;
            int rightId = (m_id + 1) > 3 ? 1 : (m_id + 1);
            ILGMPrefPlace rightPlace = m_gamePref.placeById(rightId) as ILGMPrefPlace;
            rightPlace.m_pass = false;
            int leftId = (m_id - 1) < 1 ? 3 : (m_id - 1);
            ILGMPrefPlace leftPlace = m_gamePref.placeById(leftId) as ILGMPrefPlace;
            leftPlace.m_pass = false;
        }
        /// <summary>
        /// The same guards as whist: zakaz or later, and not the declarer.
        /// </summary>
        public void pass()
        {
            if (m_gamePref.m_state < VELDETOPref.LGPrefState.LGPrefStateZakaz)
            {
                return;
            }
            if (m_declarer)
            {
                return;
            }
            m_pass = true;
        }

        /// <summary>
        /// Opens the whist, half-whist or pass window for a non-declarer during the whist phase.
        /// </summary>
        public void offerWhistOrPass(List<string> variants)
        {
            if (m_gamePref.m_state != VELDETOPref.LGPrefState.LGPrefStateWhist)
            {
                return;
            }
            if (m_gamePref.m_view == null)
            {
                return;
            }
            if (m_declarer)
            {
                return;
            }
            ((m_gamePref.m_view as EVRONIAPref)).showWhistOrPassWindowForPlaceWithVariants(this, variants);
        }

        /// <summary>
        /// Sends the chosen order value as "set". The three turn methods below then set the
        /// matching local flag.
        /// </summary>
        void doTurnWhistOrPass(VELDETOPref.LGPrefOrder variant)
        {
            LGData sData = LGData.lgData("turn");
            sData.attrAddInt("gamestate", (int)m_gamePref.m_state);
            sData.attrAddInt("set", (int)variant);
            ((m_game.m_adapterHelper as LGAPref)).gameTurnMake(sData);
        }

        public void turnWhistOrPassWhist()
        {
            if (m_gamePref.m_state != VELDETOPref.LGPrefState.LGPrefStateWhist)
            {
                return;
            }
            if (m_declarer)
            {
                return;
            }
            doTurnWhistOrPass(VELDETOPref.LGPrefOrder.LGPrefOrderWhist);
            whist();
        }
        public void turnWhistOrPassHalfWhist()
        {
            if (m_gamePref.m_state != VELDETOPref.LGPrefState.LGPrefStateWhist)
            {
                return;
            }
            if (m_declarer)
            {
                return;
            }
            doTurnWhistOrPass(VELDETOPref.LGPrefOrder.LGPrefOrderHalfWhist);
            halfWhist();
        }
        public void turnWhistOrPassPass()
        {
            if (m_gamePref.m_state != VELDETOPref.LGPrefState.LGPrefStateWhist)
            {
                return;
            }
            if (m_declarer)
            {
                return;
            }
            doTurnWhistOrPass(VELDETOPref.LGPrefOrder.LGPrefOrderPass);
            pass();
        }

        /// <summary>
        /// Only a whisting non-declarer is offered the open-or-close choice, and only in that
        /// phase.
        /// </summary>
        public void offerOpenOrClose(List<string> variants)
        {
            if (m_gamePref.m_state != VELDETOPref.LGPrefState.LGPrefStateOpenOrClose)
            {
                return;
            }
            if (m_gamePref.m_view == null)
            {
                return;
            }
            if (m_declarer)
            {
                return;
            }
            if (!m_whist)
            {
                return;
            }
            ((m_gamePref.m_view as EVRONIAPref)).showOpenOrCloseWindowForPlaceWithVariants(this, variants);
        }

        /// <summary>
        /// Sends 1 for open or 2 for close. No local flag changes.
        /// </summary>
        void doTurnOpenOrClose(int variant)
        {
            LGData sData = LGData.lgData("turn");
            sData.attrAddInt("gamestate", (int)m_gamePref.m_state);
            sData.attrAddInt("set", variant);
            ((m_game.m_adapterHelper as LGAPref)).gameTurnMake(sData);
        }

        public void turnOpenOrCloseOpen()
        {
            if (m_gamePref.m_state != VELDETOPref.LGPrefState.LGPrefStateOpenOrClose)
            {
                return;
            }
            if (m_declarer)
            {
                return;
            }
            if (!m_whist)
            {
                return;
            }
            doTurnOpenOrClose(1);
        }
        public void turnOpenOrCloseClose()
        {
            if (m_gamePref.m_state != VELDETOPref.LGPrefState.LGPrefStateOpenOrClose)
            {
                return;
            }
            if (m_declarer)
            {
                return;
            }
            if (!m_whist)
            {
                return;
            }
            doTurnOpenOrClose(2);
        }

        /// <summary>
        /// The seat's flags are logged before any check.
        /// </summary>
        public void openCards(VELDETOCardSet cards)
        {
            logMsg("openCards " + m_index + " " + m_id + " " + (m_whist ? "whist" : "-") + " " + (m_pass ? "pass" : "-"));
            if ((m_gamePref.m_state != VELDETOPref.LGPrefState.LGPrefStateOpenOrClose) && (m_gamePref.m_state != VELDETOPref.LGPrefState.LGPrefStateGame))
            {
                return;
            }
            // Only an open game moves the revealed cards into the hand. It is accepted in the
            // open-or-close phase or during play.
            if (m_gamePref.m_gameType != VELDETOPref.LGPrefGameType.LGPrefGameTypeOpen)
            {
                return;
            }
            m_hand.m_nullify = false;
            cards.move(m_hand);
            LGApplication.app().sounds().playCardPrikup(0f, 1f);
        }

        /// <summary>
        /// Finds the card to play for a server-given id. If the id is not in the hand, the last
        /// card is used, but only when its id is still 0. For example, cid 17 with a last card of
        /// id 0 makes that card 17. A last card with any other id yields null.
        /// </summary>
        public VELDETOCard cardToHit(int cid)
        {
            VELDETOCard card = m_hand.cardFind(cid);
            if (card != null)
            {
                return card;
            }
			// An empty hand returns null after logging, before cardAt is reached.
			if(m_hand.cardCount() == 0)
			{
				logErr("cardToHit index out of bounds");
				return null;
			}
            card = m_hand.cardAt(m_hand.cardCount() - 1);
            if (card == null)
            {
                return null;
            }
            if (card.m_id == 0)
            {
                card.m_id = cid;
                return card;
            }
            return null;
        }

        /// <summary>
        /// Marks which cards may be played. If the offered set is found in the hand, those cards
        /// are activated and unshadowed. Otherwise the whole hand is made inactive and unshadowed.
        /// The delay argument is not used.
        /// </summary>
        public void offerHitCardsWithDelay(VELDETOCardSet cards, float delay)
        {
            if (m_gamePref.m_state != VELDETOPref.LGPrefState.LGPrefStateGame)
            {
                return;
            }
            if (m_hand.m_view == null)
            {
                return;
            }
            if (m_hand.cardsFind(cards.toString()) != null)
            {
                m_hand.m_view.cardsPropertyActive(cards, true, true);
                m_hand.m_view.cardsPropertyShadowed(cards, false, true);
                // In open or misère games, a whisting seat also shadows the passing seat's hand
                // while it chooses a card.
                if ((m_gamePref.m_gameType == VELDETOPref.LGPrefGameType.LGPrefGameTypeOpen) || (m_gamePref.m_gameType == VELDETOPref.LGPrefGameType.LGPrefGameTypeMisere))
                {
                    if (m_whist)
                    {
                        ILGMPrefPlace pass = m_gamePref.getPassPlace();
                        if (pass != null)
                        {
                            if (pass.hand().m_view != null)
                            {
                                pass.hand().m_view.cardsPropertyShadowed(null, true);
                            }
                        }
                    }
                }
            }
            else
            {
                m_hand.m_view.cardsPropertyActive(null, false);
                m_hand.m_view.cardsPropertyShadowed(null, false);
            }
        }

        /// <summary>
        /// Plays a card. It is moved locally through hitCardWithDelay, then its id is sent, then
        /// the hand is locked and the passing seat's shadow is lifted.
        /// </summary>
        public void turnHitCardWithDelay(VELDETOCard card, float delay)
        {
            if (m_gamePref.m_state != VELDETOPref.LGPrefState.LGPrefStateGame)
            {
                return;
            }
            if (card == null)
            {
                return;
            }
            if (m_hand.cardFind(card.m_id) == null)
            {
                return;
            }
            if (m_gamePref.m_roundField.cardCountNoGap() >= 3)
            {
                return;
            }
            // The guards above repeat hitCardWithDelay's own checks. That method also refuses the
            // move when this seat has already played, yet the id is sent regardless.
            hitCardWithDelay(card, delay);
            LGData sData = LGData.lgData("turn");
            sData.attrAddInt("gamestate", (int)m_gamePref.m_state);
            sData.attrAddInt("set", card.m_id);
            ((m_game.m_adapterHelper as LGAPref)).gameTurnMake(sData);
            if (m_hand.m_view != null)
            {
                m_hand.m_view.cardsPropertyActive(null, false, true);
                m_hand.m_view.cardsPropertyShadowed(null, false, true);
                if ((m_gamePref.m_gameType == VELDETOPref.LGPrefGameType.LGPrefGameTypeOpen) || (m_gamePref.m_gameType == VELDETOPref.LGPrefGameType.LGPrefGameTypeMisere))
                {
                    if (m_whist)
                    {
                        ILGMPrefPlace pass = m_gamePref.getPassPlace();
                        if (pass != null)
                        {
                            if (pass.hand().m_view != null)
                            {
                                pass.hand().m_view.cardsPropertyShadowed(null, false);
                            }
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Moves a card from the hand to this seat's slot on the round field. The phase must be
        /// play, the card must be in the hand, and the field must hold fewer than three cards.
        /// </summary>
        public void hitCardWithDelay(VELDETOCard card, float delay)
        {
            if (m_gamePref.m_state != VELDETOPref.LGPrefState.LGPrefStateGame)
            {
                return;
            }
            if (card == null)
            {
                return;
            }
            if (m_hand.cardFind(card.m_id) == null)
            {
                return;
            }
            if (m_gamePref.m_roundField.cardCountNoGap() >= 3)
            {
                return;
            }
            int idRight = (m_id + 1) > 3 ? 1 : (m_id + 1);
            ILGMPrefPlace prefPlaceRight = m_gamePref.placeById(idRight) as ILGMPrefPlace;
            int idLeft = (m_id - 1) < 1 ? 3 : (m_id - 1);
            ILGMPrefPlace prefPlaceLeft = m_gamePref.placeById(idLeft) as ILGMPrefPlace;
            // A hand smaller than both neighbours' hands means this seat has already played this
            // trick. With 6 cards against 7 and 7, the call returns. With 7 against 6 and 7, the
            // card is played.
            if ((m_hand.cardCountNoGap() < prefPlaceRight.hand().cardCountNoGap()) && (m_hand.cardCountNoGap() < prefPlaceLeft.hand().cardCountNoGap()))
            {
                return;
            }
            // The slot index is the seat id minus one, so seats 1 to 3 use slots 0 to 2.
            card.move(m_gamePref.m_roundField, m_id - 1 ,delay);
            LGApplication.app().sounds().playCardPut(delay, 1f);
        }

        /// <summary>
        /// Collects a finished trick into this seat. It needs exactly three cards, all found on the
        /// round field.
        /// </summary>
        public void getVzyatkaWithDelay(VELDETOCardSet cards, float delay)
        {
            if (m_gamePref.m_state != VELDETOPref.LGPrefState.LGPrefStateGame)
            {
                return;
            }
            if (cards.cardCountNoGap() != 3)
            {
                return;
            }
            if (m_gamePref.m_roundField.cardsFind(cards.toString()) == null)
            {
                return;
            }
            // This seat becomes the trick holder and winner and is lit blue. Both neighbours lose
            // those flags and turn white, so one seat at most holds the trick.
            m_vzyatkaChallenger = true;
            m_vzyatkaWinner = true;
            m_light = VELDETOGamePlaceLight.VELDETOGamePlaceLightBlue;
            int idRight = (m_id + 1) > 3 ? 1 : (m_id + 1);
            ILGMPrefPlace prefPlaceRight = m_gamePref.placeById(idRight) as ILGMPrefPlace;
            prefPlaceRight.m_vzyatkaChallenger = false;
            prefPlaceRight.m_vzyatkaWinner = false;
            prefPlaceRight.m_light = VELDETOGamePlaceLight.VELDETOGamePlaceLightWhite;
            int idLeft = (m_id - 1) < 1 ? 3 : (m_id - 1);
            ILGMPrefPlace prefPlaceLeft = m_gamePref.placeById(idLeft) as ILGMPrefPlace;
            prefPlaceLeft.m_vzyatkaChallenger = false;
            prefPlaceLeft.m_vzyatkaWinner = false;
            prefPlaceLeft.m_light = VELDETOGamePlaceLight.VELDETOGamePlaceLightWhite;
            // сохраняем последнюю взятку
            List<VELDETOCard> tmpCards = cards.cards();
            // The card ids are saved as the last trick before the cards move into this seat's
            // trick container.
            List<int> tmpCardIds = new List<int>();
            for (int i = 0; i < tmpCards.Count; i++)
            {
                tmpCardIds.Add(tmpCards[i].m_id);
            }
            m_gamePref.saveLastVzyatka(tmpCardIds);
            cards.move(m_trick, delay);
            LGApplication.app().sounds().playCardTrick(delay, 1f);
        }

        /// <summary>
        /// Offers a self-game request during play. The variants arrive as a comma-separated string,
        /// and the button is enabled only when this seat has a view.
        /// </summary>
        public void mayRequestSelfGameWithDelay(string variants, VELDETOPref.LGPrefOrder selfGame, float delay)
        {
            if (m_gamePref.m_state != VELDETOPref.LGPrefState.LGPrefStateGame)
            {
                return;
            }
            if (m_view != null)
            {
                List<string> tmpvariants = variants.Split(',').ToList<string>();
                // создаём новый объект для хранения вариантов
                m_selfGameVariants = new List<int>();
                // In a misère game, variant "0" is dropped. For example, "0,1,2" becomes [1, 2],
                // while any other game type keeps all three.
                foreach (string tmpvariant in tmpvariants)
                {
                    // если играем Мизер - убираем вариант 0
                    if (tmpvariant == "0" && m_gamePref.m_gameType == VELDETOPref.LGPrefGameType.LGPrefGameTypeMisere)
                    {
                        continue;
                    }
                    m_selfGameVariants.Add(LGCommon.stringToInt(tmpvariant));
                }
                m_selfGameOrder = selfGame;
                (m_view as EVRONIAPrefPlaceMy).enableSelfGameButton();
            }
        }
        /// <summary>
        /// Undoes mayRequestSelfGameWithDelay: the variants and order are cleared and the button is
        /// disabled. This only happens when a view exists.
        /// </summary>
        public void cancelRequestSelfGame()
        {
            if (m_view != null)
            {
                m_selfGameVariants = null;
                m_selfGameOrder = VELDETOPref.LGPrefOrder.LGPrefOrderNone;
                (m_view as EVRONIAPrefPlaceMy).disableSelfGameButton();
            }
        }

        /// <summary>
        /// Unlike the other turns, the variant is sent as "button" rather than "set".
        /// </summary>
        public void turnRequestSelfGame(int variant)
        {
            if (m_gamePref.m_state != VELDETOPref.LGPrefState.LGPrefStateGame)
            {
                return;
            }
            LGData sData = LGData.lgData("turn");
            sData.attrAddInt("gamestate", (int)m_gamePref.m_state);
            sData.attrAddInt("button", variant);
            ((m_game.m_adapterHelper as LGAPref)).gameTurnMake(sData);
        }

        /// <summary>
        /// Shows the waiting window and marks this seat as having a self-game pending.
        /// </summary>
        public void waitForAnswerForSelfGame(int variant)
        {
            if ((m_gamePref.m_state != VELDETOPref.LGPrefState.LGPrefStateGame) && (m_gamePref.m_state != VELDETOPref.LGPrefState.LGPrefStateSelfGame))
            {
                return;
            }
            (m_gamePref.m_view as EVRONIAPref).showWaitForAnswerForSelfGameWindowForPlaceWithVariant(this, variant);
            m_selfGame = true;
        }
        /// <summary>
        /// Closes the waiting window and cancels the pending offer on the neighbour that did not
        /// refuse. If the left seat refused, the right seat's offer is cancelled; otherwise the
        /// left seat's is.
        /// </summary>
        public void cancelWaitForAnswerForSelfGameDueToReluctancePlace(VELDETOPrefPlace reluctancePlace)
        {
            if ((m_gamePref.m_state != VELDETOPref.LGPrefState.LGPrefStateGame) && (m_gamePref.m_state != VELDETOPref.LGPrefState.LGPrefStateSelfGame))
            {
                return;
            }
            (m_gamePref.m_view as EVRONIAPref).closeWaitForAnswerForSelfGameWindowForPlaceDueToReluctancePlace(this, reluctancePlace);
            int rightId = (m_id + 1) > 3 ? 1 : (m_id + 1);
            VELDETOGamePlace rightPlace = m_gamePref.placeById(rightId);
            int leftId = (m_id - 1) < 1 ? 3 : (m_id - 1);
            VELDETOGamePlace leftPlace = m_gamePref.placeById(leftId);
            LGAPref api = m_game.m_adapterHelper as LGAPref;
            if (reluctancePlace == leftPlace)
            {
                api.gameTurnOfferCancel(rightPlace.m_place);
            }
            else
            {
                api.gameTurnOfferCancel(leftPlace.m_place);
            }
            m_selfGame = false;
        }
        /// <summary>
        /// Shows the offer from another seat, and marks that seat, not this one, as having a
        /// self-game pending.
        /// </summary>
        public void offerSelfGameFromPlaceWithDelay(int variant, VELDETOPrefPlace offerPlace, float delay)
        {
            if (m_gamePref.m_state != VELDETOPref.LGPrefState.LGPrefStateSelfGame)
            {
                return;
            }
            (m_gamePref.m_view as EVRONIAPref).showSelfGameWindowForPlaceFromPlaceWithVariant(this, offerPlace, variant);
            offerPlace.m_selfGame = true;
        }
        void doTurnSelfGame(int variant)
        {
            LGData sData = LGData.lgData("turn");
            sData.attrAddInt("gamestate", (int)m_gamePref.m_state);
            sData.attrAddInt("set", variant);
            ((m_game.m_adapterHelper as LGAPref)).gameTurnMake(sData);
        }

        /// <summary>
        /// Sends 1 to accept the self-game or 2 to decline it.
        /// </summary>
        public void turnSelfGameYes()
        {
            if (m_gamePref.m_state != VELDETOPref.LGPrefState.LGPrefStateSelfGame)
            {
                return;
            }
            doTurnSelfGame(1);
        }
        public void turnSelfGameNo()
        {
            if (m_gamePref.m_state != VELDETOPref.LGPrefState.LGPrefStateSelfGame)
            {
                return;
            }
            doTurnSelfGame(2);
        }
        /// <summary>
        /// Closes the offer window and cancels this seat's own turn offer.
        /// </summary>
        public void cancelOfferSelfGameDueToReluctancePlace(VELDETOPrefPlace reluctancePlace)
        {
            if ((m_gamePref.m_state != VELDETOPref.LGPrefState.LGPrefStateGame) && (m_gamePref.m_state != VELDETOPref.LGPrefState.LGPrefStateSelfGame))
            {
                return;
            }
            (m_gamePref.m_view as EVRONIAPref).closeSelfGameWindowForPlaceDueToReluctancePlace(this, reluctancePlace);
            (m_game.m_adapterHelper as LGAPref).gameTurnOfferCancel(m_place);
            // The seat whose turn it is loses its pending self-game flag. If no turn seat is
            // found, nothing is cleared.
            ILGMPrefPlace tplace = m_gamePref.getTurnPlace();
            if (tplace != null)
            {
                tplace.m_selfGame = false;
            }
        }
    }

}
