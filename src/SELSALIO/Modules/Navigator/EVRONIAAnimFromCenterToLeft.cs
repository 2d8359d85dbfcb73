/*
 * Slides a UI panel left from x = 0 by the width of its parent RectTransform, driven by a caller
 * that ticks it. The base class turns accumulated time into a progress fraction. The subclass
 * decides what moves: with an EVRONIALayout on the same object it moves mainContentPlace and, if
 * present, BG; otherwise it moves this transform. Call lgStart first, because it fetches the
 * layout and sets the start position. Then call lgUpdate each frame until it returns true, and
 * finally lgStop to snap to the end.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SELSALIO.Modules.Navigator {
	public class EVRONIAAnimBase : MonoBehaviour {

		/// <summary>
		/// Duration in the same units as the dt passed to lgUpdate; progress is curTime divided by
		/// this.
		/// </summary>
		public float length = 1f;
		public float curTime;

		public OnAnimFin onAnimFin;
		public delegate void OnAnimFin(int a);

		protected EVRONIALayout m_layout;
		
		protected virtual void onLgStart () { }
		protected virtual void onLgStop () { }
		protected virtual void onLgUpdate(float t) { }

		
		public void lgStart () {
			m_layout = GetComponent<EVRONIALayout> ();
			onLgStart();
		}
		public void lgStop () {
			onLgStop();
		}
		/// <summary>
		/// Progress is not clamped here. With length 0.5 and dt 0.2, t goes 0.4, 0.8, 1.2, and the
		/// third call returns true. Vector3.Lerp in the subclass clamps t to 0..1, so an overshoot
		/// does not move past the end.
		/// </summary>
		public bool lgUpdate (float dt) {
			curTime += dt;
			float t = curTime / length;
			onLgUpdate(t);
			return t >= 1f; //終了ならtrue
		}

	}

	public class EVRONIAAnimFromCenterToLeft : EVRONIAAnimBase {

		protected Vector3 startPosition;
		protected Vector3 endPosition;

		protected Vector3 startBGPosition;
		protected Vector3 endBGPosition;
		
		protected override void onLgStart () {
			if (m_layout != null) {
				startPosition = new Vector3 (0, m_layout.mainContentPlace.localPosition.y, m_layout.mainContentPlace.localPosition.z);
				// The end point keeps y and z and moves x left by the parent's width, so a parent
				// 800 wide gives x = -800. The parent must have a RectTransform.
				endPosition = startPosition - Vector3.right * transform.parent.GetComponent<RectTransform>().rect.width;
				m_layout.mainContentPlace.localPosition = startPosition;

				if(m_layout.BG != null) {
					startBGPosition = new Vector3 (0, m_layout.BG.localPosition.y, m_layout.BG.localPosition.z);
					endBGPosition = startBGPosition - Vector3.right * transform.parent.GetComponent<RectTransform>().rect.width;
					m_layout.BG.localPosition = startBGPosition;
				}
			}
			else {
				startPosition = Vector3.zero;
				endPosition = -Vector3.right * transform.parent.GetComponent<RectTransform>().rect.width;
				transform.localPosition = startPosition;
			}
		}
		protected override void onLgStop () {
			if (m_layout != null) {
				m_layout.mainContentPlace.localPosition = endPosition;
				if(m_layout.BG != null) {
					m_layout.BG.localPosition = endBGPosition;
				}
			}
			else {
				transform.localPosition = endPosition;
			}
		}
		protected override void onLgUpdate(float t) {
			if (m_layout != null) {
				m_layout.mainContentPlace.localPosition = Vector3.Lerp(startPosition, endPosition, t);
				if(m_layout.BG != null) {
					m_layout.BG.localPosition = Vector3.Lerp(startBGPosition, endBGPosition, t);
				}
			}
			else {
				transform.localPosition = Vector3.Lerp(startPosition, endPosition, t);
			}
		}
	}
}
