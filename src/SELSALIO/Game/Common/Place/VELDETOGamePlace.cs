/*
 * Models one seat at a game table: its server place data, the seated user, its display state and
 * light, and its scores, and keeps an optional view in step. Nearly every public method follows
 * one order: update the state where needed, call a protected virtual hook for subclasses, then
 * pass the same event to the view if one is attached. The state comes from occupancy: a seated
 * user gives Occupy, and an empty seat gives EmptyJoin when the game accepts entry and Empty
 * otherwise. The seat and its VELDETOGameUser point to each other and clear those links on
 * destroy.
 */
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Models;
using System.Collections;

namespace SELSALIO.Game.Common.Place
{
    public class VELDETOGamePlace : VELDETOGameObject, ILGMGamePlace
    {
        /// <summary>
        /// Display state read by the view. Miss survives the round offer, vote and begin calls,
        /// while timerUpdate replaces any state with Active or Light.
        /// </summary>
        public enum VELDETOGamePlaceState
        {
            VELDETOGamePlaceStateNone = 0,
            VELDETOGamePlaceStateLight,
            VELDETOGamePlaceStateActive,
            VELDETOGamePlaceStateShine,
            VELDETOGamePlaceStateEmpty,
            VELDETOGamePlaceStateEmptyJoin,
            VELDETOGamePlaceStateOccupy,
            VELDETOGamePlaceStateOccupyVote,
            VELDETOGamePlaceStateMiss,
            VELDETOGamePlaceStateMissEmpty,
        }

        /// <summary>
        /// Highlight colour of the seat; game events and timer updates in this class set only White
        /// and Green.
        /// </summary>
        public enum VELDETOGamePlaceLight
        {
            VELDETOGamePlaceLightNone = 0,
            VELDETOGamePlaceLightWhite,
            VELDETOGamePlaceLightRed,
            VELDETOGamePlaceLightYellow,
            VELDETOGamePlaceLightGreen,
            VELDETOGamePlaceLightBlue
        }

        /// <summary>
        /// Server seat data that supplies the id, the running flag and the turn and game times.
        /// </summary>
        public VELDETOPlace    m_place;

        public VELDETOGameUser _m_user;

        public VELDETOGameUser m_user
        {
            get { return _m_user; }
            set { _m_user = value; }
        }

        protected ILGVGamePlace _m_view;
        public VELDETOGame     m_game;
        /// <summary>
        /// The scores are plain values; setScoreGame and setScoreRound also send the new score to
        /// the view, but direct assignment does not.
        /// </summary>
        public int         _m_scoreGame;

        public int m_scoreGame
        {
            get { return _m_scoreGame; }
            set { _m_scoreGame = value; }
        }

        public int         _m_scoreRound;

        public int m_scoreRound
        {
            get { return _m_scoreRound; }
            set { _m_scoreRound = value; }
        }

        public int _m_scoreOrder;

        public int m_scoreOrder
        {
            get { return _m_scoreOrder; }
            set { _m_scoreOrder = value; }
        }

        private VELDETOGamePlaceState   _m_state;

        public VELDETOGamePlaceState m_state
        {
            get { return _m_state; }
            set { _m_state = value; }
        }

        private VELDETOGamePlaceLight   _m_light;

        public VELDETOGamePlaceLight m_light
        {
            get => _m_light;
            set => _m_light = value;
        }

        /// <summary>
        /// Builds an empty seat with no game; assigning m_view goes through the property setter and
        /// therefore through onSetView.
        /// </summary>
        public VELDETOGamePlace()
        {
	        m_id = 0;
	        
	        m_place = null;
	        m_view  = null;
	        m_user  = null;
	        m_game  = null;

	        m_state = VELDETOGamePlaceState.VELDETOGamePlaceStateNone;
	        m_light = VELDETOGamePlaceLight.VELDETOGamePlaceLightNone;

	        m_scoreGame = 0;
	        m_scoreRound = 0;
        }

        public VELDETOGamePlace(int id, VELDETOPlace place, VELDETOUser user)
        {
	        // A non-positive id is ignored, and setPlace then overwrites m_id with the place's id.
	        // With id 3 and a place whose id is 7, the seat ends up with 7.
	        if (id > 0) {
		        m_id = id;
	        }

	        if (place != null) {
		        setPlace(place);
	        }

	        m_view = null;

	        // Builds a new game user from the user's id and links it back to this seat, so the two
	        // refer to each other.
	        if (user != null) {
		        setUser(new VELDETOGameUser(user.m_id));
                m_user.m_place = this;
	        }

	        m_game = null;

	        m_state = VELDETOGamePlaceState.VELDETOGamePlaceStateNone;
	        m_light = VELDETOGamePlaceLight.VELDETOGamePlaceLightNone;

	        m_scoreGame = 0;
	        m_scoreRound = 0;
        }
        
        /// <summary>
        /// Requires m_game to be set, because it is read without a null check.
        /// </summary>
        public int gameId()
        {
	        return m_game.gameId();
        }
        
        /// <summary>
        /// A null place clears the reference but keeps the previous m_id.
        /// </summary>
        public void setPlace(VELDETOPlace place)
        {
	        m_place = place;
	        if (m_place != null) {
		        m_id = m_place.m_id;
	        }
        }
        
        public void setUser(VELDETOGameUser user)
        {
	        m_user = user;
        }

        public static int g_placeGuid;

        /// <summary>
        /// The setter first points the view's model back at this seat, then stores the view through
        /// the virtual onSetView so subclasses can react. Assigning null just clears the stored
        /// view.
        /// </summary>
        public ILGVGamePlace m_view
        {
            get { return _m_view; }
            set
            {
                if (value != null && value.m_model != this)
                {
                    value.m_model = this;
                }
                onSetView(value);
            }
        }

        protected virtual void onSetView(ILGVGamePlace view)
        {
	        _m_view = view;
        }

        /// <summary>
        /// Setting the state or light through these setters refreshes the view; assigning the
        /// properties directly does not.
        /// </summary>
        public void setState(VELDETOGamePlaceState state)
        {
            m_state = state;
	        if (m_view != null) {
		        m_view.update();
	        }
        }

        public void setLight(VELDETOGamePlaceLight light)
        {
            m_light = light;
            if (m_view != null) {
		        m_view.update();
	        }
        }

        /// <summary>
        /// The user is created before the state is chosen, the hook runs next, and the view is
        /// created last so it reads the final state. When no user is seated, canEnter reads m_game,
        /// so m_game must be set by then.
        /// </summary>
        public void create()
        {
            if (m_user != null)
            {
                m_user.create();
            }

            if (m_user != null) { 
		        m_state = VELDETOGamePlaceState.VELDETOGamePlaceStateOccupy;
	        }
	        else if (canEnter()) {
		        m_state = VELDETOGamePlaceState.VELDETOGamePlaceStateEmptyJoin;
	        }
	        else {
		        m_state = VELDETOGamePlaceState.VELDETOGamePlaceStateEmpty;
	        }

	        onCreate();
            
	        if (m_view != null) {
		        m_view.create();
	        }
        }
        
        protected override bool onCreate()
        {
            return true;
        }

        /// <summary>
        /// Teardown runs the hook first, then destroys the seated user, the view and the event
        /// subscriptions, and finally drops the view and game references. VELDETOGameUser.destroy
        /// already clears this seat's user when its m_place is set; the explicit setUser(null)
        /// covers a user without that link.
        /// </summary>
        public void destroy()
        {
            onDestroy();
           
            if (m_user != null) {
                m_user.destroy();
                setUser (null);
            }
			
			if (m_view != null) {
				m_view.destroy();
			}

			eventUnsignAll();
	        
			m_view = null;		
			m_game = null;
        }

		protected override void onDestroy()
        {
        }

		/// <summary>
		/// Cancels any pending delayed clear before running onClear, so a scheduled clear cannot
		/// fire after an immediate one.
		/// </summary>
		public void clear()
		{
			eventUnsign(uniqueName(), onClearSchedule);
			eventUnschedule(uniqueName());

			onClear();
		}

		/// <summary>
		/// Replaces any pending delayed clear with a new one. The delay is multiplied by 1000 and
		/// truncated to a long, so 0.75 becomes 750. When it fires, onClearSchedule calls clear,
		/// which removes the schedule and runs onClear.
		/// </summary>
		public void clear(float delay)
		{
            eventUnsign(uniqueName(), onClearSchedule);
            eventUnschedule(uniqueName());
			
			eventSign(uniqueName(), onClearSchedule);
            eventSchedule(uniqueName(), 1, 1, (long) (delay * 1000), this);
		}

		protected virtual void onClearSchedule(LGEvent e)
		{
			clear();
		}

		protected virtual void onClear()
		{
		}

		/// <summary>
		/// None of the enter and leave methods for creator, waiter, player and watcher change the
		/// seat state; each runs its hook and then the matching view method.
		/// </summary>
		public void enterAsCreator()
		{
	        onEnterAsCreator();

	        if (m_view != null) {
		        m_view.enterAsCreator();
	        }
        }
        
		protected virtual void onEnterAsCreator()
        {
        }

		public void leaveAsCreator()
		{
		    onLeaveAsCreator();

		    if (m_view != null) {
                m_view.leaveAsCreator();
            }
        }
        
		protected virtual void onLeaveAsCreator()
        {
        }

		public void enterAsWaiter()
		{
		    onEnterAsWaiter();

		    if (m_view != null) {
                m_view.enterAsWaiter();
            }
        }
        
		protected virtual void onEnterAsWaiter()
        {
        }

		public void leaveAsWaiter()
		{
		    onLeaveAsWaiter();

		    if (m_view != null) {
                m_view.leaveAsWaiter();
            }
        }
        
		protected virtual void onLeaveAsWaiter()
        {
        }

		public void enterAsPlayer()
		{
		    onEnterAsPlayer();

		    if (m_view != null) {
                m_view.enterAsPlayer();
            }
        }
        
		protected virtual void onEnterAsPlayer()
        {
        }

		public void leaveAsPlayer()
		{
			onLeaveAsPlayer();

			if (m_view != null) {
				m_view.leaveAsPlayer();
			}
        }
        
		protected virtual void onLeaveAsPlayer()
        {
        }

		public void enterAsWatcher()
		{
		    onEnterAsWatcher();

		    if (m_view != null) {
                m_view.enterAsWatcher();
            }
        }
        
		protected virtual void onEnterAsWatcher()
        {
        }

		public void leaveAsWatcher()
		{
		    onLeaveAsWatcher();

		    if (m_view != null) {
                m_view.leaveAsWatcher();
            }
        }
         
		protected virtual void onLeaveAsWatcher()
        {
        }

		/// <summary>
		/// The user must be non-null because its back link is set here; the seat becomes Occupy
		/// before the hook and the view are told.
		/// </summary>
		public void playerEnter(VELDETOGameUser user)
		{
            setUser(user);
            user.m_place = this;
            m_state = VELDETOGamePlaceState.VELDETOGamePlaceStateOccupy;

		    onPlayerEnter(user);

		    if (m_view != null) {
                m_view.playerEnter();
            }
        }
        
		protected virtual void onPlayerEnter(VELDETOGameUser user)
        {
        }

		public void playerLeave(VELDETOGameUser user)
		{
			// The view is told while the leaving user is still seated, before that user is
			// destroyed.
			if (m_view != null) {
				m_view.playerLeaveBefore();
			}
			
			// Requires a seated user. Destroying it resets its id and clears its links, which
			// already empties this seat when the link is set, so the next setUser(null) repeats
			// that step in that case.
			m_user.destroy();
            setUser(null);
			
			if (canEnter()) {
				m_state = VELDETOGamePlaceState.VELDETOGamePlaceStateEmptyJoin;
			}
			else {
				m_state = VELDETOGamePlaceState.VELDETOGamePlaceStateEmpty;
			}
            m_light = VELDETOGamePlaceLight.VELDETOGamePlaceLightWhite;

            // If the argument is the seated user object, the hook receives it after destroy has
            // reset its id to 0.
            onPlayerLeave(user);

		    if (m_view != null) {
                m_view.playerLeave();
            }
        }
        
		protected virtual void onPlayerLeave(VELDETOGameUser user)
        {
        }

		public void gameBeginOffer()
		{
		    // Every seat becomes OccupyVote during a game offer, whether or not a user sits in it.
		    m_state = VELDETOGamePlaceState.VELDETOGamePlaceStateOccupyVote;

		    onGameBeginOffer();

		    if (m_view != null) {
                m_view.gameBeginOffer();
            }
        }
        
		protected virtual void onGameBeginOffer()
        {
        }

		public void gameBeginVote(bool vote)
		{
		    // Only a yes vote turns the seat to Shine and Green; a no vote keeps the current state
		    // and light.
		    if (vote) {
                m_state = VELDETOGamePlaceState.VELDETOGamePlaceStateShine;
                m_light = VELDETOGamePlaceLight.VELDETOGamePlaceLightGreen;
            }

		    onGameBeginVote(vote);

		    if (m_view != null) {
                m_view.gameBeginVote(vote);
            }
        }
        
        protected virtual void onGameBeginVote(bool vote)
        {
        }

		public void gameBegin(bool begin)
		{
			// Whatever the begin flag, the state is rebuilt from occupancy and the light is reset
			// to White.
			if (m_user != null) { 
				m_state = VELDETOGamePlaceState.VELDETOGamePlaceStateOccupy;
			}
			else if (canEnter()) {
				m_state = VELDETOGamePlaceState.VELDETOGamePlaceStateEmptyJoin;
			}
			else {
				m_state = VELDETOGamePlaceState.VELDETOGamePlaceStateEmpty;
			}

            m_light = VELDETOGamePlaceLight.VELDETOGamePlaceLightWhite;

            onGameBegin(begin);

		    if (m_view != null) {
                m_view.gameBegin(begin);
            }
        }
        
		protected virtual void onGameBegin(bool begin)
        {
        }

		public void gameEnd()
		{
			if (m_user != null) { 
				m_state = VELDETOGamePlaceState.VELDETOGamePlaceStateOccupy;
			}
			else if (canEnter()) {
				m_state = VELDETOGamePlaceState.VELDETOGamePlaceStateEmptyJoin;
			}
			else {
				m_state = VELDETOGamePlaceState.VELDETOGamePlaceStateEmpty;
			}

			// The view is refreshed with the rebuilt state before the hook and the gameEnd notice;
			// the light is left as it was.
			if (m_view != null) {
				m_view.update();
			}

		    onGameEnd();

		    if (m_view != null) {
                m_view.gameEnd();
            }
        }
        
		protected virtual void onGameEnd()
        {
        }

		public void roundBeginOffer()
		{
            // A seat in Miss keeps that state through the round offer.
            if (m_state != VELDETOGamePlaceState.VELDETOGamePlaceStateMiss)
            {
                m_state = VELDETOGamePlaceState.VELDETOGamePlaceStateOccupyVote;
            }

		    onRoundBeginOffer();

		    if (m_view != null) {
                m_view.roundBeginOffer();
            }
        }
        
		protected virtual void onRoundBeginOffer()
        {
        }

		public void roundBeginVote(bool vote)
		{
            // Unlike gameBeginVote, this does not check the vote value: every seat not in Miss
            // becomes Shine and Green.
            if (m_state != VELDETOGamePlaceState.VELDETOGamePlaceStateMiss)
            {
                m_state = VELDETOGamePlaceState.VELDETOGamePlaceStateShine;
                m_light = VELDETOGamePlaceLight.VELDETOGamePlaceLightGreen;
            }

            onRoundBeginVote(vote);

		    if (m_view != null) {
                m_view.roundBeginVote(vote);
            }
        }
        
		protected virtual void onRoundBeginVote(bool vote)
        {
        }

		public void roundBegin(bool begin)
		{
            // Starting a round sets every seat not in Miss to Occupy, even an empty one.
            if (m_state != VELDETOGamePlaceState.VELDETOGamePlaceStateMiss)
            {
                m_state = VELDETOGamePlaceState.VELDETOGamePlaceStateOccupy;
            }
            onRoundBegin(begin);

		    if (m_view != null) {
                m_view.roundBegin(begin);
            }
        }
        
		protected virtual void onRoundBegin(bool begin)
        {
        }

		/// <summary>
		/// From here to turnMake, each method only runs its hook and passes the event to the view,
		/// without touching the state.
		/// </summary>
		public void roundEnd()
		{
		    onRoundEnd();

		    if (m_view != null) {
                m_view.roundEnd();
            }
        }
        
		protected virtual void onRoundEnd()
        {
        }

		public void surrenderOffer()
		{
		    onSurrenderOffer();

		    if (m_view != null) {
                m_view.surrenderOffer();
            }
        }
        
		protected virtual void onSurrenderOffer()
        {
        }

		public void surrenderVote(bool vote)
		{
            onSurrenderVote(vote);

		    if (m_view != null) {
                m_view.surrenderVote(vote);
            }
        }
        
		protected virtual void onSurrenderVote(bool vote)
        {
        }

		public void surrender(bool surrender)
		{
            onSurrender(surrender);

		    if (m_view != null) {
                m_view.surrender(surrender);
            }
        }
        
		protected virtual void onSurrender(bool surrender)
        {
        }

		public void drawOffer()
		{
            onDrawOffer();

		    if (m_view != null) {
                m_view.drawOffer();
            }
        }
        
		protected virtual void onDrawOffer()
        {
        }

		public void drawVote(bool vote)
		{
		    onDrawVote(vote);

		    if (m_view != null) {
                m_view.drawVote(vote);
            }
        }
        
		protected virtual void onDrawVote(bool vote)
        {
        }

		public void draw(bool draw)
		{
            onDraw(draw);

		    if (m_view != null) {
                m_view.draw(draw);
            }
        }
        
		protected virtual void onDraw(bool draw)
        {
        }

		public void turnOffer()
		{
            onTurnOffer();

		    if (m_view != null) {
                m_view.turnOffer();
            }
        }
        
		protected virtual void onTurnOffer()
        {
        }
		
		public void turnOffer(VELDETOGamePlace place)
		{
		    onTurnOffer(place);

		    if (m_view != null) {
                m_view.turnOffer(place);
            }
        }
        
		protected virtual void onTurnOffer(VELDETOGamePlace place)
        {
        }

		public void turnOffers(ArrayList places)
		{
		    onTurnOffers(places);

		    if (m_view != null) {
                m_view.turnOffers(places);
            }
        }
        
		protected virtual void onTurnOffers(ArrayList places)
        {
        }

		public void turnMake(bool make)
		{
			onTurnMake(make);

			if (m_view != null) {
                m_view.turnMake(make);
            }
        }
        
		protected virtual void onTurnMake(bool make)
        {
        }

		public void turnMake(bool make, VELDETOGamePlace place)
		{
			onTurnMake(make, place);

			if (m_view != null) {
                m_view.turnMake(make, place);
            }
        }
        
		protected virtual void onTurnMake(bool make, VELDETOGamePlace place)
        {
        }

		public bool isOccupy()
		{
	        // A seat counts as occupied only with both server seat data and a seated user.
	        return (m_place != null) && (m_user != null);
        }

		public bool isMyPlace()
		{
			if (m_place == null) {
				return false;
			}
	        
		    return m_place.isMyPlace();
        }

		public bool isTurn()
		{
	        // Only timerUpdate sets Active, and only while the place is running, so this reflects
	        // the last timer update.
	        return m_state == VELDETOGamePlaceState.VELDETOGamePlaceStateActive;
        }

		public void setScoreGame(int score)
		{
		    m_scoreGame = score;

		    if (m_view != null) {
                m_view.setScoreGame(score);
            }
        }

		public void setScoreRound (int score)
		{
		    m_scoreRound = score;

		    if (m_view != null) {
                m_view.setScoreRound(score);
            }
        }

		public int turnTime()
		{
	        // Outside a running round, this returns the full allowance m_turnTime; during a round,
	        // the remaining m_currentTurnTime. Requires m_game and m_place to be set.
	        if (!m_game.isRoundRun()) {
		        return m_place.m_turnTime;
	        }
	        
	        return m_place.m_currentTurnTime;
        }

		public int gameTime()
		{
	        if (!m_game.isRoundRun()) {
		        return m_place.m_gameTime;
	        }
	        
	        return m_place.m_currentGameTime;
        }

		public float totalTime()
		{
	        // Adds the two times as a float; for example, a game time of 300 and a turn time of 30
	        // give 330.
	        return gameTime() + turnTime();
        }

		public int initialTurnTime()
		{
	        return m_place.m_turnTime;
        }

		public int initialGameTime()
		{
	        return m_place.m_gameTime;
        }

		public void timerUpdate()
		{
	        // Overwrites any state, including Miss or Occupy, with Active when the place is
	        // running and Light otherwise. The hook then sets the light before the view updates.
	        m_state = m_place.m_running ? VELDETOGamePlaceState.VELDETOGamePlaceStateActive : VELDETOGamePlaceState.VELDETOGamePlaceStateLight;

	        onTimerUpdate();

	        if (m_view != null) {
		        m_view.update();
	        }
        }
        
		protected virtual void onTimerUpdate()
        {
			// Green while running and White otherwise; an override that does not call the base
			// leaves the light unchanged.
			if (m_place.m_running) {
				m_light = VELDETOGamePlaceLight.VELDETOGamePlaceLightGreen;
			}
			else {
				m_light = VELDETOGamePlaceLight.VELDETOGamePlaceLightWhite;
			}
        }

		public bool canEnter()
		{
            // A seat accepts entry only when the game does and nobody sits in it; m_game must be
            // set.
            return m_game.canEnter() && (m_user == null);
        }

		/// <summary>
		/// Incoming data, timeouts, voting notices and recovery data below follow the same
		/// hook-then-view order without changing the seat state.
		/// </summary>
		public void receive (LGData data)
		{
			onReceive (data);

			if (m_view != null) {
				m_view.receive (data);
			}
		}

		protected virtual void onReceive(LGData data)
		{
		}

		public void turnTimeIsUpForPlace()
		{
			onTurnTimeIsUpForPlace();

			if (m_view != null) {
				m_view.turnTimeIsUpForPlace();
			}
		}
		
		protected virtual void onTurnTimeIsUpForPlace()
		{
		}

		public void gameTimeIsUpForPlace()
		{
			onGameTimeIsUpForPlace();

			if (m_view != null) {
				m_view.gameTimeIsUpForPlace();
			}
		}
		
		protected virtual void onGameTimeIsUpForPlace()
		{
		}

		public void votingStarted(string subject)
		{
			onVotingStarted(subject);

			if (m_view != null) {
				m_view.votingStarted(subject);
			}
		}
		
		protected virtual void onVotingStarted(string subject)
		{
		}

		public void votingAccept(string subject)
		{
			onVotingAccept(subject);

			if (m_view != null) {
				m_view.votingAccept(subject);
			}
		}
		
		protected virtual void onVotingAccept(string subject)
		{
		}

		public void votingSuccessful(string subject)
		{
			onVotingSuccessful(subject);

			if (m_view != null) {
				m_view.votingSuccessful(subject);
			}
		}
		
		protected virtual void onVotingSuccessful(string subject)
		{
		}

		public void votingFailed(string subject)
		{
			onVotingFailed(subject);
	        
			if (m_view != null) {
				m_view.votingFailed(subject);
			}
		}
		
		protected virtual void onVotingFailed(string subject)
		{
		}

		/// <summary>
		/// The immediate flag is passed unchanged to both the hook and the view.
		/// </summary>
		public void loadRecoverData(LGData data, bool immediate)
		{
			onLoadRecoverData (data, immediate);
	        
			if (m_view != null) {
				m_view.loadRecoverData(data, immediate); 
			}
		}	
        
		protected virtual void onLoadRecoverData(LGData data, bool immediate)
		{
		}
    }
}
