/*
 * Exposes scene-assigned chip prefabs, hand anchor transforms, the dealer hand anchor and a modal
 * message object through static properties backed by the last instance whose Awake ran.
 */
using UnityEngine;
using SELSALIO.Common.Events;

namespace SELSALIO.Game.Blackjack
{
    public class EVRONIABlackjackPrefabs : EVRONIAObject
    {
        /// <summary>
        /// Set in Awake and never cleared; every static getter reads through it, so calling one
        /// before any Awake has run throws a NullReferenceException.
        /// </summary>
        protected static EVRONIABlackjackPrefabs m_this                 = null;
        
        public GameObject[] m_chipPrefabs                           = null;
        public GameObject[] m_chipOtherPrefabs                      = null;
        public RectTransform[] m_hands                              = null;
        public RectTransform[] m_handsSplit                         = null;
        public RectTransform m_handDealer                           = null;
        public EVRONIAObject m_modalMessage                             = null;
        
        public static EVRONIABlackjackPrefabs self                      { get { return m_this; } }
        public static GameObject[] chipPrefabs                      { get { return m_this.m_chipPrefabs; } }
        public static GameObject[] chipOtherPrefabs                 { get { return m_this.m_chipOtherPrefabs; } }
        public static RectTransform[] hands                         { get { return m_this.m_hands; } }
        public static RectTransform[] handsSplit                    { get { return m_this.m_handsSplit; } }
        public static RectTransform handDealer                      { get { return m_this.m_handDealer; } }
        public static EVRONIAObject modalMessage                        { get { return m_this.m_modalMessage; } }
       
        private void Awake()
        {
            m_this = this;
        }
        
        protected override void onCreate()
        {
            base.onCreate();
        }
       
        /// <summary>
        /// Drops the chip prefab arrays and the modal message, so chipPrefabs, chipOtherPrefabs and
        /// modalMessage return null afterwards; the hand transforms stay set.
        /// </summary>
        protected override void onRetire()
        {
            m_chipPrefabs = null;
            m_chipOtherPrefabs = null;
            m_modalMessage = null;
            
            base.onRetire();
        }
    }
}
