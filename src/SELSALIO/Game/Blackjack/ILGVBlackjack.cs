namespace SELSALIO.Game.Blackjack
{
	/// <summary>
	/// View of a blackjack table; the model only needs the common game view calls.
	/// </summary>
	public interface ILGVBlackjack : ILGVGame
	{
	}
}
