/*
 * Runs a colour roulette bonus round. When the bonus init event carries this bonus's id, it resets
 * the scene, opens the tombs and asks the server for a turn. The offer reply shows three bet
 * values and starts cycling light colour combinations; stopping the lights fixes the chosen
 * combination, which a spin sends back to the server. The make reply gives the colour, multiplier
 * and win, and Update spins, brakes and lands the reel on the matching sector. Collect or a
 * ten-second timer sends an end turn, and the end-offer reply reports the result and hides the
 * view. Timed steps are chained with Invoke, and m_LightSelect, m_cells and the reel fields are
 * shared between handlers, so they must run in that order.
 */
using System;
using System.Collections.Generic;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Game.Slots;
using SELSALIO.Slot;
using SELSALIO.Slot.Bonus;
using SELSALIO.Slot.Slots;
using UnityEngine;
using UnityEngine.UI;


namespace SELSALIO.Slot.Bonus
{
    public class EVRONIASlotBonusRGB : EVRONIAObject, ILGVSlotBonus
    {
        [SerializeField]
        protected Image m_bgBonus;
        [SerializeField]
        protected Transform m_reel;

        /// <summary>
        /// Set by spin() and cleared by Update once the reel lands; while true, Update moves the
        /// reel every frame.
        /// </summary>
        protected bool m_isSpin;
        /// <summary>
        /// While true, Update re-rolls the light colours. beginFlash sets it and stopFlash clears
        /// it.
        /// </summary>
        protected bool m_isLight;

        [SerializeField]
        protected Button m_btnCollect;
        [SerializeField]
        protected Button m_btnStop;
        [SerializeField]
        protected Button m_btnSpin;

        [SerializeField]
        protected Button m_btnChColors;


        [SerializeField]
        protected Text m_info;

        protected string m_color;
        protected string m_multi;
        protected string m_win;
        protected int m_currentPoints;
        protected int m_currentMulti;
        protected int m_winSize;
        protected int m_betCurrent;
        protected bool m_isReplace;
        /// <summary>
        /// Parallel to m_colors: entry i describes the reel sector at 30*i degrees, and spin()
        /// searches both lists for the server's multiplier and colour.
        /// </summary>
        protected List<int> m_symbols;
        protected List<int> m_colors;

        protected int m_symbolReelIndex;
        protected int m_valueOnReelOut;


        protected float timeCurrent;
        protected float timeBraking;
        /// <summary>
        /// Reel motion in degrees and milliseconds. v0 is the cruise speed, a is the braking
        /// deceleration, t1 is the angle where braking starts and t2 is where the reel snaps to its
        /// sector.
        /// </summary>
        protected float v0;
        protected float v;
        protected float a;
        protected float t1;
        protected float t2;
        protected float t3;
        protected float angle;

        protected bool m_isGameEnd;

        protected bool m_isActionBet;

        protected int m_attemptCurrent;
        protected int m_id;
        protected string m_action;
        protected string m_actions;

        protected LGASlotTemplate m_lgaSlot;
        protected LGData m_bonus;
        [SerializeField]
        protected LGWSlot m_slot;

        [SerializeField]
        protected Image m_winPopup;

        protected List<LGGameButton> m_buttons;


        /// <summary>
        /// 2 keeps the reel cruising whatever its angle; clickStop sets 1 so Update can brake past
        /// t1.
        /// </summary>
        protected int speed = 2;

        protected bool m_isFeespin;
        protected bool m_isMulty;

        protected int m_winFreespins = 2 ;
        protected int m_winMulty = 2;

        protected string m_handle;

        private VELDETOSlotModel m_model;

        protected string[] m_cells;

        [SerializeField]
        protected Text m_bet1;

        [SerializeField]
        protected Text m_bet2;

        [SerializeField]
        protected Text m_bet3;

        [SerializeField]
        protected List<Image> m_tombsAnim;

        [SerializeField]
        protected EVRONIAObject m_rouletteBlockFloat;

        [SerializeField]
        protected EVRONIAObject m_rouletteBlock;

        [SerializeField]
        protected RectTransform m_roulettePlacer;

        [SerializeField]
        protected List<Image> m_Lights;
        [SerializeField]
        protected List<Image> m_LightRounds;
        [SerializeField]
        protected List<Image> m_Projectors;
        protected string[] m_light_combinations;

        [SerializeField]
        protected List<Image> m_light_variants;

        /// <summary>
        /// Update waits this many frames, plus one, between light re-rolls; initBonus sets it to
        /// 20.
        /// </summary>
        protected int m_LightSpeed = 10;

        protected int m_LightSpeedCount;

        protected int m_LightSelect;

        /// <summary>
        /// 0 until the first stopFlash. After that, stopFlash no longer drops the roulette or
        /// offers the colour button.
        /// </summary>
        protected int numOfStopFlash;

        protected string[] m_combs;


        protected override void onCreate()
        {
            base.onCreate();

            // The cast result supplies eventTurnSend for every turn this bonus sends to the
            // server.
            m_lgaSlot = m_context as LGASlotTemplate;

            if(m_slot == null)
            {
                m_slot = GetComponentInParent<LGWSlot>();
            }

            m_handle = m_slot.m_slotTemplate.m_model.m_adapterHelper.gameHandle();

            m_model = m_slot.m_modelSlot;
            

            m_id = VELDETOSlotModel.BONUS_RGB;
            // Each string orders the colour codes 1 to 3 across the three light positions. A digit
            // d selects m_light_variants[d-1], and m_LightSelect indexes this array.
            m_light_combinations = new string[] { "1,2,3", "2,3,1", "3,2,1", "1,3,2", "2,1,3", "3,1,2" };

            // Twelve entries, one per 30-degree reel sector, matched by index with m_symbols.
            m_colors = new List<int>()
            {
                2,
                3,
                2,

                3,
                1,
                3,

                2,
                3,
                2,

                3,
                1,
                3,
            };

            m_symbols = new List<int>()
            {
                3,
                4,
                3,

                2,
                7,
                2,

                4,
                2,
                3,

                2,
                9,
                2,
            };




            // The end-offer event is not subscribed here; gameEnd subscribes it only when an end
            // turn is about to be sent.
            eventSign("/event/slot/bonus/turn/offer", onBonusTurnOffer);
            eventSign("/event/slot/bonus/turn/make", onBonusTurnMake);

            eventSign("/event/slot/bonus/gamble/init", onBonusInit);
        }

        protected void onBonusInit(LGEvent e)
        {

            // The payload must be a boxed int; other bonus ids are ignored.
            int id = (int)e.m_data;

            if (m_id == id)
            {
                initBonus();

            }

        }

        protected override void onRetire()
        {
            eventUnsign("/event/slot/bonus/turn/offer", onBonusTurnOffer);
            eventUnsign("/event/slot/bonus/turn/make", onBonusTurnMake);
            eventUnsign("/event/slot/turn/offer/end", onTurnOffer);
            eventUnsign("/event/slot/bonus/gamble/init", onBonusInit);
            CancelInvoke();
            base.onRetire();
            
        }

        

        public void initBonus()
        {

            LGES.LogWarning("initBonus");
            // Every per-round field is reset so a repeated bonus starts clean.
            m_valueOnReelOut = 0;
            m_symbolReelIndex = 0;
            m_currentPoints = 0;
            m_currentMulti = 0;
            m_isGameEnd = false;
            m_isActionBet = false;
            m_isReplace = false;
            m_attemptCurrent = 0;
            m_LightSpeedCount = 0;
            m_LightSpeed = 20;
            m_LightSelect = 0;

            numOfStopFlash = 0;

            m_reel.localEulerAngles = Vector3.zero;
            // Starts the reel on a random sector boundary, 0 to 330 degrees in steps of 30.
            angle = UnityEngine.Random.Range(0 , 12) * 30;
            m_reel.localEulerAngles = new Vector3(0,0,angle);

            setBtnColorsSpinStopCollect();

            

            // The four lists are indexed together, so each must hold at least as many entries as
            // m_Lights.
            for (int i = 0; i < m_Lights.Count; i++)
            {
                m_Lights[i].gameObject.SetActive(false);
                m_Projectors[i].gameObject.SetActive(false);
                m_LightRounds[i].gameObject.SetActive(false);
                m_tombsAnim[i].gameObject.SetActive(false);
            }

            // "0" in the first cell marks that no spin offer has arrived yet. onBonusTurnOffer
            // uses it to treat an end offer as a replace.
            m_cells = new string[] { "0", "0", "0" };


            m_bet1.gameObject.SetActive(false);
            m_bet2.gameObject.SetActive(false);
            m_bet3.gameObject.SetActive(false);

            m_rouletteBlock.gameObject.SetActive(false);
            m_rouletteBlockFloat.gameObject.SetActive(false);


            if (m_bgBonus != null)
            {
                m_bgBonus.gameObject.SetActive(true);
            }

            m_info.text = "";
       

            show();


            m_slot.m_sounds.playBonusLoop(0.4f);

            if(!m_isReplace)
            {
                // Starts the timed intro: the tombs open after one second, and the first turn
                // request follows five seconds later.
                Invoke("ProcessStep1", 1f);
            }
        }

        protected void ProcessStep1()
        {
            // The timed steps return early if an end offer has already switched the round to
            // replace mode.
            if (m_isReplace)
            {
                return;
            }

            for (int i = 0; i < m_tombsAnim.Count; i++)
            {
                m_tombsAnim[i].gameObject.SetActive(true);
                m_tombsAnim[i].GetComponent<Animator>().Play("tombopen", -1, 0);
            }

            m_slot.m_sounds.playRGBCoffinStart();

            Invoke("ProcessStep2", 5f);
        }

        protected void ProcessStep2()
        {
            if (m_isReplace)
            {
                return;
            }

            // Only the place attribute is sent here; the server answers through onBonusTurnOffer.
            LGData data = LGData.lgData("turn");
            data.attrAddInt("place", 1);
            eventSend(m_lgaSlot.eventTurnSend, data);
            Debug.LogWarning("FIRST CALLL!!!! ");
        }

        protected void onBonusTurnOffer(LGEvent e)
        {

            LGES.LogWarning("!!!!!!!!!!!!!!!!!!!!!onBonusTurnOffer!!!!");
          

            LGES.LogWarning("!!!!!!!!!!!!!!!!!!!!!onBonusTurnOffer!!!!");

            LGData data = e.m_data as LGData;

            string actions = data.attrStr("turn.actions");

            // The cells are expected as three comma-separated values; fewer would throw when
            // indexed.
            if (actions  == "spin")
            {
                m_cells = data.attrStr("turn.cells").Split(',');
                LGES.LogWarning("!!!!!!!POINT1 m_cells[0]=" + m_cells[0]+"_"+ m_cells[1] + "_"+ m_cells[2]);

                m_bet1.text = m_cells[0];
                m_bet2.text = m_cells[1];
                m_bet3.text = m_cells[2];







                // The lights start cycling after 2 seconds and stop by themselves 8 seconds later,
                // unless the stop button calls stopFlash first.
                Invoke("beginFlash", 2);
                Invoke("stopFlash", 2 + 8);
               
            }

            // An end offer before any spin offer means the round is replaced: the tombs are hidden
            // and the round ends after 2 seconds without spinning.
            if(actions == "end" && m_cells[0] == "0")
            {
                m_isReplace = true;

                for (int i = 0; i < m_tombsAnim.Count; i++)
                {
                    m_tombsAnim[i].gameObject.SetActive(false);
                }
                LGES.LogWarning("onBonusTurnOfferEnd <turn_offer_end>" + data.toString() + "</turn_offer_end>");
                LGES.LogWarning("!!!!!!! gameEnd FROM Replace ");
                setBtnColorsSpinStopCollect();
                Invoke("gameEnd", 2);
            }





        }


        public void beginFlash()
        {
            m_bet1.gameObject.SetActive(true);
            m_bet2.gameObject.SetActive(true);
            m_bet3.gameObject.SetActive(true);
            m_info.text = localizable("slots." + m_handle + ".bonusrgb_press_stop");
            // Only the stop button is shown while the lights cycle.
            setBtnColorsSpinStopCollect(0, 0, 1, 0);
            m_isLight = true;
        }

        public void stopFlash()
        {
            // Cancels the scheduled automatic stop, so a manual stop does not trigger a second
            // one.
            CancelInvoke("stopFlash");
            m_isLight = false;


            // The first stop drops the roulette and offers both colour and spin. Later stops offer
            // only spin.
            if (numOfStopFlash == 1)
            {
                m_info.text = localizable("slots." + m_handle + ".bonusrgb_press_spin");
                setBtnColorsSpinStopCollect(0, 1, 0, 0);
            }
            else
            {
                m_info.text = localizable("slots." + m_handle + ".bonusrgb_press_color_spin");
                moveDownRoulette();
                numOfStopFlash = 1;
                setBtnColorsSpinStopCollect(1, 1, 0, 0);
            }


            // The round lights stay visible so the chosen combination remains on screen.
            for (int i = 0; i < m_Lights.Count; i++)
            {
                m_Lights[i].gameObject.SetActive(false);
                m_Projectors[i].gameObject.SetActive(false);
            }
        }

        protected void moveDownRoulette()
        {

            m_rouletteBlockFloat.gameObject.SetActive(true);

            // The float block is tweened to the placer's local position; on arrival,
            // stopRouletteMove swaps it for the fixed block.
            Vector2 betFix = new Vector2(m_roulettePlacer.localPosition.x, m_roulettePlacer.localPosition.y);

            m_rouletteBlockFloat.moveTo(betFix.x, betFix.y, 1, 0.01f, EVRONIATweenBase.Method.EaseOut);
            m_rouletteBlockFloat.onMoveEnd = stopRouletteMove;

        }

        protected void stopRouletteMove(MonoBehaviour ob)
        {

            m_rouletteBlockFloat.gameObject.SetActive(false);
            m_rouletteBlock.gameObject.SetActive(true);


        }

        public void onSpin()
        {
            setBtnColorsSpinStopCollect();
            sendSpin();
        }

        /// <summary>
        /// speed 2 makes the reel cruise. clickStop runs automatically after 4 seconds unless the
        /// player stops it earlier.
        /// </summary>
        protected void sendSpin()
        {
            speed = 2;
            Invoke("clickStop", 4f);

            LGData data = LGData.lgData("turn");
            data.attrAddStr("action", "spin");
            // Sends the combination left by the last re-roll. onBonusTurnMake reads the same index
            // again, which holds because the lights have stopped cycling.
            data.attrAddStr("colors", m_light_combinations[m_LightSelect]);
            data.attrAddInt("place", 1);

            LGES.LogWarning("!!!!!!!!!!!!! TurnSend: " + m_light_combinations[m_LightSelect]);

            eventSend(m_lgaSlot.eventTurnSend, data);
        }

        protected void onBonusTurnMake(LGEvent e)
        {

            LGData data = e.m_data as LGData;

            // The make event is shared with other bonuses, so any other id is ignored.
            int id = data.attrInt("id");

            if (id != VELDETOSlotModel.BONUS_RGB)
            {
                return;
            }


            LGES.LogWarning("onBonusTurnMake <turn_make_bonus_on>" + data.toString() + "</turn_make_bonus_on>");

            string action = data.attrStr("turn.action");
            

            if (action == "spin")
            {

                m_color = data.attrStr("turn" + "." + "color");
                m_multi = data.attrStr("turn" + "." + "multi");
                m_win = data.attrStr("turn" + "." + "win");
                LGES.LogWarning("!!!!!!!POINT3 onBonusTurnMake m_color=" + m_color + " m_multi=" + m_multi + " m_win=" + m_win);

                // Keeps the sent combination as three colour codes; Update compares them with the
                // result colour to decide which tombs close.
                m_combs = m_light_combinations[m_LightSelect].Split(',');


                spin();
            }
        }
        public void clickStop()
        {

            // Cancels the pending automatic stop when the player presses stop.
            CancelInvoke("clickStop");

            speed = 1;
            // Jumping to t1 ends cruising at the braking start point. The braking phase then
            // always covers t1 to t2, however long the reel cruised.
            angle = t1;
        }

        public void clickCollect()
        {
            gameEnd();
        }

        protected void setBtnColorsSpinStopCollect(int tm_colors = 0, int tm_spin = 0, int tm_stop = 0 , int tm_collect = 0)
        {

            if (tm_colors == 0)
            {
                m_btnChColors.gameObject.SetActive(false);
            }
            if (tm_colors == 1)
            {
                m_btnChColors.gameObject.SetActive(true);
            }



            if (tm_spin == 0)
            {
                m_btnSpin.gameObject.SetActive(false);
            }
            if (tm_spin == 1)
            {
                m_btnSpin.gameObject.SetActive(true);
            }

            if (tm_stop == 0)
            {
                m_btnStop.gameObject.SetActive(false);
            }
            if (tm_stop == 1)
            {
                m_btnStop.gameObject.SetActive(true);
            }

            if (tm_collect == 0)
            {
                m_btnCollect.gameObject.SetActive(false);
            }
            if (tm_collect == 1)
            {
                m_btnCollect.gameObject.SetActive(true);
            }

        }

        protected void gameEnd()
        {
            // Cancels a pending timed gameEnd, so collecting early does not send a second end
            // turn.
            CancelInvoke("gameEnd");
            setBtnColorsSpinStopCollect();
            LGES.LogWarning("!!!!!!!!!!!!!!!!!!!!!gameEnd!!!!");


            // Subscribes before sending the end turn so the reply cannot be missed.
            eventSign("/event/slot/turn/offer/end", onTurnOffer);

            LGData data = LGData.lgData("turn");
            data.attrAddInt("place", 1);
            data.attrAddStr("action", "end");
            eventSend(m_lgaSlot.eventTurnSend, data);

            m_slot.m_sounds.stopBonusLoop();
        }


        protected void onTurnOffer(LGEvent e)
        {
            LGES.LogWarning("!!!!!!!!!!!!!!!!!!!!!onTurnOffer!!!!");
          

            // Cancels every remaining timer, including light and auto-stop calls, before the bonus
            // is closed.
            CancelInvoke();
            eventUnsign("/event/slot/turn/offer/end", onTurnOffer);

            // The result carries this bonus's id and 0.
            VELDETOSlotBonusOrGambleResult res = new VELDETOSlotBonusOrGambleResult(m_id, 0);

            eventSend("/event/slot/bonus/end", res);

            if (m_bgBonus != null)
            {
                m_bgBonus.gameObject.SetActive(false);
            }

            hide();
        }


        public void spin()
        {

            m_symbolReelIndex = 0;

            // Takes the first sector whose multiplier and colour both match the server result. The
            // index stays 0 if none matches.
            for (int i = 0; i < m_symbols.Count; i++)
            {
                if((m_symbols[i] == LGCommon.stringToInt(m_multi)) && (m_colors[i] == LGCommon.stringToInt(m_color)))
                {
                    m_symbolReelIndex = i;
                    break;
                }
            }

            LGES.LogWarning("=== SPIN m_symbolReelIndex=" + m_symbolReelIndex + " m_multi="+ m_multi + " m_color=" + m_color);

            v0 = 0.31f + (m_symbolReelIndex / m_symbols.Count) * 0.1f;
            // With constant deceleration a = v0²/720, the reel needs exactly 360 degrees to stop
            // from v0.
            a = v0 * v0 / 720;


            // Example: multiplier 7 and colour 1 match index 4, giving t1 = 480 and t2 = 838. 838
            // is 2 degrees short of 840 = 120 + 720, so the final snap to 120 lands on the same
            // spot, before the speed reaches zero.
            t1 = 360 + 30 * m_symbolReelIndex;
            t2 = 718 + 30 * m_symbolReelIndex;

            timeBraking = 0;



            m_slot.m_sounds.playRoulette();

            m_isSpin = true;
        }

        private void Update()
        {
            if (m_isSpin)
            {

                // Converted to milliseconds because v0 is in degrees per millisecond.
                float deltaTime = Time.deltaTime*1000;

                // Cruising continues while speed is 2 even past t1, so the reel braking waits for
                // clickStop.
                if (angle < t1 || speed == 2)
                {
                    angle += deltaTime * v0;
                    m_reel.localEulerAngles = new Vector3(0, 0, angle);
                }
                else if (angle < t2)
                {
                    timeBraking += deltaTime;
                    v = v0 - a * timeBraking;
                    // Keeps a small positive speed if braking would stop the reel before t2.
                    if (v <= 0)
                    {
                        v = v0 / 10;
                    }
                    angle += deltaTime * v;
                    m_reel.localEulerAngles = new Vector3(0, 0, angle);
                }
                else
                {
                    // Snaps to the sector angle; being 720 degrees plus 2 past t2, the visible
                    // jump is only 2 degrees.
                    angle = 30 * m_symbolReelIndex;
                    m_reel.localEulerAngles = new Vector3(0, 0, angle);

                    m_isSpin = false;

                    // Shows the server's win value with the collect prompt and the collect button.
                    // Collect or the 10-second timer below ends the round.
                    m_info.text = "" + m_win + " " + localizable("slots." + m_handle + ".bonusrgb_points_win") + ", "+ localizable("slots." + m_handle + ".bonusrgb_press_collect");

                    setBtnColorsSpinStopCollect(0,0,0,1);

                    m_slot.m_sounds.playRGBCoffinShuffle();

                    for (int i = 0; i < m_tombsAnim.Count; i++)
                    {

                        // A tomb closes wherever the colour code in the sent combination differs
                        // from the result colour.
                        if(m_combs[i] != m_color)
                        {
                            m_tombsAnim[i].gameObject.SetActive(true);
                            m_tombsAnim[i].GetComponent<Animator>().Play("tombclose", -1, 0);
                        }
                    }

                    Invoke("gameEnd", 10);
                }
            }

            if (m_isLight)
            {

                // Example: with m_LightSpeed 20, the counter reaches 21 before a re-roll, so
                // colours change every 22 frames.
                if (m_LightSpeedCount > m_LightSpeed)
                {
                    m_LightSpeedCount = 0;

                    m_LightSelect = (int)UnityEngine.Random.Range(0f, 6f) ;

                    string[] tmCombs = m_light_combinations[m_LightSelect].Split(',');

                    for (int i = 0; i < m_Lights.Count; i++)
                    {
                        
                        // Each digit is a 1-based colour code, converted to an index into
                        // m_light_variants.
                        m_Lights[i].color = m_light_variants[LGCommon.stringToInt(tmCombs[i])-1].color;
                        m_LightRounds[i].color = m_light_variants[LGCommon.stringToInt(tmCombs[i])-1].color;

                        m_Lights[i].gameObject.SetActive(true);
                        m_LightRounds[i].gameObject.SetActive(true);
                        m_Projectors[i].gameObject.SetActive(true);
                    }
                    m_slot.m_sounds.playRGBChangeColors();

                   
                }
                else
                {
                    m_LightSpeedCount++;
                }


            }

            

        }





    }
}
