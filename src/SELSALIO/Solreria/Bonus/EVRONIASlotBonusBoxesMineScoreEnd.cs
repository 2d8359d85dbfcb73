/*
 * Passes a step win back to a mine-box bonus view: onScoreEnd hands m_winStep to the referenced
 * view, or logs a warning when no view is set.
 */
using System.Diagnostics;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using UnityEngine.Networking;

using UnityDebug = UnityEngine.Debug;

using SELSALIO;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Game.Slots;
using SELSALIO.Models;
using SELSALIO.Solreria.Slots;

namespace SELSALIO.Solreria.Bonus
{
    public class EVRONIASlotBonusBoxesMineScoreEnd : EVRONIAObject
    {
        [SerializeField]
        protected EVRONIASlotBonusBoxesMine m_bonus;

        /// <summary>
        /// Set by the mine view's onScriptCell to the win of the cell this helper belongs to.
        /// </summary>
        public int m_winStep;

        public void onScoreEnd()
        {
            if(m_bonus != null)
                m_bonus.onScoreEnd(m_winStep);
            else
                UnityDebug.LogWarning("m_bonus in EVRONIASlotBonusBoxesMineScoreEnd is null");
        }

    }
}
