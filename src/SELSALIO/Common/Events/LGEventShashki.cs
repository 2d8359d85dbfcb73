namespace SELSALIO.Common.Events
{
	/// <summary>
	/// Draughts side values; WHITES and BLACKS equal LGCommon.ShashkiColor, NONE is no side.
	/// </summary>
	public static class LGEventShashki
	{
		public enum eStatus
		{
			NONE = 0,
			WHITES = LGCommon.ShashkiColor.WHITE,
			BLACKS = LGCommon.ShashkiColor.BLACK,
		}
	}
}
