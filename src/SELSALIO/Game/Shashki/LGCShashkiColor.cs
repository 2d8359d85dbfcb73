using SELSALIO.Common;

namespace SELSALIO.Game.Shashki {
	/// <summary>
	/// Piece colours as the panel and board models hold them (ints).
	/// </summary>
	public static class LGCShashkiColor {
		public const int White = (int)LGCommon.ShashkiColor.WHITE;
		public const int Black = (int)LGCommon.ShashkiColor.BLACK;
	}
}
