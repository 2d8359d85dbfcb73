/*
 * Keeps a set of toggles mutually exclusive: selectToggle records the chosen toggle and switches
 * every other listed toggle off, which raises their onValueChanged if they were on.
 */
using SELSALIO.Common.Events;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace SELSALIO.Game.Roulette.Common
{
    public class LGGameToggleGroup : MonoBehaviour
    {
        public UnityEngine.UI.Toggle[] m_toggles;
        public UnityEngine.UI.Toggle m_current;

        private void Awake()
        {
       
        }

        /// <summary>
        /// A toggle not in m_toggles still becomes m_current, and every listed toggle is turned
        /// off.
        /// </summary>
        public void selectToggle(UnityEngine.UI.Toggle toggle)
        {
            m_current = toggle;
            for (int i = 0; i < m_toggles.Length; i++)
            {
                if(m_toggles[i] != toggle)
                {
                    m_toggles[i].isOn = false;
                }            
            }
        }
    }
}
