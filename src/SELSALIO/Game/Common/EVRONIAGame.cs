/*
 * Base table view for a game. It builds the table window from prefab tables keyed by seat count,
 * places a seat view for every model place so that the local player's seat comes first, and turns
 * game events into calls to overridable hooks. Along the way it opens and closes the game modals:
 * menu, message, begin and round votes, results, draw, surrender and exit. The methods share
 * state: the model, the m_places and m_players seat maps, m_canPerformActions (which gates the
 * voting modals, the exit path and the toolbar), and the m_offerer and m_endFlag flags, which
 * carry a draw offer and a finished game's result into later calls. Setup runs in order: onAwake
 * fills the prefab tables, onStart reads the draw and surrender options, then enterAsWaiter,
 * enterAsPlayer or enterAsWatcher builds the window, seats, navbar and chat, and destroy tears it
 * all down. Pointer input is scaled and passed on to each object in m_activeObjects.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Common.Modal;
using SELSALIO.Config;
using SELSALIO.Game.Common.Context;
using SELSALIO.Game.Common.Modal;
using SELSALIO.Game.Common.Place;
using SELSALIO.Game.Common.Result;
using SELSALIO.Models;
using SELSALIO.Modules.Chat;
using SELSALIO.Modules.Modal;
using SELSALIO.Views.UI;

namespace SELSALIO.Game.Common
{
    /// <summary>
    /// Subclasses add game rules by overriding the protected on* hooks. Each public method of the
    /// matching name calls its hook, and some do shared UI work before or after the call.
    /// </summary>
    public class EVRONIAGame:
        EVRONIAActiveObject,
        ILGVGame
    {
        // Base

        public LGAGame m_adapterHelper { get; set; }
        /// <summary>
        /// Writes go through onSetModel so a subclass can react to a new model. Reads return
        /// _m_model directly, and the class uses both names for the same value.
        /// </summary>
        public VELDETOGame m_model
        {
            get =>
                _m_model;
            set =>
                onSetModel(value);
        }

        /// <summary>
        /// An override has to store the model in _m_model, or call this base, or the getter keeps
        /// returning the previous model.
        /// </summary>
        protected virtual void onSetModel(VELDETOGame model)
        {
            _m_model = model;
        }

        /// <summary>
        /// Window prefabs for enterAsWaiter and enterAsWatcher. onAwake takes the second '_'
        /// segment of each name as the key, so a name such as "Table_4" is required. A name with no
        /// '_' throws an index error, and two names giving the same key throw on Dictionary.Add.
        /// </summary>
        [SerializeField]
        protected EVRONIAObject[]            placeWPrefabs;
        /// <summary>
        /// Window prefabs for enterAsPlayer, with the same naming rule and key as placeWPrefabs.
        /// </summary>
        [SerializeField]
        protected EVRONIAObject[]            placePPrefabs;
        /// <summary>
        /// Seat view prefabs. The key built from each name must match the context of a "PlaceN"
        /// template, or placesCreate cannot find a view for that seat.
        /// </summary>
        [SerializeField]
        protected EVRONIAObject[]            placeViewPrefabs;

        /// <summary>
        /// Prefabs handed to modalCreate. Only modalGameMessagePrefab is null-checked before use,
        /// and when it is null, modalGameMessage shows nothing.
        /// </summary>
        [SerializeField]
        protected EVRONIAObject              modalGameMenuPrefab;
        [SerializeField]
        protected EVRONIAObject              modalGameMessagePrefab;
        [SerializeField]
        protected EVRONIAObject              modalGameVoteBeginPrefab;
        [SerializeField]
        protected EVRONIAObject              modalGameResultPrefab;
        [SerializeField]
        protected EVRONIAObject              modalGameVoteRoundPrefab;
        [SerializeField]
        protected EVRONIAObject              modalGameRoundResultPrefab;
        [SerializeField]
        protected EVRONIAObject              modalGameVoteSurrenderPrefab;
        [SerializeField]
        protected EVRONIAObject              modalGameVoteDrawPrefab;
        [SerializeField]
        protected EVRONIAObject              modalGameVoteDrawAcceptPrefab;
        [SerializeField]
        protected EVRONIAObject              modalGameVoteExitPrefab;

        [SerializeField]
        protected EVRONIAObject              gameChatButtonPrefab;
        /// <summary>
        /// Chat modal prefab. When it is null, onChatCreate builds no chat, and chatPanel() finds
        /// the open chat modal by this prefab.
        /// </summary>
        [SerializeField]
        protected EVRONIAObject              gameChatModalPrefab;
        /// <summary>
        /// When true, the chat panel opens as soon as chat is created and again in showGame. The
        /// menu openers then allow one modal to be open already instead of none.
        /// </summary>
        [SerializeField]
        protected bool                   isChatPanel             = false;

        /// <summary>
        /// Direction codes passed to onSwipe. The base onSwipe ignores them and returns false.
        /// </summary>
        public const int                 EVRONIASwipeDown            = 1;
        public const int                 EVRONIASwipeUp              = 2;
        public const int                 EVRONIASwipeLeft            = 3;
        public const int                 EVRONIASwipeRight           = 4;

        /// <summary>
        /// Window prefab per seat count, built in onAwake. enterAsWaiter and enterAsWatcher look up
        /// m_model.placeCount() here, or 22 for teamplay.
        /// </summary>
        protected Dictionary<int, EVRONIAObject>
                                         m_placeWPrefabs;
        protected Dictionary<int, EVRONIAObject>
                                         m_placePPrefabs;
        /// <summary>
        /// Seat view prefabs keyed by the upper-cased last '_' segment of their name. This key is
        /// matched against EVRONIATemplate.context in placesCreate.
        /// </summary>
        protected Dictionary<string, EVRONIAObject>
                                         m_placeViewPrefabs;

        /// <summary>
        /// Chat session for this table. onChatCreate reuses it if it exists, and chatDestroy closes
        /// it and sets it to null, so the next enter opens a fresh one.
        /// </summary>
        protected LGChat                 m_chat;

        public VELDETOGame                   _m_model;

        /// <summary>
        /// Instantiated table window. It stays null until an enterAs* call finds a prefab, and
        /// destroy sets it back to null. placesCreate and onChatCreate return early while it is
        /// null.
        /// </summary>
        public GameObject                m_window;
        /// <summary>
        /// Parent for addSubview and insertSubview, and the root that hitTest searches.
        /// </summary>
        public RectTransform             m_gameLayer;
        public int                       m_voting                = 0;
        /// <summary>
        /// Seats of players added through playerAdd, keyed by place id. gameEnd and the menu
        /// compare its count with the seat count to see whether the table is full. placesDestroy
        /// empties it.
        /// </summary>
        public Dictionary<int, EVRONIAGamePlace>
                                         m_players               = new Dictionary<int, EVRONIAGamePlace>();

        /// <summary>
        /// Keyed by place id (VELDETOGamePlace.m_id). It holds only seats built by placesCreate.
        /// </summary>
        protected Dictionary<int, EVRONIAGamePlace>
                                         m_places                = new Dictionary<int, EVRONIAGamePlace>();
        /// <summary>
        /// Nickname per user id, filled by onAdd and created on first use. It is passed to the
        /// result modals, and it is null if onAdd has not run.
        /// </summary>
        protected Dictionary<int, string>
                                         m_users;
        /// <summary>
        /// m_countryGeo per user id, filled by onAdd next to m_users and passed to the result
        /// modals with it.
        /// </summary>
        protected Dictionary<int, int>
                                         m_flags;
        public ArrayList                 m_fieldObjects;
        /// <summary>
        /// Receivers of forwarded touches. Each entry must be an EVRONIAGameObject, or the foreach
        /// casts throw. A handler must not add to or remove from the list during dispatch, because
        /// the ArrayList enumerator then throws.
        /// </summary>
        public ArrayList                 m_activeObjects;

        /// <summary>
        /// Set on pointer down and cleared on up or cancel, so moves from the first touch are
        /// passed on only while it is held.
        /// </summary>
        private bool                     m_isPressed;

        /// <summary>
        /// Set by gameEnd while a game result is on screen. modalGameBegin consumes it to refresh
        /// that result modal instead of opening a new vote. It is cleared when the table is not
        /// full and by gameAccept.
        /// </summary>
        protected bool                   m_endFlag;
        /// <summary>
        /// Set in modalGameBegin when a finished game's result is reused, and cleared by
        /// gameAccept.
        /// </summary>
        protected bool                   m_newFlag;
        /// <summary>
        /// True after this client calls gameVotingDraw. It decides whether the draw callbacks show
        /// or hide the wait indicator, or instead open or close the accept modal.
        /// </summary>
        private bool                     m_offerer;

        /// <summary>
        /// Sliding chat view over m_chat. It is rebuilt on each onChatCreate and stopped by
        /// chatDestroy.
        /// </summary>
        protected EVRONIASlidingSubView      m_chatSubview;


        /// <summary>
        /// Builds the three prefab lookup tables from the serialized arrays before any enter call
        /// reads them.
        /// </summary>
        protected override void onAwake()
        {
            base.onAwake();

            m_fieldObjects                                          = new ArrayList();
            m_activeObjects                                         = new ArrayList();

            m_placePPrefabs                                         = new Dictionary<int, EVRONIAObject>();
            m_placeWPrefabs                                         = new Dictionary<int, EVRONIAObject>();
            m_placeViewPrefabs                                      = new Dictionary<string, EVRONIAObject>();

            foreach(EVRONIAObject o in placeWPrefabs)
            {
                // Example: a prefab named "Game_4_x" splits into "Game", "4" and "x", so "4" goes
                // through LGCommon.stringToInt as the key.
                int playersCount                                    = LGCommon.stringToInt(o.name.Split('_')[1]);
                m_placeWPrefabs.Add(
                    playersCount,
                    o);
            }

            foreach(EVRONIAObject o in placePPrefabs)
            {
                int playerCount                                     = LGCommon.stringToInt(o.name.Split('_')[1]);
                m_placePPrefabs.Add(
                    playerCount,
                    o);
            }

            // Example: "Seat_View_round" gives the key "ROUND". placesCreate upper-cases the
            // template context before the lookup, so the match ignores case.
            foreach(EVRONIAObject o in placeViewPrefabs)
            {
                m_placeViewPrefabs.Add(
                    o.name.Split('_')[o.name.Split('_').Length -1].ToUpper(),
                    o);
            }
        }

        /// <summary>
        /// Tells the adapter the game has loaded, then caches the draw and surrender options for
        /// this game handle. turnOffer later narrows draw availability to the local player's turn.
        /// </summary>
        protected override void onStart()
        {
            base.onStart();

            m_adapterHelper.gameLoaded();

            m_drawAvailable             = LGConfig.isDrawAvailableGame(
                                              m_adapterHelper.gameHandle());
            m_surrenderAvailable        = LGConfig.isSurrenderAvailableGame(
                                              m_adapterHelper.gameHandle());
        }

        /// <summary>
        /// Shared setup after an enterAs* call has set m_window. Chat comes first because
        /// onChatCreate needs the window. spectateCheck runs last so its spectator flags reach the
        /// seats placesCreate has just built.
        /// </summary>
        public void enter()
        {
            chatCreate();

            m_grid                                                  = find<EVRONIAGrid>();

            if (m_grid != null)
            {
                m_grid.m_owner                                      = this;
                m_grid.clear();

                List<string> res                                    = m_model.m_convention.displayableFields2();

                // The list is read as label/value pairs. With an odd count the last label gets an
                // empty value: for three items, i = 0 adds (res[0], res[1]) and i = 2 adds
                // (res[2], "").
                for (int i = 0; i < res.Count; i += 2)
                {
                    m_grid.addField(
                        res[i],
                        res.Count < i + 2
                        ? ""
                        : res[i + 1]);
                }

                // The grid's parent panel is shown while no game runs, or for "pokers_texas" while
                // fewer than two players are seated. playerLeave reopens it under the same test.
                m_grid.gameObject.transform.parent.gameObject.SetActive(
                    ! m_model.isGameRun()
                        || (m_adapterHelper.gameHandle() == "pokers_texas"
                           && m_model.playerCount() < 2));
                m_grid.startButton();
            }

            m_adapterHelper.finishReplace();
            placesCreate();

            updateNavbar();

            spectateCheck();
        }

        /// <summary>
        /// Tears down in a fixed order: event subscriptions and timers, grid, seats, window, then
        /// game modals. The onDestroy hook runs last, when the table's objects are already gone.
        /// </summary>
        public void destroy()
        {
            logMsg(uniqueName() +" destroy...");

            // Resets the flag onChat raises for incoming game chat, so it does not outlast the
            // table.
            LGApplication.app().contact().m_gameMessages            = false;

            // Unsubscribing first stops chat and info events from reaching a table that is halfway
            // through teardown.
            eventUnsignAll();
            eventUnscheduleAll();

            if (m_grid != null)
            {
                m_grid.clear();
            }
            m_grid                                                  = null;

            foreach(EVRONIAGamePlace o in m_places.Values)
            {
                if (o != null)
                {
                    o.destroy();
                }
            }
            m_places.Clear();

            // EVRONIAGamePlace components sitting on the window root itself are not in m_places. They
            // are destroyed here before the window is removed.
            if (m_window != null)
            {
                EVRONIAGamePlace[] placeWs                              = m_window.GetComponents<EVRONIAGamePlace>();

                foreach(EVRONIAGamePlace o in placeWs)
                {
                    if (o != null)
                    {
                        o.destroy();
                    }
                }

                // DestroyImmediate removes the window at once rather than at the end of the frame.
                DestroyImmediate(m_window);
            }
            m_players.Clear();

            // Goes through the modal manager itself, not the local modalHideAll, which only hides
            // EVRONIAGameModal instances.
            LGApplication.app().modalmanager().modalHideAll();

            m_window                                                = null;

            onDestroy();

            logMsg(uniqueName() +" destroyed...");
        }

        /// <summary>
        /// The Unity callback does nothing here. Cleanup happens only when destroy() is called.
        /// </summary>
        void OnDestroy()
        {

        }

        protected virtual void onDestroy()
        {

        }

        protected virtual void onShowGame()
        {

        }

        protected virtual void onHideGame()
        {

        }

        /// <summary>
        /// Reopens the chat panel when isChatPanel is set, and runs spectateCheck again to refresh
        /// the action state and seat spectator flags.
        /// </summary>
        public void showGame()
        {
            if (isChatPanel)
            {
                m_chatSubview.showSubview2();
            }

            spectateCheck();
            onShowGame();
        }

        /// <summary>
        /// Clears the game chat flag when the table is hidden, the same as destroy does.
        /// </summary>
        public void hideGame()
        {
            LGApplication.app().contact().m_gameMessages            = false;

            onHideGame();
        }

        /// <summary>
        /// gameEnd and roundEnd call this before their result modal opens, so subclasses reset the
        /// field in onClear.
        /// </summary>
        public override void clear()
        {
            onClear();
        }

        protected virtual void onClear()
        {

        }

        public void optionChange()
        {
            onOptionChange();
        }

        protected virtual void onOptionChange()
        {

        }

        public void context(VELDETOGameContext context)
        {
            onContext(context);
        }

        protected virtual void onContext(VELDETOGameContext context)
        {

        }

        public void enterAsCreator()
        {
            onEnterAsCreator();
        }

        protected virtual void onEnterAsCreator()
        {

        }

        public void leaveAsCreator()
        {
            onLeaveAsCreator();
        }

        protected virtual void onLeaveAsCreator()
        {

        }

        /// <summary>
        /// Picks the window prefab by seat count. Teamplay tables use the key 22. If nothing
        /// matches and no window exists yet, it logs and returns before enter, so onEnterAsWaiter
        /// is not called.
        /// </summary>
        public void enterAsWaiter()
        {
            // Example: a four-seat table without teamplay looks up key 4.
            int branchCount                     = m_model.m_convention.m_teamplay
                                              ? 22
                                              : m_model.placeCount();

            if (m_placeWPrefabs.ContainsKey(branchCount))
            {
                GameObject obj                  = m_placeWPrefabs[branchCount].instantiate();
                obj.transform.SetParent(
                    transform,
                    false);

                m_window                        = obj;
            }

            if (m_window == null)
            {
                logMsg("Could not load game scene " + branchCount);
                return;
            }

            enter();

            onEnterAsWaiter();
        }

        protected virtual void onEnterAsWaiter()
        {

        }

        /// <summary>
        /// Only the chat is closed here. The window and seats stay until destroy.
        /// </summary>
        public void leaveAsWaiter()
        {
            chatDestroy();

            onLeaveAsWaiter();
        }

        protected virtual void onLeaveAsWaiter()
        {

        }

        /// <summary>
        /// Same as enterAsWaiter, but the window comes from the player prefab table.
        /// </summary>
        public void enterAsPlayer()
        {
            int branchCount                     = m_model.m_convention.m_teamplay
                                              ? 22
                                              : m_model.placeCount();

            if (m_placePPrefabs.ContainsKey(branchCount))
            {
                GameObject obj                  = m_placePPrefabs[branchCount].instantiate();
                obj.transform.SetParent(
                    transform,
                    false);

                m_window                        = obj;
            }

            if (m_window == null)
            {
                logMsg("Could not load game scene " + branchCount);
                return;
            }

            enter();

            onEnterAsPlayer();
        }

        protected virtual void onEnterAsPlayer()
        {

        }

        public void leaveAsPlayer()
        {
            chatDestroy();

            onLeaveAsPlayer();
        }

        protected virtual void onLeaveAsPlayer()
        {

        }

        /// <summary>
        /// Uses the same window prefab table as enterAsWaiter.
        /// </summary>
        public void enterAsWatcher()
        {
            int branchCount                     = m_model.m_convention.m_teamplay
                                              ? 22
                                              : m_model.placeCount();

            if (m_placeWPrefabs.ContainsKey(branchCount))
            {
                GameObject obj                  = m_placeWPrefabs[branchCount].instantiate();
                obj.transform.SetParent(
                    transform,
                    false);

                m_window                        = obj;
            }

            if (m_window == null)
            {
                logMsg("Could not load game scene " + branchCount);
                return;
            }

            enter();

            onEnterAsWatcher();
        }

        protected virtual void onEnterAsWatcher()
        {

        }

        public void leaveAsWatcher()
        {
            chatDestroy();

            onLeaveAsWatcher();
        }

        protected virtual void onLeaveAsWatcher()
        {

        }

        /// <summary>
        /// Forwards to the hook with no shared work.
        /// </summary>
        public void waiterEnter(VELDETOGameUser user)
        {
            onWaiterEnter(user);
        }

        protected virtual void onWaiterEnter(VELDETOGameUser user)
        {

        }

        public void waiterLeave(VELDETOGameUser user)
        {
            onWaiterLeave(user);
        }

        protected virtual void onWaiterLeave(VELDETOGameUser user)
        {

        }

        /// <summary>
        /// For "pokers_texas", the join grid is hidden as soon as a second player sits down,
        /// because a hand can then start.
        /// </summary>
        public void playerEnter(VELDETOGameUser user, VELDETOGamePlace place)
        {
            // The hook runs before the grid test, so a subclass sees the grid still open.
            onPlayerEnter(user, place);

            if (m_grid != null && m_grid.gameObject.transform.parent.gameObject.activeSelf
                && m_adapterHelper.gameHandle() == "pokers_texas"
                && m_model.playerCount() > 1)
            {
                m_grid.gameObject.transform.parent.gameObject.SetActive(false);
                m_grid.stopButton();
            }
        }

        protected virtual void onPlayerEnter(VELDETOGameUser user, VELDETOGamePlace place)
        {

        }

        /// <summary>
        /// Calls the hook, then reopens the hidden join grid under the same test enter uses.
        /// </summary>
        public void playerLeave(VELDETOGameUser user, VELDETOGamePlace place)
        {
            onPlayerLeave(user, place);

            if (m_grid != null && ! m_grid.gameObject.transform.parent.gameObject.activeSelf)
            {
                if ( ! m_model.isGameRun()
                    || (m_adapterHelper.gameHandle() == "pokers_texas"
                       && m_model.playerCount() < 2))
                {
                    m_grid.gameObject.transform.parent.gameObject.SetActive(true);
                    m_grid.startButton();
                }
            }
        }

        protected virtual void onPlayerLeave(VELDETOGameUser user, VELDETOGamePlace place)
        {

        }

        public void watcherEnter(VELDETOGameUser user)
        {
            onWatcherEnter(user);
        }

        protected virtual void onWatcherEnter(VELDETOGameUser user)
        {

        }

        public void watcherLeave(VELDETOGameUser user)
        {
            onWatcherLeave(user);
        }

        protected virtual void onWatcherLeave(VELDETOGameUser user)
        {

        }

        /// <summary>
        /// The dictionary indexer throws KeyNotFoundException for an id that placesCreate did not
        /// register.
        /// </summary>
        public virtual ILGVGamePlace place(int pid)
        {
            return m_places[pid];
        }

        /// <summary>
        /// Returns the first seat whose isMyPlace() is true. The result is null when no seat
        /// matches, or when that seat does not implement ILGVGamePlaceMy.
        /// </summary>
        public virtual ILGVGamePlaceMy placeMy()
        {
            foreach(var v in m_places.Values)
            {
                if ( v.isMyPlace())
                {
                    return v as ILGVGamePlaceMy;
                }
            }
            return null;
        }

        /// <summary>
        /// Rebuilds every seat so the layout follows the new order. placesDestroy also empties
        /// m_players, and nothing here fills it again. The order map goes only to the hook.
        /// </summary>
        public void placeOrder(Dictionary<int, int> order)
        {
            placesDestroy();
            placesCreate();

            foreach (var a in m_places.Values)
            {
                a.updateUserModel();
            }

            spectateCheck();

            onPlaceOrder(order);
        }

        protected virtual void onPlaceOrder(Dictionary<int, int> order)
        {

        }

        /// <summary>
        /// Passes a default delay of 0, while modalGameMessage on its own defaults to 0.1.
        /// </summary>
        public void gameMessage(string message, string title, float delay = 0f)
        {
            modalGameMessage(message, title, delay);
        }

        public void gameBeginOffer()
        {
            modalGameBegin();
            onGameBeginOffer();
        }

        protected virtual void onGameBeginOffer()
        {
        }

        public void gameBeginVote(VELDETOGamePlace place, bool vote)
        {
            onGameBeginVote(place, vote);
        }

        protected virtual void onGameBeginVote(VELDETOGamePlace place, bool vote)
        {

        }

        /// <summary>
        /// A begin hides the join grid and enables actions only for LGAJoinTypeGame; for other join
        /// types the flag is left as it was. A cancelled begin disables actions.
        /// </summary>
        public void gameBegin(bool begin)
        {
            modalHideAll();

            if (begin && m_grid != null)
            {
                m_grid.stopButton();
                m_grid.gameObject.transform.parent.gameObject.SetActive(false);
            }

            if (! begin)
            {
                setCanPerformActions(false);
            }
            else if (m_adapterHelper.m_joinType == LGAHelper.LGAJoinType.LGAJoinTypeGame)
            {
                setCanPerformActions(true);
            }

            onGameBegin(begin);
        }

        protected virtual void onGameBegin(bool begin)
        {

        }

        /// <summary>
        /// The order matters: spectateCheck and m_endFlag are updated before clear and the result
        /// modal, and the hook runs last.
        /// </summary>
        public void gameEnd(
            VELDETOGameResult result)
        {
            spectateCheck();

            m_endFlag                                               = true;

            clear();

            modalGameEnd(result);

            // Example: with three players at a four-seat table, m_endFlag is dropped, so the next
            // modalGameBegin opens a new vote instead of reusing the result.
            if (m_players.Count < m_model.placeCount())
            {
                m_endFlag = false;
            }

            // Reopens the join grid when seats are free, counting against m_places rather than
            // placeCount.
            if (m_grid != null && ! m_grid.gameObject.transform.parent.gameObject.activeSelf
                && m_players.Count < m_places.Count)
            {
                m_grid.gameObject.transform.parent.gameObject.SetActive(true);
                m_grid.startButton();
            }

            onGameEnd(result);
        }

        protected virtual void onGameEnd(
            VELDETOGameResult result)
        {

        }

        /// <summary>
        /// Marks the result as intermediate and shows it straight away. Unlike modalGameEnd, it
        /// does not check whether the game is still running.
        /// </summary>
        public void gameEndIntermediate(
            VELDETOGameResult result)
        {
            result.m_isIntermediate                                 = true;
            modalHideAll();

            EVRONIAGameResult dialog                                    = modalCreate(
                                                                          modalGameResultPrefab, this, true) as EVRONIAGameResult;
            if (dialog == null)
            {
                return;
            }

            dialog.start(
                result,
                m_users,
                m_flags);
            dialog.showModal(
                0.1f,
                10f);

            onGameEndIntermediate(result);
        }

        protected virtual void onGameEndIntermediate(
            VELDETOGameResult result)
        {

        }

        /// <summary>
        /// Shows the round vote, which modalRoundBegin allows only between rounds of a running
        /// game, then calls the hook.
        /// </summary>
        public void roundBeginOffer()
        {
            modalRoundBegin();
            onRoundBeginOffer();
        }

        protected virtual void onRoundBeginOffer()
        {
        }

        public void roundBeginVote(VELDETOGamePlace place, bool vote)
        {
            onRoundBeginVote(place, vote);
        }

        protected virtual void onRoundBeginVote(VELDETOGamePlace place, bool vote)
        {

        }

        /// <summary>
        /// For join type 2, a round result modal stays on screen while every other game modal is
        /// hidden. Otherwise all game modals close. The action flag then follows the same rule as
        /// gameBegin.
        /// </summary>
        public void roundBegin(bool begin)
        {
            if (m_adapterHelper.m_joinType == 2)
            {
                // The name has to equal the className() reported by the round result modal.
                modalHideAllExcept("EVRONIAGameRoundResult");
            }
            else
            {
                modalHideAll();
            }

            if (! begin)
            {
                setCanPerformActions(false);
            }
            else if (m_adapterHelper.m_joinType == LGAHelper.LGAJoinType.LGAJoinTypeGame)
            {
                setCanPerformActions(true);
            }

            onRoundBegin(begin);
        }

        protected virtual void onRoundBegin(bool begin)
        {

        }

        /// <summary>
        /// If this client had offered a draw, the offer is dropped and its wait indicator hidden
        /// before the round result appears.
        /// </summary>
        public void roundEnd(
            VELDETOGameRoundResult result)
        {
            clear();

            if (m_offerer)
            {
                m_offerer                                           = false;
                LGApplication.app().modalmanager().modalWaitHide(true);
            }

            modalRoundEnd(
                result);

            onRoundEnd(result);
        }

        protected virtual void onRoundEnd(
            VELDETOGameRoundResult result)
        {

        }

        public void surrenderOffer()
        {
            onSurrenderOffer();
        }

        protected virtual void onSurrenderOffer()
        {

        }

        public void surrenderVote(VELDETOGamePlace place, bool vote)
        {
            onSurrenderVote(place, vote);
        }

        protected virtual void onSurrenderVote(VELDETOGamePlace place, bool vote)
        {

        }

        public void surrender(bool surrender)
        {
            onSurrender(surrender);
        }

        protected virtual void onSurrender(bool surrender)
        {

        }

        /// <summary>
        /// There are three cases. A withdrawn offer clears m_offerer. This client's own offer shows
        /// the wait indicator. Another player's offer opens the accept modal, which
        /// modalVotingDrawAccept refuses while actions are disabled.
        /// </summary>
        public void drawOffer(bool offer)
        {
            if ( ! offer)
            {
                m_offerer                                           = false;
            }
            else if (m_offerer)
            {
                LGApplication.app().modalmanager().modalWaitShow("wait.Waiting");
            }
            else
            {
                modalVotingDrawAccept();
            }

            onDrawOffer();
        }

        protected virtual void onDrawOffer()
        {

        }

        /// <summary>
        /// Only a rejection changes the UI: the offerer's wait indicator is hidden, and anyone
        /// else's accept modal is closed.
        /// </summary>
        public void drawVote(VELDETOGamePlace place, bool vote)
        {
            if ( ! vote)
            {
                if (m_offerer)
                {
                    m_offerer                                       = false;
                    LGApplication.app().modalmanager().modalWaitHide(true);
                }
                else
                {
                    modalDestroy("EVRONIAGameVoteDrawAccept");
                }
            }

            onDrawVote(place, vote);
        }

        protected virtual void onDrawVote(VELDETOGamePlace place, bool vote)
        {

        }

        /// <summary>
        /// Whatever the outcome, it closes the draw UI this client has open: the wait indicator for
        /// the offerer, the accept modal for the others.
        /// </summary>
        public void draw(bool draw)
        {
            if (m_offerer)
            {
                m_offerer                                           = false;
                LGApplication.app().modalmanager().modalWaitHide(true);
            }
            else
            {
                modalDestroy("EVRONIAGameVoteDrawAccept");
            }

            onDraw(draw);
        }

        protected virtual void onDraw(bool draw)
        {

        }

        public void turnOffers(ArrayList places)
        {
            onTurnOffers(places);
        }

        protected virtual void onTurnOffers(ArrayList places)
        {

        }


        /// <summary>
        /// Draw is available only when the config allows it and the turn is the local player's.
        /// Example: config true on another player's turn gives false, so the menu's draw button is
        /// disabled.
        /// </summary>
        public void turnOffer(VELDETOGamePlace place)
        {
            m_drawAvailable             = LGConfig.isDrawAvailableGame(
                                          m_adapterHelper.gameHandle());
            m_drawAvailable             = m_drawAvailable && place.isMyPlace();

            onTurnOffer(place);
        }

        protected virtual void onTurnOffer(VELDETOGamePlace place)
        {

        }

        public void turnMake(bool make)
        {
            onTurnMake(make);
        }

        protected virtual void onTurnMake(bool make)
        {

        }

        public void turnMake(bool make, VELDETOGamePlace place)
        {
            onTurnMake(make, place);
        }

        protected virtual void onTurnMake(bool make, VELDETOGamePlace place)
        {

        }

        public void receive(LGData data)
        {
            onReceive(data);
        }

        protected virtual void onReceive(LGData data)
        {

        }

        public void turnTimeIsUpForPlace(VELDETOGamePlace place)
        {
            onTurnTimeIsUpForPlace(place);
        }

        protected virtual void onTurnTimeIsUpForPlace(VELDETOGamePlace place)
        {

        }

        public void gameTimeIsUpForPlace(VELDETOGamePlace place)
        {
            onGameTimeIsUpForPlace(place);
        }

        protected virtual void onGameTimeIsUpForPlace(VELDETOGamePlace place)
        {

        }

        public void votingStarted(
            string subject)
        {
            onVotingStarted(subject);
        }

        protected virtual void onVotingStarted(
            string subject)
        {

        }

        public void votingAccept(
            string subject,
            VELDETOGamePlace place)
        {
            onVotingAccept(subject, place);
        }

        protected virtual void onVotingAccept(
            string subject,
            VELDETOGamePlace place)
        {

        }

        public void votingSuccessful(
            string subject)
        {
            onVotingSuccessful(subject);
        }

        protected virtual void onVotingSuccessful(
            string subject)
        {

        }

        public void votingFailed(
            string subject)
        {
            onVotingFailed(subject);
        }

        protected virtual void onVotingFailed(
            string subject)
        {

        }

        public void loadRecoverData(LGData data, bool immediate)
        {
            onLoadRecoverData(data, immediate);
        }

        protected virtual void onLoadRecoverData(LGData data, bool immediate)
        {

        }

        /// <summary>
        /// Hides the game chat modal before creating the new one. It returns null when the manager
        /// gives back nothing or a modal that is not an EVRONIAGameModal.
        /// </summary>
        public virtual EVRONIAGameModal modalCreate(EVRONIAObject prefab, object context, bool unique)
        {
            LGApplication.app().modalmanager().modalHide(typeof(EVRONIAGameChat), true);

            EVRONIAGameModal modal = LGApplication.app().modalmanager().modalCreate(prefab, context, unique) as EVRONIAGameModal;

            if ( ! modal)
            {
                return null;
            }
            return modal;
        }

        /// <summary>
        /// Hides the modal rather than destroying it, and does nothing if no modal of that type is
        /// open or it is not a game modal.
        /// </summary>
        public virtual void modalDestroy(System.Type type)
        {
            EVRONIAModal modal                                  = LGApplication.app().modalmanager().modalGet(type);

            if ( ! modal)
            {
                return;
            }

            EVRONIAGameModal gameModal                          = modal as EVRONIAGameModal;

            if ( ! gameModal)
            {
                return;
            }

            gameModal.hideModal();
        }

        /// <summary>
        /// The draw flow uses this with "EVRONIAGameVoteDrawAccept".
        /// </summary>
        public virtual void modalDestroy(string name)
        {
            EVRONIAModal modal                                  = LGApplication.app().modalmanager().modalGet(name);

            if ( ! modal)
            {
                return;
            }

            EVRONIAGameModal gameModal                          = modal as EVRONIAGameModal;

            if ( ! gameModal)
            {
                return;
            }

            gameModal.hideModal();
        }

        public EVRONIAGameModal modalFind(string name)
        {
            EVRONIAModal modal                              = LGApplication.app().modalmanager().modalGet(name);

            if ( ! modal)
            {
                return null;
            }

            EVRONIAGameModal gameModal                      = modal as EVRONIAGameModal;

            if ( ! gameModal)
            {
                return null;
            }

            return gameModal;
        }

        /// <summary>
        /// modalGameBegin and modalRoundBegin use this to reuse a result modal that is already
        /// open.
        /// </summary>
        public EVRONIAGameModal modalFind(EVRONIAObject prefab)
        {
            EVRONIAModal modal                              = LGApplication.app().modalmanager().modalGet(prefab);

            if ( !modal )
            {
                return null;
            }

            EVRONIAGameModal gameModal                      = modal as EVRONIAGameModal;

            if ( !gameModal )
            {
                return null;
            }

            return gameModal;
        }

        public void openGameMenu()
        {
            modalGameMenu();
        }

        public void openBankMenu()
        {
            modalBankMenu();
        }

        public void openProfileMenu(VELDETOUser user)
        {
            modalProfileMenu(user);
        }

        /// <summary>
        /// Hides all game modals, then shows this one. The text is set after showModal.
        /// </summary>
        protected virtual EVRONIAGameMessage modalGameMessage(
            string message, string title, float delay = 0.1f)
        {
            if (modalGameMessagePrefab == null)
            {
                return null;
            }

            modalHideAll();

            EVRONIAGameMessage dialog                       = modalCreate(
                                                              modalGameMessagePrefab, this, true) as EVRONIAGameMessage;
            if (dialog == null)
            {
                return null;
            }

            dialog.showModal(
                delay,
                10f);
            dialog.setMessage(message);
            dialog.setTitle(title);

            return dialog;
        }

        /// <summary>
        /// With a chat panel, one open modal is allowed: a count of 1 proceeds and 2 returns null.
        /// Without one, any open modal blocks the menu. The bank, game and profile menus use the
        /// same guard.
        /// </summary>
        protected virtual EVRONIAModalUserInfo modalProfileMenu(VELDETOUser user)
        {
            if (isChatPanel)
            {
                if (LGApplication.app().modalmanager().modalCount() > 1)
                {
                    return null;
                }
            }
            else if (LGApplication.app().modalmanager().modalCount() > 0)
            {
                return null;
            }

            EVRONIAModalUserInfo modal                      = LGApplication.app().modalmanager().modalShow(
                                                              typeof(EVRONIAModalUserInfo), null, true) as EVRONIAModalUserInfo;
            if (modal == null)
            {
                return null;
            }

            modal.startProfile(user);
            return modal;
        }

        protected virtual EVRONIAModalBank modalBankMenu()
        {
            if (isChatPanel)
            {
                if (LGApplication.app().modalmanager().modalCount() > 1)
                {
                    return null;
                }
            }
            else if (LGApplication.app().modalmanager().modalCount() > 0)
            {
                return null;
            }

            EVRONIAModalBank modal                          = LGApplication.app().modalmanager().modalShow(
                                                              typeof(EVRONIAModalBank), null, true) as EVRONIAModalBank;
            if (modal == null)
            {
                return null;
            }

            modal.bankStart();
            return modal;
        }

        /// <summary>
        /// Because modalCreate is asked for a unique modal, it can return the menu that is already
        /// open. A second call then closes that menu instead of configuring it again.
        /// </summary>
        protected virtual EVRONIAGameModal  modalGameMenu()
        {
            if (isChatPanel)
            {
                if (LGApplication.app().modalmanager().modalCount() > 1)
                {
                    return null;
                }
            }
            else if (LGApplication.app().modalmanager().modalCount() > 0)
            {
                return null;
            }

            EVRONIAGameMenu modal                           = modalCreate(
                                                              modalGameMenuPrefab, this, true) as EVRONIAGameMenu;

            if (modal == null)
            {
                return null;
            }

            if (modal.isShowModal())
            {
                modal.hideModal();
                return modal;
            }

            // Example: with actions allowed and three of four players seated, draw and surrender
            // follow their availability flags, and options is enabled because the table is not
            // full.
            modal.setInteractableDrawButton(
                    m_canPerformActions
                        && m_drawAvailable);
            modal.setInteractableOptionsButton(
                     ! m_canPerformActions
                        || ! (m_players.Count == m_places.Count));
            modal.setInteractableSurrenderButton(
                     m_canPerformActions
                        && m_surrenderAvailable);
            modal.setInteractableWatchButton(
                     m_model.placeMy() != null);

            modal.showModal();

            return modal;
        }

        /// <summary>
        /// Nothing opens while a game runs. A result modal that is already open is reused. For
        /// LGAJoinTypeGame, a pending m_endFlag moves it to the new-game state, and if not, it is
        /// refreshed only when it will show. Other join types return it unchanged when it will
        /// show. Join type 2 gets no vote modal.
        /// </summary>
        protected virtual EVRONIAGameModal modalGameBegin()
        {
            if (_m_model.isGameRun())
            {
                return null;
            }

            EVRONIAGameResult result                    = modalFind(modalGameResultPrefab) as EVRONIAGameResult;

            if (result != null)
            {
                if (m_adapterHelper.m_joinType == LGAHelper.LGAJoinType.LGAJoinTypeGame)
                {
                    if (m_endFlag)
                    {
                        m_endFlag                   = false;
                        m_newFlag                   = true;
                        result.update(true);
                        return result;
                    }
                    else if (result.isWillShow())
                    {
                        result.update(true);
                        return result;
                    }
                }
                else if (result.isWillShow())
                {
                    return result;
                }
            }

            if (m_adapterHelper.m_joinType == 2)
            {
                return null;
            }

            modalHideAll();

            EVRONIAGameVoteBegin modal                  = modalCreate(
                                                          modalGameVoteBeginPrefab, this, true) as EVRONIAGameVoteBegin;
            if (modal == null)
            {
                return null;
            }

            modal.showModal(
                0.1f,
                10f);

            return modal;
        }

        /// <summary>
        /// Opens only once the model says the game has stopped, after hiding other game modals.
        /// </summary>
        protected virtual EVRONIAGameModal modalGameEnd(
            VELDETOGameResult result)
        {
            if (_m_model.isGameRun())
            {
                return null;
            }

            modalHideAll();

            EVRONIAGameResult modal                     = modalCreate(
                                                          modalGameResultPrefab, this, true) as EVRONIAGameResult;
            if (modal == null)
            {
                return null;
            }

            modal.start(result, m_users, m_flags);
            modal.showModal(
                0.1f,
                10f);

            return modal;
        }

        /// <summary>
        /// Opens only between rounds of a running game. A round result that will show is refreshed
        /// and reused, and join type 2 gets no vote modal.
        /// </summary>
        protected virtual EVRONIAGameModal modalRoundBegin()
        {
             if (! _m_model.isGameRun())
            {
                return null;
            }

            if (_m_model.isRoundRun())
            {
                return null;
            }

            EVRONIAGameRoundResult result           = modalFind(modalGameRoundResultPrefab) as EVRONIAGameRoundResult;

            if (result != null)
            {
                if (result.isWillShow())
                {
                    result.update(true);
                    return result;
                }
            }

            if (m_adapterHelper.m_joinType == 2)
            {
                return null;
            }

            modalHideAll();

            EVRONIAGameVoteRound modal              = modalCreate(
                                                      modalGameVoteRoundPrefab, this, true) as EVRONIAGameVoteRound;
            if (modal == null)
            {
                return null;
            }

            modal.showModal(
                0.1f,
                10f);

            return modal;
        }

        /// <summary>
        /// Has the same between-rounds guard, but unlike the other result paths it does not hide
        /// other game modals first.
        /// </summary>
        protected virtual EVRONIAGameModal modalRoundEnd(VELDETOGameRoundResult result)
        {
            if (! _m_model.isGameRun())
            {
                return null;
            }

            if (_m_model.isRoundRun())
            {
                return null;
            }

            EVRONIAGameRoundResult modal            = modalCreate(
                                                      modalGameRoundResultPrefab, this, true) as EVRONIAGameRoundResult;
            if (modal == null)
            {
                return null;
            }

            modal.start(result, m_users, m_flags);
            modal.showModal(
                0.1f,
                10f);

            return modal;
        }

        /// <summary>
        /// Returns null while actions are disabled. The draw and draw-accept modals below follow
        /// the same rule.
        /// </summary>
        public virtual EVRONIAGameModal modalVotingSurrender()
        {
            if (!m_canPerformActions)
            {
                return null;
            }

            EVRONIAGameVoteSurrender modal          = modalCreate(
                                                      modalGameVoteSurrenderPrefab, this, true) as EVRONIAGameVoteSurrender;
            if (modal == null)
            {
                return null;
            }

            modal.showModal(
                0.1f,
                10f);

            return modal;
        }

        public virtual EVRONIAGameModal modalVotingDraw()
        {
            if (!m_canPerformActions)
            {
                return null;
            }

            EVRONIAGameVoteDraw modal                   = modalCreate(
                                                          modalGameVoteDrawPrefab, this, true) as EVRONIAGameVoteDraw;
            if (modal == null)
            {
                return null;
            }

            modal.showModal(
                0.1f,
                10f);

            return modal;
        }

        public virtual EVRONIAGameModal modalVotingDrawAccept()
        {
            if (!m_canPerformActions)
            {
                return null;
            }

            EVRONIAGameVoteDrawAccept modal             = modalCreate(
                                                          modalGameVoteDrawAcceptPrefab, this, true) as EVRONIAGameVoteDrawAccept;
            if (modal == null)
            {
                return null;
            }

            modal.showModal(
                0.1f,
                10f);

            return modal;
        }

        /// <summary>
        /// Has no action check of its own. exit opens it only when actions are allowed.
        /// </summary>
        protected virtual EVRONIAGameModal modalVotingExit()
        {
            EVRONIAGameVoteExit modal                   = modalCreate(
                                                          modalGameVoteExitPrefab, this, true) as EVRONIAGameVoteExit;
            if (modal == null)
            {
                return null;
            }

            modal.showModal(
                0.1f,
                10f);

            return modal;
        }

        /// <summary>
        /// Passing null hides every game modal whose className() is not null.
        /// </summary>
        protected virtual void modalHideAll()
        {
            modalHideAllExcept(null);
        }

        /// <summary>
        /// Opposite of modalHideAllExcept: it hides only the game modals whose className() equals
        /// the given name.
        /// </summary>
        protected virtual void modalHideAll(string className)
        {
            for (int i = 0; i < LGApplication.app().modalmanager().modalCount(); ++i)
            {
                EVRONIAGameModal vModal         = LGApplication.app().modalmanager().modalGet(i) as EVRONIAGameModal;
                if (vModal == null
                   || !(vModal.className() == className))
                {
                    continue;
                }

                vModal.hideModal();
            }
        }

        protected virtual void modalHideAllExcept(string className)
        {
            for (int i = 0; i < LGApplication.app().modalmanager().modalCount(); ++i)
            {
                EVRONIAGameModal vModal         = LGApplication.app().modalmanager().modalGet(i) as EVRONIAGameModal;
                if (vModal != null && vModal.className() != className)
                {
                    vModal.hideModal();
                }
            }
        }

        /// <summary>
        /// Tells the adapter first, then clears both result flags, so the next game begins without
        /// reusing the previous result.
        /// </summary>
        public void gameAccept()
        {
            m_adapterHelper.gameAccept();
            m_newFlag               = false;
            m_endFlag               = false;
        }

        public void gameRoundAccept()
        {
            m_adapterHelper.gameRoundAccept();
        }

        /// <summary>
        /// m_offerer is set before the request goes out, so the drawOffer echo for this client
        /// shows the wait indicator rather than the accept modal.
        /// </summary>
        public void gameVotingDraw()
        {
            m_offerer               = true;
            m_adapterHelper.gameDraw();
        }

        public void gameVotingSurrender()
        {
            m_adapterHelper.gameSurrender();
        }

        public void gameDrawAccept()
        {
            m_adapterHelper.gameVotingAccept();
        }

        public void gameDrawDecline()
        {
            m_adapterHelper.gameVotingDecline();
        }

        /// <summary>
        /// Offers the round vote again if the game is between rounds.
        /// </summary>
        public void decline()
        {
            if (_m_model.isGameRun() && ! _m_model.isRoundRun())
            {
                modalRoundBegin();
            }
        }

        public bool canOpenBankMenu()
        {
            return true;
        }

        public bool canOpenChatMenu()
        {
            return true;
        }

        /// <summary>
        /// True only when the chat panel mode is on and the open chat modal has a Top element.
        /// </summary>
        public bool canOpenTopMenu()
        {
           return isChatPanel
               && chatPanel().Top != null;
        }

        public bool canOpenProfileMenu()
        {
            return true;
        }

        public bool canOpenBetterTableMenu()
        {
            return false;
        }

        public GameObject addSubview(GameObject v)
        {
            v.transform.SetParent(
                m_gameLayer,
                false);
            return v;
        }

        /// <summary>
        /// The index becomes the sibling index under m_gameLayer, which sets draw order and which
        /// object hitTest picks.
        /// </summary>
        public void insertSubview(
            EVRONIAGameObject v,
            int index)
        {
            v.transform.SetParent(
                m_gameLayer,
                false);
            v.transform.SetSiblingIndex(
                index);
        }

        /// <summary>
        /// If the game layer is this object, the base handles it. Otherwise the call goes to the
        /// layer's own EVRONIAGameObject component, which must exist.
        /// </summary>
        public override void bringSubviewToFront(GameObject v)
        {
            if (m_gameLayer.gameObject == gameObject)
            {
                base.bringSubviewToFront(v);
                return;
            }

            m_gameLayer.GetComponent<EVRONIAGameObject>().bringSubviewToFront(v);
        }

        public int indexOfSubview(EVRONIAObject v)
        {
            return 0;
        }

        public virtual bool setAvailablePlaces(int card)
        {
            return true;
        }

        public virtual void restoreField()
        {

        }

        public virtual bool onSwipe(EVRONIAGameObject obj, int direction)
        {
            return false;
        }

        public virtual bool onDrag(EVRONIAGameObject obj, int place, EVRONIAGameObject dst = null)
        {
            return false;
        }

        public virtual bool onClick(EVRONIAGameObject obj)
        {
            return false;
        }

        /// <summary>
        /// The empty-seat button runs the same exit path as the navbar back button.
        /// </summary>
        public virtual void onButtonEmptyTouch(ILGVGamePlaceMy user)
        {
            exit();
        }

        public virtual void onButtonWhiteTouch(ILGVGamePlaceMy user)
        {

        }

        public virtual void onButtonRedTouch(ILGVGamePlaceMy user)
        {

        }

        public virtual void onButtonGreenTouch(ILGVGamePlaceMy user)
        {

        }

        public virtual void onButtonYellowTouch(ILGVGamePlaceMy user)
        {

        }

        /// <summary>
        /// Touch input is accepted only while the adapter reports a running game.
        /// </summary>
        public bool isTouchesAvailable()
        {
            return m_adapterHelper.isGameRun();
        }

        /// <summary>
        /// Unity gives the left mouse button pointerId -1 and the first touch 0, so other buttons
        /// and fingers are ignored. Positions are divided by the app scale: at scale 2, pixel (400,
        /// 300) becomes (200, 150).
        /// </summary>
        public void onPointerUp(BaseEventData bed)
        {
            PointerEventData b                                      = bed as PointerEventData;
            if (b.pointerId == -1 || b.pointerId == 0)
            {
                m_isPressed                                         = false;
                touchesEnded(b.position / LGApplication.app().scale());
            }
        }

        public void onPointerDown(BaseEventData bed)
        {
            PointerEventData b                                      = bed as PointerEventData;
            if (b.pointerId == -1 || b.pointerId == 0)
            {
                m_isPressed                                         = true;
                touchesBegan(b.position / LGApplication.app().scale());
            }
        }

        public void onPointerCancel(BaseEventData bed)
        {
            PointerEventData b                                      = bed as PointerEventData;
            if (b.pointerId == -1 || b.pointerId == 0)
            {
                m_isPressed                                         = false;
                touchesCancelled(b.position / LGApplication.app().scale());
            }
        }

        /// <summary>
        /// Mouse moves pass through even with no button held. Touch moves pass through only while
        /// m_isPressed is true.
        /// </summary>
        public void onPointerMove(BaseEventData bed)
        {
            PointerEventData b                                      = bed as PointerEventData;
            if (b.pointerId == -1 || (b.pointerId == 0 && m_isPressed))
            {
                touchesMoved(b.position / LGApplication.app().scale());
            }
        }

        /// <summary>
        /// Forwards to each active object in list order. The three overrides below do the same for
        /// move, end and cancel.
        /// </summary>
        public override void touchesBegan(Vector2 touch)
        {
            foreach(EVRONIAGameObject v in m_activeObjects)
            {
                v.touchesBegan(touch);
            }
        }

        public override void touchesMoved(Vector2 touch)
        {
            foreach(EVRONIAGameObject v in m_activeObjects)
            {
                v.touchesMoved(touch);
            }
        }

        public override void touchesEnded(Vector2 touch)
        {
            foreach(EVRONIAGameObject v in m_activeObjects)
            {
                v.touchesEnded(touch);
            }
        }

        public override void touchesCancelled(Vector2 touch)
        {
            foreach(EVRONIAGameObject v in m_activeObjects)
            {
                v.touchesCancelled(touch);
            }
        }

        /// <summary>
        /// Object-targeted forms of the touch overrides. Every active object gets the call, not
        /// only obj.
        /// </summary>
        public override void touchesBegan(EVRONIAActiveObject obj, Vector2 coords)
        {
            foreach(EVRONIAGameObject v in m_activeObjects)
            {
                v.touchesBegan(obj, coords);
            }
        }

        public override void touchesMoved(EVRONIAActiveObject obj, Vector2 coords)
        {
            foreach(EVRONIAGameObject v in m_activeObjects)
            {
                v.touchesMoved(obj, coords);
            }
        }

        public override void touchesEnded(EVRONIAActiveObject obj, Vector2 coords)
        {
            foreach(EVRONIAGameObject v in m_activeObjects)
            {
                v.touchesEnded(obj, coords);
            }
        }

        public override void touchesCancelled(EVRONIAActiveObject obj, Vector2 coords)
        {
            foreach(EVRONIAGameObject v in m_activeObjects)
            {
                v.touchesCancelled(obj, coords);
            }
        }

        /// <summary>
        /// Searches every EVRONIAGameObject under the game layer, nested ones included, and keeps
        /// the hit with the highest sibling index. Example: hits at sibling 2 and 5 return the one
        /// at 5. On equal indexes the first one found, which is later in array order, wins.
        /// </summary>
        public EVRONIAGameObject hitTest(Vector2 pos)
        {
            EVRONIAGameObject[] objs                = m_gameLayer.GetComponentsInChildren<EVRONIAGameObject>();

            Vector3 posR                        = new Vector3(pos.x, pos.y);

            EVRONIAGameObject top                   = null;
            for (int i = objs.Length - 1; i > -1; --i)
            {
                if (objs[i].hitTest(posR))
                {
                    if (top == null
                       || top.GetComponent<RectTransform>().GetSiblingIndex()
                          < objs[i].GetComponent<RectTransform>().GetSiblingIndex())
                    {
                        top                     = objs[i];
                    }
                }
            }

            return top;
        }

        /// <summary>
        /// Same selection as hitTest, but each object is tested with hitTestAux.
        /// </summary>
        public EVRONIAGameObject hitTestAux(Vector2 pos)
        {
            EVRONIAGameObject[] objs                = m_gameLayer.GetComponentsInChildren<EVRONIAGameObject>();

            Vector3 posR                        = new Vector3(pos.x, pos.y);

            EVRONIAGameObject top                   = null;
            for (int i = objs.Length - 1; i > -1; --i)
            {
                if (objs[i].hitTestAux(posR))
                {
                    if (top == null
                       || top.GetComponent<RectTransform>().GetSiblingIndex()
                          < objs[i].GetComponent<RectTransform>().GetSiblingIndex())
                    {
                        top                     = objs[i];
                    }
                }
            }

            return top;
        }

        /// <summary>
        /// Works in two passes. First, each template "Place0" to "Place{n-1}" gets a seat view
        /// chosen by its upper-cased context and parented under it. Then each model place takes its
        /// rotated slot through relativePlayerPlacer and is registered by id. A missing template or
        /// prefab key throws, and so does a repeated place id.
        /// </summary>
        protected void placesCreate()
        {
            if (m_window == null)
            {
                logMsg("TEMPLATE VIEW WAS NOT LOADED!!!!!!! UNABLE TO DISPLAY GAME VIEW!");
                return;
            }

            // With no view prefabs no seats are built, and m_places stays empty.
            if (m_placeViewPrefabs.Count == 0)
            {
                return;
            }

            List<EVRONIAGamePlace> places                               = new List<EVRONIAGamePlace>();

            for (int i = 0; i < m_model.placeCount(); i++)
            {
                EVRONIATemplate template                                = find<EVRONIATemplate>(
                                                                        "Place" + i);

                EVRONIAGamePlace place                                  = EVRONIAGamePlace.place(
                                                                        m_placeViewPrefabs[template.context.ToUpper()], this, template.context.ToUpper());
                place.m_game                                        = this;
                place.gameObject.name                               = "Place" + i;
                place.transform.SetParent(
                    template.transform,
                    false);
                places.Add(place);
            }

            foreach(VELDETOGamePlace p in m_model.m_places)
            {
                EVRONIAGamePlace place                                  = relativePlayerPlacer(p.m_id, places);
                place.m_model                                       = p;
                place.create();
                m_places.Add(p.m_id, place);
            }
        }

        protected void placesDestroy()
        {
            foreach(EVRONIAGamePlace p in m_places.Values)
            {
                p.destroy();
            }
            m_places.Clear();
            m_players.Clear();
        }

        public void playerAdd(
            VELDETOGamePlace place)
        {
            EVRONIAGamePlace p                                          = relativePlayerPlacer(
                                                                        place.m_id);
            m_players.Add(
                place.m_id,
                p);
        }

        public void playerDel(int id)
        {
            m_players.Remove(id);
        }

        /// <summary>
        /// Rotates ids so the local player's place lands in slot 0, with an m_myPlace of 0 treated
        /// as 1. Example: 4 places and m_myPlace 3: pid 3 gives (2 - 3 + 1 + 4) % 4 = 0, and pid 1
        /// gives (0 - 3 + 1 + 4) % 4 = 2. Adding placeCount keeps the value non-negative for ids of
        /// 1 and up.
        /// </summary>
        public virtual EVRONIAGamePlace relativePlayerPlacer(int pid)
        {
            pid--;
            int result                                              = (pid - (m_adapterHelper.m_myPlace != 0
                                                                        ? m_adapterHelper.m_myPlace
                                                                        : 1) + 1 + _m_model.placeCount()) % _m_model.placeCount();
            return find<EVRONIAGamePlace>(
                "Place" + result);
        }

        /// <summary>
        /// Same rotation, but it indexes the list placesCreate is building instead of searching by
        /// name.
        /// </summary>
        public virtual EVRONIAGamePlace relativePlayerPlacer(int pid, List<EVRONIAGamePlace> places)
        {
            pid--;
            int result                                              = (pid - (m_adapterHelper.m_myPlace != 0
                                                                        ? m_adapterHelper.m_myPlace
                                                                        : 1) + 1 + _m_model.placeCount()) % _m_model.placeCount();
            return places[result];
        }

        /// <summary>
        /// Join type 2 disables actions. Other join types allow actions only while the game runs.
        /// Seats enter spectator mode only for join type 2 when not waiting, no game runs and the
        /// balance check passes; in every other case they leave it.
        /// </summary>
        protected virtual void spectateCheck()
        {
            if (m_adapterHelper.m_joinType == 2)
            {
                setCanPerformActions(false);
            }
            else
            {
                setCanPerformActions(m_model.isGameRun());
            }

            if ( ! m_adapterHelper.m_waiter
                && ! m_model.isGameRun()
                && m_adapterHelper.m_joinType == 2
                && m_model.m_convention.checkBalance())
            {
                spectateBegin();
            }
            else
            {
                spectateEnd();
            }
        }

        public void spectateBegin()
        {
            foreach(EVRONIAGamePlace o in m_places.Values)
            {
                o.spectator                                         = true;
                o.update();
            }
        }

        public void spectateEnd()
        {
            foreach(EVRONIAGamePlace o in m_places.Values)
            {
                o.spectator                                         = false;
                o.update();
            }
        }

        /// <summary>
        /// If the balance check fails, the request is dropped without a message.
        /// </summary>
        public void gamePlayerEnterToPlace(int pid)
        {
            if ( ! m_model.m_convention.checkBalance())
            {
                return;
            }

            m_adapterHelper.gamePlayerEnterToPlace(pid);
        }

        /// <summary>
        /// While actions are allowed, leaving needs confirmation through the exit vote modal.
        /// Otherwise the game is dropped at once.
        /// </summary>
        public void exit()
        {
            if (m_canPerformActions)
            {
                modalVotingExit();
            }
            else
            {
                gameDrop();
            }
        }

        public void gameDrop()
        {
            m_adapterHelper.gameDrop();
        }

        public void gameWatcherEnter()
        {
            m_adapterHelper.gameWatcherEnter();
        }

        /// <summary>
        /// Creates both maps on first use, then inserts or overwrites the user's nick and
        /// m_countryGeo under the user id.
        /// </summary>
        public void onAdd(
            VELDETOGameUser user)
        {
            if (m_users == null)
            {
                m_users                                             = new Dictionary<int, string>();
            }

            if (m_users.ContainsKey(user.m_id))
            {
                m_users[user.m_id]                                  = user.m_user.m_nick;
            }
            else
            {
                m_users.Add(
                    user.m_id,
                    user.m_user.m_nick);
            }

            if (m_flags == null)
            {
                m_flags                                             = new Dictionary<int, int>();
            }

            if (m_flags.ContainsKey(user.m_id))
            {
                m_flags[user.m_id]                                  = user.m_user.m_countryGeo;
            }
            else
            {
                m_flags.Add(
                    user.m_id,
                    user.m_user.m_countryGeo);
            }
        }

        public bool canPerformActions()
        {
            return m_canPerformActions;
        }

        /// <summary>
        /// The lobby toolbar shows only when actions are being disabled, the join type is
        /// LGAJoinTypeGame and m_doesShowToolbar is true. Every other combination hides it.
        /// </summary>
        protected void setCanPerformActions(bool _canPerformActions)
        {
            m_canPerformActions                             = _canPerformActions;
            if (!_canPerformActions)
            {
                if(m_adapterHelper.m_joinType == LGAHelper.LGAJoinType.LGAJoinTypeGame)
                {
                    if(m_doesShowToolbar == true)
                    {
                        showToolbar();
                    }
                    else
                    {
                        hideToolbar();
                    }
                }
                else
                {
                    hideToolbar();
                }
            }
            else
            {
                if(m_adapterHelper.m_joinType == LGAHelper.LGAJoinType.LGAJoinTypeGame)
                {
                    hideToolbar();
                }
                else
                {
                    hideToolbar();
                }
            }
        }

        public void showToolbar()
        {
            m_adapterHelper.window.SetActiveToolbarLobby(true);
        }

        public void hideToolbar()
        {
            m_adapterHelper.window.SetActiveToolbarLobby(false);
        }

        protected void chatCreate()
        {
            onChatCreate();
        }

        /// <summary>
        /// Returns early without a window or a chat prefab. The chat session is reused while open,
        /// but the sliding view is rebuilt on each call.
        /// </summary>
        protected virtual void onChatCreate()
        {
            if (m_window == null)
            {
                return;
            }

            if (gameChatModalPrefab == null)
            {
                return;
            }

            if (m_chat == null)
            {
                m_chat = LGChat.lgChat();

                m_chat.open(
                    m_adapterHelper.gameTable());

                m_chat.enter();
                m_chat.info();
            }

            m_chatSubview                           = new EVRONIASlidingSubView(
                                                          m_chat, gameChatModalPrefab);
            if (isChatPanel)
            {
                m_chatSubview.showSubview2();
            }

            // These subscriptions stay until destroy calls eventUnsignAll. The "/event/game/info"
            // event opens the game menu.
            eventSign(m_chat.eventName(), onChat);
            eventSign("/event/game/info", onEventNavbarHeaderTouch);
        }

        protected void chatHide(bool hide)
        {
            if (m_window == null)
            {
                return;
            }
        }

        /// <summary>
        /// Stops the view and closes the session, then sets both to null so the next chatCreate
        /// opens a fresh chat.
        /// </summary>
        protected void chatDestroy()
        {
            if (m_chatSubview != null)
            {
                m_chatSubview.stop();
            }
            m_chatSubview                           = null;

            if (m_chat != null)
            {
                m_chat.close();
            }
            m_chat                                  = null;
        }

        /// <summary>
        /// Reacts only to type 8 messages from other users. If the chat panel is already on its
        /// chat tab, nothing more happens. Otherwise the game-message flag is set and a sound
        /// plays. Without the panel mode, the picker is lightened first, even when the chat tab is
        /// showing.
        /// </summary>
        protected void onChat(LGEvent e)
        {
            LGChatMessage message                   = e.m_data as LGChatMessage;
            if(message.m_type == 8 && ! message.m_sender.isMe())
            {
                if ( ! isChatPanel)
                {
                    if(m_chatSubview != null)
                    {
                        m_chatSubview.lightenPicker();
                    }
                    if (chatPanel() != null)
                    {
                        if (chatPanel().isSwitchToChat())
                        {
                            return;
                        }
                    }
                    LGApplication.app().contact().m_gameMessages 
                                                            = true;

                    LGApplication.app().sounds().playMessage(0f, 1f);
                }
                else
                {
                    if (chatPanel().isSwitchToChat())
                    {
                        return;
                    }
                    LGApplication.app().contact().m_gameMessages 
                                                            = true;

                    LGApplication.app().sounds().playMessage(0f, 1f);
                }
            }
        }

        /// <summary>
        /// Finds the chat modal by its prefab, and returns null when it is not open or not an
        /// EVRONIAGameChatModal.
        /// </summary>
        protected EVRONIAGameChatModal chatPanel()
        {
            return LGApplication.app().modalmanager().modalGet(gameChatModalPrefab) as EVRONIAGameChatModal;
        }

        public void openChatMenu()
        {
            onOpenChatMenu();
        }

        /// <summary>
        /// Chooses a tab. Pending game messages open chat and clear the flag; otherwise pending
        /// messages, gifts or awards open contacts; otherwise chat opens.
        /// </summary>
        protected virtual void onOpenChatMenu()
        {
            if ( ! isChatPanel)
            {
                m_chatSubview.showSubview2();
            }

            if (LGApplication.app().contact().hasGameMessages())
            {
                LGApplication.app().contact().m_gameMessages    = false;

                chatPanel().switchToChat();
            }
            else if (LGApplication.app().contact().hasMessages()
                    || LGApplication.app().contact().hasGifts()
                    || LGApplication.app().contact().hasAwards())
            {
                chatPanel().switchToContacts();
            }
            else
            {
                chatPanel().switchToChat();
            }
        }

        public void openTopMenu()
        {
            onOpenTopMenu();
        }

        /// <summary>
        /// Does nothing unless the chat panel mode is on.
        /// </summary>
        protected virtual void onOpenTopMenu()
        {
            if ( ! isChatPanel)
            {
                return;
            }

            chatPanel().switchToTop();
        }

        public void openProfileMenu()
        {
            onOpenProfileMenu();
        }

        protected virtual void onOpenProfileMenu()
        {
            modalProfileMenu();
        }

        public void openBetterTableMenu()
        {
            Debug.LogWarning("not realized");
        }

        /// <summary>
        /// Same open-modal guard as the other menus. It opens the local user's own profile.
        /// </summary>
        protected virtual EVRONIAModalProfile modalProfileMenu()
        {
            if (isChatPanel)
            {
                if (LGApplication.app().modalmanager().modalCount() > 1)
                {
                    return null;
                }
            }
            else if (LGApplication.app().modalmanager().modalCount() > 0)
            {
                return null;
            }

            EVRONIAModalProfile modal                           = LGApplication.app().modalmanager().modalShow(
                                                                typeof(EVRONIAModalProfile), null, true) as EVRONIAModalProfile;
            if (modal == null)
            {
                return null;
            }

            modal.startProfile();
            return modal;
        }

        private void onEventNavbarHeaderTouch(LGEvent e)
        {
            modalGameMenu();
        }

        private void onEventNavbarBackTouch(LGEvent e)
        {
            exit();
        }

        private void onEventNavbarBankTouch(LGEvent e)
        {
            m_adapterHelper.window.goToBank();
        }

        private void onEventNavbarNotificationTouch(LGEvent e)
        {

        }

        private void onEventNavbarOptionsTouch(LGEvent e)
        {

        }

        /// <summary>
        /// The caption is the text localized from "games.&lt;handle&gt;", a space, and the
        /// convention's bet string. Example: the handle "pokers_texas" uses the key
        /// "games.pokers_texas".
        /// </summary>
        private void updateNavbar()
        {
            string     betString;
            string     navTitle;

            if (m_adapterHelper.m_joinType == LGAHelper.LGAJoinType.LGAJoinTypeGame)
            {
                betString                           = m_model.m_convention.betToString();
                navTitle                            = localizable(
                                                          "games." + m_adapterHelper.gameHandle(), "")
                                                    + " "
                                                    + betString;
                m_adapterHelper.window.setNavBarCaption(
                    navTitle);
            }
            else
            {
                betString                           = m_model.m_convention.betToString();
                navTitle                            = localizable(
                                                          "games." + m_adapterHelper.gameHandle(), "")
                                                    + " "
                                                    + betString;
                m_adapterHelper.window.setNavBarCaption(navTitle);
            }
        }

        /// <summary>
        /// Gates the voting modals, the exit confirmation and the menu buttons. It is changed only
        /// through setCanPerformActions, so the toolbar stays in step with it.
        /// </summary>
        protected bool m_canPerformActions                         = false;
        public bool m_doesShowToolbar                              = false;
        /// <summary>
        /// Set from config in onStart, and narrowed in turnOffer to the local player's turn.
        /// </summary>
        protected bool m_drawAvailable                              = false;
        protected bool m_surrenderAvailable                         = false;
        /// <summary>
        /// Found under the window in enter, or null when the window has no grid. Every use checks
        /// for null first.
        /// </summary>
        protected EVRONIAGrid m_grid;
    }
}
