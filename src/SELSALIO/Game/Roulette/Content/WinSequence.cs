/*
 * Shows the roulette history and the latest result in text fields held by EVRONIARoulettePrefabs.
 * Each roulette state change stores the model and draws the history, until the history has been
 * drawn once. After that, only showResult redraws it; Wheel schedules that call after a spin ends,
 * and it also prints the result number in its color. checkRed decides red by looking the number up
 * in a fixed list.
 */
using SELSALIO.Game.Roulette.Common;
using SELSALIO.Common.Events;
using SELSALIO.Game.Roulette;
using UnityEngine;
using UnityEngine.UI;
using System;

namespace SELSALIO.Game.Roulette.Content
{
	public class WinSequence : EVRONIAObject
	{
        private VELDETORoulette m_model;
        /// <summary>
        /// The 18 numbers shown in red; any other value, 0 included, counts as not red.
        /// </summary>
        private int[] redNumbers = {1, 3, 5, 7, 9, 12, 14, 16, 18, 19, 21, 23, 25, 27, 30, 32, 34, 36};

        /// <summary>
        /// Set after the first fillHistory that gets past its null check, so later state changes
        /// stop redrawing the history.
        /// </summary>
        protected bool m_isFillHistory;

		protected override void onStart()
		{
			base.onStart ();
            m_isFillHistory = false;
            eventSign("/event/roulette/change/state", onChangeState);
		}

        protected void onChangeState(LGEvent e)
        {
            m_model = e.m_data as VELDETORoulette;
            if (!m_isFillHistory)
            {
                fillHistory();
            }
        }

        protected override void onRetire()
        {
            eventUnsign("/event/roulette/change/state", onChangeState);
            base.onRetire();
        }

		public void showResult()
		{
            // No state change has arrived yet, so there is no model to read.
            if (m_model == null)
            {
                return;
            }

            fillHistory();
            fillResult();
		}

        /// <summary>
        /// Writes past results into three parallel columns (red, black, zero), one line per result.
        /// Each number appears only in its own column, and blanks keep the lines aligned. A history
        /// value of 37 is shown as 0 in the zero column.
        /// </summary>
        public void fillHistory()
        {
            if (m_model.m_history == null)
            {
                return;
            }
            
            // count is the highest index shown, at most 8. An empty history gives -1, so the loop
            // does not run and all three columns are cleared.
            int count = Mathf.Min(m_model.m_history.Count - 1, 8);
            int start = 0;
            
            // In the bet-stop state, entry 0 is left out.
            if (m_model.m_state == VELDETORoulette.LGRouletteState.LGRouletteStateBetStop)
            {
                start = 1;
            }
            
            string redTxt = "";
            string blackTxt = "";
            string zeroTxt = "";
            
            // Walks from the highest index down to start. E.g. history 5, 37, 12 outside bet stop
            // gives a red column of 12, blank, 5; a black column of blanks; and a zero column of
            // blank, 0, blank, with lines joined by newlines.
            for (int i = count; i >= start; i--)
            {
                if (m_model.m_history[i] == 37)
                {
                    redTxt += " ";
                    blackTxt += " ";
                    zeroTxt += "0";
                }
                else
                {
                    bool red = checkRed(m_model.m_history[i]);
                    redTxt += red ? m_model.m_history[i].ToString() : " ";
                    blackTxt += red ? " " : m_model.m_history[i].ToString();
                    zeroTxt += " ";
                }
                // No newline is added after the last line.
                if (i > start)
                {
                    redTxt += "\n";
                    blackTxt += "\n";
                    zeroTxt += "\n";
                }
            }
            
            EVRONIARoulettePrefabs.redHistoryText.text = redTxt;
            EVRONIARoulettePrefabs.blackHistoryText.text = blackTxt;
            EVRONIARoulettePrefabs.zeroHistoryText.text = zeroTxt;
            
            m_isFillHistory = true;
        }

        /// <summary>
        /// With no arguments, the result and the win flag come from the model's last number and
        /// lastWin. A caller can pass both to show any number.
        /// </summary>
        public void fillResult(int result = -1, bool isWin = true)
        {
            if (result == -1)
            {
                if (m_model == null)
                {
                    return;
                }
                result = m_model.m_numberLastOnRoulette;
                isWin = m_model.lastWin() > 0;
            }
            
            CameraManager.getInstance().Bet();
            
            if (isWin)
            {
                AudioManager.getInstance().PlayWin();
            }
            
            bool red = checkRed(result);
            
            EVRONIARoulettePrefabs.resultText.text = result.ToString();
            // Red is checked first, then 0 is shown green; every other value, 37 included, is
            // shown white.
            if (red)
            {
                EVRONIARoulettePrefabs.resultText.color = Color.red;
            }
            else if (result == 0)
            {
                EVRONIARoulettePrefabs.resultText.color = Color.green;
            }
            else
            {
                EVRONIARoulettePrefabs.resultText.color = Color.white;
            }
        }

        /// <summary>
        /// Trims each column to its first six lines when it has more. Then the latest number goes
        /// at the top of its color column, and a blank line at the top of the other.
        /// </summary>
        protected void fillHistoryOld(VELDETORoulette model)
        {
            int num = model.m_numberLastOnRoulette;
            bool isred = checkRed(num);
            string[] red = EVRONIARoulettePrefabs.redHistoryText.text.Split('\n');
            if (red.Length > 6)
            {
                string text = "";
                for (int i = 0; i < 6; i++)
                {
                    if (i > 0)
                    {
                        text += "\n";
                    }
                    text += red[i];
                }
                EVRONIARoulettePrefabs.redHistoryText.text = text;
            }
            string[] black = EVRONIARoulettePrefabs.blackHistoryText.text.Split('\n');
            if (black.Length > 6)
            {
                string text = "";
                for (int i = 0; i < 6; i++)
                {
                    if (i > 0)
                    {
                        text += "\n";
                    }
                    text += black[i];
                }
                EVRONIARoulettePrefabs.blackHistoryText.text = text;
            }
            if (isred)
            {
                EVRONIARoulettePrefabs.redHistoryText.text = num + "\n" + EVRONIARoulettePrefabs.redHistoryText.text;
                EVRONIARoulettePrefabs.blackHistoryText.text = " \n" + EVRONIARoulettePrefabs.blackHistoryText.text;
            }
            else
            {
                EVRONIARoulettePrefabs.blackHistoryText.text = num + "\n" + EVRONIARoulettePrefabs.blackHistoryText.text;
                EVRONIARoulettePrefabs.redHistoryText.text = "\n" + EVRONIARoulettePrefabs.redHistoryText.text;
            }
        }

        /// <summary>
        /// A linear search over the 18 red numbers.
        /// </summary>
        protected bool checkRed(int num)
        {
            bool isRed = false;
            for (int i = 0; i < redNumbers.Length; i++)
            {
                if (redNumbers[i] == num)
                {
                    isRed = true;
                    break;
                }
            }
            return isRed;
        }
	}
}
