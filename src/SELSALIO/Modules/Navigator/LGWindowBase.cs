/*
 * A lighter window is attached once under the navigator's scene place, with no layout object. Its
 * destroy, show and hide calls each forward to an overridable hook and check no state or order.
 */
using System;
using UnityEngine;
using SELSALIO.Common;
using SELSALIO.Common.Events;

namespace SELSALIO.Modules.Navigator {
	public class LGWindowBase : EVRONIAObject {
		public LGNavigatorBase 	m_navigator;

		/// <summary>
		/// Returns false when a navigator is already set, which keeps windows bound once. Unlike
		/// scene construct, it is virtual.
		/// </summary>
		public virtual bool construct(LGNavigatorBase navigator, string name, System.Object context) {
			if (m_navigator != null) {
				return false;
			}

			logMsg("WINDOW: construct '" + name + "' " + m_uniqueId);
			m_navigator				    = navigator;
			gameObject.name			    = name;

			m_context 				    = context;

			gameObject.transform.SetParent(m_navigator.m_scenePlace, false);

			return true;
		}

		protected override void onCreate() {
			base.onCreate();
		}

		/// <summary>
		/// Calls only the hook and does not destroy any Unity object itself.
		/// </summary>
		public void destroy() {
			onDestroy();
		}
		protected virtual void onDestroy() {
		}

		public void showBegin() {
			onShowBegin();
		}
		protected virtual void onShowBegin() {
		}
		public void showEnd() {
			onShowEnd();
		}
		protected virtual void onShowEnd() {
		}
		public void hideBegin() {
			onHideBegin();
		}
		protected virtual void onHideBegin() {
		}
		public void hideEnd() {
			onHideEnd();
		}
		protected virtual void onHideEnd() {
		}
	}

}
