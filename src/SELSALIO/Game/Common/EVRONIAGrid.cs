using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace SELSALIO.Game.Common
{
	/// <summary>
	/// The table-conditions panel shown while a table waits for its game: one row (name, value) per
	/// condition, built from m_rowPrefab under m_content, and a button that pulses while the
	/// table waits.
	/// </summary>
	public class EVRONIAGrid : EVRONIAObject
	{
		[SerializeField] protected RectTransform m_content;
		[SerializeField] protected GameObject m_rowPrefab;
		[SerializeField] protected Button m_button;

		[System.NonSerialized] public EVRONIAGame m_owner;

		protected const float PulseScale = 0.06f;
		protected const float PulsePerSecond = 1f;

		protected List<GameObject> m_rows = new List<GameObject>();
		protected bool m_pulse;

		/// <summary>
		/// A row's first two Text children (in hierarchy order) take the name and the value.
		/// </summary>
		public void addField(string name, string value)
		{
			if (m_rowPrefab == null)
				return;

			GameObject row = Instantiate(m_rowPrefab);
			row.transform.SetParent(m_content != null ? m_content : transform, false);
			row.SetActive(true);
			m_rows.Add(row);

			Text[] texts = row.GetComponentsInChildren<Text>(true);
			if (texts.Length > 0)
				texts[0].text = name;
			if (texts.Length > 1)
				texts[1].text = value;
		}

		public void clear()
		{
			foreach (GameObject row in m_rows)
			{
				if (row != null)
					Destroy(row);
			}
			m_rows.Clear();
		}

		public void startButton()
		{
			m_pulse = true;
			if (m_button != null)
				m_button.gameObject.SetActive(true);
		}

		public void stopButton()
		{
			m_pulse = false;
			if (m_button != null)
				m_button.transform.localScale = Vector3.one;
		}

		void Update()
		{
			if (!m_pulse || m_button == null)
				return;

			float s = 1f + PulseScale * Mathf.Sin(Time.time * PulsePerSecond * 2f * Mathf.PI);
			m_button.transform.localScale = new Vector3(s, s, 1f);
		}
	}
}
