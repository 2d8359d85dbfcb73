using UnityEngine.Networking;

using SELSALIO.Common;

namespace SELSALIO.Models
{
    /// <summary>
    /// Holds no data of its own beyond what VELDETOObject provides.
    /// </summary>
    public class VELDETOHelp : VELDETOObject
	{
		public VELDETOHelp() : base()
        {

        }
	}
}
