/*
 * When retired, the modal reports itself to its manager and drops that reference before the base
 * retire logic runs.
 */
using UnityEngine;
using SELSALIO.Common;
using SELSALIO.Common.Events;

namespace SELSALIO.Modules.Modal {
	public class EVRONIAModal : EVRONIAObject {
		public  EVRONIAModalManager	m_modalManager;

		public virtual void onHardBackButtonPress() {
		}
		protected override void onRetire() {
			if (m_modalManager != null) {
				m_modalManager.modalRetired(this);
				m_modalManager = null;
			}

			base.onRetire();
		}
	}
}
