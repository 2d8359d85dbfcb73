/*
 * A plain holder for an id plus x and y; the spin result reads x as a reel id and y as a 1-based
 * row.
 */
using UnityEngine;

namespace SELSALIO.Slot.Slots 
{
    public class VELDETOSlotSymbolCoord
    {
        public int id;
        public int x;
        public int y;

        public VELDETOSlotSymbolCoord(int _x, int _y,int _id) {
            x = _x;
            y = _y;
            id = _id;
        }
    }
}
