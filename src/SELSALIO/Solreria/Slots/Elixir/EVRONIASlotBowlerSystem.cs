/*
 * Animates two potion bars for the color select bonus: a green bar for colors gathered against
 * those still needed, and a red bar for a percent meter. Accumulator events store the counts along
 * with their previous values. On show or spin start, the bars jump straight to the current level.
 * Step calls split the gain from previous to new into two or three sweeps, each started by playing
 * a bar at its start point and enabling its animator. Update then notices the enabled animator,
 * snaps the bar to its target, disables the animator on arrival and plays a glow sized by the
 * target.
 */
using UnityEngine;
using SELSALIO.Common;
using SELSALIO.Common.Events;

namespace SELSALIO.Solreria.Slots.Elixir {
    public class EVRONIASlotBowlerSystem : EVRONIAObject {
        //----- DECLARE -----//
        public Animator m_animatorGreenProgress;
        public Animator m_animatorGreenUp;
        public Animator m_animatorGreenBubbles;
        public Animator m_animatorGreenBubblesIn;
        public Animator m_animatorGreenDrop;

        public Animator m_animatorRedProgress;
        public Animator m_animatorRedUp;
        public Animator m_animatorRedBubbles;
        public Animator m_animatorRedBubblesIn;
        public Animator m_animatorRedDrop;

        public Animator m_animatorBubbles;

        // green
        public float m_animGreenEnd;
        /// <summary>
        /// Set by Update on the frame after the animator is enabled, and cleared when the target is
        /// reached.
        /// </summary>
        protected bool m_isAnimProgressGreen;
        /// <summary>
        /// When true, reaching the target plays a glow whose size depends on the target.
        /// </summary>
        protected bool m_isAnimProgressGreenWithUp;

        // red loop
        public float m_animRedEnd;
        protected bool m_isAnimProgressRed;
        protected bool m_isAnimProgressRedWithUp;

        /// <summary>
        /// Index taken from the anim start event and used as the red drop clip name.
        /// </summary>
        protected int m_posAnim;

        //
        protected int m_colors;
        protected int m_done;
        protected int m_current;

        /// <summary>
        /// Values from before the latest accumulator event. The step methods animate from these to
        /// the current values, and -1 means no event has arrived yet.
        /// </summary>
        protected int m_currentPrev;
        protected float m_percentNorm;
        protected float m_percentNormPrev;

        protected LGWSlot m_slot;
        protected VELDETOSlotModel m_model;

        protected bool m_isSpin;

        //////////////////////////////////////////////////////
        //
        // METHODS
        //
        //////////////////////////////////////////////////////
        protected override void onCreate() {
            base.onCreate();

            // The context must be an LGWSlot, whose model supplies spin results and bonus state.
            m_slot = m_context as LGWSlot;
            m_model = m_slot.m_modelSlot;

            // green
            m_isAnimProgressGreen = false;
            m_animatorGreenProgress.enabled = false;
            
            // red
            m_isAnimProgressRed = false;
            m_animatorRedProgress.enabled = false;

            m_currentPrev = -1;
            m_percentNormPrev = -1;

            m_colors = 0;
            m_done = 0;
            m_current = 0;
            m_percentNorm = 0f;

            eventSign("/event/slot/anim/start", onAnimStart);

            eventSign("/event/slot/bonus/accum/show", onBonusAccumShow);
            eventSign("/event/slot/bonus/accum/update", onBonusAccumUpdate);

            eventSign("/event/slot/spin/Start", onSpinStart);
            eventSign("/event/slot/spin/Stop", onSpinStop);

            m_isSpin = false;
        }
        
        protected void onAnimStart(LGEvent e) {
            m_posAnim = (int)e.m_data;
        }

        protected override void onRetire() {
            eventUnsignAll();
        }

        protected void onSpinStart (LGEvent e) {
            m_isSpin = true;
            // Waits 0.25 seconds, then resets both bars to the stored levels.
            Invoke("progressOnSpinStart", 0.25f);
        }
        protected void onSpinStop (LGEvent e) {
            m_isSpin = false;
        }

        protected void progressOnSpinStart() {
            // Clears the glow flags so the jump to the current level ends without a glow.
            m_isAnimProgressGreenWithUp = false;
            m_isAnimProgressRedWithUp = false;

            m_animatorGreenProgress.enabled = true;
            m_animatorRedProgress.enabled = true;

            // Green fill is current over remaining colors, e.g. 2 of (7 - 3) gives 0.5; equal
            // colors and done gives an empty fill.
            int needColors = m_colors - m_done;
            m_animGreenEnd = needColors != 0 ? m_current / (float)needColors : 0f;
            m_animRedEnd = m_percentNorm;

            m_animatorGreenProgress.Play("progress", 0, m_animGreenEnd);
            m_animatorRedProgress.Play("progress", 0, m_animRedEnd);

            m_animatorGreenBubbles.Play("empty");
            m_animatorGreenBubblesIn.Play("empty");
            m_animatorRedBubbles.Play("empty");
            m_animatorRedBubblesIn.Play("empty");
        }

        protected void onBonusAccumShow(LGEvent e) {
            LGData data = e.m_data as LGData;

            // Only the color select bonus changes these bars.
            if (data.attrInt("id") != VELDETOSlotModel.BONUS_TYPE_COLOR_SELECT) return; 

            // Saved before overwriting so that later step calls can sweep from the old values to
            // the new ones.
            m_currentPrev = m_current;
            m_percentNormPrev = m_percentNorm;

            m_colors = data.attrInt("colors");
            m_done = data.attrInt("done");
            m_current = data.attrInt("current");
            // Percent arrives as a whole number, so 75 becomes 0.75.
            m_percentNorm = data.attrInt("percent") / 100f;

            m_isAnimProgressGreenWithUp = false;
            m_isAnimProgressRedWithUp = false;

            // Redraws at once, the same way progressOnSpinStart does, using the values just read.
            m_animatorGreenProgress.enabled = true;
            m_animatorRedProgress.enabled = true;

            int needColors = m_colors - m_done;
            m_animGreenEnd = needColors != 0 ? m_current / (float)needColors : 0f;
            m_animRedEnd = m_percentNorm;

            m_animatorGreenProgress.Play("progress", 0, m_animGreenEnd);
            m_animatorRedProgress.Play("progress", 0, m_animRedEnd);

            m_animatorGreenBubbles.Play("empty");
            m_animatorGreenBubblesIn.Play("empty");
            m_animatorRedBubbles.Play("empty");
            m_animatorRedBubblesIn.Play("empty");
        }

        protected void onBonusAccumUpdate(LGEvent e) {
            LGData data = e.m_data as LGData;

            // Stores the new counts without redrawing; the step methods animate the change.
            if (data.attrInt("id") != 26) return; 

            m_currentPrev = m_current;
            m_percentNormPrev = m_percentNorm;

            m_colors = data.attrInt("colors");
            m_done = data.attrInt("done");
            m_current = data.attrInt("current");
            m_percentNorm = data.attrInt("percent") / 100f;
        }


        public void bubbles() {
            m_animatorBubbles.Play("bubbles", 0);
        }

        public void progressGreenStep(int step) {
            m_slot.m_sounds.playSpecial("drop_green", step);

            // The gain is measured against the colors not yet done.
            int needBubbles = m_colors - m_done;
            // A current count below the previous one means the count restarted, so the sweep
            // starts from empty.
            if (m_current < m_currentPrev) {
                m_currentPrev = 0;
            }

            if (m_current == 0) {
                progressGreen(0f, 0f, true);
            }
            else { 
                // Example: previous 1, current 4 and six colors remaining give 0.167 and 0.667, in
                // thirds of 0.167. Steps 1 to 3 sweep 0.167 to 0.333, 0.333 to 0.5 and 0.5 to
                // 0.667, and only the last one glows.
                float norm1 = m_currentPrev / (float)needBubbles;
                float norm2 = m_current / (float)needBubbles;

                float normStep_12 = (norm2 - norm1) / 3f;

                if (step == 0) { // begin
                    // Step 0 also reaches the final else below, and that later call wins, so the
                    // bar sweeps from norm1 to norm2 with a glow.
                    progressGreen(norm2, norm2, true);
                }

                if (step == 1) {
                    progressGreen(norm1, norm1 + normStep_12);
                }
                else if (step == 2) {
                    progressGreen(norm1 + normStep_12, norm1 + 2 * normStep_12);
                }
                else if (step == 3) {
                    progressGreen(norm1 + 2 * normStep_12, norm2, true);
                }
                else {
                    progressGreen(norm1, norm2, true);
                }
            }
        }

        /// <summary>
        /// Jumps straight to end with no sweep.
        /// </summary>
        public void progressGreen(float end, bool isUp = true) {
            progressGreen(end, end, isUp);
        }        
        public void progressGreen(float begin, float end, bool isUp = false) {
            m_isAnimProgressGreenWithUp = isUp;

            m_animGreenEnd = end;
            // Playing at begin sets the start point; enabling the animator below lets Update run
            // the bar up to m_animGreenEnd.
            m_animatorGreenProgress.Play("progress", 0, begin);

            m_animatorGreenBubbles.Play("bubbles");
            // Inner bubbles appear only above half full.
            if (end > 0.5f) {
                m_animatorGreenBubblesIn.Play("bubbles");
            }    
            
            m_animatorGreenProgress.enabled = true;
        }

        public void greenGlowEnd() {
            m_animatorGreenBubbles.Play("empty");
            m_animatorGreenBubblesIn.Play("empty");

            // Checks run in order. A full bar in bonus state 0 with no spin running plays the big
            // boil. A full bar with a new color gained plays normal bubbles. Otherwise, a full red
            // meter with no color gained plays small green bubbles.
            if (m_animGreenEnd >= 1f && m_model.isStateScriptBonus(0) && !m_isSpin) {
                m_animatorBubbles.Play("bubbles_big", 0, 0f);
            }
            else if (m_animGreenEnd >= 1f && (m_current > m_currentPrev)) { 
                m_animatorBubbles.Play("bubbles_norm_green", 0, 0f);
            }
            else if (m_percentNorm >= 1f && m_current == m_currentPrev) {
                m_animatorBubbles.Play("bubbles_small_green", 0, 0f);
            }
        }

        public void greenDropStart(int reel) {
            VELDETOSlotSpinResult result = m_model.result();
            VELDETOSlotSpinResultComb resultComb = null;
            // Takes the first combination whose model entry accumulates "current".
            for (int i = 0; i < result.combinationCount(); i++) {
                VELDETOSlotSpinResultComb comb = result.combination(i);
                if (m_model.comb(comb.id()).accum() == "current") {
                    resultComb = comb;
                    break;
                }
            } 
            // Reel numbers start at 1, so reel 1 reads cell 0, and the cell value names the drop
            // clip.
            int cell = resultComb.cell(reel - 1);
            m_animatorGreenDrop.Play(cell.ToString());
        }

        public void progressRedStep(int step) {
            m_slot.m_sounds.playSpecial("drop_red", step);

            float percentPrev = m_percentNormPrev;
            // A previous value above the current one means the meter wrapped, so the sweep starts
            // from 0.
            if (m_percentNormPrev > m_percentNorm) {
                percentPrev = 0;
            }

            // Example: previous 0.2 and current 0.8 give thirds of 0.2 and halves of 0.3. With
            // three combinations, steps 1 to 3 sweep 0.2 to 0.4, 0.4 to 0.6 and 0.6 to 0.8.
            float normStep_123 = (m_percentNorm - percentPrev) / 3f;
            float normStep_12 = (m_percentNorm - percentPrev) / 2f;

            // The number of result combinations feeding the percent meter sets how many parts the
            // gain is split into.
            int countComb = m_model.accumResultCombCount("percent");

            Debug.LogWarning("progressRedStep step=" + step + " countComb=" + countComb);

            if (step == 0) { // begin
                progressRed(percentPrev, m_percentNorm, true);
            }
            else if (countComb == 3) {
                if (step == 1) {
                    progressRed(percentPrev, percentPrev + normStep_123);
                }
                else if (step == 2) {
                    progressRed(percentPrev + normStep_123, percentPrev + 2 * normStep_123);
                }
                else if (step == 3) {
                    progressRed(percentPrev + 2 * normStep_123, m_percentNorm, true);
                }
                else {
                    progressRed( m_percentNorm, true);
                }
            }
            else if (countComb == 2) {
                if (step == 1) {
                    progressRed(percentPrev, percentPrev + normStep_12);
                } 
                else if (step == 2 && m_model.isAccumResultCombFirst("percent")) {
                    progressRed(percentPrev + normStep_12, m_percentNorm, true);
                }
                else if (step == 2) {
                    progressRed(percentPrev, percentPrev + normStep_12);
                }
                else if (step == 3) {
                    progressRed(percentPrev + normStep_12, m_percentNorm, true);
                }
                else {
                    progressRed( m_percentNorm, true);
                }
            }
            else if (countComb == 1) {
                progressRed(percentPrev, m_percentNorm, true);
            }
            else {
                progressRed(percentPrev, m_percentNorm, true);
            }
        }
        
        protected void progressRed(float end, bool isUp = true) {
            progressRed(end, end, true);
        }
        protected void progressRed(float begin, float end, bool isUp = false) {
            Debug.LogWarning("progressRed isUp=" + isUp);
                        
            m_isAnimProgressRedWithUp = isUp;

            m_animRedEnd = end;
            m_animatorRedProgress.Play("progress", 0, begin);

            m_animatorRedBubbles.Play("bubbles");
            if (end > 0.5f) {
                 m_animatorRedBubblesIn.Play("bubbles");
            }    
            m_animatorRedProgress.enabled = true;
        }

        public void redDropStart() {
            m_animatorRedDrop.Play(m_posAnim.ToString(), 0, 0f);
        }

        public void redGlowEnd() {
            m_animatorRedBubbles.Play("empty");
            m_animatorRedBubblesIn.Play("empty");

            // Works like greenGlowEnd for the red meter. A full meter in bonus state 0 with no
            // spin plays the big boil. If this update filled it, normal bubbles play; if it was
            // already full, small red bubbles play.
            if (m_percentNorm >= 1f && m_model.isStateScriptBonus(0) && !m_isSpin) {
                m_animatorBubbles.Play("bubbles_big", 0, 0f);
            }
            else if (m_percentNorm >= 1f && m_percentNormPrev < 1f) { 
                m_animatorBubbles.Play("bubbles_norm_red", 0, 0f);
            }
            else if (m_percentNorm >= 1f) {
                m_animatorBubbles.Play("bubbles_small_red", 0, 0f);
            }
        }

        public void Update() {
            if (m_isAnimProgressGreen) {
                AnimatorStateInfo info = m_animatorGreenProgress.GetCurrentAnimatorStateInfo(0);

                // Within 0.03 of the target, the bar is replayed at the target itself so it lands
                // there exactly.
                if (info.normalizedTime >= m_animGreenEnd - 0.03f) {
                    m_animatorGreenProgress.Play("progress", 0, m_animGreenEnd);
                }

                // Disabling the animator holds the bar at the target until the next Play.
                if (info.normalizedTime >= m_animGreenEnd) {
                    m_animatorGreenProgress.StopPlayback();
                    m_animatorGreenProgress.enabled = false;
                    m_isAnimProgressGreen = false;
                    
                    if (m_isAnimProgressGreenWithUp) {
                        // Glow size by target: below 0.4 small, 0.4 to 0.7 normal, above 0.7 big.
                        if (m_animGreenEnd < 0.4f) {
                            m_animatorGreenUp.Play("glow_small", 0, 0f);
                        }
                        else if (m_animGreenEnd <= 0.7f) {
                            m_animatorGreenUp.Play("glow_norm", 0, 0f);
                        }
                        else {
                            m_animatorGreenUp.Play("glow_big", 0, 0f);    
                        }
                    }
                    
                }
            }
            else {
                // Every progress call enables the animator, and tracking begins from the next
                // frame.
                if (m_animatorGreenProgress.enabled) m_isAnimProgressGreen = true;    
            }

            // The red bar follows the same snap, stop and glow rules as the green bar.
            if (m_isAnimProgressRed) {
                AnimatorStateInfo infoRed = m_animatorRedProgress.GetCurrentAnimatorStateInfo(0);

                if (infoRed.normalizedTime >= m_animRedEnd - 0.03f) {
                    m_animatorRedProgress.Play("progress", 0, m_animRedEnd);
                }

                if (infoRed.normalizedTime >= m_animRedEnd ) {
                    m_animatorRedProgress.StopPlayback();
                    m_animatorRedProgress.enabled = false;
                    m_isAnimProgressRed = false;
                    
                    if (m_isAnimProgressRedWithUp) {
                        if (m_animRedEnd < 0.4f) {
                            m_animatorRedUp.Play("glow_small", 0, 0f);
                        }
                        else if (m_animRedEnd <= 0.7f) {
                            m_animatorRedUp.Play("glow_norm", 0, 0f);
                        }
                        else {
                            m_animatorRedUp.Play("glow_big", 0, 0f);    
                        }
                    }
                }
            }
            else {
                if (m_animatorRedProgress.enabled) m_isAnimProgressRed = true;    
            }
        }

    }  
}
