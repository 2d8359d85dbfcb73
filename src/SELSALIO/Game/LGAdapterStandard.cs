/*
 * Connects one game instance to the table server: it creates, sleeps, wakes and destroys the game,
 * turns the game's public game* requests into server messages, and turns server replies and pushed
 * commands back into root* calls on the game. Two string-keyed state machines hold the shared
 * state: the adapter machine tracks the table's progress and the requests in flight, and the
 * connection machine tracks the local user's role as waiter, creator, chooser, player or watcher.
 * Most requests start when a public method adds or enters a state whose library callback calls a
 * send method; the matching receiveMsg handler checks the reply, steps or removes that state and
 * notifies the game. The receiveCmd handlers are signed only after a successful context reply,
 * with a different set for distributed and centralized games, and they follow commands the server
 * pushes. A timer every 250 ms counts down per-place turn and game time while the game runs.
 */
namespace SELSALIO.Game
{
using System;
using System.Collections.Generic;
using System.Linq;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Config;
using SELSALIO.Models;
using SELSALIO.Modules.Session;


/// <summary>
/// The adapter owns one game object, one table model and one view at a time. createGame or
/// emulateCreationGame fills them and destroy clears them and nulls both state machines, so a later
/// createGame on the same adapter returns true without doing anything. The game reaches the server
/// only through the public game* methods here, and hears back only through the root* calls that
/// these methods and the handlers make on it.
/// </summary>
public class LGAdapterStandard: LGObject, ILGAdapter, 
                                          ILGAdapterCommon,
                                          ILGAdapterStandardCentralized,
                                          ILGAdapterStandardDistributed
{
    /// <summary>
    /// m_game is the game built from the table handle. Its runtime type decides the distributed or
    /// centralized path through isDistributedGame, so it must be set before createStateLibrary runs
    /// and before command handlers are signed.
    /// </summary>
    protected LGAGame        m_game;
    /// <summary>
    /// m_gameId stays 0 until the client-ready reply supplies game_id. setShouldChangeOrder and the
    /// end-of-game statistics both read it.
    /// </summary>
    protected int            m_gameId;
    /// <summary>
    /// m_table is the table model that every handler updates from server XML and that the game
    /// receives back in its callbacks. Its m_path prefixes every table request and every signed
    /// command name.
    /// </summary>
    protected VELDETOTable       m_table;
    protected ILGVGameWindow m_view;
    
    /// <summary>
    /// The adapter machine tracks table progress and pending requests, and the connection machine
    /// tracks the local user's role. Most public methods check one or both before acting, and both
    /// begin from the default states set at the end of createStateLibrary.
    /// </summary>
    private LGStateMachine m_adapterMachine;
    private LGStateMachine m_connectionMachine;
                                              
    /// <summary>
    /// Adapter state names. Each is registered in createStateLibrary, and the states that carry a
    /// send callback there are how most requests to the server are started.
    /// </summary>
    private static string state_adapter_default ="state_adapter_default";
    private static string state_adapter_game_loaded = "state_adapter_game_loaded";
    private static string state_adapter_client_ready ="state_adapter_client_ready";
    private static string state_adapter_intention ="state_adapter_intention";
    private static string state_adapter_there_is_no_convention ="state_adapter_there_is_no_convention";
    private static string state_adapter_creator = "state_adapter_creator";
    private static string state_adapter_apply_convention = "state_adapter_apply_convention";
    private static string state_adapter_convention_has_already_been_applied = "state_adapter_convention_has_already_been_applied";
    private static string state_adapter_non_creator = "state_adapter_non_creator";
    private static string state_adapter_context ="state_adapter_context";
    private static string state_adapter_waiter_to_player = "state_adapter_waiter_to_player";
    private static string state_adapter_waiter_to_watcher = "state_adapter_waiter_to_watcher";
    private static string state_adapter_watcher_to_player = "state_adapter_watcher_to_player";
    private static string state_adapter_player_to_watcher = "state_adapter_player_to_watcher";
    private static string state_adapter_game_ready ="state_adapter_game_ready";
    private static string state_adapter_game_offer ="state_adapter_game_offer";
    private static string state_adapter_game_accept ="state_adapter_game_accept";
    private static string state_adapter_game_run ="state_adapter_game_run";
    private static string state_adapter_round_offer ="state_adapter_round_offer";
    private static string state_adapter_round_accept ="state_adapter_round_accept";
    private static string state_adapter_round_decline ="state_adapter_round_decline";
    private static string state_adapter_round_run ="state_adapter_round_run";
    private static string state_adapter_round_end ="state_adapter_round_end";
    private static string state_adapter_save_recover_data = "state_adapter_save_recover_data";
    private static string state_adapter_load_recover_data = "state_adapter_load_recover_data";
    private static string state_adapter_game_packet = "state_adapter_game_packet";
    private static string state_adapter_random = "state_adapter_random";
    private static string state_adapter_shuffle = "state_adapter_shuffle";
    private static string state_adapter_voting = "state_adapter_voting";
    private static string state_adapter_voting_in_progress = "state_adapter_voting_in_progress";
    private static string state_adapter_turn_offer = "state_adapter_turn_offer";
    private static string state_adapter_turn_make = "state_adapter_turn_make";
    private static string state_adapter_game_end = "state_adapter_game_end";
    private static string state_adapter_game_drop ="state_adapter_game_drop";
    private static string state_adapter_error ="state_adapter_error";

    /// <summary>
    /// Connection state names for the local user. Enter and leave markers are added and removed
    /// around role changes, while waiter, player and watcher are reached with goToState.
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
    /// m_intention holds the server's intention for this user from the client-ready reply, is
    /// narrowed by gameIntention, and is reset to 0 once the user has become a player or watcher.
    /// After that reset the intention-gated branches of gamePlayerEnterToPlace and gameWatcherEnter
    /// no longer apply.
    /// </summary>
    protected int    m_intention;
    /// <summary>
    /// m_selfId is the local user's id. Handlers compare incoming user ids with it to skip game
    /// notifications about the user's own actions and to tell this user's turn offers from other
    /// players'.
    /// </summary>
    protected int    m_selfId;
    /// <summary>
    /// m_votingSubject is the lowercase subject of the vote in progress. Accept, decline and drop
    /// requests send it back, and in centralized games accept and decline choose their request by
    /// it.
    /// </summary>
    protected string m_votingSubject;
    /// <summary>
    /// m_isTheLatestServer selects which message layout receiveCmdVotingRequest reads.
    /// </summary>
    protected bool   m_isTheLatestServer;
    /// <summary>
    /// When true, the client renumbers seats itself in parseTableData, playerAdd, playerDel and
    /// gamePlayerEnterToPlace instead of using the place ids the server sends.
    /// </summary>
    protected bool   m_shouldChangeOrder;
    
    /// <summary>
    /// Intention values. The server sends 1 or 2. gameIntention lets a server 1 become the game's
    /// answer 1, which leads receiveMsgContext to rootWaiterEnter so the game can pick a seat, or
    /// 3, which requests a seat at once with place -1. A server 2 can only become 2, watching.
    /// Because server and local values share numbers, m_intention equal to 1 serves both as the
    /// server's offer to play and as the chosen default seat selection.
    /// </summary>
    private static int playerServerIntention      = 1;
    private static int watcherServerIntention     = 2;
    private static int playerPlaceDefaultSelectIntention = 1;
    private static int playerPlaceAutoSelectIntention    = 3;
    private static int watcherIntention           = 2;
    
    /// <summary>
    /// g_time is static, so every adapter instance writes the same value: the time of the latest
    /// tick or creation across all of them. m_time is this adapter's own reference for measuring
    /// elapsed time between ticks.
    /// </summary>
    public static long g_time;
    private long m_time;
       
    /// <summary>
    /// With this constructor both state machines stay null, so createGame and emulateCreationGame
    /// return true without creating anything and destroy returns at once.
    /// </summary>
    public LGAdapterStandard()
    {
    }
    
    public LGAdapterStandard(string handle)
    {
        logMsg("LGAdapterStandard for handle " + handle);

        m_game    = null;
        m_gameId  = 0;
        m_table   = null;
        m_view    = null;

        // The machines start empty. Their states are registered later by createStateLibrary once
        // the game type is known.
        m_adapterMachine    = new LGStateMachine("Adapter StateMachine");
        m_connectionMachine = new LGStateMachine("Connection StateMachine");
        
        m_intention = 0;
        m_selfId    = 0;
        // The server flag starts true and is recomputed from the client-ready reply.
        m_isTheLatestServer = true;
        m_shouldChangeOrder = false;
    }
   
    /*******************************************************************
    User acreates game:
    creator enter;<br>
    creator leave;<br>
    error.<br>
    */
    public bool createGame(VELDETOTable table, ILGVGameWindow view)
    {
        logMsg("createGame", "green");

        // With no machines, from the parameterless constructor or after destroy, the call reports
        // success but does nothing. A handle not included by LGConfig, or one that LGGames cannot
        // build, returns false before any state is touched.
        if (m_adapterMachine == null)
            return true;

        if (m_connectionMachine == null)
            return true;
            
        if (!LGConfig.isIncludedGame(table.m_handle))
            return false;
        
        m_game = LGGames.createGame(table.m_handle);        
        if (m_game == null)
            return false;
        
        // The view is handed to the game first. rootCreate comes only after the state library and
        // timer exist.
        m_game.rootView(view);

        // Dropping every subscription and scheduled event first means a reused adapter keeps no
        // command handlers or timer from an earlier table.
        eventUnsignAll();
        eventUnscheduleAll();     
        
        m_table = table;
        m_view  = view;
        // createStateLibrary must come after m_game is assigned, because it asks isDistributedGame
        // which states to register. clearAllTimers must come after m_table is assigned, because it
        // returns early when the table is null.
        createStateLibrary();
        clearAllTimers();
        
        // onTimer is scheduled every 250 ms for the life of the game, but it returns early until
        // the adapter reaches game_run.
        eventSign    ("adapter_game_timer", onTimer);
        eventSchedule("adapter_game_timer", 0, 250, 250, this);
        
        // The reference time is reset here so the first tick does not count time from before this
        // game was created.
        m_time = g_time = LGCommon.now();
        
        m_game.rootCreate(this);
        // Adding client_ready starts the server handshake through the sendClientReady callback
        // registered for that state. The chain continues through intention, convention and context
        // until the user becomes a waiter, player or watcher.
        m_adapterMachine.addState(state_adapter_client_ready);
        
        return true;
    }
    
    public void sleepGame()
    {
        logMsg("<color=green><b>sleepGame</b></color>");
        
        // Unsigning stops the timer and every command handler signed in receiveMsgContext.
        // wakeGame gets them back only by going through client ready and context again.
        eventUnsignAll();
        eventUnscheduleAll();
        
        // A game still in its default state, or one without a table or game, is left as it is.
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
        
        // Both machines return to their default states, but the state library built by
        // createStateLibrary is kept, so wakeGame can repeat the handshake without rebuilding it.
        m_adapterMachine.restartMachine();
        m_adapterMachine.startState(state_adapter_default);
        m_connectionMachine.restartMachine(); 
        m_connectionMachine.startState(state_user_default);
         
        clearAllTimers();
        m_game.rootSleep();
    }

    public bool wakeGame()
    {
        logMsg("<color=green><b>wakeGame</b></color>");
        
        // Unlike createGame, wakeGame builds no new game or library; it reuses m_game and m_table
        // kept by sleepGame. Waking an adapter that has neither moves it to game_drop, after which
        // isDestroyed returns true.
        if ((m_table == null) || (m_game == null))
        {
            logMsg("<color=green><b>wakeGame</b></color> <color=red><b>Uncreated game!</b></color>");
            m_adapterMachine.goToState(state_adapter_game_drop);
            return false;
        }
        
        eventSign    ("adapter_game_timer", onTimer);
        eventSchedule("adapter_game_timer", 0, 250, 250, this);
        
        // Resetting the reference here also keeps the time spent asleep out of the first tick's
        // elapsed value.
        m_time = g_time = LGCommon.now();
        
        m_game.rootCreate(this);
        m_adapterMachine.addState(state_adapter_client_ready);
        
        return true;
    }
    
    public void hardButtonPress()
    {
        // Forwarded only while a game exists; after destroy the call does nothing.
        if (m_game != null)
           m_game.rootHardButton();
    }
    
    /*******************************************************************
    User acreates game:
    creator enter;<br>
    creator leave;<br>
    error.<br>
    */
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
        m_view  = view;
        createStateLibrary();
        clearAllTimers();
        // Unlike createGame, no timer is scheduled and no client-ready request is sent. The
        // adapter goes straight to the waiter and creator states with the default seat-selection
        // intention, so the game reaches rootCreatorEnter without any server exchange.
        m_game.rootCreate(this);
        
        m_intention = playerPlaceDefaultSelectIntention;
        m_connectionMachine.goToState(state_user_waiter);
        // Entering the creator state leads to its callback creatorEnter, which adds creator_enter
        // to the connection machine and calls rootCreatorEnter with the table.
        m_adapterMachine.goToState(state_adapter_creator);
        
        return true;
    }
    
    public bool isCreated()
    {
        // True from a successful create until destroy clears m_game. sleepGame keeps the game, so
        // a sleeping adapter still counts as created.
        return (m_game != null);
    }
    
    public void showGame()
    {
        // Show and hide are ignored when no game exists and need no state checks.
        if (m_game == null)
            return;
            
        logMsg("<color=green><b>showGame</b></color>");
        m_game.rootShow();
    }

    public void hideGame()
    {
        if (m_game == null)
            return;
            
        logMsg("<color=green><b>hideGame</b></color>");
        m_game.rootHide();
    }
    
    public void destroy(bool down) 
    {
        if (m_adapterMachine == null) 
            return;   
            
        // A second destroy, or one after a failed wakeGame, returns here because game_drop is
        // already set.
        if (m_adapterMachine.checkState(state_adapter_game_drop)) 
            return; 
        
        logMsg("<color=green><b>destroy</b></color>");

        clearAllTimers();
        eventUnsignAll();
        eventUnscheduleAll();
        // game_drop is set before the game is told the user leaves. Any public game* method the
        // game calls back during those leave callbacks sees game_drop and returns early.
        m_adapterMachine.goToState(state_adapter_game_drop);
        
        if (m_game == null)
            return;
            
        // At most one leave callback is chosen from the user's role. A waiter who was the creator
        // gets rootCreatorLeave, and a waiter who reached seat choosing without a non-creator
        // entry gets rootWaiterLeave. A player or watcher gets the matching leave, and a plain
        // waiter gets none.
        if (m_connectionMachine.findState(state_user_waiter))
        {
            // delState both removes creator_enter and, through its result, chooses the creator
            // branch.
            if (m_connectionMachine.delState(state_user_creator_enter))
            {
                m_game.rootCreatorLeave(null); 
            }
            else if (!m_connectionMachine.findState(state_user_non_creator_enter) &&
                     m_connectionMachine.findState(state_user_chooser_enter))
            {
                m_game.rootWaiterLeave(null); 
            }
        }
        else if (m_connectionMachine.checkState(state_user_player_enter))
        {
            m_game.rootPlayerLeave(null); 
        }
        else if (m_connectionMachine.checkState(state_user_watcher_enter))
        {
            m_game.rootWatcherLeave(null); 
        }
        
        // rootDestroy receives the caller's down flag unchanged; gameDrop passes false.
        m_game.rootDestroy(down);
        
        m_game      = null;
        m_gameId    = 0;
        m_table     = null;
        m_view      = null;
        
        // The machines are released last. isDestroyed then returns true, but isGameRun and
        // isRoundRun read m_adapterMachine unchecked and must not be called after this point.
        m_adapterMachine    = null;
        m_connectionMachine = null;
         
        m_intention = 0;
        m_selfId    = 0;
        m_isTheLatestServer = true;
        m_shouldChangeOrder = false;
    }
    
    public bool isDestroyed() 
    {
        return (m_adapterMachine == null) || m_adapterMachine.checkState(state_adapter_game_drop);
    }
    
    private void clearAllTimers()
    {
        if (m_table == null)
            return;
            
        // Every place of the table has all its timers cleared. This runs on create and sleep, and
        // around table parsing for centralized games.
        foreach (VELDETOPlace place in m_table.m_places)
        {
            place.clearAllTimers();
        }
    }
    
    private void clearCurrentTimers()
    {
        if (m_table == null)
            return;
            
        // Calls clearCurrentTimers on each place; receiveCmdGameEnd uses this before resetting
        // every place to the table's times.
        foreach (VELDETOPlace place in m_table.m_places)
        {
            place.clearCurrentTimers();
        }
    }
    
    private bool isDistributedGame()
    {
        // A game implementing ILGGameDistributed1 uses the distributed protocol: packets, random,
        // shuffle, recover data and generic voting. Any other game, and a null m_game, uses the
        // centralized protocol of rounds, turns and draw requests.
        return m_game is ILGGameDistributed1;
    }

    private void createStateLibrary()
    {
        // The library is cleared and rebuilt for every created game, because the set of states
        // depends on the game type.
        m_adapterMachine.clear();

        LGStableState s_00 = m_adapterMachine.addStableStateToLibrary(state_adapter_default);
        LGStableState s_01 = m_adapterMachine.addStableStateToLibrary(state_adapter_game_loaded);
                
        Action<object> a_02 = (object o) => sendClientReady();
        // The trailing 2 given to some states is passed to the library as it is. These are exactly
        // the states that get doStepForState after a successful reply or, for intention, after a
        // valid answer.
        LGStableState s_02 = m_adapterMachine.addStableStateToLibrary(state_adapter_client_ready, 
                                                                      LGCallback.lgCallback(this, a_02), 
                                                                      2);

        LGStableState s_03 = m_adapterMachine.addStableStateToLibrary(state_adapter_intention, 2);

        LGStableState s_04 = m_adapterMachine.addStableStateToLibrary(state_adapter_there_is_no_convention);     
                                 
        Action<object> a_05 = (object o) => creatorEnter();
        LGStableState s_05 = m_adapterMachine.addStableStateToLibrary(state_adapter_creator, 
                                                                      LGCallback.lgCallback(this, a_05));

        // The creator state is paired with default, game loaded, client ready, intention and
        // there_is_no_convention. The non-creator state is paired with the same list except
        // convention_has_already_been_applied in last place. receiveMsgClientReady adds one of
        // those two last states, and that choice separates the creator path from the non-creator
        // path.
        List<LGStableState> c_06 = new List<LGStableState>() {s_00, s_01, s_02, s_03, s_04};
        m_adapterMachine.addUnstableStateToLibrary(c_06, s_05);
        
        // The convention passed to goToState by gameApplyConvention arrives here as the callback
        // object.
        Action<object> a_07 = (object o) => sendApplyConvention(o as LGData);
        m_adapterMachine.addStableStateToLibrary(state_adapter_apply_convention, 
                                                 LGCallback.lgCallback(this, a_07), 
                                                 2);
                                                 
        LGStableState s_08 = m_adapterMachine.addStableStateToLibrary(state_adapter_convention_has_already_been_applied);

        Action<object> a_09 = (object o) => nonCreatorEnter();
        LGStableState s_09 = m_adapterMachine.addStableStateToLibrary(state_adapter_non_creator, 
                                                                      LGCallback.lgCallback(this, a_09));   
          
        List<LGStableState> c_10 = new List<LGStableState>() {s_00, s_01, s_02, s_03, s_08};
        m_adapterMachine.addUnstableStateToLibrary(c_10, s_09);
        
        Action<object> a_11 = (object o) => sendContext();
        m_adapterMachine.addStableStateToLibrary(state_adapter_context, 
                                                 LGCallback.lgCallback(this, a_11), 
                                                 2);
                                                      
        // The place id given to goToState is unboxed here with a cast, so the payload must be an
        // int. gamePlayerEnterToPlace always passes one, and -1 means no chosen place.
        Action<object> a_13 = (object o) => sendWaiterToPlayer((int)o);
        m_adapterMachine.addStableStateToLibrary(state_adapter_waiter_to_player, 
                                                 LGCallback.lgCallback(this, a_13), 
                                                 2);
                                                      
        Action<object> a_15 = (object o) => sendWaiterToWatcher();
        m_adapterMachine.addStableStateToLibrary(state_adapter_waiter_to_watcher, 
                                                 LGCallback.lgCallback(this, a_15), 
                                                 2);
                                                      
        Action<object> a_17 = (object o) => sendWatcherToPlayer((int)o);
        m_adapterMachine.addStableStateToLibrary(state_adapter_watcher_to_player, 
                                                 LGCallback.lgCallback(this, a_17), 
                                                 2);
                                                      
        Action<object> a_19 = (object o) => sendPlayerToWatcher();
        m_adapterMachine.addStableStateToLibrary(state_adapter_player_to_watcher, 
                                                 LGCallback.lgCallback(this, a_19), 
                                                 2);
                                                 
        Action<object> a_21 = (object o) => sendGameReady();
        m_adapterMachine.addStableStateToLibrary(state_adapter_game_ready,
                                                 LGCallback.lgCallback(this, a_21),  
                                                 2);
                                                       
        LGStableState s_23 = m_adapterMachine.addStableStateToLibrary(state_adapter_game_offer);

        Action<object> a_25 = (object o) => sendGameAccept();
        m_adapterMachine.addStableStateToLibrary(state_adapter_game_accept, 
                                                 LGCallback.lgCallback(this, a_25), 
                                                 2);
                                                                                                      
        LGStableState s_27 = m_adapterMachine.addStableStateToLibrary(state_adapter_game_run); 
           
           
        // Distributed games get the request states for recover data, random, shuffle and packets.
        // Centralized games get the round and turn states instead.
        if (isDistributedGame())
        {
            // Save and packet states are registered without a step count; their callers add and
            // delete them in one go.
            Action<object> a_30 = (object o) => sendSaveRecoverData(o as LGData);
            m_adapterMachine.addStableStateToLibrary(state_adapter_save_recover_data, 
                                                     LGCallback.lgCallback(this, a_30));
                                                              
            Action<object> a_32 = (object e) => sendLoadRecoverData();
            m_adapterMachine.addStableStateToLibrary(state_adapter_load_recover_data, 
                                                     LGCallback.lgCallback(this, a_32), 
                                                     2);
                                                          
            Action<object> a_34 = (object o) => sendRandom(o as List<int>);
            m_adapterMachine.addStableStateToLibrary(state_adapter_random, 
                                                     LGCallback.lgCallback(this, a_34), 
                                                     2);
                                                          
            Action<object> a_36 = (object o) => sendShuffle((int)o);
            m_adapterMachine.addStableStateToLibrary(state_adapter_shuffle, 
                                                     LGCallback.lgCallback(this, a_36), 
                                                     2);
                                                          
            Action<object> a_38 = (object o) => sendGamePacket(o as List<object>);
            m_adapterMachine.addStableStateToLibrary(state_adapter_game_packet, 
                                                     LGCallback.lgCallback(this, a_38)); 
        }
        else
        {
            LGStableState s_26 = m_adapterMachine.addStableStateToLibrary(state_adapter_round_offer);
            
            Action<object> a_29 = (object o) => sendRoundAccept();
            m_adapterMachine.addStableStateToLibrary(state_adapter_round_accept, 
                                                     LGCallback.lgCallback(this, a_29), 
                                                     2);
                                                          
            Action<object> a_31 = (object o) => sendRoundDecline();
            m_adapterMachine.addStableStateToLibrary(state_adapter_round_decline, 
                                                     LGCallback.lgCallback(this, a_31), 
                                                     2);

            LGStableState s_33 = m_adapterMachine.addStableStateToLibrary(state_adapter_round_run); 
            LGStableState s_36 = m_adapterMachine.addStableStateToLibrary(state_adapter_round_end);  
            LGStableState s_42 = m_adapterMachine.addStableStateToLibrary(state_adapter_turn_offer);
            
            Action<object> a_44 = (object o) => sendTurnMake(o as LGData);
            m_adapterMachine.addStableStateToLibrary(state_adapter_turn_make, 
                                                     LGCallback.lgCallback(this, a_44));
        }

        // Voting, game end, drop and error states exist for both game types.
        LGStableState s_38 = m_adapterMachine.addStableStateToLibrary(state_adapter_voting, 2); 
        LGStableState s_39 = m_adapterMachine.addStableStateToLibrary(state_adapter_voting_in_progress); 
        LGStableState s_47 = m_adapterMachine.addStableStateToLibrary(state_adapter_game_end);
        LGStableState s_51 = m_adapterMachine.addStableStateToLibrary(state_adapter_game_drop);
        LGStableState s_53 = m_adapterMachine.addStableStateToLibrary(state_adapter_error);

        // The connection library holds the same twelve role states for every game.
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
   
               
        // Both machines begin in their default states. gameLoaded only acts while the adapter is
        // still in default.
        m_adapterMachine.startState(state_adapter_default);   
        m_connectionMachine.startState(state_user_default);   
    }

    private void setShouldChangeOrder()
    {
        // Renumbering is off for distributed games and for the two game ids checked below, and on
        // for every other game. It is called right after m_gameId is read from the client-ready
        // reply, because the decision depends on that id.
        m_shouldChangeOrder = false;
        if (isDistributedGame())
            return;

        if (m_gameId == 16)
            return;

        if (m_gameId == 80)
            return;

        m_shouldChangeOrder = true;
    }

    /*******************************************************************
    handle - Возвращает имя игрового стола.
    */
    public string handle()
    {
        return m_table.m_handle;
    }
    
    /*******************************************************************
    roomId - Возвращает id игрового зала.
    */
    public int roomId()
    {
        if (m_table == null) return 0;
        
        return m_table.m_room;
    }
    
    /*******************************************************************
    tableId - Возвращает id игрового стола.
    */
    public int tableId()
    {
        if (m_table == null) return 0;
        
        return m_table.m_id;
    }
    
    /*******************************************************************
    gameId - Возвращает id реальной/некоторой игры для этого игрового стола/места.
    */
    public int gameId()
    {
        return m_gameId;
    }

    /*******************************************************************
    gameBet - Возвращает размер ставки на этом столе.
    */
    public int gameBet()
    {
        if (m_table == null) return 0;
        return m_table.m_bet;
    }

    /*******************************************************************
    gameFee - Возвращает размер комиссии на этом столе.
    */
    public int gameFee()
    {
        if (m_table == null) return 0;
        return m_table.m_fee;
    }
    
    public bool isTheLatestServer()
    {
        // True before the client-ready reply. Afterwards it is true only when the reply's user
        // node has a game_version attribute equal to the exact string compared there.
        return m_isTheLatestServer;
    }
    
    /*******************************************************************
    isGameRun - Возвращает true, если игра находится в активном состоянии. (Начата и не закончена.)
    */
    public bool isGameRun()
    {
        if (m_adapterMachine.checkState(state_adapter_game_drop)) 
            return false;
        
        return m_adapterMachine.findState(state_adapter_game_run);
    }
    
    /*******************************************************************
    isRoundRun - Возвращает true, если раунд находится в активном состоянии. (Начат и не закончен.)
    */
    public bool isRoundRun()
    {
        if (m_adapterMachine.checkState(state_adapter_game_drop)) 
            return false;
        
        // A round counts as running only inside a running game. Only centralized games ever add
        // round_run, so for distributed games this stays false.
        if (!m_adapterMachine.findState(state_adapter_game_run))
            return false;
        
        return  m_adapterMachine.findState(state_adapter_round_run);
    }
    
    /*******************************************************************
    place - Возвращает место, с заданным id.
    */
    public VELDETOPlace place(int pid)
    {
       return m_table.placeById(pid);
    }
    
    /*******************************************************************
    placeCount - Возвращает кол-во мест на игровом столе.
    */
    public int placeCount()
    {
        return m_table.m_places.Count;
    }
    
    /*******************************************************************
    placeOccupiedCount - Возвращает кол-во занятых (nodes) мест на игровом столе.
    */
    public int placeOccupiedCount()
    {
        // Occupied and free counts are counters kept by the table model, not counted here.
        return m_table.m_placeOccupied;
    }
    
    /*******************************************************************
    placeFreeCount - Возвращает кол-во свободных (nodes) мест на игровом столе.
    */
    public int placeFreeCount()
    {
        return m_table.m_placeFree;
    }
    
    /*******************************************************************
    gameLoaded - Игра загружена.
    */
    public void gameLoaded()
    {
        // Only meaningful before the handshake; once the adapter has left the default state the
        // call is ignored.
        if (!m_adapterMachine.findState(state_adapter_default)) 
            return;   
        
        logMsg("<color=green><b>gameLoaded</b></color>");
        m_adapterMachine.addState(state_adapter_game_loaded);
    }
    
    /*******************************************************************
    gameIntention - Игра отвечает на вопрос об дальнейших намерениях пользователя.
    */
    public void gameIntention(int intention)
    {
        // The answer is accepted only while the adapter waits in the intention state and the user
        // is a waiter. Example: the server sent 1, so m_intention is 1; an answer of 3 stores 3,
        // an answer of 2 is rejected because it needs a server 2, and any other number is
        // rejected.
        if (!m_adapterMachine.findState(state_adapter_intention)) return;   
        if (!m_connectionMachine.findState(state_user_waiter)) return;  
        
        if (intention == 1)
        {
            if (m_intention != playerServerIntention)
            {
                logMsg("gameIntention invalid intention!");
                return;
            }
            m_intention = playerPlaceDefaultSelectIntention;
        }
        else if (intention == 3)
        {
            if (m_intention != playerServerIntention)
            {
                logMsg("gameIntention invalid intention!");
                return;
            }
            m_intention = playerPlaceAutoSelectIntention; 
        }
        else if (intention == 2)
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
        
        // Only a valid answer reaches doStepForState; a rejected one leaves the adapter in the
        // intention state for another try.
        m_adapterMachine.doStepForState(state_adapter_intention);
    }
    
    /*******************************************************************
    gameApplyConvention - Конвенция сформирована и ее необходимо применить. 
                           Этот апи попадает в аппликуху, ждет ответа от сервера и в любом случае 
                           выводит пользователя из состояния создателя.
    */
    public void gameApplyConvention(LGData convention)
    {   
        if (!m_adapterMachine.findState(state_adapter_creator)) return;   
        // goToState hands the convention to the apply_convention callback, sendApplyConvention.
        m_adapterMachine.goToState(state_adapter_apply_convention, convention);
    }
    
    /*******************************************************************
    gamePlayerEnterToPlace - Первичный вход/Вход/Сесть за игровой стол как игрок. 
                              Если пользователь уже в игре, то вначале вызывается сессия watcher_to_player.
    */
    public void gamePlayerEnterToPlace()
    {
        // -1 is sent as the place when no place is chosen.
        gamePlayerEnterToPlace(-1);
    }
    
    /*******************************************************************
    gamePlayerEnterToPlace - Первичный вход/Вход/Сесть за игровой стол как игрок. 
                              Если пользователь уже в игре, то вначале вызывается сессия watcher_to_player.
    */
    public void gamePlayerEnterToPlace(int pid)
    {
        if (m_adapterMachine.checkState(state_adapter_game_drop))
            return;
            
        if (m_connectionMachine.checkState(state_user_player_enter))
            return;
        
        // With seat renumbering on, any requested place becomes -1, because the client assigns
        // places itself in playerAdd.
        if (m_shouldChangeOrder)
        {
            logMsg("gamePlayerEnterToPlace CHANGED user - " + m_selfId + ", wanted place from - " + pid + " to - -1");
            pid = -1;
        }
        
        // A waiter can ask for a seat only with intention 1 or 3; a waiter set to watch, or one
        // whose intention was reset to 0, is ignored. A watcher asks through watcher_to_player,
        // and any other role does nothing.
        if (m_connectionMachine.findState(state_user_waiter))
        {
            if ((m_intention == playerPlaceDefaultSelectIntention) ||  (m_intention == playerPlaceAutoSelectIntention))
            {    
                m_adapterMachine.goToState(state_adapter_waiter_to_player, pid);
            }
        }
        else if (m_connectionMachine.checkState(state_user_watcher_enter))
        {
            m_adapterMachine.goToState(state_adapter_watcher_to_player, pid);
        }
    }
    
    /*******************************************************************
    gameWatcherEnter - Первичный вход/Вход/Сесть за игровой стол как наблюдатель. 
                        Если пользователь уже в игре, то вначале вызывается сессия player_to_watcher.
    */
    public void gameWatcherEnter()
    {
        if (m_adapterMachine.checkState(state_adapter_game_drop))
            return;
            
        if (m_connectionMachine.checkState(state_user_watcher_enter))
            return;
        
        // A waiter becomes a watcher only with intention 2; a seated player stands up through
        // player_to_watcher.
        if (m_connectionMachine.findState(state_user_waiter))
        {
            if (m_intention == watcherIntention)
            {
                m_adapterMachine.goToState(state_adapter_waiter_to_watcher);       
            }
        }
        else if (m_connectionMachine.checkState(state_user_player_enter))// Игрок встаёт.
        {
            m_adapterMachine.goToState(state_adapter_player_to_watcher);
        }
    }                                                 
    
    /*******************************************************************
    gameAccept - Игрок хочет поиграть в запускаемую игру.
    */
    public void gameAccept()
    {
        // Accepting is allowed only between the server's game_offer and the game start, and only
        // for a seated player. Adding game_accept sends the accept through sendGameAccept.
        if (!m_adapterMachine.findState(state_adapter_game_offer)) return; 
        if (!m_connectionMachine.checkState(state_user_player_enter)) return;   
        
        m_adapterMachine.addState(state_adapter_game_accept);
    }
    
    /*******************************************************************
    gameSaveRecoverData - Сохранить данные для последующего использования при восстановлении игрового стола.
    */
    public void gameSaveRecoverData(LGData data)
    {
        if (m_adapterMachine.checkState(state_adapter_game_drop)) 
            return;   
        
        if (!m_adapterMachine.findState(state_adapter_game_run)) 
            return; 
            
        if (!m_connectionMachine.checkState(state_user_player_enter)) 
            return;   
        
        // The state is added so its callback sends the data and is deleted at once so the next
        // save can add it again. The reply is handled in receiveMsgSaveRecoverData without
        // touching this state.
        m_adapterMachine.addState(state_adapter_save_recover_data, data);
        m_adapterMachine.delState(state_adapter_save_recover_data);
    }
    
    /*******************************************************************
    gameLoadRecoverData - Загрузить данные, сохранённые ранее.
    */
    public void gameLoadRecoverData()
    {
        if (m_adapterMachine.checkState(state_adapter_game_drop)) 
            return;   
        
        if (!m_adapterMachine.findState(state_adapter_game_run)) 
            return;   
        
        // Unlike saving, loading does not require a seated player. The state stays set until
        // receiveMsgLoadRecoverData removes it.
        m_adapterMachine.addState(state_adapter_load_recover_data);
    }
    
    /*******************************************************************
    gameSend - Отправить данные сопернику. 
                data - сообщение; 
                u - пользователь-соперник. 
    */
    public void gameSend(LGData data, VELDETOUser u)
    {
        if (m_adapterMachine.checkState(state_adapter_game_drop)) 
            return;   
        
        if (!m_connectionMachine.checkState(state_user_player_enter)) 
            return;
        
        // The two-element list tells sendGamePacket to address the packet to u; gameSendAll passes
        // a one-element list instead.
        List<object> array = new List<object>(){data, u}; 
        m_adapterMachine.addState(state_adapter_game_packet, array);
        m_adapterMachine.delState(state_adapter_game_packet);
    }
    
    /*******************************************************************
    gameSendAll - Отправить данные все участникам.
    */
    public void gameSendAll(LGData data)
    {
        if (m_adapterMachine.checkState(state_adapter_game_drop)) 
            return;   
        
        // There is no role check here, so any user of a game that is not dropped can broadcast.
        // The one-element list sends the packet without a target id.
        m_adapterMachine.addState(state_adapter_game_packet, new List<object>(){data});
        m_adapterMachine.delState(state_adapter_game_packet);
    }
    
    /*******************************************************************
    gameRandom - Запросить массив случайных целых чисел.
    */
    public void gameRandom(int size, int max)
    {
        if (m_adapterMachine.checkState(state_adapter_game_drop)) 
            return;   
        
        if (!m_connectionMachine.checkState(state_user_player_enter)) 
            return;
        
        // Size and max travel as a two-element list that sendRandom reads by index. The state
        // stays set until receiveMsgRandom deletes it.
        List<int> array = new List<int>(){size, max}; 
        m_adapterMachine.addState(state_adapter_random, array);
    }
    
    /*******************************************************************
    gameShuffle - Запросить размешанный массив чисел.
    */
    public void gameShuffle(int size)
    {
        if (m_adapterMachine.checkState(state_adapter_game_drop)) 
            return;   
        
        if (!m_connectionMachine.checkState(state_user_player_enter)) 
            return;
        
        // The size is boxed into the state's object and unboxed with a cast in the shuffle
        // callback.
        m_adapterMachine.addState(state_adapter_shuffle, size);
    }

    /*******************************************************************
    gameVoting - Начать голосование.
    */
    public void gameVoting(LGData results, string subject)
    {
        if (m_adapterMachine.checkState(state_adapter_game_drop)) 
            return;   
        
        if (!m_adapterMachine.findState(state_adapter_game_run)) return;   
        if (!m_connectionMachine.checkState(state_user_player_enter)) return;   
        
        // The voting state marks a request in flight, which receiveMsgVotingRequest steps and
        // deletes. The request itself is sent directly below rather than from a state callback.
        m_adapterMachine.addState(state_adapter_voting);
        
        // Body layout: a root data node with a child data node that carries the subject attribute
        // and, inside it, the results node.
        LGData data = new LGData("data");
        data.nodeAdd("data");
        data.attrAddStr("data.subject", subject);
        data.node("data").nodeAdd(results);
        
        sendVotingRequest(data);
    }
    
    /*******************************************************************
    gameVotingMiss - Начать голосование на тему пропуск.
    */
    public void gameVotingMiss(LGData results)
    {
        // The subject strings of these wrappers are the ones receiveCmdVotingRequest dispatches
        // on, so in a distributed game a vote started here reaches other players through the
        // matching rootVoting callback.
        gameVoting(results, "voting_miss");
    }
    
    /*******************************************************************
    gameVotingPlayerDrop - Начать голосование на тему выход игрока.
    */
    public void gameVotingPlayerDrop(LGData results)
    {
        gameVoting(results, "player_drop");
    }
    
    /*******************************************************************
    gameVotingPlaceDrop - Начать голосование на тему вставать (освободить) игровое место.
    */
    public void gameVotingPlaceDrop(VELDETOPlace place)
    {
        if (m_adapterMachine.checkState(state_adapter_game_drop)) 
            return;   
        
        if (!m_adapterMachine.findState(state_adapter_game_run)) return;   
        if (!m_connectionMachine.checkState(state_user_player_enter)) return;   
        // A place that does not belong to this table is ignored. The body carries the place id
        // where other votes carry results, and receiveCmdVotingRequest reads it back as the id of
        // the first child.
        if (!m_table.m_places.Contains(place)) return;
         
        m_adapterMachine.addState(state_adapter_voting);
        
        LGData data = new LGData("data");
        data.nodeAdd("data");
        data.attrAddStr("data.subject", "place_drop");
        data.nodeAdd("data.place");
        data.attrAddInt("data.place.id", place.m_id);
        
        sendVotingRequest(data);
    }
    
    /*******************************************************************
    gameVotingDraw - Начать голосование на тему ничья (если определены условия для такого вида овончания игры).
    */
    public void gameVotingDraw(LGData results)
    {
        gameVoting(results, "draw");
    }
    
    /*******************************************************************
    gameVotingSurrender - Начать голосование на тему сдаться (если определены условия для такого вида овончания игры).
    */
    public void gameVotingSurrender(LGData results)
    {
        gameVoting(results, "surrender");
    }
    
    /*******************************************************************
    gameVotingEnd - Начать голосование на тему завершить игру (если определены условия для такого вида овончания игры).
    */
    public void gameVotingEnd(LGData results)
    {
        gameVoting(results, "finish");
    }
    
    /*******************************************************************
    gameVotingRoundEnd - Начать голосование на тему завершить раунд (если определены условия для такого вида овончания раунда).
    */
    public void gameVotingRoundEnd(LGData results)
    {
        gameVoting(results, "round_end");
    }
    
    /*******************************************************************
    gameVotingCustom - Начать голосование на тему определенную пользователем.
    */
    public void gameVotingCustom(LGData data, string subject)
    {
        if (m_adapterMachine.checkState(state_adapter_game_drop)) 
            return;   
        
        if (!m_adapterMachine.findState(state_adapter_game_run)) return;   
        if (!m_connectionMachine.checkState(state_user_player_enter)) return;  
        
        logMsg("gameIntention not implemented!");
    }
    
    /*******************************************************************
    gameVotingAccept - Состояние подтверждения голосования.
    */
    public void gameVotingAccept()
    {
        if (m_adapterMachine.checkState(state_adapter_game_drop)) 
            return;   
        
        if (!m_adapterMachine.findState(state_adapter_game_run)) return;   
        if (!m_adapterMachine.findState(state_adapter_voting_in_progress)) return;   
        if (!m_connectionMachine.checkState(state_user_player_enter)) return;   
        
        // The voting state is added again to mark this answer as a request in flight; the accept
        // reply handler deletes it.
        m_adapterMachine.addState(state_adapter_voting);
        
        // Distributed games answer through the generic voting_accept request with the stored
        // subject. Centralized games pick their request by subject, so only draw and finish
        // subjects lead to a call.
        if (isDistributedGame())
        {
            sendVotingAccept();
            return;
        }
        
        if (m_votingSubject.Equals("draw"))
        {
            sendDrawAccept();
        }
        else if (m_votingSubject.Equals("finish"))
        {
            sendFinishAccept();
        }
    }
    
    /*******************************************************************
    gameVotingDecline - Состояние отказа голосования.
    */
    public void gameVotingDecline()
    {
        if (m_adapterMachine.checkState(state_adapter_game_drop)) 
            return;   
        
        if (!m_adapterMachine.findState(state_adapter_game_run)) return;   
        if (!m_adapterMachine.findState(state_adapter_voting_in_progress)) return;   
        if (!m_connectionMachine.checkState(state_user_player_enter)) return;   
        
        // Declining follows the same routing as accepting: generic voting_decline for distributed
        // games, a subject-specific request for centralized ones.
        m_adapterMachine.addState(state_adapter_voting);
        
        if (isDistributedGame())
        {
            sendVotingDecline();
            return;
        }
        
        if (m_votingSubject.Equals("draw"))
        {
            sendDrawDecline();
        }
        else if (m_votingSubject.Equals("finish"))
        {
            sendFinishDecline();
        }
    }
    
    /*******************************************************************
    gameVotingDrop - Состояние удаления процесса голосования.
    */
    public void gameVotingDrop()
    {
        if (m_adapterMachine.checkState(state_adapter_game_drop)) 
            return;   
        
        if (!m_adapterMachine.findState(state_adapter_game_run)) return;   
        if (!m_adapterMachine.findState(state_adapter_voting_in_progress)) return;   
        if (!m_connectionMachine.checkState(state_user_player_enter)) return;   
        
        // Withdrawing a vote is the same for both game types. Its reply clears voting_in_progress
        // whether the server accepts or refuses.
        m_adapterMachine.addState(state_adapter_voting);
        
        sendVotingDrop();
    }
    
    /*******************************************************************
    gameRoundAccept - Игрок хочет поиграть в раунд.
    */
    public void gameRoundAccept()
    {
        if (m_adapterMachine.checkState(state_adapter_game_drop)) 
            return;   
        
        if (!m_adapterMachine.findState(state_adapter_game_run)) return;   
        if (!m_adapterMachine.findState(state_adapter_round_offer)) return; 
        if (!m_connectionMachine.checkState(state_user_player_enter)) return;   

        // round_accept is added on top of round_offer, so the offer stays until
        // receiveCmdRoundBegin or a reply error removes both.
        m_adapterMachine.addState(state_adapter_round_accept);
    }

    /*******************************************************************
    gameRoundDecline - Игрок не хочет поиграть в раунд.
    */
    public void gameRoundDecline()
    {
        if (m_adapterMachine.checkState(state_adapter_game_drop)) 
            return;   
        
        if (!m_adapterMachine.findState(state_adapter_game_run)) return;  
        if (!m_adapterMachine.findState(state_adapter_round_offer)) return;  
        if (!m_connectionMachine.checkState(state_user_player_enter)) return;   

        // Declining enters round_decline with goToState, whose callback sends sendRoundDecline,
        // while accepting adds a state on top of the offer.
        m_adapterMachine.goToState(state_adapter_round_decline);
    }
    
    /*******************************************************************
    gameTurnOfferCancel - Выключить предложение о том ходить/не ходить.
    */
    public void gameTurnOfferCancel(VELDETOPlace place)
    {
        if (m_adapterMachine.checkState(state_adapter_game_drop)) 
            return;   
        
        if (!m_adapterMachine.findState(state_adapter_game_run)) return;   
        if (!m_adapterMachine.findState(state_adapter_round_run)) return; 
        if (!m_connectionMachine.checkState(state_user_player_enter)) return;   

        // Any place may be given, not only the player's own. turnOfferCancel removes turn_offer
        // only when the place belongs to this user.
        turnOfferCancel(place);
    }

    /*******************************************************************
    gameTurnMake - Возвращает результат сделанного хода. <br>
                    turn - это сделанный ход. Данные которые в ходе попадают в файл репликаций и анализируются в дальнейшем.
    */
    public void gameTurnMake(LGData data)
    {
        if (m_adapterMachine.checkState(state_adapter_game_drop)) 
            return;   
        
        if (!m_adapterMachine.findState(state_adapter_game_run)) return;   
        if (!m_adapterMachine.findState(state_adapter_round_run)) return; 
        // turn_offer is set only when a turn offer named this user, so a turn can be sent only
        // during the user's own offer.
        if (!m_adapterMachine.findState(state_adapter_turn_offer)) return; 
        if (!m_connectionMachine.checkState(state_user_player_enter)) return;   
        
        if (!data.isName("turn"))
        {
            logMsg("gameTurnMake only data with 'turn' name is allowed!");
        }
        
        // Same add-then-delete pattern as packets: adding sends the turn through sendTurnMake, and
        // deleting frees the state while turn_offer stays until the reply.
        m_adapterMachine.addState(state_adapter_turn_make, data);
        m_adapterMachine.delState(state_adapter_turn_make);
    }
    
    /*******************************************************************
    gameVotingSurrender - Запрос сдаться.
    */
    public void gameVotingSurrender()
    {
        if (m_adapterMachine.checkState(state_adapter_game_drop)) 
            return;   
        
        if (!m_adapterMachine.findState(state_adapter_game_run)) return;   
        if (!m_connectionMachine.checkState(state_user_player_enter)) return;   
        
        // This parameterless overload sends the centralized surrender request. The overload taking
        // results goes through the generic voting request instead.
        m_adapterMachine.addState(state_adapter_voting);
        sendSurrenderRequest();
    }
    
    /*******************************************************************
    gameVotingDraw - Запрос ничью.
    */
    public void gameVotingDraw()
    {
        if (m_adapterMachine.checkState(state_adapter_game_drop)) 
            return;   
        
        if (!m_adapterMachine.findState(state_adapter_game_run)) return;   
        if (!m_connectionMachine.checkState(state_user_player_enter)) return;   
        
        // The centralized draw request; its reply handler sets the subject to draw once the server
        // accepts it.
        m_adapterMachine.addState(state_adapter_voting);
        sendDrawRequest();
    }

    /*******************************************************************
    gameVotingEnd - Запрос закончить игру.
    */
    public void gameVotingEnd()
    {
        if (m_adapterMachine.checkState(state_adapter_game_drop)) 
            return;   
        
        if (!m_adapterMachine.findState(state_adapter_game_run)) return;   
        if (!m_connectionMachine.checkState(state_user_player_enter)) return;   
        
        m_adapterMachine.addState(state_adapter_voting);
        sendFinishRequest();
    }
              
    /*******************************************************************
    gameTop - Показать окно стола наверху(на переднем плане).
    */
    public void gameTop()
    {
        if (m_adapterMachine.checkState(state_adapter_game_drop)) 
            return;   
        
        logMsg("gameTop not implemented!");
    }
    
    /*******************************************************************
    gameDrop - Bыйти из игры с любого положения. 
              До этого вызова, запрос обрабатывался игрой!<br>
              Адаптер будет принудительно закрыт.<br>
              Игра будет закрыта.
    */
    public void gameDrop()
    {
        // Same as destroy with down false; a later createGame on this adapter does nothing.
        destroy(false);
    }
    
    /*******************************************************************
    gameSetUpTurnTimerAndGameTimer - Устанавливает начальные значения игрового и пошагового таймеров.
     время в секундах.
    */
    public bool gameSetUpTurnTimerAndGameTimer(int turnTime, int gameTime, VELDETOPlace place)
    {
        if (m_adapterMachine.checkState(state_adapter_game_drop))
            return false;
        
        // Allowed before the game starts as well. Only places of this table are accepted, and
        // false tells the caller the call was ignored.
        if (!m_table.m_places.Contains(place))
            return false;
            
        place.setUpTurnTimerAndGameTimer(turnTime, gameTime);
        logMsg("gameSetUpTurnTimerAndGameTimer place - " + place.m_id +" turnTime - " + place.m_currentTurnTime + " gameTime - " + place.m_currentGameTime);
        
        return true;
    }
     
    /*******************************************************************
    gameSetUpCurrentTurnTimerAndGameTimer - Устанавливает текущие значения игрового и пошагового таймеров.
     время в милисекундах.
    */
    public bool gameSetUpCurrentTurnTimerAndGameTimer(int turnTime, int gameTime, VELDETOPlace place)
    {
        if (m_adapterMachine.checkState(state_adapter_game_drop))
            return false;
        
        // The same place check as the setup above; this variant sets the current counters rather
        // than the starting values.
        if (!m_table.m_places.Contains(place))
            return false;
            
        place.setUpCurrentTurnTimerAndGameTimer(turnTime, gameTime);
        logMsg("gameSetUpCurrentTurnTimerAndGameTimer place - " + place.m_id +" turnTime - " + place.m_currentTurnTime + " gameTime - " + place.m_currentGameTime);
        
        return true;
    }
    
    /*******************************************************************
    gameStartTimerForPlace - Запускает таймер пошагового отсчета времени для данного игрового места стола. 
                              Значение счетчика будет установлено на значение указанное в параметре m_turnTime.
    */
    public bool gameStartTimerForPlace(VELDETOPlace place)
    {
        if (m_adapterMachine.checkState(state_adapter_game_drop))
            return false;
        
        if (!m_adapterMachine.findState(state_adapter_game_run))
            return false;
        
        if (!m_table.m_places.Contains(place))
            return false;
            
        // Each start refills the current turn counter with the full per-turn value, so a paused
        // and restarted timer does not resume where it stopped. The game counter is left as it is.
        place.m_currentTurnTime = place.m_turnTime;
        place.m_running = true;
        
        logMsg("gameStartTimerForPlace place - " + place.m_id +" turnTime - " + place.m_currentTurnTime + " gameTime - " + place.m_currentGameTime);
        return true;
    }
    
    /*******************************************************************
    gameStopTimerForPlace - Останавливает таймер пошагового отсчета времени для данного игрового места стола
    */
    public void gameStopTimerForPlace(VELDETOPlace place)
    {
        // Stopping only clears m_running; the counters keep their values, and onTimer simply stops
        // subtracting from them.
        if (!m_table.m_places.Contains(place))
            return;
            
        place.m_running = false;
        logMsg("gameStopTimerForPlace place - " + place.m_id +" turnTime - " + place.m_currentTurnTime + " gameTime - " + place.m_currentGameTime);
    }
 
    /*******************************************************************
    gameTimerEvent - Событие срабатывания таймера. 
    */
    private void onTimer(LGEvent data)
    {
        // Elapsed milliseconds since the previous tick are taken before any early return, so
        // m_time always advances. If it did not, the first tick after a pause would subtract the
        // whole pause from the running timers. With a 250 ms schedule, now is normally about 250.
        int now = (int)(LGCommon.now() - m_time);
        m_time = g_time = LGCommon.now();
        
        if (m_adapterMachine.checkState(state_adapter_game_drop))
            return;
        
        if (!m_adapterMachine.findState(state_adapter_game_run))
            return;
            
        // Only running places lose time. The turn counter shrinks by the elapsed time on every
        // tick, and the game counter shrinks only on ticks where the turn counter reads 0. Example
        // with 250 ms ticks and a 1000 ms turn: ticks one to three leave 750, 500 and 250; the
        // fourth reaches 0 and also takes 250 from the game counter, and later ticks keep draining
        // the game counter while the place runs.
        foreach (VELDETOPlace place in m_table.m_places)
        {
            if (place.m_running)
            {
                place.reduceCurrentTurnTimer(now);
                if (isDistributedGame())
                {
                    // In a distributed game the client reports time-outs. rootTurnTimeIsUpForPlace
                    // is called on every tick that the turn counter reads 0 while the place runs.
                    // When the game counter reaches 0 the place is stopped before
                    // rootGameTimeIsUpForPlace, so that call happens only once.
                    ILGGameDistributed1 game = m_game as ILGGameDistributed1;
                    if (place.m_currentTurnTime == 0)
                    {
                        if (game != null)
                            game.rootTurnTimeIsUpForPlace(place);
                            
                        place.reduceCurrentGameTimer(now);
                    }
                    if (place.m_currentGameTime == 0)
                    {
                        place.m_running = false;
                        game.rootGameTimeIsUpForPlace(place);
                    }
                }
                else
                {
     
                    // A centralized game only counts down locally; no time-out is reported to the
                    // game from here.
                    if (place.m_currentTurnTime == 0)
                        place.reduceCurrentGameTimer(now);
                }
            }
        }
    }

    /*******************************************************************
    gameIsTimerRunningForPlace - Возвращает значение запущенности таймера пошагового отсчета времени для данного игрового места стола
    */
    public bool gameIsTimerRunningForPlace(VELDETOPlace place)
    {
        if (!m_table.m_places.Contains(place))
            return false;
            
        // False also for a place that does not belong to this table.
        return place.m_running;
    }
    
    /*******************************************************************
    gameCurrentTurnTimeForPlace - Возвращает значение таймера пошагового отсчета времени для данного игрового места стола
    Время передаётся сервером в секундах, но возвращаемое значение устанавливается в милисекундах.
    */
    public int gameCurrentTurnTimeForPlace(VELDETOPlace place)
    {
        // -1 marks a place that is not on this table.
        if (!m_table.m_places.Contains(place))
            return -1;
            
        return place.m_currentTurnTime;
    }
    
    /*******************************************************************
    gameCurrentGameTimeForPlace - Возвращает значение игрового таймера для данного игрового места стола
    Время передаётся сервером в секундах, но возвращаемое значение устанавливается в милисекундах.
    */
    public int gameCurrentGameTimeForPlace(VELDETOPlace place)
    {
        if (!m_table.m_places.Contains(place))
            return -1;
            
        return place.m_currentGameTime;
    }

    private bool gameNotification()
    {
        // The game hears about other users only once the local user has reached seat choosing, a
        // seat or a watcher's place. Updates arriving while it is a plain waiter or a creator
        // change only the table model.
        bool result =  m_connectionMachine.findState(state_user_chooser_enter) ||
                       m_connectionMachine.checkState(state_user_player_enter) ||
                       m_connectionMachine.checkState(state_user_watcher_enter);
                       
        if (!result)
        {
            logMsg("gameNotification We will not notify the game about this event!");
        }
        
        return result;
    }

    //---- sendClientReady --------------------------------------
     
    private void sendClientReady()
    {
        // Every table request path starts with the table's m_path; this reply is routed to
        // receiveMsgClientReady.
        string msg_for_server = m_table.m_path + "/client_ready";
        
        logMsg("<color=green><b>sendClientReady</b></color>");
        
        LGApplication.app().session().sendServer(msg_for_server, null, this, receiveMsgClientReady);
    }
    
    private void receiveMsgClientReady(LGEvent e)
    {
        // A reply that arrives after destroy finds m_game null and is dropped; the other reply
        // handlers begin with the same guard.
        if (m_game == null)
            return;
            
        LGSessionRequest req = (LGSessionRequest)e.m_data; 
        logMsg("<color=green><b>receiveMsgClientReady</b></color> " + req.msg().toPrettyString());
        
        // A failed handshake puts the adapter in the error state and passes the server's error to
        // the game.
        if (req.isError())
        {
            logMsg("<color=red><b>receiveMsgClientReady</b></color> ERROR - " + req.error());
            m_adapterMachine.goToState(state_adapter_error);
            m_game.rootError(new LGError(req.error())); 
            
            return;
        }
        
        LGData user = req.msg().node("user");
        // A reply without a user node ends the handshake here, leaving the adapter in
        // client_ready.
        if (user == null)
            return;
            
        m_adapterMachine.doStepForState(state_adapter_client_ready);
        
        // game_id is stored before setShouldChangeOrder runs, because the renumbering decision
        // depends on it.
        m_gameId = user.attrInt("game_id");
        
        m_isTheLatestServer = false;
        if (user.isAttr("game_version") &&
            user.attrStr("game_version").Equals("1.2"))
            m_isTheLatestServer = true;
            
        setShouldChangeOrder();

        // The server's intention is kept so gameIntention can check the game's answer against it.
        // The game is asked for its answer through rootIntention only after the adapter has
        // entered the intention state.
        m_selfId    = user.attrInt("id");
        m_intention = user.attrInt("intention");
        m_connectionMachine.goToState(state_user_waiter);
        m_adapterMachine.addState(state_adapter_intention);
        
        m_game.rootIntention(m_intention);
        
        // A convention already on the table is stored and points to the non-creator path; none
        // points to the creator path, where the game builds one and calls gameApplyConvention. The
        // state added here is the last member of the list paired with each path in
        // createStateLibrary.
        LGData convention = req.msg().node("convention");
        if (convention != null)
        {
            m_table.m_convention.m_xml = convention;
            m_adapterMachine.addState(state_adapter_convention_has_already_been_applied);
        }
        else
        {
            m_adapterMachine.addState(state_adapter_there_is_no_convention);
        }
    }

    //---- creatorEnter -----------------------------------------
    
    private void creatorEnter()
    {
        logMsg("creatorEnter");
        
        // creator_enter marks the user as the table's creator; destroy and receiveMsgContext read
        // it to send rootCreatorLeave.
        m_connectionMachine.addState(state_user_creator_enter);
        m_game.rootCreatorEnter(m_table);
    }

    //---- nonCreatorEnter --------------------------------------
    
    private void nonCreatorEnter()
    {
        logMsg("nonCreatorEnter");
        
        // A non-creator skips the convention step and asks for the table context at once.
        m_connectionMachine.addState(state_user_non_creator_enter);
        m_adapterMachine.goToState(state_adapter_context); 
    }
    
    //---- sendApplyConvention ----------------------------------
    
    private void sendApplyConvention(LGData convention)
    {
        LGData data = new LGData("data");
        // The convention node is wrapped under a data root before sending.
        data.nodeAdd(convention);
        
        string msg_for_server = m_table.m_path + "/apply_convention";

        logMsg("<color=green><b>sendApplyConvention</b></color> " + data.toPrettyString());
        
        LGApplication.app().session().sendServer(msg_for_server, data, this, receiveMsgApplyConvention);
    }
    
    private void receiveMsgApplyConvention(LGEvent e)
    {
        if (m_game == null)
            return;
            
        LGSessionRequest req = (LGSessionRequest)e.m_data; 
        logMsg("<color=green><b>receiveMsgApplyConvention</b></color> " + req.msg().toPrettyString());
        
        if (req.isError())
        {
            logMsg("<color=red><b>receiveMsgApplyConvention</b></color> ERROR - " + req.error());
            // On refusal the creator state is restored through goToStateWithoutAction rather than
            // goToState. The adapter is then marked as errored, and the game is told the creator
            // step ended with the server's error.
            m_adapterMachine.goToStateWithoutAction(state_adapter_creator); 
            m_adapterMachine.addState(state_adapter_error);
            m_game.rootCreatorLeave(new LGError(req.error())); 
            
            return;
        }
        
        LGData convention = req.msg().node("convention");
        // The returned convention replaces the table's copy even when it is null; a reply without
        // a convention stops here, and no context request follows.
        m_table.m_convention.m_xml = convention;
        if (convention == null)
            return;
        
        m_adapterMachine.doStepForState(state_adapter_apply_convention);
        // Success moves on to context, so creators and non-creators both end up in
        // receiveMsgContext.
        m_adapterMachine.goToState(state_adapter_context);
    }

    //---- sendContext ------------------------------------------
    
    private void sendContext()
    {
        string msg_for_server = m_table.m_path + "/context";
        
        logMsg("<color=green><b>sendContext</b></color>");
        
        // The context reply carries the table node that receiveMsgContext hands to parseTableData.
        LGApplication.app().session().sendServer(msg_for_server, null, this, receiveMsgContext);
    }
    
    private void receiveMsgContext(LGEvent e)
    {
        if (m_game == null)
            return;
            
        LGSessionRequest req = (LGSessionRequest)e.m_data; 
        logMsg("<color=green><b>receiveMsgContext</b></color> " + req.msg().toPrettyString());
        
        if (req.isError())
        {
            logMsg("<color=red><b>receiveMsgContext</b></color> ERROR - " + req.error());
            m_adapterMachine.goToState(state_adapter_error);
            m_game.rootError(new LGError(req.error())); 
            
            return;
        }
        
        // Command handlers are signed only once the context reply succeeds. sleepGame's
        // eventUnsignAll removes them again, and wakeGame re-signs them through a new context.
        m_adapterMachine.doStepForState(state_adapter_context);
        
        eventSign(m_table.m_path + "/table_update", receiveCmdTableUpdate);
        eventSign(m_table.m_path + "/game_accept", receiveCmdGameAccept);
        eventSign(m_table.m_path + "/game_offer", receiveCmdGameOffer);
        eventSign(m_table.m_path + "/game_begin", receiveCmdGameBegin);
        eventSign(m_table.m_path + "/player_to_watcher", receiveCmdPlayerToWatcher);
        
        // Only the commands of the game's protocol are signed: game packets, saves and voting for
        // distributed games, or rounds, turns, draw and finish for centralized ones.
        if (isDistributedGame())
        {
            eventSign(m_table.m_path + "/save", receiveCmdSaveRecoverData);
            eventSign(m_table.m_path + "/game", receiveCmdGame);
            eventSign(m_table.m_path + "/voting_request", receiveCmdVotingRequest);
            eventSign(m_table.m_path + "/voting_accept", receiveCmdVotingAccept);
            eventSign(m_table.m_path + "/voting_decline", receiveCmdVotingDecline);
            eventSign(m_table.m_path + "/voting_close", receiveCmdVotingClose); 
            eventSign(m_table.m_path + "/voting_drop", receiveCmdVotingDrop);
        }
        else
        {
            eventSign(m_table.m_path + "/round_offer", receiveCmdRoundOffer);
            eventSign(m_table.m_path + "/round_accept", receiveCmdRoundAccept);
            eventSign(m_table.m_path + "/round_decline", receiveCmdRoundDecline);
            eventSign(m_table.m_path + "/round_begin", receiveCmdRoundBegin);
            eventSign(m_table.m_path + "/round_end", receiveCmdRoundEnd);
            
            eventSign(m_table.m_path + "/turn_offer", receiveCmdTurnOffer);
            eventSign(m_table.m_path + "/turn_make", receiveCmdTurnMake);
            
            eventSign(m_table.m_path + "/draw_request", receiveCmdDrawRequest);
            eventSign(m_table.m_path + "/draw_accept", receiveCmdDrawAccept);
            eventSign(m_table.m_path + "/draw_decline", receiveCmdDrawDecline);
            eventSign(m_table.m_path + "/finish_request", receiveCmdFinishRequest);
            eventSign(m_table.m_path + "/finish_accept", receiveCmdFinishAccept);
            eventSign(m_table.m_path + "/finish_decline", receiveCmdFinishDecline);
        }
        
        // game_end is signed for both game types.
        eventSign(m_table.m_path + "/game_end", receiveCmdGameEnd);

        // parseTableData returns false in the replace case, where the reply already puts the user
        // at the table as player or watcher. The adapter then clears the intention, tells the game
        // the user has entered with the current table data, and asks the lobby for the table
        // status, skipping the waiter steps below.
        if (!parseTableData(req.msg()))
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
    
            sendTableStatus();
            return;
        }
        
        // Otherwise the user is expected to be a waiter; a mismatch is only logged.
        if (!m_connectionMachine.findState(state_user_waiter))
        {
            logMsg("receiveMsgContext  We have to be a waiters!");
        }
        
        // The creator or non-creator role ends here, and only the creator's end is reported to the
        // game.
        if (m_connectionMachine.delState(state_user_creator_enter))
        {
            m_connectionMachine.addState(state_user_creator_leave);
            m_game.rootCreatorLeave(null);
        }
        else if (m_connectionMachine.delState(state_user_non_creator_enter))
        {
            m_connectionMachine.addState(state_user_non_creator_leave); 
        }
         
        // The intention decides the next step. 1 makes the user a seat chooser and hands the table
        // to the game through rootWaiterEnter, so the game later calls gamePlayerEnterToPlace with
        // its choice; 3 requests a seat at once with -1; 2 requests watching. These go through the
        // public methods, which still see the intention because only the reply handlers reset it.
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
        else if (m_intention == watcherIntention)  
        {    
            gameWatcherEnter();
        }
    }

    private bool parseTableData(LGData data)
    {
        // The reply must contain a table node; its users node may be missing.
        LGData table = data.node("table");
        LGData users = table.node("users");

        // With seat renumbering, each listed user's places attribute is overwritten with its
        // 1-based position in the list before the model reads it. Example: users listed with
        // places 4 and 2 become places 1 and 2.
        if (users != null && m_shouldChangeOrder)
        {
            for (int i = 0; i < users.nodeCount(); i++)
            {
                LGData node = users.node(i);
                int id = node.attrInt("id");
                // Only the last entry of a comma-separated places value is taken, and here it
                // serves just the log line.
                int prev_place = LGCommon.stringToInt(node.attrStr("places").Split(',').Last());
                int new_place = i + 1;
                logMsg("parseTableData  CHANGED user - " + id + ", place from - " + prev_place + " to - " + new_place);
                node.attrSet("places", new_place);
            }
        }

        // For centralized games every place timer is cleared and reset to the table's turn and
        // game times both before and after the table and users are read. Each place therefore ends
        // this call with the table's times as they stand after the model update.
        if (!isDistributedGame())
        {
            clearAllTimers();
            foreach (VELDETOPlace place in m_table.m_places)
            {
                place.setUpTurnTimerAndGameTimer(m_table.m_turnTime, m_table.m_gameTime);
            }
        }

        m_table.updateTableModelByXmlData(table);
        
        if (users != null)
        {
            // Per-user time data is applied only for centralized games.
            m_table.updateUsersDataByXmlDataWithTimeUpdate(users, !isDistributedGame());
        }
        
        if (!isDistributedGame())
        {
            clearAllTimers();
            foreach (VELDETOPlace place in m_table.m_places)
            {
                place.setUpTurnTimerAndGameTimer(m_table.m_turnTime, m_table.m_gameTime);
            }
        }

        // The replace case. The user's role is taken from the table's player and watcher lists,
        // then each ';'-separated token of the game's state attribute sets the adapter state.
        if (table.attrBool("replace"))
        {
            if (m_table.playerById(m_selfId) != null)
            {
                m_connectionMachine.goToState(state_user_player_enter);
            }
            else if (m_table.watcherById(m_selfId) != null)
            {
                m_connectionMachine.goToState(state_user_watcher_enter);
            }
                
                
            string[] arrayState = table.node("game").attrStr("state").Split(';');
            foreach (string state in arrayState)
            {
                // A seated player at a table waiting for users or for the game returns to
                // game_ready without a new game_ready request.
                if (state.Equals("user_wait") && m_connectionMachine.checkState(state_user_player_enter)) 
                {
                    m_adapterMachine.goToStateWithoutAction(state_adapter_game_ready);
                    
                }

                if (state.Equals("game_wait") && m_connectionMachine.checkState(state_user_player_enter)) 
                {
                    m_adapterMachine.goToStateWithoutAction(state_adapter_game_ready);
                }
                // A round waiting or running means the game is on. A player saves the table to
                // file, the adapter moves to game_run, and for a running round in a centralized
                // game round_run is added too.
                if (state.Equals("round_wait")) 
                {
                    if (m_connectionMachine.checkState(state_user_player_enter)) 
                    {
                        m_table.saveTableToFile();
                    }
                    m_adapterMachine.goToState(state_adapter_game_run);
                    
                }
                if (state.Equals("round_run")) 
                {
                    if (m_connectionMachine.checkState(state_user_player_enter)) 
                    {
                        m_table.saveTableToFile();
                    }
                    m_adapterMachine.goToState(state_adapter_game_run);
                    if (!isDistributedGame())
                    {
                        m_adapterMachine.addState(state_adapter_round_run);
                    }
                }
                // A vote in progress in a distributed game is restored, so the player can still
                // answer it with gameVotingAccept or gameVotingDecline.
                if (isDistributedGame() && state.Equals("voting")) 
                {
                    m_adapterMachine.addState(state_adapter_voting_in_progress);
                }
            }
            // false tells the caller the replace case was handled; true means the user must still
            // go through the waiter steps.
            return false;
        }
        return true;

    }
    
    private  LGData tableData()
    {
        // Builds the data passed to the game on entry: the convention if the table has one, then
        // either the full table XML for centralized games or, for distributed games, the recover
        // data loaded by receiveMsgLoadRecoverData once the game runs.
        LGData data = new LGData("table_data");
        if (m_table.m_convention.m_xml != null)
        {
            data.nodeAdd(m_table.m_convention.m_xml);
        }
        if (!isDistributedGame())
        {
            data.nodeAdd(m_table.toXmlFull());
        }
        else if (m_adapterMachine.findState(state_adapter_game_run) && m_table.m_data != null)
        {
            data.nodeAdd(m_table.m_data);
        }

        logMsg("<color=green><b>tableData</b></color> " + data.toPrettyString());
        return data;
    }
    
    //---- waiterToplayer ---------------------------------------
       
    private void sendWaiterToPlayer(int pid)
    {
        LGData data = new LGData("data");
        data.nodeAdd("place");
        // The chosen place travels as the pid attribute of a place node, with -1 when none was
        // chosen.
        data.attrAddInt("place.pid", pid);
        
        string msg_for_server = m_table.m_path + "/waiter_to_player";

        logMsg("<color=green><b>sendWaiterToPlayer</b></color> " + data.toPrettyString());
        
        LGApplication.app().session().sendServer(msg_for_server, data, this, receiveMsgWaiterToPlayer);
    }
    
    private void receiveMsgWaiterToPlayer(LGEvent e)
    {
        if (m_game == null)
            return;
            
        LGSessionRequest req = (LGSessionRequest)e.m_data; 
        logMsg("<color=green><b>receiveMsgWaiterToPlayer</b></color> " + req.msg().toPrettyString());
        
        // The place is looked up before the outcome is known, so even an error report names the
        // place last recorded for this user.
        VELDETOPlace place_for_data = m_table.lastPlaceForPlayerWithId(m_selfId);
        
        if (req.isError())
        {
            logMsg("<color=red><b>receiveMsgWaiterToPlayer</b></color> ERROR - " + req.error());
            m_adapterMachine.goToState(state_adapter_error);
            
            // On error, a user who had reached seat choosing is told the waiter step failed;
            // otherwise the failure is reported as a failed player entry.
            if (m_connectionMachine.findState(state_user_chooser_enter))
            {
                m_game.rootWaiterLeave(new LGError(req.error())); 
            }
            else
            {
                m_game.rootPlayerEnter(new LGError(req.error()), m_table, place_for_data, null);  
            }
            
            return;
        }
        
        m_adapterMachine.doStepForState(state_adapter_waiter_to_player);
        
        // The chooser role ends first. Then the user becomes a player and the intention is reset,
        // so the intention-gated entries do not fire again.
        if (m_connectionMachine.delState(state_user_chooser_enter))
        {
            m_game.rootWaiterLeave(null); 
        }
        
        m_connectionMachine.goToState(state_user_player_enter);
        m_intention = 0;

        LGData user = req.msg().node("user");
        m_table.updateUserDataByXmlDataWithTimeUpdate(user, !isDistributedGame());

        // In a centralized game the new player's place starts stopped; a later turn offer starts
        // it.
        if (!isDistributedGame())
        {
            place_for_data.m_running = false;
        }

        m_game.rootPlayerEnter(null, m_table, place_for_data, tableData());
        
        // Entering game_ready sends game_ready to the server through sendGameReady.
        m_adapterMachine.goToState(state_adapter_game_ready);
    }
    
    //---- sendWaiterToWatcher ------------------------
    
    private void sendWaiterToWatcher()
    {
        // This request carries only an empty data root.
        LGData data = new LGData("data");
        
        string msg_for_server = m_table.m_path + "/waiter_to_watcher";
        
        logMsg("<color=green><b>sendWaiterToWatcher</b></color> " + data.toPrettyString());

        LGApplication.app().session().sendServer(msg_for_server, data, this, receiveMsgWaiterToWatcher);   
    }

    private void receiveMsgWaiterToWatcher(LGEvent e)
    {
        if (m_game == null)
            return;
            
        LGSessionRequest req = (LGSessionRequest)e.m_data; 
        logMsg("<color=green><b>receiveMsgWaiterToWatcher</b></color> " + req.msg().toPrettyString());
        
        if (req.isError())
        {
            logMsg("<color=red><b>receiveMsgWaiterToWatcher</b></color> ERROR - " + req.error());
            m_adapterMachine.goToState(state_adapter_error);
            
            // As with the player request, a chooser gets a failed waiter step, and anyone else
            // gets a failed watcher entry.
            if (m_connectionMachine.findState(state_user_chooser_enter))
            {
                m_game.rootWaiterLeave(new LGError(req.error())); 
            }
            else
            {
                m_game.rootWatcherEnter(new LGError(req.error()), m_table, null); 
            }
             
            return;
        }
        
        m_adapterMachine.doStepForState(state_adapter_waiter_to_watcher);
    
        if (m_connectionMachine.delState(state_user_chooser_enter))
        {
            m_game.rootWaiterLeave(null); 
        }
        
        m_connectionMachine.goToState(state_user_watcher_enter);
        m_intention = 0;

        // The reply's table data is parsed before the game is told, so tableData reflects it; the
        // replace result is not used here.
        parseTableData(req.msg());       
        m_game.rootWatcherEnter(null, m_table, tableData());
    }
    
    //---- watcherToPlayer --------------------------------------
        
    private void sendWatcherToPlayer(int pid)
    {
        LGData data = new LGData("data");
        data.nodeAdd("place");
        // The chosen place is sent as the id attribute of a place node.
        data.attrAddInt("place.id", pid);
        
        string msg_for_server = m_table.m_path + "/watcher_to_player";
        
        logMsg("<color=green><b>sendWatcherToPlayer</b></color> " + data.toPrettyString());

        LGApplication.app().session().sendServer(msg_for_server, data, this, receiveMsgWatcherToPlayer);
    }

    private void receiveMsgWatcherToPlayer(LGEvent e)
    {
        if (m_game == null)
            return;
            
        LGSessionRequest req = (LGSessionRequest)e.m_data; 
        logMsg("<color=green><b>receiveMsgWatcherToPlayer</b></color> " + req.msg().toPrettyString());
        
        if (req.isError())
        {
            logMsg("<color=red><b>receiveMsgWatcherToPlayer</b></color> ERROR - " + req.error());
            m_adapterMachine.goToState(state_adapter_error);
            
            // A failed move to a seat is reported as the watcher leaving with an error, and the
            // connection machine still shows a watcher.
            m_game.rootWatcherLeave(new LGError(req.error()));
            
            return;
        }
            
        m_adapterMachine.doStepForState(state_adapter_watcher_to_player);
        
        m_game.rootWatcherLeave(null);         
        m_connectionMachine.goToState(state_user_player_enter);
        m_intention = 0;

        parseTableData(req.msg());  
        // The place is read after parseTableData, so it reflects the seat the reply assigned.
        VELDETOPlace place_for_data = m_table.lastPlaceForPlayerWithId(m_selfId);
        m_game.rootPlayerEnter(null, m_table, place_for_data, tableData());
        
        m_adapterMachine.goToState(state_adapter_game_ready);
    }
    
    //---- playerToWatcher --------------------------------------
        
    private void sendPlayerToWatcher()
    {
        LGData data = new LGData("data");
        
        string msg_for_server = m_table.m_path + "/player_to_watcher";
        
        logMsg("<color=green><b>sendPlayerToWatcher</b></color> " + data.toPrettyString());

        LGApplication.app().session().sendServer(msg_for_server, data, this, receiveMsgPlayerToWatcher);
    }

    private void receiveMsgPlayerToWatcher(LGEvent e)
    {
        if (m_game == null)
            return;
            
        LGSessionRequest req = (LGSessionRequest)e.m_data; 
        logMsg("<color=green><b>receiveMsgPlayerToWatcher</b></color> " + req.msg().toPrettyString());
        
        if (req.isError())
        {
            logMsg("<color=red><b>receiveMsgPlayerToWatcher</b></color> ERROR - " + req.error());
            m_adapterMachine.goToState(state_adapter_error);
            
            // A failed stand-up is reported as a player leave with the error, and the connection
            // machine still shows a player.
            m_game.rootPlayerLeave(new LGError(req.error()));
            
            return;
        }
            
        m_adapterMachine.doStepForState(state_adapter_player_to_watcher);
        
        m_game.rootPlayerLeave(null);         
        // On success the player leaves, the user becomes a watcher and the table is parsed before
        // rootWatcherEnter.
        m_connectionMachine.goToState(state_user_watcher_enter);
        m_intention = 0;

        parseTableData(req.msg());       
        m_game.rootWatcherEnter(null, m_table, tableData());
    }
    
    //----  playerToWatcher ----------------------------------

    private void receiveCmdPlayerToWatcher(LGEvent e)
    {
        // Pushed commands are read from the request's cmd node and ignored unless it is named
        // cmd_stc; every receiveCmd handler starts this way.
        LGData ev = ((LGSessionRequest)e.m_data).cmd();
        
        if (!ev.isName("cmd_stc"))
            return;
        
        logMsg("<color=green><b>receiveCmdPlayerToWatcher</b></color> " + ev.toPrettyString());
        
        // The server can stand a player up on its own; the change is applied even when the local
        // state does not show a player, with only a log line.
        if (!m_connectionMachine.checkState(state_user_player_enter))
        {
            logMsg("receiveCmdPlayerToWatcher  I'am not a player!");
        }

        m_game.rootPlayerLeave(null);         
        m_connectionMachine.goToState(state_user_watcher_enter);
        m_intention = 0;

        parseTableData(ev);       
        m_game.rootWatcherEnter(null, m_table, tableData());
    }

    //---- waiterAdd --------------------------------------------
    
    private void waiterAdd(LGData user)
    {
        int uid = user.attrInt("id");

        logMsg("waiterAdd WAITER_ADD user - " + uid);
        
        // The table model changes for every user, this one included. The game is notified only
        // about other users and only when gameNotification allows; the other waiter and watcher
        // helpers follow the same rule.
        VELDETOUser waiter = m_table.waiterAdd(uid);
        
        if (gameNotification() && (uid != m_selfId))
        {
            m_game.rootWaiterAdd(waiter); 
        }
    }

    //---- waiterDel --------------------------------------------
    
    private void waiterDel(LGData user)
    {
        int uid = user.attrInt("id");

        logMsg("waiterDel WAITER_DEL user - " + uid);
        
        VELDETOUser waiter = m_table.waiterDel(uid);
        
        if (gameNotification() && (uid != m_selfId))
        {
            m_game.rootWaiterDel(waiter); 
        }
    }

    //---- watcherAdd -------------------------------------------
    
    private void watcherAdd(LGData user)
    {
        int uid = user.attrInt("id");

        logMsg("watcherAdd WATCHER_ADD user - " + uid);
        
        VELDETOUser watcher = m_table.watcherAdd(uid);
        
        if (gameNotification() && (uid != m_selfId))
        {
            m_game.rootWatcherAdd(watcher); 
        }
    }

    //---- watcherDel -------------------------------------------
    
    private void watcherDel(LGData user)
    {
        int uid = user.attrInt("id");

        logMsg("watcherDel WATCHER_DEL user - " + uid);
        
        VELDETOUser watcher = m_table.watcherDel(uid);
        
        if (gameNotification() && (uid != m_selfId))
        {
            m_game.rootWatcherDel(watcher); 
        }
    }

    //---- playerAdd --------------------------------------------
    
    private  void playerAdd(LGData user)
    {
        int uid = user.attrInt("id");
        // The target place is the last entry of the places attribute, for example 5 for 3,5.
        int pid = LGCommon.stringToInt(user.attrStr("places").Split(',').Last());
        VELDETOPlace place = m_table.placeById(pid);

        logMsg("playerAdd PLAYER_ADD user - " + uid + ", to place - " + pid);

        // With seat renumbering, the server's place is replaced by the first place in table order
        // that has no user. Example: four places with the first two taken and a server place of 4
        // give place 3.
        if (m_shouldChangeOrder)
        {
            foreach (VELDETOPlace p in m_table.m_places)
            {
                if (p.m_user == null)
                {
                    place = p;
                    break;
                }
            }
            logMsg("playerAdd CHANGED user - " + uid + ", place from - " + pid + ", place to - " + place.m_id);
            pid = place.m_id;
        }

        // In a centralized game the new seat starts with its timer stopped.
        if (!isDistributedGame())
        {
            place.m_running = false;
        }
        
        m_table.playerAdd(uid, pid);
        // The user's other data is updated without touching its times.
        m_table.updateUserDataByXmlDataWithTimeUpdate(user, false);
        
        if (gameNotification() && (uid != m_selfId))
        {
            m_game.rootPlayerAddToPlace(place, null); 
        }
    }

    //---- playerDel --------------------------------------------
    
    private void playerDel(LGData user)
    {
        int uid = user.attrInt("id");
        // The leaving player's place is the last one recorded for this user id.
        VELDETOPlace place = m_table.lastPlaceForPlayerWithId(uid);
        int pid = place.m_id;

        logMsg("playerDel PLAYER_DEL user - " + uid + ", from place - " + pid);

        Dictionary<int, int> new_orders = null;
        // A new order is built only when pid is below the place count and m_table.place(pid) has a
        // user. Every other place then gets the next number in table order, and the leaving place
        // gets the count. Example: places 1 to 4 and the player on 2 leaves, giving 1 to 1, 3 to
        // 2, 4 to 3 and 2 to 4.
        if (m_shouldChangeOrder)
        {
            bool notEmpty = true;
            notEmpty = pid < m_table.m_places.Count;
            if (notEmpty)
                notEmpty = m_table.place(pid).m_user != null;
            if (notEmpty)
            {
                new_orders = new Dictionary<int, int>();
                int place_shift = 0;
                foreach (VELDETOPlace p in m_table.m_places)
                {
                    if (p != place)
                    {
                        new_orders[p.m_id] = ++place_shift;
                    }
                    else
                    {
                        new_orders[p.m_id] = m_table.m_places.Count;
                    }
                }
            }
        }

        if (!isDistributedGame())
        {
            place.m_running = false;
        }
        
        // The game is told before the table changes, so it still sees the leaving player on the
        // place, together with the order about to be applied.
        if (gameNotification() && (uid != m_selfId))
        {
            m_game.rootPlayerDelFromPlace(place, new_orders);   
        }
        m_table.playerDelFromPlace(uid, place);

        if (m_shouldChangeOrder)
            m_table.changeOrder(new_orders);
            
        // A pending game offer cannot go on with a player gone. The adapter returns to game_ready
        // without sending anything, and the game gets rootGameBegin with an error code.
        if (m_adapterMachine.findState(state_adapter_game_offer))
        {
            m_adapterMachine.goToStateWithoutAction(state_adapter_game_ready);
            m_game.rootGameBegin(new LGError(9100001), null);
        }
        
        if (!isDistributedGame())
        {
            // Likewise, in a centralized game a pending round offer and accept are dropped, and
            // the game gets rootRoundBegin with an error code.
            if (m_adapterMachine.findState(state_adapter_round_offer))
            {
                m_adapterMachine.delState(state_adapter_round_offer);
                m_adapterMachine.delState(state_adapter_round_accept);
                ILGGameCentralized1 game = m_game as ILGGameCentralized1;
                if (game != null)
                    game.rootRoundBegin(new LGError(9100002), null);
            }
        }
    }

    //---- receiveCmdTableUpdate --------------------------------

    private void receiveCmdTableUpdate(LGEvent e)
    {
        LGData ev = ((LGSessionRequest)e.m_data).cmd();
        
        if (!ev.isName("cmd_stc"))
            return;
        
        logMsg("<color=green><b>receiveCmdTableUpdate</b></color> " + ev.toPrettyString());
        
        LGData data = null;
        
        bool seatsChanged = false;
        
        // One update may carry several entries. Each child is handled in order by its name, and
        // unknown names are skipped.
        for (int i = 0; i < ev.nodeCount(); i++)
        {
            data = ev.node(i);
            
            LGData user = data.node("user");

                
            if (data.isName("waiter_add"))
            {
                waiterAdd(user);
            }
            else if (data.isName("waiter_del"))
            {
                waiterDel(user);
            }
            else if (data.isName("watcher_add"))
            {
                watcherAdd(user);
            }
            else if (data.isName("watcher_del"))
            {
                watcherDel(user);
            }
            else if (data.isName("player_add"))
            {
                playerAdd(user);
                seatsChanged = true;
            }
            else if (data.isName("player_del"))
            {
                playerDel(user);
                seatsChanged = true;
            }
        }

        // The lobby status is refreshed once per update and only when a seat was taken or freed;
        // waiter and watcher changes do not trigger it.
        if (seatsChanged)
        {
            sendTableStatus();
        }
    }

    //---- sendTableStatus --------------------------------------
    
    private void sendTableStatus()
    {
        LGData data = new LGData("data");
        data.nodeAdd("table");
        data.attrAddInt("table.id", m_table.m_id);
        data.attrAddInt("table.room", m_table.m_room);
        data.attrAdd("table.handle", m_table.m_handle);
        
        // This request goes to the lobby path, not the table path, and names the table by id, room
        // and handle.
        LGApplication.app().session().sendServer("/lobby/table_status", data, this, onTableStatus);
    }

    private void onTableStatus(object o)
    {
        // The reply may arrive after destroy has cleared the table; it is then logged and dropped.
        if (m_table == null)
        {
            logErr("m_table == null!");
            return;
        }
        
        LGSessionRequest req = (LGSessionRequest)((LGEvent)o).m_data;
        
        // A failed reply, or one that holds an error node, leaves the stored status unchanged.
        if (req.isError() || req.msg().isNode("error"))
            return;
    
        LGData table = req.msg().node("table");
        m_table.m_status = table.attrStr("status");
        // The new status is stored on the table and broadcast as event/table/status with the table
        // as payload.
        eventSend("event/table/status", m_table);
    }

    //---- sendGameReady -------------------------
   
    private void sendGameReady()
    {
        string msg_for_server = m_table.m_path + "/game_ready";
        
        logMsg("<color=green><b>sendGameReady</b></color>");
        
        LGApplication.app().session().sendServer(msg_for_server, null, this, receiveMsgGameReady);  
    }
    
    private void receiveMsgGameReady(LGEvent e)
    {
        if (m_game == null)
            return;
            
        LGSessionRequest req = (LGSessionRequest)e.m_data; 
        logMsg("<color=green><b>receiveMsgGameReady</b></color> " + req.msg().toPrettyString());
        
        // A refused game_ready puts the adapter in the error state and is reported through
        // rootGameOffer with the error.
        if (req.isError())
        {
            logMsg("<color=red><b>receiveMsgGameReady</b></color> ERROR - " + req.error());
            m_adapterMachine.goToState(state_adapter_error);
            m_game.rootGameOffer(new LGError(req.error())); 
            
            return;
        }
        
        m_adapterMachine.doStepForState(state_adapter_game_ready);   
    }

    //---- receiveCmdGameOffer ----------------------

    private void receiveCmdGameOffer(LGEvent e)
    {
        LGData ev = ((LGSessionRequest)e.m_data).cmd();
        
        if (!ev.isName("cmd_stc"))
            return;

        logMsg("<color=green><b>receiveCmdGameOffer</b></color> " + ev.toPrettyString());
        
        // game_offer is added, which is the state gameAccept requires; playerDel cancels it if a
        // player leaves before the game begins.
        m_adapterMachine.addState(state_adapter_game_offer);
        m_game.rootGameOffer(null);      
    }

    //---- sendGameAccept ---------------------------

    private void sendGameAccept()
    {
        // Sent by the game_accept state's callback after gameAccept adds that state.
        string msg_for_server = m_table.m_path + "/game_accept";
        
        logMsg("<color=green><b>sendGameAccept</b></color>");
        
        LGApplication.app().session().sendServer(msg_for_server, null, this, receiveMsgGameAccept);  
    }
    
    private void receiveMsgGameAccept(LGEvent e)
    {
        if (m_game == null)
            return;
            
        LGSessionRequest req = (LGSessionRequest)e.m_data; 
        logMsg("<color=green><b>receiveMsgGameAccept</b></color> " + req.msg().toPrettyString());
        
        if (req.isError())
        {
            logMsg("<color=red><b>receiveMsgGameAccept</b></color> ERROR - " + req.error());
            // A refused accept returns the adapter to game_ready without repeating the game_ready
            // request, and the game learns that its own accept failed.
            m_adapterMachine.goToStateWithoutAction(state_adapter_game_ready);
            VELDETOPlace place = m_table.lastPlaceForPlayerWithId(m_selfId);
            m_game.rootGameAccept(new LGError(req.error()), place); 
            
            return;
        }
        
        m_adapterMachine.doStepForState(state_adapter_game_accept);   
    }
    
    
    //---- receiveCmdGameAccept ---------------------

    private void receiveCmdGameAccept(LGEvent e)
    {
        LGData ev = ((LGSessionRequest)e.m_data).cmd();
        
        if (!ev.isName("cmd_stc"))
            return;
          
        logMsg("<color=green><b>receiveCmdGameAccept</b></color> " + ev.toPrettyString());

        // Another player's accept, or the server's copy of this user's own, is reported with that
        // player's place.
        int id = ev.node("user").attrInt("id");

        VELDETOPlace place_for_data = m_table.lastPlaceForPlayerWithId(id);
        m_game.rootGameAccept(null, place_for_data);     
    }

    //---- receiveCmdGameBegin ----------------------

    private void receiveCmdGameBegin(LGEvent e)
    {
        LGData ev = ((LGSessionRequest)e.m_data).cmd();
        
        if (!ev.isName("cmd_stc"))
            return;  
        
        logMsg("<color=green><b>receiveCmdGameBegin</b></color> " + ev.toPrettyString());
        
        // The table is saved to file before the adapter enters game_run; from then on onTimer
        // counts down running places.
        m_table.saveTableToFile();
        
        m_adapterMachine.goToState(state_adapter_game_run);
        m_game.rootGameBegin(null, null);      
    }
    
    //---- receiveCmdSaveRecoverData ----------------

    private void sendSaveRecoverData(LGData data)
    {
        LGData req_data = new LGData("data");
        // The payload is nested as data, then data, then the game's node.
        req_data.nodeAdd("data").nodeAdd(data);
        
        string msg_for_server = m_table.m_path + "/save";

        logMsg("<color=green><b>sendSaveRecoverData</b></color> " + req_data.toPrettyString());
        
        LGApplication.app().session().sendServer(msg_for_server, req_data, this, receiveMsgSaveRecoverData);
    }

    private void receiveMsgSaveRecoverData(LGEvent e)
    {
        if (m_game == null)
            return;
            
        LGSessionRequest req = (LGSessionRequest)e.m_data; 
        logMsg("<color=green><b>receiveMsgSaveRecoverData</b></color> " + req.msg().toPrettyString());
        
        // Only a failure is reported from the reply; a successful save reaches the game later,
        // when the server pushes the save command with a record id.
        if (req.isError())
        {
            logMsg("<color=red><b>receiveMsgSaveRecoverData</b></color> ERROR - " + req.error());
            ILGGameDistributed1 game = m_game as ILGGameDistributed1;
            if (game != null)
                game.rootSaveRecoverData(new LGError(req.error()), 0); 
            
            return;
        }
    }

    private void receiveCmdSaveRecoverData(LGEvent e)
    {
        LGData ev = ((LGSessionRequest)e.m_data).cmd();
        
        if (!ev.isName("cmd_stc"))
            return;
        
        logMsg("<color=green><b>receiveCmdSaveRecoverData</b></color> " + ev.toPrettyString());
        
        LGData data = ev.node("data");
        ILGGameDistributed1 game = m_game as ILGGameDistributed1;
        // rootSaveRecoverData gets the id attribute of the pushed data node.
        if (game != null)
            game.rootSaveRecoverData(null, data.attrInt("id"));   
    }
    
    //---- receiveCmdLoadRecoverData ----------------

    private void sendLoadRecoverData()
    {
        string msg_for_server = m_table.m_path + "/load";
        
        logMsg("<color=green><b>sendLoadRecoverData</b></color>");
        
        LGApplication.app().session().sendServer(msg_for_server, null, this, receiveMsgLoadRecoverData);
    }

    private void receiveMsgLoadRecoverData(LGEvent e)
    {
        if (m_game == null)
            return;
            
        LGSessionRequest req = (LGSessionRequest)e.m_data; 
        logMsg("<color=green><b>receiveMsgLoadRecoverData</b></color> " + req.msg().toPrettyString());
                 
        // The load state is stepped and removed before the outcome is checked, so a failed load
        // does not block the next gameLoadRecoverData.
        m_adapterMachine.doStepForState(state_adapter_load_recover_data); 
        m_adapterMachine.delState(state_adapter_load_recover_data);
        
        ILGGameDistributed1 game = m_game as ILGGameDistributed1;
        
        if (req.isError())
        {
            logMsg("<color=red><b>receiveMsgLoadRecoverData</b></color> ERROR - " + req.error());
            if (game != null)
                game.rootLoadRecoverData(new LGError(req.error()), null);
            return;
        }
        
        // The reply's first child is kept as the table's recover data, which tableData adds for
        // distributed games while the game runs.
        m_table.m_data = req.msg().node(0);
        if (game != null)
           game.rootLoadRecoverData(null, tableData());   
    }
    
    
    //---- receiveCmdGamePacket ---------------------

    private void sendGamePacket(List<object> array)
    {
        // Index 0 holds the message; index 1, present only for gameSend, holds the target user.
        LGData msg = array[0] as LGData;
        logMsg("<color=green><b>sendGamePacket</b></color> " + msg.toPrettyString());
        
        VELDETOUser user = null;
        if (array.Count > 1)
            user = array[1] as VELDETOUser;

        
        LGData data = new LGData("data");
        data.nodeAdd("data").nodeAdd(msg);
        
        // Only an addressed packet carries the target's id attribute on its root.
        if (array.Count > 1)
            data.attrAddInt("id", user.m_id);
        
        string msg_for_server = m_table.m_path + "/game";
        logMsg("<color=green><b>sendGamePacket</b></color> " + data.toPrettyString());
        
        LGApplication.app().session().sendServer(msg_for_server, data, this, receiveMsgGame);
    }

    private void receiveMsgGame(LGEvent e)
    {
        if (m_game == null)
            return;
            
        LGSessionRequest req = (LGSessionRequest)e.m_data; 
        logMsg("<color=green><b>receiveMsgGame</b></color> " + req.msg().toPrettyString());
        
        // A delivered packet needs no answer; only a failure reaches the game through rootReceive.
        if (req.isError())
        {
            logMsg("<color=red><b>receiveMsgGame</b></color> ERROR - " + req.error());
            ILGGameDistributed1 game = m_game as ILGGameDistributed1;
            if (game != null)
                game.rootReceive(new LGError(req.error()), null); 
            
            return;
        }
    }
    
    private void receiveCmdGame(LGEvent e)
    {
        LGData ev = ((LGSessionRequest)e.m_data).cmd();
        
        if (!ev.isName("cmd_stc"))
            return;
            
        logMsg("<color=green><b>receiveCmdGame</b></color> " + ev.toPrettyString());
        
        // The game gets the first child of the pushed data node, which is the node the sender
        // wrapped in sendGamePacket.
        LGData data = ev.node("data");
        ILGGameDistributed1 game = m_game as ILGGameDistributed1;
        if (game != null)
            game.rootReceive(null, data.node(0));   
     }


    //---- receiveCmdRandom -------------------------

    private void sendRandom(List<int> array)
    {
        LGData data = new LGData("data");
        data.nodeAdd("data");
        data.attrAddInt("data.size", array[0]);
        data.attrAddInt("data.max", array[1]);
        
        string msg_for_server = m_table.m_path + "/random";
        
        logMsg("<color=green><b>sendRandom</b></color> " + data.toPrettyString());
        
        LGApplication.app().session().sendServer(msg_for_server, data, this, receiveMsgRandom);
    }

    private void receiveMsgRandom(LGEvent e)
    {
        if (m_game == null)
            return;
            
        LGSessionRequest req = (LGSessionRequest)e.m_data; 
        logMsg("<color=green><b>receiveMsgRandom</b></color> " + req.msg().toPrettyString());
        
        // The random state is removed before the outcome is checked, so the next gameRandom can
        // add it whether or not this one failed.
        m_adapterMachine.doStepForState(state_adapter_random);
        m_adapterMachine.delState(state_adapter_random);
        
        ILGGameDistributed1 game = m_game as ILGGameDistributed1;
        
        if (req.isError())
        {
            logMsg("<color=red><b>receiveMsgRandom</b></color> ERROR - " + req.error());
            if (game != null)
                game.rootRandom(new LGError(req.error()), null);
            return;
        }
        
        LGData data = req.msg().node("data");
        // The game gets the reply's array attribute as the server sent it; a reply without a data
        // node produces no callback.
        if (data != null && game != null)
           game.rootRandom(null, data.attr("array"));   
    }
    
    //---- receiveCmdShuffle ------------------------

    private void sendShuffle(int size)
    {
        LGData data = new LGData("data");
        data.nodeAdd("data");
        data.attrAddInt("data.size", size);
        
        string msg_for_server = m_table.m_path + "/shuffle";
        
        logMsg("<color=green><b>sendShuffle</b></color> " + data.toPrettyString());
        
        LGApplication.app().session().sendServer(msg_for_server, data, this, receiveMsgShuffle);
    }

    private void receiveMsgShuffle(LGEvent e)
    {
        if (m_game == null)
            return;
            
        LGSessionRequest req = (LGSessionRequest)e.m_data; 
        logMsg("<color=green><b>receiveMsgShuffle</b></color> " + req.msg().toPrettyString());
             
        // Same order as receiveMsgRandom: the state is freed first, then an error or the array
        // attribute is passed on.
        m_adapterMachine.doStepForState(state_adapter_shuffle); 
        m_adapterMachine.delState(state_adapter_shuffle);
        
        ILGGameDistributed1 game = m_game as ILGGameDistributed1;
        
        if (req.isError())
        {
            logMsg("<color=red><b>receiveMsgShuffle</b></color> ERROR - " + req.error());
            if (game != null)
                game.rootShuffle(new LGError(req.error()), null); 
            return;
        }
        
        LGData data = req.msg().node("data");
        if (data != null && game != null)
           game.rootShuffle(null, data.attr("array"));   
    }
    
    //-------------------------

    private void sendVotingRequest(LGData data)
    {
        // Used by every vote started through gameVoting and gameVotingPlaceDrop.
        string msg_for_server = m_table.m_path + "/voting_request";

        logMsg("<color=green><b>sendVotingRequest</b></color> " + data.toPrettyString());
            
        LGApplication.app().session().sendServer(msg_for_server, data, this, receiveMsgVotingRequest);     
    }

    private void receiveMsgVotingRequest(LGEvent e)
    {
        if (m_game == null)
            return;
            
        LGSessionRequest req = (LGSessionRequest)e.m_data; 
        logMsg("<color=green><b>receiveMsgVotingRequest</b></color> " + req.msg().toPrettyString());
     
        m_adapterMachine.doStepForState(state_adapter_voting); 
        m_adapterMachine.delState(state_adapter_voting);
        
        ILGGameDistributed1 game = m_game as ILGGameDistributed1;
        
        // An error is either a failed request or a reply whose first child is named error.
        if (req.isError() || req.msg().nodeCount() > 0 && req.msg().node(0).name().Equals("error"))
        {
            logMsg("<color=red><b>receiveMsgVotingRequest</b></color> ERROR - " + req.error());
            if (game != null)
                game.rootVotingRequestApproved(new LGError(req.error()));
            return;
        }
        
        // An accepted request becomes the vote in progress, which allows this player's own accept,
        // decline and drop. Only distributed games receive the approval callback.
        m_adapterMachine.addState(state_adapter_voting_in_progress);
        
        if (game != null)
            game.rootVotingRequestApproved(null);
    }

    private void receiveCmdVotingRequest(LGEvent e)
    {
        LGData ev = ((LGSessionRequest)e.m_data).cmd();
        
        if (!ev.isName("cmd_stc"))
            return;
          
        logMsg("<color=green><b>receiveCmdVotingRequest</b></color> " + ev.toPrettyString() + " m_isTheLatestServer = " + ((m_isTheLatestServer) ? "YES" : "NO"));
        
        LGData user = null;
        LGData data = null;
        // In the newer layout the vote sits under a user node, or under a server node when there
        // is no user node; the older layout puts the data node directly under the command.
        if (m_isTheLatestServer)
        {
            if (ev.isNode("user"))
            {
                user = ev.node("user");
            }
            else
            {
                user = ev.node("server");
            }

            data = user.node("data");
        }
        else
        {
            data = ev.node("data");
        }

        if (data == null)
        {
            logMsg("<color=green><b>receiveCmdVotingRequest</b></color> data = null");
            return;
        }
        
        if (m_isTheLatestServer)
        {
            // In the newer layout, a votes list that names this user means the user has already
            // voted. The command is then ignored and no vote is marked in progress.
            LGData votes = user.node("votes");
            if (votes != null)
            {
                for (int i = 0; i < votes.nodeCount(); i++)
                {
                    LGData voter = votes.node(i);
                    if (voter.attrInt("id") == m_selfId)
                    {
                        logMsg("<color=green><b>receiveCmdVotingRequest</b></color> already voted!");
                        return;
                    }
                }
                
                
            }
        }
        
        // The vote is marked in progress and its subject stored in lowercase, which matches the
        // lowercase subjects sent by the wrappers here.
        m_adapterMachine.addState(state_adapter_voting_in_progress);
        m_votingSubject = data.attrStr("subject").ToLower();
        
        ILGGameDistributed1 game = m_game as ILGGameDistributed1;
        
        if (game == null)
        {
            logMsg("<color=green><b>receiveCmdVotingRequest</b></color> game == null");
            return;
        }

        // Each known subject maps to one rootVoting callback with the first child of the data
        // node. place_drop turns that child's id into this table's place, and round_begin passes
        // nothing.
        if (m_votingSubject.Equals("voting_miss"))
        {
            game.rootVotingMiss(data.node(0));
        }
        else if (m_votingSubject.Equals("player_drop"))
        {
            game.rootVotingPlayerDrop(data.node(0));
        }
        else if (m_votingSubject.Equals("place_drop"))
        {
            VELDETOPlace place = m_table.placeById(data.node(0).attrInt("id"));
            game.rootVotingPlaceDrop(place);
        }
        else if (m_votingSubject.Equals("draw"))
        {
            game.rootVotingDraw(data.node(0));
        }
        else if (m_votingSubject.Equals("surrender"))
        {
            game.rootVotingSurrender(data.node(0));
        }
        else if (m_votingSubject.Equals("finish"))
        {
            game.rootVotingFinish(data.node(0));
        }
        else if (m_votingSubject.Equals("round_end"))
        {
            game.rootVotingRoundEnd(data.node(0));
        }
        else if (m_votingSubject.Equals("round_begin"))
        {
            game.rootVotingRoundBegin();
        }
        else
        {
            logMsg("<color=green><b>receiveCmdVotingRequest</b></color>  invalid voting subject!");
        }
    }
    
    //---- voting accept ---------------------------

    private void sendVotingAccept()
    {
        LGData data = new LGData("data");
        data.nodeAdd("data");
        // The answer repeats the subject stored when the vote began.
        data.attrAddStr("data.subject", m_votingSubject);
        
        string msg_for_server = m_table.m_path + "/voting_accept";
        
        logMsg("<color=green><b>sendVotingAccept</b></color> " + data.toPrettyString());
        
        LGApplication.app().session().sendServer(msg_for_server, data, this, receiveMsgVotingAccept);  
    }
    
    private void receiveMsgVotingAccept(LGEvent e)
    {
        if (m_game == null)
            return;
            
        LGSessionRequest req = (LGSessionRequest)e.m_data; 
        logMsg("<color=green><b>receiveMsgVotingAccept</b></color> " + req.msg().toPrettyString());
        
        m_adapterMachine.doStepForState(state_adapter_voting);
        m_adapterMachine.delState(state_adapter_voting);
        
        // This user's own answer is reported with this user's place, whether it succeeded or
        // failed.
        VELDETOPlace place_for_data = m_table.lastPlaceForPlayerWithId(m_selfId);
        
        ILGGameDistributed1 game = m_game as ILGGameDistributed1;
        
        if (req.isError())
        {
            logMsg("<color=red><b>receiveMsgVotingAccept</b></color> ERROR - " + req.error());
            
            if (game != null)
                game.rootVotingAccept(new LGError(req.error()), place_for_data);  
            
            return;
        }
        
        if (game != null)
           game.rootVotingAccept(null, place_for_data);     
    }


    private void receiveCmdVotingAccept(LGEvent e)
    {
        LGData ev = ((LGSessionRequest)e.m_data).cmd();
        
        if (!ev.isName("cmd_stc"))
            return;
        
        logMsg("<color=green><b>receiveCmdVotingAccept</b></color> " + ev.toPrettyString());
        
        // Other players' accepts are reported with the place of the user id in the command.
        int id = ev.node("user").attrInt("id");

        VELDETOPlace place_for_data = m_table.lastPlaceForPlayerWithId(id);
        
        ILGGameDistributed1 game = m_game as ILGGameDistributed1;
        
        if (game != null)
            game.rootVotingAccept(null, place_for_data);     
    }

    //---- voting decline ---------------------------

    private void sendVotingDecline()
    {
        LGData data = new LGData("data");
        data.nodeAdd("data");
        // Declines carry the stored subject in the same layout as accepts.
        data.attrAddStr("data.subject", m_votingSubject);
        
        string msg_for_server = m_table.m_path + "/voting_decline";
        
        logMsg("<color=green><b>sendVotingDecline</b></color> " + data.toPrettyString());
        
        LGApplication.app().session().sendServer(msg_for_server, data, this, receiveMsgVotingDecline);  
    }
    
    private void receiveMsgVotingDecline(LGEvent e)
    {
        if (m_game == null)
            return;
            
        LGSessionRequest req = (LGSessionRequest)e.m_data; 
        logMsg("<color=green><b>receiveMsgVotingDecline</b></color> " + req.msg().toPrettyString());
        
        m_adapterMachine.doStepForState(state_adapter_voting);
        m_adapterMachine.delState(state_adapter_voting);
        
        VELDETOPlace place_for_data = m_table.lastPlaceForPlayerWithId(m_selfId);
        
        ILGGameDistributed1 game = m_game as ILGGameDistributed1;
        
        if (req.isError())
        {
            logMsg("<color=red><b>receiveMsgVotingDecline</b></color> ERROR - " + req.error());
            
            if (game != null)
                game.rootVotingDecline(new LGError(req.error()), place_for_data);  
            
            return;
        }

        if (game != null)
            game.rootVotingDecline(null, place_for_data);     
    }
    
    private void receiveCmdVotingDecline(LGEvent e)
    {
        LGData ev = ((LGSessionRequest)e.m_data).cmd();
        
        if (!ev.isName("cmd_stc"))
            return;
          
        logMsg("<color=green><b>receiveCmdVotingDecline</b></color> " + ev.toPrettyString());
        
        // Other players' declines are reported with the place of the user id in the command.
        int id = ev.node("user").attrInt("id");

        VELDETOPlace place_for_data = m_table.lastPlaceForPlayerWithId(id);

        ILGGameDistributed1 game = m_game as ILGGameDistributed1;
        
        if (game != null)
            game.rootVotingDecline(null, place_for_data);     
    }

    private void receiveCmdVotingClose(LGEvent e)
    {
        LGData ev = ((LGSessionRequest)e.m_data).cmd();
        
        if (!ev.isName("cmd_stc"))
            return;
        
        logMsg("<color=green><b>receiveCmdVotingClose</b></color> " + ev.toPrettyString());

        LGData data = ev.node("data");
        
        // A closed vote is no longer in progress, so later accept, decline and drop calls are
        // ignored until a new request arrives.
        m_adapterMachine.delState(state_adapter_voting_in_progress);
    
        ILGGameDistributed1 game = m_game as ILGGameDistributed1;
        if (data == null || game == null)
        {
            game.rootVotingClose(0);     
            return;
        }
        
        // The game gets the result attribute of the data node; a close without a data node gives
        // it 0 instead.
        int result = data.attrInt("result");
        if (game != null)
            game.rootVotingClose(result);     
     }

    private void sendVotingDrop()
    {
        LGData data = new LGData("data");
        data.nodeAdd("data");
        // Withdrawal also repeats the stored subject.
        data.attrAddStr("data.subject", m_votingSubject);
        
        string msg_for_server = m_table.m_path + "/voting_drop";
        
        logMsg("<color=green><b>sendVotingDrop</b></color> " + data.toPrettyString());
        
        LGApplication.app().session().sendServer(msg_for_server, data, this, receiveMsgVotingDrop);  
    }

    private void receiveMsgVotingDrop(LGEvent e)
    {
        if (m_game == null)
            return;
            
        LGSessionRequest req = (LGSessionRequest)e.m_data; 
        logMsg("<color=green><b>receiveMsgVotingDrop</b></color> " + req.msg().toPrettyString());
        
        // The in-progress mark is removed before the outcome is checked, so even a refused
        // withdrawal ends the vote locally.
        m_adapterMachine.delState(state_adapter_voting_in_progress);
        
        ILGGameDistributed1 game = m_game as ILGGameDistributed1;
        
        if (req.isError())
        {
            logMsg("<color=red><b>receiveMsgVotingDrop</b></color> ERROR - " + req.error());
            
            if (game != null)
                game.rootVotingDrop(new LGError(req.error()));  
            
            return;
        }
         
        if (game != null)
            game.rootVotingDrop(null);     
     }

    private void receiveCmdVotingDrop(LGEvent e)
    {
        LGData ev = ((LGSessionRequest)e.m_data).cmd();
        
        if (!ev.isName("cmd_stc"))
            return;
        
        logMsg("<color=green><b>receiveCmdVotingDrop</b></color> " + ev.toPrettyString());
             
        // A withdrawal pushed by the server ends the vote the same way.
        m_adapterMachine.delState(state_adapter_voting_in_progress);
    
        ILGGameDistributed1 game = m_game as ILGGameDistributed1;
        if (game != null)
            game.rootVotingDrop(null);     
    }

    //---- receiveCmdRoundOffer ---------------------

    private void receiveCmdRoundOffer(LGEvent e)
    {
        LGData ev = ((LGSessionRequest)e.m_data).cmd();
        
        if (!ev.isName("cmd_stc"))
            return;
          
        logMsg("<color=green><b>receiveCmdRoundOffer</b></color> " + ev.toPrettyString());
        
        // A new offer replaces the end state of the previous round; gameRoundAccept and
        // gameRoundDecline require this offer state.
        m_adapterMachine.delState(state_adapter_round_end);
        m_adapterMachine.addState(state_adapter_round_offer);
        
        ILGGameCentralized1 game = m_game as ILGGameCentralized1;
        if (game != null)
            game.rootRoundOffer();     
    }

    //---- sendRoundAccept --------------------------

    private void sendRoundAccept()
    {
        string msg_for_server = m_table.m_path + "/round_accept";
        
        logMsg("<color=green><b>sendRoundAccept</b></color>");
        
        LGApplication.app().session().sendServer(msg_for_server, null, this, receiveMsgRoundAccept);  
    }
    
    private void receiveMsgRoundAccept(LGEvent e)
    {
        if (m_game == null)
            return;
            
        LGSessionRequest req = (LGSessionRequest)e.m_data; 
        logMsg("<color=green><b>receiveMsgRoundAccept</b></color> " + req.msg().toPrettyString());
        
        if (req.isError())
        {
            logMsg("<color=red><b>receiveMsgRoundAccept</b></color> ERROR - " + req.error());
            
            // The offer is withdrawn only if it still exists; receiveCmdRoundBegin or playerDel
            // may already have removed it.
            if (m_adapterMachine.findState(state_adapter_round_offer))
            {
                m_adapterMachine.delState(state_adapter_round_offer);
                m_adapterMachine.delState(state_adapter_round_accept);
                VELDETOPlace place_for_data = m_table.lastPlaceForPlayerWithId(m_selfId);
                
                ILGGameCentralized1 game = m_game as ILGGameCentralized1;
                if (game != null)
                    game.rootRoundAccept(new LGError(req.error()), place_for_data); 
            }
            
            return;
        }
        
        m_adapterMachine.doStepForState(state_adapter_round_accept);   
    }

    private void receiveCmdRoundAccept(LGEvent e)
    {
        LGData ev = ((LGSessionRequest)e.m_data).cmd();
        
        if (!ev.isName("cmd_stc"))
            return;
          
        logMsg("<color=green><b>receiveCmdRoundAccept</b></color> " + ev.toPrettyString());

        // Other players' round accepts are reported with their places.
        int id = ev.node("user").attrInt("id");
        
        VELDETOPlace place_for_data = m_table.lastPlaceForPlayerWithId(id);
        
        ILGGameCentralized1 game = m_game as ILGGameCentralized1;
        if (game != null)
            game.rootRoundAccept(null, place_for_data);     
     }

    //---- sendRoundDecline ---------------------------

    private void sendRoundDecline()
    {
        string msg_for_server = m_table.m_path + "/round_decline";
        
        logMsg("<color=green><b>sendRoundDecline</b></color>");
        
        LGApplication.app().session().sendServer(msg_for_server, null, this, receiveMsgRoundDecline);  
    }
    
    private void receiveMsgRoundDecline(LGEvent e)
    {
        if (m_game == null)
            return;
            
        LGSessionRequest req = (LGSessionRequest)e.m_data; 
        logMsg("<color=green><b>receiveMsgRoundDecline</b></color> " + req.msg().toPrettyString());
        
        if (req.isError())
        {
            logMsg("<color=red><b>receiveMsgRoundDecline</b></color> ERROR - " + req.error());
            // A refused decline puts the adapter in the error state, unlike a refused accept.
            m_adapterMachine.goToState(state_adapter_error);
            VELDETOPlace place_for_data = m_table.lastPlaceForPlayerWithId(m_selfId);
            
            ILGGameCentralized1 game = m_game as ILGGameCentralized1;
            if (game != null)
                game.rootRoundDecline(new LGError(req.error()), place_for_data);    
            
            return;
        }
        
        m_adapterMachine.doStepForState(state_adapter_round_decline);  
    }

    private void receiveCmdRoundDecline(LGEvent e)
    {
        LGData ev = ((LGSessionRequest)e.m_data).cmd();
        
        if (!ev.isName("cmd_stc"))
            return;
          
        logMsg("<color=green><b>receiveCmdRoundDecline</b></color> " + ev.toPrettyString());

        int id = ev.node("user").attrInt("id");
        
        VELDETOPlace place_for_data = m_table.lastPlaceForPlayerWithId(id);
        
        // Another player's decline moves the adapter to round_decline through
        // goToStateWithoutAction rather than goToState, whose entry would send this user's own
        // decline.
        m_adapterMachine.goToStateWithoutAction(state_adapter_round_decline);
        
        ILGGameCentralized1 game = m_game as ILGGameCentralized1;
        if (game != null)
            game.rootRoundDecline(null, place_for_data);   
    }

    //---- receiveCmdRoundBegin ---------------------

    private void receiveCmdRoundBegin(LGEvent e)
    {
        LGData ev = ((LGSessionRequest)e.m_data).cmd();
        
        if (!ev.isName("cmd_stc"))
            return;  
        
        logMsg("<color=green><b>receiveCmdRoundBegin</b></color> " + ev.toPrettyString());
        
        // The offer and accept states give way to round_run, which gameTurnMake and
        // gameTurnOfferCancel require.
        m_adapterMachine.delState(state_adapter_round_offer);
        m_adapterMachine.delState(state_adapter_round_accept);
        m_adapterMachine.addState(state_adapter_round_run);
        
        LGData users = ev.node("users");
        m_table.updateUsersDataByXmlDataWithTimeUpdate(users, true);

        // All place timers stop at the start of a round; turn offers start them again one by one.
        foreach (VELDETOPlace place in m_table.m_places)
        {
            place.m_running = false;
        }
        
        // The round's game node is kept on the table before the full table XML is built for the
        // game.
        m_table.m_gameNode = ev.node("game");

        ILGGameCentralized1 game = m_game as ILGGameCentralized1;
        if (game != null)
            game.rootRoundBegin(null, m_table.toXmlFull());  
     }

    //---- receiveCmdRoundEnd -----------------------

    private void receiveCmdRoundEnd(LGEvent e)
    {
        LGData ev = ((LGSessionRequest)e.m_data).cmd();
        
        if (!ev.isName("cmd_stc"))
            return;
          
        logMsg("<color=green><b>receiveCmdRoundEnd</b></color> " + ev.toPrettyString());
        
        // round_end replaces round_run, so isRoundRun turns false, and it stays until the next
        // round offer removes it.
        m_adapterMachine.delState(state_adapter_round_run);
        m_adapterMachine.addState(state_adapter_round_end);
        
        LGData users = ev.node("users");
        m_table.updateUsersDataByXmlDataWithTimeUpdate(users, true);

        foreach (VELDETOPlace place in m_table.m_places)
        {
            place.m_running = false;
        }
        
        LGData data = new LGData("data");
        // The round result is the table's XML wrapped under a data root.
        data.nodeAdd(m_table.toXml());

        ILGGameCentralized1 game = m_game as ILGGameCentralized1;
        if (game != null)
            game.rootRoundEnd(data);
     }

    //---- receiveCmdTurnOffer ----------------------

    private void receiveCmdTurnOffer(LGEvent e)
    {
        LGData ev = ((LGSessionRequest)e.m_data).cmd();
        
        if (!ev.isName("cmd_stc"))
            return;  
        
        logMsg("<color=green><b>receiveCmdTurnOffer</b></color> " + ev.toPrettyString());
        
        // A single offer names one user; a simultaneous offer lists several under users, and every
        // listed place is started. An offer with neither node is only logged.
        if (ev.isNode("user"))
        {
            LGData user = ev.node("user");
            VELDETOPlace place = turnOfferForUserWithData(user);

            logMsg("<color=green><b>receiveCmdTurnOffer</b></color> place = " + place.m_id);
            ILGGameCentralized1 game = m_game as ILGGameCentralized1;
            if (game != null)
                game.rootTurnOffer(ev, place);   
        }
        else if (ev.isNode("users"))
        {
            LGData users = ev.node("users");
            List<VELDETOPlace> places = new List<VELDETOPlace>();
            for (int i = 0; i < users.nodeCount(); i++)
            {
                LGData user = users.node(i);
                VELDETOPlace place = turnOfferForUserWithData(user);
                places.Add(place);
            }
            // The collected place ids are joined with commas only for the log line.
            string pidsString = "";
            foreach (VELDETOPlace place in places)
            {
                if (pidsString.Length > 0)
                    pidsString += ", ";
                pidsString += place.m_id;
            }
            logMsg("<color=green><b>receiveCmdTurnOffer</b></color> places = " + pidsString);
            ILGGameCentralized1 game = m_game as ILGGameCentralized1;
            if (game != null)
                game.rootTurnOffers(ev, places);
        }
        else
        {
            logMsg("receiveCmdTurnOffer empty turn_offer packet!");
        }
    }

    private VELDETOPlace turnOfferForUserWithData(LGData user)
    {
        // Each offered user's data, times included, is updated, and the user's place starts so
        // onTimer counts it down.
        m_table.updateUserDataByXmlDataWithTimeUpdate(user, true);
        int id = user.attrInt("id");
        
        VELDETOPlace place = m_table.lastPlaceForPlayerWithId(id);
        place.m_running = true;
        logMsg("turnOfferForUserWithData place = " + place.m_id);
        
        // Only an offer to this user adds turn_offer, the state gameTurnMake requires.
        if (id == m_selfId)
        {
            m_adapterMachine.addState(state_adapter_turn_offer);
        }
        
        return place;
    }

    private void turnOfferCancel(VELDETOPlace place)
    {
        logMsg("<color=green><b>turnOfferCancel</b></color> place = " + place.m_id);
        place.m_running = false;
            
        // The place must have a user here, because its id decides whether this user's own offer is
        // withdrawn.
        if (place.m_user.m_id == m_selfId)
        {
            m_adapterMachine.delState(state_adapter_turn_offer);
        }
        
        ILGGameCentralized1 game = m_game as ILGGameCentralized1;
        if (game != null)
            game.rootTurnOfferCancel(null, place);          
    }

    //---- sendTurnMake -----------------------------
    
    private void sendTurnMake(LGData turn)
    {
        LGData data = new LGData("data");
        // The turn node is wrapped under a data root before sending.
        data.nodeAdd(turn);
        
        string msg_for_server = m_table.m_path + "/turn_make";
        
        logMsg("<color=green><b>sendTurnMake</b></color> " + data.toPrettyString());
        
        LGApplication.app().session().sendServer(msg_for_server, data, this, receiveMsgTurnMake); 
    }
    
    private void receiveMsgTurnMake(LGEvent e)
    {
        if (m_game == null)
            return;
            
        LGSessionRequest req = (LGSessionRequest)e.m_data; 
        logMsg("<color=green><b>receiveMsgTurnMake</b></color> " + req.msg().toPrettyString());
        
        if (req.isError())
        {
            logMsg("<color=red><b>receiveMsgTurnMake</b></color> ERROR - " + req.error());
            
            // A refused turn is reported with this user's place and no table data.
            VELDETOPlace place_for_data = m_table.lastPlaceForPlayerWithId(m_selfId);
            ILGGameCentralized1 game = m_game as ILGGameCentralized1;
            if (game != null)
                game.rootTurnMake(new LGError(req.error()), null, place_for_data); 
            return;
        }
        
        // A confirmed turn ends the offer, so one offer cannot carry a second turn; after a
        // refusal turn_offer stays and gameTurnMake is still accepted.
        m_adapterMachine.delState(state_adapter_turn_offer);
    }

    private void receiveCmdTurnMake(LGEvent e)
    {
        LGData ev = ((LGSessionRequest)e.m_data).cmd();
        
        if (!ev.isName("cmd_stc"))
            return;
        
        logMsg("<color=green><b>receiveCmdTurnMake</b></color> " + ev.toPrettyString());

        // The command's children carry user data, and each child with a turn node marks the player
        // who moved, whose place stops. If several children have turns, the last one is the place
        // reported.
        m_table.updateUsersDataByXmlDataWithTimeUpdate(ev, true);
        
        VELDETOPlace place = null;
        
        for (int i = 0; i < ev.nodeCount(); i++)
        {
            LGData node = ev.node(i);
            
            int uid = node.attrInt("id");
            
            if (node.isNode("turn"))
            {
                place = m_table.lastPlaceForPlayerWithId(uid);
                place.m_running = false;
            }
        }
        
        // The table XML is renamed data before it goes to the game; a turn_make without any turn
        // child uses the overload that takes no place.
        LGData data = m_table.toXml();
        data.nameSet("data");
        logMsg("<color=green><b>receiveCmdTurnMake</b></color> place = " + ((place != null) ? place.m_id.ToString() : ""));
        ILGGameCentralized1 game = m_game as ILGGameCentralized1;

        if (game != null)
        {
            if (place != null)
                game.rootTurnMake(null, data, place);
            else
                game.rootTurnMake(data); 
        }
    }

    //---- sendSurrenderRequest ----------------------

    private void sendSurrenderRequest()
    {
        string msg_for_server = m_table.m_path + "/surrender_request2";
        
        logMsg("<color=green><b>sendSurrenderRequest</b></color>");
        
        LGApplication.app().session().sendServer(msg_for_server, null, this, receiveMsgSurrenderRequest);  
    }
    
    private void receiveMsgSurrenderRequest(LGEvent e)
    {
        if (m_game == null)
            return;
            
        LGSessionRequest req = (LGSessionRequest)e.m_data; 
        logMsg("<color=green><b>receiveMsgSurrenderRequest</b></color> " + req.msg().toPrettyString());
        
        m_adapterMachine.doStepForState(state_adapter_voting);
        m_adapterMachine.delState(state_adapter_voting);
        
        ILGGameCentralized1 game = m_game as ILGGameCentralized1;
        
        if (e.isError())
        {
            logMsg("<color=red><b>receiveMsgSurrenderRequest</b></color> ERROR - " + req.error());
            
            if (game != null)
                game.rootSurrenderOffer(new LGError(req.error()));  
            
            return;
        }
        // An accepted surrender request becomes the vote in progress with subject surrender.
        m_adapterMachine.addState(state_adapter_voting_in_progress);
        m_votingSubject = "surrender";
        game.rootSurrenderOffer(null);
    }

    
    //---- sendDrawRequest ----------------------

    private void sendDrawRequest()
    {
        string msg_for_server = m_table.m_path + "/draw_request";
        
        logMsg("<color=green><b>sendDrawRequest</b></color>");
        
        LGApplication.app().session().sendServer(msg_for_server, null, this, receiveMsgDrawRequest);  
    }
    
    private void receiveMsgDrawRequest(LGEvent e)
    {
        if (m_game == null)
            return;
            
        LGSessionRequest req = (LGSessionRequest)e.m_data; 
        logMsg("<color=green><b>receiveMsgDrawRequest</b></color> " + req.msg().toPrettyString());
        
        m_adapterMachine.doStepForState(state_adapter_voting);
        m_adapterMachine.delState(state_adapter_voting);
        
        ILGGameCentralized1 game = m_game as ILGGameCentralized1;
        
        VELDETOPlace place_for_data = m_table.lastPlaceForPlayerWithId(m_selfId);
        
        if (e.isError())
        {
            logMsg("<color=red><b>receiveMsgDrawRequest</b></color> ERROR - " + req.error());
            
            if (game != null)
                game.rootDrawOffer(new LGError(req.error()), place_for_data);  
            
            return;
        }
        
        // An accepted draw request becomes the vote in progress with subject draw, which
        // gameVotingAccept and gameVotingDecline route to sendDrawAccept and sendDrawDecline.
        m_adapterMachine.addState(state_adapter_voting_in_progress);
        m_votingSubject = "draw";
        game.rootDrawOffer(null, place_for_data);   
    }

    private void receiveCmdDrawRequest(LGEvent e)
    {
        LGData ev = ((LGSessionRequest)e.m_data).cmd();
        
        if (!ev.isName("cmd_stc"))
            return;
          
        logMsg("<color=green><b>receiveCmdDrawRequest</b></color> " + ev.toPrettyString());
        
        int id = ev.node("user").attrInt("id");

        VELDETOPlace place_for_data = m_table.lastPlaceForPlayerWithId(id);
        
        // An opponent's draw offer opens the vote locally and sets the subject, so this player's
        // answer is sent as a draw answer.
        m_adapterMachine.addState(state_adapter_voting_in_progress);
        m_votingSubject = "draw";
        (m_game as ILGGameCentralized1).rootDrawOffer(null, place_for_data); 
     }


    //--------------------------

    private void sendDrawAccept()
    {
        string msg_for_server = m_table.m_path + "/draw_accept";
        
        logMsg("<color=green><b>sendDrawAccept</b></color>");
        
        LGApplication.app().session().sendServer(msg_for_server, null, this, receiveMsgDrawAccept);   
    }
    
    private void receiveMsgDrawAccept(LGEvent e)
    {
        if (m_game == null)
            return;
            
        LGSessionRequest req = (LGSessionRequest)e.m_data; 
        logMsg("<color=green><b>receiveMsgDrawAccept</b></color> " + req.msg().toPrettyString());
        
        m_adapterMachine.doStepForState(state_adapter_voting);
        m_adapterMachine.delState(state_adapter_voting);
        
        ILGGameCentralized1 game = m_game as ILGGameCentralized1;
        
        VELDETOPlace place_for_data = m_table.lastPlaceForPlayerWithId(m_selfId);
        
        if (e.isError())
        {
            logMsg("<color=red><b>receiveMsgDrawAccept</b></color> ERROR - " + req.error());
            
            if (game != null)
                game.rootDrawAccept(new LGError(req.error()), place_for_data);  
            
            return;
        }
        
        // voting_in_progress is added again after a confirmed answer, so the vote stays marked in
        // progress after this player's own reply.
        m_adapterMachine.addState(state_adapter_voting_in_progress);
        game.rootDrawAccept(null, place_for_data);     
    }


    private void receiveCmdDrawAccept(LGEvent e)
    {
        LGData ev = ((LGSessionRequest)e.m_data).cmd();
        
        if (!ev.isName("cmd_stc"))
            return;
          
        logMsg("<color=green><b>receiveCmdDrawAccept</b></color> " + ev.toPrettyString());
        
        int id = ev.node("user").attrInt("id");

        VELDETOPlace place_for_data = m_table.lastPlaceForPlayerWithId(id);
        
        // Other players' draw answers keep the vote marked in progress and are reported with their
        // places.
        m_adapterMachine.addState(state_adapter_voting_in_progress);
        (m_game as ILGGameCentralized1).rootDrawAccept(null, place_for_data);   
    }
    //---- receiveCmdDrawDecline ----------------------------------------------

    private void sendDrawDecline()
    {
        string msg_for_server = m_table.m_path + "/draw_decline";
        
        logMsg("<color=green><b>sendDrawDecline</b></color>");
        
        LGApplication.app().session().sendServer(msg_for_server, null, this, receiveMsgDrawDecline);   
    }
    
    private void receiveMsgDrawDecline(LGEvent e)
    {
        if (m_game == null)
            return;
            
        LGSessionRequest req = (LGSessionRequest)e.m_data; 
        logMsg("<color=green><b>receiveMsgDrawDecline</b></color> " + req.msg().toPrettyString());
        
        m_adapterMachine.doStepForState(state_adapter_voting);
        m_adapterMachine.delState(state_adapter_voting);
        
        ILGGameCentralized1 game = m_game as ILGGameCentralized1;
        
        VELDETOPlace place_for_data = m_table.lastPlaceForPlayerWithId(m_selfId);
        
        if (e.isError())
        {
            logMsg("<color=red><b>receiveMsgDrawDecline</b></color> ERROR - " + req.error());
            
            if (game != null)
                game.rootDrawDecline(new LGError(req.error()), place_for_data);  
            
            return;
        }
        
        // As with accepting, a confirmed decline keeps the vote marked in progress.
        m_adapterMachine.addState(state_adapter_voting_in_progress);
        game.rootDrawDecline(null, place_for_data);     
    }


    private void receiveCmdDrawDecline(LGEvent e)
    {
        LGData ev = ((LGSessionRequest)e.m_data).cmd();
        
        if (!ev.isName("cmd_stc"))
            return;
          
        logMsg("<color=green><b>receiveCmdDrawDecline</b></color> " + ev.toPrettyString());
      
        int id = ev.node("user").attrInt("id");

        VELDETOPlace place_for_data = m_table.lastPlaceForPlayerWithId(id);
        
        // Other players' declines are handled like their accepts.
        m_adapterMachine.addState(state_adapter_voting_in_progress);
        (m_game as ILGGameCentralized1).rootDrawDecline(null, place_for_data);  
    }

    //---- sendFinishRequest ----------------------

    private void sendFinishRequest()
    {

    }
    
    private void receiveMsgFinishRequest(LGEvent e)
    {

    }
      
    private void receiveCmdFinishRequest(LGEvent e)
    {

    }

    //---- sendFinishAccept ---------------------------

    private void sendFinishAccept()
    {

    }
    
    private void receiveMsgFinishAccept(LGEvent e)
    {

    }
      
    private void receiveCmdFinishAccept(LGEvent e)
    {

    }
    
    //---- receiveCmdFinishDecline --------------------

    private void sendFinishDecline()
    {

    }
    
    private void receiveMsgFinishDecline(LGEvent e)
    {

    }
      
    private void receiveCmdFinishDecline(LGEvent e)
    {

    }
    
    //---- receiveCmdGameEnd ------------------------

    private void receiveCmdGameEnd(LGEvent e)
    {
        LGData ev = ((LGSessionRequest)e.m_data).cmd();
        
        if (!ev.isName("cmd_stc"))
            return;
        
        logMsg("<color=green><b>receiveCmdGameEnd</b></color> " + ev.toPrettyString());
        
        // Current timers are cleared, and further down every place is reset to the table's turn
        // and game times.
        clearCurrentTimers();
        
        // The adapter moves to game_end before the results are applied.
        m_adapterMachine.goToState(state_adapter_game_end);
        
        // From here ev is the command's users node.
        ev = ev.node("users");
        
        // Users are updated without their times, which are reset just below.
        m_table.updateUsersDataByXmlDataWithTimeUpdate(ev, false);
        
        foreach (VELDETOPlace place in m_table.m_places)
        {
            place.setUpCurrentTurnTimerAndGameTimer(m_table.m_turnTime, m_table.m_gameTime);
        }
        
        for (int i = 0; i < ev.nodeCount(); i++)
        {
            LGData node = ev.node(i);
            
            int id = node.attrInt("id");
            
            LGData result = node.node("result");
            
            VELDETOUser player = m_table.playerById(id);
            // Only users still found as players get statistics; others in the list are skipped.
            if (player != null)
            {
                VELDETOUserStat stat = player.stat(m_gameId);
                
                double rate =  result.attrDouble("rate_after");
                string sresult = result.attrStr("result");

                // The result word becomes a score: win 1, lose -1, and none, draw, finish, leave
                // or any other word 0. Example: a loss with rate_after 1480.5 updates the stat
                // with -1 and 1480.5.
                int n;

                if (sresult == "none")
                {
                    n = 0;
                }
                else if (sresult == "win")
                {
                    n = 1;
                }
                else if (sresult == "draw")
                {
                    n = 0;
                }
                else if (sresult == "lose")
                {
                    n = -1;
                }
                else if (sresult == "finish")
                {
                    n = 0;
                }
                else if (sresult == "leave") 
                {
                    n = 0;
                }
                else
                {
                    n = 0;
                }

                stat.update(n, rate, 0);

                logMsg("<color=white><b>receiveCmdGameEnd</b></color> " + id + " - " + stat.uniqueName()); 
            }
        }
        // The game gets the table XML after every player's statistics have been updated.
        m_game.rootGameEnd(m_table.toXml());
    }
}

}
