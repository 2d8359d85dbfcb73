/*
 * Runs one Bura table on the client. It builds the model and game view, copies the received Bura
 * convention into the model and into per-place timers, and answers the base class's lifecycle,
 * message and verification hooks. m_state gates shuffling, timer sync, and the round-end and
 * finish checks; in this class it is set only from recover data. Place 1 shuffles directly; any
 * other place queues a "shuffle" vote on m_responsibles, which a ShuffleDeck message closes. A
 * recovering client broadcasts TimerAsk, a peer with join type 1 answers with TimerSet, and every
 * client whose state is 2 applies it to its places' lights and timers.
 */
using System;

using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Models;

using SELSALIO.Game.Common.Context;

namespace SELSALIO.Game.Bura
{
    public class LGABura : LGGameDistributedBase
    {
        /// <summary>
        /// Round phase number. onIsRoundRun treats 2 as a running round, round-end verification
        /// accepts only 4, and finish verification accepts only 5.
        /// </summary>
        public int m_state;
        /// <summary>
        /// A leftover view or model is logged and destroyed first so the fresh ones replace it. The
        /// new model and view exist before base.onCreate runs. window must be an EVRONIAGameWindow,
        /// since the cast result is used directly to load the view.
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
            m_model = new VELDETOBura();
            m_view = (window as EVRONIAGameWindow).LoadGameView();
            if (!base.onCreate())
                return false;
            return true;
        }

        protected override void onDestroy()
        {
            base.onDestroy();
        }

        // convention
        protected sealed override void onEnterAsCreator(LGError error, VELDETOTable table, LGData data)
        {
            base.onEnterAsCreator(error, table, data);
        }

        /// <summary>
        /// With an error the convention view is shown again. On success it is hidden, destroyed and
        /// set to null, so later code must not use m_conventionView.
        /// </summary>
        protected sealed override void onLeaveAsCreator(LGError error)
        {
            if (error != null)
            {
                m_conventionView.showConvention();
                return;
            }
            else
            {
                m_conventionView.hide();
                m_conventionView.destroy();
                m_conventionView = null;
                return;
            }
        }

        /// <summary>
        /// onAnalyseTableData casts m_convention to this same Bura convention type, so the type
        /// built here and those casts must stay in step.
        /// </summary>
        protected sealed override SELSALIO.Game.Common.Convention.VELDETOGameConvention onConventionReceive(LGData data)
        {
            SELSALIO.Game.Bura.Convention.VELDETOBuraConvention convention = new SELSALIO.Game.Bura.Convention.VELDETOBuraConvention(gameHandle());
            convention.loadConvention(data);
            return convention;
        }

        /// <summary>
        /// The received data is ignored, and a new empty context is returned every time.
        /// </summary>
        protected sealed override VELDETOGameContext onContextReceive(LGData data)
        {
            return new VELDETOGameContext();
        }

        /// <summary>
        /// Copies win-by-bura, face-down, game type and max score from the convention into the
        /// model. It then sets each place's turn and game time, both set and current, before
        /// calling the base last. For example, a turn time of 30 and a game time of 600 give every
        /// place 30 and 600 in all four fields.
        /// </summary>
        protected sealed override void onAnalyseTableData(LGData data)
        {
            (m_model as VELDETOBura).m_winByBura = (m_convention as SELSALIO.Game.Bura.Convention.VELDETOBuraConvention).m_winbura;
            (m_model as VELDETOBura).m_facedown = (m_convention as SELSALIO.Game.Bura.Convention.VELDETOBuraConvention).m_facedown;
            (m_model as VELDETOBura).gameTypeSet((m_convention as SELSALIO.Game.Bura.Convention.VELDETOBuraConvention).m_gameType);
            (m_model as VELDETOBura).maxScoreSet((m_convention as SELSALIO.Game.Bura.Convention.VELDETOBuraConvention).m_maxScore);

            // timers
            foreach (Common.Place.VELDETOGamePlace place in m_model.m_places)
            {
                place.m_place.m_turnTime = m_convention.m_timeTurn;
                place.m_place.m_gameTime = m_convention.m_timeGame;
                place.m_place.m_currentTurnTime = m_convention.m_timeTurn;
                place.m_place.m_currentGameTime = m_convention.m_timeGame;
                gameSetUpTurnTimerAndGameTimer(m_convention.m_timeTurn, m_convention.m_timeGame, place.m_place);
                // A place without a view only skips the redraw; its timers are still set.
                if (place.m_view != null)
                    place.m_view.update();
            }
            base.onAnalyseTableData(data);
        }

        /// <summary>
        /// Role changes and seat events need no Bura handling, so these sealed overrides are empty.
        /// </summary>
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

        /// <summary>
        /// An error or an already running round (state 2) does nothing. Place 1 shuffles at once.
        /// Any other place starts a "shuffle" vote whose callback shuffles, and does nothing when
        /// m_responsibles is null.
        /// </summary>
        protected sealed override void onGameBegin(LGError error, LGData data)
        {
            if (error != null)
                return;
            if (m_state == 2)
                return;
            if (m_myPlace == 1)
                doShuffle();
            else
            {
                if (m_responsibles != null)
                {
                    Action<object> callb = o =>
                    {
                        doShuffle();
                    };
                    LGCallback cb = LGCallback.lgCallback(this, callb);
                    m_responsibles.reaction = cb;
                    m_responsibles.subject = "shuffle";
                    m_responsibles.vote();
                }
            }
        }

        /// <summary>
        /// Makes the same decision as onGameBegin at each round start; the state is logged before
        /// the error check.
        /// </summary>
        protected override void onRoundBegin(LGError error, LGData data)
        {
            logMsg("round begin" + m_state.ToString());

            if (error != null)
                return;
            if (m_state == 2)
                return;
            if (m_myPlace == 1)
                doShuffle();
            else
            {
                if (m_responsibles != null)
                {
                    Action<object> callb = o =>
                    {
                        doShuffle();
                    };
                    LGCallback cb = LGCallback.lgCallback(this, callb);
                    m_responsibles.reaction = cb;
                    m_responsibles.subject = "shuffle";
                    m_responsibles.vote();
                }
            }
        }

        public void doShuffle()
        {
            // Passes 36 to gameShuffle; place 1 and the shuffle vote callback both end up here.
            gameShuffle(36);
        }

        protected sealed override void onGameEnd(LGError error, LGData data)
        {
        }

        /// <summary>
        /// Dispatches by message name, and every path returns null, so this method never produces a
        /// context.
        /// </summary>
        protected sealed override VELDETOGameContext onReceive(LGError error, LGData data)
        {
            if (data.name() == "ShuffleDeck")
            {
                // A ShuffleDeck message ends any pending shuffle vote started by onGameBegin or
                // onRoundBegin.
                if (m_responsibles != null)
                    m_responsibles.closeVoting();
            }
            else if (data.name() == "Combo")
            {
            }
            else if (data.name() == "TimerAsk")
            {
                // A client ignores its own TimerAsk, and ignores any ask while its state is below
                // 2.
                if (data.attrInt("id") == m_myId)
                    return null;
                if (m_state < 2)
                    return null;
                // Only join type 1 replies. Each timer node carries the place id, the remaining
                // game time (gt), a turn time (tt) and a running flag.
                if (m_joinType == 1)
                {
                    LGData timers = LGData.lgData("TimerSet");
                    foreach (Common.Place.VELDETOGamePlace p in m_model.m_places)
                    {
                        VELDETOPlace place1 = m_model.placeById(p.m_id).m_place;
                        LGData tm = LGData.lgData("timer");
                        tm.attrAddInt("place", p.m_id);
                        tm.attrAddInt("gt", gameCurrentGameTimeForPlace(place1));
                        // A stopped place with game time left reports the full convention turn
                        // time. Otherwise it reports the current turn time when turn and game time
                        // both remain, else 0. For example, stopped with 120 game seconds and a
                        // 30-second turn gives tt 30 and state 0; running with 12 turn seconds and
                        // 120 game seconds gives tt 12 and state 1.
                        if (!place1.m_running && gameCurrentGameTimeForPlace(place1) > 0)
                            tm.attrAddInt("tt", m_convention.m_timeTurn);
                        else
                            if (gameCurrentTurnTimeForPlace(place1) > 0 && gameCurrentGameTimeForPlace(place1) > 0)
                            tm.attrAddInt("tt", gameCurrentTurnTimeForPlace(m_model.placeById(p.m_id).m_place));
                        else
                            tm.attrAddInt("tt", 0);
                        // State 0 goes only to a stopped place that still has game time; every
                        // other place gets 1.
                        tm.attrAddInt("state", (!place1.m_running && gameCurrentGameTimeForPlace(place1) > 0) ? 0 : 1);
                        timers.nodeAdd(tm);
                    }
                    gameSendAll(timers);
                }
            }
            else if (data.name() == "TimerSet")
            {
                // Timers are applied only while a round runs (state 2); each node picks its place
                // by the place attribute.
                if (m_state != 2)
                    return null;
                for (int i = 0; i < data.nodeCount(); i++)
                {
                    LGData tm = data.node(i);
                    Common.Place.VELDETOGamePlace pl = m_model.placeById(tm.attrInt("place"));

                    // A state above 0 makes the place active with a green light and starts its
                    // timer; 0 gives a white light and stops the timer.
                    if (tm.attrInt("state") > 0)
                    {
                        pl.m_state = Common.Place.VELDETOGamePlace.VELDETOGamePlaceState.VELDETOGamePlaceStateActive;
                        pl.m_light = Common.Place.VELDETOGamePlace.VELDETOGamePlaceLight.VELDETOGamePlaceLightGreen;
                        gameStartTimerForPlace(m_model.placeById(pl.m_id).m_place);
                    }
                    else
                    {
                        pl.m_state = Common.Place.VELDETOGamePlace.VELDETOGamePlaceState.VELDETOGamePlaceStateLight;
                        pl.m_light = Common.Place.VELDETOGamePlace.VELDETOGamePlaceLight.VELDETOGamePlaceLightWhite;
                        gameStopTimerForPlace(m_model.placeById(pl.m_id).m_place);
                    }
                    // The current times are overwritten after the start or stop, using the
                    // sender's tt and gt.
                    gameSetUpCurrentTurnTimerAndGameTimer(tm.attrInt("tt"), tm.attrInt("gt"), m_model.placeById(pl.m_id).m_place);

                    if (pl.m_view != null)
                        pl.m_view.update();

                }
            }

            return null;
        }

        /// <summary>
        /// Restores m_state from the RecoverData node. For states above 1 it also reads the misser
        /// flag from this client's own player node; place 0 never matches. It then broadcasts
        /// TimerAsk with this client's id so peers resend their timers. Nothing at all happens when
        /// RecoverData is missing.
        /// </summary>
        protected sealed override void onLoadRecoverData(LGError error, LGData data)
        {
            LGData recoverData = data.node("RecoverData");
            if (recoverData == null)
                return;
            m_state = recoverData.attrInt("state");
            if (m_state > 1)
            {
                for (int i = 0; i < recoverData.nodeCount(); i++)
                {
                    if (recoverData.node(i).name() != "player")
                        continue;
                    int place = recoverData.node(i).attrInt("place");
                    if (place != 0 && place == m_myPlace)
                        m_misser = recoverData.node(i).attrInt("misser") != 0;
                }
            }

            LGData tm = LGData.lgData("TimerAsk");
            tm.attrAddInt("id", m_myId);
            gameSendAll(tm);
        }

        protected override bool onVerifyData(LGData newdata, LGData olddata)
        {
            return true;
        }

        protected override bool onVerifyFinishRequest(LGData data)
        {
            // Any pending vote is closed before the check, even when the request is then rejected.
            if (m_responsibles != null)
                m_responsibles.closeVoting();
            // Finish is checked only at state 5. Each node's claimed win must equal the model's
            // win for that user's place, and the first mismatch logs and rejects. An empty node
            // list passes.
            if (m_state == 5)
            {
                for (int i = 0; i < data.nodeCount(); i++)
                {
                    LGData p = data.node(i);
                    logMsg("<b>" + p.attrInt("win").ToString() + " | " + (m_model as VELDETOBura).getWinForPlace(m_model.placeByUserId(p.attrInt("id"))).ToString());
                    if (p.attrInt("win") != (m_model as VELDETOBura).getWinForPlace(m_model.placeByUserId(p.attrInt("id"))))
                    {
                        m_model.printPlacesAndUserIds();
                        logMsg("User " + p.attrInt("id").ToString() + " wants " + p.attrInt("win").ToString() + " instead of " + (m_model as VELDETOBura).getWinForPlace(m_model.placeByUserId(p.attrInt("id"))).ToString());
                        return false;
                    }
                }
                return true;
            }
            else
            {
                logMsg("Game is not yet over");
                return false;
            }
        }

        protected override bool onVerifyDrawRequest(LGData data)
        {
            return true;
        }

        protected override bool onVerifySurrenderRequest(LGData data)
        {
            logMsg("onVerifySurrenderRequest");

            // Runs the finish check between the model's before and after surrender hooks for the
            // place named by the surrender attribute. The check sees the model as the before hook
            // leaves it, and the after hook runs whatever the result.
            Common.Place.VELDETOGamePlace p = m_model.placeById(data.attrInt("surrender"));
            (m_model as VELDETOBura).onSendSurrenderBefore(p);
            bool result = onVerifyFinishRequest(data);
            (m_model as VELDETOBura).onSendSurrenderAfter(p);

            return result;
        }

        protected override bool onVerifyPlayerDropRequest(LGData data)
        {
            return true;
        }

        /// <summary>
        /// Miss requests are refused every time.
        /// </summary>
        protected override bool onVerifyMissRequest(LGData data)
        {
            return false;
        }

        protected override bool onVerifyPlaceDropRequest(int data)
        {
            return true;
        }

        protected override bool onVerifyRoundEndRequest(LGData data)
        {
            if (m_responsibles != null)
                m_responsibles.closeVoting();

            // Round end is checked only at state 4. Both passes compare against the place's
            // m_scoreGame: one uses each node's score, the other its total. The request passes if
            // either pass matches for every node. For example, score 40 and total 55 against an
            // m_scoreGame of 55 passes through the total pass.
            if (m_state == 4)
            {
                bool res = true;
                bool res1 = true;

                for (int i = 0; i < data.nodeCount(); i++)
                {
                    LGData p = data.node(i);
                    logMsg("<b>" + p.attrInt("score").ToString() + " | " + m_model.placeByUserId(p.attrInt("id")).m_scoreRound.ToString() + " | " + m_model.placeByUserId(p.attrInt("id")).m_scoreGame.ToString() + "</b>");
                    if (p.attrInt("score") != m_model.placeByUserId(p.attrInt("id")).m_scoreGame)
                    {
                        m_model.printPlacesAndUserIds();
                        res = false;
                    }
                }
                for (int i = 0; i < data.nodeCount(); i++)
                {
                    LGData p = data.node(i);
                    logMsg("<b>" + p.attrInt("total").ToString() + " | " + m_model.placeByUserId(p.attrInt("id")).m_scoreRound.ToString() + " | " + m_model.placeByUserId(p.attrInt("id")).m_scoreGame.ToString() + "</b>");
                    if (p.attrInt("total") != m_model.placeByUserId(p.attrInt("id")).m_scoreGame)
                    {
                        m_model.printPlacesAndUserIds();
                        res1 = false;
                    }
                }
                return res || res1;
            }
            else
            {
                logMsg("Game is not yet over");
                return false;
            }
        }

        /// <summary>
        /// This client is responsible when its place is the model's current place.
        /// </summary>
        protected override bool onIsResponsible()
        {
            return m_myPlace == (m_model as VELDETOBura).current();
        }

        protected override bool onIsRoundRun()
        {
            return m_state == 2;
        }

        // round result
        protected override Common.Result.VELDETOGameRoundResult onRoundResultReceive(LGData data)
        {
            // The per-place arrays are indexed by place id, so ids must lie in 0 to 4; the flag
            // loop below looks only at ids 1 to 4.
            Common.Result.VELDETOGameRoundResult result = new Common.Result.VELDETOGameRoundResult();
            int[] l_score = new int[5];
            int[] l_gscore = new int[5];
            int[] l_tscore = new int[5];
            bool[] l_isfirst = new bool[5];
            bool[] l_ismax = new bool[5];
            int lowscore = 0;
            int maxscore = 0;
            for (int i = 0; i < m_model.placeCount(); i++)
            {
                Common.Place.VELDETOGamePlace place = m_model.placeAt(i);
                // l_gscore is game score minus order score, so l_tscore minus l_gscore is the
                // order score. lowscore ends as the largest order score and maxscore as the
                // largest game score, both floored at 0.
                l_gscore[place.m_id] = place.m_scoreGame - place.m_scoreOrder;
                l_score[place.m_id] = place.m_scoreRound;
                l_tscore[place.m_id] = place.m_scoreGame;
                if (maxscore < l_tscore[place.m_id])
                    maxscore = l_tscore[place.m_id];
                if (lowscore < (l_tscore[place.m_id] - l_gscore[place.m_id]))
                    lowscore = l_tscore[place.m_id] - l_gscore[place.m_id];
            }
            // Any place with a positive order score is marked min, since lowscore is then positive
            // too. Every place tied at the top positive game score is marked max.
            for (int i = 1; i <= 4; i++)
            {
                if ((lowscore > 0) && (l_tscore[i] - l_gscore[i] > 0))
                    l_isfirst[i] = true;

                if ((maxscore > 0) && (l_tscore[i] >= maxscore))
                    l_ismax[i] = true;
            }
            for (int i = 0; i < m_model.placeCount(); i++)
            {
                Common.Place.VELDETOGamePlace place = m_model.placeAt(i);

                // For example, m_scoreGame 30 and m_scoreOrder 10 add 10 with "min" and 30, plus
                // "max" if 30 is the highest game score.
                result.add(place.m_user.m_user, l_tscore[place.m_id] - l_gscore[place.m_id], l_isfirst[place.m_id] ? "min" : "", l_tscore[place.m_id], l_ismax[place.m_id] ? "max" : "");
            }

            return result;
        }

        /// <summary>
        /// When this client's own place runs out of game time, it calls gameDrop. For another place
        /// it stores the id in m_exiter and starts a "playerDrop" vote whose callback calls
        /// onPlayerDrop; if m_responsibles is null, nothing happens.
        /// </summary>
        protected override void onGameTimeIsUpForPlace(VELDETOPlace place)
        {
            if (place.m_id == m_myPlace)
                gameDrop();
            else if (m_responsibles != null)
            {
                m_exiter = place.m_id;
                Action<object> callb = o =>
                {
                    onPlayerDrop();
                };
                LGCallback cb = LGCallback.lgCallback(this, callb);
                m_responsibles.reaction = cb;
                m_responsibles.subject = "playerDrop";
                m_responsibles.vote();
            }
        }
    }
}
