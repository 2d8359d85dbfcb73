/*
 * Runs the Yahtzee table on top of the external-adapter base. It builds the Yahtzee model,
 * convention and context, and turns the server's turn and context payloads into fields on the seat
 * objects. Turn offers, turn results and context snapshots each find the seat by id and fill its
 * dice, throws, categories and per-category moving score and state. Each then sends an LGEY event,
 * using the My event for the local player's seat and the Other event otherwise. The casts rely on
 * the model's placeNew having made VELDETOYahtzeePlaceMy for the local seat and
 * VELDETOYahtzeePlace for the rest.
 */
using System.Collections.Generic;
using SELSALIO.Common;
using SELSALIO.Models;
using SELSALIO.Game.Common;
using SELSALIO.Game.Yahtzee.Place;
using SELSALIO.Game.Common.Convention;
using SELSALIO.Game.Yahtzee.Convention;
using SELSALIO.Game.Common.Context;
using SELSALIO.Game.Common.Place;
using SELSALIO.Game.Yahtzee.Context;
using SELSALIO.Game.Common.Result;
using UnityEngine;
using UnityEngine.UI;

namespace SELSALIO.Game.Yahtzee
{
    public class LGAYahtzee : LGGameExternalBase
    {
        //==========================================================
        protected override bool onCreate()
        {
            // A view or model left from an earlier creation is logged and torn down first, so a
            // repeated onCreate does not keep the old objects.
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

            // The model and view are assigned before base.onCreate runs; if the base step fails,
            // false is returned with both still assigned.
            m_model = new VELDETOYahtzee();

            m_view = ((window as EVRONIAGameWindow)).LoadGameView();

            if (!base.onCreate())
            {
                return false;
            }

            return true;
        }

        //--------------------------------------------------
        protected override void onDestroy()
        {
           base.onDestroy();
        }

        //--------------------------------------------------
        protected sealed override void onEnterAsCreator(LGError error, VELDETOTable table, LGData data)
        {
            base.onEnterAsCreator(error, table, data);
        }

        protected sealed override void onLeaveAsCreator(LGError error)
        {
            // On error the convention view is shown again; otherwise it is hidden, destroyed and
            // set to null, so a later call here finds no convention view.
            if (error != null)
            {
                m_conventionView.showConvention();
            }
            else
            {
                m_conventionView.hide();
                m_conventionView.destroy();

                m_conventionView = null;
            }
        }

        protected sealed override VELDETOGameConvention onConventionReceive(LGData data)
        {
            // The convention is created for this game's handle first and only then filled from the
            // server data.
            VELDETOYahtzeeConvention convention = new VELDETOYahtzeeConvention(gameHandle());
            convention.loadConvention(data);
            return convention;
        }

        protected sealed override VELDETOGameContext onContextReceive(LGData data)
        {
            return new VELDETOYahtzeeContext(null, data);
        }

        protected sealed override void onAnalyseTableData(LGData data)
        {
            base.onAnalyseTableData(data);
        }

        //--------------------------------------------------
        protected sealed override void onEnterAsWaiter(LGError error, VELDETOTable table, LGData data)
        {
        }
        //--------------------------------------------------
        protected sealed override void onLeaveAsWaiter(LGError error)
        {
        }
        //--------------------------------------------------
        protected sealed override void onEnterAsPlayer(LGError error, VELDETOTable table, LGData data)
        {
        }
        //--------------------------------------------------
        protected sealed override void onLeaveAsPlayer(LGError error)
        {
        }
        //--------------------------------------------------
        protected sealed override void onEnterAsWatcher(LGError error, VELDETOTable table, LGData data)
        {
        }
        //--------------------------------------------------
        protected sealed override void onLeaveAsWatcher(LGError error)
        {
        }
        //--------------------------------------------------
        protected sealed override void onWaiterEnter(LGError error, VELDETOUser user)
        {
        }
        //--------------------------------------------------
        protected sealed override void onWaiterLeave(LGError error, VELDETOUser user)
        {
        }
        //--------------------------------------------------
        protected sealed override void onPlayerEnter(LGError error, VELDETOUser user, VELDETOPlace place)
        {
        }
        //--------------------------------------------------
        protected sealed override void onPlayerLeave(LGError error, VELDETOUser user, VELDETOPlace place)
        {
        }
        //--------------------------------------------------
        protected sealed override void onWatcherEnter(LGError error, VELDETOUser user)
        {
        }
        //--------------------------------------------------
        protected sealed override void onWatcherLeave(LGError error, VELDETOUser user)
        {
        }
        //--------------------------------------------------
        protected sealed override void onGameBeginOffer(LGError error)
        {
        }
        //--------------------------------------------------
        protected sealed override void onGameBeginVote(LGError error, VELDETOPlace place, bool vote)
        {
        }
        //--------------------------------------------------
        protected sealed override void onGameBegin(LGError error, LGData data)
        {
        }
        //--------------------------------------------------
        protected sealed override void onGameEnd(LGError error, LGData data)
        {
        }
        //--------------------------------------------------
        protected override void onRoundBegin(LGError error, LGData data)
        {
            // A failed round start is ignored; otherwise the model goes out with eRoundBegin and
            // the game-begin sound plays.
            if (error != null) return; 

            VELDETOYahtzee model = m_model as VELDETOYahtzee;

            LGData list = data.node("places");

            eventSend(LGEY.eRoundBegin, model);
            LGApplication.app().sounds().playGameBegin();
        }

        protected override void onRoundEnd(LGError error, LGData data)
        {
            VELDETOYahtzee model = m_model as VELDETOYahtzee;
            
            // Sent whatever the error, unlike the round begin above.
            eventSend(LGEY.eRoundEnd, model);
        }
        //--------------------------------------------------
        protected sealed override void onTurnOffers(LGError error, LGData data, List<VELDETOPlace> places)
        {
        }
        //--------------------------------------------------
        protected sealed override void onTurnOffer(LGError error, LGData data, VELDETOPlace place)
        {
            Debug.Log("LGAYahtzee::onTurnOffer " + " data=" + data.toPrettyString());
            // A payload without a turn node changes nothing and sends no event.
            LGData dataturn = data.node("turn");
            if (dataturn == null) return;

            // For another player's seat, the id is read from data itself, not from the turn node.
            // The local seat comes from model.placeMy() and not from the place argument.
            int id = data.attrInt("id");
            string actions = dataturn.attrStr("actions");

            VELDETOYahtzee model = m_model as VELDETOYahtzee;

            // categories="aces,twos" becomes the list [aces, twos]. When the attribute is absent,
            // the seat keeps its earlier list; throws is kept the same way. actions is always
            // overwritten.
            string[] categories = null;
            if (dataturn.isAttr("categories"))
            {
                categories = dataturn.attrStr("categories").Split(',');
            }

            // Both branches write the same fields; only the seat type and the event differ.
            if (place.isMyPlace())
            {
                VELDETOYahtzeePlaceMy p = model.placeMy() as VELDETOYahtzeePlaceMy;

                p.m_actions = actions;
                if (dataturn.isAttr("throws")) p.m_throws = dataturn.attrInt("throws");
                if (categories != null)
                {
                    p.m_categories = new List<string>(categories);
                }

                eventSend(LGEY.eTurnOfferMy, p);
            }
            else
            {
                VELDETOYahtzeePlace p = m_model.placeById(id) as VELDETOYahtzeePlace;

                p.m_actions = actions;
                if (dataturn.isAttr("throws")) p.m_throws = dataturn.attrInt("throws");
                if (categories != null)
                {
                    p.m_categories = new List<string>(categories);
                }

                eventSend(LGEY.eTurnOfferOther, p);
            }
        }
        protected sealed override void onTurnMake(LGError error, LGData data, VELDETOPlace place)
        {
            Debug.Log("LGAYahtzee::onTurnMake" + " data=" + data.toPrettyString());
            // Every place node with a turn child is checked, but only the one whose id matches the
            // place argument is applied. With nodes for ids 1 and 2 and place.m_id 2, only seat 2
            // is updated.
            LGData list = data.node("places");

            for (int i = 0; i < list.nodeCount(); ++i)
            {
                LGData dataPlace = list.node(i);
                if (dataPlace.isName("place") && dataPlace.node("turn") != null)
                {
                    int id = dataPlace.attrInt("id");
                    VELDETOGamePlace p = m_model.placeById(id);
                    if (p != null && p.m_id == place.m_id)
                    {
                        // The local seat goes through turnMakeUserMy and its My events; any other
                        // seat goes through turnMakeUser.
                        if (p.isMyPlace())
                        {
                            // The same id is looked up again to get the VELDETOYahtzeePlaceMy subtype.
                            VELDETOYahtzeePlaceMy myPlace = m_model.placeById(id) as VELDETOYahtzeePlaceMy;
                            turnMakeUserMy (dataPlace, myPlace);
                        }
                        else
                        {
                            turnMakeUser(dataPlace, p as VELDETOYahtzeePlace);
                        }
                    }
                }
            }
        }
        // --------------------------------------------------
        protected void turnMakeUserMy(LGData data, VELDETOYahtzeePlaceMy place)
        {
            VELDETOYahtzee model = m_model as VELDETOYahtzee;
            Debug.Log("LGAYahtzee::turnMakeUserMy data=" + data.toString());

            LGData dataturn = data.node("turn");
            if (dataturn == null) return;

            // action selects what follows the shared moving fields: "throw" updates the dice,
            // "category" updates the scores, and any other value sends no event.
            string act = dataturn.attrStr("action");

            // moving_score is only parsed if it contains ','. Entries are separated by ';' and
            // take the form "category,value", and existing keys are overwritten.
            if (dataturn.isAttr("moving_score") && dataturn.attrStr("moving_score").Contains(","))
            {
                foreach (string str in dataturn.attrStr("moving_score").Split(';'))
                {
                    string[] keyval = str.Split(",");
                    place.m_movingScore[keyval[0]] = LGCommon.stringToInt(keyval[1]);
                }
            }
            
            if (dataturn.isAttr("moving_state") && dataturn.attrStr("moving_state").Contains(","))
            {
                foreach (string str in dataturn.attrStr("moving_state").Split(';'))
                {
                    string[] keyval = str.Split(",");
                    place.m_movingState[keyval[0]] = LGCommon.stringToBool(keyval[1]);
                }
            }

            if (dataturn.isAttr("throws")) place.m_throws = dataturn.attrInt("throws");

            if (act == "throw")
            {
                // Both are comma lists parsed to ints: throw="0,2" with dices="3,5,5,1,6" stores
                // m_indexes [0,2] and m_dices [3,5,5,1,6].
                string[] list = dataturn.attrStr("throw").Split(',');
                place.m_indexes = LGCommon.arrayToListInt(list);

                string[] listt = dataturn.attrStr("dices").Split(',');
                place.m_dices = LGCommon.arrayToListInt(listt);

                eventSend(LGEY.eTurnMakeThrowMy, place);

            }
            if (act == "category")
            {
                // score_total replaces the running game score, while score and category record the
                // last category taken.
                place.m_scoreGame = dataturn.attrInt("score_total");
                place.m_scorelast = dataturn.attrInt("score");
                place.m_categoryLast = dataturn.attrStr("category");

                eventSend(LGEY.eTurnMakeCategoryMy, place);
            }
        }
        //--------------------------------------------------
        protected void turnMakeUser(LGData data, VELDETOYahtzeePlace place)
        {
            // Same parsing as turnMakeUserMy, applied to a seat of the base place type and ending
            // in the Other events.
            VELDETOYahtzee model = m_model as VELDETOYahtzee;
            Debug.Log("LGAYahtzee::turnMakeUser data=" + data.toString());

            LGData dataturn = data.node("turn");
            if (dataturn == null) return;

            string act = dataturn.attrStr("action");

            if (dataturn.isAttr("moving_score") && dataturn.attrStr("moving_score").Contains(","))
            {
                // moving_score="aces,3;twos,6" sets m_movingScore["aces"] to 3 and ["twos"] to 6,
                // leaving other keys untouched.
                foreach (string str in dataturn.attrStr("moving_score").Split(';'))
                {
                    string[] keyval = str.Split(",");
                    place.m_movingScore[keyval[0]] = LGCommon.stringToInt(keyval[1]);
                }
            }
            
            if (dataturn.isAttr("moving_state") && dataturn.attrStr("moving_state").Contains(","))
            {
                // moving_state is read the same way, with each value parsed by stringToBool.
                foreach (string str in dataturn.attrStr("moving_state").Split(';'))
                {
                    string[] keyval = str.Split(",");
                    place.m_movingState[keyval[0]] = LGCommon.stringToBool(keyval[1]);
                }
            }

            if (dataturn.isAttr("throws")) place.m_throws = dataturn.attrInt("throws");

            if (act == "throw")
            {
                string[] list = dataturn.attrStr("throw").Split(',');
                place.m_indexes = LGCommon.arrayToListInt(list);

                string[] listt = dataturn.attrStr("dices").Split(',');
                place.m_dices = LGCommon.arrayToListInt(listt);

                eventSend(LGEY.eTurnMakeThrowOther, place);
            }
            if (act == "category")
            {
                place.m_scoreGame = dataturn.attrInt("score_total");
                place.m_scorelast = dataturn.attrInt("score");
                place.m_categoryLast = dataturn.attrStr("category");

                eventSend(LGEY.eTurnMakeCategoryOther, place);
            }
        }

        protected override void onContextExternal(LGError error, LGData context)
        {
            Debug.Log("LGAYahtzee::onContextExternal" + " data=" + context.toString());
            // An error, or a context with no places node, leaves the seats as they are and sends
            // no eContext event.
            if (error != null) return;

            VELDETOYahtzee model = m_model as VELDETOYahtzee;

            LGData listplaces = context.node("places");
            if (listplaces == null) return;

            for (int i = 0; i < listplaces.nodeCount(); ++i)
            {
                
                LGData dataplace = listplaces.node(i);
                if (dataplace.isName("place"))
                {
                    int id = dataplace.attrInt("id");

                    // Unlike turn parsing, the context requires state, dices, moving_score and
                    // moving_state on every seat; empty entries are dropped when they are split.
                    LGData state = dataplace.node("state");

                    string[] listocc = state.attrStr("dices").Split(',');

                    // "aces,3;twos,6;" gives two pairs, each then split on ',' into key and value
                    // as in turn parsing; dices above is split with no such filtering.
                    string[] lscore = state.attrStr("moving_score").Split(new char[] { ';' }, System.StringSplitOptions.RemoveEmptyEntries);
                    string[] lstate = state.attrStr("moving_state").Split(new char[] { ';' }, System.StringSplitOptions.RemoveEmptyEntries);

                    // The seat is found by id and cast by whether it is the local one; both
                    // branches then fill the same fields, with score_total as the game score.
                    if (m_model.placeById(id).isMyPlace())
                    {
                        VELDETOYahtzeePlaceMy place = m_model.placeById(id) as VELDETOYahtzeePlaceMy;
                        place.m_dices = LGCommon.arrayToListInt(listocc);
                        foreach (string str in lscore)
                        {
                            string[] keyval = str.Split(",");
                            place.m_movingScore[keyval[0]] = LGCommon.stringToInt(keyval[1]);
                        }
                        foreach (string str in lstate)
                        {
                            string[] keyval = str.Split(",");
                            place.m_movingState[keyval[0]] = LGCommon.stringToBool(keyval[1]);
                        }
                        place.m_scoreGame = state.attrInt("score_total");
                    }
                    else
                    {
                        VELDETOYahtzeePlace place = m_model.placeById(id) as VELDETOYahtzeePlace;
                        place.m_dices = LGCommon.arrayToListInt(listocc);
                        foreach (string str in lscore)
                        {
                            string[] keyval = str.Split(",");
                            place.m_movingScore[keyval[0]] = LGCommon.stringToInt(keyval[1]);
                        }
                        foreach (string str in lstate)
                        {
                            string[] keyval = str.Split(",");
                            place.m_movingState[keyval[0]] = LGCommon.stringToBool(keyval[1]);
                        }
                        place.m_scoreGame = state.attrInt("score_total");
                    }
                }
            }
            LGData gamedescr = context.node("game");

            // eContext carries the whole model once every listed seat has been filled.
            eventSend(LGEY.eContext, model);
        }
    }
}
