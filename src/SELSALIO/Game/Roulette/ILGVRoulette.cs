namespace SELSALIO.Game.Roulette
{
	/// <summary>
	/// View of a roulette table; the model only needs the common game view calls.
	/// </summary>
	public interface ILGVRoulette : ILGVGame
	{
	}
}
