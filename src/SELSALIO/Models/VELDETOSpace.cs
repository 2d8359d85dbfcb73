/*
 * Base for objects driven by an LGStateMachine2. It declares shared names: condition names (ct),
 * state names (st), path names (pt), and route fragments (rt), each a condition name followed by
 * ";". The machine exists only between onCreate and onDestroy. Subclasses may replace it in their
 * own onCreate after calling the base.
 */
using SELSALIO.Common;
using SELSALIO.Common.Events;

using UnityEngine.Networking;

namespace SELSALIO.Models
{
    public class VELDETOSpace : VELDETOObject
	{
		public const string m_ctSpaceEnter = "ctSpaceEnter";
		public const string m_ctSpaceExpire = "ctSpaceExpire";
		public const string m_ctSpaceUpdate = "ctSpaceUpdate";
		public const string m_ctSpaceLeave = "ctSpaceLeave";

		public const string m_stNone = "stNone";
		public const string m_stSpaceEntered = "stSpaceEntered";
		public const string m_stSpaceUpdating = "stSpaceUpdating";
		public const string m_stSpaceLeaved = "stSpaceLeaved";

		public const string m_ptSpaceEnter = "ptSpaceEnter";
		public const string m_ptSpaceExpire = "ptSpaceExpire";
		public const string m_ptSpaceUpdate = "ptSpaceUpdate";
		public const string m_ptSpaceLeave = "ptSpaceLeave";

		/// <summary>
		/// Route strings are condition names each ending in ";". These fragments are
		/// single-condition routes.
		/// </summary>
		protected const string m_rtSpaceEnter = m_ctSpaceEnter + ";";
		protected const string m_rtSpaceExpire = m_ctSpaceExpire + ";";
		protected const string m_rtSpaceUpdate = m_ctSpaceUpdate + ";";
		protected const string m_rtSpaceLeave = m_ctSpaceLeave + ";";

		protected LGStateMachine2 m_state;
		public VELDETOSpace() : base()
		{
			// m_state stays null until onCreate runs.
			m_state = null;
		}

		protected override bool onCreate()
		{
			// If the base creation fails, no machine is built and false is passed on.
			if (!base.onCreate())
				return false;

			m_state = new LGStateMachine2("");

			return true;
		}
		protected override void onDestroy()
		{
			// m_state is used without a null check, so this relies on onCreate having run. It is
			// destroyed before base teardown.
			m_state.destroy();
			m_state = null;

			base.onDestroy();
		}
	}
}
