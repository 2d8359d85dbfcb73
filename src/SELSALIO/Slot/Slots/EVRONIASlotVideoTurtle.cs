/*
 * Loops one character video by frame ranges. Each named play method sets a start frame, an end
 * frame and a repeat count, and Update watches for the end frame. The repeat coroutine then either
 * jumps back to the start or, once the count runs out, calls playDefault to pick a new range at
 * random. Spin start loops the look range, while spin stop stores the result and picks the lost or
 * win range by payout. m_frameStart, m_frameEnd, m_count and m_repeating are shared by play,
 * Update and repeat.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Video;
using UnityEngine.UI;
using SELSALIO.Common.Events;

namespace SELSALIO.Slot.Slots {

    public class EVRONIASlotVideoTurtle : EVRONIAObject {

        private RawImage m_image;
        private VideoPlayer m_videoPlayer;
        //
        private long m_frameStart;
        private long m_frameEnd;
        private int m_count;
        private bool m_repeating;

        /// <summary>
        /// Last spin result from onSpinStop, which stays null until the first stop; playDefault
        /// checks for null before using it.
        /// </summary>
        private VELDETOSlotSpinResult m_result;

		private void Awake() {
            m_image = GetComponent<RawImage>();
            m_videoPlayer = GetComponent<VideoPlayer>();
            m_videoPlayer.frameDropped += onFrameDropped;
        }

		private void Start() {
            eventSign("/event/slot/spin/Start", onSpinStart);
            eventSign("/event/slot/spin/Stop", onSpinStop);
            //
            playHi();
        }

        //

        protected override void onRetire() {
            eventUnsign("/event/slot/spin/Start", onSpinStart);
            eventUnsign("/event/slot/spin/Stop", onSpinStop);
            //
            base.onRetire();
        }

        //

        private void Update() {
            // One repeat per segment end: the flag clears once the jump back has landed.
            if (m_repeating && m_videoPlayer.frame < m_frameEnd) {
                m_repeating = false;
            }
            if (m_videoPlayer.isPlaying && !m_repeating) {
                // For example, playLook(5) runs frames 43 to 103, and reaching frame 103 here
                // starts repeat.
                if (m_videoPlayer.frame >= m_frameEnd) {
                    m_repeating = true;
                    Debug.Log("Update frame: " + m_videoPlayer.frame);
                    StartCoroutine("repeat");
                }
            }
        }

        public void onFrameDropped(VideoPlayer videoPlayer) {
        }

        IEnumerator repeat() {
            yield return null;
            StopCoroutine("repeat");
            //
            Debug.Log("repeat frame: " + m_videoPlayer.frame);
            // With count 2, the first end leaves 1 and jumps back to m_frameStart. The second end
            // leaves 0 and hands over to playDefault.
            m_count--;
            if (m_count <= 0) {
                playDefault();
            }
            else {
                m_videoPlayer.frame = m_frameStart;
            }
        }

        IEnumerator prepare() {
            while (m_videoPlayer.isPrepared == false) {
                yield return null;
            }
            //
            m_image.color = new Color(1f, 1f, 1f, 1f);
            m_image.texture = m_videoPlayer.texture;
            //
            StopCoroutine("prepare");
        }

        //
        public void playDefault() {
            // The upper bound is excluded, so n runs from 1 to 9. Values 1 to 3 play hair, 4 to 6
            // play look, 7 plays lost or hi, 8 plays win or hand, and 9 plays hand.
            int n = Random.Range(1, 10);
            if (n < 4) {
                playHair();
            }
            else if (n < 7) {
                playLook();
            }
            else if (n == 7) {
                // Lost is chosen only after a stored zero-win result; before any spin stop, or
                // after a win, hi plays instead.
                if (m_result != null && m_result.win() == 0) {
                    playLost();
                }
                else {
                    playHi();
                }
            }
            else if (n == 8) {
                if (m_result != null && m_result.win() > 0) {
                    playWin();
                }
                else {
                    playHand();
                }
            }
            else if (n == 9) {
                playHand();
            }
        }

        public void playHair(int count = 1) {
            play(0, 42, count);
        }

        public void playLook(int count = 1) {
            play(43, 103, count);
        }

        public void playLost(int count = 1) {
            play(104, 154, count);
        }

        public void playHi(int count = 1) {
            play(155, 205, count);
        }

        public void playWin(int count = 1) {
            play(206, 268, count);
        }

        public void playHand(int count = 1) {
            play(230, 268, count);
        }

        public void play() {
            play(0);
        }

        public void play(long frameStart) {
            // With no end frame given, the range runs to the last frame, frameCount minus 1, and
            // plays once.
            long frameEnd = (long)m_videoPlayer.frameCount - 1;
            play(frameStart, frameEnd);
        }

        public void play(long frameStart, long frameEnd, int count = 1) {
            m_frameStart = frameStart;
            m_frameEnd = frameEnd;
            m_count = count;
            m_videoPlayer.frame = frameStart;
            m_videoPlayer.Play();
            //
            if (m_videoPlayer.isPrepared == false) {
                StartCoroutine(prepare());
            }
        }

        public void clean() {
            m_image.color = new Color(1f, 1f, 1f, 0f);
            //
            m_videoPlayer.Pause();
        }

        /************************************************************************************/
        // 이벤트

        // slot
        protected void onSpinStart(LGEvent e) {
            playLook(5);
        }

        protected void onSpinStop(LGEvent e) {
            m_result = e.m_data as VELDETOSlotSpinResult;
            // Payout is compared with the current bet. With a bet of 10, a win of 40 plays the win
            // range three times, 25 plays it twice and 15 once, while 0 plays lost twice.
            if (m_result.win() == 0) {
                playLost(2);
            }
            else if (m_result.win() > m_result.model().betCurrent() * 3) {
                playWin(3);
            }
            else if (m_result.win() > m_result.model().betCurrent() * 2) {
                playWin(2);
            }
            else {
                playWin(1);
            }
        }

    }
}
