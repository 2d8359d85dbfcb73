/*
 * Declares the interfaces that link a game to its window and to the table, place and user models.
 * ILGAdapter covers the window-level lifecycle, and ILGAdapterCommon exposes table identity, place
 * lookup and linking calls. The other ILGAdapter* interfaces group game* actions and timer
 * queries, and in the distributed style also messaging, voting results, recovery data and random
 * requests. Each ILGGame* family is a pair: a '1' interface of root* members that receive errors,
 * tables, places and LGData, and a '2' interface of game* getters and actions. The pairs come in
 * centralized, casino centralized, external and distributed variants.
 */
using System;
using System.Collections.Generic;

using SELSALIO.Models;
using SELSALIO.Common;
using SELSALIO.Game.Common.Convention;

namespace SELSALIO.Game
{
	/// <summary>
	/// Covers the window-level lifecycle: create, or emulateCreationGame with the same table and
	/// view arguments, then show/hide, sleep/wake and destroy. Creation and destruction each have
	/// an is* query. wakeGame returns Boolean while sleepGame returns nothing, so only waking
	/// reports an outcome to the caller.
	/// </summary>
	public interface ILGAdapter
	{
		Boolean createGame(VELDETOTable table, ILGVGameWindow view);
		Boolean emulateCreationGame(VELDETOTable table, ILGVGameWindow view);
		Boolean isCreated();
		void showGame();
		void hideGame();
		void sleepGame();
		Boolean wakeGame();
		void hardButtonPress();
		/// <summary>
		/// rootDestroy in every '1' interface takes a matching Boolean down argument.
		/// </summary>
		void destroy(Boolean down);
		Boolean isDestroyed();
	}

	/// <summary>
	/// Game interface with External
	/// </summary>
	public interface ILGAdapterExternal
	{
		// Common

		Boolean isTheLatestServer();

		// Game

		void gameAccept();

		// Round

		void gameRoundAccept();

		void gameRoundDecline();

		// Turn

		void gameTurnOfferCancel(VELDETOPlace place);

		void gameTurnMake(LGData data);

		/// <summary>
		/// These three per-place timer queries appear with identical signatures in
		/// ILGAdapterExternal, ILGAdapterStandardCentralized, ILGAdapterCasinoCentralized,
		/// ILGAdapterSlotCentralized, ILGAdapterStandardDistributed and ILGGameDistributed2; turn
		/// and game time come back as int, the same type as Int32.
		/// </summary>
		Boolean gameIsTimerRunningForPlace(VELDETOPlace place);

		int gameCurrentTurnTimeForPlace(VELDETOPlace place);

		int gameCurrentGameTimeForPlace(VELDETOPlace place);

		// Voting

		void gameVotingSurrender();

		void gameVotingDraw();

		void gameVotingEnd();

		void gameVotingAccept();

		void gameVotingDecline();
	}

	/// <summary>
	/// Game interface with adapters
	/// </summary>
	public interface ILGAdapterCommon
	{
		string handle();
		Int32 roomId();
		Int32 tableId();
		Int32 gameId();
		Int32 gameBet();
		Int32 gameFee();
		/// <summary>
		/// place(pid) looks up a VELDETOPlace by Int32 id, the same pid type taken by
		/// gamePlayerEnterToPlace(Int32) below.
		/// </summary>
		VELDETOPlace place(Int32 pid);
		Int32 placeCount();
		Int32 placeOccupiedCount();
		Int32 placeFreeCount();
		Boolean isGameRun();
		Boolean isRoundRun();

		// Linking

		void gameLoaded();
		/// <summary>
		/// Carries an Int32 code, matching rootIntention(Int32) in every '1' interface.
		/// </summary>
		void gameIntention(Int32 intention);
		/// <summary>
		/// Here gameApplyConvention takes a raw LGData and the table getter is tableId. Every '2'
		/// interface takes a VELDETOGameConvention and calls the getter gameTable, so
		/// ILGAdapterCommon cannot stand in for them.
		/// </summary>
		void gameApplyConvention(LGData convention);
		void gamePlayerEnterToPlace();
		void gamePlayerEnterToPlace(Int32 pid);
		void gameWatcherEnter();

		// Service

		void gameTop();
		void gameDrop();
	}

	/// <summary>
	/// Game interface with Centralized1 implementations
	/// </summary>
	public interface ILGGameCentralized1
	{
		// Linking: GameWindow <-> Game

		void rootView(ILGVGameWindow window);
		/// <summary>
		/// rootView receives the window and rootCreate the ILGAdapterCommon. These eight linking
		/// members, and the common block below, repeat word for word in ILGGameCasinoCentralized1,
		/// ILGGameExternal1 and ILGGameDistributed1.
		/// </summary>
		void rootCreate(ILGAdapterCommon adapter);
		void rootSleep();
		void rootDestroy(Boolean down);
		void rootShow();
		void rootHide();
		void rootHardButton();
		void rootIntention(Int32 intention);

		// Common functions

		void rootCreatorEnter(VELDETOTable t);
		void rootCreatorLeave(LGError e);
		/// <summary>
		/// rootCreatorEnter takes only a table and rootCreatorLeave only an error. The waiter,
		/// player and watcher enter calls take an error first, then the table, then LGData, and
		/// only rootPlayerEnter also carries the place.
		/// </summary>
		void rootWaiterEnter(LGError error, VELDETOTable table, LGData data);
		void rootWaiterLeave(LGError error);
		void rootPlayerEnter(LGError error, VELDETOTable table, VELDETOPlace place, LGData data);
		void rootPlayerLeave(LGError error);
		void rootWatcherEnter(LGError error, VELDETOTable table, LGData data);
		void rootWatcherLeave(LGError error);

		/// <summary>
		/// rootPlayerAdd and rootPlayerDel carry an LGError, but rootPlayerAddToPlace and
		/// rootPlayerDelFromPlace do not; all four pass an Int32-to-Int32 order map alongside the
		/// place.
		/// </summary>
		void rootPlayerAdd(LGError error, VELDETOPlace place, Dictionary<Int32, Int32> order);
		void rootPlayerDel(LGError error, VELDETOPlace place, Dictionary<Int32, Int32> order);

		/// <summary>
		/// Waiters and watchers are added and removed as VELDETOUser rather than by place, with no
		/// error and no order map.
		/// </summary>
		void rootWaiterAdd(VELDETOUser waiter);
		void rootWaiterDel(VELDETOUser waiter);

		void rootPlayerAddToPlace(VELDETOPlace place, Dictionary<Int32, Int32> order);
		void rootPlayerDelFromPlace(VELDETOPlace place, Dictionary<Int32, Int32> order);

		void rootWatcherAdd(VELDETOUser watcher);
		void rootWatcherDel(VELDETOUser watcher);

		// Centralized game functions

		void rootGameOffer(LGError error);

		/// <summary>
		/// rootGameOffer receives only an error, rootGameAccept adds the accepting place, and
		/// rootGameBegin adds an LGData payload instead.
		/// </summary>
		void rootGameAccept(LGError error, VELDETOPlace place);

		void rootGameBegin(LGError error, LGData data);

		// Centralized round functions

		void rootRoundOffer();

		/// <summary>
		/// rootRoundOffer takes no arguments. The rest of the round group carries an LGError,
		/// except rootRoundEnd, which receives only LGData.
		/// </summary>
		void rootRoundAccept(LGError error, VELDETOPlace place);

		void rootRoundDecline(LGError error, VELDETOPlace place);

		void rootRoundBegin(LGError error, LGData data);

		void rootRoundEnd(LGData data);

		// Centralized turn functions

		void rootTurnOffer(LGData data, VELDETOPlace place);

		/// <summary>
		/// The multi-place form of rootTurnOffer: one LGData payload with a List of places instead
		/// of a single place.
		/// </summary>
		void rootTurnOffers(LGData data, List<VELDETOPlace> places);

		void rootTurnOfferCancel(LGError error, VELDETOPlace place);

		// Common Centralized turn functions

		void rootTurnMake(LGError error, LGData data, VELDETOPlace place);
		/// <summary>
		/// The three-argument overload carries an error and the acting place, while this
		/// one-argument form carries only the LGData.
		/// </summary>
		void rootTurnMake(LGData data);

		// Centralized voting functions

		void rootSurrenderOffer(LGError error);

		/// <summary>
		/// Draw and finish each have offer, accept and decline callbacks taking an error and a
		/// place; rootSurrenderOffer above takes only the error.
		/// </summary>
		void rootDrawOffer(LGError error, VELDETOPlace place);

		void rootDrawAccept(LGError error, VELDETOPlace place);

		void rootDrawDecline(LGError error, VELDETOPlace place);

		void rootFinishOffer(LGError error, VELDETOPlace place);

		void rootFinishAccept(LGError error, VELDETOPlace place);

		void rootFinishDecline(LGError error, VELDETOPlace place);

		// Services

		void rootTop(LGError error, LGData top);

		void rootGameEnd(LGData data);

		void rootError(LGError error);
	}

	/// <summary>
	/// Game interface with Centralized2 implementations
	/// </summary>
	public interface ILGGameCentralized2
	{
		// Game

		String gameHandle();
		/// <summary>
		/// These getters, together with gameHandle above, open each of the four '2' interfaces
		/// unchanged: room, game and table ids, bet, fee and the two run flags.
		/// </summary>
		Int32 roomId();
		Int32 gameId();
		Int32 gameTable();
		Int32 gameBet();
		Int32 gameFee();
		Boolean isGameRun();
		Boolean isRoundRun();

		void gameApplyConvention(VELDETOGameConvention convention);

		void gamePlayerEnterToPlace();
		void gamePlayerEnterToPlace(Int32 pid);
		void gameWatcherEnter();

		// Game functions

		void gameAccept();

		// Round functions

		void gameRoundAccept();

		void gameRoundDecline();

		// Turn functions

		void gameTurnOfferCancel(VELDETOPlace place);

		void gameTurnMake(LGData data);

		// Voting functions

		void gameVotingSurrender();

		/// <summary>
		/// This voting group has no gameVotingEnd, unlike ILGAdapterExternal; ILGGameExternal2
		/// declares exactly the same members as ILGGameCentralized2.
		/// </summary>
		void gameVotingDraw();

		void gameVotingAccept();

		void gameVotingDecline();

		// Services

		void gameDrop();
	}

	/// <summary>
	/// Game interface with Centralized1 Implementations
	/// </summary>
	public interface ILGGameCasinoCentralized1
	{
		// Linking: GameWindow <-> Game

		void rootView(ILGVGameWindow window);
		void rootCreate(ILGAdapterCommon adapter);
		void rootSleep();
		void rootDestroy(Boolean down);
		void rootShow();
		void rootHide();
		void rootHardButton();
		void rootIntention(Int32 intention);

		// Common functions

		void rootCreatorEnter(VELDETOTable t);
		void rootCreatorLeave(LGError e);
		void rootWaiterEnter(LGError error, VELDETOTable table, LGData data);
		void rootWaiterLeave(LGError error);
		void rootPlayerEnter(LGError error, VELDETOTable table, VELDETOPlace place, LGData data);
		void rootPlayerLeave(LGError error);
		void rootWatcherEnter(LGError error, VELDETOTable table, LGData data);
		void rootWatcherLeave(LGError error);

		void rootPlayerAdd(LGError error, VELDETOPlace place, Dictionary<Int32, Int32> order);
		void rootPlayerDel(LGError error, VELDETOPlace place, Dictionary<Int32, Int32> order);

		void rootWaiterAdd(VELDETOUser waiter);
		void rootWaiterDel(VELDETOUser waiter);

		void rootPlayerAddToPlace(VELDETOPlace place, Dictionary<Int32, Int32> order);
		void rootPlayerDelFromPlace(VELDETOPlace place, Dictionary<Int32, Int32> order);

		void rootWatcherAdd(VELDETOUser watcher);
		void rootWatcherDel(VELDETOUser watcher);

		// Centralized turn functions

		void rootTurnOffer(LGData data, VELDETOPlace place);

		/// <summary>
		/// The casino variant keeps only this turn group, rootTop and rootError; it has no game,
		/// round or voting callbacks and no rootGameEnd.
		/// </summary>
		void rootTurnOffers(LGData data, List<VELDETOPlace> places);

		void rootTurnOfferCancel(LGError error, VELDETOPlace place);

		// Common Centralized turn functions

		void rootTurnMake(LGError error, LGData data, VELDETOPlace place);
		void rootTurnMake(LGData data);

		// Services

		void rootTop(LGError error, LGData top);

		void rootError(LGError error);
	}

	/// <summary>
	/// Game interface with Centralized2 implementations
	/// </summary>
	public interface ILGGameCasinoCentralized2
	{
		// Game

		String gameHandle();
		/// <summary>
		/// Apart from the shared getters, convention and entry calls, this casino '2' interface
		/// offers only gameTurnMake and gameDrop.
		/// </summary>
		Int32 roomId();
		Int32 gameId();
		Int32 gameTable();
		Int32 gameBet();
		Int32 gameFee();
		Boolean isGameRun();
		Boolean isRoundRun();

		void gameApplyConvention(VELDETOGameConvention convention);

		void gamePlayerEnterToPlace();
		void gamePlayerEnterToPlace(Int32 pid);
		void gameWatcherEnter();

		// Centralized turn functions

		void gameTurnMake(LGData data);

		// Services

		void gameDrop();
	}

	/// <summary>
	/// Game interface with Externals implementations
	/// </summary>
	public interface ILGGameExternal1
	{
		// Linking: GameWindow <-> Game

		void rootView(ILGVGameWindow window);
		void rootCreate(ILGAdapterCommon adapter);
		void rootSleep();
		void rootDestroy(Boolean down);
		void rootShow();
		void rootHide();
		void rootHardButton();
		void rootIntention(Int32 intention);

		// Common functions

		void rootCreatorEnter(VELDETOTable t);
		void rootCreatorLeave(LGError e);
		void rootWaiterEnter(LGError error, VELDETOTable table, LGData data);
		void rootWaiterLeave(LGError error);
		void rootPlayerEnter(LGError error, VELDETOTable table, VELDETOPlace place, LGData data);
		void rootPlayerLeave(LGError error);
		void rootWatcherEnter(LGError error, VELDETOTable table, LGData data);
		void rootWatcherLeave(LGError error);

		void rootPlayerAdd(LGError error, VELDETOPlace place, Dictionary<Int32, Int32> order);
		void rootPlayerDel(LGError error, VELDETOPlace place, Dictionary<Int32, Int32> order);

		void rootWaiterAdd(VELDETOUser waiter);
		void rootWaiterDel(VELDETOUser waiter);

		void rootPlayerAddToPlace(VELDETOPlace place, Dictionary<Int32, Int32> order);
		void rootPlayerDelFromPlace(VELDETOPlace place, Dictionary<Int32, Int32> order);

		void rootWatcherAdd(VELDETOUser watcher);
		void rootWatcherDel(VELDETOUser watcher);

		// Externals game functions

		void rootGameOffer(LGError error);

		void rootGameAccept(LGError error, VELDETOPlace place);

		void rootGameBegin(LGError error, LGData data);

		// Externals round functions

		void rootRoundOffer();

		void rootRoundAccept(LGError error, VELDETOPlace place);

		void rootRoundDecline(LGError error, VELDETOPlace place);

		void rootRoundBegin(LGError error, LGData data);

		void rootRoundEnd(LGData data);

		// Externals turn functions

		void rootTurnOffer(LGData data, VELDETOPlace place);

		void rootTurnOffers(LGData data, List<VELDETOPlace> places);

		void rootTurnOfferCancel(LGError error, VELDETOPlace place);

		// Common Externals Turn functions

		void rootTurnMake(LGError error, LGData data, VELDETOPlace place);
		void rootTurnMake(LGData data);

		// Externals voting functions

		void rootSurrenderOffer(LGError error);

		void rootDrawOffer(LGError error, VELDETOPlace place);

		void rootDrawAccept(LGError error, VELDETOPlace place);

		void rootDrawDecline(LGError error, VELDETOPlace place);

		void rootFinishOffer(LGError error, VELDETOPlace place);

		void rootFinishAccept(LGError error, VELDETOPlace place);

		void rootFinishDecline(LGError error, VELDETOPlace place);

		// Services

		void rootTop(LGError error, LGData top);

		void rootGameEnd(LGData data);

		void rootError(LGError error);

		/// <summary>
		/// The only member ILGGameExternal1 adds to the ILGGameCentralized1 set; it carries an
		/// error and an LGData payload.
		/// </summary>
		void rootContextExternal(LGError error, LGData data);
	}

	/// <summary>
	/// Game interface with External2 implementations
	/// </summary>
	public interface ILGGameExternal2
	{
		// Game

		String gameHandle();
		Int32 roomId();
		Int32 gameId();
		Int32 gameTable();
		Int32 gameBet();
		Int32 gameFee();
		Boolean isGameRun();
		Boolean isRoundRun();

		void gameApplyConvention(VELDETOGameConvention convention);

		void gamePlayerEnterToPlace();
		void gamePlayerEnterToPlace(Int32 pid);
		void gameWatcherEnter();

		// Externals game functions

		void gameAccept();

		// Externals round functions

		void gameRoundAccept();

		void gameRoundDecline();

		// Externals turn functions

		void gameTurnOfferCancel(VELDETOPlace place);

		void gameTurnMake(LGData data);

		// Externals voting functions

		void gameVotingSurrender();

		void gameVotingDraw();

		void gameVotingAccept();

		void gameVotingDecline();

		// Services

		void gameDrop();
	}

	/// <summary>
	/// Declares the same members, with the same signatures, as ILGAdapterExternal.
	/// </summary>
	public interface ILGAdapterStandardCentralized
	{
		Boolean isTheLatestServer();

		// Game

		void gameAccept();

		// Round

		void gameRoundAccept();

		void gameRoundDecline();

		// Turn

		void gameTurnOfferCancel(VELDETOPlace place);

		void gameTurnMake(LGData data);

		Boolean gameIsTimerRunningForPlace(VELDETOPlace place);

		int gameCurrentTurnTimeForPlace(VELDETOPlace place);

		int gameCurrentGameTimeForPlace(VELDETOPlace place);

		// Voting

		void gameVotingSurrender();

		void gameVotingDraw();

		void gameVotingEnd();

		void gameVotingAccept();

		void gameVotingDecline();
	}

	/// <summary>
	/// ILGAdapterCasinoCentralized and ILGAdapterSlotCentralized declare the same four members:
	/// gameTurnMake plus the three per-place timer queries, with no accept, round or voting calls.
	/// </summary>
	public interface ILGAdapterCasinoCentralized
	{
		void gameTurnMake(LGData data);

		Boolean gameIsTimerRunningForPlace(VELDETOPlace place);

		int gameCurrentTurnTimeForPlace(VELDETOPlace place);

		int gameCurrentGameTimeForPlace(VELDETOPlace place);
	}

	public interface ILGAdapterSlotCentralized
	{
		void gameTurnMake(LGData data);

		Boolean gameIsTimerRunningForPlace(VELDETOPlace place);

		int gameCurrentTurnTimeForPlace(VELDETOPlace place);

		int gameCurrentGameTimeForPlace(VELDETOPlace place);
	}

	/// <summary>
	/// Game interface with Standard2 implementations
	/// </summary>
	public interface ILGAdapterStandardDistributed
	{
		// Common

		Boolean isTheLatestServer();

		// Game

		void gameAccept();

		// Messaging

		void gameSend(LGData data, VELDETOUser u);

		/// <summary>
		/// Drops the VELDETOUser argument of gameSend and keeps only the LGData.
		/// </summary>
		void gameSendAll(LGData data);

		// Timer

		Boolean gameSetUpTurnTimerAndGameTimer(Int32 turnTime, Int32 gameTime, VELDETOPlace place);

		/// <summary>
		/// Both timer setup calls take turn time, game time and place and return Boolean, as does
		/// gameStartTimerForPlace, while gameStopTimerForPlace returns nothing.
		/// </summary>
		Boolean gameSetUpCurrentTurnTimerAndGameTimer(Int32 turnTime, Int32 gameTime, VELDETOPlace place);

		Boolean gameStartTimerForPlace(VELDETOPlace place);

		void gameStopTimerForPlace(VELDETOPlace place);

		Boolean gameIsTimerRunningForPlace(VELDETOPlace place);

		int gameCurrentTurnTimeForPlace(VELDETOPlace place);

		int gameCurrentGameTimeForPlace(VELDETOPlace place);

		// Voting

		void gameVotingMiss(LGData results);

		void gameVotingPlayerDrop(LGData results);

		void gameVotingPlaceDrop(VELDETOPlace place);

		/// <summary>
		/// Draw and surrender take an LGData of results here, but no arguments in
		/// ILGGameDistributed2.
		/// </summary>
		void gameVotingDraw(LGData results);

		void gameVotingSurrender(LGData results);

		void gameVotingRoundEnd(LGData results);

		void gameVotingEnd(LGData results);

		/// <summary>
		/// The only voting call that also carries a string subject next to its payload.
		/// </summary>
		void gameVotingCustom(LGData data, string subject);

		// Individual voting

		void gameVotingAccept();

		void gameVotingDecline();

		void gameVotingDrop();

		// Data

		void gameSaveRecoverData(LGData data);

		/// <summary>
		/// Takes no arguments, while gameSaveRecoverData above takes the LGData to keep.
		/// </summary>
		void gameLoadRecoverData();

		// Random server

		void gameRandom(Int32 size, Int32 max);

		/// <summary>
		/// gameRandom takes a size and a max, gameShuffle only a size; rootRandom and rootShuffle
		/// in ILGGameDistributed1 take an LGError and a String rather than numbers.
		/// </summary>
		void gameShuffle(Int32 size);
	}

	/// <summary>
	/// Game interface with Distributed1 implementations
	/// </summary>
	public interface ILGGameDistributed1
	{
		// Linking: GameWindow <-> Game

		void rootView(ILGVGameWindow window);
		void rootCreate(ILGAdapterCommon adapter);
		void rootSleep();
		void rootDestroy(Boolean down);
		void rootShow();
		void rootHide();
		void rootHardButton();
		void rootIntention(Int32 intention);

		// Common functions

		void rootCreatorEnter(VELDETOTable t);
		void rootCreatorLeave(LGError e);
		void rootWaiterEnter(LGError error, VELDETOTable table, LGData data);
		void rootWaiterLeave(LGError error);
		void rootPlayerEnter(LGError error, VELDETOTable table, VELDETOPlace place, LGData data);
		void rootPlayerLeave(LGError error);
		void rootWatcherEnter(LGError error, VELDETOTable table, LGData data);
		void rootWatcherLeave(LGError error);

		void rootPlayerAdd(LGError error, VELDETOPlace place, Dictionary<Int32, Int32> order);
		void rootPlayerDel(LGError error, VELDETOPlace place, Dictionary<Int32, Int32> order);

		void rootWaiterAdd(VELDETOUser waiter);
		void rootWaiterDel(VELDETOUser waiter);

		void rootPlayerAddToPlace(VELDETOPlace place, Dictionary<Int32, Int32> order);
		void rootPlayerDelFromPlace(VELDETOPlace place, Dictionary<Int32, Int32> order);

		void rootWatcherAdd(VELDETOUser watcher);
		void rootWatcherDel(VELDETOUser watcher);

		// Standard distributed functions

		void rootGameOffer(LGError error);

		void rootGameAccept(LGError error, VELDETOPlace place);

		void rootGameBegin(LGError error, LGData data);

		// Standard timer functions

		void rootReceive(LGError error, LGData data);

		/// <summary>
		/// The turn-time and game-time callbacks take only the place, with no error or data.
		/// </summary>
		void rootTurnTimeIsUpForPlace(VELDETOPlace place);

		void rootGameTimeIsUpForPlace(VELDETOPlace place);

		// Standard voting functions

		void rootVotingRequestApproved(LGError error);

		/// <summary>
		/// Each group-vote callback takes an LGData except rootVotingPlaceDrop, which takes the
		/// place; rootVotingRequestApproved above takes only an error.
		/// </summary>
		void rootVotingMiss(LGData data);

		void rootVotingPlayerDrop(LGData data);

		void rootVotingPlaceDrop(VELDETOPlace place);

		void rootVotingDraw(LGData data);

		void rootVotingSurrender(LGData data);

		void rootVotingFinish(LGData data);

		void rootVotingRoundEnd(LGData data);

		// Standard individual voting functions

		void rootVotingRoundBegin();

		void rootVotingCustom(LGData data);

		void rootVotingAccept(LGError error, VELDETOPlace place);

		void rootVotingDecline(LGError error, VELDETOPlace place);

		/// <summary>
		/// Receives a bare Int32 result rather than an LGError or LGData.
		/// </summary>
		void rootVotingClose(Int32 result);

		void rootVotingDrop(LGError error);

		// Standard application functions

		void rootSaveRecoverData(LGError error, Int32 sid);

		void rootLoadRecoverData(LGError error, LGData data);

		void rootRandom(LGError error, String data);

		void rootShuffle(LGError error, String data);

		// Services

		void rootTop(LGError error, LGData top);

		void rootGameEnd(LGData data);

		void rootError(LGError error);
	}

	/// <summary>
	/// Game interface with Distributed2 implementations
	/// </summary>
	public interface ILGGameDistributed2
	{
		// Game

		String gameHandle();
		Int32 roomId();
		Int32 gameId();
		Int32 gameTable();
		Int32 gameBet();
		Int32 gameFee();
		Boolean isGameRun();
		Boolean isRoundRun();

		void gameApplyConvention(VELDETOGameConvention convention);

		void gamePlayerEnterToPlace();
		void gamePlayerEnterToPlace(Int32 pid);
		void gameWatcherEnter();

		void gameAccept();

		// Messaging

		void gameSend(LGData data, VELDETOUser u);

		/// <summary>
		/// From gameSend through gameShuffle this repeats ILGAdapterStandardDistributed, apart from
		/// the parameterless draw and surrender calls and the added gameSend* message calls; it has
		/// no isTheLatestServer.
		/// </summary>
		void gameSendAll(LGData data);

		// Timer

		Boolean gameSetUpTurnTimerAndGameTimer(Int32 turnTime, Int32 gameTime, VELDETOPlace place);

		Boolean gameSetUpCurrentTurnTimerAndGameTimer(Int32 turnTime, Int32 gameTime, VELDETOPlace place);

		Boolean gameStartTimerForPlace(VELDETOPlace place);

		void gameStopTimerForPlace(VELDETOPlace place);

		Boolean gameIsTimerRunningForPlace(VELDETOPlace place);

		int gameCurrentTurnTimeForPlace(VELDETOPlace place);

		int gameCurrentGameTimeForPlace(VELDETOPlace place);

		// Voting

		void gameVotingMiss(LGData results);

		void gameVotingPlayerDrop(LGData results);

		void gameVotingPlaceDrop(VELDETOPlace place);

		void gameVotingDraw();

		void gameVotingSurrender();

		void gameVotingRoundEnd(LGData results);

		void gameVotingEnd(LGData results);

		void gameVotingCustom(LGData data, string subject);

		// Individual voting

		void gameVotingAccept();

		void gameVotingDecline();

		void gameVotingDrop();

		// Messages

		void gameSendMiss(Int32 pid);

		/// <summary>
		/// The gameSend* messages either name a place by Int32 pid (miss, player drop, place drop)
		/// or take no argument, and none of them appears in ILGAdapterStandardDistributed.
		/// </summary>
		void gameSendPlayerDrop(Int32 pid);

		void gameSendPlaceDrop(Int32 pid);

		void gameSendDraw();

		void gameSendSurrender();

		void gameSendRoundEnd();

		void gameSendGameEnd();

		// Data

		void gameSaveRecoverData(LGData data);

		void gameLoadRecoverData();

		// Random server

		void gameRandom(Int32 size, Int32 max);

		void gameShuffle(Int32 size);

		// Services

		void gameDrop();
	}
} // namespace SELSALIO.Game
