/*
 * Slides content from its centred x position rightwards by one width of the parent RectTransform.
 * onLgStart works out the start and end positions and moves the target to the start. onLgUpdate
 * interpolates between them by t, and onLgStop puts the target on the end. The update and stop
 * hooks read the fields that onLgStart fills, so onLgStart has to run first. When m_layout is set,
 * its mainContentPlace and optional BG move; otherwise this object's own transform moves.
 */
using UnityEngine;

namespace SELSALIO.Modules.Navigator {
    public class EVRONIAAnimFromCenterToRight : EVRONIAAnimBase {
        protected Vector3 startPosition;
        protected Vector3 endPosition;
        protected Vector3 startBGPosition;
        protected Vector3 endBGPosition;

        protected override void onLgStart () {
            if (m_layout != null) {

                //main content anim
                startPosition = new Vector3 (0, this.m_layout.mainContentPlace.localPosition.y, this.m_layout.mainContentPlace.localPosition.z);
                // Only x is reset and y and z are kept. With a 800-wide parent and content at
                // (120, 40, 0), the start is (0, 40, 0) and the end is (800, 40, 0).
                endPosition = startPosition + Vector3.right * this.transform.parent.GetComponent<RectTransform>().rect.width;
                // Moving the content to the start here means any earlier x offset is gone before
                // the first update.
                this.m_layout.mainContentPlace.localPosition = startPosition;

                if(m_layout.BG != null) {
                    //bg anim
                    startBGPosition = new Vector3(0, this.m_layout.BG.localPosition.y, this.m_layout.BG.localPosition.z);
                    // BG uses the same parent width, so it keeps pace with the main content.
                    endBGPosition = startBGPosition + Vector3.right * this.transform.parent.GetComponent<RectTransform>().rect.width;
                    this.m_layout.BG.localPosition = startBGPosition;
                }

            } else {
                // Without a layout, the transform starts at the parent's origin and drops any y or
                // z it had before.
                startPosition = Vector3.zero;
                endPosition = Vector3.right * this.transform.parent.GetComponent<RectTransform>().rect.width;
                this.transform.localPosition = startPosition;
            }
        }

        protected override void onLgStop () {
            if (m_layout != null) {
                // Writing endPosition directly leaves the target exactly at the end, whatever t
                // the last update got.
                this.m_layout.mainContentPlace.localPosition = endPosition;

                if(m_layout.BG != null) {
                    this.m_layout.BG.localPosition = endBGPosition;
                }
            } else {
                this.transform.localPosition = endPosition;
            }
        }

        protected override void onLgUpdate (float t) {
            if (m_layout != null) {
                // Vector3.Lerp clamps t to 0..1. In the 800 example, a t of 0.5 gives x 400, and
                // values outside the range stay at the ends.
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
