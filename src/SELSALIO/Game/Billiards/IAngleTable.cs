/*
 * Empty base class; EVRONIAAngleTable and EVRONIAAngleTableForWeb derive from it.
 */
using UnityEngine;
using SELSALIO.Common;
using SELSALIO.Game.Common;

namespace SELSALIO.Game.Billiards
{
    public class IAngleTable : EVRONIAObject
    {
    }
}
