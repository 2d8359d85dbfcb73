/*
 * Drives a character video on a RawImage by playing frame ranges of one clip, each a named
 * animation repeated a set number of times. play stores the range and repeat count and seeks to
 * its start. Update watches for the frame reaching the range end and starts repeat, which either
 * seeks back to the start or, once the count runs out, lets playDefault pick the next range at
 * random. Spin events override this: spin start loops the look range five times, and spin stop
 * stores the result and picks a lost or win range by its win amount, which later also steers
 * playDefault.
 */
using System.Collections;
using System.Collections.Generic;
using SELSALIO.Common;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using SELSALIO.Common.Events;

namespace SELSALIO.Solreria.Slots
{
	public class EVRONIASlotVideoTurtle : EVRONIAObject
	{
		private RawImage m_image;
		private VideoPlayer m_videoPlayer;
		private long m_frameStart = 0;
		private long m_frameEnd = 0;
		private int m_count = 0;
		/// <summary>
		/// Set once a range end has been handled, so Update starts repeat only once per pass;
		/// cleared when the frame falls back below the end after the seek.
		/// </summary>
		private bool m_repeating = false;
		private VELDETOSlotSpinResult m_result = null;

		private void Awake()
		{
			m_image = GetComponent<RawImage>();
			m_videoPlayer = GetComponent<VideoPlayer>();
			m_videoPlayer.frameDropped += onFrameDropped;
		}

		private void Start()
		{
			eventSign("/event/slot/spin/Start", onSpinStart);
			eventSign("/event/slot/spin/Stop", onSpinStop);
			playHi();
		}

		protected override void onRetire()
		{
			eventUnsign("/event/slot/spin/Start", onSpinStart);
			eventUnsign("/event/slot/spin/Stop", onSpinStop);
			base.onRetire();
		}

		private void Update()
		{
			if (m_repeating && m_videoPlayer.frame < m_frameEnd)
			{
				m_repeating = false;
			}
			if (!m_repeating && m_videoPlayer.isPlaying && m_videoPlayer.frame >= m_frameEnd)
			{
				m_repeating = true;
				Debug.Log("Update frame: " + m_videoPlayer.frame);
				StartCoroutine("repeat");
			}
		}

		public void onFrameDropped(VideoPlayer videoPlayer)
		{
		}

		private IEnumerator repeat()
		{
			yield return null;
			StopCoroutine("repeat");
			Debug.Log("repeat frame: " + m_videoPlayer.frame);
			m_count--;
			if (m_count <= 0)
			{
				playDefault();
			}
			else
			{
				m_videoPlayer.frame = m_frameStart;
			}
		}

		private IEnumerator prepare()
		{
			while (m_videoPlayer.isPrepared == false)
			{
				yield return null;
			}
			m_image.color = new Color(1, 1, 1, 1);
			m_image.texture = m_videoPlayer.texture;
			StopCoroutine("prepare");
		}

		public void playDefault()
		{
			// Integer Random.Range excludes its maximum, so r is 1 to 9: 1-3 hair, 4-6 look, 7
			// lost or hi, 8 win or hand, 9 hand.
			int r = Random.Range(1, 10);
			if (r < 4)
			{
				playHair();
			}
			else if (r < 7)
			{
				playLook();
			}
			else if (r == 7)
			{
				if (m_result != null && m_result.win() == 0)
				{
					playLost();
				}
				else
				{
					playHi();
				}
			}
			else if (r == 8)
			{
				if (m_result != null && m_result.win() > 0)
				{
					playWin();
				}
				else
				{
					playHand();
				}
			}
			else if (r == 9)
			{
				playHand();
			}
		}

		public void playHair(int count = 1)
		{
			play(0, 42, count);
		}

		public void playLook(int count = 1)
		{
			play(43, 103, count);
		}

		public void playLost(int count = 1)
		{
			play(104, 154, count);
		}

		public void playHi(int count = 1)
		{
			play(155, 205, count);
		}

		public void playWin(int count = 1)
		{
			play(206, 268, count);
		}

		public void playHand(int count = 1)
		{
			play(230, 268, count);
		}

		public void play()
		{
			play(0);
		}

		public void play(long frameStart)
		{
			long frameEnd = (long)m_videoPlayer.frameCount - 1;
			play(frameStart, frameEnd);
		}

		public void play(long frameStart, long frameEnd, int count = 1)
		{
			m_frameStart = frameStart;
			m_frameEnd = frameEnd;
			m_count = count;
			m_videoPlayer.frame = frameStart;
			m_videoPlayer.Play();
			if (m_videoPlayer.isPrepared == false)
			{
				StartCoroutine(prepare());
			}
		}

		public void clean()
		{
			m_image.color = new Color(1, 1, 1, 0);
			m_videoPlayer.Pause();
		}

		protected void onSpinStart(LGEvent e)
		{
			playLook(5);
		}

		protected void onSpinStop(LGEvent e)
		{
			m_result = e.m_data as VELDETOSlotSpinResult;
			// A win above three bets plays win three times, above two bets twice, else once; with
			// a bet of 10, wins of 35, 25 and 15 give 3, 2 and 1 repeats.
			if (m_result.win() == 0)
			{
				playLost(2);
			}
			else if (m_result.win() > m_result.model().betCurrent() * 3)
			{
				playWin(3);
			}
			else if (m_result.win() > m_result.model().betCurrent() * 2)
			{
				playWin(2);
			}
			else
			{
				playWin();
			}
		}
	}
}
