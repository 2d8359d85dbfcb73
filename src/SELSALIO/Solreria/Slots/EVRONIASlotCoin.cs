/*
 * Removes a falling coin once its local y drops below m_edge, which the spawner sets. The check
 * runs only while the Rigidbody2D is Dynamic, so a kinematic or static template coin is kept.
 */
using UnityEngine;


namespace SELSALIO.Solreria.Slots
{
    public class EVRONIASlotCoin : MonoBehaviour 
    {
        public float m_edge;
        protected Rigidbody2D m_rb;

        void Awake()
        {
            m_rb = GetComponent<Rigidbody2D>();
        }
        void Start()  { }
        
        void Update()
        {
            if( m_rb.bodyType != RigidbodyType2D.Dynamic) return;

            if (transform.localPosition.y < m_edge) 
            {
                Destroy(gameObject);
            }
        }

    } // EVRONIASlotCoin
}
