/*
 * Plain container for four Vector2 fields named after a RectTransform's anchors and offsets.
 */
using UnityEngine;

namespace SELSALIO.Slot.Slots {
    internal class RectTransformSlot {
        public Vector2 offsetMin;
        public Vector2 offsetMax;
        public Vector2 anchorMin;
        public Vector2 anchorMax;
    }
}
