/*
 * Implements ISounds with a player that makes no sound: every method except isOn has an empty
 * body, and isOn returns true. It can be used wherever an ISounds is expected, so callers can
 * request any game's sounds without checks. Nothing they pass, whether delays, volumes or
 * durations, has any effect.
 */
using UnityEngine;

namespace SELSALIO.Common.Sound {
    public class LGAbstractSoundPlayer : EVRONIAObject, ISounds
    {
        /// <summary>
        /// The flag is ignored, so switching sound off does not change what isOn reports.
        /// </summary>
        public void soundSwitch(bool isOn) {
        }

        /// <summary>
        /// Always true, even after a soundSwitch(false) call.
        /// </summary>
        public bool isOn() {
            return true;
        }

        /// <summary>
        /// The play methods share the parameters delay then volume, defaulting to 0 and 1, so
        /// callers can pass a delay alone; nothing is scheduled or played.
        /// </summary>
        public void playAchievement(float delay = 0, float volume = 1)
        {
        }

        public void playBalanceMinus(float delay = 0, float volume = 1)
        {
        }

        public void playBalancePlus(float delay = 0, float volume = 1)
        {
        }

        public void playEnter(float delay = 0, float volume = 1)
        {
        }

        public void playGift(float delay = 0, float volume = 1)
        {
        }

        public void playMessage(float delay = 0, float volume = 1)
        {
        }

        public void playMessageTable(float delay = 0, float volume = 1)
        {
        }

        public void playToEnemy(float delay = 0, float volume = 1)
        {
        }

        public void playToFriend(float delay = 0, float volume = 1)
        {
        }

        public void playUncheckEnemy(float delay = 0, float volume = 1)
        {
        }

        public void playBilliardLoose(float delay = 0, float volume = 1)
        {
        }

        public void playBilliardKeyKick(float delay = 0, float volume = 1)
        {
        }

        public void playBilliardBoardKick(float delay = 0, float volume = 1)
        {
        }

        public void playBilliardBallBallSoft(float delay = 0, float volume = 1)
        {
        }

        public void playBilliardBallBallSlow(float delay = 0, float volume = 1)
        {
        }

        public void playBilliardBallBallLob(float delay = 0, float volume = 1)
        {
        }

        public void playCardDeal(float delay = 0, float volume = 1)
        {
        }

        public void playCardPrikup(float delay = 0, float volume = 1)
        {
        }

        public void playCardPut(float delay = 0, float volume = 1)
        {
        }

        public void playCardTake(float delay = 0, float volume = 1)
        {
        }

        public void playCardTrick(float delay = 0, float volume = 1)
        {
        }

        public void playCardMaryazhMy(float delay = 0, float volume = 1)
        {
        }

        public void playCardMaryazhOpponent(float delay = 0, float volume = 1)
        {
        }

        public void playCardJoker(float delay = 0, float volume = 1)
        {
        }

        public void playDominoDobor(float delay = 0, float volume = 1)
        {
        }

        public void playDominoMove(float delay = 0, float volume = 1)
        {
        }

        public void playDominoShuffle(float delay = 0, float volume = 1)
        {
        }

        public void playGameOffer(float delay = 0, float volume = 1)
        {
        }

        public void playGameBegin(float delay = 0, float volume = 1)
        {
        }

        public void playGameEnd(float delay = 0, float volume = 1)
        {
        }

        public void playPlayerIn(float delay = 0, float volume = 1)
        {
        }

        public void playBetter(float delay = 0, float volume = 1)
        {
        }

        public void playTimeout(float delay = 0, float volume = 1)
        {
        }

        /// <summary>
        /// Paired with playTimeout. Both are empty, so calling stop without play, or calling it
        /// twice, has no effect.
        /// </summary>
        public void stopTimeout()
        {
        }

        /// <summary>
        /// playFigureMove has two overloads. A call with one argument, such as
        /// playFigureMove(0.5f), binds to the one-parameter version below because that one needs no
        /// default filled in. Passing both delay and volume selects this one.
        /// </summary>
        public void playFigureMove(float delay = 0, float volume = 1)
        {
        }

        public void playFigureMove(float delay = 0)
        {
        }

        /// <summary>
        /// The same overload rule applies to playPieceMove: a single argument picks the delay-only
        /// version.
        /// </summary>
        public void playPieceMove(float delay = 0, float volume = 1)
        {
        }

        public void playPieceMove(float delay = 0)
        {
        }

        public void playNardiBlotToBar(float delay = 0, float volume = 1)
        {
        }

        public void playNardiDice(float delay = 0, float volume = 1)
        {
        }

        public void playNardiGoFirst(float delay = 0, float volume = 1)
        {
        }

        public void playNardiMove(float delay = 0, float volume = 1)
        {
        }

        public void playPokerBet(float delay = 0, float volume = 1)
        {
        }

        public void playPokerCard(float delay = 0, float volume = 1)
        {
        }

        public void playPokerCheck(float delay = 0, float volume = 1)
        {
        }

        public void playPokerClearBets(float delay = 0, float volume = 1)
        {
        }

        public void playPokerFold(float delay = 0, float volume = 1)
        {
        }

        public void playPokerWinBig(float delay = 0, float volume = 1)
        {
        }

        public void playPokerWinOther(float delay = 0, float volume = 1)
        {
        }

        public void playPokerWinSmall(float delay = 0, float volume = 1)
        {
        }

        /// <summary>
        /// Takes a duration instead of a delay and has no volume; stopYahtzeeDices is its
        /// counterpart.
        /// </summary>
        public void playYahtzeeDices(float duration = 0)
        {
        }

        public void stopYahtzeeDices()
        {
        }

        public void playYahtzeeCombX2(float delay = 0, float volume = 1)
        {
        }

        public void playYahtzeeComb(float delay = 0, float volume = 1)
        {
        }

        public void playYahtzeeCombNull(float delay = 0, float volume = 1)
        {
        }
    }
}
