namespace SELSALIO.Common
{
	/// <summary>
	/// Fallback texts that a game's labels hand to localizable(key, def) for keys missing from the
	/// language tables. Bura's convention labels have none, so they stay empty like the other
	/// conventions' labels.
	/// </summary>
	public static class Q
	{
		public const string game_bura = "";
	}
}
