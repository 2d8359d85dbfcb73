/*
 * Spawns a shower of physics coins. startFly runs a coroutine that, m_count times, waits about
 * m_delay seconds of real time and then clones m_countBornAtOnce coins from the m_coinLeftUp
 * object. Each clone starts at a random x between the two marker objects, at the top marker's
 * height. It takes the bottom marker's y as its destroy edge and is thrown with gravity and a
 * random impulse. Calling startFly again runs another coroutine alongside the first.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace SELSALIO.Solreria.Slots
{
    public class EVRONIASlotCoinManager : MonoBehaviour 
    {
        [Header("Количество монет всплеска. В конце может будут лишние плюсовые падения")]
        [SerializeField] private int m_count = 100;
        [Header("Сколько монеток создавать в одном цикле")]
        [SerializeField] private int m_countBornAtOnce = 1;
        [Header("minimum 0.03 sec because framerate in slots 30 fps")]
        [SerializeField] private float m_delay = 0.05f;

        [SerializeField] protected GameObject m_coinLeftUp;
        [SerializeField] protected GameObject m_coinRightDown;

        void Start()
        {
            StopAllCoroutines();
        }

        public void startFly()
        {
            Debug.Log("startFly!!");
            StartCoroutine(fly());
        }

        protected IEnumerator fly()
        {
            if (m_coinLeftUp == null) Debug.LogWarning("m_coinLeftUp is null");
            if (m_coinRightDown == null) Debug.LogWarning("m_coinRightDown is null");

            for (int i = 0; i < m_count; i++)
            {
                // The wait is jittered by up to 40% either way, so an m_delay of 0.05 gives waits
                // of 0.03 to 0.07 s.
                yield return new WaitForSecondsRealtime(m_delay + Random.Range( -0.4f * m_delay,m_delay * 0.4f));
                for(int a = 0; a < m_countBornAtOnce; a++)
                {
                    createCoin();
                }
            }
        }

        protected void createCoin()
        {
            GameObject obj;
            // The top marker doubles as the coin template, and SetActive(true) makes the clone
            // active even if the marker object is inactive.
            obj = GameObject.Instantiate(m_coinLeftUp, transform);
            obj.SetActive(true);

            obj.transform.localPosition = new Vector2(
                Random.Range(m_coinLeftUp.transform.localPosition.x, m_coinRightDown.transform.localPosition.x),
                m_coinLeftUp.transform.localPosition.y );

            EVRONIASlotCoin coin = obj.GetComponent<EVRONIASlotCoin>();
            if(coin != null) coin.m_edge = m_coinRightDown.transform.localPosition.y;

            Rigidbody2D rb = obj.GetComponent<Rigidbody2D>();
            if( rb == null ) return;
            // Switching the body to Dynamic is what starts the coin's edge checks in
            // EVRONIASlotCoin. Both vertical force bounds are negative, so every coin is pushed
            // downward.
            rb.bodyType = RigidbodyType2D.Dynamic;
            rb.gravityScale = 4.5f;
            rb.AddForce( new Vector2( Random.Range( -300f, 300f ), Random.Range( -500f,-800f ) ) );
        }


    } // EVRONIASlotCoinManager
}
