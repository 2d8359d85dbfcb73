/*
 * Holds a forceMobile debug flag on a static instance registered in Start; getInstance returns
 * null before then.
 */
using UnityEngine;

namespace SELSALIO.Game.Blackjack.Content
{
    public class DebugManager : MonoBehaviour
    {
        static DebugManager instance;

        public bool forceMobile = false;

        private void Start()
        {
            instance = this;
        }

        public static DebugManager getInstance()
        {
            return instance;
        }
    }
}
