/*
 * Keeps a static reference to the DebugManager whose Start ran last (null before any), plus a
 * public forceMobile flag.
 */
using UnityEngine;

namespace SELSALIO.Game.Roulette.Content
{
    public class DebugManager : MonoBehaviour
    {
        private static DebugManager instance;
        public bool forceMobile;

        void Start()
        {
            instance = this;
        }

        public static DebugManager getInstance()
        {
            return instance;
        }
    }
}
