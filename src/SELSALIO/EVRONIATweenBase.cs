using System;
using System.Collections.Generic;
using UnityEngine;

namespace SELSALIO
{
	/// <summary>
	/// Base of the tweening views: the easing methods and one running tween per channel (move,
	/// scale, ...). A Ticker component on the same object steps them every frame, so a view's own
	/// Update does not stop its tweens, and they pause while the object is inactive.
	/// </summary>
	public abstract class EVRONIATweenBase : MonoBehaviour
	{
		public enum Method
		{
			Linear = 0,
			EaseIn = 1,
			EaseOut = 2,
			EaseInOut = 3,
			BounceIn = 4,
			BounceOut = 5,
		}

		// Eased progress for linear progress t (0..1); 1 always gives exactly 1
		public static float ease(Method method, float t)
		{
			if (t >= 1f)
				return 1f;
			if (t <= 0f)
				return 0f;

			switch (method)
			{
				case Method.EaseIn:		return 1f - Mathf.Sin(0.5f * Mathf.PI * (1f - t));
				case Method.EaseOut:	return Mathf.Sin(0.5f * Mathf.PI * t);
				case Method.EaseInOut:	return t - Mathf.Sin(2f * Mathf.PI * t) / (2f * Mathf.PI);
				case Method.BounceIn:	return 1f - bounce(1f - t);
				case Method.BounceOut:	return bounce(t);
			}
			return t;
		}

		private static float bounce(float t)
		{
			if (t < 1f / 2.75f)
				return 7.5625f * t * t;
			if (t < 2f / 2.75f)
			{
				t -= 1.5f / 2.75f;
				return 7.5625f * t * t + 0.75f;
			}
			if (t < 2.5f / 2.75f)
			{
				t -= 2.25f / 2.75f;
				return 7.5625f * t * t + 0.9375f;
			}
			t -= 2.625f / 2.75f;
			return 7.5625f * t * t + 0.984375f;
		}

		/// <summary>
		/// One tween: waits m_delay seconds, captures its start value (m_start), then applies the
		/// eased progress over m_time seconds. The user callbacks m_begin and m_end run from the
		/// frame step, never from inside the call that started the tween.
		/// </summary>
		protected class Tween
		{
			public float	m_delay;
			public float	m_time;
			public float	m_elapsed;
			public Method	m_method;
			public bool		m_begun;
			public Action			m_start;
			public Action<float>	m_apply;
			public Action			m_begin;
			public Action			m_end;

			// false once the tween has reached its target
			public bool step(float dt)
			{
				if (m_delay > 0f)
				{
					m_delay -= dt;
					if (m_delay > 0f)
						return true;
					dt = -m_delay;
				}
				if (!m_begun)
				{
					m_begun = true;
					m_start();
				}
				if (m_begin != null)
				{
					Action begin = m_begin;
					m_begin = null;
					begin();
				}

				m_elapsed += dt;
				float progress = m_time > 0f ? Mathf.Min(m_elapsed / m_time, 1f) : 1f;
				m_apply(ease(m_method, progress));
				return progress < 1f;
			}
		}

		private Dictionary<string, Tween> m_tweens = new Dictionary<string, Tween>();
		private Ticker m_ticker;

		// Replaces the channel's running tween (its end callback is not called). Without time and
		// delay the target is applied at once; the callbacks still follow on the next frame.
		protected void tweenRun(string channel, Tween tween)
		{
			m_tweens[channel] = tween;
			if (tween.m_time <= 0f && tween.m_delay <= 0f)
			{
				tween.m_begun = true;
				tween.m_start();
				tween.m_apply(1f);
			}

			if (m_ticker == null)
			{
				m_ticker = gameObject.AddComponent<Ticker>();
				m_ticker.m_owner = this;
			}
			m_ticker.enabled = true;
		}

		private bool isRunning(string channel, Tween tween)
		{
			Tween current;
			return m_tweens.TryGetValue(channel, out current) && current == tween;
		}

		// true while any tween is left
		private bool tweenStep(float dt)
		{
			foreach (KeyValuePair<string, Tween> item in new List<KeyValuePair<string, Tween>>(m_tweens))
			{
				Tween tween = item.Value;
				// a callback earlier in this step may have replaced it
				if (!isRunning(item.Key, tween) || tween.step(dt) || !isRunning(item.Key, tween))
					continue;

				m_tweens.Remove(item.Key);
				if (tween.m_end != null)
					tween.m_end();
			}
			return m_tweens.Count > 0;
		}

		public class Ticker : MonoBehaviour
		{
			// not copied by Instantiate: a copied ticker stays idle and the copy adds its own
			[NonSerialized]
			public EVRONIATweenBase m_owner;

			void Update()
			{
				enabled = m_owner != null && m_owner.tweenStep(Time.deltaTime);
			}
		}
	}
}
