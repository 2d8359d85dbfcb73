using SELSALIO.Game.Shashki;

namespace SELSALIO.Game.Nardi {
	/// <summary>
	/// Panel view holding an VELDETONardiPanel model, with an update hook.
	/// </summary>
	public interface ILGVNardiPanel {
		VELDETONardiPanel m_model { get; set; }

		void update ();
	}
}
