/*
 * Draws and drives the aiming aid for the local player's shot: a stick graphic, a ray from the cue
 * ball, and a sight with side markers on the first ball the aim line meets. Turn events from the
 * event bus set which ball is aimed from and when the sight shows. Input then rotates the aim
 * through angleSet or sightChange, while spaceCheck or strengthSet builds the strength, and hit
 * sends the turn. The same stick replays another player's shot from a "turn/make" event with a
 * back swing and forward stroke. The visibility flags m_isShow, m_isSight and the two animation
 * flags are read every frame by Update to decide what runs.
 */
namespace SELSALIO.Game.Billiards {
	using System;
	using System.Linq;
	using UnityEngine;
	using UnityEngine.UI;
		
	using SELSALIO.Common;
	using SELSALIO.Common.Events;
	using SELSALIO.Game.Billiards.Place;


	public class EVRONIAKiy: EVRONIAObject {
		
		public Camera m_camera;
		public RectTransform m_kiy;
		public RectTransform m_ray;
		
		public RectTransform m_sight;
		public RectTransform m_left;
		public RectTransform m_right;
		public RectTransform m_wide;
		public RectTransform m_direct;

		public EVRONIABallMovement m_ballMovement;
		/// <summary>
		/// Picks which marker shows the straight part of the sight: true shows m_direct, false
		/// shows m_wide; placeKiyNearBall and raySet follow this choice.
		/// </summary>
		public bool m_useDirect;

		public Text m_strength;
		public EVRONIAHitStrengthSlider m_slider;
		
		[HideInInspector]
		public bool m_isShow;
		[HideInInspector]
		public bool m_isSight;
		[HideInInspector]
		public bool m_isCueBall;
		[HideInInspector]
		public int  m_idCueBall;
		[HideInInspector]
		public int  m_hit;
		[HideInInspector]
		public bool m_isMyHit;
		[HideInInspector]
		public int m_hitLast;
		[HideInInspector]
		public bool m_spaceDown;
		/// <summary>
		/// Time the space key went down; 1000000000 is a far-future sentinel that keeps Time.time
		/// minus it negative, so the hold test in spaceCheck fails while the key is up.
		/// </summary>
		protected float m_spaceDownStart;
		[HideInInspector]
		public bool m_isMyKiyAnim;
		[HideInInspector]
		public bool m_isOtherKiyAnim;


		protected bool m_isTurn;
		protected LGData m_turn;
		protected int m_ballOn;


		public float m_timeStartHit;
		public float m_timeKiyAnim = 0;
		
		/// <summary>
		/// Lasts 0.3 s: the other player's back swing, and also how long space must be held before
		/// strength starts to grow.
		/// </summary>
		public const float m_timeKiyBackAnim = 0.3f;
		/// <summary>
		/// kv0 and ka are the start speed and acceleration of the forward stroke; stroke distance
		/// after t seconds is kv0*t + ka*t*t/2.
		/// </summary>
		public const float kv0 = 50f;
		public const float ka = 2400f;
		/// <summary>
		/// Negative rate used in controlSize as the speed-squared change per unit of distance (v² +
		/// 2*acc*b).
		/// </summary>
		public const float acc=-26.895f;
		
		protected override void onCreate() {
			base.onCreate();
			
			// The creation context must be a Vector2Int; the cast throws for anything else.
			Vector2Int strengthRange = (Vector2Int)m_context;
			m_strengthMin = strengthRange.x;
			m_strengthMax = strengthRange.y;

			m_isShow = false;
			m_isSight = false;
			m_isMyKiyAnim = false;
			m_isOtherKiyAnim = false;
			m_isMyHit = false;
			m_spaceDown = false;
			m_spaceDownStart = 1000000000f;
			m_hit = 0;
			m_idCueBall = VELDETOBilliardsParam.idCueBall;

			// Width of the wide marker and the scale of the side and direct markers depend on the
			// device kind; an unrecognised kind gets the web width with scale 1.
			if(LGApplication.app().isWeb()) {
				m_sizeWideSight = 50;
				m_directSizeKoeff = 0.8f;
			} else
			if(LGApplication.app().isPad()) {
				m_sizeWideSight = 150;
				m_directSizeKoeff = 1f;
			} else
			if(LGApplication.app().isPhone()) {
				m_sizeWideSight = 180;
				m_directSizeKoeff = 2f;
			} else {
				m_sizeWideSight = 50;
				m_directSizeKoeff = 1f;
			}
			Debug.LogWarning("EVRONIAKiy m_sizeWideSight=" + m_sizeWideSight + " m_directSizeKoeff=" + m_directSizeKoeff+ " m_useDirect=" + m_useDirect);
			
			m_strength.text = "";
			gameObject.SetActive(false);
			m_wide.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, m_sizeWideSight);
			m_sight.gameObject.SetActive(false);
			m_direct.gameObject.SetActive(m_useDirect);
			m_wide.gameObject.SetActive(!m_useDirect);

			// Each subscription here needs a matching eventUnsign in onRetire, or the handlers
			// keep firing after the object retires.
			eventSign("/event/billiards/turn/offer/my", onTurnOfferMy);
			eventSign("/event/billiards/turn/make", onTurnMake);
			eventSign("/event/billiards/draw/hit/end", onDrawHitEnd);
			eventSign("/event/billiards/show/game", onShowGame);
			eventSign("/event/billiards/game/end", onGameEnd);
			
		}

		protected override void onRetire() {
			eventUnsign("/event/billiards/turn/offer/my", onTurnOfferMy);
			eventUnsign("/event/billiards/turn/make", onTurnMake);
			eventUnsign("/event/billiards/draw/hit/end", onDrawHitEnd);
			eventUnsign("/event/billiards/show/game", onShowGame);
			eventUnsign("/event/billiards/game/end", onGameEnd);
		}

		/// <summary>
		/// Stores the offered turn for later handlers. While a hit animation is still drawing,
		/// nothing is shown here; onDrawHitEnd shows the sight from the stored turn once the
		/// drawing ends. An id of 0 or less leaves the sight hidden.
		/// </summary>
		protected void onTurnOfferMy(LGEvent e) {
			m_turn = e.m_data as LGData;
			m_isTurn = true;
			if(!m_ballMovement.m_isDrawHitAnKiy) {
				int idCueBall = m_turn.attrInt("id");
				if(idCueBall > 0) {
					m_ballOn = m_turn.attrInt("ball_on");
					m_idCueBall = idCueBall;
					if(m_ballMovement.m_isInitShadowAndKiy) {
						showSight(idCueBall);
					} else {
						// Table edges and stick are not ready yet; onChangeTableEdgeAndKiy
						// unsubscribes itself after its first call, so this waits for one event
						// only.
						eventSign("/event/billiards/change/table/edge/kiy", onChangeTableEdgeAndKiy);
					}
				}
				if(m_turn.attrInt("cue_ball_in_hand")  == 1) {
					m_isCueBall = true;
				}
			}
		}

		/// <summary>
		/// Replays another player's shot. Turns without a "turn.cue" node are ignored.
		/// </summary>
		protected void onTurnMake(LGEvent e) {
			LGData turn = e.m_data as LGData;
			if(!turn.isNode("turn.cue")) {
				return;
			}
			// The local player's own shot comes back through this event; it is skipped, and the
			// flag clears 0.5 s later so the next remote shot is replayed.
			if(m_isMyHit) {
				Invoke("isMyHitReset", 0.5f);
				return;
			}
			// The cue data is a comma list whose first field is the angle in degrees and whose
			// second is the velocity; a list with fewer than two fields throws here.
			string[] sDataCue = turn.node("turn.cue").attrStr("data").Split(new string[] { "," }, StringSplitOptions.None);
			float angle     = toFloat(sDataCue[0]);
			float h         = toFloat(sDataCue[1]);
			Debug.Log("1h=" + h);
			// Velocity is divided by 5 to get strength units, the reverse of hit: velocity 250
			// becomes 50.0, rounded to m_hitLast 50.
			h = h / 5.0f;
			Debug.Log("2h=" + h);
			m_hitLast       = Mathf.RoundToInt(h);
			Debug.Log("m_hitLast=" + m_hitLast);
			
			showKiy();
			angle *= Mathf.Deg2Rad;

			// Ball id is read from the first comma field of the collision's "data0", taking the
			// text after its first '='.
			int idBall = toInt(turn.node("turn.collision").attrStr("data0").Split(new string[] { "," }, StringSplitOptions.None)[0].Split(new string[] { "=" }, StringSplitOptions.None)[1]);
			placeKiyNearBall(angle, idBall);

			m_ray.gameObject.SetActive(false);
			m_sight.gameObject.SetActive(false);
			
			m_isOtherKiyAnim = true;
			m_isSight = false;

			m_timeStartHit = Time.time;
			m_timeKiyAnim = timeKiyAnimCalc(m_hitLast);
			
		}
		
		/// <summary>
		/// Invoke calls this method by name, so renaming it breaks the call in onTurnMake silently;
		/// the same holds for hideKiy and hideStrengthText.
		/// </summary>
		protected void isMyHitReset() {
			m_isMyHit = false;
		}

		protected void onDrawHitEnd(LGEvent e) {
			logMsg("EVRONIAKiy onDrawHitEnd");
			if (m_isTurn && m_turn != null) {
				int idCueBall = m_turn.attrInt("id");
				if(idCueBall > 0) {
					m_ballOn = m_turn.attrInt("ball_on");
					m_idCueBall = idCueBall;
					showSight(idCueBall);
				}
			}
		}
		protected void onChangeTableEdgeAndKiy(LGEvent e) {
			Debug.LogWarning("onChangeTableEdgeAndKiy");
			eventUnsign("/event/billiards/change/table/edge/kiy", onChangeTableEdgeAndKiy);
			if (m_isTurn && m_turn != null) {
				int idCueBall = m_turn.attrInt("id");
				if(idCueBall > 0) {
					m_ballOn = m_turn.attrInt("ball_on");
					m_idCueBall = idCueBall;
					showSight(idCueBall);
				}
			}
		}
		
		/// <summary>
		/// Uses the current m_angle, so the aim is kept when the game view is shown again.
		/// </summary>
		protected void onShowGame(LGEvent e) {
			if(m_isTurn && m_turn != null) {
				int idCueBall = m_turn.attrInt("id");
				if(idCueBall > 0) {
					m_ballOn = m_turn.attrInt("ball_on");
					m_idCueBall = idCueBall;
					showSight(m_angle);
				}
			}
		}
		

		protected void onGameEnd(LGEvent e) {
			hideKiy();
		}
		
		
		
		/// <summary>
		/// Update only runs while the object is active, so the else branch deactivates it on the
		/// first frame after m_isShow is cleared.
		/// </summary>
		void Update() {
			if(m_isShow) {
				if(m_isSight) {
					spaceCheck();
				}
				if(m_isMyKiyAnim) {
					myKiyAnim();
				}
				if(m_isOtherKiyAnim) {
					otherKiyAnim();
				}
			} else {
				gameObject.SetActive(false);
			}
		}
		/// <summary>
		/// Local shot: the stick starts pulled back by m_hitLast*2 and moves forward by the stroke
		/// distance, expressed as fraction L of the pull-back and clamped at 1.
		/// </summary>
		protected void myKiyAnim() {
			float dt = Time.time - m_timeStartHit;
			
			// Example: m_hitLast 50 gives a 100-unit pull-back; at dt 0.1 the stroke is 5 + 12 =
			// 17, so L is 0.17.
			float L = (kv0 * dt + ka * dt * dt / 2f) / (m_hitLast * 2);
			if(L > 1)
				L = 1;
			// Once L hits 1, the stick sits at m_x0, which setKiyZero sets.
			m_kiy.localPosition = new Vector3(m_x0 + (1f - L) * m_hitLast * 2, 0f, 0f);

			if(dt > m_timeKiyAnim) {
				m_isMyKiyAnim = false;
				Invoke("hideKiy", 0.15f);
			}
		}
		/// <summary>
		/// Remote shot: a linear back swing over m_timeKiyBackAnim to m_hitLast*2, then the same
		/// forward stroke as myKiyAnim, with the strength display following the back swing.
		/// </summary>
		protected void otherKiyAnim() {
			float dt = Time.time - m_timeStartHit;

			
			float L = 0;
			
			if(dt < m_timeKiyBackAnim) {
				L = dt / m_timeKiyBackAnim;
				m_kiy.localPosition = new Vector3(m_x0 + L * m_hitLast * 2, 0f, 0f);
				eventSend("/event/billiards/strength/set/other", Mathf.RoundToInt(L * m_hitLast));
			} else {
				// m_timePrev holds the previous frame's dt, so the full-strength event is sent
				// once, on the first frame after the back swing ends.
				if(m_timePrev < m_timeKiyBackAnim) {
					eventSend("/event/billiards/strength/set/other", m_hitLast);
				}
				float dtHit = dt - m_timeKiyBackAnim;
				
				L = (kv0 * dtHit + ka * dtHit * dtHit / 2f) / (m_hitLast * 2);
				if(L > 1)
					L = 1;
				m_kiy.localPosition = new Vector3(m_x0 + (1f - L) * m_hitLast * 2, 0f, 0f);

				if(dt > m_timeKiyAnim) {
					m_isOtherKiyAnim = false;
					eventSend("/event/billiards/strength/set/other", m_hitLast);
					Invoke("hideKiy", 0.15f);
				}

			}
			m_timePrev = dt;
		}
		
		
		/// <summary>
		/// Hold-to-charge: holding space longer than m_timeKiyBackAnim sets m_spaceDown, then
		/// strength rises by one per frame, so charge speed follows frame rate. Releasing fires hit
		/// only if the charge started; a short tap does nothing.
		/// </summary>
		protected void spaceCheck() {
			if((Input.GetKeyDown(KeyCode.Space)))
			{
				Debug.Log("Space key was pressed!");
				m_spaceDownStart = Time.time;
			}
			if(Time.time - m_spaceDownStart > m_timeKiyBackAnim)
				m_spaceDown = true;
			
			if((Input.GetKeyUp(KeyCode.Space)))
			{
				Debug.Log("Space key was released!");
				m_spaceDownStart = 1000000000f;
				if(m_spaceDown)
					hit();
			}
			// With a slider, setting its value is expected to reach strengthSet through the
			// slider; without one, strengthSet is called directly.
			if(m_spaceDown) {
				m_hit += 1;
				if(m_hit > m_strengthMax)
					m_hit = m_strengthMax;
				
				if(m_slider != null) {
					m_slider.value = m_hit;
				} else {
					strengthSet(m_hit);
				}
			}
		}
		
		/// <summary>
		/// Solves kv0*t + ka*t*t/2 = 2*hitLast for t, plus 0.02 s. Example: hitLast 50 gives (-50 +
		/// √482500)/2400 ≈ 0.269, so 0.289 s; a remote shot adds the 0.3 s back swing, 0.589 s.
		/// </summary>
		public float timeKiyAnimCalc(int hitLast) {
			if(m_isMyHit) {
				return (-kv0 + Mathf.Sqrt(kv0 * kv0 + 2 * ka * hitLast * 2)) / ka + 0.02f;
			} else {
				return (-kv0 + Mathf.Sqrt(kv0 * kv0 + 2 * ka * hitLast * 2)) / ka + 0.02f + m_timeKiyBackAnim;
			}
		}
		
		
		public void showKiy() {
			m_isShow = true;
			gameObject.SetActive(true);
			m_strength.text = "";
		}
		
		/// <summary>
		/// Rotates to the angle, moves to the ball's screen point and sizes the ray and sight to
		/// the ball. Returns after rotating only, when the slot is empty; an id outside the list
		/// throws.
		/// </summary>
		public void placeKiyNearBall(float angle = Mathf.PI, int id = 22) {
			angleSet(angle, false);
			
			EVRONIABall ball = m_ballMovement.m_balls[id-1];
			
			if(ball == null) 
			{
				return;
			}
			logMsg("placeKiyNearBall ball x:y=" + ball.x + " :: " + ball.y);
			transform.position = m_ballMovement.serverToScreenPoint(ball.x, ball.y);
			
			float r = m_ballMovement.radiusInScreenPoint();
			
			// The ray and sight sprites are 68 units across, so this scale makes them as wide as
			// the ball: radius 17 at canvas scale 1 gives 34/68 = 0.5.
			m_scaleRay = 2.0f * r / m_rayDiameter * m_ballMovement.m_canvasScale;
			m_ray.transform.localScale = new Vector3(m_scaleRay, m_scaleRay, 1f);

			if(m_useDirect) {
				m_direct.gameObject.SetActive(true);				
				m_wide.gameObject.SetActive(false);				
			} else {
				m_direct.gameObject.SetActive(false);				
				m_wide.gameObject.SetActive(true);				
			}

			m_scaleSight = 2.0f * r / m_sightDiameter * m_ballMovement.m_canvasScale;
			m_sight.transform.localScale = new Vector3(m_scaleSight, m_scaleSight, 1f);
			m_wide.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, m_sizeWideSight);

			// Both side markers get x equal to the sight diameter; their y and z stay as they
			// were.
			m_left.anchoredPosition = new Vector3(m_sightDiameter, m_left.localPosition.y, m_left.localPosition.z);
			m_right.anchoredPosition = new Vector3(m_sightDiameter, m_right.localPosition.y, m_right.localPosition.z);

		}
		
		/// <summary>
		/// Sets the visibility flags and calls m_ballMovement.ballAnglesSet before placing, so the
		/// ray is computed for the current cue ball.
		/// </summary>
		public void showSight(float angle = Mathf.PI) {
			logMsg("showSight m_idCueBall=" + m_idCueBall);
			Debug.LogWarning("showSight m_idCueBall=" + m_idCueBall);
			m_isShow = true;
			m_isSight = true;
			m_ballMovement.ballAnglesSet(m_idCueBall);
			gameObject.SetActive(true);
			m_ray.gameObject.SetActive(true);
			m_strength.text = "";

			placeKiyNearBall(angle, m_idCueBall);
			raySet();
		}
		public void hideKiy() {
			logMsg("hideKiy");
			m_isShow = false;
			m_isSight = false;
			m_strength.text = "";
			gameObject.SetActive(false);
		}
		
		/// <summary>
		/// m_x0 is the stick's rest position; every pull-back and stroke is measured from it.
		/// </summary>
		public void setKiyZero(float px) {
			m_x0 = px;
			m_kiy.localPosition = new Vector3(px, 0f, 0f);
		}
		
		/// <summary>
		/// Sends the shot and starts the local stroke animation. Clearing m_isTurn and m_turn makes
		/// strengthSet and the later turn handlers do nothing until a new turn is offered.
		/// </summary>
		public void hit() {
			m_hitLast = m_hit;
			m_hit = 0;
			m_spaceDown = false;
			m_isMyHit = true;
			
			float angle = m_angle * Mathf.Rad2Deg;
			LGData data = LGData.lgData("turn");
			data.attrAddInt("id", m_idCueBall);
			// Velocity is strength times 5; onTurnMake divides by 5 to undo this.
			data.attrAddInt("velocity", m_hitLast * 5);
			// Degrees with 12 decimals in invariant culture, so the decimal point is '.' on any
			// locale.
			data.attrAdd("angle", angle.ToString("F12", System.Globalization.CultureInfo.InvariantCulture));
			eventSend("/event/billiards/turn/send", data);
			m_isTurn = false;
			m_turn = null;

			m_isMyKiyAnim = true;
			m_isSight = false;
			m_timeStartHit = Time.time;
			m_timeKiyAnim = timeKiyAnimCalc(m_hitLast);


			// The strength text is deactivated here; strengthSet activates it again.
			Invoke("hideStrengthText", 1.2f);
		}
		protected void hideStrengthText() {
			m_strength.gameObject.SetActive(false);
		}
		
		/// <summary>
		/// Ignored outside the local player's turn. Clamps at 100, not at m_strengthMax, and shows
		/// the number only above 5. Each unit pulls the stick back 2 local units: 40 gives m_x0 +
		/// 80.
		/// </summary>
		public void strengthSet(int hit) {
			if (!m_isTurn)
				return;
			
			m_hit = hit;
			if (m_hit > 100)
				m_hit = 100;
			
			m_strength.gameObject.SetActive(true);
			if (m_hit > 5) {
				m_strength.text = "" + m_hit;
			}else{
				m_strength.text = "";				
			}
			
			// The text is a child of the rotated object, so its world rotation is reset to keep it
			// upright.
			m_strength.transform.eulerAngles = new Vector3(0, 0, 0);
			m_kiy.localPosition = new Vector3(m_x0 + m_hit * 2, 0f, 0f);
			eventSend("/event/billiards/strength/set", m_hit);
		}
		

		/// <summary>
		/// Aims at a screen point. When the x values are equal the angle is 0 rather than ±π/2;
		/// portrait adds a quarter turn.
		/// </summary>
		public void angleToPos(Vector2 posTo, bool isRaySet = false) {
			Vector3 pos = (transform as RectTransform).position;
			float angle = posTo.x == pos.x ? 0f : Mathf.Atan2(posTo.y - pos.y, posTo.x - pos.x);
			if(LGApplication.app().isPortrait()) {
				angle += Mathf.PI / 2f;
			}
			angleSet(angle, isRaySet);
		}
		/// <summary>
		/// Brings the angle into about 0..2π with one correction on each side, then rotates by
		/// angle+180°: -π/2 becomes 3π/2 and a z rotation of 450°.
		/// </summary>
		public void angleSet(float angle, bool isRaySet = false) {
			m_angle = angle;
			if(m_angle < 0)
				m_angle += 2 * Mathf.PI;
			if(m_angle > 2 * Mathf.PI)
				m_angle -= 2 * Mathf.PI;
			transform.localEulerAngles = new Vector3(0f, 0f, m_angle * Mathf.Rad2Deg + 180f);
			if(isRaySet) {
				raySet();
			}
		}
		/// <summary>
		/// Steps the aim by dif. When the aim meets a ball, the step is applied to the contact
		/// angle on that ball instead of the aim angle, so cuts change evenly; the aim is then
		/// clamped to ball.a..ball.b.
		/// </summary>
		public void sightChange(float dif) {
			float angle = m_angle;
			EVRONIABall ball = m_ballMovement.ballDirection(angle + dif, m_idCueBall);
			if(ball == null) {
				angle += dif;
			} else {
				float d = VELDETOBilliardsParam.d;
				float alpha = ball.ab - angle;
				
				// Perpendicular offset of the target's centre from the aim line; above d the aim
				// misses this ball and a plain step is taken.
				float h = ball.distanceBitok * Mathf.Sin(alpha);
				if(Mathf.Abs(h) > d) {
					angle += dif;
				} else {
					// Contact angle from the offset; stepping it and mapping back through sin(aim)
					// = d/distance*sin(contact) gives fine aim steps. At distance 10d, a small
					// contact step of 0.01 moves the aim about 0.001.
					float arc = Mathf.Asin(h / d);
					float angleMin = arc - dif;
					float angleMax = arc + dif;
					angleMin = Mathf.Asin(d / ball.distanceBitok * Mathf.Sin(angleMin));
					angleMax = Mathf.Asin(d / ball.distanceBitok * Mathf.Sin(angleMax));
					angleMin = ball.ab - angleMin;
					angleMax = ball.ab - angleMax;

					if(dif > 0) {
						angle = Mathf.Max(angleMin, angleMax);
					} else {
						angle = Mathf.Min(angleMin, angleMax);
					}
					if(angle < ball.a) {
						angle = ball.a;
					}					
					if(angle > ball.b) {
						angle = ball.b;
					}					
				}
			}
			angleSet(angle, true);
		}
		
		
		/// <summary>
		/// Sets the ray length and, when a ball is met, the sight position, side markers and
		/// colours. Nothing is done while the camera is inactive.
		/// </summary>
		protected void raySet() {
			if (!m_camera.isActiveAndEnabled)
				return;
			
			float r = m_ballMovement.radiusInScreenPoint();

			float r2 = r * 2;

			float l = 20f;
			EVRONIABall ball = ballDirection();
			// No ball met: the ray runs to the cushion, taking the shorter of the distances to the
			// two table sides it heads for.
			if(ball == null) {
				m_sight.gameObject.SetActive(false);
				Vector3 bmin = (Vector3)m_ballMovement.tablePointMin();
				Vector3 bmax = (Vector3)m_ballMovement.tablePointMax();
				Vector3 pos = (transform as RectTransform).position;

				float dist0 = 100;
				float dist1 = 100;
				float cL0 = 100;
				float cL1 = 100;
				// Rotation is taken in degrees in -180..180; its sign and whether it is within ±90
				// choose the table sides.
				float a = transform.localEulerAngles.z;
				if(a > 180f)
					a -= 360f;
				if(a < 90f && a > -90f) {
					if(LGApplication.app().isPortrait()) {
						dist0 = bmax.y - pos.y;
					} else {
						dist0 = pos.x - bmin.x;
					}
					cL0 = dist0 / Mathf.Cos(a * Mathf.Deg2Rad);
				} else {
					if(LGApplication.app().isPortrait()) {
						dist0 = pos.y - bmin.y;
					} else {
						dist0 = bmax.x - pos.x;
					}
					cL0 = dist0 / Mathf.Cos(a * Mathf.Deg2Rad);
				}

				if(a < 0) {
					if(LGApplication.app().isPortrait()) {
						dist1 = bmax.x - pos.x;
					} else {
						dist1 = bmax.y - pos.y;
					}
					cL1 = dist1 / Mathf.Sin(a * Mathf.Deg2Rad);
				} else {
					if(LGApplication.app().isPortrait()) {
						dist1 = pos.x - bmin.x;
					} else {
						dist1 = pos.y - bmin.y;
					}
					cL1 = dist1 / Mathf.Sin(a * Mathf.Deg2Rad);
				}

				// Nudging 0, ±90 and ±180 by 0.1° keeps the sin and cos divisions below from
				// dividing by zero.
				if(a == 0)
					a = 0.1f;
				if(Mathf.Abs(a/90f) == 1 || Mathf.Abs(a/90f) == 2)
					a += 0.1f;
				// r/|sin| - r and r/|cos| - r shorten each path so the ray stops where the ball's
				// edge, not its centre, meets the cushion.
				float rr0 = (Mathf.Abs(r / Mathf.Sin(a * Mathf.Deg2Rad)) - r);
				float rr1 = (Mathf.Abs(r / Mathf.Cos(a * Mathf.Deg2Rad)) - r);

				cL0 = Mathf.Abs(cL0);
				cL1 = Mathf.Abs(cL1);
				cL1 -= rr0;
				cL0 -= rr1;

				l = Mathf.Min(cL0, cL1);
			} else {
				m_sight.gameObject.SetActive(true);
				
				EVRONIABall myBall = m_ballMovement.m_balls[m_idCueBall-1];
				
				Vector3 v3p1 = m_camera.WorldToScreenPoint(ball.transform.position);
				Vector3 v3p3 = m_camera.WorldToScreenPoint(myBall.transform.position);
				
				// Screen distance between the cue ball and the ball met.
				float kasLine = Mathf.Sqrt((v3p3.x - v3p1.x) * (v3p3.x - v3p1.x) + (v3p3.y - v3p1.y) * (v3p3.y - v3p1.y));
				

				float ab = m_angle;
				if(ab < ball.a)
					ab += 2 * Mathf.PI;
				float alpha = Mathf.Abs(ball.ab - ab);
				
				float a = kasLine * Mathf.Sin(alpha);
				float b = kasLine * Mathf.Cos(alpha);

				// Distance along the aim to where the two centres are 2r apart, plus r; b is the
				// along-line part and a the perpendicular offset of the target centre.
				float c = b - Mathf.Sqrt(r2 * r2 - a * a) + r;
				
				if(Mathf.Abs(a) > r2) {
					a = r2 * Mathf.Sign(a);
				}
				
				// Clamping a to ±2r keeps Asin in range; arc is the contact angle, 0 for a full
				// hit.
				float arc = Mathf.Asin(a / r2);

				m_sight.anchoredPosition = new Vector2(-c - r, 0);
				
				// Side marker length grows with sin of the contact angle and the direct marker
				// with its cos: a full hit gives no side marker and the longest direct marker.
				float sideSize = Mathf.Sin(Mathf.Abs(arc)) * (r2 * m_directSizeKoeff) / m_scaleSight * m_ballMovement.m_canvasScale;
				if(ab > ball.ab) {
					arc = -arc;
					m_right.gameObject.SetActive(true);
					m_right.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, sideSize);
					
					m_left.gameObject.SetActive(false);
				} else {
					m_right.gameObject.SetActive(false);
					m_left.gameObject.SetActive(true);
					m_left.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, sideSize);
				}
				
				if(m_useDirect) {
					float dKoef = (Mathf.Cos(Mathf.Abs(arc)) * (r2 * m_directSizeKoeff) + 0.1f * r2) 
						/ m_scaleSight * m_ballMovement.m_canvasScale;
					m_direct.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, 
					                                   dKoef);					
				}
				// The sight is centred on the ball met and rotated by the contact angle, with the
				// sign flipped for a right-side contact.
				m_sight.position = v3p1;
				m_sight.localEulerAngles = new Vector3(0f, 0f, arc * Mathf.Rad2Deg);
				
				Color clr = Color.white;
				// Snooker: a ball is bright when m_ballOn names its colour (1 red, then 2 to 7 in
				// the order below); 8 brightens every colour but red. Otherwise it is dim, alpha
				// 0.26.
				if(VELDETOBilliardsParam.handle == "snooker") {
					if (ball.color == EVRONIABall.Color.Red) {
						clr = (m_ballOn == 1) ?
							new Color(1, 0.35f, 0.35f, 1f) : new Color(0.75f, 0.6f, 0.75f, 0.26f);
					} else
						if (ball.color == EVRONIABall.Color.Yellow) {
							clr = (m_ballOn == 2 || m_ballOn == 8) ?
							new Color(1, 1, 0.4f, 1f) : new Color(0.75f, 0.6f, 0.75f, 0.26f);
						} else
							if (ball.color == EVRONIABall.Color.Green) {
							clr = (m_ballOn == 3 || m_ballOn == 8) ?
							new Color(0.2f, 1, 0.2f, 1f) : new Color(0.75f, 0.6f, 0.75f, 0.26f);
						} else
							if (ball.color == EVRONIABall.Color.Brown) {
							clr = (m_ballOn == 4 || m_ballOn == 8) ?
							new Color(0.8f, 0.5f, 0.05f, 1f) : new Color(0.75f, 0.6f, 0.75f, 0.26f);
						} else
							if (ball.color == EVRONIABall.Color.Blue) {
							clr = (m_ballOn == 5 || m_ballOn == 8) ?
							new Color(0.15f, 0.7f, 1, 1f) : new Color(0.75f, 0.6f, 0.75f, 0.26f);
						} else
							if (ball.color == EVRONIABall.Color.Pink) {
							clr = (m_ballOn == 6 || m_ballOn == 8) ?
							new Color(1, 0.45f, 0.81f, 1f) : new Color(0.75f, 0.6f, 0.75f, 0.26f);
						} else
							if (ball.color == EVRONIABall.Color.Black) {
							clr = (m_ballOn == 7 || m_ballOn == 8) ?
							new Color(0.4f, 0.4f, 0.4f, 1f) : new Color(0.75f, 0.6f, 0.75f, 0.26f);
						}
						// Strength text uses the same colour scaled by 0.4, with 1 added to alpha
						// so it stays opaque.
						m_strength.color = clr * new Color(0.4f, 0.4f, 0.4f, 1.0f) + new Color(0.0f, 0.0f, 0.0f, 1.0f);
				}
				if(VELDETOBilliardsParam.handle == "pool_8") {
					// Eight-ball: the target is bright when it belongs to the player's group, when
					// groups are not yet set, or the 8 once seven balls are counted. The fourth
					// test calls myPlace without a null check.
					VELDETOBilliardsPlace myPlace = VELDETOBilliardsParam.billiards.placeMy() as VELDETOBilliardsPlace;
					if(myPlace != null && myPlace.isSolids() && ball.id < 8) {
						clr = Color.white;
						m_strength.color = new Color(0f, 0.05f, 0.22f, 1f);
					} else
					if(myPlace != null && myPlace.isStripes() && ball.id > 8) {
						clr = Color.white;
						m_strength.color = new Color(0f, 0.05f, 0.22f, 1f);
					} else
					if(myPlace != null && !myPlace.isCount()) {
						clr = Color.white;
						m_strength.color = new Color(0f, 0.05f, 0.22f, 1f);
					} else
					if(myPlace.ballsCount() >= 7 && ball.id == 8) {
						clr = Color.white;
						m_strength.color = new Color(0f, 0.05f, 0.22f, 1f);
					} else {
						clr = new Color(0.75f, 0.6f, 0.75f, 0.26f);
						m_strength.color = Color.gray;
					}
				}
				m_strength.text = "";
				m_wide.GetComponent<Image>().color = clr;
				// Alpha above 0.5 is the bright case; markers turn white, and gray otherwise. With
				// any other handle clr stays white.
				if(clr.a > 0.5f) {
					Color effectColor = new Color(1f, 1f, 1f, 0.5f);
					m_direct.GetComponent<Image>().color = Color.white;
					m_direct.GetComponent<Outline>().effectColor = effectColor;

					m_left.GetComponent<Image>().color = Color.white;
					m_left.GetComponent<Outline>().effectColor = effectColor;

					m_right.GetComponent<Image>().color = Color.white;
					m_right.GetComponent<Outline>().effectColor = effectColor;
				} else {
					Color effectColor = new Color(0.5f, 0.5f, 0.5f, 0.5f);
					m_direct.GetComponent<Image>().color = Color.gray;
					m_direct.GetComponent<Outline>().effectColor = effectColor;

					m_left.GetComponent<Image>().color = Color.gray;
					m_left.GetComponent<Outline>().effectColor = effectColor;

					m_right.GetComponent<Image>().color = Color.gray;
					m_right.GetComponent<Outline>().effectColor = effectColor;
				}
				
			}
			// The ray is at least 4r+4 long; a shorter one is lengthened and shifted by the
			// difference. Example: r 10 gives 44; l 30 becomes 44 with a 14 shift.
			float fPointMax = 0f;
			float rayMax = r * 4f + 4f;
			if(l < rayMax) {
				fPointMax = rayMax - l;
				l = rayMax;
			}
			m_ray.anchoredPosition = new Vector2(fPointMax * m_ballMovement.m_canvasScale, 0);
			m_ray.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, l / m_scaleRay * m_ballMovement.m_canvasScale);
		}
		
		/// <summary>
		/// Sizes the markers from predicted travel after contact rather than from contact geometry:
		/// velocity is m_hit*5, reduced over distance b by acc; a result of zero or less leaves
		/// both sizes 0.
		/// </summary>
		protected void controlSize() {
			EVRONIABall ball = ballDirection();
			if(ball == null) {
				return;
			}
			
			EVRONIABall myBall = m_ballMovement.m_balls[m_idCueBall-1];
			
			float rShar = m_ballMovement.radiusInScreenPoint();
			
			// Screen units per table unit, taking the ball diameter as d table units.
			float uot_r = 2 * rShar / VELDETOBilliardsParam.d;
			float ab = m_angle;
			if(ab < ball.a)
				ab += 2 * Mathf.PI;
			float alpha = Mathf.Abs(ball.ab - ab);
			
			float a = ball.distanceBitok * Mathf.Sin(alpha);
			float b = ball.distanceBitok * Mathf.Cos(alpha);
			
			if(Mathf.Abs(a) > VELDETOBilliardsParam.d) {
				a = VELDETOBilliardsParam.d * Mathf.Sign(a);
			}
			
			float arc = Mathf.Asin(a / VELDETOBilliardsParam.d);
			float v = m_hit * 5.0f + 0.01f;
			float v2 = v * v;
			float d = v2 + acc * 2f * b;
			float side = 0f;
			float c = 0f;
			
			if(d > 0) {
				float v1 = Mathf.Sqrt(d);
				float sin = Mathf.Sin(Mathf.Abs(arc));
				float cos = Mathf.Cos(Mathf.Abs(arc));
				// The speed is split by the sin and cos of the contact angle, each scaled by 0.865
				// + 0.04 times that factor.
				float sM = v1 * sin * (0.865f + 0.04f * sin);
				float sM2 = v1 * cos * (0.865f + 0.04f * cos);
				
				// Stopping distance v²/(-2*acc), converted into sight-local screen units.
				side = -sM * sM / (acc * 2f) * uot_r / m_scaleSight * m_ballMovement.m_canvasScale;
				c = -sM2 * sM2 / (acc * 2f) * uot_r / m_scaleSight * m_ballMovement.m_canvasScale;
			}
			
			if(ab > ball.ab) {
				arc = -arc;
				m_right.gameObject.SetActive(true);
				m_right.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, side);

				m_left.gameObject.SetActive(false);
			} else {
				m_right.gameObject.SetActive(false);
				m_left.gameObject.SetActive(true);
				m_left.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, side);
			}
			
			if(m_useDirect) {
				m_direct.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, c);			
			} else {
				m_wide.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, c);
			}
			
			// At strength 5 or less the wide marker goes back to its device width.
			if(m_hit <= 5) {
				m_wide.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, m_sizeWideSight);
			}
			
		}
		
		protected EVRONIABall ballDirection() {
			return m_ballMovement.ballDirection(m_angle, m_idCueBall);
		}
		
		/// <summary>
		/// Parses invariant culture first, then retries with '.' replaced by ',' in the current
		/// culture; null, empty or unparsable text gives 0. "1.5" gives 1.5.
		/// </summary>
		protected float toFloat(string str) {
			if (string.IsNullOrEmpty(str)) {
				return 0;
			}
			
			try {
				double d = 0;
				if (!double.TryParse(str, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out d))
					if (!double.TryParse(str.Replace(".", ","), out d)) {
						return 0;
					}
				return (float)d;
			} catch (System.FormatException) {
				double d = 0;
				if (!double.TryParse(str.Replace(".", ","), out d)) {
					return 0;
				}
				return (float)d;
			}
		}
		/// <summary>
		/// Parses as int, then as double truncated toward zero; both use the current culture. Null,
		/// empty or unparsable text gives 0.
		/// </summary>
		public static int toInt(string str) {
			if (string.IsNullOrEmpty(str)) {
				return 0;
			}
			
			try {
				int res = 0;
				if (!int.TryParse(str, out res)) {
					double d = 0;
					if (!double.TryParse(str, out d))
						return 0;
					res = (int)d;
				}
				return res;
			} catch (System.FormatException) {
			}
			return 0;
		}
		
		
		/// <summary>
		/// Defaults before onCreate; onCreate replaces the marker sizes and the strength range.
		/// </summary>
		protected float m_directSizeKoeff = 4.22f;
		protected int m_sizeWideSight = 200;
		protected int m_strengthMin = 6;
		protected int m_strengthMax = 100;
		/// <summary>
		/// Design diameter of the ray and sight sprites, used to scale them to the ball.
		/// </summary>
		protected const float m_rayDiameter = 68f;
		protected const float m_sightDiameter = 68f;
		protected float m_scaleRay;
		protected float m_scaleSight;
		protected float m_timePrev;
		public float m_angle;
		protected float m_x0;
	}
	
}
