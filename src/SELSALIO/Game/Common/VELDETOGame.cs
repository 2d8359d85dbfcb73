/*
 * A game model that keeps an ordered list of seats (m_places) and relays each lifecycle, role,
 * game, round, turn, vote and recovery event through three layers: first each place, then a
 * virtual on… hook for subclasses, then the optional view. create and destroy set a pair of flags
 * so that teardown runs only once per successful create. context builds the places from a table.
 * Role entry calls create before context, and role exit ends in destroy. serialize sends an HTTP
 * request, keeps the context with the highest qvalue from the reply, and hands it to onSerialize
 * two seconds later.
 */
using SELSALIO.Common;
using SELSALIO.Common.Http;
using SELSALIO.Game.Common.Context;
using SELSALIO.Game.Common.Place;
using UnityEngine;
using SELSALIO.Common.Events;
using SELSALIO.Game.Common.Convention;
using SELSALIO.Game.Common.Result;
using SELSALIO.Models;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Purchasing;
using System;

namespace SELSALIO.Game.Common
{
    public class VELDETOGame : VELDETOActiveObject
    {
        // Adapter helper to adapter game.
        public LGAGame m_adapterHelper;
        /// <summary>
        /// Backing field of m_view. Because it is public, assigning it directly skips onSetView.
        /// </summary>
        public ILGVGame _m_view;

        /// <summary>
        /// Its checkBalance result decides canEnter and whether enterAsWaiter opens empty seats.
        /// </summary>
        public VELDETOGameConvention m_convention;

        /// <summary>
        /// Holds the best context picked by onQualities until WaitForFunction hands it to
        /// onSerialize, after which it is reset to "".
        /// </summary>
        public string m_tenzor;

        /// <summary>
        /// Writes go through the virtual onSetView, and reads return _m_view.
        /// </summary>
        public ILGVGame m_view
        {
            set { onSetView(value); }
            get { return _m_view; }
        }

        /// <summary>
        /// An override that does not call this base version must set _m_view itself, or the getter
        /// keeps returning the old view.
        /// </summary>
        protected virtual void onSetView(ILGVGame view)
        {
            _m_view = view;
        }

        // The Places of game.
        public ArrayList m_places = new ArrayList();

        public VELDETOGame()
        {
        }

        public int gameId()
        {
            return m_adapterHelper.gameId();
        }

        public int userCount()
        {
            // Counts seats with a non-null m_user. For example, 4 places with 2 occupied gives 2.
            // playerCount computes the same value.
            int c = 0;
            foreach (VELDETOGamePlace i in m_places)
            {
                if (i.m_user != null)
                    c++;
            }
            return c;
        }

        /**
            Create a new place from a Table's place
        */
        public virtual VELDETOGamePlace placeNew(VELDETOPlace place)
        {
            VELDETOGamePlace gplace = null;
            // A null table place still yields a non-null base place with id 0 and no user, so
            // callers always receive an object.
            if (place == null)
            {
                gplace = new VELDETOGamePlace(0, place, null);
                Debug.LogError("The place on table is null while you are building game place!");
            }
            else if (place.isMyPlace())
                gplace = new VELDETOGamePlaceMy(place.m_id, place, place.m_user);
            else
                gplace = new VELDETOGamePlace(place.m_id, place, place.m_user);

            // The back-reference to this game is set in every branch.
            gplace.m_game = this;
            return gplace;
        }

        public int placeCount()
        {
            return m_places.Count;
        }

        public int playerCount()
        {
            int c = 0;
            foreach (VELDETOGamePlace i in m_places)
            {
                if (i.m_user != null)
                    c++;
            }
            return c;
        }

        // Use [1, m_places.Count]
        public VELDETOGamePlace placeById(int pid)
        {
            // Ids are 1-based. For example, pid 3 returns m_places[2], while 0 or Count+1 returns
            // null.
            if (pid < 1 || pid > m_places.Count)
                return null;

            return m_places[pid - 1] as VELDETOGamePlace;
        }

        // Find place by using the user's id, return null to say NOT FOUND.
        public VELDETOGamePlace placeByUserId(int uid)
        {
            // Returns the first seat whose user id matches, or logs and returns null.
            foreach (VELDETOGamePlace o in m_places)
            {
                if (o.m_user != null && o.m_user.m_id == uid)
                    return o;
            }
            logMsg("Player with ID "+uid+" NOT FOUND!!!");
            return null;
        }
        
        public void printPlacesAndUserIds()
        {
            logMsg("Places at the table now are:");
            foreach (VELDETOGamePlace o in m_places)
            {
                if (o.m_user != null)
                    logMsg("Place with id = "+o.m_id+" is occupied by user = "+o.m_user.m_id+" and his score is "+o.m_scoreGame);
                else
                    logMsg("Place with id = "+o.m_id+" is empty and his score is "+o.m_scoreGame);
            }
        }

        // Use [0 to count-1] for place
        public VELDETOGamePlace placeAt(int i)
        {
            // Only the upper bound is checked. ArrayList throws ArgumentOutOfRangeException for a
            // negative index.
            if (i >= m_places.Count)
                return null;

            return m_places[i] as VELDETOGamePlace;
        }

        public VELDETOGamePlace placeMy()
        {
            // Returns the first seat for which isMyPlace is true, or null if none is.
            foreach (VELDETOGamePlace o in m_places)
            {
                if (o.isMyPlace())
                    return o;
            }
            return null;
        }

        ////////////////////////////////////////////////////////////////////
        // create/destroy

        public void create()
        {
            logMsg(uniqueName() + " create...");

            // The flags are set before onCreate, so the hook sees the game as created. On failure
            // m_create goes back to false and m_destroy stays false, so a later destroy returns at
            // once.
            m_create = true;
            m_destroy = false;
            if (onCreate() == false)
            {
                m_create = false;
                return;
            }

            logMsg(uniqueName() + " created...");
        }

        protected override bool onCreate()
        {
            return true;
        }

        public void destroy()
        {
            // Teardown runs only after a successful create and only once. Places are destroyed and
            // cleared, then onDestroy runs, then the view is destroyed, then every event signing
            // and schedule is dropped.
            if (m_create == false) return;

            if (m_destroy == true) return;

            m_destroy = true;
            m_create = false;
            logMsg(uniqueName() + " destroy...");

            foreach (VELDETOGamePlace i in m_places)
            {
                i.destroy();
            }
            // Emptied before onDestroy, so overrides see no places.
            m_places.Clear();

            onDestroy();

            if (m_view != null)
                m_view.destroy();

            // Unsign all and unschedule all events.
            eventUnsignAll();
            eventUnscheduleAll();

            logMsg(uniqueName() + " destroyed...");
        }

        protected override void onDestroy()
        {
        }

        public void clear()
        {
            // Cancels any pending delayed clear keyed by uniqueName before running onClear
            // immediately.
            eventUnsign(uniqueName(), onClearSchedule);
            eventUnschedule(uniqueName());
            onClear();
        }

        public void clear(float delay)
        {
            // A new delayed clear replaces any pending one rather than adding a second.
            eventUnsign(uniqueName(), onClearSchedule);
            eventUnschedule(uniqueName());

            eventSign(uniqueName(), onClearSchedule);
            // The delay is converted from seconds to a long: for example, 1.5 becomes 1500.
            eventSchedule(uniqueName(), 1, 1, (long)(delay * 1000f), this);
        }

        protected virtual void onClearSchedule(LGEvent e)
        {
            // clear unsigns this handler, so each delayed clear runs once.
            clear();
        }

        protected virtual void onClear()
        {
        }

        ////////////////////////////////////////////////////////////////
        // context/view

        public void context(VELDETOGameContext context)
        {
            // Places are built by table index and appended to whatever m_places already holds.
            // destroy is what empties it.
            for (int i = 0; i < context.m_table.m_places.Count; i++)
            {
                VELDETOPlace p = context.m_table.place(i);
                VELDETOGamePlace gamePlace = placeNew(p);
                m_places.Add(gamePlace);
            }

            // Every place is built before any is created, and only then do the hook and the view
            // receive the context.
            foreach (VELDETOGamePlace i in m_places)
            {
                i.create();
            }

            // onContext
            onContext(context);
            if (m_view != null) m_view.context(context);
        }

        protected virtual void onContext(VELDETOGameContext context)
        {
        }

        ////////////////////////////////////////////////////////////////
        // view

        // Some game has some option in his feature, use these methods to manager, such as, Chinese Chess has an Auto Jump Mode option.
        public bool isGameOption()
        {
            // Both option flags are read straight from the adapter helper.
            return m_adapterHelper.m_option1;
        }

        public bool isGameOption2()
        {
            return m_adapterHelper.m_option2;
        }

        public void optionChange()
        {
            onOptionChange();
            if (m_view != null) m_view.optionChange();
        }

        protected virtual void onOptionChange()
        {
        }

        ////////////////////////////////////////////////////////////////
        // >>>>>>>>>>>>>>>>>>> API

        // you are a creator.
        public void enterAsCreator(VELDETOGameContext c)
        {
            // A creator runs create but not context, so the places loop covers only seats that
            // already exist.
            create();

            foreach (VELDETOGamePlace i in m_places)
            {
                i.enterAsCreator();
            }

            onEnterAsCreator(c);
            if (m_view != null) m_view.enterAsCreator();
        }

        protected virtual void onEnterAsCreator(VELDETOGameContext c)
        {
        }

        // you are a creator ... but you leave. destroy.
        public void leaveAsCreator()
        {
            foreach (VELDETOGamePlace i in m_places)
            {
                i.leaveAsCreator();
            }

            onLeaveAsCreator();
            if (m_view != null) m_view.leaveAsCreator();

            // destroy comes last, so places, hook and view all run their leave handling before the
            // places are torn down.
            destroy();
        }

        protected virtual void onLeaveAsCreator()
        {
        }

        // you are a waiter.
        public void enterAsWaiter(VELDETOGameContext c)
        {
            // Waiters, players and watchers all run create, then context, then the per-place
            // notice, then the hook and the view.
            create();
            context(c);

            foreach(VELDETOGamePlace i in m_places)
            {
                i.enterAsWaiter();
            }

            // Balance: to check that the player entered could reach the balance...
            if (m_convention.checkBalance())
            {
                // Then change all empty places to place state join.
                foreach (VELDETOGamePlace i in m_places)
                {
                    if (i.m_user == null)
                    {
                        i.m_state = VELDETOGamePlace.VELDETOGamePlaceState.VELDETOGamePlaceStateEmptyJoin;
                    }
                }
            }

            onEnterAsWaiter(c);
            if (m_view != null) m_view.enterAsWaiter();
        }

        protected virtual void onEnterAsWaiter(VELDETOGameContext c)
        {
        }

        // you are a waiter ... but you leave. destroy.
        public void leaveAsWaiter()
        {
            foreach (VELDETOGamePlace i in m_places)
            {
                i.leaveAsWaiter();
            }

            onLeaveAsWaiter();
            if (m_view != null) m_view.leaveAsWaiter();

            destroy();
        }

        protected virtual void onLeaveAsWaiter()
        {
        }

        // you are a player.
        public void enterAsPlayer(VELDETOGameContext c)
        {
            create();
            context(c);

            foreach (VELDETOGamePlace i in m_places)
            {
                i.enterAsPlayer();
            }

            onEnterAsPlayer(c);
            if (m_view != null) m_view.enterAsPlayer();
        }

        protected virtual void onEnterAsPlayer(VELDETOGameContext c)
        {
        }

        // you are a player ... but you leave. destroy.
        public void leaveAsPlayer()
        {
            foreach (VELDETOGamePlace i in m_places)
            {
                i.leaveAsPlayer();
            }

            onLeaveAsPlayer();
            if (m_view != null) m_view.leaveAsPlayer();

            destroy();
        }

        protected virtual void onLeaveAsPlayer()
        {
        }

        // you are a watcher.
        public void enterAsWatcher(VELDETOGameContext c)
        {
            create();
            context(c);

            foreach (VELDETOGamePlace i in m_places)
            {
                i.enterAsWatcher();
            }

            onEnterAsWatcher(c);
            if (m_view != null) m_view.enterAsWatcher();
        }

        protected virtual void onEnterAsWatcher(VELDETOGameContext c)
        {
        }

        // you are a watcher ... but you leave. destroy.
        public void leaveAsWatcher()
        {
            foreach (VELDETOGamePlace i in m_places)
            {
                i.leaveAsWatcher();
            }

            onLeaveAsWatcher();
            if (m_view != null) m_view.leaveAsWatcher();

            destroy();
        }

        protected virtual void onLeaveAsWatcher()
        {
        }

        // waiter user entered.
        public void waiterEnter(VELDETOGameUser user)
        {
            onWaiterEnter(user);
            if (m_view != null) m_view.waiterEnter(user);
        }

        protected virtual void onWaiterEnter(VELDETOGameUser user)
        {
        }

        // waiter user leaved.
        public void waiterLeave(VELDETOGameUser user)
        {
            onWaiterLeave(user);
            if (m_view != null) m_view.waiterLeave(user);
        }

        protected virtual void onWaiterLeave(VELDETOGameUser user)
        {
        }

        // player user entered.
        public void playerEnter(VELDETOGameUser user, VELDETOGamePlace place)
        {
            // The place takes the user first, so the hook and the view already see the new
            // occupant.
            place.playerEnter(user);
            onPlayerEnter(user, place);
            if (m_view != null) m_view.playerEnter(user, place);
        }

        protected virtual void onPlayerEnter(VELDETOGameUser user, VELDETOGamePlace place)
        {
        }

        // player user leaved.
        public void playerLeave(VELDETOGameUser user, VELDETOGamePlace place)
        {
            // The place drops the user before the hook and the view run.
            place.playerLeave(user);
            onPlayerLeave(user, place);
            if (m_view != null) m_view.playerLeave(user, place);
        }

        protected virtual void onPlayerLeave(VELDETOGameUser user, VELDETOGamePlace place)
        {
        }

        // watcher user entered.
        public void watcherEnter(VELDETOGameUser user)
        {
            onWatcherEnter(user);
            if (m_view != null) m_view.watcherEnter(user);
        }

        protected virtual void onWatcherEnter(VELDETOGameUser user)
        {
        }

        // wather user leaved.
        public void watcherLeave(VELDETOGameUser user)
        {
            onWatcherLeave(user);
            if (m_view != null) m_view.watcherLeave(user);
        }

        protected virtual void onWatcherLeave(VELDETOGameUser user)
        {
        }

        ////////////////////////////////////////////////////////////////
        // game impl

        // give places a new order.
        public void placeOrder(Dictionary<int, int> order)
        {
            // 重新排列位置信息，使得 key 用户在位置 order[key] 上

            if (order != null)
            {
                // Clone from places first.
                ArrayList reordered = new ArrayList(m_places);

                // Set new order.
                foreach (int uid in order.Keys)
                {
                    // Each key is looked up as a current place id, and its value is the 1-based
                    // target position. For example, with two places, {1:2, 2:1} swaps them, and
                    // after renumbering the old place 2 has id 1.
                    int i = order[uid];
                    int pid = uid;

                    VELDETOGamePlace p = placeById(pid);
                    // Keys and values must lie in [1, Count]. If two keys share a position, the
                    // one enumerated last wins there. Places not named keep their old slot.
                    reordered[i - 1] = p;
                }

                // The new order.
                m_places.Clear();
                // m_myPlace is reset and then set to the new id of my seat, or stays 0 if no seat
                // is mine.
                m_adapterHelper.m_myPlace = 0;
                for (int i = 0; i < reordered.Count; i++)
                {
                    VELDETOGamePlace p = reordered[i] as VELDETOGamePlace;
                    // Renumbering makes each id equal its index+1 again, which placeById depends
                    // on.
                    p.m_id = i + 1;
                    m_places.Add(p);
                    if (p.isMyPlace())
                        m_adapterHelper.m_myPlace = p.m_id;
                }
            }

            // The hook and the view are called even when order is null and nothing moved.
            onPlaceOrder(order);
            if (m_view != null) m_view.placeOrder(order);
        }

        protected virtual void onPlaceOrder(Dictionary<int, int> order)
        {
        }

        ////////////////////////////////////////////////////////////////
        // general

        public void gameMessage(string message, string title, float delay = 0)
        {
            // Only the view shows messages. With no view, the call does nothing.
            if (m_view != null) m_view.gameMessage(message, title, delay);
        }

        ////////////////////////////////////////////////////////////////
        // game

        public void gameBeginOffer()
        {
            foreach (VELDETOGamePlace i in m_places)
            {
                i.gameBeginOffer();
            }

            onGameBeginOffer();
            if (m_view != null) m_view.gameBeginOffer();
        }

        protected virtual void onGameBeginOffer()
        {
        }

        public void gameBeginVote(VELDETOGamePlace place, bool vote)
        {
            // Only the voting place records the vote. The other places are not notified.
            place.gameBeginVote(vote);

            onGameBeginVote(place, vote);
            if (m_view != null) m_view.gameBeginVote(place, vote);
        }

        protected virtual void onGameBeginVote(VELDETOGamePlace place, bool vote)
        {
        }

        public void gameBegin(bool begin)
        {
            // Every place gets the flag before the hook and the view, which is the same order used
            // by round, surrender and draw.
            foreach (VELDETOGamePlace i in m_places)
            {
                i.gameBegin(begin);
            }

            onGameBegin(begin);
            if (m_view != null) m_view.gameBegin(begin);
        }

        protected virtual void onGameBegin(bool begin)
        {
        }

        // Game end.
        public void gameEnd(VELDETOGameResult result)
        {
            foreach (VELDETOGamePlace i in m_places)
            {
                i.gameEnd();
            }

            onGameEnd(result);
            if (m_view != null) m_view.gameEnd(result);
        }

        protected virtual void onGameEnd(VELDETOGameResult result)
        {
        }

        public bool isGameRun()
        {
            return m_adapterHelper.isGameRun();
        }

        ///////////////////////////////////////////////////
        // round

        public void roundBeginOffer()
        {
            foreach (VELDETOGamePlace i in m_places)
            {
                i.roundBeginOffer();
            }

            onRoundBeginOffer();
            if (m_view != null) m_view.roundBeginOffer();
        }

        protected virtual void onRoundBeginOffer()
        {
        }

        public void roundBeginVote(VELDETOGamePlace place, bool vote)
        {
            place.roundBeginVote(vote);

            onRoundBeginVote(place, vote);
            if (m_view != null) m_view.roundBeginVote(place, vote);
        }

        protected virtual void onRoundBeginVote(VELDETOGamePlace place, bool vote)
        {
        }

        // Round begin.
        public void roundBegin(bool begin)
        {
            foreach (VELDETOGamePlace i in m_places)
            {
                i.roundBegin(begin);
            }

            onRoundBegin(begin);
            if (m_view != null) m_view.roundBegin(begin);
        }

        protected virtual void onRoundBegin(bool begin)
        {
        }

        // Round end.
        public void roundEnd(VELDETOGameRoundResult result)
        {
            foreach (VELDETOGamePlace i in m_places)
            {
                i.roundEnd();
            }

            onRoundEnd(result);
            if (m_view != null) m_view.roundEnd(result);
        }

        protected virtual void onRoundEnd(VELDETOGameRoundResult result)
        {
        }

        public bool isRoundRun()
        {
            return m_adapterHelper.isRoundRun();
        }

        ///////////////////////////////////////////////////
        // surrender

        public void surrenderOffer()
        {
            foreach (VELDETOGamePlace i in m_places)
            {
                i.surrenderOffer();
            }

            onSurrenderOffer();
            if (m_view != null) m_view.surrenderOffer();
        }

        protected virtual void onSurrenderOffer()
        {
        }

        public void surrenderVote(VELDETOGamePlace place, bool vote)
        {
            place.surrenderVote(vote);

            onSurrenderVote(place, vote);
            if (m_view != null) m_view.surrenderVote(place, vote);
        }

        protected virtual void onSurrenderVote(VELDETOGamePlace place, bool vote)
        {
        }

        // Surrender
        public void surrender(bool surrender)
        {
            foreach (VELDETOGamePlace i in m_places)
            {
                i.surrender(surrender);
            }

            onSurrender(surrender);
            if (m_view != null) m_view.surrender(surrender);
        }

        protected virtual void onSurrender(bool surrender)
        {
        }

        ///////////////////////////////////////////////////
        // draw

        public void drawOffer(bool offer)
        {
            foreach (VELDETOGamePlace i in m_places)
            {
                i.drawOffer();
            }

            onDrawOffer();
            // Only the view receives the offer flag. The places and onDrawOffer are called without
            // it.
            if (m_view != null) m_view.drawOffer(offer);
        }

        protected virtual void onDrawOffer()
        {
        }

        public void drawVote(VELDETOGamePlace place, bool vote)
        {
            place.drawVote(vote);

            onDrawVote(place, vote);
            if (m_view != null) m_view.drawVote(place, vote);
        }

        protected virtual void onDrawVote(VELDETOGamePlace place, bool vote)
        {
        }

        // Draw the game.
        public void draw(bool draw)
        {
            foreach (VELDETOGamePlace i in m_places)
            {
                i.draw(draw);
            }

            onDraw(draw);
            if (m_view != null) m_view.draw(draw);
        }

        protected virtual void onDraw(bool draw)
        {
        }

        ///////////////////////////////////////////////////
        // turn

        public void turnOffers(ArrayList places)
        {
            foreach (VELDETOGamePlace i in m_places)
            {
                // Every place's timer is refreshed. Places in the list get turnOffer(), and the
                // rest are told which places hold the turn. Membership uses ArrayList.Contains,
                // which compares with Equals.
                i.timerUpdate();
                if (places.Contains(i))
                    i.turnOffer();
                else
                    i.turnOffers(places);
            }

            onTurnOffers(places);
            if (m_view != null) m_view.turnOffers(places);
        }

        protected virtual void onTurnOffers(ArrayList places)
        {
        }

        public void turnOffer(VELDETOGamePlace place)
        {
            foreach (VELDETOGamePlace i in m_places)
            {
                i.timerUpdate();
                // Here the match is by m_id, not by object. Other places get turnOffer(place) so
                // they know who holds the turn.
                if (i.m_id == place.m_id)
                    i.turnOffer();
                else
                    i.turnOffer(place);
            }

            onTurnOffer(place);
            if (m_view != null) m_view.turnOffer(place);
        }

        protected virtual void onTurnOffer(VELDETOGamePlace place)
        {
        }

        ////////////////////////////////////////////////////////////////
        // Offer cancel

        public void turnOfferCancel(bool cancel, VELDETOGamePlace place)
        {
            foreach (VELDETOGamePlace i in m_places)
            {
                i.timerUpdate();
            }
        }

        protected virtual void onTurnOfferCancel(bool cancel, VELDETOGamePlace place)
        {
        }

        ////////////////////////////////////////////////////////////////

        public void turnMake(bool make)
        {
            foreach (VELDETOGamePlace i in m_places)
            {
                i.timerUpdate();
                i.turnMake(make);
            }

            onTurnMake(make);
            if (m_view != null) m_view.turnMake(make);
        }

        protected virtual void onTurnMake(bool make)
        {
        }

        public void turnMake(bool make, VELDETOGamePlace place)
        {
            foreach (VELDETOGamePlace i in m_places)
            {
                i.timerUpdate();
                // The acting place gets turnMake(make), and the others also receive which place
                // made the move.
                if (i.m_id == place.m_id)
                    i.turnMake(make);
                else
                    i.turnMake(make, place);
            }

            onTurnMake(make, place);
            if (m_view != null) m_view.turnMake(make, place);
        }

        protected virtual void onTurnMake(bool make, VELDETOGamePlace place)
        {
        }

        public bool canEnter()
        {
            // Example traces: with m_joinType 2 or m_waiter set and no game running, the result is
            // checkBalance(). With a running game, or neither condition, it is false.
            if (m_adapterHelper.m_joinType == 2 || m_adapterHelper.m_waiter)
            {
                if (isGameRun() == false)
                {
                    return m_convention.checkBalance();
                }
            }

            return false;
        }

		public virtual void serialize(string turn, string path)
		{
            // The reply is delivered to onQualities.
            LGApplication.app().session().httpSend(path, turn, onQualities, true);
		}

        //only called by serialize
		private void onQualities(LGEvent e)
        {
            // The reply must be JSON with a "qualities" list of objects holding "context" and
            // "qvalue". A missing key throws KeyNotFoundException.
            string json = (e.m_data as LGHttpString).responseString();
            Debug.LogWarning(json);
            Dictionary<string, object> dictionary = MiniJson.JsonDecode(json) as Dictionary<string, object>;
            List<object> qualities = dictionary["qualities"] as List<object>;
            m_tenzor = "";
            double bestQValue = 0;
            foreach (object ob in qualities)
            {
                Dictionary<string, object> infos = ob as Dictionary<string, object>;
                string context = infos["context"] as string;
                double qvalue = System.Convert.ToDouble(infos["qvalue"]);

                // The comparison is strict and starts from 0. For qvalues 0.2, 0.7, 0.7 the first
                // 0.7 context is kept. An empty list or all values ≤ 0 leave m_tenzor as "".
                if (qvalue > bestQValue)
                {
                    bestQValue = qvalue;
                    m_tenzor = context;
                }
            }
            // The coroutine is started on the application root object.
            LGApplication.root().StartCoroutine(WaitForFunction());
        }

        private IEnumerator WaitForFunction()
        {

            yield return new WaitForSeconds(2);
            // m_tenzor is read after the two-second wait, so a newer reply arriving in that window
            // changes what this call delivers. It is cleared afterwards.
            onSerialize(m_tenzor);
            m_tenzor = "";
        }

        public virtual void onSerialize(string turn)
        {
            
		}

		public void receive(LGError error, LGData data)
        {
            foreach (VELDETOGamePlace i in m_places)
            {
                // The error is passed only to onReceive. Places and the view receive only the
                // data.
                i.receive(data);
            }

            onReceive(error, data);
            if (m_view != null) m_view.receive(data);
        }

        protected virtual void onReceive(LGError error, LGData data)
        {
        }

        public void turnTimeIsUpForPlace(VELDETOGamePlace place)
        {
            place.turnTimeIsUpForPlace();

            onTurnTimeIsUpForPlace(place);
            if (m_view != null) m_view.turnTimeIsUpForPlace(place);
        }

        // the Turn count down time is up for some place.
        protected virtual void onTurnTimeIsUpForPlace(VELDETOGamePlace place)
        {
        }

        public void gameTimeIsUpForPlace(VELDETOGamePlace place)
        {
            // The place gets the same turn time-out call as in turnTimeIsUpForPlace. The two
            // methods differ only in which hook and which view method follow.
            place.turnTimeIsUpForPlace();

            onGameTimeIsUpForPlace(place);
            if (m_view != null) m_view.gameTimeIsUpForPlace(place);
        }

        // the Game count down time is up for some place.
        protected virtual void onGameTimeIsUpForPlace(VELDETOGamePlace place)
        {
        }

        ////////////////////////////////////////////////////////////////
        // vote

        public void votingStarted(string subject)
        {
            foreach (VELDETOGamePlace i in m_places)
            {
                i.votingStarted(subject);
            }

            onVotingStarted(subject);
            if (m_view != null) m_view.votingStarted(subject);
        }

        protected virtual void onVotingStarted(string subject)
        {
        }

        public void votingAccept(string subject, VELDETOGamePlace place)
        {
            place.votingAccept(subject);

            onVotingAccept(subject, place);
            if (m_view != null) m_view.votingAccept(subject, place);
        }

        protected virtual void onVotingAccept(string subject, VELDETOGamePlace place)
        {
        }

        public void votingSuccessful(string subject)
        {
            foreach (VELDETOGamePlace i in m_places)
            {
                i.votingSuccessful(subject);
            }

            onVotingSuccessful(subject);
            if (m_view != null) m_view.votingSuccessful(subject);
        }

        protected virtual void onVotingSuccessful(string subject)
        {
        }

        public void votingFailed(string subject)
        {
            foreach (VELDETOGamePlace i in m_places)
            {
                i.votingFailed(subject);
            }

            onVotingFailed(subject);
            if (m_view != null) m_view.votingFailed(subject);
        }

        protected virtual void onVotingFailed(string subject)
        {
        }

        ////////////////////////////////////////////////////////////////
        // custom api

        public void saveRecoverData(LGError error, int sid)
        {
            // Neither places nor the view are told. Only the hook sees the save result.
            onSaveRecoverData(error, sid);
        }

        protected virtual void onSaveRecoverData(LGError error, int sid)
        {
        }

        public void loadRecoverData(LGError error, LGData data, bool immediate)
        {
            foreach (VELDETOGamePlace i in m_places)
            {
                // The error is passed only to the hook. Places and the view get the data and the
                // immediate flag.
                i.loadRecoverData(data, immediate);
            }

            onLoadRecoverData(error, data, immediate);
            if (m_view != null) m_view.loadRecoverData(data, immediate);
        }

        protected virtual void onLoadRecoverData(LGError error, LGData data, bool immediate)
        {
        }

        public void random(LGError error, string data)
        {
            onRandom(error, data);
        }

        protected virtual void onRandom(LGError error, string data)
        {
        }

        public void shuffle(LGError error, string data)
        {
            onShuffle(error, data);
        }

        protected virtual void onShuffle(LGError error, string data)
        {
        }

        ////////////////////////////////////////////////////////////////
        // Results calculate.

        // Get win in game end for place.
        public int getWinForPlace(VELDETOGamePlace place)
        {
            // Returns 0 unless a subclass overrides onGetWinForPlace.
            return onGetWinForPlace(place);
        }

        protected virtual int onGetWinForPlace(VELDETOGamePlace place)
        {
            return 0;
        }

        ////////////////////////////////////////////////////////////////
        // Send game messages.

        // Send game message about "game end" to the server.
        public virtual void onSendGameEndBefore()
        {
        }

        public virtual void onSendGameEndAfter()
        {
        }

        // Send game message about "round end" to the server.
        public virtual void onSendRoundEndBefore()
        {
        }

        public virtual void onSendRoundEndAfter()
        {
        }

        // Send game message about "player surrender" to the server.
        public virtual void onSendSurrenderBefore(VELDETOGamePlace place)
        {
        }

        public virtual void onSendSurrenderAfter(VELDETOGamePlace place)
        {
        }

        // Send game message about "player draw" to the server.
        public virtual void onSendDrawBefore()
        {
        }

        public virtual void onSendDrawAfter()
        {
        }

        // Send game message about "player miss(quit)" to the server.
        public virtual void onSendPlayerDropBefore(VELDETOGamePlace place)
        {
        }

        public virtual void onSendPlayerDropAfter(VELDETOGamePlace place)
        {
        }

        // Send game message about "place drop" to the server.
        public virtual void onSendPlaceDropBefore(VELDETOGamePlace place)
        {
        }

        public virtual void onSendPlaceDropAfter(VELDETOGamePlace place)
        {
        }

        // Send game messasge about "player miss(quit) conditionally" to the server.
        public virtual void onSendMissBefore(VELDETOGamePlace place)
        {
        }

        public virtual void onSendMissAfter(VELDETOGamePlace place)
        {
        }
    }
}
