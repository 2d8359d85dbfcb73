using UnityEngine;
using UnityEngine.UI;

namespace SELSALIO.Game.Common.Place
{
	/// <summary>
	/// One coloured glow around a seat. The seat keeps one per colour and shows the one matching
	/// its light: Light glows dim, Shine full, Active pulses (the seat whose turn it is).
	/// </summary>
	public class EVRONIAGamePlaceShine : EVRONIAObject
	{
		protected enum State { Light, Shine, Active }

		[SerializeField] protected Image m_image;

		protected const float LightAlpha = 0.4f;
		protected const float PulsePerSecond = 1.5f;

		protected State m_state = State.Light;
		protected Color m_color = Color.white;

		public void setShineRed()
		{
			setColor(new Color(0.9f, 0.15f, 0.1f));
		}

		public void setShineGreen()
		{
			setColor(new Color(0.2f, 0.85f, 0.2f));
		}

		public void setShineBlue()
		{
			setColor(new Color(0.2f, 0.45f, 0.95f));
		}

		public void setShineYellow()
		{
			setColor(new Color(1f, 0.85f, 0.1f));
		}

		public void setShineWhite()
		{
			setColor(Color.white);
		}

		public void setStateLight()
		{
			m_state = State.Light;
			apply(LightAlpha);
		}

		public void setStateShine()
		{
			m_state = State.Shine;
			apply(1f);
		}

		public void setStateActive()
		{
			m_state = State.Active;
			apply(1f);
		}

		protected void setColor(Color color)
		{
			m_color = color;
			apply(m_state == State.Light ? LightAlpha : 1f);
		}

		// Active swings between the dim and the full glow.
		void Update()
		{
			if (m_state != State.Active)
				return;

			float wave = 0.5f + 0.5f * Mathf.Sin(Time.time * PulsePerSecond * 2f * Mathf.PI);
			apply(LightAlpha + (1f - LightAlpha) * wave);
		}

		protected void apply(float alpha)
		{
			Image image = m_image != null ? m_image : GetComponent<Image>();
			if (image != null)
				image.color = new Color(m_color.r, m_color.g, m_color.b, alpha);
		}
	}
}
