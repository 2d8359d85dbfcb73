/*
 * Runs the billiards game screen. Entry as waiter, player or watcher all go through one setup that
 * raises the frame rate to at least 30 and hides the root camera and cutouts. That setup also
 * finds the table widgets among the children and creates them from the billiards model and its
 * strength range. Showing the game repeats the camera and background hiding and then sends a show
 * event half a second later. Hiding the game or destroying it restores the camera, the cutouts and
 * the saved frame rate, and destroying it also unsubscribes from turn offers.
 */
using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Common.Events;
using SELSALIO.Game.Common;
using SELSALIO.Game.Billiards.Convention;
using SELSALIO.Modules.Navigator;

namespace SELSALIO.Game.Billiards
{
	public class EVRONIABilliards : EVRONIAGame
	{
		protected EVRONIABallMovement m_ballMovement = null;
		protected EVRONIAKiy m_kiy = null;
		protected EVRONIAKiyIndicator m_kiyIndicator = null;
		protected IAngleTable m_angleTable = null;
		protected EVRONIAAngleRegulator m_angleRegulator = null;
		protected EVRONIAStrengthHit m_strengthHit = null;
		protected EVRONIACueBall m_cueBall = null;
		protected EVRONIAMax m_max = null;

		protected Toggle m_soundToggle = null;

		[HideInInspector]
		public VELDETOBilliards m_billiards = null;

		protected sealed override void onHideGame()
		{
			SELSALIO.Common.EVRONIARoot.current.m_camera.gameObject.SetActive(true);
			SELSALIO.Common.EVRONIARoot.showCutouts();
			// If onEnter never ran, the saved rate is still -1, which Unity treats as the platform
			// default.
			Application.targetFrameRate = m_lobbyTargetFrameRate;
		}

		protected sealed override void onShowGame()
		{
			SELSALIO.Common.EVRONIARoot.current.m_camera.gameObject.SetActive(false);
			SELSALIO.Common.EVRONIARoot.hideCutouts();
			GameObject compositeBG = GameObject.Find("CompositeBG");
			if( compositeBG != null )
				compositeBG.SetActive(false);
			if( m_lobbyTargetFrameRate < 30 )
				Application.targetFrameRate = 30;
			// Invoked by method name, so renaming afterShowGame silently stops the show event from
			// being sent.
			this.Invoke("afterShowGame", 0.5f);
		}
		protected void afterShowGame()
		{
			eventSend("/event/billiards/show/game", null);
		}

		/// <summary>
		/// Holds the lobby frame rate captured in onEnter; it is -1 until then.
		/// </summary>
		protected int m_lobbyTargetFrameRate = -1;

		protected sealed override void onDestroy()
		{
			// Only a saved rate above 1 is restored, so the initial -1 leaves the current rate
			// unchanged.
			if( m_lobbyTargetFrameRate > 1 )
				Application.targetFrameRate = m_lobbyTargetFrameRate;

			SELSALIO.Common.EVRONIARoot.current.m_camera.gameObject.SetActive(true);
			SELSALIO.Common.EVRONIARoot.showCutouts();

			// Removes the subscription added at the end of onEnter.
			eventUnsign("/event/billiards/turn/offer", onTurnOffer);
			UnityEngine.Debug.LogWarning("EVRONIABilliards onDestroy"); logMsg("EVRONIABilliards onDestroy");
			base.onDestroy();
		}

		protected sealed override void onEnterAsCreator()
		{
		}
		protected sealed override void onLeaveAsCreator()
		{
		}

		/// <summary>
		/// Waiters, players and watchers share the same setup, while creator entry does nothing.
		/// </summary>
		protected sealed override void onEnterAsWaiter()
		{
			onEnter();
		}
		protected sealed override void onLeaveAsWaiter()
		{
		}

		protected sealed override void onEnterAsPlayer()
		{
			onEnter();
		}
		protected sealed override void onLeaveAsPlayer()
		{
		}

		protected sealed override void onEnterAsWatcher()
		{
			onEnter();
		}
		protected sealed override void onLeaveAsWatcher()
		{
		}

		private void onEnter()
		{
			Debug.LogWarning("onEnter  uniqueName=" + uniqueName());
			// The lobby rate is saved before being raised, so that hiding or destroying the game
			// can put it back.
			m_lobbyTargetFrameRate = Application.targetFrameRate;
			if( m_lobbyTargetFrameRate < 30 )
				Application.targetFrameRate = 30;

			// Climbs two levels of the hierarchy to find the lobby nav bar, then moves its
			// container to first sibling so it is drawn beneath its later siblings.
			EVRONIANavBarLobby nav = transform.parent.GetComponent<RectTransform>().parent.GetComponentInChildren<EVRONIANavBarLobby>();
			if( nav != null )
				nav.GetComponent<RectTransform>().parent.SetAsFirstSibling();

			m_billiards = m_model as VELDETOBilliards;

			SELSALIO.Common.EVRONIARoot.current.m_camera.gameObject.SetActive(false);
			SELSALIO.Common.EVRONIARoot.hideCutouts();
			GameObject compositeBG = GameObject.Find("CompositeBG");
			if( compositeBG != null )
				compositeBG.SetActive(false);

			// Expects an object named Canvas and switches it to overlay rendering.
			GameObject.Find("Canvas").GetComponent<Canvas>().renderMode = RenderMode.ScreenSpaceOverlay;

			Text betLabel = find<Text>("BetLabel");
			if( betLabel != null )
				betLabel.text = SELSALIO.Common.LGCommon.moneyFormatted(m_model.m_convention.m_bet / 100);
			Button bet = find<Button>("Bet");
			if( bet != null )
				bet.onClick.AddListener(onInfo);

			m_ballMovement = GetComponentInChildren<EVRONIABallMovement>();
			// Ball movement and the cue are looked up and created without a null check, unlike the
			// widgets below, which are each skipped if absent.
			m_ballMovement.create(m_billiards);
			VELDETOBilliardsConvention convention = m_billiards.m_convention as VELDETOBilliardsConvention;

			int kiyMin = convention.strengthMin();
			int kiyMax = convention.strengthMax();
			m_kiy = GetComponentInChildren<EVRONIAKiy>();
			// The cue, indicator, angle table and strength widgets all receive the convention's
			// min/max strength as one Vector2Int range.
			m_kiy.create( new Vector2Int( kiyMin, kiyMax) );

			m_kiyIndicator = GetComponentInChildren<EVRONIAKiyIndicator>();
			if( m_kiyIndicator != null )
				m_kiyIndicator.create(new Vector2Int(kiyMin, kiyMax));

			m_angleTable = GetComponentInChildren<IAngleTable>();
			if(  m_angleTable  != null )
				m_angleTable.create(new Vector2Int(kiyMin, kiyMax));

			m_angleRegulator = GetComponentInChildren<EVRONIAAngleRegulator>();
			if( m_angleRegulator != null )
				m_angleRegulator.create();

			m_cueBall = GetComponentInChildren<EVRONIACueBall>();
			if( m_cueBall != null )
				m_cueBall.create(m_billiards);

			m_strengthHit = GetComponentInChildren<EVRONIAStrengthHit>();
			if( m_strengthHit != null )
				m_strengthHit.create(new Vector2Int(kiyMin, kiyMax));

			m_max = GetComponentInChildren<EVRONIAMax>();
			if( m_max != null )
				m_max.create();

			m_soundToggle = find<Toggle>("toggle_sound");
			if( m_soundToggle != null )
				m_soundToggle.onValueChanged.AddListener(onSoundSwitch);

			eventSign("/event/billiards/turn/offer", onTurnOffer);
		}

		void onSoundSwitch(bool isOn)
		{
			// Passes the toggle's new on/off state straight to the application's sound switch.
			SELSALIO.Common.LGApplication.app().sounds().soundSwitch(isOn);
		}

		void onInfo()
		{
			// Raises both a navigation request for "info" and a game info event.
			eventSend(LGNavigatorBase.eventNavigation, "info");
			eventSend("/event/game/info", "info");
		}

		void onTurnOffer(LGEvent e)
		{
			// Reads the offer's integer id attribute from the event data, which must be LGData.
			int id = ( e.m_data as SELSALIO.Common.LGData ).attrInt("id");
		}

		protected sealed override void onRoundBegin(bool begin) {}
	}
}
