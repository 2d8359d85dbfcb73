/*
 * Slides content in from one parent width to the left until it reaches x zero. onLgStart computes
 * the positions and places the target off to the left. onLgUpdate lerps by t, and onLgStop moves
 * the target to the final centred spot. The update and stop hooks depend on the fields that
 * onLgStart sets. If m_layout exists, mainContentPlace and an optional BG move together; otherwise
 * the component's own transform moves.
 */
using UnityEngine;

namespace SELSALIO.Modules.Navigator {
    public class EVRONIAAnimFromLeftToCenter : EVRONIAAnimBase {
        protected Vector3 startPosition;
        protected Vector3 endPosition;
        protected Vector3 startBGPosition;
        protected Vector3 endBGPosition;

        protected override void onLgStart () {
            if (this.m_layout != null) {
                //main content anim
                endPosition = new Vector3 (0, this.m_layout.mainContentPlace.localPosition.y, this.m_layout.mainContentPlace.localPosition.z);
                // With a 600-wide parent and content at y 30, the content goes from (-600, 30, z)
                // to (0, 30, z).
                startPosition = endPosition - Vector3.right * this.transform.parent.GetComponent<RectTransform>().rect.width;
                // Placing the content at the start before any update keeps it from showing at the
                // centre first.
                this.m_layout.mainContentPlace.localPosition = startPosition;

                if(m_layout.BG != null) {
                    //bg anim
                    endBGPosition = new Vector3(0, this.m_layout.BG.localPosition.y, this.m_layout.BG.localPosition.z);
                    // BG gets the same width offset, so both layers line up while they move.
                    startBGPosition = endBGPosition - Vector3.right * this.transform.parent.GetComponent<RectTransform>().rect.width;
                    this.m_layout.BG.localPosition = startBGPosition;
                }
            } else {
                endPosition = Vector3.zero;
                // -Vector3.right is Vector3.left, so the transform comes in from one width to the
                // left of the origin.
                startPosition = -Vector3.right * this.transform.parent.GetComponent<RectTransform>().rect.width;
                this.transform.localPosition = startPosition;
            }
        }

        protected override void onLgStop () {
            if (m_layout != null) {
                // The exact end position is set here, so the motion finishes centred even if the
                // last t was below 1.
                this.m_layout.mainContentPlace.localPosition = endPosition;
                if (m_layout.BG != null) {
                    this.m_layout.BG.localPosition = endBGPosition;
                }
            } else {
                this.transform.localPosition = endPosition;
            }
        }

        protected override void onLgUpdate (float t) {
            if (m_layout != null) {
                // t is clamped by Vector3.Lerp. A t of 0.25 in the 600 example gives x -450.
                this.m_layout.mainContentPlace.localPosition = Vector3.Lerp (startPosition, endPosition, t);
                if (m_layout.BG != null) {
                    this.m_layout.BG.localPosition = Vector3.Lerp (startBGPosition, endBGPosition, t);
                }
            } else {
                this.transform.localPosition = Vector3.Lerp (startPosition, endPosition, t);
            }
        }
    }
}
