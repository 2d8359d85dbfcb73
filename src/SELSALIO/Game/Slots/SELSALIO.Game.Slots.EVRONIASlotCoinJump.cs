using SELSALIO.Common;
using UnityEngine;
using UnityEngine.UI;

namespace SELSALIO.Game.Slots
{
    /// <summary>
    /// Coin that removes itself once it falls below m_edge, but only while its body is Dynamic, so
    /// a template coin left Kinematic stays.
    /// </summary>
    public class EVRONIASlotCoinJump : MonoBehaviour
    {
        /// <summary>
        /// Set by the manager to the local y of the bottom marker.
        /// </summary>
        [HideInInspector]
        public float m_edge;
        protected Rigidbody2D m_rb;

        private void Awake()
        {
            m_rb = GetComponent<Rigidbody2D>();
        }

        // Start is called before the first frame update
        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {
            if (m_rb.bodyType != RigidbodyType2D.Dynamic)
            {
                return;
            }
            if (transform.localPosition.y < m_edge)
            {
                Destroy(gameObject);
            }
        }
    }
}
