/*
 * Drives the roulette wheel and ball in one of two modes, chosen by the static isFatal. When it is
 * set, a recorded spin from Spins is replayed. The wheel turns freely in SpinStart; after BetStop
 * it turns until it reaches an offset that makes the recorded result match the requested number.
 * Base and Stopping then play back one wheel angle and ball position per fixed step. When isFatal
 * is not set, the ball is fired, each step is recorded, and the samples are logged as text once
 * the wheel stops.
 */
using System;
using SELSALIO.Common.Events;
using SELSALIO.Game.Roulette.Common;
using UnityEngine;
using Random = UnityEngine.Random;

namespace SELSALIO.Game.Roulette.Content
{
    public class Wheel : EVRONIAObject
    {
        public enum StateSpin
        {
            None = 0,
            Standby,
            SpinStart,
            BetStop,
            Base,
            Stopping,
        };
        
        private float m_speed = 44.5f;
        private float m_damping = 3.0f;
        public static bool isFatal = true;
        /// <summary>
        /// Index of the next recorded spin to replay. spinStart takes it and advances it, wrapping
        /// to 0 after the last spin, so spins play in turn starting from 8.
        /// </summary>
        private static int count = 8;
        public static float ballSpeed = 0.0f;
        // to one-time spin:
        public StateSpin m_state = StateSpin.None;
        public Ball m_ball;
        private GameObject m_resultCheckerObject;
        private int m_number; 
        private int m_spinIndex;
        
        /// <summary>
        /// Offset in degrees added to every replayed wheel angle so that the recorded result lands
        /// on m_number.
        /// </summary>
        private float m_plusAngle;
        
        
        private float m_speedCurrent;
        private float m_speedStart;
        /// <summary>
        /// Replay samples at twice the recorded rate, built by arraysFill.
        /// </summary>
        private Vector3[] m_ballPositions;
        private float[] m_wheelAngles;
        
                /// <summary>
                /// Recording buffers for the non-replay mode, with one entry per fixed step while
                /// in Base or Stopping.
                /// </summary>
                private Vector3[] m_ballPositionForSave = new Vector3[3500];
        private float[] m_wheelAngleForSave = new float[3500];

        private int m_countSpinning;

        protected override void onStart()
        {
            base.onStart();

            m_state = StateSpin.Standby;
            m_speedCurrent = m_speed;
            
            transform.localEulerAngles = Vector3.zero;

            if (isFatal)
            {
                eventSign("/event/roulette/change/state", onChangeState);

                Spins.init();
                                
                // A first spin is picked and its arrays are built, so m_wheelAngles and
                // m_ballPositions exist before any state event arrives.
                m_spinIndex = Random.Range(0, Spins.ballPositions.Length);
                arraysFill();

                // Replay sets the wheel angle directly every step; any Rigidbody on the wheel is
                // removed.
                if (GetComponent<Rigidbody>() != null) Destroy(GetComponent<Rigidbody>());
            }
            else
            {
                for (int i = 0; i < 37; i++)
                {
                    m_resultCheckerObject =
                        GameObject.Instantiate<GameObject>(EVRONIARoulettePrefabs.resultchecker);
                    // Spaces the detectors around the wheel's up axis using integer arithmetic,
                    // e.g. i = 5 gives 1800 / 37 = 48 degrees. Detector i reports Spins.places[i].
                    m_resultCheckerObject.transform.RotateAround(transform.position, Vector3.up, i * 360 / 37);
                    m_resultCheckerObject.transform.parent = transform;

                    ResultDetector detector = m_resultCheckerObject.GetComponent<ResultDetector>();
                    detector.wheel = this;
                    detector.m_number = Spins.places[i];
                }
            }
            
        }

        protected override void onRetire()
        {
            eventUnsign("/event/roulette/change/state", onChangeState);
            base.onRetire();
        }

        /// <summary>
        /// Doubles the chosen recorded spin by inserting the midpoint between each pair of samples.
        /// E.g. angles 10, 20, 30 become 10, 15, 20, 25, 0, 0. The last two slots keep their
        /// default values, and playback ends before it reaches them.
        /// </summary>
        protected void arraysFill()
        {
                    m_ballPositions = new Vector3[Spins.ballPositions[m_spinIndex].Length * 2];
        m_wheelAngles = new float[Spins.wheelAngles[m_spinIndex].Length * 2];
            for (int i = 0; i < Spins.wheelAngles[m_spinIndex].Length - 1; i++) // soft m_wheelAngle >>> 2*m_wheelAngle 
            {
                //wheel angles
                float angleStart = Spins.wheelAngles[m_spinIndex][i];
                float angleEnd = Spins.wheelAngles[m_spinIndex][i + 1];
                float angleCenter = (angleStart + angleEnd) / 2;

                m_wheelAngles[2 * i] = angleStart;
                m_wheelAngles[2 * i + 1] = angleCenter;

                //ball positions
                float positionStartX = Spins.ballPositions[m_spinIndex][i, 0];
                float positionStartY = Spins.ballPositions[m_spinIndex][i, 1];
                float positionStartZ = Spins.ballPositions[m_spinIndex][i, 2];
                float positionEndX = Spins.ballPositions[m_spinIndex][i + 1, 0];
                float positionEndY = Spins.ballPositions[m_spinIndex][i + 1, 1];
                float positionEndZ = Spins.ballPositions[m_spinIndex][i + 1, 2];
                Vector3 positionStart = new Vector3(positionStartX, positionStartY, positionStartZ );
                Vector3 positionEnd = new Vector3(positionEndX, positionEndY, positionEndZ );
                Vector3 positionCenter = (positionStart + positionEnd) / 2;
				
                m_ballPositions[2 * i] = positionStart;
                m_ballPositions[2 * i + 1] = positionCenter;
            }
        }
        
        /// <summary>
        /// The event data is taken to be a VELDETORoulette. Spin start and bet stop are handled;
        /// other states are ignored.
        /// </summary>
        protected void onChangeState(LGEvent e)
        {
            VELDETORoulette rw = e.m_data as VELDETORoulette;
            if(rw.m_state == VELDETORoulette.LGRouletteState.LGRouletteStateSpinStart)
            {
                spinStart();
            }
            else if(rw.m_state == VELDETORoulette.LGRouletteState.LGRouletteStateBetStop)
            {
                betStop(rw.m_numberLastOnRoulette);
            }
        }

        public void spinStart()
        {
            Debug.LogWarning("wheel spinStart");
            m_state = StateSpin.SpinStart;
            eventSend("/event/roulette/wheel/spin", this);

            CameraManager.getInstance().Spin();

            m_spinIndex = UnityEngine.Random.Range(0, Spins.ballPositions.Length);
            // The index finally used comes from the static count, not from the random pick.
            m_spinIndex = count;
            count++;
            if(count >= Spins.ballPositions.Length) {
                count = 0;
            }

            Debug.LogWarning("!!!!!!!!!!!!!!!!!!!!!!!!!!!");
            Debug.LogWarning("!!!!!!!!!! spinStart :: spinIndex=" + m_spinIndex + " m_ballPositions="+m_ballPositions.Length +" m_wheelAngles="+m_wheelAngles.Length);
            Debug.LogWarning("!!!!!!!!!!!!!!!!!!!!!!!!!!!");
            arraysFill();
            // Turns the first recorded angle into degrees per second: 2 degrees with a 0.02 s
            // fixed step at time scale 1 gives 100. FixedUpdate spins at this rate during
            // SpinStart.
            m_speedStart = m_wheelAngles[0]*Time.timeScale / Time.fixedDeltaTime;

            m_ball.startPositionAndRotationSet ();
        }

        public void betStop(int number=-1)
        {
            Debug.LogWarning("wheel betStop");
            m_number = number;
            // When no number is given, it falls back to 1.
            if (m_number == -1) m_number = 1;
            Debug.LogWarning("@@@ $$$ number =" + m_number);
            ResultDetector.movingBall = true;
            m_speedCurrent = m_speed;
            EVRONIARoulettePrefabs.resultText.text = "";

            m_ball.startPositionAndRotationSet ();
            if (isFatal)
            {
                m_state = StateSpin.BetStop;
                m_speedStart = m_wheelAngles[0]*Time.timeScale / Time.fixedDeltaTime;
                Debug.LogWarning("m_speedStart="+m_speedStart);
                // Keeps the pre-stop speed within 70 to 150 degrees per second; otherwise the
                // first angle times 100 is used.
                if (m_speedStart < 70 || m_speedStart > 150) m_speedStart = m_wheelAngles[0]*100;

                // The wheel is turned by the number of slots between the recorded result and the
                // requested one, counted forward in placesReverse and wrapped by 37. E.g. recorded
                // 20 sits at index 13, and requesting 0 (index 0) gives 0 + 37 - 13 = 24 slots.
                // That makes m_plusAngle = 24 * 360 / 37 ≈ 233.5 degrees.
                int gNum = Spins.numbers[m_spinIndex];
                
                int recordedPlace = Array.IndexOf(Spins.placesReverse, gNum);
                int myPlace = Array.IndexOf(Spins.placesReverse, m_number);
                int numbers2rotate=0;
                if (myPlace>=recordedPlace)
                {
                    numbers2rotate = myPlace - recordedPlace;
                }
                else
                {
                    numbers2rotate = (myPlace + Spins.places.Length) - recordedPlace;
                }
                
                m_plusAngle = numbers2rotate * (360f/Spins.places.Length); 
                                
                
                Debug.LogWarning("plus "+numbers2rotate+" m_plusAngle= "+m_plusAngle);

                        // Replay length in seconds (samples times fixed step); it is only logged.
                        float totalWheelRotation = m_wheelAngles.Length*Time.timeScale*Time.fixedDeltaTime;
                Debug.LogWarning("timeBall=" + totalWheelRotation);
                
                AudioManager.getInstance().BallRolling();
            }
            else
            {
                m_state = StateSpin.Base;
                transform.localEulerAngles = Vector3.zero;
                m_ball.Fire (32.4f);
            }
        }

        private bool isBaseOrStopping()
        {
            return m_state == StateSpin.Base || m_state == StateSpin.Stopping;
        }

        private void FixedUpdate()
        {
            if (isFatal)
            {
                if (m_state == StateSpin.SpinStart)
                {
                    transform.Rotate(Vector3.up * m_speedStart * Time.fixedDeltaTime);
                }
                else if(m_state == StateSpin.BetStop)
                {
                    // Keeps spinning at m_speedStart until a step crosses m_plusAngle, then snaps
                    // to it exactly. An offset of 0 is caught as the wrap from above 350 to below
                    // 20 degrees, since eulerAngles.y stays between 0 and 360.
                    float fStart = transform.eulerAngles.y;
                    transform.Rotate(Vector3.up * m_speedStart * Time.fixedDeltaTime);
                    float fEnd = transform.eulerAngles.y;
                    if (m_plusAngle == 0f && fStart > 350f && fEnd < 20f)
                    {
                        transform.eulerAngles = new Vector3(0f, m_plusAngle, 0f);
                        m_state = StateSpin.Base;
                    }
                    else if (fStart < m_plusAngle && fEnd > m_plusAngle)
                    {
                        transform.eulerAngles = new Vector3(0f, m_plusAngle, 0f);
                        m_state = StateSpin.Base;
                    }
                }
                else if(isBaseOrStopping())
                {
                    // Replays one sample per fixed step, shifting every recorded wheel angle by
                    // m_plusAngle.
                    transform.eulerAngles = new Vector3(0f, m_wheelAngles[m_countSpinning] + m_plusAngle, 0f);
                    m_ball.transform.localPosition = m_ballPositions[m_countSpinning];
                    
                    if (m_countSpinning > 1)
                    {
                        Vector3 posA = m_ballPositions[m_countSpinning-1];
                        Vector3 posB = m_ballPositions[m_countSpinning];
                        float diff = Vector3.Distance(posA,  posB);
                        // Once the ball moves less than 0.14 between consecutive samples, the
                        // stopping sound starts; the Base check makes it fire only once.
                        if (diff < 0.14f && m_state == StateSpin.Base)
                        {
                            m_state = StateSpin.Stopping;
                            AudioManager.getInstance().BallStopping(0);
                        }
                    }
                    m_countSpinning++;
                    // An equality check, so the sound fade fires exactly once, 200 steps before
                    // the end.
                    if (m_countSpinning == m_wheelAngles.Length- 200) {
                        AudioManager.getInstance().soundStop(0.9f);
                    }
                    // End of replay: reset for the next spin, send the stop event, then schedule
                    // the result display after 0.2 s and the win end event after 3.8 s.
                    if (m_countSpinning >= m_wheelAngles.Length - 4)
                    {
                        m_speedCurrent = 0f;
                        m_countSpinning = 0;
                        m_state = StateSpin.Standby;
                        EVRONIARouletteBetSpace.m_countWinStack = 0;
                        eventSend("/event/roulette/wheel/stop", this);
                        Invoke("showResult", 0.2f);
                        Invoke("showWinEnd", 3.8f);
                    }
                }
            }
            else
            {
                if (isBaseOrStopping())
                {
                    // Non-replay mode: the wheel turns at m_speedCurrent and every step is
                    // recorded. The 3500 slots hold 70 seconds at a 0.02 s fixed step.
                    transform.Rotate(Vector3.up * m_speedCurrent * Time.fixedDeltaTime);
                    m_wheelAngleForSave[m_countSpinning] = transform.eulerAngles.y;
                    
                    m_ballPositionForSave[m_countSpinning] = m_ball.transform.localPosition;
                    
                    m_countSpinning++;
                }
                
                if (m_state == StateSpin.Stopping)
                {
                    // Speed drops by m_damping per second, i.e. 3 * 0.02 = 0.06 per step, so from
                    // 44.5 it reaches 0 after about 742 steps.
                    float damping = Time.fixedDeltaTime * m_damping;
                    m_speedCurrent -= damping;
                    if (m_speedCurrent <= 0f)
                    {
                        m_speedCurrent = 0f;
                        
                        Debug.LogWarning("m_countSpinning=" + m_countSpinning);
                        string ballStr = "";
                        string wheelStr = "";
                        
                        // Every fourth sample is logged: the ball as x:y:z and the wheel as an
                        // angle, each entry ending in a semicolon.
                        for(int i=0; i<m_countSpinning; i+=4)
                        {
                            ballStr += m_ballPositionForSave[i].x.ToString("F2")+":"+m_ballPositionForSave[i].y.ToString("F3")+":"+m_ballPositionForSave[i].z.ToString("F3")+";"; 
                            wheelStr += m_wheelAngleForSave[i].ToString("F2")+";";
                        }
                        Debug.LogWarning("ballStr="+ballStr);
                        Debug.LogWarning("wheelStr="+wheelStr);

                        m_countSpinning = 0;
                        m_state = StateSpin.Standby;
                        eventSend("/event/roulette/wheel/stop", this);
                    }
                }
            }
        }

        protected void showResult()
        {
            // Looks up the scene object named WinSequence by name at each call.
            GameObject.Find("WinSequence").GetComponent<WinSequence>().showResult();
        }

        protected void showWinEnd()
        {
            eventSend("/event/roulette/show/win/end", this);
        }
    }
}
