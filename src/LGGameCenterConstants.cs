/// <summary>
/// LGGameCenter Constants.
/// </summary>
public static class LGGameCenterConstants
{
	/// <summary>
	/// Achievement ID strings, one per victory count; they are declared in the order 100, 10, 500,
	/// 3, 50, which is not ascending.
	/// </summary>
	public const string achievement_first_100_victories = "ACHIEVEMENT_ID_FIRST_100_VICTORIES";
	public const string achievement_first_10_victories = "ACHIEVEMENT_ID_FIRST_10_VICTORIES";
	public const string achievement_first_500_victories = "ACHIEVEMENT_ID_FIRST_500_VICTORIES";
	public const string achievement_first_3_victories = "ACHIEVEMENT_ID_FIRST_3_VICTORIES";
	public const string achievement_first_50_victories = "ACHIEVEMENT_ID_FIRST_50_VICTORIES";
}
