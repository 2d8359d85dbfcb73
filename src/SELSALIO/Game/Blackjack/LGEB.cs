/*
 * Holds the string keys of Blackjack events as public constants; any code that matches an event
 * must use the identical text. Most keys are slash-separated "/event/Blackjack/..." paths, grouped
 * by area: turn, seat place, bet, player action, win display and deck. The three balance keys use
 * upper-case words joined by underscores instead. Each const value is compiled into the code that
 * uses it, so changing one needs that code rebuilt.
 */
using UnityEngine;
using SELSALIO.Common;

namespace SELSALIO.Game.Blackjack
{
    public class LGEB
    {
        public const string eTurnSend = @"/event/Blackjack/turn/send";
        public const string ePlaceJoinSend = @"/event/Blackjack/place/join/send"; //Join
        public const string ePlaceLeaveSend = @"/event/Blackjack/place/leave/send"; //Leave
        /// <summary>
        /// Differs from ePlaceLeaveSend only by the missing /send suffix, so the two are separate
        /// keys.
        /// </summary>
        public const string ePlaceLeave = @"/event/Blackjack/place/leave";  //Leave
        public const string eTurnOfferMy = @"/event/Blackjack/turn/offer/my";  //offe my action

        public const string eChangeState = @"/event/Blackjack/change/state";  //change state

        public const string eErrorTurn = @"/event/Blackjack/error/turn";  //error turn

        public const string eBetAdd = @"/event/Blackjack/bet/add";
        public const string eBetDel = @"/event/Blackjack/bet/del";   //del chip
        public const string eBetClear = @"/event/Blackjack/bet/clear"; //clear chip
        public const string eHit = @"/event/Blackjack/hit";  //hit
        public const string eStand = @"/event/Blackjack/stand";  //stand
        public const string eDoubleDown = @"/event/Blackjack/double_down";  //double_down
        public const string eInsurance = @"/event/Blackjack/insurance";  //Insurance
        public const string eSplit = @"/event/Blackjack/split";

        /// <summary>
        /// These keys share the /turn/offer/ prefix with eTurnOfferMy and differ only in the last
        /// segment.
        /// </summary>
        public const string eTurnOfferGame = @"/event/Blackjack/turn/offer/game";
        public const string eTurnOfferBet = @"/event/Blackjack/turn/offer/bet";
        

        /// <summary>
        /// The capitalised Finish segment must be matched with this exact casing, since default
        /// string equality is case-sensitive.
        /// </summary>
        public const string eFinishShowDealerEnd = @"/event/Blackjack/Finish/show/dealer/end";

        /// <summary>
        /// Start, per-place, per-split-place and end keys for showing wins.
        /// </summary>
        public const string eShowWinForPlacesStart = @"/event/Blackjack/show/win/places/start";  //start 
        public const string eShowWinForPlace = @"/event/Blackjack/show/win/place"; //win in place    
        public const string eShowWinForPlaceSplit = @"/event/Blackjack/show/win/place/split"; //win in place    
        public const string eShowWinEnd = @"/event/Blackjack/show/win/end";

        public const string eDeckShuffle = @"/event/Blackjack/deck/shuffle";

        /// <summary>
        /// These balance keys are not slash paths like the rest.
        /// </summary>
        public const string eBalanceGameStart = @"LG_EVENT_BALANCE_GAME_START";  //start 
        public const string eBalanceGameEnd = @"LG_EVENT_BALANCE_GAME_END";
        public const string eBalanceGame = @"LG_EVENT_BALANCE_GAME"; 
    }
}
