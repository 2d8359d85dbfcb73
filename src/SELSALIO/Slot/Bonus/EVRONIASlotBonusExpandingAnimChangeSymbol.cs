/*
 * Relays SymbolShow and symbolResize to the expanding-symbol bonus set in the inspector, so
 * components on this object can start those steps.
 */
using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Game.Slots;
using SELSALIO.Slot.Slots;
using SELSALIO.Slot.Bonus;
using SELSALIO.Common.Events;
using SELSALIO.Common;

namespace SELSALIO.Slot.Bonus
{
    public class EVRONIASlotBonusExpandingAnimChangeSymbol : MonoBehaviour
    {
        [SerializeField]
        protected EVRONIASlotBonusExpandingAnim m_bonus;

        public void SymbolShow()
        {
            m_bonus.symbolShow();
        }
        public void symbolResize()
        {
            m_bonus.symbolResize();
        }
    }
}
