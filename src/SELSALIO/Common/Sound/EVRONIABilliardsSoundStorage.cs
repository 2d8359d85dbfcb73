using UnityEngine;
using SELSALIO.Common.Sound;

namespace SELSALIO.Common.Sound
{
    /// <summary>
    /// Adds nothing to EVRONIASoundStorage.
    /// </summary>
    public class EVRONIABilliardsSoundStorage:EVRONIASoundStorage
    {

    }
}
