/*
 * Draws the betting countdown bar and its labels for the full, half and quarter betting time.
 * onCreate reads m_timeBet, in seconds, from the roulette convention, writes the labels, and
 * clones the bar invisibly to measure its full width. It then starts a one-second tick, while
 * state-change and spin-timer events reset the count from the model's m_timerSpin. Each tick or
 * event turns the remaining time into an elapsed ratio and sets the bar's width to that share of
 * full width. On one-play tables the timer is hidden and starts nothing.
 */
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Game.Roulette.Convention;

using UnityEngine;
using UnityEngine.UI;

namespace SELSALIO.Game.Roulette
{
    public class EVRONIARouletteTimer : EVRONIAObject
    {
        [SerializeField]
        protected RectTransform m_timer;

        /// <summary>
        /// Hidden clone of m_timer made in onCreate; its width serves as the bar's full length.
        /// </summary>
        protected RectTransform m_timerPlacer;
        
        [SerializeField]
        protected Text m_text1;
        
        [SerializeField]
        protected Text m_text2;
        
        [SerializeField]
        protected Text m_text3;

        protected float m_count;
        protected VELDETORoulette m_model;
        protected int m_timeBet;
        protected int m_timeCurrent;

        protected void Awake()
        {
            m_text1.text = "";
            m_text2.text = "";
            m_text3.text = "";
        }
        
        protected override void onCreate()
        {
            base.onCreate();
            m_model = m_context as VELDETORoulette;
            var convention = m_model.m_convention as VELDETORouletteConvention;
            if(convention.m_onePlay == 1)
            {
                this.hide();
                return;
            }
            
            m_timeBet = convention.m_timeBet;
            // Splits seconds into minutes and seconds: 90 shows 1 minute 30 seconds, and an exact
            // minute such as 60 leaves out the seconds part.
            int min = m_timeBet / 60;
            int sec = m_timeBet % 60;
            if (min > 0)
                m_text1.text = min.ToString() + " " + this.localizable("roulette.game.min") + (sec > 0 ? " " + sec.ToString() + " " + this.localizable("roulette.game.sec") : "");
            else
                m_text1.text = sec.ToString() + " " + this.localizable("roulette.game.sec");

            // Half and quarter use integer division, so for 90 they are 45 and 22 seconds.
            int time = m_timeBet / 2;
            min = time / 60;
            sec = time % 60;
            if (min > 0)
                m_text2.text = min.ToString() + " " + this.localizable("roulette.game.min") + (sec > 0 ? " " + sec.ToString() + " " + this.localizable("roulette.game.sec") : "");
            else
                m_text2.text = sec.ToString() + " " + this.localizable("roulette.game.sec");

            time = m_timeBet / 4;
            min = time / 60;
            sec = time % 60;
            if (min > 0)
                m_text3.text = min.ToString() + " " + this.localizable("roulette.game.min") + (sec > 0 ? " " + sec.ToString() + " " + this.localizable("roulette.game.sec") : "");
            else
                m_text3.text = sec.ToString() + " " + this.localizable("roulette.game.sec");


            // The clone is made before m_timer is first resized, so it keeps the bar's full size;
            // its image is disabled so that only the real bar shows.
            var t = GameObject.Instantiate(m_timer.gameObject, m_timer.parent);
            m_timerPlacer = t.transform as RectTransform;
            m_timerPlacer.GetComponent<Image>().enabled = false;
            
            m_timeCurrent = m_timeBet;
            // The guard stops a second onCreate from adding another repeating tick. The repeat
            // interval uses Time.timeScale as it is at this moment.
            if (!IsInvoking())
                InvokeRepeating("setTime", 1.0f, 1.0f * Time.timeScale);
            
            eventSign("/event/roulette/change/state", onUpdateTimer);
            eventSign("/event/roulette/update/timer/spin", onUpdateTimer);
        }

        protected override void onRetire()
        {
            this.CancelInvoke();
            
            eventUnsign("/event/roulette/change/state", onUpdateTimer);
            eventUnsign("/event/roulette/update/timer/spin", onUpdateTimer);

            base.onRetire();
        }

        /// <summary>
        /// Takes the model's spin time, so the bar follows the model's count rather than only the
        /// local tick.
        /// </summary>
        protected void onUpdateTimer(LGEvent e)
        {
            m_timeCurrent = m_model.m_timerSpin;
            setValue(m_timeCurrent);
        }

        protected void setTime()
        {
            // Counts down once per tick and stays at 0.
            m_timeCurrent--;
            if (m_timeCurrent < 0)
            {
                m_timeCurrent = 0;
            }
            setValue(m_timeCurrent);
        }

        protected void setValue(float time)
        {
            // Elapsed share, clamped to 0..1; with m_timeBet 60 and 45 seconds left, the ratio is
            // 0.25.
            float ratio = 1 - (time / m_timeBet);

            if (ratio < 0) ratio = 0;
            if (ratio > 1) ratio = 1;

            setValueFromRatio(ratio);
        }

        protected void setValueFromRatio(float ratio)
        {
            // Full width is the clone's width plus 4: a 200 px clone gives 204 px, so at ratio 1
            // the bar is 4 px wider than the clone.
            float width = m_timerPlacer.rect.size.x + 4;
            setWidth(m_timer, width * ratio);
        }

        protected void setSize(RectTransform trans, Vector2 newSize)
        {
            Vector2 oldSize = trans.rect.size;
            Vector2 deltaSize = newSize - oldSize;
            // offsetMin is reset to zero, pinning the left and bottom edges to the anchors. Only
            // offsetMax moves, by the delta scaled by (1 − pivot), so with pivot x 0 the bar grows
            // rightward from a fixed left edge by the full delta.
            trans.offsetMin = new Vector2(0, 0);
            trans.offsetMax = trans.offsetMax + new Vector2(deltaSize.x * (1f - trans.pivot.x), deltaSize.y * (1f - trans.pivot.y));
        }
        protected void setWidth(RectTransform trans, float newSize)
        {
            setSize(trans, new Vector2(newSize, trans.rect.size.y));
        }
    }
}
