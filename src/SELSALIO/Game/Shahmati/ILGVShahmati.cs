namespace SELSALIO.Game.Shahmati {
	/// <summary>
	/// Chess table view; the model finds its view through this.
	/// </summary>
	public interface ILGVShahmati : ILGVGame {
	}
}
