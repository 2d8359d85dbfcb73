/*
 * Draws the turn countdown as a strip whose width grows from zero to a full reference width as
 * time runs out, plus three labels for the full, half and quarter durations. onCreate reads the
 * convention, sets the labels and full time through setup, clones the strip as an invisible width
 * reference, picks the starting time and starts a 0.2-second repeating setTime tick. State changes
 * and turn offers re-run setup and redraw the strip. When the convention's m_onePlay is 1, the
 * timer is hidden and none of this runs.
 */
using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Common.Events;
using SELSALIO.Game.Blackjack.Convention;

namespace SELSALIO.Game.Blackjack
{
    public class EVRONIABlackjackTimer : EVRONIAObject
    {
        [SerializeField]
        protected RectTransform m_strip;
        
        /// <summary>
        /// Invisible clone of m_strip made in onCreate; its width is the 100% width that
        /// setValueFromRatio scales.
        /// </summary>
        protected RectTransform m_stripPlacer;
        
        [SerializeField]
        protected Text m_text1;
        
        [SerializeField]
        protected Text m_text2;
        
        [SerializeField]
        protected Text m_text3;
        
        protected float m_count;

        protected VELDETOBlackjack m_model;
        
        /// <summary>
        /// Length of the current phase in whole seconds, taken from the convention; setValue
        /// divides by it.
        /// </summary>
        protected int m_timeFull;
        /// <summary>
        /// Seconds left, lowered by 0.2 on each setTime tick and never below 0.
        /// </summary>
        protected float m_timeCurrent;
        
        protected void Awake()
        {
            m_text1.text = "";
            m_text2.text = "";
            m_text3.text = "";
        }

        protected override void onCreate()
        {
            base.onCreate();

            m_model = m_context as VELDETOBlackjack;
            
            // The convention must be an VELDETOBlackjackConvention; otherwise roulete is null and the
            // next line throws.
            VELDETOBlackjackConvention roulete = m_model.m_convention as VELDETOBlackjackConvention;

            if(roulete.m_onePlay == 1)
            {
                hide();
                return;
            }
            
            setup();
            
            // Cloned under the same parent before the strip is resized, so the copy keeps the
            // strip's starting size as the full width.
            GameObject placer = Object.Instantiate(m_strip.gameObject, m_strip.parent);
            
            m_stripPlacer = placer.transform as RectTransform;
            m_stripPlacer.GetComponent<Image>().enabled = false;

            if(m_model.m_state == VELDETOBlackjack.LGBlackjackState.LGBlackjackStateBet)
            {
                m_timeCurrent = m_model.m_timerSpin;
            }
            else
            if(m_model.m_state == VELDETOBlackjack.LGBlackjackState.LGBlackjackStateGame)
            {
                m_timeCurrent = roulete.m_timeGame;

                foreach(VELDETOBlackjackPlace place in m_model.m_places)
                {
                    // If several places have m_isTurnGame set, the last one in m_places decides
                    // the start time.
                    if(place.m_isTurnGame)
                    {
                        m_timeCurrent = place.gameTime();
                    }
                }
            }
            
            for(int i=0; i<8; i++)
            {
                setValueFromRatio(0);
            }
            
            setValue(m_timeCurrent);
            
            // setTime is called by name. Each call subtracts 0.2 s whatever the repeat interval
            // is; that interval is scaled by Time.timeScale only once, here.
            InvokeRepeating("setTime", 0.2f, 0.2f * Time.timeScale);
            
            eventSign("/event/Blackjack/change/state", onChangeState);
            eventSign("/event/Blackjack/turn/offer/game", onTurnOfferGame);
        }
        
        /// <summary>
        /// Picks m_timeFull for the state and writes the three labels. The bet state also resets
        /// m_timeCurrent from m_timerSpin, and the finish state sets it to the full game time,
        /// which gives an empty strip. The game state keeps the current value, which
        /// onTurnOfferGame sets just before. Example: an m_timeFull of 90 gives 1 min 30 sec, half
        /// is 45 sec, and quarter is 22 sec by integer division, all with localized unit words.
        /// </summary>
        protected void setup()
        {
            VELDETOBlackjackConvention blackjack = m_model.m_convention as VELDETOBlackjackConvention;

            if(m_model.m_state == VELDETOBlackjack.LGBlackjackState.LGBlackjackStateBet)
            {
                m_timeFull = blackjack.m_timeBet;
                
                m_timeCurrent = m_model.m_timerSpin;
            }
            else
            if(m_model.m_state == VELDETOBlackjack.LGBlackjackState.LGBlackjackStateGame)
            {
                m_timeFull = blackjack.m_timeGame;
            }
            else
            if(m_model.m_state == VELDETOBlackjack.LGBlackjackState.LGBlackjackStateFinish)
            {
                m_timeFull = blackjack.m_timeGame;
                m_timeCurrent = blackjack.m_timeGame;
            }
            
            int aux = m_timeFull / 60;
            int sec = m_timeFull % 60;
            if(aux > 0)
            {
                m_text1.text = aux.ToString() + " " + localizable("blackjack.game.min") + (sec>0 ? " " + sec.ToString() + " " + localizable("blackjack.game.sec") : "");
            }
            else
            {
                m_text1.text = sec.ToString() + " " + localizable("blackjack.game.sec");
            }
            
            aux = m_timeFull / 2;
            
            int min = aux / 60;
            sec = aux % 60;
            if(min > 0)
            {
                m_text2.text = min.ToString() + " " + localizable("blackjack.game.min") + (sec>0 ? " " + sec.ToString() + " " + localizable("blackjack.game.sec") : "");
            }
            else
            {
                m_text2.text = sec.ToString() + " " + localizable("blackjack.game.sec");
            }
            
            aux = m_timeFull / 4;
            
            min = aux / 60;
            sec = aux % 60;
            if(min > 0)
            {
                m_text3.text = min.ToString() + " " + localizable("blackjack.game.min") + (sec>0 ? " " + sec.ToString() + " " + localizable("blackjack.game.sec") : "");
            }
            else
            {
                m_text3.text = sec.ToString() + " " + localizable("blackjack.game.sec");
            }
        }
        
        protected override void onRetire()
        {
            CancelInvoke();
            
            eventUnsign("/event/Blackjack/change/state", onChangeState);
            eventUnsign("/event/Blackjack/turn/offer/game", onTurnOfferGame);
            
            base.onRetire();
        }
        
        protected void onChangeState(LGEvent e)
        {
            setup();
            
            setValue(m_timeCurrent);
        }
        
        protected void onTurnOfferGame(LGEvent e)
        {
            int placeId = (int)e.m_data;
            VELDETOBlackjackPlace place = m_model.placeById(placeId) as VELDETOBlackjackPlace;
            
            // Set before setup because setup's game branch leaves m_timeCurrent alone; in the bet
            // state setup would replace it with m_timerSpin.
            m_timeCurrent = place.gameTime();
            
            setup();
            
            setValue(m_timeCurrent);
        }
        
        protected void setTime()
        {
            // In the finish state the strip stays at whatever setup and setValue last drew.
            if(m_model.m_state ==  VELDETOBlackjack.LGBlackjackState.LGBlackjackStateFinish)
            {
                return;
            }
            
            m_timeCurrent -= 0.2f;

            if(m_timeCurrent < 0)
            {
                m_timeCurrent = 0;
            }

            setValue(m_timeCurrent);
        }
        
        protected void setValue(float time)
        {
            // Share of the time used: with m_timeFull 20 and 15 s left, the ratio is 0.25, so the
            // strip is a quarter of the reference width. It is full when no time is left.
            float ratio = 1-(time / m_timeFull);
            
            if(ratio < 0)
                ratio = 0;
            
            if(ratio > 1)
                ratio = 1;
            
            if(ratio == 0)
            {
                for(int i=0; i<8; i++)
                {
                    setValueFromRatio(0);
                }
            }
            
            setValueFromRatio(ratio);
        }
        
        protected void setValueFromRatio(float ratio)
        {
            float width = (m_stripPlacer.rect.size.x * ratio);
            
            setWidth(m_strip, width);
        }
        
        /// <summary>
        /// Resizes by pinning offsetMin to zero and moving offsetMax by the size difference times
        /// (1 - pivot). For example, when offsetMin is already zero, growing from 0 to 100 with
        /// pivot x 0 adds 100 to offsetMax.x.
        /// </summary>
        protected void setSize(RectTransform trans, Vector2 newSize)
        {
            Vector2 oldSize = trans.rect.size;
            Vector2 deltaSize = newSize - oldSize;
            trans.offsetMin = new Vector2(0, 0);
            trans.offsetMax = trans.offsetMax + new Vector2(deltaSize.x * (1f - trans.pivot.x), deltaSize.y * (1f - trans.pivot.y));
        }
        
        protected void setWidth(RectTransform trans, float newSize)
        {
            setSize(trans, new Vector2(newSize, trans.rect.size.y));
        }
    }
}
