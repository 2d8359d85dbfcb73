/*
 * Plays blackjack table sound effects through two AudioSources, one for immediate clips and one
 * for delayed clips, and can fade out the immediate one. Each named method forwards its clip to
 * playClip, which drops the call when the clip is unassigned or sound is switched off. switchOn
 * changes that flag and persists it. Awake stores the component in a static field so other code
 * reaches it through instance(). A fade started by soundStop runs as a repeating invoke, and any
 * later playClip cancels it.
 */
using UnityEngine;
using SELSALIO.Common.File;

namespace SELSALIO.Game.Blackjack.Common
{
    public class AudioManager : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake, so instance() returns null until a component has awoken, and the last one
        /// to awake wins.
        /// </summary>
        static AudioManager m_instance;
        public bool m_isOn = true;


        public AudioClip m_bet;
        public AudioClip m_clearBets;
        public AudioClip m_clearCards;
        public AudioClip m_placeCard;
        public AudioClip m_placeCards;
        public AudioClip m_stand;

        public AudioClip m_flyDealer;
        public AudioClip m_toggleBet;

        public AudioSource m_audioSource;
        public AudioSource m_audioSourceWithDelay;


        void Awake()
        {
            m_instance = this;
        }

        protected void playClip(AudioClip clip, float delay = 0.0f)
        {
            if (clip == null)
                return;

            if (!m_isOn)
                return;

            // Cancels any soundStopping fade still in progress before a new clip starts.
            CancelInvoke();

            if (delay > 0.0f)
            {
                m_audioSourceWithDelay.clip = clip;
                m_audioSourceWithDelay.volume = 1.0f;
                m_audioSourceWithDelay.PlayDelayed(delay);
            }
            else
            {
                m_audioSource.clip = clip;
                m_audioSource.volume = 1.0f;
                m_audioSource.Play();
            }
        }

        public void bet()
        {
            playClip(m_bet, 0.0f);
        }

        public void clearBets(float delay=0.0f)
        {
            playClip(m_clearBets, delay);
        }

        public void clearCards()
        {
            playClip(m_clearCards, 0.0f);
        }

        public void placeCard(float delay=0.0f)
        {
            playClip(m_placeCard, delay);
        }

        public void placeCards(float delay=0.0f)
        {
            playClip(m_placeCards, delay);
        }
        public void stand()
        {
            playClip(m_stand, 0.0f);
        }

        public void flyDealer(float delay=0.0f)
        {
            playClip(m_flyDealer, delay);
        }
      
        public void toggleBet()
        {
            playClip(m_toggleBet, 0.0f);
        }

        public void switchOn(bool s)
        {
            m_isOn = s;
            LGFileString f = new LGFileString();
            // The flag is written to storage on every call, even when it is unchanged.
            f.contentStringSet(m_isOn ? "1" : "0");
            f.save("blackjack_sound_on");
        }

        public static AudioManager instance()
        {
            return m_instance;
        }

        float m_timeDecrease;

        public void soundStop(float timeDecrease = 0.9f)
        {
            Debug.LogWarning("soundStop");
            if (timeDecrease == 0)
            {
                m_audioSource.Stop();
                return;
            }
            m_timeDecrease = timeDecrease;
            InvokeRepeating("soundStopping", 0.0f, 0.04f);
        }

        void soundStopping()
        {
            // Each 0.04 s tick multiplies volume by 0.95 + 0.1 × (timeDecrease − 1). The default
            // 0.9 gives 0.94, so volume falls from 1.0 to below 0.15 after 31 ticks, about 1.24 s.
            m_audioSource.volume = (m_audioSource.volume * (0.95f + (0.1f * (m_timeDecrease - 1.0f))));
            if (m_audioSource.volume < 0.15f)
            {
                m_audioSource.Stop();
                CancelInvoke("soundStopping");
                Debug.LogWarning("soundStopping end");
            }
        }
    }
}
