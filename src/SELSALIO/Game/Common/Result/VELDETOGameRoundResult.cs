using System.Collections.Generic;
using SELSALIO.Models;

namespace SELSALIO.Game.Common.Result
{
	/// <summary>
	/// End-of-round rows, one per seat in the order added: the round's score and result key, and
	/// the game's score and result key after it. Result keys are localized by the view.
	/// </summary>
	public class VELDETOGameRoundResult : VELDETOGameObject
	{
		protected class Row
		{
			public VELDETOUser m_user;
			public int m_roundScore;
			public string m_roundResult;
			public int m_gameScore;
			public string m_gameResult;
		}

		public bool m_isIntermediate;
		protected List<Row> m_rows = new List<Row>();

		public VELDETOGameRoundResult()
		{
			m_isIntermediate = false;
		}

		public static VELDETOGameRoundResult result()
		{
			return new VELDETOGameRoundResult();
		}

		public void add(VELDETOUser user, int roundScore, string roundResult, int gameScore, string gameResult = "")
		{
			Row row = new Row();
			row.m_user = user;
			row.m_roundScore = roundScore;
			row.m_roundResult = roundResult == null ? "" : roundResult;
			row.m_gameScore = gameScore;
			row.m_gameResult = gameResult == null ? "" : gameResult;
			m_rows.Add(row);
		}

		public int count()
		{
			return m_rows.Count;
		}

		public VELDETOUser user(int i)
		{
			return m_rows[i].m_user;
		}

		public int roundScore(int i)
		{
			return m_rows[i].m_roundScore;
		}

		public string roundResult(int i)
		{
			return m_rows[i].m_roundResult;
		}

		public int gameScore(int i)
		{
			return m_rows[i].m_gameScore;
		}

		public string gameResult(int i)
		{
			return m_rows[i].m_gameResult;
		}
	}
}
