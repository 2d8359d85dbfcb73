/*
 * Leaves everything in place: all three hooks are empty, and startPosition and endPosition are
 * never set or read here.
 */
using UnityEngine;

namespace SELSALIO.Modules.Navigator {
    public class EVRONIAAnimNoAnim : EVRONIAAnimBase {
        protected Vector3 startPosition;
        protected Vector3 endPosition;

        protected override void onLgStart () {
        }

        protected override void onLgStop () {
        }

        protected override void onLgUpdate (float t) {
        }
    }

}
