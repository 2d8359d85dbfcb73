/*
 * Holds the model side of a Debertz table: the card piles, the stage of the round and per-place
 * state restored from context data. onCreate builds the six piles and clears them. onContext reads
 * the round stage and, while a round runs, refills the deck, trumps, fres, table cards and each
 * place's hand, combinations, scores and flags. onClear resets the piles only when no round is
 * running, and round or game end triggers it. placeNew creates the place models, with a subclass
 * for the local seat, and links each back to this game.
 */
using System;
using System.Collections.Generic;
using SELSALIO.Common;
using SELSALIO.Game.Common;
using SELSALIO.Game.Common.Card;
using SELSALIO.Game.Common.Context;
using SELSALIO.Game.Common.Place;
using SELSALIO.Game.Common.Result;
using SELSALIO.Game.Debertz.Context;
using SELSALIO.Game.Debertz.Place;
using SELSALIO.Models;
using UnityEngine;

namespace SELSALIO.Game.Debertz {
    public class VELDETODebertz : VELDETOGame {
        /// <summary>
        /// Round stage kept in m_state; onContext maps the context's "state" string onto one of
        /// these and falls back to stateNone for an unknown or missing value.
        /// </summary>
        public const int stateNone = 0;
        public const int stateTrump = 1;
        public const int stateDrawing = 2;
        public const int stateVoting = 3;

        /// <summary>
        /// Typed view reference set in onSetView; null if the view is not an EVRONIADebertz.
        /// </summary>
        public EVRONIADebertz m_debertz;

        public VELDETOCardField m_field;
        public VELDETOCardField m_fres;
        public VELDETOCardDeck m_deck;
        public VELDETOCardTrump m_trumpCard;
        public VELDETOCardTrump m_trumpSuit;
        public VELDETOCardTrash m_trash;

        // state
        public int m_state;

        public static VELDETODebertz debertz() {
            return new VELDETODebertz();
        }

        /// <summary>
        /// A null place still gets a place object, with id 0 and no user; only the local player's
        /// seat gets the VELDETODebertzPlaceMy subclass.
        /// </summary>
        public override VELDETOGamePlace placeNew(VELDETOPlace place) {
            VELDETOGamePlace gamePlace;
            if (place == null) {
                gamePlace = new VELDETODebertzPlace(0, place, null);
            }
            else if (place.isMyPlace()) {
                gamePlace = new VELDETODebertzPlaceMy(place.m_id, place, place.m_user);
            }
            else {
                gamePlace = new VELDETODebertzPlace(place.m_id, place, place.m_user);
            }

            // Every place, including the one made for a null seat, gets its back reference to this
            // game before it is returned.
            gamePlace.m_game = this;
            return gamePlace;
        }

        // event
        protected override void onSetView(ILGVGame view) {
            base.onSetView(view);

            m_debertz = m_view as EVRONIADebertz;
        }

        protected override bool onCreate() {
            // Pile ids are fixed values; both trump piles start with id 0, and the deck starts
            // with 36 cards and m_nullify set.
            m_field = VELDETOCardField.field();
            m_field.m_id = 10001;
            m_field.m_rows = 1;

            m_fres = VELDETOCardField.field();
            m_fres.m_id = 10003;
            m_fres.m_rows = 1;

            m_deck = VELDETOCardDeck.deck(36);
            m_deck.m_id = 10002;
            m_deck.m_nullify = true;

            m_trumpCard = VELDETOCardTrump.trump();
            m_trumpCard.m_id = 0;

            m_trumpSuit = VELDETOCardTrump.trump();
            m_trumpSuit.m_id = 0;

            m_trash = VELDETOCardTrash.trash();

            // clear() runs only after every pile exists, since onClear cleans and refills them;
            // m_state is then set to stateNone even if onClear returned early because a round was
            // running.
            clear();

            m_state = stateNone;

            return true;
        }

        protected override void onContext(VELDETOGameContext context) {
            VELDETODebertzContext debertzContext = context as VELDETODebertzContext;

            // A missing Debertz data node and an unrecognised state string both leave the stage at
            // stateNone, which skips all restoring below.
            if (debertzContext.m_dataDebertz != null) {
                if (debertzContext.m_dataDebertz.attrStr("state") == "none") {
                    m_state = stateNone;
                } else if (debertzContext.m_dataDebertz.attrStr("state") == "trump") {
                    m_state = stateTrump;
                } else if (debertzContext.m_dataDebertz.attrStr("state") == "drawing") {
                    m_state = stateDrawing;
                } else if (debertzContext.m_dataDebertz.attrStr("state") == "voting") {
                    m_state = stateVoting;
                } else {
                    m_state = stateNone;
                }
            } else {
                m_state = stateNone;
            }

            // Restoring happens only past stateNone while a round runs. In the drawing stage, co
            // ends as the zero-based seat whose game.turn is 1, and cp as the id of the place
            // whose game.stat is "game".
            if (m_state > stateNone && isRoundRun()) {
                int co = 0;
                int cp = 0;

                if (m_state == stateTrump) {
                    // The deck size depends on stage and place count: with 3 places the trump
                    // stage fills 31 - 18 = 13 cards and the drawing stage 31 - 27 = 4.
                    m_deck.fill(31 - placeCount() * 6);
                    m_trumpCard.m_id = debertzContext.m_dataDebertz.attrInt("card_open");
                } else if (m_state == stateDrawing) {
                    m_deck.fill(31 - placeCount() * 9);
                    m_trumpSuit.m_suit = (LGCardSuit) debertzContext.m_dataDebertz.attrInt("trump");
                    m_trumpCard.m_id = debertzContext.m_dataDebertz.attrInt("card_open");

                    // The card_fres id becomes a card moved straight into the fres pile, with no
                    // source pile.
                    VELDETOCard.card(debertzContext.m_dataDebertz.attrInt("card_fres")).move(null, m_fres);

                    foreach (VELDETOGamePlace place in m_places) {
                        LGData dataUser = null;
                        debertzContext.m_dataUsers.TryGetValue(place.m_id, out dataUser);

                        if (dataUser.attrInt("game.turn") == 1) {
                            co = place.m_id - 1;
                        }
                        if (dataUser.attrStr("game.stat") == "game") {
                            cp = place.m_id;
                        }
                    }

                    List<VELDETOCard> cards = VELDETOCard.cards(debertzContext.m_dataDebertz.attrStr("table_cards"));
                    foreach (VELDETOCard card in cards) {
                        // Table cards are laid so the last one lands on the seat just before the
                        // one to move. Example with 3 places, co = 2 and 2 cards: card 0 goes to
                        // slot (0 + 2 + 3 - 2) % 3 = 0 and card 1 to slot 1.
                        card.move(null, m_field, (cards.IndexOf(card) + co + placeCount() - cards.Count) % placeCount());
                    }

                    (placeById(cp) as ILGMDebertzPlace).trump().m_suit = m_trumpSuit.m_suit;
                    // After the playing place cp gets the trump suit, the local seat's hand gets
                    // it as well; the null check skips this when there is no local Debertz place.
                    ILGMDebertzPlace place2 = placeMy() as ILGMDebertzPlace;
                    if (place2 != null) place2.hand().setTrump(m_trumpSuit.m_suit);
                }

                foreach (ILGMDebertzPlace place in m_places) {
                    LGData dataUser = null;
                    debertzContext.m_dataUsers.TryGetValue(place.m_id, out dataUser);
                    
                    int user = place.m_user.m_id;
                    int rating = dataUser.attrInt("id");
                    // Each place's hand receives its cards.deal set, moved from no source pile.
                    VELDETOCardSet.set(dataUser.attrStr("cards.deal")).move(null, place.hand());

                    // Combinations are restored only when the cards node has more than one
                    // attribute and the place has none recorded yet, so a repeated context does
                    // not declare them twice. Each comb_fifty or comb_tres entry is a comma list,
                    // and every item is both stored as name=value in m_combo and declared.
                    if (dataUser.node("cards").attrCount() > 1 && place.m_combo.Count == 0) {
                        if (dataUser.node("cards").isAttr("bella")) {
                            place.declareBella(0);
                            place.m_combo.Add("comb_bella");
                        }

                        if (dataUser.node("cards").isAttr("comb_fifty")) {
                            string[] values = dataUser.node("cards").attrStr("comb_fifty").Split(',');
                            foreach (string value in values) {
                                place.m_combo.Add("comb_fifty=" + value);
                                place.declareCombo(1, value);
                            }
                        }

                        if (dataUser.node("cards").isAttr("comb_tres")) {
                            string[] values = dataUser.node("cards").attrStr("comb_tres").Split(',');
                            foreach (string value in values) {
                                place.m_combo.Add("comb_tres=" + value);
                                place.declareCombo(1, value);
                            }
                        }
                    }

                    // Scores and the turn flag come straight from the context. All stat flags,
                    // m_replace and m_bidWinner are reset first, then game.stat sets m_play for
                    // "game", m_vist for "vist" and m_bidPasser for "pass".
                    place.m_scoreGame = dataUser.attrInt("game.scoreparty");
                    place.m_scoreRound = dataUser.attrInt("game.scoreround");

                    if (dataUser.attrInt("game.turn") == 1) {
                        place.m_turn = true;
                    }
                    else {
                        place.m_turn = false;
                    }

                    place.m_replace = 0;
                    place.m_vist = false;
                    place.m_play =false;
                    place.m_bidWinner = false;
                    place.m_bidPasser = false;
                    if (dataUser.attrStr("game.stat") == "game") {
                        place.m_play = true;
                    }
                    else if (dataUser.attrStr("game.stat") == "vist") {
                        place.m_vist = true;
                    }
                    if (dataUser.attrStr("game.stat") == "pass") {
                        place.m_bidPasser = true;
                    }

                    // last
                    if (m_state == stateTrump) {
                        place.m_lastVzatka = false;
                    } else if (m_state == stateDrawing) {
                        // In the drawing stage only the seat that put the first card now on the
                        // field is marked. Example: 3 places, co = 2 and 2 cards gives (2 + 3 - 2)
                        // % 3 = 0, place id 1; with an empty field it is the seat to move. In the
                        // trump stage every place is cleared.
                        if ((co + placeCount() - m_field.cardCount()) % placeCount() == place.m_id - 1) {
                            place.m_lastVzatka = true;
                        } else {
                            place.m_lastVzatka = false;
                        }
                    }
                }
            } else if (isGameRun() && !isRoundRun()) {
                // game is run, round is not run
                ((LGADebertz) m_adapterHelper).gameRoundAccept();
            }
        }

        protected override void onDestroy() {
            // clear() runs before the piles are nulled, since onClear cleans them.
            clear();

            m_field = null;
            m_fres = null;
            m_deck = null;
            m_trumpSuit = null;
            m_trumpCard = null;
            m_trash = null;
        }

        protected override void onClear() {
            // While a round runs the stage and piles are kept; otherwise the stage resets and
            // every pile except trash is cleaned, with the deck refilled to 36.
            if (isRoundRun()) {
                return;
            }

            m_state = stateNone;

            m_field.clean();
            m_fres.clean();
            m_deck.clean();
            m_deck.fill(36);
            m_trumpCard.clean();
            m_trumpSuit.clean();
        }

        protected override void onRoundBeginOffer() {
        }

        protected override void onRoundBegin(bool begin) {
        }

        protected override void onRoundEnd(VELDETOGameRoundResult result) {
            // Both round end and game end clear with a 1.5 argument, the same value the view
            // passes first when showing the round result modal.
            clear(1.5f);
        }

        protected override void onGameEnd(VELDETOGameResult result) {
            clear(1.5f);
        }

        protected override void onTurnMake(bool make, VELDETOGamePlace place) {
        }
    }
}
