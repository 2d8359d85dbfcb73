using UnityEngine;
using SELSALIO.Common;
using SELSALIO.Common.Events;
using SELSALIO.Common.Tools;
using SELSALIO.Common.Timers;

namespace SELSALIO.Modules.Navigator {
	/// <summary>
	/// Holds the layout prefab that EVRONIASceneBase.construct instantiates.
	/// </summary>
	public class EVRONIASceneLayout : MonoBehaviour {
		public EVRONIAObject m_layout;
	}
}
