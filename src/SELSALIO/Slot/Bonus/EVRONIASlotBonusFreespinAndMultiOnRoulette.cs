/*
 * Plays the free-spin and multiplier bonus on two rotating wheels: m_reel has twelve 30-degree
 * segments of free-spin values and m_reelMin has six 60-degree segments of multipliers. Both
 * select offers are answered at once with position 1, and their results give the values the wheels
 * must land on. The multiplier result enables the spin button. Update then turns both wheels at a
 * constant speed until stop is pressed or ten seconds pass, brakes them and snaps each to the
 * segment holding its value. When m_reelMin settles, the win is shown and the end turn follows
 * three seconds later. An "end" offer reached without both selections sent in this session starts
 * the wheels already braking, using values from the history.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Game.Slots;
using SELSALIO.Slot.Slots;

namespace SELSALIO.Slot.Bonus
{
	public class EVRONIASlotBonusFreespinAndMultiOnRoulette : EVRONIAObject, ILGVSlotBonus
	{
        protected int m_stepBonus;
        protected int m_pos;
        protected int m_winFreespins;
        protected int m_winMulty;
        /// <summary>
        /// 2 while the wheels run freely and Update ignores t1; 1 after clickStop, when braking is
        /// allowed and the tick sound starts spacing out.
        /// </summary>
        protected int speed;
        protected int speed_in;
        /// <summary>
        /// Selections sent since initBonus; an end offer with any count other than 2 replays the
        /// result from the history.
        /// </summary>
        protected int m_send_step;
        protected float angle_rem_in;
        protected float angle_rem;
        protected bool m_isFeespin;
        protected bool m_isMulty;
        /// <summary>
        /// Running flags for m_reel and m_reelMin, cleared by Update when each wheel snaps to its
        /// target.
        /// </summary>
        protected bool m_isSpin;
        protected bool m_isSpinMin;
        /// <summary>
        /// Segment index of the won value; the final angle is 30 times it for m_reel and 60 times
        /// it for m_reelMin.
        /// </summary>
        protected int m_symbolReelIndex;
        protected int m_symbolReelIndex_in;
        protected int m_valueOnReelOut;
        protected int m_valueOnReelIn;
        protected float timeCurrent;
        /// <summary>
        /// Milliseconds spent braking so far.
        /// </summary>
        protected float timeBraking;
        /// <summary>
        /// Speeds are in degrees per millisecond and a is the deceleration; t1 is the angle where
        /// braking may start and t2 the angle where the wheel snaps.
        /// </summary>
        protected float v0;
        protected float v;
        protected float a;
        protected float t1;
        protected float t2;
        protected float t3;
        protected float angle;
        protected float timeCurrent_in;
        protected float timeBraking_in;
        protected float v0_in;
        protected float v_in;
        protected float a_in;
        protected float t1_in;
        protected float t2_in;
        protected float t3_in;
        protected float angle_in;
        /// <summary>
        /// Counters that space out the roulette tick sound during braking; see Update.
        /// </summary>
        private int soundPlayDelayMulty = 1;
        private int soundPlay = 0;
        private int soundPlayDelay = 0;
        private int soundPlayDelayPrev = 0;


        protected int m_id;
        protected string m_action;
        protected string m_actions;
        protected LGASlotTemplate m_lgaSlot;
        protected LGData m_bonus;
        /// <summary>
        /// One value per 30-degree segment of m_reel; the 12 entries cover a full turn.
        /// </summary>
        protected List<int> m_symbols;
        /// <summary>
        /// One multiplier per 60-degree segment of m_reelMin.
        /// </summary>
        protected List<int> m_symbols_in;
        [SerializeField]
        protected LGWSlot m_slot;
        [SerializeField]
        protected LGGameButton m_btnSpin;
        [SerializeField]
        protected LGGameButton m_btnStop;
        [SerializeField]
        protected Text m_info;
        [SerializeField]
        protected Image m_bgBonus;
        
        [SerializeField]
        protected Transform m_reel;
        [SerializeField]
        protected Transform m_reelMin;

        /// <summary>
        /// Segment values are fixed here. Because 15 sits at indices 0, 4 and 8, spin always lands
        /// on the first of them.
        /// </summary>
        protected override void onCreate()
        {
            base.onCreate();
            m_lgaSlot = m_context as LGASlotTemplate;
            if (m_slot == null)
                m_slot = transform.GetComponentInParent<Slots.LGWSlot>();
            m_id = VELDETOSlotModel.BONUS_TYPE_FREESPIN_MULTI;
            m_symbols = new List<int>() { 15, 10, 5, 20, 15, 10, 5, 20, 15, 10, 2, 20 };
            m_symbols_in = new List<int>() { 4, 2, 4, 2, 4, 2 };

            eventSign("/event/slot/bonus/turn/offer", onBonusTurnOffer);
            eventSign("/event/slot/bonus/turn/make", onBonusTurnMake);

            // init
            eventSign("/event/slot/bonus/gamble/init", onBonusInit);

        }

        /// <summary>
        /// The init event's data is a bonus type id; only this view's type starts the bonus.
        /// </summary>
        protected void onBonusInit(LGEvent e)
        {
            int bonusTypeId = (int)e.m_data;
            if (m_id != bonusTypeId)
                return;
            initBonus();
        }

        /// <summary>
        /// Also drops the end-offer subscription and cancels pending clickStop and gameEnd calls.
        /// </summary>
        protected override void onRetire()
        {
            eventUnsign("/event/slot/bonus/turn/offer", onBonusTurnOffer);
            eventUnsign("/event/slot/bonus/turn/make", onBonusTurnMake);
            eventUnsign("/event/slot/turn/offer/end", onTurnOffer);
            eventUnsign("/event/slot/bonus/gamble/init", onBonusInit);
            CancelInvoke();
            base.onRetire();
        }

        /// <summary>
        /// Resets the counters and sound spacing, then starts each wheel on a random whole segment.
        /// Integer Random.Range excludes 12, so m_reel starts at 0 to 330 degrees and m_reelMin at
        /// 0 to 660. Both buttons stay disabled until the multiplier result arrives.
        /// </summary>
        public void initBonus()
        {
            LGES.LogWarning("initBonus EVRONIASlotBonusFreespinAndMultiOnRoulette");
            m_send_step = 0;
            m_valueOnReelOut = 0;
            m_valueOnReelIn = 0;
            m_symbolReelIndex = 0;
            m_symbolReelIndex_in = 0;
            soundPlay = 0;
            soundPlayDelay = 0;
            soundPlayDelayPrev = 0;
            soundPlayDelayMulty = 1;
            m_reel.localEulerAngles = Vector3.zero;
            m_reelMin.localEulerAngles = Vector3.zero;
            angle = Random.Range(0, 12) * 30;
            angle_in = Random.Range(0, 12) * 60;

            m_reel.localEulerAngles = new Vector3(0f, 0f, angle);
            m_reelMin.localEulerAngles = new Vector3(0f, 0f, angle_in);
            speed = 2;
            speed_in = 2;
            m_btnSpin.enable(false);
            m_btnStop.enable(false);
            if (m_bgBonus != null)
                m_bgBonus.gameObject.SetActive(true);
            m_info.text = "";
            show();
            m_slot.m_sounds.playDoubleLoop(0.4f);
        }

        /// <summary>
        /// Targets, for each wheel, the first segment whose value equals the win; with no match the
        /// index stays 0.
        /// </summary>
        public void spin()
        {
            m_symbolReelIndex = 0;
            m_symbolReelIndex_in = 0;
            m_valueOnReelOut = m_winFreespins;
            m_valueOnReelIn = m_winMulty;
            m_info.text = localizable("slots.slots_piracyattack.multir_press_stop");
            m_btnSpin.enable(false);
            m_btnStop.enable(true);

            for (int i = 0; i < m_symbols.Count; i++)
            {
                if (m_symbols[i] == m_valueOnReelOut)
                {
                    m_symbolReelIndex = i;
                    break;
                }
            }
            for (int i = 0; i < m_symbols_in.Count; i++)
            {
                if (m_symbols_in[i] == m_valueOnReelIn)
                {
                    m_symbolReelIndex_in = i;
                    break;
                }
            }

            // Index over count is integer division, 0 for every index in range, so v0 is 0.31.
            // With a = v0²/720, braking to rest would cover v0²/(2a) = 360 degrees. The t1..t2
            // window is 358 degrees and ends 2 degrees short of two turns past the target.
            // Example: a win of 20 gives index 3, t1 450, t2 808, and the wheel snaps to 90.
            v0 = 0.31f + m_symbolReelIndex / m_symbols.Count * 0.1f;
            a = v0 * v0 / 720f;
            t1 = 360f + 30 * m_symbolReelIndex;
            t2 = 718f + 30 * m_symbolReelIndex;
            timeBraking = 0f;

            v0_in = 0.31f + m_symbolReelIndex_in / m_symbols_in.Count * 0.1f;
            a_in = v0_in * v0_in / 720f;
            // The m_reelMin window lies 360 degrees further, ending 2 degrees short of three turns
            // past its target; it shifts by another 180 when the m_reel index exceeds 6.
            t1_in = 720f + 60 * m_symbolReelIndex_in;
            t2_in = 1078f + 60 * m_symbolReelIndex_in;
            if (m_symbolReelIndex > 6)
            {
                t1_in = t1_in + 180f;
                t2_in = t2_in + 180f;
            }
            timeBraking_in = 0f;
            m_isSpin = true;
            m_isSpinMin = true;
        }

        private void Update()
        {
            if(m_isSpin)
            {
                // Time.deltaTime is converted to milliseconds to match the speeds. The wheel keeps
                // constant speed v0 until it reaches t1, or for as long as speed is 2.
                float deltaTime = Time.deltaTime * 1000;
                if (angle < t1 || speed == 2)
                {
                    angle += deltaTime * v0;
                    m_reel.localEulerAngles = new Vector3(0f, 0f, angle);
                }
                else if (angle < t2)
                {
                    // Speed falls linearly with braking time; if it reaches zero before t2, the
                    // wheel creeps at a tenth of v0 so that it still reaches t2.
                    timeBraking += deltaTime;
                    v = v0 - a * timeBraking;
                    if (v <= 0f)
                    {
                        v = v0 / 10f;
                    }
                    angle += deltaTime * v;
                    m_reel.localEulerAngles = new Vector3(0f, 0f, angle);
                }
                else
                {
                    // Snaps to the exact target orientation and stops this wheel.
                    angle = 30 * m_symbolReelIndex;
                    m_reel.localEulerAngles = new Vector3(0f, 0f, angle);
                    m_isSpin = false;
                }
            }

            if(m_isSpinMin)
            {
                float deltaTime = Time.deltaTime * 1000;
                if (angle_in < t1_in || speed_in == 2)
                {
                    angle_in += deltaTime * v0_in;
                    m_reelMin.localEulerAngles = new Vector3(0f, 0f, angle_in);
                }
                else if (angle_in < t2_in)
                {
                    timeBraking_in += deltaTime;
                    v_in = v0_in - a_in * timeBraking_in;
                    if (v_in <= 0f)
                    {
                        v_in = v0_in / 10f;
                    }
                    angle_in += deltaTime * v_in;
                    m_reelMin.localEulerAngles = new Vector3(0f, 0f, angle_in);
                }
                else
                {
                    // The m_reelMin wheel finishing, not m_reel, shows the win text and schedules
                    // gameEnd after 3 seconds.
                    angle_in = 60 * m_symbolReelIndex_in;
                    m_reelMin.localEulerAngles = new Vector3(0f, 0f, angle_in);
                    m_isSpinMin = false;
                    m_info.text = localizable("slots.slots_piracyattack.multir_spin") + " " + m_winFreespins + ", " + localizable("slots.slots_piracyattack.multir_multy") + m_winMulty;
                    Invoke("gameEnd", 3f);
                }
            }
            // While either wheel turns, a tick plays on each frame where soundPlay is 0. At speed
            // 2 the counter is not touched, so the tick plays every frame. After clickStop sets
            // soundPlayDelayPrev to 1, each reset adds one frame to the gap. From the initBonus
            // values: frame 1 ticks, frame 2 resets soundPlay to 1, frame 3 ticks, frame 4 resets
            // it to 2, frame 6 ticks.
            if (m_isSpin || m_isSpinMin)
            {
                if (speed == 1)
                {
                    soundPlay--;
                    if (soundPlay < 0)
                    {
                        soundPlay = soundPlayDelay;
                        soundPlayDelay = soundPlayDelayPrev * soundPlayDelayMulty;
                        soundPlayDelayMulty++;
                    }   
                }
                if(soundPlay == 0)
                    m_slot.m_sounds.playRoulette();
            }
        }

        /// <summary>
        /// Stores each result; the multiplier result also enables the spin button.
        /// </summary>
        protected void onBonusTurnMake(LGEvent e)
        {
            LGData lgData = e.m_data as LGData;
            if (lgData.attrInt("id") != VELDETOSlotModel.BONUS_TYPE_FREESPIN_MULTI)
            {
                return;
            }
            LGES.LogWarning("onBonusTurnMake <turn_make_bonus>" + lgData.toString() + "</turn_make_bonus>");
            m_action = lgData.attrStr("turn.action");
            m_stepBonus = lgData.attrInt("turn.step_bonus");
            if (m_action == "select" && m_stepBonus == 1)
            {
                m_winFreespins = lgData.attrInt("turn.win_freespins");
                m_pos = lgData.attrInt("turn.pos");
            }
            if (m_action == "select" && m_stepBonus == 2)
            {
                m_winMulty = lgData.attrInt("turn.win_multiplicator");
                m_pos = lgData.attrInt("turn.pos");
                m_btnSpin.enable(true);
            }
        }

        /// <summary>
        /// Both select offers are answered at once with position 1 and counted in m_send_step, so
        /// the player makes no picks. "continue" is answered automatically as well.
        /// </summary>
        protected void onBonusTurnOffer(LGEvent e)
        {
            m_bonus = e.m_data as LGData;
            if (m_bonus.attrInt("id") != VELDETOSlotModel.BONUS_TYPE_FREESPIN_MULTI)
                return;

            LGES.LogWarning("onBonusTurnOffer <turn_offer_bonus>" + m_bonus.toString() + "</turn_offer_bonus>");
            if(m_bonus.attrStr("turn.game") == "start")
            {
                m_info.text = localizable("slots.slots_piracyattack.multir_press_spin");
            }
            
            m_actions = m_bonus.attrStr("turn.actions");
            m_stepBonus = m_bonus.attrInt("turn.step_bonus");
            m_isFeespin = m_actions == "select" && m_stepBonus == 1;
            m_isMulty = m_actions == "select" && m_stepBonus == 2;
            if (m_isFeespin)
            {
                m_send_step++;
                LGData lgFree = LGData.lgData("turn");
                lgFree.attrAddInt("place", 1);
                lgFree.attrAddStr("action", "select");
                lgFree.attrAddInt("pos", 1);
                eventSend(m_lgaSlot.eventTurnSend, lgFree);
            }
            if (m_isMulty)
            {
                m_send_step++;
                LGData lgMulty = LGData.lgData("turn");
                lgMulty.attrAddInt("place", 1);
                lgMulty.attrAddStr("action", "select");
                lgMulty.attrAddInt("pos", 1);
                eventSend(m_lgaSlot.eventTurnSend, lgMulty);
            }

            if (m_actions == "continue")
            {
                LGData lgd = LGData.lgData("turn");
                lgd.attrAddInt("place", 1);
                lgd.attrAddStr("action", "continue");
                eventSend(m_lgaSlot.eventTurnSend, lgd);
            }
            else if (m_actions == "end")
            {
                // With a count other than 2, the win is read from turn.history segments 1 and 2 as
                // free spins and multiplier. spin followed by clickStop then starts the wheels
                // already braking toward it. With exactly 2, the bonus ends through Update and
                // gameEnd instead.
                if(m_send_step != 2)
                {
                    string[] ParseStr;
                    string histroy = m_bonus.attrStr("turn.history");
                    ParseStr = histroy.Split(';');
                    m_winFreespins = LGCommon.stringToInt(ParseStr[1]);
                    m_winMulty = LGCommon.stringToInt(ParseStr[2]);
                    spin();
                    clickStop();
                }
            }
        }

        /// <summary>
        /// Starts free running and schedules clickStop after 10 seconds as an automatic stop.
        /// </summary>
        public void clickSpin()
        {
            speed = 2;
            speed_in = 2;
            m_btnSpin.enable(false);
            m_btnStop.enable(true);
            spin();
            Invoke("clickStop", 10f);
        }

        /// <summary>
        /// Cancels the pending automatic stop so that it cannot fire later. It then switches to
        /// braking speed and moves both angles to t1, so braking starts on the next frame. Setting
        /// soundPlayDelayPrev to 1 starts the lengthening tick gaps.
        /// </summary>
        public void clickStop()
        {
            CancelInvoke("clickStop");
            speed = 1;
            speed_in = 1;
            angle = t1;
            angle_in = t1_in;
            soundPlayDelayPrev = 1;
            m_btnSpin.enable(false);
            m_btnStop.enable(false);
        }

        /// <summary>
        /// Subscribes to the end offer before sending the end turn, so the reply reaches
        /// onTurnOffer.
        /// </summary>
        protected void gameEnd()
        {
            LGES.LogWarning("!!!!!!!!!!!!!!!!!!!!!gameEnd!!!!");
            eventSign("/event/slot/turn/offer/end", onTurnOffer);
            LGData lgd = LGData.lgData("turn");
            lgd.attrAddInt("place", 1);
            lgd.attrAddStr("action", "end");
            eventSend(m_lgaSlot.eventTurnSend, lgd);
        }

        /// <summary>
        /// Cancels pending invokes, stops the loop sound and unsubscribes. It then reports a result
        /// of this id, 0 and null through the bonus end event and hides the background and the
        /// view.
        /// </summary>
        protected void onTurnOffer(LGEvent e)
        {
            CancelInvoke();
            m_slot.m_sounds.stopDoubleLoop(true);
            eventUnsign("/event/slot/turn/offer/end", onTurnOffer);
            VELDETOSlotBonusOrGambleResult result = new VELDETOSlotBonusOrGambleResult(m_id, 0, null);
            eventSend("/event/slot/bonus/end", result);
            if (m_bgBonus != null)
                m_bgBonus.gameObject.SetActive(false);
            hide();
        }
    }
}
