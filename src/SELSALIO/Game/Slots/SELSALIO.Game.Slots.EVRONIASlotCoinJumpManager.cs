/*
 * Spawns a burst of coins that jump and fall under 2D physics. startFly() stores a force
 * multiplier and starts fly(). fly() clones m_coinLeftUp m_count times at jittered intervals and
 * places each clone at a random point in the rectangle between m_coinLeftUp and m_coinRightDown.
 * It then throws each clone with a random force. Each clone's EVRONIASlotCoinJump gets the height
 * of m_coinDown as its limit.
 */
using SELSALIO.Common;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace SELSALIO.Game.Slots
{
    public class EVRONIASlotCoinJumpManager : MonoBehaviour
    {
        [SerializeField]
        public int m_count = 30;

        [SerializeField]
        private float m_delay = 0.04f;

        [SerializeField]
        private float m_gravityScale = 10;

        [SerializeField]
        protected float m_forceMinX = -250;

        [SerializeField]
        protected float m_forceMaxX = 250;

        [SerializeField]
        protected float m_forceMinY = 600;

        [SerializeField]
        protected float m_forceMaxY = 900;

        /// <summary>
        /// m_coinLeftUp is both the template that is cloned and one corner of the spawn rectangle;
        /// m_coinRightDown is the opposite corner.
        /// </summary>
        [Header("coinLeftUp � coinRightDown ������ ����, � ������� ��������� �������")]
        [SerializeField]
        protected GameObject m_coinLeftUp;
        [SerializeField]
        protected GameObject m_coinRightDown;
        /// <summary>
        /// Only its local y is read, and each coin is given that value as the height below which it
        /// destroys itself.
        /// </summary>
        [SerializeField]
        protected GameObject m_coinDown;

        /// <summary>
        /// Multiplier for all four force bounds; startFly(2) doubles them.
        /// </summary>
        protected float m_force;

        // Use this for initialization
        void Start()
        {
            m_force = 1;
        }

        public void setFrameRate(int rate)
        {
            // Sets the target frame rate for the whole application, not just for this object.
            Application.targetFrameRate = rate;
        }

        public void startFly(float force = 1)
        {
            Debug.Log("startFly!!");
            m_force = force;
            StartCoroutine(fly());
        }

        protected IEnumerator fly()
        {
            if (m_coinLeftUp == null)
            {
                Debug.LogWarning("m_coinLeftUp is null");
            }
            if (m_coinRightDown == null)
            {
                Debug.LogWarning("m_coinRightDown is null");
            }
            for (var i = 0; i < m_count; i++)
            {
                // Each wait is m_delay plus or minus half of it. With 0.04 s, each gap lies
                // between 0.02 and 0.06 s.
                yield return new WaitForSeconds(m_delay + UnityEngine.Random.Range(-0.5f * m_delay, 0.5f * m_delay));
                GameObject coin = Instantiate(m_coinLeftUp, transform);
                // A clone copies the template's active state, so it is switched on here.
                coin.SetActive(true);

                
                coin.transform.localPosition = new Vector2(UnityEngine.Random.Range(m_coinLeftUp.transform.localPosition.x, m_coinRightDown.transform.localPosition.x),
                                                            UnityEngine.Random.Range(m_coinLeftUp.transform.localPosition.y, m_coinRightDown.transform.localPosition.y));
                var cc = coin.GetComponent<EVRONIASlotCoinJump>();
                if (cc != null)
                {
                    cc.m_edge = m_coinDown.transform.localPosition.y;
                }

                var rb = coin.GetComponent<Rigidbody2D>();
                if (rb == null)
                {
                    // A coin without a Rigidbody2D gets no force and stays where it was placed.
                    continue;
                }
                rb.bodyType = RigidbodyType2D.Dynamic;
                rb.gravityScale = m_gravityScale;

                // With force 1, x is drawn from -250 to 250 and y from 600 to 900, so the default
                // y bounds push every coin upward.
                rb.AddForce(new Vector2(UnityEngine.Random.Range(m_forceMinX * m_force, m_forceMaxX * m_force), UnityEngine.Random.Range(m_forceMinY * m_force, m_forceMaxY * m_force)));
            }
        }

    }
}
