/*
 * Animates the witch and potion bottle that report a bonus round result, and plays random idle
 * gestures. progressSet shows a fill level at once. progressAnim first plays a witch pose and
 * sounds, then after a delay sweeps the progress bar from begin to end. Update watches the
 * progress animator each frame and freezes it at the stored end, playing the final bottle clip
 * when that end is full. When no sweep is running, Update now and then fires a random idle
 * trigger.
 */
using UnityEngine;
using SELSALIO.Common;
using SELSALIO.Common.Events;

namespace SELSALIO.Solreria.Slots.Elixir {
    public class EVRONIASlotBonusWitch : EVRONIAObject
    {
        //----- DECLARE -----//
        [SerializeField] protected Animator m_animatorWitch;
        [SerializeField] protected Animator m_animatorProgress;
        [SerializeField] protected Animator m_animatorBubbles;
        [SerializeField] protected Animator m_animatorBottleFinal;

        [SerializeField] protected EVRONIASlotSounds m_sounds;

        //----- METHODS -----//
        protected override void onCreate() {
            base.onCreate();

            m_isAnimProgress = false;
            // Keeps the bar still until a progress call enables it; Update treats an enabled
            // animator as the sign that a sweep has started.
            m_animatorProgress.enabled = false;
        }

        protected bool m_isAnimProgress;
        private float m_animProgressBegin;
        private float m_animProgressEnd;
        
        void Awake()
        {
            m_isAnimProgress = false;    
        }

        public void progressSet(float norm) {
            Debug.LogWarning("progressSet norm=" + norm);

            m_isAnimProgress = false;
            // Starts 0.05 before the target so even a jump shows some movement, e.g. norm 0.6
            // plays from 0.55 and stops at 0.6.
            m_animProgressBegin = norm - 0.05f;
            m_animProgressEnd = norm;

            m_animatorProgress.Play("progress", 0, m_animProgressBegin);
            m_animatorProgress.enabled = true;
        }
        public void progressAnim(float begin, float end, float delay = 1.4f) {
            m_isAnimProgress = false;
            m_animProgressBegin = begin;
            m_animProgressEnd = end;
            
            if (m_sounds != null) m_sounds.stopBonusLoop();

            // The pose depends on the step. An end of 1 or more wins the level. A gain under 0.01,
            // such as 0.4 to 0.4, is a loss. Any other gain, such as 0.4 to 0.6, plays smile2.
            if (end >= 1f) {
                m_animatorWitch.Play("smile1", 0, 0f);

                if (m_sounds != null) m_sounds.playSpecial("witch_win_level");             
                if (m_sounds != null) m_sounds.playSpecial("bonus_win_level", 0.8f); 
            }
            else if (end-begin < 0.01f) {
                m_animatorWitch.Play("sad2", 0, 0f);

                if (m_sounds != null) m_sounds.playSpecial("witch_lose");                
                if (m_sounds != null) m_sounds.playSpecial("bonus_lose", 0.8f); 
            }
            else {
                m_animatorWitch.Play("smile2", 0, 0f);

                if (m_sounds != null) m_sounds.playSpecial("bonus_win_26", 0.8f); 
            }

            // The bar only starts moving when progressAfterDelay runs, so the pose and sounds come
            // first by the delay.
            Invoke("progressAfterDelay", delay);
        }
        protected void progressAfterDelay() {
            m_isAnimProgress = true;
            m_animatorProgress.Play("progress", 0, m_animProgressBegin);
            // A gain above 0.1, e.g. 0.4 to 0.6, plays the full bubbles; 0.4 to 0.45 plays the
            // small ones.
            if (m_animProgressEnd - m_animProgressBegin > 0.1f) {
                m_animatorBubbles.Play("bubbles", 0, 0f);
            }
            else {
                m_animatorBubbles.Play("bubbles_small", 0, 0f);
            }
            m_animatorProgress.enabled = true;            
        }
        void Update() {
            if (m_isAnimProgress) {
                AnimatorStateInfo info = m_animatorProgress.GetCurrentAnimatorStateInfo(0);
                // Disabling the animator holds the bar at the frame it reached, on or just past
                // the end.
                if (info.normalizedTime >= m_animProgressEnd) {
                    m_animatorProgress.StopPlayback();
                    m_animatorProgress.enabled = false;
                    m_isAnimProgress = false;
                    
                    if (m_animProgressEnd >= 1f) {
                        m_animatorBottleFinal.Play("begin", 0, 0f);
                    }
                }
                // Idle gestures wait while a sweep runs.
                return;
            }
            else {
                // Picks up an animator enabled by progressSet or progressAfterDelay, so tracking
                // starts next frame.
                if (m_animatorProgress.enabled) m_isAnimProgress = true;
            }

            // animations standom
            if (Random.Range(1, 10) != 1) return;

            // Clears every trigger first so an unconsumed one cannot fire after the new choice.
            m_animatorWitch.ResetTrigger("smile1");
            m_animatorWitch.ResetTrigger("smile2");
            m_animatorWitch.ResetTrigger("smile3");
            m_animatorWitch.ResetTrigger("smile21");
            m_animatorWitch.ResetTrigger("smile22");
            m_animatorWitch.ResetTrigger("standby1");
            m_animatorWitch.ResetTrigger("standby2");
            m_animatorWitch.ResetTrigger("standby3");

            // Gives 1 to 6, one value per branch.
            int rnd = Random.Range(1, 7);
            if (rnd == 1) {
                m_animatorWitch.SetTrigger("smile3");
            }
            else if (rnd == 2) {
                m_animatorWitch.SetTrigger("smile21");
            }
            else if (rnd == 3) {
                m_animatorWitch.SetTrigger("smile22");
            }
            else if (rnd == 4) {
                m_animatorWitch.SetTrigger("standby1");
            }
            else if (rnd == 5) {
                m_animatorWitch.SetTrigger("standby2");
            }
            else if (rnd == 6) {
                m_animatorWitch.SetTrigger("standby3");
            }

            AnimatorStateInfo state = m_animatorWitch.GetCurrentAnimatorStateInfo(0);
            // Once the current state runs 20 percent past its length, a standby1 to standby3 clip
            // is forced directly.
            if (state.normalizedTime > 1.2f) {
                m_animatorWitch.Play("standby" + Random.Range(1, 4));
            }

        }
    }
}
