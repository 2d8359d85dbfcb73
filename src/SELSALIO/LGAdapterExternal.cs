/*
 * Connects one table game to two servers. The application session carries seating, offers, rounds,
 * turns and results, and a separate real-time connection carries start, join, external turns,
 * voting, pings and game-end reports. Two string-keyed state machines drive the work: one tracks
 * protocol progress and one tracks the local user's role at the table. Entering many adapter
 * states fires a callback that sends the matching request, and each reply or server command then
 * steps or moves the machines and calls the game's root methods. The game calls the public game*
 * methods back, a repeating timer drains per-place clocks, and destroy and onExit tear everything
 * down.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using SELSALIO.Common;
using SELSALIO.Config;
using SELSALIO.Common.Events;
using SELSALIO.Common.Http;
using SELSALIO.Modules.Session;
using SELSALIO.Models;

namespace SELSALIO{
namespace Game{
/// <summary>
/// Usual call order: construct with a handle, then createGame. The game then calls gameLoaded,
/// which starts the chain socket connect, start, client_ready, intention, creator or non-creator,
/// context, and then seating. After that, server commands and game* calls alternate until game end
/// or destroy. sleepGame and wakeGame pause and resume an adapter that has already been created.
/// </summary>
public class LGAdapterExternal : LGObject, ILGAdapter, ILGAdapterCommon, ILGAdapterExternal
{
	/// <summary>
	/// A single timestamp shared by every instance. The timer measures from m_time, this adapter's
	/// own stamp; createGame and wakeGame reset both just before they schedule the timer, so the
	/// first tick measures from that moment and not from another adapter's last tick.
	/// </summary>
	public static long g_time = 0;
	/// <summary>
	/// Baseline for onTimer's elapsed-time sum. It is set from LGCommon.now() whenever the timer is
	/// scheduled and on every tick.
	/// </summary>
	private long m_time;

	/// <summary>
	/// The game instance built by LGGames.createGame for the table's handle. It is null before
	/// createGame and after onExit, and most reply handlers return early when it is null.
	/// </summary>
	protected LGAGame m_game;
	/// <summary>
	/// Set from the user node's game_id in the client_ready reply. receiveCmdGameEnd uses it to
	/// choose which user statistic to update.
	/// </summary>
	protected int m_gameId;
	/// <summary>
	/// Log id read from the table's or round's game node (attribute external.log_id). It is sent
	/// back in game_join, game_end and the test requests over the real-time connection.
	/// </summary>
	protected int m_logId;
	/// <summary>
	/// Table model passed to createGame. Its m_path prefixes every request path and subscribed
	/// command path, so most methods need it to be non-null.
	/// </summary>
	protected VELDETOTable m_table;
	protected ILGVGameWindow m_view;
	/// <summary>
	/// Real-time connection opened per adapter. Requests with an Ex suffix, the voting requests and
	/// table_leave go through it, not through the application session.
	/// </summary>
	private LGExternalConnection m_connection;
	/// <summary>
	/// Tracks protocol progress (loaded, connected, started, seated, running, voting, dropping).
	/// Several of its states can be present at once, which is why guards use findState as well as
	/// checkState.
	/// </summary>
	private LGStateMachine m_adapterMachine;
	/// <summary>
	/// Tracks the local user's role: waiter, creator or non-creator, chooser, player or watcher.
	/// </summary>
	private LGStateMachine m_connectionMachine;

	/// <summary>
	/// Holds the server's intention after client_ready. It is then replaced by the game's choice in
	/// gameIntention, and reset to 0 once the user is seated as player or watcher.
	/// </summary>
	protected int m_intention;
	/// <summary>
	/// Local user's id from the client_ready reply. It is used to skip notifications about oneself
	/// and to find one's own place.
	/// </summary>
	protected int m_selfId;
	/// <summary>
	/// Set to "surrender" or "draw" when a vote starts. gameVotingAccept and gameVotingDecline
	/// branch on it.
	/// </summary>
	protected string m_votingSubject;
	/// <summary>
	/// Starts true and stays true only when the client_ready reply carries game_version "1.2". Any
	/// other reply sets it false.
	/// </summary>
	protected bool m_isTheLatestServer;
	/// <summary>
	/// When true, seat numbers are rewritten in parseTableData, playerAdd, playerDel and
	/// gamePlayerEnterToPlace. setShouldChangeOrder resets it after every client_ready reply.
	/// </summary>
	protected bool m_shouldChangeOrder;

	/// <summary>
	/// Message and title kept from a stop message in receiveCmdGameEndEx. They are shown by
	/// receiveCmdGameEnd just before the delayed drop.
	/// </summary>
	protected string m_dropMessage = "";
	protected string m_dropTitle = "";

	//==============================================
	//constructor()
	public LGAdapterExternal() 
	{
	}

	/// <summary>
	/// Opens the real-time connection right away with the given handle. The state machines are
	/// created empty here and only get their states from createStateLibrary in createGame.
	/// </summary>
	public LGAdapterExternal(string handle)
	{
		this.logMsg("LGAdapterExternal for handle " + handle);

		this.m_game = null;
		this.m_gameId = 0;
		this.m_logId = 0;
		this.m_table = null;
		this.m_view = null;
		this.m_connection = new LGExternalConnection(handle);
		this.m_connection.create();
		// The argument 50 goes to LGExternalConnection.start as given.
		this.m_connection.start(50);

		this.m_adapterMachine = new LGStateMachine("Adapter StateMachine");
		this.m_connectionMachine = new LGStateMachine("Connection StateMachine");

		this.m_intention = 0;
		this.m_selfId = 0;

		// Defaults that receiveMsgClientReady overwrites once the server answers. onExit restores
		// the same values.
		this.m_isTheLatestServer = true;
		this.m_shouldChangeOrder = false;
	}

	/// <summary>
	/// Returns false when the handle is not an included game or the factory yields no game.
	/// Otherwise it wires the game to this adapter and returns true.
	/// </summary>
	public bool createGame(VELDETOTable table, ILGVGameWindow view)
	{
		this.logMsg("createGame", "green");
		if(this.m_adapterMachine == null) {
			return true;
		}
		if(this.m_connectionMachine == null) {
			return true;
		}
		if(LGConfig.isIncludedGame(table.m_handle) == false) {
			return false;
		}
		this.m_game = LGGames.createGame(table.m_handle);
		if(this.m_game == null) {
			return false;
		}    
		this.m_game.rootView(view);
		
		// Clears subscriptions and schedules left from an earlier game on this adapter, so
		// handlers are not signed twice.
		this.eventUnsignAll();
		this.eventUnscheduleAll();
		this.m_table = table;
		this.m_view = view;
		// This must run before rootCreate: the game may call gameLoaded from it, and gameLoaded
		// does nothing unless state_adapter_default is already present.
		this.createStateLibrary();
		this.clearAllTimers();
		this.eventSign("adapter_game_timer", this.onTimer);
		// Repeating tick for onTimer; the same three numbers are used again in wakeGame.
		this.eventSchedule("adapter_game_timer", 0, 250, 250, this);
		this.m_time = LGAdapterExternal.g_time = LGCommon.now();
		this.m_game.rootCreate(this);
		return true;
	}

	/// <summary>
	/// Pauses a created game. Every subscription is dropped first, so even the early-return paths
	/// stop the timer and all server commands.
	/// </summary>
	public void sleepGame()
	{
		this.logMsg("<color=green><b>sleepGame</b></color>");

		this.eventUnsignAll();
		this.eventUnscheduleAll();
		if(this.m_adapterMachine.checkState(LGAdapterExternal.state_adapter_default)) {
			this.logMsg("<color=green><b>sleepGame</b></color> <color=red><b>Uncreated game!</b></color>");
			return;
		}
		if(this.m_table == null || this.m_game == null) {
			this.logMsg("<color=green><b>sleepGame</b></color> <color=red><b>Uncreated game!</b></color>");
			return;
		}
		// Both machines are put back at their default states without rebuilding the library. After
		// this, wakeGame can re-enter the handshake at client_ready.
		this.m_adapterMachine.restartMachine();
		this.m_adapterMachine.startState(LGAdapterExternal.state_adapter_default);
		this.m_connectionMachine.restartMachine();
		this.m_connectionMachine.startState(LGAdapterExternal.state_user_default);

		this.clearAllTimers();
		this.m_game.rootSleep();
	}

	/// <summary>
	/// Resumes after sleepGame. If there is no table or game, it moves to game_drop and returns
	/// false, which also makes isDestroyed true.
	/// </summary>
	public bool wakeGame()
	{
		this.logMsg("<color=green><b>wakeGame</b></color>");

		if(this.m_table == null || this.m_game == null) {
			this.logMsg("<color=green><b>wakeGame</b></color> <color=red><b>Uncreated game!</b></color>");
			this.m_adapterMachine.goToState(LGAdapterExternal.state_adapter_game_drop);
			return false;
		}

		this.eventSign("adapter_game_timer", this.onTimer);
		this.eventSchedule("adapter_game_timer", 0, 250, 250, this);
		this.m_time = LGAdapterExternal.g_time = LGCommon.now();
		// rootCreate runs again on the existing game instance.
		this.m_game.rootCreate(this);
		// Skips socket connect and start and goes straight to client_ready. Its callback resends
		// client_ready, and that reply rebuilds role and context.
		this.m_adapterMachine.addState(LGAdapterExternal.state_adapter_client_ready);
		return true;
	}

	public void hardButtonPress()
	{
		if(this.m_game != null) {
			this.m_game.rootHardButton();
		}
	}

	/// <summary>
	/// Builds the game like createGame but without the timer and without any server handshake. It
	/// forces the creator path directly.
	/// </summary>
	public bool emulateCreationGame(VELDETOTable table, ILGVGameWindow view)
	{
		this.logMsg("<color=green><b>emulateCreationGame</b></color>");
		if(this.m_adapterMachine == null) {
			return true;
		}
		if(this.m_connectionMachine == null) {
			return true;
		}
		if(LGConfig.isIncludedGame(table.m_handle) == false) {
			return false;
		}
		this.m_game = LGGames.createGame(table.m_handle);
		if(this.m_game == null) {
			return false;
		}    
		this.m_game.rootView(view);

		this.eventUnsignAll();
		this.eventUnscheduleAll();
		this.m_table = table;
		this.m_view = view;
		this.createStateLibrary();
		this.clearAllTimers();
		
		this.m_game.rootCreate(this);
		this.m_intention = LGAdapterExternal.playerPlaceDefaultSelectIntention;
		// The user becomes a waiter with the default-select intention. Entering
		// state_adapter_creator runs creatorEnter, which hands the table to the game as its
		// creator.
		this.m_connectionMachine.goToState(LGAdapterExternal.state_user_waiter);
		this.m_adapterMachine.goToState(LGAdapterExternal.state_adapter_creator);
		return true;
	}

	public bool isCreated()
	{
		return (this.m_game != null);
	}

	public void showGame()
	{
		if(this.m_game != null) {
			this.logMsg("<color=green><b>showGame</b></color>");
			this.m_game.rootShow();
		}
	}

	public void hideGame()
	{
		if(this.m_game != null) {
			this.logMsg("<color=green><b>hideGame</b></color>");
			this.m_game.rootHide();
		}
	}

	/// <summary>
	/// Tears down unless the machines are already gone or the adapter already dropped. The drop
	/// check keeps a second call from leaving twice.
	/// </summary>
	public void destroy(bool down)
	{
		if(this.m_adapterMachine == null) {
			return;
		}
		if(this.m_adapterMachine.checkState(LGAdapterExternal.state_adapter_game_drop)) {
			return;
		}
		this.logMsg("<color=green><b>destroy</b></color>");
		// A seated player in a running game must leave the table on the real-time server first.
		// onExit then runs only from receiveMsgTableLeave, always with down = false.
		if(this.m_adapterMachine.findState(LGAdapterExternal.state_adapter_game_run) 
		&& this.m_connectionMachine.checkState(LGAdapterExternal.state_user_player_enter)) 
		{
			this.m_adapterMachine.goToState(LGAdapterExternal.state_adapter_game_drop);
			this.sendTableLeaveEx();
			return;
		}
		this.m_adapterMachine.goToState(LGAdapterExternal.state_adapter_game_drop);
		this.onExit(down);
	}

	/// <summary>
	/// Final cleanup. Timers and subscriptions are cleared even when no game exists, and then the
	/// game gets the leave callback that matches the user's role.
	/// </summary>
	protected void onExit(bool down)
	{
		this.clearAllTimers();
		this.eventUnsignAll();
		this.eventUnscheduleAll();
		if(this.m_game == null) {
			return;
		}
		// As a waiter, a creator gets rootCreatorLeave. A waiter who was a chooser but not a
		// non-creator gets rootWaiterLeave. Otherwise a seated player or watcher gets the matching
		// leave.
		if(this.m_connectionMachine.findState(LGAdapterExternal.state_user_waiter)) {
			if(this.m_connectionMachine.delState(LGAdapterExternal.state_user_creator_enter)) {
				this.m_game.rootCreatorLeave(null);
			}
			else if(!this.m_connectionMachine.findState(LGAdapterExternal.state_user_non_creator_enter) 
			&& this.m_connectionMachine.findState(LGAdapterExternal.state_user_chooser_enter)) 
			{
				this.m_game.rootWaiterLeave(null);
			}
		}
		else if(this.m_connectionMachine.checkState(LGAdapterExternal.state_user_player_enter)) {
			this.m_game.rootPlayerLeave(null);
		}
		else if(this.m_connectionMachine.checkState(LGAdapterExternal.state_user_watcher_enter)) {
			this.m_game.rootWatcherLeave(null);
		}
		// Teardown order: first the game is destroyed, then the real-time socket is closed, then
		// every reference is cleared. The state machines are set to null, so any later call that
		// dereferences them will fail. Only isDestroyed() may still be called; it returns true.
		this.m_game.rootDestroy(down);
		this.m_connection.socketClose();
		this.m_connection.destroy();
		this.m_game = null;
		this.m_gameId = 0;
		this.m_table = null;
		this.m_view = null;
		this.m_adapterMachine = null;
		this.m_connectionMachine = null;
		this.m_intention = 0;
		this.m_selfId = 0;

		this.m_isTheLatestServer = true;
		this.m_shouldChangeOrder = false;
	}

	/// <summary>
	/// True once onExit has cleared the machine, or from the moment destroy or wakeGame moved it to
	/// game_drop.
	/// </summary>
	public bool isDestroyed()
	{
		return (this.m_adapterMachine == null) || this.m_adapterMachine.checkState(LGAdapterExternal.state_adapter_game_drop);
	}

	/// <summary>
	/// Resets every place's timers. It is a no-op before a table is set.
	/// </summary>
	private void clearAllTimers()
	{
		if(this.m_table == null) {
			return;
		}
		foreach(VELDETOPlace place in this.m_table.m_places) {
			place.clearAllTimers();
		}
	}

	/// <summary>
	/// Like clearAllTimers but calls each place's clearCurrentTimers; receiveCmdGameEnd uses it
	/// when the game ends.
	/// </summary>
	private void clearCurrentTimers()
	{
		if(this.m_table == null) {
			return;
		}
		foreach(VELDETOPlace place in this.m_table.m_places) {
			place.clearCurrentTimers();
		}
	}

	//==============================================
	//Game.State
	private void createStateLibrary()
	{
		// Rebuilds both state libraries from scratch and starts each machine at its default state.
		// Callbacks capture this adapter and call the matching send method.
		this.m_adapterMachine.clear();

		LGStableState				s0 = this.m_adapterMachine.addStableStateToLibrary(LGAdapterExternal.state_adapter_default);
		LGStableState				s1 = this.m_adapterMachine.addStableStateToLibrary(LGAdapterExternal.state_adapter_game_loaded);
		// Callbacks registered with a state are the only path to these send methods. Adding or
		// moving to the state is what sends the request.
		LGStableState				s2 = this.m_adapterMachine.addStableStateToLibrary(LGAdapterExternal.state_adapter_socket_connect_ex, LGCallback.lgCallback(this, (object o)=>{
			this.socketConnect();
		}), 2);
		LGStableState				s4 = this.m_adapterMachine.addStableStateToLibrary(LGAdapterExternal.state_adapter_start_ex, LGCallback.lgCallback(this, (object o)=>{
			this.sendStartEx();
		}), 2);
		LGStableState				s5 = this.m_adapterMachine.addStableStateToLibrary(LGAdapterExternal.state_adapter_client_ready, LGCallback.lgCallback(this, (object o)=>{
			this.sendClientReady();
		}), 2);
		LGStableState				s7 = this.m_adapterMachine.addStableStateToLibrary(LGAdapterExternal.state_adapter_intention, 2);
		LGStableState				s8 = this.m_adapterMachine.addStableStateToLibrary(LGAdapterExternal.state_adapter_there_is_no_convention);
		LGStableState				s9 = this.m_adapterMachine.addStableStateToLibrary(LGAdapterExternal.state_adapter_creator, LGCallback.lgCallback(this, (object o)=>{
			this.creatorEnter();
		}));
		// The two unstable-state lists differ only in their last entry, there_is_no_convention or
		// convention_has_already_been_applied. receiveMsgClientReady adds one of these, so it
		// picks whether creatorEnter or nonCreatorEnter runs.
		List<LGStableState> list1 = new List<LGStableState>() {s0, s1, s2, s4, s5, s7, s8};
		this.m_adapterMachine.addUnstableStateToLibrary(list1, s9);

		// The callback passes the machine's argument through as LGData. gameApplyConvention
		// supplies the convention as that argument.
		this.m_adapterMachine.addStableStateToLibrary(LGAdapterExternal.state_adapter_apply_convention, LGCallback.lgCallback(this, (object o)=>{
			this.sendApplyConvention(o as LGData);
		}), 2);
		LGStableState				s10 = this.m_adapterMachine.addStableStateToLibrary(LGAdapterExternal.state_adapter_convention_has_already_been_applied);
		LGStableState				s13 = this.m_adapterMachine.addStableStateToLibrary(LGAdapterExternal.state_adapter_non_creator, LGCallback.lgCallback(this, (object o)=>{
			this.nonCreatorEnter();
		}));
		list1 = new List<LGStableState>() {s0, s1, s2, s4, s5, s7, s10};
		this.m_adapterMachine.addUnstableStateToLibrary(list1, s13);

		this.m_adapterMachine.addStableStateToLibrary(LGAdapterExternal.state_adapter_context, LGCallback.lgCallback(this, (object o)=>{
			this.sendContext();
		}), 2);

		// The place id reaches this callback as the goToState argument and is cast back to int.
		// gamePlayerEnterToPlace passes it, with -1 when no place is chosen.
		this.m_adapterMachine.addStableStateToLibrary(LGAdapterExternal.state_adapter_waiter_to_player, LGCallback.lgCallback(this, (object o)=>{
			this.sendWaiterToPlayer((int)o);
		}), 2);
		this.m_adapterMachine.addStableStateToLibrary(LGAdapterExternal.state_adapter_waiter_to_watcher, LGCallback.lgCallback(this, (object o)=>{
			this.sendWaiterToWatcher();
		}), 2);
		this.m_adapterMachine.addStableStateToLibrary(LGAdapterExternal.state_adapter_watcher_to_player, LGCallback.lgCallback(this, (object o)=>{
			this.sendWatcherToPlayer((int)o);
		}), 2);
		this.m_adapterMachine.addStableStateToLibrary(LGAdapterExternal.state_adapter_player_to_watcher, LGCallback.lgCallback(this, (object o)=>{
			this.sendPlayerToWatcher();
		}), 2);
		this.m_adapterMachine.addStableStateToLibrary(LGAdapterExternal.state_adapter_player_to_watcher_ex, LGCallback.lgCallback(this, (object o)=>{
			this.sendPlayerToWatcherEx();
		}), 2);
		this.m_adapterMachine.addStableStateToLibrary(LGAdapterExternal.state_adapter_game_ready, LGCallback.lgCallback(this, (object o)=>{
			this.sendGameReady();
		}), 2);

		// States without a callback only mark progress. Guards test them, and server commands add
		// or remove them.
		this.m_adapterMachine.addStableStateToLibrary(LGAdapterExternal.state_adapter_game_offer);

		this.m_adapterMachine.addStableStateToLibrary(LGAdapterExternal.state_adapter_game_accept, LGCallback.lgCallback(this, (object o)=>{
			this.sendGameAccept();
		}), 2);
		this.m_adapterMachine.addStableStateToLibrary(LGAdapterExternal.state_adapter_game_run);
		this.m_adapterMachine.addStableStateToLibrary(LGAdapterExternal.state_adapter_round_offer);

		this.m_adapterMachine.addStableStateToLibrary(LGAdapterExternal.state_adapter_round_accept, LGCallback.lgCallback(this, (object o)=>{
			this.sendRoundAccept();
		}), 2);

		this.m_adapterMachine.addStableStateToLibrary(LGAdapterExternal.state_adapter_round_decline, LGCallback.lgCallback(this, (object o)=>{
			this.sendRoundDecline();
		}), 2);

		this.m_adapterMachine.addStableStateToLibrary(LGAdapterExternal.state_adapter_round_run);

		this.m_adapterMachine.addStableStateToLibrary(LGAdapterExternal.state_adapter_game_join_ex, LGCallback.lgCallback(this, (object o)=>{
			this.sendGameJoinEx();
		}), 2);

		this.m_adapterMachine.addStableStateToLibrary(LGAdapterExternal.state_adapter_turn_offer_ex);

		// gameTurnMake adds this state with the turn as its argument, so the callback receives the
		// turn data.
		this.m_adapterMachine.addStableStateToLibrary(LGAdapterExternal.state_adapter_turn_make_ex, LGCallback.lgCallback(this, (object o)=>{
			this.sendTurnMakeEx(o as LGData);
		}));
		this.m_adapterMachine.addStableStateToLibrary(LGAdapterExternal.state_adapter_round_decline_ex);
		this.m_adapterMachine.addStableStateToLibrary(LGAdapterExternal.state_adapter_round_run_ex);
		this.m_adapterMachine.addStableStateToLibrary(LGAdapterExternal.state_adapter_round_offer_ex);
		this.m_adapterMachine.addStableStateToLibrary(LGAdapterExternal.state_adapter_round_end_ex);
		this.m_adapterMachine.addStableStateToLibrary(LGAdapterExternal.state_adapter_socket_lose_ex);
		this.m_adapterMachine.addStableStateToLibrary(LGAdapterExternal.state_adapter_round_end);
		this.m_adapterMachine.addStableStateToLibrary(LGAdapterExternal.state_adapter_turn_offer);

		this.m_adapterMachine.addStableStateToLibrary(LGAdapterExternal.state_adapter_turn_make, LGCallback.lgCallback(this, (object o)=>{
			this.sendTurnMake(o as LGData);
		}));

		this.m_adapterMachine.addStableStateToLibrary(LGAdapterExternal.state_adapter_context_ex, LGCallback.lgCallback(this, (object o)=>{
			this.sendContextExternal();
		}));

		this.m_adapterMachine.addStableStateToLibrary(LGAdapterExternal.state_adapter_voting, 2);
		this.m_adapterMachine.addStableStateToLibrary(LGAdapterExternal.state_adapter_voting_in_progress);
		this.m_adapterMachine.addStableStateToLibrary(LGAdapterExternal.state_adapter_game_end);

		this.m_adapterMachine.addStableStateToLibrary(LGAdapterExternal.state_adapter_game_drop);
		this.m_adapterMachine.addStableStateToLibrary(LGAdapterExternal.state_adapter_game_drop_wait);
		this.m_adapterMachine.addStableStateToLibrary(LGAdapterExternal.state_adapter_error);

		// Role states carry no callbacks. They are only queried, added and removed by the
		// handlers.
		this.m_connectionMachine.clear();
		this.m_connectionMachine.addStableStateToLibrary(LGAdapterExternal.state_user_default);
		this.m_connectionMachine.addStableStateToLibrary(LGAdapterExternal.state_user_waiter);
		this.m_connectionMachine.addStableStateToLibrary(LGAdapterExternal.state_user_creator_enter);
		this.m_connectionMachine.addStableStateToLibrary(LGAdapterExternal.state_user_creator_leave);
		this.m_connectionMachine.addStableStateToLibrary(LGAdapterExternal.state_user_non_creator_enter);
		this.m_connectionMachine.addStableStateToLibrary(LGAdapterExternal.state_user_non_creator_leave);
		this.m_connectionMachine.addStableStateToLibrary(LGAdapterExternal.state_user_chooser_enter);
		this.m_connectionMachine.addStableStateToLibrary(LGAdapterExternal.state_user_chooser_leave);
		this.m_connectionMachine.addStableStateToLibrary(LGAdapterExternal.state_user_player_enter);
		this.m_connectionMachine.addStableStateToLibrary(LGAdapterExternal.state_user_player_leave);
		this.m_connectionMachine.addStableStateToLibrary(LGAdapterExternal.state_user_watcher_enter);
		this.m_connectionMachine.addStableStateToLibrary(LGAdapterExternal.state_user_watcher_leave);

		// Both machines start at their defaults, which gameLoaded and sleepGame rely on.
		this.m_adapterMachine.startState(LGAdapterExternal.state_adapter_default);
		this.m_connectionMachine.startState(LGAdapterExternal.state_user_default);
	}

	/// <summary>
	/// Called from receiveMsgClientReady after each client_ready reply; it resets the reorder flag.
	/// </summary>
	private void setShouldChangeOrder()
	{
		this.m_shouldChangeOrder = false;
	}

	//==============================================
	//Game.API
	public string handle()
	{
		// Unlike the other accessors this has no table check, so it needs createGame to have set
		// the table.
		return this.m_table.m_handle;
	}

	/// <summary>
	/// Returns 0 when no table is set; tableId, gameBet and gameFee follow the same rule.
	/// </summary>
	public int roomId()
	{
		if(this.m_table == null) {
			return 0;
		}
		return this.m_table.m_room;
	}

	public int tableId()
	{
		if(this.m_table == null) {
			return 0;
		}
		return this.m_table.m_id;
	}

	public int gameId()
	{
		return this.m_gameId;
	}

	public int gameBet()
	{
		if(this.m_table == null) {
			return 0;
		}
		return this.m_table.m_bet;
	}

	public int gameFee()
	{
		if(this.m_table == null) {
			return 0;
		}
		return this.m_table.m_fee;
	}

	public bool isTheLatestServer()
	{
		return this.m_isTheLatestServer;
	}

	/// <summary>
	/// False after a drop, even if game_run is still present in the machine.
	/// </summary>
	public bool isGameRun()
	{
		if(this.m_adapterMachine.checkState(LGAdapterExternal.state_adapter_game_drop)) {
			return false;
		}
		return this.m_adapterMachine.findState(LGAdapterExternal.state_adapter_game_run);
	}

	/// <summary>
	/// True only when game_run and round_run are both present and the adapter has not dropped.
	/// </summary>
	public bool isRoundRun()
	{
		if(this.m_adapterMachine.checkState(LGAdapterExternal.state_adapter_game_drop)) {
			return false;
		}
		if( !this.m_adapterMachine.findState(LGAdapterExternal.state_adapter_game_run)) {
			return false;
		}
		return this.m_adapterMachine.findState(LGAdapterExternal.state_adapter_round_run);
	}

	/// <summary>
	/// These place accessors read the table directly and need one to be set.
	/// </summary>
	public VELDETOPlace place(int pid)
	{
		return this.m_table.placeById(pid);
	}

	public int placeCount()
	{
		return this.m_table.m_places.Count;
	}

	public int placeOccupiedCount()
	{
		return this.m_table.m_placeOccupied;
	}

	public int placeFreeCount()
	{
		return this.m_table.m_placeFree;
	}

	//==============================================
	//Game.Local.API

	//LGGameExternal
	public void gameLoaded()
	{
		// Accepted only once the machine is at its default state, which createStateLibrary ensures
		// before rootCreate. Adding socket_connect_ex runs socketConnect.
		if(!this.m_adapterMachine.findState(LGAdapterExternal.state_adapter_default)) return;
		this.logMsg("<color=green><b>gameLoaded</b></color>");
		this.m_adapterMachine.addState(LGAdapterExternal.state_adapter_game_loaded);
		this.m_adapterMachine.addState(LGAdapterExternal.state_adapter_socket_connect_ex);
	}

	/// <summary>
	/// Checks the game's choice against the server's intention stored by receiveMsgClientReady. The
	/// choice must come while the intention state is present and the user is a waiter. For example,
	/// a server value of 1 accepts choice 1 (default select) or 3 (auto select), and a server value
	/// of 2 accepts only choice 2 (watcher). A valid choice stores the game's value and steps the
	/// intention state.
	/// </summary>
	public void gameIntention(int intention)
	{
		if(!this.m_adapterMachine.findState(LGAdapterExternal.state_adapter_intention)) return;
		if(!this.m_connectionMachine.findState(LGAdapterExternal.state_user_waiter)) return;

		if(intention == 1) {
			if(this.m_intention != LGAdapterExternal.playerServerIntention) {
				this.logMsg("gameIntention invalid intention!");
				return;
			}
			this.m_intention = LGAdapterExternal.playerPlaceDefaultSelectIntention;
		}
		else if(intention == 3) {
			if(this.m_intention != LGAdapterExternal.playerServerIntention) {
				this.logMsg("gameIntention invalid intention!");
				return;
			}
			this.m_intention = LGAdapterExternal.playerPlaceAutoSelectIntention;
		}
		else if(intention == 2) {
			if(this.m_intention != LGAdapterExternal.watcherServerIntention) {
				this.logMsg("gameIntention invalid intention!");
				return;
			}
			this.m_intention = LGAdapterExternal.watcherIntention;
		}
		else {
			this.logMsg("gameIntention invalid intention!");
			return;
		}
		// Stepping the intention state is what lets the unstable creator or non-creator state
		// resolve.
		this.m_adapterMachine.doStepForState(LGAdapterExternal.state_adapter_intention);
	}

	/// <summary>
	/// Only a creator can apply a convention. The convention travels as the state argument to
	/// sendApplyConvention.
	/// </summary>
	public void gameApplyConvention(LGData convention)
	{
		if(!this.m_adapterMachine.findState(LGAdapterExternal.state_adapter_creator)) return;
		this.m_adapterMachine.goToState(LGAdapterExternal.state_adapter_apply_convention, convention);
	}

	public void gamePlayerEnterToPlace()
	{
		this.gamePlayerEnterToPlace(-1);
	}

	/// <summary>
	/// pid -1 leaves the choice of place to the server. A reorder forces -1 no matter what the game
	/// asked for.
	/// </summary>
	public void gamePlayerEnterToPlace(int pid)
	{
		if(this.m_adapterMachine.checkState(LGAdapterExternal.state_adapter_game_drop)) {
			return;
		}
		if(this.m_connectionMachine.checkState(LGAdapterExternal.state_user_player_enter)) {
			return;
		}
		if(this.m_shouldChangeOrder == true) {
			this.logMsg("gamePlayerEnterToPlace CHANGED user - "
				+ m_selfId.ToString() 
				+ ", wanted place from - "
				+ pid.ToString() + " to - -1"
			);
			pid = -1;
		}
		// A waiter moves to a place only when the intention is a player intention. A watcher can
		// move to a place at any time.
		if(this.m_connectionMachine.findState(LGAdapterExternal.state_user_waiter)) {
			if(this.m_intention == LGAdapterExternal.playerPlaceDefaultSelectIntention 
			|| this.m_intention == LGAdapterExternal.playerPlaceAutoSelectIntention)
			{ 
				this.m_adapterMachine.goToState(LGAdapterExternal.state_adapter_waiter_to_player, pid);
			}
		}
		else if(this.m_connectionMachine.checkState(LGAdapterExternal.state_user_watcher_enter)) {
			this.m_adapterMachine.goToState(LGAdapterExternal.state_adapter_watcher_to_player, pid);
		}
	}

	/// <summary>
	/// Ignored after a drop or when already watching. A waiter needs the watcher intention.
	/// </summary>
	public void gameWatcherEnter()
	{
		if(this.m_adapterMachine.checkState(LGAdapterExternal.state_adapter_game_drop)) {
			return;
		}
		if(this.m_connectionMachine.checkState(LGAdapterExternal.state_user_watcher_enter)) {
			return;
		}
		if(this.m_connectionMachine.findState(LGAdapterExternal.state_user_waiter)) {
			if(this.m_intention == LGAdapterExternal.watcherIntention) {
				this.m_adapterMachine.goToState(LGAdapterExternal.state_adapter_waiter_to_watcher);
			}
		}
		else if(this.m_connectionMachine.checkState(LGAdapterExternal.state_user_player_enter)) {
			if(this.isGameRun()) {
				this.m_adapterMachine.goToState(LGAdapterExternal.state_adapter_player_to_watcher_ex);
			}
			else {
				this.m_adapterMachine.goToState(LGAdapterExternal.state_adapter_player_to_watcher);
			}
		}
	}

	//==================================================
	public void gameAccept()
	{
		// Acceptance needs a pending game offer and a seated player. Adding game_accept runs
		// sendGameAccept.
		if(!this.m_adapterMachine.findState(LGAdapterExternal.state_adapter_game_offer)) return;
		if(!this.m_connectionMachine.checkState(LGAdapterExternal.state_user_player_enter)) return;
		this.m_adapterMachine.addState(LGAdapterExternal.state_adapter_game_accept);
	}

	/// <summary>
	/// Records the vote and sends the reply that matches the subject. "draw" sends sendDrawAccept
	/// and "finish" sends sendFinishAccept; any other subject sends nothing after the voting state
	/// is added.
	/// </summary>
	public void gameVotingAccept()
	{
		if(this.m_adapterMachine.checkState(LGAdapterExternal.state_adapter_game_drop)) return;
		if(!this.m_adapterMachine.findState(LGAdapterExternal.state_adapter_game_run)) return;
		if(!this.m_adapterMachine.findState(LGAdapterExternal.state_adapter_voting_in_progress)) return;
		if(!this.m_connectionMachine.checkState(LGAdapterExternal.state_user_player_enter)) return;

		this.m_adapterMachine.addState(LGAdapterExternal.state_adapter_voting);
		if(m_votingSubject.Equals("draw")) {
			this.sendDrawAccept();
		}
		else if(m_votingSubject.Equals("finish")) {
			this.sendFinishAccept();
		}
	}

	public void gameVotingDecline()
	{
		if(this.m_adapterMachine.checkState(LGAdapterExternal.state_adapter_game_drop)) return;
		if(!this.m_adapterMachine.findState(LGAdapterExternal.state_adapter_game_run)) return;
		if(!this.m_adapterMachine.findState(LGAdapterExternal.state_adapter_voting_in_progress)) return;
		if(!this.m_connectionMachine.checkState(LGAdapterExternal.state_user_player_enter)) return;

		this.m_adapterMachine.addState(LGAdapterExternal.state_adapter_voting);

		if(m_votingSubject.Equals("draw")) {
			this.sendDrawDecline();
		}
		else if(m_votingSubject.Equals("finish")) {
			this.sendFinishDecline();
		}
	}

	/// <summary>
	/// Needs a running game, a pending round offer and a seated player. Adding round_accept runs
	/// sendRoundAccept.
	/// </summary>
	public void gameRoundAccept()
	{
		if(this.m_adapterMachine.checkState(LGAdapterExternal.state_adapter_game_drop)) return;
		if(!this.m_adapterMachine.findState(LGAdapterExternal.state_adapter_game_run)) return;
		if(!this.m_adapterMachine.findState(LGAdapterExternal.state_adapter_round_offer)) return;
		if(!this.m_connectionMachine.checkState(LGAdapterExternal.state_user_player_enter)) return;

		this.m_adapterMachine.addState(LGAdapterExternal.state_adapter_round_accept);
	}

	/// <summary>
	/// Moves to round_decline, whose callback is sendRoundDecline.
	/// </summary>
	public void gameRoundDecline()
	{
		if(this.m_adapterMachine.checkState(LGAdapterExternal.state_adapter_game_drop)) return;
		if(!this.m_adapterMachine.findState(LGAdapterExternal.state_adapter_game_run)) return;
		if(!this.m_adapterMachine.findState(LGAdapterExternal.state_adapter_round_offer)) return;
		if(!this.m_connectionMachine.checkState(LGAdapterExternal.state_user_player_enter)) return;

		this.m_adapterMachine.goToState(LGAdapterExternal.state_adapter_round_decline);
	}

	/// <summary>
	/// Same guards as a round action, plus a running round. The cancel itself is local:
	/// turnOfferCancel informs no server.
	/// </summary>
	public void gameTurnOfferCancel(VELDETOPlace place)
	{
		if(this.m_adapterMachine.checkState(LGAdapterExternal.state_adapter_game_drop)) return;
		if(!this.m_adapterMachine.findState(LGAdapterExternal.state_adapter_game_run)) return;
		if(!this.m_adapterMachine.findState(LGAdapterExternal.state_adapter_round_run)) return;
		if(!this.m_connectionMachine.checkState(LGAdapterExternal.state_user_player_enter)) return;

		this.turnOfferCancel(place);
	}

	/// <summary>
	/// Marks a vote in flight and sends the surrender request over the real-time connection. The
	/// reply steps and removes the voting state.
	/// </summary>
	public void gameVotingSurrender()
	{
		if(this.m_adapterMachine.checkState(LGAdapterExternal.state_adapter_game_drop)) return;
		if(!this.m_adapterMachine.findState(LGAdapterExternal.state_adapter_game_run)) return;
		if(!this.m_connectionMachine.checkState(LGAdapterExternal.state_user_player_enter)) return;

		this.m_adapterMachine.addState(LGAdapterExternal.state_adapter_voting);

		this.sendSurrenderRequest();
	}

	/// <summary>
	/// Same pattern as surrender, for a draw request.
	/// </summary>
	public void gameVotingDraw()
	{
		if(this.m_adapterMachine.checkState(LGAdapterExternal.state_adapter_game_drop)) return;
		if(!this.m_adapterMachine.findState(LGAdapterExternal.state_adapter_game_run)) return;
		if(!this.m_connectionMachine.checkState(LGAdapterExternal.state_user_player_enter)) return;

		this.m_adapterMachine.addState(LGAdapterExternal.state_adapter_voting);

		this.sendDrawRequest();
	}

	/// <summary>
	/// Same guards, for a finish request.
	/// </summary>
	public void gameVotingEnd()
	{
		if(this.m_adapterMachine.checkState(LGAdapterExternal.state_adapter_game_drop)) return;
		if(!this.m_adapterMachine.findState(LGAdapterExternal.state_adapter_game_run)) return;
		if(!this.m_connectionMachine.checkState(LGAdapterExternal.state_user_player_enter)) return;

		this.m_adapterMachine.addState(LGAdapterExternal.state_adapter_voting);

		this.sendFinishRequest();
	}

	//==================================================
	public void gameTop()
	{
		if(this.m_adapterMachine.checkState(LGAdapterExternal.state_adapter_game_drop)) return;
		this.logMsg("gameTop not implemented!");
	}

	//==================================================
	public void gameDrop()
	{
		// The game's request to leave behaves like destroy with down = false.
		this.destroy(false);
	}

	//==================================================
	//Game.Local.Time
	private void onTimer(LGEvent data)
	{
		// The elapsed time is measured against this adapter's m_time stamp and the stamp is reset
		// before any early return. That way a tick that skips work (game not running, or dropped)
		// still moves the baseline forward, and the next running tick never subtracts a long idle
		// gap from the clocks. With a 250 ms schedule, each tick normally subtracts about 250 from
		// the running place's turn timer.
		int timeDiffer = (int)(LGCommon.now() - this.m_time);
		this.m_time = LGAdapterExternal.g_time = LGCommon.now();
		if(this.m_adapterMachine.checkState(LGAdapterExternal.state_adapter_game_drop)) {
			return;
		}
		if(!this.m_adapterMachine.findState(LGAdapterExternal.state_adapter_game_run)) {
			return;
		}
		// Only places whose clock is running lose time. turnOfferForPlaceWithData starts a place's
		// clock, and turn-make, round-end and seat changes stop it.
		for(int ii = 0; ii < this.m_table.m_places.Count; ii++) {
			VELDETOPlace pp = this.m_table.m_places[ii];
			if(pp.m_running == true) {
				pp.reduceCurrentTurnTimer(timeDiffer);
				// The game clock starts draining only when the turn clock reads exactly zero after
				// this tick's reduction. For example, with 300 left on the turn clock, one 250
				// tick leaves 50 and the game clock stays as it is.
				if(pp.m_currentTurnTime == 0) {
					pp.reduceCurrentGameTimer(timeDiffer);
				}
			}
		}
	}

	/// <summary>
	/// Places that do not belong to this table give false here and -1 in the two time queries
	/// below.
	/// </summary>
	public bool gameIsTimerRunningForPlace(VELDETOPlace place)
	{
		if(!this.m_table.m_places.Contains(place)) {
			return false;
		}
		return place.m_running;
	}

	public int gameCurrentTurnTimeForPlace(VELDETOPlace place)
	{
		if(!this.m_table.m_places.Contains(place)) {
			return -1;
		}
		return place.m_currentTurnTime;
	}

	public int gameCurrentGameTimeForPlace(VELDETOPlace place)
	{
		if(!this.m_table.m_places.Contains(place)) {
			return -1;
		}
		return place.m_currentGameTime;
	}

	//==================================================
	private bool gameNotification()
	{
		// Table membership changes are passed to the game only while the user is a chooser, a
		// seated player or a watcher. Waiters still choosing their intention hear nothing.
		bool shouldNotify = this.m_connectionMachine.findState(LGAdapterExternal.state_user_chooser_enter) 
		|| this.m_connectionMachine.checkState(LGAdapterExternal.state_user_player_enter) 
		|| this.m_connectionMachine.checkState(LGAdapterExternal.state_user_watcher_enter);

		if(!shouldNotify) this.logMsg("gameNotification We will not notify the game about this event!");

		return shouldNotify;
	}

	//==================================================
	private void sendClientReady()
	{
		// First session request of the handshake. It runs from the client_ready state callback
		// after the start reply or after wakeGame.
		string path = this.m_table.m_path + "/client_ready";
		this.logMsg("<color=green><b>sendClientReady</b></color>");
		LGApplication.app().session().sendServer(
			path, null, this, this.receiveMsgClientReady);
	}

	/// <summary>
	/// On an error the adapter enters the error state and the game gets rootError. On success it
	/// reads the user node, sets role and intention, and marks whether a convention already exists.
	/// </summary>
	private void receiveMsgClientReady(LGEvent e)
	{
		if(this.m_game == null) {
			return;
		}
		LGSessionRequest request = e.m_data as LGSessionRequest;
		this.logMsg("<color=green><b>receiveMsgClientReady</b></color> " +  request.msg().toPrettyString());
		if(request.isError()) {
			this.logMsg("<color=red><b>receiveMsgClientReady</b></color> ERROR - " +  request.error().ToString());
			this.m_adapterMachine.goToState(LGAdapterExternal.state_adapter_error);
			this.m_game.rootError(new LGError(request.error()));
			return;
		}

		LGData user = request.msg().node("user");
		// A reply without a user node leaves the machines untouched, so the handshake stops here
		// without an error.
		if(user == null) return;
		this.m_adapterMachine.doStepForState(LGAdapterExternal.state_adapter_client_ready);
		this.m_gameId = user.attrInt("game_id");

		this.m_isTheLatestServer = false;
		// The version check runs on every reply, so a server without "1.2" turns the flag off
		// until the next reply.
		if(user.isAttr("game_version") && user.attrStr("game_version").Equals("1.2")) {
			this.m_isTheLatestServer = true;
		}

		this.setShouldChangeOrder();

		this.m_selfId = user.attrInt("id");
		// The server intention must be stored before rootIntention, because the game's answer
		// through gameIntention is checked against it.
		this.m_intention = user.attrInt("intention");
		this.m_connectionMachine.goToState(LGAdapterExternal.state_user_waiter);
		this.m_adapterMachine.addState(LGAdapterExternal.state_adapter_intention);
		this.m_game.rootIntention(this.m_intention);

		// The convention flag added here completes one of the two unstable-state lists from
		// createStateLibrary.
		LGData convention = request.msg().node("convention");
		if(convention != null) {
			this.m_table.m_convention.m_xml = convention;
			this.m_adapterMachine.addState(LGAdapterExternal.state_adapter_convention_has_already_been_applied);
		}
		else {
			this.m_adapterMachine.addState(LGAdapterExternal.state_adapter_there_is_no_convention);
		}
	}

	//==================================================
	private void creatorEnter()
	{
		// Callback of the creator state. The game is given the table so it can offer a convention
		// through gameApplyConvention.
		this.logMsg("creatorEnter");
		this.m_connectionMachine.addState(LGAdapterExternal.state_user_creator_enter);
		this.m_game.rootCreatorEnter(this.m_table);
	}

	/// <summary>
	/// Callback of the non-creator state. There is no convention to apply, so it goes straight to
	/// the context request.
	/// </summary>
	private void nonCreatorEnter()
	{
		this.logMsg("nonCreatorEnter");
		this.m_connectionMachine.addState(LGAdapterExternal.state_user_non_creator_enter);
		this.m_adapterMachine.goToState(LGAdapterExternal.state_adapter_context);
	}

	//==================================================
	private void sendApplyConvention(LGData convention)
	{
		// Wraps the game's convention in a data node and posts it to the table's apply_convention
		// path.
		LGData data = new LGData("data");
		data.nodeAdd(convention);

		string path = this.m_table.m_path + "/apply_convention";
		this.logMsg("<color=green><b>sendApplyConvention</b></color> " +  data.toPrettyString());
		LGApplication.app().session().sendServer(
			path, data, this, this.receiveMsgApplyConvention);
	}

	/// <summary>
	/// On an error the adapter returns to the creator state without rerunning creatorEnter, adds
	/// the error state, and reports through rootCreatorLeave. On success the server's convention
	/// replaces the table's.
	/// </summary>
	private void receiveMsgApplyConvention(LGEvent e)
	{
		if(this.m_game == null) {
			return;
		}
		LGSessionRequest request = e.m_data as LGSessionRequest;
		this.logMsg("<color=green><b>receiveMsgApplyConvention</b></color> " +  request.msg().toPrettyString());
		if(request.isError()) {
			this.logMsg("<color=red><b>receiveMsgApplyConvention</b></color> ERROR - " +  request.error().ToString());
			this.m_adapterMachine.goToStateWithoutAction(LGAdapterExternal.state_adapter_creator);
			this.m_adapterMachine.addState(LGAdapterExternal.state_adapter_error);
			this.m_game.rootCreatorLeave(new LGError(request.error()));
			return;
		}

		// The table's convention is overwritten even when the reply has none. In that case the
		// context step is not taken.
		LGData convention = request.msg().node("convention");
		this.m_table.m_convention.m_xml = convention;
		if(convention == null) return;

		this.m_adapterMachine.doStepForState(LGAdapterExternal.state_adapter_apply_convention);
		this.m_adapterMachine.goToState(LGAdapterExternal.state_adapter_context);
	}

	//==================================================
	private void sendContext()
	{
		// Context request over the session. It runs from the context state for both creators and
		// non-creators.
		string path = this.m_table.m_path + "/context";
		this.logMsg("<color=green><b>sendContext</b></color>");
		LGApplication.app().session().sendServer(
			path, null, this, this.receiveMsgContext);
	}

	/// <summary>
	/// Subscribes to all table commands, loads the table state and then seats the user. A reconnect
	/// to an existing seat takes the early branch; a fresh user is placed by intention.
	/// </summary>
	private void receiveMsgContext(LGEvent e)
	{
		if(this.m_game == null) {
			return;
		}
		LGSessionRequest request = e.m_data as LGSessionRequest;
		this.logMsg("<color=green><b>receiveMsgContext</b></color> " +  request.msg().toPrettyString());
		if(request.isError()) {
			this.logMsg("<color=red><b>receiveMsgContext</b></color> ERROR - " +  request.error().ToString());
			this.m_adapterMachine.goToState(LGAdapterExternal.state_adapter_error);
			this.m_game.rootError(new LGError(request.error()));
			return;
		}

		this.m_adapterMachine.doStepForState(LGAdapterExternal.state_adapter_context);
		// Subscriptions start only after a good context reply, so commands that arrive earlier in
		// the handshake are not handled here.
		eventSign(this.m_table.m_path + "/table_update", this.receiveCmdTableUpdate);
		eventSign(this.m_table.m_path + "/game_accept", this.receiveCmdGameAccept);
		eventSign(this.m_table.m_path + "/game_offer", this.receiveCmdGameOffer);
		eventSign(this.m_table.m_path + "/game_begin", this.receiveCmdGameBegin);

		eventSign(this.m_table.m_path + "/player_to_watcher", this.receiveCmdPlayerToWatcher);

		eventSign(this.m_table.m_path + "/round_offer", this.receiveCmdRoundOffer);
		eventSign(this.m_table.m_path + "/round_accept", this.receiveCmdRoundAccept);
		eventSign(this.m_table.m_path + "/round_decline", this.receiveCmdRoundDecline);
		eventSign(this.m_table.m_path + "/round_begin", this.receiveCmdRoundBegin);
		eventSign(this.m_table.m_path + "/round_end", this.receiveCmdRoundEnd);

		eventSign(this.m_table.m_path + "/turn_offer", this.receiveCmdTurnOffer);
		eventSign(this.m_table.m_path + "/turn_make", this.receiveCmdTurnMake);

		eventSign(this.m_table.m_path + "/draw_request", this.receiveCmdDrawRequest);
		eventSign(this.m_table.m_path + "/draw_accept", this.receiveCmdDrawAccept);
		eventSign(this.m_table.m_path + "/draw_decline", this.receiveCmdDrawDecline);

		eventSign(this.m_table.m_path + "/finish_request", this.receiveCmdFinishRequest);
		eventSign(this.m_table.m_path + "/finish_accept", this.receiveCmdFinishAccept);
		eventSign(this.m_table.m_path + "/finish_decline", this.receiveCmdFinishDecline);

		eventSign(this.m_table.m_path + "/game_end", this.receiveCmdGameEnd);

		// Adds the real-time connection's command paths alongside the session ones.
		this.signCmdExternal();

		// parseTableData returns false when the table is marked replace, meaning the user already
		// has a seat or a watch slot. The game is told to re-enter that role and the lobby status
		// is refreshed.
		if(this.parseTableData(request.msg()) == false) {
			this.m_intention = 0;
			if(this.m_connectionMachine.checkState(LGAdapterExternal.state_user_player_enter)) {
				VELDETOPlace myNewlastPlace = this.m_table.lastPlaceForPlayerWithId(this.m_selfId);
				this.m_game.rootPlayerEnter(null, this.m_table, myNewlastPlace, this.tableData());
			}
			else if(this.m_connectionMachine.checkState(LGAdapterExternal.state_user_watcher_enter)) {
				this.m_game.rootWatcherEnter(null, this.m_table, this.tableData());
			}
			this.sendTableStatus();
			return;
		}

		if(!this.m_connectionMachine.findState(LGAdapterExternal.state_user_waiter)) {
			this.logMsg("receiveMsgContext  We have to be a waiters!");
		}
		// The creator or non-creator marker becomes its leave counterpart, and only a creator gets
		// rootCreatorLeave.
		if(this.m_connectionMachine.delState(LGAdapterExternal.state_user_creator_enter)) {
			this.m_connectionMachine.addState(LGAdapterExternal.state_user_creator_leave);
			this.m_game.rootCreatorLeave(null);
		}
		else if(this.m_connectionMachine.delState(LGAdapterExternal.state_user_non_creator_enter)) {
			this.m_connectionMachine.addState(LGAdapterExternal.state_user_non_creator_leave);
		}


		// Default select lets the game show a place chooser. Auto select asks the server for any
		// place (-1), and the watcher intention joins as a watcher.
		if(this.m_intention == LGAdapterExternal.playerPlaceDefaultSelectIntention) {
			this.m_connectionMachine.delState(LGAdapterExternal.state_user_creator_leave);
			this.m_connectionMachine.delState(LGAdapterExternal.state_user_non_creator_leave);
			this.m_connectionMachine.addState(LGAdapterExternal.state_user_chooser_enter);
			this.m_game.rootWaiterEnter(null, this.m_table, this.tableData());
		}
		else if(this.m_intention == LGAdapterExternal.playerPlaceAutoSelectIntention) {
			this.gamePlayerEnterToPlace();
		}
		else if(this.m_intention == LGAdapterExternal.watcherIntention) {
			this.gameWatcherEnter();
		}
	}

	/// <summary>
	/// Copies the context table into the model and reports whether the user still needs seating:
	/// true means a fresh entry. With replace set, it also restores role and game progress and
	/// returns false.
	/// </summary>
	private bool parseTableData(LGData data)
	{
		LGData table = data.node("table");
		LGData users = table.node("users");
		// When reordering, users are renumbered by their position in the list. For example, the
		// third user node gets place 3 whatever the last entry of its places list said.
		if(users != null && this.m_shouldChangeOrder == true) {
			for(int ii = 0; ii < users.nodeCount(); ii++) {
				LGData user = users.node(ii);
				int newPid = ii + 1;
				int changed_user_id = user.attrInt("id");
				string oldPidStr = user.attrStr("places").Split(',').Last();
				int oldPid = LGCommon.stringToInt(oldPidStr);
				this.logMsg("parseTableData  CHANGED user - "
					+ changed_user_id.ToString() 
					+ ", place from - " 
					+ oldPid.ToString() + " to - " 
					+ newPid.ToString());
				user.attrSet("places", newPid);
			}
		}

		// Clocks are reset from the table's turn and game times both before and after the model
		// update, so the places start from the possibly updated limits.
		this.clearAllTimers();
		foreach(VELDETOPlace place in this.m_table.m_places) {
			place.setUpTurnTimerAndGameTimer(this.m_table.m_turnTime, this.m_table.m_gameTime);
		}

		this.m_table.updateTableModelByXmlData(table);
		if(users != null) {
			this.m_table.updateUsersDataByXmlDataWithTimeUpdate(users, true);
		}

		this.clearAllTimers();
		foreach(VELDETOPlace place in this.m_table.m_places) {
			place.setUpTurnTimerAndGameTimer(this.m_table.m_turnTime, this.m_table.m_gameTime);
		}

		// replace marks a reconnect. The role is taken from whether the local id is among the
		// players or the watchers.
		if(table.attrBool("replace")) {
			if(this.m_table.playerById(this.m_selfId) != null) {
				this.m_connectionMachine.goToState(LGAdapterExternal.state_user_player_enter);
			}
			else if(this.m_table.watcherById(this.m_selfId) != null) {
				this.m_connectionMachine.goToState(LGAdapterExternal.state_user_watcher_enter);
			}

			LGData game = table.node("game");
			if(game.isAttr("external.log_id")) {
				this.m_logId = game.attrInt("external.log_id");
			}
			// The game state string is split on ';' and each part is handled in turn. For example
			// "round_wait" moves to game_run, and "round_run" also adds round_run; a seated player
			// saves the table to file in both cases.
			string[] states = game.attrStr("state").Split(';');
			foreach(string state in states) {
				if(state.Equals("user_wait") && this.m_connectionMachine.checkState(LGAdapterExternal.state_user_player_enter)) {
					this.m_adapterMachine.goToStateWithoutAction(LGAdapterExternal.state_adapter_game_ready);
				}
				if(state.Equals("game_wait") && this.m_connectionMachine.checkState(LGAdapterExternal.state_user_player_enter)) {
					this.m_adapterMachine.goToStateWithoutAction(LGAdapterExternal.state_adapter_game_ready);
				}
				if(state.Equals("round_wait")) {
					if(this.m_connectionMachine.checkState(LGAdapterExternal.state_user_player_enter)) {
						this.m_table.saveTableToFile();
					}
					this.m_adapterMachine.goToState(LGAdapterExternal.state_adapter_game_run);
				}
				if(state.Equals("round_run")) {
					if(this.m_connectionMachine.checkState(LGAdapterExternal.state_user_player_enter)) {
						this.m_table.saveTableToFile();
					}
					this.m_adapterMachine.goToState(LGAdapterExternal.state_adapter_game_run);
					this.m_adapterMachine.addState(LGAdapterExternal.state_adapter_round_run);
				}
			}
			// A reconnecting player or watcher in a running game also asks the real-time server
			// for its context.
			if(this.isGameRun()) {
				if(this.m_connectionMachine.checkState(LGAdapterExternal.state_user_player_enter)
				|| this.m_connectionMachine.checkState(LGAdapterExternal.state_user_watcher_enter)) 
				{
					this.m_adapterMachine.addState(LGAdapterExternal.state_adapter_context_ex);
				}
			}
			return false;
		}
		return true;
	}

	/// <summary>
	/// Bundles the convention, when present, and the full table XML under table_data for the game's
	/// enter callbacks.
	/// </summary>
	private LGData tableData()
	{
		LGData data = new LGData("table_data");
		if(this.m_table.m_convention.m_xml != null) {
			data.nodeAdd(this.m_table.m_convention.m_xml);
		}
		data.nodeAdd(this.m_table.toXmlFull());
		this.logMsg("<color=green><b>tableData</b></color> " +  data.toPrettyString());
		return data;
	}

	//==================================================
	private void sendWaiterToPlayer(int pid)
	{
		// The chosen place goes out as place.pid; -1 lets the server choose.
		LGData data = new LGData("data");
		data.nodeAdd("place");
		data.attrAddInt(("place.pid"), pid);


		string path = this.m_table.m_path + "/waiter_to_player";
		this.logMsg("<color=green><b>sendWaiterToPlayer</b></color> " +  data.toPrettyString());
		LGApplication.app().session().sendServer(
			path, data, this, this.receiveMsgWaiterToPlayer);
	}

	/// <summary>
	/// On success the user leaves chooser mode, becomes a player and is seated. game_ready is then
	/// entered, whose callback sends game_ready.
	/// </summary>
	private void receiveMsgWaiterToPlayer(LGEvent e)
	{
		if(this.m_game == null) {
			return;
		}
		LGSessionRequest request = e.m_data as LGSessionRequest;
		this.logMsg("<color=green><b>receiveMsgWaiterToPlayer</b></color> " +  request.msg().toPrettyString());
		// Looked up before the reply is checked because the error path also passes this place to
		// the game.
		VELDETOPlace lastPlace = this.m_table.lastPlaceForPlayerWithId(this.m_selfId);
		if(request.isError()) {
			this.logMsg("<color=red><b>receiveMsgWaiterToPlayer</b></color> ERROR - " +  request.error().ToString());
			this.m_adapterMachine.goToState(LGAdapterExternal.state_adapter_error);

			if(this.m_connectionMachine.findState(LGAdapterExternal.state_user_chooser_enter)) {
				this.m_game.rootWaiterLeave(new LGError(request.error()));
			}
			else {
				this.m_game.rootPlayerEnter(new LGError(request.error()), this.m_table, lastPlace, null);
			}
			return;
		}

		//parse response
		this.m_adapterMachine.doStepForState(LGAdapterExternal.state_adapter_waiter_to_player);
		if(this.m_connectionMachine.delState(LGAdapterExternal.state_user_chooser_enter)) {
			this.m_game.rootWaiterLeave(null);
		}
		this.m_connectionMachine.goToState(LGAdapterExternal.state_user_player_enter);

		this.m_intention = 0;
		LGData user = request.msg().node("user");
		this.m_table.updateUserDataByXmlDataWithTimeUpdate(user, true);
		// The new seat's clock stays stopped until a turn offer starts it.
		lastPlace.m_running = false;
		this.m_game.rootPlayerEnter(null, this.m_table, lastPlace, this.tableData());

		this.m_adapterMachine.goToState(LGAdapterExternal.state_adapter_game_ready);
	}

	//==================================================
	private void sendWaiterToWatcher()
	{
		// Sends an empty data node. The reply carries the table, which is parsed once the user is
		// a watcher.
		LGData data = new LGData("data");
		string path = this.m_table.m_path + "/waiter_to_watcher";
		this.logMsg("<color=green><b>sendWaiterToWatcher</b></color> " +  data.toPrettyString());
		LGApplication.app().session().sendServer(
			path, data, this, this.receiveMsgWaiterToWatcher);
	}

	/// <summary>
	/// On an error a chooser gets rootWaiterLeave with the error; anyone else gets rootWatcherEnter
	/// with it.
	/// </summary>
	private void receiveMsgWaiterToWatcher(LGEvent e)
	{
		if(this.m_game == null) {
			return;
		}
		LGSessionRequest request = e.m_data as LGSessionRequest;
		this.logMsg("<color=green><b>receiveMsgWaiterToWatcher</b></color> " +  request.msg().toPrettyString());
		if(request.isError()) {
			this.logMsg("<color=red><b>receiveMsgWaiterToWatcher</b></color> ERROR - " +  request.error().ToString());
			this.m_adapterMachine.goToState(LGAdapterExternal.state_adapter_error);

			if(this.m_connectionMachine.findState(LGAdapterExternal.state_user_chooser_enter)) {
				this.m_game.rootWaiterLeave(new LGError(request.error()));
			}
			else {
				this.m_game.rootWatcherEnter(new LGError(request.error()), this.m_table, null);
			}
			return;
		}

		//parse response
		this.m_adapterMachine.doStepForState(LGAdapterExternal.state_adapter_waiter_to_watcher);
		if(this.m_connectionMachine.delState(LGAdapterExternal.state_user_chooser_enter)) {
			this.m_game.rootWaiterLeave(null);
		}
		this.m_connectionMachine.goToState(LGAdapterExternal.state_user_watcher_enter);

		this.m_intention = 0;
		this.parseTableData(request.msg());
		this.m_game.rootWatcherEnter(null, this.m_table, this.tableData());
	}

	//==================================================
	private void sendWatcherToPlayer(int pid)
	{
		// The place goes out as place.id.
		LGData data = new LGData("data");
		data.nodeAdd("place");
		data.attrAddInt("place.id", pid);
		string path = this.m_table.m_path + "/watcher_to_player";
		this.logMsg("<color=green><b>sendWatcherToPlayer</b></color> " +  data.toPrettyString());
		LGApplication.app().session().sendServer(
			path, data, this, this.receiveMsgWatcherToPlayer);
	}

	/// <summary>
	/// On success the game first sees the watcher leave, then the player enter with the refreshed
	/// table, and the adapter moves to game_ready.
	/// </summary>
	private void receiveMsgWatcherToPlayer(LGEvent e)
	{
		if(this.m_game == null) {
			return;
		}
		LGSessionRequest request = e.m_data as LGSessionRequest;
		this.logMsg("<color=green><b>receiveMsgWatcherToPlayer</b></color> " +  request.msg().toPrettyString());
		if(request.isError()) {
			this.logMsg("<color=red><b>receiveMsgWatcherToPlayer</b></color> ERROR - " +  request.error().ToString());
			this.m_adapterMachine.goToState(LGAdapterExternal.state_adapter_error);
			this.m_game.rootWatcherLeave(new LGError(request.error()));
			return;
		}

		//parse response
		this.m_adapterMachine.doStepForState(LGAdapterExternal.state_adapter_watcher_to_player);
		this.m_game.rootWatcherLeave(null);
		this.m_connectionMachine.goToState(LGAdapterExternal.state_user_player_enter);

		this.m_intention = 0;
		this.parseTableData(request.msg());
		VELDETOPlace lastPlace = this.m_table.lastPlaceForPlayerWithId(this.m_selfId);
		this.m_game.rootPlayerEnter(null, this.m_table, lastPlace, this.tableData());

		this.m_adapterMachine.goToState(LGAdapterExternal.state_adapter_game_ready);
	}

	//==================================================
	private void sendPlayerToWatcher()
	{
		// Callback of player_to_watcher. It picks the real-time path while the game runs and the
		// session path otherwise.
		if(this.isGameRun()) {
			this.sendPlayerToWatcherEx();
		}
		else {
			this.sendPlayerToWatcherApp();
		}
	}

	/// <summary>
	/// Sends no payload over the real-time connection.
	/// </summary>
	private void sendPlayerToWatcherEx()
	{
		LGData data = new LGData("data");
		string path = this.m_table.m_path + "/player_to_watcher";
		this.logMsg("<color=green><b>sendPlayerToWatcherEx</b></color>");
		
		m_connection.sendServer(
			path, null, this, this.receiveMsgPlayerToWatcherEx);
	}

	/// <summary>
	/// Whatever the reply, the adapter then moves on to player_to_watcher, whose callback is
	/// sendPlayerToWatcher; an error is only logged.
	/// </summary>
	private void receiveMsgPlayerToWatcherEx(LGEvent e)
	{
		LGExternalRequest request = e.m_data as LGExternalRequest;
		this.logMsg("<color=green><b>receiveMsgPlayerToWatcherEx</b></color> " +  request.msg().toPrettyString());
		if(request.isError()) {
			this.logMsg("<color=red><b>receiveMsgPlayerToWatcherEx</b></color> ERROR - " +  request.error().ToString());
		}
		this.m_adapterMachine.goToState(LGAdapterExternal.state_adapter_player_to_watcher);
	}

	private void sendPlayerToWatcherApp()
	{
		LGData data = new LGData("data");
		string path = this.m_table.m_path + "/player_to_watcher";
		this.logMsg("<color=green><b>sendPlayerToWatcher</b></color> " +  data.toPrettyString());
		LGApplication.app().session().sendServer(
			path, data, this, this.receiveMsgPlayerToWatcher);
	}

	/// <summary>
	/// On success the game sees the player leave and then the watcher enter with the table parsed
	/// from the reply.
	/// </summary>
	private void receiveMsgPlayerToWatcher(LGEvent e)
	{
		if(this.m_game == null) {
			return;
		}
		LGSessionRequest request = e.m_data as LGSessionRequest;
		this.logMsg("<color=green><b>receiveMsgPlayerToWatcher</b></color> " +  request.msg().toPrettyString());
		if(request.isError()) {
			this.logMsg("<color=red><b>receiveMsgPlayerToWatcher</b></color> ERROR - " +  request.error().ToString());
			this.m_adapterMachine.goToState(LGAdapterExternal.state_adapter_error);
			this.m_game.rootPlayerLeave(new LGError(request.error()));
			return;
		}

		//parse response
		this.m_adapterMachine.doStepForState(LGAdapterExternal.state_adapter_player_to_watcher);
		this.m_game.rootPlayerLeave(null);
		this.m_connectionMachine.goToState(LGAdapterExternal.state_user_watcher_enter);

		this.m_intention = 0;
		this.parseTableData(request.msg());
		this.m_game.rootWatcherEnter(null, this.m_table, this.tableData());
	}

	/// <summary>
	/// The server moved the local user from player to watcher. This is done even if the role
	/// machine does not show a player, and that case is only logged.
	/// </summary>
	private void receiveCmdPlayerToWatcher(LGEvent e)
	{
		LGData cmd = (e.m_data as LGSessionRequest).cmd();
		if(!cmd.isName("cmd_stc")) return;

		this.logMsg("<color=green><b>receiveCmdPlayerToWatcher</b></color> " +  cmd.toPrettyString());

		if(!this.m_connectionMachine.checkState(LGAdapterExternal.state_user_player_enter)) {
			this.logMsg("receiveCmdPlayerToWatcher  I'am not a player!");
		}
		this.m_game.rootPlayerLeave(null);
		this.m_connectionMachine.goToState(LGAdapterExternal.state_user_watcher_enter);

		this.m_intention = 0;
		this.parseTableData(cmd);
		this.m_game.rootWatcherEnter(null, this.m_table, this.tableData());
	}

	//==================================================
	private void waiterAdd(LGData user)
	{
		// The table model is always updated. The game hears about it only when gameNotification
		// allows, and never about the local user; the other three handlers follow the same rule.
		int new_user_id = user.attrInt("id");
		this.logMsg("waiterAdd WAITER_ADD user - " + new_user_id.ToString());

		VELDETOUser waiter = this.m_table.waiterAdd(new_user_id);
		if(this.gameNotification()) {
			if(new_user_id != m_selfId) {
				this.m_game.rootWaiterAdd(waiter);
			}
		}
	}

	private void waiterDel(LGData user)
	{
		int old_user_id = user.attrInt("id");
		this.logMsg("waiterDel WAITER_DEL user - "
			+ old_user_id.ToString());

		VELDETOUser waiter = this.m_table.waiterDel(old_user_id);
		if(this.gameNotification()) {
			if(old_user_id != m_selfId) {
				this.m_game.rootWaiterDel(waiter);
			}
		}
	}

	private void watcherAdd(LGData user)
	{
		int new_user_id = user.attrInt("id");
		this.logMsg("watcherAdd WATCHER_ADD user - " + new_user_id.ToString());

		VELDETOUser watcher = this.m_table.watcherAdd(new_user_id);
		if(this.gameNotification()) {
			if(new_user_id != m_selfId) {
				this.m_game.rootWatcherAdd(watcher);
			}
		}
	}

	private void watcherDel(LGData user)
	{
		int old_user_id = user.attrInt("id");
		this.logMsg("watcherDel WATCHER_DEL user - "
			+ old_user_id.ToString());

		VELDETOUser watcher = this.m_table.watcherDel(old_user_id);
		if(this.gameNotification()) {
			if(old_user_id != m_selfId) {
				this.m_game.rootWatcherDel(watcher);
			}
		}
	}

	/// <summary>
	/// The place is the last entry of the comma-separated places attribute, so "2,5" gives place 5.
	/// </summary>
	private void playerAdd(LGData user)
	{
		int new_user_id = user.attrInt("id");
		int new_pid = LGCommon.stringToInt(user.attrStr("places").Split(',').Last());
		VELDETOPlace new_place = this.m_table.placeById(new_pid);

		this.logMsg("playerAdd PLAYER_ADD user - "
			+ new_user_id.ToString() 
			+ ", to place - "
			+ new_pid.ToString());

		// Reordering puts the newcomer on the first place that has no user, ignoring the server's
		// place.
		if(this.m_shouldChangeOrder == true) {
			//find empty place
			foreach(VELDETOPlace place in this.m_table.m_places) {
				if(place.m_user == null) {
					new_place = place;
					break;
				}
			}

			this.logMsg("playerAdd CHANGED user - " 
				+ new_user_id.ToString() 
				+ ", place from - "
				+ new_pid.ToString() + ", place to - "
				+ new_place.m_id.ToString());
			new_pid = new_place.m_id;
		}

		new_place.m_running = false;

		this.m_table.playerAdd(new_user_id, new_pid);
		this.m_table.updateUserDataByXmlDataWithTimeUpdate(user, false);

		if(this.gameNotification()) {
			if(new_user_id != m_selfId) {
				this.m_game.rootPlayerAddToPlace(new_place, null);
			}
		}
	}

	/// <summary>
	/// Removes a player. With reordering, every place is renumbered so the emptied one moves to the
	/// end. For example, with places 1, 2, 3 and place 2 emptied, the table becomes 1→1, 2→3, 3→2.
	/// </summary>
	private void playerDel(LGData user)
	{
		int old_user_id = user.attrInt("id");
		VELDETOPlace old_place = this.m_table.lastPlaceForPlayerWithId(old_user_id);
		int old_pid = old_place.m_id;
		this.logMsg("playerDel PLAYER_DEL user - "
			+ old_user_id.ToString()
			+ ", from place - "
			+ old_pid.ToString());

		Dictionary<int, int> new_order_table = null;

		if(this.m_shouldChangeOrder == true) {
			bool changeOrder = true;
			changeOrder = old_pid < this.m_table.m_places.Count;
			if(changeOrder)
				changeOrder = this.m_table.place(old_pid).m_user != null;

			if(changeOrder) {
				//create new order table
				new_order_table = new Dictionary<int, int>();
				int ii = 0;
				foreach(VELDETOPlace y in this.m_table.m_places) {
					if(!object.ReferenceEquals(y, old_place)) {
						new_order_table[y.m_id] = ++ii;
					}
					else {
						new_order_table[y.m_id] = this.m_table.m_places.Count;
					}
				}
			}
		}

		old_place.m_running = false;

		// The game is told before the table model's playerDelFromPlace runs, with the new order
		// table, which is null when no reorder applies.
		if(this.gameNotification()) {
			if(old_user_id != this.m_selfId) {
				this.m_game.rootPlayerDelFromPlace(old_place, new_order_table);
			}
		}
		this.m_table.playerDelFromPlace(old_user_id, old_place);

		if(this.m_shouldChangeOrder == true) {
			this.m_table.changeOrder(new_order_table);
		}

		// A pending game offer is cancelled by going back to game_ready without action, and the
		// game gets rootGameBegin with an error code.
		if(this.m_adapterMachine.findState(LGAdapterExternal.state_adapter_game_offer)) {
			this.m_adapterMachine.goToStateWithoutAction(LGAdapterExternal.state_adapter_game_ready);
			this.m_game.rootGameBegin(new LGError(9100001), null);
		}
		// A pending round offer and its accept are cleared, and a game implementing
		// ILGGameExternal1 gets rootRoundBegin with an error code.
		if(this.m_adapterMachine.findState(LGAdapterExternal.state_adapter_round_offer)) {
			this.m_adapterMachine.delState(LGAdapterExternal.state_adapter_round_offer);
			this.m_adapterMachine.delState(LGAdapterExternal.state_adapter_round_accept);
			if((this.m_game as ILGGameExternal1) != null) {
				(this.m_game as ILGGameExternal1).rootRoundBegin(new LGError(9100002), null);
			}
		}
	}

	/// <summary>
	/// One table_update can hold several child commands, each with a user node. Any player add or
	/// delete triggers a single lobby status refresh after the loop.
	/// </summary>
	private void receiveCmdTableUpdate(LGEvent e)
	{
		LGData cmd = (e.m_data as LGSessionRequest).cmd();
		if(!cmd.isName("cmd_stc")) return;

		this.logMsg("<color=green><b>receiveCmdTableUpdate</b></color> " +  cmd.toPrettyString());

		LGData command = null;
		bool sendTableStatusFlag = false;
		for(int ii = 0; ii < cmd.nodeCount(); ii++) {
			command = cmd.node(ii);
			LGData target = command.node("user");
			if(command.isName("waiter_add")) {
				this.waiterAdd(target);
			}
			else if(command.isName("waiter_del")) {
				this.waiterDel(target);
			}
			else if(command.isName("watcher_add")) {
				this.watcherAdd(target);
			}
			else if(command.isName("watcher_del")) {
				this.watcherDel(target);
			}
			else if(command.isName("player_add")) {
				this.playerAdd(target);
				sendTableStatusFlag = true;
			}
			else if(command.isName("player_del")) {
				this.playerDel(target);
				sendTableStatusFlag = true;
			}
		}

		if(sendTableStatusFlag) {
			this.sendTableStatus();
		}
	}

	/// <summary>
	/// Asks the lobby for this table's status using id, room and handle.
	/// </summary>
	private void sendTableStatus()
	{
		LGData requestData = new LGData("data");
		requestData.nodeAdd("table");
		requestData.attrAddInt("table.id", this.m_table.m_id);
		requestData.attrAddInt("table.room", this.m_table.m_room);
		requestData.attrAdd("table.handle", this.m_table.m_handle);
		LGApplication.app().session().sendServer(
			"/lobby/table_status", requestData, this, this.onTableStatus);
	}

	/// <summary>
	/// Errors and error nodes are ignored. A good reply stores the status on the table and sends
	/// the event/table/status event with the table.
	/// </summary>
	private void onTableStatus(object o)
	{
		if(this.m_table == null) {
			this.logErr("m_table == null!");
			return;
		}
		LGSessionRequest request = (o as LGEvent).m_data as LGSessionRequest;
		if(request.isError() || request.msg().isNode("error")) {
			return;
		}
		LGData responseTableData = request.msg().node("table");
		this.m_table.m_status = responseTableData.attrStr("status");
		eventSend("event/table/status", this.m_table, 0);
	}

	//==================================================
	private void sendGameReady()
	{
		// Callback of game_ready. It tells the server the seated player is ready for an offer.
		string path = this.m_table.m_path + "/game_ready";
		this.logMsg("<color=green><b>sendGameReady</b></color>");
		LGApplication.app().session().sendServer(
			path, null, this, this.receiveMsgGameReady);
	}

	private void receiveMsgGameReady(LGEvent e)
	{
		if(this.m_game == null) {
			return;
		}
		LGSessionRequest request = e.m_data as LGSessionRequest;
		this.logMsg("<color=green><b>receiveMsgGameReady</b></color> " +  request.msg().toPrettyString());
		if(request.isError()) {
			this.logMsg("<color=red><b>receiveMsgGameReady</b></color> ERROR - " +  request.error().ToString());
			this.m_adapterMachine.goToState(LGAdapterExternal.state_adapter_error);
			this.m_game.rootGameOffer(new LGError(request.error()));
			return;
		}

		this.m_adapterMachine.doStepForState(LGAdapterExternal.state_adapter_game_ready);
	}

	/// <summary>
	/// Offers are ignored while a drop is pending or done. Otherwise game_offer is added, which
	/// gameAccept requires.
	/// </summary>
	private void receiveCmdGameOffer(LGEvent e)
	{
		LGData cmd = (e.m_data as LGSessionRequest).cmd();
		if(!cmd.isName("cmd_stc")) return;

		this.logMsg("<color=green><b>receiveCmdGameOffer</b></color> " +  cmd.toPrettyString());

		if(this.m_adapterMachine.findState(LGAdapterExternal.state_adapter_game_drop_wait)) {
			return;
		}
		if(this.m_adapterMachine.checkState(LGAdapterExternal.state_adapter_game_drop)) {
			return;
		}


		this.m_adapterMachine.addState(LGAdapterExternal.state_adapter_game_offer);
		this.m_game.rootGameOffer(null);
	}

	//==================================================
	private void sendGameAccept()
	{
		string path = this.m_table.m_path + "/game_accept";
		this.logMsg("<color=green><b>sendGameAccept</b></color>");
		LGApplication.app().session().sendServer(
			path, null, this, this.receiveMsgGameAccept);
	}

	/// <summary>
	/// An error returns to game_ready without rerunning its callback and reports the failure with
	/// the user's own place.
	/// </summary>
	private void receiveMsgGameAccept(LGEvent e)
	{
		if(this.m_game == null) {
			return;
		}
		LGSessionRequest request = e.m_data as LGSessionRequest;
		this.logMsg("<color=green><b>receiveMsgGameAccept</b></color> " +  request.msg().toPrettyString());
		if(request.isError()) {
			this.logMsg("<color=red><b>receiveMsgGameAccept</b></color> ERROR - " +  request.error().ToString());
			this.m_adapterMachine.goToStateWithoutAction(LGAdapterExternal.state_adapter_game_ready);
			VELDETOPlace lastPlace = this.m_table.lastPlaceForPlayerWithId(this.m_selfId);
			this.m_game.rootGameAccept(new LGError(request.error()), lastPlace);
			return;
		}
		this.m_adapterMachine.doStepForState(LGAdapterExternal.state_adapter_game_accept);
	}

	/// <summary>
	/// Sent for each player who accepts, the local user included. The game receives that player's
	/// place.
	/// </summary>
	private void receiveCmdGameAccept(LGEvent e)
	{
		LGData cmd = (e.m_data as LGSessionRequest).cmd();
		if(!cmd.isName("cmd_stc")) return;

		this.logMsg("<color=green><b>receiveCmdGameAccept</b></color> " +  cmd.toPrettyString());

		int new_user_id = cmd.node("user").attrInt("id");
		VELDETOPlace place = this.m_table.lastPlaceForPlayerWithId(new_user_id);

		this.m_game.rootGameAccept(null, place);
	}

	/// <summary>
	/// The table is saved to file and the adapter enters game_run, which onTimer and most game*
	/// guards require.
	/// </summary>
	private void receiveCmdGameBegin(LGEvent e)
	{
		LGData cmd = (e.m_data as LGSessionRequest).cmd();
		if(!cmd.isName("cmd_stc")) return;

		this.logMsg("<color=green><b>receiveCmdGameBegin</b></color> " +  cmd.toPrettyString());

		this.m_table.saveTableToFile();
		this.m_adapterMachine.goToState(LGAdapterExternal.state_adapter_game_run);
	}

	//==================================================
	private void receiveCmdRoundOffer(LGEvent e)
	{
		// A new round clears the previous round_end marker before the offer is added. Only games
		// implementing ILGGameExternal1 hear about rounds.
		LGData cmd = (e.m_data as LGSessionRequest).cmd();
		if(!cmd.isName("cmd_stc")) return;

		this.logMsg("<color=green><b>receiveCmdRoundOffer</b></color> " +  cmd.toPrettyString());

		this.m_adapterMachine.delState(LGAdapterExternal.state_adapter_round_end);

		this.m_adapterMachine.addState(LGAdapterExternal.state_adapter_round_offer);
		if((this.m_game as ILGGameExternal1) != null) {
			(this.m_game as ILGGameExternal1).rootRoundOffer();
		}
	}

	private void sendRoundAccept()
	{
		string path = this.m_table.m_path + "/round_accept";
		this.logMsg("<color=green><b>sendRoundAccept</b></color>");
		LGApplication.app().session().sendServer(
			path, null, this, this.receiveMsgRoundAccept);
	}

	/// <summary>
	/// On an error the offer is withdrawn only if it is still pending, so an offer already replaced
	/// by the round start is not touched.
	/// </summary>
	private void receiveMsgRoundAccept(LGEvent e)
	{
		if(this.m_game == null) {
			return;
		}
		LGSessionRequest request = e.m_data as LGSessionRequest;
		this.logMsg("<color=green><b>receiveMsgRoundAccept</b></color> " +  request.msg().toPrettyString());
		if(request.isError()) {
			this.logMsg("<color=red><b>receiveMsgRoundAccept</b></color> ERROR - " +  request.error().ToString());
			if(this.m_adapterMachine.findState(LGAdapterExternal.state_adapter_round_offer)) {
				this.m_adapterMachine.delState(LGAdapterExternal.state_adapter_round_offer);
				this.m_adapterMachine.delState(LGAdapterExternal.state_adapter_round_accept);
				VELDETOPlace lastPlace = this.m_table.lastPlaceForPlayerWithId(this.m_selfId);
				if((this.m_game as ILGGameExternal1) != null) {
					(this.m_game as ILGGameExternal1).rootRoundAccept(new LGError(request.error()), lastPlace);
				}
			}
			return;
		}
		this.m_adapterMachine.doStepForState(LGAdapterExternal.state_adapter_round_accept);
	}

	/// <summary>
	/// Reports another player's round acceptance, or one's own, with that player's place.
	/// </summary>
	private void receiveCmdRoundAccept(LGEvent e)
	{
		LGData cmd = (e.m_data as LGSessionRequest).cmd();
		if(!cmd.isName("cmd_stc")) return;

		this.logMsg("<color=green><b>receiveCmdRoundAccept</b></color> " +  cmd.toPrettyString());

		int new_user_id = cmd.node("user").attrInt("id");
		VELDETOPlace place = this.m_table.lastPlaceForPlayerWithId(new_user_id);

		if((this.m_game as ILGGameExternal1) != null) {
			(this.m_game as ILGGameExternal1).rootRoundAccept(null, place);
		}
	}

	private void sendRoundDecline()
	{
		string path = this.m_table.m_path + "/round_decline";
		this.logMsg("<color=green><b>sendRoundDecline</b></color>");
		LGApplication.app().session().sendServer(
			path, null, this, this.receiveMsgRoundDecline);
	}

	/// <summary>
	/// Unlike the accept error, a decline error puts the adapter into the error state.
	/// </summary>
	private void receiveMsgRoundDecline(LGEvent e)
	{
		if(this.m_game == null) {
			return;
		}
		LGSessionRequest request = e.m_data as LGSessionRequest;
		this.logMsg("<color=green><b>receiveMsgRoundDecline</b></color> " +  request.msg().toPrettyString());
		if(request.isError()) {
			this.logMsg("<color=red><b>receiveMsgRoundDecline</b></color> ERROR - " +  request.error().ToString());
			this.m_adapterMachine.goToState(LGAdapterExternal.state_adapter_error);
			VELDETOPlace lastPlace = this.m_table.lastPlaceForPlayerWithId(this.m_selfId);
			if((this.m_game as ILGGameExternal1) != null) {
				(this.m_game as ILGGameExternal1).rootRoundDecline(new LGError(request.error()), lastPlace);
			}
			return;
		}
		else {
			this.m_adapterMachine.doStepForState(LGAdapterExternal.state_adapter_round_decline);
		}
	}

	/// <summary>
	/// Any player's decline moves the adapter to round_decline without running sendRoundDecline, so
	/// no request is sent for it.
	/// </summary>
	private void receiveCmdRoundDecline(LGEvent e)
	{
		LGData cmd = (e.m_data as LGSessionRequest).cmd();
		if(!cmd.isName("cmd_stc")) return;

		this.logMsg("<color=green><b>receiveCmdRoundDecline</b></color> " +  cmd.toPrettyString());

		int new_user_id = cmd.node("user").attrInt("id");
		VELDETOPlace place = this.m_table.lastPlaceForPlayerWithId(new_user_id);
		this.m_adapterMachine.goToStateWithoutAction(LGAdapterExternal.state_adapter_round_decline);

		if((this.m_game as ILGGameExternal1) != null) {
			(this.m_game as ILGGameExternal1).rootRoundDecline(null, place);
		}
	}

	/// <summary>
	/// Starts a round on the session side. The game node and log id are kept, and a seated player
	/// with an open real-time connection then joins the external game through game_join_ex.
	/// </summary>
	private void receiveCmdRoundBegin(LGEvent e)
	{
		LGData cmd = (e.m_data as LGSessionRequest).cmd();
		if(!cmd.isName("cmd_stc")) return;

		this.logMsg("<color=green><b>receiveCmdRoundBegin</b></color> " +  cmd.toPrettyString());

		this.m_adapterMachine.delState(LGAdapterExternal.state_adapter_round_offer);
		this.m_adapterMachine.delState(LGAdapterExternal.state_adapter_round_accept);
		this.m_adapterMachine.addState(LGAdapterExternal.state_adapter_round_run);

		LGData game = cmd.node("game");
		this.m_table.m_gameNode = game;
		if(game.isAttr("external.log_id")) {
			this.m_logId = game.attrInt("external.log_id");
		}

		LGData users = cmd.node("users");
		if(this.m_connectionMachine.checkState(LGAdapterExternal.state_user_player_enter)) {
			if(this.m_connection.isConnect()) {
				this.m_adapterMachine.addState(LGAdapterExternal.state_adapter_game_join_ex);
			}
			else {
				Debug.LogWarning("nodejs not connected");
			}
		}
	}

	/// <summary>
	/// Ends the round, refreshes user data with time update and stops every place's clock.
	/// </summary>
	private void receiveCmdRoundEnd(LGEvent e)
	{
		LGData cmd = (e.m_data as LGSessionRequest).cmd();
		if(!cmd.isName("cmd_stc")) return;

		this.logMsg("<color=green><b>receiveCmdRoundEnd</b></color> " +  cmd.toPrettyString());

		this.m_adapterMachine.delState(LGAdapterExternal.state_adapter_round_run);
		this.m_adapterMachine.addState(LGAdapterExternal.state_adapter_round_end);

		LGData users = cmd.node("users");
		this.m_table.updateUsersDataByXmlDataWithTimeUpdate(users, true);
		foreach(VELDETOPlace place in this.m_table.m_places) {
			place.m_running = false;
		}
	}

	private void receiveCmdTurnOffer(LGEvent e)
	{
	}


	/// <summary>
	/// Stops the place's clock locally. It needs the place to have a user; only the local user's
	/// own place clears turn_offer.
	/// </summary>
	private void turnOfferCancel(VELDETOPlace place)
	{
		this.logMsg("<color=green><b>turnOfferCancel</b></color> place = " + place.m_id.ToString());
		place.m_running = false;
		if(place.m_user.m_id == this.m_selfId) {
			this.m_adapterMachine.delState(LGAdapterExternal.state_adapter_turn_offer);
		}
		if((this.m_game as ILGGameExternal1) != null) {
			(this.m_game as ILGGameExternal1).rootTurnOfferCancel(null, place);
		}
	}

	//==================================================
	private void sendTurnMake(LGData turn)
	{
		// Posts the turn over the session. It is the callback of turn_make.
		LGData data = new LGData("data");
		data.nodeAdd(turn);

		string path = this.m_table.m_path + "/turn_make";
		this.logMsg("<color=green><b>sendTurnMake</b></color> " +  data.toPrettyString());

		LGApplication.app().session().sendServer(
			path, data, this, this.receiveMsgTurnMake);
	}

	/// <summary>
	/// Success clears turn_offer; an error is reported with the user's own place.
	/// </summary>
	private void receiveMsgTurnMake(LGEvent e)
	{
		if(this.m_game == null) {
			return;
		}
		LGSessionRequest request = e.m_data as LGSessionRequest;
		this.logMsg("<color=green><b>receiveMsgTurnMake</b></color> " +  request.msg().toPrettyString());
		if(request.isError()) {
			this.logMsg("<color=red><b>receiveMsgTurnMake</b></color> ERROR - " +  request.error().ToString());
			VELDETOPlace lastPlace = this.m_table.lastPlaceForPlayerWithId(this.m_selfId);
			if((this.m_game as ILGGameExternal1) != null) {
				(this.m_game as ILGGameExternal1).rootTurnMake(new LGError(request.error()), null, lastPlace);
			}
			return;
		}
		else {
			this.m_adapterMachine.delState(LGAdapterExternal.state_adapter_turn_offer);
		}
	}

	/// <summary>
	/// Users whose node holds a turn child have their clock stopped. If several do, the last one is
	/// reported as the acting place; with none, rootTurnMake gets only the data.
	/// </summary>
	private void receiveCmdTurnMake(LGEvent e)
	{
		LGData cmd = (e.m_data as LGSessionRequest).cmd();
		if(!cmd.isName("cmd_stc")) return;

		this.logMsg("<color=green><b>receiveCmdTurnMake</b></color> " +  cmd.toPrettyString());

		this.m_table.updateUsersDataByXmlDataWithTimeUpdate(cmd, true);
		VELDETOPlace place = null;
		for(int ii = 0; ii < cmd.nodeCount(); ii++) {
			LGData user = cmd.node(ii);
			int uid = user.attrInt("id");
			if(user.isNode("turn")) {
				place = this.m_table.lastPlaceForPlayerWithId(uid);
				place.m_running = false;
			}
		}
		LGData data = this.m_table.toXml();
		data.nameSet("data");
		this.logMsg("<color=green><b>receiveCmdTurnMake</b></color> place = " + (place != null ? place.m_id.ToString() : ""));
		if((this.m_game as ILGGameExternal1) != null) {
			if(place != null) {
				(this.m_game as ILGGameExternal1).rootTurnMake(null, data, place);
			}
			else {
				(this.m_game as ILGGameExternal1).rootTurnMake(data);
			}
		}
	}

	//==================================================
	private void sendSurrenderRequest()
	{
		// Voting requests go through the real-time connection with no payload.
		string path = this.m_table.m_path + "/surrender_request";
		this.logMsg("<color=green><b>sendSurrenderRequest</b></color>");

		m_connection.sendServer(
			path, null, this, this.receiveMsgSurrenderRequest);
	}

	/// <summary>
	/// The voting marker is stepped and removed in either case. Success starts voting_in_progress
	/// with subject "surrender", which gameVotingAccept and gameVotingDecline need. The event's
	/// error flag decides the branch.
	/// </summary>
	private void receiveMsgSurrenderRequest(LGEvent e)
	{
		if(this.m_game == null) {
			return;
		}
		LGExternalRequest request = e.m_data as LGExternalRequest;
		this.logMsg("<color=green><b>receiveMsgSurrenderRequest</b></color> " +  request.msg().toPrettyString());

		this.m_adapterMachine.doStepForState(LGAdapterExternal.state_adapter_voting);
		this.m_adapterMachine.delState(LGAdapterExternal.state_adapter_voting);
		ILGGameExternal1 game = this.m_game as ILGGameExternal1;
		if(e.isError()) {
			this.logMsg("<color=red><b>receiveMsgSurrenderRequest</b></color> ERROR - " +  request.error().ToString());
			if(game != null) {
				game.rootSurrenderOffer(new LGError(request.error()));
			}
			return;
		}
		this.m_adapterMachine.addState(LGAdapterExternal.state_adapter_voting_in_progress);
		this.m_votingSubject = "surrender";
		game.rootSurrenderOffer(null);
	}

	private void sendDrawRequest()
	{
		string path = this.m_table.m_path + "/draw_request";
		this.logMsg("<color=green><b>sendDrawRequest</b></color>");

		m_connection.sendServer(
			path, null, this, this.receiveMsgDrawRequest);
	}

	/// <summary>
	/// Same flow as the surrender reply with subject "draw", and the game also gets the user's own
	/// place.
	/// </summary>
	private void receiveMsgDrawRequest(LGEvent e)
	{
		if(this.m_game == null) {
			return;
		}
		LGExternalRequest request = e.m_data as LGExternalRequest;
		this.logMsg("<color=green><b>receiveMsgDrawRequest</b></color> " +  request.msg().toPrettyString());

		this.m_adapterMachine.doStepForState(LGAdapterExternal.state_adapter_voting);
		this.m_adapterMachine.delState(LGAdapterExternal.state_adapter_voting);
		ILGGameExternal1 game = this.m_game as ILGGameExternal1;
		VELDETOPlace lastPlace = this.m_table.lastPlaceForPlayerWithId(this.m_selfId);
		if(e.isError()) {
			this.logMsg("<color=red><b>receiveMsgDrawRequest</b></color> ERROR - " +  request.error().ToString());
			if(game != null) {
				game.rootDrawOffer(new LGError(request.error()), lastPlace);
			}
			return;
		}
		this.m_adapterMachine.addState(LGAdapterExternal.state_adapter_voting_in_progress);
		this.m_votingSubject = "draw";
		game.rootDrawOffer(null, lastPlace);
	}

	/// <summary>
	/// Subscribed both on the session path and on the /ex path in signCmdExternal, so the payload
	/// may be a session or an external request. The same holds for the draw accept and decline
	/// commands.
	/// </summary>
	private void receiveCmdDrawRequest(LGEvent e)
	{
		LGData cmd = (e.m_data is LGSessionRequest) ? (e.m_data as LGSessionRequest).cmd() : (e.m_data as LGExternalRequest).cmd();
		if(!cmd.isName("cmd_stc")) return;

		this.logMsg("<color=green><b>receiveCmdDrawRequest</b></color> " +  cmd.toPrettyString());

		int new_user_id = cmd.node("user").attrInt("id");
		VELDETOPlace place = this.m_table.lastPlaceForPlayerWithId(new_user_id);

		this.m_adapterMachine.addState(LGAdapterExternal.state_adapter_voting_in_progress);
		this.m_votingSubject = "draw";
		(this.m_game as ILGGameExternal1).rootDrawOffer(null, place);
	}

	private void sendDrawAccept()
	{
		string path = this.m_table.m_path + "/draw_accept";
		this.logMsg("<color=green><b>sendDrawAccept</b></color>");

		m_connection.sendServer(
			path, null, this, this.receiveMsgDrawAccept);
	}

	/// <summary>
	/// Keeps voting_in_progress present after the user's own accept succeeds.
	/// </summary>
	private void receiveMsgDrawAccept(LGEvent e)
	{
		if(this.m_game == null) {
			return;
		}
		LGExternalRequest request = e.m_data as LGExternalRequest;
		this.logMsg("<color=green><b>receiveMsgDrawAccept</b></color> " +  request.msg().toPrettyString());

		this.m_adapterMachine.doStepForState(LGAdapterExternal.state_adapter_voting);
		this.m_adapterMachine.delState(LGAdapterExternal.state_adapter_voting);
		ILGGameExternal1 game = this.m_game as ILGGameExternal1;
		VELDETOPlace lastPlace = this.m_table.lastPlaceForPlayerWithId(this.m_selfId);
		if(e.isError()) {
			this.logMsg("<color=red><b>receiveMsgDrawAccept</b></color> ERROR - " +  request.error().ToString());
			if(game != null) {
				game.rootDrawAccept(new LGError(request.error()), lastPlace);
			}
			return;
		}
		this.m_adapterMachine.addState(LGAdapterExternal.state_adapter_voting_in_progress);
		game.rootDrawAccept(null, lastPlace);
	}

	private void receiveCmdDrawAccept(LGEvent e)
	{
		LGData cmd = (e.m_data is LGSessionRequest) ? (e.m_data as LGSessionRequest).cmd() : (e.m_data as LGExternalRequest).cmd();
		if(!cmd.isName("cmd_stc")) return;

		this.logMsg("<color=green><b>receiveCmdDrawAccept</b></color> " +  cmd.toPrettyString());

		int new_user_id = cmd.node("user").attrInt("id");
		VELDETOPlace place = this.m_table.lastPlaceForPlayerWithId(new_user_id);

		this.m_adapterMachine.addState(LGAdapterExternal.state_adapter_voting_in_progress);
		(this.m_game as ILGGameExternal1).rootDrawAccept(null, place);
	}

	private void sendDrawDecline()
	{
		string path = this.m_table.m_path + "/draw_decline";
		this.logMsg("<color=green><b>sendDrawDecline</b></color>");

		m_connection.sendServer(
			path, null, this, this.receiveMsgDrawDecline);
	}

	private void receiveMsgDrawDecline(LGEvent e)
	{
		if(this.m_game == null) {
			return;
		}
		LGExternalRequest request = e.m_data as LGExternalRequest;
		this.logMsg("<color=green><b>receiveMsgDrawDecline</b></color> " +  request.msg().toPrettyString());

		this.m_adapterMachine.doStepForState(LGAdapterExternal.state_adapter_voting);
		this.m_adapterMachine.delState(LGAdapterExternal.state_adapter_voting);
		ILGGameExternal1 game = this.m_game as ILGGameExternal1;
		VELDETOPlace lastPlace = this.m_table.lastPlaceForPlayerWithId(this.m_selfId);
		if(e.isError()) {
			this.logMsg("<color=red><b>receiveMsgDrawDecline</b></color> ERROR - " +  request.error().ToString());
			if(game != null) {
				game.rootDrawDecline(new LGError(request.error()), lastPlace);
			}
			return;
		}
		this.m_adapterMachine.addState(LGAdapterExternal.state_adapter_voting_in_progress);
		game.rootDrawDecline(null, lastPlace);
	}

	private void receiveCmdDrawDecline(LGEvent e)
	{
		LGData cmd = (e.m_data is LGSessionRequest) ? (e.m_data as LGSessionRequest).cmd() : (e.m_data as LGExternalRequest).cmd();
		if(!cmd.isName("cmd_stc")) return;

		this.logMsg("<color=green><b>receiveCmdDrawDecline</b></color> " +  cmd.toPrettyString());

		int new_user_id = cmd.node("user").attrInt("id");
		VELDETOPlace place = this.m_table.lastPlaceForPlayerWithId(new_user_id);

		this.m_adapterMachine.addState(LGAdapterExternal.state_adapter_voting_in_progress);
		(this.m_game as ILGGameExternal1).rootDrawDecline(null, place);
	}

	//==================================================
	private void sendFinishRequest()
	{
	}

	private void receiveMsgFinishRequest(LGEvent e)
	{
	}

	private void receiveCmdFinishRequest(LGEvent e)
	{
	}

	private void sendFinishAccept()
	{
	}

	private void receiveMsgFinishAccept(LGEvent e)
	{
	}

	private void receiveCmdFinishAccept(LGEvent e)
	{
	}

	private void sendFinishDecline()
	{
	}

	private void receiveMsgFinishDecline(LGEvent e)
	{
	}

	private void receiveCmdFinishDecline(LGEvent e)
	{
	}

	//==================================================
	private void receiveCmdGameEnd(LGEvent e)
	{
		// Ends the game. Current clocks are cleared, the state moves to game_end, statistics are
		// updated, the game is told, and the result goes to the real-time server.
		LGData cmd = (e.m_data as LGSessionRequest).cmd();
		if(!cmd.isName("cmd_stc")) return;

		this.logMsg("<color=green><b>receiveCmdGameEnd</b></color> " +  cmd.toPrettyString());

		this.clearCurrentTimers();
		// goToState would lose the drop-wait marker, so it is read first and added back after the
		// move.
		bool dropWait = this.m_adapterMachine.findState(LGAdapterExternal.state_adapter_game_drop_wait);
		this.m_adapterMachine.goToState(LGAdapterExternal.state_adapter_game_end);
		if(dropWait) {
			this.m_adapterMachine.addState(LGAdapterExternal.state_adapter_game_drop_wait);
		}

		LGData users = cmd.node("users");
		this.m_table.updateUsersDataByXmlDataWithTimeUpdate(users, false);
		// Each player's result is mapped to a code: win 1, lose -1, and none, draw, finish or
		// leave 0. The code is stored with rate_after in the statistic for this game id.
		for(int ii = 0; ii < users.nodeCount(); ii++) {
			LGData user = users.node(ii);
			int uid = user.attrInt("id");
			LGData result = user.node("result");
			VELDETOUser u = this.m_table.playerById(uid);
			if(u != null) {
				VELDETOUserStat stat = u.stat(m_gameId);
				double rate = result.attrDouble("rate_after");
				string statType = result.attrStr("result");
				int resultCode = 0;
				if(statType == "none") resultCode = 0;
				else if(statType == "win") resultCode = 1;
				else if(statType == "draw") resultCode = 0;
				else if(statType == "lose") resultCode = -1;
				else if(statType == "finish") resultCode = 0;
				else if(statType == "leave") resultCode = 0;
				stat.update(resultCode, rate, 0);
				this.logMsg("<color=white><b>receiveCmdGameEnd</b></color> " + uid.ToString() + " - " + stat.uniqueName());
			}
		}

		this.m_game.rootGameEnd(this.m_table.toXml());
		// A stop message from receiveCmdGameEndEx is shown now, and gameDrop is scheduled through
		// adapter_drop_delay after 10 * 1000.
		if(this.m_adapterMachine.findState(LGAdapterExternal.state_adapter_game_drop_wait)) {
			this.m_game.rootGameMessage(m_dropMessage, m_dropTitle, 4);
			this.eventSign("adapter_drop_delay", this.onGameDropDelay);
			this.eventSchedule("adapter_drop_delay", 1, 1, 10 * 1000, this);
		}


		// The server's users node goes into the game_end report unchanged.
		this.sendGameEndEx(users);
	}

	//==================================================
	public void _socketConnect()
	{
		// Public trigger that re-enters the socket connect state and so runs socketConnect again.
		this.m_adapterMachine.addState(LGAdapterExternal.state_adapter_socket_connect_ex);	
	}

	private void socketConnect()
	{
		// The connect event is subscribed before the socket opens so its result is not missed.
		this.eventSign("/event/external/connection/socket/connect", this.onSocketConnect);
		this.m_connection.socketOpen(null);
	}

	private void onSocketConnect(LGEvent e) 
	{ 
		// Unsubscribes at once, so each open attempt is handled only once. A failure drops the
		// game and opens the error scene.
		this.eventUnsign("/event/external/connection/socket/connect", this.onSocketConnect);
		if(e.m_error != 0) {
			Debug.Log("LGAdapterExternal::onSocketConnect error " + e.m_error.ToString());
			this.gameDrop();
			LGApplication.app().navigator().gotoScene("LGSError", LGError.errorTableCreate);
			return;
		}
		Debug.Log("LGAdapterExternal::onSocketConnect");
		eventSign("/event/external/connection/lost",  this.onSocketLose);
		// On success, loss of the connection is watched from now on. The handshake then moves to
		// start, whose callback is sendStartEx.
		this.m_adapterMachine.doStepForState(LGAdapterExternal.state_adapter_socket_connect_ex);	
		this.m_adapterMachine.addState(LGAdapterExternal.state_adapter_start_ex);	
	}

	/// <summary>
	/// A lost connection drops the game and opens the error scene with code 1L.
	/// </summary>
	private void onSocketLose(LGEvent e) 
	{ 
		this.m_adapterMachine.goToState(LGAdapterExternal.state_adapter_socket_lose_ex);
		this.gameDrop();
		LGApplication.app().navigator().gotoScene("LGSError", 1L);
	}

	public void socketClose()
	{
		this.m_connection.socketClose();
	}

	//==================================================
	public void sendStartEx()
	{
		// Sends the local user id and the session key to the table's start path. It does nothing
		// while the socket is not connected.
		if(!this.m_connection.isConnect()) {
			this.logMsg("<color=red><b>sendStartEx:: socket is not connected</b></color>");
			return;
		}
		string path = this.m_table.m_path + "/start";
		LGData data = new LGData("data");
		LGData game = new LGData("data");
		game.attrAddInt("user_id", VELDETOUser.lgMe().m_id);
		game.attrAddStr("session_key", LGApplication.app().session().key());
		data.nodeAdd(game);
		this.m_connection.sendServer(path, data, this, this.receiveMsgStartEx);
	}

	/// <summary>
	/// An optional message is shown in Russian when the app language is "ru" and in English
	/// otherwise. With stop = 1 the handshake halts and gameDrop is scheduled after 8 * 1000;
	/// otherwise it goes on to client_ready.
	/// </summary>
	public void receiveMsgStartEx(LGEvent e)
	{
		LGExternalRequest request = e.m_data as LGExternalRequest;
		this.logMsg("<color=green><b>receiveMsgStartEx</b></color> " +  request.msg().toPrettyString());
		LGData message = request.msg().node("message");
		if(message != null) {
			string msg = "";
			string title = "";
			if(LGApplication.app().language() == "ru") {
				msg = message.attrStr("msg_ru");
				title = message.attrStr("title_ru");
			}
			else {
				msg = message.attrStr("msg_en");
				title = message.attrStr("title_en");
			}
			this.m_game.rootGameMessage(msg, title, 0);
			if(message.attrInt("stop") == 1) {
				this.eventSign("adapter_drop_delay", this.onGameDropDelay);
				this.eventSchedule("adapter_drop_delay", 1, 1, 8 * 1000, this);
				return;
			}
		}
		this.m_adapterMachine.doStepForState(LGAdapterExternal.state_adapter_start_ex);
		this.m_adapterMachine.addState(LGAdapterExternal.state_adapter_client_ready);
	}

	/// <summary>
	/// Handler for both delayed drops, the one after a stop message at start and the one at game
	/// end.
	/// </summary>
	private void onGameDropDelay(LGEvent data)
	{
		this.gameDrop();
	}
	
	//==================================================
	public void _sendGameJoinEx()
	{
		// Public trigger for the join; the state callback runs sendGameJoinEx.
		if(this.m_connection.isConnect()) {
			this.m_adapterMachine.addState(LGAdapterExternal.state_adapter_game_join_ex);
		}
		else {
			Debug.LogWarning("nodejs not connected");
		}
	}


	/// <summary>
	/// Joins the external game with convention, log id, table id, own user and place, and session
	/// key. The user must hold a place, because its id is read without a null check.
	/// </summary>
	private void sendGameJoinEx()
	{
		if(!this.m_connection.isConnect()) {
			this.logMsg("<color=red><b>sendGameJoinEx:: socket is not connected</b></color>");
			return;
		}
		string path = this.m_table.m_path + "/game_join";
		LGData data = new LGData("data");
		if(this.m_table.m_convention.m_xml != null) {
			data.nodeAdd(this.m_table.m_convention.m_xml);
		}
		LGData game = new LGData("game");
		game.attrAddInt("log_id", this.m_logId);

		game.attrAddInt("table_id", this.m_table.m_id);

		game.attrAddInt("user_id", this.m_selfId);
		VELDETOPlace myNewlastPlace = this.m_table.lastPlaceForPlayerWithId(this.m_selfId);
		game.attrAddInt("place_id", myNewlastPlace.m_id);

		game.attrAddStr("session_key", LGApplication.app().session().key());		
		data.nodeAdd(game);
		this.m_connection.sendServer(path, data, this, this.receiveMsgGameJoinEx);
	}

	/// <summary>
	/// A failed join removes game_run, drops the game and opens the error scene.
	/// </summary>
	private void receiveMsgGameJoinEx(LGEvent e)
	{
		LGExternalRequest request = e.m_data as LGExternalRequest;
		this.logMsg("<color=green><b>receiveMsgGameJoinEx</b></color> " +  request.msg().toPrettyString());
		if(request.isError()) {
			this.m_adapterMachine.delState(LGAdapterExternal.state_adapter_game_run);
			this.gameDrop();
			LGApplication.app().navigator().gotoScene("LGSError", 1L);
		}
	}

	//==================================================
	public void httpSendTestCmd(string cmd)
	{
		// Posts an arbitrary command name under the table path over HTTP, with the same game block
		// used by the other requests; the reply is only logged.
		UnityEngine.Debug.Log("httpSendTestCmd cmd=" + cmd);
		string path = this.m_table.m_path + "/" + cmd;
		LGData data = new LGData("data");
		data.nodeAdd("game");
		data.attrAddInt("game.log_id", this.m_logId);

		data.attrAddInt("game.table_id", this.m_table.m_id);

		VELDETOPlace place = this.m_table.lastPlaceForPlayerWithId(this.m_selfId);
		data.attrAddInt("game.place_id", place.m_id);

		data.attrAddInt("game.user_id", this.m_selfId);
		data.attrAddStr("game.session_key", LGApplication.app().session().key());
		this.m_connection.httpSendCmd(path, data, this.httpReceiveMsgTestCmd);
	}

	protected void httpReceiveMsgTestCmd(LGEvent e)
	{
		LGData msg = (e.m_data as LGHttpData).responseData();
		this.logMsg("httpReceiveMsgTestCmd=" + msg.toString());
	}

	
	/// <summary>
	/// Same payload as httpSendTestCmd, sent over the real-time connection.
	/// </summary>
	public void sendTestCmd(string cmd)
	{
		UnityEngine.Debug.Log("sendTestCmd cmd=" + cmd);
		string path = this.m_table.m_path + "/" + cmd;
		LGData data = new LGData("data");
		data.nodeAdd("game");
		data.attrAddInt("game.log_id", this.m_logId);

		data.attrAddInt("game.table_id", this.m_table.m_id);

		VELDETOPlace place = this.m_table.lastPlaceForPlayerWithId(this.m_selfId);
		data.attrAddInt("game.place_id", place.m_id);

		data.attrAddInt("game.user_id", this.m_selfId);
		data.attrAddStr("game.session_key", LGApplication.app().session().key());
		this.m_connection.sendServer(path, data, this, this.receiveMsgTestCmd);
	}

	/// <summary>
	/// Sends a game end with the given players under game.result for testing, without a session
	/// key.
	/// </summary>
	public void sendTestGameEnd(LGData players)
	{
		string path = this.m_table.m_path + "/test_game_end";
		LGData data = new LGData("data");
		data.nodeAdd("game");
		data.attrAddInt("game.log_id", this.m_logId);

		data.attrAddInt("game.table_id", this.m_table.m_id);

		VELDETOPlace place = this.m_table.lastPlaceForPlayerWithId(this.m_selfId);
		data.attrAddInt("game.place_id", place.m_id);

		data.attrAddInt("game.user_id", this.m_selfId);

		data.nodeAdd("game.result");
		data.node("game.result").nodeAdd(players);
		this.m_connection.sendServer(path, data, this, this.receiveMsgTestGameEnd);
	}

	private void receiveMsgTestGameEnd(LGEvent e)
	{
		LGExternalRequest request = e.m_data as LGExternalRequest;
		this.logMsg("<color=green><b>receiveMsgTestGameEnd</b></color> " +  request.msg().toPrettyString());
	}

	private void receiveMsgTestCmd(LGEvent e)
	{
		LGExternalRequest request = e.m_data as LGExternalRequest;
		this.logMsg("<color=green><b>receiveMsgTestCmd</b></color> " +  request.msg().toPrettyString());
	}

	/// <summary>
	/// Requests the external context but bypasses the context_ex state. Its reply still clears that
	/// state.
	/// </summary>
	public void testContext()
	{
		string path = this.m_table.m_path + "/context";
		this.m_connection.sendServer(
			path, null, this, this.receiveMsgContextEx);
	}

	public void testSend()
	{
		this.m_connection.sendStr("<ping/>");
	}

	//==================================================
	private void signCmdExternal()
	{
		// Pings are accepted both on the table path and on the bare handle path.
		eventSign(this.m_table.m_path + "/ping/ex", this.receiveCmdPing);
		eventSign(this.m_table.m_handle + "/ping/ex", this.receiveCmdPing);
		eventSign(this.m_table.m_path + "/game_begin/ex", this.receiveCmdGameBeginEx);
		eventSign(this.m_table.m_path + "/round_begin/ex", this.receiveCmdRoundBeginEx);
		eventSign(this.m_table.m_path + "/turn_offer/ex", this.receiveCmdTurnOfferEx);
		eventSign(this.m_table.m_path + "/turn_make/ex", this.receiveCmdTurnMakeEx);
		eventSign(this.m_table.m_path + "/round_end/ex", this.receiveCmdRoundEndEx);
		eventSign(this.m_table.m_path + "/game_end/ex", this.receiveCmdGameEndEx);

		eventSign(this.m_table.m_path + "/draw_request/ex", this.receiveCmdDrawRequest);
		eventSign(this.m_table.m_path + "/draw_accept/ex", this.receiveCmdDrawAccept);
		eventSign(this.m_table.m_path + "/draw_decline/ex", this.receiveCmdDrawDecline);
	}

	/// <summary>
	/// Answers each server ping by echoing its timer value.
	/// </summary>
	private void receiveCmdPing(LGEvent e)
	{
		LGExternalRequest request = (e.m_data as LGExternalRequest);
		if(!request.cmd().isName("cmd_stc")) return;

		long timerValue = request.cmd().attrLong("timer.value");
		this.pong(timerValue);
	}

	/// <summary>
	/// The echo carries timer.value and the local user id to the table's pong path.
	/// </summary>
	protected void pong(long value)
	{
		LGData data = LGData.lgData("data");
		data.nodeAdd("timer");
		data.attrAddLong("timer.value", value);
		data.nodeAdd("game");
		data.attrAddInt("game.user_id", this.m_selfId);
		m_connection.sendServer(m_table.m_path + "/pong", data, this, this.onPong);		
	}

	protected void onPong(LGEvent e)
	{
		// The server reports the measured delay in the reply's timer.late attribute; it is only
		// logged.
		long timerLate = (e.m_data as LGExternalRequest).msg().attrLong("timer.late");
		this.logMsg("nodejs ping latency=" + timerLate.ToString() + "ms");		
	}

	/// <summary>
	/// The external game has started. The join marker gives way to game_run_ex, and the game gets
	/// rootGameBegin with no error.
	/// </summary>
	private void receiveCmdGameBeginEx(LGEvent e)
	{
		LGData cmd = (e.m_data as LGExternalRequest).cmd();

		this.logMsg("<color=green><b>receiveCmdGameBeginEx</b></color> " +  cmd.toPrettyString());
		this.m_adapterMachine.delState(LGAdapterExternal.state_adapter_game_join_ex);
		this.m_adapterMachine.addState(LGAdapterExternal.state_adapter_game_run_ex);
		this.m_game.rootGameBegin(null, null);
	}

	/// <summary>
	/// Round start from the real-time server. Place data is refreshed, all clocks are stopped, the
	/// game node is kept if sent, and the full places XML goes to the game.
	/// </summary>
	private void receiveCmdRoundBeginEx(LGEvent e)
	{
		LGData cmd = (e.m_data as LGExternalRequest).cmd();

		this.logMsg("<color=green><b>receiveCmdRoundBeginEx</b></color> " +  cmd.toPrettyString());

		this.m_adapterMachine.delState(LGAdapterExternal.state_adapter_round_offer_ex);
		this.m_adapterMachine.delState(LGAdapterExternal.state_adapter_round_accept_ex);
		this.m_adapterMachine.addState(LGAdapterExternal.state_adapter_round_run_ex);

		LGData places = cmd.node("places");
		this.m_table.updatePlacesDataByXmlDataWithTimeUpdate(places, true);
		foreach(VELDETOPlace place in this.m_table.m_places) {
			place.m_running = false;
		}

		LGData game = cmd.node("game");
		if(game != null) {
			this.m_table.m_gameNode = game;
		}

		if((this.m_game as ILGGameExternal1) != null) {
			(this.m_game as ILGGameExternal1).rootRoundBegin(null, this.m_table.toPlacesXmlFull());
		}
	}



	/// <summary>
	/// Each place in the offer is updated and its clock started. The game gets rootTurnOffers for
	/// any non-empty list and also rootTurnOffer when exactly one place has the turn; with two
	/// places only rootTurnOffers is called.
	/// </summary>
	private void receiveCmdTurnOfferEx(LGEvent e)
	{
		LGData cmd = (e.m_data as LGExternalRequest).cmd();

		this.logMsg("<color=green><b>receiveCmdTurnOfferEx</b></color> " +  cmd.toPrettyString());

		if(cmd.isNode("places")) {
			LGData places = cmd.node("places");
			List<VELDETOPlace>placeList = new List<VELDETOPlace>();
			for(int ii = 0; ii < places.nodeCount(); ii++) {
				LGData placeData = places.node(ii);
				VELDETOPlace place = this.turnOfferForPlaceWithData(placeData);
				placeList.Add(place);
			}
			string ss = "";
			foreach(VELDETOPlace p in placeList) {
				if(ss.Length > 0) ss += ", ";
				ss += p.m_id.ToString();
			}
			this.logMsg("<color=green><b>receiveCmdTurnOfferEx</b></color> places = " + ss);
			if((this.m_game as ILGGameExternal1) != null) {
				if(placeList.Count() > 0) {
					(this.m_game as ILGGameExternal1).rootTurnOffers(cmd, placeList);	
				}
				if(placeList.Count() == 1) {
					(this.m_game as ILGGameExternal1).rootTurnOffer(places.node("place"), placeList[0]);
				}
				if(placeList.Count() == 0) {
					this.logMsg("<color=red><b>receiveCmdTurnOfferEx turn place count = 0</b></color>");
					return;
				}
			}
		}
		else {
			this.logMsg("receiveCmdTurnOffer empty turn_offer packet!");
		}
	}

	/// <summary>
	/// Starting the place's clock makes onTimer drain it. If the offered user is the local one,
	/// turn_offer_ex is added, which gameTurnMake requires.
	/// </summary>
	private VELDETOPlace turnOfferForPlaceWithData(LGData placeData)
	{
		this.m_table.updatePlaceDataByXmlDataWithTimeUpdate(placeData, true);
		int pid = placeData.attrInt("id");
		int uid = placeData.attrInt("user_id");
		VELDETOPlace place = this.m_table.placeById(pid);
		place.m_running = true;
		this.logMsg("turnOfferForPlaceWithData place = " + place.m_id.ToString());

		if(uid == this.m_selfId) {
			this.m_adapterMachine.addState(LGAdapterExternal.state_adapter_turn_offer_ex);
		}
		return place;
	}

	//==================================================
	public void gameTurnMake(LGData data)
	{
		// Accepted only during the local user's external turn offer in a running round. Data not
		// named turn is logged but still sent.
		if(this.m_adapterMachine.checkState(LGAdapterExternal.state_adapter_game_drop)) return;
		if(!this.m_adapterMachine.findState(LGAdapterExternal.state_adapter_game_run)) return;
		if(!this.m_adapterMachine.findState(LGAdapterExternal.state_adapter_round_run)) return;
		if(!this.m_adapterMachine.findState(LGAdapterExternal.state_adapter_turn_offer_ex)) return;
		if(!this.m_connectionMachine.checkState(LGAdapterExternal.state_user_player_enter)) return;

		if(!data.isName("turn")) {
			this.logMsg("gameTurnMake only data with 'turn' name is allowed!");
		}

		// The state is added with the turn as its argument, so sendTurnMakeEx receives it, and
		// then removed at once so the next turn can add it again.
		this.m_adapterMachine.addState(LGAdapterExternal.state_adapter_turn_make_ex, data);
		this.m_adapterMachine.delState(LGAdapterExternal.state_adapter_turn_make_ex);
	}

	private void sendTurnMakeEx(LGData turn)
	{
		LGData data = new LGData("data");
		data.nodeAdd(turn);

		string path = this.m_table.m_path + "/turn_make";
		this.logMsg("<color=green><b>sendTurnMake</b></color> " +  data.toPrettyString());
		m_connection.sendServer(
			path, data, this, this.receiveMsgTurnMakeEx);
	}

	/// <summary>
	/// Success clears turn_offer_ex, so later gameTurnMake calls are ignored until the next offer.
	/// After an error the offer stays and the game may try again.
	/// </summary>
	private void receiveMsgTurnMakeEx(LGEvent e)
	{
		if(this.m_game == null) {
			return;
		}
		LGExternalRequest request = e.m_data as LGExternalRequest;
		this.logMsg("<color=green><b>receiveMsgTurnMake</b></color> " +  request.msg().toPrettyString());
		if(request.isError()) {
			this.logMsg("<color=red><b>receiveMsgTurnMake</b></color> ERROR - " +  request.error().ToString());
			VELDETOPlace lastPlace = this.m_table.lastPlaceForPlayerWithId(this.m_selfId);
			if((this.m_game as ILGGameExternal1) != null) {
				(this.m_game as ILGGameExternal1).rootTurnMake(new LGError(request.error()), null, lastPlace);
			}
			return;
		}
		else {
			this.m_adapterMachine.delState(LGAdapterExternal.state_adapter_turn_offer_ex);
		}
	}

	/// <summary>
	/// Place nodes are read by their id attribute as place ids. The last place that holds a turn
	/// child is reported as acting, and its clock is stopped.
	/// </summary>
	private void receiveCmdTurnMakeEx(LGEvent e)
	{
		LGData cmd = (e.m_data as LGExternalRequest).cmd();

		this.logMsg("<color=green><b>receiveCmdTurnMakeEx</b></color> " +  cmd.toPrettyString());

		LGData places = cmd.node("places");
		this.m_table.updatePlacesDataByXmlDataWithTimeUpdate(places, true);
		VELDETOPlace place = null;
		for(int ii = 0; ii < places.nodeCount(); ii++) {
			LGData user = places.node(ii);
			int uid = user.attrInt("id");
			if(user.isNode("turn")) {
				place = this.m_table.placeById(uid);
				place.m_running = false;
			}
		}

		LGData data = this.m_table.toPlacesXmlFull();
		data.nameSet("data");

		this.logMsg("<color=green><b>receiveCmdTurnMake</b></color> place = " + (place != null ? place.m_id.ToString() : ""));
		if((this.m_game as ILGGameExternal1) != null) {
			if(place != null) {
				(this.m_game as ILGGameExternal1).rootTurnMake(null, data, place);
			}
			else {
				(this.m_game as ILGGameExternal1).rootTurnMake(data);
			}
		}
	}

	/// <summary>
	/// Ends the external round. Places are refreshed if present, all clocks stop, the game node is
	/// replaced if sent, and the game gets the places wrapped in a data node.
	/// </summary>
	private void receiveCmdRoundEndEx(LGEvent e)
	{
		LGData cmd = (e.m_data as LGExternalRequest).cmd();
		if(!cmd.isName("cmd_stc")) return;

		this.logMsg("<color=green><b>receiveCmdRoundEnd</b></color> " +  cmd.toPrettyString());

		this.m_adapterMachine.delState(LGAdapterExternal.state_adapter_round_run_ex);
		this.m_adapterMachine.addState(LGAdapterExternal.state_adapter_round_end_ex);

		LGData places = cmd.node("places");
		if(places != null) {
			this.m_table.updatePlacesDataByXmlDataWithTimeUpdate(places, true);
		}
		foreach(VELDETOPlace place in this.m_table.m_places) {
			place.m_running = false;
		}
		LGData game = cmd.node("game");
		if(game != null) {
			this.m_table.m_gameNode = game;
		}

		LGData data = new LGData("data");
		data.nodeAdd(this.m_table.toPlacesXmlFull());

		if((this.m_game as ILGGameExternal1) != null) {
			(this.m_game as ILGGameExternal1).rootRoundEnd(data);
		}
	}

	//==================================================
	public void sendContextExternal()
	{
		// Callback of context_ex, added by parseTableData when a player or watcher reconnects to a
		// running game.
		string path = this.m_table.m_path + "/context";
		this.logMsg("<color=green><b>sendContextExternal</b></color>");
		m_connection.sendServer(
			path, null, this, this.receiveMsgContextEx);
	}

	/// <summary>
	/// The state is cleared before the game check, so a reply after teardown still removes it.
	/// </summary>
	private void receiveMsgContextEx(LGEvent e)
	{
		this.m_adapterMachine.delState(LGAdapterExternal.state_adapter_context_ex);
		if(this.m_game == null) {
			return;
		}
		LGExternalRequest request = e.m_data as LGExternalRequest;
		LGData data = request.msg();
		this.logMsg("<color=green><b>receiveMsgContextEx</b></color> " +  request.msg().toPrettyString());
		ILGGameExternal1 game = this.m_game as ILGGameExternal1;
		if(request.isError()) {
			this.logMsg("<color=red><b>receiveMsgContextEx</b></color> ERROR - " +  request.error().ToString());
			if(game != null) {
				game.rootContextExternal(new LGError(request.error()), null);
			}
			return;
		}
		LGData places = data.node("places");
		this.m_table.updatePlacesDataByXmlDataWithTimeUpdate(places, true);
		game.rootContextExternal(null, data);
	}

	//==================================================
	public void sendTableLeaveEx()
	{
		// Leaving a running table as a player. destroy waits for this reply before cleanup.
		string path = this.m_table.m_path + "/table_leave";
		this.logMsg("<color=green><b>sendTableLeaveExternal</b></color>");
		m_connection.sendServer(
			path, null, this, this.receiveMsgTableLeave);
	}

	/// <summary>
	/// Cleanup always follows, even when the server reports an error.
	/// </summary>
	private void receiveMsgTableLeave(LGEvent e)
	{
		LGExternalRequest request = e.m_data as LGExternalRequest;
		this.logMsg("<color=green><b>receiveMsgTableLeaveEx</b></color> " +  request.msg().toPrettyString());
		if(request.isError()) {
			this.logMsg("<color=red><b>receiveMsgTableLeave</b></color> ERROR - " +  request.error().ToString());
		}

		this.onExit(false);
	}

	//----------------------------------------
	//Game.Local.Cmnd
	private void receiveCmdGameEndEx(LGEvent e)
	{
		// A message with stop = 1 is held back and drop_wait is added; receiveCmdGameEnd shows it
		// and schedules the drop. Any other message is shown at once, with the same language
		// choice as at start.
		LGData cmd = (e.m_data as LGExternalRequest).cmd();

		this.logMsg("<color=green><b>receiveCmdGameEndEx</b></color> " +  cmd.toPrettyString());

		LGData message = cmd.node("message");
		if(message != null) {
			string msg = "";
			string title = "";
			if(LGApplication.app().language() == "ru") {
				msg = message.attrStr("msg_ru");
				title = message.attrStr("title_ru");
			}
			else {
				msg = message.attrStr("msg_en");
				title = message.attrStr("title_en");
			}
			if(message.attrInt("stop") == 1) {
				this.m_dropMessage = msg;
				this.m_dropTitle = title;
				this.m_adapterMachine.addState(LGAdapterExternal.state_adapter_game_drop_wait);
				return;
			}
			this.m_game.rootGameMessage(msg, title, 0.1f);
		}
	}


	/// <summary>
	/// Reports the session server's game result to the real-time server, together with log, table
	/// and user ids.
	/// </summary>
	private void sendGameEndEx(LGData gameEndData)
	{
		string path = this.m_table.m_path + "/game_end";
		LGData data = new LGData("data");
		LGData server_game_end = new LGData("server_game_end");
		server_game_end.nodeAdd(gameEndData);
		data.nodeAdd(server_game_end);
		LGData game = new LGData("game");
		game.attrAddInt("log_id", this.m_logId);

		game.attrAddInt("table_id", this.m_table.m_id);

		game.attrAddInt("user_id", this.m_selfId);

		data.nodeAdd(game);
		this.logMsg("<color=green><b>sendGameEndEx</b></color> " +  data.toPrettyString());
		m_connection.sendServer(path, data, this, this.receiveMsgGameEndEx);
	}

	private void receiveMsgGameEndEx(LGEvent e)
	{
		LGExternalRequest request = e.m_data as LGExternalRequest;
		this.logMsg("<color=green><b>receiveMsgGameEndEx</b></color> " +  request.msg().toPrettyString());
	}

	//==================================================
	//States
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
	private static string state_adapter_player_to_watcher_ex = "state_adapter_player_to_watcher_ex";
	private static string state_adapter_game_ready = "state_adapter_game_ready";
	private static string state_adapter_game_offer = "state_adapter_game_offer";
	private static string state_adapter_game_accept = "state_adapter_game_accept";
	private static string state_adapter_game_run = "state_adapter_game_run";
	private static string state_adapter_round_offer = "state_adapter_round_offer";
	private static string state_adapter_round_accept = "state_adapter_round_accept";
	private static string state_adapter_round_decline = "state_adapter_round_decline";
	private static string state_adapter_round_run = "state_adapter_round_run";
	private static string state_adapter_round_end = "state_adapter_round_end";
	private static string state_adapter_voting = "state_adapter_voting";
	private static string state_adapter_voting_in_progress = "state_adapter_voting_in_progress";
	private static string state_adapter_turn_offer = "state_adapter_turn_offer";
	private static string state_adapter_turn_make = "state_adapter_turn_make";
	private static string state_adapter_game_end = "state_adapter_game_end";
	private static string state_adapter_game_drop = "state_adapter_game_drop";
	private static string state_adapter_game_drop_wait = "state_adapter_game_drop_wait";
	private static string state_adapter_error = "state_adapter_error";
	private static string state_adapter_socket_connect_ex = "state_adapter_socket_connect_ex";
	private static string state_adapter_socket_lose_ex = "state_adapter_socket_lose_ex";
	private static string state_adapter_start_ex = "state_adapter_start_ex";
	private static string state_adapter_game_join_ex = "state_adapter_game_join_ex";
	private static string state_adapter_game_run_ex = "state_adapter_game_run_ex";
	private static string state_adapter_round_offer_ex = "state_adapter_round_offer_ex";
	private static string state_adapter_round_accept_ex = "state_adapter_round_accept_ex";
	private static string state_adapter_round_decline_ex = "state_adapter_round_decline_ex";
	private static string state_adapter_round_run_ex = "state_adapter_round_run_ex";
	private static string state_adapter_round_end_ex = "state_adapter_round_end_ex";
	private static string state_adapter_turn_offer_ex = "state_adapter_turn_offer_ex";
	private static string state_adapter_turn_make_ex = "state_adapter_turn_make_ex";
	private static string state_adapter_context_ex = "state_adapter_context_ex";

	/// <summary>
	/// Role states of the connection machine.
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

	//Intentions
	private static int playerServerIntention = 1;
	/// <summary>
	/// Intention values: 1 and 2 are what the server sends in client_ready for player and watcher.
	/// </summary>
	private static int watcherServerIntention = 2;
	/// <summary>
	/// The game's choices are 1 for player with place chooser, 3 for player with auto place, and 2
	/// for watcher; gameIntention maps the server value to one of these.
	/// </summary>
	private static int playerPlaceDefaultSelectIntention = 1;
	private static int playerPlaceAutoSelectIntention = 3;
	private static int watcherIntention = 2;
}}}
