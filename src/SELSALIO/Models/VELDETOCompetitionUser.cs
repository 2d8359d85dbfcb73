/*
 * Parses one colon-separated chart entry into a record that ties a user and its competition to a
 * place, rate, progress text and percent.
 */
using SELSALIO.Common;

namespace SELSALIO.Models
{
	public class VELDETOCompetitionUser : VELDETOObject
	{
		public static VELDETOCompetitionUser lgCompUser(string data, VELDETOCompetition competition)
		{
			// Expects at least four fields, "place:userId:rate:progress". With five or more
			// fields, fields 3 and 4 become "a/b" text, and a sixth field supplies the percent, so
			// "2:42:7.5:3:5:60" gives progress "3/5" and percent 60.
			string[] compUser_array = data.Split(':');
			int place = LGCommon.stringToInt(compUser_array[0]);
			VELDETOUser user = VELDETOUser.lgUser(LGCommon.stringToInt(compUser_array[1]));
			double rate = LGCommon.stringToDouble(compUser_array[2]);
			string progress = "";
			if (compUser_array.Length >= 5)
			{
				progress = compUser_array[3] + "/" + compUser_array[4];
			}
			else
			{
				progress = compUser_array[3];
			}
			int procent = 0;
			// A four-part entry takes its progress value as the percent; a five-part entry has no
			// percent field, so "1:42:7.5:3:5" keeps percent 0.
			if (compUser_array.Length > 5)
			{
				procent = LGCommon.stringToInt(compUser_array[5]);
			}
			else if (compUser_array.Length == 4)
			{
				procent = LGCommon.stringToInt(compUser_array[3]);
			}

			return lgCompUser(user, competition, place, rate, progress, procent);
		}

		public static VELDETOCompetitionUser lgCompUser(VELDETOUser user, VELDETOCompetition competition, int place, double rate, string progress, int procent)
		{
			return new VELDETOCompetitionUser(user, competition, place, rate, progress, procent);
		}

		public VELDETOUser m_user;
		public VELDETOCompetition m_comp;
		public int m_place;
		public double m_rate;
		public string m_progress = "";
		public int m_procent;

		/// <summary>
		/// The record's base id is the user's id, so user must not be null; the competition is kept
		/// as a back reference.
		/// </summary>
		public VELDETOCompetitionUser(VELDETOUser user, VELDETOCompetition competition, int place, double rate, string progress, int procent) : base(user.m_id)
		{
			m_user = user;
			m_comp = competition;
			m_place = place;
			m_rate = rate;
			m_progress = progress;
			m_procent = procent;
		}
	}
}
