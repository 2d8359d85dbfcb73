using UnityEngine;

using SELSALIO.Common;
using SELSALIO.Models;


using SELSALIO.Game.Common.Convention;
using SELSALIO.Game.Common.Place;
using SELSALIO.Game.Slots.Place;
using SELSALIO.Game.Slots.Convention;
using SELSALIO.Game.Common.Context;
using SELSALIO.Game.Slots;
using SELSALIO.Game.Common;

namespace SELSALIO.Game.Slots
{
    /// <summary>
    /// Template model; makes the place objects the game uses.
    /// </summary>
    public class VELDETOSlotTemplate : VELDETOGame
    {
        #region Events

        public sealed override VELDETOGamePlace placeNew(VELDETOPlace place)
        {
            VELDETOGamePlace gp = null;
            // A null place still gets a default own-place with id 0 and no user; every other seat, mine or not,
            // is built as the slot's one place type.
            if(place == null)
            {
                gp = new VELDETOSlotTemplatePlaceMy(0, place, null);
            }
            else
            {
                gp = new VELDETOSlotTemplatePlaceMy(place.m_id, place, place.m_user);
            }
            gp.m_game = this;
            return gp; 
        }

        protected override void onDestroy()
        {
            base.onDestroy();
        }

        #endregion

    }
}
