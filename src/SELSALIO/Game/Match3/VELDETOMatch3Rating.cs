/*
 * Holds a player's match-3 rating and skill figures. parse fills them from an LGData node's games,
 * rating, max, previous max, percent and comma-separated skills attributes. Getters and two
 * log-string builders read them back.
 */
using UnityEngine;
using SELSALIO;
using SELSALIO.Common;
using System;

namespace SELSALIO.Game.Match3 {
	public class VELDETOMatch3Rating {
		public double m_rating;
		public double m_ratingMax;
		public double m_ratingMaxPrev;
		public int m_games;
		
		public int limit=100000;
		public float[] m_ratingBet=new float[]{0f,0.2f,0.3f,0.4f,0.5f,0.55f,0.6f,0.65f,0.7f};
		public double[] m_skills=new double[]{0.3f,0,0,0,0};

		public double m_proc10=1;
		public double m_proc100=1;
		
		public VELDETOMatch3Rating() {
			// Scales fractions by limit, so 0.2 in m_ratingBet becomes 20000 and the first skill
			// starts near 30000. parse later replaces m_skills but leaves m_ratingBet as scaled
			// here.
			m_skills[0]=limit*m_skills[0];
			for(int i=0;i<m_ratingBet.Length;i++) {
				m_ratingBet[i]=m_ratingBet[i]*limit;
			}
		}
		
		public void parse(LGData ratingData) {
			m_games=ratingData.attrInt("games");
			m_rating=ratingData.attrDouble("rating");
			m_ratingMax=ratingData.attrDouble("rating_max");
			m_ratingMaxPrev=ratingData.attrDouble("rating_max_prev");
			m_proc10=ratingData.attrDouble("proc_10");
			m_proc100=ratingData.attrDouble("proc_100");

			string[] skillStringList=ratingData.attrStr("skills").Split(',');
			// The array length follows the number of comma-separated entries, so a skills string
			// of "5,7" yields two skills.
			m_skills=new double[skillStringList.Length];
			for(int i=0;i<skillStringList.Length;i++) {
				m_skills[i]=LGCommon.stringToDouble(skillStringList[i]);
			}
		}
		
		public int games() {
			return m_games;
		}
		public double rating() {
			return m_rating;
		}
		public void ratingSet(double rating) {
			m_rating=rating;
		}
		public double ratingMax() {
			return m_ratingMax;
		}
		public double ratingMaxPrev() {
			return m_ratingMaxPrev;
		}

		public double proc10() {
			return m_proc10;
		}
		public double proc100() {
			return m_proc100;
		}

		/// <summary>
		/// Ids are one-based: skill(1) reads m_skills[0], and an id of 0 or past the parsed count
		/// throws.
		/// </summary>
		public double skill(int id) {
			return m_skills[id-1];
		}
		
		public string statRating() {
			return "rating:"+rating().ToString()+" r_max:"+m_ratingMax.ToString()+" r_max_prev:"+m_ratingMaxPrev.ToString();
		}

		public string statSkilling() {
			return "game:"+games().ToString()+" proc_10:"+m_proc10.ToString()+" proc_100:"+m_proc100.ToString();
		}
	}
}
