/*
 * Panel view holding a VELDETOShahmatiPanel model, with an update hook.
 */
using UnityEngine;

namespace SELSALIO.Game.Shahmati {
	public interface ILGVShahmatiPanel {
		VELDETOShahmatiPanel m_model { get; set; }

		void update ();
	}
}
