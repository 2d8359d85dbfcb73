using SELSALIO.Models;
using SELSALIO.Common;
using UnityEngine;
using UnityEngine.UI;
using SELSALIO.Game.Common.Card;

/// <summary>
/// Poker hand row; all behaviour comes from EVRONIACardHandLine.
/// </summary>
public class EVRONIAPokerHandLine : EVRONIACardHandLine {

    public EVRONIAPokerHandLine()
	{
	}
}
