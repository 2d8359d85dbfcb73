/*
 * Plays a clip from a static clip array shared by all instances, on top of a reel object. play
 * sets the clip and starts the player. The prepare coroutine then waits until the player is ready,
 * makes the image opaque, shows the video texture and hides the reel. On each spin-start event,
 * clean fades the image out and shows the reel again.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Video;
using UnityEngine.UI;
using SELSALIO.Common.Events;

namespace SELSALIO.Slot.Slots {

    public class EVRONIASlotVideo : EVRONIAObject {

        public int m_id;
        public EVRONIAObject m_reel;
        //
        public static VideoClip[] m_clips;
        private RawImage m_image;
        private VideoPlayer m_videoPlayer;

		private void Awake() {
            m_image = GetComponent<RawImage>();
            m_videoPlayer = GetComponent<VideoPlayer>();
            // At the clip's end the player calls endReached, which sets the time back to 0.
            m_videoPlayer.loopPointReached += endReached;
        }

		private void Start() {
            Debug.Log("VSlotVideo start m_id=" + m_id);
            // The paths and handlers subscribed here are dropped in onRetire.
            eventSign("/event/slot/spin/Start", onSpinStart);
            eventSign("/event/slot/spin/Stop", onSpinStop);
        }

        //

        protected override void onRetire() {
            eventUnsign("/event/slot/spin/Start", onSpinStart);
            eventUnsign("/event/slot/spin/Stop", onSpinStop);
            //
            base.onRetire();
        }

        //

        IEnumerator prepare() {
            // Checked once per frame, so the image and reel switch only once the player reports
            // prepared.
            while (m_videoPlayer.isPrepared == false) {
                yield return null;
            }
            //
            m_image.color = new Color(1f, 1f, 1f, 1f);
            m_image.texture = m_videoPlayer.texture;
            //
            m_reel.gameObject.SetActive(false);
            //
            StopCoroutine("prepare");
        }

        public void endReached(VideoPlayer videoPlayer) {
            videoPlayer.time = 0;
        }

        public void play(int id) {
            // Ids start at 1: id 1 takes m_clips[0], and id 3 takes m_clips[2].
            m_videoPlayer.clip = m_clips[id - 1];
            m_videoPlayer.Play();
            //
            StartCoroutine(prepare());
        }

        /// <summary>
        /// Alpha 0 hides the image while the player is paused, so the last frame stays in the
        /// texture without showing; the reel is shown again.
        /// </summary>
        public void clean() {
            m_image.color = new Color(1f, 1f, 1f, 0f);
            m_reel.gameObject.SetActive(true);
            //
            m_videoPlayer.Pause();
        }

        /************************************************************************************/
        // 이벤트

        // slot
        protected void onSpinStart(LGEvent e) {
            // Every spin start hides the video and brings the reel back.
            clean();
        }

        protected void onSpinStop(LGEvent e) {
        }

    }
}
