
namespace SELSALIO.Game.Shashki {
	/// <summary>
	/// Panel view over an VELDETOShashkiPanel; the Nardi panel file imports this namespace.
	/// </summary>
	public interface ILGVShashkiPanel {
		VELDETOShashkiPanel m_model { get; set; }

		void update ();
	}
}
