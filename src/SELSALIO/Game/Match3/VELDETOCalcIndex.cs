/*
 * Derives three board indices, each from 0 to 149, from a swap count, a step and two stored ids.
 * The static setters trim the ids, and every instance's calcIndex then uses them.
 */
using UnityEngine;
using System;

namespace SELSALIO.Game.Match3 {
	public class VELDETOCalcIndex {
		protected float x1;
		protected float x2;
		protected float x3;
		protected float x4;
		protected float x5;
		protected float x6;
		protected float x7;
		protected float x8;
		protected float x9;
		protected float x10;
		static int m_userIdPart=123450;
		static int m_logIdPart=419123234;

		protected static double m_length=150;
		
		/// <summary>
		/// Keeps only the last five digits, so 1234567 becomes 34567.
		/// </summary>
		public static void userIdSet(int userId) {
			if(userId.ToString().Length>5) {
				string userIdString=userId.ToString();
				userId=SELSALIO.Common.LGCommon.stringToInt(userIdString.Substring(userIdString.Length-5));
			}
			m_userIdPart=userId;
		}
		/// <summary>
		/// Keeps only the last nine characters before parsing.
		/// </summary>
		public static void logIdSet(string logIdString) {
			if(logIdString.Length>9) {
				logIdString=logIdString.Substring(logIdString.Length-9);
			}
			m_logIdPart=SELSALIO.Common.LGCommon.stringToInt(logIdString);
		}
		
		public VELDETOCalcIndex() {
			x1=13.0f;
			x2=17.0f;
			x3=21.0f;
			x4=11.0f;		
			x5=1.62f;
			x6=2.43f;
		}
		public int[] calcIndex(int swap,int step) {
			return calcIndexFromAllParam(swap,step,m_logIdPart,m_userIdPart);
		}
		public int[] calcIndexFromAllParam(int swap,int step,int logId,int userId) {
			// Worked through for 419123234: the sum is 519123234, giving mod1000 234, mod10000
			// 3234 and first three digits 519, so logId becomes 234*21+3234+519=8667.
			logId+=100000000;
			char[] logIdArr=logId.ToString().ToCharArray();
			logId.ToString().ToCharArray();
			int mod1000=logId%1000;
			int mod10000=logId%10000;
			int constRandom=SELSALIO.Common.LGCommon.stringToInt(logIdArr[0].ToString()+logIdArr[1].ToString()+logIdArr[2].ToString());
			logId=mod1000*Convert.ToInt32(x3)+mod10000+constRandom;

			int[] res=new int[]{0,1,2};
			double s1=Math.Floor( (double)(swap * (double)step*x1+(((double)logId/x1+x6)*x5)+ userId) /x1*123 ); 
			if(s1<0) {
				s1=-s1;
			}
			// s1 is a non-negative whole number, so the modulo leaves 0..999, and scaling by
			// m_length/1000 gives 0..149. The same holds for s2 and s3.
			s1%=1000;
			res[0]=Convert.ToInt32(Math.Floor(s1*m_length/1000));
			double s2=Math.Floor( (swap * (double)step*x2+(((double)logId/x1-x6)*x5)+ userId) /x4*117 );
			if(s2<0) {
				s2=-s2;
			}
			s2%=1000;
			res[1]=Convert.ToInt32(Math.Floor(s2*m_length/1000));
			
			double s3=Math.Floor( (swap * (double)step*x3+(logId/x1+x6)*x5+ userId) /x3*122 );
			if(s3<0) {
				s3=-s3;
			}
			s3%=1000;
			res[2]=Convert.ToInt32(Math.Floor(s3*m_length/1000));
			return res;
		}
	}
}
