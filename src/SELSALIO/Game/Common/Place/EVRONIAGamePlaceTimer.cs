using UnityEngine;
using UnityEngine.UI;

namespace SELSALIO.Game
{
	/// <summary>
	/// A seat's countdown: a ring filled by the part of the time left and a label with it. The
	/// owner sets the full time and pushes the time left; between pushes a running timer counts
	/// down on its own. Times are in the owner's unit, m_unitsPerSecond of them a second (1 for
	/// the seat clocks in seconds, 1000 for the poker wait in ms).
	/// </summary>
	public class EVRONIAGamePlaceTimer : EVRONIAObject
	{
		[SerializeField] protected Image m_fill;
		[SerializeField] protected Text m_label;
		[SerializeField] protected int m_unitsPerSecond = 1;

		protected int m_time;
		protected float m_current;
		protected bool m_running;

		public void setTime(int time)
		{
			m_time = time;
			redraw();
		}

		public void setCurrentTime(int time)
		{
			m_current = time;
			redraw();
		}

		public void start()
		{
			m_running = true;
		}

		public void stop()
		{
			m_running = false;
		}

		void Update()
		{
			if (!m_running || m_current <= 0f)
				return;

			m_current = Mathf.Max(0f, m_current - Time.deltaTime * m_unitsPerSecond);
			redraw();
		}

		// The label shows whole seconds left as m:ss, 75 s as "1:15".
		protected void redraw()
		{
			if (m_fill != null)
				m_fill.fillAmount = m_time > 0 ? m_current / m_time : 0f;

			if (m_label != null)
			{
				int seconds = Mathf.CeilToInt(m_current / Mathf.Max(1, m_unitsPerSecond));
				m_label.text = (seconds / 60).ToString() + ":" + (seconds % 60).ToString("00");
			}
		}
	}
}
