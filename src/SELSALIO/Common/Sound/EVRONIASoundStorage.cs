/*
 * Unity component that serves audio clips by name: Awake indexes the serialized clip array by each
 * clip's name and preloads the clips' audio data, and getAudioClip looks clips up in that index.
 * unloadAudioData releases the data again for every non-null clip in the array.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SELSALIO.Common.Sound
{
    public class EVRONIAYahtzeeSoundStorage : EVRONIASoundStorage
    {
    }

    public class EVRONIASoundStorage : MonoBehaviour, ISoundStorage
    {
        [SerializeField]
        protected AudioClip[] m_audioClips;

        protected Dictionary<string, AudioClip> m_audioDictionary;

        private void Awake()
        {
            m_audioDictionary = new Dictionary<string, AudioClip>();
            for (int i = 0; i < m_audioClips.Length; i++)
            {
                if (m_audioClips[i] != null)
                {
                    // Dictionary.Add throws on a repeated key, so clip names in the array must be
                    // unique.
                    m_audioDictionary.Add(m_audioClips[i].name, m_audioClips[i]);
                }
            }

            loadAudioData();
        }

        /// <summary>
        /// Valid only after Awake has built the index; an unknown name gives null.
        /// </summary>
        public AudioClip getAudioClip(string name)
        {
            if (m_audioDictionary.ContainsKey(name))
            {
                return m_audioDictionary[name];
            }

            return null;
        }

        public void loadAudioData()
        {
            for (int i = 0; i < m_audioClips.Length; i++)
            {
                if (m_audioClips[i] != null)
                {
                    m_audioClips[i].LoadAudioData();
                }
            }
        }

        public void unloadAudioData()
        {
            for (int i = 0; i < m_audioClips.Length; i++)
            {
                if (m_audioClips[i] != null)
                {
                    m_audioClips[i].UnloadAudioData();
                }
            }
        }
    }
}
