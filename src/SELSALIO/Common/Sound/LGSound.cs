/*
 * Declares two audio contracts. ISoundStorage is a name-keyed source of Unity AudioClips with
 * explicit loading and unloading of audio data. ISounds is a player with a global on/off switch
 * and one play method per effect, grouped by game type. Every play method except playYahtzeeDices
 * takes the same optional delay and volume. Only the timeout sound and the Yahtzee dice sound have
 * stop methods.
 */
using System;

using UnityEngine;

namespace SELSALIO.Common.Sound
{
	/// <summary>
	/// getAudioClip fetches a clip by string name; loadAudioData and unloadAudioData are the paired
	/// calls that bring that audio data in and release it.
	/// </summary>
	public interface ISoundStorage
	{
		void loadAudioData();
		void unloadAudioData();
		AudioClip getAudioClip(string name);
	}

	public interface ISounds
	{
		/// <summary>
		/// Boolean is System.Boolean, the same type as bool, and is used for both the switch
		/// argument and the isOn result.
		/// </summary>
		void soundSwitch(Boolean isOn);
		Boolean isOn();

		// Common

		void playAchievement(float delay = 0.0f, float volume = 1.00f);
		void playBalanceMinus(float delay = 0.0f, float volume = 1.00f);
		void playBalancePlus(float delay = 0.0f, float volume = 1.00f);
		void playEnter(float delay = 0.0f, float volume = 1.00f);
		void playGift(float delay = 0.0f, float volume = 1.00f);
		void playMessage(float delay = 0.0f, float volume = 1.00f);
		void playMessageTable(float delay = 0.0f, float volume = 1.00f);
		void playToEnemy(float delay = 0.0f, float volume = 1.00f);
		void playToFriend(float delay = 0.0f, float volume = 1.00f);
		void playUncheckEnemy(float delay = 0.0f, float volume = 1.00f);

		// Billiard

		void playBilliardLoose(float delay = 0.0f, float volume = 1.00f);
		void playBilliardKeyKick(float delay = 0.0f, float volume = 1.00f);
		void playBilliardBoardKick(float delay = 0.0f, float volume = 1.00f);
		void playBilliardBallBallSoft(float delay = 0.0f, float volume = 1.00f);
		void playBilliardBallBallSlow(float delay = 0.0f, float volume = 1.00f);
		void playBilliardBallBallLob(float delay = 0.0f, float volume = 1.00f);

		// Card

		void playCardDeal(float delay = 0.0f, float volume = 1.00f);
		void playCardPrikup(float delay = 0.0f, float volume = 1.00f);
		void playCardPut(float delay = 0.0f, float volume = 1.00f);
		void playCardTake(float delay = 0.0f, float volume = 1.00f);
		void playCardTrick(float delay = 0.0f, float volume = 1.00f);
		void playCardMaryazhMy(float delay = 0.0f, float volume = 1.00f);
		void playCardMaryazhOpponent(float delay = 0.0f, float volume = 1.00f);
		void playCardJoker(float delay = 0.0f, float volume = 1.00f);

		// Domino

		void playDominoDobor(float delay = 0.0f, float volume = 1.00f);
		void playDominoMove(float delay = 0.0f, float volume = 1.00f);
		void playDominoShuffle(float delay = 0.0f, float volume = 1.00f);

		// Common 2

		void playGameOffer(float delay = 0.0f, float volume = 1.00f);
		void playGameBegin(float delay = 0.0f, float volume = 1.00f);
		void playGameEnd(float delay = 0.0f, float volume = 1.00f);
		void playPlayerIn(float delay = 0.0f, float volume = 1.00f);
		void playBetter(float delay = 0.0f, float volume = 1.00f);
		void playTimeout(float delay = 0.0f, float volume = 1.00f);
		/// <summary>
		/// Takes no parameters and pairs with playTimeout; together with stopYahtzeeDices it is one
		/// of only two stop methods, so no other effect can be cut short through this interface.
		/// </summary>
		void stopTimeout();

		// Figures

		void playFigureMove(float delay = 0.0f, float volume = 1.00f);
		void playPieceMove(float delay = 0.0f, float volume = 1.00f);

		// Nardi

		void playNardiBlotToBar(float delay = 0.0f, float volume = 1.00f);
		void playNardiDice(float delay = 0.0f, float volume = 1.00f);
		void playNardiGoFirst(float delay = 0.0f, float volume = 1.00f);
		void playNardiMove(float delay = 0.0f, float volume = 1.00f);

		// Poker

		void playPokerBet(float delay = 0.0f, float volume = 1.00f);
		void playPokerCard(float delay = 0.0f, float volume = 1.00f);
		void playPokerCheck(float delay = 0.0f, float volume = 1.00f);
		void playPokerClearBets(float delay = 0.0f, float volume = 1.00f);
		void playPokerFold(float delay = 0.0f, float volume = 1.00f);
		void playPokerWinBig(float delay = 0.0f, float volume = 1.00f);
		void playPokerWinOther(float delay = 0.0f, float volume = 1.00f);
		void playPokerWinSmall(float delay = 0.0f, float volume = 1.00f);

		// Yahtzee

		void playYahtzeeDices(float duration = 0.0f);
		void stopYahtzeeDices();

		void playYahtzeeCombX2(float delay = 0.0f, float volume = 1.00f);
		void playYahtzeeComb(float delay = 0.0f, float volume = 1.00f);
		void playYahtzeeCombNull(float delay = 0.0f, float volume = 1.00f);
	}
} // namespace SELSALIO.Common.Sound
