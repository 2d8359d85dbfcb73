/*
 * Connects a game object, built by LGGames for a table handle, to the server session for that
 * table, and keeps the table model and per-place clocks in step. Two LGStateMachine instances
 * share the work: the adapter machine tracks handshake and game progress and holds the send
 * methods as state actions, and the connection machine records the local user's role. The flow
 * runs client_ready, then either an apply_convention exchange (creator) or none (non-creator),
 * then context, then seating as player or watcher, and for players game_ready. After the context
 * reply, server commands for table updates, turn offers and turn results feed the game's root
 * callbacks. createGame or emulateCreationGame must come first, sleepGame and wakeGame pause and
 * rerun the handshake, and destroy ends it. Every receiveMsg handler drops replies once destroy
 * has cleared m_game.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using UnityEngine.UI;

using SELSALIO.Modules.Session;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Models;
using SELSALIO.Config;

namespace SELSALIO.Game
{
	//------------------------------------------------------
	public class LGAdapterSlot : LGObject, ILGAdapter, ILGAdapterCommon, ILGAdapterSlotCentralized
	{
        /// <summary>
        /// Timestamp of the last timer tick, set by createGame, wakeGame and each onTimer call. It
        /// is static, so all adapters share it; each adapter measures against its own m_time.
        /// </summary>
        public static long g_stime = 0;
        /// <summary>
        /// Per-adapter stamp of the previous timer tick; onTimer subtracts it from the current time
        /// to get the span taken off every running place.
        /// </summary>
        private long m_time;

        /// <summary>
        /// Game object created for the table's handle; set by createGame or emulateCreationGame and
        /// nulled by destroy, which is what makes late server replies fall through.
        /// </summary>
        protected LGAGame m_game;
        /// <summary>
        /// Read from the game_id attribute of the client ready reply; zero before that and again
        /// after destroy.
        /// </summary>
        protected int m_gameId;
        /// <summary>
        /// Table model shared with the game; its m_path prefixes every request and command
        /// subscription, and its places carry the clocks onTimer drains.
        /// </summary>
        protected VELDETOTable m_table;
        protected ILGVGameWindow m_view;
        /// <summary>
        /// Tracks handshake and game progress; eleven of its twenty library states carry an action,
        /// most of them a send method.
        /// </summary>
        private LGStateMachine m_adapterMachine;
        /// <summary>
        /// Records the local user's role (waiter, creator, non-creator, chooser, player, watcher);
        /// none of its states has an action, so it only feeds the role checks in this class.
        /// </summary>
        private LGStateMachine m_connectionMachine;
        /// <summary>
        /// Holds the server's raw intention after client ready, then the game's choice set by
        /// gameIntention, and 0 once the user has been seated as player or watcher.
        /// </summary>
        protected int m_intention;
        /// <summary>
        /// Local user id from the client ready reply; compared with ids in server commands to skip
        /// self notifications and to find the user's own place.
        /// </summary>
        protected int m_selfId;

		// - - - - - - - - - - - - - - - - - - - - - - - - -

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
        private static string state_adapter_game_drop = "state_adapter_game_drop";
		private static string state_adapter_error = "state_adapter_error";

        /// <summary>
        /// Connection machine state names; createStateLibrary registers each of them without an
        /// action.
        /// </summary>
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
        /// Intention values the server sends in the client ready reply.
        /// </summary>
        private static int playerServerIntention = 1;
        private static int watcherServerIntention = 2;

        /// <summary>
        /// Local values gameIntention maps the server values onto; default select and watcher
        /// coincide with the server's player and watcher values, so those two choices leave
        /// m_intention unchanged.
        /// </summary>
        private static int playerPlaceDefaultSelectIntention = 1;
        private static int playerPlaceAutoSelectIntention = 3;
        private static int watcherIntention = 2;

        /**
        * Constructor
        *
        * @method LGAdapterSlot
        * @constructor
        */
        public LGAdapterSlot() : base()
        {
        }

        /**
        * Constructor with handle
        *
        * @method LGAdapterSlot
        * @constructor
        * @param {String} handle game handle
        */
        public LGAdapterSlot(String handle) : base()
		{

			this.logMsg("LGAdapterSlot for handle " + handle);

            m_game = null;
            m_gameId = 0;
            m_table = null;
            m_view = null;
            // Only this constructor creates the two machines; an adapter built with the
            // parameterless constructor, or one that destroy has cleared, has null machines.
            m_adapterMachine = new LGStateMachine("Adapter StateMachine");
            m_connectionMachine = new LGStateMachine("Connection StateMachine");
            m_intention = 0;
            m_selfId = 0;
		}

		/**
		* Create game
		*
		* @method createGame
		* @param {SELSALIO._Model_.VELDETOTable} table table
		* @param {SELSALIO._Game_.ILGVGameWindow} view game view
		* @return {Boolean} true if success
		*/
		public bool createGame(VELDETOTable table, ILGVGameWindow view)
		{
			this.logMsg("createGame", "green");

            // With either machine null this returns true without building a game, which is the
            // case after destroy or with the parameterless constructor.
            if (m_adapterMachine == null) {
                return true;
            }
            if (m_connectionMachine == null) {
                return true;
            }

            // Base check
            if (LGConfig.isIncludedGame(table.m_handle) == false)       {
                return false;
            }

            // Create game
            m_game = LGGames.createGame(table.m_handle);
            // A handle not listed by LGConfig, or a null game from LGGames, fails the call before
            // events, table or machines are touched.
            if (m_game == null) {
                return false;
            }

            // Store roof view
            m_game.rootView(view);

            // Drops event subscriptions and schedules left from an earlier run before the state
            // library is rebuilt and the timer is signed again.
            this.eventUnsignAll();
            this.eventUnscheduleAll();

            // Base set
            m_table = table;
            m_view = view;

            // Rebuilding the library clears both machines and starts them in their default states,
            // so a reused adapter begins the handshake fresh.
            createStateLibrary();

            // Runs after m_table is assigned because clearAllTimers returns at once when m_table
            // is null.
            clearAllTimers();

            // Do timer event for place time counters
            this.eventSign("adapter_game_timer", this.onTimer);
            // onTimer runs on each scheduled tick but only drains place clocks while game run is
            // among the adapter states.
            this.eventSchedule("adapter_game_timer", 0, 250, 250, this);
            // Sets this adapter's stamp and the shared one to now, so the first tick measures only
            // time since creation.
            m_time = g_stime = LGCommon.now();

            // Create
            m_game.rootCreate(this);

            // Client ready is added after rootCreate; its action, registered in
            // createStateLibrary, is sendClientReady, the first request of the handshake.
            m_adapterMachine.addState(state_adapter_client_ready);

            return true;
        }

        /**
        * Sleep game
        *
        * @method sleepGame
        */
        public void sleepGame()
        {
            this.logMsg("<color=green><b>sleepGame</b></color>");

            // Subscriptions, including the timer, are dropped before the guards below, so even an
            // uncreated adapter loses them.
            this.eventUnsignAll();
            this.eventUnscheduleAll();

            if (m_adapterMachine.checkState(state_adapter_default)) {
                this.logMsg("<color=green><b>sleepGame</b></color> <color=red><b>Uncreated game!</b></color>");
                return;
            }
            if (m_table == null) {
                this.logMsg("<color=green><b>sleepGame</b></color> <color=red><b>Uncreated game!</b></color>");
                return;
            }
            if (m_game == null) {
                this.logMsg("<color=green><b>sleepGame</b></color> <color=red><b>Uncreated game!</b></color>");
                return;
            }

            // Both machines return to their default states; wakeGame does not rebuild the library,
            // so it depends on the states registered by the earlier createGame.
            m_adapterMachine.restartMachine();
            m_adapterMachine.startState(state_adapter_default);

            m_connectionMachine.restartMachine();
            m_connectionMachine.startState(state_user_default);

            // Place clocks are cleared while m_table is still set; the next table parse after
            // waking sets them up again.
            clearAllTimers();

            // Sleep
            m_game.rootSleep();
		}

        /**
        * Wake game
        *
        * @method wakeGame
        * @return {Boolean} true - good
        */
        public bool wakeGame()
        {
            this.logMsg("<color=green><b>wakeGame</b></color>");

            // Without a table or game the adapter is put in game drop, which destroy, isDestroyed,
            // isGameRun and the enter, turn and top calls check before acting.
            if (m_table == null) {
                this.logMsg("<color=green><b>wakeGame</b></color> <color=red><b>Uncreated game!</b></color>");
                m_adapterMachine.goToState(state_adapter_game_drop);
                return false;
            }
            if (m_game == null) {
                this.logMsg("<color=green><b>wakeGame</b></color> <color=red><b>Uncreated game!</b></color>");
                m_adapterMachine.goToState(state_adapter_game_drop);
                return false;
            }

            // Timer event for place time counters
            this.eventSign("adapter_game_timer", this.onTimer);
            this.eventSchedule("adapter_game_timer", 0, 250, 250, this);
            // Resetting the stamps keeps sleep time out of the clocks: if the game slept from 1000
            // to 61000, m_time becomes 61000 here and a tick at 61250 yields dt 250, not 60250.
            m_time = g_stime = LGCommon.now();
            
            // Create
            m_game.rootCreate(this);

            // The client ready handshake and everything after it run again, since sleepGame
            // returned both machines to default.
            m_adapterMachine.addState(state_adapter_client_ready);

            return true;
        }

        /**
        * Hard button press
        *
        * @method hardButtonPress
        */
        public void hardButtonPress()
        {
            // Forwarded only while a game object exists, so the call is a no-op after destroy.
            if (m_game != null)
                m_game.rootHardButton();
        }

		/**
		* Emulate creation game with W2W flow
		*
		* @method emulateCreationGame
		* @param {SELSALIO._Model_.VELDETOTable} table table
		* @param {SELSALIO._Game_.ILGVGameWindow} view game view
		* @return {Boolean} true if success
		*/
		public bool emulateCreationGame(VELDETOTable table, ILGVGameWindow view)
        {
            this.logMsg("<color=green><b>emulateCreationGame</b></color>");

            if (m_adapterMachine == null) {
                return true;
            }
            if (m_connectionMachine == null) {
                return true;
            }

            // Base check
            if (LGConfig.isIncludedGame(table.m_handle) == false) {
                return false;
            }

            // Create game
            m_game = LGGames.createGame(table.m_handle);
            if (m_game == null) {
                return false;
            }

            // Store roof view
            m_game.rootView(view);

            this.eventUnsignAll();
            this.eventUnscheduleAll();

            // Base set
            m_table = table;
            m_view = view;

            createStateLibrary();

            clearAllTimers();

            // Create
            m_game.rootCreate(this);

            // Skips the client ready exchange: the intention is set locally to default select, the
            // user becomes a waiter and the adapter goes straight to creator, whose action is
            // creatorEnter. No timer is signed here, so onTimer does not run for this adapter
            // unless wakeGame is called.
            m_intention = playerPlaceDefaultSelectIntention;
            m_connectionMachine.goToState(state_user_waiter);

            m_adapterMachine.goToState(state_adapter_creator);

            return true;
        }

        /**
        * Is game created
        *
        * @method isCreated
        * @return {Boolean} true - is created
        */
        public bool isCreated()
        {
            // Turns false after destroy or after LGGames.createGame returned null.
            return m_game != null;
        }

        /**
        * Show game
        *
        * @method showGame
        */
        public void showGame()
        {
            if (isCreated())
            {
                this.logMsg("<color=green><b>showGame</b></color>");
                m_game.rootShow();
            }
        }

        /**
        * Hide game
        *
        * @method hideGame
        */
        public void hideGame()
        {
            if (isCreated())
            {
                this.logMsg("<color=green><b>hideGame</b></color>");
                m_game.rootHide();
            }
        }

        /**
		* Destroy game
		*
		* @method destroy
		* @param {Boolean} down (down - game must be destroyed)
		*/
        public void destroy(bool down)
        {
            // After a first destroy the machine is null, so later calls return here; the game drop
            // check below stops a repeated destroy while the machine still exists.
            if (m_adapterMachine == null) {
                return;
            }

            if (m_adapterMachine.checkState(state_adapter_game_drop)) {
                return;
            }

            this.logMsg("<color=green><b>destroy</b></color>");

            // Clocks are cleared before m_table is nulled at the end, because clearAllTimers needs
            // the table.
            clearAllTimers();

            // Subscriptions and schedules are dropped before the leave callbacks run and before
            // the fields are reset.
            this.eventUnsignAll();
            this.eventUnscheduleAll();

            // Entering game drop before the callbacks means any enter, turn or top call the game
            // makes from inside its leave handlers finds game drop and returns.
            m_adapterMachine.goToState(state_adapter_game_drop);

            if (m_game == null) {
                return;
            }

            // If we at Creator stage
            if (m_connectionMachine.findState(state_user_waiter))
            {
                // A waiter is told to leave by sub-role: a creator gets rootCreatorLeave, a
                // chooser gets rootWaiterLeave, and a non-creator that never reached the chooser
                // stage gets no leave call. delState's result selects the creator branch.
                if (m_connectionMachine.delState(state_user_creator_enter)) {
                    m_game.rootCreatorLeave(null);
                }
                else  if (m_connectionMachine.findState(state_user_non_creator_enter) == false) {
                    if (m_connectionMachine.findState(state_user_chooser_enter)) {
                        m_game.rootWaiterLeave(null);
                    }
                }
            }
            else if (m_connectionMachine.checkState(state_user_player_enter)) {
                m_game.rootPlayerLeave(null);
            }
            else if (m_connectionMachine.checkState(state_user_watcher_enter)) {
                m_game.rootWatcherLeave(null);
            }

            // rootDestroy receives the down flag unchanged; gameDrop passes false.
            m_game.rootDestroy(down);
            m_game = null;

            // All fields are reset after the game is destroyed, including both machines, so later
            // createGame calls return early and isDestroyed reports true.
            m_gameId = 0;
            m_table = null;
            m_view = null;
            m_adapterMachine = null;
            m_connectionMachine = null;
            m_intention = 0;
            m_selfId = 0;
        }

        /**
        * Is game destroyed
        * 
        * @method isDestroyed
        * @return {Boolean} true - destroyed
        */
        public bool isDestroyed()
        {
            // A null machine means destroy ran or the parameterless constructor was used, and both
            // count as destroyed.
            if (m_adapterMachine == null) {
                return true;
            }

            return m_adapterMachine.checkState(state_adapter_game_drop);
        }

        /// <summary>
        /// Clears every clock on each table place; a no-op before a table is set and after destroy.
        /// </summary>
        private void clearAllTimers()
        {
            if (m_table == null) {
                return;
            }

            foreach (var place in m_table.m_places) {
                place.clearAllTimers();
            }
        }

        private void clearCurrentTimers()
        {
            if (m_table == null) {
                return;
            }

            foreach (var place in m_table.m_places) {
                place.clearCurrentTimers();
            }
        }

        private void createStateLibrary()
        {
            // Both machines are cleared and refilled on every createGame or emulateCreationGame
            // call, then started in their default states at the end.
            m_adapterMachine.clear();

            Action<object> action = null;

            // --- - Unstable state enter

            LGStableState state_enter_1 = m_adapterMachine.addStableStateToLibrary(state_adapter_default);
            // Default, game loaded, client ready and intention are kept as variables because they
            // form the shared conditions of the creator and non-creator entries below.
            LGStableState state_enter_2 = m_adapterMachine.addStableStateToLibrary(state_adapter_game_loaded);
            action = delegate (object o) {
                sendClientReady();
            };
            // Client ready carries sendClientReady as its action; it is the state createGame and
            // wakeGame add.
            LGStableState state_enter_3 = m_adapterMachine.addStableStateToLibrary(state_adapter_client_ready, LGCallback.lgCallback(this, action), 2);
            LGStableState state_enter_4 = m_adapterMachine.addStableStateToLibrary(state_adapter_intention, 2);
            LGStableState state_enter_5 = m_adapterMachine.addStableStateToLibrary(state_adapter_there_is_no_convention);
            action = delegate (object o) {
                creatorEnter();
            };
            LGStableState state_enter_6 = m_adapterMachine.addStableStateToLibrary(state_adapter_creator, LGCallback.lgCallback(this, action));

            // Creator is registered as an unstable entry whose condition list is default, game
            // loaded, client ready, intention and no convention; receiveMsgClientReady adds no
            // convention when its reply lacks a convention node.
            List<LGStableState> cond_state_list = new List<LGStableState>(){state_enter_1, state_enter_2, state_enter_3, state_enter_4, state_enter_5};
            m_adapterMachine.addUnstableStateToLibrary(cond_state_list, state_enter_6);

            // The apply convention action casts its payload with as LGData, so gameApplyConvention
            // passes the convention as the goToState payload.
            action = delegate (object o) {
                sendApplyConvention(o as LGData);
            };
            m_adapterMachine.addStableStateToLibrary(state_adapter_apply_convention, LGCallback.lgCallback(this, action), 2);
            LGStableState state_enter_7 = m_adapterMachine.addStableStateToLibrary(state_adapter_convention_has_already_been_applied);
            action = delegate (object o) {
                nonCreatorEnter();
            };
            LGStableState state_enter_8 = m_adapterMachine.addStableStateToLibrary(state_adapter_non_creator, LGCallback.lgCallback(this, action));

            // Non-creator uses the same first four conditions with already applied in place of no
            // convention, so the convention node in the client ready reply decides which entry
            // applies.
            cond_state_list = new List<LGStableState>(){state_enter_1, state_enter_2, state_enter_3, state_enter_4, state_enter_7};
            m_adapterMachine.addUnstableStateToLibrary(cond_state_list, state_enter_8);

            action = delegate (object o) {
                sendContext();
            };
            m_adapterMachine.addStableStateToLibrary(state_adapter_context, LGCallback.lgCallback(this, action), 2);

            // The payload is unboxed with (int), so every goToState to waiter to player must pass
            // an int place id; a null payload throws NullReferenceException and another type
            // InvalidCastException.
            action = delegate (object o) {
                sendWaiterToPlayer((int)o);
            };
            m_adapterMachine.addStableStateToLibrary(state_adapter_waiter_to_player, LGCallback.lgCallback(this, action), 2);

            action = delegate (object o) {
                sendWaiterToWatcher();
            };
            m_adapterMachine.addStableStateToLibrary(state_adapter_waiter_to_watcher, LGCallback.lgCallback(this, action), 2);

            // Same int payload rule as waiter to player.
            action = delegate (object o) {
                sendWatcherToPlayer((int)o);
            };
            m_adapterMachine.addStableStateToLibrary(state_adapter_watcher_to_player, LGCallback.lgCallback(this, action), 2);

            action = delegate (object o) {
                sendPlayerToWatcher();
            };
            m_adapterMachine.addStableStateToLibrary(state_adapter_player_to_watcher, LGCallback.lgCallback(this, action), 2);

            action = delegate (object o) {
                sendGameReady();
            };
            // Game ready's action is sendGameReady; both seating replies that make the user a
            // player add this state.
            m_adapterMachine.addStableStateToLibrary(state_adapter_game_ready, LGCallback.lgCallback(this, action), 2);

            m_adapterMachine.addStableStateToLibrary(state_adapter_game_run);

            m_adapterMachine.addStableStateToLibrary(state_adapter_turn_offer);

            // The turn make action takes the turn data as its payload; gameTurnMake adds and at
            // once deletes this state.
            action = delegate (object o) {
                sendTurnMake(o as LGData);
            };
            m_adapterMachine.addStableStateToLibrary(state_adapter_turn_make, LGCallback.lgCallback(this, action));

            m_adapterMachine.addStableStateToLibrary(state_adapter_game_drop);

            m_adapterMachine.addStableStateToLibrary(state_adapter_error);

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

            // Both machines begin in their default states, which gameLoaded requires before it
            // adds game loaded.
            m_adapterMachine.startState(state_adapter_default);
            m_connectionMachine.startState(state_user_default);
        }

		// - - - - - - - - - - - - - - - - - - - - - - - - -

		/**
		* Get game handle
		*
		* @method handle
		* @return {String} game handle
		*/
		public string handle()
		{
			// Dereferences m_table directly, so it may be called only after createGame has set the
			// table.
			return m_table.m_handle;
		}

		/**
		* Get room id
		*
		* @method roomId
		* @return {Integer} room id
		*/
		public int roomId()
		{
            // Returns 0 when no table is set, as tableId, gameBet and gameFee also do.
            if (m_table == null) {
                return 0;
            }

			return m_table.m_room;
		}

		/**
		* Get table id
		*
		* @method tableId
		* @return {Integer} table id
		*/
		public int tableId()
		{
            if (m_table == null) {
                return 0;
            }

			return m_table.m_id;
		}

		/**
		* Get game id
		*
		* @method gameId
		* @return {Integer} game id
		*/
		public int gameId()
		{
			// Zero until the client ready reply supplies game_id.
			return m_gameId;
		}

		/**
		* Get game bet
		*
		* @method gameBet
		* @return {Integer} game bet
		*/
		public int gameBet()
		{
            if (m_table == null) {
                return 0;
            }

            return m_table.m_bet;
		}

		/**
		* Get game fee
		*
		* @method gameFee
		* @return {Integer} game fee
		*/
		public int gameFee()
		{
            if (m_table == null) {
                return 0;
            }

            return m_table.m_fee;
		}

		/**
		* Get run state game
		*
		* @method isGameRun
		* @return {Boolean} true - run state
		*/
		public bool isGameRun()
		{
            // Game drop wins over game run, so a dropped game reports not running; isRoundRun
            // below tests the same two states.
            if (m_adapterMachine.checkState(state_adapter_game_drop)) {
                return false;
            }

			return m_adapterMachine.findState(state_adapter_game_run);
		}

		/**
		* Get run state round
		*
		* @method isRoundRun
		* @return {Boolean} true - run state
		*/
		public bool isRoundRun()
		{
            if (m_adapterMachine.checkState(state_adapter_game_drop)) {
                return false;
            }

			return m_adapterMachine.findState(state_adapter_game_run);
		}

		/**
		* Get place
		*
		* @method place
		* @param {Integer} pid place id
		* @return {SELSALIO._Model_.VELDETOPlace} place if find or null
		*/
		public VELDETOPlace place(int pid)
		{
			// This and the three count getters below read m_table without a guard and need a
			// created game.
			return m_table.placeById(pid);
		}

		/**
		* Get places count
		*
		* @method placeCount
		* @return {Integer} places count
		*/
		public int placeCount()
		{
			return m_table.m_places.Count;
		}

		/**
		* Get place occupied count
		*
		* @method placeOccupiedCount
		* @return {Integer} occupied places count
		*/
		public int placeOccupiedCount()
		{
            return m_table.m_placeOccupied;
		}

		/**
		* Get place free count
		*
		* @method placeFreeCount
		* @return {Integer} free places count
		*/
		public int placeFreeCount()
		{
            return m_table.m_placeFree;
		}

		// - - - - - - - - - - - - - - - - - - - - - - - - -

		/**
		* Game loaded
		*
		* @method gameLoaded
		*/
		public void gameLoaded()
		{
			// Ignored unless default is among the adapter states; game loaded is one of the
			// conditions of the creator and non-creator entries.
			if (m_adapterMachine.findState(state_adapter_default) == false)
			{
				return;
			}
			this.logMsg("<color=green><b>gameLoaded</b></color>");
			m_adapterMachine.addState(state_adapter_game_loaded);
		}

		/**
		* Game intention
		*
		* @method gameIntention
		* @param {SELSALIO._Game_.LGEGameIntention} intention game intention
		*/
		public void gameIntention(int intention)
		{
			// Accepted only after the client ready reply has added intention and made the user a
			// waiter.
			if (m_adapterMachine.findState(state_adapter_intention) == false)
			{
				return;
			}
			if (m_connectionMachine.findState(state_user_waiter) == false)
			{
				return;
			}
            // The game's choice must match the server's intention: with server value 1, default
            // select keeps 1 and auto select sets 3; with server value 2, watcher keeps 2. A
            // mismatch, such as auto select against 2, is logged and the machine is left
            // unchanged.
            if (intention == (int)LGEGameIntention.LGEGameIntentionPlayerPlaceDefaultSelect)
            {
                if (m_intention != playerServerIntention) {
                    this.logMsg("gameIntention invalid intention!");
                    return;
                }
                m_intention = playerPlaceDefaultSelectIntention;
            }
            else if (intention == (int)LGEGameIntention.LGEGameIntentionPlayerPlaceAutoSelect)
            {
                if (m_intention != playerServerIntention) {
                    this.logMsg("gameIntention invalid intention!");
                    return;
                }
                m_intention = playerPlaceAutoSelectIntention;
            }
            else if (intention == (int)LGEGameIntention.LGEGameIntentionWatcher)
            {
                if (m_intention != watcherServerIntention) {
                    this.logMsg("gameIntention invalid intention!");
                    return;
                }
                m_intention = watcherIntention;
            }
            else
            {
                this.logMsg("gameIntention invalid intention!");
                return;
            }
			// Only a valid choice steps the intention state, one of the creator and non-creator
			// conditions.
			m_adapterMachine.doStepForState(state_adapter_intention);
		}

		/**
		* Game apply convention
		*
		* @method gameApplyConvention
		* @param {SELSALIO.Common.LGData} convention convention data
		*/
		public void gameApplyConvention(LGData convention)
		{
			// Only a creator can send a convention; the data rides as the payload
			// sendApplyConvention receives.
			if (m_adapterMachine.findState(state_adapter_creator) == false)
			{
				return;
			}
			m_adapterMachine.goToState(state_adapter_apply_convention, convention);
		}

		/**
		* Game player enter to place
		*
		* @method gamePlayerEnterToPlace
		*/
        public void gamePlayerEnterToPlace()
        {
            // C# picks this parameterless overload for a call with no arguments, so -1 reaches the
            // other overload as the place id, as on the auto select path of receiveMsgContext.
            this.gamePlayerEnterToPlace(-1);
        }

        /**
        * Game player enter to place
        *
        * @method gamePlayerEnterToPlace
        * @param {Integer} pid place id
        */
        public void gamePlayerEnterToPlace(int pid = -1)
		{
			// A dropped game, or a user already seated as player, ignores the call.
			if (m_adapterMachine.checkState(state_adapter_game_drop))
			{
				return;
			}

            if (m_connectionMachine.checkState(state_user_player_enter))
            {
                return;
            }

			// A waiter is seated only with a player intention, default or auto select; a waiter
			// with the watcher intention is ignored here.
			if (m_connectionMachine.findState(state_user_waiter))
			{
				if (m_intention == playerPlaceDefaultSelectIntention || m_intention == playerPlaceAutoSelectIntention)
				{
                    m_adapterMachine.goToState(state_adapter_waiter_to_player, pid);
				}
			}
			else if (m_connectionMachine.checkState(state_user_watcher_enter))
			{
                // A watcher moves through watcher to player, which checks no intention.
                m_adapterMachine.goToState(state_adapter_watcher_to_player, pid);
			}
		}

        /**
        * Game watcher enter
        *
        * @method gameWatcherEnter
        */
        public void gameWatcherEnter()
        {
            if (m_adapterMachine.checkState(state_adapter_game_drop)) {
                return;
            }

            if (m_connectionMachine.checkState(state_user_watcher_enter)) {
                return;
            }

            // A waiter becomes a watcher only with the watcher intention; a seated player moves
            // through player to watcher instead.
            if (m_connectionMachine.findState(state_user_waiter)) {
                if (m_intention == watcherIntention) {
                    m_adapterMachine.goToState(state_adapter_waiter_to_watcher);
                }
            }
            else if (m_connectionMachine.checkState(state_user_player_enter)) {
                m_adapterMachine.goToState(state_adapter_player_to_watcher);
            }
        }

		/**
		* Game turn make
		*
		* @method gameTurnMake
		* @param {SELSALIO._Common_.LGData} data turn data, with 'turn' name
		*/
		public void gameTurnMake(LGData data)
		{
			if (m_adapterMachine.checkState(state_adapter_game_drop))
			{
				return;
			}

			// We have to be in 'run' state
			if (m_adapterMachine.checkState(state_adapter_game_run) == false)
			{
				return;
			}

			// And we have to be in 'turn offer' state
			if (m_adapterMachine.findState(state_adapter_turn_offer) == false)
			{
				return;
			}

			// And we have to be in 'player' state
			if (m_connectionMachine.checkState(state_user_player_enter) == false)
			{
				return;
			}

			if (data.isName("turn") == false)
			{
				this.logMsg("gameTurnMake only data with 'turn' name is allowed!");
			}

			// Turn make is added with the data and removed at once, so it never stays among the
			// adapter states and the next turn can add it again.
			m_adapterMachine.addState(state_adapter_turn_make, data);
			m_adapterMachine.delState(state_adapter_turn_make);
		}

		/**
		* Game interface top want to be pushed
		*
		* @method gameTop
		*/
		public void gameTop()
		{
			if (m_adapterMachine.checkState(state_adapter_game_drop))
			{
				return;
			}

            this.logMsg("gameTop not implemented!");
		}

        /**
        * Drop game externaly
        * 
        * @method gameDrop
        */
        public void gameDrop()
        {
            // Always a soft drop: destroy receives false.
            destroy(false);
        }

        private void onTimer(LGEvent data)
        {
            // The delta is measured against this adapter's m_time, reset by createGame and
            // wakeGame. With m_time at 1000 and now at 1260, dt is 260 and m_time becomes 1260.
            // The stamp is refreshed before the state checks, so time spent outside the run state
            // is never counted on the next tick.
            int dt = (int)(LGCommon.now() - m_time);
            m_time = LGAdapterSlot.g_stime = LGCommon.now();

            if (m_adapterMachine.checkState(state_adapter_game_drop)) {
                return;
            }
            if (m_adapterMachine.findState(state_adapter_game_run) == false) {
                return;
            }
            // Only places marked running by a turn offer lose time. The game clock drains only on
            // ticks where m_currentTurnTime is exactly 0 after the turn reduction: with 0 left on
            // the turn clock and dt 250, the place's game clock loses 250.
            foreach (VELDETOPlace place in m_table.m_places)
            {
                if (place.m_running) {
                    place.reduceCurrentTurnTimer(dt);
                    if (place.m_currentTurnTime == 0) {
                        place.reduceCurrentGameTimer(dt);
                    }
                }
            }
        }

        /**
        * Is timer running for place
        * 
        * @method gameIsTimerRunningForPlace
        * @param {SELSALIO._Game_.VELDETOPlace} place place
        * @return {Boolean} timer state
        */
        public bool gameIsTimerRunningForPlace(VELDETOPlace place)
        {
            // Returns false for a place outside this table; otherwise the running flag that turn
            // offers set and turn make, player add and player delete clear.
            if (m_table.m_places.Contains(place) == false) {
                return false;
            }

            return place.m_running;
        }

        /**
        * Get ctt for place
        *
        * @method gameCurrentTurnTimeForPlace
        * @param {SELSALIO._Game_.VELDETOPlace} place place
        * @return {Integer} timer
        */
        public int gameCurrentTurnTimeForPlace(VELDETOPlace place)
        {
            // Returns -1 for a place outside this table; the game time getter below does the same.
            if (m_table.m_places.Contains(place) == false) {
                return -1;
            }

            return place.m_currentTurnTime;
        }

        /**
        * Get cgt for place
        *
        * @method gameCurrentGameTimeForPlace
        * @param {SELSALIO._Game_.VELDETOPlace} place place
        * @return {Integer} timer
        */
        public int gameCurrentGameTimeForPlace(VELDETOPlace place)
        {
            if (m_table.m_places.Contains(place) == false) {
                return -1;
            }

            return place.m_currentGameTime;
        }

        private bool gameNotification()
        {
            // The game hears about other users only once the local user is a chooser, player or
            // watcher; earlier updates still change the table model and reach the game through
            // tableData when it enters.
            bool mask = m_connectionMachine.findState(state_user_chooser_enter) || m_connectionMachine.checkState(state_user_player_enter) || m_connectionMachine.checkState(state_user_watcher_enter); 
            if (mask == false) {
                this.logMsg("gameNotification We will not notify the game about this event!");
            }
            return mask;
        }

		// -
		// Creator stage processing
		// -

        private void sendClientReady()
        {
            // Sends an empty body to the table path; the reply comes back to
            // receiveMsgClientReady.
            string q_path = m_table.m_path + "/client_ready";
            this.logMsg("<color=green><b>sendClientReady</b></color>");

            // Send
            LGApplication.app().session().sendServer(q_path, null, this, this.receiveMsgClientReady);
        }
        private void receiveMsgClientReady(LGEvent e)
        {
            // Replies arriving after destroy find m_game null and are dropped; each receiveMsg
            // handler below starts the same way.
            if (m_game == null) {
                return;
            }

            LGSessionRequest request = (LGSessionRequest)(e.m_data);
            this.logMsg("<color=green><b>receiveMsgClientReady</b></color> " + request.msg().toPrettyString());

            // An error moves the adapter to error and reports it to the game; no later handshake
            // state is added.
            if (request.isError()) {
                this.logMsg("<color=red><b>receiveMsgClientReady</b></color> ERROR - " + request.error().ToString());
                m_adapterMachine.goToState(state_adapter_error);
                m_game.rootError(new LGError(request.error()));
                return;
            }

            LGData user_node = request.msg().node("user");
            // A reply without a user node ends silently: client ready is not stepped and the
            // handshake stops here.
            if (user_node == null) {
                return;
            }

            // Steps client ready, then stores the ids and the server intention that gameIntention
            // later checks the game's choice against.
            m_adapterMachine.doStepForState(state_adapter_client_ready);
            m_gameId = user_node.attrInt("game_id");

            m_selfId = user_node.attrInt("id");
            m_intention = user_node.attrInt("intention");

            // The user becomes a waiter before intention is added, because gameIntention requires
            // both.
            m_connectionMachine.goToState(state_user_waiter);
            m_adapterMachine.addState(state_adapter_intention);
            // The game receives the raw server value; its gameIntention answer must match it as
            // checked there.
            m_game.rootIntention(m_intention);

			// A convention in the reply is stored on the table, so tableData includes it, and adds
			// already applied; without one, no convention is added instead.
			LGData convention_node = request.msg().node("convention");
			if (convention_node != null) {
				m_table.m_convention.m_xml = convention_node;
                m_adapterMachine.addState(state_adapter_convention_has_already_been_applied);
			} else {
                m_adapterMachine.addState(state_adapter_there_is_no_convention);
			}
        }

        private void creatorEnter()
        {
            this.logMsg("creatorEnter");
            // Marks the creator sub-role, which destroy and receiveMsgContext look for, then hands
            // the table to the game, which answers with gameApplyConvention.
            m_connectionMachine.addState(state_user_creator_enter);
            m_game.rootCreatorEnter(m_table);
        }

		// -
		// Non creator stage processing
		// -

        private void nonCreatorEnter()
        {
            // Non-creators skip the convention exchange and request the context at once.
            this.logMsg("nonCreatorEnter");
            m_connectionMachine.addState(state_user_non_creator_enter);
            m_adapterMachine.goToState(state_adapter_context);
        }

        // -
        // Creator stage processing
        // -

        private void sendApplyConvention(LGData convention)
        {
            // The convention is wrapped in a data node for the request body.
            LGData data = new LGData("data");
            data.nodeAdd(convention);
            string q_path = m_table.m_path + "/apply_convention";
            this.logMsg("<color=green><b>sendApplyConvention</b></color> " + data.toPrettyString());

            // Send
            LGApplication.app().session().sendServer(q_path, data, this, this.receiveMsgApplyConvention);
        }
        private void receiveMsgApplyConvention(LGEvent e)
        {
            if (m_game == null) {
                return;
            }
            LGSessionRequest request = (LGSessionRequest)(e.m_data);
            this.logMsg("<color=green><b>receiveMsgApplyConvention</b></color> " + request.msg().toPrettyString());

            if (request.isError()) {
                this.logMsg("<color=red><b>receiveMsgApplyConvention</b></color> ERROR - " + request.error().ToString());
                // On error the adapter returns to creator through goToStateWithoutAction rather
                // than goToState, adds error, and the game gets rootCreatorLeave with the error.
                m_adapterMachine.goToStateWithoutAction(state_adapter_creator);
                m_adapterMachine.addState(state_adapter_error);
                m_game.rootCreatorLeave(new LGError(request.error()));
                return;
            }

            // The stored convention is the one echoed in the reply, not the one the game sent.
            LGData convention_node = request.msg().node("convention");
            m_table.m_convention.m_xml = convention_node;
            if (convention_node == null) {
                return;
            }

            // Success steps apply convention and moves on to context, the step non-creators take
            // directly.
            m_adapterMachine.doStepForState(state_adapter_apply_convention);
            m_adapterMachine.goToState(state_adapter_context);
        }

        // -
        // Common processing
        // -

        private void sendContext()
		{
            // The context request has an empty body; its reply drives seating.
            string q_path = m_table.m_path + "/context";
            this.logMsg("<color=green><b>sendContext</b></color>");

            // Send
            LGApplication.app().session().sendServer(q_path, null, this, this.receiveMsgContext);
		}
		private void receiveMsgContext(LGEvent e)
		{
            if (m_game == null) {
                return;
            }

			LGSessionRequest request = (LGSessionRequest)(e.m_data);
            this.logMsg("<color=green><b>receiveMsgContext</b></color> " + request.msg().toPrettyString());

			if (request.isError())
			{
                this.logMsg("<color=red><b>receiveMsgContext</b></color> ERROR - " + request.error().ToString());
				m_adapterMachine.goToState(state_adapter_error);
				m_game.rootError(new LGError(request.error()));
				return;
			}

            // Server commands for this table are signed only after a good context reply, so table
            // updates, turn offers and turn results are not handled during the earlier handshake.
            m_adapterMachine.doStepForState(state_adapter_context);
            this.eventSign(m_table.m_path + "/table_update", this.receiveCmdTableUpdate);
			this.eventSign(m_table.m_path + "/player_to_watcher", this.receiveCmdPlayerToWatcher);
            this.eventSign(m_table.m_path + "/turn_offer", this.receiveCmdTurnOffer);
			this.eventSign(m_table.m_path + "/turn_make", this.receiveCmdTurnMake);

            // A false result means the table carried replace and parseTableData already restored
            // the user as player or watcher; the game gets the enter call directly and the waiter
            // handling below is skipped.
            if (parseTableData(request.msg()) == false)
            {
                m_intention = 0;

				if (m_connectionMachine.checkState(state_user_player_enter))
				{
					VELDETOPlace place = m_table.lastPlaceForPlayerWithId(m_selfId);
					m_game.rootPlayerEnter(null, m_table, place, tableData());
				}
				else if (m_connectionMachine.checkState(state_user_watcher_enter))
				{
					m_game.rootWatcherEnter(null, m_table, tableData());
				}

                return;
            }

			// The rest expects a waiter; any other role is only logged.
			if (m_connectionMachine.findState(state_user_waiter) == false)
			{
				this.logMsg("receiveMsgContext  We have to be a waiters!");
			}

			// Handle WAITER
			if (m_connectionMachine.delState(state_user_creator_enter))
			{
				// The creator or non-creator sub-role is swapped for its leave state; only the
				// creator is told through rootCreatorLeave.
				m_connectionMachine.addState(state_user_creator_leave);
				m_game.rootCreatorLeave(null);
			}
			else if (m_connectionMachine.delState(state_user_non_creator_enter))
			{
				m_connectionMachine.addState(state_user_non_creator_leave);
			}

			// Default select makes the user a chooser and the game gets rootWaiterEnter;
			// m_intention stays 1, so a later gamePlayerEnterToPlace(pid) call is accepted.
			if (m_intention == playerPlaceDefaultSelectIntention)
			{
				m_connectionMachine.delState(state_user_creator_leave);
				m_connectionMachine.delState(state_user_non_creator_leave);
                m_connectionMachine.addState(state_user_chooser_enter);
                m_game.rootWaiterEnter(null, m_table, tableData());
			}
			else if (m_intention == playerPlaceAutoSelectIntention)
			{
				// Auto select seats the user at once, sending place id -1 through waiter to
				// player.
				gamePlayerEnterToPlace();
			}
			else if (m_intention == watcherIntention)
			{
				// The watcher intention moves the user to watcher at once.
				gameWatcherEnter();
			}
		}

		// - - - - - - - - - - - - - - - - - - - - - - - - -
        // Context processing
		// - - - - - - - - - - - - - - - - - - - - - - - - -

        private bool parseTableData(LGData data)
        {
            // The data must hold a table node; its users node is optional.
            LGData table_node = data.node("table");
            LGData users_node = table_node.node("users");

            m_table.updateTableModelByXmlData(table_node);
            if (users_node != null) {
                m_table.updateUsersDataByXmlDataWithTimeUpdate(users_node, true);
            }

            // Clocks are cleared and set from the table's turn and game times on every parse, so
            // each context, seating or command parse restarts all place clocks.
            clearAllTimers();
            foreach (var place in m_table.m_places)
            {
                place.setUpTurnTimerAndGameTimer(m_table.m_turnTime, m_table.m_gameTime);
            }

            // The table must carry a game node with a state attribute split on ';': with
            // "x;round_run" the second entry matches, the table is saved and the adapter enters
            // game run, which starts onTimer counting.
            string[] states = table_node.node("game").attrStr("state").Split(';');
            foreach (string state in states)
            {
                if (state.Equals("round_run"))
                {
                    m_table.saveTableToFile();
                    m_adapterMachine.goToState(state_adapter_game_run);
                }
            }

            // Replace restores the user's role from the table, a player by id taking precedence
            // over a watcher by id; the false result tells receiveMsgContext to skip the waiter
            // flow, and other callers ignore it.
            if (table_node.attrBool("replace"))
            {
                if (m_table.playerById(m_selfId) != null) {
                    m_connectionMachine.goToState(state_user_player_enter);
                }
				else if (m_table.watcherById(m_selfId) != null) {
					m_connectionMachine.goToState(state_user_watcher_enter);
				}
                return false;
            }

            return true;
        }

        private LGData tableData()
        {
            // The game receives the stored convention, when there is one, followed by the full
            // table XML under a table_data node.
            LGData data = new LGData("table_data");
			if (m_table.m_convention.m_xml != null) {
				data.nodeAdd(m_table.m_convention.m_xml);
			}
            data.nodeAdd(m_table.toXmlFull());
            this.logMsg("<color=green><b>tableData</b></color> " + data.toPrettyString());
            return data;
        }

        // -
        // Client to Server
        // -

        private void sendWaiterToPlayer(int pid)
		{
            // The requested place id goes into a place child; -1 is sent as is on the auto select
            // path.
            LGData data = new LGData("data");
            data.nodeAdd("place");
            data.attrAddInt("place.pid", pid);
            string q_path = m_table.m_path + "/waiter_to_player";
            this.logMsg("<color=green><b>sendWaiterToPlayer</b></color> " + data.toPrettyString());

			// Send
            LGApplication.app().session().sendServer(q_path, data, this, this.receiveMsgWaiterToPlayer);
		}
		private void receiveMsgWaiterToPlayer(LGEvent e)
		{
            if (m_game == null) {
                return;
            }
			LGSessionRequest request = (LGSessionRequest)(e.m_data);
            this.logMsg("<color=green><b>receiveMsgWaiterToPlayer</b></color> " + request.msg().toPrettyString());

            // The place is looked up before the reply is parsed, so it reflects the seat held
            // before this request. On success it is looked up again after parsing.
            VELDETOPlace place = m_table.lastPlaceForPlayerWithId(m_selfId);

			if (request.isError())
			{
                this.logMsg("<color=red><b>receiveMsgWaiterToPlayer</b></color> ERROR - " + request.error().ToString());
				m_adapterMachine.goToState(state_adapter_error);

				// The error goes to the callback for the current role: a chooser gets
				// rootWaiterLeave, otherwise the game gets a failed rootPlayerEnter with the
				// earlier place.
				if (m_connectionMachine.findState(state_user_chooser_enter)) {
					m_game.rootWaiterLeave(new LGError(request.error()));
				}
				else {
					m_game.rootPlayerEnter(new LGError(request.error()), m_table, place, null);
				}
				return;
			}

            // On success the chooser stage is closed with rootWaiterLeave and the user becomes a
            // player before the table is parsed.
            m_adapterMachine.doStepForState(state_adapter_waiter_to_player);
			if (m_connectionMachine.delState(state_user_chooser_enter)) {
				m_game.rootWaiterLeave(null);
			}
            m_connectionMachine.goToState(state_user_player_enter);

			// Intention 0 marks the user as seated; the result of parseTableData is not used here.
			m_intention = 0;
			this.parseTableData(request.msg());
			place = m_table.lastPlaceForPlayerWithId(m_selfId);
            m_game.rootPlayerEnter(null, m_table, place, tableData());

			// Game ready, whose action is sendGameReady, is added after the game has its player
			// enter callback.
			m_adapterMachine.addState(state_adapter_game_ready);
		}

		private void sendWaiterToWatcher()
		{
            // The watcher request carries an empty data node.
            LGData data = new LGData("data");
            string q_path = m_table.m_path + "/waiter_to_watcher";
            this.logMsg("<color=green><b>sendWaiterToWatcher</b></color> " + data.toPrettyString());

			// Send
            LGApplication.app().session().sendServer(q_path, data, this, this.receiveMsgWaiterToWatcher);
		}
		private void receiveMsgWaiterToWatcher(LGEvent e)
		{
            if (m_game == null) {
                return;
            }

			LGSessionRequest request = (LGSessionRequest)(e.m_data);
            this.logMsg("<color=green><b>receiveMsgWaiterToWatcher</b></color> " + request.msg().toPrettyString());

			if (request.isError())
			{
                this.logMsg("<color=red><b>receiveMsgWaiterToWatcher</b></color> ERROR - " + request.error().ToString());
				m_adapterMachine.goToState(state_adapter_error);

				// A chooser's error closes the chooser stage with rootWaiterLeave; otherwise the
				// game gets a failed rootWatcherEnter.
				if (m_connectionMachine.findState(state_user_chooser_enter)) {
					m_game.rootWaiterLeave(new LGError(request.error()));
				}
				else {
					m_game.rootWatcherEnter(new LGError(request.error()), m_table, null);
				}
				return;
			}

            // Success follows the player path's order but adds no game ready state.
            m_adapterMachine.doStepForState(state_adapter_waiter_to_watcher);
			if (m_connectionMachine.delState(state_user_chooser_enter)) {
				m_game.rootWaiterLeave(null);
			}
            m_connectionMachine.goToState(state_user_watcher_enter);

			m_intention = 0;
			this.parseTableData(request.msg());
            m_game.rootWatcherEnter(null, m_table, tableData());
		}

		private void sendWatcherToPlayer(int pid)
		{
            LGData data = new LGData("data");
            data.nodeAdd("place");
            data.attrAddInt("place.id", pid);
            string q_path = m_table.m_path + "/watcher_to_player";
            this.logMsg("<color=green><b>sendWatcherToPlayer</b></color> " + data.toPrettyString());

			// Send
            LGApplication.app().session().sendServer(q_path, data, this, this.receiveMsgWatcherToPlayer);
		}
		private void receiveMsgWatcherToPlayer(LGEvent e)
		{
            if (m_game == null) {
                return;
            }

			LGSessionRequest request = (LGSessionRequest)(e.m_data);
            this.logMsg("<color=green><b>receiveMsgWatcherToPlayer</b></color> " + request.msg().toPrettyString());

			// On error the game gets rootWatcherLeave with the error, and the connection role
			// stays watcher.
			if (request.isError())
			{
                this.logMsg("<color=red><b>receiveMsgWatcherToPlayer</b></color> ERROR - " + request.error().ToString());
				m_adapterMachine.goToState(state_adapter_error);

				m_game.rootWatcherLeave(new LGError(request.error()));
				return;
			}

            // Leaving watcher is reported before the user becomes a player and the table is
            // reparsed; game ready follows as on the waiter path.
            m_adapterMachine.doStepForState(state_adapter_watcher_to_player);
			m_game.rootWatcherLeave(null);
            m_connectionMachine.goToState(state_user_player_enter);

			m_intention = 0;
			this.parseTableData(request.msg());
			VELDETOPlace place = m_table.lastPlaceForPlayerWithId(m_selfId);
            m_game.rootPlayerEnter(null, m_table, place, tableData());

			m_adapterMachine.addState(state_adapter_game_ready);
		}

		private void sendPlayerToWatcher()
		{
            LGData data = new LGData("data");
            string q_path = m_table.m_path + "/player_to_watcher";
            this.logMsg("<color=green><b>sendPlayerToWatcher</b></color> " + data.toPrettyString());

			// Send
            LGApplication.app().session().sendServer(q_path, data, this, this.receiveMsgPlayerToWatcher);
		}
		private void receiveMsgPlayerToWatcher(LGEvent e)
		{
            if (m_game == null) {
                return;
            }

			LGSessionRequest request = (LGSessionRequest)(e.m_data);
            this.logMsg("<color=green><b>receiveMsgPlayerToWatcher</b></color> " + request.msg().toPrettyString());

			// On error the game gets rootPlayerLeave with the error, and the connection role stays
			// player.
			if (request.isError())
			{
                this.logMsg("<color=red><b>receiveMsgPlayerToWatcher</b></color> ERROR - " + request.error().ToString());
				m_adapterMachine.goToState(state_adapter_error);

				m_game.rootPlayerLeave(new LGError(request.error()));
				return;
			}

            // Order here: step, leave callback, role change, table parse, then the watcher enter
            // callback with fresh table data.
            m_adapterMachine.doStepForState(state_adapter_player_to_watcher);
			m_game.rootPlayerLeave(null);
            m_connectionMachine.goToState(state_user_watcher_enter);

			m_intention = 0;
			this.parseTableData(request.msg());
            m_game.rootWatcherEnter(null, m_table, tableData());
		}

        // -
        // Server to Client
        // -

		private void receiveCmdPlayerToWatcher(LGEvent e)
		{
            // A command is acted on only when named cmd_stc; the same check opens every command
            // handler below.
            LGData cmd = ((LGSessionRequest)e.m_data).cmd();
            if (cmd.isName("cmd_stc") == false) {
                return;
            }
            this.logMsg("<color=green><b>receiveCmdPlayerToWatcher</b></color> " + cmd.toPrettyString());

			// The move is carried out even when the user is not a player; the mismatch is only
			// logged.
			if (m_connectionMachine.checkState(state_user_player_enter) == false)
			{
				this.logMsg("receiveCmdPlayerToWatcher  I'am not a player!");
			}

			m_game.rootPlayerLeave(null);
            m_connectionMachine.goToState(state_user_watcher_enter);

			m_intention = 0;
			this.parseTableData(cmd);
			m_game.rootWatcherEnter(null, m_table, tableData());
		}

		// - - - - - - - - - - - - - - - - - - - - - - - - -

        private void receiveCmdTableUpdate(LGEvent e)
        {
            LGData cmd = ((LGSessionRequest)e.m_data).cmd();
            if (cmd.isName("cmd_stc") == false) {
                return;
            }
            this.logMsg("<color=green><b>receiveCmdTableUpdate</b></color> " + cmd.toPrettyString());

			LGData node = null;
			// Each child names one change and carries a user node; children are applied in order
			// and unknown names are skipped.
			for (int i=0; i<cmd.nodeCount(); ++i)
			{
				node = cmd.node(i);
				LGData user_node = node.node("user");

				if (node.isName("waiter_add"))
				{
					waiterAdd(user_node);
				}
				else if (node.isName("waiter_del"))
				{
					waiterDel(user_node);
				}
				else if (node.isName("watcher_add"))
				{
					watcherAdd(user_node);
				}
				else if (node.isName("watcher_del"))
				{
					watcherDel(user_node);
				}
				else if (node.isName("player_add"))
				{
					playerAdd(user_node);
				}
				else if (node.isName("player_del"))
				{
					playerDel(user_node);
				}
			}
        }

        // -
        // Game creator notification
        // -

        private void waiterAdd(LGData user)
        {
            int uid = user.attrInt("id");
            this.logMsg("waiterAdd WAITER_ADD user - " + uid);

            // The table model is updated for every user; only the game notification is filtered.
            VELDETOUser waiter = m_table.waiterAdd(uid);
            // Dont notify game for self creator event, because we notified game about Client Enter event
            if (gameNotification() && uid != m_selfId) {
                m_game.rootWaiterAdd(waiter);
            }
        }

        private void waiterDel(LGData user)
        {
            int uid = user.attrInt("id");
            this.logMsg("waiterDel WAITER_DEL user - " + uid);

            VELDETOUser waiter = m_table.waiterDel(uid);
            // Dont notify game for self creator event, because we notified game about Client Enter event
            if (gameNotification() && uid != m_selfId) {
                m_game.rootWaiterDel(waiter);
            }
        }

        private void watcherAdd(LGData user)
        {
            int uid = user.attrInt("id");
            this.logMsg("watcherAdd WATCHER_ADD user - " + uid);

            VELDETOUser watcher = m_table.watcherAdd(uid);
            // Dont notify game for self creator event, because we notified game about Client Enter event
            if (gameNotification() && uid != m_selfId) {
                m_game.rootWatcherAdd(watcher);
            }
        }

        private void watcherDel(LGData user)
        {
            int uid = user.attrInt("id");
            this.logMsg("watcherDel WATCHER_DEL user - " + uid);

            VELDETOUser watcher = m_table.watcherDel(uid);
            // Dont notify game for self creator event, because we notified game about Client Enter event
            if (gameNotification() && uid != m_selfId) {
                m_game.rootWatcherDel(watcher);
            }
        }

        private void playerAdd(LGData user)
        {
            int uid = user.attrInt("id");
            // The place is the last entry of the comma-separated places attribute: "2,4" gives 4.
            int place_id = LGCommon.stringToInt((user.attrStr("places").Split(','))[user.attrStr("places").Split(',').Length-1]);
            VELDETOPlace place = m_table.placeById(place_id);
            // An empty table before this add means this is the first player, so the table is saved
            // and the adapter enters game run.
            if (m_table.m_placeOccupied == 0) {
                m_table.saveTableToFile();
                m_adapterMachine.goToState(state_adapter_game_run);
            }

            this.logMsg("playerAdd PLAYER_ADD user - " + uid + ", to place - " + place_id);

            // A newly seated place does not run its clock until a turn offer marks it.
            place.m_running = false;
            m_table.playerAdd(uid, place_id);
            // Player data is refreshed with the time-update flag false, while turn offers and turn
            // results pass true.
            m_table.updateUserDataByXmlDataWithTimeUpdate(user, false);

            // Dont notify game for self creator event, because we notified game about Client Enter event
            if (gameNotification() && uid != m_selfId) {
                m_game.rootPlayerAddToPlace(place, null);
            }
        }

        private void playerDel(LGData user)
        {
            int uid = user.attrInt("id");
            // The place is looked up from the player's last place before playerDelFromPlace runs.
            VELDETOPlace place = m_table.lastPlaceForPlayerWithId(uid);
            int place_id = place.m_id;

            this.logMsg("playerDel PLAYER_DEL user - " + uid + ", from place - " + place_id);

            Dictionary<int, int> decline = null;

            place.m_running = false;

            // Dont notify game for self creator event, because we notified game about Client Enter event
            if (gameNotification() && uid != m_selfId)
            {
				m_game.rootPlayerDelFromPlace(place, decline);
            }

            // The game is notified before the model drops the player. When the last player leaves,
            // the adapter returns to default through goToStateWithoutAction.
            m_table.playerDelFromPlace(uid, place);
            if (m_table.m_placeOccupied == 0) {
                m_adapterMachine.goToStateWithoutAction(state_adapter_default);
            }
        }

        // -
        // Game ready option
        // -

        private void sendGameReady()
        {
            // The game ready request has an empty body.
            string q_path = m_table.m_path + "/game_ready";
            this.logMsg("<color=green><b>sendGameReady</b></color>");

            // Send
            LGApplication.app().session().sendServer(q_path, null, this, this.receiveMsgGameReady);
        }
        private void receiveMsgGameReady(LGEvent e)
        {
            if (m_game == null) {
                return;
            }

            LGSessionRequest request = (LGSessionRequest)(e.m_data);
            this.logMsg("<color=green><b>receiveMsgGameReady</b></color> " + request.msg().toPrettyString());

            if (request.isError()) {
                this.logMsg("<color=red><b>receiveMsgGameReady</b></color> ERROR - " + request.error().ToString());
                m_adapterMachine.goToState(state_adapter_error);
                m_game.rootError(new LGError(request.error()));
                return;
            }

            // Success only steps game ready; errors go to rootError.
            m_adapterMachine.doStepForState(state_adapter_game_ready);
        }

        // -
        // Turn offer
        // -

		private void receiveCmdTurnOffer(LGEvent e)
        {
            LGData cmd = ((LGSessionRequest)e.m_data).cmd();
			if (cmd.isName("cmd_stc") == false)
            {
				return;
			}
            this.logMsg("<color=green><b>receiveCmdTurnOffer</b></color> " + cmd.toPrettyString());

            // Every user in the users node is offered a turn, and the game gets all their places
            // in one rootTurnOffers call.
            if (cmd.isNode("users"))
            {
                LGData users_node = cmd.node("users");

                List<VELDETOPlace> places = new List<VELDETOPlace>();

                for (int i=0; i<users_node.nodeCount(); ++i)
				{
					LGData user = users_node.node(i);
					VELDETOPlace place = turnOfferForUserWithData(user);
					places.Add(place);
                }

                // Builds a log list of place ids: places 1 and 3 give "1, 3".
                string placeIds = "";
                foreach (var place in places) {
                    if (placeIds.Length > 0) {
                        placeIds = placeIds + ", ";
                    }
                    placeIds = placeIds + place.m_id;
                }
                this.logMsg("<color=green><b>receiveCmdTurnOffer</b></color> places = " + placeIds);

				// A game that does not implement ILGGameSlotCentralized1 gets no turn callbacks,
				// though places and turn offer were already updated.
				ILGGameSlotCentralized1 slotGame = m_game as ILGGameSlotCentralized1;
				if (slotGame != null)
				{
					slotGame.rootTurnOffers(cmd, places);
				}
            }
            else
            {
                this.logMsg("receiveCmdTurnOffer empty turn_offer packet!");
            }
        }
		private VELDETOPlace turnOfferForUserWithData(LGData user)
		{
            // User data is refreshed with the time update before the place is looked up and marked
            // running, which lets onTimer drain its clocks.
            m_table.updateUserDataByXmlDataWithTimeUpdate(user, true);

            int uid = user.attrInt("id");
			VELDETOPlace place = m_table.lastPlaceForPlayerWithId(uid);
			place.m_running = true;
            this.logMsg("turnOfferForUserWithData place = " + place.m_id);

			// Only an offer to the local user adds turn offer, the state gameTurnMake requires.
			if (uid == m_selfId)
			{
				m_adapterMachine.addState(state_adapter_turn_offer);
			}

			return place;
		}

		private void sendTurnMake(LGData turn)
		{
            // The turn data is wrapped in a data node.
            LGData data = new LGData("data");
            data.nodeAdd(turn);
            string q_path = m_table.m_path + "/turn_make";
            this.logMsg("<color=green><b>sendTurnMake</b></color> " + data.toPrettyString());

            // Send
            LGApplication.app().session().sendServer(q_path, data, this, this.receiveMsgTurnMake);
		}
		private void receiveMsgTurnMake(LGEvent e)
		{
            if (m_game == null) {
                return;
            }

            LGSessionRequest request = (LGSessionRequest)(e.m_data);
            this.logMsg("<color=green><b>receiveMsgTurnMake</b></color> " + request.msg().toPrettyString());

            if (request.isError()) {
                this.logMsg("<color=red><b>receiveMsgTurnMake</b></color> ERROR - " + request.error().ToString());

                // On error turn offer stays, so gameTurnMake is accepted again; the game gets
                // rootTurnMake with the error and the local place.
                VELDETOPlace place = m_table.lastPlaceForPlayerWithId(m_selfId);

				ILGGameSlotCentralized1 slotGame = m_game as ILGGameSlotCentralized1;
				if (slotGame != null)
				{
					slotGame.rootTurnMake(new LGError(request.error()), null, place);
				}
				return;
            }

			// Success removes turn offer, so further gameTurnMake calls are ignored until the next
			// offer.
			m_adapterMachine.delState(state_adapter_turn_offer);
		}

        private void receiveCmdTurnMake(LGEvent e)
		{
            LGData cmd = ((LGSessionRequest)e.m_data).cmd();
            if (cmd.isName("cmd_stc") == false) {
                return;
            }
            this.logMsg("<color=green><b>receiveCmdTurnMake</b></color> " + cmd.toPrettyString());

            // User data in the command is refreshed before the turn places are read.
            m_table.updateUsersDataByXmlDataWithTimeUpdate(cmd, true);

            VELDETOPlace place = null;
            for (int i=0; i<cmd.nodeCount(); ++i)
			{
				LGData user_node = cmd.node(i);
				int uid = user_node.attrInt("id");
				LGData place_node = user_node.node("place");
				// Each user child must have a place node; one holding a turn node stops that
				// place's clock. With several, place ends as the last of them; with none, it stays
				// null.
				if (place_node.isNode("turn"))
				{
					place = m_table.lastPlaceForPlayerWithId(uid);
					place.m_running = false;
				}
			}

            // The game gets the whole table XML renamed to data together with that place.
            LGData data = m_table.toXml();
            data.nameSet("data");

            if (place != null) {
                this.logMsg("<color=green><b>receiveCmdTurnMake</b></color> place = " + place.m_id);
            } else {
                this.logMsg("<color=green><b>receiveCmdTurnMake</b></color>");
            }

			ILGGameSlotCentralized1 slotGame = m_game as ILGGameSlotCentralized1;
			if (slotGame != null)
			{
				slotGame.rootTurnMake(null, data, place);
			}
		}
    }
}
