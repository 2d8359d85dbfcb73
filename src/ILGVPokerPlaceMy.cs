/*
 * Extends ILGVGamePlaceMy with poker members: getters for bet and raise limits, the old balance
 * and a flag, notifications named for game phases, and one enable call per action button.
 */
using SELSALIO.Models;
using SELSALIO.Common;

public interface ILGVPokerPlaceMy : ILGVGamePlaceMy
{
	// Accessible

	int minBet();
	int maxBet();
	int minRaise();
	int maxRaise();

	long oldBalance();

	bool isProb();

	// Control

	void onPokerGameNoGame();
	void onPokerGameBegin();
	void onPokerGameShop();
	void onPokerGameFinish();

	void cleanChips();

	void thereIsNoMoneyForNewGame();

	void disableAllButtons();
	void enableAllInButton();
	void enableFoldButton();
	void enableCheckButton();
	/// <summary>
	/// Bet and raise each come in a range form taking min and max and a fixed-amount form; the call
	/// button takes only a single amount.
	/// </summary>
	void enableBetButtonWithMinBetWithMaxBet(int minBet, int maxBet);
	void enableBetButtonWithBet(int bet);
	void enableCallButtonWithCall(int call);
	void enableRaiseButtonWithMinRaiseWithMaxRaise(int minRaise, int maxRaise);
	void enableRaiseButtonWithRaise(int raise);
	void enableSetCoinsButton();
	void enableResetCoinsButton();
	void enableInWaitButton();
	void enableOutWaitButton();

	void switchToAutoButtonsPanel();
	void switchToMainButtonsPanel();

	void setCoinsAnimated(long balance);

}
