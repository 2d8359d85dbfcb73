/*
 * Holds one bonus or gamble definition: its id, a comma-separated info string and a list of
 * combination values. The id tests compare against the constants and helpers of VELDETOSlotModel.
 * steps, width, height and colors each split the info string again on every call and parse one
 * field by its position.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SELSALIO.Common;
using SELSALIO.Models;

namespace SELSALIO.Slot.Slots
{
  	public class VELDETOSlotBonusParam
  	{
    	private int m_id;
      	private string m_info;
      	private List<int> m_combs;
        
        public VELDETOSlotBonusParam(int bonusId, string info, List<int> combs)
        {
          m_id = bonusId;
          m_info = info;
          m_combs = combs;
        }

        public bool isBonusMatch3()
        {
        	return m_id == VELDETOSlotModel.BONUS_TYPE_MATCH3;
        }

        public bool isGambleMatch3()
        {
        	return m_id == VELDETOSlotModel.GAMBLE_TYPE_MATCH3;
        }

        public bool isBonus()
        {
        	return VELDETOSlotModel.isBonusID(m_id);
        }

        public bool isGamble()
        {
        	return VELDETOSlotModel.isGambleID(m_id);
        }

      	public int id()
      	{
        	return m_id;
      	}

      	public string info()
      	{
        	return m_info;
      	}

      	public List<int> combs()
      	{
        	return m_combs;
      	}

      	/// <summary>
      	/// Reads the fourth field, so info "5,4,6,3" gives 3. With fewer than four fields it
      	/// returns 0. A non-numeric field makes int.Parse throw.
      	/// </summary>
      	public int steps()
      	{
          	string[] parts = m_info.Split(',');
          	if (parts.Length >= 4)
          	{
              	return int.Parse(parts[3]);
          	}

          	return 0;
      	}

      	/// <summary>
      	/// width, height and colors need at least three fields and return 1 otherwise. For
      	/// "5,4,6,3" they give 5, 4 and 6.
      	/// </summary>
      	public int width()
    	{
          	string[] parts = m_info.Split(',');
          	if (parts.Length >= 3)
          	{
              	return int.Parse(parts[0]);
          	}

          	return 1;
        }

      	public int height()
    	{
          	string[] parts = m_info.Split(',');
          	if (parts.Length >= 3)
          	{
              	return int.Parse(parts[1]);
          	}

          	return 1;
        }

      	public int colors()
      	{
          	string[] parts = m_info.Split(',');
          	if (parts.Length >= 3)
          	{
              	return int.Parse(parts[2]);
          	}

          	return 1;
      	}
  	}
}
