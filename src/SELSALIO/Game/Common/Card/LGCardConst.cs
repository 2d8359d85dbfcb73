/*
 * Card enums: a property flag, suits numbered 1 to 6 with 0 as none, and card values running from
 * 2 to 14.
 */
namespace SELSALIO.Game.Common.Card {
	public enum LGCardProperty {
		LGCardPropertyNone = 0,
		/// <summary>
		/// 1 &lt;&lt; 1 is 2, so this is a bit flag; no member uses the value 1.
		/// </summary>
		LGCardPropertyUnmovable = 1 << 1,
	}

	public enum LGCardSuit {
		LGCardSuitNone = 0,
		LGCardSuitSpades = 1,
		LGCardSuitClubs = 2,
		LGCardSuitDiamonds = 3,
		LGCardSuitHearts = 4,
		LGCardSuitJoker = 5,
		LGCardSuitAce = 6,
	}

	/// <summary>
	/// LGCardValueNone (0, the default) names no card.
	/// </summary>
	public enum LGCardValue {
		LGCardValueNone = 0,
		/// <summary>
		/// Members 2 to 10 equal their pip number and J to A continue at 11 to 14, so comparing the
		/// integers puts A highest.
		/// </summary>
		LGCardValue2 = 2, // 2
		LGCardValue3 = 3, // 3
		LGCardValue4 = 4, // 4
		LGCardValue5 = 5, // 5
		LGCardValue6 = 6, // 6
		LGCardValue7 = 7, // 7
		LGCardValue8 = 8, // 8
		LGCardValue9 = 9, // 9
		LGCardValue10 = 10, // 10
		LGCardValueJ = 11, // J
		LGCardValueQ = 12, // Q
		LGCardValueK = 13, // K
		LGCardValueA = 14, // A
	}
}
