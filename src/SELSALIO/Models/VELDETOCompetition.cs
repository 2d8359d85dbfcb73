/*
 * Tracks the state of two named competitions, "win" and "rate", for the one game whose id was
 * resolved from the handle at construction. Each message handler first drops data for any other
 * game by returning an empty string. It then parses the LGData attributes, writes the matching set
 * of fields and returns the competition name. A name other than "win" or "rate" changes nothing
 * but is still returned. update, run and info refresh the current round and stamp its update time.
 * end resets the player's own standing, and result stores the finished round's outcome in the
 * separate Last fields without touching the timestamps.
 */
using SELSALIO.Common;
using SELSALIO.Config;
using System.Collections.Generic;

namespace SELSALIO.Models
{
	public class VELDETOCompetition : VELDETOObject
	{
		public int m_gameId;
		public string m_gameHandle;
		public int m_chartSize;

		public int m_idWin;
		public int m_prizeWin;
		public int m_durationWin;
		public int m_durationWin1;
		public string m_progressWin;
		public int m_procentWin;
		public string m_statusWin;
		public int m_lastPrizeWin;

		public int m_selfPlaceWin;
		public double m_selfValueWin;
		public string m_selfProgressWin;
		public int m_selfProcentWin;
		public int m_selfLastPlaceWin;
		public double m_selfLastValueWin;

		/// <summary>
		/// Win and rate each keep three lists: update, run and info rebuild m_topList* and
		/// m_topChart*, while result rebuilds m_topChartLast*.
		/// </summary>
		public List<VELDETOCompetitionUser> m_topListWin;
		public List<VELDETOCompetitionUser> m_topChartWin;
		public List<VELDETOCompetitionUser> m_topChartLastWin;

		public int m_idRate;
		public int m_prizeRate;
		public int m_durationRate;
		public int m_durationRate1;
		public string m_progressRate;
		public int m_procentRate;
		public string m_statusRate;
		public int m_lastPrizeRate;

		public int m_selfPlaceRate;
		public double m_selfValueRate;
		public string m_selfProgressRate;
		public int m_selfProcentRate;
		public int m_selfLastPlaceRate;
		public double m_selfLastValueRate;

		public List<VELDETOCompetitionUser> m_topListRate;
		public List<VELDETOCompetitionUser> m_topChartRate;
		public List<VELDETOCompetitionUser> m_topChartLastRate;

		/// <summary>
		/// Set from LGCommon.now() by update, run, info and end for the matching name; result
		/// leaves them unchanged.
		/// </summary>
		public long m_updateTimeWin;
		public long m_updateTimeRate;

		public long m_timeout = 1 * 60 * 1000;

		/// <summary>
		/// Creating the lists here lets every handler Clear and refill them without null checks;
		/// size is only stored by this class.
		/// </summary>
		public VELDETOCompetition(string handle, int size)
		{
			m_gameId = LGConfig.gameId(handle);
			m_gameHandle = handle;
			m_chartSize = size;

			m_topChartWin = new List<VELDETOCompetitionUser>();
			m_topChartLastWin = new List<VELDETOCompetitionUser>();
			m_topListWin = new List<VELDETOCompetitionUser>();
			m_topChartRate = new List<VELDETOCompetitionUser>();
			m_topChartLastRate = new List<VELDETOCompetitionUser>();
			m_topListRate = new List<VELDETOCompetitionUser>();
		}

		/// <summary>
		/// Refreshes the named round and the player's own standing from an update message.
		/// </summary>
		public string update(LGData comp)
		{
			// Returning "" lets the caller tell a message for another game apart from one that was
			// handled.
			if (comp.attrInt("game") != m_gameId)
			{
				return "";
			}
			int id = comp.attrInt("id");
			string[] chart = comp.attrStr("chart").Split(';');
			string[] list = comp.attrStr("list").Split(';');
			string name = comp.attrStr("name");
			double userValue = comp.attrDouble("user_value");
			string userProgress_str = comp.attrStr("user_progress");
			// user_progress holds "done:total:percent". "3:5:60" gives the text "3/5" and
			// userComplete 60; a value with no colon is kept as it is, with userComplete 0.
			string[] userProgress_array = userProgress_str.Split(':');
			int userComplete = (userProgress_array.Length >= 3) ? LGCommon.stringToInt(userProgress_array[2]) : 0;
			userProgress_str = (userProgress_array.Length >= 2) ? userProgress_array[0] + "/" + userProgress_array[1] : userProgress_str;
			string duration_str = comp.attrStr("duration");
			// duration holds "start:end" and the result is end minus start, so "1000:4600" gives
			// 3600; the attribute is expected to contain a colon.
			int duration = LGCommon.stringToInt(duration_str.Split(':')[1]) - LGCommon.stringToInt(duration_str.Split(':')[0]);
			// When a "place" attribute is present it supplies both places, taking precedence over
			// user_place and user_place_chart.
			int userPlace = (comp.isAttr("place")) ? comp.attrInt("place") : comp.attrInt("user_place");
			int userPlaceChart = (comp.isAttr("place")) ? comp.attrInt("place") : comp.attrInt("user_place_chart");
			string complete_str = comp.attrStr("progress");
			string[] complete_array = complete_str.Split(':');
			complete_str = (complete_array.Length >= 2) ? complete_array[0] + "/" + complete_array[1] : complete_str;
			// A "done:total" progress becomes an integer percent, so "3:4" gives 75 and the text
			// "3/4"; a single value is parsed directly as the percent.
			int complete = (complete_array.Length >= 2) ? LGCommon.stringToInt(complete_array[0]) * 100 / LGCommon.stringToInt(complete_array[1]) : LGCommon.stringToInt(complete_str);
			// Integer division drops any remainder: a prize of 250 gives 2.
			int prizeCount = comp.attrInt("prize") / 100;

			if (name == "win")
			{
				m_updateTimeWin = LGCommon.now();

				m_idWin = id;
				m_prizeWin = prizeCount;
				m_progressWin = complete_str;
				m_procentWin = complete;
				m_durationWin = duration;

				// The list is cleared even when the message has no chart, so an empty attribute
				// empties it. The != "" guard is needed because splitting an empty string yields
				// one empty element, which lgCompUser cannot parse.
				m_topChartWin.Clear();
				if (comp.attrStr("chart") != "")
				{
					for (int i = 0; i < chart.Length; i++)
					{
						VELDETOCompetitionUser chartUser = VELDETOCompetitionUser.lgCompUser(chart[i], this);
						m_topChartWin.Add(chartUser);
					}
				}

				m_topListWin.Clear();
				if (comp.attrStr("list") != "")
				{
					for (int i = 0; i < list.Length; i++)
					{
						VELDETOCompetitionUser listUser = VELDETOCompetitionUser.lgCompUser(list[i], this);
						m_topListWin.Add(listUser);
					}
				}

				m_selfValueWin = userValue;
				m_selfProgressWin = userProgress_str;
				m_selfProcentWin = userComplete;
				// A player at 100 percent or more is ranked by the chart place, otherwise by the
				// general place; userComplete 100 picks userPlaceChart.
				m_selfPlaceWin = (userComplete >= 100) ? userPlaceChart : userPlace;
			}
			else if (name == "rate")
			{
				// Same steps as the win branch, written into the rate fields.
				m_updateTimeRate = LGCommon.now();

				m_idRate = id;
				m_prizeRate = prizeCount;
				m_progressRate = complete_str;
				m_procentRate = complete;
				m_durationRate = duration;

				m_topChartRate.Clear();
				if (comp.attrStr("chart") != "")
				{
					for (int i = 0; i < chart.Length; i++)
					{
						VELDETOCompetitionUser chartUser = VELDETOCompetitionUser.lgCompUser(chart[i], this);
						m_topChartRate.Add(chartUser);
					}
				}

				m_topListRate.Clear();
				if (comp.attrStr("list") != "")
				{
					for (int i = 0; i < list.Length; i++)
					{
						VELDETOCompetitionUser listUser = VELDETOCompetitionUser.lgCompUser(list[i], this);
						m_topListRate.Add(listUser);
					}
				}

				m_selfValueRate = userValue;
				m_selfProgressRate = userProgress_str;
				m_selfProcentRate = userComplete;
				m_selfPlaceRate = (userComplete >= 100) ? userPlaceChart : userPlace;
			}

			return name;
		}

		/// <summary>
		/// Like update, but it reads no user, place or prize attributes, so the player's own fields
		/// and the prize keep their earlier values.
		/// </summary>
		public string run(LGData comp)
		{
			if (comp.attrInt("game") != m_gameId)
			{
				return "";
			}
			int id = comp.attrInt("id");
			string name = comp.attrStr("name");
			string[] chart = comp.attrStr("chart").Split(';');
			string[] list = comp.attrStr("list").Split(';');
			string duration_str = comp.attrStr("duration");
			int duration = LGCommon.stringToInt(duration_str.Split(':')[1]) - LGCommon.stringToInt(duration_str.Split(':')[0]);
			string complete_str = comp.attrStr("progress");
			string[] complete_array = complete_str.Split(':');
			complete_str = (complete_array.Length >= 2) ? complete_array[0] + "/" + complete_array[1] : complete_str;
			int complete = (complete_array.Length >= 2) ? LGCommon.stringToInt(complete_array[0]) * 100 / LGCommon.stringToInt(complete_array[1]) : LGCommon.stringToInt(complete_str);

			if (name == "win")
			{
				m_updateTimeWin = LGCommon.now();

				m_idWin = id;
				m_progressWin = complete_str;
				m_procentWin = complete;
				m_durationWin = duration;

				m_topChartWin.Clear();
				if (comp.attrStr("chart") != "")
				{
					for (int i = 0; i < chart.Length; i++)
					{
						VELDETOCompetitionUser chartUser = VELDETOCompetitionUser.lgCompUser(chart[i], this);
						m_topChartWin.Add(chartUser);
					}
				}

				m_topListWin.Clear();
				if (comp.attrStr("list") != "")
				{
					for (int i = 0; i < list.Length; i++)
					{
						VELDETOCompetitionUser listUser = VELDETOCompetitionUser.lgCompUser(list[i], this);
						m_topListWin.Add(listUser);
					}
				}
			}
			else if (name == "rate")
			{
				m_updateTimeRate = LGCommon.now();

				m_idRate = id;
				m_progressRate = complete_str;
				m_procentRate = complete;
				m_durationRate = duration;

				m_topChartRate.Clear();
				if (comp.attrStr("chart") != "")
				{
					for (int i = 0; i < chart.Length; i++)
					{
						VELDETOCompetitionUser chartUser = VELDETOCompetitionUser.lgCompUser(chart[i], this);
						m_topChartRate.Add(chartUser);
					}
				}

				m_topListRate.Clear();
				if (comp.attrStr("list") != "")
				{
					for (int i = 0; i < list.Length; i++)
					{
						VELDETOCompetitionUser listUser = VELDETOCompetitionUser.lgCompUser(list[i], this);
						m_topListRate.Add(listUser);
					}
				}
			}

			return name;
		}

		/// <summary>
		/// Clears the prize and the player's own value, progress and place for the named round. It
		/// leaves the charts, lists and round percent as they were.
		/// </summary>
		public string end(LGData comp)
		{
			if (comp.attrInt("game") != m_gameId)
			{
				return "";
			}
			int id = comp.attrInt("id");
			string name = comp.attrStr("name");

			if (name == "win")
			{
				m_updateTimeWin = LGCommon.now();

				m_idWin = id;
				m_prizeWin = 0;
				m_selfValueWin = 0;
				m_selfProgressWin = "0:5:0";
				m_selfPlaceWin = 0;
			}
			else if (name == "rate")
			{
				m_updateTimeRate = LGCommon.now();

				m_idRate = id;
				m_prizeRate = 0;
				m_selfValueRate = 0;
				m_selfProgressRate = "0:5:0";
				m_selfPlaceRate = 0;
			}

			return name;
		}

		/// <summary>
		/// Like update, but each attribute has a fallback: value for user_value, progress for
		/// user_progress, and progress for complete. It also records status.
		/// </summary>
		public string info(LGData comp)
		{
			if (comp.attrInt("game") != m_gameId)
			{
				return "";
			}
			int id = comp.attrInt("id");
			string[] chart = comp.attrStr("chart").Split(';');
			string[] list = comp.attrStr("list").Split(';');
			string name = comp.attrStr("name");
			double userValue = (comp.isAttr("user_value")) ? comp.attrDouble("user_value") : comp.attrDouble("value");
			// Without user_progress, the round's progress string is used, so the player's text and
			// the round's text can come from the same attribute.
			string userProgress_str = (comp.isAttr("user_progress")) ? comp.attrStr("user_progress") : comp.attrStr("progress");
			string[] userProgress_array = userProgress_str.Split(':');
			int userComplete = (userProgress_array.Length >= 3) ? LGCommon.stringToInt(userProgress_array[2]) : 0;
			userProgress_str = (userProgress_array.Length >= 2) ? userProgress_array[0] + "/" + userProgress_array[1] : userProgress_str;
			string duration_str = comp.attrStr("duration");
			int duration = LGCommon.stringToInt(duration_str.Split(':')[1]) - LGCommon.stringToInt(duration_str.Split(':')[0]);
			int userPlace = (comp.isAttr("place")) ? comp.attrInt("place") : comp.attrInt("user_place");
			int userPlaceChart = (comp.isAttr("place")) ? comp.attrInt("place") : comp.attrInt("user_place_chart");
			string complete_str = (comp.isAttr("complete")) ? comp.attrStr("complete") : comp.attrStr("progress");
			string[] complete_array = complete_str.Split(':');
			complete_str = (complete_array.Length >= 2) ? complete_array[0] + "/" + complete_array[1] : complete_str;
			int complete = (complete_array.Length >= 2) ? LGCommon.stringToInt(complete_array[0]) * 100 / LGCommon.stringToInt(complete_array[1]) : LGCommon.stringToInt(complete_str);
			int prizeCount = comp.attrInt("prize") / 100;
			string status = comp.attrStr("status");

			if (name == "win")
			{
				m_updateTimeWin = LGCommon.now();

				m_idWin = id;
				m_prizeWin = prizeCount;
				m_progressWin = complete_str;
				m_procentWin = complete;
				m_durationWin = duration;
				m_statusWin = status;

				m_topChartWin.Clear();
				if (comp.attrStr("chart") != "")
				{
					for (int i = 0; i < chart.Length; i++)
					{
						VELDETOCompetitionUser chartUser = VELDETOCompetitionUser.lgCompUser(chart[i], this);
						m_topChartWin.Add(chartUser);
					}
				}

				m_topListWin.Clear();
				if (comp.attrStr("list") != "")
				{
					for (int i = 0; i < list.Length; i++)
					{
						VELDETOCompetitionUser listUser = VELDETOCompetitionUser.lgCompUser(list[i], this);
						m_topListWin.Add(listUser);
					}
				}

				m_selfValueWin = userValue;
				m_selfProgressWin = userProgress_str;
				m_selfProcentWin = userComplete;
				m_selfPlaceWin = (userComplete >= 100) ? userPlaceChart : userPlace;
			}
			else if (name == "rate")
			{
				m_updateTimeRate = LGCommon.now();

				m_idRate = id;
				m_prizeRate = prizeCount;
				m_progressRate = complete_str;
				m_procentRate = complete;
				m_durationRate = duration;
				m_statusRate = status;

				m_topChartRate.Clear();
				if (comp.attrStr("chart") != "")
				{
					for (int i = 0; i < chart.Length; i++)
					{
						VELDETOCompetitionUser chartUser = VELDETOCompetitionUser.lgCompUser(chart[i], this);
						m_topChartRate.Add(chartUser);
					}
				}

				m_topListRate.Clear();
				if (comp.attrStr("list") != "")
				{
					for (int i = 0; i < list.Length; i++)
					{
						VELDETOCompetitionUser listUser = VELDETOCompetitionUser.lgCompUser(list[i], this);
						m_topListRate.Add(listUser);
					}
				}

				m_selfValueRate = userValue;
				m_selfProgressRate = userProgress_str;
				m_selfProcentRate = userComplete;
				m_selfPlaceRate = (userComplete >= 100) ? userPlaceChart : userPlace;
			}

			return name;
		}

		/// <summary>
		/// Stores the finished round: prize, chart and the player's value and place go to the Last
		/// fields, and m_idWin or m_idRate takes the message's id. Unlike update there is no
		/// "place" fallback.
		/// </summary>
		public string result(LGData comp)
		{
			if (comp.attrInt("game") != m_gameId)
			{
				return "";
			}
			int id = comp.attrInt("id");
			string name = comp.attrStr("name");
			string[] chart = comp.attrStr("chart").Split(';');
			double value = comp.attrDouble("user_value");
			int place = comp.attrInt("user_place");
			int prize = comp.attrInt("prize") / 100;

			if (name == "win")
			{
				m_idWin = id;
				m_lastPrizeWin = prize;

				// Only the chart is read here; no list is rebuilt for the finished round.
				m_topChartLastWin.Clear();
				if (comp.attrStr("chart") != "")
				{
					for (int i = 0; i < chart.Length; i++)
					{
						VELDETOCompetitionUser chartUser = VELDETOCompetitionUser.lgCompUser(chart[i], this);
						m_topChartLastWin.Add(chartUser);
					}
				}

				m_selfLastValueWin = value;
				m_selfLastPlaceWin = place;
			}
			else if (name == "rate")
			{
				m_idRate = id;
				m_lastPrizeRate = prize;

				m_topChartLastRate.Clear();
				if (comp.attrStr("chart") != "")
				{
					for (int i = 0; i < chart.Length; i++)
					{
						VELDETOCompetitionUser chartUser = VELDETOCompetitionUser.lgCompUser(chart[i], this);
						m_topChartLastRate.Add(chartUser);
					}
				}

				m_selfLastValueRate = value;
				m_selfLastPlaceRate = place;
			}

			return name;
		}
	}
}
