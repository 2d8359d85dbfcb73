/*
 * Displays one jackpot counter, lite or mega according to m_type, and animates it toward the
 * model's value. onCreate takes the model from m_context, subscribes to its type's change event
 * and to the stop and continue events, and shows the current value. On each increase, onJackpot
 * measures the time since the previous increase. It then starts a coroutine that steps
 * m_jackpotCurrent up to m_jackpotNext over that time, and another that blinks the outline more
 * often for larger increases. A decrease snaps straight to the model value and blinks the outline
 * when the drop is 10000 or more.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Common.Events;
using SELSALIO.Game.Slots;

namespace SELSALIO.Solreria.Slots
{
    public class EVRONIASlotJackpotField : EVRONIAObject
    {
        [Header("mega or lite")]
        [SerializeField] protected string m_type;

        [SerializeField] protected Text m_text;

        [SerializeField] protected Outline m_outline;

        protected VELDETOSlotModel m_model;
        /// <summary>
        /// The value currently displayed while counting, which advances toward m_jackpotNext.
        /// </summary>
        protected long m_jackpotCurrent;
        /// <summary>
        /// The target value, read from the model on each increase.
        /// </summary>
        protected long m_jackpotNext;
        /// <summary>
        /// Real time of the last accepted increase. The next count is spread over the gap since
        /// then.
        /// </summary>
        protected float m_time;
        /// <summary>
        /// Set by the stop event and cleared by the continue event; while it is set, change events
        /// are ignored and the display freezes.
        /// </summary>
        protected bool m_isStop;

        void Awake()
        {
            m_text.text = "";
        }

        protected override void onCreate()
        {
            // A context that is not a VELDETOSlotModel leaves m_model null.
            m_model = m_context as VELDETOSlotModel;
            if( m_type == "mega") eventSign(  "/event/slot/jackpot/mega/change", onJackpot);
            if( m_type == "lite") eventSign(  "/event/slot/jackpot/lite/change", onJackpot);
            eventSign("/event/slot/jackpot/change/stop", onJackpotChangeStop);
            eventSign("/event/slot/jackpot/change/continue", onJackpotChangeContinue);

            m_isStop = false;
            setJackpot();
            // Starting the clock here makes the first increase count over the time since creation.
            m_time = Time.realtimeSinceStartup;
        }

        protected override void onRetire()
        {
            eventUnsignAll();
            base.onRetire();
        }

        /// <summary>
        /// Snaps both counters and the text to the model's value for this type and turns the
        /// outline off. Every animation path falls back on this to resync.
        /// </summary>
        protected void setJackpot()
        {
            if( m_type == "lite")
            {
                m_text.text = VELDETOSlotUtil.points(m_model.jackpotLite(), false);
                m_jackpotCurrent = m_model.jackpotLite();
                m_jackpotNext    = m_jackpotCurrent;
            }

            if( m_type == "mega")
            {
                m_text.text = VELDETOSlotUtil.points(m_model.jackpotMega(), false);
                m_jackpotCurrent = m_model.jackpotMega();
                m_jackpotNext    = m_jackpotCurrent;
            }
            m_outline.enabled = false;
        }

        /// <summary>
        /// Writes only the text and leaves the counters to the caller.
        /// </summary>
        protected void setNextJackpot(long value)
        {
            if( m_type == "lite") m_text.text = VELDETOSlotUtil.points(value, false);
            if( m_type == "mega") m_text.text = VELDETOSlotUtil.points(value, false);
        }


        protected void onJackpotChangeStop(LGEvent e)
        {
            m_isStop = true;
        }

        protected void onJackpotChangeContinue(LGEvent e)
        {
            m_isStop = false;
        }

        protected void onJackpot(LGEvent e)
        {
            // Coroutines cannot start on an inactive object, so changes arriving while it is
            // hidden are skipped. The next increase still counts from the displayed value up to
            // the model's value.
            if( !gameObject.activeInHierarchy ) return;
            if( m_isStop ) return;

            // The event data must be a boxed long holding the signed change; unboxing any other
            // type throws.
            long change = (long)e.m_data;
            if ( change < 0 )
            {
                setJackpot();
                // Example: a drop of -15000 resyncs and blinks the outline, while -500 only
                // resyncs the number.
                if(change <= -10000) StartCoroutine(minusOutline());
                return;
            }

            // Example: increases arriving at 12.0 s and 15.5 s give timeNext 3.5 s, so the count
            // runs over 3.5 s.
            float timeNext = Time.realtimeSinceStartup - m_time;
            m_time = Time.realtimeSinceStartup;

            if( m_type == "lite") 
            {
                // The text is redrawn from the displayed value rather than the model, so counting
                // resumes from where the number stands.
                m_text.text = VELDETOSlotUtil.points(m_jackpotCurrent, false);
                m_jackpotNext    = m_model.jackpotLite();
            }

            if( m_type == "mega") 
            {
                m_text.text = VELDETOSlotUtil.points(m_jackpotCurrent, false);
                m_jackpotNext    = m_model.jackpotMega();
            }
            
            // Example: 1000 displayed with the model at 1060 gives changeNext 60.
            long changeNext  = m_jackpotNext - m_jackpotCurrent;
            StopCoroutine("changeJackpot");
            StopCoroutine("changeOutline");
            StopCoroutine("minusOutline");
            StartCoroutine(changeJackpot(  changeNext, timeNext ));
            StartCoroutine(changeOutline(  changeNext, timeNext ));
        }

        /// <summary>
        /// Toggles on, off, on, off at 0.4 s steps of scaled time, ending with the outline off.
        /// </summary>
        protected IEnumerator minusOutline()
        {
            for( int i = 0; i < 4; i++)
            {
                m_outline.enabled = (i % 2 == 0);
                yield return new WaitForSeconds(0.4f);
            }
        }

        /// <summary>
        /// Blinks more for bigger increases. Below 24 there is no blink, and below 50 there is one
        /// on/off pair at 0.3 s. At 400 and above there are 20 toggles at 0.15 s. Every branch uses
        /// an even count, so the outline ends off.
        /// </summary>
        protected IEnumerator changeOutline( long change, float time = 5f )
        {
            long count = 1;
            if( change < 24)
            {
                yield return null;
            }else if( change < 50)
            {
                count = 2;
                for( int i = 0; i < count; i++)
                {
                    m_outline.enabled = (i % 2 == 0);
                    yield return new WaitForSeconds(0.3f);
                }
            }
            else if( change < 100)
            {
                count = 4;
                for( int i = 0; i < count; i++)
                {
                    m_outline.enabled = (i % 2 == 0);
                    yield return new WaitForSeconds(0.3f);
                }
            }
            else if( change < 200)
            {
                count = 6;
                for( int i = 0; i < count; i++)
                {
                    m_outline.enabled = (i % 2 == 0);
                    yield return new WaitForSeconds(0.25f);
                }
            }
            else if( change < 300)
            {
                count = 8;
                for( int i = 0; i < count; i++)
                {
                    m_outline.enabled = (i % 2 == 0);
                    yield return new WaitForSeconds(0.2f);
                }
            } 
            else if( change < 400)
            {
                count = 10;
                for( int i = 0; i < count; i++)
                {
                    m_outline.enabled = (i % 2 == 0);
                    yield return new WaitForSeconds(0.18f);
                }
            }else
            {
                count = 20;
                for( int i = 0; i < count; i++)
                {
                    m_outline.enabled = (i % 2 == 0);
                    yield return new WaitForSeconds(0.15f);
                }
            } 
        }

        protected IEnumerator changeJackpot(long change, float time = 5f )
        {
            // A zero or negative change resyncs to the model first and still enters the first
            // branch, where a count of zero or less skips the loop.
            if( change <= 0) setJackpot();

            long count = 1;
            // Intervals under one second are raised to one second, so quick successive changes
            // still animate visibly.
            if( time < 1f) time = 1f;

            // Up to 25, the value rises by one per step, with each wait cut by up to 30% at
            // random. For example, a change of 10 over 5 s waits 0.35 to 0.5 s per step.
            if( change <= 25 )  // +
            {
                count = change;
                for( int i = 0; i < count; i++)
                {
                    m_jackpotCurrent++;
                    // Reaching the target snaps to the model's value through setJackpot and yields
                    // one frame before the loop goes on.
                    if( m_jackpotCurrent >= m_jackpotNext ) 
                    {
                        setJackpot(); yield return null;
                    }

                    setNextJackpot( m_jackpotCurrent );
                    yield return new WaitForSeconds(time / count - Random.Range(0f, 0.3f * time / count ));
                }
            }
            else if( change < 100) 
            {
                // Steps of 2, so a change of 60 gives 30 steps of time/30 each.
                count = change / 2;
                for( int i = 0; i < count; i++)
                {
                    m_jackpotCurrent += 2;
                    if( m_jackpotCurrent >= m_jackpotNext ) { setJackpot(); yield return null; }
                    setNextJackpot( m_jackpotCurrent );
                    yield return new WaitForSeconds(time / count);
                }
            }
            else if( change < 500 )
            {
                // Steps of 5, so a change of 250 gives 50 steps.
                count = change / 5;
                for( int i = 0; i < count; i++)
                {
                    m_jackpotCurrent += 5;
                    if( m_jackpotCurrent >= m_jackpotNext ) { setJackpot(); yield return null; }
                    setNextJackpot( m_jackpotCurrent );
                    yield return new WaitForSeconds(time / count);
                }
            } 
            else if( change < 1000 )
            {
                // Steps of 10 with one extra step, so a change of 750 gives 76 steps, and the 75th
                // reaches the target check.
                count = change / 10 + 1;
                for( int i = 0; i < count; i++)
                {
                    m_jackpotCurrent += 10;
                    if( m_jackpotCurrent >= m_jackpotNext ) { setJackpot(); yield return null; }
                    setNextJackpot( m_jackpotCurrent );
                    yield return new WaitForSeconds(time / count);
                }
            } 
            else
            {
                // Fifty growing steps of 20+i add 2225 in total. The branch then always ends with
                // setJackpot, so the display matches the model even when the change exceeds 2225.
                count = 50;
                for( int i = 0; i < count; i++)
                {
                    m_jackpotCurrent += 20 + i;
                    if( m_jackpotCurrent >= m_jackpotNext ) { setJackpot(); yield return null; }
                    setNextJackpot( m_jackpotCurrent );
                    yield return new WaitForSeconds(time / count);
                }

                setJackpot();
            }
        }

    } // EVRONIASlotJackpotField
}
