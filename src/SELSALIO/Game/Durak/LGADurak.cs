using System;

using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Models;

using SELSALIO.Game.Common.Context;
using SELSALIO.Game.Common.Place;
using SELSALIO.Game.Durak.Convention;

namespace SELSALIO.Game.Durak
{
    /// <summary>
    /// Durak client game. Peers run VELDETODurak on the same packets and check each other's
    /// shuffle, timers and results. The game goes Idle, Connected (begun, deck not dealt), Play
    /// (dealt) and AfterEnd (last pass made, result being verified).
    /// </summary>
    public class LGADurak : LGGameDistributedBase
    {
        public enum LGADurakState
        {
            LGADurakStateIdle = 0,
            LGADurakStateConnected = 1,
            LGADurakStatePlay = 2,
            LGADurakStateAfterEnd = 3
        }

        public LGADurakState m_state = LGADurakState.LGADurakStateIdle;

        protected override bool onCreate()
        {
            // A view or model left from an earlier create is destroyed first.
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
            m_model = new VELDETODurak();
            m_view = (window as EVRONIAGameWindow).LoadGameView();
            return base.onCreate();
        }

        protected sealed override SELSALIO.Game.Common.Convention.VELDETOGameConvention onConventionReceive(LGData data)
        {
            VELDETODurakConvention convention = new VELDETODurakConvention(gameHandle());
            convention.loadConvention(data);
            return convention;
        }

        protected sealed override VELDETOGameContext onContextReceive(LGData data)
        {
            return new VELDETOGameContext();
        }

        /// <summary>
        /// The rules go into the model before the base loads any saved game from the table data.
        /// </summary>
        protected sealed override void onAnalyseTableData(LGData data)
        {
            VELDETODurak durak = m_model as VELDETODurak;
            VELDETODurakConvention convention = m_convention as VELDETODurakConvention;

            durak.gameTypeSet(convention.m_gameType);
            durak.teamsSet(convention.m_teamplay);
            durak.prioritySet(convention.m_priority);
            durak.addnearonlySet(convention.m_addnearonly);
            durak.quickSet(convention.m_quick);

            foreach (VELDETOGamePlace place in m_model.m_places)
            {
                place.m_place.m_turnTime = m_convention.m_timeTurn;
                place.m_place.m_gameTime = m_convention.m_timeGame;
                place.m_place.m_currentTurnTime = m_convention.m_timeTurn;
                place.m_place.m_currentGameTime = m_convention.m_timeGame;
                gameSetUpTurnTimerAndGameTimer(m_convention.m_timeTurn, m_convention.m_timeGame, place.m_place);
                if (place.m_view != null)
                    place.m_view.update();
            }
            base.onAnalyseTableData(data);
        }

        /// <summary>
        /// Place 1 asks the server for the deck; the others shuffle only through the responsibles
        /// vote, in case place 1 does not. A game already dealt, e.g. after a reconnect, is left.
        /// </summary>
        protected sealed override void onGameBegin(LGError error, LGData data)
        {
            if (error != null)
                return;
            if (m_state == LGADurakState.LGADurakStatePlay)
                return;
            m_state = LGADurakState.LGADurakStateConnected;
            if (m_myPlace == 1)
            {
                doShuffle();
                return;
            }
            if (m_responsibles != null)
            {
                Action<object> callb = o =>
                {
                    doShuffle();
                };
                m_responsibles.reaction = LGCallback.lgCallback(this, callb);
                m_responsibles.subject = "shuffle";
                m_responsibles.vote();
            }
        }

        /// <summary>
        /// Asks for a shuffle of the table's deck: 24, 52 or 36 cards as VELDETODurak builds it.
        /// </summary>
        public void doShuffle()
        {
            int deck = (m_convention as VELDETODurakConvention).m_deck;
            gameShuffle(deck == 2 ? 24 : (deck == 3 ? 52 : 36));
        }

        protected sealed override VELDETOGameContext onReceive(LGError error, LGData data)
        {
            if (error != null || data == null)
                return null;

            if (data.name() == "ShuffleDeck")
            {
                // A dealt deck from a peer ends any pending shuffle vote.
                if (m_responsibles != null)
                    m_responsibles.closeVoting();
            }
            else if (data.name() == "TimerAsk")
            {
                // A peer that recovered asks for the clocks; seated players in a dealt game answer.
                if (data.attrInt("id") == m_myId)
                    return null;
                if (m_state < LGADurakState.LGADurakStatePlay)
                    return null;
                if (m_joinType == 1)
                    gameSendAll(timers());
            }
            else if (data.name() == "TimerSet")
            {
                if (m_state != LGADurakState.LGADurakStatePlay)
                    return null;
                for (int i = 0; i < data.nodeCount(); i++)
                    timerSet(data.node(i));
            }

            return null;
        }

        /// <summary>
        /// One "timer" node per place: game time left, turn time left (full when stopped, 0 when a
        /// clock ran out) and whether the place's clock runs.
        /// </summary>
        private LGData timers()
        {
            LGData timers = LGData.lgData("TimerSet");
            foreach (VELDETOGamePlace p in m_model.m_places)
            {
                VELDETOPlace place = p.m_place;
                int gt = gameCurrentGameTimeForPlace(place);
                int tt = gameCurrentTurnTimeForPlace(place);
                bool stopped = !place.m_running && gt > 0;
                LGData tm = LGData.lgData("timer");
                tm.attrAddInt("place", p.m_id);
                tm.attrAddInt("gt", gt);
                tm.attrAddInt("tt", stopped ? m_convention.m_timeTurn : ((tt > 0 && gt > 0) ? tt : 0));
                tm.attrAddInt("state", stopped ? 0 : 1);
                timers.nodeAdd(tm);
            }
            return timers;
        }

        private void timerSet(LGData tm)
        {
            VELDETOGamePlace pl = m_model.placeById(tm.attrInt("place"));
            if (pl == null)
                return;

            // A running clock lights the place green; a stopped one leaves it white.
            if (tm.attrInt("state") > 0)
            {
                pl.m_state = VELDETOGamePlace.VELDETOGamePlaceState.VELDETOGamePlaceStateActive;
                pl.m_light = VELDETOGamePlace.VELDETOGamePlaceLight.VELDETOGamePlaceLightGreen;
                gameStartTimerForPlace(pl.m_place);
            }
            else
            {
                pl.m_state = VELDETOGamePlace.VELDETOGamePlaceState.VELDETOGamePlaceStateLight;
                pl.m_light = VELDETOGamePlace.VELDETOGamePlaceLight.VELDETOGamePlaceLightWhite;
                gameStopTimerForPlace(pl.m_place);
            }
            gameSetUpCurrentTurnTimerAndGameTimer(tm.attrInt("tt"), tm.attrInt("gt"), pl.m_place);

            if (pl.m_view != null)
                pl.m_view.update();
        }

        /// <summary>
        /// Takes the state and this client's miss flag from the saved game. VELDETODurak restores
        /// the cards and asks the peers for the clocks.
        /// </summary>
        protected sealed override void onLoadRecoverData(LGError error, LGData data)
        {
            LGData recoverData = data == null ? null : data.node("RecoverData");
            if (recoverData == null)
                return;
            m_state = (LGADurakState)recoverData.attrInt("state");
            if (m_state <= LGADurakState.LGADurakStateConnected)
                return;
            for (int i = 0; i < recoverData.nodeCount(); i++)
            {
                LGData player = recoverData.node(i);
                if (player.name() == "player" && player.attrInt("place") != 0 && player.attrInt("place") == m_myPlace)
                    m_misser = player.attrInt("misser") != 0;
            }
        }

        /// <summary>
        /// True when every claimed win is the win this client counts for that user.
        /// </summary>
        private bool checkWins(LGData data)
        {
            for (int i = 0; i < data.nodeCount(); i++)
            {
                LGData p = data.node(i);
                int win = m_model.getWinForPlace(m_model.placeByUserId(p.attrInt("id")));
                if (p.attrInt("win") != win)
                {
                    m_model.printPlacesAndUserIds();
                    logMsg("User " + p.attrInt("id").ToString() + " wants " + p.attrInt("win").ToString() + " instead of " + win.ToString());
                    return false;
                }
            }
            return true;
        }

        protected override bool onVerifyFinishRequest(LGData data)
        {
            if (m_responsibles != null)
                m_responsibles.closeVoting();
            if (m_state != LGADurakState.LGADurakStateAfterEnd)
            {
                logMsg("Game is not yet over");
                return false;
            }
            return checkWins(data);
        }

        /// <summary>
        /// A player who finished leaves early with the win this client counts for that place.
        /// </summary>
        protected override bool onVerifyMissRequest(LGData data)
        {
            VELDETOGamePlace place = m_model.placeByUserId(data.attrInt("id"));
            if (place == null || place.m_scoreGame <= 0)
                return false;
            return data.attrInt("win") == m_model.getWinForPlace(place);
        }

        /// <summary>
        /// The surrender is checked against the ranks the model gives between its before and after
        /// surrender hooks.
        /// </summary>
        protected override bool onVerifySurrenderRequest(LGData data)
        {
            VELDETOGamePlace p = m_model.placeById(data.attrInt("surrender"));
            if (p == null)
                return false;
            m_model.onSendSurrenderBefore(p);
            bool result = checkWins(data);
            m_model.onSendSurrenderAfter(p);
            return result;
        }

        protected override bool onVerifyDrawRequest(LGData data)
        {
            return true;
        }

        protected override bool onVerifyPlayerDropRequest(LGData data)
        {
            return true;
        }

        protected override bool onVerifyPlaceDropRequest(int data)
        {
            return true;
        }

        protected override bool onIsResponsible()
        {
            return m_myPlace == (m_model as VELDETODurak).current();
        }

        protected override bool onIsRoundRun()
        {
            return m_state == LGADurakState.LGADurakStatePlay;
        }

        protected override void onGameTimeIsUpForPlace(VELDETOPlace place)
        {
            // Out of game time: this client drops itself; for a peer a playerDrop vote starts.
            if (place.m_id == m_myPlace)
                gameDrop();
            else if (m_responsibles != null)
            {
                m_exiter = place.m_id;
                Action<object> callb = o =>
                {
                    onPlayerDrop();
                };
                m_responsibles.reaction = LGCallback.lgCallback(this, callb);
                m_responsibles.subject = "playerDrop";
                m_responsibles.vote();
            }
        }
    }
}
