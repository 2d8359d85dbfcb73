/*
 * Drives the client side of a Devatka table: it builds the Devatka model and game view on creation
 * and turns received convention and context data into Devatka objects. Round, turn-offer and
 * turn-made messages update the hands held by the places. Round data deals cards from the model's
 * deck into each place's hand, and turn offers mark which cards of the local hand may be played.
 * Turn messages from other players are replayed through the model. Most table, seat and vote
 * callbacks are sealed with empty bodies, so subclasses cannot hook them.
 */
namespace SELSALIO.Game.Devatka
{
    using SELSALIO.Common;
    using SELSALIO.Models;
    using SELSALIO.Game.Common;
    using SELSALIO.Game.Common.Card;
    using SELSALIO.Game.Common.Convention;
    using SELSALIO.Game.Common.Context;
    using SELSALIO.Game.Common.Place;
    using SELSALIO.Game.Devatka.Convention;

    public class LGADevatka : LGGameCentralizedBase
    {
        /// <summary>
        /// Replaces any leftover model or view and logs each one as an error. It then creates a
        /// fresh Devatka model and loads the game view through the window, which must be an
        /// EVRONIAGameWindow for the cast to work. The result is whatever base.onCreate returns.
        /// </summary>
        protected override bool onCreate()
        {
            if (this.m_view != null)
            {
                logErr("onCreate% view is not null", "red");
                this.window.destroyGameView();
                this.m_view = null;
            }
            if (this.m_model != null)
            {
                logErr("onCreate% model is not null", "red");
                this.m_model.destroy();
                this.m_model = null;
            }

            this.m_model = new VELDETODevatka();
            this.m_view = (this.window as EVRONIAGameWindow).LoadGameView();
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

        protected sealed override void onEnterAsCreator(LGError error, VELDETOTable table, LGData data)
        {
            base.onEnterAsCreator(error, table, data);
        }
        /// <summary>
        /// On an error the convention view is shown again and kept. Only a successful leave hides
        /// it, destroys it and clears the field, so nothing may use it afterwards.
        /// </summary>
        protected sealed override void onLeaveAsCreator(LGError error)
        {
            if (error != null)
            {
                this.m_conventionView.showConvention();
                return;
            }
            this.m_conventionView.hide();
            this.m_conventionView.destroy();
            this.m_conventionView = null;
        }

        protected sealed override VELDETOGameConvention onConventionReceive(LGData data)
        {
            // The convention is named after this game's handle and filled from the received data.
            VELDETODevatkaConvention c = new VELDETODevatkaConvention(this.gameHandle());
            c.loadConvention(data);
            return c;
        }

        protected sealed override VELDETOGameContext onContextReceive(LGData data)
        {
            // The context is built without a table, from the received data alone.
            return new Context.VELDETODevatkaContext(null, data);
        }
        protected sealed override void onAnalyseTableData(LGData data)
        {
            base.onAnalyseTableData(data);
        }

        protected sealed override void onEnterAsWaiter(LGError error, VELDETOTable table, LGData data)
        {
        }
        protected sealed override void onLeaveAsWaiter(LGError error)
        {
        }

        protected sealed override void onEnterAsPlayer(LGError error, VELDETOTable table, LGData data)
        {
        }
        protected sealed override void onLeaveAsPlayer(LGError error)
        {
        }

        protected sealed override void onEnterAsWatcher(LGError error, VELDETOTable table, LGData data)
        {
        }
        protected sealed override void onLeaveAsWatcher(LGError error)
        {
        }

        protected sealed override void onWaiterEnter(LGError error, VELDETOUser user)
        {
        }
        protected sealed override void onWaiterLeave(LGError error, VELDETOUser user)
        {
        }

        protected sealed override void onPlayerEnter(LGError error, VELDETOUser user, VELDETOPlace place)
        {
        }
        protected sealed override void onPlayerLeave(LGError error, VELDETOUser user, VELDETOPlace place)
        {
        }

        protected sealed override void onWatcherEnter(LGError error, VELDETOUser user)
        {
        }
        protected sealed override void onWatcherLeave(LGError error, VELDETOUser user)
        {
        }

        protected sealed override void onGameBeginOffer(LGError error)
        {
        }

        protected sealed override void onGameBeginVote(LGError error, VELDETOPlace place, bool vote)
        {
        }

        protected sealed override void onGameBegin(LGError error, LGData data)
        {
        }
        protected sealed override void onGameEnd(LGError error, LGData data)
        {
        }

        /// <summary>
        /// Deals each player's cards at round start. Child i of the users node is matched to place
        /// i, so the server's user order must equal the model's place order. A mismatch is only
        /// logged, and dealing goes on with that place.
        /// </summary>
        protected override void onRoundBegin(LGError error, LGData data)
        {
            if (error != null)
            {
                return;
            }
            VELDETODevatka devatka = this.m_model as VELDETODevatka;
            LGData users = data.node("users");
            for (int i = 0; i < users.nodeCount(); i++)
            {
                LGData user = users.node(i);
                if (user.isName("user"))
                {
                    VELDETOGamePlace place = this.m_model.placeAt(i);
                    if (place.m_user.m_id != user.attrInt("id"))
                    {
                        this.logMsg("<color=red><b>onRoundBegin</b></color> invalid place order in context");
                    }
                    // Only an exact VELDETODevatkaPlace counts as another player. Every other place is
                    // treated as the local seat, and the cast there gives null for any other type.
                    if (place.GetType() == typeof(Place.VELDETODevatkaPlace))
                    {
                        (place as Place.VELDETODevatkaPlace).m_hand.clean();
                        // The card list in cards.deal is taken from the deck and moved into the
                        // hand. The round score then becomes the hand size, so nine dealt cards
                        // give an m_scoreRound of 9.
                        devatka.m_deck.cardsUse(user.attrStr("cards.deal")).move(devatka.m_deck, ((place as Place.VELDETODevatkaPlace).m_hand), 0.1f);
                        place.m_scoreRound = (place as Place.VELDETODevatkaPlace).m_hand.cardCount();
                    }
                    else
                    {
                        (place as Place.VELDETODevatkaPlaceMy).m_hand.clean();
                        devatka.m_deck.cardsUse(user.attrStr("cards.deal")).move(devatka.m_deck, ((place as Place.VELDETODevatkaPlaceMy).m_hand), 0.1f);
                        place.m_scoreRound = (place as Place.VELDETODevatkaPlaceMy).m_hand.cardCount();
                    }
                }
            }
            
            // The deal sound plays once, after all hands are filled, not once per player.
            LGApplication.app().sounds().playCardDeal();
        }

        /// <summary>
        /// Marks the local player's playable cards. With no user node the call ends at once. A user
        /// node without a turn child means the local player may not move now, so the hand view's
        /// active and shadowed flags are reset with a null set.
        /// </summary>
        protected sealed override void onTurnOffer(LGError error, LGData data, VELDETOPlace place)
        {
            VELDETODevatka devatka = this.m_model as VELDETODevatka;
            LGData turn = data.node("user");
            if (turn == null)
            {
                return;
            }

            Place.VELDETODevatkaPlaceMy placeMy = devatka.placeMy() as Place.VELDETODevatkaPlaceMy;

           turn = turn.node("turn");
            if (turn == null)
            {
                if (placeMy != null && placeMy.m_hand.m_view != null)
                {
                    placeMy.m_hand.m_view.cardsPropertyActive(null, false);
                    placeMy.m_hand.m_view.cardsPropertyShadowed(null, false);
                }
                return;
            }

            if (placeMy == null)
            {
                return;
            }

            // With a view, the cards named in set are made active and unshadowed at once. Without
            // one, the found set is kept in m_tmpset instead.
            if (placeMy.m_hand.m_view != null)
            {
                SELSALIO.Game.Common.Card.VELDETOCardSet cs = placeMy.m_hand.cardsFind(turn.attrStr("set"));
                placeMy.m_hand.m_view.cardsPropertyActive(cs, true);
                placeMy.m_hand.m_view.cardsPropertyShadowed(cs, false);
            }
            else
            {
                placeMy.m_tmpset = placeMy.m_hand.cardsFind(turn.attrStr("set"));
            }
        }

        /// <summary>
        /// Replays moves made by other players. Child i of data is paired with place i, and only
        /// the child whose place has the same id as the place argument is acted on. An id mismatch
        /// there stops the whole scan, and the local player's own place is skipped.
        /// </summary>
        protected sealed override void onTurnMake(LGError error, LGData data, VELDETOPlace place)
        {
            for (int i = 0; i < data.nodeCount(); i++)
            {
                LGData user = data.node(i);
                if (user.isName("user") && user.node("turn") != null)
                {
                    // Places that are not a VELDETODevatkaPlace become null here and are passed
                    // over.
                    Place.VELDETODevatkaPlace placeMake = this.m_model.placeAt(i) as Place.VELDETODevatkaPlace;
                    if (placeMake != null && placeMake.m_id == place.m_id)
                    {
                        if (placeMake.m_user.m_id != user.attrInt("id"))
                        {
                            this.logMsg("<color=red><b>onTurnMake</b></color> invalid place order in turn");
                            return;
                        }
                        if(!placeMake.isMyPlace())
                        {
                            this.turnMakeUser(user, placeMake);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reads the number in turn.set, looks that card up in the place's hand with cardUse, and
        /// passes it to the model together with the place id.
        /// </summary>
        protected void turnMakeUser(LGData data, Place.VELDETODevatkaPlace place)
        {
            VELDETODevatka devatka = this.m_model as VELDETODevatka;
            int set = data.attrInt("turn.set");

            SELSALIO.Game.Common.Card.VELDETOCard card = place.m_hand.cardUse(set);
            devatka.turnWithCard(card, place.m_id);
        }
        protected void turnMakeUserMy(LGData data, Place.VELDETODevatkaPlaceMy place)
        {
        }
    }
}
