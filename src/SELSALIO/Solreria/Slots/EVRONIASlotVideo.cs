/*
 * Overlays a video clip on a RawImage in place of a reel object. play picks a clip from the shared
 * static array. Once the player is prepared, the image is made opaque, given the video texture,
 * and the reel is hidden. A spin start event calls clean, which reverses this and pauses the
 * video, and reaching the clip's end rewinds time to 0.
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
	public class EVRONIASlotVideo : EVRONIAObject
	{
		public static VideoClip[] m_clips;
		public int m_id = 0;
		public EVRONIAObject m_reel = null;
		private RawImage m_image;
		private VideoPlayer m_videoPlayer;

		private void Awake()
		{
			m_image = GetComponent<RawImage>();
			m_videoPlayer = GetComponent<VideoPlayer>();
			m_videoPlayer.loopPointReached += endReached;
		}

		private void Start()
		{
			Debug.Log("VSlotVideo start m_id=" + m_id);
			eventSign("/event/slot/spin/Start", onSpinStart);
			eventSign("/event/slot/spin/Stop", onSpinStop);
		}

		protected override void onRetire()
		{
			eventUnsign("/event/slot/spin/Start", onSpinStart);
			eventUnsign("/event/slot/spin/Stop", onSpinStop);
			base.onRetire();
		}

		private IEnumerator prepare()
		{
			while (m_videoPlayer.isPrepared == false)
			{
				yield return null;
			}
			m_image.color = new Color(1, 1, 1, 1);
			m_image.texture = m_videoPlayer.texture;
			m_reel.gameObject.SetActive(false);
			StopCoroutine("prepare");
		}

		public void endReached(VideoPlayer videoPlayer)
		{
			videoPlayer.time = 0;
		}

		public void play(int id)
		{
			// The id is one-based, so play(1) shows m_clips[0]; m_clips is static and shared by
			// every instance.
			m_videoPlayer.clip = m_clips[id - 1];
			m_videoPlayer.Play();
			StartCoroutine(prepare());
		}

		public void clean()
		{
			m_image.color = new Color(1, 1, 1, 0);
			m_reel.gameObject.SetActive(true);
			m_videoPlayer.Pause();
		}

		protected void onSpinStart(LGEvent e)
		{
			clean();
		}

		protected void onSpinStop(LGEvent e)
		{
		}
	}
}
