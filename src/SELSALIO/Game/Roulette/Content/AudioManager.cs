/*
 * Plays the roulette table's one-shot sounds through the single AudioSource on this GameObject,
 * and keeps the sound on/off setting. Start publishes the instance through getInstance, so a
 * caller that reaches it earlier gets null. Every play method first cancels all pending invokes,
 * which stops a running fade from changing the newly started clip. The ball sounds run in
 * sequence: BallRolling starts the rolling clip, BallStopping fades it out and then swaps in the
 * stopping clip, and soundStop fades out whatever is playing.
 */
using SELSALIO.Common.File;

using UnityEngine;

namespace SELSALIO.Game.Roulette.Content
{
    public class AudioManager : MonoBehaviour
    {
        public bool m_isOn = true;
        
        /// <summary>
        /// Set by Start of the most recently started instance, and null until then.
        /// </summary>
        private static AudioManager m_instance = null;
        public AudioClip m_chip = null;
        public AudioClip m_collect = null;
        public AudioClip m_pressBut = null;
        public AudioClip m_win = null;
        public AudioClip m_ballRolling = null;
        public AudioClip m_ballStopping = null;
        public AudioSource m_audioSourceLoop = null;

        private AudioSource m_audioSource = null;
        void Start()
        {
            m_instance = this;
            m_audioSource = this.gameObject.GetComponent<AudioSource>();
        }

        /// <summary>
        /// Saves the choice as "1" or "0" under the file key roulette_sound_on. It mutes only the
        /// loop source, so a clip already playing on the one-shot source keeps playing.
        /// </summary>
        public void switchOn(bool s)
        {
            m_isOn = s;
            LGFileString f = new LGFileString();
            f.contentStringSet(m_isOn ? "1" : "0");
            f.save("roulette_sound_on");

            m_audioSourceLoop.mute = !s;
        }

        public void PlayChip()
        {
            if (m_chip == null)
                return;
            if (m_isOn == false)
                return;
            // CancelInvoke with no name stops every pending invoke on this component, so a fade
            // cannot keep lowering this clip. Volume is reset to full because a fade may have left
            // it low.
            this.CancelInvoke();
            m_audioSource.clip = m_chip;
            m_audioSource.volume = 1f;
            m_audioSource.Play();
        }

        public void PlayCollect()
        {
            if (m_collect == null)
                return;
            if (m_isOn == false)
                return;
            this.CancelInvoke();
            m_audioSource.clip = m_collect;
            m_audioSource.volume = 1f;
            m_audioSource.Play();
        }

        public void PlayPressButton()
        {
            if (m_pressBut == null)
                return;
            if (m_isOn == false)
                return;
            this.CancelInvoke();
            m_audioSource.clip = m_pressBut;
            m_audioSource.volume = 1f;
            m_audioSource.Play();
        }
        public void PlayWin()
        {
            if (m_win == null)
                return;
            if (m_isOn == false)
                return;
            this.CancelInvoke();
            m_audioSource.clip = m_win;
            m_audioSource.volume = 1f;
            m_audioSource.Play();
        }

        public static AudioManager getInstance()
        {
            return m_instance;
        }

        internal void BallRolling()
        {
            if (m_isOn == false)
                return;
            this.CancelInvoke();
            m_audioSource.clip = m_ballRolling;
            m_audioSource.volume = 0.8f;
            m_audioSource.Play();
        }
        internal void BallStopping(float time = 0)
        {
            if (m_isOn == false)
                return;
            Debug.LogWarning("BallStopping");
            m_audioSource.volume = 0.75f;
            
            this.InvokeRepeating("BallRollingDecrease", 0, 0.05f);
        }
        /// <summary>
        /// Each tick lowers the volume by 0.1. Starting from 0.75, it goes below 0.1 on the seventh
        /// tick, about 0.3 s in. The repeat is then cancelled and the stopping clip plays at 0.8.
        /// </summary>
        private void BallRollingDecrease()
        {
            m_audioSource.volume -= 0.1f;
            if(m_audioSource.volume < 0.1f)
            {
                this.CancelInvoke("BallRollingDecrease");
                Debug.LogWarning("BallRollingDecrease m_audioSource.volume=" + m_audioSource.volume);
                m_audioSource.clip = m_ballStopping;
                m_audioSource.volume = 0.8f;
                m_audioSource.Play();
            }
        }
        
        /// <summary>
        /// A timeDecrease of exactly 0 stops at once. Any other value starts soundStopping every
        /// 0.04 s, with that value setting the per-tick factor.
        /// </summary>
        public void soundStop(float timeDecrease = 0.9f)
        {
            Debug.LogWarning("soundStop");
            if(timeDecrease == 0f)
            {
                m_audioSource.Stop();
                return;
            }
            m_timeDecrease = timeDecrease;
            this.InvokeRepeating("soundStopping", 0, 0.04f);
        }
        private float m_timeDecrease = 0f;
        
        /// <summary>
        /// Each tick multiplies the volume by 0.95 + 0.1 × (timeDecrease − 1). The default 0.9
        /// gives 0.94, so full volume takes 31 ticks (about 1.2 s) to fall under 0.15. timeDecrease
        /// must stay below 1.5 for the factor to be under 1 and the fade to end.
        /// </summary>
        void soundStopping()
        {
            m_audioSource.volume *= (0.95f + 0.1f * (m_timeDecrease - 1f));
            if(m_audioSource.volume < 0.15f)
            {
                m_audioSource.Stop();
                this.CancelInvoke("soundStopping");
                Debug.LogWarning("soundStopping end");
            }
        }
    }
}
