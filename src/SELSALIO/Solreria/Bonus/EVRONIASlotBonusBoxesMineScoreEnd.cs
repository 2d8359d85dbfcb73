using System.Diagnostics;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using UnityEngine.Networking;

using UnityDebug = UnityEngine.Debug;

using SELSALIO;
using SELSALIO.Assets;
using SELSALIO.Audio;
using SELSALIO.Bundles;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Effects;
using SELSALIO.Game.Slots;
using SELSALIO.Media;
using SELSALIO.Models;
using SELSALIO.SceneManagement;
using SELSALIO.Solreria.Slots;

namespace SELSALIO.Solreria.Bonus
{
    /// <summary>
    /// Relays the end of a score animation, with the amount set by onScriptCell, to the bonus
    /// screen.
    /// </summary>
    public class EVRONIASlotBonusBoxesMineScoreEnd : EVRONIAObject
    {
        [SerializeField]
        protected EVRONIASlotBonusBoxesMine m_bonus;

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
