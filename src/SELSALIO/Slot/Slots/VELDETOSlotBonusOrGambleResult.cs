/*
 * Carries the outcome of a finished bonus or gamble: the bonus id, the amount won and an optional
 * payload. They are set once in the constructor and read back through getter methods.
 */
using UnityEngine;
using SELSALIO.Common;
using SELSALIO.Models;

namespace SELSALIO.Slot.Slots
{
	public class VELDETOSlotBonusOrGambleResult : LGObject
	{
		private int m_id;
		private long m_win;
		private object m_data;

		public VELDETOSlotBonusOrGambleResult(int id, long win, object data = null)
		{
			m_id = id;
			m_win = win;
			m_data = data;
		}

		public int id()
		{
			return m_id;
		}

		public long win()
		{
			return m_win;
		}

		public object data()
		{
			return m_data;
		}
	}
}
