/*
 * Nardi subclass of EVRONIAGameConvention that adds nothing beyond its empty constructor; all
 * behaviour comes from the base class.
 */
using UnityEngine;
using UnityEngine.UI;

using SELSALIO.Common;
using SELSALIO.Game.Common.Convention;

namespace SELSALIO.Game.Nardi.Convention
{
    public class EVRONIANardiConvention : EVRONIAGameConvention
    {
        public EVRONIANardiConvention()
        { }
    }
}
