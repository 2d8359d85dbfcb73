/*
 * Runs the wheel bonus. On a bonus-init event with its id, it shows the wheel, labels the sectors
 * with multiplier times bet, and posts a start request whose reply enables spinning. Each spin
 * request returns an info node with the target sector, step counters and win, which onScriptSpin
 * turns into a speed, a deceleration and two angle thresholds. Update animates the wheel at
 * constant speed, then braking, then a snap to the exact sector, and kicks the pointer at sector
 * boundaries. A spin-state reply sends the turn and schedules bonusExit to report the win.
 */
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Common.Http;
using SELSALIO.Game.Slots;
using SELSALIO.Models;
using SELSALIO.Solreria.Slots;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;


namespace SELSALIO.Solreria.Bonus
{
    public class EVRONIASlotBonusWheel : EVRONIAObject, ILGVSlotBonus
    {
        public enum StateWheel
        {
            Wait,
            Spin
        }

        [Header("число секторов на колесе")]
        [SerializeField]
        protected int m_sectorCount = 6;

        [Header("максимальный угол отклонения поинтера")]
        [SerializeField]
        protected int m_pointerAngleMax = -14;

        [SerializeField]
        protected LGGameButton m_btnSpin;
        [SerializeField]
        protected Image m_bgBonus;
        [SerializeField]
        protected LGWSlot m_slot;

        [SerializeField]
        protected Sprite m_lampNormal;
        [SerializeField]
        protected Sprite m_lampFlash;
        [SerializeField]
        protected Image[] m_lampsImage;

        [SerializeField]
        protected Text[] m_pointsText;

        [SerializeField]
        protected Transform m_weel;
        [SerializeField]
        protected Transform m_pointer;

        [SerializeField]
        protected EVRONIASlotCoinJumpManager m_coins;

        protected LGASlotTemplate m_lgaSlot;
        protected VELDETOSlotModel m_model;        
        protected LGData m_bonus;
        protected string m_handle;
        protected int m_id;
        protected string m_actions;
        protected int m_win;
        protected bool m_isFlashNow;

        /// <summary>
        /// Default multipliers, one per sector, replaced when the bonus data has a points
        /// attribute. initBonus indexes this list once per label, so it needs at least as many
        /// entries as m_pointsText.
        /// </summary>
        protected List<double> m_points = new List<double>() { 1.0, 5.0, 8.0, 12.0, 15.0, 20.0 };
        protected float timeCurrent;
        /// <summary>
        /// Milliseconds spent so far in the braking phase of the current spin.
        /// </summary>
        protected float timeBraking;
        /// <summary>
        /// v0 and v are wheel speeds in degrees per millisecond, and a is the braking deceleration
        /// in the same units.
        /// </summary>
        protected float v0;
        protected float v;
        protected float a;

        /// <summary>
        /// t1 and t2 are absolute wheel angles: the wheel turns at constant speed until t1 and
        /// brakes until t2.
        /// </summary>
        protected float t1;
        protected float t2;
        protected float t3;

        /// <summary>
        /// Accumulated rotation in degrees; it exceeds 360 during a spin and is snapped back to the
        /// sector angle when the wheel stops.
        /// </summary>
        protected float angleWheel;
        protected float anglePointer;

        public StateWheel m_stateWheel = StateWheel.Wait;

        /// <summary>
        /// Sector the wheel last landed on, or the one it is heading to during a spin.
        /// </summary>
        protected int m_reelIndex;
        /// <summary>
        /// Step counter from the server; the spin button is re-enabled while m_step &lt; m_steps.
        /// </summary>
        protected int m_step;
        protected int m_steps = 1;
        /// <summary>
        /// Largest parsed point value, used to scale the coin count; it stays 0 until bonus data
        /// supplies points.
        /// </summary>
        protected double m_pointMax;
        /// <summary>
        /// Info node of the latest spin reply; its state attribute decides whether the round ends.
        /// </summary>
        protected LGData m_infoData;

	    protected override void onCreate()
        {
            base.onCreate();
            
            m_lgaSlot = m_context as LGASlotTemplate;

            m_model = m_slot.m_modelSlot;            
            m_handle = m_lgaSlot.gameHandle();
            m_id = VELDETOSlotModel.BONUS_TYPE_WHEEL; //id бонуса

            m_step = 0;

            bonusDataSet();
            foreach (var p in m_pointsText)            
                p.text = "";

            //event
            eventSign("/event/slot/bonus/data/update", onBonusDataUpdate);
            eventSign("/event/slot/bonus/gamble/init", onBonusInit);

            if (m_bgBonus != null)
                m_bgBonus.gameObject.SetActive(false);

            m_isFlashNow = false;
            // Runs for the object's whole lifetime, but flashLamps returns early while the panel
            // is hidden.
            InvokeRepeating("flashLamps", 0.5f, 0.5f);
        }
        
        protected void onBonusDataUpdate(LGEvent e)
        {
            bonusDataSet();
        }
        
        protected void bonusDataSet()
        {
            VELDETOSlotBonusParam bonus = m_model.bonusParamFromId(m_id);

            if (bonus == null)
                return;

            if (bonus.data() == null)
                return;

            LGData bonusData = bonus.data();

            if(bonusData.isAttr("points"))
            {
                // The comma-separated values become the multipliers, so "1,5,8" gives three values
                // and m_pointMax 8.
                string[] strPoints = bonusData.attrStr("points").Split(',');

                m_points = new List<double>();
                m_pointMax = 0;

                for (int i = 0; i < strPoints.Length; i++)
                {
                    double p = LGCommon.stringToDouble( strPoints[i] );

                    m_points.Add(p);

                    if (p > m_pointMax)
                        m_pointMax = p;
                }
            }

            if(bonusData.isAttr("steps"))
            {
                m_steps = bonusData.attrInt("steps");
            }
        }
        
        protected void onBonusInit(LGEvent e)
        {
            // Unboxing cast; it throws if the event data is not a boxed int.
            int id = (int)e.m_data;

            if (m_id == id)
                initBonus();
        }

        protected override void onRetire() 
        {
            //event
            eventUnsign("/event/slot/bonus/data/update", onBonusDataUpdate);
            eventUnsign("/event/slot/bonus/gamble/init", onBonusInit);

            // Stops both the repeating lamp timer and any pending bonusExit.
            CancelInvoke();
            
            base.onRetire();
        }

        public void initBonus()
        {
            LGES.LogWarning("initBonus");

            if (m_bgBonus != null)
                m_bgBonus.gameObject.SetActive(true);

            show();

            m_step = 0;
            m_reelIndex = 0;
            // Resets rotation to sector 0 to match m_reelIndex = 0, so the first spin's angle math
            // starts from a known angle.
            m_weel.localEulerAngles = new Vector3(0, 0, 0);
            angleWheel = 0;

            for (int i = 0; i < m_pointsText.Length; i++)
            {
                // Each label shows its multiplier times the current bet, so 5 with a bet of 20
                // gives 100.
                m_pointsText[i].text = VELDETOSlotUtil.points(m_points[i] * m_model.betCurrent());
            }
  
            bonusStart();
        }

        protected void bonusStart()
        {
            LGData d = new LGData("data");

            d.nodeAdd("user");
            d.attrAdd("user.user_id", VELDETOUser.lgMe().m_id);            
            d.attrAdd("user.act", "bonus");
            d.attrAdd("user.bonus_id", m_id);
            d.attrAdd("user.step", "start");

            d.attrAdd("user.key", LGApplication.app().session().key());
            d.attrAdd("user.handle", m_model.handle());
            d.attrAdd("user.log_id", m_model.logId());
                        
            LGApplication.app().session().httpSend(m_model.scriptUrl(), d, onScriptStart);
        }
        
        protected void onScriptStart(LGEvent e)
        {
            LGData res = (e.m_data as LGHttpData).responseData();
            
            Debug.Log("onScriptStart data=" + res.toPrettyString());

            // Spinning becomes possible only after the start reply arrives.
            m_btnSpin.setActive(true);
            m_btnSpin.m_btn.interactable = true;
        }



        protected void flashLamps()
        {
            if (!isShow())
                return;

            if (m_lampNormal == null)
                return;

            if (m_lampFlash == null)
                return;

            if (m_lampsImage == null)
                return;


            // While waiting, all lamps blink together. While spinning, two random lamps light, and
            // only one if both picks match.
            m_isFlashNow = !m_isFlashNow;

            if (m_stateWheel == StateWheel.Wait)
            {
                foreach (Image im in m_lampsImage)
                {
                    im.sprite = m_isFlashNow ? m_lampFlash : m_lampNormal;
                }
            }
            if (m_stateWheel == StateWheel.Spin)
            {
                int offFirstIndex = Random.Range(0, m_lampsImage.Length);
                int offSecondIndex = Random.Range(0, m_lampsImage.Length);

                for (int i = 0; i < m_lampsImage.Length; i++)
                {
                    m_lampsImage[i].sprite = (i == offFirstIndex || i == offSecondIndex) ? m_lampFlash : m_lampNormal;
                }
            }

        }
        private void Update()
        {
            if (m_stateWheel == StateWheel.Spin)
            {
                // Converts to milliseconds, the unit that v0, v and a use.
                float dt = Time.deltaTime * 1000f;

                // Integer division: with 6 sectors, deltaSector is 60 and halfSector is 30.
                float halfSector = (360 / m_sectorCount) / 2;
                float deltaSector = (360 / m_sectorCount);

                // Fractional position within the current sector, shifted by half a sector so that
                // for 6 sectors the boundaries fall at 30, 90, 150 degrees and so on.
                float angleWheelNormalize = (angleWheel + halfSector) / deltaSector;
                angleWheelNormalize = angleWheelNormalize - Mathf.Floor(angleWheelNormalize);

                if (angleWheel < t1)
                {
                    angleWheel += dt * v0;
                    if (m_pointer != null)
                    {
                        float angleWheelNormalize2 = (angleWheel + halfSector) / deltaSector;
                        // A smaller fraction after moving means a boundary was crossed. For
                        // example, 85 degrees gives 0.917 and 95 degrees gives 0.083, so the
                        // pointer kicks and the hit sound plays.
                        if (angleWheelNormalize2 - Mathf.Floor(angleWheelNormalize2) < angleWheelNormalize)
                        {
                            anglePointer = m_pointerAngleMax;
                            m_pointer.localEulerAngles = new Vector3(0, 0, anglePointer);

                            m_slot.m_sounds.playHit();
                        }
                        else
                        {
                            // Between crossings the pointer eases back, so -14 becomes -12.6 and
                            // then about -11.3.
                            anglePointer *= 0.9f;
                            m_pointer.localEulerAngles = new Vector3(0, 0, anglePointer);
                        }

                    }
                    m_weel.localEulerAngles = new Vector3(0, 0, angleWheel);
                }
                else
                if (angleWheel < t2)
                {
                    timeBraking += dt;
                    // Linear deceleration; with a = v0²/720 the speed would reach zero after about
                    // 360 degrees, roughly the t1 to t2 span.
                    v = v0 - a * timeBraking;
                    // Keeps a minimum speed so the wheel still reaches t2 instead of stalling.
                    if (v <= 0)
                        v = v0 / 10;
                    angleWheel += dt * v;

                    if (m_pointer != null)
                    {
                        float angleWheelNormalize2 = (angleWheel + halfSector) / deltaSector;
                        if (angleWheelNormalize2 - Mathf.Floor(angleWheelNormalize2) < angleWheelNormalize)
                        {
                            anglePointer = m_pointerAngleMax;
                            m_pointer.localEulerAngles = new Vector3(0, 0, anglePointer);

                            m_slot.m_sounds.playHit();
                        }
                        else
                        {
                            anglePointer *= 0.9f;
                            m_pointer.localEulerAngles = new Vector3(0, 0, anglePointer);
                        }

                    }
                    m_weel.localEulerAngles = new Vector3(0, 0, angleWheel);
                }
                else
                {
                    if (m_pointer != null)
                        m_pointer.localEulerAngles = new Vector3(0, 0, 0);
                    // Snaps to the exact sector angle. When the sector count divides 360 this
                    // equals t2 + 1 modulo 360, so the visible jump is about one degree, and
                    // angleWheel drops back below 360.
                    angleWheel = (360 / m_sectorCount) * m_reelIndex;
                    m_weel.localEulerAngles = new Vector3(0, 0, angleWheel);
                    m_stateWheel = StateWheel.Wait;

                    // Another spin is allowed only while the server's step count is below its
                    // total.
                    if(m_step < m_steps)
                        m_btnSpin.m_btn.interactable = true;

                    m_slot.m_sounds.stopWheelLoop();

                    if (m_coins != null)
                    {
                        // Falls back to the largest multiplier in the list when no points came
                        // from the bonus data.
                        double pointMax = m_pointMax > 0 ? m_pointMax : m_points.Max();
                        // Coins scale with the landed multiplier out of 40. With points up to 20,
                        // landing on 15 gives 30 coins and landing on 5 gives 10. Any count under
                        // 10 is raised to 10.
                        int count = pointMax > 0 ? (int)((m_points[m_reelIndex] / pointMax) * 40) : 10;
                        if (count < 10)
                            count = 10;

                        m_coins.m_count = Mathf.FloorToInt(count);
                        m_coins.startFly(1f);
                    }

                    // Only a reply whose state is spin ends the round here; any other state plays
                    // the attempt sound instead.
                    if (m_infoData != null && m_infoData.attrStr("state") == "spin")
                    {
                        m_model.sendTurnMakeAfterGame();

                        m_slot.m_sounds.playBonusWin();
                        // bonusExit runs 4 s later, after the coins have been launched.
                        Invoke("bonusExit", 4f);

                    }
                    else
                    {
                        m_slot.m_sounds.playBonusAttempt(false);
                    }
                }
            }
        }

        public void spin()
        {
            m_btnSpin.m_btn.interactable = false;

            // With a single step the button is hidden for the rest of this round; onScriptStart
            // shows it again on the next start.
            if (m_steps == 1)
                m_btnSpin.setActive(false);

            LGData d = new LGData("data");

            d.nodeAdd("user");
            d.attrAdd("user.user_id", VELDETOUser.lgMe().m_id);
            d.attrAdd("user.act", "bonus");
            d.attrAdd("user.bonus_id", m_id);
            d.attrAdd("user.step", "spin");

            d.attrAdd("user.key", LGApplication.app().session().key());
            d.attrAdd("user.handle", m_model.handle());
            d.attrAdd("user.log_id", m_model.logId());
                        
            LGApplication.app().session().httpSend(m_model.scriptUrl(), d, onScriptSpin);
        }
        
        protected void onScriptSpin(LGEvent e)
        {
            LGData res = (e.m_data as LGHttpData).responseData();

            m_infoData = res.node("info");

            Debug.Log("onScriptSpin info = " + res.toPrettyString());

            // Kept so the rotation can be measured from the sector the wheel currently rests on.
            int lastIndex = m_reelIndex;

            if (m_infoData != null)
            {
                m_reelIndex = m_infoData.attrInt("index");
                m_step = m_infoData.attrInt("step");
                m_steps = m_infoData.attrInt("steps");
                long win = m_infoData.attrLong("win");
                // Truncated to int for m_win, while the model receives the full long value.
                m_win = (int)win;

                m_model.bonusWinSet(win);
            }
            else
            {
                // Without an info node, the landing sector is picked at random from 0 to 5.
                m_reelIndex = Random.Range(0, 6);
            }

            Debug.Log("onScriptSpin m_reelIndex = " + m_reelIndex.ToString() + " lastIndex=" + lastIndex.ToString());

            // Sectors left to complete a full turn from the last landing; with 6 sectors,
            // lastIndex 2 gives 4.
            int lastIndexRotation = (lastIndex == 0) ? 0 : (m_sectorCount - lastIndex);

            
            //speed rotation
            v0 = 0.32f + ((m_reelIndex + lastIndexRotation)  / m_sectorCount) * 0.11f;
            // v0 above uses integer division: for 6 sectors the index sum over 6 is 0 or 1, so v0
            // is 0.32 or 0.43 degrees per ms. Setting a = v0²/720 brakes from v0 to zero over 360
            // degrees.
            a = (v0 * v0) / 720f;
            
            //angle rotation
            t1 = 360 + (360 / m_sectorCount) * (m_reelIndex + lastIndexRotation) + angleWheel;
            // Worked example with 6 sectors: after landing on sector 2, angleWheel is 120. With
            // new index 3, t1 = 360 + 60·7 + 120 = 900 and t2 = 719 + 420 + 120 = 1259. The wheel
            // runs at full speed to 900, brakes to 1259, then snaps to 180.
            t2 = 360 * 2 - 1 + (360 / m_sectorCount) * (m_reelIndex + lastIndexRotation) + angleWheel;

            // Reset for every spin, because the braking formula counts from zero.
            timeBraking = 0;
            anglePointer = 0;

            // From here Update takes over the animation frame by frame.
            m_stateWheel = StateWheel.Spin;

            m_slot.m_sounds.playWheelLoop(1);
        }

        protected void bonusExit()
        {
            hide();

            if (m_bgBonus != null)
                m_bgBonus.gameObject.SetActive(false);

            // m_win is in cents, so integer division reports whole units.
            VELDETOSlotBonusOrGambleResult r = new VELDETOSlotBonusOrGambleResult(m_id, m_win / 100, null);

            eventSend("/event/slot/bonus/end", r);
        }
    }
}
