/*
 * Connects a root adapter (m_root), which sends table and game events in, with a game's model,
 * view and convention objects. Each root* entry point records this client's seat and join state,
 * lets subclass hooks parse the table data, calls the matching on* hook and then forwards the
 * event to m_model unless an error was passed. Outgoing game* requests go to m_root only when one
 * is attached; the getters return 0 or an empty string without it. The order matters: rootView
 * must supply the window, and m_model and m_view must be assigned before onCreate links them.
 * Enter events also need a convention from onParseTableData or gameApplyConvention and a context
 * from onContextReceive.
 */
using System;
using System.Collections.Generic;
using SELSALIO.Common;
using SELSALIO.Game.Common;
using SELSALIO.Game.Common.Context;
using SELSALIO.Game.Common.Convention;
using SELSALIO.Game.Common.Place;
using SELSALIO.Game.Common.Result;
using SELSALIO.Models;

namespace SELSALIO.Game
{
    /// <summary>
    /// Abstract base for one game. Subclasses provide the model and view and override the parsing
    /// and event hooks; this class keeps the order of calls and the join state.
    /// </summary>
    [Serializable]
	public abstract class LGAGame : LGObject
	{
        /// <summary>
        /// Codes stored in m_joinType: 1 after rootPlayerEnter, 2 after rootWatcherEnter, and 0 for
        /// a waiter or after a successful leave.
        /// </summary>
        private static int playerType = 1;
        private static int watcherType = 2;

        /// <summary>
        /// Set from the session id on each enter as waiter, player or watcher, and reset to 0 by
        /// rootCreate.
        /// </summary>
        public int m_myId;
        /// <summary>
        /// Place id while seated as a player; 0 as waiter or watcher and after leaving.
        /// </summary>
        public int m_myPlace;
        /// <summary>
        /// True from rootWaiterEnter until a leave that carries no error.
        /// </summary>
        public bool m_waiter;
        public int m_joinType;

        /// <summary>
        /// Receives every forwarded root event. onCreate points it at this adapter and at m_view,
        /// so both must be assigned by then.
        /// </summary>
        protected VELDETOGame m_model;
        protected ILGVGame m_view;

        /// <summary>
        /// Set by onParseTableData or gameApplyConvention. The enter methods call saveConditions on
        /// it, so it must be non-null when they run.
        /// </summary>
        protected VELDETOGameConvention m_convention;
        protected ILGVGameConvention m_conventionView;

        /// <summary>
        /// Null when no root is attached. Every outgoing call checks it, and rootSleep and
        /// rootDestroy clear it.
        /// </summary>
        protected ILGAdapterCommon m_root;
        /// <summary>
        /// Set only through rootView. rootDestroy clears it unless it is called with down set.
        /// </summary>
        private ILGVGameWindow m_window;

        /// <summary>
        /// Both options are set to true in onCreate.
        /// </summary>
        public bool m_option1;
        public bool m_option2;

        public LGAGame() : base()
        {
            m_root = null;
            m_window = null;

            m_model = null;
            m_view = null;

            m_convention = null;
            m_conventionView = null;

            m_myId = 0;
            m_myPlace = 0;
            m_waiter = false;
            m_joinType = 0;

            m_option1 = false;
            m_option2 = false;
        }

        /// <summary>
        /// Read-only access to the window given to rootView. startReplace, finishReplace and
        /// goToBetterTable use it without a null check.
        /// </summary>
        public ILGVGameWindow window
        {
            get
            {
                return m_window;
            }
        }
        
        /// <summary>
        /// If the base create fails, this returns false before any wiring. Otherwise it links the
        /// model and view to this adapter and to each other, which dereferences both.
        /// </summary>
        protected override bool onCreate()
        {
            if (!base.onCreate()) {
                return false;
            }

            m_option1 = true;
            m_option2 = true;

            m_model.m_adapterHelper = this;
            m_view.m_adapterHelper = this;

            m_view.m_model = m_model;
            m_model.m_view = m_view;
            return true;
        }

        /// <summary>
        /// The model is destroyed before the convention view and the game view. The view's
        /// GameObject is destroyed immediately, so the view must be an EVRONIAObject.
        /// </summary>
        protected override void onDestroy()
        {
            if (m_model != null)
            {
                m_model.destroy();
                m_model = null;
            }

            if (m_conventionView != null)  {
                // The convention view is hidden before it is destroyed, matching the teardown in
                // onLeaveAsCreator.
                m_conventionView.hide();

                m_conventionView.destroy();
                m_conventionView = null;
            }

            if (m_view != null)
            {
                m_view.destroy();
                UnityEngine.Object.DestroyImmediate((m_view as EVRONIAObject).gameObject);
                m_view = null;
            }

            // Base teardown runs last, after the model and both views have been released.
            base.onDestroy();
        }

        public void gameLoaded() {
            if (m_root != null) {
                m_root.gameLoaded();
            }
        }

        public void startReplace() {
            // Shows the window's front image while the table is being replaced; finishReplace
            // hides it again.
            window.SetActiveFrontImage(true);
        }

        public void finishReplace() {
            // Closes the modal wait and removes the front image shown by startReplace.
            LGApplication.app().modalmanager().modalWaitHide(true);
            window.SetActiveFrontImage(false);
        }

        public void goToBetterTable() {
            logMsg("<color=green><b>goToBetterTable</b></color>");
            // Sends the current convention's saved conditions to the window, so m_convention must
            // be set.
            window.goToBetterTable(m_convention.saveConditions());
        }

        /// <summary>
        /// With a view present, the view handles the exit; with no view, the navigator goes back a
        /// scene.
        /// </summary>
        protected virtual void onHardButton() {
            logMsg("<color=green><b>onHardButton</b></color>");

            if (m_view != null)
            {
                m_view.exit();
            }
            else {
                LGApplication.app().navigator().sceneBack(false);
            }
        }

        protected virtual void onParseTableData(LGData data) {
            logMsg("<color=green><b>onParseTableData</b></color> "+data.toPrettyString());
            // With no "convention" node, m_convention keeps whatever value it already had.
            if (data.node("convention") == null) {
                return;
            }

            m_convention = onConventionReceive(data.node("convention"));
        }

        /// <summary>
        /// Hook called only after the model has entered successfully, at the end of each enter
        /// method.
        /// </summary>
        protected virtual void onAnalyseTableData(LGData data) {
            logMsg("<color=green><b>onAnalyseTableData</b></color> " + data.toPrettyString());
        }

        #region callback

        /// <summary>
        /// Maps the root's intention code for rootIntention: 1 becomes 3, and any other value, for
        /// example 0 or 5, becomes 2.
        /// </summary>
        protected virtual int onIntention(int intention) {
            if (intention == 1) {
                return 3;
            }
            return 2;
        }

        /// <summary>
        /// The default returns null. Subclasses must return a convention here, because the enter
        /// methods call saveConditions on the result.
        /// </summary>
        protected virtual VELDETOGameConvention onConventionReceive(LGData data) {
            return null;
        }

        /// <summary>
        /// The default returns null. The enter methods assign context.m_table right away, so a
        /// subclass must return a context.
        /// </summary>
        protected virtual VELDETOGameContext onContextReceive(LGData data) {
            return null;
        }

        protected virtual void onEnterAsCreator(LGError error, VELDETOTable table, LGData data) {
            // Loads the convention view through the window cast to EVRONIAGameWindow and binds it
            // to this adapter.
            m_conventionView = (window as EVRONIAGameWindow).LoadGameConvention();
            m_conventionView.create(this);
        }

        /// <summary>
        /// An error for which isError() is true keeps the convention view open and shows the
        /// convention again. A null error, or one that is not isError(), hides and destroys the
        /// view.
        /// </summary>
        protected virtual void onLeaveAsCreator(LGError error) {
            if (error != null) {
                if (error.isError()) {
                    m_conventionView.showConvention();
                }
                else {
                    m_conventionView.hide();
                    m_conventionView.destroy();
                    m_conventionView = null;
                }
            }
            else {
                m_conventionView.hide();
                m_conventionView.destroy();
                m_conventionView = null;
           }
        }

        /// <summary>
        /// Empty hooks for subclasses. Each root method calls its hook before the model step, so a
        /// hook also sees errors that make the root method skip the model.
        /// </summary>
        protected virtual void onEnterAsWaiter(LGError error, VELDETOTable table, LGData data) {

        }

        protected virtual void onLeaveAsWaiter(LGError error) {
        }

        protected virtual void onEnterAsPlayer(LGError error, VELDETOTable table, LGData data) {
        }

        protected virtual void onLeaveAsPlayer(LGError error) {
        }

        protected virtual void onEnterAsWatcher(LGError error, VELDETOTable table, LGData data) {
        }

        protected virtual void onLeaveAsWatcher(LGError error) {
        }

        protected virtual void onWaiterEnter(LGError error, VELDETOUser user) {
        }

        protected virtual void onWaiterLeave(LGError error, VELDETOUser user) {
        }

        protected virtual void onPlayerEnter(LGError error, VELDETOUser user, VELDETOPlace place) {
        }

        protected virtual void onPlayerLeave(LGError error, VELDETOUser user, VELDETOPlace place) {
        }

        protected virtual void onWatcherEnter(LGError error, VELDETOUser user) {
        }

        protected virtual void onWatcherLeave(LGError error, VELDETOUser user) {
        }

        protected virtual void onGameBeginOffer(LGError error) {
        }

        protected virtual void onGameBeginVote(LGError error, VELDETOPlace place, bool vote)
        {
        }

        protected virtual void onGameBegin(LGError error, LGData data) {
        }

        protected virtual void onGameEnd(LGError error, LGData data) {
        }

        /// <summary>
        /// Builds the game result sorted by cash, highest first. Each child node's "result.cash" is
        /// copied into cashes, and a bubble sort swaps cashes and node indices together. Example
        /// with three nodes holding cash 10, 30 and 20: the first pass gives [30,10,20] with places
        /// [1,0,2], then [30,20,10] with places [1,2,0]. The second pass makes no swap, so users
        /// are added in node order 1, 2, 0. Because the comparison is strict, equal cashes keep
        /// their node order.
        /// </summary>
        protected virtual VELDETOGameResult onGameResultReceive(LGData data) {
            VELDETOGameResult result = new VELDETOGameResult();

            int[] cashes = new int[6];
            // places starts as the identity, so after sorting places[i] is the index of the node
            // with the i-th highest cash.
            int[] places = { 0, 1, 2, 3, 4, 5 };

            int i;
            for (i = 0; i < data.nodeCount(); ++i)
            {
                LGData place_result = data.node(i);
                cashes[i] = place_result.attrInt("result.cash");
            }

            int t;
            // Unused slots keep a cash of 0, so only the nodeCount filled slots are sorted: a negative
            // cash would otherwise sort below them and its index fall outside the first nodeCount.
            for (int j = 0; j < data.nodeCount() - 1; j++)    //count of compares
            {
                for (int k = 0; k < data.nodeCount() - 1 - j; k++)  //each compares 
                {
                    if (cashes[k] < cashes[k + 1])
                    {
                        t = cashes[k];
                        cashes[k] = cashes[k + 1];
                        cashes[k + 1] = t;

                        t = places[k];
                        places[k] = places[k + 1];
                        places[k + 1] = t;
                    }
                }
            }

            for (i = 0; i < data.nodeCount(); ++i)
            {
                // The index is a child node position, not a seat id.
                LGData place_result = data.node(places[i]);

                VELDETOUser user = VELDETOUser.lgUser(place_result.attrInt("id"));
                LGData score = place_result.node("result");

                int cash = score.attrInt("cash");
                double rate_before = score.attrDouble("rate_before");
                double rate_after = score.attrDouble("rate_after");

                result.add(user, cash, rate_after, rate_before, score.attrStr("result"), score.attrStr("reason"));
            }

            return result;
        }

        protected virtual void onRoundBeginOffer(LGError error) {
        }

        protected virtual void onRoundBeginVote(LGError error, VELDETOPlace place, bool vote) {
        }

        protected virtual void onRoundBegin(LGError error, LGData data) {
        }

        protected virtual void onRoundEnd(LGError error, LGData data) {
        }

        /// <summary>
        /// The default is an empty round result with no parsing.
        /// </summary>
        protected virtual VELDETOGameRoundResult onRoundResultReceive(LGData data) {
            return new VELDETOGameRoundResult();
        }

        #endregion
        #region root

        /// <summary>
        /// Must be called before any method that uses window or m_window.
        /// </summary>
        public void rootView(ILGVGameWindow window) {
            m_window = window;
        }

        /// <summary>
        /// Tears down like rootDestroy, but keeps m_window and does not navigate back.
        /// </summary>
        public void rootSleep() {
            logMsg("<color=green><b>rootSleep</b></color> "+m_window );

            destroy();

            m_root = null;

            eventUnsignAll();
            eventUnscheduleAll();
        }

        public void rootShow() {
            if (m_view != null) {
                m_view.showGame();
            }
        }

        public void rootHide() {
            if (m_view != null) {
                m_view.hideGame();
            }
        }

        public void rootHardButton() {
            onHardButton();
        }

        /// <summary>
        /// Clears identity and convention from any earlier table before create() runs onCreate.
        /// </summary>
        public void rootCreate(ILGAdapterCommon adapter) {
            m_root = adapter;

            m_myId = 0;
            m_myPlace = 0;
            m_convention = null;

            create();
        }

        /// <summary>
        /// With down true, the method returns after teardown and keeps the m_window reference.
        /// Otherwise the window goes back and the reference is dropped.
        /// </summary>
        public void rootDestroy(bool down) {
            logMsg("<color=green><b>rootDestroy</b></color> " + down + " "+m_window);

            destroy();

            m_root = null;

            eventUnsignAll();
            eventUnscheduleAll();

            if (down) {
                return;
            }

            if (m_window != null) {
                m_window.goBack();
            }

            m_window = null;
        }

        public void rootIntention(int intention) {
            if (m_root != null) {
                // The root receives the remapped code from onIntention, not the raw value.
                m_root.gameIntention(onIntention(intention));
            }
        }

        /// <summary>
        /// If the table already has convention XML, the convention view is created hidden and the
        /// parsed convention is applied at once. Otherwise the lobby toolbar and backload are
        /// hidden, onEnterAsCreator opens the convention view and the model enters creator mode.
        /// </summary>
        public void rootCreatorEnter(VELDETOTable t)
        {
            if (t.m_convention.m_xml != null) {
                m_conventionView = (window as EVRONIAGameWindow).LoadGameConvention();
                m_conventionView.create(this);
                m_conventionView.hide();

                gameApplyConvention(onConventionReceive(t.m_convention.m_xml));
            }
            else
            {
                m_window.SetActiveToolbarLobby(false);
                m_window.SetActiveBackload(false);
                onEnterAsCreator(null, t, null);
                m_model.enterAsCreator(null);
            }
        }

        /// <summary>
        /// The hook and the model's leaveAsCreator run for both outcomes; a non-null error only
        /// adds a log line.
        /// </summary>
        public void rootCreatorLeave(LGError e) {
            onLeaveAsCreator(e);
            m_model.leaveAsCreator();

            if (e != null) {
                logMsg("rootCreatorLeave Root declined convention!");
                return;
            }
        }

        /// <summary>
        /// Order: set the identity, parse the table data, which may replace m_convention, build the
        /// context, publish the filter, give the model the convention and table, hide the backload,
        /// then call the hook. An error stops after the hook, so the model never enters.
        /// </summary>
        public void rootWaiterEnter(LGError error, VELDETOTable table, LGData data) {
            m_myId = LGApplication.app().session().id();
            m_myPlace = 0;
            m_waiter = true;
            m_joinType = 0;
            
            onParseTableData(data);

            VELDETOGameContext context = onContextReceive(data);
            context.m_table = table;

            // g_currentFilter is static, so it holds the conditions of the latest table entered by
            // any instance.
            VELDETOGameConvention.g_currentFilter = m_convention.saveConditions();

            m_model.m_convention = m_convention;
            m_model.m_convention.m_table = table;

            m_window.SetActiveBackload(false);
            onEnterAsWaiter(error, table, data);

            if (error != null) {
                return;
            }

            m_model.enterAsWaiter(context);
            onAnalyseTableData(data);
        }

        /// <summary>
        /// On error the model stays in waiter mode and m_waiter stays true.
        /// </summary>
        public void rootWaiterLeave(LGError error) {
            onLeaveAsWaiter(error);
            if (error != null) {
                return;
            }

            m_model.leaveAsWaiter();
            LGApplication.app().modalmanager().modalWaitHide(true);
            if (error == null) {
                m_waiter = false;
            }
        }

        /// <summary>
        /// Same order as rootWaiterEnter, but it records the place id and join type 1. It is
        /// virtual, so subclasses can extend it.
        /// </summary>
        public virtual void rootPlayerEnter(LGError error, VELDETOTable table, VELDETOPlace place, LGData data)
        {
            logMsg("<color=green><b>rootPlayerEnter</b></color> table = " + table.m_id + " place = " + place.m_id + " data = " + data.toPrettyString());

            m_myId = LGApplication.app().session().id();
            m_myPlace = place.m_id;
            m_waiter = false;
            m_joinType = LGAGame.playerType;

            onParseTableData(data);

            VELDETOGameContext context = onContextReceive(data);
            context.m_table = table;

            VELDETOGameConvention.g_currentFilter = m_convention.saveConditions();

            m_model.m_convention = m_convention;
            m_model.m_convention.m_table = table;

            m_window.SetActiveBackload(false);
            onEnterAsPlayer(error, table, data);

            if (error != null) {
                return;
            }

            m_model.enterAsPlayer(context);
            onAnalyseTableData(data);
        }

        /// <summary>
        /// After a successful leave, the waiter flag, join type and place return to their idle
        /// values; m_model may be null here.
        /// </summary>
        public virtual void rootPlayerLeave(LGError error) {
            onLeaveAsPlayer(error);
            if (error != null) {
                return;
            }
 
            if (m_model != null) {
                m_model.leaveAsPlayer();
            }

            LGApplication.app().modalmanager().modalWaitHide(true);

            if (error == null) {
                m_waiter = false;
                m_joinType = 0;
                m_myPlace = 0;
            }
        }

        /// <summary>
        /// Same order as rootPlayerEnter, with place 0 and join type 2.
        /// </summary>
        public void rootWatcherEnter(LGError error, VELDETOTable table, LGData data) {
            m_myId = LGApplication.app().session().id();
            m_myPlace = 0;
            m_waiter = false;
            m_joinType = LGAGame.watcherType;

            onParseTableData(data);

            VELDETOGameContext context = onContextReceive(data);
            context.m_table = table;

            VELDETOGameConvention.g_currentFilter = m_convention.saveConditions();

            m_model.m_convention = m_convention;
            m_model.m_convention.m_table = table;

            m_window.SetActiveBackload(false);
            onEnterAsWatcher(error, table, data);

            if (error != null) {
                return;
            }

            m_model.enterAsWatcher(context);
            onAnalyseTableData(data);
        }

        public void rootWatcherLeave(LGError error) {
            onLeaveAsWatcher(error);
            if (error != null) {
                return;
            }

            if (m_model != null) {
                m_model.leaveAsWatcher();
            }

            LGApplication.app().modalmanager().modalWaitHide(true);
            if (error == null) {
                m_waiter = false;
                m_joinType = 0;
                m_myPlace = 0;
            }
        }

        /// <summary>
        /// The error-carrying add and remove methods and the ...ToPlace and ...FromPlace methods
        /// share doPlayerAdd and doPlayerDel; the latter two pass a null error.
        /// </summary>
        public void rootPlayerAdd(LGError error, VELDETOPlace place, Dictionary<int, int> order)
        {
            doPlayerAdd(error, place, order);     
        }

        public void rootPlayerDel(LGError error, VELDETOPlace place, Dictionary<int, int> order)
        {
            doPlayerDel(error, place, order);         
        }

        /// <summary>
        /// The seat order is applied first, even when an error follows. The model then seats a new
        /// VELDETOGameUser built from the place's user id at the model place with the same id.
        /// </summary>
        private void doPlayerAdd(LGError error, VELDETOPlace place, Dictionary<int, int> order) {
            if (order != null) {
                m_model.placeOrder(order);
            }

            onPlayerEnter(error, place.m_user, place);
            if (error != null) {
                return;
            }

            VELDETOGamePlace gamePlace = m_model.placeById(place.m_id);
            VELDETOGameUser gameUser = new VELDETOGameUser(place.m_user.m_id);

            m_model.playerEnter(gameUser, gamePlace);
        }

        /// <summary>
        /// The leaving user is taken from the model's place, not from the argument. A new seat
        /// order is applied only after a successful leave, the opposite order to doPlayerAdd.
        /// </summary>
        private void doPlayerDel(LGError error, VELDETOPlace place, Dictionary<int, int> order) {
            onPlayerLeave(error, place.m_user, place);
            if (error != null) {
                return;
            }

            VELDETOGamePlace gamePlace = m_model.placeById(place.m_id);
            VELDETOGameUser gameUser = gamePlace.m_user;

            m_model.playerLeave(gameUser, gamePlace);

            if (order != null) {
                m_model.placeOrder(order);
            }
        }

        public void rootWaiterAdd(VELDETOUser waiter) {
            onWaiterEnter(null, waiter);
        }

        public void rootWaiterDel(VELDETOUser waiter) {
            onWaiterLeave(null, waiter);
        }

        public void rootPlayerAddToPlace(VELDETOPlace place, Dictionary<int, int> order) {
            doPlayerAdd(null, place, order);
        }

        public void rootPlayerDelFromPlace(VELDETOPlace place, Dictionary<int, int> order) {
            doPlayerDel(null, place, order);
        }

        public void rootWatcherAdd(VELDETOUser watcher) {
            onWatcherEnter(null, watcher);
        }

        public void rootWatcherDel(VELDETOUser watcher) {
            onWatcherLeave(null, watcher);
        }

        public void rootGameMessage(string message, string title, float delay = 0.0f) {
            // Hides the backload before the model shows the message; delay defaults to 0.
            m_window.SetActiveBackload(false);
            m_model.gameMessage(message, title, delay);
        }

        public virtual void rootGameOffer(LGError error) {
            onGameBeginOffer(error);
            if (error != null) {
                return;
            }

            m_model.gameBeginOffer();
        }

        /// <summary>
        /// An error returns before the hook, whereas rootRoundAccept calls its hook first.
        /// </summary>
        public void rootGameAccept(LGError error, VELDETOPlace place) {
            if (error != null) {
                return;
            }

            onGameBeginVote(error, place, true);

            VELDETOGamePlace gamePlace = m_model.placeById(place.m_id);
            m_model.gameBeginVote(gamePlace, (error == null));
        }

        public virtual void rootGameBegin(LGError error, LGData data) {
            onGameBegin(error, data);

            // The model is always told whether the game began, with true only when error is null.
            m_model.gameBegin((error == null));
        }

        /// <summary>
        /// Order: hook, result parsing through onGameResultReceive, model update, then a "game_end"
        /// tracker event.
        /// </summary>
        public void rootGameEnd(LGData data) {
            onGameEnd(null, data);

            VELDETOGameResult result = this.onGameResultReceive(data);
            m_model.gameEnd(result);

            LGApplication.app().tracker().trackEvent("game", "game_end", "", 0);
        }

        public void rootRoundOffer() {
            onRoundBeginOffer(null);
            m_model.roundBeginOffer();
        }

        /// <summary>
        /// Accept and decline differ only in the vote flag given to the hook and the model.
        /// </summary>
        public void rootRoundAccept(LGError error, VELDETOPlace place)
        {
            onRoundBeginVote(error, place, true);
            if (error != null)
            {
                return;
            }

            VELDETOGamePlace gamePlace = m_model.placeById(place.m_id);
            m_model.roundBeginVote(gamePlace, true);
        }

        public void rootRoundDecline(LGError error, VELDETOPlace place) {
            onRoundBeginVote(error, place, false);
            if (error != null) {
                return;
            }

            VELDETOGamePlace gamePlace = m_model.placeById(place.m_id);
            m_model.roundBeginVote(gamePlace, false);
        }

        public void rootRoundBegin(LGError error, LGData data) {
            logMsg("<color=green><b>rootRoundBegin</b></color>");

            onRoundBegin(error, data);
            m_model.roundBegin((error == null));
        }

        public void rootRoundEnd(LGData data) {
            onRoundEnd(null, data);

            VELDETOGameRoundResult result = onRoundResultReceive(data);
            m_model.roundEnd(result);
        }

        public void rootTop(LGError error, LGData top) {
        }

        /// <summary>
        /// Only logs the error id; a null error is ignored.
        /// </summary>
        public void rootError(LGError error) {
            if (error == null) {
                return;
            }

            logMsg("<color=red><b>rootError</b></color> with error - "+error.m_id);
        }

        #endregion
        #region ILGAdapterPrivate API

        /// <summary>
        /// The default asks the root and returns false when none is attached; onIsRoundRun does the
        /// same.
        /// </summary>
        protected virtual bool onIsGameRun() {
            return m_root != null ? m_root.isGameRun() : false;
        }

        protected virtual bool onIsRoundRun() {
            return m_root != null ? m_root.isRoundRun() : false;
        }

        #endregion
        #region ILGAdapterCommon API
        
        /// <summary>
        /// Returns an empty string without a root; the integer getters below return 0 in that case.
        /// </summary>
        public string gameHandle()
        {
            if (m_root != null)
            {
                return m_root.handle();
            }

            return "";
        }

        public int roomId() {
            if (m_root != null) {
                return m_root.roomId();
            }

            return 0;
        }

        public int gameId() {
            if (m_root != null) {
                return m_root.gameId();
            }

            return 0;
        }

        public int gameTable() {
            if (m_root != null) {
                return m_root.tableId();
            }

            return 0;
        }

        public int gameBet() {
            if (m_root != null) {
                return m_root.gameBet();
            }

            return 0;
        }

        public int gameFee() {
            if (m_root != null) {
                return m_root.gameFee();
            }

            return 0;
        }

        public bool isGameRun() {
            return onIsGameRun();
        }

        public bool isRoundRun() {
            return onIsRoundRun();
        }

        public void gamePlayerEnterToPlace() {
            if (m_root != null) {
                m_root.gamePlayerEnterToPlace();
            }
        }

        public void gamePlayerEnterToPlace(int pid) {
            if (m_root != null) {
                m_root.gamePlayerEnterToPlace(pid);
            }
        }

        public void gameWatcherEnter() {
            if (m_root != null) {
                m_root.gameWatcherEnter();
            }
        }

        /// <summary>
        /// Hides the convention panel and shows the backload, which the next enter method hides
        /// again. It then stores the convention, serializes it with saveConvention(false), stores
        /// that serialized form and, if a root is attached, sends it.
        /// </summary>
        public void gameApplyConvention(VELDETOGameConvention convention) {
            m_window.SetActiveConvention(false);
            m_window.SetActiveBackload(true);

            m_convention = convention;
            LGData conditions = m_convention.saveConvention(false);
            m_convention.storeConvention(conditions);
            if (m_root != null) {
                m_root.gameApplyConvention(conditions);
            }
        }

        public void gameDrop() {
            if (m_root != null) {
                m_root.gameDrop();
            }
        }

        /// <summary>
        /// No-op actions that subclasses override to send the moves of their own game.
        /// </summary>
        public virtual void gameAccept() {
        }

        public virtual void gameSurrender() {
        }

        public virtual void gameDraw() {
        }

        public virtual void gameRoundAccept() {
        }

        public virtual void gameRoundDecline() {
        }

        public virtual void gameVotingAccept()
        {
        }

        public virtual void gameVotingDecline()
        {
        }
        #endregion
    }
}
