/*
 * Holds the chip prefabs and the parent transforms that the chip and chip stack factories use, and
 * exposes the most recently awakened instance through current. It must be awake before any chip or
 * stack is created.
 */
using UnityEngine;
using UnityEngine.UI;

using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Game.Poker;

namespace SELSALIO.Game.Poker
{
    public class EVRONIAPokerChipStorage : EVRONIAObject
    {
        public EVRONIAObject         PokerChipPrefab;

        public EVRONIAObject         PokerChipStackPrefab;
        public EVRONIAObject         PokerChipStackPlacePrefab;

        public Text              m_pot;

        public Transform         m_field;
        public Transform         m_fieldChips;

        private static EVRONIAPokerChipStorage m_current;
        public static EVRONIAPokerChipStorage current {
            get {
                return m_current;
            }
        }

        protected override void onAwake()
        {
            base.onAwake();
            m_current = this;
        }
    }
}
