using SELSALIO.Common;
using SELSALIO.Game.Blackjack;

namespace SELSALIO.Game.Roulette
{
	/// <summary>
	/// A betting spot of the layout: the numbers it covers and its stake limits in chips.
	/// </summary>
	public class VELDETORoulettePosition : VELDETOBlackjackPosition
	{
		public VELDETORoulettePosition(LGData data) : base(data)
		{
		}
	}
}
