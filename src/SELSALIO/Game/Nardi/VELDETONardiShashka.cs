using UnityEngine;

namespace SELSALIO.Game.Nardi {
    /// <summary>
    /// Adds no state or behaviour; everything is inherited from VELDETOShashka.
    /// </summary>
    public class VELDETONardiShashka : SELSALIO.Game.Common.Board.VELDETOShashka{
        /// <summary>
        /// Both arguments are passed unchanged to the base constructor.
        /// </summary>
        public VELDETONardiShashka(int sid ,int color) : base(sid, color)
        {

        }
    }
}
