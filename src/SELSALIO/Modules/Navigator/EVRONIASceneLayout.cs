using UnityEngine;
using SELSALIO.Common;
using SELSALIO.Common.Events;

namespace SELSALIO.Modules.Navigator {
	/// <summary>
	/// Holds the layout prefab that EVRONIASceneBase.construct instantiates.
	/// </summary>
	public class EVRONIASceneLayout : MonoBehaviour {
		public EVRONIAObject m_layout;
	}
}
