using System.Collections.Generic;
using SELSALIO.Models;

namespace SELSALIO.Game.Common.Result
{
	/// <summary>
	/// End-of-game rows, one per user in the order added: cash won, rating after and before, and the
	/// server's result and reason words. An intermediate result (a player left a running game) is
	/// shown without ratings.
	/// </summary>
	public class VELDETOGameResult : VELDETOGameObject
	{
		protected class Row
		{
			public VELDETOUser m_user;
			public int m_cash;
			public double m_rateAfter;
			public double m_rateBefore;
			public string m_result;
			public string m_reason;
		}

		public bool m_isIntermediate;
		protected List<Row> m_rows = new List<Row>();

		public VELDETOGameResult()
		{
			m_isIntermediate = false;
		}

		public void add(VELDETOUser user, int cash, double rateAfter, double rateBefore, string result, string reason)
		{
			Row row = new Row();
			row.m_user = user;
			row.m_cash = cash;
			row.m_rateAfter = rateAfter;
			row.m_rateBefore = rateBefore;
			row.m_result = result == null ? "" : result;
			row.m_reason = reason == null ? "" : reason;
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

		public int cash(int i)
		{
			return m_rows[i].m_cash;
		}

		public double rateAfter(int i)
		{
			return m_rows[i].m_rateAfter;
		}

		public double rateBefore(int i)
		{
			return m_rows[i].m_rateBefore;
		}

		/// <summary>
		/// Localization key of the row's outcome: "win" gives "game.game_result_win", and a reason
		/// is appended when the server gave one ("lose" for "timeout" gives
		/// "game.game_result_lose_timeout").
		/// </summary>
		public string localizedResult(int i)
		{
			Row row = m_rows[i];
			string key = "game.game_result_" + row.m_result;
			return row.m_reason.Length > 0 ? key + "_" + row.m_reason : key;
		}
	}
}
