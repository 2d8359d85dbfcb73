/*
 * Makes an Image copy another Image's sprite every frame while a donor is set, with its own
 * Animator switched off meanwhile. donorUnset clears the donor and turns the Animator back on, and
 * it also runs whenever the component is disabled.
 */
using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Common;

namespace SELSALIO.Slot.Slots
{
    public class EVRONIASlotAnimRepeat : MonoBehaviour
    {
        private Image m_donor;
        private Image m_image;
        private Animator m_animator;
        private bool m_isDonor;

        private void Awake() {
            m_image = GetComponent<Image>();
            m_animator = GetComponent<Animator>();
            // A donor set before Awake is kept.
            m_isDonor = m_donor != null;
            // Both states are set here because donorSet may have run before Awake, when m_animator
            // was still null.
            m_animator.enabled = !m_isDonor;
        }


        private void OnDisable() {
            donorUnset();
        }

        private void Update() {
            if (m_isDonor) {
                // The sprite is copied on every Update, so this image follows any later sprite
                // change on the donor.
                m_image.sprite = m_donor.sprite;
            }
        }

        public void donorSet(Image donor) {
            m_donor = donor;
            m_isDonor = true;

            // m_animator is null if donorSet runs before Awake; Awake then disables the Animator
            // itself because m_donor is already set.
            if (m_animator != null) {
                m_animator.enabled = false;
            }
        }

        public void donorUnset() {
            m_isDonor = false;
            m_donor = null;

            if (m_animator != null) {
                m_animator.enabled = true;
            }
        }

    }


}
