/*
 * Connects the Blackjack model and view to the centralized casino game flow. Creation replaces any
 * previous view and model, loads a fresh view and subscribes to three outgoing events. Those
 * events pass place join, place leave and turn data on to the matching base calls. Server replies
 * return through the overrides: turn offers and state changes go to the model. Turn results first
 * refresh every listed place model and then hand each place's turn node to the model, while errors
 * become a modal message. Received conventions and contexts are built as their Blackjack types.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using SELSALIO.Game.Common;
using SELSALIO.Common;
using SELSALIO.Models;
using SELSALIO.Common.Events;
using SELSALIO.Modules;
using SELSALIO.Game.Common.Convention;
using SELSALIO.Game.Common.Context;
using SELSALIO.Game.Common.Place;
using SELSALIO.Game.Common.Card;
using SELSALIO.Game.Blackjack.Convention;

namespace SELSALIO.Game.Blackjack
{
    public class LGABlackjack : LGGameCentralizedCasino
    {
        /// <summary>
        /// The old view is destroyed before the old model, and the new model exists before the view
        /// is loaded. Subscriptions are made before base.onCreate, whose result decides the return
        /// value.
        /// </summary>
        protected override bool onCreate()
        {
            if (m_view != null)
            {
                window.destroyGameView();
                m_view = null;
            }
            if (m_model != null)
            {
                m_model.destroy();
                m_model = null;
            }

            m_model = new VELDETOBlackjack();
            m_view = (window as EVRONIAGameWindow).LoadGameView();

            eventSign("/event/Blackjack/turn/send", onTurnSend);
            eventSign("/event/Blackjack/place/join/send", onPlaceJoinSend);
            eventSign("/event/Blackjack/place/leave/send", onPlaceLeaveSend);

            if (!base.onCreate())
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Returns null when m_model is not a VELDETOBlackjack.
        /// </summary>
        protected VELDETOBlackjack model()
        {
            return m_model as VELDETOBlackjack;
        }
        protected override void onDestroy()
        {
            eventUnsign("/event/Blackjack/turn/send", onTurnSend);
            eventUnsign("/event/Blackjack/place/join/send", onPlaceJoinSend);
            eventUnsign("/event/Blackjack/place/leave/send", onPlaceLeaveSend);
            base.onDestroy();
        }		
        protected sealed override void onEnterAsCreator(LGError error, VELDETOTable table, LGData data)
        {
            base.onEnterAsCreator(error, table, data);
        }
        /// <summary>
        /// The convention is named by gameHandle() and filled from the received data.
        /// </summary>
        protected sealed override VELDETOGameConvention onConventionReceive(LGData data)
        {
            VELDETOBlackjackConvention c = new VELDETOBlackjackConvention(gameHandle());
            c.loadConvention(data);
            return c;
        }

        protected sealed override VELDETOGameContext onContextReceive(LGData data)
        {
            return new VELDETOBlackjackContext(null, data);
        }

        /// <summary>
        /// Forwards the event payload; a payload that is not LGData reaches gamePlaceJoin as null.
        /// </summary>
        protected void onPlaceJoinSend(LGEvent e)
        {
            LGData data = e.m_data as LGData;
            gamePlaceJoin(data);
        }

        protected void onPlaceLeaveSend(LGEvent e)
        {
            LGData data = e.m_data as LGData;
            gamePlaceLeave(data);
        }

        protected void onTurnSend(LGEvent e)
        {
            LGData data = e.m_data as LGData;
            gameTurnMake(data);
        }

        protected sealed override void onTurnOffers(LGError error, LGData data, List<VELDETOPlace> places)
        {
            model().onTurnOffer(data);
        }

        /// <summary>
        /// Only replies whose "path" attribute contains "change_state" are passed to the model; all
        /// other paths are ignored here.
        /// </summary>
        protected sealed override void onTurnMake(LGError error, LGData data)
        {
            if (data.attrStr("path").IndexOf("change_state") >= 0)
            {
                model().onChangeState(data);
            }
        }

        /// <summary>
        /// The modal comes from the Blackjack message prefab on the current game view; its text is
        /// set after showModal is called.
        /// </summary>
        protected void modalShow(string txt)
        {
            EVRONIABlackjackMessage modal = (m_model.m_view as EVRONIAGame).modalCreate(EVRONIABlackjackPrefabs.modalMessage, this, true) as EVRONIABlackjackMessage;
            modal.showModal(0.01f, 3);

            modal.m_mesage.text = txt;
        }

        /// <summary>
        /// Error ids beginning with 7 are reduced to their last three digits, so 7000022 becomes
        /// "022" and shows the no-money message, as do "050", "053" and 9001005. Ids "001", "002"
        /// and 9002025 show nothing. Any other id shows "Error id=" with the raw number. Every
        /// error then sends "/event/Blackjack/error/turn" and ends the call.
        /// </summary>
        protected sealed override void onTurnMake(LGError error, LGData data, VELDETOPlace place)
        {
            if (error != null)
            {
                string eid = error.m_id.ToString();
                if (eid.Substring(0, 1) == "7")
                {
                    eid = eid.Substring(eid.Length - 3);
                }

                if (eid == "001" || eid == "001" || eid == "002" || error.m_id == 9002025)
                {
                }
                else if (error.m_id == 9001005)
                {
                    modalShow(localizable("blackjack.game.nomoney"));
                }
                else if (eid == "022")
                {
                    modalShow(localizable("blackjack.game.nomoney"));
                }
                else if (eid == "050")
                {
                    modalShow(localizable("blackjack.game.nomoney"));
                }
                else if (eid == "053")
                {
                    modalShow(localizable("blackjack.game.nomoney"));
                }
                else
                {
                    modalShow("Error id=" + error.m_id.ToString());
                }

                eventSend("/event/Blackjack/error/turn", error.m_id);
                return;
            }

            if (data == null)
            {
                logMsg("onTurnMake data = null", "red");
                return;
            }

            LGData node = null;
            int placeId = 0;

            // The first pass updates every place listed under a user node, and the second applies
            // turns. Together they make sure all place models are current before any turn is
            // applied. Place ids are 1-based, so id 2 maps to placeAt(1).
            for (int i = 0; i < data.nodeCount(); i++)
            {
                node = data.node(i);
                if (node.isName("user"))
                {
                    node = node.node("place");
                    if (node != null)
                    {
                        placeId = node.attrInt("id");
                        VELDETOBlackjackPlace gp = m_model.placeAt(placeId - 1) as VELDETOBlackjackPlace;
                        if (gp != null)
                        {
                            gp.updatePlaceModelByXmlData(node, false);
                        }
                    }
                }
            }

            for (int i = 0; i < data.nodeCount(); i++)
            {
                node = data.node(i);
                if (node.isName("user"))
                {
                    node = node.node("place");
                    if (node != null)
                    {
                        // Places without a turn node were already updated in the first pass and
                        // have no turn to apply.
                        if (node.node("turn") == null)
                            continue;

                        placeId = node.attrInt("id");
                        VELDETOGamePlace gp = m_model.placeAt(placeId - 1);
                        if (gp != null)
                        {
                            // The turn is applied when no acting place or user is known on either
                            // side, or when the acting user's id matches the place's user.
                            if (place == null || place.m_user == null || gp.m_user == null || (place.m_user.m_id == gp.m_user.m_id))
                            {
                                model().onTurnMake(node);
                            }
                        }
                    }
                }
            }
        }
    }




}
