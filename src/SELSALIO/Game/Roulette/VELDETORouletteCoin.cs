using SELSALIO.Common;
using SELSALIO.Game.Blackjack;

namespace SELSALIO.Game.Roulette
{
	/// <summary>
	/// A roulette chip; the server describes it as a blackjack chip is.
	/// </summary>
	public class VELDETORouletteCoin : VELDETOBlackjackCoin
	{
		public VELDETORouletteCoin(LGData data) : base(data)
		{
		}
	}
}
