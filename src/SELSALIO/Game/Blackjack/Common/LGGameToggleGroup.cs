/*
 * Keeps one chosen Toggle among m_toggles: selectToggle records the given toggle and switches
 * every other toggle in the array off, without changing the chosen one's own state.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SELSALIO.Game.Blackjack.Common
{
    public class LGGameToggleGroup : MonoBehaviour
    {
        public Toggle[] m_toggles;
        public Toggle m_current;

        private void Awake()
        {
        }

        public void selectToggle(Toggle toggle)
        {
            // A toggle that is not in the array still becomes m_current, and every toggle in the
            // array is switched off.
            m_current = toggle;
            for (int i = 0; i < m_toggles.Length; i++)
            {
                if (m_toggles[i] != toggle)
                {
                    m_toggles[i].isOn = false;
                }
            }
        }
    }
}
