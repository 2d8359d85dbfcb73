using SELSALIO.Models;

namespace SELSALIO.Game.Common.Place
{
    /// <summary>
    /// Seat model for the local player's own seat. It adds no behaviour to VELDETOGamePlace.
    /// </summary>
    public class  VELDETOGamePlaceMy : VELDETOGamePlace
    {
        public VELDETOGamePlaceMy()
        {}
        
        public VELDETOGamePlaceMy(int id, VELDETOPlace place, VELDETOUser user) : base(id, place, user)
        {
        }
    }
}
