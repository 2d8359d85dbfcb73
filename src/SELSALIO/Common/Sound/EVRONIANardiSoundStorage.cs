using UnityEngine;

namespace SELSALIO.Common.Sound
{
    /// <summary>
    /// Adds nothing to EVRONIASoundStorage.
    /// </summary>
    public class EVRONIANardiSoundStorage:EVRONIASoundStorage
    {

    }
}
