namespace SELSALIO.Game
{
	/// <summary>
	/// Adapter constants that game models compare with LGAGame fields.
	/// </summary>
	public static class LGAHelper
	{
		/// <summary>
		/// Values of LGAGame.m_joinType (an int, so these are int constants).
		/// </summary>
		public static class LGAJoinType
		{
			public const int LGAJoinTypeGame = 1;
		}
	}
}
