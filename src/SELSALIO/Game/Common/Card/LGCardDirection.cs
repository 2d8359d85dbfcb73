namespace SELSALIO.Game.Common.Card {
	/// <summary>
	/// Direction a card was swiped, as the hands pass it to the game's onSwipe.
	/// </summary>
	public enum LGCardDirection {
		Down = 1,
		Up = 2,
		Left = 3,
		Right = 4,
	}
}
