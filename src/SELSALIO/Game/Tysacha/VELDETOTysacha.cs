/*
 * Holds the Tysacha game model: the stage, the golden-kon flag, and the deck, field, trump and
 * trash containers that the view mirrors. onCreate sets the card order and builds the containers.
 * onContext rebuilds stage, per-place scores, hands, bets and table cards from the server context
 * data each time it arrives. placeNew gives the local player the VELDETOTysachaPlaceMy type that
 * the view and modals cast to. onClear resets round containers only when no round runs and the
 * golden flag only when no game runs.
 */
using UnityEngine;
using System.Collections.Generic;
using SELSALIO.Common;
using SELSALIO.Models;
using SELSALIO.Game.Common;
using SELSALIO.Game.Common.Context;
using SELSALIO.Game.Common.Place;
using SELSALIO.Game.Common.Card;
using SELSALIO.Game.Common.Result;
using SELSALIO.Game.Tysacha.Context;
using SELSALIO.Game.Tysacha.Place;

namespace SELSALIO.Game.Tysacha
{
    public class VELDETOTysacha: VELDETOGame
    {
        /// <summary>
        /// Stage codes set in onContext from the "state" attribute; an unknown state or missing
        /// data maps to stageNone.
        /// </summary>
        public const int stageNone      = 0;
        public const int stageTorg      = 1;
        public const int stagePrikup    = 2;
        public const int stageStavka    = 3;
        public const int stageKon       = 4;

        public EVRONIATysacha m_tysacha = null;

        public VELDETOCardDeck m_deck = null;
        public VELDETOCardTrash m_trash = null;
        public VELDETOCardField m_field = null;
        public VELDETOCardField m_turner = null;
        public VELDETOCardTrump m_trump = null;

        /// <summary>
        /// Read by the view and modals to route actions; for example, the bet modal sends makeBet
        /// only in stageTorg.
        /// </summary>
        public int m_stage = stageNone;
        /// <summary>
        /// Set from golden_kon in onContext, and cleared in onClear only when no game is running.
        /// </summary>
        public bool m_goldenKon = false;
        public static VELDETOTysacha tysacha()
        {
            return new VELDETOTysacha();
        }

        /// <summary>
        /// A null place still yields a place object with id 0 and no user; only the local player's
        /// place gets the VELDETOTysachaPlaceMy type.
        /// </summary>
        public override VELDETOGamePlace placeNew(VELDETOPlace place)
        {
            VELDETOGamePlace gamePlace;
            if (place == null)
            {
                gamePlace = new VELDETOTysachaPlace(0, place, null);
            }
            else if (place.isMyPlace())
            {
                gamePlace = new VELDETOTysachaPlaceMy(place.m_id, place, place.m_user);
            }
            else
            {
                gamePlace = new VELDETOTysachaPlace(place.m_id, place, place.m_user);
            }
            gamePlace.m_game = this;
            return gamePlace;
        }

        protected override void onSetView(ILGVGame view)
        {
            base.onSetView(view);
            m_tysacha = m_view as EVRONIATysacha;
        }

        protected override bool onCreate()
        {
            // Rank order used for cards, with 10 placed between K and A.
            VELDETOCard.setValuesOrder("6,7,8,9,J,Q,K,10,A");

            m_field = VELDETOCardField.field();
            // The view compares card location ids with m_field.m_id to tell field cards from hand
            // cards.
            m_field.m_id = 10001;
            m_field.m_rows = 1;
            // A 24-card deck; onClear refills it to 24 between rounds.
            m_deck = VELDETOCardDeck.deck(24);
            m_deck.m_id = 10002;
            m_deck.m_nullify = true;
            m_trump = VELDETOCardTrump.trump();
            m_trump.m_id = 0;

            m_trash = VELDETOCardTrash.trash();

            m_goldenKon = false;

            clear();

            m_stage = stageNone;
    
            return true;
        }

        protected override void onContext(VELDETOGameContext context)
        {
            VELDETOTysachaContext contextTysacha = context as VELDETOTysachaContext;

            // A missing Tysacha data block counts the same as state "none".
            if (contextTysacha.m_dataTysacha != null)
            {
                if (contextTysacha.m_dataTysacha.attrStr("state") == "none")
                {
                    m_stage = stageNone;
                }
                else if (contextTysacha.m_dataTysacha.attrStr("state") == "bidding")
                {
                    m_stage = stageTorg;
                }
                else if (contextTysacha.m_dataTysacha.attrStr("state") == "talon")
                {
                    m_stage = stagePrikup;
                }
                else if (contextTysacha.m_dataTysacha.attrStr("state") == "bet_changing")
                {
                    m_stage = stageStavka;
                }
                else if (contextTysacha.m_dataTysacha.attrStr("state") == "kon")
                {
                    m_stage = stageKon;
                }
                else
                {
                    m_stage = stageNone;
                }
            }
            else
            {
                m_stage = stageNone;
            }

            // With an active stage, each place is rebuilt from its entry in m_dataUsers, looked up
            // by place id.
            if (m_stage != stageNone)
            {
                int cnv = 0;

                foreach (ILGMTysachaPlace place in m_places)
                {
                    LGData dataPlace = null;
                    contextTysacha.m_dataUsers.TryGetValue(place.m_id, out dataPlace);
                    int userId = place.m_user.m_id;
                    int id = dataPlace.attrInt("id");

                    // The hand cards are built from the cards.onhands string and moved into the
                    // hand with a null source.
                    VELDETOCardSet.set(dataPlace.attrStr("cards.onhands")).move(null, place.hand());

                    place.m_scoreGame = dataPlace.attrInt("points.partiya");
                    place.m_scoreRound = dataPlace.attrInt("points.krug");

                    place.m_gamePalka = dataPlace.attrInt("points.palka");
                    place.m_roundVzatka = dataPlace.attrInt("points.tricks");

                    place.m_gameBochka = dataPlace.attrInt("points.bochka");
                    // A place in a bochka gets bochka_attempt + 1, so attempt 0 shows as 1; any
                    // other place gets 0.
                    if (dataPlace.attrInt("game.bochka") > 0)
                    {
                        place.m_roundBochka = dataPlace.attrInt("points.bochka_attempt") + 1;
                    }
                    else
                    {
                        place.m_roundBochka = 0;
                    }

                    // The bidding winner, and any place in a bochka, gets the context's bet.
                    // Outside bidding every other place is marked as passed; during bidding the
                    // rest are left as they are.
                    if (dataPlace.attrInt("game.bidding_winner") == 1 || dataPlace.attrInt("game.bochka") > 0)
                    {
                        place.makeBet(0.0f, contextTysacha.m_dataTysacha.attrInt("bet"));
                    }
                    else if (m_stage != stageTorg)
                    {
                        place.pass(0.0f);
                    }

                    if (dataPlace.attrInt("game.trick_winner") == 1)
                    {
                        // cnv keeps the trick winner's id minus 1 to rotate the table cards below.
                        // If several places report trick_winner, the last one in iteration wins;
                        // with none, cnv stays 0.
                        cnv = place.m_id - 1;
                        place.m_lastVzatka = true;
                    }
                    else
                    {
                        place.m_lastVzatka = false;
                    }
                }

                m_goldenKon = (contextTysacha.m_dataTysacha.attrInt("golden_kon") == 1);

                // The deck is filled with 3 during bidding and talon, and with 0 once bets change
                // or a kon is played.
                if (m_stage == stageTorg)
                {
                    m_deck.fill(3);
                }
                else if (m_stage == stagePrikup)
                {
                    m_deck.fill(3);

                    // In the talon stage, the talon.cards taken from the deck move onto the field.
                    m_deck.cardsUse(contextTysacha.m_dataTysacha.attrStr("talon.cards")).move(m_field);
                }
                else if (m_stage == stageStavka)
                {
                    m_deck.fill(0);
                }
                else if (m_stage == stageKon)
                {
                    m_deck.fill(0);

                    // ace_marriage overrides the numeric trump with LGCardSuitAce.
                    if (contextTysacha.m_dataTysacha.attrInt("ace_marriage") == 1)
                        m_trump.m_suit = LGCardSuit.LGCardSuitAce;
                    else
                        m_trump.m_suit = (LGCardSuit)contextTysacha.m_dataTysacha.attrInt("trump");
                    // When trump_player is present, that player's trump gets the same suit.
                    if (contextTysacha.m_dataTysacha.isAttr("trump_player"))
                    {
                        (placeByUserId(contextTysacha.m_dataTysacha.attrInt("trump_player")) as ILGMTysachaPlace).trump().m_suit = m_trump.m_suit;
                    }
                    ILGMTysachaPlace place1 = placeMy() as ILGMTysachaPlace;
                    // Without a local place the hand trump update is skipped.
                    if (place1 != null)
                    {
                        place1.hand().setTrump(m_trump.m_suit);
                    }

                    List<VELDETOCard> tableCards = VELDETOCard.cards(contextTysacha.m_dataTysacha.attrStr("table.cards"));

                    foreach (VELDETOCard card in tableCards)
                    {
                        // Table card i goes to slot (i + cnv + n) % n, where n is placeCount().
                        // With 3 places and cnv 2, cards 0, 1 and 2 land in slots 2, 0 and 1.
                        card.move(null, m_field, (tableCards.IndexOf(card) + cnv + placeCount()) % placeCount());
                    }
                }
            }
            else
            {
                // With no stage while a game runs between rounds, gameRoundAccept is called on the
                // adapter helper.
                if (isGameRun() && !isRoundRun())
                {
                    (m_adapterHelper as LGATysacha).gameRoundAccept();
                }
            }
        }

        protected override void onDestroy()
        {
            clear();

            m_field = null;
            m_deck = null;
            m_trump = null;
            m_trash = null;
        }

        protected override void onClear()
        {
            // Round containers reset only outside a round, so a clear during a round leaves the
            // cards in place; the deck is refilled to 24.
            if (!isRoundRun())
            {
                m_stage = stageNone;
                m_field.clean();
                m_deck.clean();
                m_deck.fill(24);
                m_trump.clean();
            }

            if (!isGameRun())
            {
                m_goldenKon = false;
            }
        }

        protected override void onRoundBeginOffer()
        {
        }

        protected override void onRoundBegin(bool begin)
        {
        }

        protected override void onRoundEnd(VELDETOGameRoundResult result)
        {
            // The clear is delayed by 1.5, the same value the view passes to showModal for the
            // round result.
            clear(1.5f);
        }
        protected override void onGameEnd(VELDETOGameResult result)
        {
            clear(1.5f);
        }

        protected override void onTurnMake(bool make, VELDETOGamePlace place)
        {
        }
    }
}
