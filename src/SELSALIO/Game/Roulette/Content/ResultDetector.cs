/*
 * Detects the pocket where the ball settles. While the ball stays in this trigger and the shared
 * movingBall flag is set, a counter grows each physics step. At 25 steps it sets the wheel to
 * Stopping; past 90 it highlights this number, sums flightOfChips over every bet space and reports
 * the result.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;
using SELSALIO.Game;

namespace SELSALIO.Game.Roulette.Content
{
	public class ResultDetector : MonoBehaviour
	{
		public static bool movingBall = false;
		private bool hitting = false;
		private int hitTime = 0;
		public int m_number;
		public Wheel wheel;

		void OnTriggerEnter (Collider col)
		{
			if (col.gameObject.name == "ball")
				hitting = true;
		}

		void OnTriggerExit (Collider col)
		{
			if (col.gameObject.name == "ball")
				hitting = false;
		}
		
		void FixedUpdate ()
		{
			if (hitting && movingBall) {
				hitTime++;
				if (hitTime == 25) {
					wheel.m_state = Wheel.StateSpin.Stopping;
				}
			} else {
				// Any exit or cleared flag restarts the count.
				hitTime = 0;
			}

			if (hitTime > 90) {

				if (GameObject.Find ("high" + m_number.ToString ()))
					GameObject.Find ("high" + m_number.ToString ()).GetComponent<MeshRenderer> ().enabled = true;
				EVRONIARoulettePrefabs.spaces [m_number + 1].GetComponent<MeshRenderer> ().enabled = true;
				int win_sequence = 0;
				foreach (KeyValuePair<int, SELSALIO.Game.Roulette.Content.EVRONIARouletteBetSpace> item in EVRONIARoulettePrefabs.spaces) {
					win_sequence += item.Value.flightOfChips (m_number);
				}
				GameObject.Find ("WinSequence").GetComponent<WinSequence> ().fillResult (m_number, win_sequence > 0);
				// Clearing the flag zeroes hitTime next step, so each spin reports once.
				movingBall = false;
			}
		}
	}
}
