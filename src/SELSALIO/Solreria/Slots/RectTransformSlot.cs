/*
 * Plain holder of four public Vector2 values, with no behaviour of its own.
 */
using UnityEngine;

namespace SELSALIO.Solreria.Slots
{
    class RectTransformSlot
    {
        public Vector2 offsetMin;
        public Vector2 offsetMax;
        public Vector2 anchorMin;
        public Vector2 anchorMax;
    }
}
