namespace SELSALIO.Game
{
	public static class LGDefines
	{
		/// <summary>
		/// Join types as LGAGame.m_joinType holds them: a seat (re)acquired by this client is 1.
		/// </summary>
		public enum JoinType1
		{
			Reacquired = 1
		}
	}
}
