namespace AnimationOrTween
{
	/// <summary>
	/// Determines whether the animation plays forward, backwards, or is toggled. Obviously has no effect on PlayOneShot.
	/// </summary>

	public enum Direction
	{
		/// <summary>
		/// The sign gives the direction: -1 plays backwards, 1 plays forwards, and 0 flips
		/// whichever direction is current.
		/// </summary>
		Reverse = -1,
		Toggle = 0,
		Forward = 1,
	}

	/// <summary>
	/// Determines whether the selected ActiveAnimation should be disabled after the animation finishes playing,
	/// based on its final animation direction.
	/// </summary>

	public enum DisableCondition
	{
		/// <summary>
		/// These numbers match Direction, so a finished direction cast to int can be compared with
		/// this value directly.
		/// </summary>
		DisableAfterReverse = -1,
		DoNotDisable = 0,
		DisableAfterForward = 1,
	}

	/// <summary>
	/// Module's active state.
	/// </summary>

	public enum EnableCondition
	{
		DoNothing = 0,
		EnableThenPlay = 1,
		IgnoreDisabledState = 2,
	}

	/// <summary>
	/// What initiates the tween or animation.
	/// </summary>

	public enum Trigger
	{
		/// <summary>
		/// The numbers are explicit. Add new triggers after 13 rather than renumbering, since any
		/// stored values would shift meaning.
		/// </summary>
		OnClick = 0,
		OnHover = 1,
		OnPress = 2,

		OnHoverTrue = 3,
		OnHoverFalse = 4,
		OnPressTrue = 5,
		OnPressFalse = 6,

		OnActivate = 7,
		OnActivateTrue = 8,
		OnActivateFalse = 9,

		OnDoubleClick = 10,
		OnSelect = 11,
		OnSelectTrue = 12,
		OnSelectFalse = 13
	}
} // namespace AnimationOrTween
