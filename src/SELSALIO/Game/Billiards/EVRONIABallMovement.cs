/*
 * Animates a billiards shot from server collision data and keeps the table's screen layout (camera
 * view, shadow, cue, lights) matched to the screen size. A turn event delivers collision text, and
 * parsingCollision turns it into per-ball state lists that line up with a list of step times.
 * drawHit starts a clock; each Update finds the current step and calls drawStep, which
 * interpolates positions, sinks pocketed balls and plays impact sounds. When the clock passes the
 * last step time, spotted balls blink, a fault layout may be reapplied, and a draw-end event is
 * sent. Coordinate helpers convert between server table units, local table space and screen pixels
 * in portrait and landscape, and ballAnglesSet followed by ballDirection picks the ball a shot
 * angle would strike.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using Random = UnityEngine.Random;
using SELSALIO.Common;
using SELSALIO.Common.Events;

namespace SELSALIO.Game.Billiards
{
    /// <summary>
    /// Ball movement view
    /// </summary>
    [SelectionBase]
    public class EVRONIABallMovement : EVRONIAObject
    {
        public enum Criterion
        {
            InMotion = 0,
            BallCollision,
            BoardCollision,
            Attenuation,
            Pocket,
            ErrorOccured
        }

        /// <summary>
        /// Local height given to each light point, multiplied by the canvas scale when the layout
        /// is recomputed.
        /// </summary>
        public float m_lightY = 4.0f;
        /// <summary>
        /// Margin in server table units added on every side of the table when sizing the shadow
        /// rectangle.
        /// </summary>
        protected float m_shadowOffset = 7.529f;

        /// <summary>
        /// Read as m_balls[id - 1] throughout, so ball ids are 1-based and each slot must hold the
        /// ball with that id.
        /// </summary>
        public EVRONIABall[] m_balls = null;
        public Camera m_camera = null;
        public EVRONIAKiy m_kiy = null;
        public RectTransform m_shadow = null;
        public Light[] m_lightPoints = null;

        /// <summary>
        /// Last canvas scale applied by the layout coroutine; onCreate resets it to 0 until the
        /// first layout pass.
        /// </summary>
        public float m_canvasScale = 1.0f;


        /// <summary>
        /// Outer list follows m_balls order and each inner list holds one state per step of
        /// m_hitTimes, plus a trailing None after a final pocket fall, so m_hitData[i][step] is
        /// ball i at that step.
        /// </summary>
        protected List<List<EVRONIABallState>> m_hitData; // trajectory states of each ball
        protected LGData m_collisionFault; // collision fault data
        protected List<float> m_hitTimes; // overall time of each hit state
        /// <summary>
        /// drawStep searches these texts for the 'a', 'c' and 'p' markers to choose sounds.
        /// </summary>
        protected List<string> m_hitStates; // raw text of each hit state
        /// <summary>
        /// End time of the animation in seconds after the hit starts: the last step time, moved
        /// later when a ball's final state is a pocket fall.
        /// </summary>
        protected float m_timeHit;
        /// <summary>
        /// Comma-separated id,x,y triples from the spotting node, or null when the turn has none.
        /// </summary>
        protected string m_spotting;

        [Header("Aspect ratio standard, we have standard ratio 2048/1152 = 1,777778")]
        public float m_ratioStandard = 1.7777778f;
        protected const float rollingFrictionCoeffitient = 30*4f;
        protected const float pocketScaleCoefficient = 1.8f;

        /// <summary>
        /// Radians subtracted from each half-angle window in ballAnglesSet, which narrows every hit
        /// window slightly.
        /// </summary>
        protected const float cuttingAngleCoeffitient = 800.0E-6f; // -thinness

        /// <summary>
        /// drawStep reaches this full depth when the ball has covered 1.2 times its pocket segment.
        /// </summary>
        protected const float pz = -0.25f; // depth of ball when it falls into pocket

        /// <summary>
        /// Time.time when drawHit ran; Update measures the animation time from it.
        /// </summary>
        protected float m_timeStartHit = 0.0f;
        /// <summary>
        /// While true, Update advances the shot animation every frame.
        /// </summary>
        protected bool m_isDrawHit = false;
        [HideInInspector]
        public bool m_isDrawHitAnKiy = false;
        [HideInInspector]
        public bool m_isInitShadowAndKiy = false;
        protected CanvasScaler m_canvasScaler = null;
        /// <summary>
        /// Zero until the first layout, so the first coroutine pass always sees a size change.
        /// </summary>
        protected int m_screenWidth = 0;
        protected int m_screenHeight = 0;
        /// <summary>
        /// Index of the last step Update drew, used to catch up on steps skipped between frames and
        /// to detect step changes for sounds.
        /// </summary>
        protected int m_hitStep = 0;
        /// <summary>
        /// Camera field of view captured in onCreate, restored when the screen is at least as wide
        /// as the standard ratio.
        /// </summary>
        protected float m_horFieldView = 45;
        protected float m_ratio = 1;
        /// <summary>
        /// Tangent of half of m_horFieldView, the base for widening the view on narrower screens.
        /// </summary>
        protected float m_tanFOVH = 1;

        /// <summary>
        /// Set while doPlaceShadowAndKiy runs, so Update starts no second copy.
        /// </summary>
        private bool m_isRunCoroutine = false;
        protected VELDETOBilliards m_billiards = null;
        /// <summary>
        /// Ball layouts in the id,x,y;... form that placeBalls reads.
        /// </summary>
        const string placeDataNullSnooker = "1,79.301,88.892;2,71.577,84.434;3,71.573,93.356;4,63.847,79.966;5,63.844,88.898;6,63.843,97.817;7,56.114,75.506;8,56.113,84.432;9,56.120,93.361;10,56.114,102.285;11,48.385,71.045;12,48.392,79.968;13,48.389,88.896;14,48.391,97.822;15,48.391,106.746;16,285.527,59.257;17,285.522,118.530;18,285.524,88.896;19,178.460,88.891;20,89.228,88.898;21,32.446,88.895;22,165,168";
        const string placeDataNull = "1,38.693,54.623;2,32.115,66.015;3,45.275,66.012;4,38.691,62.214;5,32.118,43.226;6,58.422,58.414;7,45.271,50.816;8,45.266,58.411;9,38.691,69.804;10,32.113,50.822;11,32.121,58.417;12,38.694,47.023;13,51.844,62.217;14,32.120,73.604;15,51.848,54.613;16,-1.000,117.840";

        /// <summary>
        /// Turn message in the LGData text form that test2 sends through the turn event.
        /// </summary>
        private string userStr = "<user id=\"348268\" rating_total=\"8924.000000\" rating_game=\"2522.836309\"><timer roundtime=\"112\" turntime=\"20\" frozen=\"0\"/><info score=\"22\"/><turn><cue data=\"135.705,245.000\"/><collision data0=\"0.000=22,71.881,111.621;0.083=6,55.711,88.706,22,57.392,97.485;0.127=9,43.540,95.509,22,52.021,98.514;0.138=9,42.545,95.157,14,33.590,95.069;0.144=14,33.101,95.064,21,29.094,87.081;0.149=14,32.811,95.210,15,24.322,98.106;0.151=6,53.430,76.794,7,58.125,69.083,4,67.084,69.247;0.176=6,51.147,75.404,11,47.559,67.138;0.228=9,42.569,92.748,13,38.029,85.052;0.314=6,44.386,78.339,13,37.219,83.679;0.430=11,39.977,49.673,12,34.281,42.784;0.444=8,21.391,63.961,21,25.130,79.183,a,14,33.191,96.324;0.548=8,21.391,63.961,21,24.009,76.950,c,15,4.468,104.882;0.669=8,21.391,63.961,21,22.869,74.679,a,9,44.830,91.414;0.713=8,21.391,63.961,21,22.498,73.940,a,6,43.388,76.440;0.782=8,21.391,63.961,21,21.964,72.876;0.946=c,7,59.307,4.473;0.995=a,21,21.353,72.915;1.094=a,11,44.553,45.890;1.285=a,8,21.172,60.562;1.316=c,13,4.469,94.126;1.431=p,12,3.411,5.442,-1;1.935=a,13,9.391,95.695;1.952=a,15,29.573,113.448;2.148=a,4,120.748,70.224;2.219=a,22,32.359,154.028;3.046=a,7,60.393,63.768\"/></turn><break count=\"114\"/></user>";
        /// <summary>
        /// Collision data in the time=entries;... form that parsingCollision reads, used by test1.
        /// </summary>
        private string hitData = "0.000=16,31.236,58.914;0.033=15,9.889,60.911,16,15.173,55.231;0.072=c,15,3.943,67.303;0.073=6,11.484,80.125,15,4.065,67.434,c,16,3.811,44.661;0.104=3,15.907,32.449,16,10.828,38.131;0.115=6,11.484,80.125,15,9.148,72.898;0.134=6,12.325,82.727,9,9.838,89.943;0.153=14,19.175,71.715,15,11.558,72.119;0.244=8,57.586,69.340,14,24.235,71.447,c,3,41.469,3.845;0.367=3,59.081,23.552,7,59.573,31.205;0.379=p,9,1.955,112.823,-6;0.495=4,55.089,55.219,7,60.792,50.135;0.566=4,50.873,58.978,14,39.691,70.627,a,15,11.391,68.978;0.652=4,45.952,63.366,14,43.173,70.442;0.693=1,38.870,57.929,4,45.027,62.377;0.796=a,16,17.424,44.024;0.844=a,4,45.274,62.035;1.454=c,14,47.988,113.025;1.466=a,1,29.937,51.476;1.583=c,7,121.131,117.804,p,7,121.131,117.804,-5;2.240=a,6,89.640,109.365;2.292=a,14,49.445,100.141;2.582=c,3,229.879,12.589;3.372=a,3,218.379,11.851";

        /// <summary>
        /// Replays the stored layout and collision text without a server message: places the balls,
        /// builds the step lists, then starts the clock.
        /// </summary>
        protected void test1()
        {
            placeBalls(placeDataNull, false);
            parsingCollision(hitData);
            drawHit();
        }
        /// <summary>
        /// Runs the stored turn message through the same event path a live turn takes, so
        /// onTurnMake handles it.
        /// </summary>
        protected void test2()
        {
            LGData d = LGData.lgDataFromString(userStr);
            eventSend("/event/billiards/turn/make", d, 0);
        }


        /// <summary>
        /// Hides every ball, finds the canvas scaler, records the camera's view and subscribes to
        /// board and turn events; m_billiards is taken from m_context and used for the handle log.
        /// </summary>
        protected override void onCreate()
        {
            base.onCreate();
            m_billiards = m_context as VELDETOBilliards;

            for (int i = 0; i < m_balls.Length; i++)
            {
                m_balls[i].gameObject.SetActive(false);
                m_balls[i].m_isGame = false;
            }

            // Takes the first Canvas Unity returns; its CanvasScaler drives canvasScale.
            var cs = UnityEngine.Object.FindObjectsOfType(typeof(Canvas))[0] as Canvas;
            m_canvasScaler = cs.GetComponent<CanvasScaler>();
            m_canvasScale = 0f;
            m_horFieldView = m_camera.fieldOfView;
            m_tanFOVH = Mathf.Tan(m_horFieldView / 2 * Mathf.Deg2Rad);
            m_ratio = m_ratioStandard;
            m_isRunCoroutine = false;
            m_isInitShadowAndKiy = false;
            // onRetire unsubscribes these same two handlers, so the pairs must stay matched.
            eventSign("/event/billiards/board/data", onBoardData);
            eventSign("/event/billiards/turn/make", onTurnMake);
            Debug.LogWarning("EVRONIABallMovement::onCreate handle=" + m_billiards.handle());
        }

        protected override void onRetire()
        {
            eventUnsign("/event/billiards/board/data", onBoardData);
            eventUnsign("/event/billiards/turn/make", onTurnMake);
        }

        void Start()
        {
            Debug.LogWarning("EVRONIABallMovement::Start");
        }

        // Update is called once per frame
        void Update()
        {
            // Starts a layout pass each frame when none is running; the pass ends quickly unless
            // the screen size changed.
            if (!m_isRunCoroutine)
                placeShadowAndKiy();

            if (m_isDrawHit)
            {
                // Seconds since drawHit, compared against the step start times in m_hitTimes.
                float tHit = Time.time - m_timeStartHit;
                int idStart = 0;
                int idEnd = 0;
                // Scans from the last step down for the latest step whose start time has passed;
                // if none has, both indices stay 0 and step 0 is drawn.
                for (int i = m_hitTimes.Count - 1; i >= 0; i--)
                {
                    if (tHit < m_hitTimes[i])
                        continue;
                    idStart = i;
                    idEnd = i;
                    if (idStart > 0)
                    {
                        // When frames skipped steps, each missed step is drawn in order so its
                        // collisions and sounds are not lost. Example: m_hitStep 2 and current
                        // step 5 draws steps 3, 4 and 5.
                        if (idEnd - m_hitStep > 1)
                        {// draw animation from skipped steps
                            idStart = m_hitStep + 1;
                        }
                    }

                    break;
                }
                // Sounds play only on a step change past step 0; while the same step holds,
                // drawStep just repositions balls. Because idStart is above 0 whenever this is
                // true, drawStep can read step - 1.
                bool isChangeStep = m_hitStep != idStart && idStart > 0;
                for (int j = idStart; j <= idEnd; j++)
                {
                    drawStep(tHit, j, isChangeStep);
                }

                m_hitStep = idEnd;
                // Past the final step time the animation ends: balls whose last state is None are
                // hidden, spotting or fault handling runs, and the end event is sent at once or
                // after a delay.
                if (tHit > m_timeHit)
                {// finish animation
                    for (int i = 0; i < m_hitData.Count; i++)
                    {
                        var v = m_hitData[i];
                        EVRONIABallState bs = v[v.Count - 1];
                        if (bs.isNone())
                        {
                            EVRONIABall sb = m_balls[bs.m_id - 1];
                            sb.gameObject.SetActive(false);
                            sb.m_isGame = false;
                        }
                    }
                    m_isDrawHit = false;
                    m_isDrawHitAnKiy = false;
                    drawSpotting();
                    // With spotting, drawEnd waits 1 second, matching the blink sequence
                    // drawSpotting schedules up to 1.0 s.
                    if (m_spotting != null)
                    {
                        Invoke("drawEnd", 1.0f);
                    }
                    else if(m_collisionFault != null)
                    {
                        // For a fault with reason 1 the fault's own layout is placed and the end
                        // event waits 1.5 s; other fault reasons end at once.
                        if (m_collisionFault.attrInt("reason") == 1)
                        {
                            string d = m_collisionFault.attrStr("data");
                            placeBalls(d, false);
                            Invoke("drawEnd", 1.5f);
                        }
                        else
                            drawEnd();
                    }
                    else
                        drawEnd();
                }
            }
        }


        protected void placeShadowAndKiy()
        {
            StartCoroutine(doPlaceShadowAndKiy());
        }

        /// <summary>
        /// Recomputes the camera, shadow, cue and lights only when the screen size differs from the
        /// last pass; m_isRunCoroutine is cleared on every exit path so Update can start the next
        /// pass.
        /// </summary>
        protected IEnumerator doPlaceShadowAndKiy()
        {
            m_isRunCoroutine = true;
            if (!m_camera.isActiveAndEnabled)
            {
                m_isRunCoroutine = false;
                yield break;
            }
            // Canvas scale converts screen pixels to canvas units for the shadow size, the cue
            // radius and the light height.
            var scale = canvasScale();
            if (m_screenWidth != Screen.width || m_screenHeight != Screen.height)
            {
                m_screenWidth = Screen.width;
                m_screenHeight = Screen.height;
                m_ratio = m_screenWidth / (float)m_screenHeight;
                // Below 1 the screen is narrower than the standard ratio, so the view angle is
                // widened to keep the table width on screen. Example: 4:3 gives ratio 1.333 and rr
                // 0.75; from 45 degrees, tan 22.5° = 0.414, divided by 0.75 is 0.552, giving about
                // 57.8 degrees.
                float rr = m_ratio / m_ratioStandard;
                if (rr < 0.999f)
                {
                    float fieldOfViewHor = 2 * Mathf.Atan(m_tanFOVH / rr) * Mathf.Rad2Deg;
                    // In portrait with a ratio above 0.57 the angle is widened further by 0.995 *
                    // ratio / 0.5625.
                    if ((LGApplication.app().isPortrait()) && m_ratio > 0.57f)
                    {
                        fieldOfViewHor *= 0.995f * m_ratio / 0.5625f;
                    }
                    m_camera.fieldOfView = fieldOfViewHor;
                    // The remaining steps run on the next frame, after the camera change.
                    yield return null;
                    Debug.LogWarning("1 m_camera.fieldOfView =" + m_camera.fieldOfView.ToString() +
                        " :: fieldOfViewHor=" + fieldOfViewHor.ToString() +
                        " rr=" + rr.ToString());
                }
                else
                {
                    m_camera.fieldOfView = m_horFieldView;
                    yield return null;
                    Debug.LogWarning("2 m_camera.fieldOfView =" + m_camera.fieldOfView.ToString());
                }

                Debug.LogWarning("canvasScale change to " + scale.ToString());
                // The shadow spans the table plus m_shadowOffset on every side; its screen extent
                // is scaled into canvas units.
                Vector3 p1 = shadowPoint1();
                Vector3 p2 = shadowPoint2();
                if (m_shadow != null)
                {
                    m_shadow.position = p1;
                    m_shadow.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, Math.Abs(p2.x - p1.x) * scale);
                    m_shadow.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, Math.Abs(p2.y - p1.y) * scale);
                }

                // The cue is moved onto the cue ball's screen point, then given the ball radius in
                // canvas units: r divided by width, times the table's on-screen length, times
                // scale.
                placeKiyNearBall(VELDETOBilliardsParam.idCueBall);
                float px = tableWidthInScreenPx();
                float r = VELDETOBilliardsParam.r * px / VELDETOBilliardsParam.width * scale;
                m_kiy.setKiyZero(r);
                if (m_lightPoints != null)
                {
                    for (int i = 0; i < m_lightPoints.Length; i++)
                    {
                        var l = m_lightPoints[i].transform;
                        if (l != null)
                            l.localPosition = new Vector3(l.localPosition.x, m_lightY * scale, l.localPosition.z);
                    }
                }
                m_canvasScale = scale;
                m_isInitShadowAndKiy = true;

                // Tells other components that the table edge and the cue have been repositioned.
                eventSend("/event/billiards/change/table/edge/kiy", null, 0);
            }
            m_isRunCoroutine = false;
        }

        /// <summary>
        /// Stores the server position on the ball, then maps it to local space mirrored around the
        /// table centre: server x becomes local z and server y becomes local x. Example: x = 0
        /// gives local z = width/2 * scale, x = width gives -width/2 * scale. z is the depth used
        /// for pocket falls.
        /// </summary>
        protected void placeBall(int id, float x, float y, float z = 0.0f)
        {
            var sb = m_balls[id - 1];
            if (sb == null)
                return;

            sb.x = x;
            sb.y = y;
            Transform l = m_balls[id - 1].gameObject.transform;
            x = (VELDETOBilliardsParam.width / 2f - x) * VELDETOBilliardsParam.scale;
            y = (VELDETOBilliardsParam.height / 2f - y) * VELDETOBilliardsParam.scale;
            l.localPosition = new Vector3(y, z, x);
            sb.m_isGame = true;
            sb.gameObject.SetActive(true);
            // hide cue ball if it is outside the table
            if (id == (int)EVRONIABall.SnookerBallId.White && sb.x < 0)
                sb.gameObject.SetActive(false);
        }

        /// <summary>
        /// Rolls the ball 360 degrees for every c units moved since its last drawn point, pairing
        /// axes by orientation; snooker balls are not rotated. Example: moving c/4 along x turns it
        /// 90 degrees.
        /// </summary>
        protected void rotateBall(EVRONIABallState state, float x, float y, float z = 0.0f)
        {
            if (VELDETOBilliardsParam.isGameSnooker)
                return;
            EVRONIABall ball = m_balls[state.m_id - 1];
            if (ball == null)
                return;
            float dx = x - state.xPrev;
            float dy = y - state.yPrev;

            float xrot = 0;
            float zrot = 0;
            if (LGApplication.app().isPortrait())
            {
                zrot = 360 * dy / VELDETOBilliardsParam.c;
                xrot = -360 * dx / VELDETOBilliardsParam.c;
            }
            else
            {
                zrot = -360 * dx / VELDETOBilliardsParam.c;
                xrot = -360 * dy / VELDETOBilliardsParam.c;
            }
            ball.transform.Rotate(new Vector3(xrot, 0, zrot), Space.Self);
        }



        /// <summary>
        /// Activates the ball before checking the camera, so the ball shows even when the cue is
        /// not moved.
        /// </summary>
        public void placeKiyNearBall(int id)
        {
            var sb = m_balls[id - 1];
            if (sb == null)
                return;
            sb.gameObject.SetActive(true);
            if (!m_camera.isActiveAndEnabled)
                return;
            if (sb.transform == null)
                return;
            Vector3 pos = m_camera.WorldToScreenPoint(sb.transform.position);
            m_kiy.transform.position = pos;
        }

        /// <summary>
        /// For every other ball, computes the range of shot angles from ball id that would strike
        /// it: centre direction a, half-width s = asin(d/dd) minus cuttingAngleCoeffitient, stored
        /// as [a - s, a + s] with the centre distance. Must run before ballDirection.
        /// </summary>
        public void ballAnglesSet(int id)
        {
            EVRONIABall sb1 = m_balls[id - 1];
            float x1 = sb1.x;
            float y1 = sb1.y;
            // calc angles for each ball
            for (int i = 0; i < m_balls.Length; i++)
            {
                EVRONIABall sb2 = m_balls[i];
                if (sb2.id == id)
                    continue;
                float x2 = sb2.x;
                float y2 = sb2.y;
                float dd = Mathf.Sqrt((x1 - x2) * (x1 - x2) + (y1 - y2) * (y1 - y2));
                // Distance is clamped to d so the Asin argument stays at most 1.
                if (dd < VELDETOBilliardsParam.d)
                    dd = VELDETOBilliardsParam.d;
                float s = Mathf.Asin(VELDETOBilliardsParam.d / dd);
                s = s - cuttingAngleCoeffitient;
                if (s < 0)
                    s = 0;
                // The angle is negated, so it grows the opposite way to server y. A window that
                // would start below 0 moves up by 2π, so its upper bound may exceed 2π. Example:
                // dd = 2d gives s ≈ 0.5236 - 0.0008 = 0.5228 radians.
                float a = -Mathf.Atan2((y2 - y1), (x2 - x1));
                if (a - s < 0)
                    a += Mathf.PI * 2;
                sb2.a = a - s;
                sb2.b = a + s;
                sb2.distanceBitok = dd;
            }
        }

        /// <summary>
        /// Returns the in-game ball first struck along angle from the cue ball, or null. Testing
        /// both angle and angle + 2π catches windows that ballAnglesSet shifted past 2π.
        /// </summary>
        public EVRONIABall ballDirection( float angle, int idCueBall = (int)EVRONIABall.SnookerBallId.White)
        {
            EVRONIABall sb2 = null;
            float angle2 = angle + Mathf.PI * 2;
            for (int i = 0; i < m_balls.Length; i++)
            {
                EVRONIABall b2 = m_balls[i];
                if (b2.id == idCueBall)
                    continue;
                if (!b2.m_isGame)
                    continue;
                if (!(((b2.a < angle) && (b2.b > angle)) ||
                      ((b2.a < angle2) && (b2.b > angle2))))
                    continue;
                // The first match is kept; a later match replaces it when the kept one is more
                // than d farther away, otherwise when its contact distance from
                // distanceBitokCollision is shorter.
                if (sb2 == null)
                    sb2 = b2;
                else if (sb2.distanceBitok - b2.distanceBitok > VELDETOBilliardsParam.d)
                    sb2 = b2;
                else if (distanceBitokCollision(b2, angle) < distanceBitokCollision(sb2, angle))
                    sb2 = b2;
            }
            return sb2;
        }

        /// <summary>
        /// Works in the triangle formed by the centre distance and d: y is the sideways offset of
        /// the ball centre from the aim line, capped at d so Asin stays defined, m is the angle
        /// between the two sides, and the law of cosines gives the third side.
        /// </summary>
        protected float distanceBitokCollision(EVRONIABall ball, float angle)
        {
            float x = Mathf.Abs(ball.ab - angle); // an angle between vetors
            float y = ball.distanceBitok * Mathf.Sin(x); // distance between between vetors
            if (y > VELDETOBilliardsParam.d)
            {
                y = VELDETOBilliardsParam.d;
                Debug.LogWarning("distanceBitokCollision y > d" + y + ":" + VELDETOBilliardsParam.d.ToString());
            }
            float m = Mathf.Asin(y / VELDETOBilliardsParam.d) - x;
            return Mathf.Sqrt(VELDETOBilliardsParam.d * VELDETOBilliardsParam.d + ball.distanceBitok * ball.distanceBitok - 2 * VELDETOBilliardsParam.d * ball.distanceBitok * Mathf.Cos(m));
        }
        
        /// <summary>
        /// Screen-pixel length of a ball radius along the table axis that is horizontal in the
        /// current orientation, or 5 when the camera is off.
        /// </summary>
        public float radiusInScreenPoint()
        {
            var p1 = transform.TransformPoint(Vector3.zero);
            Vector3 p2;
            if (LGApplication.app().isPortrait())
                p2 = transform.TransformPoint(new Vector3(VELDETOBilliardsParam.r * VELDETOBilliardsParam.scale, 0, 0));
            else
                p2 = transform.TransformPoint(new Vector3(0, 0, -VELDETOBilliardsParam.r * VELDETOBilliardsParam.scale));
            if (!m_camera.isActiveAndEnabled)
                return 5;
            p1 = m_camera.WorldToScreenPoint(p1);
            p2 = m_camera.WorldToScreenPoint(p2);
            return Mathf.Abs(p2.x - p1.x);
        }

        /// <summary>
        /// Landscape: server x runs right from the min corner and server y runs down from the max
        /// corner. Portrait swaps the axes, both measured back from the max corner. Example in
        /// landscape: (width/2, 0) gives (v1.x + w/2, v2.y).
        /// </summary>
        public Vector3 serverToScreenPoint(float sx, float sy)
        {
            // sx,sy 0 ... width - 1
            // x,y 0 ... 1
            float x = sx / VELDETOBilliardsParam.width;
            float y = sy / VELDETOBilliardsParam.height;
            Vector2 v1 = tablePointMin();
            Vector2 v2 = tablePointMax();
            float w = tableWidthInScreenPx();
            float h = tableHeightInScreenPx();
            float sx2, sy2;
            if (LGApplication.app().isPortrait())
            {
                sx2 = v2.x - h * y;
                sy2 = v2.y - w * x;
            }
            else
            {
                sx2 = v1.x + w * x;
                sy2 = v2.y - h * y;
            }
            return new Vector3(sx2, sy2, 0);
        }

        /// <summary>
        /// Inverse of serverToScreenPoint for the same orientation, returning server table units.
        /// </summary>
        public Vector2 screenToServerPoint(float sx, float sy)
        {
            // sx,sy
            float x1, y1;
            float w, h;
            if (LGApplication.app().isPortrait())
            {
                Vector2 v1 = tablePointMin();
                Vector2 v2 = tablePointMax();
                x1 = v2.x - sx;
                y1 = v2.y - sy;
                w = tableWidthInScreenPx();
                h = tableHeightInScreenPx();
                float x = y1 / w * VELDETOBilliardsParam.width;
                float y = x1 / h * VELDETOBilliardsParam.height;
                return new Vector2(x, y);
            }
            else
            {
                Vector2 v1 = tablePointMin();
                Vector2 v2 = tablePointMax();
                x1 = sx - v1.x;
                y1 = v2.y - sy;
                w = tableWidthInScreenPx();
                h = tableHeightInScreenPx();
                float x = x1 / w * VELDETOBilliardsParam.width;
                float y = y1 / h * VELDETOBilliardsParam.height;
                return new Vector2(x, y);
            }
        }

        /// <summary>
        /// Converts the screen point to server units and rejects it when any other in-game ball
        /// centre is closer than d; ball idBitok is skipped, so that ball's own position does not
        /// block.
        /// </summary>
        public bool isAvailable(float x, float y, int idBitok)
        {
            Vector2 pos1 = screenToServerPoint(x, y);
            for (int i = 0; i < m_balls.Length; i++)
            {
                EVRONIABall sb = m_balls[i];
                if (!sb.m_isGame)
                    continue;
                if (sb.id == idBitok)
                    continue;
                float x2 = sb.x - pos1.x;
                float y2 = sb.y - pos1.y;
                if (x2 * x2 + y2 * y2 < VELDETOBilliardsParam.d * VELDETOBilliardsParam.d)
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Larger of the reference-to-screen ratios on the two axes, or 1 without a scaler.
        /// Example: reference 2048x1152 on a 1024x768 screen gives 2 and 1.5, so 2.
        /// </summary>
        protected float canvasScale()
        {
            if (m_canvasScaler == null)
                return 1;

            float w = m_canvasScaler.referenceResolution.x;
            float h = m_canvasScaler.referenceResolution.y;
            float k1 = w / Screen.width;
            float k2 = h / Screen.height;

            return Mathf.Max(k1, k2);
        }

        /// <summary>
        /// Longer side of the projected table rectangle, which makes the result independent of
        /// orientation; tableHeightInScreenPx returns the shorter side.
        /// </summary>
        public float tableWidthInScreenPx()
        {
            Vector2 v1 = tablePointMin();
            Vector2 v2 = tablePointMax();
            float w = Mathf.Abs(v2.x - v1.x);
            float h = Mathf.Abs(v2.y - v1.y);
            return Mathf.Max(w, h);
        }

        public float tableHeightInScreenPx()
        {
            Vector2 v1 = tablePointMin();
            Vector2 v2 = tablePointMax();
            float w = Mathf.Abs(v2.x - v1.x);
            float h = Mathf.Abs(v2.y - v1.y);
            return Mathf.Min(w, h);
        }

        /// <summary>
        /// Projects one table corner to the screen; the corner depends on orientation so that
        /// serverToScreenPoint's offsets from the min and max corners follow the server axes.
        /// </summary>
        public Vector2 tablePointMin()
        {
            if (LGApplication.app().isPortrait())
            {
                var z = -VELDETOBilliardsParam.height / 2f * VELDETOBilliardsParam.scale;
                var x = -VELDETOBilliardsParam.width / 2f * VELDETOBilliardsParam.scale;
                var pos1 = transform.TransformPoint(z, 0, x);
                return (Vector2)m_camera.WorldToScreenPoint(pos1);
            }
            else
            {
                var x = VELDETOBilliardsParam.width / 2f * VELDETOBilliardsParam.scale;
                var z = -VELDETOBilliardsParam.height / 2f * VELDETOBilliardsParam.scale;
                var pos1 = transform.TransformPoint(z, 0, x);
                return (Vector2)m_camera.WorldToScreenPoint(pos1);
            }
        }

        public Vector2 tablePointMax()
        {
            if (LGApplication.app().isPortrait())
            {
                var z = VELDETOBilliardsParam.height / 2f * VELDETOBilliardsParam.scale;
                var x = VELDETOBilliardsParam.width / 2f * VELDETOBilliardsParam.scale;
                var pos1 = transform.TransformPoint(z, 0, x);
                return (Vector2)m_camera.WorldToScreenPoint(pos1);
            }
            else
            {
                var x = -VELDETOBilliardsParam.width / 2f * VELDETOBilliardsParam.scale;
                var z = VELDETOBilliardsParam.height / 2f * VELDETOBilliardsParam.scale;
                var pos1 = transform.TransformPoint(z, 0, x);
                return (Vector2)m_camera.WorldToScreenPoint(pos1);
            }
        }

        /// <summary>
        /// The table's first corner pushed out by m_shadowOffset, mapped like placeBall and
        /// projected to the screen.
        /// </summary>
        protected Vector2 shadowPoint1()
        {
            Vector2 p1 = new Vector2(-m_shadowOffset, -m_shadowOffset);
            Vector3 pos1;

            float x1 = (VELDETOBilliardsParam.width / 2f - p1.x) * VELDETOBilliardsParam.scale;
            float y1 = (VELDETOBilliardsParam.height / 2f - p1.y) * VELDETOBilliardsParam.scale;
            pos1 = transform.TransformPoint(y1, 0, x1);
            return m_camera.WorldToScreenPoint(pos1);

        }

        /// <summary>
        /// The opposite corner, pushed out by the same margin.
        /// </summary>
        protected Vector2 shadowPoint2()
        {
            Vector2 p2 = new Vector2(VELDETOBilliardsParam.width + m_shadowOffset, VELDETOBilliardsParam.height + m_shadowOffset);
            Vector3 pos2;

            float x2 = (VELDETOBilliardsParam.width / 2f - p2.x) * VELDETOBilliardsParam.scale;
            float y2 = (VELDETOBilliardsParam.height / 2f - p2.y) * VELDETOBilliardsParam.scale;
            pos2 = transform.TransformPoint(y2, 0, x2);
            return m_camera.WorldToScreenPoint(pos2);
        }


        /// <summary>
        /// A board event carries a whole layout in id,x,y;... form; outside snooker the balls also
        /// get a random spin.
        /// </summary>
        protected void onBoardData(LGEvent e)
        {
            LGData d = e.m_data as LGData;
            string data = d.attrStr("data");
            placeBalls(data, true);
        }

        /// <summary>
        /// Joins every attribute of turn.collision in attribute order with no separator, so split
        /// chunks must join into one string; then parses it and schedules drawHit.
        /// </summary>
        protected void onTurnMake(LGEvent e)
        {
            Debug.LogWarning("onTurnMake");
            LGData d = e.m_data as LGData;
            LGData dcol = d.node("turn.collision");
            string st = "";
            if (dcol != null)
            {
                for (int i = 0; i < dcol.attrCount(); i++)
                {
                    st += dcol.attrStr(dcol.attr(i));
                }
                parsingCollision(st);
                if(dcol.isNode("fault"))
                    m_collisionFault = dcol.node("fault");
                else
                    m_collisionFault = null;
                if(d.isNode("turn.cue"))
                {
                    // For the local player's shot, waits until the cue animation started at
                    // m_kiy.m_timeStartHit has run for m_timeKiyAnim seconds.
                    if (m_kiy.m_isMyHit)
                    {// my hit
                        float k = m_kiy.m_timeStartHit + m_kiy.m_timeKiyAnim;
                        if (k < Time.time)
                            drawHit();
                        else
                            Invoke("drawHit", k - Time.time);
                    }
                    else
                    {
                        // For another player's shot, the cue data's second field divided by 5 and
                        // rounded sets the cue animation time. Example: 245 gives 49.
                        string[] ss = d.node("turn.cue").attrStr("data").Split(',');
                        int k = Mathf.RoundToInt(toFloat(ss[1]) / 5);
                        float m = m_kiy.timeKiyAnimCalc(k);
                        Invoke("drawHit", m);
                    }
                    m_isDrawHitAnKiy = true;
                }
                else
                    drawHit();
                logMsg("send event eDrawHitStart");
                eventSend("/event/billiards/draw/hit/start", this, 0);
            }

            // Spotting is reset on every turn so an old list is not reused; Update reads it when
            // the animation ends.
            m_spotting = null;
            if(d.isNode("spotting"))
            {
                LGData sp = d.node("spotting");
                m_spotting = sp.attrStr("colors");
            }
            // A cue_ball node places the cue ball (id,x,y) right away, apart from the animation.
            LGData dcb = d.node("turn.cue_ball");
            if (dcb != null)
            {// move cue ball to new position from free kick
                string[] ss = dcb.attrStr("data").Split(',');
                int id = toInt(ss[0]);
                float vx = toFloat(ss[1]);
                float vy = toFloat(ss[2]);
                placeBall(id, vx, vy);
            }
        }

        /// <summary>
        /// Hides every ball first, so any ball missing from data stays off the table, then places
        /// each id,x,y entry.
        /// </summary>
        public void placeBalls(string data, bool randomRotate = false)
        {
            // 1,231,210;2,263,208;3,295,204;4,247,218;5,281,216;6,315,200;7,263,226;8,297,222;9,253,238;10,281,236;11,309,234;12,265,248;13,297,246;14,316,258;15,297,260;16,486,212
            for (int i = 0; i < m_balls.Length; i++)
            {
                m_balls[i].gameObject.SetActive(false);
                m_balls[i].m_isGame = false;
                if(randomRotate && !VELDETOBilliardsParam.isGameSnooker)
                    m_balls[i].transform.Rotate(new Vector3(UnityEngine.Random.Range(0f, 360f), 0, UnityEngine.Random.Range(0f, 360f)));
            }
            string[] sbs = data.Split(';');
            float px = 0;
            float py = 0;
            for (int i = 0; i < sbs.Length; i++)
            {
                string[] st = sbs[i].Split(',');
                int id = Convert.ToInt32(st[0]);
                px = toFloat(st[1]);
                py = toFloat(st[2]);
                // In pool, a ball 16 entry with x at or below -0.9 is moved to x = -500, far off
                // the table.
                if (VELDETOBilliardsParam.isGamePool && id == 16)
                {
                    if (px <= -0.9f)
                        px = -500; // out of table
                }
                placeBall(id, px, py);
            }
            tablePointMin();
            tablePointMax();
        }

        /// <summary>
        /// Starts the animation clock that Update follows. Called directly and also by name through
        /// Invoke, so renaming it breaks the delayed calls.
        /// </summary>
        public void drawHit()
        {
            LGApplication.app().sounds().playBilliardKeyKick();
            m_isDrawHit = true;
            m_isDrawHitAnKiy = true;
            m_timeStartHit = Time.time;
            eventSend("/event/billiards/draw/ball/move", this, 0);
        }

        /// <summary>
        /// On a step change plays that step's sound, then places every ball for time t within its
        /// current segment.
        /// </summary>
        protected void drawStep(float t, int step, bool isChangeStep)
        {
            if (isChangeStep)
            {
                string hitState = m_hitStates[step];
                // A step with none of the 'a', 'c' or 'p' markers is a ball-to-ball contact; the
                // first two balls whose collision state starts at this step time are collected
                // with their previous states.
                if (hitState.IndexOf('a') < 0 && hitState.IndexOf('c') < 0 && hitState.IndexOf('p') < 0)
                {
                    //count ball - ball collsion sound
                    EVRONIABallState bs1 = new EVRONIABallState(1);
                    EVRONIABallState bs1pr = new EVRONIABallState(1);
                    EVRONIABallState bs2 = new EVRONIABallState(1);
                    EVRONIABallState bs2pr = new EVRONIABallState(1);
                    for (int j = 0; j < m_hitData.Count; j++)
                    {
                        var hitBall = m_hitData[j];
                        EVRONIABallState bs = hitBall[step];
                        if(bs.isBallCollision() && bs.timeStart == m_hitTimes[step])
                        {
                            if (bs1.isBallCollision())
                            {
                                bs2 = bs;
                                bs2pr = hitBall[step - 1];
                            }
                            else
                            {
                                bs1 = bs;
                                bs1pr = hitBall[step - 1];
                            }
                        }
                    }
                    // The faster ball before impact picks the sound: if its speed after impact
                    // fell below half, a lob sound, otherwise a soft one, with the volume set by
                    // speed.
                    if (bs1pr.v > bs2pr.v)
                    {
                        if (bs1.v0 < bs1pr.v / 2)
                        {
                            if (bs1pr.v < 15f)
                                LGApplication.app().sounds().playBilliardBallBallSlow(0, 0.3f);
                            else
                            {
                                if(bs1pr.v0 < 50f)
                                    LGApplication.app().sounds().playBilliardBallBallLob(0, 0.5f);
                                else
                                    LGApplication.app().sounds().playBilliardBallBallLob();
                            }
                        }
                        else
                        {
                            if (bs1.v0 < 11f)
                                LGApplication.app().sounds().playBilliardBallBallSlow(0, 0.3f);
                            else if (bs1.v0 < 35f)
                                LGApplication.app().sounds().playBilliardBallBallSoft(0, 0.5f);
                            else
                                LGApplication.app().sounds().playBilliardBallBallSoft();
                        }
                    }
                    else
                    {
                        if (bs2.v0 < bs2pr.v / 2)
                        {
                            if (bs2pr.v < 15f)
                                LGApplication.app().sounds().playBilliardBallBallSlow(0, 0.3f);
                            else
                            {
                                if (bs2pr.v < 50f)
                                    LGApplication.app().sounds().playBilliardBallBallLob(0, 0.5f);
                                else
                                    LGApplication.app().sounds().playBilliardBallBallLob();
                            }
                        }
                        else
                        {
                            if (bs2.v0 < 11f)
                                LGApplication.app().sounds().playBilliardBallBallSlow(0, 1f);
                            else if (bs2.v0 < 35f)
                                LGApplication.app().sounds().playBilliardBallBallSoft(0, 0.5f);
                            else
                                LGApplication.app().sounds().playBilliardBallBallSoft();
                        }
                    }
                }
                //if hit ball wall collision sound
                else
                {
                    // Board sound volume follows the v0 of the first ball in board collision at
                    // this step: below 20 quiet, below 60 medium, otherwise full.
                    if(hitState.IndexOf('c') >= 0)
                    {
                        EVRONIABallState state = new EVRONIABallState(1);
                        for (int j = 0; j < m_hitData.Count; j++)
                        {
                            state = m_hitData[j][step];
                            if (state.isBoardCollision())
                                break;
                        }
                        if(state.isBoardCollision())
                        {
                            if (state.v0 < 20f)
                                LGApplication.app().sounds().playBilliardBoardKick(0, 0.3f);
                            else if (state.v0 < 60f)
                                LGApplication.app().sounds().playBilliardBoardKick(0, 0.5f);
                            else
                                LGApplication.app().sounds().playBilliardBoardKick();
                        }
                    }
                    // On a step change, any 'p' marker plays the pocket sound, also alongside a
                    // board sound.
                    if (hitState.IndexOf('p') >= 0)
                        LGApplication.app().sounds().playBilliardLoose();
                }
            }

            for (int i = 0; i < m_hitData.Count; i++)
            {
                EVRONIABallState bs = m_hitData[i][step];
                if (bs.isMotion() || bs.isBallCollision() || bs.isBoardCollision() || bs.isPocket())
                {
                    float dt = t - bs.timeStart;
                    // Travel under a constant deceleration of 15 units/s². Example: v0 30 and dt
                    // 0.5 give 15 - 1.875 = 13.125; over a distance of 26.25, b = 0.5.
                    float s = bs.v0 * dt - 15f * dt * dt / 2f;
                    // correct velocity of ball when it is out of edge or into pocket
                    if (bs.isPocket() && bs.v < 10f)
                        s = bs.v0 * dt;
                    else if (bs.v == 0f)
                        s = bs.v0 * dt + bs.accelerationWhenStop * dt * dt / 2f;
                    // b is the fraction of the segment covered.
                    float b = s / bs.distance;
                    float z = 0;
                    // A pocketed ball starts sinking after 40% of its segment and reaches pz at b
                    // = 1.2, since (1.2 - 0.4) * 1.25 = 1.
                    if (b > 0.4f && bs.isPocket())
                    {
                        z = (b - 0.4f) * 1.25f * pz;
                    }
                    // Past 1.2 the ball's state becomes None and the ball is hidden, which later
                    // frames and the end-of-animation pass then see.
                    if (b > 1.2f && bs.isPocket())
                    {
                        bs.state = EVRONIABallState.State.None;
                        var ball = m_balls[bs.m_id - 1];
                        ball.gameObject.SetActive(false);
                        ball.m_isGame = false;
                    }
                    else
                    {
                        // Position stops at the segment end; a pocketed ball between 1 and 1.2
                        // keeps sinking at x1,y1.
                        if (b > 1f)
                            b = 1;
                        float x = (bs.x1 - bs.x0) * b + bs.x0;
                        float y = (bs.y1 - bs.y0) * b + bs.y0;
                        rotateBall(bs, x, y);
                        placeBall(bs.m_id, x, y, z);
                        // Kept so the next frame's rotateBall rolls the ball by only the new
                        // distance.
                        bs.xPrev = x;
                        bs.yPrev = y;
                    }
                }
                else if (bs.isStandBy() || bs.isAttenuation())
                    placeBall(bs.m_id, bs.x0, bs.y0);
                else if (bs.isNone())
                {
                    EVRONIABall ball = m_balls[bs.m_id - 1];
                    ball.gameObject.SetActive(false);
                    ball.m_isGame = false;
                }
            }
        }

        /// <summary>
        /// Signals the end of the shot; it is also invoked by name after delays.
        /// </summary>
        protected void drawEnd()
        {
            logMsg("send event eDrawHitEnd");
            eventSend("/event/billiards/draw/hit/end", this, 0);
        }

        /// <summary>
        /// Places each spotted ball, then blinks them: hidden at 0.3 s, shown at 0.5 s, hidden at
        /// 0.8 s, shown at 1.0 s.
        /// </summary>
        protected void drawSpotting()
        {
            if (m_spotting == null)
                return;
            string[] arr = m_spotting.Split(',');
            for(int i=0; i < arr.Length; i += 3)
            {//number,x,y
                int id = toInt(arr[i]);
                float x = toFloat(arr[i + 1]);
                float y = toFloat(arr[i + 2]);
                placeBall(id, x, y);
            }
            Invoke("hideSpotting", 0.3f);
            Invoke("showSpotting", 0.5f);
            Invoke("hideSpotting", 0.8f);
            Invoke("showSpotting", 1.0f);
        }

        /// <summary>
        /// Hides the spotted balls without changing m_isGame, so they still count as in play.
        /// </summary>
        protected void hideSpotting()
        {
            if (m_spotting == null)
                return;
            string[] arr = m_spotting.Split(',');
            for (int i = 0; i < arr.Length; i += 3)
            {//number,x,y
                int id = toInt(arr[i]);
                EVRONIABall ball = m_balls[id - 1];
                if (ball == null)
                    continue;
                ball.gameObject.SetActive(false);
            }
        }

        protected void showSpotting()
        {
            if (m_spotting == null)
                return;
            string[] arr = m_spotting.Split(',');
            for (int i = 0; i < arr.Length; i += 3)
            {//number,x,y
                int id = toInt(arr[i]);
                EVRONIABall ball = m_balls[id - 1];
                if (ball == null)
                    continue;
                ball.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Input is steps separated by ';', each 'time=entries'. Times and raw texts fill
        /// m_hitTimes and m_hitStates, then each ball gets a state list with one entry per step, so
        /// m_hitData[i][j] lines up with step j.
        /// </summary>
        public void parsingCollision( string str)
        {
            string[] ss = str.Split(';');
            m_hitData = new List<List<EVRONIABallState>>();
            m_hitTimes = new List<float>();
            m_hitStates = new List<string>();

            foreach (var s in ss)
            {
                string[] sss = s.Split('=');
                float t = toFloat(sss[0]);
                m_hitTimes.Add(t);
                m_hitStates.Add(s);
            }
            // An empty string still gives one step, at time 0.
            m_timeHit = m_hitTimes[m_hitTimes.Count - 1];

            for (int i = 0; i < m_balls.Length; i++)
            {
                int id = m_balls[i].id;
                var hitBall = new List<EVRONIABallState>();
                EVRONIABallState bs;
                for (int j = 0; j < ss.Length; j++)
                {
                    string s = ss[j];
                    string[] sss = s.Split('=');
                    float t = toFloat(sss[0]);
                    string s2 = sss.Length > 1 ? sss[1] : "";
                    // The "=," prefix lets ",id," match the first entry; LastIndexOf takes the
                    // last mention, so in a step listing the same ball twice the later entry wins.
                    s2 = "=," + s2;
                    int index = s2.LastIndexOf("," + id.ToString() + ",");
                    if (index > 0)
                    {
                        parsingBall(id, index, i, j, s, s2, hitBall, t);
                    }
                    else
                    {
                        // A ball not mentioned at this step: at step 0 it stands where it is if in
                        // play, otherwise None; after that its previous state carries forward.
                        if (j == 0)
                        {
                            EVRONIABallState bs1 = new EVRONIABallState(id);
                            if (m_balls[i].m_isGame)
                            {
                                bs1.state = EVRONIABallState.State.StandBy;
                                bs1.x0 = m_balls[i].x;
                                bs1.y0 = m_balls[i].y;
                            }
                            else
                                bs1.state = EVRONIABallState.State.None;
                            hitBall.Add(bs1);
                        }
                        else
                        {
                            bs = hitBall[j - 1];
                            if (bs.isNone())
                            {
                                hitBall.Add(bs);
                            }
                            else if (bs.isStandBy())
                            {
                                hitBall.Add(bs);
                            }
                            else if (bs.isMotion() || bs.isBallCollision() || bs.isBoardCollision())
                            {
                                hitBall.Add(bs);
                            }
                            else if (bs.isAttenuation())
                            {
                                EVRONIABallState bs1 = new EVRONIABallState(id);
                                bs1.state = EVRONIABallState.State.StandBy;
                                bs1.x0 = bs.x0;
                                bs1.y0 = bs.y0;
                                hitBall.Add(bs1);
                            }
                            else if (bs.isPocket())
                            {
                                // A pocketed ball keeps its pocket state until its fall time ends,
                                // then becomes None 0.03 s later at the fall target.
                                if (bs.timeEnd > t)
                                {
                                    // ball is falling
                                    hitBall.Add(bs);
                                }
                                else
                                {
                                    // ball fell to the pocket
                                    EVRONIABallState bs1 = new EVRONIABallState(id);
                                    bs1.state = EVRONIABallState.State.None;
                                    bs1.x0 = bs.x1;
                                    bs1.y0 = bs.y1;
                                    bs1.timeStart = bs.timeEnd + 0.03f;
                                    hitBall.Add(bs1);
                                }
                            }
                        }
                    }
                }
                // A ball whose last state is a pocket fall gets a trailing None, and m_timeHit
                // moves to its start so the animation lasts until the fall ends.
                bs = hitBall[hitBall.Count - 1];
                if (bs.isPocket())
                {// last ball state - is fell to the pocket
                    EVRONIABallState bs1 = new EVRONIABallState(id);
                    bs1.state = EVRONIABallState.State.None;
                    bs1.x0 = bs.x1;
                    bs1.y0 = bs.y1;
                    bs1.timeStart = bs.timeEnd + 0.03f;
                    m_timeHit = bs1.timeStart;
                    hitBall.Add(bs1);
                    Debug.Log("! pocket end x::y=" + bs1.x0 + " " + bs1.y0);
                    Debug.Log("! pocket end timeStart=" + bs1.timeStart);
                }
                m_hitData.Add(hitBall);
            }
        }

        /// <summary>
        /// Reads one ball entry, taking the character before the match as its marker. With no 'a',
        /// 'c' or 'p' anywhere in the step it is a ball collision; an unmarked entry in a marked
        /// step is InMotion. Example: in "t=5,x,y,a,7,x,y", ball 5 moves and ball 7 stops.
        /// </summary>
        protected void parsingBall(int id, int index, int i, int j, string st, string state, List<EVRONIABallState> list, float time)
        {
            char s2 = state.ToCharArray()[index - 1];
            if (st.IndexOf('a') < 0 && st.IndexOf('c') < 0 && st.IndexOf('p') < 0)
                s2 = 'b';
            // After trimming, s3[0] is the id, s3[1] and s3[2] the position and, for pockets,
            // s3[3] the pocket number.
            state = state.Substring(index + 1);
            string[] s3 = state.Split(',');

            EVRONIABallState bs;
            EVRONIABallState bs2;
            if (j > 0)
            {
                // The previous moving segment ends here: its end point and end time come from this
                // entry, and its velocity is computed.
                bs = list[j - 1];
                if (bs.isMotion() || bs.isBallCollision() || bs.isBoardCollision())
                {
                    bs.x1 = toFloat(s3[1]);
                    bs.y1 = toFloat(s3[2]);
                    bs.timeEnd = time;
                    bs.calcVelocity();
                }
            }
            bs2 = new EVRONIABallState(id);
            bs2.x0 = toFloat(s3[1]);
            bs2.y0 = toFloat(s3[2]);
            bs2.x1 = bs2.x0;
            bs2.y1 = bs2.y0;
            bs2.timeStart = time;
            bs2.timeEnd = time;
            list.Add(bs2);
            // For a stopping entry, the previous segment's velocity is recomputed for a stop.
            if (s2 == 'a')
            {
                bs2.state = EVRONIABallState.State.Attenuation;
                if (j > 0)
                {
                    bs = list[j - 1];
                    bs.calcVelocityWhenStop();
                }
            }
            else if (s2 == 'b')
                bs2.state = EVRONIABallState.State.BallCollision;
            else if (s2 == 'c')
            {
                bs2.state = EVRONIABallState.State.BoardCollision;
            }
            else if (s2 == 'p')
            {
                // The pocket number is taken as an absolute value, so "-3" gives 3.
                bs2.state = EVRONIABallState.State.Pocket;
                bs2.pocket = Mathf.Abs(toInt(s3[3]));
                Debug.LogWarning("!!*!! bs.pocket=" + bs2.pocket);
                // calc time of falling to the pocket and calc target coordinates
                // minimum velocity is 12, default value - 100
                if (j > 0)
                {
                    var bstate = list[j - 1];
                    // Fall speed is 60% of the speed reaching the pocket, at least 12, or 100 on
                    // the first step. Example: 80 gives 48.
                    bs2.v0 = bstate.v * 0.6f; // 60% of ball pocket detection velocity
                    if (bs2.v0 < 12f)
                        bs2.v0 = 12f;
                }
                else 
                    bs2.v0 = 100f;

                // The fall target sits beyond the pocket, farther out for faster balls: past 150
                // by 10 (14 at pockets 2 and 5), past 53 by 8 (12), otherwise by 7 (10). Pockets 1
                // to 3 lie below y = 0, pockets 4 to 6 above height, and 2 and 5 at mid-width.
                // Example: v0 90 at pocket 2 gives (width/2, -12).
                if (bs2.v0 > 150f)
                {

                    if (bs2.pocket == 1)
                    {
                        bs2.x1 = -10;
                        bs2.y1 = -10;
                    }
                    else if (bs2.pocket == 2)
                    {
                        bs2.x1 = VELDETOBilliardsParam.width / 2;
                        bs2.y1 = -14;
                    }
                    else if (bs2.pocket == 3)
                    {
                        bs2.x1 = VELDETOBilliardsParam.width + 10;
                        bs2.y1 = -10;
                    }
                    else if (bs2.pocket == 4)
                    {
                        bs2.x1 = VELDETOBilliardsParam.width + 10;
                        bs2.y1 = VELDETOBilliardsParam.height + 10;
                    }
                    else if (bs2.pocket == 5)
                    {
                        bs2.x1 = VELDETOBilliardsParam.width / 2;
                        bs2.y1 = VELDETOBilliardsParam.height + 14;
                    }
                    else if (bs2.pocket == 6)
                    {
                        bs2.x1 = -10;
                        bs2.y1 = VELDETOBilliardsParam.height + 10;
                    }
                }
                else if (bs2.v0 > 53f)
                {
                    if (bs2.pocket == 1)
                    {
                        bs2.x1 = -8;
                        bs2.y1 = -8;
                    }
                    else if (bs2.pocket == 2)
                    {
                        bs2.x1 = VELDETOBilliardsParam.width / 2;
                        bs2.y1 = -12;
                    }
                    else if (bs2.pocket == 3)
                    {
                        bs2.x1 = VELDETOBilliardsParam.width + 8;
                        bs2.y1 = -8;
                    }
                    else if (bs2.pocket == 4)
                    {
                        bs2.x1 = VELDETOBilliardsParam.width + 8;
                        bs2.y1 = VELDETOBilliardsParam.height + 8;
                    }
                    else if (bs2.pocket == 5)
                    {
                        bs2.x1 = VELDETOBilliardsParam.width / 2;
                        bs2.y1 = VELDETOBilliardsParam.height + 12;
                    }
                    else if (bs2.pocket == 6)
                    {
                        bs2.x1 = -8;
                        bs2.y1 = VELDETOBilliardsParam.height + 8;
                    }
                }
                else
                {
                    if (bs2.pocket == 1)
                    {
                        bs2.x1 = -7;
                        bs2.y1 = -7;
                    }
                    else if (bs2.pocket == 2)
                    {
                        bs2.x1 = VELDETOBilliardsParam.width / 2;
                        bs2.y1 = -10;
                    }
                    else if (bs2.pocket == 3)
                    {
                        bs2.x1 = VELDETOBilliardsParam.width + 7;
                        bs2.y1 = -7;
                    }
                    else if (bs2.pocket == 4)
                    {
                        bs2.x1 = VELDETOBilliardsParam.width + 7;
                        bs2.y1 = VELDETOBilliardsParam.height + 7;
                    }
                    else if (bs2.pocket == 5)
                    {
                        bs2.x1 = VELDETOBilliardsParam.width / 2;
                        bs2.y1 = VELDETOBilliardsParam.height + 10;
                    }
                    else if (bs2.pocket == 6)
                    {
                        bs2.x1 = -7;
                        bs2.y1 = VELDETOBilliardsParam.height + 7;
                    }
                }
                bs2.calcTime();
            }
            else
                bs2.state = EVRONIABallState.State.InMotion;
        }

        public float toFloat(string str)
        {
            if (String.IsNullOrEmpty(str))
                return 0f;
            try
            {
                double d;
                // Tries the invariant culture first, then the current culture with '.' replaced
                // by ','. Empty or unreadable text gives 0.
                if (Double.TryParse(str, NumberStyles.Float, CultureInfo.InvariantCulture, out d) ||
                     Double.TryParse(str.Replace(".", ","), out d))
                {
                    return (float)d;
                }
                else
                    return 0f;
            }
            catch (FormatException)
            {
                double d;
                if (Double.TryParse(str.Replace(".", ","), out d))
                {
                    return (float)d;
                }
                else
                    return 0f;
            }
        }

        /// <summary>
        /// Whole numbers parse directly; other text is tried as a current-culture double and
        /// truncated toward zero, so "-1.9" gives -1; anything else gives 0.
        /// </summary>
        public static int toInt(string str)
        {
            if (String.IsNullOrEmpty(str))
                return 0;
            try
            {
                int d;
                if (int.TryParse(str, out d))
                    return d;
                else if (Double.TryParse(str, out double dd))
                {
                    return (int)dd;
                }
            }
            catch (FormatException)
            {
            }
            return 0;
        }
    }
}
