/*
 * Poker seat view: exposes its model, two card hands, a button object, a wait timer and a break
 * image. It reacts to game phases, blinds and player actions, and handles chip, tip and
 * combination display, dealing and opening cards. Win animations run in stages.
 */
using SELSALIO.Game.Common.Card;
using UnityEngine.UI;

namespace SELSALIO.Game.Poker.Place {
	public interface ILGVPokerPlace {
		ILGMPokerPlace pokerPlace ();
		EVRONIACardHand hand ();
		EVRONIACardHand handOpen ();
		EVRONIAObject button ();
		void updateState ();

		// MARK : place
		void onPokerGameNoGame ();
		void onPokerGameBegin ();
		void onPokerGameShop ();
		void onPokerGameFinish ();

		void smallBlind ();
		void bigBlind ();

		// MARK : place actions
		void fold ();
		void check ();
		/// <summary>
		/// Action amounts are int, while ILGMPokerPlace reports bets and balance as long.
		/// </summary>
		void bet (int bet);
		void call (int bet);
		void raise (int bet);
		void allin (int bet);

		void setCoins ();
		void resetCoins ();
		void inWait ();
		void outWait ();
		EVRONIAGamePlaceTimer timerWait ();
		Image breakImage();
		void getCardsFromDeck ();
		void openCards ();
		void turnOfferShow (bool s = true);

		void setAction (string refAction, string color = "white", string param = null);
		void setCombination ();
		void cleanChips ();
		void tipShow (string refTip, string param, float duration = 2.2f);
		void tipShow (string refTip, float duration = 2.2f);
		void tipHide ();
		void chipSum (long sum = -1);

		void betFly (float delay = 0, bool useSound = false);
		/// <summary>
		/// Win drawing is split into before, main, after and end steps, with drawWinEnd taking a
		/// winner index and a winner count.
		/// </summary>
		void drawBeforeWin ();
		void drawWin ();
		void drawAfterWin ();
		void drawWinEnd (int index = 0, int winners = 1);
		void playerLeave ();
	}
}
