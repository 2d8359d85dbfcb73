/*
 * Runs the roulette version of the expanding-symbol bonus. A matching init event resets the reel
 * and ring and shows a SPIN button that stays disabled until a turn offer supplies the symbol.
 * spin finds that symbol on the ten-sector reel and sets the speeds and stop angles for Update.
 * Update turns the reel at constant speed, brakes it, snaps it to the symbol and schedules
 * openRing, which plays the ring animation and later calls sendEnd. The end-turn reply reports the
 * symbol, clears it and hides the panel.
 */
using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Game.Slots;
using SELSALIO.Slot.Slots;

namespace SELSALIO.Slot.Bonus
{
    public class EVRONIASlotBonusExpandingRoulette : EVRONIAObject, ILGVSlotBonus
    {
        [SerializeField]
        protected Animation m_animRing;
        [SerializeField]
        protected Transform m_reel;
        /// <summary>
        /// Set by spin and cleared by the final branch of Update; while it is true, Update moves
        /// the reel.
        /// </summary>
        protected bool m_isSpin;
        [SerializeField]
        protected LGGameButton m_btnSpin;
        [SerializeField]
        protected Image m_imageSymbol;
        [SerializeField]
        protected LGWSlot m_slot;
        [SerializeField]
        protected Text m_info;
        [SerializeField]
        protected Image m_infoBack;
        protected int[] m_symbols;
        protected int m_symbolReelIndex;
        protected int m_symbolExpanding;
        protected float timeCurrent;
        protected float timeBraking;
        /// <summary>
        /// v0 and v are reel speeds in degrees per millisecond, a is the braking rate, and t1 and
        /// t2 are the angles where braking starts and where the reel snaps.
        /// </summary>
        protected float v0;
        protected float v;
        protected float a;
        protected float t1;
        protected float t2;
        protected float t3;
        protected float angle;

        protected int m_id;
        protected string m_actions;
        protected LGASlotTemplate m_lgaSlot;
        protected LGData m_bonus;
        protected override void onCreate()
        {
            base.onCreate();
            m_lgaSlot = m_context as LGASlotTemplate;
            if(m_slot == null)
            {
                m_slot = transform.GetComponentInParent<LGWSlot>();
            }
            if (m_slot == null)
            {
                m_slot = transform.parent.GetComponentInParent<LGWSlot>();
            }

            m_animRing.clip.wrapMode = WrapMode.Once;
            // Reel order of symbol ids, one per 36-degree sector; 10 appears twice, and the search
            // in spin always takes index 3 for it.
            m_symbols = new int[] { 4, 8, 3, 10, 9, 2, 7, 10, 5, 6 };
            m_id = VELDETOSlotModel.BONUS_TYPE_EXPANDING;
            eventSign("/event/slot/bonus/turn/offer", onBonusTurnOffer);
            eventSign("/event/slot/bonus/turn/make", onBonusTurnMake);
            eventSign("/event/slot/bonus/gamble/init", onBonusInit);
        }
        protected override void onRetire()
        {
            eventUnsign("/event/slot/bonus/turn/offer", onBonusTurnOffer);
            eventUnsign("/event/slot/bonus/turn/make", onBonusTurnMake);
            eventUnsign("/event/slot/bonus/gamble/init", onBonusInit);
            base.onRetire();
        }
        protected void onBonusInit(LGEvent e)
        {
            int id = (int)e.m_data;
            if (m_id != id)
            {
                return;
            }
            initBonus();
        }
        public void initBonus()
        {
            show();
            m_animRing.clip.SampleAnimation(m_animRing.gameObject, 0);
            m_reel.localEulerAngles = Vector3.zero;
            m_info.text = "Please press SPIN";
            m_infoBack.gameObject.SetActive(true);
            m_slot.linesShow(false);
            m_btnSpin.setActive(true);
            // Only a missing symbol disables the button; if an offer has already set the symbol,
            // the button keeps the state onBonusTurnOffer gave it.
            if (m_symbolExpanding == 0)
            {
                m_btnSpin.enable(false);
            }
        }
        protected void onBonusTurnOffer(LGEvent e)
        {
            m_bonus = e.m_data as LGData;
            if (m_bonus.attrInt("id") != VELDETOSlotModel.BONUS_TYPE_EXPANDING)
            {
                return;
            }
            LGES.LogWarning("EVRONIASlotBonusExpandingRoulette <turn_offer_bonus>" + m_bonus.toString() + "</turn_offer_bonus>");
            m_symbolExpanding = m_bonus.attrInt("turn.symbol_expanding");
            m_btnSpin.enable(true);
        }
        protected void onBonusTurnMake(LGEvent e)
        {
            LGData bonus = e.m_data as LGData;
            if (bonus.attrInt("id") != VELDETOSlotModel.BONUS_TYPE_EXPANDING)
            {
                return;
            }
            LGES.LogWarning("EVRONIASlotBonusExpandingRoulette<turn_make_bonus>" + bonus.toString() + "</turn_make_bonus>");
            m_actions = bonus.attrStr("turn.actions");
        }
        protected void sendEnd()
        {
            eventSign("/event/slot/turn/offer/end", onTurnOffer);
            LGData data = LGData.lgData("turn");
            data.attrAddInt("place", 1);
            data.attrAddStr("action", "end");
            eventSend(m_lgaSlot.eventTurnSend, data, 0);
        }
        protected void onTurnOffer(LGEvent e)
        {
            eventUnsign("/event/slot/turn/offer/end", onTurnOffer);
            VELDETOSlotBonusOrGambleResult bonus = new VELDETOSlotBonusOrGambleResult(m_id, 0, m_symbolExpanding);
            eventSend("/event/slot/bonus/end", bonus);
            // Clearing the symbol makes the next initBonus disable SPIN until a new offer arrives.
            m_symbolExpanding = 0;
            m_animRing.clip.SampleAnimation(m_animRing.gameObject, 0);
            hide();
        }
        void Update()
        {
            if (m_isSpin)
            {
                // Speeds are in degrees per millisecond, so the frame time is converted from
                // seconds.
                float deltaTime = Time.deltaTime * 1000.0f;
                if (angle < t1)
                {
                    angle += deltaTime * v0;
                    m_reel.localEulerAngles = new Vector3(0.0f, 0.0f, angle);
                }
                else if (angle < t2)
                {
                    timeBraking += deltaTime;
                    v = v0 - (a * timeBraking);
                    // Speed is floored at a tenth of v0, so the reel still reaches t2 if braking
                    // would stop it early.
                    if (v <= 0)
                    {
                        v = v0 / 10;
                    }
                    angle += deltaTime * v;
                    m_reel.localEulerAngles = new Vector3(0.0f, 0.0f, angle);
                }
                else
                {
                    // The final pose, 36 times the index, is t2 plus 2 degrees minus two full
                    // turns; for index 3, t2 is 826 and the reel ends at 108.
                    angle = 36 * m_symbolReelIndex;
                    m_reel.localEulerAngles = new Vector3(0.0f, 0.0f, angle);
                    m_isSpin = false;
                    // openRing, and after it playFreespinIn and sendEnd, are called by name
                    // through Invoke.
                    Invoke("openRing", 1.5f);
                    Debug.LogWarning("angle = " + angle.ToString());
                }
            }
        }
        public void openRing()
        {
            m_imageSymbol.sprite = m_slot.symbol(m_symbolExpanding);
            m_animRing.Play();
            Invoke("playFreespinIn", 0.5f);
            Invoke("sendEnd", 3.5f);
        }
        protected void playFreespinIn()
        {
            m_slot.m_sounds.playFreespinIn();
        }
        public void spin()
        {
            m_btnSpin.setActive(false);
            if (m_symbolExpanding == 0)
            {
                // The int Random.Range excludes its upper bound, giving 2 to 10, and every one of
                // these is on the reel.
                m_symbolExpanding = Random.Range(2, m_symbols.Length + 1);
            }
            m_symbolReelIndex = 0;
            for(int i=0; i< m_symbols.Length; i++)
            {
                if(m_symbols[i] == m_symbolExpanding)
                {
                    m_symbolReelIndex = i;
                    break;
                }
            }
            // index / Length is integer division with index below Length, so the added term is 0
            // and v0 is always 0.31.
            v0 = 0.31f + (m_symbolReelIndex / m_symbols.Length) * 0.1f;
            // Braking from v0 to zero covers v0²/(2a) = 360 degrees, matching the 358-degree gap
            // between t1 and t2 plus the 2 degrees the snap adds.
            a = (v0 * v0) / 720.0f;
            // One full turn at constant speed, then the symbol's offset; for index 3, braking
            // starts at 468.
            t1 = 360 + (36 * m_symbolReelIndex);
            t2 = 718 + (36 * m_symbolReelIndex);

            angle = 0.0f;
            timeBraking = 0.0f;
            m_isSpin = true;
            m_info.text = "spin..";
            m_slot.m_sounds.playRoulette();
        }
    }
}
