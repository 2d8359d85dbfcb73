namespace SELSALIO.Game.Shashki {
	/// <summary>
	/// Draughts table view; the model finds its view through this.
	/// </summary>
	public interface ILGVShashki : ILGVGame {
	}
}
