/*
 * Copies a donor Image's sprite onto this Image every frame while a donor is set, and keeps this
 * object's Animator off meanwhile; clearing the donor, directly or on disable, turns the Animator
 * back on.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SELSALIO.Solreria.Slots {
public class EVRONIASlotAnimRepeat : MonoBehaviour {
  Image m_donor;
  Image m_image;
  Animator m_animator;

  bool m_isDonor;

  void Awake () {
    m_image = GetComponent<Image> ();
    m_animator = GetComponent<Animator> ();

    m_isDonor = m_donor != null;
    m_animator.enabled = !m_isDonor;
  }
	
  void OnDisable () {
    donorUnset ();
  }

  void Update () {
    if (m_isDonor) {
      m_image.sprite = m_donor.sprite;
    }
  }

  public void donorSet (Image donor) {
    m_donor = donor;
    m_isDonor = true;
    // The Animator may not be cached yet if this runs before Awake.
    if (m_animator != null)
      m_animator.enabled = false;
  }

  public void donorUnset () {
    m_isDonor = false;
    m_donor = null;
    if (m_animator != null)
      m_animator.enabled = true;
  }
}
}
