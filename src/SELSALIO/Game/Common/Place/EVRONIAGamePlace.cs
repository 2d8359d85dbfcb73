/*
 * A Unity UI view for one seat at a game table, paired with a VELDETOGamePlace model whose state
 * it draws. onAwake builds optional child views from prefabs under their anchors: three timers,
 * five coloured shine overlays, a base holding the user view and join buttons, and score labels.
 * onStart then signs and schedules a repeating event that drives onTimer, and update() re-reads
 * the model to set timers, shines, buttons and opacity. Game events reach the seat through public
 * methods that refresh where needed and then call an empty protected virtual hook for subclasses
 * to override.
 */
using System.Collections;
using SELSALIO.Common;
using UnityEngine;
using SELSALIO.Common.Events;
using UnityEngine.UI;
using System;

namespace SELSALIO.Game.Common.Place
{
	/// <summary>
	/// Paired with its model through m_model; onCreate, onStart and update dereference m_placeBase,
	/// so placeBasePrefab must be assigned.
	/// </summary>
	public class EVRONIAGamePlace : EVRONIAGameObject, ILGVGamePlace
	{
		/// <summary>
		/// Each prefab is optional: onAwake instantiates it under the matching RectTransform below
		/// only when it is set, otherwise the related component field stays null.
		/// </summary>
		[SerializeField] protected GameObject placeBasePrefab;
		[SerializeField] protected GameObject placeTimerGamePrefab;
		[SerializeField] protected GameObject placeTimerTurnPrefab;
		[SerializeField] protected GameObject placeTimerSinglePrefab;
		[SerializeField] protected GameObject placeShinePrefab;
		[SerializeField] protected GameObject placeScorePrefab;
		[SerializeField] protected RectTransform placeBasePlace;
		[SerializeField] protected RectTransform placeTimerGamePlace;
		[SerializeField] protected RectTransform placeTimerTurnPlace;
		[SerializeField] protected RectTransform placeTimerSinglePlace;
		[SerializeField] protected RectTransform placeShinePlace;
		[SerializeField] protected RectTransform placeScorePlace;
		/// <summary>
		/// Linked as the user's nick in onCreate only when m_nickControlledByPlace is false and
		/// this is assigned.
		/// </summary>
		[SerializeField] protected Text m_overrideNick;

		/// <summary>
		/// Set by the static place factory from its align argument.
		/// </summary>
		public string m_align { get; set; }
		public ILGVGame _m_game;
		protected VELDETOGamePlace _m_model;
		/// <summary>
		/// Read by update only when the seat has no user: true shows the join button, false shows
		/// the join-no button instead.
		/// </summary>
		[HideInInspector] public bool spectator = false;
		public bool m_straight = false;
		/// <summary>
		/// When true, onCreate passes null to linkNick, ignoring m_overrideNick.
		/// </summary>
		public bool m_nickControlledByPlace = false;

		/// <summary>
		/// Editor context-menu action that fills mainViewCanvasGroup from a CanvasGroup on this
		/// same object.
		/// </summary>
		[ContextMenu("Find Components")]
		protected void findPlaces()
		{
			mainViewCanvasGroup = GetComponent<CanvasGroup>();
		}

		/// <summary>
		/// Instantiates the prefab, parents it under the game and sets the align. If the prefab
		/// root has no EVRONIAGamePlace, GetComponent returns null and the m_align assignment
		/// throws.
		/// </summary>
		public static EVRONIAGamePlace place (EVRONIAObject prefab, EVRONIAGame parent, string align)
		{
			GameObject go = prefab.instantiate ();
			// Passing false keeps the prefab's local position, rotation and scale relative to the
			// new parent instead of preserving its world transform.
			go.transform.SetParent (parent.transform, false);
			EVRONIAGamePlace place = go.GetComponent<EVRONIAGamePlace> ();
			place.m_align = align;
			return place;
		}

		public ILGVGame m_game {
			get { return _m_game; }
			set { _m_game = value; }
		}

		public VELDETOGamePlace m_model {
			get { return _m_model; }
			// Storage happens in onSetModel, so an override that skips the base call leaves
			// _m_model unchanged. The back-link is written only when the model's m_view does not
			// already refer to this seat.
			set {
				onSetModel (value);
				if (value != null && !this.Equals (value.m_view)) {
					value.m_view = this;
				}
			}
		}

		protected virtual void onSetModel(VELDETOGamePlace model)
		{
			_m_model = model;
		}

		public void updateUserModel() {
			// Needs m_model set; it pushes the model's user into the base user view without any
			// other refresh.
			m_placeBase.m_user.setModel (m_model.m_user);
		}

		protected EVRONIAGamePlaceBase m_placeBase;

		/// <summary>
		/// True only when placeShinePrefab was set, in which case all five shine fields are
		/// non-null; setState tests this flag instead of each field.
		/// </summary>
		protected bool m_isShine = false;
		protected EVRONIAGamePlaceShine m_shineRed;
		protected EVRONIAGamePlaceShine m_shineGreen;
		protected EVRONIAGamePlaceShine m_shineBlue;
		protected EVRONIAGamePlaceShine m_shineYellow;
		protected EVRONIAGamePlaceShine m_shineWhite;

		protected EVRONIAGamePlaceTimer m_timerTurn;
		protected EVRONIAGamePlaceTimer m_timerGame;
		protected EVRONIAGamePlaceTimer m_timerSingle;
		protected EVRONIAGamePlaceScore m_score;
		/// <summary>
		/// Taken from the score prefab's label1, label2 and label3 when present, and cleared to
		/// empty text in onAwake.
		/// </summary>
		protected Text m_scoreGameLabel;
		protected Text m_scoreRoundLabel;
		protected Text m_scoreOrderLabel;

		/// <summary>
		/// Set in update to whether the model's state is Active, which is also when the timers are
		/// started.
		/// </summary>
		protected bool m_running;
		[SerializeField] protected CanvasGroup mainViewCanvasGroup;

		protected override void onAwake()
		{
			base.onAwake();

			if (placeTimerTurnPrefab != null) {
				GameObject go = Instantiate (placeTimerTurnPrefab);
				go.transform.SetParent (placeTimerTurnPlace, false);
				m_timerTurn = go.GetComponent<EVRONIAGamePlaceTimer>();
			}

			if (placeTimerGamePrefab != null) {
				GameObject go = Instantiate (placeTimerGamePrefab);
				go.transform.SetParent (placeTimerGamePlace, false);
				m_timerGame = go.GetComponent<EVRONIAGamePlaceTimer>();
			}

			if (placeTimerSinglePrefab != null) {
				GameObject go = Instantiate (placeTimerSinglePrefab);
				go.transform.SetParent (placeTimerSinglePlace, false);
				m_timerSingle = go.GetComponent<EVRONIAGamePlaceTimer>();
			}

			// The same prefab is instantiated five times into one anchor, each tinted by its
			// setShine call; setState then shows at most the one matching the model's light.
			m_isShine = false;
			if (placeShinePrefab != null) {
				m_isShine = true;
				GameObject goRed = Instantiate (placeShinePrefab);
				goRed.transform.SetParent (placeShinePlace, false);
				m_shineRed = goRed.GetComponent<EVRONIAGamePlaceShine>();
				m_shineRed.setShineRed ();

				GameObject goGreen = Instantiate (placeShinePrefab);
				goGreen.transform.SetParent (placeShinePlace, false);
				m_shineGreen = goGreen.GetComponent<EVRONIAGamePlaceShine>();
				m_shineGreen.setShineGreen ();

				GameObject goBlue = Instantiate (placeShinePrefab);
				goBlue.transform.SetParent (placeShinePlace, false);
				m_shineBlue = goBlue.GetComponent<EVRONIAGamePlaceShine>();
				m_shineBlue.setShineBlue ();

				GameObject goYellow = Instantiate (placeShinePrefab);
				goYellow.transform.SetParent (placeShinePlace, false);
				m_shineYellow = goYellow.GetComponent<EVRONIAGamePlaceShine>();
				m_shineYellow.setShineYellow ();

				GameObject goWhite = Instantiate (placeShinePrefab);
				goWhite.transform.SetParent (placeShinePlace, false);
				m_shineWhite = goWhite.GetComponent<EVRONIAGamePlaceShine>();
				m_shineWhite.setShineWhite ();
			}

			if (placeBasePrefab != null) {
				GameObject go = Instantiate (placeBasePrefab);
				go.transform.SetParent (placeBasePlace, false);
				m_placeBase = go.GetComponent<EVRONIAGamePlaceBase> ();
			}

			if (placeScorePrefab != null) {
				GameObject go = Instantiate (placeScorePrefab);
				go.transform.SetParent (placeScorePlace, false);
				m_score = go.GetComponent<EVRONIAGamePlaceScore> ();
				// Each label is optional; a missing one leaves its field null, and every later
				// writer checks for null.
				if (m_score.m_label1 != null) {
					m_scoreGameLabel = m_score.m_label1;
					m_scoreGameLabel.text = "";
				}
				if (m_score.m_label2 != null) {
					m_scoreRoundLabel = m_score.m_label2;
					m_scoreRoundLabel.text = "";
				}
				if (m_score.m_label3 != null) {
					m_scoreOrderLabel = m_score.m_label3;
					m_scoreOrderLabel.text = "";
				}
			}
		}
			
		protected override void onCreate()
		{
			base.onCreate ();
			// Gives the user view its back-reference to this seat before it is created.
			m_placeBase.m_user.m_place = this;

			// With m_nickControlledByPlace true the nick link is null; otherwise m_overrideNick is
			// linked if assigned, and with neither the nick link is left as it was.
			if (m_nickControlledByPlace) {
				m_placeBase.m_user.m_user.linkNick (null);
			}
			else if (m_overrideNick != null) {
				m_placeBase.m_user.m_user.linkNick (m_overrideNick);
			}
				
			m_placeBase.m_user.create ();
		}

		protected override void onStart()
		{
			base.onStart ();

			// The same name is used to sign and schedule, so onTimer runs on each tick of this
			// seat's own schedule; the unique id keeps seats with equal object names apart.
			eventSign ("EVRONIAGamePlaceUpdate" + gameObject.name + this.m_uniqueId.ToString (), onTimer);
			eventSchedule ("EVRONIAGamePlaceUpdate" + gameObject.name + this.m_uniqueId.ToString (), 0, 500, 500, this);

			// Both join buttons start hidden and the join button disabled until update picks one;
			// the click listener is added once here and removed in destroy. The join-no button
			// must exist whenever the join button does.
			if (m_placeBase.m_joinButton != null) {
		 		m_placeBase.m_joinButton.gameObject.SetActive (false);
				m_placeBase.m_joinNoButton.gameObject.SetActive (false);
				m_placeBase.m_joinButton.enabled = false;
				m_placeBase.m_joinButton.onClick.AddListener (join);
		    }


			// A model with a user set before start was skipped by playerEnter, so it is entered
			// now; otherwise the user view is reset and the empty seat drawn.
			if (m_model != null && m_model.m_user != null) {
				playerEnter ();
			}
			else {
				m_placeBase.m_user.reset ();
				this.update ();
			}
		}

		public void destroy()
		{
			// The hook runs first, while the model and user view are still attached.
			onDestroy ();

			if (m_placeBase.m_joinButton) {
				m_placeBase.m_joinButton.onClick.RemoveAllListeners ();
			}
				

			// Dropping all signs and schedules stops onTimer from firing on a seat being
			// destroyed.
			eventUnsignAll ();
			eventUnscheduleAll ();

			if (m_model != null) {
				m_model.m_view = null;
				// This goes through the m_model setter, so onSetModel(null) runs and the back-link
				// step is skipped.
				m_model = null;
			}

		
			if (m_placeBase.m_user != null) {
				m_placeBase.m_user.destroy ();
				m_placeBase.m_user = null;
			}

			gameObject.name = "to be destroyed";
			// Unity destroys the object after the current update loop, so it is still reachable
			// until then under the new name.
			GameObject.Destroy (gameObject);
		}

		protected virtual void onDestroy() 
		{
		}
			
		public override void clear()
		{
			onClear ();
		}

		protected virtual void onClear()
		{
		}

		/// <summary>
		/// Each role enter and leave method only forwards to its empty hook, with no refresh of its
		/// own.
		/// </summary>
		public void enterAsCreator()
		{
			onEnterAsCreator ();
		}

		protected virtual void onEnterAsCreator()
		{
		}

		public void leaveAsCreator()
		{
			onLeaveAsCreator ();
		}

		protected virtual void onLeaveAsCreator()
		{
		}

		public void enterAsWaiter()
		{
			onEnterAsWaiter ();
		}

		protected virtual void onEnterAsWaiter()
		{
		}

		public void leaveAsWaiter()
		{
			onLeaveAsWaiter ();
		}

		protected virtual void onLeaveAsWaiter()
		{
		}

		public void enterAsPlayer()
		{
			onEnterAsPlayer ();
		}

		protected virtual void onEnterAsPlayer()
		{
		}

		public void leaveAsPlayer()
		{
			onLeaveAsPlayer ();
		}

		protected virtual void onLeaveAsPlayer()
		{
		}

		public void enterAsWatcher()
		{
			onEnterAsWatcher ();
		}

		protected virtual void onEnterAsWatcher()
		{
		}

		public void leaveAsWatcher()
		{
			onLeaveAsWatcher ();
		}

		protected virtual void onLeaveAsWatcher()
		{
		}

		public void playerEnter()
		{
			// Before start the seat is entered by onStart, which finds the user set.
			if (!this.isStarted ()) {
				return;
			}

			// Registers the model with the game before the user view is bound. Requires m_model
			// and its user to be non-null.
			m_game.playerAdd (m_model);
			m_game.onAdd (m_model.m_user);

			mainViewCanvasGroup.alpha = 1;
			// Post-update events reach onUserUpdate and update events re-report the user to the
			// game; playerLeaveBefore removes both signs.
			eventSign (m_model.m_user.m_user.eventPostUpdate, onUserEventUpdate);
			eventSign (m_model.m_user.m_user.eventUpdate, onUserEventAdd);

			m_placeBase.m_user.setModel (m_model.m_user);

			this.update ();

			onPlayerEnter ();
		}

		protected virtual void onPlayerEnter()
		{
		}

		public void playerLeaveBefore()
		{
			// Reads the user from the view's model, which playerLeave replaces through
			// setModel(null), so this must run first for the unsigns to find their events.
			if (m_placeBase != null && m_placeBase.m_user != null && m_placeBase.m_user.m_model != null && m_placeBase.m_user.m_model.m_user != null) {
				eventUnsign (m_placeBase.m_user.m_model.m_user.eventPostUpdate, onUserEventUpdate);
				eventUnsign (m_placeBase.m_user.m_model.m_user.eventUpdate, onUserEventAdd);
			}
		}

		public void playerLeave()
		{
			// The game is told by id, and m_model stays attached to this seat.
			m_game.playerDel (m_model.m_id);

			m_placeBase.m_user.setModel (null);

			this.update ();

			onPlayerLeave ();
		}

		protected virtual void onPlayerLeave()
		{
		}

		/// <summary>
		/// Bridges the user's post-update event to the onUserUpdate hook.
		/// </summary>
		protected void onUserEventUpdate (LGEvent e)
		{
			onUserUpdate ();
		}

		protected virtual void onUserUpdate()
		{
		}

		// A nick the seat's user view asks for comes after the player entered: the game keeps it then.
		protected void onUserEventAdd (LGEvent e)
		{
			// Makes the same onAdd call as playerEnter, once for each update event of the signed
			// user.
			m_game.onAdd (m_model.m_user);
		}

		public void gameBeginOffer()
		{
			this.update ();

			onGameBeginOffer ();
		}

		protected virtual void onGameBeginOffer()
		{
		}

		public void gameBeginVote(bool vote)
		{
			this.update ();

			onGameBeginVote (vote);
		}

		protected virtual void onGameBeginVote(bool vote)
		{
		}

		/// <summary>
		/// Shows or hides the game and round score labels by the begin flag; the order label is
		/// left as is.
		/// </summary>
		public void gameBegin(bool begin)
		{
			this.update ();

			if (m_scoreGameLabel != null) {
				m_scoreGameLabel.gameObject.SetActive (begin);
			}

			if (m_scoreRoundLabel != null) {
				m_scoreRoundLabel.gameObject.SetActive (begin);
			}

			onGameBegin (begin);
		}

		protected virtual void onGameBegin(bool begin)
		{
		}

		public void gameEnd()
		{
			this.update ();

			if (m_scoreGameLabel != null) {
				m_scoreGameLabel.gameObject.SetActive (false);
			}

			if (m_scoreRoundLabel != null) {
				m_scoreRoundLabel.gameObject.SetActive (false);
			}

			// The timeout sound is stopped after the hook, so a subclass cannot leave it playing
			// past the game end.
			onGameEnd ();
			
			LGApplication.app().sounds ().stopTimeout ();
		}

		protected virtual void onGameEnd()
		{
		}

		public void roundBeginOffer()
		{
			this.update ();

			onRoundBeginOffer ();
		}

		protected virtual void onRoundBeginOffer()
		{
		}

		public void roundBeginVote(bool vote)
		{
			this.update ();

			// These run after update, so they override setState's shine choice until the next
			// update: yellow is reset to light mode and hidden, white is hidden, and green shines.
			// Red and blue keep what setState gave them.
			if (m_shineYellow != null) {
				m_shineYellow.setStateLight ();
				m_shineYellow.gameObject.SetActive (false);
			}
			if (m_shineWhite != null) {
				m_shineWhite.gameObject.SetActive (false);
			}
			if (m_shineGreen != null) {
				m_shineGreen.setStateShine ();
				m_shineGreen.gameObject.SetActive (true);
			}

			onRoundBeginVote (vote);
		}

		protected virtual void onRoundBeginVote(bool vote)
		{
		}

		public void roundBegin(bool begin)
		{
			this.update ();

			onRoundBegin (begin);
		}

		protected virtual void onRoundBegin(bool begin)
		{
		}

		public void roundEnd()
		{
			this.update ();

			onRoundEnd ();
			
			LGApplication.app().sounds ().stopTimeout ();
		}

		protected virtual void onRoundEnd()
		{
		}


		/// <summary>
		/// Surrender, draw and turn events only forward to their hooks, with no refresh.
		/// </summary>
		public void surrenderOffer()
		{
			onSurrenderOffer ();
		}

		protected virtual void onSurrenderOffer()
		{
		}

		public void surrenderVote(bool vote)
		{
			onSurrenderVote (vote);
		}

		protected virtual void onSurrenderVote(bool vote)
		{
		}

		public void surrender(bool surrender)
		{
			onSurrender (surrender);
		}

		protected virtual void onSurrender(bool surrender)
		{
		}


		public void drawOffer()
		{
			onDrawOffer ();
		}

		protected virtual void onDrawOffer()
		{
		}

		public void drawVote(bool vote)
		{
			onDrawVote (vote);
		}

		protected virtual void onDrawVote(bool vote)
		{
		}

		public void draw(bool draw)
		{
			onDraw (draw);
		}

		protected virtual void onDraw(bool draw)
		{
		}


		public void turnOffer()
		{
			onTurnOffer ();
		}

		protected virtual void onTurnOffer()
		{
		}

		public void turnOffer(VELDETOGamePlace place)
		{
			onTurnOffer (place);
		}

		protected virtual void onTurnOffer(VELDETOGamePlace place)
		{
		}

		public void turnOffers(ArrayList places)
		{
			onTurnOffers (places);
		}

		protected virtual void onTurnOffers(ArrayList places)
		{
		}


		public void turnMake(bool make)
		{
			onTurnMake (make);
		}

		protected virtual void onTurnMake(bool make)
		{
		}

		public void turnMake(bool make, VELDETOGamePlace place)
		{
			onTurnMake (make, place);
		}

		protected virtual void onTurnMake(bool make, VELDETOGamePlace place)
		{
		}

		public bool isMyPlace ()
		{
			// Unlike isSelf, this returns false instead of throwing when there is no model.
			if (m_model == null) {
				return false;
			}

			return m_model.isMyPlace ();
		}

		public virtual void setScoreGame (int score)
		{
			// Ignored when the label is missing; the score is written as plain integer text.
			if(m_scoreGameLabel!=null)m_scoreGameLabel.text = score.ToString();
		}

		public virtual void setScoreRound (int score)
		{
			if(m_scoreRoundLabel!=null)m_scoreRoundLabel.text = score.ToString();
		}

		public virtual void setScoreOrder (int score)
		{
			if(m_scoreOrderLabel!=null)m_scoreOrderLabel.text = score.ToString();
		}

		public bool isSelf()
		{
			// Throws NullReferenceException when m_model is null; use isMyPlace for a null-safe
			// check.
			return m_model.isMyPlace ();
		}

		private void join ()
		{
			// Takes the seat index from the object name after its first five characters and adds
			// one. For a name ending in "2" after those five, stringToInt gives 2 and seat 3 is
			// requested. A name shorter than five characters throws.
			int placeNumber = LGCommon.stringToInt(gameObject.name.Substring (5));
			m_game.gamePlayerEnterToPlace (placeNumber+1);
		}

		public virtual void update ()
		{
			// Does nothing before start; afterwards it requires m_model to be non-null.
			if (!this.isStarted ()) {
				return;
			}

			setState (m_model.m_state, m_model.m_light);

			if (m_timerTurn != null) {
				// Visibility rules, traced: with initial turn time 0 and game time 300, turn and
				// game timers hide and the single timer shows game time. With turn time 30, turn
				// and game show and single hides. If no single timer exists, the game timer shows
				// whenever game time is non-zero.
				m_timerTurn.gameObject.SetActive (m_model.initialTurnTime() != 0);
				m_timerTurn.setCurrentTime (m_model.turnTime ());
			}

			if (m_timerGame != null) {
				m_timerGame.gameObject.SetActive (m_model.initialGameTime() != 0 &&( m_model.initialTurnTime() != 0 || (m_timerSingle == null)));
				m_timerGame.setCurrentTime (m_model.gameTime ());
			}

			if (m_timerSingle != null) {
				m_timerSingle.gameObject.SetActive (m_model.initialTurnTime() == 0);
				m_timerSingle.setCurrentTime (m_model.gameTime ());
			}

			// An occupied seat sets the timer limits, hides both join buttons and runs the timers
			// only in the Active state.
			if (m_model.m_user != null) {
				
				if (m_timerTurn) {
					m_timerTurn.setTime (m_model.initialTurnTime());
				}
				if (m_timerGame) {
					m_timerGame.setTime (m_model.initialGameTime());
				}
				if (m_timerSingle) {
					m_timerSingle.setTime (m_model.initialGameTime());
				}
				if (m_placeBase.m_joinButton != null) {
					m_placeBase.m_joinButton.gameObject.SetActive (false);
					m_placeBase.m_joinButton.enabled = false;
					m_placeBase.m_joinNoButton.gameObject.SetActive (false);
				}
				// Tests the user view's model, not m_model, before showing the avatar frame.
				if (m_placeBase.m_user.m_model.m_user != null && m_placeBase.m_avatarFrame != null) {
					m_placeBase.m_avatarFrame.SetActive (true);
				}

				m_running = m_model.m_state == VELDETOGamePlace.VELDETOGamePlaceState.VELDETOGamePlaceStateActive;

				if (m_running) {
					if (m_timerTurn) {
						m_timerTurn.start ();
					}
					if (m_timerGame) {
						m_timerGame.start ();
					}
					if (m_timerSingle) {
						m_timerSingle.start ();
					}
				}
				else {
					if (m_timerTurn) {
						m_timerTurn.stop ();
					}
					if (m_timerGame) {
						m_timerGame.stop ();

						// Only the local player's seat stops the timeout sound when its game timer
						// stops.
						if (m_model.isMyPlace ()) {
                    		LGApplication.app().sounds ().stopTimeout ();
						}
					}
					if (m_timerSingle) {
						m_timerSingle.stop ();
					}
				}

				if (m_scoreGameLabel != null) {
					this.setScoreGame (m_model.m_scoreGame);
				}

				if (m_scoreRoundLabel != null) {
					this.setScoreRound (m_model.m_scoreRound);
				}
			} 
			else {
				// On an empty seat the avatar frame, both join buttons and the canvas group must
				// exist, since none is null-checked here.
				m_placeBase.m_avatarFrame.SetActive (false);

				if (spectator) {
					mainViewCanvasGroup.alpha = 1;

					m_placeBase.m_joinButton.gameObject.SetActive (true);
					m_placeBase.m_joinButton.enabled = true;
					m_placeBase.m_joinNoButton.gameObject.SetActive (false);
				} else {
					m_placeBase.m_joinButton.gameObject.SetActive (false);
					m_placeBase.m_joinButton.enabled = false;
					m_placeBase.m_joinNoButton.gameObject.SetActive (true);
				}
			}
		}

		public void setState (VELDETOGamePlace.VELDETOGamePlaceState state, VELDETOGamePlace.VELDETOGamePlaceLight light)
		{
				// Miss and MissEmpty dim the seat to alpha 0.5 and all other handled states set 1.
				// Light, Shine and Active show only the shine matching light, in that mode;
				// OccupyVote shows yellow in active mode; the rest hide all shines. Any unlisted
				// value changes nothing.
				switch (state) {
				case VELDETOGamePlace.VELDETOGamePlaceState.VELDETOGamePlaceStateNone:
					if (m_isShine) {
						m_shineGreen.gameObject.SetActive (false);
						m_shineRed.gameObject.SetActive (false);
						m_shineYellow.gameObject.SetActive (false);
						m_shineBlue.gameObject.SetActive (false);
						m_shineWhite.gameObject.SetActive (false);
					}
					mainViewCanvasGroup.alpha = 1;
					break;
			case VELDETOGamePlace.VELDETOGamePlaceState.VELDETOGamePlaceStateEmpty:
					if (m_isShine) {
						m_shineGreen.gameObject.SetActive (false);
						m_shineRed.gameObject.SetActive (false);
						m_shineYellow.gameObject.SetActive (false);
						m_shineBlue.gameObject.SetActive (false);
						m_shineWhite.gameObject.SetActive (false);
						// White is hidden but reset to light mode, so it returns in that mode when
						// later shown. The None case skips this reset.
						m_shineWhite.setStateLight ();
					}
					mainViewCanvasGroup.alpha = 1;
					break;
				case VELDETOGamePlace.VELDETOGamePlaceState.VELDETOGamePlaceStateEmptyJoin:
					if (m_isShine) {
						m_shineGreen.gameObject.SetActive (false);
						m_shineRed.gameObject.SetActive (false);
						m_shineYellow.gameObject.SetActive (false);
						m_shineBlue.gameObject.SetActive (false);
						m_shineWhite.gameObject.SetActive (false);
						m_shineWhite.setStateLight ();
					}
					mainViewCanvasGroup.alpha = 1;
					break;
				case VELDETOGamePlace.VELDETOGamePlaceState.VELDETOGamePlaceStateOccupy:
					if (m_isShine) {
						m_shineGreen.gameObject.SetActive (false);
						m_shineRed.gameObject.SetActive (false);
						m_shineYellow.gameObject.SetActive (false);
						m_shineBlue.gameObject.SetActive (false);
						m_shineWhite.gameObject.SetActive (false);
						m_shineWhite.setStateLight ();
					}
					mainViewCanvasGroup.alpha = 1;
					break;
				case VELDETOGamePlace.VELDETOGamePlaceState.VELDETOGamePlaceStateOccupyVote:
					if (m_isShine) {
						m_shineGreen.gameObject.SetActive (false);
						m_shineRed.gameObject.SetActive (false);
						m_shineYellow.gameObject.SetActive (true);
						m_shineBlue.gameObject.SetActive (false);
						m_shineWhite.gameObject.SetActive (false);
						m_shineYellow.setStateActive ();
					}
					mainViewCanvasGroup.alpha = 1;
					break;
				case VELDETOGamePlace.VELDETOGamePlaceState.VELDETOGamePlaceStateMiss:
					if (m_isShine) {
						m_shineGreen.gameObject.SetActive (false);
						m_shineRed.gameObject.SetActive (false);
						m_shineYellow.gameObject.SetActive (false);
						m_shineBlue.gameObject.SetActive (false);
						m_shineWhite.gameObject.SetActive (false);
						m_shineWhite.setStateLight ();
					}
					mainViewCanvasGroup.alpha = 0.5f;
					break;
				case VELDETOGamePlace.VELDETOGamePlaceState.VELDETOGamePlaceStateMissEmpty:
					if (m_isShine) {
						m_shineGreen.gameObject.SetActive (false);
						m_shineRed.gameObject.SetActive (false);
						m_shineYellow.gameObject.SetActive (false);
						m_shineBlue.gameObject.SetActive (false);
						m_shineWhite.gameObject.SetActive (false);
						m_shineWhite.setStateLight ();
					}

					mainViewCanvasGroup.alpha = 0.5f;
					break;
				case VELDETOGamePlace.VELDETOGamePlaceState.VELDETOGamePlaceStateLight:
					if (m_isShine) {
						m_shineGreen.gameObject.SetActive (light == VELDETOGamePlace.VELDETOGamePlaceLight.VELDETOGamePlaceLightGreen);
						m_shineRed.gameObject.SetActive (light == VELDETOGamePlace.VELDETOGamePlaceLight.VELDETOGamePlaceLightRed);
						m_shineYellow.gameObject.SetActive (light == VELDETOGamePlace.VELDETOGamePlaceLight.VELDETOGamePlaceLightYellow);
						m_shineBlue.gameObject.SetActive (light == VELDETOGamePlace.VELDETOGamePlaceLight.VELDETOGamePlaceLightBlue);
						m_shineWhite.gameObject.SetActive (light == VELDETOGamePlace.VELDETOGamePlaceLight.VELDETOGamePlaceLightWhite);
						m_shineGreen.setStateLight ();
						m_shineRed.setStateLight ();
						m_shineYellow.setStateLight ();
						m_shineBlue.setStateLight ();
						m_shineWhite.setStateLight ();
					}
					mainViewCanvasGroup.alpha = 1;
					break;
				case VELDETOGamePlace.VELDETOGamePlaceState.VELDETOGamePlaceStateShine:
					if (m_isShine) {
						m_shineGreen.gameObject.SetActive (light == VELDETOGamePlace.VELDETOGamePlaceLight.VELDETOGamePlaceLightGreen);
						m_shineRed.gameObject.SetActive (light == VELDETOGamePlace.VELDETOGamePlaceLight.VELDETOGamePlaceLightRed);
						m_shineYellow.gameObject.SetActive (light == VELDETOGamePlace.VELDETOGamePlaceLight.VELDETOGamePlaceLightYellow);
						m_shineBlue.gameObject.SetActive (light == VELDETOGamePlace.VELDETOGamePlaceLight.VELDETOGamePlaceLightBlue);
						m_shineWhite.gameObject.SetActive (light == VELDETOGamePlace.VELDETOGamePlaceLight.VELDETOGamePlaceLightWhite);
						m_shineGreen.setStateShine ();
						m_shineRed.setStateShine ();
						m_shineYellow.setStateShine ();
						m_shineBlue.setStateShine ();
						m_shineWhite.setStateShine ();
					}
					mainViewCanvasGroup.alpha = 1;
					break;
				case VELDETOGamePlace.VELDETOGamePlaceState.VELDETOGamePlaceStateActive:
					if (m_isShine) {
						m_shineGreen.gameObject.SetActive (light == VELDETOGamePlace.VELDETOGamePlaceLight.VELDETOGamePlaceLightGreen);
						m_shineRed.gameObject.SetActive (light == VELDETOGamePlace.VELDETOGamePlaceLight.VELDETOGamePlaceLightRed);
						m_shineYellow.gameObject.SetActive (light == VELDETOGamePlace.VELDETOGamePlaceLight.VELDETOGamePlaceLightYellow);
						m_shineBlue.gameObject.SetActive (light == VELDETOGamePlace.VELDETOGamePlaceLight.VELDETOGamePlaceLightBlue);
						m_shineWhite.gameObject.SetActive (light == VELDETOGamePlace.VELDETOGamePlaceLight.VELDETOGamePlaceLightWhite);
						m_shineGreen.setStateActive ();
						m_shineRed.setStateActive ();
						m_shineYellow.setStateActive ();
						m_shineBlue.setStateActive ();
						m_shineWhite.setStateActive ();
					}
					mainViewCanvasGroup.alpha = 1;
					break;
				}
		}

		public void onTimer (LGEvent e)
		{
			// Ticks do nothing while the game's model reports no running game.
			if (!m_game.m_model.isGameRun ()) {
				return;
			}

			if (m_timerTurn) {
				m_timerTurn.setCurrentTime (m_model.turnTime ());
			}
			if (m_timerGame) {			
				m_timerGame.setCurrentTime (m_model.gameTime ());

				if (m_model.isMyPlace ()) {
					// Warning sound thresholds for the local seat: with initial game time 60 and
					// totalTime 12, playTimeout(15, 1) is called on each tick until totalTime
					// falls below 0.7, which stops it. With initial game time 30 or less the
					// bounds are 6.6 and 0.6, with playTimeout(6, 1).
					if (m_model.initialGameTime () > 30) {
						if (m_model.totalTime () < 0.7f) {
							LGApplication.app ().sounds ().stopTimeout ();
						} else if (m_model.totalTime () < 15.6f) {
							LGApplication.app ().sounds ().playTimeout (15f, 1);
						}
					} else {
						if (m_model.totalTime () < 0.6f) {
							LGApplication.app ().sounds ().stopTimeout ();
						} else if (m_model.totalTime () < 6.6f) {
							LGApplication.app ().sounds ().playTimeout (6f, 1);
						}
					}
				}
			}
			// The single timer also shows game time, matching update.
			if (m_timerSingle != null) {			
				m_timerSingle.setCurrentTime (m_model.gameTime ());
			}
		}

		/// <summary>
		/// Incoming data and the time-up notices below are passed straight to their hooks.
		/// </summary>
		public void receive (LGData data)
		{
			onReceive (data);
		}

		protected virtual void onReceive (LGData data)
		{
		}

		public void turnTimeIsUpForPlace ()
		{
			onTurnTimeIsUpForPlace ();
		}

		protected virtual void onTurnTimeIsUpForPlace ()
		{
		}

		public void gameTimeIsUpForPlace ()
		{
			onGameTimeIsUpForPlace ();
		}

		protected virtual void onGameTimeIsUpForPlace ()
		{
		}

		#region IVGamePlace implementation

		/// <summary>
		/// Voting notices forward the subject string unchanged to their hooks.
		/// </summary>
		public void votingStarted (string subject)
		{
			onVotingStarted (subject);
		}

		protected virtual void onVotingStarted (string subject)
		{
		}

		public void votingAccept (string subject)
		{
			onVotingAccept (subject);
		}

		protected virtual void onVotingAccept (string subject)
		{
		}

		public void votingSuccessful (string subject)
		{
			onVotingSuccessful (subject);
		}

		protected virtual void onVotingSuccessful (string subject)
		{
		}

		public void votingFailed (string subject)
		{
			onVotingFailed (subject);
		}

		protected virtual void onVotingFailed (string subject)
		{
		}
			
		#endregion


		public void loadRecoverData(LGData data, bool immediate)
		{
			// Forwards the recovery data and the immediate flag to the hook without touching any
			// view.
			onLoadRecoverData (data, immediate);
		}

		protected virtual void onLoadRecoverData (LGData data, bool immediate)
		{
		}
		
	}
}
