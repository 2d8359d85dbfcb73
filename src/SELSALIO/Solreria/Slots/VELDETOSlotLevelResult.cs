/*
 * Holds the reward and next level number for a level-up, plus a bonus count that falls back to a
 * value loaded from a stored file.
 */
using UnityEngine;
using SELSALIO.Common;
using SELSALIO.Game.Slots;
using SELSALIO.Common.File;

namespace SELSALIO.Solreria.Slots
{
	//Результат при переходе на новый уровень
	public class VELDETOSlotLevelResult : LGObject
	{
		private long m_reward;
		private int m_nextLevel;

		private int m_bonusCount;
		
		public VELDETOSlotLevelResult(long reward, int nextLevel, int bonusCount = 0)
		{
			m_reward = reward;
			m_nextLevel = nextLevel;
			m_bonusCount = bonusCount;
			// A bonus count of 0 triggers the file lookup; if the file does not load, the count
			// stays 0.
			if(m_bonusCount == 0)
			{
				LGFileString file = new LGFileString();
				if(file.load("bonus_color_select_count_on_level"))
				{
					m_bonusCount = LGCommon.stringToInt(file.contentString());
				}
				
			}
		}

		public long reward()
		{
			return m_reward;
		}

		public string rewardString()
		{
			return VELDETOSlotUtil.points(m_reward, false);
		}

		public int nextLevel()
		{
			return m_nextLevel;
		}

		public string bonusCountString()
		{
			// Zero or negative counts display as an empty string.
			if(m_bonusCount <= 0)
			{
				return "";
			}
			else
			{
				return m_bonusCount.ToString();
			}
		}

		public int bonusCount()
		{
			return m_bonusCount;
		}
	}
}
