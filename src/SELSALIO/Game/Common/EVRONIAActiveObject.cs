/*
 * A touch-aware UI object that passes begin, move, end and cancel touches to its owning game only
 * while m_active is true. On touch start it records its index in the owner, brings itself to the
 * front and notes the time and position. touchesEnded uses that record to detect a tap and call
 * the virtual onTouch. Both hit tests convert a point into local space and check it against a box
 * of half width and half height around the local origin.
 */
using SELSALIO.Common;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace SELSALIO.Game.Common
{
    public class EVRONIAActiveObject : EVRONIAGameObject
    {
        public EVRONIAGame m_owner;

        // = owner.indexOfSubview(this)
        public int m_index;
        public bool m_active;
        public bool container;

        protected long m_now;
        protected Vector2 m_lastTouch;

		public override void touchesBegan(Vector2 touch)
		{
			if (m_active == false) return;
			
			// Read before the owner is told about the touch and before bringToFront runs.
			m_index = m_owner.indexOfSubview(this);
			m_owner.touchesBegan(this, touch);

			// bring to front.
			bringToFront();

			// next touch is onTouch
			m_now = LGCommon.now();
			m_lastTouch = touch;
        }

		public override void touchesMoved(Vector2 touch)
		{
			if (m_active == false) return;

			m_owner.touchesMoved(this, touch);
        }

		public override void touchesEnded(Vector2 touch)
		{
			if (m_active == false) return;

			m_owner.touchesEnded(this, touch);

			// Tap rule: less than 1000 units of LGCommon.now() and under 50 on each axis. Example:
			// begin at (100,100), end at (130,90) after 600 gives 600<1000, 30<50 and 10<50, so
			// onTouch fires.
			if (LGCommon.now() - m_now < 1000 && Mathf.Abs(touch.x - m_lastTouch.x) < 50 && Mathf.Abs(touch.y - m_lastTouch.y) < 50)
			{
				// Cleared before onTouch, so a second end with no new begin is checked against a
				// zero start time and a zero position.
				m_now = 0; m_lastTouch = Vector2.zero;
				onTouch();
			}
		}

		public override void touchesCancelled(Vector2 touch)
		{
			if (m_active == false) return;

			m_owner.touchesCancelled(this, touch);
		}

		public virtual void restore()
		{
		}

		protected virtual void onTouch()
		{
		}

		public virtual void swipeUp()
		{
		}

		public virtual void swipeDown()
		{
		}

		public virtual void swipeRight()
		{
		}

		public virtual void swipeLeft()
		{
		}

		public virtual void click()
		{
		}

		public override bool hitTest(Vector3 pos)
        {
            if (m_active == false) return false;

            RectTransform rect = GetComponent<RectTransform>();
            if (rect == null) return false;

            // Convert to the local space
            var localPoint = transform.worldToLocalMatrix.MultiplyPoint(pos * LGApplication.app().scale());

            // half of rect width and height
            var cx = rect.rect.width / 2;
            var cy = rect.rect.height / 2;

            // Bounds are inclusive, so a point exactly on an edge counts as a hit.
            if (localPoint.x >= -cx && localPoint.x <= cx &&
                localPoint.y >= -cy && localPoint.y <= cy)
                return true;

            return false;
        }

        public override bool hitTestAux(Vector3 pos)
        {
            if (m_active == false) return false;

            RectTransform rect = GetComponent<RectTransform>();
            if (rect == null) return false;

            // Convert to the local space
            var localPoint = transform.worldToLocalMatrix.MultiplyPoint(pos);

            // half of rect width and height
            var cx = rect.rect.width / 2;
            var cy = rect.rect.height / 2;

            if (localPoint.x >= -cx && localPoint.x <= cx &&
                localPoint.y >= -cy && localPoint.y <= cy)
                return true;

            return false;
        }
    }
}
