/*
 * Forwards a parameterless fly() call to an EVRONIASlotScore, which flies with its default
 * one-second duration and no delay.
 */
using SELSALIO.Common;
using UnityEngine;

namespace SELSALIO.Game.Slots
{
    public class EVRONIASlotScoreEvent : MonoBehaviour
    {
        [SerializeField]
        protected EVRONIASlotScore m_score;

        public void fly()
        {
            m_score.fly();
        }

    }
}
