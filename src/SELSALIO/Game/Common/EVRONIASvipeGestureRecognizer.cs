using UnityEngine;

namespace SELSALIO.Game.Common
{
	/// <summary>
	/// Tells a swipe from the touches a hand or field forwards to it and hands it to the target
	/// (swipeUp/Down/Left/Right), which plays its current card. A touch is a swipe when it moved
	/// far enough, or when the target already decided so (m_newSwipe). An end with z below 0 is
	/// the target cancelling the touch. m_isRound rounds any direction to the nearest axis;
	/// without it only moves within 30 degrees of an axis count.
	/// </summary>
	public class EVRONIASvipeGestureRecognizer
	{
		public EVRONIAGame m_owner;
		public EVRONIAActiveObject m_target;
		public bool m_isRound;
		public bool m_newSwipe;

		// Screen points a finger has to travel for a swipe.
		protected const float MinDistance = 40f;
		protected const float AxisTolerance = 30f;

		protected bool m_tracking;
		protected Vector3 m_begin;

		public EVRONIASvipeGestureRecognizer()
		{
			m_isRound = false;
			m_newSwipe = false;
			m_tracking = false;
		}

		public void touchesBegan(Vector3 point)
		{
			m_tracking = true;
			m_newSwipe = false;
			m_begin = point;
		}

		public void touchesMoved(Vector3 point)
		{
			if (!m_tracking)
				touchesBegan(point);
		}

		public void touchesEnded(Vector3 point)
		{
			if (!m_tracking)
				return;

			m_tracking = false;
			bool decided = m_newSwipe;
			m_newSwipe = false;

			if (point.z < 0f || m_target == null)
				return;
			if (m_owner != null && !m_owner.isTouchesAvailable())
				return;

			Vector2 d = new Vector2(point.x - m_begin.x, point.y - m_begin.y);
			if (!decided && d.magnitude < MinDistance)
				return;
			if (d.sqrMagnitude == 0f)
				return;

			// Angle from the x axis folded to 0..90: near 0 is horizontal, near 90 vertical.
			float angle = Mathf.Atan2(Mathf.Abs(d.y), Mathf.Abs(d.x)) * Mathf.Rad2Deg;
			bool vertical = angle >= 45f;
			if (!m_isRound && !decided && Mathf.Abs(vertical ? 90f - angle : angle) > AxisTolerance)
				return;

			if (vertical)
			{
				if (d.y > 0f) m_target.swipeUp(); else m_target.swipeDown();
			}
			else
			{
				if (d.x > 0f) m_target.swipeRight(); else m_target.swipeLeft();
			}
		}
	}
}
