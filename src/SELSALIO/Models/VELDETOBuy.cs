/*
 * Holds one purchasable offer's settings as public fields and works out the identifier used to buy
 * it from those fields.
 */
using SELSALIO.Common;
using System.Collections.Generic;

namespace SELSALIO.Models
{
	public class VELDETOBuy : VELDETOObject
	{
		public string m_icon;
		public string m_productId;
		public string m_title;
		public string m_group;
		public int m_order;
		public string m_description;
		public string m_currency;
		public double m_price;
		public int m_amount;
		public int m_amountAI;
		public int m_amountBonus;
		public string m_amountStatus;
		public int m_amountStatusPeriod;
		public int m_amountStatusPoints;
		public int m_profit;
		public int m_progress;
		public string m_progressLabel;
		public bool m_available;
		public int m_availableCount;
		public int m_type;
		public int m_begin;
		public int m_end;
		public int m_bonusId;
		public LGData m_info;
		public VELDETOBuy m_progressModel;
		public string m_theme;
		public string m_actionType;
		public string m_url;
		public int m_total;
		public int m_current;
		public int m_lifetime;
		public Dictionary<int,string> m_steps;
		public Dictionary<string,string> m_icons;
		public Dictionary<string,string> m_api;
		public Dictionary<string,string> m_systems;
		/// <summary>
		/// Only this collection starts out created; the other reference fields stay null until
		/// something assigns them.
		/// </summary>
		public List<int> m_mask = new List<int>();
		public string m_defaultSystem;
		/// <summary>
		/// Returns m_productId when it is non-empty; otherwise it picks one of three fixed
		/// identifiers from the amounts. Example: no product id, m_amountAI 2 and m_amount 0 gives
		/// "free.aigames", while m_amountAI 0 falls through to "free.points" whatever m_amount
		/// holds.
		/// </summary>
		public string purchase()
		{
			if (m_productId != null && m_productId.Length > 0)
			{
				return m_productId;
			}
			if (m_amountAI > 0 && m_amount > 0)
			{
				return "free.points.aigames";
			}
			if (m_amountAI > 0)
			{
				return "free.aigames";
			}
			return "free.points";
		}
	}
}
