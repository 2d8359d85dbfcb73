/*
 * Subclass of VELDETOGameObject that adds no members of its own.
 */
using SELSALIO.Common;

namespace SELSALIO.Game.Common
{
    public class VELDETOActiveObject : VELDETOGameObject
    {
    }
}
