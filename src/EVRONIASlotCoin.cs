using UnityEngine;
using UnityEngine.UI;

using SELSALIO.Common;

/// <summary>
/// A falling coin that destroys itself once it drops below m_edge, which is set by
/// EVRONIASlotCoinManager.
/// </summary>
public class EVRONIASlotCoin : MonoBehaviour {
    public float m_edge;

    protected Rigidbody2D m_rb;

    void Awake()
    {
        m_rb = GetComponent<Rigidbody2D>();
    }

    void Start()
    {
    }

    void Update() {

        // Only coins already switched to Dynamic are checked, so the inactive template coin is
        // never destroyed.
        if (m_rb.bodyType != RigidbodyType2D.Dynamic)
        {
            return;
        }

        if (transform.localPosition.y < m_edge) {
            GameObject.Destroy(gameObject);
        }
    }
}
