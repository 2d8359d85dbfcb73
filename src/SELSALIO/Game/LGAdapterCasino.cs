/*
 * Connects one game object to the server protocol for a single casino table through two
 * string-keyed state machines: one tracks handshake and round progress, the other the local user's
 * role (waiter, creator, chooser, player, watcher). createGame or wakeGame starts a 250 ms tick
 * and adds the client-ready state, whose action sends client_ready. Each server reply advances the
 * machines, and receiveMsgContext subscribes to the table's push commands, which update the table
 * model and are forwarded to the game. Requests from the game are accepted only in the states
 * their checks require. destroy tells the game which role it leaves, then clears every field.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Modules.Session;
using SELSALIO.Models;
using SELSALIO.Config;

namespace SELSALIO.Game
{
    /// <summary>
    /// One instance serves one table. Its fields are meaningful between createGame (or
    /// emulateCreationGame) and destroy, which sets them all back to null or zero.
    /// </summary>
    public class LGAdapterCasino : LGObject, ILGAdapter, ILGAdapterCommon, ILGAdapterCasinoCentralized
    {
        /// <summary>
        /// Shared by every instance: it holds the time of the last timer tick, and createGame,
        /// wakeGame and onTimer overwrite it. Each adapter measures its tick interval against its
        /// own m_time.
        /// </summary>
        public static long g_ctime = 0;
        /// <summary>
        /// Time of this adapter's previous tick. onTimer subtracts it from the current time to get
        /// the elapsed amount charged to running places.
        /// </summary>
        private long m_time;
    
        /// <summary>
        /// The game built by LGGames.createGame from the table handle. It is null before creation
        /// and after destroy, and every receiveMsg handler tests for that null before acting.
        /// </summary>
        protected LGAGame m_game;
        /// <summary>
        /// Server-assigned game id, read from the client_ready reply; 0 until then and after
        /// destroy.
        /// </summary>
        protected int m_gameId;
        protected VELDETOTable m_table;
        protected ILGVGameWindow m_view;
        /// <summary>
        /// Protocol progress. Its states and actions are registered in createStateLibrary, and
        /// destroy sets it to null, which isDestroyed treats as destroyed.
        /// </summary>
        private LGStateMachine m_adapterMachine;
        /// <summary>
        /// The local user's role at the table, registered alongside the adapter machine in
        /// createStateLibrary.
        /// </summary>
        private LGStateMachine m_connectionMachine;
        /// <summary>
        /// Holds the intention from the client_ready reply, then the game's narrower choice from
        /// gameIntention. It is reset to 0 once a role is taken, and 0 matches none of the
        /// intention constants.
        /// </summary>
        protected int m_intention;
        /// <summary>
        /// The local user's id from the client_ready reply. It is used to find the user's own place
        /// and to keep the user's own table events from being passed back to the game.
        /// </summary>
        protected int m_selfId;
    
        /// <summary>
        /// The parameterless constructor leaves both state machines null, so createGame and
        /// emulateCreationGame on such an instance return true without creating anything.
        /// </summary>
        public LGAdapterCasino()
        {
        }
    
        /// <summary>
        /// Both machines start empty; their states are registered only later by createStateLibrary.
        /// handle is used only for the log line.
        /// </summary>
        public LGAdapterCasino(string handle) : base()
        {
            logMsg("LGAdapterCasino for handle " + handle);
            m_game = null;
            m_gameId = 0;
            m_table = null;
            m_view = null;
            m_adapterMachine = new LGStateMachine("Adapter StateMachine");
            m_connectionMachine = new LGStateMachine("Connection StateMachine");
            m_intention = 0;
            m_selfId = 0;
        }
    
        /// <summary>
        /// Creates the game for the table's handle and starts the handshake. Returns false when the
        /// handle is not an included game or no game can be built. Returns true without doing
        /// anything when either state machine is null, as after destroy.
        /// </summary>
        public bool createGame(VELDETOTable table, ILGVGameWindow view)
        {
            logMsg("<color=green><b>createGame</b></color>");
    
            if (m_adapterMachine == null)
                return true;
            if (m_connectionMachine == null)
                return true;
            // table must be non-null; the handle check runs before any field is changed.
            if (!LGConfig.isIncludedGame(table.m_handle)) 
                return false;
    
            m_game = LGGames.createGame(table.m_handle);
            if (m_game == null)
                return false;
            m_game.rootView(view);
    
            // Drops subscriptions and schedules left from an earlier game on this instance before
            // new ones are made.
            eventUnsignAll();
            eventUnscheduleAll();
            // m_table is set before createStateLibrary and clearAllTimers. clearAllTimers does
            // nothing while m_table is null, and the request actions build their paths from
            // m_table.m_path.
            m_table = table;
            m_view = view;
            createStateLibrary();
            clearAllTimers();
    
            eventSign("adapter_game_timer", onTimer);
            // Ticks every 250 ms after an initial delay of 0. onTimer relies on m_time being set
            // right after this, so the first dt is measured from creation.
            eventSchedule("adapter_game_timer", 0, 250, 250, this);
            m_time = g_ctime = LGCommon.now();
            
            m_game.rootCreate(this);
    
            // The client-ready state carries sendClientReady as its action. Adding it last, after
            // rootCreate, is what starts the handshake.
            m_adapterMachine.addState(state_adapter_client_ready);
            return true;
        }
    
        /// <summary>
        /// Puts a created game to sleep. It drops every subscription and schedule, including the
        /// table push commands signed in receiveMsgContext, and resets both machines to their
        /// default states. If the game was never created it only logs and returns.
        /// </summary>
        public void sleepGame()
        {
            logMsg("<color=green><b>sleepGame</b></color>");
    
            eventUnsignAll();
            eventUnscheduleAll();
    
            if (m_adapterMachine.checkState(state_adapter_default))
            {
                logMsg("<color=green><b>sleepGame</b></color> <color=red><b>Uncreated game!</b></color>");
                return;
            }
            if ((m_table == null) || (m_game == null))
            {
                logMsg("<color=green><b>sleepGame</b></color> <color=red><b>Uncreated game!</b></color>");
                return;
            }
    
            // wakeGame does not call createStateLibrary again, so it depends on the library
            // registered for this game still being in place after this restart.
            m_adapterMachine.restartMachine();
            m_adapterMachine.startState(state_adapter_default);
            m_connectionMachine.restartMachine();
            m_connectionMachine.startState(state_user_default);
            clearAllTimers();
    
            m_game.rootSleep();
        }
    
        /// <summary>
        /// Resumes a slept game by restarting the tick and re-adding the client-ready state. The
        /// whole handshake then runs again, including context and the push-command subscriptions.
        /// </summary>
        public bool wakeGame()
        {
            logMsg("<color=green><b>wakeGame</b></color>");
    
            if ((m_table == null) || (m_game == null))
            {
                logMsg("<color=green><b>wakeGame</b></color> <color=red><b>Uncreated game!</b></color>");
                // An uncreated game is marked dropped, so later calls that test for the drop state
                // ignore it.
                m_adapterMachine.goToState(state_adapter_game_drop);
                return false;
            }
    
            eventSign("adapter_game_timer", onTimer);
            eventSchedule("adapter_game_timer", 0, 250, 250, this);
            m_time = g_ctime = LGCommon.now();
            
            m_game.rootCreate(this);
    
            m_adapterMachine.addState(state_adapter_client_ready);
            return true;
        }
    
        /// <summary>
        /// Forwards a hardware button press to the game, if one exists.
        /// </summary>
        public void hardButtonPress()
        {
            if (m_game != null)
                m_game.rootHardButton();
        }
    
        /// <summary>
        /// Sets up a game as createGame does, but with no tick and no client_ready request. It
        /// assumes the default place-select intention, makes the user a waiter and moves straight
        /// to the creator state, whose action creatorEnter hands the table to the game. The early
        /// exits return the same values as createGame's.
        /// </summary>
        public bool emulateCreationGame(VELDETOTable table, ILGVGameWindow view)
        {
            logMsg("<color=green><b>emulateCreationGame</b></color>");
    
            if (m_adapterMachine == null)
                return true;
            if (m_connectionMachine == null)
                return true;
            if (!LGConfig.isIncludedGame(table.m_handle))
                return false;
    
            m_game = LGGames.createGame(table.m_handle);
            if (m_game == null)
                return false;
            m_game.rootView(view);
    
            eventUnsignAll();
            eventUnscheduleAll();
            m_table = table;
            m_view = view;
            createStateLibrary();
            clearAllTimers();
    
            m_game.rootCreate(this);
    
            m_intention = playerPlaceDefaultSelectIntention;
            m_connectionMachine.goToState(state_user_waiter);
            m_adapterMachine.goToState(state_adapter_creator);
            return true;
        }
    
        /// <summary>
        /// True once a game object exists; destroy makes it false again.
        /// </summary>
        public bool isCreated()
        {
            return (m_game != null);
        }
    
        public void showGame()
        {
            if (m_game != null)
            {
                logMsg("<color=green><b>showGame</b></color>");
                m_game.rootShow();
            }
        }
    
        public void hideGame()
        {
            if (m_game != null)
            {
                logMsg("<color=green><b>hideGame</b></color>");
                m_game.rootHide();
            }
        }
    
        /// <summary>
        /// Tears the game down once. A later call finds the machine null or in the drop state and
        /// returns. The drop state is entered before the game is told anything, so adapter calls
        /// that test for it ignore anything the game sends during the leave notifications below.
        /// </summary>
        public void destroy(bool down)
        {
            if (m_adapterMachine == null)
                return;
            if (m_adapterMachine.checkState(state_adapter_game_drop))
                return;
            logMsg("<color=green><b>destroy</b></color>");

            clearAllTimers();
            eventUnsignAll();
            eventUnscheduleAll();
            m_adapterMachine.goToState(state_adapter_game_drop);

            if (m_game == null)
                return;
    
            // Picks which leave the game hears from the user's role. A waiter who was creator gets
            // creator-leave, and the creator state is removed. A waiter who is choosing a place
            // and is not a non-creator gets waiter-leave. Otherwise the player or watcher gets its
            // own leave. A waiter matching none of these gets no leave call before rootDestroy.
            if (m_connectionMachine.findState(state_user_waiter))
            {
                if (m_connectionMachine.delState(state_user_creator_enter))
                {
                    m_game.rootCreatorLeave(null);
                }else if (!m_connectionMachine.findState(state_user_non_creator_enter)
                        && m_connectionMachine.findState(state_user_chooser_enter))
                {
                    m_game.rootWaiterLeave(null);
                }
            }else if (m_connectionMachine.checkState(state_user_player_enter))
            {
                m_game.rootPlayerLeave(null);
            }else if (m_connectionMachine.checkState(state_user_watcher_enter))
            {
                m_game.rootWatcherLeave(null);
            }
            
            // down is passed to the game unchanged; gameDrop passes false.
            m_game.rootDestroy(down);
        
            // Clearing the machines makes isDestroyed true and makes createGame return true
            // without building anything on this instance.
            m_game = null;
            m_gameId = 0;
            m_table = null;
            m_view = null;
            m_adapterMachine = null;
            m_connectionMachine = null;
            m_intention = 0;
            m_selfId = 0;
        }
    
        public bool isDestroyed()
        {
            return (m_adapterMachine == null) || m_adapterMachine.checkState(state_adapter_game_drop);
        }
    
        /// <summary>
        /// Resets every place's timers; does nothing before a table is assigned.
        /// </summary>
        private void clearAllTimers()
        {
            if (m_table == null)
                return;
            foreach (VELDETOPlace place in m_table.m_places)
                place.clearAllTimers();
        }
    
        private void clearCurrentTimers()
        {
            if (m_table == null)
                return;
            foreach (VELDETOPlace place in m_table.m_places)
                place.clearCurrentTimers();
        }

        /// <summary>
        /// The state names are the keys used with both machines. The adapter set describes protocol
        /// progress and the user set describes the role.
        /// </summary>
        private static string state_adapter_default = "state_adapter_default";
        private static string state_adapter_game_loaded = "state_adapter_game_loaded";
        private static string state_adapter_client_ready = "state_adapter_client_ready";
        private static string state_adapter_intention = "state_adapter_intention";
        private static string state_adapter_there_is_no_convention = "state_adapter_there_is_no_convention";
        private static string state_adapter_creator = "state_adapter_creator";
        private static string state_adapter_apply_convention = "state_adapter_apply_convention";
        private static string state_adapter_convention_has_already_been_applied = "state_adapter_convention_has_already_been_applied";
        private static string state_adapter_non_creator = "state_adapter_non_creator";
        private static string state_adapter_context = "state_adapter_context";
        private static string state_adapter_waiter_to_player = "state_adapter_waiter_to_player";
        private static string state_adapter_waiter_to_watcher = "state_adapter_waiter_to_watcher";
        private static string state_adapter_watcher_to_player = "state_adapter_watcher_to_player";
        private static string state_adapter_player_to_watcher = "state_adapter_player_to_watcher";
        private static string state_adapter_game_ready = "state_adapter_game_ready";
        private static string state_adapter_game_run = "state_adapter_game_run";
        private static string state_adapter_turn_offer = "state_adapter_turn_offer";
        private static string state_adapter_turn_make = "state_adapter_turn_make";
        private static string state_adapter_place_join = "state_adapter_place_join";
        private static string state_adapter_place_leave = "state_adapter_place_leave";
        private static string state_adapter_game_drop = "state_adapter_game_drop";
        private static string state_adapter_error = "state_adapter_error";
    
        private static string state_user_default = "state_user_default";
        private static string state_user_waiter = "state_user_waiter";
        private static string state_user_creator_enter = "state_user_creator_enter";
        private static string state_user_creator_leave = "state_user_creator_leave";
        private static string state_user_non_creator_enter = "state_user_non_creator_enter";
        private static string state_user_non_creator_leave = "state_user_non_creator_leave";
        private static string state_user_chooser_enter = "state_user_chooser_enter";
        private static string state_user_chooser_leave = "state_user_chooser_leave";
        private static string state_user_player_enter = "state_user_player_enter";
        private static string state_user_player_leave = "state_user_player_leave";
        private static string state_user_watcher_enter = "state_user_watcher_enter";
        private static string state_user_watcher_leave = "state_user_watcher_leave";
    
        /// <summary>
        /// Intention codes. The server sends 1 or 2. The game may answer with 1, 3 or 2, and
        /// gameIntention derives 4 when the table names a place to play on. Default-select and
        /// player-server share the value 1, as do watcher and watcher-server, so accepting either
        /// plain choice leaves m_intention unchanged.
        /// </summary>
        private static int playerServerIntention = 1;
        private static int watcherServerIntention = 2;
        private static int playerPlaceDefaultSelectIntention = 1;
        private static int playerPlaceAutoSelectIntention = 3;
        private static int playerPlaceReservedSelectIntention = 4;
        private static int watcherIntention = 2;
    
        /// <summary>
        /// Rebuilds both machines' state libraries from scratch and starts them at their default
        /// states. Each action is wrapped with LGCallback and receives the object the state is
        /// entered with. That is why the seat actions cast it to int and the request actions cast
        /// it to LGData.
        /// </summary>
        private void createStateLibrary()
        {
            m_adapterMachine.clear();
            Action<object> actClientReady = null;
    
            LGStableState stateAdapterDefault = m_adapterMachine.addStableStateToLibrary(state_adapter_default);
            LGStableState stateAdapterGameLoaded = m_adapterMachine.addStableStateToLibrary(state_adapter_game_loaded);
            actClientReady = (object o) => {
                sendClientReady();
            };
            // The states given the extra argument 2 are client ready, intention, apply convention,
            // context, the four role changes and game ready. They are exactly the states that a
            // reply handler or gameIntention later advances with doStepForState.
            LGStableState stateAdapterClientReady = m_adapterMachine.addStableStateToLibrary(state_adapter_client_ready,
                    LGCallback.lgCallback(this, actClientReady), 2);
            LGStableState stateAdapterIntention = m_adapterMachine.addStableStateToLibrary(state_adapter_intention, 2);
            LGStableState stateAdapterThereIsNoConvention = m_adapterMachine.addStableStateToLibrary(
                    state_adapter_there_is_no_convention);
            Action<object> actCreatorEnter = (object o) => {
                creatorEnter();
            };
            LGStableState stateAdapterCreator = m_adapterMachine.addStableStateToLibrary(state_adapter_creator,
                    LGCallback.lgCallback(this, actCreatorEnter));
            // The creator state is registered against default, loaded, client-ready, intention and
            // no-convention. The non-creator state below uses the same list with
            // convention-already-applied in place of no-convention. The convention in the
            // client_ready reply is therefore the only thing that differs between the two entries.
            List<LGStableState> adapterMachineClearState1 = new List<LGStableState>(){stateAdapterDefault, stateAdapterGameLoaded, stateAdapterClientReady,
                stateAdapterIntention, stateAdapterThereIsNoConvention};
            m_adapterMachine.addUnstableStateToLibrary(adapterMachineClearState1, stateAdapterCreator);
    
            Action<object> actApplyConvention = (object o) => {
                sendApplyConvention(o as LGData);
            };
            m_adapterMachine.addStableStateToLibrary(state_adapter_apply_convention, 
                    LGCallback.lgCallback(this, actApplyConvention), 2);
            LGStableState stateAdapterConventionHasAlreadyBeenApplied = m_adapterMachine.addStableStateToLibrary(
                    state_adapter_convention_has_already_been_applied);
    
            Action<object> actNonCreatorEnter = (object o) => {
                nonCreatorEnter();
            };
            LGStableState stateAdapterNonCreator = m_adapterMachine.addStableStateToLibrary(state_adapter_non_creator,
                    LGCallback.lgCallback(this, actNonCreatorEnter));
            List<LGStableState> adapterMachineClearState2 = new List<LGStableState>(){stateAdapterDefault, stateAdapterGameLoaded, stateAdapterClientReady,
                stateAdapterIntention, stateAdapterConventionHasAlreadyBeenApplied};
            m_adapterMachine.addUnstableStateToLibrary(adapterMachineClearState2, stateAdapterNonCreator);
    
            Action<object> actContext = (object o) => {
                sendContext();
            };
            m_adapterMachine.addStableStateToLibrary(state_adapter_context, 
                    LGCallback.lgCallback(this, actContext), 2);
    
            Action<object> actWaiterToPlayer = (object o) => {
                sendWaiterToPlayer((int)o);
            };
            m_adapterMachine.addStableStateToLibrary(state_adapter_waiter_to_player, 
                    LGCallback.lgCallback(this, actWaiterToPlayer), 2);
    
            Action<object> actWaiterToWatcher = (object o) => {
                sendWaiterToWatcher();
            };
            m_adapterMachine.addStableStateToLibrary(state_adapter_waiter_to_watcher, 
                    LGCallback.lgCallback(this, actWaiterToWatcher), 2);
    
            Action<object> actWatcherToPlayer = (object o) => {
                sendWatcherToPlayer((int)o);
            };
            m_adapterMachine.addStableStateToLibrary(state_adapter_watcher_to_player, 
                    LGCallback.lgCallback(this, actWatcherToPlayer), 2);
    
            Action<object> actPlayerToWatcher = (object o) => {
                sendPlayerToWatcher();
            };
            m_adapterMachine.addStableStateToLibrary(state_adapter_player_to_watcher, 
                    LGCallback.lgCallback(this, actPlayerToWatcher), 2);
    
            Action<object> actGameReady = (object o) => {
                sendGameReady();
            };
            m_adapterMachine.addStableStateToLibrary(state_adapter_game_ready, 
                    LGCallback.lgCallback(this, actGameReady), 2);
    
            // Run and turn-offer carry no action. The push handlers set and remove them, and
            // onTimer, isGameRun and the game's turn and place calls test them.
            m_adapterMachine.addStableStateToLibrary(state_adapter_game_run);
            m_adapterMachine.addStableStateToLibrary(state_adapter_turn_offer);
    
            Action<object> actTurnMake = (object o) => {
                sendTurnMake(o as LGData);
            };
            // Turn make, place join and place leave are registered without the extra argument. The
            // game methods add and then delete them in one call, and no reply handler advances
            // them.
            m_adapterMachine.addStableStateToLibrary(state_adapter_turn_make, 
                    LGCallback.lgCallback(this, actTurnMake));
    
            Action<object> actPlaceJoin = (object o) => {
                sendPlaceJoin(o as LGData);
            };
            m_adapterMachine.addStableStateToLibrary(state_adapter_place_join, 
                    LGCallback.lgCallback(this, actPlaceJoin));
    
            Action<object> actPlaceLeave = (object o) => {
                sendPlaceLeave(o as LGData);
            };
            m_adapterMachine.addStableStateToLibrary(state_adapter_place_leave, 
                    LGCallback.lgCallback(this, actPlaceLeave));
    
            m_adapterMachine.addStableStateToLibrary(state_adapter_game_drop);
            m_adapterMachine.addStableStateToLibrary(state_adapter_error);
    
            // The user-role states carry no actions; the reply and push handlers change the role
            // directly.
            m_connectionMachine.clear();
    
            m_connectionMachine.addStableStateToLibrary(state_user_default);
            m_connectionMachine.addStableStateToLibrary(state_user_waiter);
            m_connectionMachine.addStableStateToLibrary(state_user_creator_enter);
            m_connectionMachine.addStableStateToLibrary(state_user_creator_leave);
            m_connectionMachine.addStableStateToLibrary(state_user_non_creator_enter);
            m_connectionMachine.addStableStateToLibrary(state_user_non_creator_leave);
            m_connectionMachine.addStableStateToLibrary(state_user_chooser_enter);
            m_connectionMachine.addStableStateToLibrary(state_user_chooser_leave);
            m_connectionMachine.addStableStateToLibrary(state_user_player_enter);
            m_connectionMachine.addStableStateToLibrary(state_user_player_leave);
            m_connectionMachine.addStableStateToLibrary(state_user_watcher_enter);
            m_connectionMachine.addStableStateToLibrary(state_user_watcher_leave);
    
            m_adapterMachine.startState(state_adapter_default);
            m_connectionMachine.startState(state_user_default);
        }
    
        /// <summary>
        /// Reads m_table directly, so it is only valid while a table is set.
        /// </summary>
        public string handle()
        {
            return m_table.m_handle;
        }
    
        public int roomId()
        {
            if (m_table == null)
                return 0;
            return m_table.m_room;
        }
    
        public int tableId()
        {
            if (m_table == null)
                return 0;
            return m_table.m_id;
        }
    
        public int gameId()
        {
            return m_gameId;
        }
    
        public int gameBet()
        {
            if (m_table == null)
                return 0;
            return m_table.m_bet;
        }
    
        public int gameFee()
        {
            if (m_table == null)
                return 0;
            return m_table.m_fee;
        }
    
        /// <summary>
        /// Reports whether the round is running, unless the adapter has been dropped.
        /// </summary>
        public bool isGameRun()
        {
            if (m_adapterMachine.checkState(state_adapter_game_drop))
                return false;
            return m_adapterMachine.findState(state_adapter_game_run);
        }
    
        /// <summary>
        /// Uses the same test as isGameRun.
        /// </summary>
        public bool isRoundRun()
        {
            if (m_adapterMachine.checkState(state_adapter_game_drop))
                return false;
            return m_adapterMachine.findState(state_adapter_game_run);
        }
    
        public VELDETOPlace place(int pid)
        {
            return m_table.placeById(pid);
        }
    
        public int placeCount()
        {
            return m_table.m_places.Count;
        }
    
        public int placeOccupiedCount()
        {
            return m_table.m_placeOccupied;
        }
    
        public int placeFreeCount()
        {
            return m_table.m_placeFree;
        }
    
        /// <summary>
        /// Accepted only while the default state is present. The loaded state it adds is one of the
        /// states both the creator and non-creator entries are registered against.
        /// </summary>
        public void gameLoaded()
        {
            if (!m_adapterMachine.findState(state_adapter_default))
                return;
    
            logMsg("<color=green><b>gameLoaded</b></color>");
            m_adapterMachine.addState(state_adapter_game_loaded);
        }
    
        /// <summary>
        /// Checks the game's choice against the server's intention and records it. It is ignored
        /// unless the intention state is present and the user is a waiter. Example: the server sent
        /// 1 and the game picks 3; m_intention becomes 3, or 4 if m_wantToPlayOnPlace is not -1. A
        /// watcher choice of 2 is valid only when the server sent 2. A mismatch only logs and
        /// leaves the intention state unstepped.
        /// </summary>
        public void gameIntention(int intention)
        {
            if (!m_adapterMachine.findState(state_adapter_intention))
                return;
            if (!m_connectionMachine.findState(state_user_waiter))
                return;
    
            if (intention == playerPlaceDefaultSelectIntention)
            {
                if (m_intention != playerServerIntention)
                {
                    logMsg("gameIntention invalid intention!");
                    return;
                }
                m_intention = playerPlaceDefaultSelectIntention;
            }
            else if (intention == playerPlaceAutoSelectIntention)
            {
                if (m_intention != playerServerIntention)
                {
                    logMsg("gameIntention invalid intention!");
                    return;
                }
                m_intention = playerPlaceAutoSelectIntention;
                if (m_table.m_wantToPlayOnPlace != -1)
                {
                    m_intention = playerPlaceReservedSelectIntention;
                }
            }
            else if (intention == watcherIntention)
            {
                if (m_intention != watcherServerIntention)
                {
                    logMsg("gameIntention invalid intention!");
                    return;
                }
                m_intention = watcherIntention;
            }
            else
            {
                logMsg("gameIntention invalid intention!");
                return;
            }
    
            // The step runs only after a valid choice is stored, since receiveMsgContext later
            // reads m_intention to decide how the user enters.
            m_adapterMachine.doStepForState(state_adapter_intention);
        }
    
        /// <summary>
        /// Only a creator may apply a convention. The convention object is passed into the
        /// apply-convention state and reaches sendApplyConvention.
        /// </summary>
        public void gameApplyConvention(LGData convention)
        {
            if (!m_adapterMachine.findState(state_adapter_creator))
                return;
    
            m_adapterMachine.goToState(state_adapter_apply_convention, convention);
        }
    
        /// <summary>
        /// A call with no arguments binds to this overload, which forwards -1 as the place.
        /// </summary>
        public void gamePlayerEnterToPlace()
        {
            gamePlayerEnterToPlace(-1);
        }
    
        /// <summary>
        /// Moves the user into a place. A waiter is moved only with a player intention (1, 3 or 4);
        /// a watcher is moved always. Any other role, or a user who is already a player, is
        /// ignored. pid reaches the chosen state's action as the place to request.
        /// </summary>
        public void gamePlayerEnterToPlace(int pid = -1)
        {
            if (m_adapterMachine.checkState(state_adapter_game_drop))
                return;
            if (m_connectionMachine.checkState(state_user_player_enter))
                return;
    
            if (m_connectionMachine.findState(state_user_waiter))
            {
                if ((m_intention == playerPlaceDefaultSelectIntention) 
                        || (m_intention == playerPlaceAutoSelectIntention)
                        || (m_intention == playerPlaceReservedSelectIntention))
                {
                    m_adapterMachine.goToState(state_adapter_waiter_to_player, pid);
                }
            }else if (m_connectionMachine.checkState(state_user_watcher_enter))
            {
                m_adapterMachine.goToState(state_adapter_watcher_to_player, pid);
            }
        }
    
        /// <summary>
        /// Moves the user to watching. A waiter moves only with watcher intention 2 and a player
        /// moves always; a user already watching is ignored.
        /// </summary>
        public void gameWatcherEnter()
        {
            if (m_adapterMachine.checkState(state_adapter_game_drop))
                return;
    
            if (m_connectionMachine.checkState(state_user_watcher_enter))
                return;
    
            if (m_connectionMachine.findState(state_user_waiter))
            {
                if (m_intention == watcherIntention)
                {
                    m_adapterMachine.goToState(state_adapter_waiter_to_watcher);
                }
            }else if (m_connectionMachine.checkState(state_user_player_enter))
            {
                m_adapterMachine.goToState(state_adapter_player_to_watcher);
            }
        }
    
        /// <summary>
        /// Sends a turn only while the round runs, a turn is offered to this user and the user is a
        /// player. A data node not named turn is logged but still sent.
        /// </summary>
        public void gameTurnMake(LGData data)
        {
            if (m_adapterMachine.checkState(state_adapter_game_drop))
                return;
            if (!m_adapterMachine.checkState(state_adapter_game_run))
                return;
            if (!m_adapterMachine.findState(state_adapter_turn_offer))
                return;
            if (!m_connectionMachine.checkState(state_user_player_enter))
                return;
            if (!data.isName("turn"))
            {
                logMsg("gameTurnMake only data with 'turn' name is allowed!");
            }
            // Adding the turn-make state hands data to sendTurnMake. Deleting it at once leaves
            // the state absent after the request is sent.
            m_adapterMachine.addState(state_adapter_turn_make, data);
            m_adapterMachine.delState(state_adapter_turn_make);
        }
    
        /// <summary>
        /// Uses the same checks as gameTurnMake. A node not named place is logged but still sent as
        /// a join request.
        /// </summary>
        public void gamePlaceJoin(LGData data)
        {
            if (m_adapterMachine.checkState(state_adapter_game_drop))
                return;
            if (!m_adapterMachine.checkState(state_adapter_game_run))
                return;
            if (!m_adapterMachine.findState(state_adapter_turn_offer))
                return;
            if (!m_connectionMachine.checkState(state_user_player_enter))
                return;
            if (!data.isName("place"))
            {
                logMsg("gamePlaceJoin only data with 'place' is allowed!");
            }
            m_adapterMachine.addState(state_adapter_place_join, data);
            m_adapterMachine.delState(state_adapter_place_join);
        }
    
        /// <summary>
        /// Uses the same checks as gameTurnMake. A node not named place is logged but still sent as
        /// a leave request.
        /// </summary>
        public void gamePlaceLeave(LGData data)
        {
            if (m_adapterMachine.checkState(state_adapter_game_drop))
                return;
            if (!m_adapterMachine.checkState(state_adapter_game_run))
                return;
            if (!m_adapterMachine.findState(state_adapter_turn_offer))
                return;
            if (!m_connectionMachine.checkState(state_user_player_enter))
                return;
            if (!data.isName("place"))
            {
                logMsg("gamePlaceLeave only data with 'place' is allowed!");
            }
            m_adapterMachine.addState(state_adapter_place_leave, data);
            m_adapterMachine.delState(state_adapter_place_leave);
        }
    
        public void gameTop()
        {
            if (m_adapterMachine.checkState(state_adapter_game_drop))
                return;
            logMsg("gameTop not implemented!");
        }
    
        /// <summary>
        /// Leaving from the game side is a destroy with down set to false.
        /// </summary>
        public void gameDrop()
        {
            destroy(false);
        }
    
        private void onTimer(LGEvent data)
        {
            // The elapsed time is measured and m_time is reset before the drop and run checks.
            // Ticks that return early still move the reference forward, so time spent outside a
            // running game is never charged to a place later. With the 250 ms schedule, dt is
            // normally about 250.
            int dt = (int)(LGCommon.now() - m_time);
            m_time = g_ctime = LGCommon.now();
            if (m_adapterMachine.checkState(state_adapter_game_drop))
                return;
            if (!m_adapterMachine.findState(state_adapter_game_run))
                return;
            
            // Only places with a running timer are charged. The game timer is reduced only on a
            // tick where the turn timer reads 0 after its own reduction. For example, once the
            // turn timer stands at 0, each tick of about 250 is taken from the game timer instead.
            foreach (VELDETOPlace place in m_table.m_places)
            {
                if (place.m_running)
                {
                    place.reduceCurrentTurnTimer(dt);
                    if (place.m_currentTurnTime == 0)
                        place.reduceCurrentGameTimer(dt);
                }
            }
        }
    
        /// <summary>
        /// Returns false for a place that is not in this table's list; List.Contains tests
        /// membership by equality.
        /// </summary>
        public bool gameIsTimerRunningForPlace(VELDETOPlace place)
        {
            if (!m_table.m_places.Contains(place))
                return false;
            return place.m_running;
        }
    
        /// <summary>
        /// -1 marks a place not in this table. Otherwise it returns the remaining turn time as
        /// reduced by onTimer.
        /// </summary>
        public int gameCurrentTurnTimeForPlace(VELDETOPlace place)
        {
            if (!m_table.m_places.Contains(place))
                return -1;
            return place.m_currentTurnTime;
        }

        /// <summary>
        /// -1 marks a place not in this table. Otherwise it returns the remaining game time, which
        /// onTimer reduces once the turn time is used up.
        /// </summary>
        public int gameCurrentGameTimeForPlace(VELDETOPlace place)
        {
            if (!m_table.m_places.Contains(place))
                return -1;
            return place.m_currentGameTime;
        }

        /// <summary>
        /// Decides whether membership changes are passed to the game: only while the user is
        /// choosing a place or is already a player or watcher. While the user is a plain waiter or
        /// creator, the table model is still updated but the game is not told.
        /// </summary>
        private bool gameNotification()
        {
            bool notify = m_connectionMachine.findState(state_user_chooser_enter)
                    || m_connectionMachine.checkState(state_user_player_enter)
                    || m_connectionMachine.checkState(state_user_watcher_enter);
            if (!notify)
                logMsg("gameNotification We will not notify the game about this event!");
            return notify;
        }

        /// <summary>
        /// Sends client_ready with no body. The reply must carry a user node for the handshake to
        /// continue.
        /// </summary>
        private void sendClientReady()
        {
            string p = m_table.m_path + "/client_ready";
            logMsg("<color=green><b>sendClientReady</b></color>");
            LGApplication.app().session().sendServer(p, null, this, receiveMsgClientReady);
        }

        /// <summary>
        /// Handles the client_ready reply. On error it moves to the error state and reports to the
        /// game. With no user node it returns silently and the handshake stays where it was.
        /// Otherwise it reads the game id, own id and server intention, makes the user a waiter,
        /// adds the intention state and passes the intention to the game.
        /// </summary>
        private void receiveMsgClientReady(LGEvent e)
        {
            if (m_game == null)
                return;
            LGSessionRequest r = e.m_data as LGSessionRequest;
            logMsg("<color=green><b>receiveMsgClientReady</b></color> " + r.msg().toPrettyString());
            if (r.isError())
            {
                logMsg("<color=red><b>receiveMsgClientReady</b></color> ERROR - " + r.error().ToString());
                m_adapterMachine.goToState(state_adapter_error);
                m_game.rootError(new LGError(r.error()));
                return;
            }
            LGData u = r.msg().node("user");
            if (u == null)
                return;
    
            m_adapterMachine.doStepForState(state_adapter_client_ready);
    
            m_gameId = u.attrInt("game_id");
            m_selfId = u.attrInt("id");
            m_intention = u.attrInt("intention");
            m_connectionMachine.goToState(state_user_waiter);
            m_adapterMachine.addState(state_adapter_intention);
            m_game.rootIntention(m_intention);
    
            // These two states are the only difference between the lists the creator and
            // non-creator states are registered against. A returned convention is also stored on
            // the table here.
            LGData c = r.msg().node("convention");
            if (c != null)
            {
                m_table.m_convention.m_xml = c;
                m_adapterMachine.addState(state_adapter_convention_has_already_been_applied);
            }else
            {
                m_adapterMachine.addState(state_adapter_there_is_no_convention);
            }
        }

        /// <summary>
        /// Action of the creator state: records the creator role and gives the table to the game.
        /// </summary>
        private void creatorEnter()
        {
            logMsg("creatorEnter");
            m_connectionMachine.addState(state_user_creator_enter);
            m_game.rootCreatorEnter(m_table);
        }
    
        /// <summary>
        /// Action of the non-creator state: records the role and goes straight to the context
        /// state, with no convention request.
        /// </summary>
        private void nonCreatorEnter()
        {
            logMsg("nonCreatorEnter");
            m_connectionMachine.addState(state_user_non_creator_enter);
            m_adapterMachine.goToState(state_adapter_context);
        }
    
        /// <summary>
        /// Wraps the convention in a data node and posts it to apply_convention under the table
        /// path.
        /// </summary>
        private void sendApplyConvention(LGData convention)
        {
            LGData m = new LGData("data");
            m.nodeAdd(convention);
            string p = m_table.m_path + "/apply_convention";
            logMsg("<color=green><b>sendApplyConvention</b></color> " + m.toPrettyString());
            LGApplication.app().session().sendServer(p, m, this, receiveMsgApplyConvention);
        }
    
        /// <summary>
        /// On error it returns to the creator state without rerunning creatorEnter, adds the error
        /// state and reports a failed creator step to the game. On success the convention in the
        /// reply replaces the table's. If the reply has none, the flow stops with the convention
        /// cleared; otherwise it advances to context.
        /// </summary>
        private void receiveMsgApplyConvention(LGEvent e)
        {
            if (m_game == null)
                return;
            LGSessionRequest r = e.m_data as LGSessionRequest;
            logMsg("<color=green><b>receiveMsgApplyConvention</b></color> " + r.msg().toPrettyString());
            if (r.isError())
            {
                logMsg("<color=red><b>receiveMsgApplyConvention</b></color> ERROR - " + r.error().ToString());
                m_adapterMachine.goToStateWithoutAction(state_adapter_creator);
                m_adapterMachine.addState(state_adapter_error);
                m_game.rootCreatorLeave(new LGError(r.error()));
                return;
            }
            LGData c = r.msg().node("convention");
            m_table.m_convention.m_xml = c;
            if (c == null)
                return;
            m_adapterMachine.doStepForState(state_adapter_apply_convention);
            m_adapterMachine.goToState(state_adapter_context);
        }
    
        /// <summary>
        /// Requests the table context, whose reply carries the table and decides how the user
        /// enters.
        /// </summary>
        private void sendContext()
        {
            string p = m_table.m_path + "/context";
            logMsg("<color=green><b>sendContext</b></color>");
            LGApplication.app().session().sendServer(p, null, this, receiveMsgContext);
        }
    
        private void receiveMsgContext(LGEvent e)
        {
            if (m_game == null)
                return;
            LGSessionRequest r = e.m_data as LGSessionRequest;
            logMsg("<color=green><b>receiveMsgContext</b></color> " + r.msg().toPrettyString());
            if (r.isError())
            {
                logMsg("<color=red><b>receiveMsgContext</b></color> ERROR - " + r.error().ToString());
                m_adapterMachine.goToState(state_adapter_error);
                m_game.rootError(new LGError(r.error()));
                return;
            }
    
            m_adapterMachine.doStepForState(state_adapter_context);
    
            // The push commands are subscribed only after a successful context reply, under paths
            // built from the table path. sleepGame and destroy drop them again.
            eventSign(m_table.m_path + "/table_update", receiveCmdTableUpdate);
            eventSign(m_table.m_path + "/player_to_watcher", receiveCmdPlayerToWatcher);
            eventSign(m_table.m_path + "/change_state", receiveCmdChangeState);
            eventSign(m_table.m_path + "/turn_offer", receiveCmdTurnOffer);
            eventSign(m_table.m_path + "/turn_make", receiveCmdTurnMake);
            eventSign(m_table.m_path + "/place_join", receiveCmdPlaceJoin);
            eventSign(m_table.m_path + "/place_leave", receiveCmdPlaceLeave);
    
            // parseTableData returns false when the table carries the replace attribute, and the
            // role is then set from whether the own id is listed as player or watcher. The
            // intention is cleared and the game is told the user entered in that role, with no
            // seat request. A user found in neither list gets no enter call. Only this path
            // refreshes the lobby table status.
            if (!parseTableData(r.msg()))
            {
                m_intention = 0;
                if (m_connectionMachine.checkState(state_user_player_enter))
                {
                    VELDETOPlace place = m_table.lastPlaceForPlayerWithId(m_selfId);
                    m_game.rootPlayerEnter(null, m_table, place, tableData());
                }else if (m_connectionMachine.checkState(state_user_watcher_enter))
                {
                    m_game.rootWatcherEnter(null, m_table, tableData());
                }
                sendTableStatus();
                return;
            }
            if (!m_connectionMachine.findState(state_user_waiter))
            {
                logMsg("receiveMsgContext  We have to be a waiters!");
            }
            // Leaves the creator or non-creator sub-state; only the creator case is reported to
            // the game.
            if (m_connectionMachine.delState(state_user_creator_enter))
            {
                m_connectionMachine.addState(state_user_creator_leave);
                m_game.rootCreatorLeave(null);
            }else if (m_connectionMachine.delState(state_user_non_creator_enter))
            {
                m_connectionMachine.addState(state_user_non_creator_leave);
            }
    
            // Chooses the entry from the recorded intention. Default-select shows the table to a
            // chooser, whose later gamePlayerEnterToPlace call requests the seat. Auto-select
            // requests place -1, reserved requests the table's wanted place, and watcher requests
            // watching. An intention of 0 or any other value leaves the user a waiter with nothing
            // sent.
            if (m_intention == playerPlaceDefaultSelectIntention)
            {
                m_connectionMachine.delState(state_user_creator_leave);
                m_connectionMachine.delState(state_user_non_creator_leave);
                m_connectionMachine.addState(state_user_chooser_enter);
                m_game.rootWaiterEnter(null, m_table, tableData());
            }
            else if (m_intention == playerPlaceAutoSelectIntention)
            {
                gamePlayerEnterToPlace();
            }
            else if (m_intention == playerPlaceReservedSelectIntention)
            {
                gamePlayerEnterToPlace(m_table.m_wantToPlayOnPlace);
            }
            else if (m_intention == watcherIntention)
            {
                gameWatcherEnter();
            }
        }
    
        /// <summary>
        /// Refreshes the table model from the reply's table node and resets every place's timers to
        /// the table's turn and game times. The game state attribute is split on semicolons. A part
        /// equal to round_run, as in "a;round_run", saves the table and moves to the run state.
        /// Returns false only when the table has the replace attribute.
        /// </summary>
        private bool parseTableData(LGData data)
        {
            LGData t = data.node("table");
            LGData u = t.node("users");
    
            m_table.updateTableModelByXmlData(t);
            if (u != null)
                m_table.updateUsersDataByXmlDataWithTimeUpdate(u, true);
    
            clearAllTimers();
            foreach (VELDETOPlace place in m_table.m_places)
                place.setUpTurnTimerAndGameTimer(m_table.m_turnTime, m_table.m_gameTime);
    
            string[] sl = t.node("game").attrStr("state").Split(';');
            foreach (string s in sl)
            {
                if (s.Equals("round_run"))
                {
                    m_table.saveTableToFile();
                    m_adapterMachine.goToState(state_adapter_game_run);
                }
            }
            
            // When the own id is listed both as player and as watcher, the player role wins.
            if (t.attrBool("replace"))
            {
                if (m_table.playerById(m_selfId) != null)
                {
                    m_connectionMachine.goToState(state_user_player_enter);
                }else if (m_table.watcherById(m_selfId) != null)
                {
                    m_connectionMachine.goToState(state_user_watcher_enter);
                }
                return false;
            }
            return true;
        }
    
        /// <summary>
        /// Builds the data given to the game on entry: the convention, when present, then the full
        /// table XML, under a table_data node.
        /// </summary>
        private LGData tableData()
        {
            LGData td = new LGData("table_data");
            if (m_table.m_convention.m_xml != null)
                td.nodeAdd(m_table.m_convention.m_xml);
            td.nodeAdd(m_table.toXmlFull());
    
            logMsg("<color=green><b>tableData</b></color> " + td.toPrettyString());
            return td;
        }

        /// <summary>
        /// Requests a seat for a waiter. pid is sent as place.pid, and is -1 when no place was
        /// named.
        /// </summary>
        private void sendWaiterToPlayer(int pid)
        {
            LGData d = new LGData("data");
            d.nodeAdd("place");
            d.attrAddInt("place.pid", pid);
            string p = m_table.m_path + "/waiter_to_player";
    
            logMsg("<color=green><b>sendWaiterToPlayer</b></color> " + d.toPrettyString());
            LGApplication.app().session().sendServer(p, d, this, receiveMsgWaiterToPlayer);
        }
    
        private void receiveMsgWaiterToPlayer(LGEvent e)
        {
            if (m_game == null)
                return;
            LGSessionRequest r = e.m_data as LGSessionRequest;
            logMsg("<color=green><b>receiveMsgWaiterToPlayer</b></color> " + r.msg().toPrettyString());
    
            // This lookup serves the error path, before the reply is parsed. On success the place
            // is looked up again after the reply updates the table model.
            VELDETOPlace p = m_table.lastPlaceForPlayerWithId(m_selfId);
            if (r.isError())
            {
                logMsg("<color=red><b>receiveMsgWaiterToPlayer</b></color> ERROR - " + r.error().ToString());
                m_adapterMachine.goToState(state_adapter_error);
                if (m_connectionMachine.findState(state_user_chooser_enter))
                {
                    m_game.rootWaiterLeave(new LGError(r.error()));
                }else
                {
                    m_game.rootPlayerEnter(new LGError(r.error()), m_table, p, null);
                }
                return;
            }
            // On success the chooser state, if present, is removed and the game hears waiter-leave
            // before player-enter. The intention is cleared, the reply parsed, and game_ready,
            // which carries sendGameReady as its action, is added.
            m_adapterMachine.doStepForState(state_adapter_waiter_to_player);
            if (m_connectionMachine.delState(state_user_chooser_enter))
                m_game.rootWaiterLeave(null);
            m_connectionMachine.goToState(state_user_player_enter);
            m_intention = 0;
            parseTableData(r.msg());
            p = m_table.lastPlaceForPlayerWithId(m_selfId);
            m_game.rootPlayerEnter(null, m_table, p, tableData());
            m_adapterMachine.addState(state_adapter_game_ready);
        }
    
        /// <summary>
        /// Requests watching for a waiter with an empty data node.
        /// </summary>
        private void sendWaiterToWatcher()
        {
            LGData d = new LGData("data");
            string p = m_table.m_path + "/waiter_to_watcher";
    
            logMsg("<color=green><b>sendWaiterToWatcher</b></color> " + d.toPrettyString());
            LGApplication.app().session().sendServer(p, d, this, receiveMsgWaiterToWatcher);
        }
    
        /// <summary>
        /// An error is reported as waiter-leave if the user was choosing, otherwise as a failed
        /// watcher entry with no table data. No game_ready follows a watcher entry.
        /// </summary>
        private void receiveMsgWaiterToWatcher(LGEvent e)
        {
            if (m_game == null)
                return;
            LGSessionRequest r = e.m_data as LGSessionRequest;
            logMsg("<color=green><b>receiveMsgWaiterToWatcher</b></color> " + r.msg().toPrettyString());
            if (r.isError())
            {
                logMsg("<color=red><b>receiveMsgWaiterToWatcher</b></color> ERROR - " + r.error().ToString());
                m_adapterMachine.goToState(state_adapter_error);
                if (m_connectionMachine.findState(state_user_chooser_enter))
                {
                    m_game.rootWaiterLeave(new LGError(r.error()));
                }else
                {
                    m_game.rootWatcherEnter(new LGError(r.error()), m_table, null);
                }
                return;
            }
            m_adapterMachine.doStepForState(state_adapter_waiter_to_watcher);
            if (m_connectionMachine.delState(state_user_chooser_enter))
                m_game.rootWaiterLeave(null);
            m_connectionMachine.goToState(state_user_watcher_enter);
            m_intention = 0;
            parseTableData(r.msg());
            m_game.rootWatcherEnter(null, m_table, tableData());
        }
    
        /// <summary>
        /// Requests a seat for a watcher; the place number is sent under place.id.
        /// </summary>
        private void sendWatcherToPlayer(int pid)
        {
            LGData d = new LGData("data");
            d.nodeAdd("place");
            d.attrAddInt("place.id", pid);
            string p = m_table.m_path + "/watcher_to_player";
    
            logMsg("<color=green><b>sendWatcherToPlayer</b></color> " + d.toPrettyString());
            LGApplication.app().session().sendServer(p, d, this, receiveMsgWatcherToPlayer);
        }
    
        /// <summary>
        /// On error only watcher-leave is reported with the error, and the role machine still shows
        /// a watcher. On success the game hears watcher-leave, then player-enter with the place
        /// found after parsing, and game_ready follows as it does for a waiter.
        /// </summary>
        private void receiveMsgWatcherToPlayer(LGEvent e)
        {
            if (m_game == null)
                return;
            LGSessionRequest r = e.m_data as LGSessionRequest;
            logMsg("<color=green><b>receiveMsgWatcherToPlayer</b></color> " + r.msg().toPrettyString());
            if (r.isError())
            {
                logMsg("<color=red><b>receiveMsgWatcherToPlayer</b></color> ERROR - " + r.error().ToString());
                m_adapterMachine.goToState(state_adapter_error);
                m_game.rootWatcherLeave(new LGError(r.error()));
                return;
            }
            m_adapterMachine.doStepForState(state_adapter_watcher_to_player);
    
            m_game.rootWatcherLeave(null);
            m_connectionMachine.goToState(state_user_player_enter);
            m_intention = 0;
            parseTableData(r.msg());
            VELDETOPlace p = m_table.lastPlaceForPlayerWithId(m_selfId);
            m_game.rootPlayerEnter(null, m_table, p, tableData());
            m_adapterMachine.addState(state_adapter_game_ready);
        }
    
        /// <summary>
        /// Requests the move from player to watcher with an empty data node.
        /// </summary>
        private void sendPlayerToWatcher()
        {
            LGData d = new LGData("data");
            string p = m_table.m_path + "/player_to_watcher";
    
            logMsg("<color=green><b>sendPlayerToWatcher</b></color> " + d.toPrettyString());
            LGApplication.app().session().sendServer(p, d, this, receiveMsgPlayerToWatcher);
        }
    
        /// <summary>
        /// On success the game hears player-leave, then watcher-enter; no game_ready is sent for a
        /// watcher.
        /// </summary>
        private void receiveMsgPlayerToWatcher(LGEvent e)
        {
            if (m_game == null)
                return;
            LGSessionRequest r = e.m_data as LGSessionRequest;
            logMsg("<color=green><b>receiveMsgPlayerToWatcher</b></color> " + r.msg().toPrettyString());
            if (r.isError())
            {
                logMsg("<color=red><b>receiveMsgPlayerToWatcher</b></color> ERROR - " + r.error().ToString());
                m_adapterMachine.goToState(state_adapter_error);
                m_game.rootPlayerLeave(new LGError(r.error()));
                return;
            }
            m_adapterMachine.doStepForState(state_adapter_player_to_watcher);
    
            m_game.rootPlayerLeave(null);
            m_connectionMachine.goToState(state_user_watcher_enter);
            m_intention = 0;
            parseTableData(r.msg());
            m_game.rootWatcherEnter(null, m_table, tableData());
        }
    
        /// <summary>
        /// Server-initiated move from player to watcher. It is applied even when the role machine
        /// does not show a player; that case is only logged.
        /// </summary>
        private void receiveCmdPlayerToWatcher(LGEvent e)
        {
            // Every receiveCmd handler ignores a command whose node is not named cmd_stc.
            LGData cmd = (e.m_data as LGSessionRequest).cmd();
            if (!cmd.isName("cmd_stc"))
                return;
    
            logMsg("<color=green><b>receiveCmdPlayerToWatcher</b></color> " + cmd.toPrettyString());
            if (!m_connectionMachine.checkState(state_user_player_enter))
            {
                logMsg("receiveCmdPlayerToWatcher  I'am not a player!");
            }
            m_game.rootPlayerLeave(null);
            m_connectionMachine.goToState(state_user_watcher_enter);
            m_intention = 0;
            parseTableData(cmd);
            m_game.rootWatcherEnter(null, m_table, tableData());
        }
    
        /// <summary>
        /// Applies a waiter change to the table model and tells the game only about other users,
        /// and only when gameNotification allows it; the next three methods follow the same
        /// pattern.
        /// </summary>
        private void waiterAdd(LGData user)
        {
            int pid = user.attrInt("id");
            logMsg("waiterAdd WAITER_ADD user - " + pid.ToString());
            VELDETOUser u = m_table.waiterAdd(pid);
            if (gameNotification() && (pid != m_selfId))
                m_game.rootWaiterAdd(u);
        }
    
        private void waiterDel(LGData user)
        {
            int pid = user.attrInt("id");
            logMsg("waiterDel WAITER_DEL user - " + pid.ToString());
            VELDETOUser u = m_table.waiterDel(pid);
            if (gameNotification() && (pid != m_selfId))
                m_game.rootWaiterDel(u);
        }
    
        private void watcherAdd(LGData user)
        {
            int pid = user.attrInt("id");
            logMsg("watcherAdd WATCHER_ADD user - " + pid.ToString());
            VELDETOUser u = m_table.watcherAdd(pid);
            if (gameNotification() && (pid != m_selfId))
                m_game.rootWatcherAdd(u);
        }
    
        private void watcherDel(LGData user)
        {
            int pid = user.attrInt("id");
            logMsg("watcherDel WATCHER_DEL user - " + pid.ToString());
            VELDETOUser u = m_table.watcherDel(pid);
            if (gameNotification() && (pid != m_selfId))
                m_game.rootWatcherDel(u);
        }
    
        /// <summary>
        /// places may list several places separated by commas, and only the last is used: "2,5"
        /// gives 5 and "3" gives 3.
        /// </summary>
        private void playerAdd(LGData user)
        {
            int pid = user.attrInt("id");
            string places = user.attrStr("places");
            int place = 1;
            if (places.IndexOf(',') < 0)
            {
                place = LGCommon.stringToInt(places);
            }else
            {
                place = LGCommon.stringToInt(places.Split(',').Last());
            }
            VELDETOPlace p = m_table.placeById(place);
    
            // The check runs before playerAdd, so it fires for the first player seated at an empty
            // table: the table is saved and the adapter moves to the run state.
            if (m_table.m_placeOccupied == 0)
            {
                m_table.saveTableToFile();
                m_adapterMachine.goToState(state_adapter_game_run);
            }
            logMsg("playerAdd PLAYER_ADD user - " + pid.ToString() + ", to place - " + place.ToString());
            // The new place's timer stays stopped until a turn offer marks it running.
            p.m_running = false;
            m_table.playerAdd(pid, place);
            m_table.updateUserDataByXmlDataWithTimeUpdate(user, false);
            if (gameNotification() && (pid != m_selfId))
                m_game.rootPlayerAddToPlace(p, null);
        }
    
        /// <summary>
        /// Removes a player from the last place held by that id. The game is told before the model
        /// is updated, and order is always passed as null.
        /// </summary>
        private void playerDel(LGData user)
        {
            int pid = user.attrInt("id");
            VELDETOPlace place = m_table.lastPlaceForPlayerWithId(pid);
            logMsg("playerDel PLAYER_DEL user - " + pid.ToString() + ", from place - " + place.m_id.ToString());
            Dictionary<int, int> order = null;
    
            place.m_running = false;
            if (gameNotification() && (pid != m_selfId))
                m_game.rootPlayerDelFromPlace(place, order);
            m_table.playerDelFromPlace(pid, place);
            // When the last seat empties, the adapter returns to context without running its
            // action, so no context request is sent again.
            if (m_table.m_placeOccupied == 0)
                m_adapterMachine.goToStateWithoutAction(state_adapter_context);
        }
    
        /// <summary>
        /// Applies each child of the command in order; children with other names are skipped. A
        /// table status request is sent once at the end if any player was added or removed, however
        /// many were.
        /// </summary>
        private void receiveCmdTableUpdate(LGEvent e)
        {
            LGData cmd = (e.m_data as LGSessionRequest).cmd();
            if (!cmd.isName("cmd_stc"))
                return;
            logMsg("<color=green><b>receiveCmdTableUpdate</b></color> " + cmd.toPrettyString());
            LGData node = null;
            bool seatsChanged = false;
            for (int i = 0; i < cmd.nodeCount(); i++)
            {
                node = cmd.node(i);
                LGData u = node.node("user");
                if (node.isName("waiter_add"))
                {
                    waiterAdd(u);
                }else if (node.isName("waiter_del"))
                {
                    waiterDel(u);
                }else if (node.isName("watcher_add"))
                {
                    watcherAdd(u);
                }else if (node.isName("watcher_del"))
                {
                    watcherDel(u);
                }else if (node.isName("player_add"))
                {
                    playerAdd(u);
                    seatsChanged = true;
                }else if (node.isName("player_del"))
                {
                    playerDel(u);
                    seatsChanged = true;
                }
            }
            if (seatsChanged)
                sendTableStatus();
        }
    
        /// <summary>
        /// Asks the lobby for this table's status, identified by id, room and handle.
        /// </summary>
        private void sendTableStatus()
        {
            LGData d = new LGData("data");
            d.nodeAdd("table");
            d.attrAddInt("table.id", m_table.m_id);
            d.attrAddInt("table.room", m_table.m_room);
            d.attrAdd("table.handle", m_table.m_handle);
            LGApplication.app().session().sendServer("/lobby/table_status", d, this, onTableStatus);
        }
    
        /// <summary>
        /// Stores the returned status on the table and broadcasts it as event/table/status. An
        /// error reply, or one holding an error node, changes nothing.
        /// </summary>
        private void onTableStatus(object o)
        {
            if (m_table == null)
            {
                logErr("m_table == null!");
                return;
            }
            LGSessionRequest r = (o as LGEvent).m_data as LGSessionRequest;
            if (r.isError() || r.msg().isNode("error"))
                return;
            LGData t = r.msg().node("table");
            m_table.m_status = t.attrStr("status");
            eventSend("event/table/status", m_table);
        }
    
        private void sendGameReady()
        {
            string p = m_table.m_path + "/game_ready";
            logMsg("<color=green><b>sendGameReady</b></color>");
            LGApplication.app().session().sendServer(p, null, this, receiveMsgGameReady);
        }
    
        /// <summary>
        /// Steps game_ready only on success. An error moves to the error state and is reported to
        /// the game.
        /// </summary>
        private void receiveMsgGameReady(LGEvent e)
        {
            if (m_game == null)
                return;
            LGSessionRequest r = e.m_data as LGSessionRequest;
            logMsg("<color=green><b>receiveMsgGameReady</b></color> " + r.msg().toPrettyString());
            if (r.isError())
            {
                logMsg("<color=red><b>receiveMsgGameReady</b></color> ERROR - " + r.error().ToString());
                m_adapterMachine.goToState(state_adapter_error);
                m_game.rootError(new LGError(r.error()));
                return;
            }
            m_adapterMachine.doStepForState(state_adapter_game_ready);
        }

        /// <summary>
        /// A state change ends the current turn. Users are updated, the game node stored, every
        /// place timer stopped and the turn offer withdrawn before the command reaches the game. A
        /// game that does not implement ILGGameCasinoCentralized1 receives nothing.
        /// </summary>
        private void receiveCmdChangeState(LGEvent e)
        {
            LGData cmd = (e.m_data as LGSessionRequest).cmd();
            if (!cmd.isName("cmd_stc"))
                return;
            logMsg("<color=green><b>receiveCmdChangeState</b></color> " + cmd.toPrettyString());
            logMsg("");
            m_table.updateUsersDataByXmlDataWithTimeUpdate(cmd.node("users"), true);
            m_table.m_gameNode = cmd.node("game");
    
            foreach (VELDETOPlace place in m_table.m_places)
                place.m_running = false;
            m_adapterMachine.delState(state_adapter_turn_offer);

            ILGGameCasinoCentralized1 g1 = m_game as ILGGameCasinoCentralized1;
            if (g1 != null)
                g1.rootTurnMake(cmd);
        }
    
        /// <summary>
        /// Marks each listed user's place as running and passes the command and those places, in
        /// command order, to the game. A command without a users node is only logged.
        /// </summary>
        private void receiveCmdTurnOffer(LGEvent e)
        {
            LGData cmd = (e.m_data as LGSessionRequest).cmd();
            if (!cmd.isName("cmd_stc"))
                return;
            logMsg("<color=green><b>receiveCmdTurnOffer</b></color> " + cmd.toPrettyString());
    
            if (cmd.isNode("users"))
            {
                LGData users = cmd.node("users");
                List<VELDETOPlace> places = new List<VELDETOPlace>();
                for (int i = 0; i < users.nodeCount(); i++)
                {
                    LGData user = users.node(i);
                    VELDETOPlace p = this.turnOfferForUserWithData(user);
                    places.Add(p);
                }
                // Joins the place ids for the log, for example "2, 5".
                string s = "";
                foreach (VELDETOPlace p in places)
                {
                    if (s.Length > 0)
                        s += ", ";
                    s += p.m_id.ToString();
                }
                logMsg("<color=green><b>receiveCmdTurnOffer</b></color> places = " + s);
    
                ILGGameCasinoCentralized1 g = m_game as ILGGameCasinoCentralized1;
                if (g != null)
                    g.rootTurnOffers(cmd, places);
            }else
            {
                logMsg("receiveCmdTurnOffer empty turn_offer packet!");
            }
        }
    
        /// <summary>
        /// Updates one user's data and starts that user's place timer. For the own id it adds the
        /// turn-offer state that the game's turn, join and leave requests require.
        /// </summary>
        private VELDETOPlace turnOfferForUserWithData(LGData user)
        {
            m_table.updateUserDataByXmlDataWithTimeUpdate(user, true);
            int pid = user.attrInt("id");
            VELDETOPlace p = m_table.lastPlaceForPlayerWithId(pid);
            p.m_running = true;
            logMsg("turnOfferForUserWithData place = " + p.m_id.ToString());
            if (pid == m_selfId)
            {
                m_adapterMachine.addState(state_adapter_turn_offer);
            }
            return p;
        }
    
        /// <summary>
        /// Posts a place leave with the place node wrapped in a data node.
        /// </summary>
        private void sendPlaceLeave(LGData place)
        {
            LGData d = new LGData("data");
            d.nodeAdd(place);
            string p = m_table.m_path + "/place_leave";
    
            logMsg("<color=green><b>sendPlaceLeave</b></color> " + d.toPrettyString());
            LGApplication.app().session().sendServer(p, d, this, receiveMsgPlaceLeave);
        }
    
        /// <summary>
        /// The reply is only logged; the table model is changed only by the place_leave push
        /// command.
        /// </summary>
        private void receiveMsgPlaceLeave(LGEvent e)
        {
            if (m_game == null)
                return;
            LGSessionRequest r = e.m_data as LGSessionRequest;
            logMsg("<color=green><b>receiveMsgPlaceLeave</b></color> " + r.msg().toPrettyString());
        }

        /// <summary>
        /// Reads user.id and user.place.id from the command. The game is told before the model
        /// drops the player.
        /// </summary>
        private void receiveCmdPlaceLeave(LGEvent e)
        {
            LGData cmd = (e.m_data as LGSessionRequest).cmd();
            if (!cmd.isName("cmd_stc"))
                return;
            logMsg("<color=green><b>receiveCmdPlaceLeave</b></color> " + cmd.toPrettyString());
            int userId = cmd.attrInt("user.id");
            int pid = cmd.attrInt("user.place.id");
            VELDETOPlace p = m_table.placeById(pid);
            m_game.rootPlayerDelFromPlace(p, null);
            m_table.playerDelFromPlace(userId, p);
        }

        /// <summary>
        /// Posts a place join with the place node wrapped in a data node.
        /// </summary>
        private void sendPlaceJoin(LGData place)
        {
            LGData d = new LGData("data");
            d.nodeAdd(place);
            string p = m_table.m_path + "/place_join";
    
            logMsg("<color=green><b>sendPlaceJoin</b></color> " + d.toPrettyString());
            LGApplication.app().session().sendServer(p, d, this, receiveMsgPlaceJoin);
        }
    
        /// <summary>
        /// The reply is only logged; the table model is changed only by the place_join push
        /// command.
        /// </summary>
        private void receiveMsgPlaceJoin(LGEvent e)
        {
            if (m_game == null)
                return;
            LGSessionRequest r = e.m_data as LGSessionRequest;
            logMsg("<color=green><b>receiveMsgPlaceJoin</b></color> " + r.msg().toPrettyString());
        }
    
        /// <summary>
        /// The model records the player on the place first, and the game is told afterwards.
        /// </summary>
        private void receiveCmdPlaceJoin(LGEvent e)
        {
            LGData cmd = (e.m_data as LGSessionRequest).cmd();
            if (!cmd.isName("cmd_stc"))
                return;
            logMsg("<color=green><b>receiveCmdPlaceJoin</b></color> " + cmd.toPrettyString());
            int userId = cmd.attrInt("user.id");
            int pid = cmd.attrInt("user.place.id");
            m_table.playerAdd(userId, pid);
            VELDETOPlace p = m_table.placeById(pid);
            m_game.rootPlayerAddToPlace(p, null);
        }
    
        /// <summary>
        /// Posts the turn wrapped in a data node to turn_make under the table path.
        /// </summary>
        private void sendTurnMake(LGData turn)
        {
            LGData d = new LGData("data");
            d.nodeAdd(turn);
            string p = m_table.m_path + "/turn_make";
    
            logMsg("<color=green><b>sendTurnMake</b></color> " + d.toPrettyString());
            LGApplication.app().session().sendServer(p, d, this, receiveMsgTurnMake);
        }
    
        /// <summary>
        /// An error goes to the game with the own place and an error id. The id is taken from the
        /// message's error.id when there is a message, otherwise from the request's error code. The
        /// turn offer stays, so another gameTurnMake call is still accepted. On success the offer
        /// is withdrawn.
        /// </summary>
        private void receiveMsgTurnMake(LGEvent e)
        {
            if (m_game == null)
                return;
            LGSessionRequest r = e.m_data as LGSessionRequest;
            logMsg("<color=green><b>receiveMsgTurnMake</b></color> " + r.msg().toPrettyString());
            if (r.isError())
            {
                logMsg("<color=red><b>receiveMsgTurnMake</b></color> ERROR - " + r.error().ToString());
                VELDETOPlace p = m_table.lastPlaceForPlayerWithId(m_selfId);
                ILGGameCasinoCentralized1 g = m_game as ILGGameCasinoCentralized1;
                int eid = r.error();
                if (r.msg() != null)
                {
                    eid = r.msg().attrInt("error.id");
                }
                if (g != null)
                    g.rootTurnMake(new LGError(eid), null, p);
                return;
            }
            m_adapterMachine.delState(state_adapter_turn_offer);
        }
    
        /// <summary>
        /// Updates users from the command and stops the timer of each user whose place node has a
        /// turn child. The game receives the table XML renamed data and the last such place, or
        /// null if there was none.
        /// </summary>
        private void receiveCmdTurnMake(LGEvent e)
        {
            LGData cmd = (e.m_data as LGSessionRequest).cmd();
            if (!cmd.isName("cmd_stc"))
                return;
            logMsg("<color=green><b>receiveCmdTurnMake</b></color> " + cmd.toPrettyString());
            m_table.updateUsersDataByXmlDataWithTimeUpdate(cmd, true);
            VELDETOPlace p = null;
            for (int i = 0; i < cmd.nodeCount(); i++)
            {
                LGData user = cmd.node(i);
                int pid = user.attrInt("id");
                if (user.node("place").isNode("turn"))
                {
                    p = m_table.lastPlaceForPlayerWithId(pid);
                    p.m_running = false;
                }
            }
            LGData data = m_table.toXml();
            data.nameSet("data");
    
            ILGGameCasinoCentralized1 g = m_game as ILGGameCasinoCentralized1;
            if (g != null)
                g.rootTurnMake(null, data, p);
        }
    }
}
