/*
 * Connects the billiards game to the shared centralized game base. It creates the billiards model
 * and the game view, parses the server's convention and context data, and turns server callbacks
 * for rounds, turn offers, turn results and game end into LGEB events. Incoming data is first
 * written into the place models through updatePlaceModelByXmlData and then sent on as events. A
 * turn that reaches eTurnSend, which onCreate subscribes to, is passed on to gameTurnMake.
 * m_userTurnOffer keeps the last offered user node from one offer to the next, so snooker break
 * totals can be worked out.
 */
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Game.Billiards.Convention;
using SELSALIO.Game.Billiards.Context;
using SELSALIO.Game.Billiards.Place;
using SELSALIO.Game.Common;
using SELSALIO.Game.Common.Convention;
using SELSALIO.Game.Common.Context;
using SELSALIO.Models;
using UnityEngine;

namespace SELSALIO.Game.Billiards
{
    public class LGABilliards : LGGameCentralizedBase
    {
        //---------------------------------------------------
        protected override bool onCreate()
        {
            //-------------------------------------
            logMsg("LGABilliards::onCreate");

            //-------------------------------------
            if (m_view != null)
            {
                // A view that is already present is destroyed and its reference cleared before a
                // new one is loaded, so the window only holds one game view.
                window.destroyGameView();
                m_view = null;
            }
            // Once subscribed, any turn raised under eTurnSend reaches onTurnSend and is passed to
            // gameTurnMake.
            eventSign(LGEB.eTurnSend, onTurnSend);

            //-------------------------------------
            m_model = new VELDETOBilliards();
            // The cast gives null if window is not an EVRONIAGameWindow, and the LoadGameView call
            // would then throw. The model and the view are both set before base.onCreate runs.
            m_view = (window as EVRONIAGameWindow).LoadGameView();

            //-------------------------------------
            if (!base.onCreate())
            {
                // The result follows the base creation. The subscription, model and view set up
                // above stay in place when it fails.
                return false;
            }

            return true;
        }

        //---------------------------------------------------
        protected override void onDestroy()
        {
            //--------------------------------
            base.onDestroy();
        }

        //---------------------------------------------------
        protected sealed override void onEnterAsCreator(LGError error, VELDETOTable table, LGData data)
        {
            //---------------------------------
            logMsg("LGABilliards::onEnterAsCreator");
            base.onEnterAsCreator(error, table, data);
        }

        //---------------------------------------------------
        protected sealed override VELDETOGameConvention onConventionReceive(LGData data)
        {
            //---------------------------------
            logMsg("LGABilliards::onConventionReceive");
            // The convention object is built for the current gameHandle() and then filled from the
            // received data.
            VELDETOBilliardsConvention c = new VELDETOBilliardsConvention(gameHandle());
            c.loadConvention(data);
            return c;
        }

        //---------------------------------------------------
        protected sealed override VELDETOGameContext onContextReceive(LGData data)
        {
            //---------------------------------
            logMsg("LGABilliards::onContextReceive");
            return new VELDETOBilliardsContext(null, data);
        }

        //---------------------------------------------------
        protected sealed override void onAnalyseTableData(LGData data)
        {
            //---------------------------------
            base.onAnalyseTableData(data);
            UnityEngine.Debug.LogWarning("LGABilliards::onAnalyseTableData data=" + data.toString());
            // The path here starts with "data.", while onRoundBegin reads "game.board" directly.
            // eBoardData is sent only when a board node is found.
            LGData dataTable = data.node("data.game.board");
            if (dataTable != null)
            {
                eventSend(LGEB.eBoardData, dataTable);
            }
        }

        /// <summary>
        /// Holds the user node from the previous turn offer. It is reset at each round start, so
        /// the first offer of a round does no break arithmetic.
        /// </summary>
        protected LGData m_userTurnOffer = null;
        protected sealed override void onRoundBegin(LGError error, LGData data)
        {
            m_userTurnOffer = null;
            VELDETOBilliards m = m_model as VELDETOBilliards;
            LGData users = data.node("users");
            // Users are matched to places by position: child i of "users" updates placeAt(i).
            // Because i counts every child, a node that is not a user still takes up its index,
            // and the place at that index is skipped.
            for (int i = 0; i < users.nodeCount(); i++)
            {
                LGData u = users.node(i);
                if (u.isName("user") == true)
                {
                    // The "as" cast gives null for a place that is not a VELDETOBilliardsPlace,
                    // and the next line would then throw.
                    VELDETOBilliardsPlace p = m.placeAt(i) as VELDETOBilliardsPlace;
                    p.updatePlaceModelByXmlData(u);
                }
            }
            LGData dataTable = data.node("game.board");
            if (dataTable != null)
            {
                eventSend(LGEB.eBoardData, dataTable);
            }

        }

        protected sealed override void onTurnOffer(LGError error, LGData data, VELDETOPlace place)
        {
            UnityEngine.Debug.LogWarning("onTurnOffers data=" + data.toString());
            VELDETOBilliards m = m_model as VELDETOBilliards;
            LGData u = data.node("user");
            int userId = u.attrInt("id");
            LGData dataTurn = u.node("turn");
            // An offer without a turn node is ignored completely: no place is updated, nothing is
            // stored in m_userTurnOffer and no event is sent.
            if (dataTurn == null)
            {
                return;
            }
            VELDETOBilliardsPlace p = m_model.placeByUserId(userId) as VELDETOBilliardsPlace;

            //--------------------------------------------------
            p.updatePlaceModelByXmlData(u);

            // The snooker break is tracked across offers, using the score already refreshed by the
            // update above. Example: the previous offer to the same user carried info.score 40,
            // and m_scoreGame is now 55, so the break grows by 15. When the offer goes to a
            // different user, both that user's break and the previous user's break are set to 0.
            if (gameHandle() == "snooker")
            {
                if (m_userTurnOffer != null)
                {
                    int turnUserId = m_userTurnOffer.attrInt("id");
                    if (userId == turnUserId)
                    {
                        if (m_userTurnOffer.isNode("info") == true && m_userTurnOffer.isAttr("info.score") == true)
                        {
                            int deltaScore = p.m_scoreGame - m_userTurnOffer.attrInt("info.score");
                            p.m_break = p.m_break + deltaScore;
                        }
                    }
                    else
                    {
                        p.m_break = 0;
                        VELDETOBilliardsPlace p_turn = m_model.placeByUserId(turnUserId) as VELDETOBilliardsPlace;
                        p_turn.m_break = 0;
                    }
                }
            }
            // The offered user is stored for every game type, not only snooker.
            m_userTurnOffer = u;
            //--------------------------------------------------
            if (p.isMyPlace() == true)
            {
                // For the local player, eTurnOfferMy is sent when cue_ball_in_hand is 1 or 2, or
                // otherwise when the turn has an id attribute. If neither holds, only the general
                // eTurnOffer below is sent.
                if (dataTurn.attrInt("cue_ball_in_hand") == 1 || dataTurn.attrInt("cue_ball_in_hand") == 2)
                {
                    UnityEngine.Debug.LogWarning("send event eTurnOfferMy");
                    eventSend(LGEB.eTurnOfferMy, dataTurn);
                }
                else
                {
                    if (dataTurn.isAttr("id") == true)
                    {
                        logMsg("send event eTurnOfferMy");
                        eventSend(LGEB.eTurnOfferMy, dataTurn);
                    }
                }
            }

            //--------------------------------------------------
            logMsg("send event eTurnOffer");
            // eTurnOffer carries the whole user node and is sent for every offer that has a turn
            // node, whoever owns the place.
            eventSend(LGEB.eTurnOffer, u);
        }

        protected sealed override void onTurnMake(LGError error, LGData data, VELDETOPlace place)
        {
            // An error is only logged. The data that follows is still processed.
            if (error != null && error.isError())
            {
                UnityEngine.Debug.LogWarning("onTurnMake error=" + error.ToString());
            }
            if (data != null)
            {
                LGData dataTurn = null;
                VELDETOBilliards m = m_model as VELDETOBilliards;
                // As in onRoundBegin, children are mapped to places by index. Each place that gets
                // updated has its fault flag cleared. A user that carries a turn node is passed to
                // both the place and turnMakeUser, so if several users carry one, each of them
                // sends eTurnMake.
                for (int i = 0; i < data.nodeCount(); i++)
                {
                    LGData u = data.node(i);
                    if (u.isName("user") == true)
                    {
                        VELDETOBilliardsPlace p = m_model.placeAt(i) as VELDETOBilliardsPlace;
                        if (p != null)
                        {
                            p.updatePlaceModelByXmlData(u);
                            p.m_isFault = false;
                            if (u.node("turn") != null)
                            {
                                dataTurn = u;
                                p.turnMakeUser(dataTurn);
                                turnMakeUser(dataTurn);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sends the result of a user's turn. If the node has a "break" child, break.count becomes
        /// the model's m_maxBreak and eModelChange is sent before eTurnMake. A node without a turn
        /// child is skipped, also when this is called directly.
        /// </summary>
        protected void turnMakeUser(LGData u)
        {
            //------------------------------------------
            UnityEngine.Debug.LogWarning("turnMakeUser u=" + u.toString());
            if (u.node("turn") == null)
            {
                return;
            }
            VELDETOBilliards m = m_model as VELDETOBilliards;
            if (u.isNode("break") == true)
            {
                m.m_maxBreak = u.attrInt("break.count");
                eventSend(LGEB.eModelChange, m);
            }
            logMsg("send event eTurnMake");
            eventSend(LGEB.eTurnMake, u);
        }

        //---------------------------------------------------
        protected void onTurnSend(LGEvent e)
        {
            // If m_data is not an LGData, the "as" cast gives null, and null is what reaches
            // gameTurnMake.
            LGData gameTurn = e.m_data as LGData;
            gameTurnMake(gameTurn);
        }

        protected sealed override void onGameEnd(LGError error, LGData data)
        {
            // The end-of-game data is not forwarded; eGameEnd is sent with a null payload.
            eventSend(LGEB.eGameEnd, null);
        }
    }
}
