/*
 * Passes multyShow calls through to the freespin-and-multiplier bonus component set in the
 * inspector; test has an empty body.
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
    public class EVRONIASlotBonusConnector : MonoBehaviour
    {
        [SerializeField]
        protected EVRONIASlotBonusFreespinAndMulti m_bonusFreespinAndMulti;

        public void multyShow()
        {
            m_bonusFreespinAndMulti.multyShow();
        }
        public void test()
        {

        }
    }
}
