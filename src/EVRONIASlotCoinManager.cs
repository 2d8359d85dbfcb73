/*
 * Spawns a shower of falling coins. startFly runs a coroutine that clones the m_coinLeftUp
 * template m_count times at jittered intervals, places each clone at a random x between the two
 * marker objects on the upper marker's height, and hands it to physics.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

using SELSALIO.Common;

public class EVRONIASlotCoinManager : MonoBehaviour
{
    [SerializeField]
    private int m_count = 100;
    [SerializeField]
    private float m_delay = 0.05f;

    [SerializeField]
    protected GameObject m_coinLeftUp;
    [SerializeField]
    protected GameObject m_coinRightDown;

    void Start() {
        this.StopAllCoroutines();
    }

    public void startFly() {
        Debug.Log("startFly!!");
        this.StartCoroutine(fly());
    }

    protected IEnumerator fly() {

        if (m_coinLeftUp == null) {
            Debug.LogWarning("m_coinLeftUp is null");
        }
        if (m_coinRightDown == null) {
            Debug.LogWarning("m_coinRightDown is null");
        }

        for (int i = 0; i < m_count; i++) {

            // Each wait is m_delay plus or minus 40%, so the default 0.05 s gives between 0.03 and
            // 0.07 s.
            yield return new WaitForSeconds(m_delay + UnityEngine.Random.Range(-0.4f * m_delay, 0.4f * m_delay));

            GameObject go = GameObject.Instantiate(m_coinLeftUp, transform);
            go.SetActive(true);
            go.transform.localPosition = new Vector2(
                UnityEngine.Random.Range(m_coinLeftUp.transform.localPosition.x, m_coinRightDown.transform.localPosition.x)
                , m_coinLeftUp.transform.localPosition.y);
            EVRONIASlotCoin coin = go.GetComponent<EVRONIASlotCoin>();
            if (coin != null) {
                // The coin removes itself once it falls below the lower marker's y. It only checks
                // this while its body is Dynamic, which the step below sets.
                coin.m_edge = m_coinRightDown.transform.localPosition.y;
            }

            Rigidbody2D rb = go.GetComponent<Rigidbody2D>();
            if (rb != null) {
                rb.bodyType = RigidbodyType2D.Dynamic;
                // The vertical force is drawn between -500 and -800, so every coin is pushed
                // downward, while the sideways push varies by up to 300 each way.
                rb.gravityScale = 4.5f;
                rb.AddForce(new Vector2(UnityEngine.Random.Range(-300f, 300f),
                    UnityEngine.Random.Range(-500f, -800f)));
            }
        }
    }

}
