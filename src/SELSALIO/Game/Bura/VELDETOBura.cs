/*
 * Runs a Bura-style trick-taking card game on top of VELDETOGame: dealing, lists of legal plays,
 * trick resolution, scoring, round and game end, and state recovery. Local actions such as turn,
 * combo and bura only broadcast an LGData message through the LGABura adapter. Every peer then
 * applies the message in onReceive through turnMake, comboMake or buraMake; it saves recover data
 * on success and reloads it on failure. Each applied move ends with setAvail, which rebuilds
 * m_avail, the plays the next player may make, and checkAvail validates incoming plays against
 * that list. When every place has played into a trick, endTurn scores it, refills hands and may
 * close the round, and a scheduled bura_turn_end event later sends the round or game end.
 */
using System;
using System.Collections.Generic;
using SELSALIO.Game.Common.Card;
using SELSALIO.Game.Common;
using SELSALIO.Game.Common.Context;
using SELSALIO.Game.Common.Result;
using SELSALIO.Game.Bura.Convention;
using SELSALIO.Game.Bura.Place;
using SELSALIO.Game.Common.Place;
using SELSALIO.Models;
using SELSALIO.Common;
using SELSALIO.Common.Events;

namespace SELSALIO.Game.Bura
{
    /// <summary>
    /// Shared table state for all methods below: the slot indices m_current, m_next and m_buraClaim
    /// are 0-based and passed to placeAt, while a place's m_id is compared as slot plus one.
    /// </summary>
    public class VELDETOBura : VELDETOGame
    {
        // data
        public List<Dictionary<string, object>> m_history = new List<Dictionary<string, object>>();
        /// <summary>
        /// m_history, declared above, gets one entry per play, holding a player number relative to
        /// the local seat and the card ids; serialize copies it. m_gameInfo is set by beginGame and
        /// then overwritten with each make method's result, so a rejected action leaves it false
        /// and blocks further moves and saveRecoverData output.
        /// </summary>
        public bool m_gameInfo;

        /// <summary>
        /// Plays open to the place at m_next, rebuilt by setAvail. Plain entries are card ids;
        /// combo entries are slot index, combo code, then negated card ids, which is why checkAvail
        /// accepts an id or its negation.
        /// </summary>
        private List<List<int>> m_avail;
        private List<int> m_queue;
        /// <summary>
        /// m_backup and m_backupState keep the surrendering place's game score and the adapter
        /// state between onSendSurrenderBefore and onSendSurrenderAfter.
        /// </summary>
        private List<int> m_backup;
        private int m_backupState;

        /// <summary>
        /// Cards left to draw as saved in recover data; endTurn counts the set-aside trump piece as
        /// one more while m_empty is false.
        /// </summary>
        private int m_deckcount;
        /// <summary>
        /// Becomes true in fillHands when the deck runs out and the trump piece is put back to be
        /// drawn last; together with an empty hand at m_next it ends the round.
        /// </summary>
        private Boolean m_empty;
        /// <summary>
        /// The card taken off the deck in beginGame; its id is copied into m_trump.
        /// </summary>
        private VELDETOCard m_trumpPiece;

        /// <summary>
        /// 0-based slot of the place that leads or currently holds the trick; endTurn credits the
        /// trick to it. The value -1 set by onGameBegin makes beginGame pick it from the shuffle
        /// data.
        /// </summary>
        private int m_current;
        /// <summary>
        /// 0-based slot expected to act; turnMake and buraMake reject messages from any other
        /// player.
        /// </summary>
        private int m_next;
        private int m_continue;
        private int m_rules;
        /// <summary>
        /// -1 while nobody has claimed bura, otherwise the claimant's slot; any other value makes
        /// isRoundEnd true.
        /// </summary>
        private int m_buraClaim;
        /// <summary>
        /// Carried across rounds: stays true after an endTurn scoring that gave no place a nonzero
        /// penalty, and then doubles the next endTurn penalties.
        /// </summary>
        private Boolean m_double;

        /// <summary>
        /// The value 2 makes turnMake pass true to cardsPropertyDisclosed for cards that fail to
        /// beat; any other value passes false.
        /// </summary>
        public int m_facedown;
        /// <summary>
        /// Only the value 2 enables bura claims, the score award for a code 1 combo and the single
        /// best-combo rule in setAvail; gameTypeSet sets 1 for non-2 types, and loading drops a
        /// saved claim unless this is 2.
        /// </summary>
        public int m_winByBura;
        private int m_maxPiecesInFirstTurn;
        /// <summary>
        /// Hand size dealt and refilled to, 3 or 4 through gameTypeSet; isInCombo only classifies
        /// hands of exactly this size.
        /// </summary>
        private int m_maxCardsInHand;
        /// <summary>
        /// Score that ends the game in isGameEnd; set by maxScoreSet and given to a surrendering
        /// place.
        /// </summary>
        private int m_maxScore;

        public enum BuraPhase { Place = 0 } // m_phase 0: the trick's lead is to be placed
        /// <summary>
        /// Number of places that have played into the current trick; getNext raises it after each
        /// play, and endTurn resets it to 0 once it equals the place count.
        /// </summary>
        private int m_phase;
        /// <summary>
        /// Trick counter that starts at 1 in beginGame and is exported by serialize.
        /// </summary>
        private int m_turn;

        /// <summary>
        /// When true, onTurnEnd asks the view to try a combo; onCreate and onOptions set it.
        /// </summary>
        public Boolean m_autoend;

        //
        // helpers
        //
        public List<List<int>> getAvail() { return m_avail; }

        //
        // members
        //
        public VELDETOBuraDeck m_deck;
        public VELDETOCardTrash m_trash;
        /// <summary>
        /// Cards of the current trick, laid out with a stride of the place count: the jj-th card of
        /// the player at phase p sits at index placeCount * jj + p, so each run of placeCount
        /// entries holds one card from every player.
        /// </summary>
        public VELDETOCardField m_field;
        public VELDETOCardField m_turner;
        /// <summary>
        /// Trump indicator: its m_id is copied from the trump piece, and its m_suit is compared in
        /// checkBeat and isInCombo and given to every hand.
        /// </summary>
        public VELDETOCardTrump m_trump;

        //
        // methods
        //

        //
        // VELDETOGame methods
        //
        public sealed override VELDETOGamePlace placeNew(VELDETOPlace place)
        {
            // A null place yields a slot 0 game place with no user; otherwise the game place takes
            // the given place's id and user. Each result is linked back to this game through
            // m_game.
            VELDETOGamePlace p;
            if (place == null)
            {
                p = new VELDETOBuraPlace(0, place, null);
            }
            else if (place.isMyPlace())
            {
                p = new VELDETOBuraPlace(place.m_id, place, place.m_user);
            }
            else
            {
                p = new VELDETOBuraPlace(place.m_id, place, place.m_user);
            }
            p.m_game = this;
            return p;
        }

        //
        // game methods
        //
        protected override sealed Boolean onCreate()
        {
            // set up card comparison values
            VELDETOCard.setValuesOrder("6,7,8,9,J,Q,K,10,A");

            // The containers and lists created here live for the whole game; beginGame and the end
            // handlers only clean them.
            m_queue = new List<int>();
            m_backup = new List<int>();

            m_deck = VELDETOBuraDeck.deck();
            // Links the deck back to this game as its model.
            m_deck.m_model = this;
            m_trash = VELDETOCardTrash.trash();
            m_field = VELDETOCardField.field();
            m_turner = VELDETOCardField.field();
            m_trump = VELDETOCardTrump.trump(0);
            m_autoend = true;
            m_current = 0;
            m_double = false;
            m_avail = new List<List<int>>();
            return true;
        }

        /// <summary>
        /// Player and watcher entry both size the field and turner to one row per place, matching
        /// the placeCount stride used when cards are laid out.
        /// </summary>
        protected override void onEnterAsPlayer(VELDETOGameContext c)
        {
            // cards
            m_field.m_rows = m_convention.m_placeCount;
            m_turner.m_rows = m_convention.m_placeCount;
        }

        protected override void onEnterAsWatcher(VELDETOGameContext c)
        {
            // cards
            m_field.m_rows = m_convention.m_placeCount;
            m_turner.m_rows = m_convention.m_placeCount;
        }
        
        /// <summary>
        /// With convention rules 1 the leader is left as -1 so beginGame(data) derives it from the
        /// shuffle message; otherwise slot 0 leads.
        /// </summary>
        protected override void onGameBegin(Boolean begin)
        {
            if (((VELDETOBuraConvention)(m_convention)).m_rules == 1)
            {
                m_current = -1;
            }
            else
            {
                m_current = 0;
            }
            m_next = m_current;
        }

        /// <summary>
        /// Resets the adapter state to 0, empties every card container and zeroes both scores of
        /// occupied places, so the next game starts from nothing.
        /// </summary>
        protected override sealed void onGameEnd(VELDETOGameResult result)
        {
            ((LGABura)(m_adapterHelper)).m_state = 0;
            m_field.clean();
            m_turner.clean();
            m_trash.clean();
            m_deck.clean();
            m_trump.clean();
            for (int i = 0; i < m_convention.m_placeCount; i++)
            {
                if (placeAt(i) != null)
                {
                    if (placeAt(i).isOccupy())
                    {
                        placeAt(i).m_scoreGame = 0;
                        placeAt(i).m_scoreRound = 0;
                    }
                }
            }
        }

        /// <summary>
        /// Unlike onGameEnd, leaves place scores untouched and clears the play history, so game
        /// totals carry into the next round.
        /// </summary>
        protected override sealed void onRoundEnd(VELDETOGameRoundResult result)
        {
            ((LGABura)(m_adapterHelper)).m_state = 0;
            m_field.clean();
            m_turner.clean();
            m_trash.clean();
            m_deck.clean();
            m_trump.clean();
            m_history.Clear();
        }

        //
        // action methods : client side
        //
        public void onOptions()
        {
            m_autoend = true;
        }

        /// <summary>
        /// Only broadcasts the comma-separated card ids with the local 0-based slot; nothing
        /// changes locally until the message returns through onReceive, which adds one, and
        /// turnMake, which subtracts it again.
        /// </summary>
        public void turn(String cards)
        {
            LGData d = LGData.lgData("Turn");
            d.attrAdd("cards", cards);
            d.attrAddInt("player", m_adapterHelper.m_myPlace - 1);
            ((LGABura)(m_adapterHelper)).gameSendAll(d);
        }

        /// <summary>
        /// Expects a string in the form of a combo entry of m_avail, slot, code, then negated ids,
        /// and reads the code from the second field; "0,2,-5,-9,-12" sends combo code 2.
        /// </summary>
        public void combo(String cards)
        {
            int combo = LGCommon.stringToInt(cards.Split(',')[1]);
            LGData d = LGData.lgData("Combo");
            d.attrAdd("cards", cards);
            d.attrAddInt("combo", combo);
            d.attrAddInt("player", m_adapterHelper.m_myPlace - 1);
            ((LGABura)(m_adapterHelper)).gameSendAll(d);
        }

        /// <summary>
        /// Builds that form from plain positive ids: with myPlace 2, combo 3 and cards "7,11" it
        /// sends "1,3,-7,-11".
        /// </summary>
        public void combo(String cards, int combo)
        {
            string[] tk = cards.Split(',');
            cards = (m_adapterHelper.m_myPlace - 1).ToString() + "," + combo.ToString();
            for (int i = 0; i < tk.Length; i++)
            {
                cards = cards + "," + (-(LGCommon.stringToInt(tk[i]))).ToString();
            }
            LGData d = LGData.lgData("Combo");
            d.attrAdd("cards", cards);
            d.attrAddInt("combo", combo);
            d.attrAddInt("player", m_adapterHelper.m_myPlace - 1);
            ((LGABura)(m_adapterHelper)).gameSendAll(d);
        }

        /// <summary>
        /// buraMake accepts the claim only on the sender's turn and only when m_winByBura is 2.
        /// </summary>
        public void bura()
        {
            LGData d = LGData.lgData("Bura");
            d.attrAddInt("player", m_adapterHelper.m_myPlace - 1);
            ((LGABura)(m_adapterHelper)).gameSendAll(d);
        }

        public void surrender()
        {
            ((LGABura)(m_adapterHelper)).gameSendSurrender();
        }

        /// <summary>
        /// current and next report 1-based slots; the fields themselves are 0-based.
        /// </summary>
        public int current() { return (m_current + 1); }

        public int next() { return (m_next + 1); }

        public int phase() { return m_phase; }

        public int buraClaim()
        {
            return m_buraClaim;
        }

        /// <summary>
        /// True as soon as any place in m_places reaches m_maxScore.
        /// </summary>
        public Boolean isGameEnd()
        {
            foreach (VELDETOGamePlace place in m_places)
            {
                if (place.m_scoreGame >= m_maxScore)
                {
                    return (true);
                }
            }
            return (false);
        }

        /// <summary>
        /// The round ends when the deck is exhausted and the place due to act holds no cards, or
        /// when a bura claim is recorded.
        /// </summary>
        public Boolean isRoundEnd()
        {
            if ((m_empty && (((VELDETOBuraPlace)(placeAt(m_next))).m_hand.cardCount() == 0)) || (!(m_buraClaim == -1)))
            {
                return (true);
            }
            return (false);
        }

        public Boolean isRoundEndBura()
        {
            return (!(m_buraClaim == -1));
        }

        public Boolean isEmpty()
        {
            return m_empty;
        }

        public void maxScoreSet(int f)
        {
            m_maxScore = f;
        }

        /// <summary>
        /// Type 2 deals three cards and leaves m_winByBura as it is; any other type deals four and
        /// sets m_winByBura to 1, which turns bura claims off.
        /// </summary>
        public void gameTypeSet(int type)
        {
            if (type == 2)
            {
                m_maxCardsInHand = 3;
            }
            else
            {
                m_winByBura = 1;
                m_maxCardsInHand = 4;
            }
            m_field.m_rows = m_convention.m_placeCount;
            m_turner.m_rows = m_convention.m_placeCount;
        }

        /// <summary>
        /// If shuffleTry turns the data into a deck message it goes to all peers; a null result
        /// makes the adapter shuffle again.
        /// </summary>
        protected override sealed void onShuffle(LGError error, string data)
        {
            LGData r;

            r = m_deck.shuffleTry(data);
            if (r != null)
            {
                ((LGABura)(m_adapterHelper)).gameSendAll(r);
            }
            else
            {
                ((LGABura)(m_adapterHelper)).doShuffle();
            }
        }

        /// <summary>
        /// Applies broadcast messages on every peer. The player attribute is 0-based and is raised
        /// by one here because each make method begins with player--. A rejected action reloads the
        /// saved recover data, so local state returns to the last accepted move.
        /// </summary>
        protected override sealed void onReceive(LGError error, LGData data)
        {
            if (data.name() == "ShuffleDeck")
            {
                // A second ShuffleDeck while the adapter state is already 2 is ignored, so the
                // deal is not applied twice.
                if (((LGABura)(m_adapterHelper)).m_state == 2)
                {
                    return;
                }
                ((LGABura)(m_adapterHelper)).m_state = 2;
                beginGame(data);
                saveRecoverData();
            }
            else if (data.name() == "Turn")
            {
                string cards = data.attrStr("cards");
                int player = data.attrInt("player") + 1;
                m_gameInfo = turnMake(cards, player);
                if (m_gameInfo)
                {
                    // A trick is scored only when every place has played into it; otherwise only
                    // the state is saved and play continues.
                    if (m_phase == m_convention.m_placeCount)
                    {
                        m_gameInfo = endTurn();
                        // The bura_turn_end event later runs onTurnEnd, which sends the round or
                        // game end; the adapter state is set right away to 4 for a finished round
                        // or 5 for a finished game.
                        eventSign("bura_turn_end", onTurnEnd);
                        eventSchedule("bura_turn_end", 1, 1200, 1200);
                        eventSend("bura_turn_endRevolver", null, 0);
                        if (m_gameInfo)
                        {
                            if (isRoundEnd())
                            {
                                if (isGameEnd())
                                {
                                    logMsg("game end");
                                    ((LGABura)(m_adapterHelper)).m_state = 5;
                                }
                                else
                                {
                                    ((LGABura)(m_adapterHelper)).m_state = 4;
                                }
                            }
                        }
                    }
                    // State is saved after every accepted turn, whether or not the trick closed.
                    saveRecoverData();
                }
                else
                {
                    ((LGGameDistributedBase)(m_adapterHelper)).gameLoadRecoverData();
                }
            }
            else if (data.name() == "Combo")
            {
                string cards = data.attrStr("cards");
                int player = data.attrInt("player") + 1;
                int combo = data.attrInt("combo");
                // A combo can only lead, since comboMake rejects phase > 0, and it ends the round
                // only when it produced a bura claim, which needs code 1 with m_winByBura 2.
                m_gameInfo = comboMake(cards, player, combo);
                if (m_gameInfo)
                {
                    saveRecoverData();
                    if (m_gameInfo)
                    {
                        if (isRoundEndBura())
                        {
                            if (isGameEnd())
                            {
                                logMsg("game end");
                                ((LGABura)(m_adapterHelper)).m_state = 5;
                            }
                            else
                            {
                                ((LGABura)(m_adapterHelper)).m_state = 4;
                            }
                            eventSign("bura_turn_end", onTurnEnd);
                            eventSchedule("bura_turn_end", 1, 1200, 1200);
                            eventSend("bura_turn_endRevolver", null, 0);
                        }
                    }
                }
                else
                {
                    ((LGGameDistributedBase)(m_adapterHelper)).gameLoadRecoverData();
                }
            }
            else if (data.name() == "Bura")
            {
                int player = data.attrInt("player") + 1;
                // An accepted claim always ends the round through m_buraClaim, so the end event is
                // scheduled at once.
                m_gameInfo = buraMake(player);
                if (m_gameInfo)
                {
                    saveRecoverData();
                    eventSign("bura_turn_end", onTurnEnd);
                    eventSchedule("bura_turn_end", 1, 1200, 1200);
                    eventSend("bura_turn_endRevolver", null, 0);
                    if (m_gameInfo)
                    {
                        if (isRoundEnd())
                        {
                            if (isGameEnd())
                            {
                                logMsg("game end");
                                ((LGABura)(m_adapterHelper)).m_state = 5;
                            }
                            else
                            {
                                ((LGABura)(m_adapterHelper)).m_state = 4;
                            }
                        }
                    }
                }
                else
                {
                    ((LGGameDistributedBase)(m_adapterHelper)).gameLoadRecoverData();
                }
            }
        }

        /// <summary>
        /// Unsigns and unschedules itself first so each scheduling runs it only once. It reads
        /// isRoundEnd at this point to choose between the game end and round end messages.
        /// </summary>
        private void onTurnEnd(LGEvent e)
        {
            eventUnsign("bura_turn_end", onTurnEnd);
            eventUnschedule("bura_turn_end");
            if (m_gameInfo)
            {
                if (m_autoend)
                {
                    ((ILGVBura)(m_view)).comboTry();
                }
            }
            if (m_gameInfo)
            {
                if (isRoundEnd())
                {
                    if (isGameEnd())
                    {
                        ((LGABura)(m_adapterHelper)).gameSendGameEnd();
                    }
                    else
                    {
                        ((LGABura)(m_adapterHelper)).gameSendRoundEnd();
                    }
                }
            }
        }

        //
        // save/load recover methods
        //
        public void saveRecoverData()
        {
            // Wraps the game state in a RecoverData node with the adapter state; player nodes with
            // score and points are added only when that state is above 1, which the ShuffleDeck
            // handler ensures by setting 2.
            LGData d = LGData.lgData("RecoverData");

            d.attrAddInt("state", ((LGABura)(m_adapterHelper)).m_state);
            d = saveRecoverData(d);
            if (((LGABura)(m_adapterHelper)).m_state > 1)
            {
                foreach (VELDETOGamePlace place in m_places)
                {
                    if (place.m_user != null)
                    {
                        LGData u = LGData.lgData("player");
                        u.attrAddInt("id", place.m_user.m_id);
                        u.attrAddInt("place", place.m_id);
                        // state is written as 1 only for the place marked active, the one whose
                        // timer runs.
                        u.attrAddInt("state", (place.m_state == VELDETOGamePlace.VELDETOGamePlaceState.VELDETOGamePlaceStateActive) ? 1 : 0);
                        u.attrAddInt("score", place.m_scoreGame);
                        u.attrAddInt("points", place.m_scoreRound);
                        d.nodeAdd(u);
                    }
                }
            }
            ((LGABura)(m_adapterHelper)).gameSaveRecoverData(d);
        }

        /// <summary>
        /// Returns d unchanged while no game is active. Containers are written as attributes c0, c1
        /// and on in order, which onLoadRecoverData reads back until the first missing index.
        /// </summary>
        public LGData saveRecoverData(LGData d)
        {
            if (!m_gameInfo)
            {
                return d;
            }

            d.attrAddInt("phase", m_phase);
            d.attrAddInt("bura", m_buraClaim);
            d.attrAddInt("empty", ((m_empty) ? 1 : 0));
            d.attrAddInt("double", ((m_double) ? 1 : 0));

            // deck
            LGData deck = new LGData("deck");
            for (int i = 0; i < m_deck.cardCount(); i++)
            {
                deck.attrAddInt("c" + i.ToString(), m_deck.cardAt(i).m_id);
            }
            d.nodeAdd(deck);

            // winners
            LGData winners = new LGData("winners");
            d.nodeAdd(winners);

            //game
            LGData game = new LGData("gameInfo");
            game.attrAddInt("current", m_current);
            game.attrAddInt("next", m_next);

            // Hands of all six possible slots are saved as user0 to user5 when the slot exists.
            for (int p = 0; p < 6; p++)
            {
                if (placeAt(p) != null)
                {
                    LGData user = new LGData("user" + p.ToString());
                    for (int c = 0; c < ((VELDETOBuraPlace)(placeAt(p))).m_hand.cardCount(); c++)
                    {
                        user.attrAddInt("c" + c.ToString(), ((VELDETOBuraPlace)(placeAt(p))).m_hand.cardAt(c).m_id);

                    }
                    game.nodeAdd(user);
                }
            }

            LGData table = new LGData("table");
            for (int i = 0; i < m_field.cardCount(); i++)
            {
                // Empty field entries are written as 0 so their positions survive the save.
                table.attrAddInt("c" + i.ToString(), (m_field.cardAt(i) == null ? 0 : m_field.cardAt(i).m_id));
            }
            game.nodeAdd(table);
            LGData dinfo = new LGData("deckInfo");
            // kozyr is the trump id used to rebuild m_trump on load; length is m_deckcount.
            dinfo.attrAddInt("kozyr", m_trump.m_id);
            dinfo.attrAddInt("length", m_deckcount);
            game.nodeAdd(dinfo);

            // Each m_avail entry is joined with commas, so combo entries keep slot, code and
            // negated ids in their order.
            LGData avail = new LGData("avail");
            for (int i = 0; i < m_avail.Count; i++)
            {
                string x = m_avail[i][0].ToString();
                for (int j = 1; j < m_avail[i].Count; j++)
                {
                    x = x + "," + m_avail[i][j].ToString();
                }
                avail.attrAdd("c" + i.ToString(), x);
            }
            game.nodeAdd(avail);
            d.nodeAdd(game);

            return (d);
        }

        /// <summary>
        /// Rebuilds state from a node made by saveRecoverData. beginGame() runs first to empty the
        /// containers and reset m_avail, so the saved cards and options replace the current ones
        /// instead of adding to them.
        /// </summary>
        protected override sealed void onLoadRecoverData(LGError error, LGData data, Boolean immediate)
        {
            logMsg("VELDETOBura apply actual recover data");

            // Missing RecoverData or gameInfo nodes leave the current state as it is.
            if ((data == null) || (data.node("RecoverData") == null) || (data.node("RecoverData").node("gameInfo") == null))
            {
                logMsg("VELDETODurak fail recover data 1" + (data == null ? "" : data.toString()));
                return;
            }
            data = data.node("RecoverData");
            beginGame();

            m_phase = data.attrInt("phase");
            m_buraClaim = data.attrInt("bura");

            // A saved bura claim survives only when claims are enabled.
            if (m_winByBura != 2)
            {
                m_buraClaim = -1;
            }
            m_empty = (data.attrInt("empty") != 0);
            m_double = (data.attrInt("double") != 0);

            List<int> eachturn;
            LGData game = data.node("gameInfo");
            m_current = game.attrInt("current");
            m_next = game.attrInt("next");

            //deck
            m_deck.fill(0);
            for (int i = 0; data.node("deck").isAttr("c" + i.ToString()); i++)
            {
                VELDETOCard.card(data.node("deck").attrInt("c" + i.ToString())).move(m_deck);
            }

            //table
            LGData table = data.node("gameInfo").node("table");

            for (int i = 0; table.isAttr("c" + i.ToString()); i++)
            {
                (table.attrInt("c" + i.ToString()) == 0 ? VELDETOCard.gap() : VELDETOCard.card(table.attrInt("c" + i.ToString()))).move(m_field, i);
            }
            logMsg("FIELD SET" + m_field.cardCount().ToString());
            int kozyr = game.node("deckInfo").attrInt("kozyr");
            m_trumpPiece = VELDETOCard.card(kozyr);
            // Unlike endTurn, this length counts only the cards in the deck.
            m_deckcount = m_deck.cardCount();
            m_trump.m_id = m_trumpPiece.m_id;
            if (m_trump.m_view != null)
            {
                ((ILGVCardTrump)(m_trump.m_view)).m_showSuit = true;
                ((ILGVCardTrump)(m_trump.m_view)).update();
            }

            //avail
            LGData av = game.node("avail");

            for (int i = 0;
                av.isAttr("c" + i.ToString());
                i++)
            {
                // Each saved entry is split on commas back into the integers setAvail produced,
                // negated combo ids included.
                string[] pair = av.attrStr("c" + i.ToString()).Split(',');
                eachturn = new List<int>();
                for (int j = 0; j < pair.Length; j++)
                {
                    eachturn.Add(LGCommon.stringToInt(pair[j]));
                }
                m_avail.Add(eachturn);
            }
            // Any queued items are dropped.
            while (m_queue.Count > 0)
            {
                m_queue.RemoveAt(0);
            }
            placeMy();
        }


        //
        // VELDETOBura methods
        //
        protected override int onGetWinForPlace(VELDETOGamePlace place)
        {
            // Places at or above the convention maximum get 0, and so does every place while the
            // game has not ended. Otherwise each place below the maximum gets placeCount * bet
            // scaled by its share of the total deficit: with 3 places, bet 10, maximum 31 and
            // scores 31, 20 and 10, the deficits are 11 and 21, summing to 32, and the place at 20
            // gets (int)(30 * 11 / 32f) = 10.
            if (place == null)
            {
                logMsg("ERROR - Place does not exist !!!!!!");
                return 0;
            }
            logMsg("Player " + place.m_id.ToString() + " is the " + place.m_scoreGame.ToString() + "-th" );
            if (place.m_scoreGame < ((VELDETOBuraConvention)(m_convention)).m_maxScore)
            {
                if (isGameEnd() == true)
                {
                    int sum = 0;
                    for (int i = 0; i < m_convention.m_placeCount; i++)
                    {
                        if (placeAt(i).m_scoreGame < ((VELDETOBuraConvention)(m_convention)).m_maxScore)
                        {
                            sum = sum + ((VELDETOBuraConvention)(m_convention)).m_maxScore - placeAt(i).m_scoreGame;
                        }
                    }
                    return (int) (m_convention.m_placeCount * (m_convention.m_bet) * ((((VELDETOBuraConvention)(m_convention)).m_maxScore - place.m_scoreGame) / (float)sum));
                }
            }
            return 0;
        }

        /// <summary>
        /// Resets containers and per-round lists and marks the game active; used for a fresh deal
        /// and before applying recover data.
        /// </summary>
        private void beginGame()
        {
            m_avail = new List<List<int>>();
            m_deck.cleanImmediate();
            m_trash.clean();
            m_field.cleanImmediate();
            m_turner.cleanImmediate();
            m_gameInfo = true;
            m_history.Clear();
        }
        /// <summary>
        /// Deals a new round from a ShuffleDeck message and lights the leader.
        /// </summary>
        private Boolean beginGame(LGData data)
        {
            beginGame();

            if (m_current == -1)
            {
                // (c3 + c25) modulo the place count picks the leader; values 10 and 7 with two
                // places give slot 1. Every peer reads the same message, so all pick the same
                // slot.
                m_current = (data.attrInt("c3") + data.attrInt("c25")) % m_convention.m_placeCount;
                m_next = m_current;
            }
            m_next = m_current;

            // Each existing slot takes m_maxCardsInHand consecutive cards from the end of the deck
            // into a temporary hand, so hands fill one slot at a time rather than card by card.
            m_deck.fillFromNode(data);
            int i;
            int j;
            VELDETOCardHand[] cardhand = new VELDETOCardHand[6];
            for (j = 0; j < 6; j++)
            {
                cardhand[j] = new VELDETOCardHand();
                if (placeAt(j) != null)
                {
                    for (i = 0; i < m_maxCardsInHand; i++)
                    {
                        m_deck.cardAt(m_deck.cardCount() - 1).move(cardhand[j]);
                    }
                }
            }
            // The next end card becomes the trump piece and leaves the deck list; fillHands puts
            // it back as the last card to draw.
            m_trumpPiece = m_deck.cardLast();
            m_deck.cards().Remove(m_deck.cardLast());
            m_empty = false;

            m_trump.m_id = m_trumpPiece.m_id;
            if (m_trump.m_view != null)
            {
                ((ILGVCardTrump)(m_trump.m_view)).m_showSuit = true;
                ((ILGVCardTrump)(m_trump.m_view)).update();
            }

            for (j = 0; j < 6; j++)
            {
                if (placeAt(j) as VELDETOBuraPlace != null)
                {
                    ((VELDETOBuraPlace)placeAt(j)).m_hand.m_trump = m_trump.m_suit;
                    // Each hand learns the trump suit before receiving its cards.
                    cardhand[j].cardsUse().move(((VELDETOBuraPlace)placeAt(j)).m_hand);
                }
            }
            m_deckcount = m_deck.cardCount();
            m_phase = 0;
            m_turn = 1;
            m_buraClaim = -1;

            // setAvail lists the leader's options and lights m_next, which equals m_current here;
            // the lighting below repeats that and starts the leader's timer.
            setAvail();

            foreach (VELDETOGamePlace place in m_places)
            {
                place.m_state = VELDETOGamePlace.VELDETOGamePlaceState.VELDETOGamePlaceStateLight;
                place.m_light = VELDETOGamePlace.VELDETOGamePlaceLight.VELDETOGamePlaceLightWhite;
            }

            VELDETOGamePlace lightPlace = placeAt(m_current);
            lightPlace.m_state = VELDETOGamePlace.VELDETOGamePlaceState.VELDETOGamePlaceStateActive;
            lightPlace.m_light = VELDETOGamePlace.VELDETOGamePlaceLight.VELDETOGamePlaceLightGreen;

            foreach (VELDETOGamePlace place in m_places)
            {
                if (place.m_state == VELDETOGamePlace.VELDETOGamePlaceState.VELDETOGamePlaceStateActive)
                {
                    ((LGABura)(m_adapterHelper)).gameStartTimerForPlace(place.m_place);
                }
                else
                {
                    ((LGABura)(m_adapterHelper)).gameStopTimerForPlace(place.m_place);
                }
                if (place.m_view != null)
                {
                    place.m_view.update();
                }
            }
            ((ILGVBura)(m_view)).updateBura();
            LGApplication.app().sounds().playCardDeal(0f, 1f);
            return (true);
        }

        /// <summary>
        /// Refills hands after a trick: it runs m_maxCardsInHand minus the card count of slot 1's
        /// hand rounds, and in each round every occupied slot from 0 to 5 draws one card from the
        /// deck end. With four-card hands after a two-card trick, slot 1 holds 2 cards, so two
        /// rounds run.
        /// </summary>
        private void fillHands()
        {
            int j;
            int i = m_maxCardsInHand - ((VELDETOBuraPlace)(placeAt(1))).m_hand.cardCount();
            VELDETOCardHand[] cardhand = new VELDETOCardHand[6];
            for (j = 0; j < 6; j++)
            {
                cardhand[j] = new VELDETOCardHand();
            }
            for (j = 0; j < i; j++)
            {
                if (m_empty)
                {
                    break;
                }
                for (int k = 0; k < 6; k++)
                {
                    if (placeAt(k) != null)
                    {
                        if (placeAt(k).isOccupy())
                        {
                            // When the deck is empty the trump piece is moved into it once and
                            // m_empty is set, so it is drawn next; a second empty deck stops this
                            // round, and the outer loop stops before the next round.
                            if (m_deck.cardCount() == 0)
                            {
                                if (m_empty)
                                {
                                    break;
                                }
                                m_empty = true;
                                m_trumpPiece.move(m_deck);
                            }
                            m_deck.cardLast().move(cardhand[k]);
                        }
                    }
                }

            }
            // Cards are collected per slot first and then moved into the real hands together.
            for (j = 0; j < 6; j++)
            {
                if (placeAt(j) as VELDETOBuraPlace != null)
                {
                    cardhand[j].cardsUse().move(((VELDETOBuraPlace)placeAt(j)).m_hand, 1.3f);
                }
            }
        }

        /// <summary>
        /// Validates and applies one play. It is rejected when no game is active, when the player
        /// is not m_next, when the ids are not all in the hand, or when the set matches no m_avail
        /// entry of the same size.
        /// </summary>
        private Boolean turnMake(String cards, int player)
        {
            int j;
            player--;
            if (!m_gameInfo)
            {
                logMsg("Fail - Not ready for playing");
                return (false);
            }
            if (m_next != player)
            {
                logMsg("Fail - Not my turn");
                return (false);
            }

            VELDETOCardSet cardset = ((VELDETOBuraPlace)(placeAt(player))).m_hand.cardsFind(cards);

            if (cardset == null)
            {
                logMsg("VELDETOCardSet is NULL");
                return false;
            }

            if (!checkAvail(cardset.cards()))
            {
                logMsg("Fail - Unable to place a card to this position");
                return (false);
            }
            logMsg("Turn");

            if (m_phase == 0)
            {
                // A lead appends one gap per card led before the cards are placed.
                string[] s = cards.Split(',');

                for (int i = 0; i < s.Length; i++)
                {
                    m_field.cardAdd(VELDETOCard.gap());
                }
            }
            foreach (VELDETOCard cd in m_field.cards())
            {
                logMsg("card " + cd.m_id.ToString());
            }

            List<string> sc = new List<string>(cards.Split(','));

            VELDETOCardSet reorder = VELDETOCardSet.set();
            VELDETOCardSet reorder2 = VELDETOCardSet.set();
            VELDETOCardHand fromhand = ((VELDETOBuraPlace)(placeAt(player))).m_hand;
            int jj = 0;
            List<int> ids = new List<int>();
            // Cards are taken in hand order, not message order; the jj-th matching card goes to
            // index placeCount * jj + m_phase. With two places, a responder at phase 1 playing two
            // cards fills indices 1 and 3 beside the leader's 0 and 2.
            for (j = 0; j < fromhand.cardCount(); j++)
            {
                if (sc.Contains(fromhand.cardAt(j).m_id.ToString()))
                {
                    reorder.cardSet(fromhand.cardAt(j), (m_convention.m_placeCount * jj) + m_phase);
                    reorder2.cardSet(fromhand.cardAt(j), (m_convention.m_placeCount * jj) + m_phase);
                    jj++;
                    ((VELDETOBuraPlace)(placeAt(player))).m_used.Add(fromhand.cardAt(j).m_id);
                    ids.Add(fromhand.cardAt(j).m_id);
                }
            }
            // History is kept only when a local place exists, with the player number relative to
            // it, ((slot + 1 - myId + count) % count) + 1, so the local seat is 1 and, with 3
            // places and local id 2, slot 0 becomes 3.
            if (placeMy() != null)
            { 
                Dictionary<string, object> dir = new Dictionary<string, object>();
                dir.Add("player", ((player + 1 + m_places.Count - (placeMy().m_id)) % (m_places.Count)) + 1);
                dir.Add("cards", ids);
                m_history.Add(dir);
            }
            // from holds the cards already on the field before the new ones arrive, so a
            // successful beat can shadow them.
            VELDETOCardSet from = m_field.cardsUse();
            logMsg("cards move");
            reorder.move(m_field);
            LGApplication.app().sounds().playCardPut(0f, 1f);

            // A response that beats every row makes this player the trick holder and is
            // highlighted; a failing one is shadowed. A lead is highlighted.
            if (m_phase > 0)
            {
                if (checkBeat())
                {
                    m_current = player;
                    m_field.m_view.cardsPropertyHighlighted(reorder2, true, true);
                    m_field.m_view.cardsPropertyShadowed(from, true, false); 
                    m_field.m_view.cardsPropertyDisclosed(reorder2, false, false);
                }
                else
                {
                    m_field.m_view.cardsPropertyShadowed(reorder2, true, false);
                    if (m_facedown == 2)
                    {
                        m_field.m_view.cardsPropertyDisclosed(reorder2, true, false);
                    }
                    else
                    {
                        m_field.m_view.cardsPropertyDisclosed(reorder2, false, false);
                    }
                }
            }
            else
            {
                m_field.m_view.cardsPropertyHighlighted(reorder2, true, true);
                m_field.m_view.cardsPropertyDisclosed(reorder2, false, true);
            }
            // getNext must come before setAvail so the options are built for the following player
            // and phase.
            getNext();
            setAvail();
            ((ILGVBura)(m_view)).updateBura();
            return (true);
        }

        /// <summary>
        /// Records a bura claim by the player to move and scores the round at once. If the
        /// claimant's round points exceed 30, every other occupied place gets 2 and the claimant 0;
        /// otherwise the claimant gets 4 and the others 0. Each value is stored in m_scoreOrder and
        /// added to m_scoreGame.
        /// </summary>
        private Boolean buraMake(int player)
        {
            player--;
            if (!m_gameInfo)
            {
                logMsg("Fail - Not ready for playing");
                return (false);
            }
            if (m_next != player)
            {
                logMsg("Fail - Not your turn");
                return (false);
            }
            if (m_winByBura != 2)
            {
                logMsg("Fail - Illegal turn");
                return (false);
            }

            m_buraClaim = player;
            // The round is over, so every place is unlit and its timer stopped.
            foreach (VELDETOGamePlace place in m_places)
            {
                place.m_state = VELDETOGamePlace.VELDETOGamePlaceState.VELDETOGamePlaceStateLight;
                place.m_light = VELDETOGamePlace.VELDETOGamePlaceLight.VELDETOGamePlaceLightWhite;
                ((LGABura)(m_adapterHelper)).gameStopTimerForPlace(place.m_place);
                place.m_view.update();
            }

            for (int i = 0; i < m_convention.m_placeCount; i++)
            {
                if (placeAt(i) != null)
                {
                    if (placeAt(i).isOccupy())
                    {
                        // Place m_id is one above the slot, so m_id - 1 is compared with the
                        // 0-based claimant slot.
                        if (placeAt(i).m_id - 1 != m_buraClaim)
                        {
                            if (placeAt(m_buraClaim).m_scoreRound > 30)
                            {
                                ((VELDETOBuraPlace)placeAt(i)).m_scoreOrder = 2;
                            }
                            else
                            {
                                ((VELDETOBuraPlace)placeAt(i)).m_scoreOrder = 0;
                            }
                        }
                        else
                        {
                            if (placeAt(i).m_scoreRound > 30)
                            {
                                ((VELDETOBuraPlace)placeAt(i)).m_scoreOrder = 0;
                            }
                            else
                            {
                                ((VELDETOBuraPlace)placeAt(i)).m_scoreOrder = 4;
                            }
                        }
                        placeAt(i).m_scoreGame = placeAt(i).m_scoreGame + ((VELDETOBuraPlace)placeAt(i)).m_scoreOrder;                    
                    }
                }
            }
            return (true);
        }

        /// <summary>
        /// Applies a combo lead whose cards string is slot, code, then negated card ids, as in a
        /// combo entry of m_avail.
        /// </summary>
        private Boolean comboMake(string cards, int player, int comb)
        {
            player--;
            if (!m_gameInfo)
            {
                logMsg("Fail - Not ready for playing");
                return (false);
            }
            // Combos may only lead, before anyone has played into the trick.
            if (m_phase > 0)
            {
                logMsg("Fail - Not my turn");
                return (false);
            }
            if (player < 0 || player >= m_convention.m_placeCount || !(placeAt(player) is VELDETOBuraPlace))
            {
                logMsg("Fail - Illegal turn");
                return (false);
            }

            int i;
            string[] s = cards.Split(',');
            // At least one card must follow the slot and code, and the code in the string must
            // equal the message's combo value.
            if (s.Length < 3 || LGCommon.stringToInt(s[1]) != comb)
            {
                logMsg("Fail - Illegal turn");
                return (false);
            }
            VELDETOCardSet cardset = VELDETOCardSet.set();
            List<int> ids = new List<int>();

            for (i = 2; i < s.Length; i++)
            {
                // Each negated id is turned back into a positive one to find the card in the
                // player's hand; the card goes to index placeCount * (i - 2), the leader's column.
                VELDETOCard c = ((VELDETOBuraPlace)(placeAt(player))).m_hand.cardFind(-(LGCommon.stringToInt(s[i])));
                if (c == null)
                {
                    logMsg("Fail - Unable to place a card to this position");
                    return (false);
                }
                cardset.cardSet(c, m_convention.m_placeCount * (i - 2));
                ((VELDETOBuraPlace)(placeAt(player))).m_used.Add(c.m_id);
                ids.Add(c.m_id);
            }
            if (placeMy() != null)
            {
                Dictionary<string, object> dirr = new Dictionary<string, object>();
                dirr.Add("player", ((player + 1 + m_places.Count - (placeMy().m_id)) % (m_places.Count)) + 1);
                dirr.Add("cards", ids);
                m_history.Add(dirr);
            }

            // The slot and code are added as cards so the set has as many members as the m_avail
            // entry and matches its first two values; checkAvail then compares the whole entry.
            // Both are removed again before anything reaches the field.
            cardset.cardAdd(VELDETOCard.card(LGCommon.stringToInt(s[0])));
            cardset.cardAdd(VELDETOCard.card(LGCommon.stringToInt(s[1])));
            if (!checkAvail(cardset.cardsUse().cards()))
            {
                logMsg("Fail - Unable to place a card to this position");                
                return (false);
            }

            cardset.cardDel(cardset.cardFind(LGCommon.stringToInt(s[0])));
            cardset.cardDel(cardset.cardFind(LGCommon.stringToInt(s[1])));
            for (i = 2; i < s.Length; i++)
            {
                m_field.cardAdd(VELDETOCard.gap());
            }
            cardset.move(m_field);
            LGApplication.app().sounds().playCardJoker(0f, 1f);

            // The combo player becomes leader and trick holder, and getNext moves play to the next
            // place at phase 1.
            m_current = player;
            m_next = player;
            getNext();
            setAvail();
            // A code 1 combo with m_winByBura 2 counts as a bura claim: every other occupied place
            // gets 4 added to its game score and the claimant 0.
            if (m_winByBura == 2)
            {
                if (comb == 1)
                {
                    m_buraClaim = player;
                    foreach (VELDETOGamePlace place in m_places)
                    {
                        place.m_state = VELDETOGamePlace.VELDETOGamePlaceState.VELDETOGamePlaceStateLight;
                        place.m_light = VELDETOGamePlace.VELDETOGamePlaceLight.VELDETOGamePlaceLightWhite;
                        ((LGABura)(m_adapterHelper)).gameStopTimerForPlace(place.m_place);
                        place.m_view.update();
                    }

                    for (i = 0; i < m_convention.m_placeCount; i++)
                    {
                        if (placeAt(i) != null)
                        {
                            if (placeAt(i).isOccupy())
                            {
                                if (placeAt(i).m_id - 1 != m_buraClaim)
                                {
                                    ((VELDETOBuraPlace)placeAt(i)).m_scoreOrder = 4;
                                }
                                else
                                {
                                    ((VELDETOBuraPlace)placeAt(i)).m_scoreOrder = 0;
                                }
                                placeAt(i).m_scoreGame = placeAt(i).m_scoreGame + ((VELDETOBuraPlace)placeAt(i)).m_scoreOrder;
                            }
                        }
                    }
                }
            }
            ((ILGVBura)(m_view)).updateBura();
            return (m_gameInfo);
        }

        /// <summary>
        /// Closes a complete trick: the holder at m_current adds the point value of every field
        /// card to m_scoreRound and takes the cards into its trick pile, then hands are refilled
        /// and the holder leads the next trick.
        /// </summary>
        private Boolean endTurn()
        {
            VELDETOBuraPlace p = (VELDETOBuraPlace)(placeAt(m_current));
            for (int i = 0; i < m_field.cardCount(); i++)
            {
                if (m_field.cardAt(i) != null)
                {
                    p.m_scoreRound = p.m_scoreRound + pointValue(m_field.cardAt(i).m_id);
                }
            }
            m_field.cardsUse().move(p.m_trick, 1f);
            LGApplication.app().sounds().playCardTrick(1f, 1f);
            fillHands();
            // While the trump piece is still set aside it counts as one more card to draw; 5 deck
            // cards with m_empty false give 6.
            m_deckcount = m_deck.cardCount() + (m_empty == true ? 0 : 1);
            m_phase = 0;
            m_turn++;
            m_next = m_current;
            // The round is scored when the deck is exhausted and the holder's hand is empty.
            if (m_empty && (p.m_hand.cardCount() == 0))
            {
                // Places with the highest round points get 0; others get 6 for no points, 2 for
                // more than 30 and 4 otherwise, each multiplied by 2 when the previous scoring
                // left m_double set.
                int max = 0;
                int tmpDouble;
                if (m_double == true)
                {
                    tmpDouble = 2;
                }
                else
                {
                    tmpDouble = 1;
                }
                // m_double is set before scoring and cleared by any nonzero penalty, so it stays
                // true only when all occupied places tie at the maximum; two places ending level
                // both score 0, and in the next such scoring a loser with 20 points gets 8.
                m_double = true;
                for (int i = 0; i < m_convention.m_placeCount; i++)
                {
                    if (placeAt(i) != null)
                    {
                        if (placeAt(i).isOccupy())
                        {
                            if (placeAt(i).m_scoreRound > max)
                            {
                                max = placeAt(i).m_scoreRound;
                            }
                        }
                    }
                }
                for (int i = 0; i < m_convention.m_placeCount; i++)
                {
                    if (placeAt(i) != null)
                    {
                        if (placeAt(i).isOccupy())
                        {
                            if (placeAt(i).m_scoreRound == max)
                            {
                                ((VELDETOBuraPlace)placeAt(i)).m_scoreOrder = 0;
                            }
                            else
                            {
                                if (placeAt(i).m_scoreRound == 0)
                                {
                                    ((VELDETOBuraPlace)placeAt(i)).m_scoreOrder = 6 * tmpDouble;
                                    m_double = false;
                                }
                                else
                                {
                                    if (placeAt(i).m_scoreRound > 30)
                                    {
                                        ((VELDETOBuraPlace)placeAt(i)).m_scoreOrder = 2 * tmpDouble;
                                        m_double = false;
                                    }
                                    else
                                    {
                                        ((VELDETOBuraPlace)placeAt(i)).m_scoreOrder = 4 * tmpDouble;
                                        m_double = false;
                                    }
                                    
                                }
                            }
                            placeAt(i).m_scoreGame = placeAt(i).m_scoreGame + ((VELDETOBuraPlace)placeAt(i)).m_scoreOrder;
                        }
                    }
                }
                // Returns without setAvail; isRoundEnd is now true, so setAvail would only clear
                // the list.
                return (true);
            }
            setAvail();
            ((ILGVBura)(m_view)).updateBura();
            return (true);
        }

        /// <summary>
        /// Rebuilds m_avail for m_next and lights that place. Nothing is listed once the trick is
        /// complete or the round has ended, and the lighting is skipped in those cases too.
        /// </summary>
        private void setAvail()
        {
            m_avail.Clear();
            if (m_phase == m_convention.m_placeCount)
            {
                return;
            }

            if (isRoundEnd())
            {
                return;
            }

            if (m_phase == 0)
            {
                // Lead options come from runs of same-suit cards that sit next to each other in
                // hand order: for card ih, the single card, then for each io extending the run the
                // range ih..io, the pair (ih, io) once it spans three cards, and (ih, ih+1, io)
                // and (ih, ih+2, io) once it spans four. Four same-suit cards at positions 0 to 3
                // thus yield, from position 0, all eight subsets containing it.
                VELDETOCardHand h = ((VELDETOBuraPlace)(placeAt(m_next))).m_hand;
                int ih;
                for (ih = 0; ih < h.cardCount(); ih++)
                {
                    int loopid = h.cardAt(ih).m_id;
                    List<int> eachturn = new List<int>();
                    eachturn.Add(loopid);
                    m_avail.Add(eachturn);
                    int io;
                    for (io = ih + 1;
                        io < h.cardCount() &&
                        h.cardAt(ih).m_suit == h.cardAt(io).m_suit;
                        io++)
                    {
                        eachturn = new List<int>();
                        for (int x = ih; x <= io; x++)
                        {
                            eachturn.Add(h.cardAt(x).m_id);
                        }
                        m_avail.Add(eachturn);
                        if (io - ih > 1)
                        {
                            eachturn = new List<int>();
                            eachturn.Add(h.cardAt(ih).m_id);
                            eachturn.Add(h.cardAt(io).m_id);
                            m_avail.Add(eachturn);
                        }
                        if (io - ih > 2)
                        {
                            eachturn = new List<int>();
                            eachturn.Add(h.cardAt(ih).m_id);
                            eachturn.Add(h.cardAt(ih + 1).m_id);
                            eachturn.Add(h.cardAt(io).m_id);
                            m_avail.Add(eachturn);
                            eachturn = new List<int>();
                            eachturn.Add(h.cardAt(ih).m_id);
                            eachturn.Add(h.cardAt(ih + 2).m_id);
                            eachturn.Add(h.cardAt(io).m_id);
                            m_avail.Add(eachturn);
                        }
                    }
                }

                // Combo entries from every occupied slot's hand are added as slot, code, then
                // negated ids, so a combo may be listed for a place other than m_next.
                for (int i = 0; i < 6; i++)
                {
                    if (placeAt(i) != null)
                    {
                        if (placeAt(i).isOccupy())
                        {
                            List<int> t = isInCombo(((VELDETOBuraPlace)placeAt(i)).m_hand.cards());
                            if (t != null)
                            {
                                t.Insert(0, i);
                                m_avail.Add(t);
                            }
                        }
                    }
                }

                // With m_winByBura 2 the combo with the lowest code wins, ties going to the entry
                // whose last value is smaller, that is the larger last card id since ids are
                // negated. It is appended, and a code 1 combo replaces all other options. min
                // staying 5 means none was found.
                int min = 5;
                int maxC = 0;
                List<int> minLgc = new List<int>();
                int use = 5;

                for (int i = 0; i < m_convention.m_placeCount; i++)
                {
                    List<int> t = isInCombo(((VELDETOBuraPlace)placeAt(i)).m_hand.cards());
                    if (t != null)
                    {
                        if (m_winByBura == 2)
                        {
                            int a = t[0];
                            int b = t[t.Count - 1];
                            if (a < min || (a == min && b < maxC))
                            {
                                min = a;
                                maxC = b;
                                minLgc = t;
                                use = i;
                            }
                        }
                        else
                        {
                            t.Insert(0, i);
                            m_avail.Add(t);
                        }
                    }
                }
                if (m_winByBura == 2)
                {
                    if (min < 5)
                    {
                        if (min == 1)
                        {
                            m_avail.Clear();
                        }
                        minLgc.Insert(0, use);
                        m_avail.Add(minLgc);
                    }
                }
            }
            else
            {
                // A response must use exactly ln cards, the field size over the place count, and
                // every ln-card combination of hand positions is listed. cur holds 1-based
                // positions, cur[0] the highest, starting at ln down to 1, and advances like a
                // counter whose digit k may reach sz - k. With sz 4 and ln 2 it yields {1,2},
                // {1,3}, {1,4}, {2,3}, {2,4}, {3,4}, each written lowest position first.
                List<VELDETOCard> t = ((VELDETOBuraPlace)placeAt(m_next)).m_hand.cards();
                int sz = t.Count;
                int ln = m_field.cardCount() / m_convention.m_placeCount;

                List<int> lgc = new List<int>();
                List<int> max = new List<int>();
                List<int> cur = new List<int>();
                int qan = 0;
                for (int i = 0; i < ln; i++)
                {
                    max.Add(sz - i);
                    lgc.Add(ln - i);
                    cur.Add(lgc[i]);
                }
                int k = 0;

                for (; k < ln;)
                {
                    List<int> eachturn = new List<int>();
                    for (int i = ln - 1; i > -1; i--)
                    {
                        eachturn.Add(t[cur[i] - 1].m_id);
                    }
                    m_avail.Add(eachturn);
                    k = 0;
                    qan++;
                    // k finds the lowest digit not yet at its limit; when all are at their limits
                    // k equals ln and the loop ends. Digits below k, which hold higher positions,
                    // restart at one above their neighbour.
                    for (; k < ln && cur[k] == max[k]; k++) ;
                    if (k < ln)
                    {
                        cur[k] = cur[k] + 1;
                        for (int i = k - 1; i > -1; i--)
                        {
                            lgc[i] = cur[i + 1] + 1;
                            cur[i] = lgc[i];
                        }
                    }
                }
            }

            foreach (VELDETOGamePlace place in m_places)
            {
                place.m_state = VELDETOGamePlace.VELDETOGamePlaceState.VELDETOGamePlaceStateLight;
                place.m_light = VELDETOGamePlace.VELDETOGamePlaceLight.VELDETOGamePlaceLightWhite;
            }

            // Only the place due to act is active and green, and only its timer runs.
            VELDETOGamePlace lightPlace = placeAt(m_next);
            lightPlace.m_state = VELDETOGamePlace.VELDETOGamePlaceState.VELDETOGamePlaceStateActive;
            lightPlace.m_light = VELDETOGamePlace.VELDETOGamePlaceLight.VELDETOGamePlaceLightGreen;

            foreach (VELDETOGamePlace place in m_places)
            {
                if (place.m_state == VELDETOGamePlace.VELDETOGamePlaceState.VELDETOGamePlaceStateActive)
                {
                    ((LGABura)(m_adapterHelper)).gameStartTimerForPlace(place.m_place);
                }
                else
                {
                    ((LGABura)(m_adapterHelper)).gameStopTimerForPlace(place.m_place);
                }
                place.m_view.update();
            }
        }

        /// <summary>
        /// True when some m_avail entry has the same size as the list and contains each card's id
        /// or its negation, in any order; cards with ids 5 and 9 match [5, 9] or [-9, -5] but not
        /// [5, 9, 12].
        /// </summary>
        private Boolean checkAvail(List<VELDETOCard> cardlist)
        {
            for (int i = 0; i < m_avail.Count; i++)
            {
                List<int> cc = m_avail[i];
                if (cc.Count == cardlist.Count)
                {
                    Boolean res = true;
                    for (int j = 0; j < cardlist.Count; j++)
                    {
                        int jj = cardlist[j].m_id;
                        if (!cc.Contains(jj))
                        {
                            if (!cc.Contains(-jj))
                            {
                                res = false;
                                break;
                            }
                        }
                    }
                    if (res)
                    {
                        return (true);
                    }
                }
            }
            return (false);
        }

        /// <summary>
        /// Classifies a full hand and returns null unless it holds exactly m_maxCardsInHand cards.
        /// Codes are tried in order 1, 2, 4, 3: 1 when all cards are trump, 2 when all share one
        /// suit, 4 when one or more is trump and each has buraValue 15 or 14, 3 when a value-15
        /// trump is present and every card has value 15, with one exception allowed in four-card
        /// hands. The list holds the code then negated ids; code 3 lists only value-15 cards.
        /// </summary>
        public List<int> isInCombo(List<VELDETOCard> cardlist)
        {
            List<int> combo = new List<int>();
            if (cardlist.Count != m_maxCardsInHand)
            {
                return null;
            }
            Boolean fullComb = true;
            int i;
            for (i = 0; i < cardlist.Count; i++)
            {
                if (cardlist[i].m_suit != m_trump.m_suit)
                {
                    fullComb = false;
                    break;
                }
            }
            if (fullComb)
            {
                combo.Add(1);
                for (i = 0; i < cardlist.Count; i++)
                {
                    combo.Add(-cardlist[i].m_id);
                }
                return (combo);
            }
            fullComb = true;
            for (i = 1; i < cardlist.Count; i++)
            {
                if (cardlist[i].m_suit != cardlist[0].m_suit)
                {
                    fullComb = false;
                    break;
                }
            }
            if (fullComb)
            {
                combo.Add(2);
                for (i = 0; i < cardlist.Count; i++)
                {
                    combo.Add(-cardlist[i].m_id);
                }
                return (combo);
            }
            fullComb = false;
            Boolean fullComb1 = true;
            for (i = 0; i < cardlist.Count; i++)
            {
                if (cardlist[i].m_suit ==
                    m_trump.m_suit)
                {
                    fullComb = true;
                }
                if (buraValue(cardlist[i].m_value) != 15 &&
                    buraValue(cardlist[i].m_value) != 14)
                {
                    fullComb1 = false;
                    break;
                }
            }
            if (fullComb && fullComb1)
            {
                combo.Add(4);
                for (i = 0; i < cardlist.Count; i++)
                {
                    combo.Add(-cardlist[i].m_id);
                }
                return (combo);
            }

            fullComb = false;
            fullComb1 = true;
            // pol allows a single card below 15 in four-card hands; the first such card uses up
            // the allowance, and a second fails the check.
            Boolean pol = (m_maxCardsInHand == 4);
            for (i = 0; i < cardlist.Count; i++)
            {
                if (buraValue(cardlist[i].m_value) != 15 && pol == false)
                {
                    fullComb1 = false;
                    break;
                }
                if ((buraValue(cardlist[i].m_value) != 15) && pol)
                {
                    pol = false;
                }
                if (buraValue(cardlist[i].m_value) == 15 && cardlist[i].m_suit == m_trump.m_suit)
                {
                    fullComb = true;
                }
            }
            if (fullComb && fullComb1)
            {
                combo.Add(3);
                for (i = 0; i < cardlist.Count; i++)
                {
                    if (buraValue(cardlist[i].m_value) == 15)
                    {
                        combo.Add(-cardlist[i].m_id);
                    }
                }
                return (combo);
            }
            return (null);
        }

        /// <summary>
        /// Steps m_next around the six slots to the next occupied place and counts the play by
        /// raising m_phase. With slots 0 and 1 occupied and m_next 1, it tries 2 to 5, wraps to 0
        /// and stops there. If eight tries find no occupied slot, m_next falls back to m_current
        /// and m_phase is unchanged.
        /// </summary>
        private void getNext()
        {
            if (m_next == 5)
            {
                m_next = 0;
            }
            else
            {
                m_next = m_next + 1;
            }
            int i;
            for (i = 0; i < 8; i++)
            {
                if (placeAt(m_next) != null)
                {
                    if (placeAt(m_next).isOccupy())
                    {
                        break;
                    }
                }
                m_next = m_next + 1;
                if (m_next == 6)
                {
                    m_next = 0;
                }
            }
            if (i == 8)
            {
                m_next = m_current;
                return;
            }
            m_phase = m_phase + 1;
        }

        //
        // interface LGIGameSurrender
        //
        public override void onSendSurrenderBefore(VELDETOGamePlace place)
        {
            // Sets the adapter state to 5 and gives the surrendering place m_maxScore for the
            // send, so isGameEnd reports true; the old state and score go to m_backupState and
            // m_backup. onSendSurrenderAfter must follow, as it reads m_backup[0].
            logMsg("onSendSurrenderBefore");
            m_backupState = ((LGABura)(m_adapterHelper)).m_state;
            ((LGABura)(m_adapterHelper)).m_state = 5;
            m_backup.Clear();
            m_backup.Add(place.m_scoreGame);
            place.m_scoreGame = m_maxScore;
        }

        /// <summary>
        /// Restores the state and score saved by onSendSurrenderBefore and empties the backup.
        /// </summary>
        public override void onSendSurrenderAfter(VELDETOGamePlace place)
        {
            ((LGABura)(m_adapterHelper)).m_state = m_backupState;
            place.m_scoreGame = m_backup[0];
            m_backup.Clear();
        }

        private void draw()
        {
        }

        private void restore()
        {
        }

        /// <summary>
        /// Tells whether the player at m_phase beats the trick holder on every row. Row i pairs the
        /// new card at m_phase + i * placeCount with the holder's card at phase (m_current - m_next
        /// + m_phase + placeCount) % placeCount, because m_next is still the player who just moved;
        /// with two places, holder 0 and player 1 at phase 1, that is column 0.
        /// </summary>
        private Boolean checkBeat()
        {
            int ln = m_field.cardCount() / m_convention.m_placeCount;
            for (int i = 0; i < ln; i++)
            {
                VELDETOCard c1 = m_field.cardAt(((m_current - m_next + m_phase + m_convention.m_placeCount) % m_convention.m_placeCount) + (i * m_convention.m_placeCount));
                VELDETOCard c0 = m_field.cardAt(m_phase + (i * m_convention.m_placeCount));

                // A row fails when a non-trump card is lower than the holder's card or of another
                // suit, or when both are trump and the new one is lower; a trump card over a
                // non-trump one passes.
                if (((c0.m_suit != m_trump.m_suit) && ((buraValue(c0.m_value) < buraValue(c1.m_value)) || (c0.m_suit != c1.m_suit))) || ((c0.m_suit == m_trump.m_suit && buraValue(c0.m_value) < buraValue(c1.m_value)) && (c1.m_suit == m_trump.m_suit)))
                {
                    return (false);
                }
            }
            return (true);
        }

        /// <summary>
        /// Derives trick points from a card id: 0, a gap, scores 0; otherwise pvalue = (id - 1) %
        /// piecesInSuit, where 12 gives 11, 8 gives 10, other values above 8 give pvalue - 7, so 10
        /// gives 3, and values below 8 give 0.
        /// </summary>
        protected int pointValue(int pieceValue)
        {
            if (pieceValue == 0)
            {
                return (0);
            }
            int pvalue = ((pieceValue - 1) % VELDETOCard.piecesInSuit);
            switch (pvalue)
            {
                case 12: { return (11); }
                case 8: { return (10); }
            }
            if (pvalue > 8)
            {
                return (pvalue - 7);
            }
            return (0);
        }

        /// <summary>
        /// Ranks A as 15 and 10 as 14 for comparisons; other values use their LGCardValue number.
        /// </summary>
        protected int buraValue(LGCardValue pieceValue)
        {
            switch (pieceValue)
            {
                case LGCardValue.LGCardValueA: { return (15); };
                case LGCardValue.LGCardValue10: { return (14); };
            }
            return ((int)pieceValue);
        }
        //
        // serialize methods
        //
        public override void serialize(string turn, string path)
        {
            // Writes one JSON game per m_avail entry, each showing the position as if the local
            // place made that play; the whole export is skipped when any entry holds more than
            // four values, such as a combo entry with three or more cards.
            Dictionary<string, object> dict = new Dictionary<string, object>();
            dict.Add("name", "burkozel." + m_places.Count + ".1");
            List<object> lg = new List<object>();
            dict.Add("games", lg);
            int n = 1;
            foreach (List<int> a in m_avail)
            {
                if (a.Count > 4)
                {
                    return;
                }
                Dictionary<string, object> dci = new Dictionary<string, object>();
                dci.Add("id", n++);
                dci.Add("name", "burkozel." + m_places.Count + ".1");
                string ss = a[0].ToString();
                for (int i = 1; i < a.Count; i++)
                {
                    ss = ss + "," + a[i].ToString();
                }
                dci.Add("context", ss);
                dci.Add("turn", m_turn);

                Dictionary<string, object> dconv = new Dictionary<string, object>();
                dconv.Add("deck_size", 36);
                dconv.Add("player_count", m_places.Count);
                dconv.Add("variant", 1);
                dci.Add("convention", dconv);

                Dictionary<string, object> field = new Dictionary<string, object>();
                int pn = m_places.Count;
                // Players who already played into the trick are numbered down from the place
                // count, most recent first, and their cards are read every place-count indices
                // from their column; the candidate play is always player 1.
                for (int i = m_phase; i > 0; i--)
                {
                    Dictionary<string, object> fd = new Dictionary<string, object>();
                    fd.Add("player", pn);
                    List<object> cd = new List<object>();
                    for (int j = i - 1; j < m_field.cardCount(); j = j + m_places.Count)
                    {
                        cd.Add(m_field.cardAt(j).m_id);
                    }
                    fd.Add("cards", cd);
                    field.Add(pn.ToString(), fd);
                    pn--;
                }
                Dictionary<string, object> fdx = new Dictionary<string, object>();
                fdx.Add("player", 1);
                fdx.Add("cards", a);
                field.Add("1", fdx);
                dci.Add("field", field);
                dci.Add("trump", m_trump.m_id);
                // Deck cards are exported as zeros, one per card, plus one more while the trump
                // piece is still set aside.
                List<object> deck = new List<object>();
                foreach (VELDETOCard c in m_deck.cards())
                {
                    deck.Add(0);
                }
                if (!m_empty)
                {
                    deck.Add(0);
                }
                dci.Add("deck", deck);
                List<object> players = new List<object>();
                dci.Add("players", players);
                // Places are listed from the local one downward through the seat ids, wrapping;
                // with 3 places and local id 1 the order is 1, 3, 2.
                for (int i = 1; i < m_places.Count + 1; i++)
                {
                    VELDETOGamePlace lgp = placeById(((m_places.Count + (placeMy().m_id) - i) % (m_places.Count)) + 1);

                    Dictionary<string, object> place = new Dictionary<string, object>();
                    // Only the local place exports its real hand, minus the candidate cards, which
                    // are added to used instead; other hands are exported as zeros.
                    if (lgp.isMyPlace())
                    {
                        VELDETOBuraPlace p = (VELDETOBuraPlace)lgp;
                        place.Add("id", 1);
                        place.Add("type", "ai");
                        Dictionary<string, object> dict2 = new Dictionary<string, object>();
                        List<object> have = new List<object>();
                        foreach (VELDETOCard c in p.m_hand.cards())
                        {
                            if (!a.Contains(c.m_id))
                            {
                                have.Add(c.m_id);
                            }
                        }
                        List<object> trick = new List<object>();
                        foreach (VELDETOCard c in p.m_trick.cards())
                        {
                            trick.Add(c.m_id);
                        }
                        List<object> used = new List<object>();
                        foreach (int s in p.m_used)
                        {
                            used.Add(s);
                        }
                        foreach (int s in a)
                        {
                            used.Add(s);
                        }
                        dict2.Add("have", have);
                        dict2.Add("used", used);
                        dict2.Add("trick", trick);
                        place.Add("cards", dict2);
                        Dictionary<string, object> dict3 = new Dictionary<string, object>();
                        dict3.Add("round", p._m_scoreRound);
                        dict3.Add("game", p._m_scoreGame);
                        place.Add("scores", dict3);
                    }
                    else
                    {
                        VELDETOBuraPlace p = (VELDETOBuraPlace)lgp;
                        place.Add("id", i);
                        place.Add("type", "human");
                        Dictionary<string, object> dict2 = new Dictionary<string, object>();
                        List<object> have = new List<object>();
                        foreach (VELDETOCard c in p.m_hand.cards())
                        {
                            have.Add(0);
                        }
                        List<object> trick = new List<object>();
                        foreach (VELDETOCard c in p.m_trick.cards())
                        {
                            trick.Add(c.m_id);
                        }
                        List<object> used = new List<object>();
                        foreach (int s in p.m_used)
                        {
                            used.Add(s);
                        }
                        dict2.Add("have", have);
                        dict2.Add("used", used);
                        dict2.Add("trick", trick);
                        place.Add("cards", dict2);
                        Dictionary<string, object> dict3 = new Dictionary<string, object>();
                        dict3.Add("round", p._m_scoreRound);
                        dict3.Add("game", p._m_scoreGame);
                        place.Add("scores", dict3);
                    }
                    players.Add(place);
                }
                List<object> history = new List<object>();
                foreach (Dictionary<string, object> x in m_history)
                {
                    history.Add(x);
                }
                // The candidate play is appended after the copied history.
                history.Add(fdx);
                dci.Add("history", history);
                lg.Add(dci);
            }
            // The dictionary is JSON-encoded with MiniJson and passed with the path to the base
            // class.
            base.serialize(UnityEngine.Purchasing.MiniJson.JsonEncode(dict), path);
        }
        /// <summary>
        /// Plays the given card string as a local Turn message.
        /// </summary>
        public override void onSerialize(string trn)
        {
            turn(trn);
        }
    }
}
