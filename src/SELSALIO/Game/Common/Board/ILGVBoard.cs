namespace SELSALIO.Game.Common.Board {
	/// <summary>
	/// Board view over an VELDETOBoard model, with a rotation flag and an update hook.
	/// </summary>
	public interface ILGVBoard {
		VELDETOBoard m_model { get; set; }

		void update ();
		
		bool m_rotate { get; set; }
	}
}
