namespace SELSALIO.Game.Common.Card {
	/// <summary>
	/// Swipe codes of the column hands; the same numbers as LGCardDirection.
	/// </summary>
	public enum LGViewCardSwipeDirection {
		LGViewCardSwipeGestureTypeDown = 1,
		LGViewCardSwipeGestureTypeUp = 2,
		LGViewCardSwipeGestureTypeLeft = 3,
		LGViewCardSwipeGestureTypeRight = 4,
	}
}
